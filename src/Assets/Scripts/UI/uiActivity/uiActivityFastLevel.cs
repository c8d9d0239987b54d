/*
 * Runs the level-up activity page. OnInitialPage hides the content and requests the current
 * activity's detail. Update waits until that detail is a CLevelFastActivity flagged new and ready,
 * clears the flag and fills the page. Each award slot below AwardCount gets its index and the
 * AcceptAward callback, and the remaining slots are cleared. A click sends back the slot index,
 * which is mapped to that award's level and sent as the accept request.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor;
using ZaldaDor.Framework.Misc;

public class uiActivityFastLevel : uiActivityPage
{
    public GameObject m_uiActivity;
    public uiLevelFastAwardItem[] m_uiAwardArr;
    public UILabel m_ShowDateAndDeclare;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        IActivityDetail info = CActivityManager.CurrentActivityDetail;
        // Any other detail type yields null, and the page keeps waiting.
        CLevelFastActivity getGift = (info == null) ? null : info as CLevelFastActivity;

        if (getGift == null) 
            return;

        if (getGift.IsNewUpdate() && getGift.IsDataReady())
        {
            // The tag is cleared before the refresh, so the page is filled once per update.
            getGift.SetNewTag(false);
            OnFreshPage(getGift);
        }
    }

    private void OnFreshPage(CLevelFastActivity activityInfo)
    {

        if (null != m_uiActivity)
        {
            m_uiActivity.SetActive(true);
        }
        // Combines the activity's time span with its common description text.
        m_ShowDateAndDeclare.text = string.Format(CTextHelp.GetInstance().GetText("FastLevel_Activety_ShowAndDaclare"), CActivityManager.GetInstance().GetCommonActivityTime(activityInfo.startTime, activityInfo.endTime),
                                     CActivityManager.GetInstance().GetCommonDescText(CActivityManager.CurrentActivityID));
        for (int i = 0; i < m_uiAwardArr.Length; i++)
        {
            // Slots past the award count are cleared; e.g. with 3 awards and 5 slots, slots 3 and
            // 4.
            if (null != m_uiAwardArr[i] && i < activityInfo.AwardCount)
            {
                m_uiAwardArr[i].SetData(i,AcceptAward);
            }
            else if (null != m_uiAwardArr[i])
            {
                m_uiAwardArr[i].ClearData();
            }
        }
    }

    private void AcceptAward(int award_index)
    {
        // The award is looked up on the Activity_UpgradeLevelNew detail; the request below goes to
        // the current activity id, with the award's level as its key.
        CLevelFastActivity info = CActivityManager.GetInstance().GetActivityDetail(enumActivity.Activity_UpgradeLevelNew) as CLevelFastActivity;

        if (info == null) 
            return;

        CLevelFastActivity.LevelAward award = info.GetLevelAwardByIndex(award_index);

        if (award == null)
            return;

        CActivityManager.GetInstance().AcceptAward(CActivityManager.CurrentActivityID, award.m_level);
    }

    /// <summary>
    /// 每个界面显示之前的初始化工作
    /// </summary>
    protected override void OnInitialPage()
    {
        if (null != m_uiActivity)
        {
            m_uiActivity.SetActive(false);
        }
        CActivityManager.GetInstance().RequestActivityDetail(CActivityManager.CurrentActivityID);
    }

    /// <summary>
    /// 每个界面被关闭之前的释放工作
    /// </summary>
    protected override void OnReleasePage()
    {
        if (null != m_uiActivity)
        {
            m_uiActivity.SetActive(false);
        }
    }
}
