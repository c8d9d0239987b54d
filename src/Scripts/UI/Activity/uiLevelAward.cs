/*
 * Runs the level award page. Update waits until the current activity is a CLevelActivity with new,
 * ready data, then fills each uiLevelAwardItem slot and clears the unused ones. Each filled slot
 * gets AcceptAward as its callback, which turns a slot index into that award's level and sends the
 * claim.
 */
using ZaldaDor.Logic;
using UnityEngine;

public class uiLevelAward : uiActivityPage {
    public GameObject m_uiActivity;
    public uiLevelAwardItem[] m_uiAwardArr;

    private void Start()
    {
    }

    void Update()
    {
        IActivityDetail activityInfo = CActivityManager.CurrentActivityDetail;
        CLevelActivity levelActivity = activityInfo != null ? activityInfo as CLevelActivity : null;
        if (null == levelActivity)
            return;

        if (levelActivity.IsNewUpdate() && levelActivity.IsDataReady())
        {
            levelActivity.SetNewTag(false);
            OnFreshPage(levelActivity);
        }
    }

    private void OnFreshPage(CLevelActivity activityInfo)
    {
        if(null != m_uiActivity)
        {
            m_uiActivity.SetActive(true);
        }
        for (int index = 0; index < m_uiAwardArr.Length; ++index)
        {
            // Slots past the activity's award count are cleared and hidden.
            if (null != m_uiAwardArr[index] && index < activityInfo.AwardCount)
            {
                m_uiAwardArr[index].SetData(index, AcceptAward);
            }
            else if (null != m_uiAwardArr[index])
            {
                m_uiAwardArr[index].ClearData();
            }
        }
    }

    private void AcceptAward(int award_index)
    {
        CLevelActivity levelActivity = (CLevelActivity)CActivityManager.GetInstance().GetActivityDetail(enumActivity.Activity_LevelAward);
        if (null == levelActivity)
            return;

        CLevelActivity.LevelAward levelAward = levelActivity.GetLevelAwardByIndex(award_index);
        if (null == levelAward)
            return;

        // The claim is keyed by the award's level, not by the slot index.
        CActivityManager.GetInstance().AcceptAward(CActivityManager.CurrentActivityID, levelAward.m_level);
    }

    protected override void OnInitialPage()
    {
        if(null != m_uiActivity)
        {
            // Hidden until the requested data refreshes the page.
            m_uiActivity.SetActive(false);
        }
        CActivityManager.GetInstance().RequestActivityDetail(CActivityManager.CurrentActivityID);
    }

    protected override void OnReleasePage()
    {
        if(null != m_uiActivity)
        {
            m_uiActivity.SetActive(false);
        }
    }
}
