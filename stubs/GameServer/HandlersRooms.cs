// Plain stand-in for ZaldaDor's game server: the dance rooms and their waiting room. The rooms are made by the
// players connected to this server and kept in memory: id, type, name, password, owner, members (the online
// links), state and the room's scene properties (song, scene, mode), which the waiting room watches. Room list 14
// -> 170, create 15 -> 171, entry 16 -> 172, room info 17 -> 173; a member is put in by SERVER_ENTRY_SCENE (2000),
// the room's properties and each member's object. Leaving the lobby's way (a new lobby entry) or the link takes
// the role out of its room.
namespace ZaldaDor.GameServer
{
    using System;
    using System.Collections.Generic;
    using ZaldaDor;
    using ZaldaDor.Framework.Scene;
    using ZaldaDor.Net;
    using ZaldaDor.Net.Protocol;

    public class CRoom
    {
        public int Id;
        public int Type;            // CRoomMananger.RoomType: 1 new players, 2 common
        public string Name;
        public string Pwd;
        public long Owner;
        public int State;           // enumRoomState: 0 waiting, 1 dancing
        public List<CGameSession> Members = new List<CGameSession>();
        public Dictionary<string, string> Props = new Dictionary<string, string>();     // the room's scene properties

        public int Count(int sex)
        {
            return Members.FindAll(m => m.m_Role.GetInt("Sex") == sex).Count;
        }
    }

    public partial class CGameSession
    {
        public CRoom m_Room;        // the room this role is in, or null
    }

    public partial class CRole
    {
        public Dictionary<string, int> BestScores = new Dictionary<string, int>();     // "歌_难度" -> 最高分 (跳舞的结果记下)
    }

    public static partial class CCustomHandlers
    {
        // 房间规则: 每页 6 个, 4 人满, 名字最长 16 字, 密码最长 4 字, 大厅最多 100 个房间
        public const int ROOMS_A_PAGE = 6, ROOM_MEMBERS_MAX = 4, ROOM_NAME_MAX = 16, ROOM_PWD_MAX = 4, ROOMS_MAX = 100;
        // SMsgEntryRoom 的结果 (CRoomMananger.OnEntryResult)
        public const int ENTRY_OK = 0, ENTRY_FULL = 1, ENTRY_NO_ROOM = 2, ENTRY_PASSWORD = 3, ENTRY_IN_GAME = 4;
        // 每个成员在房间里的属性
        static readonly string[] s_MemberProps = { "RoomId", "IsRoomHost", "ReadyState", "TeamId", "PosPoint", "LoadState", "BusyState" };
        // 942 可以由客户端设的属性 (免打扰, 隐身)
        static readonly string[] s_FreeProps = { "NoResponseFlag", "Hide" };
        // 开始的拒绝 (text/serverText "errorCode_N"): 不是房主, 有人没准备
        public const int ERR_NOT_OWNER = 2001, ERR_NOT_READY = 2002;

        public static readonly List<CRoom> s_Rooms = new List<CRoom>();
        static int s_NextRoomId = 1;
        static readonly Dictionary<int, int> s_SongChoices = new Dictionary<int, int>();     // 歌 -> 房间里选它的次数

