// Plain stand-in for ZaldaDor's game server: friends, the player card and photos. A role keeps whom it follows;
// the client's three lists come from that (both follow: friends 1, only it follows: focus 2, only the other:
// fans 3), and each change is pushed to both sides that are online (1022 out of the old list, 1000 into the new).
// Search (1001 near roles, 1004 by name or id) goes over the roles it knows. The card (1025) is the role's
// properties with what it edited (1012) and its praise; its photos are ids (1034), the pictures are on the web
// server (CWebServer). Following someone and praising them leave a mail for them (RoleMails.cs).
namespace ZaldaDor.GameServer
{
    using System;
    using System.Collections.Generic;
    using ZaldaDor;
    using ZaldaDor.Logic;
    using ZaldaDor.Net;

    public partial class CRole
    {
        public List<long> Follows = new List<long>();
        public Dictionary<int, string> Card = new Dictionary<int, string>();     // enumCardParams -> value edited
        public List<long> Photos = new List<long>();
        public List<string> PraisedBy = new List<string>();                       // "userId date"
    }

    public static partial class CCustomHandlers
    {
        public const int MAX_PHOTOS = 8;

        static partial void AddFriends()
        {
            s_Table[(int)CustomClient.CustomClient_Request_Friends_List] = OnFriendsList;
            s_Table[(int)CustomClient.CustomClient_Search_Near_Roles] = (s, m) => SendSearch(s, r => true);
            s_Table[(int)CustomClient.CustomClient_Search_Target_Friend] = OnSearchTarget;
            s_Table[(int)CustomClient.CustomClient_Add_Player_Focus] = OnAddFocus;
            s_Table[(int)CustomClient.CustomClient_Delete_Friend] = OnDeleteFriend;
            s_Table[(int)CustomClient.CustomClient_Request_User_Card] = (s, m) => SendCard(s, CGameServer.FindRole(m.GetLong(1)));
            s_Table[(int)CustomClient.CustomClient_Request_User_Card_RoomInfo] = OnCardRoomInfo;
            s_Table[(int)CustomClient.CustomClient_Prise_Player] = OnPrise;
            s_Table[(int)CustomClient.CustomClient_Remend_My_Card] = OnEditCard;
            s_Table[(int)CustomClient.CustomClient_SAVE_PHOTO] = OnSavePhoto;
            s_Table[(int)CustomClient.CustomClient_DELETE_PHOTO] = OnDeletePhoto;
            s_OnEnterLobby.Add(s => SendOnlineState(s.m_Role, enumOnlineState.enumOnlineState_InLobby));
            s_OnLeave.Add(s => SendOnlineState(s.m_Role, enumOnlineState.enumOnlineState_Offline));
            AddMail();
        }

        // the list (1 friends, 2 focus, 3 fans) that other is in for role, 0 none
        public static int FriendType(CRole role, CRole other)
        {
            bool to = role.Follows.Contains(other.UserId), from = other.Follows.Contains(role.UserId);
            return to && from ? 1 : (to ? 2 : (from ? 3 : 0));
        }

        static int OnlineState(CRole role)
        {
            return (int)(null != CGameServer.FindSession(role.UserId) ? enumOnlineState.enumOnlineState_InLobby : enumOnlineState.enumOnlineState_Offline);
        }

        static void PushPlayer(CDataArray a, CRole role)
        {
            a.Push(role.GetName());
            a.Push(role.UserId);
            a.Push(role.GetInt("Sex"));
            a.Push(role.GetInt("Level"));
            a.Push(role.GetInt("Vip"));
        }

        static long HeadPhoto(CRole role)
        {
            string val;
            return role.Props.TryGetValue("HeadPhoto", out val) ? long.Parse(val) : 0;
        }

