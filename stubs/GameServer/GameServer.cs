// Plain stand-in for ZaldaDor's game server, not a game server. On 127.0.0.1 it answers what the client
// sends from the start to the lobby (register, account check, logins, role creation, relink, heartbeat,
// custom messages) in the client's own framing, read and written with the project's classes
// (ZaldaDor.Net.Help, NetEncrypt, CDataArray, CDataUnit), and serves the boot's HTTP URLs (CWebServer).
// It keeps just enough state: accounts with passwords, roles and their properties (in memory, and in
// --data DIR/state.json when given). Help keeps its buffers and key in statics: one process, one lock.
//   GameServer [--port 2001] [--http-port 8001] [--data DIR] [--key TEXT] [--activation on] [--app-version VER] [--notice TEXT]
//              [--res-version PATH=VER]
namespace ZaldaDor.GameServer
{
    using System;
using System.Diagnostics;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Reflection;
    using System.Text;
    using System.Text.Json;
    using System.Threading;
    using ZaldaDor;
    using ZaldaDor.Framework.Scene;
    using ZaldaDor.Net;
    using ZaldaDor.Net.Protocol;

    public class CAccount
    {
        public string Name;
        public string Secret;
        public long UserId;
        public bool Activated;
    }

    // Each job's file adds the fields it keeps (partial): they are saved with the rest in state.json.
    public partial class CRole
    {
        public long UserId;
        public Dictionary<string, string> Props = new Dictionary<string, string>();

        public int GetInt(string name)
        {
            string val;
            return Props.TryGetValue(name, out val) ? int.Parse(val) : 0;
        }

        public string GetName()
        {
            string val;
            return Props.TryGetValue("Name", out val) ? val : string.Empty;
        }
    }

    public partial class CState
    {
        public List<CAccount> Accounts = new List<CAccount>();
        public List<CRole> Roles = new List<CRole>();
    }

    public static class CGameServer
    {
        // error codes the client shows as text/serverText "errorCode_N"
        public const int ERR_EMPTY = 1001, ERR_NO_ACCOUNT = 1002, ERR_PASSWORD = 1003, ERR_ACCOUNT_EXISTS = 1004;
        public const int ERR_NAME = 1005, ERR_NOT_LOGGED_IN = 1006, ERR_ACTIVATION = 10010;

        public static int s_Port = 2001;
        public static int s_HttpPort = 8001;
        public static string s_DataDir;
        public static string s_Activation;        // when set, new accounts ask for an activation code (SMsgActivationCode)
        public static readonly object s_Lock = new object();
        public static CState s_State = new CState();
        public static readonly List<CGameSession> s_Sessions = new List<CGameSession>();     // links in the lobby or a room
        static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        // The property table (SMsgPropertyTable): a property's index is its place here.
        public static readonly List<string> s_PropNames = new List<string>();
        public static readonly List<emUnitType> s_PropTypes = new List<emUnitType>();

        static CGameServer()
        {
            AddProp("Name", emUnitType.UNIT_TYPE_WIDESTR);
            foreach (string name in new[] { "Sex", "Model", "Level", "Vip", "GCash", "DCash", "Tili", "MaxTili", "Fashion", "mbship_lv", "Title", "StageModel" })
            {
                AddProp(name, emUnitType.UNIT_TYPE_DWORD);
            }
            AddProp("Amount", emUnitType.UNIT_TYPE_DWORD);     // an item's count (CPropManager)
            AddProp("HeadPhoto", emUnitType.UNIT_TYPE_LONG);
            AddProp("IsRecharge", emUnitType.UNIT_TYPE_FLOAT);
        }

        public static void AddProp(string name, emUnitType type)
        {
            s_PropNames.Add(name);
            s_PropTypes.Add(type);
        }

