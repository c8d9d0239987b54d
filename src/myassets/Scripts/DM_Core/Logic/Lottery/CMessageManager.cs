/*
 * Keeps the client's two mailbox lists, system and player, and pages them in from the server in
 * blocks of up to MESSAGE_COUNT_IN_ONE_PAGE. Each list carries a server-reported total and a count
 * of messages already requested. The total arrives through SetMessageTotalCount and messages
 * through AddMessage. CheckIsReadyToShowData compares the two and calls
 * SendRequestNextPageInfoToServer until the list is complete, and Clear resets a group so requests
 * start again from the first page. The single instance also tracks the active tab, its selected
 * index and the last UI item.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using ZaldaDor.Net;
using ZaldaDor.Framework.IO;
using UnityEngine;
using ZaldaDor.Logic;


namespace ZaldaDor.Logic
{
    public class CMessageManager
    {
        /// <summary>
        /// Per-type paging state. total_count is -1 until the server's total is set.
        /// send_request_count is -1 until the first page is requested, and after that holds how
        /// many messages have been asked for, not how many arrived.
        /// </summary>
        private class CMessageGroup
        {
            public List<CMessageData> list_datas = new List<CMessageData>();
            public int total_count = -1;
            public int send_request_count = -1;
        }
        private CMessageGroup m_SystemMessageData;
        private CMessageGroup m_PlayerMessageData;

        /// <summary>
        /// Largest block asked for in one request; the last block may be smaller.
        /// </summary>
        public static int MESSAGE_COUNT_IN_ONE_PAGE = 10;

        /// <summary>
        /// Cap applied to both counts that CheckIsReadyToShowData hands back once a list is
        /// complete.
        /// </summary>
        public static int MESSAGE_MAX_COUNT = 50;
        // 文件保存路径
        static readonly string DEST_DIRECTORY = CIOVar.GetUserRootPath() + "/MessageBox/";

        // 保存key
        static readonly string MESSAGE_DATA_KEY_PHOTOID = "photoID";
        static readonly string MESSAGE_DATA_KEY_USERID = "userID";
        static readonly string MESSAGE_DATA_KEY_NAME = "name";
        static readonly string MESSAGE_DATA_KEY_SEX = "sex";
        static readonly string MESSAGE_DATA_KEY_TIME = "time";
        static readonly string MESSAGE_DATA_KEY_CHARMVALUE = "charmValue";
        static readonly string MESSAGE_DATA_KEY_GIFTID = "giftID";
        static readonly string MESSAGE_DATA_KEY_ISREADALREADY = "isReadAlready";
        private static CMessageManager s_Instance = null;

        /// <summary>
        /// Creates the manager on the first call and returns that same instance afterwards.
        /// </summary>
        public static CMessageManager GetInstance()
        {
            if (null != s_Instance)
            {
                return s_Instance;
            }
            s_Instance = new CMessageManager();
            return s_Instance;
        }

        private CMessageManager()
        {
            m_SystemMessageData = new CMessageGroup();
            m_PlayerMessageData = new CMessageGroup();

            // The player tab is active at start, and index -1 lies outside every list.
            ActiveLabel = enumMessageType.enumMessageType_Player;
            ActiveIndex = -1;

            IsPlayerMsgChanged = false;
            IsSystemMsgChanged = false;
        }

        public bool IsSystemMsgChanged
        {
            get;
            set;
        }

        public bool IsPlayerMsgChanged
        {
            get;
            set;
        }

        public enumMessageType ActiveLabel
        {
            get
            ; set;
        }

        public int ActiveIndex
        {
            get;
            set;
        }

        public GameObject LastItem
        {
            get;
            set;
        }
        #region "增删查"

        /// <summary>
        /// Appends without checking for a repeated message ID; messages of any other type are
        /// dropped.
        /// </summary>
        public void AddMessage(CMessageData data)
        {
            if (null == data)
            {
                return;
            }

            switch (data.m_Type)
            {
                case enumMessageType.enumMessageType_System:
                    {
                        m_SystemMessageData.list_datas.Add(data);
                    }
                    break;
                case enumMessageType.enumMessageType_Player:
                    {
                        m_PlayerMessageData.list_datas.Add(data);
                    }
                    break;
                default: break;
            }
        }

        public void ClearAll()
        {
            Clear(enumMessageType.enumMessageType_Player);
            Clear(enumMessageType.enumMessageType_System);
        }

        /// <summary>
        /// Clears a group only when its tab differs from the active one, so reselecting the current
        /// tab keeps its data; ActiveLabel itself is not changed here.
        /// </summary>
        public void SetPageChangeState(enumMessageType label_type)
        {
            if (label_type == enumMessageType.enumMessageType_Count)
            {
                return;
            }
            if (this.ActiveLabel != label_type)
            {
                Clear(label_type);
            }
        }

        /// <summary>
        /// 根据类型清除邮件
        /// </summary>
        /// <param name="type"></param>
        public void Clear(enumMessageType type)
        {
            switch (type)
            {
                case enumMessageType.enumMessageType_System:
                    {
                        m_SystemMessageData.list_datas.Clear();

                        // Resetting both counters to -1 makes the next
                        // SendRequestNextPageInfoToServer start again with the first page.
                        m_SystemMessageData.total_count = -1;
                        m_SystemMessageData.send_request_count = -1;
                    }
                    break;
                case enumMessageType.enumMessageType_Player:
                    {
                        m_PlayerMessageData.list_datas.Clear();

                        m_PlayerMessageData.total_count = -1;
                        m_PlayerMessageData.send_request_count = -1;
                    }
                    break;
            }
        }

        #endregion


        #region "统计"
        /// <summary>
        /// Counts unread messages in the list chosen by ActiveLabel, not by a parameter; any other
        /// label yields 0.
        /// </summary>
        public int GetUnreadMessageCount()
        {
            int unreadMsgCount = 0;
            switch (this.ActiveLabel)
            {
                case enumMessageType.enumMessageType_System:
                    {
                        for (int i = 0, count = m_SystemMessageData.list_datas.Count; i < count; i++)
                        {
                            if (!m_SystemMessageData.list_datas[i].m_IsReadAlready)
                            {
                                unreadMsgCount++;
                            }
                        }
                        break;
                    }
                case enumMessageType.enumMessageType_Player:
                    {
                        for (int i = 0, count = m_PlayerMessageData.list_datas.Count; i < count; i++)
                        {
                            if (!m_PlayerMessageData.list_datas[i].m_IsReadAlready)
                            {
                                unreadMsgCount++;
                            }
                        }
                        break;
                    }
                default: break;
            }
            return unreadMsgCount;
        }

        /// <summary>
        /// 返回指定类型的消息条数
        /// </summary>
        /// <returns></returns>
        public int GetMessageCount(enumMessageType type)
        {
            int count = 0;
            switch (type)
            {
                case enumMessageType.enumMessageType_System:
                    count = m_SystemMessageData.list_datas.Count;
                    break;
                case enumMessageType.enumMessageType_Player:
                    count = m_PlayerMessageData.list_datas.Count;
                    break;
                default: break;
            }
            return count;
        }
        #endregion


        #region "根据序列查找"

        /// <summary>
        /// Returns null for a negative or too-large index, and for any type other than system or
        /// player.
        /// </summary>
        public CMessageData GetMessageByIndex(enumMessageType type, int index)
        {
            CMessageData messageData = null;
            if (index >= 0)
            {
                switch (type)
                {
                    case enumMessageType.enumMessageType_System:
                        if (index < m_SystemMessageData.list_datas.Count)
                        {
                            messageData = m_SystemMessageData.list_datas[index];
                        }
                        break;
                    case enumMessageType.enumMessageType_Player:
                        if (index < m_PlayerMessageData.list_datas.Count)
                        {
                            messageData = m_PlayerMessageData.list_datas[index];
                        }
                        break;
                    default: break;
                }
            }
            return messageData;
        }


        /// <summary>
        /// Out-of-range indexes and other types are ignored silently.
        /// </summary>
        public void SetMessageGetGiftState(enumMessageType type, int index, bool flag)
        {
            if (index < 0)
            {
                return;
            }
            switch (type)
            {
                case enumMessageType.enumMessageType_System:
                    if (index < m_SystemMessageData.list_datas.Count)
                    {
                        m_SystemMessageData.list_datas[index].m_IsGetAttachment = flag;
                    }
                    break;
                case enumMessageType.enumMessageType_Player:
                    if (index < m_PlayerMessageData.list_datas.Count)
                    {
                        m_PlayerMessageData.list_datas[index].m_IsGetAttachment = flag;
                    }
                    break;
                default: break;
            }
        }

        #endregion

        #region "根据消息ID查找"

        public CMessageData GetMessageByMessageID(enumMessageType type, int nMessageID)
        {
            // Any type that is not system falls through to the player list. The first message with
            // a matching ID wins, and null means none matched.
            List<CMessageData> list_datas = (enumMessageType.enumMessageType_System == type) ? m_SystemMessageData.list_datas : m_PlayerMessageData.list_datas;
            if (null != list_datas)
            {
                for (int i = 0, count = list_datas.Count; i < count; ++i)
                {
                    if (list_datas[i].m_MsgID == nMessageID)
                    {
                        return list_datas[i];
                    }
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Example: a total of 25 with 10 received requests the next page and returns false, while
        /// 60 and 60 returns true with both values cut to 50. While the total is still -1 and
        /// nothing has arrived, neither test holds, so it returns false without sending.
        /// </summary>
        public bool CheckIsReadyToShowData(enumMessageType message_type, ref int total_count, ref int received_count)
        {
            GetMessageCountInfoByType(message_type, ref total_count, ref received_count);

            if (received_count < total_count)
            {
                SendRequestNextPageInfoToServer((int)message_type);
                return false;
            }
            else if (total_count == received_count)
            {
                int tempCheck = MESSAGE_MAX_COUNT;
                // The ref values are clamped only for the player and system types; any other type
                // keeps the caller's own values.
                if (message_type == enumMessageType.enumMessageType_Player)
                {
                    total_count = m_PlayerMessageData.total_count >= tempCheck ? tempCheck : m_PlayerMessageData.total_count;
                    received_count = m_PlayerMessageData.list_datas.Count >= tempCheck ? tempCheck : m_PlayerMessageData.list_datas.Count;
                }

                if (message_type == enumMessageType.enumMessageType_System)
                {
                    total_count = m_SystemMessageData.total_count >= tempCheck ? tempCheck : m_SystemMessageData.total_count;
                    received_count = m_SystemMessageData.list_datas.Count >= tempCheck ? tempCheck : m_SystemMessageData.list_datas.Count;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 数据请求会平均分配到多次数据请求，这里保存总的请求条目数
        /// </summary>
        public void SetMessageTotalCount(int message_type, int total_count)
        {
            // Takes the type as an int; values other than the player and system types are ignored.
            if (message_type == (int)enumMessageType.enumMessageType_Player)
            {
                m_PlayerMessageData.total_count = total_count;
            }
            else if (message_type == (int)enumMessageType.enumMessageType_System)
            {
                m_SystemMessageData.total_count = total_count;
            }
        }

        public void GetMessageCountInfoByType(enumMessageType type, ref int message_total_count, ref int message_received_count)
        {
            // For any other type, both ref arguments keep the values the caller passed in.
            if (type == enumMessageType.enumMessageType_Player)
            {
                message_total_count = m_PlayerMessageData.total_count;
                message_received_count = m_PlayerMessageData.list_datas.Count;
            }
            else if (type == enumMessageType.enumMessageType_System)
            {
                message_total_count = m_SystemMessageData.total_count;
                message_received_count = m_SystemMessageData.list_datas.Count;
            }
        }

        public int GetMessageSendCount(int message_type)
        {
            if (message_type == (int)enumMessageType.enumMessageType_Player)
            {
                return m_PlayerMessageData.send_request_count;
            }
            else if (message_type == (int)enumMessageType.enumMessageType_System)
            {
                return m_SystemMessageData.send_request_count;
            }
            // Any other type reports 0.
            return 0;
        }

        /// <summary>
        /// Sends a one-value message and flushes it; the local read flags are not changed here.
        /// </summary>
        public void SendClearAllReadSign()
        {
            //clear all readed message
            CDataArray clientMsg = new CDataArray();
            clientMsg.Push(1039);
            clientMsg.Flush();
        }

        /// <summary>
        /// Requests the next block of the given list as a message carrying a leading value, the
        /// first and last positions (both inclusive) and the type. Nothing is sent for an unknown
        /// type, when the list already holds the total, or outside the logged-on lobby net state.
        /// </summary>
        public void SendRequestNextPageInfoToServer(int message_type)
        {
            CMessageGroup group = null;
            if (message_type == (int)enumMessageType.enumMessageType_Player)
            {
                group = m_PlayerMessageData;
            }
            else if (message_type == (int)enumMessageType.enumMessageType_System)
            {
                group = m_SystemMessageData;
            }
            else
            {
                return;
            }

            // Stops once the received count equals the total; with the total at -1 this never
            // matches, since a list count is never negative.
            if (group.total_count == group.list_datas.Count)
            {
                return;
            }

            if (CRoot.GetInstance().GetNetControl().GetNetState() != enumNetState.enumNetStateLogonLobby)
            {
                return;
            }

            int tempStart = 0;
            int tempEnd = 0;
            // A total of 0 only marks the group as requested and sends nothing.
            if (group.total_count == 0)
            {
                group.send_request_count = 0;
                return;
            }
            else if (group.total_count > 0)
            {
                // Everything up to the total has already been asked for, even if not all of it has
                // arrived yet.
                if (group.total_count <= group.send_request_count)
                {
                    return;
                }

                if (group.send_request_count < 0)
                {
                    group.send_request_count = 0;
                }

                // Example: a total of 25 with 10 already requested asks for min(10, 15) = 10
                // messages, positions 10 to 19, and sets the count to 20. The next call asks for
                // positions 20 to 24 and sets it to 25.
                int tempRequestCount = Mathf.Min(MESSAGE_COUNT_IN_ONE_PAGE, group.total_count - group.send_request_count);
                tempStart = group.send_request_count;
                tempEnd = tempStart + tempRequestCount - 1;

                // The count grows when the request is sent, not when the reply arrives, so
                // repeated calls before a reply do not ask for the same block twice.
                group.send_request_count += tempRequestCount;
            }
            else
            {
                // With the total still unknown, only the first page (positions 0 to 9 with the
                // default page size) is requested, and only once; later calls wait for the total.
                if (0 <= group.send_request_count)
                {
                    return;
                }

                tempStart = 0;
                tempEnd = MESSAGE_COUNT_IN_ONE_PAGE - 1;
                group.send_request_count = MESSAGE_COUNT_IN_ONE_PAGE;
            }

            CDataArray clientMsg = new CDataArray();

            clientMsg.Push(1030);
            clientMsg.Push(tempStart);
            clientMsg.Push(tempEnd);
            clientMsg.Push(message_type);

            clientMsg.Flush();
        }
        #region "工具函数"


        #region "排序"

        /// <summary>
        /// Comparison for sorting: nulls come first, then read messages before unread ones. Among
        /// read messages, those without an attachment come first, then those whose attachment was
        /// claimed, then those with an unclaimed attachment. All other ties are ordered by
        /// comparing the m_Time strings, so the time text must sort in time order.
        /// </summary>
        private static int _SortFunctor(CMessageData lth, CMessageData rth)
        {
            if (null == lth)
            {
                return (null == rth) ? 0 : -1;
            }
            if (null == rth)
            {
                return 1;
            }

            if (lth.m_IsReadAlready && (!rth.m_IsReadAlready))
            {
                return -1;
            }

            if ((!lth.m_IsReadAlready) && rth.m_IsReadAlready)
            {
                return 1;
            }

            if (lth.m_IsReadAlready && rth.m_IsReadAlready)
            {
                if ((lth.m_HasAttachment && rth.m_HasAttachment && (!lth.m_IsGetAttachment) && rth.m_IsGetAttachment) || (lth.m_HasAttachment && (!rth.m_HasAttachment)))
                {
                    return 1;
                }
                else if ((lth.m_HasAttachment && rth.m_HasAttachment && lth.m_IsGetAttachment && (!rth.m_IsGetAttachment)) || ((!lth.m_HasAttachment) && rth.m_HasAttachment))
                {
                    return -1;
                }
            }

            return lth.m_Time.CompareTo(rth.m_Time);
        }
        #endregion

        #region "时间戳"
        /// <summary>
        /// Returns the hours from startTime to now rounded to the nearest int (e.g. 1 h 40 min
        /// gives 2), negative for a future time. If anything throws, the exception is logged and
        /// Common.MESSAGE_SAVE_TIME_SPAN is returned.
        /// </summary>
        private static int _GetHourToNow(DateTime startTime)
        {
            try
            {
                TimeSpan span = DateTime.Now - startTime;
                return Mathf.RoundToInt((float)span.TotalHours);
            }
            catch (Exception e)
            {

                IHelp.GetLogManager().LogFile(e.ToString());
            }
            return Common.MESSAGE_SAVE_TIME_SPAN;
        }
        #endregion

        #region "生成文件名"
        /// <summary>
        /// Builds one XML path per user and message type under the MessageBox folder, named
        /// "&lt;userId&gt;-&lt;type number&gt;.xml".
        /// </summary>
        private static string _GetFileName(enumMessageType destType)
        {
            return DEST_DIRECTORY + IHelp.GetMainRole().GetUserId() + "-" + (int)destType + ".xml";
        }
        #endregion


        #endregion
    }
}