        // 929 [type, page, size] -> 1021 [type, page, total, n, (name, id, sex, level, vip, online, photo, lover, member)...]
        static void OnFriendsList(CGameSession session, CDataArray msg)
        {
            int type = msg.GetInt(1), page = Math.Max(1, msg.GetInt(2)), size = Math.Max(1, msg.GetInt(3));
            List<CRole> all = CGameServer.s_State.Roles.FindAll(r => r != session.m_Role && type == FriendType(session.m_Role, r));
            CGameServer.Log("friend list " + type + " of " + session.m_UserId + ": " + all.Count);
            List<CRole> rows = all.GetRange(Math.Min(all.Count, (page - 1) * size), Math.Min(size, Math.Max(0, all.Count - (page - 1) * size)));
            CDataArray a = NewAnswer(CustomServer.CustomServer_FRIEND_LIST);
            a.Push(type);
            a.Push(page);
            a.Push(all.Count);
            a.Push(rows.Count);
            foreach (CRole r in rows)
            {
                PushPlayer(a, r);
                a.Push(OnlineState(r));
                a.Push(HeadPhoto(r));
                a.Push(LoverTag(session.m_UserId, r.UserId));      // lover: the marriage job's
                a.Push(r.GetInt("mbship_lv"));
            }
            session.SendCustom(a);
        }

        // 1004 [name or id]: the roles whose name holds it, or whose id it is
        static void OnSearchTarget(CGameSession session, CDataArray msg)
        {
            string key = msg.GetWideStr(1).Trim();
            long id;
            bool bId = long.TryParse(key, out id);
            SendSearch(session, r => (0 < key.Length && r.GetName().Contains(key)) || (bId && r.UserId == id));
        }

        // 1001 [n, (name, id, sex, level, vip, distance, online, photo, member)...]: at most 20, those online first
        static void SendSearch(CGameSession session, Predicate<CRole> match)
        {
            List<CRole> found = CGameServer.s_State.Roles.FindAll(r => r != session.m_Role && match(r));
            found.Sort((x, y) => OnlineState(y).CompareTo(OnlineState(x)));
            found = found.GetRange(0, Math.Min(20, found.Count));
            CGameServer.Log("search by " + session.m_UserId + ": " + found.Count + " found");
            CDataArray a = NewAnswer(CustomServer.CustomServer_PUSH_NEAR_PLAYERS);
            a.Push(found.Count);
            foreach (CRole r in found)
            {
                PushPlayer(a, r);
                a.Push(-1);     // distance unknown: no positions here
                a.Push(OnlineState(r));
                a.Push(HeadPhoto(r));
                a.Push(r.GetInt("mbship_lv"));
            }
            session.SendCustom(a);
        }

        // 1000 [id]: follow -> 1068 [id, 0 ok / 1 refused]; both sides' lists change
        static void OnAddFocus(CGameSession session, CDataArray msg)
        {
            CRole me = session.m_Role, other = CGameServer.FindRole(msg.GetLong(1));
            bool bOk = null != other && other != me && !me.Follows.Contains(other.UserId);
            CDataArray a = NewAnswer(CustomServer.CustomServer_ADD_FOCUS_RESULT);
            a.Push(msg.GetLong(1));
            a.Push(bOk ? 0 : 1);
            session.SendCustom(a);
            if (bOk)
            {
                Relate(me, other, () => me.Follows.Add(other.UserId));
                bool bFriends = 1 == FriendType(me, other);
                SendMail(other.UserId, new CMail { Type = (int)enumMessageType.enumMessageType_Player, SubType = (int)(bFriends ? enumPlayerMessageType.PlayerMsgType_BeFriend : enumPlayerMessageType.PlayerMsgType_BeAttention), SenderId = me.UserId, SenderName = me.GetName(), SenderSex = me.GetInt("Sex"), Title = me.GetName() });
                AddReminder(other.UserId, 4, (int)SignsSubType.SUB_TYPE_FRIEND_REQUEST);     // 好友的红点
            }
        }

        // 1002 [type, id]: a friend or a followed role is no longer followed (fans can't be deleted)
        static void OnDeleteFriend(CGameSession session, CDataArray msg)
        {
            CRole me = session.m_Role, other = CGameServer.FindRole(msg.GetLong(2));
            if (null != other && 3 != msg.GetInt(1) && me.Follows.Contains(other.UserId))
            {
                Relate(me, other, () => me.Follows.Remove(other.UserId));
            }
        }

        // Changes how a and b follow each other and tells each side that is online where the other now is.
        static void Relate(CRole a, CRole b, Action change)
        {
            int ab = FriendType(a, b), ba = FriendType(b, a);
            change();
            CGameServer.Save();
            CGameServer.Log("friends " + a.UserId + " " + b.UserId + ": " + ab + " -> " + FriendType(a, b));
            TellFriendType(a, b, ab);
            TellFriendType(b, a, ba);
        }

