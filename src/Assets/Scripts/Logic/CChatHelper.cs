/*
 * Keeps per-conversation chat history in memory, saves it to and loads it from XML files under the
 * user's chat data folder, passes voice/chat SDK callbacks on to the chat manager, and lays out
 * messages that mix text and emoticons on UI labels. CChatGroup holds a list ordered by time and
 * then sender, trimmed to the newest Common.CHAT_CONTENT_COUNT_CACHE entries. Its two counters,
 * m_indexLabor and m_indexSerialized, let Serialize skip the write when nothing has been pushed
 * since the last save. CChatHelper's static callbacks turn SDK content into CChatInfo and hand it
 * to CChatManager, or send uploaded voice URLs. For layout, PushEmotionData splits a message into
 * runs, PreCalcText and PreCalcFace give each run a position by moving a shared pen (fX, fY) and
 * the static CurrentLineCount, and CreateText and CreateFace then build the display objects.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using System.Globalization;

using UnityEngine;

using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Plugin;
using ZaldaDor.Framework.IO;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

namespace ZaldaDor.Logic
{
    /// <summary>
    /// One run of a message: text, or an emoticon sprite name, in strVal. posX/posY are filled by
    /// PreCalcText or PreCalcFace. PushEmotionData sets textType true for text and false for faces.
    /// </summary>
    public class EmotionData
    {
        public bool textType;
        public float posX;
        public float posY;
        public string strVal;

        /// <summary>
        /// Leaves every field at its default: textType false, positions 0 and strVal null. The
        /// PreCalc methods skip runs whose strVal is null or empty.
        /// </summary>
        public EmotionData()
        {
            
        }
    }
    /// <summary>
    /// 一个聊天用户组，属于聊天管理器的数据之一
    /// </summary>
    public class CChatGroup
    {
        /// <summary>
        /// Both counters start equal, so Serialize writes nothing until Push changes m_indexLabor.
        /// Deserialize raises both counters together, so loading alone never triggers a save.
        /// </summary>
        public CChatGroup()
        {
            m_indexLabor = 0;
            m_indexSerialized = 0;
        }

        /// <summary>
        /// 将一个单词的聊天内容推入管理器
        /// </summary>
        /// <param name="info"></param>
        public void Push(CChatInfo info, bool needSort)
        {
            // Bumped on every push, even when the trim below keeps the count unchanged, so
            // GetRefIndex and Serialize still see that something new arrived.
            ++m_indexLabor;
            m_ChatList.Add(info);
            int count = GetCount();
            if (needSort)
            {
                m_ChatList.Sort(_SortFunctor);
            }
            // Keeps only the last CHAT_CONTENT_COUNT_CACHE entries by dropping from the front. For
            // example, with a cache of 100 and 101 entries, index 0 is removed. When sorted, the
            // front is the earliest time; without needSort, it is the earliest inserted.
            if (count > Common.CHAT_CONTENT_COUNT_CACHE)
            {
                m_ChatList.RemoveRange(0, count - Common.CHAT_CONTENT_COUNT_CACHE);
            }
        }
        /// <summary>
        /// 清空这个聊天组
        /// </summary>
        public void Clear()
        {
            // Only m_indexLabor is reset; m_indexSerialized keeps its value from the last save.
            m_indexLabor = 0;
            m_ChatList.Clear();
        }
        /// <summary>
        /// 获取这个聊天组里面聊天内容的条数
        /// </summary>
        /// <returns></returns>
        public int GetCount()
        {
            return m_ChatList.Count;
        }
        /// <summary>
        /// 获取刷新的标识，
        /// 在该组聊天内容中有内容更新时，会改变这个刷新标识，而UI可以通过判定这个标识时候改变来得知，当前聊天组中是否有新插入的内容
        /// </summary>
        /// <returns></returns>
        public int GetRefIndex()
        {
            return m_indexLabor;
        }
        /// <summary>
        /// 获取一个聊天内容
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public CChatInfo GetInfo(int index)
        {
            // Out-of-range indexes give null instead of throwing, so callers must check the
            // result.
            if (0 > index || GetCount() <= index)
            {
                return null;
            }
            return m_ChatList[index];
        }
        /// <summary>
        /// 获取未读内容的数量
        /// </summary>
        /// <returns></returns>
        public int GetUnReadCount()
        {
            int num = 0;
            for(int i = 0; i < m_ChatList.Count; ++i)
            {
                CChatInfo info = m_ChatList[i];
                // Ready messages count as unread, and so do History messages from other users.
                // HistoryReady (the main role's own loaded history) and Read are not counted.
                enumChatMessageState state = info.MessageInfo.State;
                if (state == enumChatMessageState.enumChatMessageState_Ready || (state == enumChatMessageState.enumChatMessageState_History && !(info.UserInfo.IsMainRole())))
                {
                    ++num;
                }
            }
            return num;
        }
        /// <summary>
        /// 将内部聊天内容都设置成已读
        /// </summary>
        public void AllSetToReadState()
        {
            int count = GetCount();
            if (0 == count)
            {
                return ;
            }
            for (int i = 0; i < count; ++i)
            {
                CChatInfo info = GetInfo(i);
                // Entries without message info are skipped rather than failing the whole pass.
                if (info == null || info.MessageInfo == null)
                {
                    continue;
                }
                info.MessageInfo.State = enumChatMessageState.enumChatMessageState_Read;
            }
        }
        /// <summary>
        /// 把聊天内容序列化到本地文件可以使用这个接口
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public bool Serialize(string path)
        {
            // Returns false for an empty path, a failed directory creation, an empty list or no
            // new content. It returns true only after the file has been written.
            if(string.IsNullOrEmpty(path))
            {
                return false;
            }
            //首先检查写路径是否存在，必要时创建
            if(!Directory.Exists(CChatHelper.DEST_DIRECTORY))
            {
                // Creates DEST_DIRECTORY, not the folder of path, so path is expected to lie
                // inside it, as GetFileName produces.
                if (false == CWriteVar.CreateDirectoryFull(CChatHelper.DEST_DIRECTORY))
                {
                    return false;
                }
            }
            //写入条件是聊天列表有内容,或者说聊天内容有新增的时候
            if (null == m_ChatList || m_ChatList.Count == 0
                || m_indexSerialized == m_indexLabor)
            {
                return false;
            }
            // Marked as saved before the document is built, so if a later step fails or throws,
            // the same content is not retried until another Push.
            m_indexSerialized = m_indexLabor;
            XmlDocument doc = CXMLHelper.CreateXmlDocument("root", "1.0", "UTF-8", string.Empty);
            if(null == doc)
            {
                return false;
            }
            // The element lookups below depend on the "root" element made by CreateXmlDocument.
            if (null == doc || null == CXMLHelper.GetXmlNodeByXpath(doc, "root"))
            {
                return false;
            }
           
            int chatCount = m_ChatList.Count;
            int indexStart = 0;
            // Caps the file at the last CHAT_SAVE_MAX_COUNT entries in list order. For example, a
            // cap of 50 with 80 messages gives indexStart 30. A cap of zero or less disables the
            // limit.
            if(Common.CHAT_SAVE_MAX_COUNT > 0 && chatCount > Common.CHAT_SAVE_MAX_COUNT)
            {
                indexStart = chatCount - Common.CHAT_SAVE_MAX_COUNT;
            }
            for (int i = indexStart; i < chatCount; ++i)
            {
                CChatInfo info = m_ChatList[i];
                if(Common.CHAT_SAVE_TIME_SPAN > 0)
                {
                    // Drops messages whose age in whole hours reaches CHAT_SAVE_TIME_SPAN.
                    // GetHourToNow returns that span when the time cannot be parsed, so such
                    // messages are dropped as well.
                    int houres = CChatHelper.GetHourToNow(info.MessageInfo.Time);
                    if(houres >= Common.CHAT_SAVE_TIME_SPAN)
                    {
                        continue;
                    }
                }
                // Only entries whose InfoType equals enumSystemNoticeType_Count are written; any
                // other value is skipped.
                if (info.MessageInfo.InfoType != enumSystemNoticeType.enumSystemNoticeType_Count)
                {
                    continue;
                }
                //write content here
                if (null != info)
                {
                    // These attribute names must match the ones Deserialize reads. The message
                    // type is stored as its integer value.
                    KeyValuePair<string, string>[] attr = new KeyValuePair<string, string>[]
                    {
                        new KeyValuePair<string, string>(CHAT_DATA_KEY_USERID, info.UserInfo.SenderID.ToString()),
                        new KeyValuePair<string, string>(CHAT_DATA_KEY_TIME, info.MessageInfo.Time),
                        new KeyValuePair<string, string>(CHAT_DATA_KEY_CONTENT, info.MessageInfo.ChatContent),
                        new KeyValuePair<string, string>(CHAT_DATA_KEY_TYPE, ((int)info.MessageInfo.Type).ToString()),
                        new KeyValuePair<string, string>(CHAT_DATA_KEY_VOICELEN, info.MessageInfo.VoiceLength.ToString()),
                        new KeyValuePair<string, string>(CHAT_DATA_KEY_SMALLPIC, info.MessageInfo.SmallPic.ToString()),
                    };
                    CXMLHelper.CreateXmlNodeByXPath(doc, "root", "data", string.Empty, attr);
                }
            }
            //writed content
            XmlWriterSettings settings = new XmlWriterSettings();
            // UTF-8 without a byte-order mark.
            settings.Encoding = new UTF8Encoding(false);
            // XmlWriter.Create overwrites any existing file at path, and the using block closes it
            // even if Save throws.
            using(XmlWriter writer = XmlWriter.Create(path, settings))
            {
                doc.Save(writer);
            }
            return true;
        }
        /// <summary>
        /// Reads a file written by Serialize and appends its entries to the current list without
        /// clearing it. Returns false if the file or its root element is missing. Malformed XML
        /// makes doc.Load throw to the caller.
        /// </summary>
        public bool Deserialize(string path)
        {
            if (false == File.Exists(path))
            {
                return false;
            }
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while loading.
            doc.XmlResolver = null;
            doc.Load(path);
            XmlElement refNode = CXMLHelper.GetXmlNodeByXpath(doc, "root");
            
            if (null == refNode)
            {
                return false;
            }
            XmlNodeList list = refNode.ChildNodes;
            for (int i = 0, n = list.Count; i < n; ++i)
            {
                // Text, comment and other non-element children under root are ignored.
                XmlElement child = list.Item(i) as XmlElement;
                if(null == child)
                {
                    continue;
                }

                CChatInfo info = new CChatInfo();

                long SenderId = CMiscHelp.GetXmlElemLong(child, CHAT_DATA_KEY_USERID);
                // Messages sent by the current main role get the manager's self info and the
                // HistoryReady state, which GetUnReadCount does not count. Other messages get only
                // the sender id and the History state.
                if (SenderId == IHelp.GetMainRole().GetUserId())
                {
                    info.UserInfo = CChatManager.GetInstance().GetSelfInfo();
                    info.MessageInfo.SetValue(CMiscHelp.GetXmlElemString(child, CHAT_DATA_KEY_TIME),
                                              CMiscHelp.GetXmlElemString(child, CHAT_DATA_KEY_CONTENT),
                                              enumChatMessageState.enumChatMessageState_HistoryReady,
                                              (enumChatMessageType)CMiscHelp.GetXmlElemInt(child, CHAT_DATA_KEY_TYPE),
                                              CMiscHelp.GetXmlElemFloat(child, CHAT_DATA_KEY_VOICELEN),
                                              CMiscHelp.GetXmlElemString(child, CHAT_DATA_KEY_SMALLPIC));
                }
                else
                {
                    info.UserInfo.SenderID = SenderId;
                    info.MessageInfo.SetValue(CMiscHelp.GetXmlElemString(child, CHAT_DATA_KEY_TIME),
                                               CMiscHelp.GetXmlElemString(child, CHAT_DATA_KEY_CONTENT),
                                                enumChatMessageState.enumChatMessageState_History,
                                                (enumChatMessageType)CMiscHelp.GetXmlElemInt(child, CHAT_DATA_KEY_TYPE),
                                                CMiscHelp.GetXmlElemFloat(child, CHAT_DATA_KEY_VOICELEN),
                                                CMiscHelp.GetXmlElemString(child, CHAT_DATA_KEY_SMALLPIC));
                }
                // Both counters move together, so entries that were only loaded never make
                // Serialize write the file again.
                ++m_indexLabor;
                ++m_indexSerialized;
                m_ChatList.Add(info);
            }
            // Sorted once after all entries are added, then trimmed to the cache size the same way
            // as in Push.
            m_ChatList.Sort(_SortFunctor);
            int size = GetCount();
            if(size > Common.CHAT_CONTENT_COUNT_CACHE)
            {
                m_ChatList.RemoveRange(0, size - Common.CHAT_CONTENT_COUNT_CACHE);
            }
            return true;
        }

        private static readonly string CHAT_DATA_KEY_USERID = "userID";
        private static readonly string CHAT_DATA_KEY_TIME = "time";
        private static readonly string CHAT_DATA_KEY_CONTENT = "content";
        private static readonly string CHAT_DATA_KEY_TYPE = "type";
        private static readonly string CHAT_DATA_KEY_VOICELEN = "voiceLength";
        private static readonly string CHAT_DATA_KEY_SMALLPIC = "smallPic";
        /// <summary>
        /// m_indexLabor counts content changes; m_indexSerialized holds its value at the last save,
        /// and Serialize writes only while the two differ.
        /// </summary>
        private int m_indexLabor;
        private int m_indexSerialized;
        private List<CChatInfo> m_ChatList = new List<CChatInfo>();

        /// <summary>
        /// Puts null entries first, then orders by the time string and, for equal times, by
        /// SenderID. The string comparison matches chronological order only because the times use a
        /// fixed-width, year-first format.
        /// </summary>
        private static int _SortFunctor(CChatInfo lth, CChatInfo rth)
        {
            if (null == lth)
            {
                return (null == rth ? 0 : -1);
            }
            if (null == rth)
            {
                return 1;
            }
            int ret = lth.MessageInfo.Time.CompareTo(rth.MessageInfo.Time);
            if (0 != ret)
            {
                return ret;
            }
            return lth.UserInfo.SenderID < rth.UserInfo.SenderID ? -1 : (lth.UserInfo.SenderID > rth.UserInfo.SenderID ? 1 : 0);
        }
    }
    /// <summary>
    /// 聊天管理的辅助接口和语音引擎交互接口混合管理类
    /// </summary>
    public class CChatHelper
    {
        #region 嘤语语音管理
        /// <summary>
        /// Deletes the recording and stops when uploads are disabled or recordTime is below 500.
        /// Convert.ToInt32 throws if recordTime is not numeric. The ext info looks like
        /// "VOICE|1200|&lt;channel number&gt;", with "|&lt;target id&gt;" added for private chat.
        /// </summary>
        public static void OnStopRecordCallback(string recordTime, string recordFilePath)
        {
            if (CChatManager.GetInstance().bUpLoadAudio() == false || Convert.ToInt32(recordTime) < 500)
            {
                if (!string.IsNullOrEmpty(recordFilePath))
                {
                    CIOVar.DeleteFile(recordFilePath);
                }
                return;
            }
            int channelId = (int)CChatManager.GetInstance().ActiveChannel;
            string extInfo = "VOICE|" + recordTime + "|" + channelId;
            if (CChatManager.GetInstance().ActiveChannel == enumChatChannel.enumChatChannel_Private)
            {
                extInfo += "|" + CChatManager.GetInstance().PrivateTargetID.ToString();
            }
            CYunvaSDK.GetInstance().UpLoad(recordFilePath, extInfo);
        }

        /// <summary>
        /// Ignores negative lengths and uploads whose channel no longer matches the active one. It
        /// then sends the file URL and length as a chat message to the target for that channel.
        /// Other channels, such as World, send nothing.
        /// </summary>
        public static void OnUpLoadCompleteCallback(int channelType, string msgType, string userid, int voiceLen, string fileUrl)
        {
            if (voiceLen < 0 || channelType != (int)CChatManager.GetInstance().ActiveChannel)
            {
                return;
            }
            switch (CChatManager.GetInstance().ActiveChannel)
            {
                case enumChatChannel.enumChatChannel_Private:
                    CChatManager.GetInstance().SendChatMessage(userid, "personal", msgType, fileUrl, voiceLen + "");
                    break;
                case enumChatChannel.enumChatChannel_Guild:
                    CChatManager.GetInstance().SendChatMessage(CChatHelper.GetGuildChannelId(), "guild", msgType, fileUrl, voiceLen + "");
                    break;
                case enumChatChannel.enumChatChannel_Room:
                    // GetDanceChannelId returns null when the role has no room, and that null is
                    // passed on as the target.
                    CChatManager.GetInstance().SendChatMessage(CChatHelper.GetDanceChannelId(), "room", msgType, fileUrl, voiceLen + "");
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Only successful downloads are handled: a voice file raises the flag that starts the play
        /// animation, and an image is just logged.
        /// </summary>
        public static void OnFileCompleteCallback(string resType, bool result, string msg)
        {
            if (!result) { return; }
            switch (resType)
            {
                case "VOICE":
                    CChatManager.GetInstance().IsNeedPlayVoiceAni = true;
                    break;
                case "IMAGE":
                    UnityEngine.Debug.Log("BigImage DownloadCompleted : " + msg
                        + ", CurShow : " + CChatManager.GetInstance().ChatImageIdentifier);
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// A failed send shows a "send later" hint and stores nothing. A successful one is echoed
        /// into the private conversation keyed by the receiver id, with the main role as sender.
        /// </summary>
        public static void OnPrivateSendResultListener(bool bSuccess, CYunvaSDK.ChatContent content)
        {
            if (content == null)
            {
                return;
            }
            if (!bSuccess)
            {
                CMsgManager.GetInstance().PushHint(CTextHelp.GetInstance().GetText("SendChatMsgFailed_Send_later"), false);
                return;
            }
            UnityEngine.Debug.Log("OnPrivateSendResultListener Result :" + bSuccess + ",Content : " + content.GetMessage());
            
            // Convert.ToInt64 throws if the receive id is not numeric.
            long receiveId = Convert.ToInt64(content.GetReceiveId());
            CChatInfo info = new CChatInfo(IHelp.GetMainRole().GetUserId(), CYunvaApi.GetChatType(content), 
                content.GetMessage(), content.GetVoiceLen(), content.GetTime(), content.GetSmallPic());
            info.UserInfo = CChatManager.GetInstance().GetSelfInfo();
            CChatManager.GetInstance().AddPrivateChatData(info, receiveId);
        }
        /// <summary>
        /// Incoming private messages are stored under the sender id, so a conversation is keyed by
        /// the other party in both directions.
        /// </summary>
        public static void OnReceivePrivate(CYunvaSDK.ChatContent content)
        {
            if (content == null)
            {
                return;
            }
            long senderId = Convert.ToInt64(content.GetSenderId());
            CChatInfo info = new CChatInfo(senderId, CYunvaApi.GetChatType(content),
                content.GetMessage(), content.GetVoiceLen(), content.GetTime(), content.GetSmallPic());
            info.UserInfo = new CChatUserInfo(content.GetSenderInfo().PhotoId, senderId, 
                content.GetSenderInfo().Name, content.GetSenderInfo().Sex,
                content.GetSenderInfo().VipLevel, content.GetSenderInfo().MemberLevel,
                content.GetSenderInfo().status, enumOnlineState.enumOnlineState_InLobby);
            CChatManager.GetInstance().AddPrivateChatData(info, senderId);
        }
        public static void OnReceiveChannel(CYunvaSDK.ChatContent content)
        {
            UnityEngine.Debug.Log("OnReceiveChannel");
            if (content == null)
            {
                return;
            }
            // An empty receive id is dropped before any parsing.
            if (string.IsNullOrEmpty(content.GetReceiveId()))
            {
                return;
            }
            long senderId = Convert.ToInt64(content.GetSenderId());
            CChatInfo info = new CChatInfo(senderId, CYunvaApi.GetChatType(content),
                content.GetMessage(), content.GetVoiceLen(), content.GetTime(), content.GetSmallPic());
            info.UserInfo = new CChatUserInfo(content.GetSenderInfo().PhotoId, senderId,
                content.GetSenderInfo().Name, content.GetSenderInfo().Sex, content.GetSenderInfo().VipLevel,
                content.GetSenderInfo().MemberLevel, content.GetSenderInfo().status, enumOnlineState.enumOnlineState_InLobby);

            string receiveId = content.GetReceiveId();
            // enumChatChannel_Count acts as "no match". A receive id without a guild, room or
            // scene prefix leaves it unchanged, and the message is discarded.
            enumChatChannel idx = enumChatChannel.enumChatChannel_Count;
            if (receiveId.StartsWith("guild"))
            {
                UnityEngine.Debug.Log("GuildChat : " + info.GetDesc());
                idx = enumChatChannel.enumChatChannel_Guild;
            }
            else if (receiveId.StartsWith("room"))
            {
                UnityEngine.Debug.Log("RoomChat : " + info.GetDesc());
                idx = enumChatChannel.enumChatChannel_Room;
            }
            else if (receiveId.StartsWith("scene"))
            {
                UnityEngine.Debug.Log("SceneChat : " + info.GetDesc());
                idx = enumChatChannel.enumChatChannel_World;
            }
            if (idx != enumChatChannel.enumChatChannel_Count)
            {
                CChatManager.GetInstance().AddPublicChatData(idx, info);
            }
        }
        /// <summary>
        /// Only sets the flag the UI reads to stop the voice animation.
        /// </summary>
        public static void OnVoicePlayOver(string type, bool bResult, string fileName)
        {
            CChatManager.GetInstance().IsNeedStopVoiceAni = true;
        }
        /// <summary>
        /// 获取公会的ID
        /// </summary>
        /// <returns></returns>
        public static string GetGuildChannelId()
        {
            // A missing GuildId gives "0", while GetDanceChannelId returns null when there is no
            // room.
            return IHelp.GetMainRole().GetNetProperty().GetInt("GuildId", 0).ToString();
        }
        /// <summary>
        /// 获取当前所在跳舞房间的ID
        /// </summary>
        /// <returns></returns>
        public static string GetDanceChannelId()
        {
            int roomId = IHelp.GetMainRole().GetNetProperty().GetInt("RoomId", 0);
            if (0 == roomId)
            {
                UnityEngine.Debug.Log("GetDanceChannelId roomId is 0");
                return null;
            }
            return roomId.ToString();
        }
        #endregion
        #region 文字与表情管理
        /// <summary>
        /// Line counter shared by every PreCalcText and PreCalcFace call. It is only ever
        /// incremented here, so each layout pass starts from whatever value the caller set.
        /// </summary>
        public static int CurrentLineCount { get; set; }

        /// <summary>
        /// Places a text run at pen (fX, fY) inside content.lineWidth, wrapping by recursion and
        /// adding the placed pieces to result in order. It always returns false. Lines are 1.5
        /// times the label's y scale apart.
        /// </summary>
        public static bool PreCalcText(List<EmotionData> result, UILabel content, EmotionData data, ref float fX, ref float fY)
        {
            if (String.IsNullOrEmpty(data.strVal))
                return false;
            
            if (content.maxLineCount > 0 && CurrentLineCount >= content.maxLineCount)
                return false;            
                
            float lineHeight = 1.5f * content.transform.localScale.y;

            {
                if (0 < content.lineWidth)
                {
                    // Writes back to the label, raising any positive lineWidth below 50 to 50.
                    content.lineWidth = Mathf.Max(50, content.lineWidth);

                    float usedWidth = 0;
                    // Gets the longest prefix that fits in the width left on the line, and its
                    // width in usedWidth.
                    string calc = content.font.CalculateEndOfLineThatFits(data.strVal, content.lineWidth - fX, 
                        content.transform.localScale.x, content.supportEncoding, UIFont.SymbolStyle.None, ref usedWidth);


                    // Nothing fits. If fX is under 10 the line is almost empty, so wrapping cannot
                    // help and the run is only logged and dropped. Otherwise the pen moves to a
                    // new line and the whole run is tried again.
                    if (calc.Length == 0)
                    {
                        if (10 > fX)
                        {
                            UnityEngine.Debug.Log("[Warning]: Error PreCalcText Limit!!!!");
                        }
                        else
                        {
                            
                            fX = 0;
                            fY -= lineHeight;
                            ++CurrentLineCount;
                            
                            PreCalcText(result, content, data, ref fX, ref fY);
                        }
                        
                        return false;
                    }
                    else if (calc.Length == data.strVal.Length)
                    {
                        result.Add(data);
                                                
                        data.posX = fX;
                        data.posY = fY;

                        fX += usedWidth;

                    }
                    else
                    {
                        // Splits the run. The fitted prefix stays in data at the current pen, and
                        // the rest goes into a new run placed from x 0 one line lower. For
                        // example, if only "hello " fits from "hello world", "world" is recursed
                        // onto the next line.
                        EmotionData newPending = new EmotionData();
                        newPending.strVal = data.strVal.Substring(calc.Length, (data.strVal.Length - calc.Length));

                        result.Add(data);
                        data.posX = fX;
                        data.posY = fY;

                        data.strVal = calc;
                        fX = 0;
                        fY -= lineHeight;
                        ++CurrentLineCount;

                        PreCalcText(result, content, newPending, ref fX, ref fY);

                    }

                }
                else
                {
                    // With no wrap width, every run stays on one line, and the pen moves by the
                    // printed width times the x scale.
                    result.Add(data);
                        
                    data.posX = fX;
                    data.posY = fY;

                    fX += content.transform.localScale.x * content.font.CalculatePrintedSize(data.strVal, false, UIFont.SymbolStyle.None).x;
                }

            }
            

            return false;
        }

        /// <summary>
        /// Places an emoticon as a fixed box 1.5 times the x scale wide. It returns true only when
        /// wrapping would pass maxLineCount, so the caller can stop; otherwise it returns false.
        /// </summary>
        public static bool PreCalcFace(List<EmotionData> result, UILabel content, EmotionData data, ref float fX, ref float fY)
        {
            
            if (String.IsNullOrEmpty(data.strVal))
                return false;
            
            if (content.maxLineCount > 0 && CurrentLineCount >= content.maxLineCount)
                return false;

            float offsetY = 0;
            
            // Faces use a left pivot, which centres them vertically, so for labels with a bottom
            // or top pivot their y is moved by half a unit of y scale. Centre pivots get no
            // offset.
            switch (content.pivot)
            {
                    case UIWidget.Pivot.BottomLeft:
                    case UIWidget.Pivot.Bottom:
                    case UIWidget.Pivot.BottomRight:
                        offsetY = 0.5f * content.transform.localScale.y;
                        break;
                    
                    case UIWidget.Pivot.TopLeft:
                    case UIWidget.Pivot.Top:
                    case UIWidget.Pivot.TopRight:
                        offsetY = -0.5f * content.transform.localScale.y;
                        break;
                    
                    default:
                        break;
            }
            
            float lfaceWidth = 1.5f * content.transform.localScale.x;

            {
                if(0 < content.lineWidth)
                {
                    // The face does not fit, so it moves to x 0 on a new line and the pen ends
                    // just after it. For example, a scale of 20 gives a 30-wide face; at fX 80
                    // with lineWidth 100, 110 is over the limit, so it wraps and fX becomes 30.
                    if (content.lineWidth < fX +
                        lfaceWidth)
                    {
                        ++CurrentLineCount;
                        // Returns before adding, so a face that would open a line past the limit
                        // is dropped.
                        if (content.maxLineCount > 0 && CurrentLineCount >= content.maxLineCount)
                            return true;

                        result.Add(data);
                       
                        fX = lfaceWidth;
                        fY -= 1.5f * content.transform.localScale.y;
						data.posX = 0;
                        data.posY = fY + offsetY;
                        
                    }
                    else
                    {      
                        result.Add(data);

                        data.posX = fX;
                        data.posY = fY + offsetY;

                        fX += lfaceWidth;

                    }

                    
                }
                else
                {
                    result.Add(data);
                    
                    data.posX = fX;
                    data.posY = fY + offsetY;
                    
                    fX += lfaceWidth;
                }
            }
            
           
            return false;
        }

        /// <summary>
        /// Builds a label for one text run under a shared "emotionRoot" sibling of content, which
        /// is created on first use. It copies the font, colour and scale, and uses a TopLeft pivot
        /// so posX/posY mark the top-left corner.
        /// </summary>
        public static void CreateText(UILabel content, EmotionData data)
        {
            Transform parent = content.transform.parent.Find("emotionRoot");
            if (null == parent)
            {
                // The nested transform initializer sets the parent and resets rotation, position
                // and scale on the new object's transform.
                parent = new GameObject()
                {
                    layer = LayerMask.NameToLayer("ui"),
                    name = "emotionRoot",
                    transform =
                    {
                        parent = content.transform.parent,
                        localRotation = Quaternion.identity,
                        localPosition = Vector3.zero,
                        localScale = Vector3.one,
                    },
                }.transform;
            }
            GameObject go = new GameObject();
            go.layer = LayerMask.NameToLayer("ui");
            go.name = "emotLabel";
            go.transform.parent = parent;
            go.transform.localRotation = Quaternion.identity;
            UILabel label = go.AddComponent<UILabel>();
            label.font = content.font;
            label.pivot = UIWidget.Pivot.TopLeft;
            label.text = data.strVal;
            label.color = content.color;
            go.transform.localPosition = new Vector3(data.posX, data.posY, content.transform.localPosition.z);
            
            Vector3 v  = Vector3.one;
            v.x = content.transform.localScale.x;
            v.y = content.transform.localScale.y;
            go.transform.localScale = v;
        }
        /// <summary>
        /// Builds a sprite for one emoticon under the same "emotionRoot". strVal is the sprite name
        /// in the atlas prefab. If the prefab cannot be loaded, an empty "emotion" object still
        /// stays under the root.
        /// </summary>
        public static void CreateFace(UILabel content, EmotionData data)
        {            
            Transform parent = content.transform.parent.Find("emotionRoot");
            if (null == parent)
            {
                parent = new GameObject()
                {
                    layer = LayerMask.NameToLayer("ui"),
                    name = "emotionRoot",
                    transform =
                    {
                        parent = content.transform.parent,
                        localRotation = Quaternion.identity,
                        localPosition = Vector3.zero,
                        localScale = Vector3.one,
                    },
                }.transform;
            }
            GameObject go = new GameObject();
            go.layer = LayerMask.NameToLayer("ui");
            go.name = "emotion";
            go.transform.parent = parent;
            go.transform.localRotation = Quaternion.identity;
            GameObject atlas = IResourceManager.GetInstance().GetGameObj("ui/chatButton/emoticonsPrefab");
            if (null != atlas)
            {
                Vector3 v = Vector3.one;
                // The 1.5 factor matches lfaceWidth in PreCalcFace, so the drawn size matches the
                // reserved space.
                v.x = 1.5f * content.transform.localScale.x;
                v.y = 1.5f * content.transform.localScale.y;
                
                UISprite sprite = go.AddComponent<UISprite>();
                sprite.atlas = atlas.GetComponent<UIAtlas>();
                sprite.spriteName = data.strVal;
                sprite.pivot = UIWidget.Pivot.Left;
                
                go.transform.localScale = v;
                go.transform.localPosition = new Vector3(data.posX, data.posY, content.transform.localPosition.z);

                Rect imgRect;

                imgRect = new Rect();
                CUIAtlasHelp.GetImageRect(ref imgRect, "ui/chatButton/emoticonsPrefab", data.strVal);
            }
        }

        /// <summary>
        /// Groups message pieces into runs. Text pieces merge into the active run while it is text,
        /// and each face starts its own run. The previous active run is added to listVal when a new
        /// one starts, so the last run stays in active. For example, starting from a new
        /// EmotionData and pushing "a", "b", face "x", "c" gives a list of [initial, "ab", "x"]
        /// with active "c".
        /// </summary>
        public static void PushEmotionData(ref EmotionData active, List<EmotionData> listVal, String textVal, bool bFaceType = false)
        {
            if (bFaceType)
            {
                listVal.Add(active);
                active = new EmotionData();
                active.strVal = textVal;
                active.textType = false;
            }
            else
            {
                if (active.textType)
                {
                    active.strVal += textVal;
                }
                else
                {
                    listVal.Add(active);
                    active = new EmotionData();
                    active.strVal = textVal;
                    active.textType = true;
                }
            }
        }
        #endregion
        #region 语音数据存储辅助
        private static Dictionary<string, int> cn;

        /// <summary>
        /// Builds the path DEST_DIRECTORY + user id + "-" + channel number, adding "-" +
        /// conversationKey for private chat. For example, user 1001 and private key 2002 give
        /// ".../ChatData/1001-&lt;n&gt;-2002.xml".
        /// </summary>
        public static string GetFileName(enumChatChannel channel, long conversationKey)
        {
            string fileName = DEST_DIRECTORY + IHelp.GetMainRole().GetUserId() + "-" + ((int)channel);
            fileName += (channel == enumChatChannel.enumChatChannel_Private 
                        ? "-" + conversationKey + ".xml"
                        : ".xml");
            return fileName;
        }

        //使用例子如：int hours = CChatHelper.GetHourToNow("2015-11-16 13:31:43");
        public static int GetHourToNow(string startTime)
        {
            try
            {
               
                DateTime startDate = DateTime.ParseExact(startTime, CChatManager.s_ChatTimeFormat, CultureInfo.CurrentCulture);
                TimeSpan diff = DateTime.Now - startDate;
                return Mathf.RoundToInt((float)diff.TotalHours);
            }
            catch(Exception ex)
            {
                // Any parse failure is logged, and CHAT_SAVE_TIME_SPAN is returned, which makes
                // Serialize treat the message as expired.
                IHelp.GetLogManager().LogFile(ex.ToString());
            }
            return Common.CHAT_SAVE_TIME_SPAN;
        }
        
        /// <summary>
        /// Recomputed on every access from the user root path. The trailing slash lets GetFileName
        /// append the file name directly.
        /// </summary>
        public static string DEST_DIRECTORY
        {
            get { return CIOVar.GetUserRootPath() + "/ChatData/"; }
        }
        #endregion
    }
}
