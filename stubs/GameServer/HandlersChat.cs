// Plain stand-in for ZaldaDor's game server: the chat. Lines go between the players linked to it:
// public (loudspeaker) 1016 -> 1037 to the sender, 1033 to everyone; world 1021 -> 1038 (the line itself then
// goes through the voice service, which is not here); private 1022 -> 1030 to the sender, 1031 to the
// receiver, kept for a receiver who is offline and given when it comes into the lobby (marked as history);
// guild 922 -> 1085 to the online members of the sender's guild (the role property GuildId); a player's info 1017 -> 1046;
// the world channel 949 -> 1090 and the channel's head count 1257. A "/GM broadcast TEXT" line (sent on 1022
// in its own layout) goes to everyone as a system broadcast (SERVER_SYSTEM_INFO, bit 0x10).
namespace ZaldaDor.GameServer
{
    using System;
    using System.Collections.Generic;
    using ZaldaDor;
    using ZaldaDor.Net;
    using ZaldaDor.Net.Protocol;

    public partial class CRole
    {
        public List<string[]> ChatOffline = new List<string[]>();     // private lines kept while offline: sender id, content
    }

    public partial class CGameSession
    {
        public int m_ChatChannel;       // the world channel the link is in (0: none yet)
    }

    public static partial class CCustomHandlers
    {
        // a line costs a loudspeaker (public 20001, world 20002), else 100 diamonds (public) or gold (world)
        public const int CHAT_SPEAKER = 20001, CHAT_WORLD_SPEAKER = 20002, CHAT_COST = 100;

        static partial void AddChat()
        {
            s_Table[(int)CustomClient.CustomClient_CHAT_PUBLIC] = OnChatPublic;
            s_Table[(int)CustomClient.CustomClient_TRUMPET_CHAT] = OnChatWorld;
            s_Table[(int)CustomClient.CustomClient_CHAT_PRIVATE] = OnChatPrivate;
            s_Table[(int)CustomClient.CustomClient_CHAT_GUILD] = OnChatGuild;
            s_Table[(int)CustomClient.CustomClient_GET_USERINFO_SIMPLE] = OnChatUserInfo;
            s_Table[(int)CustomClient.CustomClient_ENTRY_CHNL] = OnChatChannel;
            s_OnEnterLobby.Add(OnChatEnterLobby);
            s_OnLeave.Add(session => SendChannelNum(session.m_ChatChannel));
        }

        // Takes one loudspeaker, else the money; false when the role has neither.
        private static bool PayChat(CGameSession session, int speaker, string money)
        {
            if (0 < session.m_Role.CountItem(speaker))
            {
                return session.TakeItem(speaker, 1);
            }
            int cash = session.m_Role.GetInt(money);
            if (cash < CHAT_COST)
            {
                return false;
            }
            session.SetProp(money, cash - CHAT_COST);
            return true;
        }

        // 1016 [text] -> 1037 [result] to the sender; 1033 [id, name, sex, level, photo, vip, member, text] to all
        private static void OnChatPublic(CGameSession session, CDataArray msg)
        {
            string text = msg.GetWideStr(1);
            bool paid = !string.IsNullOrEmpty(text) && PayChat(session, CHAT_SPEAKER, "DCash");
            CGameServer.Log("public chat " + session.m_UserId + ": " + (paid ? text : "refused"));
            CDataArray result = NewAnswer(CustomServer.CustomServer_CHAT_PUBLIC_RESULT);
            result.Push(paid ? 0 : 1);
            session.SendCustom(result);
            if (!paid)
            {
                return;
            }
            CRole role = session.m_Role;
            foreach (CGameSession other in CGameServer.s_Sessions)
            {
                CDataArray a = NewAnswer(CustomServer.CustomServer_CHAT_PUBLIC);
                a.Push(role.UserId);
                a.Push(role.GetName());
                a.Push(role.GetInt("Sex"));
                a.Push(role.GetInt("Level"));
                a.Push(long.Parse(role.Props.TryGetValue("HeadPhoto", out string photo) ? photo : "0"));
                a.Push(role.GetInt("Vip"));
                a.Push(role.GetInt("mbship_lv"));
                a.Push(text);
                other.SendCustom(a);
            }
        }

        // 1021 [text] -> 1038 [result, text]: paid, the client sends the line through the voice service
        private static void OnChatWorld(CGameSession session, CDataArray msg)
        {
            string text = msg.GetWideStr(1);
            bool paid = !string.IsNullOrEmpty(text) && PayChat(session, CHAT_WORLD_SPEAKER, "GCash");
            CGameServer.Log("world chat " + session.m_UserId + ": " + (paid ? text : "refused"));
            CDataArray a = NewAnswer(CustomServer.CustomServer_TRUMPET_CHAT_RESULT);
            a.Push(paid ? 0 : 1);
            a.Push(text);
            session.SendCustom(a);
        }

