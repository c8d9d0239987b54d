/*
 * Runs countdown timers that call a callback after a given number of seconds, either a set number
 * of times or forever. CreateTimer hands out increasing ids, and KillTimer removes a timer by id.
 * Timers only advance and fire when RefreshTimer is called with the time elapsed since its last
 * call.
 */
using UnityEngine;

namespace ZaldaDor.Logic
{
    public class CTimerManager
    {
        private BetterList<CTimerData> m_TimerSet;
        private int m_NextTimerID;

        private CTimerManager()
        {
            m_TimerSet = new BetterList<CTimerData>();
            m_NextTimerID = 0;
        }

        private static CTimerManager s_Instance = null;
        public static CTimerManager GetInstance()
        {
            if (null != s_Instance)
            {
                return s_Instance;
            }

            s_Instance = new CTimerManager();
            return s_Instance;
        }

        //timespan 的单位, s (秒数)
        //timerProc 到时间了之后执行的回调
        //runtimes  定时器调用的次数
        public int CreateTimer(float timeSpan, TimerCallbackProc timerProc, int runTimes)
        {
            if (timeSpan <= 0 || null == timerProc)
            {
                // -1 signals bad arguments; valid ids start at 0.
                return -1;//错误的参数
            }

            CTimerData data = new CTimerData();
            data.ID = m_NextTimerID++;
            data.TimeSpan = timeSpan;
            // Counts down from the full span, so the first firing comes timeSpan seconds after
            // creation.
            data.TimeElapsed = timeSpan;
            data.TimerProc = timerProc;
            // A negative value repeats forever; 0 and 1 both fire once, since the count is
            // decremented before it is checked.
            data.RunTimes = runTimes;

            m_TimerSet.Add(data);
            return data.ID;
        }

        public void KillTimer(int timerID)
        {
            int targetIndex = -1;
            // Linear scan: the first timer with this id is removed, and an unknown id is ignored.
            for(int i = 0, icnt = m_TimerSet.size; i < icnt; ++i)
            {
                CTimerData t = m_TimerSet[i];
                if (null == t)
                {
                    continue;
                }

                if (t.ID == timerID)
                {
                    targetIndex = i;
                    break;
                }
            }

            if (targetIndex != -1)
            {
                _KillTimerByIndex(targetIndex);
            }
        }

        public void RefreshTimer(float timeSinceLastUpdate)
        {
            int index = 0;
            while (index < m_TimerSet.size)
            {
                CTimerData t = m_TimerSet[index];
                if (null == t)
                {
                    ++index;
                    continue;
                }

                t.TimeElapsed -= timeSinceLastUpdate;
                if (t.TimeElapsed > 0)
                {
                    ++index;
                    continue;
                }

                //timer到时 调用相应的回调
                if(null != t.TimerProc) 
                {
                    t.TimerProc();
                    // The callback may create or kill timers, which shifts the list, so the timer
                    // is located again. If it was removed, the loop continues at the same index.
                    int curIndex = m_TimerSet.IndexOf(t);
                    if (curIndex < 0)
                    {
                        continue;
                    }
                    index = curIndex;
                }

                //runtimes 小于0 是无限次数定时器
                if (t.RunTimes < 0)
                {
                    // Resets to the full span instead of carrying the overshoot, so one call fires
                    // a timer at most once however large timeSinceLastUpdate is.
                    t.TimeElapsed = t.TimeSpan; //更新时间，继续定时器周期
                }
                else
                {
                    --t.RunTimes;//次数减1
                    t.TimeElapsed = t.TimeSpan;
                    // For example, runTimes 3 fires three times: the count drops to 2, 1 and then
                    // 0, and the timer is removed on the third firing.
                    if(t.RunTimes <= 0)
                    {
                        _KillTimerByIndex(index);

                        // The index is not advanced, because the removal shifted the next timer
                        // into this slot.
                        continue;
                    }
                }//end of runtimes >= 0
                
                ++index;
            }//end of timerset loop
        }


        private void _KillTimerByIndex(int timerIndex)
        {
            m_TimerSet.RemoveAt(timerIndex);
        }
    }
}
