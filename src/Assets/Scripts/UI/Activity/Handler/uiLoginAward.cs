/*
 * Shows a daily login reward list for the current activity. OnInitialPage hides the list and
 * requests the activity detail. Update then polls every frame until the detail is both newly
 * updated and ready, and OnFreshPage rebuilds the list. The rebuild gives one uiAwardItem per day,
 * with each day's state taken from its accepted flag and the login-day count. Clicking an item
 * sends an accept request carrying that day's index.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;

public class uiLoginAward : uiActivityPage
{
    public DMListView m_uiAwardList;
    public UILabel m_Description;

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // The activity is looked up again every frame, so the page refreshes whenever the manager
        // flags new data for the current activity ID.
        IActivityDetail activityInfo = CActivityManager.GetInstance().GetActivityDetail(CActivityManager.CurrentActivityID);
        if (null == activityInfo)
        {
            return;
        }

        if (activityInfo.IsNewUpdate() && activityInfo.IsDataReady())
        {
            OnFreshPage(activityInfo);
        }
    }

    protected override void OnInitialPage()
    {
        if (null != m_uiAwardList)
        {
            m_uiAwardList.gameObject.SetActive(false);
        }

        CActivityManager.GetInstance().RequestActivityDetail(CActivityManager.CurrentActivityID);
    }

    protected override void OnReleasePage()
    {
        if (null != m_uiAwardList)
        {
            m_uiAwardList.gameObject.SetActive(false);
        }
    }

    protected void OnFreshPage(IActivityDetail activityInfo)
    {
        CActivityLoginAward loginAward = (CActivityLoginAward)activityInfo;
        // Clearing the new tag stops Update from rebuilding the list again on the next frame.
        loginAward.SetNewTag(false);

        m_Description.text = CActivityManager.GetInstance().GetCommonDescText(CActivityManager.CurrentActivityID);

        // The reward and accepted-state arrays are read with the same index, so a missing array or
        // a length mismatch stops before the list is shown and leaves it hidden.
        if (null == m_uiAwardList || null == loginAward.LoginAward
            || null == loginAward.AcceptedState || loginAward.LoginAward.Length != loginAward.AcceptedState.Length)
        {
            return;
        }

        int[] acceptedState = loginAward.AcceptedState;
        int loginDays = loginAward.LoginDays;
        CAwardInfo[] awardArr = loginAward.LoginAward;

        m_uiAwardList.gameObject.SetActive(true);
        m_uiAwardList.Reset();
        m_uiAwardList.SetCount(loginAward.LoginAward.Length);
        for (int i = 0; i < m_uiAwardList.GetCount(); ++i)
        {
            uiAwardItem uiAward = m_uiAwardList.GetChild(i).GetComponent<uiAwardItem>();
            if (null == awardArr[i] || null == uiAward)
            {
                continue;
            }

            enumAwardState awardState = enumAwardState.Invalid;
            // Day states are tested in order: a claimed flag of 1 wins, then days past loginDays
            // are locked, and the rest are claimable. For example, with loginDays 2 and nothing
            // claimed, indexes 0 to 2 are claimable and 3 onward are locked.
            if (1 == acceptedState[i])
            {//奖品已经领取
                awardState = enumAwardState.Accepted; ;
            }
            else if (i > loginDays)
            {//当天未登录
                awardState = enumAwardState.DisableAccept;
            }
            else
            {//可领取
                awardState = enumAwardState.EnableAccept;
            }

            CAwardInfo currentAward = awardArr[i];
            // Each day's award items are copied into the widget's own AwardInfo type, one entry
            // per AwardCount.
            uiActivityAward.AwardInfo[] awardItemArr = new uiActivityAward.AwardInfo[currentAward.AwardCount];

            for (int j = 0; j < currentAward.AwardCount; j++)
            {
                awardItemArr[j] = new uiActivityAward.AwardInfo();

                awardItemArr[j].Amount = currentAward.GetAwardItem(j).Amount;
                awardItemArr[j].ConfigId = currentAward.GetAwardItem(j).ConfigId;
            }

            uiAward.InitAward(awardState, awardItemArr, OnAcceptAward, i);
        }

        m_uiAwardList.SetActive(0);
    }

    private void OnAcceptAward(int itemIndex)
    {
        CActivityManager.GetInstance().AcceptAward(CActivityManager.CurrentActivityID, itemIndex);
    }
}