        static partial void AddRooms()
        {
            foreach (string name in s_MemberProps)
            {
                CGameServer.AddProp(name, emUnitType.UNIT_TYPE_DWORD);
            }
            CGameServer.AddProp("RoomName", emUnitType.UNIT_TYPE_WIDESTR);
            CGameServer.AddProp("RoomPwd", emUnitType.UNIT_TYPE_WIDESTR);
            CGameServer.AddProp("RoomHost", emUnitType.UNIT_TYPE_LONG);
            foreach (string name in new[] { "MusicId", "MusicLevel", "RandomMusicId", "RandomStageModel", "KeyMode", "PlayMode", "TopCardTime", "RoomLvType" })
            {
                CGameServer.AddProp(name, emUnitType.UNIT_TYPE_DWORD);
            }

            s_C2S[(short)enumC2S.CLIENT_ROOM_LIST] = OnRoomList;
            s_C2S[(short)enumC2S.CLIENT_CREATE_ROOM] = OnCreateRoom;
            s_C2S[(short)enumC2S.CLIENT_ENTRY_ROOM] = OnEntryRoom;
            s_C2S[(short)enumC2S.CLIENT_QUERY_ROOM_INFO] = OnQueryRoomInfo;
            foreach (string name in s_FreeProps)
            {
                CGameServer.AddProp(name, emUnitType.UNIT_TYPE_DWORD);
            }

            s_Table[(int)CustomClient.CustomClient_CHANGE_ROOM_INFO] = OnChangeRoomInfo;
            s_Table[(int)CustomClient.CLIENT_CUSTOMMSG_READY] = (session, msg) => SetMemberProp(session, "ReadyState", msg.GetInt(1, 0));
            s_Table[(int)CustomClient.CustomClient_SELECT_TEAM] = (session, msg) => SetMemberProp(session, "TeamId", msg.GetInt(1, 0));
            s_Table[(int)CustomClient.CustomClient_PROGRESS_OF_LOADING] = (session, msg) => SetMemberProp(session, "LoadState", msg.GetInt(1, 0));
            s_Table[(int)CustomClient.CustomClient_SET_PLAYER_PROPERTY] = OnSetPlayerProperty;
            s_Table[(int)CustomClient.CustomClient_CUSTOMMSG_BUSY_CTRL] = OnBusyCtrl;
            s_Table[(int)CustomClient.CustomClient_START_DANCE_MANUAL] = OnStartDance;
            s_Table[(int)CustomClient.CustomClient_KICKOUT_PLAYER] = OnKick;
            s_Table[(int)CustomClient.CustomClient_CHAT_SCENE] = OnChatScene;
            s_Table[(int)CustomClient.CustomClient_REQUEST_INVITE_LIST] = OnInviteList;
            s_Table[(int)CustomClient.CustomClient_InviteRolePlayGame] = OnInvite;
            s_Table[(int)CustomClient.CustomClient_SetInvitePlayGameResult] = OnInviteResult;
            s_Table[(int)CustomClient.CustomClient_GET_HOT_MUSIC_TOP_LIST] = OnHotMusic;
            s_Table[(int)CustomClient.CustomClient_GET_PLAYER_DANCE_MAX_SCORE] = OnMaxScore;
            s_Table[(int)CustomClient.CustomClient_GET_DANCE_SCORE_LIST] = OnScoreList;
            s_OnEnterLobby.Add(LeaveRoom);
            s_OnLeave.Add(LeaveRoom);
        }

        public static CRoom FindRoom(int roomId)
        {
            return s_Rooms.Find(r => r.Id == roomId);
        }

        static bool IsFree(CRoom room)
        {
            return 0 == room.State && room.Members.Count < ROOM_MEMBERS_MAX;
        }

        // 14: 按类型与 "只看有空位" 分页的房间列表
        static void OnRoomList(CGameSession session, byte[] m, int i)
        {
            int selectFlag = 0, roomType = 0, page = 0;
            Help.Pop(m, ref i, ref selectFlag);
            Help.Pop(m, ref i, ref roomType);
            Help.Pop(m, ref i, ref page);
            List<CRoom> rooms = s_Rooms.FindAll(r => r.Type == roomType && (0 == selectFlag || IsFree(r)));
            int totalPage = Math.Max(1, (rooms.Count + ROOMS_A_PAGE - 1) / ROOMS_A_PAGE);
            page = Math.Clamp(page, 1, totalPage);
            rooms = rooms.GetRange((page - 1) * ROOMS_A_PAGE, Math.Min(ROOMS_A_PAGE, rooms.Count - (page - 1) * ROOMS_A_PAGE));

            BetterList<byte> b = CGameSession.Begin(enumS2C.SERVER_ROOM_LIST);
            Help.Push(ref b, totalPage);
            Help.Push(ref b, page);
            Help.Push(ref b, rooms.Count);
            foreach (CRoom r in rooms)
            {
                Help.Push(ref b, r.Id);
                Help.Push(ref b, r.Name, r.Name.Length);
                Help.Push(ref b, r.State);
                Help.Push(ref b, r.Count(0));
                Help.Push(ref b, r.Count(1));
                Help.Push(ref b, string.IsNullOrEmpty(r.Pwd) ? 0 : 1);
                Help.Push(ref b, r.Props.TryGetValue("MusicLevel", out string lv) ? int.Parse(lv) + 1 : 1);
                Help.Push(ref b, int.Parse(r.Props["PlayMode"]));
                Help.Push(ref b, int.Parse(r.Props["KeyMode"]));
                Help.Push(ref b, 0);    // 置顶卡剩余时间
            }
            session.Send(b);
        }