        public static void Main(string[] args)
        {
            string key = null;
            for (int i = 0; i < args.Length; i += 2)
            {
                string val = i + 1 < args.Length ? args[i + 1] : null;
                switch (val == null ? string.Empty : args[i])
                {
                    case "--port": s_Port = int.Parse(val); break;
                    case "--http-port": s_HttpPort = int.Parse(val); break;
                    case "--data": s_DataDir = val; break;
                    case "--key": key = val; break;
                    case "--activation": s_Activation = val; break;
                    case "--notice": CWebServer.s_Notice = val; break;
                    case "--app-version": CWebServer.s_AppVersion = val; break;
                    case "--res-version": CWebServer.SetResVersion(val); break;
                    case "--parent": WatchParent(int.Parse(val)); break;
                    default:
                        Console.Error.WriteLine("usage: GameServer [--port 2001] [--http-port 8001] [--data DIR] [--key TEXT] [--activation on] [--app-version VER] [--notice TEXT] [--res-version PATH=VER] [--parent PID]");
                        Environment.Exit(2);
                        break;
                }
            }
            if (!string.IsNullOrEmpty(key))
            {
                // frames then carry this key, and the client answers with it (Help.FormatReceiveNetStream)
                typeof(Help).GetMethod("SetCurEncryptKey", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { Encoding.UTF8.GetBytes(key) });
            }
            if (s_DataDir != null && File.Exists(Path.Combine(s_DataDir, "state.json")))
            {
                s_State = JsonSerializer.Deserialize<CState>(File.ReadAllText(Path.Combine(s_DataDir, "state.json")), s_Json);
            }

            CCustomHandlers.Init();
            CWebServer.Start(s_HttpPort);
            TcpListener listener = new TcpListener(IPAddress.Loopback, s_Port);
            listener.Start();
            Log("game server on 127.0.0.1:" + s_Port + ", web on http://127.0.0.1:" + s_HttpPort + "/");
            while (true)
            {
                CGameSession session = new CGameSession(listener.AcceptSocket());
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }

        // 随启动它的进程 (测试) 一起退出
        private static void WatchParent(int pid)
        {
            Process parent = Process.GetProcessById(pid);
            new Thread(() => { parent.WaitForExit(); Environment.Exit(0); }) { IsBackground = true }.Start();
        }

        public static void Log(string line)
        {
            Console.WriteLine("[server] " + line);
        }

        public static void Save()
        {
            if (s_DataDir != null)
            {
                Directory.CreateDirectory(s_DataDir);
                File.WriteAllText(Path.Combine(s_DataDir, "state.json"), JsonSerializer.Serialize(s_State, s_Json));
            }
        }

        public static CAccount FindAccount(string name)
        {
            return s_State.Accounts.Find(a => a.Name == name);
        }

        public static CRole FindRole(long userId)
        {
            return s_State.Roles.Find(r => r.UserId == userId);
        }

        // The link of a role that is online, or null.
        public static CGameSession FindSession(long userId)
        {
            return s_Sessions.FindLast(s => s.m_UserId == userId && null != s.m_Role);
        }

        public static bool IsNameTaken(string name)
        {
            return s_State.Roles.Exists(r => r.Props.TryGetValue("Name", out string n) && n == name);
        }

        // A property stream as CProperty.DeserialStream reads it: count, then index and value of each.
        public static void PushProps(ref BetterList<byte> b, Dictionary<string, string> props)
        {
            Help.Push(ref b, (short)props.Count);
            foreach (KeyValuePair<string, string> kv in props)
            {
                int index = s_PropNames.IndexOf(kv.Key);
                Help.Push(ref b, (short)index);
                switch (s_PropTypes[index])
                {
                    case emUnitType.UNIT_TYPE_WIDESTR: Help.Push(ref b, kv.Value, kv.Value.Length); break;
                    case emUnitType.UNIT_TYPE_LONG: Help.Push(ref b, long.Parse(kv.Value)); break;
                    case emUnitType.UNIT_TYPE_FLOAT:
                        foreach (byte x in BitConverter.GetBytes(float.Parse(kv.Value, System.Globalization.CultureInfo.InvariantCulture))) Help.Push(ref b, x);
                        break;
                    default: Help.Push(ref b, int.Parse(kv.Value)); break;
                }
            }
        }
    }

    // One client link: the bytes of the frame being received, and who logged in on it.
    public partial class CGameSession
    {
        private Socket m_Socket;
        private BetterList<byte> m_Frame = new BetterList<byte>();
        public CAccount m_Acc;          // account checked on this link
        public CAccount m_PendingAcc;   // account waiting for its activation code
        public long m_UserId;           // after CMsgLogin
        public CRole m_Role;            // after the lobby login
        private bool m_bPropTableSent;  // the property table went out on this link

        public CGameSession(Socket socket)
        {
            m_Socket = socket;
        }

