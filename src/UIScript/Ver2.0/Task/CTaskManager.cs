/*
 * Keeps the player's tasks in one list per task type and drives the daily activity awards, as a
 * window singleton. FreshTask is the entry point for task updates: it creates unseen items, sets
 * their progress, keeps a running count of finished but unclaimed tasks, and drops claimed tasks
 * except daily ones. The daily part sends a request, starts a timeout timer shared by both request
 * kinds, and clears the waiting flag when FreshDailyAwardInfo or OnAcceptAwardResult handles the
 * reply. CTopListGuildInfoManager is a separate window singleton that passes a guild id to its
 * window object.
 */
using System;
using System.Collections.Generic;

using ZaldaDor.Framework;
using UnityEngine;
namespace ZaldaDor.Logic
{
    public class CTaskManager :  CSimpleDelayBindWndBase
    {
        /// <summary>
        /// One daily award tier as read from a reply. It is read-only after Deserial, and
        /// FreshDailyAwardInfo keeps the tiers in reply order.
        /// </summary>
        public class CTaskDailyAward
        {
            // {本轮任务活跃等级   达到目标活跃值   活跃任务状态(未达成)(可领取)(已领取)   活跃奖励宝箱礼物名称
            private int m_level;
            private int m_value;
            private int m_state;
            private string m_giftName;
            public CTaskDailyAward()
            {
                m_level = 0;
                m_value = 0;
                m_state = 0;
                m_giftName = String.Empty;
            }

            /// <summary>
            /// Reads the four slots after pos and returns the last slot read, so the caller can
            /// pass the result straight into the next Deserial. Example: pos 2 reads slots 3 to 6
            /// and returns 6.
            /// </summary>
            public int Deserial(CDataArray data, int pos)
            {
                m_level = data.GetInt(++pos, 0);
                m_value = data.GetInt(++pos, 0);
                m_state = data.GetInt(++pos, 0);
                m_giftName = data.GetWideStr(++pos);
                return pos;
            }

            public int ActiveLevel
            {
                get { return m_level; }
            }

            public int AwardState
            {
                get { return m_state; }
            }

            public int ActiveValue
            {
                get { return m_value; }
            }

            public string GiftName
            {
                get { return m_giftName; }
            }
        }// end CTaskDailyAward

        private static CTaskManager  s_Instance = null;

        private CTaskManager()
        {
            m_bIfChanged = false;
            m_isWaitingResult = false;
            m_isDailyAwardReady = false;
            m_isNeedFreshAward = false;
            m_isNeedFreshGiftList = false;
            m_dailyAwardArr = null;
            m_dailyActiveValue = 0;
            m_dailyActiveLevel = 0;
            m_nTaskNotReadCnt = 0;
            m_lastMainIndex = -1;
            m_activeMainIndex = 0;
            m_curTaskType = enumTaskType.enumTaskType_None;
            m_TaskDataList = new Dictionary<int, List<CTaskItem>>();
            
            // Only these four types get a list. Code that indexes m_TaskDataList directly, as
            // FreshTask does, throws KeyNotFoundException for any other type, enumTaskType_None
            // included.
            m_TaskDataList.Add((int)enumTaskType.enumTaskType_Daily,new List<CTaskItem>());
            m_TaskDataList.Add((int)enumTaskType.enumTaskType_Main, new List<CTaskItem>());
            m_TaskDataList.Add((int)enumTaskType.enumTaskType_Weekly, new List<CTaskItem>());
            m_TaskDataList.Add((int)enumTaskType.enumTaskType_Guild, new List<CTaskItem>());

            m_descrip.m_ifSelfClose = true;
            m_descrip.m_ifHold = false;
            this.PushTexture("ui/personal/taskNEW/LV1");
            this.PushTexture("ui/personal/taskNEW/LV2");
            this.PushTexture("ui/personal/taskNEW/LV3");
        }

