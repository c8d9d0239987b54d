/*
 * Keeps all client-side chat state in one lazily created singleton: a message group each for the
 * public, room, guild and world channels, a dictionary of private conversations keyed by user id,
 * and a cache of sender user info. Outgoing text goes either to the game server (personal, room
 * and guild types) or through the SDK wrapper. SDK sends that succeed are echoed back locally
 * through CChatHelper.OnReceiveChannel. Private conversations are created on first access, loaded
 * from their file at that moment, and saved when the private target changes. Boolean flags such as
 * IsPrivateTargetChanged or the channel-data flag are set here and read and reset by UI code.
 * Emoticon text is split on '/', measured, and laid out as separate text and face objects under
 * the label's parent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Net;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Plugin;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Task;

namespace ZaldaDor.Logic
{
    //聊天处理逻辑，定义了聊天控制机制
    public class CChatManager : CSimpleDelayBindWndBase
    {
        #region 全局通用

        /// <summary>
        /// Called by AddPrivateChatData with the message and its conversation key, only when the
        /// sender is not the main role; left null, no callback happens.
        /// </summary>
        public privateMsgArriva m_privateMsgArriva = null;

        /// <summary>
        /// Pattern for the timestamp written by AddSystemInfo; SendChatMessage uses the same
        /// pattern as a literal.
        /// </summary>
        public static string s_ChatTimeFormat = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Creates the instance on the first call and returns the same object after that. The first
        /// call therefore also runs the constructor's atlas registration.
        /// </summary>
        public static CChatManager GetInstance()
        {
            if (s_Instance != null)
            {
                return s_Instance;
            }
            s_Instance = new CChatManager();
            return s_Instance;
        }

        //构造函数，用于初始化一些数据和注册一些消息响应函数
        private CChatManager()
        {
            // The constructor is private, so the only way to build the manager is GetInstance.
            // These two flags come from the base window class's descriptor.
            m_descrip.m_bShow3DModel = false;
            m_descrip.m_ifNeedReturnBtn = false;
            SetOpenChatBtnVisible(true);
            
            // The Count members of both enums act as "nothing active" sentinels;
            // SwitchChannelForced resets the channel to the same value.
            m_activeChannel = enumChatChannel.enumChatChannel_Count;
            m_activeContactLabel = enumChatContactLabel.enumChatContactLabel_Count;
            m_privateTargetID = 0;
            // -1 means no voice message is playing. The ActiveVoiceIndex setter relies on this
            // value to decide whether a change is recorded.
            m_activeVoiceIndex = -1;
            m_ChatVoiceIdentifier = string.Empty;
            m_ChatImageIdentifier = string.Empty;
            m_IsNeedPlayVoiceAni = false;
            m_IsNeedStopVoiceAni = false;
            m_IsNeedShowImage = false;
            m_IsPrivateTargetChanged = false;
            m_IsVoiceIndexChanged = false;
            m_IsChannelDataChanged = false;
            m_bUpLoadAudio = false;
            m_CallerPage = enumPersonPage.PersonPage_MaxVal;
            m_lastShortcutIndexOfWC = -1;
            m_bIsJoinChannel = false;
            m_curChannelNum = 0;

            // Every public channel group is built here. Private conversations start empty and are
            // added one at a time by GetPrivateConversation.
            m_ChatUserList = new List<CChatUserInfo>();
            m_PublicChatList = new CChatGroup();
            m_SceneChatList = new CChatGroup();
            m_GuildChatList = new CChatGroup();
            m_WorldChatList = new CChatGroup();
            m_PrivateChatList = new Dictionary<long, CChatGroup>();
            m_TaskController = new ITaskBase<long>();
            m_ChannelInfo = new CChannelInfo();

            
            // Registers atlas material paths with the base window class through PushAtlasMat.
            PushAtlasMat("ui/chatButton/mat/chat");
            PushAtlasMat("ui/chatButton/mat/chatButton");
            PushAtlasMat("ui/chatButton/mat/chatPhotoBG");
            PushAtlasMat("ui/chatButton/mat/chatTop");

            PushAtlasMat("ui/chatHistory/mat/chatItems");
        }

        /// <summary>
        /// Identifies this window to the page system as PersonPage_Chat.
        /// </summary>
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_Chat;
        }

        //强制切换频道，通知界面切换到目标频道
        public bool SwitchChannelForced(enumChatChannel destChannel)
        {
            // Returns false without changing state when there is no UI camera.
            UnityEngine.Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
            if (null == uiCamera)
            {
                return false;
            }
            // The active channel is reset to the Count sentinel before the broadcast. The actual
            // switch is left to any OnChangeChannelExternal receiver on the UI camera object or
            // its children. DontRequireReceiver keeps a missing receiver from being an error.
            m_activeChannel = enumChatChannel.enumChatChannel_Count;
            uiCamera.gameObject.BroadcastMessage("OnChangeChannelExternal", destChannel, SendMessageOptions.DontRequireReceiver);
            return true;
        }

        public static enumChatChannel GetDefaultChannel()
        {
            // Uses the world channel when the server config allows it, otherwise the public
            // channel. Tips are suppressed so that picking the default never shows a hint.
            return IsChannelEnabled(enumChatChannel.enumChatChannel_World, false) ? enumChatChannel.enumChatChannel_World : enumChatChannel.enumChatChannel_Public;
        }

        //频道是否开放（由服务器配置决定）
        public static bool IsChannelEnabled(enumChatChannel destChannel, bool showTipsWhenDisabled = true)
        {
            // Only the world channel is gated by server config; every other channel is reported
            // enabled.
            bool enabled = true;
            switch (destChannel)
            {
                case enumChatChannel.enumChatChannel_World:
                    // A missing key defaults to 1, so world chat counts as enabled unless the
                    // server sends 0.
                    enabled = CNetServerConfig.GetInstance().GetConfigInt("enableWorldChat", 1) != 0;
                    break;
            }
            if (!enabled && showTipsWhenDisabled)
            {
                // The hint key is the prefix plus the enum's integer value; a channel with value N
                // uses "chat_channel_disable_tip_N".
                CMiscHelp.ShowMessageHint("chat_channel_disable_tip_" + (int)destChannel, true);
            }
            return enabled;
        }

        //消息类型是否开放（由服务器配置决定）
        public static bool IsChatMessageEnabled(enumChatMessageType destType, bool showTipsWhenDisabled = true)
        {
            // Only voice and image messages are gated by server config, each by its own key
            // defaulting to enabled; all other types pass.
            bool enabled = true;
            switch (destType)
            {
                case enumChatMessageType.enumChatMessageType_Voice:
                    enabled = CNetServerConfig.GetInstance().GetConfigInt("enableVoiceChatMsg", 1) != 0;
                    break;
                case enumChatMessageType.enumChatMessageType_Image:
                    enabled = CNetServerConfig.GetInstance().GetConfigInt("enableImageChatMsg", 1) != 0;
                    break;
            }
            if (!enabled && showTipsWhenDisabled)
            {
                CMiscHelp.ShowMessageHint("chat_message_disable_tip_" + (int)destType, true);
            }
            return enabled;
        }

        public bool IsValidPrivateTarget()
        {
            // Outside the private channel there is no target to check, so the answer is always
            // true.
            if (ActiveChannel != enumChatChannel.enumChatChannel_Private)
            {
                return true;
            }
            // GetChatUser returns null for an id of 0 or less and for users not yet cached. A
            // cache miss also sends a user-info request, so the check can fail now and pass once
            // the reply has been added through AddChatUser.
            CChatUserInfo target = GetInstance().GetChatUser(m_privateTargetID);
            if (null == target || string.IsNullOrEmpty(target.UserName))
            {
                string text = CTextHelp.GetInstance().GetText("chat_conversation_target_invalid_tip");
                CMsgManager.GetInstance().PushHintUseTextHelp(text, true);
                return false;
            }
            return true;
        }

        public bool IsValidChannel()
        {
            // Room chat is valid only while the loaded Unity level is named waitingRoom, and guild
            // chat only while the player is in a guild; every other channel is valid.
            switch (ActiveChannel)
            {
                case enumChatChannel.enumChatChannel_Room:
                    return "waitingRoom" == Application.loadedLevelName;
                case enumChatChannel.enumChatChannel_Guild:
                    return CGuildManager.GetInstance().IsAlreayInGuild();
                default:
                    return true;
            }
        }

        //添加系统频道信息（系统频道暂且认为是场景频道，由CChatManager内部添加）
        public void AddSystemInfo(enumSystemNoticeType type, string content)
        {
            // System notices are stored in the room (scene) group, stamped with the current local
            // time and the Ready state.
            CChatGroup chatGroup = GetChatGroup(enumChatChannel.enumChatChannel_Room);
            CChatInfo info = new CChatInfo();
            info.MessageInfo.SetValue(DateTime.Now.ToString(s_ChatTimeFormat), content, type, enumChatMessageState.enumChatMessageState_Ready);
            // Pushed with the flag false, as public channels are; private conversations pass true.
            chatGroup.Push(info, false);
        }

        //添加聊天信息（添加到公共消息和个人消息中）
        public void AddPublicChatData(enumChatChannel curChannel, CChatInfo info)
        {
            // Private messages are refused here because GetChatGroup maps the private channel to
            // the current target's conversation, not to a chosen key; they must go through
            // AddPrivateChatData.
            if (curChannel == enumChatChannel.enumChatChannel_Private)
            {
                IHelp.GetLogManager().LogAuto("[Error] : AddPushChatData!! "); // can not push current channel!!
                return;
            }
            CChatGroup chatGroup = GetChatGroup(curChannel);
            chatGroup.Push(info,false);
        }

        public void AddPrivateChatData(CChatInfo info, long conversationKey)
        {
            // Creates the conversation and loads its file if this is the first message for the
            // key, then pushes with the flag true.
            CChatGroup chatGroup = GetPrivateConversation(conversationKey);
            chatGroup.Push(info,true);

            //添加最近联系人
            CRecentInteractiveObj.AddToRecentInteractive(conversationKey);

            // The sender is compared with the main role's user id, so messages the player sent do
            // not fire the callback.
            if (m_privateMsgArriva != null && info.UserInfo.SenderID != IHelp.GetMainRole().GetUserId())
            {//非自己发的消息才回调
                m_privateMsgArriva(info, conversationKey);
            }
        }

        public int GetUnreadChatCount(long conversationKey)
        {
            // GetPrivateConversation creates a missing conversation, so asking for an unknown key
            // also adds it to the dictionary and loads its file.
            CChatGroup chatGroup = GetPrivateConversation(conversationKey);
            if (chatGroup != null)
            {
                return chatGroup.GetUnReadCount();
            }
            else
            {
                return 0;
            }
        }

        public int GetAllUnreadChatCount()
        {
            // Sums only conversations already in the dictionary; unlike GetUnreadChatCount,
            // nothing new is created.
            int result = 0;
            var iter = m_PrivateChatList.GetEnumerator();
            while (iter.MoveNext())
            {
                result += iter.Current.Value.GetUnReadCount();
            }

            return result;
        }
        
        /// <summary>
        /// Assume that current channel can not be private channel!!!
        /// </summary>
        public void DeleteChatData(enumChatChannel destChannel)
        {
            // Private conversations cannot be cleared here for the same reason they cannot be
            // added through AddPublicChatData; the call only logs.
            if (destChannel == enumChatChannel.enumChatChannel_Private)
            {
                IHelp.GetLogManager().LogAuto("[Error] : DeleteChatData!! "); // can not delete current channel!!
                return;
            }
            CChatGroup chatGroup = GetChatGroup(destChannel);
            chatGroup.Clear();
        }

        /// <summary>
        /// Assume that current channel can not be private channel!!!
        /// </summary>
        public CChatGroup GetChatGroup(enumChatChannel channel)
        {
            // The private channel resolves to the current PrivateTargetID's conversation, created
            // if needed. The Count sentinel or any other value gives null.
            switch (channel)
            {
                case enumChatChannel.enumChatChannel_Public:
                    return m_PublicChatList;
                case enumChatChannel.enumChatChannel_Room:
                    return m_SceneChatList;
                case enumChatChannel.enumChatChannel_Guild:
                    return m_GuildChatList;
                case enumChatChannel.enumChatChannel_Private:
                    return GetPrivateConversation(m_privateTargetID);
                case enumChatChannel.enumChatChannel_World:
                    return m_WorldChatList;
                default:
                    return null;
            }
        }

        public List<long> GetPrivateChatGroupKeys()
        {
            // Returns a new list of the keys, so callers may change it without touching the
            // dictionary.
            List<long> result = new List<long>();
            var iter = m_PrivateChatList.GetEnumerator();
            while (iter.MoveNext())
            {
                result.Add(iter.Current.Key);
            }
            return result;
        }
        public CChatGroup GetPrivateConversation(long destUserID)
        {
            CChatGroup pvcg = null;
            // Looks up the cached conversation first.
            if (m_PrivateChatList.TryGetValue(destUserID, out pvcg))
            {
                return pvcg;
            }
            // The new group is added to the dictionary before DeserializePrivate runs. That method
            // calls back into this one, and the lookup must now succeed, otherwise the two would
            // recurse without end.
            pvcg = new CChatGroup();
            m_PrivateChatList.Add(destUserID, pvcg);
            DeserializePrivate(destUserID);
            return pvcg;
        }

        //根据频道获得聊天记录的数量
        public int GetChatCount(enumChatChannel channel)
        {
            // Routing matches GetChatGroup, so the private channel counts the current target's
            // conversation.
            CChatGroup chatGroup = GetChatGroup(channel);
            return chatGroup.GetCount();
        }

        /// <summary>
        /// 根据频道更新当前数据UserInfo,最弱化处理
        /// </summary>
        public void UpdateUserInfoOfChatData(enumChatChannel channel)
        {
            // A null group is ignored inside the helper, so channels without a group are harmless.
            _UpdateUserInfoOfChatDataInternal(GetChatGroup(channel));
        }
        public void UpdateUserInfoOfChatData()
        {
            // Visits every integer from 0 up to Count minus one. The private step covers only the
            // current target's conversation, not every conversation.
            for (int i = 0; i < (int)enumChatChannel.enumChatChannel_Count; i++)
            {
                UpdateUserInfoOfChatData((enumChatChannel)i);
            }
        }

        //添加某用户信息到已知用户信息列表
        public void AddChatUser(CDataArray msg)
        {
            if (null == msg)
            {
                return;
            }
            // startIndex is pre-incremented, so the eight fields are read from positions 1 through
            // 8 and position 0 is never read. Missing values fall back to -1, or to 0 for the
            // online state.
            int startIndex = 0;
            CChatUserInfo info = new CChatUserInfo();
            info.SenderID    = msg.GetLong(++startIndex, -1);
            info.UserName    = msg.GetWideStr(++startIndex, string.Empty);//因为将旁白频道的处理放在消息处理中，原先读取的时候进行的转换暂且取消，未发现负作用
            info.UserSex     = msg.GetInt(++startIndex, -1);
            info.VipLevel    = msg.GetInt(++startIndex, -1);
            info.UserPhoto   = msg.GetLong(++startIndex, -1);
            info.Status      = msg.GetInt(++startIndex, -1);
            info.OnlineState = (enumOnlineState)msg.GetInt(++startIndex, 0);
            info.MemberLevel = msg.GetInt(++startIndex, -1);
            // Goes through the object overload, which drops ids of 0 or less (including the -1
            // default) and merges with an existing entry.
            AddChatUser(info);

            // Ends the pending request that RequestUserInfo recorded for this id, so a later cache
            // miss may ask the server again.
            TaskController.RemoveTask(info.SenderID);
        }
        public void AddChatUser(CChatUserInfo info)
        {
            // Null info and ids of 0 or less are ignored, so the cache only holds real users.
            if (null == info || info.SenderID <= 0)
            {
                return;
            }
            CChatUserInfo findInfo = m_ChatUserList.Find((CChatUserInfo curInfo) =>
            {
                return curInfo.SenderID == info.SenderID;
            });
            // An existing entry is updated field by field rather than replaced, so CChatInfo
            // objects that already share this instance see the new values. The list therefore
            // keeps one entry per SenderID.
            if (null != findInfo)
            {
                findInfo.UserPhoto = info.UserPhoto;

                findInfo.UserName = info.UserName;
                findInfo.UserSex = info.UserSex;
                findInfo.VipLevel = info.VipLevel;
                findInfo.Status = info.Status;
                findInfo.OnlineState = info.OnlineState;
                findInfo.MemberLevel = info.MemberLevel;
            }
            else
            {
                m_ChatUserList.Add(info);
            }
        }
        public void RefreshOnlineState(long userID, enumOnlineState state)
        {
            // Only users already in the cache are updated; unknown ids are ignored and the refresh
            // flag is left alone.
            CChatUserInfo findInfo = m_ChatUserList.Find((CChatUserInfo curInfo) =>
            {
                return curInfo.SenderID == userID;
            });
            if (null == findInfo)
            {
                return;
            }
            findInfo.OnlineState = state;
            // Tells the contact list UI to redraw; whoever reads the flag is expected to reset it.
            IsNeedRefreshContactList = true;
        }

        //根据用户ID获得用户信息，如果获得不到就会到服务器上请求
        public CChatUserInfo GetChatUser(long userID)
        {
            // Ids of 0 or less yield null without any request.
            if (userID <= 0)
            {
                //case : invalid userID !!
                return null;
            }
            if (userID == IHelp.GetMainRole().GetUserId())
            {
                // The player's own info is rebuilt from the main role on every call instead of
                // being cached.
                return GetSelfInfo();
            }
            CChatUserInfo retInfo = m_ChatUserList.Find((CChatUserInfo curInfo) =>
            {
                return curInfo.SenderID == userID;
            });
            // On a miss a request is sent and null is still returned. For example, the first
            // lookup of an unknown id gives null and sends a request; once the reply passes
            // through AddChatUser, the next lookup returns the cached entry.
            if (null == retInfo)
            {
                // not find, then request it from server!!
                RequestUserInfo(userID);
            }
            return retInfo;
        }
        
        public void RequestUserInfo(long userID)
        {
            // At most one request per user id is in flight; AddChatUser removes the task when the
            // reply is processed.
            if (TaskController.IsProcessing(userID))
            {
                return;
            }
            CDataArray msg = new CDataArray();
            // The request code and the user id are pushed in that order, then Flush sends the
            // message.
            msg.Push(1017);
            msg.Push(userID);
            msg.Flush();

            TaskController.AddTask(userID);
        }

        //发送聊天消息
        /// <summary>
        /// 发送场景语音
        /// <param name="chatContent"> 发送语音内容，当前语音使用云娃SDK，发送一个独特的标识符给服务器，语音平台由唯一标识符对应的pp语音数据  </param>
        /// </summary> 
        public void SendSceneChatMsg(string chatContent)
        {
            // The log runs before the empty check, so empty sends are logged too.
            Debug.Log("SendSceneChatMsg : " + chatContent + ", roomId : " + CChatHelper.GetDanceChannelId());

            if (string.IsNullOrEmpty(chatContent))
            {
                return;
            }
            // A set bit with value 4 in SilenceChannel blocks room chat. For example, 6 has it (6
            // & 4 = 4) and is blocked, while 3 is not. The hint's placeholder is filled from the
            // Silence property.
            int silenceChannel = IHelp.GetMainRole().GetNetProperty().GetInt("SilenceChannel", (int)0);
            if ((silenceChannel & 4) != 0)
            {
                int timeLeft = IHelp.GetMainRole().GetNetProperty().GetInt("Silence", (int)0);
                string text = CTextHelp.GetInstance().GetText("chat_in_silence");
                text = string.Format(text, timeLeft);
                CMsgManager.GetInstance().PushHintUseTextHelp(text, true);
                return;
            }
            // Sensitive words are filtered before sending, and the message goes out as room TEXT
            // to the dance channel id.
            chatContent = CSensitiveWordManager.GetInstance().FilterSensitiveWord(chatContent);
            GetInstance().SendChatMessage(CChatHelper.GetDanceChannelId(), "room", "TEXT", chatContent, string.Empty);
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="chatId">房间Id或是玩家Id等等</param>
        /// <param name="chatType">房间或是个人</param>
        /// <param name="msgType">文本或语音</param>
        /// <param name="msg">文本或语音标识符</param>
        /// <param name="extMsg">扩展消息</param>
        public void SendChatMessage(string chatId, string chatType, string msgType, string msg, string extMsg)
        {
            // A null extMsg is turned into an empty string, so neither send path receives null.
            if (null == extMsg)
            {
                extMsg = string.Empty;
            }
            // Sender details are read fresh from the main role and packed into one string by the
            // SDK wrapper; this string travels with every message.
            long headPhotoId = IHelp.GetMainRole().GetNetProperty().GetLong("HeadPhoto", 0);
            int sexState = IHelp.GetMainRole().GetSex();
            int vip = IHelp.GetMainRole().GetNetProperty().GetInt("Vip", 0);
            int mbshipLv = IHelp.GetMainRole().GetNetProperty().GetInt("mbship_lv", 0);
            string roleName = IHelp.GetMainRole().GetNetProperty().GetWideStr("Name", string.Empty);
            int flag = IHelp.GetMainRole().GetNetProperty().GetInt("NewbieGuideFlag", 0);
            long nUserId = IHelp.GetMainRole().GetUserId();
            string userInfo = CYunvaSDK.SerialUserInfo(headPhotoId, sexState, vip, mbshipLv, roleName, flag, nUserId);
            // Only the personal, room and guild types go to the game server; any other type, such
            // as the "scene" type used for world chat, goes through the SDK.
            if ("personal".CompareTo(chatType) == 0 || "room".CompareTo(chatType) == 0 || "guild".CompareTo(chatType) == 0)
            {
                //发送消息给服务器
                CCustomMsgProcChat.SendChatMessage(chatId, chatType, msgType, msg, extMsg, userInfo);
            }
            else
            {
                bool bOk = CYunvaSDK.GetInstance().SendMessage(chatId, msgType, msg, userInfo);
                if (bOk)
                {
                    // On a successful SDK send the message is echoed locally with a key equal to
                    // chatId for personal chats, or chatType followed by chatId otherwise; "scene"
                    // with chat id "12" gives "scene12".
                    string key = chatId;
                    if ("personal".CompareTo(chatType) != 0)
                    {
                        key = chatType + chatId;
                    }
                    string chatItemId = IHelp.GetMainRole().GetUserId().ToString();
                    // The echo is stamped with the current time and the player's own user id as
                    // sender, and the same serialized user info.
                    CYunvaSDK.ChatContent retContent = new CYunvaSDK.ChatContent(false, key,  //不是离线消息
                                                                                    msgType,
                                                            System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                                                                                    chatItemId,
                                                                                    extMsg,
                                                                                    userInfo,
                                                                                     msg);
                    CChatHelper.OnReceiveChannel(retContent);
                }
            }
        }

        //解析表情
        /// <summary>
        /// 表情解析关键字符 ／ 
        /// UI_Face_01/UI_Face_02
        /// </summary>
        public Vector2 SelectEmoticons(string content, UILabel label)
        {
            // Uses VIP level 0, which always colors the label with the VIP0 entry.
            return SelectEmoticons(content, label, 0);
        }

        /// <summary>
        /// 修改语句为 
        /// UI_Face_01/UI_Face_02 4
        /// 最后一个数字表示vip等级，用于文字的染色显示
        /// </summary>
        public Vector2 SelectEmoticons(string content, UILabel label, int vipLevel)
        {
            // Removes the emoticon objects from any earlier call first, so repeated calls on a
            // label do not pile up. An empty content, a missing label or a missing font gives a
            // zero size.
            ClearEmoticons(label);
            if (string.IsNullOrEmpty(content)
                || null == label
                || null == label.font)
            {
                return Vector2.zero;//不是错误，未绑定字体或内容为空
            }
            
            // Levels the VIP manager rejects fall back to the VIP0 color.
            if (CVipManager.GetInstance().IsValid(vipLevel))
            {
                label.color = NGUITools.ParseColor(ColorMap.GetColorValue("VIP" + vipLevel), 0);
            }
            else
            {
                label.color = NGUITools.ParseColor(ColorMap.GetColorValue("VIP0"), 0);
            }

            // With no '/' the whole content is plain label text, and the size comes from the
            // label's measured draw size.
            string[] parts = content.Split('/');
            if (1 >= parts.Length)
            {
                label.text = content;
                return new Vector2( CFontHelp.GetDrawPixelWidth(label), CFontHelp.GetDrawPixelHeight(label));
            }

            List<EmotionData> retList = new List<EmotionData>();
            // curText gathers consecutive text; the part before the first '/' starts it.
            EmotionData curText = new EmotionData();
            curText.textType = true;
            curText.strVal = parts[0];

            CChatHelper.CurrentLineCount = 0;

            for (int i = 1; i < parts.Length; i++)
            {
                // A segment shorter than two characters cannot hold an emoticon key and is added
                // as text.
                if (parts[i].Length < 2)
                {//小于2的无效表情直接作为文字处理
                    CChatHelper.PushEmotionData(ref curText, retList, parts[i]);
                    continue;
                }
                //字符串分离
                string biaoQingKey = string.Empty;
                // The slash is put back for the lookup. On a match the icon name is returned and
                // the matched key, slash included, is written into biaoQingKey.
                string iconName = CEmotionConfig.GetInstance().TryGetEmotionIndex("/" + parts[i], ref biaoQingKey);
                if (!string.IsNullOrEmpty(iconName))
                {
                    CChatHelper.PushEmotionData(ref curText, retList, iconName, true);
                    // keyLen is the key length without its slash, which is how many characters of
                    // the segment the key used up. For "UI_Face_01hello", key "/UI_Face_01" has
                    // length 11, so keyLen is 10, restLen is 5 and "hello" follows as text.
                    int keyLen = biaoQingKey.Length - 1;
                    int restLen = parts[i].Length - keyLen;
                    if (restLen > 0)
                    {
                        CChatHelper.PushEmotionData(ref curText, retList, parts[i].Substring(keyLen));
                    }
                }
                else
                {
                    // An unknown key stays as literal text with its slash restored.
                    CChatHelper.PushEmotionData(ref curText, retList, "/" + parts[i]);
                }
            }
            // Adds the last pending text so trailing text is not lost.
            retList.Add(curText);
            // 1. 只有一个文字节点，表情数量为0
            if (retList.Count < 2
                && retList[0].textType)
            {
                // When parsing produced a single text node and no faces, the label just shows the
                // original content.
                label.text = content;
                return new Vector2(CFontHelp.GetDrawPixelWidth(label), CFontHelp.GetDrawPixelHeight(label));
            }

            // Only the three left pivots count as left-aligned; every other pivot takes the
            // shifted branch below.
            bool isAlignLeft = UIWidget.Pivot.Left == label.pivot
                || UIWidget.Pivot.BottomLeft == label.pivot
                || UIWidget.Pivot.TopLeft == label.pivot;

            // The PreCalc helpers advance the shared offsets and fill the two lists.
            // currentMaxOffsetX keeps the widest horizontal offset reached. A currentOffsetY below
            // -0.5 is treated below as the layout having wrapped past the first line.
            float currentOffsetX = 0f, currentOffsetY = 0f, currentMaxOffsetX = 0f;
            List<EmotionData> textList = new List<EmotionData>();
            List<EmotionData> faceList = new List<EmotionData>();
            for (int i = 0, isize = retList.Count; i < isize; i++)
            {
                if (retList[i].textType)
                {
                    CChatHelper.PreCalcText(textList, label, retList[i], ref currentOffsetX, ref currentOffsetY);
                }
                else
                {
                    CChatHelper.PreCalcFace(faceList, label, retList[i], ref currentOffsetX, ref currentOffsetY);
                }
                currentMaxOffsetX = Mathf.Max(currentMaxOffsetX, currentOffsetX);
            }
            Vector2 retVector2 = Vector2.zero;
            if (isAlignLeft)
            {
                //偏移叠加
                for (int i = 0; i < textList.Count; i++)
                {
                    // Left-aligned pieces are moved by the label's local position, so they start
                    // where the label starts.
                    textList[i].posX += label.transform.localPosition.x;
                    textList[i].posY += label.transform.localPosition.y;
                }
                for (int i = 0; i < faceList.Count; i++)
                {
                    faceList[i].posX += label.transform.localPosition.x;
                    faceList[i].posY += label.transform.localPosition.y;
                }
            }
            else
            {
                float center =label.transform.localPosition.x- ((-0.5f > currentOffsetY) ? label.lineWidth : currentMaxOffsetX);
                for (int i = 0; i < textList.Count; i++)
                {
                    textList[i].posX += center;
                    textList[i].posY += label.transform.localPosition.y; ;
                }
                for (int i = 0; i < faceList.Count; i++)
                {
                    faceList[i].posX += center;
                    faceList[i].posY += label.transform.localPosition.y; ;
                }
            }
            // Returned size: wrapped text is lineWidth wide and the wrapped depth plus 1.5 label
            // scales tall. An offset of -40 with scale y 20 gives 40 + 30 = 70. Unwrapped text is
            // the widest run wide and 1.5 scales tall.
            if (-0.5f > currentOffsetY)
            {
                retVector2.x = label.lineWidth;
                retVector2.y = -currentOffsetY + 1.5f * label.transform.localScale.y;
            }
            else
            {
                retVector2.x = currentMaxOffsetX;
                retVector2.y = 1.5f * label.transform.localScale.y;
            }
            // Objects are created only after all positions are final.
            for (int i = 0; i < textList.Count; i++)
            {
                CChatHelper.CreateText(label, textList[i]);
            }
            for (int i = 0; i < faceList.Count; i++)
            {
                CChatHelper.CreateFace(label, faceList[i]);
            }
            textList = null;
            faceList = null;

            retList = null;

            // The label's own text is cleared so only the generated text and face objects show.
            label.text = string.Empty;
            return retVector2;

        }

        public void ClearEmoticons(UILabel label)
        {
            // Looks for the "emotionRoot" child under the label's parent, where the created
            // objects are expected; with no label or no such child nothing happens.
            Transform pTransform = null != label ? label.transform.parent : null;
            Transform child = null != pTransform ? pTransform.Find("emotionRoot") : null;
            if (null != child)
            {
                Transform[] transArray = child.GetComponentsInChildren<Transform>();
                for (int i = 0; i < transArray.Length; i++)
                {
                    // Each transform is detached before Destroy. Unity destroys objects only at
                    // the end of the frame, and detaching keeps a Find("emotionRoot") later in the
                    // same frame from returning the dying root.
                    transArray[i].parent = null;
                    GameObject.Destroy(transArray[i].gameObject);
                }
                child.parent = null;
                GameObject.Destroy(child.gameObject);
            }
        }

        public CChatUserInfo GetSelfInfo()
        {
            // Returns null when there is no main role; otherwise a new object is built on every
            // call with the online state fixed to InLobby.
            CMainRole pRole = IHelp.GetMainRole();
            if (null == pRole)
            {
                return null;
            }
            return new CChatUserInfo(
                            pRole.GetNetProperty().GetLong("HeadPhoto", 0),
                            pRole.GetUserId(),
                            pRole.GetNetProperty().GetWideStr("Name", string.Empty),
                            pRole.GetSex(),
                            pRole.GetNetProperty().GetInt("Vip", 0), 
                            pRole.GetNetProperty().GetInt("mbship_lv", 0), pRole.GetNetProperty().GetInt("NewbieGuideFlag", 0),
                            enumOnlineState.enumOnlineState_InLobby);
        }

        public void SerializePrivateAll()
        {
            // Writes every conversation in the dictionary to its own private-channel file named
            // from its key.
            if (m_PrivateChatList.Count == 0)
            {
                return;
            }
            var iter = m_PrivateChatList.GetEnumerator();
            while (iter.MoveNext())
            {
                iter.Current.Value.Serialize(CChatHelper.GetFileName(enumChatChannel.enumChatChannel_Private, iter.Current.Key));
            }
        }

        public void SerializePrivate(long conversationKey)
        {
            // GetPrivateConversation creates and loads a missing conversation, so saving an
            // unknown key first reads its file, then writes it back.
            CChatGroup chatGroup = GetPrivateConversation(conversationKey);
            if (null != chatGroup)
            {
                chatGroup.Serialize(CChatHelper.GetFileName(enumChatChannel.enumChatChannel_Private, conversationKey));
            }
        }

        public void DeserializePrivate(long conversationKey)
        {
            // When reached from GetPrivateConversation the group was just added; called directly
            // for a known key, it loads that key's file into the existing group again.
            CChatGroup chatGroup = GetPrivateConversation(conversationKey);
            if (null != chatGroup)
            {
                chatGroup.Deserialize(CChatHelper.GetFileName(enumChatChannel.enumChatChannel_Private, conversationKey));
            }
        }
        #endregion

        #region 全局接口
        /// <summary>
        /// Holds the Count sentinel until a real channel is chosen.
        /// </summary>
        public enumChatChannel ActiveChannel
        {
            get { return m_activeChannel; }
            set { m_activeChannel = value; }
        }

        public enumChatContactLabel ActiveContactLabel
        {
            get { return m_activeContactLabel; }
            set { m_activeContactLabel = value; }
        }

        /// <summary>
        /// The setter saves the outgoing conversation before switching, raises
        /// IsPrivateTargetChanged, then gets or creates the new conversation and marks all of it
        /// read. Setting the same id again still saves and marks read.
        /// </summary>
        public long PrivateTargetID
        {
            get { return m_privateTargetID; }
            set
            {
                SerializePrivate(m_privateTargetID);
                m_privateTargetID = value;
                m_IsPrivateTargetChanged = true;

                CChatGroup pvcg = GetPrivateConversation(m_privateTargetID);
                if (null != pvcg)
                {
                    pvcg.AllSetToReadState();
                }
            }
        }

        /// <summary>
        /// Only real changes count, and the previous index is recorded only when it was not -1.
        /// Going from -1 to 3 sets no flag; from 3 to 5 sets IsVoiceIndexChanged with last index 3;
        /// from 5 to 5 does nothing.
        /// </summary>
        public int ActiveVoiceIndex
        {
            get { return m_activeVoiceIndex; }
            set
            {
                if (value != m_activeVoiceIndex)
                {
                    if (m_activeVoiceIndex != -1)
                    {
                        m_IsVoiceIndexChanged = true;
                        m_lastActiveVoiceIndex = m_activeVoiceIndex;
                    }
                    m_activeVoiceIndex = value;
                }
            }
        }

        /// <summary>
        /// Stays at the field default 0 until the setter records a change.
        /// </summary>
        public int LastAactiveVoiceIndex
        {
            get { return m_lastActiveVoiceIndex; }
        }

        public string ChatVoiceIdentifier
        {
            get { return m_ChatVoiceIdentifier; }
            set { m_ChatVoiceIdentifier = value; }
        }

        public string ChatImageIdentifier
        {
            get { return m_ChatImageIdentifier; }
            set { m_ChatImageIdentifier = value; }
        }

        /// <summary>
        /// These flags have no side effects; they are set by chat code and cleared by whoever acts
        /// on them.
        /// </summary>
        public bool IsNeedPlayVoiceAni
        {
            get { return m_IsNeedPlayVoiceAni; }
            set { m_IsNeedPlayVoiceAni = value; }
        }

        public bool IsNeedStopVoiceAni
        {
            get { return m_IsNeedStopVoiceAni; }
            set { m_IsNeedStopVoiceAni = value; }
        }

        public bool IsNeedShowImage
        {
            get { return m_IsNeedShowImage; }
            set { m_IsNeedShowImage = value; }
        }

        public bool IsPrivateTargetChanged
        {
            get { return m_IsPrivateTargetChanged; }
            set { m_IsPrivateTargetChanged = value; }
        }

        public bool IsVoiceIndexChanged
        {
            get { return m_IsVoiceIndexChanged; }
            set { m_IsVoiceIndexChanged = value; }
        }

        //必须在打开ChatWindow时设置，用于提供当前添加好友方式所对应的Caller页面，保证在添加好友后能够返回原来的页面
        public enumPersonPage CallerPage
        {
            get { return m_CallerPage; }
            set { m_CallerPage = value; }
        }

        /// <summary>
        /// The WC shortcut index starts at -1, while the private one is left at the field default
        /// 0.
        /// </summary>
        public int LastShortcutIndexOfWC
        {
            get { return m_lastShortcutIndexOfWC; }
            set { m_lastShortcutIndexOfWC = value; }
        }
        public int LastShortcutIndexOfPrivate
        {
            get { return m_lastShortcutIndexOfPrivate; }
            set { m_lastShortcutIndexOfPrivate = value; }
        }

        public bool IsNeedRefreshContactList
        {
            get { return m_IsNeedRefreshContactList; }
            set { m_IsNeedRefreshContactList = value; }
        }

        /// <summary>
        /// Holds the user ids with an outstanding user-info request, shared by RequestUserInfo and
        /// AddChatUser.
        /// </summary>
        public ITaskBase<long> TaskController
        {
            get { return m_TaskController; }
        }

        /// <summary>
        /// Set by RequestWorldChannelList; reset through SetChanneled once the UI has read the new
        /// channel data.
        /// </summary>
        public bool IsChannelUpdata()
        {
            return m_IsChannelDataChanged;
        }

        public void SetChanneled(bool b)
        {
            m_IsChannelDataChanged = b;
        }

        public CChannelInfo GetChannelData()
        {
            return m_ChannelInfo;
        }
        #endregion

        #region 世界频道
        //频道号是从 1 起的任一正数 (949 进入, 1090 回答所在频道), 按页列出: 第 pageindex 页, 每页 pagesize 个, 后面总还有一页
        public void RequestWorldChannelList(int pagesize, int pageindex)
        {
            // The page list is built locally with no network call. pageindex is raised to at least
            // 1, and maxPage is always one more. With pagesize 10 and pageindex 3 the list is "21"
            // to "30" and maxPage 4. A pagesize of 0 or less leaves it empty.
            m_ChannelInfo.curChannelId = GetWorldChannel();
            m_ChannelInfo.curPage = Mathf.Max(1, pageindex);
            m_ChannelInfo.maxPage = m_ChannelInfo.curPage + 1;
            m_ChannelInfo.channelList.Clear();
            for (int i = 1; i <= pagesize; ++i)
            {
                m_ChannelInfo.channelList.Add(((m_ChannelInfo.curPage - 1) * pagesize + i).ToString());
            }
            SetChanneled(true);
        }
        /// <summary>
        /// //服务器返回当前频道有多少人
        /// </summary>
        /// <param name="channelId"></param>
        /// <param name="num"></param>
        public void onChannelNum(int channelId, int num)
        {
            // Only the count is stored; channelId is ignored.
            m_curChannelNum = num;
        }

        public int GetCurChannelNum()
        {
            return m_curChannelNum;
        }

        public void onChooseChannel(int result, int newid, int oldid)
        {
            // Only result 1 counts as success; the SDK then joins the chat room named by the new
            // id.
            if (result == 1)
            {
                CYunvaSDK.GetInstance().joinChat(newid.ToString());

                // The first success only records the channel: no clear and no hint.
                if (m_bIsJoinChannel == false)
                {
                    m_bIsJoinChannel = true;
                    OnUpdataChannelData(newid.ToString()); //默认频道
                    return;
                }
                
                // Later switches empty the world channel group, since its messages belonged to the
                // previous channel.
                CChatGroup chatGroup = GetInstance().GetChatGroup(enumChatChannel.enumChatChannel_World);
                if (chatGroup != null)
                {
                    chatGroup.Clear();
                }

                {
                    string chanelStr = CTextHelp.GetInstance().GetText("channel_switching_success");
                    chanelStr = string.Format(chanelStr, newid);
                    // The first switch after the initial join is silent; hints appear from the
                    // next switch on.
                    if (m_IsFirstChooseChannel)
                    {
                        m_IsFirstChooseChannel = false;
                    }
                    else
                    {
                        CMiscHelp.ShowMessageHint(chanelStr, true);
                    }
                    OnUpdataChannelData(newid.ToString());
                }
            }
            else
            {
                // The failure hint key ends in the result code; result 3 gives
                // "channel_switching_failure3".
                CMiscHelp.ShowMessageHint("channel_switching_failure" + result, true);
            }
        }
        public void OnUpdataChannelData(string strChannel)
        {
            // Null until the first successful channel choice, so the world page request and world
            // send use null before that.
            m_worldChannel = strChannel;
        }
        public string GetWorldChannel()
        {
            return m_worldChannel;
        }

        public void onWorldChatResult(CDataArray msg)
        {
            // Result 0 at position 1 means the text at position 2 may be sent. It goes out as type
            // "scene", which takes the SDK path in SendChatMessage.
            int result = msg.GetInt(1);
            if (result == 0)
            {
                string tmp = msg.GetWideStr(2);
                SendChatMessage(GetWorldChannel(), "scene", "TEXT", tmp, string.Empty);
            }
        }

        //加入聊天频道
        public void joinChannel()
        {
            // The joined flag is set only in onChooseChannel, so every call before the first
            // successful reply sends another join request.
            if (true == m_bIsJoinChannel)
            {
                return;
            }

            CDataArray data = new CDataArray();
            // Pushes the join request code and a 0 argument, then sends.
            data.Push(949);
            data.Push(0);
            data.Flush();
        }
        #endregion

        #region 打开聊天界面的按钮
        /// <summary>
        /// The flag is set to true by the constructor.
        /// </summary>
        public bool IsShowOpenChatBtn()
        {
            return m_is_open_chat_btn_visible;
        }
        public void SetOpenChatBtnVisible(bool bVisible)
        {
            m_is_open_chat_btn_visible = bVisible;
        }
        #endregion

        #region 上传录音
        /// <summary>
        /// Plain flag for the recording upload state, read and set by voice code.
        /// </summary>
        public bool bUpLoadAudio()
        {
            return m_bUpLoadAudio;
        }

        public void SetbUpLoadAudio(bool b)
        {
            m_bUpLoadAudio = b;
        }
        #endregion

        #region 内部
        /// <summary>
        ///  //根据状态和飘泊类型，获得聊天记录的数量
        /// </summary>
        private int _GetChatDataCountByState(List<CChatInfo> list, bool exceptSystemTips)
        {
            // A null list counts as 0.
            if (null == list)
            {
                return 0;
            }
            int result = 0;
            for (int i = 0, cnt = list.Count; i < cnt; i++)
            {
                // Without the filter every entry counts. With it, only entries whose InfoType is
                // the Count sentinel, meaning not a system notice, are counted; 5 entries with 2
                // notices gives 3.
                if (!exceptSystemTips
                    || list[i].MessageInfo.InfoType == enumSystemNoticeType.enumSystemNoticeType_Count)
                {
                    result++;
                }
            }
            return result;
        }
        /// <summary>
        /// Messages already in the Changed state are skipped, so each Ready message is updated at
        /// most once. GetChatUser may send a request for a sender not yet cached.
        /// </summary>
        private void _UpdateUserInfoOfChatDataInternal(CChatGroup groupVal)
        {
            if (null == groupVal)
            {
                return;
            }
            for (int i = 0, cnt =  groupVal.GetCount(); i < cnt; i++)
            {
                CChatInfo data = groupVal.GetInfo(i);
                if (enumChatMessageState.enumChatMessageState_Ready == data.MessageInfo.State
                    || enumChatMessageState.enumChatMessageState_History == data.MessageInfo.State)
                {
                    // Missing users are skipped this time and picked up on a later pass once their
                    // info arrives.
                    CChatUserInfo info = GetChatUser(data.UserInfo.SenderID);
                    if (null != info)
                    {
                        //更新用户映射信息
                        data.UserInfo = info;
                        // The message now shares the cached user object. Ready becomes Changed so
                        // the UI redraws it, while History stays History.
                        data.MessageInfo.State = enumChatMessageState.enumChatMessageState_Ready == data.MessageInfo.State ? enumChatMessageState.enumChatMessageState_Changed
                                                                                                                            : enumChatMessageState.enumChatMessageState_History;
                    }
                }
            }
        }
        #endregion

        #region 成员变量
        private static CChatManager s_Instance = null;
        private enumChatChannel m_activeChannel;								//活动频道
        private enumChatContactLabel m_activeContactLabel;						//活动联系人标签
        /// <summary>
        /// Zero means no private target has been chosen.
        /// </summary>
        private long m_privateTargetID;											//联系人ID(不保证对方在线)

        private int m_activeVoiceIndex;											//当前播放语音Index
        private int m_lastActiveVoiceIndex;
        private string m_ChatVoiceIdentifier;									//语音唯一索引
        private string m_ChatImageIdentifier;

        private bool m_IsNeedPlayVoiceAni;										//判断弹出对话框时是否需要播放声音动画
        private bool m_IsNeedStopVoiceAni;										//判断关闭对话框时是否需要停止声音动画I
        private bool m_IsNeedShowImage;										    //判断弹出对话框时是否需要显示对话图片
        private bool m_IsPrivateTargetChanged;
        private bool m_IsVoiceIndexChanged;

        private enumPersonPage m_CallerPage;
        /// <summary>
        /// Searched linearly by SenderID; AddChatUser keeps at most one entry per id.
        /// </summary>
        private List<CChatUserInfo> m_ChatUserList;							//用户csv的映射表
        private bool m_IsNeedRefreshContactList;
        private CChatGroup m_PublicChatList;									//所有聊天频道的消息，聊天频道是我们提供给所有人的。属于公有频道
        private CChatGroup m_SceneChatList;									    //场景聊天频道的消息，场景聊天频道是按照场景类型来划分的。属于公有频道
        private CChatGroup m_GuildChatList;                                     //公会频道的消息
        private CChatGroup m_WorldChatList;                                     //世界频道的消息
        /// <summary>
        /// Keyed by the other user's id, which also names the conversation's file.
        /// </summary>
        private Dictionary<long, CChatGroup> m_PrivateChatList;						//所有私聊聊天频道的消息
        private ITaskBase<long> m_TaskController;								//任务控制器
        private CChannelInfo m_ChannelInfo;										//所有频道的信息
        private bool m_IsChannelDataChanged;										//标识频道数据发生改变
        private int m_lastShortcutIndexOfWC = -1;
        private int m_lastShortcutIndexOfPrivate;
        /// <summary>
        /// Used up by the first channel switch after the initial join in onChooseChannel.
        /// </summary>
        private bool m_IsFirstChooseChannel = true;                             //是否为聊天系统建立后第一次选择频道
        private string m_worldChannel;                                        //世界频道名
        private bool m_bUpLoadAudio;                                            //上传语音状态标识
        #region 云娃聊天
        private bool m_bIsJoinChannel;														//是否加入聊天频道
        private int m_curChannelNum;                                            //频道号下的人数
        #endregion
        private bool m_is_open_chat_btn_visible;
        #endregion
    }
}