        static void TellFriendType(CRole role, CRole other, int before)
        {
            CGameSession session = CGameServer.FindSession(role.UserId);
            int after = FriendType(role, other);
            if (null == session || before == after)
            {
                return;
            }
            if (0 != before)
            {
                CDataArray del = NewAnswer(CustomServer.CustomServer_DELETE_FRIEND);
                del.Push(before);
                del.Push(other.UserId);
                session.SendCustom(del);
            }
            if (0 != after)
            {
                // 1000 [type, name, id, sex, level, vip, distance, online, photo, member, lover]
                CDataArray add = NewAnswer(CustomServer.CustomServer_PUSH_ADD_FRIEND);
                add.Push(after);
                PushPlayer(add, other);
                add.Push(-1);
                add.Push(OnlineState(other));
                add.Push(HeadPhoto(other));
                add.Push(other.GetInt("mbship_lv"));
                add.Push(LoverTag(role.UserId, other.UserId));
                session.SendCustom(add);
            }
        }

        // 1020 [id, state] to each online role that has this one in a list
        static void SendOnlineState(CRole role, enumOnlineState state)
        {
            foreach (CGameSession s in CGameServer.s_Sessions)
            {
                if (null != s.m_Role && s.m_Role != role && 0 != FriendType(s.m_Role, role))
                {
                    CDataArray a = NewAnswer(CustomServer.CustomServer_FRIEND_CHANGE_STATE);
                    a.Push(role.UserId);
                    a.Push((int)state);
                    s.SendCustom(a);
                }
            }
        }

        static string Today()
        {
            return DateTime.Now.ToString("yyyy-MM-dd");
        }

        // 1025 [n, (param, value)..., titles (n, ids)] as CUserCardParams reads it, for the one who asks; then its photos
        static void SendCard(CGameSession session, CRole role)
        {
            if (null == role)
            {
                return;
            }
            CRole me = session.m_Role;
            Dictionary<enumCardParams, object> card = new Dictionary<enumCardParams, object>
            {
                { enumCardParams.enumCardParam_UserID, role.UserId },
                { enumCardParams.enumCardParam_Name, role.GetName() },
                { enumCardParams.enumCardParam_Sex, role.GetInt("Sex") },
                { enumCardParams.enumCardParam_VIP, role.GetInt("Vip") },
                { enumCardParams.enumCardParam_Charm, role.GetInt("Charm") },
                { enumCardParams.enumCardParam_Level, role.GetInt("Level") },
                { enumCardParams.enumCardParam_Distance, -1 },
                { enumCardParams.enumCardParam_Praise, role.PraisedBy.Count },
                { enumCardParams.enumCardParam_EnablePraise, role != me && !role.PraisedBy.Contains(me.UserId + " " + Today()) ? 1 : 0 },
                { enumCardParams.enumCardParam_EnableFocus, role != me && !me.Follows.Contains(role.UserId) ? 1 : 0 },
                { enumCardParams.enumCardParam_HeadPhotoID, HeadPhoto(role) },
                { enumCardParams.enumCardParam_Fashion, role.GetInt("Fashion") },
                { enumCardParams.enumCardParam_MemberLevel, role.GetInt("mbship_lv") },
                { enumCardParams.enumCardParam_TitleID, role.GetInt("Title") },
            };
            foreach (KeyValuePair<int, string> kv in role.Card)
            {
                card[(enumCardParams)kv.Key] = CUserCardParams.GetUnitType((enumCardParams)kv.Key) == emUnitType.UNIT_TYPE_WIDESTR ? kv.Value : (object)int.Parse(kv.Value);
            }
            CDataArray a = NewAnswer(CustomServer.CustomServer_Card_Infomation);
            a.Push(card.Count);
            foreach (KeyValuePair<enumCardParams, object> kv in card)
            {
                a.Push((int)kv.Key);
                if (kv.Value is long)
                {
                    a.Push((long)kv.Value);
                }
                else if (kv.Value is string)
                {
                    a.Push((string)kv.Value);
                }
                else
                {
                    a.Push((int)kv.Value);
                }
            }
            PushTitles(a, role);
            session.SendCustom(a);
            CGameServer.Log("card of " + role.UserId + " to " + me.UserId);
            SendPhotos(session, role);
        }