        public static CTaskManager GetInstance()
        {
            if (s_Instance != null)
                return s_Instance;
            s_Instance = new CTaskManager();
            return s_Instance;
        }

        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_Task;
        }

        public static string GetTaskDescription(int taskID)
        {
            // 任务表情移入 .cs脚本中了 参照: CTaskConfig.cs
            return CTaskConfig.GetInstance().GetTaskDescription(taskID);
        }

        public static bool GetTaskAwardDescription(int taskID, 
                            ref int gold, ref int diamond, ref int exp, 
                            ref int itemID, ref int itemCount)
        {
            // 任务表情移入 .cs脚本中了 参照: CTaskConfig.cs
            return CTaskConfig.GetInstance().GetTaskAwardInfo(taskID, 
                                ref gold, ref diamond, ref exp, ref itemID, ref itemCount);
        }

        /// <summary>
        /// Empties every list but keeps the four keys. The daily award data, indexes and current
        /// type are left as they are.
        /// </summary>
        public void ClearAll()
        {
            m_bIfChanged = false;
            m_nTaskNotReadCnt = 0;
            Dictionary<int, List<CTaskItem>>.Enumerator enumer = m_TaskDataList.GetEnumerator();
            while (enumer.MoveNext())
            { 
                enumer.Current.Value.Clear();
            }
        }
        public bool IfChanged()
        {
            return m_bIfChanged;
        }
        public void SetChanged(bool b)
        {
            m_bIfChanged = b;
        }
        /// <summary>
        /// Call once per task update; type must be one of the four list keys.
        /// </summary>
        public void FreshTask(enumTaskType type, int taskID, 
                                int curStep, int state, int passValue)
        {
            SetChanged(true);
            CTaskItem item = FindTaskItem(type, taskID);
            if (null == item)
            {
                item = new CTaskItem(taskID, type, passValue);
                int intType = (int)type;
                m_TaskDataList[intType].Add(item);
                // 对于单个任务，如果其为主人物任务，并且未领取奖励(即未完成)，则请求对应的指导模块启动相应的指导标示
                if (enumTaskType.enumTaskType_Main == type && !(item.IfGetAward()))
                {
                    CGuideVer2.GetInstance().TaskID = (GuideTaskID)taskID;
                    CGuideVer2.GetInstance().ShowGuideStep(taskID);
                }
            }
            item.SetState(curStep, state);
            // The counter changes per call, not per task. A finished, unclaimed task refreshed
            // twice adds two, and a claimed one subtracts one, never going below zero.
            if (item.IfDone())
            {
                if (!item.IfGetAward())
                {
                    m_nTaskNotReadCnt++;
                }
                else
                {
                    if(m_nTaskNotReadCnt > 0)
                    {
                        m_nTaskNotReadCnt--;
                    }
                }
            }
            // Claimed tasks leave the main, weekly and guild lists at once. Daily tasks stay
            // listed with their claimed state.
            if (item.IfGetAward() && (enumTaskType.enumTaskType_Daily != type))
            {
                RemoveTaskItem(type,taskID);
            }
        }

        public int GetTaskNotReadCnt()
        {
            return m_nTaskNotReadCnt;
        }

        /// <summary>
        /// Counts directly from the list rather than from the running counter, so the result can
        /// differ from GetTaskNotReadCnt().
        /// </summary>
        public int GetTaskNotReadCnt(enumTaskType type)
        {
            int intType = (int)type;
            int count = 0;
            
            if(m_TaskDataList.ContainsKey(intType))
            {
                List<CTaskItem> taskList = m_TaskDataList[intType];
                for (int i = 0, iEnd = taskList.Count; i < iEnd; i++)
                {
                    CTaskItem task = taskList[i];
                    if (null != task &&
                        task.IfDone() &&
                        !task.IfGetAward())
                    {
                        count ++;
                    }
                }                
            }
            return count;
        }

