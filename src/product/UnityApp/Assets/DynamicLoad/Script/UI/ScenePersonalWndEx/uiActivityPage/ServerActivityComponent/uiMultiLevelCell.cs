/*
 * One row of a multi-level activity. SetData shows the owned and needed counts (colored by
 * comparing them), fills each award unit and shows one of three state objects. An accept click can
 * ask for confirmation first, then calls AcceptAward with the stored activity id and row index.
 */
#region 引用命名空间
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
#endregion


/// <summary>
/// 窗口类：<类功能描述>
/// </summary>
public class uiMultiLevelCell : MonoBehaviour
{
    #region 成员变量
    //references of inner ui components
    public UILabel m_resItemName;
    public UILabel m_resCount;
    public uiAwardUnit[] m_resAwardInfo;
    /// <summary>
    /// Index 0 means not reached, 1 means reachable and 2 means already accepted; at least three
    /// entries are required.
    /// </summary>
    public GameObject[] m_resStateInfo;

    private int m_index;
    private enumActivity m_activityID;
    private bool m_needAcceptConfirm;

    public void SetData(string itemName, int ownedCount, int needCount, CAwardInfo awardList, bool acceptedAlready, int index, enumActivity activityID, bool needAcceptConfirm)
    {
        m_index = index;
        m_activityID = activityID;
        m_needAcceptConfirm = needAcceptConfirm;

        //set item name
        if (null != m_resItemName)
        {
            m_resItemName.text = itemName;
        }

        //set item owned/required count
        if (null != m_resCount)
        {
            // For example, 5 owned of 10 needed reads "5/10".
            m_resCount.text = "" + ownedCount + "/" + needCount;

            m_resCount.color = CMiscHelp.GetTextColor(needCount, ownedCount);
        }

        //set award info
        int awardUnitCount = m_resAwardInfo.Length;
        for (int i = 0, iMax = awardUnitCount; i < iMax; ++i)
        {
            // Each award unit takes the item at its own position, and uiAwardUnit.SetData hides a
            // unit whose item is null.
            m_resAwardInfo[i].SetData(awardList.GetAwardItem(i));
        }

        //hide state info
        int stateCount = m_resStateInfo.Length;
        for (int i = 0, iMax = stateCount; i < iMax; ++i)
        {
            CMiscHelp.SetActive(m_resStateInfo[i], false);
        }

        //set state info
        if (acceptedAlready)
        {
            CMiscHelp.SetActive(m_resStateInfo[2], true);
        }
        else if (ownedCount >= needCount)
        {
            CMiscHelp.SetActive(m_resStateInfo[1], true);
        }
        else
        {
            CMiscHelp.SetActive(m_resStateInfo[0], true);
        }
    }

    //callback of accept
    private void OnClickAccept()
    {
        if (m_needAcceptConfirm)
        {
            // The confirm dialog reports its result through OnAcceptConfirmResult.
            CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_ConfirmCancel, CTextHelp.GetInstance().GetText("activity_accept_confirm_desc"), OnAcceptConfirmResult);
        }
        else
        {
            // Without confirmation, the same path runs as a confirmed dialog would.
            OnAcceptConfirmResult(true, null);
        }
    }

    private void OnAcceptConfirmResult(bool bConfirmed, CDataArray userData)
    {
        if (bConfirmed)
        {
            CActivityManager.GetInstance().AcceptAward(m_activityID, m_index);
        }
    }
    #endregion

    #region 帧逻辑
    #endregion
}