        // 957 [id] -> 1048 [id, room, room type, password, main room type]: no room known here
        static void OnCardRoomInfo(CGameSession session, CDataArray msg)
        {
            CDataArray a = NewAnswer(CustomServer.CustomServer_Card_RoomInfo);
            a.Push(msg.GetLong(1));
            a.Push(0);
            a.Push(0);
            a.Push(0);
            a.Push(0);
            session.SendCustom(a);
        }

        // 1007 [id]: once a day from each role -> 1066 [id, 0 ok / 1 refused]; the praised role gets a mail
        static void OnPrise(CGameSession session, CDataArray msg)
        {
            CRole me = session.m_Role, other = CGameServer.FindRole(msg.GetLong(1));
            string mark = me.UserId + " " + Today();
            bool bOk = null != other && other != me && !other.PraisedBy.Contains(mark);
            if (bOk)
            {
                other.PraisedBy.Add(mark);
                CGameServer.Save();
                SendMail(other.UserId, new CMail { Type = (int)enumMessageType.enumMessageType_Player, SubType = (int)enumPlayerMessageType.PlayerMsgType_Praise, SenderId = me.UserId, SenderName = me.GetName(), SenderSex = me.GetInt("Sex"), Title = me.GetName() });
            }
            CGameServer.Log("praise " + me.UserId + " -> " + msg.GetLong(1) + ": " + (bOk ? "ok" : "refused"));
            CDataArray a = NewAnswer(CustomServer.CustomServer_PRISE_PLAYER_RESULT);
            a.Push(msg.GetLong(1));
            a.Push(bOk ? 0 : 1);
            session.SendCustom(a);
        }

        // 1012 [(param, value)...]: the own card's texts, title, star sign and head photo (one of its photos)
        static void OnEditCard(CGameSession session, CDataArray msg)
        {
            CRole me = session.m_Role;
            for (int i = 1; i + 1 < msg.GetCount(); i += 2)
            {
                enumCardParams param = (enumCardParams)msg.GetInt(i);
                switch (param)
                {
                    case enumCardParams.enumCardParam_Home:
                    case enumCardParams.enumCardParam_ProfileSign:
                    case enumCardParams.enumCardParam_Description:
                        me.Card[(int)param] = msg.GetWideStr(i + 1);
                        break;
                    case enumCardParams.enumCardParam_StarSign:
                        me.Card[(int)param] = msg.GetInt(i + 1).ToString();
                        break;
                    case enumCardParams.enumCardParam_TitleID:
                        if (OwnsTitle(me, msg.GetInt(i + 1)))
                        {
                            session.SetProp("Title", msg.GetInt(i + 1));
                        }
                        break;
                    case enumCardParams.enumCardParam_HeadPhotoID:
                        long id = msg.GetLong(i + 1);
                        if (0 == id || me.Photos.Contains(id))
                        {
                            session.SetProp("HeadPhoto", id);
                        }
                        break;
                }
                CGameServer.Log("card " + me.UserId + ": " + param);
            }
            CGameServer.Save();
            SendCard(session, me);
        }

        // 1034 [id, n, photo ids...]
        static void SendPhotos(CGameSession session, CRole role)
        {
            CDataArray a = NewAnswer(CustomServer.CustomServer_POHOT_LIST);
            a.Push(role.UserId);
            a.Push(role.Photos.Count);
            role.Photos.ForEach(id => a.Push(id));
            session.SendCustom(a);
        }

        // 1050 [photo id]: a photo posted to the web server joins the role's photos (at most 8)
        static void OnSavePhoto(CGameSession session, CDataArray msg)
        {
            long id = msg.GetLong(1);
            if (0 < id && !session.m_Role.Photos.Contains(id) && MAX_PHOTOS > session.m_Role.Photos.Count)
            {
                session.m_Role.Photos.Add(id);
                CGameServer.Save();
                CGameServer.Log("photo " + session.m_UserId + "_" + id + " saved");
            }
            SendPhotos(session, session.m_Role);
        }

        // 1051 [photo id]: deleted, and no longer the head photo
        static void OnDeletePhoto(CGameSession session, CDataArray msg)
        {
            long id = msg.GetLong(1);
            if (session.m_Role.Photos.Remove(id) && id == HeadPhoto(session.m_Role))
            {
                session.SetProp("HeadPhoto", 0L);
                SendCard(session, session.m_Role);
            }
            CGameServer.Save();
            SendPhotos(session, session.m_Role);
        }
    }
}
