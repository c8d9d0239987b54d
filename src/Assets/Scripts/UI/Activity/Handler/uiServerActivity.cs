/*
 * Hosts the server activity list and switches between activity sub-pages. OnEnable resets the list
 * and requests it. Update waits until the manager reports both an update in progress and a ready
 * list, then marks the update finished and rebuilds the entries with numbered names, preselecting
 * the current activity. Selecting an entry sets CurrentActivityID, enables only the matching
 * sub-page component and deletes that activity's sign. OnDisable clears the current ID to
 * Activity_Max, which disables every sub-page, and requests the first-recharge detail.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor;
using ZaldaDor.Framework.Misc;

public class uiServerActivity : MonoBehaviour
{
    public DMListView m_activityList;
    public Transform m_activityContent;

    void Update()
    {
        if (CActivityManager.GetInstance().IsInUpdate() && CActivityManager.GetInstance().IsActivityListReady())
        {
            // UpdateFinished is called first so the list rebuild happens once per list update, not
            // every frame.
            CActivityManager.GetInstance().UpdateFinished();

            // The selection falls back to position 0 when no activity is current (Activity_Max) or
            // its detail is missing.
            int curSelect = 0;
            if (CActivityManager.CurrentActivityID != enumActivity.Activity_Max)
            {
                IActivityDetail activityDetail = CActivityManager.GetInstance().GetActivityDetail(CActivityManager.CurrentActivityID);
                if (null != activityDetail)
                {
                    curSelect = activityDetail.GetIndex();
                }
            }

            int count = CActivityManager.GetInstance().ActivityCount;
            m_activityList.SetCount(count);
            for (int i = 0; i < count; i++)
            {
                uiActivityListItem item = m_activityList.GetChild(i).GetComponent<uiActivityListItem>();
                if (null == item)
                {
                    continue;
                }

                IActivityDetail activity = CActivityManager.GetInstance().GetActivityDetailByIndex(i);

                //name
                string strName = string.IsNullOrEmpty(activity.GetActivityName()) ? string.Empty : CTextHelp.GetInstance().GetText(activity.GetActivityName());
                // Entries get a 1-based prefix, so position 2 shows "3. " before its name, except
                // the WaitForMore entry; an empty name key leaves only the prefix.
                if (activity.GetActivityId() != enumActivity.Activity_WaitForMore)
                {
                    strName = (i + 1).ToString() + ". " + strName;
                }

                // An entry is drawn selected when its detail index equals curSelect, and clicks
                // report the entry's position to OnSeletedNew.
                item.InitItem(i, strName, (curSelect == activity.GetIndex()), OnSeletedNew);
            }

            m_activityList.MoveToIndex(curSelect);
            m_activityList.SetActive(curSelect);

            CSignsManager.GetInstance().SetCurrentPageType(enumPersonPage.PersonPage_Activity);
        }
    }

    private void OnEnable()
    {
        if (null == m_activityList)
        {
            return;
        }

        m_activityList.enabled = true;
        m_activityList.Reset();

        CActivityManager.GetInstance().RequestActivityList();
    }

    private void OnDisable()
    {
        if (null == m_activityList)
        {
            return;
        }

        m_activityList.Reset();
        m_activityList.enabled = false;
        // Activity_Max serves as "no activity", so the SetSubPageVisible call that follows
        // disables every sub-page.
        CActivityManager.CurrentActivityID = enumActivity.Activity_Max;

        SetSubPageVisible();

        // ReGetNotice
        CActivityManager.GetInstance().RequestActivityDetail(enumActivity.Activity_FstRechargeAward);
    }

    private void OnSeletedNew(int pos)
    {
        Debug.Log("OnSeletedNew : " + pos);

        IActivityDetail activity = CActivityManager.GetInstance().GetActivityDetailByIndex(pos);
        if (null == activity)
        {
            return;
        }

        enumActivity activityId = activity.GetActivityId();
        // The ID must be set before SetSubPageVisible, because that method compares each page
        // against CurrentActivityID.
        CActivityManager.CurrentActivityID = activityId;

        SetSubPageVisible();

        //更新红点显示
        CDataArray args = new CDataArray();
        if (args != null)
        {
            // The activity ID is pushed as an int to name which sign on the activity page to
            // delete.
            args.Push((int)activityId);
            CSignsManager.GetInstance().DeleteSigns(enumPersonPage.PersonPage_Activity, args);
        }
    }

    /// <summary>
    /// Pairs each activity ID with its page component on the content object. Only the page whose ID
    /// matches the current one ends up enabled, and a component that is not present is skipped.
    /// </summary>
    private void SetSubPageVisible()
    {
        //loginAward
        OnSetActivityPageVisible(enumActivity.Activity_LoginAward, m_activityContent.GetComponent<uiLoginAward>());
        //giftCard
        OnSetActivityPageVisible(enumActivity.Activity_NewPlayerAward, m_activityContent.GetComponent<uiNewPlayerPackage>());
        //exchange
        OnSetActivityPageVisible(enumActivity.Activity_GiftExchange, m_activityContent.GetComponent<uiActivityGiftCode>());
        //fstVictory
        OnSetActivityPageVisible(enumActivity.Activity_FstWinAward, m_activityContent.GetComponent<uiFstWinAward>());
        //doubleAward
        OnSetActivityPageVisible(enumActivity.Activity_DoubleAward, m_activityContent.GetComponent<uiDoubleAward>());
        //CardAward
        OnSetActivityPageVisible(enumActivity.Activity_CardAward, m_activityContent.GetComponent<uiCardAward>());
        //LevelAward
        OnSetActivityPageVisible(enumActivity.Activity_LevelAward, m_activityContent.GetComponent<uiLevelAward>());
        //NewYearEve
        OnSetActivityPageVisible(enumActivity.Activity_New_Year_Eve, m_activityContent.GetComponent<uiNewYearEve>());
        //ValentineDay
        OnSetActivityPageVisible(enumActivity.Activity_Valentine_Day, m_activityContent.GetComponent<uiValentinesDay>());
        //comulative recharge
        OnSetActivityPageVisible(enumActivity.Activity_ComulRecharge, m_activityContent.GetComponent<uiActivityComulRecharge>());
        //waitforMore
        OnSetActivityPageVisible(enumActivity.Activity_WaitForMore, m_activityContent.GetComponent<uiWaitForMore>());
        //InGuild
        OnSetActivityPageVisible(enumActivity.Activity_InGuildAward, m_activityContent.GetComponent<uiActivityInGuild>());
        //PointActivity
        OnSetActivityPageVisible(enumActivity.Activity_WinPoint, m_activityContent.GetComponent<uiActivityWinPoint>());
        //PackActivity
        OnSetActivityPageVisible(enumActivity.Activity_Compose, m_activityContent.GetComponent<uiActivityCompose>());
        //FashionStar
        OnSetActivityPageVisible(enumActivity.Activity_FashionStar, m_activityContent.GetComponent<uiActivityFashionStar>());
        //Shopping
        OnSetActivityPageVisible(enumActivity.Activity_Shopping, m_activityContent.GetComponent<uiActivityShopping>());        
        //ItemExchange
        OnSetActivityPageVisible(enumActivity.Activity_ItemExchange, m_activityContent.GetComponent<uiActivityItemExchange>());  
        //新手快速冲级
        OnSetActivityPageVisible(enumActivity.Activity_UpgradeLevelNew, m_activityContent.GetComponent<uiActivityFastLevel>());  
    }

    private void OnSetActivityPageVisible(enumActivity curActivityId, uiActivityPage activityPage)
    {
        if(null == activityPage)
        {
            return;
        }

        // A disabled MonoBehaviour gets no Update calls, so only the enabled page polls the
        // manager for its data.
        activityPage.enabled = (curActivityId == CActivityManager.CurrentActivityID);
    }
}
