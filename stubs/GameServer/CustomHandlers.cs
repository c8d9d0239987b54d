// Plain stand-in for ZaldaDor's game server: the answers to CUSTOM messages (CMsgCustom), by the
// CustomClient id in the array's first item, and to the other enumC2S messages that the jobs send. Each
// job's file (Handlers*.cs) fills its part of the tables in its Add* method; a handler answers with
// session.SendCustom(array whose first item is the CustomServer id) or session.Send(Begin(enumS2C ...)).
namespace ZaldaDor.GameServer
{
    using System;
    using System.Collections.Generic;
    using ZaldaDor;
    using ZaldaDor.Net;

    public static partial class CCustomHandlers
    {
        public delegate void Handler(CGameSession session, CDataArray msg);
        public delegate void C2SHandler(CGameSession session, byte[] msg, int offset);

        public static readonly Dictionary<int, Handler> s_Table = new Dictionary<int, Handler>();
        public static readonly Dictionary<short, C2SHandler> s_C2S = new Dictionary<short, C2SHandler>();
        // called when a role enters the lobby, and when its link ends
        public static readonly List<Action<CGameSession>> s_OnEnterLobby = new List<Action<CGameSession>>();
        public static readonly List<Action<CGameSession>> s_OnLeave = new List<Action<CGameSession>>();

        public static void Init()
        {
            AddLobby();
            AddDownloads();
            AddRooms();
            AddDance();
            AddAvatars();
            AddPve();
            AddChat();
            AddFriends();
            AddGuild();
            AddMarriage();
            AddShop();
            AddCurrency();
            AddActivities();
            AddAchievements();
            AddSettings();
        }

        static partial void AddLobby();
        static partial void AddDownloads();
        static partial void AddRooms();
        static partial void AddDance();
        static partial void AddAvatars();
        static partial void AddPve();
        static partial void AddChat();
        static partial void AddFriends();
        static partial void AddGuild();
        static partial void AddMarriage();
        static partial void AddShop();
        static partial void AddCurrency();
        static partial void AddActivities();
        static partial void AddAchievements();
        static partial void AddSettings();

        public static void OnEnterLobby(CGameSession session)
        {
            foreach (Action<CGameSession> a in s_OnEnterLobby)
            {
                a(session);
            }
        }

        public static void OnLeave(CGameSession session)
        {
            foreach (Action<CGameSession> a in s_OnLeave)
            {
                a(session);
            }
        }

        // A CUSTOM answer: the array's first item is the CustomServer id.
        public static CDataArray NewAnswer(CustomServer id)
        {
            CDataArray a = new CDataArray();
            a.Push((int)id);
            return a;
        }
    }
}
