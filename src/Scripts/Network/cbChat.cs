/*
 * Handles chat traffic in both directions. Incoming public chat is decoded into user and message
 * records, stored in the chat manager and shown on the speaker. Private, scene and guild messages
 * only take their text payload and wrap it in a ChatContent. Outgoing messages are built as
 * ChatContent, then encoded with a per-channel message number and flushed. Channel switch and
 * channel count replies are passed through to the chat manager.
 */
using System;
using static ZaldaDor.Framework.Plugin.CYunvaSDK;
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Net
{
    public static class CCustomMsgProcChat
    {
        #region Network_CustomMsgProc_Chat

        /// <summary>
        /// The result code picks a localized text by suffix, for example 2 gives key
        /// "chat_send_public_result_2"; the hint is pushed without the flag that other hints here
        /// set.
        /// </summary>
        public static void OnChatPublicResult(CDataArray msg)
        {
            if (msg == null)
            {
                return;
            }
            int nCurIndex = 0;
            int nRetResult = msg.GetInt(++nCurIndex);
            string resultCode = "chat_send_public_result_" + nRetResult;
            string text = ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText(resultCode);
            CMsgManager.GetInstance().PushHint(text, false);
        }

        public static void OnChatPublic(CDataArray msg)
        {
            // The field order is: sender ID, name, sex, level, head photo ID, VIP level, member
            // level, text.
            int nCurIndex = 0;
            long fromUserID = msg.GetLong(++nCurIndex);
            string name = msg.GetWideStr(++nCurIndex);
            int sex = msg.GetInt(++nCurIndex);
            int level = msg.GetInt(++nCurIndex);
            long photoHeadID = msg.GetLong(++nCurIndex);
            int vipLevel = msg.GetInt(++nCurIndex);
            int member_level = msg.GetInt(++nCurIndex);
            string message = msg.GetWideStr(++nCurIndex);

            CChatInfo info = new CChatInfo();
            // The sender's online state is not on the wire and is always set to in-lobby.
            info.UserInfo.SetValue(photoHeadID, fromUserID, name, sex, level, member_level, vipLevel, enumOnlineState.enumOnlineState_InLobby);
            var s_ChatTimeFormat = ZaldaDor.Logic.CChatManager.s_ChatTimeFormat;
            // The timestamp is the local time of receipt, formatted with the chat manager's shared
            // format, not a time sent by the server.
            string e = DateTime.Now.ToString(s_ChatTimeFormat);
            info.MessageInfo.SetValue(e, message, enumChatMessageState.enumChatMessageState_Ready, enumChatMessageType.enumChatMessageType_Text);

            // The message is stored in the public channel history and also pushed to the speaker
            // display.
            ZaldaDor.Logic.CChatManager.GetInstance().AddPublicChatData(enumChatChannel.enumChatChannel_Public, info);
            CSpeaker.GetInstance().PushSpeaker(info.UserInfo, message);
        }

        public static void OnChatPrivate(CDataArray msg)
        {
            int nCurIndex = 0;
            // Only the sender ID and one string are read. The ID is not passed on; the string
            // becomes the ChatContent payload.
            long fromUserID = msg.GetLong(++nCurIndex);
            string name = msg.GetWideStr(++nCurIndex);

            CChatHelper.OnReceivePrivate(new ChatContent(name));
        }

        public static void OnChatPrivateMyself(CDataArray msg)
        {
            int nCurIndex = 0;
            // Handles the echo of the local player's own private message; the string is reported
            // as a successful send.
            long reciverUserId = msg.GetLong(++nCurIndex);
            string name = msg.GetWideStr(++nCurIndex);

            CChatHelper.OnPrivateSendResultListener(true, new ChatContent(name));
        }

        /// <summary>
        /// Scene and guild messages share one channel callback; only the string payload is used.
        /// </summary>
        public static void OnChatScene(CDataArray msg)
        {
            int nCurIndex = 0;
            long fromUserID = msg.GetLong(++nCurIndex);
            string name = msg.GetWideStr(++nCurIndex);

            CChatHelper.OnReceiveChannel(new ChatContent(name));
        }

        public static void OnChatGuild(CDataArray msg)
        {
            int nCurIndex = 0;
            long fromUserID = msg.GetLong(++nCurIndex);
            string name = msg.GetWideStr(++nCurIndex);

            CChatHelper.OnReceiveChannel(new ChatContent(name));
        }

        /// <summary>
        /// Encodes the content for the given channel and flushes it. Unknown channel types, a null
        /// content, or a personal receive ID that is not numeric all send nothing.
        /// </summary>
        public static void SendChatMessage(string chatType, ChatContent chatContent)
        {
            if (chatContent == null)
            {
                return;
            }

            CDataArray s = new CDataArray();
            switch (chatType)
            {
                case "guild"://共会
                    // The guild layout is message number 922 followed by the serialized content.
                    s.Push(922);//922 int(sServer_Msg_ID消息类型（协议号）该消息固定为922);
                    s.Push(
                        chatContent.Serialize());
                    //std::wstring wsChatContent(文本聊天内容);
                    s.Flush();
                    break;
                case "personal"://私聊
                    long targetId = 0;
                    // The receive ID must parse as a long, because the private message carries it
                    // both as a number and as a string.
                    if (!long.TryParse(chatContent.GetReceiveId(), out targetId))
                    {
                        return;
                    }
                    // The private layout is 1022, the numeric target ID, the same ID as a string,
                    // then the content.
                    s.Push(1022);

                    s.Push(targetId);

                    s.Push(chatContent.GetReceiveId());
                    s.Push(
                        chatContent.Serialize());
                    //std::wstring wsChatContent(文本聊天内容);
                    s.Flush();
                    break;
                case "room"://房间聊天
                    // The room layout is 1041 followed by the serialized content.
                    s.Push(1041);//1041    int(sServer_Msg_ID消息类型（协议号）该消息固定为1041);

                    s.Push(
                        chatContent.Serialize());
                    //std::wstring wsChatContent(文本聊天内容);
                    s.Flush();
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Builds a ChatContent stamped with the local player's ID and the current time, then sends
        /// it through the channel overload.
        /// </summary>
        public static void SendChatMessage(string chatId, string chatType, string msgType, string chatMsg, string extMsg, string senderInfo)
        {
            string receiveId = chatId;
            // Non-personal chats prefix the channel type onto the ID, for example "guild" with
            // "12" gives "guild12". Personal chats keep the bare ID so the numeric parse in the
            // other overload succeeds.
            if ("personal".CompareTo(chatType) != 0)
            {
                receiveId = chatType + chatId;
            }
            string senderId = IHelp.GetMainRole().GetUserId().ToString();
            System.DateTime timeNow = System.DateTime.Now;
            // The send time uses a fixed "yyyy-MM-dd HH:mm:ss" format, separate from the chat
            // manager's display format.
            ChatContent contentObject = new ChatContent(false, receiveId, msgType, timeNow.ToString("yyyy-MM-dd HH:mm:ss"), senderId, extMsg, senderInfo, chatMsg);
            SendChatMessage(chatType, contentObject);
        }


        /// <summary>
        /// Passes the success flag, the new channel and the message type to the chat manager in
        /// wire order.
        /// </summary>
        public static void ChannelChangeResult(CDataArray msg)
        {
            int nCurIndex = 0;
            int isSuccess = msg.GetInt(++nCurIndex);
            int curChannel = msg.GetInt(++nCurIndex);
            int msgType = msg.GetInt(++nCurIndex);
            ZaldaDor.Logic.CChatManager.GetInstance().onChooseChannel(isSuccess, curChannel, msgType);
        }
        /// <summary>
        /// Here the message type comes first, then the channel count.
        /// </summary>
        public static void ChannelNumChangeResult(CDataArray msg)
        {
            int nCurIndex = 0;
            int msgType = msg.GetInt(++nCurIndex);
            int wsChannelNum = msg.GetInt(++nCurIndex);
            ZaldaDor.Logic.CChatManager.GetInstance().onChannelNum(msgType, wsChannelNum);
        }
        #endregion
    }
}
