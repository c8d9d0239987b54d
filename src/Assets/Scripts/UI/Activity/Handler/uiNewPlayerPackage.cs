/*
 * Shows the one-off new-player reward package for the current activity. The page requests the
 * detail when it opens and hides its award widget. When Update sees fresh, ready data, it fills
 * the widget from the package items and marks it claimed or claimable. A click sends an accept
 * request for the whole activity.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;

public class uiNewPlayerPackage : uiActivityPage
{
    public uiActivityAward m_uiAward;
    public UILabel m_ActivityDesc;

    void Update()
    {
        IActivityDetail activityInfo = CActivityManager.CurrentActivityDetail;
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
        if (null != m_uiAward)
        {
            m_uiAward.gameObject.SetActive(false);
        }

        CActivityManager.GetInstance().RequestActivityDetail(CActivityManager.CurrentActivityID);
    }

    protected override void OnReleasePage()
    {
        if (null != m_uiAward)
        {
            m_uiAward.gameObject.SetActive(false);
        }
    }

    protected void OnFreshPage(IActivityDetail activityInfo)
    {
        CActivityNewPlayerAward newPlayerAward = (CActivityNewPlayerAward)activityInfo;
        if (null == newPlayerAward)
        {
            return;
        }

        m_ActivityDesc.text = CActivityManager.GetInstance().GetCommonDescText(CActivityManager.CurrentActivityID);

        CAwardInfo awardInfo = newPlayerAward.AwardPackage;
        if (null != m_uiAward && null != awardInfo)
        {
            uiActivityAward.AwardInfo[] awardItemArr = new uiActivityAward.AwardInfo[awardInfo.AwardCount];
            for (int i = 0; i < awardInfo.AwardCount; i++)
            {
                awardItemArr[i] = new uiActivityAward.AwardInfo();

                awardItemArr[i].Amount = awardInfo.GetAwardItem(i).Amount;
                awardItemArr[i].ConfigId = awardInfo.GetAwardItem(i).ConfigId;
            }

            // The package is only ever claimed or claimable here; no locked state is used.
            enumAwardState awardState = awardInfo.IsAccepted ? enumAwardState.Accepted : enumAwardState.EnableAccept;
            m_uiAward.InitAward(awardState, awardItemArr, OnAcceptAward);

            m_uiAward.gameObject.SetActive(true);
        }

        // The new tag is cleared even when the widget or the package is missing, so Update does
        // not retry this data every frame.
        newPlayerAward.SetNewTag(false);
    }

    /// <summary>
    /// The award array passed in is not read; the request names only the current activity ID.
    /// </summary>
    private void OnAcceptAward(uiActivityAward.AwardInfo[] awardArr)
    {
        CActivityManager.GetInstance().AcceptAward(CActivityManager.CurrentActivityID);
    }
}
