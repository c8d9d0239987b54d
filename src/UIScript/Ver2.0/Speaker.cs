/*
 * Keeps at most one pending speaker message, made of sender info and text, for the speaker window
 * singleton. PushSpeaker overwrites that single slot, and PopSpeaker hands out a copy and empties
 * the slot. A null sender marks the slot as empty, for both PopSpeaker and IsEmpty.
 */
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;

namespace ZaldaDor.Logic
{
    public class stSpeaker
    {
        public CChatUserInfo _stUserInfo;
        public string        _stContent;

        public stSpeaker() : 
            this(null, string.Empty)
        {}

        public stSpeaker(CChatUserInfo userInfo, string content)
        {
            _stUserInfo = userInfo;
            _stContent = content;
        }

        /// <summary>
        /// Shallow copy: the new object shares the same CChatUserInfo reference and content string.
        /// </summary>
        public stSpeaker Clone()
        {
            stSpeaker clone = new stSpeaker()
            {
                _stUserInfo = _stUserInfo,
                _stContent = _stContent
            };
            return clone;
        }

        public void Reset()
        {
            _stUserInfo = null;
            _stContent = string.Empty;
        }
    }

    public class CSpeaker : CSimpleDelayBindWndBase
    {
        private static CSpeaker s_instance = null;
        private bool m_IsOpenChat;
        public bool IsOpenChat
        {
            set { m_IsOpenChat = value; }
            get { return m_IsOpenChat; }
        }

        private bool m_IsEnable;       
        public bool IsEnable 
        {
            set { m_IsEnable = value; }
            get { return m_IsEnable; }
        }

        private stSpeaker m_SpeakQueue;

        private CSpeaker() 
        {
            // Both flags start true; this class only stores them and never reads them itself.
            m_IsEnable = true;
            m_IsOpenChat = true;
            m_SpeakQueue = new stSpeaker();
            m_descrip.m_ifHold = true;
            this.PushAtlasMat("ui/Speaker/mat/speaker");
        }
        public static CSpeaker GetInstance()
        {
            if (s_instance == null)
                s_instance = new CSpeaker();

            return s_instance;
        }
        
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_Speaker;
        }

        /// <summary>
        /// Replaces any message not yet popped. Pushing a null userInfo makes the slot read as
        /// empty.
        /// </summary>
        public void PushSpeaker(CChatUserInfo userInfo ,string content)
        {
            m_SpeakQueue._stUserInfo = userInfo;
            m_SpeakQueue._stContent = content;
        }

        public stSpeaker PopSpeaker()
        {
            stSpeaker data = null;
            if(null == m_SpeakQueue._stUserInfo)
            {// NULL info -> is empty queue
                return data;
            }
            // Copying before Reset is required, because Reset would otherwise clear the very
            // object handed back to the caller.
            data = m_SpeakQueue.Clone();
            m_SpeakQueue.Reset();
            return data;
        }

        public bool IsEmpty
        {
            get { return null == m_SpeakQueue._stUserInfo; }
        }
    } // end CSpeaker
}// end ZaldaDor.Logic