        // 15: 建房间 (名字或密码太长 1/2, 大厅已满 3), 房主随即进入
        static void OnCreateRoom(CGameSession session, byte[] m, int i)
        {
            int sceneModel = 0, roomType = 0, itemId = 0;
            string name = null, pwd = null;
            Help.Pop(m, ref i, ref sceneModel);
            Help.Pop(m, ref i, ref roomType);
            Help.Pop(m, ref i, ref itemId);
            Help.Pop(m, ref i, ref name);
            Help.Pop(m, ref i, ref pwd);
            int result = ROOM_NAME_MAX < name.Length ? 1 : (ROOM_PWD_MAX < pwd.Length ? 2 : (ROOMS_MAX <= s_Rooms.Count ? 3 : 0));
            if (0 == result && null != session.m_Room)
            {
                result = 3;
            }
            CGameServer.Log("create room " + name + " by " + session.m_UserId + ": " + (0 == result ? "ok" : "refused " + result));
            SendResult(session, enumS2C.SERVER_CREATE_ROOM, result);
            if (0 == result)
            {
                CountDone(session, "Room", 1);
                EnterRoom(session, NewRoom(session, roomType, name, pwd));
            }
        }

        static CRoom NewRoom(CGameSession session, int roomType, string name, string pwd)
        {
            CRoom room = new CRoom { Id = s_NextRoomId++, Type = roomType, Name = name, Pwd = pwd, Owner = session.m_UserId };
            room.Props["RoomName"] = name;
            room.Props["RoomPwd"] = pwd;
            room.Props["RoomHost"] = session.m_UserId.ToString();
            room.Props["StageModel"] = "1";
            room.Props["MusicId"] = "10001";
            foreach (string key in new[] { "MusicLevel", "RandomMusicId", "RandomStageModel", "KeyMode", "PlayMode", "TopCardTime", "RoomLvType" })
            {
                room.Props[key] = "0";
            }
            s_Rooms.Add(room);
            return room;
        }

        // 16: 进入房间 (0 指定 id 与密码, 1 快速进入: 第一个有空位、没有密码的房间, 没有就以所给名字新建一个)
        static void OnEntryRoom(CGameSession session, byte[] m, int i)
        {
            int entryType = 0, roomType = 0, roomId = 0;
            string pwd = null;
            Help.Pop(m, ref i, ref entryType);
            Help.Pop(m, ref i, ref roomType);
            Help.Pop(m, ref i, ref roomId);
            Help.Pop(m, ref i, ref pwd);
            CRoom room = 1 == entryType ? s_Rooms.Find(r => r.Type == roomType && IsFree(r) && string.IsNullOrEmpty(r.Pwd)) : FindRoom(roomId);
            int result = EntryResult(room, 1 == entryType ? null : pwd);
            if (1 == entryType && null == room && ROOMS_MAX > s_Rooms.Count)
            {
                result = ENTRY_OK;
            }
            if (null != session.m_Room)
            {
                result = ENTRY_IN_GAME;
            }
            CGameServer.Log("entry room " + (null == room ? roomId : room.Id) + " by " + session.m_UserId + ": " + (0 == result ? "ok" : "refused " + result));
            SendResult(session, enumS2C.SERVER_ENTRY_ROOM, result);
            if (ENTRY_OK == result)
            {
                EnterRoom(session, room ?? NewRoom(session, roomType, pwd, string.Empty));
            }
        }

        // 进入的结果: 没有这个房间, 在跳舞, 满了, 密码不对 (快速进入不看密码: pwd 为 null)
        public static int EntryResult(CRoom room, string pwd)
        {
            if (null == room)
            {
                return ENTRY_NO_ROOM;
            }
            if (0 != room.State)
            {
                return ENTRY_IN_GAME;
            }
            if (ROOM_MEMBERS_MAX <= room.Members.Count)
            {
                return ENTRY_FULL;
            }
            return (null != pwd && !string.IsNullOrEmpty(room.Pwd) && room.Pwd != pwd) ? ENTRY_PASSWORD : ENTRY_OK;
        }

