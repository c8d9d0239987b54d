/*
 * Plain data holders for chat: CChatInfo pairs a CChatMessageInfo with a CChatUserInfo, and
 * ChatContactInfo is one contact-list row. String fields start empty, and the setters and
 * constructors turn a null string into an empty one, so readers do not get null text through these
 * paths. Chat lines are compared by content, not by reference. A message's InfoType tells a
 * player's line (enumSystemNoticeType_Count) from a system notice.
 */
namespace ZaldaDor.Logic
{
    // One chat line: who said it (UserInfo) and what (MessageInfo).
    public class CChatInfo
    {
        public CChatMessageInfo MessageInfo = new CChatMessageInfo();
        public CChatUserInfo UserInfo = new CChatUserInfo();

        public CChatInfo()
        {
        }

        //A line from the voice/chat service, new for the reader.
        public CChatInfo(long senderID, enumChatMessageType type, string content, float voiceLength, string time, string smallPic)
        {
            UserInfo.SenderID = senderID;
            // Lines built here start as Ready, skipping the WaitForUserInfo default. Only SenderID
            // is set on the user, so the name and other user details stay at their defaults until
            // filled.
            MessageInfo.SetValue(time, content, enumChatMessageState.enumChatMessageState_Ready, type, voiceLength, smallPic);
        }

        public bool IsEqual(CChatInfo other)
        {
            if (null == other)
            {
                return false;
            }
            // Two distinct objects are equal when sender, time, type and content all match; state,
            // voice length, small picture and user details are ignored.
            return ReferenceEquals(this, other)
                || (UserInfo.SenderID == other.UserInfo.SenderID && MessageInfo.Time == other.MessageInfo.Time
                    && MessageInfo.Type == other.MessageInfo.Type && MessageInfo.ChatContent == other.MessageInfo.ChatContent);
        }

        public string GetDesc()
        {
            // Gives "[time] name(id) type: content", with the type printed by its enum name.
            return string.Format("[{0}] {1}({2}) {3}: {4}", MessageInfo.Time, UserInfo.UserName, UserInfo.SenderID, MessageInfo.Type, MessageInfo.ChatContent);
        }
    }

    public class CChatMessageInfo
    {
        public string Time = string.Empty;          //CChatManager.s_ChatTimeFormat, sorts as text
        public string ChatContent = string.Empty;   //text, or the voice/image url
        public enumChatMessageState State = enumChatMessageState.enumChatMessageState_WaitForUserInfo;
        public enumChatMessageType Type = enumChatMessageType.enumChatMessageType_Text;
        public float VoiceLength;
        public string SmallPic = string.Empty;
        public enumSystemNoticeType InfoType = enumSystemNoticeType.enumSystemNoticeType_Count;   //_Count: a player's line

        public void SetValue(string time, string content, enumChatMessageState state, enumChatMessageType type, float voiceLength = 0f, string smallPic = "")
        {
            Time = time ?? string.Empty;
            ChatContent = content ?? string.Empty;
            State = state;
            Type = type;
            VoiceLength = voiceLength;
            SmallPic = smallPic ?? string.Empty;
            // Each plain set marks the line as a player's; the notice overload below changes
            // InfoType afterwards.
            InfoType = enumSystemNoticeType.enumSystemNoticeType_Count;
        }

        //A system notice line.
        public void SetValue(string time, string content, enumSystemNoticeType infoType, enumChatMessageState state)
        {
            // This call must stay before the assignment, because it resets InfoType to _Count.
            SetValue(time, content, state, enumChatMessageType.enumChatMessageType_Text);
            InfoType = infoType;
        }
    }

    public class CChatUserInfo
    {
        public long SenderID;
        public string UserName = string.Empty;
        public int UserSex;
        public int VipLevel;
        public int MemberLevel;
        public long UserPhoto;
        public int Status;                          //guide flag, drawn as status icons
        public enumOnlineState OnlineState = enumOnlineState.enumOnlineState_Offline;

        public CChatUserInfo()
        {
        }

        public CChatUserInfo(long photo, long senderID, string name, int sex, int vipLevel, int memberLevel, int status, enumOnlineState onlineState)
        {
            UserPhoto = photo;
            SenderID = senderID;
            UserName = name ?? string.Empty;
            UserSex = sex;
            VipLevel = vipLevel;
            MemberLevel = memberLevel;
            Status = status;
            OnlineState = onlineState;
        }

        //From a public chat message (the level is not shown in chat).
        public void SetValue(long photo, long senderID, string name, int sex, int level, int memberLevel, int vipLevel, enumOnlineState onlineState)
        {
            // Status is left unchanged here, unlike in the constructor.
            UserPhoto = photo;
            SenderID = senderID;
            UserName = name ?? string.Empty;
            UserSex = sex;
            MemberLevel = memberLevel;
            VipLevel = vipLevel;
            OnlineState = onlineState;
        }

        public bool IsMainRole()
        {
            // False when there is no main role; otherwise SenderID is compared with the main
            // role's user id.
            return null != IHelp.GetMainRole() && SenderID == IHelp.GetMainRole().GetUserId();
        }
    }

    // A row of the chat contact list.
    public class ChatContactInfo
    {
        public long PhotoID;
        public long UserID;
        public string Name = string.Empty;
        public int Sex;
        public int VipLevel;
        public int MemberLevel;
        public string GuildName = string.Empty;
        public int UnreadCount;
        public enumOnlineState OnlineState = enumOnlineState.enumOnlineState_Offline;

        //Only the id: the cell fills the rest from CChatManager.GetChatUser.
        public ChatContactInfo(long userID)
        {
            // All other fields keep their defaults: empty strings, zeros and Offline.
            UserID = userID;
        }

        public ChatContactInfo(long photoID, long userID, string name, int sex, int vipLevel, int memberLevel, string guildName, int unreadCount, enumOnlineState onlineState)
        {
            PhotoID = photoID;
            UserID = userID;
            Name = name ?? string.Empty;
            Sex = sex;
            VipLevel = vipLevel;
            MemberLevel = memberLevel;
            GuildName = guildName ?? string.Empty;
            UnreadCount = unreadCount;
            OnlineState = onlineState;
        }
    }
}
