/*
 * A standalone panel that shows online-time rewards and a progress bar. OnPageShow clears the
 * state, shows a loading texture and requests the activity detail. Update animates loading until
 * the data is ready, then OnFreshPage stores the server's online minutes as milliseconds along
 * with the state and condition arrays. Between server updates, Update advances the time locally by
 * frame time and re-evaluates which rewards are unlocked and how full the bar is. Claiming sends
 * the reward index to the manager.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiOnlineAward : MonoBehaviour 
{
    /// <summary>
    /// The limit is in milliseconds, 60 × 241 × 1000 = 14,460,000, or 241 minutes; past it Update
    /// stops advancing the reward states and the bar.
    /// </summary>
    private const float AWARD_MAX_ONLINE = (60 * 241 * 1000);
    /// <summary>
    /// The displayed online minutes are capped at this value.
    /// </summary>
    private const int MAX_ONLINE = 120;

    public GameObject m_uiRoot;
    public Transform m_uiCurProgress;
    public Transform m_uiTotalProgress;
    public Transform m_CloseBtn;
    public uiAcceptAward[] m_uiAwardArr;
    public GameObject m_uiContent;
    public UITexture m_uiLoading;
    public GameObject[] m_uiProgressNode;
    public UILabel m_uiOnlineTime;

    private int[] m_acceptState = null;
    private int[] m_acceptCond = null;
    private CAwardInfo[] m_awardInfo = null;

    /// <summary>
    /// Holds -1 until OnFreshPage sets it. Because Update adds elapsed milliseconds every frame, it
    /// passes 0 after a frame, but UpdateAwardState returns early while the arrays are still null.
    /// </summary>
    private long m_onlineTime = -1;

    void Start()
    {
        
    }

    void Update()
    {
        IActivityDetail activityInfo = CActivityManager.GetInstance().GetActivityDetail(ActivityId());
        if (null == activityInfo)
        {
            CMiscHelp.SetLoadingAnim(m_uiLoading);
            return;
        }

        if(!activityInfo.IsDataReady())
        {
            CMiscHelp.SetLoadingAnim(m_uiLoading);
        }

        if (activityInfo.IsNewUpdate() && activityInfo.IsDataReady())
        {
            m_uiContent.SetActive(true);
            m_uiLoading.gameObject.SetActive(false);
            OnFreshPage(activityInfo);
        }

        // Time.deltaTime is in seconds, so one 16 ms frame adds 16 to the millisecond counter.
        m_onlineTime += (long)(Time.deltaTime * 1000);
        if (m_onlineTime >= 0 && m_onlineTime <= AWARD_MAX_ONLINE)
        {
            UpdateAwardState(m_onlineTime, m_acceptState, m_acceptCond);
            UpdateOnlineProgress(m_onlineTime);
        }
    }

    public enumActivity ActivityId()
    {
        return enumActivity.Activity_OnlineAward;
    }

    public void OnPageShow()
    {
        m_onlineTime = -1;

        m_acceptState = null;
        m_acceptCond = null;
        m_uiContent.SetActive(false);
        m_uiLoading.gameObject.SetActive(true);

        // The avatar is hidden while this panel is open.
        CMiscHelp.SetAvatarVisible(false);
        CActivityManager.GetInstance().RequestIndependentActivityDetail(ActivityId());

        CMiscHelp.PlayUIFadeInAnim(m_uiRoot);
    }

    public void OnPageHide()
    {
        CMiscHelp.PlayUIFadeOutAnim(m_uiRoot, enumPersonPage.PersonPage_OnlineReward);
    }

    private void OnClickToMainPage()
    {
        Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
        if(null != uiCamera)
        {
            // DontRequireReceiver means no error is raised if nothing on the camera handles
            // Return2MainPage.
            uiCamera.gameObject.SendMessage("Return2MainPage", SendMessageOptions.DontRequireReceiver);
        }
     }

    protected void OnFreshPage(IActivityDetail activityInfo)
    {
        CActivityOnlineAward onlineAward = (CActivityOnlineAward)activityInfo;
        onlineAward.SetNewTag(false);

        // The server's OnlineTime is converted from minutes to milliseconds; for example 30
        // becomes 1,800,000.
        m_onlineTime = onlineAward.OnlineTime * 1000 * 60;
        m_acceptState = onlineAward.AcceptedState;
        m_acceptCond = onlineAward.AcceptCondtion;
        m_awardInfo = onlineAward.AwardArr;

        UpdateAwardState(m_onlineTime, m_acceptState, m_acceptCond);
        UpdateOnlineProgress(m_onlineTime);
    }

    private void UpdateOnlineProgress(long onlineTime)
    {
        // Integer division truncates to whole minutes, so 119,999 ms counts as 1 minute.
        onlineTime = onlineTime / (60 * 1000);

        if(null != m_uiOnlineTime)
        {
            m_uiOnlineTime.gameObject.SetActive(true);
            m_uiOnlineTime.text = string.Format(CTextHelp.GetInstance().GetText("online_time"), onlineTime > MAX_ONLINE ? MAX_ONLINE : onlineTime);
        }

        if (null != m_uiCurProgress && null != m_uiTotalProgress)
        {
            // The first 60 minutes fill 80% of the bar and minutes 60 to 120 fill the last 20%,
            // clamped at full, with a floor of 0.001. For example, 30 minutes gives 0.4, 90
            // minutes gives (30 / 60 / 5) + 0.8 = 0.9, and 200 minutes clamps to 1.
            float percent = (float)onlineTime / 60;
            if (percent < 0.001f)
            {
                percent = 0.001f;
            }
            else if (percent > 1)
            {
                percent = (float)(onlineTime - 60) / 60 / 5 + 0.8f;
            }
            else
            {
                percent *= 0.8f;
            }
            if(percent > 1)
            {
                percent = 1;
            }

            Vector3 progress = m_uiCurProgress.localScale;
            // The fill width is the total bar's x scale less 3, times the percent.
            progress.x = (m_uiTotalProgress.localScale.x - 3) * percent;

            m_uiCurProgress.localScale = progress;
        }
    }

    private void UpdateAwardState(long onlineTime, int[] acceptState, int[] acceptCondtion)
    {
        if (null == m_uiAwardArr || null == acceptState || null == acceptCondtion)
        {
            return;
        }

        bool isAccepted = false;
        bool isEnableAccept = false;

        // The loop runs over the widget array and reads the state, condition, award and
        // progress-node arrays with the same index, so each must be at least as long.
        for (int i = 0; i < m_uiAwardArr.Length; i++)
        {
            isAccepted = (1 == acceptState[i]);
            isEnableAccept = IsEnableAccept(m_onlineTime, acceptCondtion[i]);

            // State 1 means claimed, 0 claimable and 2 locked. The widget is told it is clickable
            // only in state 0, and a progress node lights up for claimed or claimable rewards.
            int awardState = isAccepted ? 1 : (isEnableAccept ? 0 : 2);

            m_uiAwardArr[i].Init(awardState == 0, m_awardInfo[i].GetAwardItem(0).ConfigId,
                m_awardInfo[i].GetAwardItem(0).Amount, awardState, OnAcceptOnlineAward, i);
            m_uiProgressNode[i].SetActive(awardState < 2);
        }
    }

    private void OnAcceptOnlineAward(int awardIndex)
    {
        CActivityManager.GetInstance().AcceptAward(ActivityId(), awardIndex);
    }

    private bool IsEnableAccept(long onlineTime, long condition)
    {
        // Whole minutes are compared, so a 5-minute condition unlocks at 300,000 ms and not
        // before.
        return onlineTime / (1000 * 60) >= condition;
    }

    private void OnClkClose()
    {
        Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
        if (null != uiCamera)
        {
            uiCamera.gameObject.SendMessage("Return2MainPage", SendMessageOptions.DontRequireReceiver);
        }
    }
}