        // 1022 [target, target id text, content] (the content as CYunvaSDK.ChatContent writes it), or a GM
        // line [own id, own name, "/GM ..."]
        private static void OnChatPrivate(CGameSession session, CDataArray msg)
        {
            long target = msg.GetLong(1);
            string content = msg.GetWideStr(3);
            if (content.StartsWith("/GM", StringComparison.OrdinalIgnoreCase))
            {
                OnChatGM(session, content.Substring(3).Trim());
                return;
            }
            CRole role = CGameServer.FindRole(target);
            if (null == role || target == session.m_UserId)
            {
                CGameServer.Log("private chat " + session.m_UserId + " to " + target + ": no such player");
                return;
            }
            CDataArray me = NewAnswer(CustomServer.CustomServer_CHAT_PRIVATE_ME);
            me.Push(target);
            me.Push(content);
            session.SendCustom(me);
            CGameSession other = CGameServer.FindSession(target);
            CGameServer.Log("private chat " + session.m_UserId + " to " + target + (null == other ? ": kept, offline" : ""));
            if (null != other)
            {
                SendPrivate(other, session.m_UserId, content);
            }
            else
            {
                // 离线消息: 内容的第一项标为 true (CYunvaSDK.ChatContent 的 isHistory)
                role.ChatOffline.Add(new string[] { session.m_UserId.ToString(), "true" + content.Substring(content.IndexOf('|')) });
                CGameServer.Save();
            }
        }

        private static void SendPrivate(CGameSession to, long fromUserId, string content)
        {
            CDataArray a = NewAnswer(CustomServer.CustomServer_CHAT_PRIVATE_CALL);
            a.Push(fromUserId);
            a.Push(content);
            to.SendCustom(a);
        }

        private static void OnChatEnterLobby(CGameSession session)
        {
            List<string[]> kept = session.m_Role.ChatOffline;
            foreach (string[] line in kept)
            {
                SendPrivate(session, long.Parse(line[0]), line[1]);
            }
            if (0 < kept.Count)
            {
                kept.Clear();
                CGameServer.Save();
            }
        }

        // "/GM broadcast TEXT": a system broadcast to every player
        private static void OnChatGM(CGameSession session, string command)
        {
            string[] parts = command.Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (2 > parts.Length || !"broadcast".Equals(parts[0], StringComparison.OrdinalIgnoreCase))
            {
                CGameServer.Log("GM " + session.m_UserId + ": unknown command '" + command + "'");
                return;
            }
            CGameServer.Log("GM " + session.m_UserId + ": broadcast " + parts[1]);
            foreach (CGameSession other in CGameServer.s_Sessions)
            {
                BetterList<byte> b = CGameSession.Begin(enumS2C.SERVER_SYSTEM_INFO);
                Help.Push(ref b, (short)enumNoticeType.INFORM_BYTE_BROADCAST);
                Help.Push(ref b, "sysinfo_broadcast", 32);
                Help.Push(ref b, (byte)1);
                Help.Push(ref b, (byte)emUnitType.UNIT_TYPE_WIDESTR);
                new CDataWideStr { Data = parts[1] }.ToStream(ref b);
                other.Send(b);
            }
        }

        // 922 [content] -> 1085 [sender, content] to the online members of the sender's guild
        private static void OnChatGuild(CGameSession session, CDataArray msg)
        {
            int guild = session.m_Role.GetInt("GuildId");
            CGameServer.Log("guild chat " + session.m_UserId + (0 == guild ? ": in no guild" : ": guild " + guild));
            foreach (CGameSession other in CGameServer.s_Sessions)
            {
                if (0 != guild && guild == other.m_Role.GetInt("GuildId"))
                {
                    CDataArray a = NewAnswer(CustomServer.CustomServer_CHAT_GUILD);
                    a.Push(session.m_UserId);
                    a.Push(msg.GetWideStr(1));
                    other.SendCustom(a);
                }
            }
        }

        // 1017 [id] -> 1046 [id, name, sex, vip, photo, status, online state, member level]; nothing for no such role
        private static void OnChatUserInfo(CGameSession session, CDataArray msg)
        {
            CRole role = CGameServer.FindRole(msg.GetLong(1));
            if (null == role)
            {
                return;
            }
            CDataArray a = NewAnswer(CustomServer.CustomServer_GET_USERINFO_SIMPLE);
            a.Push(role.UserId);
            a.Push(role.GetName());
            a.Push(role.GetInt("Sex"));
            a.Push(role.GetInt("Vip"));
            a.Push(long.Parse(role.Props.TryGetValue("HeadPhoto", out string photo) ? photo : "0"));
            a.Push(role.GetInt("NewbieGuideFlag"));
            a.Push(null != CGameServer.FindSession(role.UserId) ? 1 : 0);
            a.Push(role.GetInt("mbship_lv"));
            session.SendCustom(a);
        }

        // 949 [channel, 0 for the one it is in or the first] -> 1090 [1, new, old]; 1257 [channel, players in it]
        // to the players of the old and the new channel
        private static void OnChatChannel(CGameSession session, CDataArray msg)
        {
            int old = session.m_ChatChannel;
            int want = msg.GetInt(1);
            session.m_ChatChannel = 0 < want ? want : Math.Max(1, old);
            CGameServer.Log("chat channel " + session.m_UserId + ": " + old + " -> " + session.m_ChatChannel);
            CDataArray a = NewAnswer(CustomServer.CustomServer_ENTRY_CHAT_CHNL);
            a.Push(1);
            a.Push(session.m_ChatChannel);
            a.Push(old);
            session.SendCustom(a);
            SendChannelNum(session.m_ChatChannel);
            if (old != session.m_ChatChannel)
            {
                SendChannelNum(old);
            }
        }

        private static void SendChannelNum(int channel)
        {
            List<CGameSession> inChannel = CGameServer.s_Sessions.FindAll(s => 0 < channel && s.m_ChatChannel == channel);
            foreach (CGameSession s in inChannel)
            {
                CDataArray a = NewAnswer(CustomServer.CustomServer_PUMSGCHNL);
                a.Push(channel);
                a.Push(inChannel.Count);
                s.SendCustom(a);
            }
        }
    }
}
