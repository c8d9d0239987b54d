/*
 * Refreshes task state from server messages. A list message has a count, then 5 ints per task:
 * type, index, progress, target and stat value. A single-item message has the same five fields
 * with no count and is logged. Daily-active and award-result messages are passed whole to
 * CTaskManager.
 */
using ZaldaDor.Logic;
using ZaldaDor;
namespace ZaldaDor.Net
{
    public static class CCustomMsgProcTask 
    {
        public static void OnFreshTaskList(CDataArray msg)
        {
            int offset = 0;
            int iCnt = msg.GetInt(++offset, 0);
            for (int index = 0; index < iCnt; ++index)
            {
                enumTaskType taskType = (enumTaskType)msg.GetInt(++offset, 0);
                int index_A = msg.GetInt(++offset,0);
                int progress = msg.GetInt(++offset,0);
                int target = msg.GetInt(++offset,0);
                int statValue = msg.GetInt(++offset,0);
                // The argument order differs from the read order, because the stat value goes
                // before the target.
                CTaskManager.GetInstance().FreshTask(taskType, index_A, progress, statValue, target);
            }           
        }

        public static void OnFreshTaskItem(CDataArray msg)
        {
            int offset = 0;
            enumTaskType taskType = (enumTaskType)msg.GetInt(++offset, 0);
            int index = msg.GetInt(++offset, 0);
            
            int progress = msg.GetInt(++offset, 0);

            int target = msg.GetInt(++offset, 0);
            
            int statValue = msg.GetInt(++offset, 0);

            IHelp.GetLogManager().LogConsole( index.ToString() + " " + statValue);

            CTaskManager.GetInstance().FreshTask(taskType,index,progress,statValue,target);
        }

        public static void OnFreshDailyActiveData(CDataArray msg)
        {
            CTaskManager.GetInstance().FreshDailyAwardInfo(msg);
        }

        public static void OnAcceptAwardResult(CDataArray msg)
        {
            CTaskManager.GetInstance().OnAcceptAwardResult(msg);
        }
    }
}
