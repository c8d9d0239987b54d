/*
 * One row in the achievement list. Each frame it reads the item at its index from CAchievementMgr
 * to show the item's name and its reached marker. Clicking it deselects the previously active row
 * and makes this row the active one.
 */
#region 引用命名空间
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;

#endregion

/// <summary>
/// 窗口类：<类功能描述>
/// </summary>

public class uiSubItem : MonoBehaviour
{
    #region 成员变量
    public UILabel m_name;   // 名称
    /// <summary>
    /// Index 0 is shown when the row is not selected and index 1 when it is, so the array needs at
    /// least two entries.
    /// </summary>
    public GameObject[] m_stateWnd;    // 选中与否的状态显示窗口
    public GameObject m_uiReach;
    /// <summary>
    /// Set by uiAchievementWnd.Update whenever rows are added or the list is renumbered.
    /// </summary>
    private int m_index;
    #endregion

    #region 帧逻辑

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        CAchItem data = CAchievementMgr.GetInstance().GetItemData(m_index);
        if (null != data)
        { 
            m_uiReach.SetActive(data.isComp);
            m_name.text = CAchievementCfg.GetInstance().GetName(data.AchID);
        }
    }

    public void SetIndex(int index)
    {
        m_index = index;
    }

    /// <summary>
    /// The old row is switched off before SetEnable(true) records this row's index; clicking the
    /// active row turns it off and then back on.
    /// </summary>
    private void OnClkItem()
    {
        //  处理上一个选中的item
        int curIndex = CAchievementMgr.GetInstance().GetActiveIndex();
        uiSubItem item = GetItem(curIndex);
        if (null != item)
        {
            item.SetEnable(false);
        }
        // 处理当前选中的Item
        SetEnable(true);
    }

    private uiSubItem GetItem(int index)
    {
        // Expects the row to be a grandchild of the DMListView object.
        DMListView targetList = this.transform.parent.parent.GetComponent<DMListView>();
        Transform targetChild = targetList.GetChild(index);
        if (null == targetChild)
        {
            return null;
        }
        uiSubItem item = targetChild.GetComponent<uiSubItem>();
        return item;
    }

    public void SetEnable(bool b)
    {
        m_stateWnd[0].SetActive(!b);
        m_stateWnd[1].SetActive(b);
        if (b)
        {
            // Only selection updates the manager; deselecting leaves the active index to be
            // overwritten by the next selected row.
            CAchievementMgr.GetInstance().SetActiveItem(m_index);
        }
    }

    #endregion


}
