/*
 * Daily recharge reward page: showing it hides the content, starts the loading indicator, hides
 * the avatar, requests this activity's detail and fades the root in. Update keeps animating the
 * loading indicator until the detail exists and is ready, refreshes the button and award icons
 * when the detail is newly updated, and requests the detail again whenever the main role's
 * "IsRecharge" property differs from the value last seen. The accept button either opens the
 * recharge window or claims the award, depending on the state from the last refresh.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;

public class uiDayRecharge : MonoBehaviour
{
    public GameObject m_uiRoot;
    public GameObject m_uiContent;
    public UITexture m_uiLoading;

    public UISprite m_uiBtnSprite;
    public BoxCollider m_uiBtnBox;
    public uiItemIcon[] m_uiAwardArr_3;
    public uiItemIcon[] m_uiAwardArr_2;
    public uiItemIcon[] m_uiAwardArr_1;
    public GameObject m_uiAward_3;
    public GameObject m_uiAward_2;
    public GameObject m_uiAward_1;
    /// <summary>
    /// Award state from the last refresh; 0 sends the player to recharge instead of claiming.
    /// </summary>
    private int m_state;
    /// <summary>
    /// Last seen "IsRecharge" value, used to detect a change and fetch the detail again.
    /// </summary>
    private float m_recharge;

    bool isPageInit = false;

    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        IActivityDetail activityInfo = CActivityManager.GetInstance().GetActivityDetail(ActivityId());
        if (null == activityInfo) {
            CMiscHelp.SetLoadingAnim(m_uiLoading);
            return;
        }
        if (!activityInfo.IsDataReady()) {
            CMiscHelp.SetLoadingAnim(m_uiLoading);
            return;
        }
        if (activityInfo.IsNewUpdate()) {
            m_uiContent.SetActive(true);
            m_uiLoading.gameObject.SetActive(false);

            OnFreshPage(activityInfo);
        }
        // OnFreshPage stores the current value, so a refresh in this frame does not also trigger a
        // new request; a later change, for example from 0 to 1, requests fresh detail once.
        if (m_recharge != IHelp.GetMainRole().GetNetProperty().GetFloat("IsRecharge",0f) )
        {
            m_recharge = IHelp.GetMainRole().GetNetProperty().GetFloat("IsRecharge",0f);
            CActivityManager.GetInstance().RequestIndependentActivityDetail(ActivityId());
        }
    }

    public enumActivity ActivityId()
    {
        return enumActivity.Activity_DayRecharge;
    }

    public void OnPageShow()
    {
        m_uiContent.SetActive(false);
        m_uiLoading.gameObject.SetActive(true);

        CMiscHelp.SetAvatarVisible(false);
        CActivityManager.GetInstance().RequestIndependentActivityDetail(ActivityId());
        CMiscHelp.PlayUIFadeInAnim(m_uiRoot);
    }

    void OnPageHide()
    {
        CMiscHelp.PlayUIFadeOutAnim(m_uiRoot, enumPersonPage.PersonPage_DayRecharge);
    }

    //-----------------------
    //刷新信息
    //-----------------------
    private void OnFreshPage(IActivityDetail activityInfo)
    {
        CActivityDayRechargeAward newActivityInfo = (CActivityDayRechargeAward)(activityInfo);
        m_state = newActivityInfo.State;
        // States 0 and 1 keep the button clickable with different sprites; 2 turns off its
        // collider; any other value leaves the button as it was.
        switch (m_state)
        {
            case 0:
                m_uiBtnSprite.spriteName = "button";
                m_uiBtnBox.enabled = true;
                break;
            case 1:
                m_uiBtnSprite.spriteName = "getbutton";
                m_uiBtnBox.enabled = true;
                break;
            case 2:
                m_uiBtnSprite.spriteName = "mrzlbutton";
                m_uiBtnBox.enabled = false;
                break;
        }
        uiItemIcon[] uiAwardItemArr1;
        // Award counts 1 to 3 choose the layout with that many slots; any other count hides all
        // three layouts and shows no icons.
        switch (newActivityInfo.AwardArray.Length)
        {
            case 1:
                m_uiAward_1.gameObject.SetActive(true);
                m_uiAward_2.gameObject.SetActive(false);
                m_uiAward_3.gameObject.SetActive(false);
                uiAwardItemArr1= m_uiAwardArr_1;
                break;
            case 2:
                m_uiAward_1.gameObject.SetActive(false);
                m_uiAward_2.gameObject.SetActive(true);
                m_uiAward_3.gameObject.SetActive(false);
                uiAwardItemArr1 = m_uiAwardArr_2;
                break;
            case 3:
                m_uiAward_1.gameObject.SetActive(false);
                m_uiAward_2.gameObject.SetActive(false);
                m_uiAward_3.gameObject.SetActive(true);
                 uiAwardItemArr1 = m_uiAwardArr_3;
                break;
            default:
                m_uiAward_1.gameObject.SetActive(false);
                m_uiAward_2.gameObject.SetActive(false);
                m_uiAward_3.gameObject.SetActive(false);
                uiAwardItemArr1 = null;
                break;
        }
        if (null != uiAwardItemArr1)
        {
            for (int index = 0; index < uiAwardItemArr1.Length; ++index)
            {
                // Slots beyond the award count are hidden; each shown icon's name is looked up in
                // the shop config by config id.
                uiAwardItemArr1[index].gameObject.SetActive(index<newActivityInfo.AwardArray.Length);
                if (index < newActivityInfo.AwardArray.Length) {
                    CAwardItem awardItem = newActivityInfo.AwardArray[index];
                    uiAwardItemArr1[index].Init(awardItem.ConfigId, awardItem.Amount,CShopConfig.GetInstance().GetName(awardItem.ConfigId));
                }
            }
        }
        m_recharge = IHelp.GetMainRole().GetNetProperty().GetFloat("IsRecharge",0f);

        newActivityInfo.SetNewTag(false);
    }

    //-----------------------
    //领取
    //-----------------------
    private void OnClickAccept()
    {
        // The message goes to the UI camera's object without requiring a receiver, so nothing
        // happens if no component handles it.
        if (m_state == 0)//未领取
        {
            Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
            if (null != uiCamera)
            {
                uiCamera.gameObject.SendMessage("ShowRechargeWnd", SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            // States other than 0, including 2, whose collider is off, request the award directly.
            CActivityManager.GetInstance().AcceptAward(ActivityId());
        }
    }

    private void OnClickToMainPage()
    {

        // Uses the same SendMessage pattern as the accept path, here asking to return to the main
        // page.
        Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
        if (null != uiCamera)
        {
            uiCamera.gameObject.SendMessage("Return2MainPage", SendMessageOptions.DontRequireReceiver);
        }
    }

}