        public void SetTaskReadAll()
        {
            // Resets only the running counter; the lists and their states are unchanged.
            m_nTaskNotReadCnt = 0;
        }

        public int GetTaskCount(enumTaskType type)
        {
            int intType = (int)type;
            // An unknown type reports zero tasks.
            if(!m_TaskDataList.ContainsKey(intType))
            {
                return 0;
            }
            int count = m_TaskDataList[intType].Count;
            return count;
        }
        public bool RemoveTaskItem(enumTaskType type,int taskID)
        {
            int intType = (int)type;
            if (!m_TaskDataList.ContainsKey(intType))
            {
                return false;
            }
            List<CTaskItem> list = m_TaskDataList[intType];
            // Removes only the first item with a matching ID.
            for (int i = 0; i < list.Count; i++)
            {
                if (taskID == list[i].GetTaskID())
                {
                    list.RemoveAt(i);
                    list = null;
                    return true;
                }
            }
            return false;
        }
        public CTaskItem FindTaskItemByIndex(enumTaskType type,int index)
        {
            int intType = (int)type;
            if (!m_TaskDataList.ContainsKey(intType))
            {
                return null;
            }
            CTaskItem item = null;
            List<CTaskItem> list = m_TaskDataList[intType];
            // An out-of-range index gives null instead of throwing.
            if (0 <= index && index < list.Count)
            {
                item = list[index];
            }
            list = null;
            return item;
        }

        /// <summary>
        /// Returns the live dictionary, so changes made by the caller alter this manager's lists.
        /// </summary>
        public Dictionary<int, List<CTaskItem>> GetTasks()
        {
            return m_TaskDataList;
        }

        public int FindFirstUnreadTaskIndex(enumTaskType type)
        {
            if(!m_TaskDataList.ContainsKey((int)type))
            {
                return -1;
            }
            List<CTaskItem> list = m_TaskDataList[(int)type];
            for (int i = 0; i < list.Count; i++)
            {
                // Returns the first task that is not both done and claimed. It returns -1 when the
                // list is empty, every task is claimed, or the type is unknown.
                if (!list[i].IfDone() || !list[i].IfGetAward() )
                {
                    return i;
                }
            }
            return -1;
        }
        public CTaskItem FindTaskItem(enumTaskType type, int taskID)
        {
            int intType = (int)type;
            if (!m_TaskDataList.ContainsKey(intType))
            {
                return null;
            }
            CTaskItem item = null;
            List<CTaskItem> list = m_TaskDataList[intType];
            // Returns the first item with a matching ID, or null when there is none.
            for (int i = 0; i < list.Count; i++)
            {
                if (taskID == list[i].GetTaskID())
                {
                    item = list[i] as CTaskItem;
                    break;
                }
            }
            list = null;
            return item;
        }
        public int GetActiveMainIndex()
        {
            return m_activeMainIndex;
        }
        public void SetActiveMainIndex(int index)
        {
            m_activeMainIndex = index;
        }

        public int GetLastMainIndex() { return m_lastMainIndex; }
        public void SetLastMainIndex(int index) { m_lastMainIndex = index; }

        public enumTaskType GetCurTaskType()
        {
            return m_curTaskType;
        }

        public void SetCurTaskType(enumTaskType type)
        {
            m_curTaskType = type;
        }

        #region Task Daily

        /// <summary>
        /// Sends 956 with the award level, marks a reply as pending and restarts the timeout timer
        /// with AcceptAwardOverTime.
        /// </summary>
        public void AcceptDailyAward(int awardLevel)
        {
            CDataArray arr = new CDataArray();
            arr.Push(956);
            arr.Push(awardLevel);
            arr.Flush();
            m_isWaitingResult = true;
            // Killing first keeps a single timeout pending. Both request kinds share
            // m_overTimeTimer and m_isWaitingResult, so a new request replaces the other's
            // timeout.
            CTimerManager.GetInstance().KillTimer(m_overTimeTimer);
            m_overTimeTimer = CTimerManager.GetInstance().CreateTimer(5, new TimerCallbackProc(this.AcceptAwardOverTime), 1);
        }

