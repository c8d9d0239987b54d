/*
 * Base page for activities whose awards unlock at thresholds. OnInitialPage clears the cached info
 * and requests details for the current activity. Update polls the manager's current detail each
 * frame. It rebuilds the title, time, description and award rows through virtual getters that
 * subclasses can override. A rebuild happens when the detail is a CActivityAwardTemplete that is
 * new and fully loaded, or when the manager's refresh-all flag is set.
 */
#region 引用命名空间
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
#endregion


/// <summary>
/// 窗口类：<类功能描述>
/// </summary>
public class uiMultiLevelTemplete : uiActivityPage
{
    #region 成员变量
    public UISprite m_resTitle;
    public UILabel m_resTime;
    public UILabel m_resDesc;
    public DMListView m_resAwardList;

    //data access
    protected CActivityAwardTemplete m_CurrentActivityInfo;
    #endregion

    //user could override subclass
    protected override void OnInitialPage()
    {
        m_CurrentActivityInfo = null;

        CActivityManager.GetInstance().RequestActivityDetail(CActivityManager.CurrentActivityID);
    }

    //user could override subclass
    protected override void OnReleasePage()
    {
        CMiscHelp.SetActive(m_resAwardList, false);
    }

    //user could override subclass
    protected virtual string GetTitleRes()
    {
        // The text for "multi_activity_title_<id>" is used as a sprite name, not shown as text.
        return CTextHelp.GetInstance().GetText("multi_activity_title_" + ((int)CActivityManager.CurrentActivityID));
    }

    //user could override subclass
    protected virtual string GetTimeRange()
    {
        // Stays empty until the detail has arrived.
        return null == m_CurrentActivityInfo ? string.Empty : CActivityManager.GetInstance().GetCommonActivityTime(m_CurrentActivityInfo.startTime, m_CurrentActivityInfo.endTime);
    }

    //user could override subclass
    protected virtual string GetDescText()
    {
        return CActivityManager.GetInstance().GetCommonDescText(CActivityManager.CurrentActivityID);
    }

    //user could override subclass
    protected virtual string GetItemName()
    {
        return CTextHelp.GetInstance().GetText("multi_activity_item_" + ((int)CActivityManager.CurrentActivityID));
    }

    //user could override subclass
    protected virtual void SetAwardData()
    {
        //hide award list
        if (null == m_CurrentActivityInfo)
        {
            CMiscHelp.SetActive(m_resAwardList, false);

            return;
        }

        //show award list
        CMiscHelp.SetActive(m_resAwardList, true);

        //set count
        int allCount = m_CurrentActivityInfo.AwardCount;
        // Row i gets the shared current value, the threshold and award for i, and accepted =
        // (accept state 1).
        m_resAwardList.SetCount(allCount);

        //setup
        for (int i = 0; i < allCount; ++i)
        {
            uiMultiLevelCell awardCell = m_resAwardList.GetChild(i).GetComponent<uiMultiLevelCell>();
            awardCell.SetData(GetItemName(), m_CurrentActivityInfo.CurrentValue, m_CurrentActivityInfo.GetConditionByIndex(i), m_CurrentActivityInfo.GetAwardInfoByIndex(i), m_CurrentActivityInfo.GetAcceptStateByIndex(i) == 1, i, CActivityManager.CurrentActivityID, m_CurrentActivityInfo.NeedAcceptConfirm);
        }
    }

    #region 帧逻辑
    private void Update()
    {
        IActivityDetail actInfo = CActivityManager.CurrentActivityDetail;
        // The as cast gives null for other detail types, so updating stops here.
        m_CurrentActivityInfo = (null == actInfo) ? null : actInfo as CActivityAwardTemplete;
        if (null == m_CurrentActivityInfo)
        {
            return;
        }

        // 检查是否实时，是否已全部下载
        if (m_CurrentActivityInfo.IsNewUpdate() && m_CurrentActivityInfo.IsDataReady())
        {
            // The new tag is cleared first, so each update triggers only one rebuild.
            m_CurrentActivityInfo.SetNewTag(false);
            _SetData();
        }

        if (CActivityManager.GetInstance().IsNeedRefreshAll)
        {
            // The flag is cleared before rebuilding, so one request causes one refresh.
            CActivityManager.GetInstance().IsNeedRefreshAll = false;
            _SetData();
        }
    }

    private void _SetData()
    {
        //set title pic
        m_resTitle.spriteName = GetTitleRes();

        //set time range
        m_resTime.text = GetTimeRange();

        //set description
        m_resDesc.text = GetDescText();

        //set award info
        SetAwardData();
    }
    #endregion
}