        public void Run()
        {
            byte[] buf = new byte[4096];
            try
            {
                int n;
                while (0 < (n = m_Socket.Receive(buf)))
                {
                    for (int i = 0; i < n; ++i)
                    {
                        // a frame ends with two end marks; an end mark inside is followed by a zero (Help)
                        m_Frame.Add(buf[i]);
                        if (2 <= m_Frame.size && Help.IsEndFlag(m_Frame[m_Frame.size - 2]) && Help.IsEndFlag(buf[i]))
                        {
                            lock (CGameServer.s_Lock)
                            {
                                BetterList<byte> msg = new BetterList<byte>();
                                Help.FormatReceiveNetStream(ref msg, m_Frame, 0, m_Frame.size);
                                if (2 <= msg.size)
                                {
                                    OnMessage(msg.ToArray());
                                }
                            }
                            m_Frame.Clear();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CGameServer.Log("link " + m_UserId + ": " + e.Message);
            }
            m_Socket.Close();
            lock (CGameServer.s_Lock)
            {
                if (CGameServer.s_Sessions.Remove(this))
                {
                    CCustomHandlers.OnLeave(this);
                }
            }
        }

        public static BetterList<byte> Begin(enumS2C id)
        {
            BetterList<byte> b = new BetterList<byte>();
            Help.Push(ref b, (short)id);
            return b;
        }

        public void Send(BetterList<byte> b)
        {
            BetterList<byte> frame = new BetterList<byte>();
            Help.FormatSendNetStream(ref frame, b, 0, b.size);
            try
            {
                m_Socket.Send(frame.buffer, 0, frame.size, SocketFlags.None);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                // a link that has just ended (its own thread takes it out of the sessions)
                CGameServer.Log("link " + m_UserId + ": " + e.Message);
            }
        }

        // Sets the role's properties and sends them to its own client (SMsgChangeProperty).
        public void SetProps(Dictionary<string, string> props)
        {
            foreach (KeyValuePair<string, string> kv in props)
            {
                m_Role.Props[kv.Key] = kv.Value;
            }
            CGameServer.Save();
            BetterList<byte> b = Begin(enumS2C.SERVER_OBJECT_PROPERTY);
            Help.Push(ref b, m_Role.UserId);
            CGameServer.PushProps(ref b, props);
            Send(b);
        }

        public void SetProp(string name, object value)
        {
            SetProps(new Dictionary<string, string> { { name, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) } });
        }

        public void SendByte(enumS2C id, byte val)
        {
            BetterList<byte> b = Begin(id);
            Help.Push(ref b, val);
            Send(b);
        }

        public void SendError(int code)
        {
            CGameServer.Log("error code " + code);
            BetterList<byte> b = Begin(enumS2C.SERVER_ERROR_CODE);
            Help.Push(ref b, code);
            Send(b);
        }

        // SMsgCustom: the array's first item is the CustomServer id
        public void SendCustom(CDataArray data)
        {
            BetterList<byte> b = Begin(enumS2C.SERVER_CUSTOM);
            data.ToStream(ref b);
            Send(b);
        }

        private void OnMessage(byte[] m)
        {
            int i = 0;
            short id = 0;
            string s1 = null, s2 = null;
            long uid = 0;
            Help.Pop(m, ref i, ref id);
            switch ((enumC2S)id)
            {
                case enumC2S.CLIENT_REGISTER:
                    Help.Pop(m, ref i, ref s1);
                    Help.Pop(m, ref i, ref s2);
                    OnRegister(s1, s2);
                    break;
                case enumC2S.CLIENT_VALID_ACC:
                    int version = 0;
                    Help.Pop(m, ref i, ref version);
                    Help.Pop(m, ref i, ref s1);
                    Help.Pop(m, ref i, ref s2);
                    OnValidAcc(s1, s2);
                    break;
                case enumC2S.CLIENT_ACTIVATION_CODE:
                    Help.Pop(m, ref i, ref s1);
                    OnActivationCode(s1);
                    break;
                case enumC2S.CLIENT_LOGIN:
                    OnLogin();
                    break;
                case enumC2S.CLIENT_LOGIN_LOBBY:
                    Help.Pop(m, ref i, ref uid);
                    OnLoginLobby(uid);
                    break;
                case enumC2S.CLIENT_Check_Name:
                    Help.Pop(m, ref i, ref s1);
                    OnCheckName(s1);
                    break;
                case enumC2S.CLIENT_CREATE_ROLE:
                    short sex = 0;
                    int platform = 0;
                    Help.Pop(m, ref i, ref uid);
                    Help.Pop(m, ref i, ref sex);
                    Help.Pop(m, ref i, ref platform);
                    Help.Pop(m, ref i, ref s1);
                    OnCreateRole(uid, sex, s1);
                    break;
                case enumC2S.CLIENT_RELINK:
                    Help.Pop(m, ref i, ref uid);
                    OnRelink(uid);
                    break;
                case enumC2S.CLIENT_ENTRY_GAME:
                    BetterList<byte> b = Begin(enumS2C.SERVER_ENTRY_SCENE);
                    Help.Push(ref b, m_UserId);
                    Help.Push(ref b, 0);    // scene model
                    Help.Push(ref b, 1);    // players entering
                    Send(b);
                    break;
                case enumC2S.CLIENT_BEAT_HEART:
                    break;
                case enumC2S.CLIENT_CUSTOM:
                    CDataArray data = new CDataArray();
                    data.ParseFromStream(m, i, m.Length);
                    CCustomHandlers.Handler handler;
                    if (CCustomHandlers.s_Table.TryGetValue(data.GetInt(0, -1), out handler))
                    {
                        handler(this, data);
                    }
                    else
                    {
                        CGameServer.Log("custom " + data.GetInt(0, -1) + ": no handler");
                    }
                    break;
                default:
                    CCustomHandlers.C2SHandler c2s;
                    if (CCustomHandlers.s_C2S.TryGetValue(id, out c2s))
                    {
                        c2s(this, m, i);
                    }
                    else
                    {
                        CGameServer.Log("message " + id + ": not answered");
                    }
                    break;
            }
        }

        private void OnRegister(string acc, string secret)
        {
            int err = (string.IsNullOrEmpty(acc) || string.IsNullOrEmpty(secret)) ? CGameServer.ERR_EMPTY
                : (null != CGameServer.FindAccount(acc) ? CGameServer.ERR_ACCOUNT_EXISTS : 0);
            if (0 == err)
            {
                long userId = 10001;
                foreach (CAccount a in CGameServer.s_State.Accounts)
                {
                    userId = Math.Max(userId, a.UserId + 1);
                }
                CGameServer.s_State.Accounts.Add(new CAccount { Name = acc, Secret = secret, UserId = userId, Activated = null == CGameServer.s_Activation });
                CGameServer.Save();
                CGameServer.Log("register " + acc + ": user " + userId);
            }
            else
            {
                SendError(err);
            }
            SendByte(enumS2C.SERVER_REGISTER, (byte)(0 == err ? 0 : 1));
        }

        private void OnValidAcc(string acc, string secret)
        {
            CAccount a = CGameServer.FindAccount(acc ?? string.Empty);
            int err = (string.IsNullOrEmpty(acc) || string.IsNullOrEmpty(secret)) ? CGameServer.ERR_EMPTY
                : (null == a ? CGameServer.ERR_NO_ACCOUNT : (a.Secret != secret ? CGameServer.ERR_PASSWORD : 0));
            CGameServer.Log("account " + acc + ": " + (0 == err ? "ok" : "refused"));
            if (0 != err)
            {
                SendError(err);
                SendByte(enumS2C.SERVER_VALID_ACC, 1);
            }
            else if (!a.Activated)
            {
                m_PendingAcc = a;
                Send(Begin(enumS2C.SERVER_ACTIVATION_CODE));
            }
            else
            {
                m_Acc = a;
                SendByte(enumS2C.SERVER_VALID_ACC, 0);
            }
        }

        // The activation code is an access check: like a licence server with nobody behind it, the stand-in
        // accepts no code, and makes none.
        private void OnActivationCode(string code)
        {
            CGameServer.Log("activation code for " + (null != m_PendingAcc ? m_PendingAcc.Name : "nobody") + ": refused");
            SendError(CGameServer.ERR_ACTIVATION);
        }

        private void OnLogin()
        {
            BetterList<byte> b = Begin(enumS2C.SERVER_LOGIN);
            if (null == m_Acc)
            {
                SendError(CGameServer.ERR_NOT_LOGGED_IN);
            }
            else
            {
                m_UserId = m_Acc.UserId;
            }
            Help.Push(ref b, (byte)(null == m_Acc ? 1 : 0));
            Help.Push(ref b, m_UserId);
            Send(b);
        }

        private void OnLoginLobby(long uid)
        {
            if (0 == m_UserId || uid != m_UserId)
            {
                SendError(CGameServer.ERR_NOT_LOGGED_IN);
                return;
            }
            CRole role = CGameServer.FindRole(uid);
            CGameServer.Log("lobby login " + uid + (null == role ? ": first login" : ": " + role.Props["Name"]));
            if (null == role)
            {
                Send(Begin(enumS2C.SERVER_FIRST_ENTRY));
            }
            else
            {
                EnterLobby(role);
            }
        }

        private void OnCheckName(string name)
        {
            bool bFree = !string.IsNullOrEmpty(name) && !CGameServer.IsNameTaken(name);
            BetterList<byte> b = Begin(enumS2C.SERVER_Check_Name);
            Help.Push(ref b, (byte)(bFree ? 0 : 1));
            if (bFree)
            {
                Help.Push(ref b, name, name.Length);
            }
            Send(b);
        }

        private void OnCreateRole(long uid, short sex, string name)
        {
            bool bOk = 0 != m_UserId && uid == m_UserId && null == CGameServer.FindRole(uid)
                && (0 == sex || 1 == sex) && !string.IsNullOrEmpty(name) && !CGameServer.IsNameTaken(name);
            CGameServer.Log("create role " + uid + " " + name + " sex " + sex + ": " + (bOk ? "ok" : "refused"));
            if (!bOk)
            {
                SendError(CGameServer.ERR_NAME);
                SendByte(enumS2C.SERVER_CREATE_ROLE, 1);
                return;
            }
            CRole role = new CRole { UserId = uid };
            role.Props["Name"] = name;
            role.Props["Sex"] = role.Props["Model"] = sex.ToString();
            role.Props["Level"] = "1";
            role.Props["Tili"] = "0";      // energy is what the role gets and spends: none yet, of 100 at most
            role.Props["MaxTili"] = "100";
            role.Props["GCash"] = "1000";      // a new role's purse, to shop with
            role.Props["DCash"] = "100";
            foreach (string key in new[] { "Vip", "Fashion", "mbship_lv", "Title", "HeadPhoto", "IsRecharge" })
            {
                role.Props[key] = "0";
            }
            CCustomHandlers.DressNewRole(role);
            CGameServer.s_State.Roles.Add(role);
            CGameServer.Save();
            SendByte(enumS2C.SERVER_CREATE_ROLE, 0);
            EnterLobby(role);
        }

        private void OnRelink(long uid)
        {
            CAccount a = CGameServer.s_State.Accounts.Find(x => x.UserId == uid && x.Activated);
            if (null == a || null == CGameServer.FindRole(uid))
            {
                SendError(CGameServer.ERR_NOT_LOGGED_IN);
                return;
            }
            m_Acc = a;
            m_UserId = uid;
            m_Role = CGameServer.FindRole(uid);
            if (!CGameServer.s_Sessions.Contains(this))
            {
                CGameServer.s_Sessions.Add(this);
            }
            BetterList<byte> b = Begin(enumS2C.SERVER_ITEM_RELINK);
            Help.Push(ref b, 0);    // 0: lobby, 1: in a game
            Send(b);
        }

        // The lobby: the property table, the scene's properties, the main role with its properties,
        // the lobby login, and a welcome line (system info, text "sysinfo_welcome").
        public void EnterLobby(CRole role)
        {
            m_Role = role;
            if (!CGameServer.s_Sessions.Contains(this))
            {
                CGameServer.s_Sessions.Add(this);
            }
            // the table once a link: the client appends a second one to the first (CPropDictionary), and then
            // finds no property by name
            BetterList<byte> b = Begin(enumS2C.SERVER_PROPERTY_TABLE);
            Help.Push(ref b, (short)CGameServer.s_PropNames.Count);
            for (int i = 0; i < CGameServer.s_PropNames.Count; ++i)
            {
                Help.Push(ref b, CGameServer.s_PropNames[i], CGameServer.s_PropNames[i].Length);
                Help.Push(ref b, (byte)CGameServer.s_PropTypes[i]);
            }
            if (!m_bPropTableSent)
            {
                Send(b);
            }
            m_bPropTableSent = true;

            b = Begin(enumS2C.SERVER_SCENE_PROPERTY);
            CGameServer.PushProps(ref b, new Dictionary<string, string> { { "StageModel", "0" } });
            Send(b);

            b = Begin(enumS2C.SERVER_ADD_OBJECT);
            Help.Push(ref b, role.UserId);
            Help.Push(ref b, (short)ServerSceneObjType.Type_Player);
            Help.Push(ref b, int.Parse(role.Props["Model"]));
            CGameServer.PushProps(ref b, role.Props);
            Send(b);

            Send(Begin(enumS2C.SERVER_LOGIN_LOBBY));

            b = Begin(enumS2C.SERVER_SYSTEM_INFO);
            Help.Push(ref b, (short)enumNoticeType.INFORM_BYTE_NOTIFY);
            Help.Push(ref b, "sysinfo_welcome", 32);
            Help.Push(ref b, (byte)1);
            Help.Push(ref b, (byte)emUnitType.UNIT_TYPE_WIDESTR);
            new CDataWideStr { Data = role.Props["Name"] }.ToStream(ref b);
            Send(b);
            CCustomHandlers.OnEnterLobby(this);
        }
    }
}