        public void RequestDailyAwardInfo()
        {
            CDataArray arr = new CDataArray();
            arr.Push(955);
            arr.Flush();
            m_isWaitingResult = true;
            // Clearing the ready flag makes IsDailyAwardDataReady false until a reply or the
            // timeout arrives.
            m_isDailyAwardReady = false;
            CTimerManager.GetInstance().KillTimer(m_overTimeTimer);
            m_overTimeTimer = CTimerManager.GetInstance().CreateTimer(5, new TimerCallbackProc(this.RequestDataOverTime), 1);
        }

        /// <summary>
        /// Expects slot 1 to hold the current activity value, slot 2 the tier count, and the tiers
        /// from slot 3 on, four slots each.
        /// </summary>
        public void FreshDailyAwardInfo(CDataArray data)
        {
            m_isWaitingResult = false;
            m_isDailyAwardReady = true;
            m_isNeedFreshAward = true;
            m_isNeedFreshGiftList = true;
            int index = 0;
            m_dailyActiveValue = data.GetInt(++index);
            int count = data.GetInt(++index);
            // With no tiers, the previous array and level are kept, while the flags above are
            // already updated.
            if (count == 0)
            {
                return;
            }
            m_dailyAwardArr = new CTaskDailyAward[count];
            m_dailyActiveLevel = 0;
            for (int i = 0; i < count; i++)
            {
                CTaskDailyAward temp = new CTaskDailyAward();
                index = temp.Deserial(data, index);
                // Keeps the level of the last tier, in reply order, whose required value is
                // reached. Example: tiers needing 30, 60 and 100, with levels 1 to 3 and an
                // activity value of 70, give level 2. A value below every tier leaves level 0.
                if (m_dailyActiveValue >= temp.ActiveValue)
                {
                    m_dailyActiveLevel = temp.ActiveLevel;
                }
                m_dailyAwardArr[i] = temp;
            }
        }

        public void OnAcceptAwardResult(CDataArray data)
        {
            m_isWaitingResult = false;
            // A nonzero result selects a hint text key by number; for example, result 2 gives
            // "Task_Daily_Award_Accept_result_2".
            int result = data.GetInt(1);
            if(result != 0)
            {
                CMsgManager.GetInstance().PushHintUseTextHelp(string.Format("Task_Daily_Award_Accept_result_{0}", result), true);
                return;
            }
            // 重新请求一下服务器返回的活跃度信息
            CTimerManager.GetInstance().CreateTimer(1.0f, new TimerCallbackProc(this.RequestDailyAwardInfo), 1);
        }

        public void RequestDataOverTime()
        { 
            // Acts only while a reply is still pending. A reply that arrives first clears the
            // flag, so a late timer does nothing.
            if(m_isWaitingResult)
            {
                m_isWaitingResult = false;
                // Marks the data ready even though no reply came, so IsDailyAwardDataReady stops
                // reporting a wait.
                m_isDailyAwardReady = true;
                CMsgManager.GetInstance().PushHintUseTextHelp("Task_Daily_Request_Data_Over_Time", true);
            }
        }

        public void AcceptAwardOverTime()
        { 
            if(m_isWaitingResult)
            {
                m_isWaitingResult = false;
                CMsgManager.GetInstance().PushHintUseTextHelp("Task_Daily_Accept_Award_Over_Time", true);
            }
        }

        public bool IsWaitingDailyData
        {
            get { return m_isWaitingResult; }
        }

        public bool IsDailyAwardDataReady
        {
            get { return m_isDailyAwardReady; }
        }

        public int CurDailyActiveValue
        {
            get { return m_dailyActiveValue; }
        }
        /// <summary>
        /// FreshDailyAwardInfo sets this and IsNeedFreshGiftList to true; they stay true until a
        /// caller sets them false.
        /// </summary>
        public bool GetNeedFresh { get { return m_isNeedFreshAward; } set { m_isNeedFreshAward = value; } }

