/*
 * Shows a single-claim Valentine's Day reward. Opening the page requests the detail and hides the
 * state sprite. Once fresh data is ready, the page either shows the claimed mark and hides the
 * button, or shows the get sprite with the button. A click sends an accept request for the current
 * activity.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;

public class uiValentinesDay : uiActivityPage
{
    public UISprite m_uiBtnState;
    public GameObject m_uiBtn;

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        IActivityDetail activityInfo = CActivityManager.CurrentActivityDetail;
        if (null == activityInfo)
        {
            return;
        }

        if (activityInfo.IsNewUpdate() && activityInfo.IsDataReady())
        {
            // The tag is cleared before refreshing so the refresh runs once per data update.
            activityInfo.SetNewTag(false);
            OnFreshPage(activityInfo);
        }
    }

    protected override void OnInitialPage()
    {
        CActivityManager.GetInstance().RequestActivityDetail(CActivityManager.CurrentActivityID);
        m_uiBtnState.gameObject.SetActive(false);
    }

    protected override void OnReleasePage()
    {

    }

    protected void OnFreshPage(IActivityDetail activityInfo)
    {
        CValentineDayActivity awardInfo = (CValentineDayActivity)(activityInfo);
        // Both branches show the state sprite; only its sprite name and the button's visibility
        // differ.
        if (awardInfo.HasAccepted)
        {
            m_uiBtnState.spriteName = "getMark";
            m_uiBtnState.gameObject.SetActive(true);
            m_uiBtn.SetActive(false);
        }
        else
        {
            m_uiBtnState.spriteName = "GetButton";
            m_uiBtnState.gameObject.SetActive(true);
            m_uiBtn.SetActive(true);
        }
    }

    private void OnValentineAward()
    {
        CActivityManager.GetInstance().AcceptAward(CActivityManager.CurrentActivityID);
    }
}