        static void SendResult(CGameSession session, enumS2C id, int result)
        {
            BetterList<byte> b = CGameSession.Begin(id);
            Help.Push(ref b, result);
            session.Send(b);
        }

        // 17: 房间详情 (名字是定长 32 字)
        static void OnQueryRoomInfo(CGameSession session, byte[] m, int i)
        {
            int roomId = 0;
            Help.Pop(m, ref i, ref roomId);
            CRoom room = FindRoom(roomId);
            BetterList<byte> b = CGameSession.Begin(enumS2C.SERVER_ROOM_INFO);
            Help.Push(ref b, (byte)(null == room ? 1 : 0));
            if (null != room)
            {
                Help.Push(ref b, room.Owner);
                Help.Push(ref b, room.Type);
                Help.Push(ref b, room.Id);
                for (int c = 0; c < 32; ++c)
                {
                    Help.Push(ref b, c < room.Name.Length ? room.Name[c] : '\0');
                }
                Help.Push(ref b, room.State);
                Help.Push(ref b, room.Count(0));
                Help.Push(ref b, room.Count(1));
                Help.Push(ref b, string.IsNullOrEmpty(room.Pwd) ? 0 : 1);
                foreach (string key in new[] { "PlayMode", "MusicId", "MusicLevel", "RandomMusicId", "KeyMode" })
                {
                    Help.Push(ref b, int.Parse(room.Props[key]));
                }
                foreach (CGameSession s in room.Members)
                {
                    Help.Push(ref b, s.m_UserId);
                    Help.Push(ref b, s.m_Role.GetName(), s.m_Role.GetName().Length);
                    Help.Push(ref b, s.m_Role.GetInt("Sex"));
                    Help.Push(ref b, s.m_Role.GetInt("Level"));
                    Help.Push(ref b, s.m_Role.GetInt("mbship_lv"));
                }
            }
            session.Send(b);
        }

        // 成员的对象与属性 (SERVER_ADD_OBJECT)
        static BetterList<byte> AddObject(CGameSession s)
        {
            BetterList<byte> b = CGameSession.Begin(enumS2C.SERVER_ADD_OBJECT);
            Help.Push(ref b, s.m_UserId);
            Help.Push(ref b, (short)ServerSceneObjType.Type_Player);
            Help.Push(ref b, s.m_Role.GetInt("Model"));
            CGameServer.PushProps(ref b, s.m_Role.Props);
            return b;
        }

        // 进入房间场景: 场景 2000, 房间属性, 每个成员; 别的成员看到新来的人
        static void EnterRoom(CGameSession session, CRoom room)
        {
            int pos = 0;
            while (room.Members.Exists(s => s.m_Role.GetInt("PosPoint") == pos))
            {
                ++pos;
            }
            room.Members.Add(session);
            session.m_Room = room;
            CRole role = session.m_Role;
            role.Props["RoomId"] = room.Id.ToString();
            role.Props["IsRoomHost"] = room.Owner == session.m_UserId ? "1" : "0";
            role.Props["PosPoint"] = pos.ToString();
            role.Props["ReadyState"] = role.Props["TeamId"] = role.Props["LoadState"] = "0";
            CGameServer.Log("role " + session.m_UserId + " in room " + room.Id + " (" + room.Members.Count + " members)");

            BetterList<byte> b = CGameSession.Begin(enumS2C.SERVER_ENTRY_SCENE);
            Help.Push(ref b, session.m_UserId);
            Help.Push(ref b, MARRY_ROOM_TYPE == room.Type ? 2001 : 2000);     // 2001: a wedding room (HandlersMarriage)
            Help.Push(ref b, room.Members.Count);
            session.Send(b);
            b = CGameSession.Begin(enumS2C.SERVER_SCENE_PROPERTY);
            CGameServer.PushProps(ref b, room.Props);
            session.Send(b);
            foreach (CGameSession s in room.Members)
            {
                session.Send(AddObject(s));
                if (s != session)
                {
                    s.Send(AddObject(session));
                }
            }
        }

