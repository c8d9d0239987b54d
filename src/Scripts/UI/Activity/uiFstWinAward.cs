/*
 * Displays the first-win award. Update keeps retrying the award icon until it loads and polls the
 * current activity. OnFreshPage sets the state badge, the claim button and the award amount from
 * the CActivityFirstWinAward data. While the icon texture is not yet available, LoadIcon shows a
 * spinning wait texture and later restores the scale saved in m_iconTrans.
 */
using UnityEngine;

public class uiFstWinAward : uiActivityPage
{
    public UISprite m_uiBtnState;
    public UILabel m_uiAwardDesc;
    public UITexture m_uiAwardIcon;
    public GameObject m_uiAward;
    public GameObject m_uiBtn;

    public UILabel m_Description;


    /// <summary>
    /// Starts true so Update makes no load attempt before the first refresh supplies an id.
    /// </summary>
    protected bool m_isIconReady = true;
    protected int m_awardGoodsId = -1;
    /// <summary>
    /// The icon's normal scale, saved only while a real icon is showing, so the spinner's
    /// pixel-size scale is never stored here.
    /// </summary>
    protected Vector3 m_iconTrans = Vector3.zero;

    private void Awake()
    {

    }
    void Start()
    {

    }

    void Update()
    {
        if (!m_isIconReady)
        {
            m_isIconReady = LoadIcon(m_awardGoodsId);
        }

        ZaldaDor.Logic.IActivityDetail activityInfo = ZaldaDor.Logic.CActivityManager.CurrentActivityDetail;
        if (null == activityInfo)
            return;


        if (activityInfo.IsNewUpdate() && activityInfo.IsDataReady())
        {
            OnFreshPage(activityInfo);
        }
    }

    protected override void OnInitialPage()
    {
        ZaldaDor.Logic.CActivityManager.GetInstance().RequestActivityDetail(ZaldaDor.Logic.CActivityManager.CurrentActivityID);
        // The badge stays hidden until the data arrives.
        m_uiBtnState.gameObject.SetActive(false);
    }

    protected override void OnReleasePage()
    {

    }

    protected void OnFreshPage(ZaldaDor.Logic.IActivityDetail activityInfo)
    {
        m_Description.text = ZaldaDor.Logic.CActivityManager.GetInstance().GetCommonDescText(ZaldaDor.Logic.CActivityManager.CurrentActivityID);
        //save
        if (m_isIconReady)
            m_iconTrans = m_uiAwardIcon.transform.localScale;
        //设置默认Icon
        m_isIconReady = true;
        m_awardGoodsId = -1;

        ZaldaDor.Logic.CActivityFirstWinAward info = (ZaldaDor.Logic.CActivityFirstWinAward)activityInfo;
        int state = info.AwardState;
        // Only state 1 (reached, waiting to be claimed) shows the claim button.
        switch (state)
        {
            case 0://尚未活动
                m_uiBtnState.spriteName = "getMark";
                m_uiBtnState.gameObject.SetActive(true);
                m_uiBtn.SetActive(false);
                break;
            case 1://已达成，等待领取
                m_uiBtnState.spriteName = "GetButton";
                m_uiBtnState.gameObject.SetActive(true);
                m_uiBtn.SetActive(true);
                break;
            case 2://已领取
                m_uiBtnState.spriteName = "giftButton2";
                m_uiBtnState.gameObject.SetActive(true);
                m_uiBtn.SetActive(false);
                break;
            default:
                m_uiBtnState.gameObject.SetActive(false);
                m_uiBtn.SetActive(false);
                break;
        }
        m_uiAwardDesc.text = info.AwardNum.ToString();
        m_awardGoodsId = info.AwardGoodsId;
        m_isIconReady = LoadIcon(m_awardGoodsId);

        // Cleared last so the next refresh happens only on new data.
        info.SetNewTag(false);
    }

    private void OnFstWinAward()
    {
        ZaldaDor.Logic.CActivityManager.GetInstance().AcceptAward(ZaldaDor.Logic.CActivityManager.CurrentActivityID);
    }


    private bool LoadIcon(int configId)
    {
        string icon_path = ZaldaDor.Logic.CShopManager.GetIconPath(configId);
        // A null result means the texture is not ready; returning false makes Update try again
        // next frame.
        Texture2D icon = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().CreateResource(icon_path, false) as Texture2D;

        if (null == icon)
        {
            Texture2D waitIcon = (Texture2D)ZaldaDor.Framework.Resource.IResourceManager.GetInstance().GetTexture("ui/personal/wait");
            if(null != waitIcon)
            {
                m_uiAwardIcon.mainTexture = waitIcon;

                float degree = Time.timeSinceLevelLoad;
                // The angle falls from 360 to 0 each second, one turn per second; at 2.25 s it is
                // 270.
                degree = (360f - 360f * (degree - Mathf.Floor(degree)));
                m_uiAwardIcon.transform.localEulerAngles = new Vector3(0, 0, degree);
                // Scales the widget to the wait texture's pixel size.
                m_uiAwardIcon.transform.localScale = new Vector3(waitIcon.width, waitIcon.height, 1);
            }
            return false;
        }

        m_uiAwardIcon.mainTexture = icon;
        m_uiAwardIcon.transform.localScale = m_iconTrans;
        m_uiAwardIcon.transform.localEulerAngles = new Vector3(0, 0, 0);

        return true;
    }
}
