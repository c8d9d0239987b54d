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

    public static partial class CCustomHandlers
    {
        // 房间规则: 每页 6 个, 4 人满, 名字最长 16 字, 密码最长 4 字, 大厅最多 100 个房间
        public const int ROOMS_A_PAGE = 6, ROOM_MEMBERS_MAX = 4, ROOM_NAME_MAX = 16, ROOM_PWD_MAX = 4, ROOMS_MAX = 100;
        // SMsgEntryRoom 的结果 (CRoomMananger.OnEntryResult)
        public const int ENTRY_OK = 0, ENTRY_FULL = 1, ENTRY_NO_ROOM = 2, ENTRY_PASSWORD = 3, ENTRY_IN_GAME = 4;
        // 每个成员在房间里的属性
        static readonly string[] s_MemberProps = { "RoomId", "IsRoomHost", "ReadyState", "TeamId", "PosPoint", "LoadState" };

        public static readonly List<CRoom> s_Rooms = new List<CRoom>();
        static int s_NextRoomId = 1;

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
            Help.Push(ref b, 2000);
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
    }
}