        public bool IsNeedFreshGiftList { get { return m_isNeedFreshGiftList; } set { m_isNeedFreshGiftList = value; } }

        public int CurDailyActiveLevel
        {
            get { return m_dailyActiveLevel; }
        }

        public int GetDailyAwardCount()
        {
            // Returns 0 until the first reply with tiers arrives.
            return m_dailyAwardArr != null ? m_dailyAwardArr.Length : 0;
        }

        public CTaskDailyAward GetDailyAwardConfig(int index)
        {
            if(null == m_dailyAwardArr || index < 0 || index >= m_dailyAwardArr.Length)
            {
                return null;
            }
            return m_dailyAwardArr[index];
        }

        public int GetLevelActiveValue(int level)
        {
            // Valid levels run from 1 to the tier count; any other level gives -1.
            if (null == m_dailyAwardArr || level <= 0 || level > m_dailyAwardArr.Length)
                return -1;

            // Gives the activity needed between this tier and the one before it. Example: tiers at
            // 30, 60 and 100 give 30 for level 1, 30 for level 2 and 40 for level 3.
            int index = level -1;
            int lastIndex = level -2;
            int currentValue = m_dailyAwardArr[index].ActiveValue;
            int lastValue = lastIndex < 0 ?  0 : m_dailyAwardArr[lastIndex].ActiveValue;
            return currentValue - lastValue;
        }

        public int GetLevelDeltaActiveValue(int level , int totalActiveValue)
        {
            // Here level 0 is also allowed, and it returns the whole total.
            if (null == m_dailyAwardArr || level < 0 || level > m_dailyAwardArr.Length)
                return -1;

            if (0 == level)
                return totalActiveValue;

            // Subtracts the threshold of the given level. Example: a total of 70 with tiers at 30,
            // 60 and 100 gives 10 for level 2.
            return totalActiveValue - m_dailyAwardArr[level -1].ActiveValue;
        }
        #endregion
        private Dictionary<int, List<CTaskItem>> m_TaskDataList;
        private int m_nTaskNotReadCnt;
        private int m_activeMainIndex;
        private int m_lastMainIndex;
        private enumTaskType m_curTaskType;

        private bool m_bIfChanged;
        private int m_dailyActiveValue;
        private int m_dailyActiveLevel;
        private CTaskDailyAward[] m_dailyAwardArr;
        private bool m_isWaitingResult;
        /// <summary>
        /// Holds -1 before any timer exists, and KillTimer receives that value on the first
        /// request.
        /// </summary>
        private int m_overTimeTimer = -1;
        private bool m_isDailyAwardReady;
        private bool m_isNeedFreshAward;
        private bool m_isNeedFreshGiftList;
    }

    public class CTopListGuildInfoManager : CSimpleDelayBindWndBase
    {
        private CTopListGuildInfoManager()
        {
            m_descrip.m_bShow3DModel = false;
            m_descrip.m_ifSelfClose = true;
            this.PushAtlasMat("ui/personal/Guild/mat/Guild");
            this.PushTexture("ui/personal/Guild/logoDefault_small");
        }

        private static CTopListGuildInfoManager s_instance = null;

        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_GuildInfo;
        }

        public static CTopListGuildInfoManager GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new CTopListGuildInfoManager();
            }
            return s_instance;
        }
        /// <summary>
        /// Does nothing when the window object is absent. Otherwise it sends OnInitPage with the
        /// guild id, and DontRequireReceiver avoids an error when no script handles that message.
        /// </summary>
        public void OnShowGuildInfo(int guild_id)
        {
            GameObject ui = GetUI();
            if (ui == null)
            {
                return;
            }
            ui.SendMessage("OnInitPage", guild_id, SendMessageOptions.DontRequireReceiver);
        }
    }
}
