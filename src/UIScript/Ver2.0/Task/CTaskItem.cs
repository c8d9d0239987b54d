/*
 * Tracks one task's progress against its pass value, along with a numeric state that is set from
 * outside through SetState. A task counts as done once its current value reaches the pass value,
 * and state 3 marks its award as taken.
 */
using ZaldaDor.Framework;
namespace ZaldaDor.Logic
{
    public class CTaskItem
    {
        private int m_TaskID;
        private enumTaskType m_TaskType;
        private int m_PassValue;
        private int m_CurValue;
        private int m_state;

        public CTaskItem(int taskID, enumTaskType type, int passValue)
        {
            m_TaskID = taskID;
            m_TaskType = type;
            m_PassValue = passValue;
            Init();
        }

        public enumTaskType GetTaskType()
        {
            return m_TaskType;
        }

        public int GetTaskID()
        {
            return m_TaskID;
        }

        public void SetState(int curValue, int state)
        {
            m_CurValue = curValue;
            m_state = state;
        }

        public bool IfDone()
        {
            // Example: a pass value of 5 is done at a current value of 5 or more. A pass value of
            // 0 or less is done at once.
            return m_PassValue <= m_CurValue;
        }

        public int GetState()
        {
            return m_state;
        }

        public bool IfGetAward()
        {
            // 3: 奖励已领取
            if (3 == m_state)
            {
                return true;
            }
            return false;
        }

        public int GetPassValue()
        {
            return m_PassValue;
        }

        public int GetCurValue()
        {
            return m_CurValue;
        }

        public bool DoGetAward()
        {
            // Refuses unfinished tasks. Otherwise it pushes 1020 and the task ID into a CDataArray
            // and flushes it, without changing the local state.
            if (!IfDone())
            {
                return false;
            }
            CDataArray arr = new CDataArray();
            arr.Push(1020);
            arr.Push(m_TaskID);
            arr.Flush();
            return true;
        }

        private void Init()
        {
            // New items start at state 2 with no progress until SetState runs.
            m_state = 2;
            m_CurValue = 0;
        }
    }
}