        // 离开房间: 别的成员看到他走了; 房主走了由下一个人当房主; 没人了房间就没了
        public static void LeaveRoom(CGameSession session)
        {
            CRoom room = session.m_Room;
            foreach (string key in s_MemberProps)
            {
                session.m_Role?.Props.Remove(key);
            }
            if (null == room)
            {
                return;
            }
            session.m_Room = null;
            room.Members.Remove(session);
            CGameServer.Log("role " + session.m_UserId + " leaves room " + room.Id);
            if (0 == room.Members.Count)
            {
                s_Rooms.Remove(room);
                return;
            }
            foreach (CGameSession s in room.Members)
            {
                BetterList<byte> b = CGameSession.Begin(enumS2C.SERVER_REMOVE_OBJECT);
                Help.Push(ref b, session.m_UserId);
                s.Send(b);
            }
            if (room.Owner == session.m_UserId)
            {
                CGameSession owner = room.Members[0];
                room.Owner = owner.m_UserId;
                SetRoomProps(room, new Dictionary<string, string> { { "RoomHost", owner.m_UserId.ToString() } });
                SetMemberProp(owner, "IsRoomHost", 1);
            }
        }

        // 房间属性变了: 告诉每个成员 (SERVER_SCENE_PROPERTY)
        public static void SetRoomProps(CRoom room, Dictionary<string, string> props)
        {
            foreach (KeyValuePair<string, string> kv in props)
            {
                room.Props[kv.Key] = kv.Value;
            }
            BetterList<byte> b = CGameSession.Begin(enumS2C.SERVER_SCENE_PROPERTY);
            CGameServer.PushProps(ref b, props);
            room.Members.ForEach(s => s.Send(b));
        }

        // 成员属性变了: 告诉房间里每个人 (SERVER_OBJECT_PROPERTY)
        public static void SetMemberProp(CGameSession session, string name, object value)
        {
            Dictionary<string, string> props = new Dictionary<string, string> { { name, Convert.ToString(value) } };
            session.m_Role.Props[name] = props[name];
            BetterList<byte> b = CGameSession.Begin(enumS2C.SERVER_OBJECT_PROPERTY);
            Help.Push(ref b, session.m_UserId);
            CGameServer.PushProps(ref b, props);
            (null != session.m_Room ? session.m_Room.Members : new List<CGameSession> { session }).ForEach(s => s.Send(b));
        }

        // 1090: 房主改房间 (1 场景, 2 歌曲, 3 模式, 5 名字, 6 密码), 每个成员看到房间属性变了
        static void OnChangeRoomInfo(CGameSession session, CDataArray msg)
        {
            CRoom room = session.m_Room;
            if (null == room || room.Owner != session.m_UserId)
            {
                session.SendError(ERR_NOT_OWNER);
                return;
            }
            Dictionary<string, string> props = new Dictionary<string, string>();
            switch (msg.GetInt(1, 0))
            {
                case 1:
                    props["StageModel"] = msg.GetInt(2, 1).ToString();
                    props["RandomStageModel"] = msg.GetInt(3, 0).ToString();
                    break;
                case 2:
                    props["MusicId"] = msg.GetInt(2, 0).ToString();
                    props["MusicLevel"] = msg.GetInt(3, 0).ToString();
                    props["RandomMusicId"] = msg.GetInt(5, 0).ToString();
                    s_SongChoices.TryGetValue(msg.GetInt(2, 0), out int times);
                    s_SongChoices[msg.GetInt(2, 0)] = times + 1;
                    break;
                case 3:
                    props["PlayMode"] = msg.GetInt(2, 0).ToString();
                    props["KeyMode"] = msg.GetInt(3, 0).ToString();
                    break;
                case 5:
                case 6:
                    string text = msg.GetWideStr(2);
                    if ((5 == msg.GetInt(1, 0) ? ROOM_NAME_MAX : ROOM_PWD_MAX) < text.Length)
                    {
                        return;
                    }
                    props[5 == msg.GetInt(1, 0) ? "RoomName" : "RoomPwd"] = text;
                    room.Name = 5 == msg.GetInt(1, 0) ? text : room.Name;
                    room.Pwd = 6 == msg.GetInt(1, 0) ? text : room.Pwd;
                    break;
                default:
                    return;
            }
            CGameServer.Log("room " + room.Id + ": " + string.Join(", ", props));
            SetRoomProps(room, props);
        }

