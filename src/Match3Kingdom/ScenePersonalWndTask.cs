/*
 * Switches the task page between the main, daily and weekly tabs. ShowTaskType stores the tab in
 * CTaskManager and raises its changed flag. Update rebuilds the daily and weekly list when that
 * flag is set and refreshes the active value and award boxes when GetNeedFresh is set, clearing
 * each flag it consumes. Showing the page always returns to the main tab.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

// 任务页 (页面 9) 的窗口脚本: 主线任务 (uiMainTask)、日常与每周任务 (uiTaskItemOther 的列表) 三个分页,
// 日常分页上是今天的活跃度与活跃宝箱 (CTaskManager 的 955, 956)
public class ScenePersonalWndTask : MonoBehaviour
{
    public uiMainTask   m_uiMainTask;
    public GameObject   m_uiOtherRoot;      // 日常与每周任务
    public DMListView   m_uiOtherList;
    public GameObject   m_uiDailyRoot;      // 活跃度与宝箱
    public UILabel      m_uiActiveValue;
    public GameObject[] m_uiDailyBox;       // 宝箱按钮, 各有一个 UILabel: 要的活跃度与状态

    void OnPageShow()
    {
        CMiscHelp.SetAvatarVisible(false);
        CMiscHelp.PlayUIFadeInAnim(gameObject);
        ShowTaskType(enumTaskType.enumTaskType_Main);
    }

    void OnPageHide()
    {
        CMiscHelp.PlayUIFadeOutAnim(gameObject, enumPersonPage.PersonPage_Task);
    }

    void OnClkMainTask()
    {
        ShowTaskType(enumTaskType.enumTaskType_Main);
    }

    void OnClkDailyTask()
    {
        ShowTaskType(enumTaskType.enumTaskType_Daily);
    }

    void OnClkWeeklyTask()
    {
        ShowTaskType(enumTaskType.enumTaskType_Weekly);
    }

    void ShowTaskType(enumTaskType type)
    {
        CTaskManager.GetInstance().SetCurTaskType(type);
        // The main panel is shown only for Main, the list root for Daily and Weekly, and the
        // active-value root only for Daily.
        m_uiMainTask.SetEnable(enumTaskType.enumTaskType_Main == type);
        m_uiOtherRoot.SetActive(enumTaskType.enumTaskType_Main != type);
        m_uiDailyRoot.SetActive(enumTaskType.enumTaskType_Daily == type);
        // Raising the flag makes the next Update rebuild the list for the new tab.
        CTaskManager.GetInstance().SetChanged(true);
    }

    void OnClkDailyBox(GameObject box)
    {
        // The box's position in m_uiDailyBox selects the award. No request is sent while daily
        // data is still awaited, which avoids duplicate claims.
        CTaskManager.CTaskDailyAward award = CTaskManager.GetInstance().GetDailyAwardConfig(System.Array.IndexOf(m_uiDailyBox, box));
        if (null != award && !CTaskManager.GetInstance().IsWaitingDailyData)
        {
            CTaskManager.GetInstance().AcceptDailyAward(award.ActiveLevel);
        }
    }

    void Update()
    {
        enumTaskType type = CTaskManager.GetInstance().GetCurTaskType();
        // On the main tab the changed flag is left set, so the list is rebuilt when the player
        // switches to Daily or Weekly.
        if (enumTaskType.enumTaskType_Main != type && CTaskManager.GetInstance().IfChanged())
        {
            CTaskManager.GetInstance().SetChanged(false);
            // The list is resized first, and then each cell gets the tab type and the ID of the
            // task at the same index.
            int count = CTaskManager.GetInstance().GetTaskCount(type);
            m_uiOtherList.SetCount(count);
            for (int i = 0; i < count; i++)
            {
                m_uiOtherList.GetChild(i).GetComponent<uiTaskItemOther>().SetTaskOtherId(type, CTaskManager.GetInstance().FindTaskItemByIndex(type, i).GetTaskID());
            }
            if (enumTaskType.enumTaskType_Daily == type)
            {
                CTaskManager.GetInstance().RequestDailyAwardInfo();     // 领了日常任务, 活跃度就变了
            }
        }

        // Checked on every tab, and cleared here so each arrival of daily data refreshes the boxes
        // once.
        if (CTaskManager.GetInstance().GetNeedFresh)
        {
            CTaskManager.GetInstance().GetNeedFresh = false;
            m_uiActiveValue.text = CTaskManager.GetInstance().CurDailyActiveValue.ToString();
            for (int i = 0; i < m_uiDailyBox.Length; i++)
            {
                CTaskManager.CTaskDailyAward award = CTaskManager.GetInstance().GetDailyAwardConfig(i);
                // Boxes beyond the configured awards are hidden.
                m_uiDailyBox[i].SetActive(null != award);
                if (null != award)
                {
                    // For example, ActiveValue 60 and AwardState 1 show "60 " followed by the text
                    // for key "Task_Daily_Box_State_1".
                    m_uiDailyBox[i].GetComponentInChildren<UILabel>().text = award.ActiveValue + " " + CTextHelp.GetInstance().GetText("Task_Daily_Box_State_" + award.AwardState);
                }
            }
        }
    }
}
