/*
 * Keeps a list of timed callbacks and runs them from OnUpdate using Tell() as the clock. PushOnce
 * queues a callback that fires once after a delay. Push queues one that fires every update inside
 * a time window and once more after the window ends. Each callback gets a first-call flag, an
 * elapsed time and the caller's userData. The manager adds itself to CRoot when built, and OnReset
 * drops all pending events.
 */
namespace ZaldaDor 
{

    public class CEventManager : ILogicBase
    {
        private class stEventInfo
        {
            /// <summary>
            /// Start and end are absolute times on the Tell() clock, and m_bCalled records whether
            /// a windowed event has fired yet.
            /// </summary>
            public stEventInfo() { m_ptrCallBack = null; m_timeStart = 0.0f; m_timeEnd = 0.0f; m_bCalled = false; m_bOnlyOnce = false; m_userData = 0; }
            public OnEventCall m_ptrCallBack;
            public float m_timeStart, m_timeEnd;
            public bool m_bCalled, m_bOnlyOnce;
            public int m_userData;
        }

        public CEventManager()
        { 
            m_listEvents = new System.Collections.Generic.List<stEventInfo>();
            // Adding itself to CRoot is what gets OnUpdate and OnReset called.
            CRoot.GetInstance().AddChild(this);
        }

        public void PushOnce(float fTimeDelay, OnEventCall ptr) { this.PushOnce(fTimeDelay, ptr, 0); }
        public void PushOnce(float fTimeDelay, OnEventCall ptr, int userData)
        {
            if (null == ptr)
                return;
            float timeNow = Tell();
            stEventInfo pEvent = new stEventInfo();
            // A negative delay is clamped to 0. The end time of -1 is never read for one-shot
            // events.
            pEvent.m_timeStart = timeNow + UnityEngine.Mathf.Max(0, fTimeDelay);
            pEvent.m_timeEnd = -1;
            pEvent.m_ptrCallBack = ptr;
            pEvent.m_bOnlyOnce = true;
            pEvent.m_bCalled = false;
            pEvent.m_userData = userData;

            m_listEvents.Add(pEvent);
        }
        //停止所有与ptr相同的时间指针
        public void StopEvent(OnEventCall ptr)
        {
            // Every entry with an equal delegate is removed, and the index moves only when nothing
            // is removed.
            int iEventCount = 0;
            while (iEventCount < m_listEvents.Count)
            {
                if (ptr == m_listEvents[iEventCount].m_ptrCallBack)
                    m_listEvents.RemoveAt(iEventCount);
                else
                    ++iEventCount;
            }
        }
        public void Push(float fTimeDelay, float fTimeLength, OnEventCall ptr) { this.Push(fTimeDelay, fTimeLength, ptr, 0); }
        public void Push(float fTimeDelay, float fTimeLength, OnEventCall ptr, int userData)
        {
            if (null == ptr)
            {
                IHelp.GetLogManager().LogConsole("[Error]: CEventManager:Push null==ptr");
                return;
            }
            float timeNow = Tell();
            stEventInfo pEvent = new stEventInfo();
            pEvent.m_timeStart = timeNow + UnityEngine.Mathf.Max(0, fTimeDelay);
            // For example, delay 2 and length 3 at time 10 give start 12 and end 15.
            pEvent.m_timeEnd = pEvent.m_timeStart + UnityEngine.Mathf.Max(0, fTimeLength);
            pEvent.m_ptrCallBack = ptr;
            pEvent.m_bOnlyOnce = false;
            pEvent.m_bCalled = false;
            pEvent.m_userData = userData;

            m_listEvents.Add(pEvent);
        }
        protected override void OnUpdate()
        {
            float timeNow = Tell();
            int iEventCount = 0;
            bool isLast;
            while (iEventCount < m_listEvents.Count)
            {
                stEventInfo pEvt = m_listEvents[iEventCount];
                isLast = (pEvt.m_timeStart <= timeNow) ? true : false;
                if (isLast)
                {
                    if (pEvt.m_bOnlyOnce)
                    {
                        // The entry is removed before the callback runs, and the index is not
                        // advanced because the next entry has shifted into this slot.
                        m_listEvents.RemoveAt(iEventCount);
                        pEvt.m_ptrCallBack(true, timeNow - pEvt.m_timeStart, pEvt.m_userData);
                    }
                    else
                    {
                        isLast = (pEvt.m_timeEnd < timeNow) ? true : false;
                        if (isLast)
                        {
                            m_listEvents.RemoveAt(iEventCount);
                            // The final call gets the full window length as elapsed, and its
                            // first-call flag is true only if the event never fired inside the
                            // window.
                            pEvt.m_ptrCallBack(!(pEvt.m_bCalled), pEvt.m_timeEnd - pEvt.m_timeStart, pEvt.m_userData);
                        }
                        else
                        {
                            bool isFirst = pEvt.m_bCalled;
                            m_listEvents[iEventCount].m_bCalled = true;
                            // Inside the window the event fires on every update, with the time
                            // since start, and the flag is true only on the first call.
                            pEvt.m_ptrCallBack(!isFirst, timeNow - pEvt.m_timeStart, pEvt.m_userData);
                            ++iEventCount;
                        }
                    }
                }
                else
                    ++iEventCount;
            }
        }

        protected override void OnReset()
        {
            m_listEvents.Clear();
        }
        System.Collections.Generic.List<stEventInfo> m_listEvents;
    }
}