        // 942: 客户端自己设的属性 (只有免打扰与隐身)
        static void OnSetPlayerProperty(CGameSession session, CDataArray msg)
        {
            string name = msg.GetWideStr(1);
            if (Array.IndexOf(s_FreeProps, name) >= 0 && int.TryParse(msg.GetWideStr(2), out int value))
            {
                SetMemberProp(session, name, value);
            }
        }

        // 932: 忙碌 (开背包、商店) 的开始与结束 -> 1510; 已准备的成员不能忙
        static void OnBusyCtrl(CGameSession session, CDataArray msg)
        {
            int state = msg.GetInt(1, 0), op = msg.GetInt(2, 0);
            bool ok = 1 != op || 1 != session.m_Role.GetInt("ReadyState") || null == session.m_Room || session.m_Room.Owner == session.m_UserId;
            if (ok)
            {
                SetMemberProp(session, "BusyState", 1 == op ? state : 0);
            }
            CDataArray answer = NewAnswer(CustomServer.CustomServer_BUSY_STATEINFO);
            answer.Push(ok ? 0 : 1);
            answer.Push(state);
            answer.Push(op);
            session.SendCustom(answer);
        }

        // 开始的条件: 房主, 其他人都已准备
        public static int StartResult(CRoom room, long userId)
        {
            if (null == room || room.Owner != userId)
            {
                return ERR_NOT_OWNER;
            }
            return room.Members.Exists(s => s.m_UserId != userId && 1 != s.m_Role.GetInt("ReadyState")) ? ERR_NOT_READY : 0;
        }

        // 1093: 房主开始 -> 每个成员 1160 (倒计时后读取舞台) 与 1162 (锁定位置); 房间进入跳舞状态
        static void OnStartDance(CGameSession session, CDataArray msg)
        {
            CRoom room = session.m_Room;
            int result = StartResult(room, session.m_UserId);
            CGameServer.Log("start in room " + (null == room ? 0 : room.Id) + " by " + session.m_UserId + ": " + (0 == result ? "ok" : "refused " + result));
            if (0 != result)
            {
                session.SendError(result);
                return;
            }
            room.State = 1;
            StartMatch(room.Members, int.Parse(room.Props["MusicId"]), int.Parse(room.Props["MusicLevel"]), 2000, "1" == room.Props["KeyMode"]);
            foreach (CGameSession s in room.Members)
            {
                s.SendCustom(NewAnswer(CustomServer.CustomServer_SWITCH_TO_DANCE_ROOM));
                s.SendCustom(NewAnswer(CustomServer.CustomServer_PRE_SWITCH_POS));
            }
        }

        // 1091: 房主踢人, 被踢的人回到大厅
        static void OnKick(CGameSession session, CDataArray msg)
        {
            CRoom room = session.m_Room;
            CGameSession target = null == room ? null : room.Members.Find(s => s.m_UserId == msg.GetLong(1, 0));
            if (null == target || room.Owner != session.m_UserId || target == session)
            {
                session.SendError(ERR_NOT_OWNER);
                return;
            }
            CGameServer.Log("role " + target.m_UserId + " kicked out of room " + room.Id);
            LeaveRoom(target);
            target.EnterLobby(target.m_Role);
        }

        // 1041: 房间聊天 -> 每个成员 1032 (说话人, 内容)
        static void OnChatScene(CGameSession session, CDataArray msg)
        {
            if (null == session.m_Room)
            {
                return;
            }
            CDataArray answer = NewAnswer(CustomServer.CustomServer_CHAT_SCENE);
            answer.Push(session.m_UserId);
            answer.Push(msg.GetWideStr(1));
            session.m_Room.Members.ForEach(s => s.SendCustom(answer));
        }

        // 1018: 可以邀请的人 -> 1047: 在大厅里 (不在房间里) 的其他在线角色
        static void OnInviteList(CGameSession session, CDataArray msg)
        {
            List<CGameSession> free = CGameServer.s_Sessions.FindAll(s => s != session && null != s.m_Role && null == s.m_Room);
            CDataArray answer = NewAnswer(CustomServer.CustomServer_GET_INVITE_LIST);
            answer.Push(free.Count);
            foreach (CGameSession s in free)
            {
                answer.Push(s.m_Role.GetName());
                answer.Push(s.m_UserId);
                answer.Push(s.m_Role.GetInt("Sex"));
                answer.Push(s.m_Role.GetInt("Level"));
                answer.Push(s.m_Role.GetInt("Vip"));
                answer.Push(0L);
                answer.Push(s.m_Role.GetInt("mbship_lv"));
            }
            session.SendCustom(answer);
        }

        // 1005: 邀请 (用户 id 与名字成对, 最后是房间种类) -> 被邀请的人 1023
        static void OnInvite(CGameSession session, CDataArray msg)
        {
            if (null == session.m_Room)
            {
                return;
            }
            for (int i = 1; i + 1 < msg.GetCount(); i += 2)
            {
                CGameSession target = CGameServer.FindSession(msg.GetLong(i, 0));
                if (null == target || null != target.m_Room)
                {
                    continue;
                }
                CGameServer.Log("role " + session.m_UserId + " invites " + target.m_UserId + " to room " + session.m_Room.Id);
                CDataArray answer = NewAnswer(CustomServer.CustomServer_GetInvitePlayGame);
                answer.Push(session.m_Role.GetName());
                answer.Push(session.m_UserId);
                answer.Push(session.m_Room.Id);
                answer.Push(session.m_Room.Type);
                answer.Push(0);
                target.SendCustom(answer);
            }
        }

        // 1006: 被邀请的人答应了就进房间 (不问密码), 否则什么也不做
        static void OnInviteResult(CGameSession session, CDataArray msg)
        {
            CRoom room = FindRoom(msg.GetInt(3, 0));
            if (1 != msg.GetInt(1, 0) || null == room || !room.Members.Exists(s => s.m_UserId == msg.GetLong(2, 0)))
            {
                return;
            }
            int result = null != session.m_Room ? ENTRY_IN_GAME : EntryResult(room, null);
            SendResult(session, enumS2C.SERVER_ENTRY_ROOM, result);
            if (ENTRY_OK == result)
            {
                EnterRoom(session, room);
            }
        }

        // 1015: 热门歌曲 -> 1045: 版本, 房间里选得最多的歌在前
        static void OnHotMusic(CGameSession session, CDataArray msg)
        {
            CDataArray answer = NewAnswer(CustomServer.CustomServer_TOP_LIST_HOT_MUSIC);
            answer.Push(s_SongChoices.Count);
            List<KeyValuePair<int, int>> songs = new List<KeyValuePair<int, int>>(s_SongChoices);
            songs.Sort((a, b) => b.Value.CompareTo(a.Value));
            songs.ForEach(kv => answer.Push(kv.Key));
            session.SendCustom(answer);
        }

        // 1501: 我在这首歌这个难度的最高分 -> 1501 (歌, 难度, 分)
        static void OnMaxScore(CGameSession session, CDataArray msg)
        {
            CDataArray answer = NewAnswer(CustomServer.CustomServer_GET_PLAYER_MAX_SCORE);
            answer.Push(msg.GetInt(1, 0));
            answer.Push(msg.GetInt(2, 0));
            session.m_Role.BestScores.TryGetValue(msg.GetInt(1, 0) + "_" + msg.GetInt(2, 0), out int score);
            answer.Push(score);
            session.SendCustom(answer);
        }

        // 1500: 这首歌这个难度的排行 -> 1500 (版本, 歌, 难度, 人数, 每人: id, 名字, 性别, vip, 分), 高分在前
        static void OnScoreList(CGameSession session, CDataArray msg)
        {
            string key = msg.GetInt(2, 0) + "_" + msg.GetInt(3, 0);
            List<CRole> roles = CGameServer.s_State.Roles.FindAll(r => r.BestScores.ContainsKey(key));
            roles.Sort((a, b) => b.BestScores[key].CompareTo(a.BestScores[key]));
            CDataArray answer = NewAnswer(CustomServer.CustomServer_GET_DANCE_SCORE_LIST);
            answer.Push(msg.GetInt(1, 0));
            answer.Push(msg.GetInt(2, 0));
            answer.Push(msg.GetInt(3, 0));
            answer.Push(roles.Count);
            foreach (CRole r in roles)
            {
                answer.Push(r.UserId);
                answer.Push(r.GetName());
                answer.Push(0 == r.GetInt("Sex") ? 1 : 0);
                answer.Push(r.GetInt("Vip"));
                answer.Push(r.BestScores[key]);
            }
            session.SendCustom(answer);
        }
    }
}
