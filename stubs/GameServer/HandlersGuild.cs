// Plain stand-in for ZaldaDor's game server: guilds (900-923, answered to CCustomMsgProcGuild), the guild's
// contribution shop (1155/1156, answered to cbContriShop) and the rankings with their rewards (1120 -> 1180,
// 1210 -> 1235). It keeps the guilds: their members with duty (1 president, 2 vice president, 3 member),
// contribution and sign-in day, the applicants, notice, signature, log and experience; a role's guild is its
// property GuildId and its contribution to spend is GuildContribute. A sign-in gives the member and the
// guild SIGN_IN_POINTS once a day; a guild holds 10 members a level (text/levelCfg's guild levels). The lists
// are computed from the roles and guilds: level (Exp), fashion, charm, money (GCash) and guilds (experience);
// a new week gives the past week's charm ranks their rewards by mail.
namespace ZaldaDor.GameServer
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using ZaldaDor;
    using ZaldaDor.Logic;
    using ZaldaDor.Net;

    public class CGuildMember
    {
        public long UserId;
        public int Duty;
        public int Contribute;
        public string SignDay = string.Empty;
    }

    public class CGuildState
    {
        public int Id;
        public string Name = string.Empty;
        public int District;
        public string CreateDate = string.Empty;
        public int Exp;
        public string Signature = string.Empty;
        public string Notice = string.Empty;
        public string DissolveTime = string.Empty;
        public List<CGuildMember> Members = new List<CGuildMember>();
        public List<long> Applicants = new List<long>();
        public List<CLogData> Log = new List<CLogData>();
    }

    public partial class CState
    {
        public List<CGuildState> Guilds = new List<CGuildState>();
        public int NextGuildId = 1;
        public string RankWeek;                             // the week whose rewards are still to give
    }

    public partial class CRole
    {
        public Dictionary<int, int> ContriBought = new Dictionary<int, int>();     // shop goods bought: count
    }

    public static partial class CCustomHandlers
    {
        public const int CREATE_GOLD = 500, CREATE_LEVEL = 1, NAME_LENGTH = 10, SIGN_IN_POINTS = 50;
        static readonly string[] s_GuildDuties = { string.Empty, "President", "Vice president", "Member" };

        // the contribution shop: item, guild level, contribution, most a role buys (0 no limit), tag (2 plain, 12 counted)
        static readonly int[,] s_ContriGoods = { { 10001, 1, 30, 0, 2 }, { 10002, 1, 40, 2, 12 }, { 10003, 2, 80, 0, 2 } };

        // rewards of the week's lists (charm, music, score, win): ranks from-to, items (id, count, valid); the first three get their rank's title
        static readonly int[][] s_RankRewards = { new[] { 1, 1, 10001, 3, 0, 10002, 1, 0 }, new[] { 2, 2, 10001, 2, 0 }, new[] { 3, 3, 10001, 1, 0 }, new[] { 4, 10, 10002, 1, 0 } };
        static readonly int[] s_RewardLists = { (int)enumTopListType.enumTaskType_Charm, (int)enumTopListType.enumTaskType_music, (int)enumTopListType.enumTaskType_score, (int)enumTopListType.enumTaskType_win };

        static partial void AddGuild()
        {
            CGameServer.AddProp("GuildId", emUnitType.UNIT_TYPE_DWORD);
            CGameServer.AddProp("GuildContribute", emUnitType.UNIT_TYPE_DWORD);
            if (!CGameServer.s_PropNames.Contains("Charm"))
            {
                CGameServer.AddProp("Charm", emUnitType.UNIT_TYPE_DWORD);     // the charm list's value (the gifts a role gets raise it)
            }
            s_Table[(int)CustomClient.CustomClient_Get_Create_Guild_Condition] = OnCreateCondition;
            s_Table[(int)CustomClient.CustomClient_Request_Create_Guild] = OnCreateGuild;
            s_Table[(int)CustomClient.CustomClient_Request_Guild_List_Data] = OnGuildList;
            s_Table[(int)CustomClient.CustomClient_Search_Target_Guild] = OnGuildList;
            s_Table[(int)CustomClient.CustomClient_Request_Guild_Base_Info] = OnGuildBase;
            s_Table[(int)CustomClient.CustomClient_Request_Guild_Member_Info] = (s, m) => WithGuild(s, g => s.SendCustom(MemberList(g)));
            s_Table[(int)CustomClient.CustomClient_Request_Guild_Notice_Info] = (s, m) => WithGuild(s, g => s.SendCustom(NoticeInfo(g)));
            s_Table[(int)CustomClient.CustomClient_Request_Guild_Log_Info] = (s, m) => WithGuild(s, g => s.SendCustom(LogList(g)));
            s_Table[(int)CustomClient.CustomClient_Request_JoinIn_Guild] = OnApply;
            s_Table[(int)CustomClient.CustomClient_Cancel_JoinIn_Guild] = OnCancelApply;
            s_Table[(int)CustomClient.CustomClient_Open_Requst_JoninIn_List] = OnApplicants;
            s_Table[(int)CustomClient.CustomClient_Process_JoinIn_Request] = OnProcessApply;
            s_Table[(int)CustomClient.CustomClient_Invite_JoinIn_Guild] = OnGuildInvite;
            s_Table[(int)CustomClient.CustomClient_Ack_Invite_JoinIn_Guild] = OnGuildInviteAnswer;
            s_Table[(int)CustomClient.CustomClient_Distribute_Guild_Right] = OnDistributeRight;
            s_Table[(int)CustomClient.CustomClient_Expel_Guild_Member] = OnExpel;
            s_Table[(int)CustomClient.CustomClient_Transfer_Guild_Owner] = OnTransfer;
            s_Table[(int)CustomClient.CustomClient_Quit_Self_Guild] = OnQuit;
            s_Table[(int)CustomClient.CustomClient_Dissolve_Self_Guild] = OnDissolve;
            s_Table[(int)CustomClient.CustomClient_Cancel_Dissolve_Self_Guild] = OnCancelDissolve;
            s_Table[(int)CustomClient.CustomClient_Guild_Notice_Manage] = (s, m) => OnEditText(s, m, false);
            s_Table[(int)CustomClient.CustomClient_Guild_Signature_Manage] = (s, m) => OnEditText(s, m, true);
            s_Table[(int)CustomClient.CustomClient_Guild_Member_SignIn] = OnSignIn;
            s_Table[(int)CustomClient.CustomClient_REQUEST_CONTISHOP] = OnContriShop;
            s_Table[(int)CustomClient.CustomClient_REQUEST_CONTRIBUY] = OnContriBuy;
            s_Table[(int)CustomClient.CustomClient_REQUEST_TOPLIST_INFO] = OnTopList;
            s_Table[(int)CustomClient.CustomClient_Get_Reward_List_From_Server] = OnRewardList;
            s_OnEnterLobby.Add(s => { CheckDissolved(); GiveWeekRewards(); });
        }

        static CGuildState FindGuild(int id)
        {
            return CGameServer.s_State.Guilds.Find(g => g.Id == id);
        }

        static CGuildState RoleGuild(CRole role)
        {
            return FindGuild(role.GetInt("GuildId"));
        }

        static CGuildMember GuildOwner(CGuildState g)
        {
            return g.Members.Find(m => (int)enumGuildIndentity.enumGuildIndentity_President == m.Duty);
        }

        static CGuildMember FindMember(CGuildState g, long userId)
        {
            return null == g ? null : g.Members.Find(m => m.UserId == userId);
        }

        static void WithGuild(CGameSession s, Action<CGuildState> answer)
        {
            CGuildState g = RoleGuild(s.m_Role);
            if (null != g)
            {
                answer(g);
            }
        }

        static int GuildLevel(CGuildState g)
        {
            return Math.Max(1, LevelConfig.GetInstance().GetGuildLevelFromExp(g.Exp));
        }

        static int MaxMembers(CGuildState g)
        {
            return 10 * GuildLevel(g);
        }

        // the experience where the guild's level ends (the next level's, by text/levelCfg)
        static int NextLevelExp(CGuildState g)
        {
            int exp = g.Exp;
            while (exp < 100000 && LevelConfig.GetInstance().GetGuildLevelFromExp(exp) <= GuildLevel(g))
            {
                exp += 10;
            }
            return exp;
        }

        static string RoleName(long userId)
        {
            CRole role = CGameServer.FindRole(userId);
            return null == role ? string.Empty : role.GetName();
        }

        static string GuildDay()
        {
            return DateTime.Now.ToString("yyyy-MM-dd");
        }

        static void AddGuildLog(CGuildState g, enumGuildLogType type, long who, long whom, string param)
        {
            g.Log.Insert(0, new CLogData { OpType = (int)type, OpTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm"), Operator = RoleName(who), Operatee = RoleName(whom), Params = param ?? string.Empty });
            CGameServer.Log("guild " + g.Id + " log: " + type + " " + RoleName(who) + (0 == whom ? string.Empty : " " + RoleName(whom)));
        }

        // a role's guild and contribution: the properties of the role, sent when it is online
        static void SetMembership(long userId, int guildId, int contribute)
        {
            CRole role = CGameServer.FindRole(userId);
            CGameSession session = CGameServer.FindSession(userId);
            Dictionary<string, string> props = new Dictionary<string, string> { { "GuildId", guildId.ToString() }, { "GuildContribute", contribute.ToString() } };
            if (null != session)
            {
                session.SetProps(props);
            }
            else if (null != role)
            {
                role.Props["GuildId"] = props["GuildId"];
                role.Props["GuildContribute"] = props["GuildContribute"];
            }
        }

        // the guild changed: its online members get its base info again (and then ask for the members)
        static void PushGuild(CGuildState g)
        {
            CGameServer.Save();
            foreach (CGuildMember m in g.Members)
            {
                CGameSession session = CGameServer.FindSession(m.UserId);
                if (null != session)
                {
                    session.SendCustom(BaseInfo(g));
                }
            }
        }

        static void PushToMembers(CGuildState g, CDataArray a)
        {
            foreach (CGuildMember m in g.Members)
            {
                CGameSession session = CGameServer.FindSession(m.UserId);
                if (null != session)
                {
                    session.SendCustom(a);
                }
            }
        }

        static CDataArray GuildAnswer(CustomServer id, params object[] items)
        {
            CDataArray a = NewAnswer(id);
            foreach (object item in items)
            {
                if (item is long)
                {
                    a.Push((long)item);
                }
                else if (item is string)
                {
                    a.Push((string)item);
                }
                else
                {
                    a.Push(Convert.ToInt32(item));
                }
            }
            return a;
        }

        static void OnCreateCondition(CGameSession s, CDataArray msg)
        {
            s.SendCustom(GuildAnswer(CustomServer.CustomServer_CREATE_GUILD_CONDITON, CREATE_GOLD, CREATE_LEVEL, NAME_LENGTH));
        }

        // 900 [name, district]: 1 made, 2 too little gold, 3 level too low, 4 already in a guild, 5 name taken or not allowed
        static void OnCreateGuild(CGameSession s, CDataArray msg)
        {
            string name = msg.GetWideStr(1, string.Empty).Trim();
            int district = msg.GetInt(2, 0);
            CRole role = s.m_Role;
            int err = 0 != role.GetInt("GuildId") ? 4
                : (0 == name.Length || name.Length > NAME_LENGTH || district < 1 || district > 5 || CGameServer.s_State.Guilds.Exists(g => g.Name == name)) ? 5
                : role.GetInt("Level") < CREATE_LEVEL ? 3
                : role.GetInt("GCash") < CREATE_GOLD ? 2 : 1;
            CGameServer.Log("role " + role.UserId + " creates guild " + name + ": " + (1 == err ? "ok" : "refused " + err));
            if (1 != err)
            {
                s.SendCustom(GuildAnswer(CustomServer.CustomServer_CREATE_GUILD_RESULT, err));
                return;
            }
            CGuildState guild = new CGuildState { Id = CGameServer.s_State.NextGuildId++, Name = name, District = district, CreateDate = GuildDay() };
            guild.Members.Add(new CGuildMember { UserId = role.UserId, Duty = (int)enumGuildIndentity.enumGuildIndentity_President });
            CGameServer.s_State.Guilds.Add(guild);
            CGameServer.s_State.Guilds.ForEach(g => g.Applicants.Remove(role.UserId));
            AddGuildLog(guild, enumGuildLogType.enumGuildLogType_Create, role.UserId, 0, null);
            s.SetProps(new Dictionary<string, string> { { "GCash", (role.GetInt("GCash") - CREATE_GOLD).ToString() }, { "GuildId", guild.Id.ToString() }, { "GuildContribute", "0" } });
            s.SendCustom(GuildAnswer(CustomServer.CustomServer_CREATE_GUILD_RESULT, 1));
            PushGuild(guild);
        }

        // 901 [page, page size] or 911 [key]: the guilds (a page of them, or those whose name or id holds the key)
        static void OnGuildList(CGameSession s, CDataArray msg)
        {
            CheckDissolved();
            bool search = (int)CustomClient.CustomClient_Search_Target_Guild == msg.GetInt(0);
            string key = msg.GetWideStr(1, string.Empty);
            int page = Math.Max(1, msg.GetInt(1, 1)), size = Math.Max(1, msg.GetInt(2, 6));
            List<CGuildState> found = CGameServer.s_State.Guilds.FindAll(g => !search || g.Name.Contains(key) || g.Id.ToString() == key);
            List<CGuildState> rows = search ? found : found.GetRange(Math.Min(found.Count, (page - 1) * size), Math.Max(0, Math.Min(size, found.Count - (page - 1) * size)));
            CGameServer.Log("role " + s.m_Role.UserId + (search ? " searches guilds '" + key + "'" : " lists guilds, page " + page) + ": " + rows.Count);
            // the second number is the page's size: a full page makes the client ask for the next
            CDataArray a = GuildAnswer(CustomServer.CustomServer_REPONSE_GUILD_LIST, page, size, rows.Count);
            foreach (CGuildState g in rows)
            {
                a.Push(g.Id);
                a.Push(0L);
                a.Push(g.Name);
                a.Push(GuildLevel(g));
                a.Push(RoleName(GuildOwner(g).UserId));
                a.Push(g.District);
                a.Push(g.Members.Count);
                a.Push(MaxMembers(g));
                a.Push(g.Applicants.Contains(s.m_Role.UserId) ? 1 : 0);
                a.Push(g.CreateDate);
            }
            s.SendCustom(a);
        }

        static CDataArray BaseInfo(CGuildState g)
        {
            CGuildMember owner = GuildOwner(g);
            return GuildAnswer(CustomServer.CustomServer_SELF_GUILD_BASE_INFO, g.Id, g.Name, 0L, g.CreateDate, g.District,
                RoleName(null == owner ? 0 : owner.UserId), g.Members.Count, MaxMembers(g), GuildLevel(g), g.Exp,
                g.Signature, g.Notice, g.DissolveTime, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), NextLevelExp(g));
        }

        // 912 [] the role's own guild, or [guild id] another's
        static void OnGuildBase(CGameSession s, CDataArray msg)
        {
            CheckDissolved();
            CGuildState g = 1 < msg.GetCount() ? FindGuild(msg.GetInt(1, 0)) : RoleGuild(s.m_Role);
            if (null != g)
            {
                CGameServer.Log("role " + s.m_Role.UserId + " looks at guild " + g.Id);
                s.SendCustom(BaseInfo(g));
            }
        }

        static CDataArray MemberList(CGuildState g)
        {
            CDataArray a = GuildAnswer(CustomServer.CustomServer_SELF_GUILD_MEMBER_INFO, g.Members.Count);
            foreach (CGuildMember m in g.Members)
            {
                CRole role = CGameServer.FindRole(m.UserId);
                a.Push(m.UserId);
                a.Push(role.GetName());
                a.Push(role.GetInt("Sex"));
                a.Push(role.GetInt("Level"));
                a.Push(m.Duty);
                a.Push(role.GetInt("Title"));
                a.Push(m.Contribute);
                a.Push(null != CGameServer.FindSession(m.UserId) ? 1 : 0);
                a.Push(0);
                a.Push(role.GetInt("Vip"));
                a.Push(GuildDay() == m.SignDay ? 1 : 0);
                a.Push(role.Props.ContainsKey("HeadPhoto") ? long.Parse(role.Props["HeadPhoto"]) : 0L);
                a.Push(role.GetInt("mbship_lv"));
            }
            return a;
        }

        static CDataArray NoticeInfo(CGuildState g)
        {
            return GuildAnswer(CustomServer.CustomServer_SELF_GUILD_NOTICE_INFO, g.Notice);
        }

        static CDataArray LogList(CGuildState g)
        {
            CDataArray a = GuildAnswer(CustomServer.CustomServer_GUILD_LOG_LIST, g.Log.Count);
            foreach (CLogData log in g.Log)
            {
                a.Push(log.OpType);
                a.Push(log.OpTime);
                a.Push(log.Operator);
                a.Push(log.Operatee);
                a.Push(log.Params);
            }
            return a;
        }

        // 904 [guild id]: 1 applied, 2 the guild is full, 3 already in a guild, 4 no such guild, 5 applied already
        static void OnApply(CGameSession s, CDataArray msg)
        {
            int id = msg.GetInt(1, 0);
            CGuildState g = FindGuild(id);
            long uid = s.m_Role.UserId;
            int err = null == g ? 4 : 0 != s.m_Role.GetInt("GuildId") ? 3 : g.Members.Count >= MaxMembers(g) ? 2 : g.Applicants.Contains(uid) ? 5 : 1;
            CGameServer.Log("role " + uid + " applies to guild " + id + ": " + (1 == err ? "ok" : "refused " + err));
            if (1 == err)
            {
                g.Applicants.Add(uid);
                AddGuildLog(g, enumGuildLogType.enumGuildLogType_RequestJoin, uid, 0, null);
                CGameServer.Save();
            }
            s.SendCustom(GuildAnswer(CustomServer.CustomServer_REQUEST_JOININ_RESULT, id, err));
        }

        // 916 [guild id]: the application taken back
        static void OnCancelApply(CGameSession s, CDataArray msg)
        {
            int id = msg.GetInt(1, 0);
            CGuildState g = FindGuild(id);
            bool had = null != g && g.Applicants.Remove(s.m_Role.UserId);
            CGameServer.Log("role " + s.m_Role.UserId + " cancels its application to guild " + id + ": " + (had ? "ok" : "none"));
            if (had)
            {
                AddGuildLog(g, enumGuildLogType.enumGuildLogType_CancelJoin, s.m_Role.UserId, 0, null);
                CGameServer.Save();
            }
            s.SendCustom(GuildAnswer(CustomServer.CustomServer_CANCEL_JONININ_RESULT, id, had ? 1 : 0));
        }

        // the president and vice presidents manage the guild
        static bool IsGuildManager(CGuildMember m)
        {
            return null != m && m.Duty <= (int)enumGuildIndentity.enumGuildIndentity_VicePresident;
        }

        // 919: the applicants, for a manager
        static void OnApplicants(CGameSession s, CDataArray msg)
        {
            CGuildState g = RoleGuild(s.m_Role);
            if (!IsGuildManager(FindMember(g, s.m_Role.UserId)))
            {
                return;
            }
            CDataArray a = GuildAnswer(CustomServer.CustomServer_REQUEST_JOININ_LIST, g.Applicants.Count);
            foreach (long uid in g.Applicants)
            {
                CRole role = CGameServer.FindRole(uid);
                a.Push(uid);
                a.Push(role.GetName());
                a.Push(role.GetInt("Level"));
                a.Push(role.GetInt("Fashion"));
                a.Push(role.GetInt("Charm"));
                a.Push(role.GetInt("Vip"));
                a.Push(role.GetInt("mbship_lv"));
            }
            s.SendCustom(a);
        }

        // a role into the guild, as a member
        static void JoinGuild(CGuildState g, long uid)
        {
            CGameServer.s_State.Guilds.ForEach(x => x.Applicants.Remove(uid));
            g.Members.Add(new CGuildMember { UserId = uid, Duty = (int)enumGuildIndentity.enumGuildIndentity_Member });
            SetMembership(uid, g.Id, 0);
            AddGuildLog(g, enumGuildLogType.enumGuildLogType_Join, 0, uid, null);
            PushGuild(g);
        }

        // 920 [user id, allow]: 1 done, 2 the guild is full, 3 no right, 4 no such application (or in a guild now)
        static void OnProcessApply(CGameSession s, CDataArray msg)
        {
            long uid = msg.GetLong(1, 0);
            bool allow = 1 == msg.GetInt(2, 0);
            CGuildState g = RoleGuild(s.m_Role);
            CRole applicant = CGameServer.FindRole(uid);
            int err = !IsGuildManager(FindMember(g, s.m_Role.UserId)) ? 3
                : (!g.Applicants.Contains(uid) || null == applicant || 0 != applicant.GetInt("GuildId")) ? 4
                : (allow && g.Members.Count >= MaxMembers(g)) ? 2 : 1;
            CGameServer.Log("role " + s.m_Role.UserId + (allow ? " accepts " : " refuses ") + uid + ": " + (1 == err ? "ok" : "refused " + err));
            if (null != g && 3 != err)
            {
                g.Applicants.Remove(uid);
            }
            if (1 == err)
            {
                AddGuildLog(g, allow ? enumGuildLogType.enumGuildLogType_AllowJoin : enumGuildLogType.enumGuildLogType_RefuseJoin, s.m_Role.UserId, uid, null);
            }
            s.SendCustom(GuildAnswer(CustomServer.CustomServer_JOINREQUEST_PROCESS_RESULT, uid, err));
            if (1 == err && allow)
            {
                JoinGuild(g, uid);
            }
            CGameServer.Save();
        }

        // 902 [user id, words]: an online role not in a guild is asked (1050)
        static void OnGuildInvite(CGameSession s, CDataArray msg)
        {
            long uid = msg.GetLong(1, 0);
            CGuildState g = RoleGuild(s.m_Role);
            CGuildMember me = FindMember(g, s.m_Role.UserId);
            CGameSession other = CGameServer.FindSession(uid);
            bool ok = IsGuildManager(me) && null != other && 0 == other.m_Role.GetInt("GuildId");
            CGameServer.Log("role " + s.m_Role.UserId + " invites " + uid + ": " + (ok ? "asked" : "refused"));
            if (ok)
            {
                AddGuildLog(g, enumGuildLogType.enumGuildLogType_InviteJoin, s.m_Role.UserId, uid, null);
                other.SendCustom(GuildAnswer(CustomServer.CustomServer_BEINVITED_JOININ_GUILD, g.Id, g.Name, s.m_Role.UserId, s.m_Role.GetName(), s_GuildDuties[me.Duty]));
            }
        }

        // 903 [guild id, accepted, inviter]: the invited role joins when the guild has room
        static void OnGuildInviteAnswer(CGameSession s, CDataArray msg)
        {
            CGuildState g = FindGuild(msg.GetInt(1, 0));
            bool yes = 1 == msg.GetInt(2, 0);
            bool ok = yes && null != g && IsGuildManager(FindMember(g, msg.GetLong(3, 0))) && 0 == s.m_Role.GetInt("GuildId") && g.Members.Count < MaxMembers(g);
            CGameServer.Log("role " + s.m_Role.UserId + (yes ? " accepts" : " refuses") + " the invitation to guild " + msg.GetInt(1, 0) + (ok ? ": joins" : string.Empty));
            if (ok)
            {
                JoinGuild(g, s.m_Role.UserId);
            }
        }

        // 905 [user id, 1 up / 2 down]: the president makes a member vice president and back; 1 done, 2 no right
        static void OnDistributeRight(CGameSession s, CDataArray msg)
        {
            long uid = msg.GetLong(1, 0);
            int option = msg.GetInt(2, 0);
            CGuildState g = RoleGuild(s.m_Role);
            CGuildMember me = FindMember(g, s.m_Role.UserId), target = FindMember(g, uid);
            int duty = 1 == option ? (int)enumGuildIndentity.enumGuildIndentity_VicePresident : (int)enumGuildIndentity.enumGuildIndentity_Member;
            bool ok = null != me && (int)enumGuildIndentity.enumGuildIndentity_President == me.Duty && null != target && target != me && (1 == option || 2 == option);
            CGameServer.Log("role " + s.m_Role.UserId + (1 == option ? " promotes " : " demotes ") + uid + ": " + (ok ? "ok" : "refused"));
            if (!ok)
            {
                s.SendCustom(GuildAnswer(CustomServer.CustomServer_DISTRIBUTE_RIGHT_RESULT, 2));
                return;
            }
            target.Duty = duty;
            AddGuildLog(g, 1 == option ? enumGuildLogType.enumGuildLogType_Promotion : enumGuildLogType.enumGuildLogType_Demotion, s.m_Role.UserId, uid, null);
            CGameServer.Save();
            PushToMembers(g, GuildAnswer(CustomServer.CustomServer_DISTRIBUTE_RIGHT_RESULT, 1, uid, duty));
        }

        // 906 [user id]: a manager sends away one of lower duty; 1 done, 2 no right
        static void OnExpel(CGameSession s, CDataArray msg)
        {
            long uid = msg.GetLong(1, 0);
            CGuildState g = RoleGuild(s.m_Role);
            CGuildMember me = FindMember(g, s.m_Role.UserId), target = FindMember(g, uid);
            bool ok = IsGuildManager(me) && null != target && target.Duty > me.Duty;
            CGameServer.Log("role " + s.m_Role.UserId + " expels " + uid + ": " + (ok ? "ok" : "refused"));
            if (!ok)
            {
                s.SendCustom(GuildAnswer(CustomServer.CustomServer_EXPEL_MEMBER_RESULT, 2));
                return;
            }
            PushToMembers(g, GuildAnswer(CustomServer.CustomServer_EXPEL_MEMBER_RESULT, 1, uid));
            g.Members.Remove(target);
            SetMembership(uid, 0, 0);
            AddGuildLog(g, enumGuildLogType.enumGuildLogType_Expel, s.m_Role.UserId, uid, null);
            PushGuild(g);
        }

        // 907 [user id]: the president hands the guild on (0 done, 2 no right)
        static void OnTransfer(CGameSession s, CDataArray msg)
        {
            long uid = msg.GetLong(1, 0);
            CGuildState g = RoleGuild(s.m_Role);
            CGuildMember me = FindMember(g, s.m_Role.UserId), target = FindMember(g, uid);
            bool ok = null != me && (int)enumGuildIndentity.enumGuildIndentity_President == me.Duty && null != target && target != me;
            CGameServer.Log("role " + s.m_Role.UserId + " hands the guild to " + uid + ": " + (ok ? "ok" : "refused"));
            if (!ok)
            {
                s.SendCustom(GuildAnswer(CustomServer.CustomServer_TRANSFER_MASTER_RESULT, 2));
                return;
            }
            target.Duty = (int)enumGuildIndentity.enumGuildIndentity_President;
            me.Duty = (int)enumGuildIndentity.enumGuildIndentity_Member;
            AddGuildLog(g, enumGuildLogType.enumGuildLogType_Transfer, s.m_Role.UserId, uid, null);
            PushToMembers(g, GuildAnswer(CustomServer.CustomServer_TRANSFER_MASTER_RESULT, 0, uid));
            PushGuild(g);
        }

        // 909: a member leaves (the president hands the guild on first)
        static void OnQuit(CGameSession s, CDataArray msg)
        {
            CGuildState g = RoleGuild(s.m_Role);
            CGuildMember me = FindMember(g, s.m_Role.UserId);
            bool ok = null != me && (int)enumGuildIndentity.enumGuildIndentity_President != me.Duty;
            CGameServer.Log("role " + s.m_Role.UserId + " leaves its guild: " + (ok ? "ok" : "refused"));
            if (ok)
            {
                g.Members.Remove(me);
                SetMembership(s.m_Role.UserId, 0, 0);
                AddGuildLog(g, enumGuildLogType.enumGuildLogType_Quit, s.m_Role.UserId, 0, null);
                PushGuild(g);
            }
        }

        // 908: the president asks to dissolve the guild: it ends a day later unless 918 takes it back (0 done, 2 no right)
        static void OnDissolve(CGameSession s, CDataArray msg)
        {
            CGuildState g = RoleGuild(s.m_Role);
            CGuildMember me = FindMember(g, s.m_Role.UserId);
            bool ok = null != me && (int)enumGuildIndentity.enumGuildIndentity_President == me.Duty;
            CGameServer.Log("role " + s.m_Role.UserId + " dissolves its guild: " + (ok ? "in a day" : "refused"));
            if (!ok)
            {
                s.SendCustom(GuildAnswer(CustomServer.CustomServer_REQUEST_DISSOLVE_RESULT, 2));
                return;
            }
            g.DissolveTime = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss");
            AddGuildLog(g, enumGuildLogType.enumGuildLogType_RequestDissolve, s.m_Role.UserId, 0, null);
            CGameServer.Save();
            s.SendCustom(GuildAnswer(CustomServer.CustomServer_REQUEST_DISSOLVE_RESULT, 0, g.DissolveTime, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
        }

        static void OnCancelDissolve(CGameSession s, CDataArray msg)
        {
            CGuildState g = RoleGuild(s.m_Role);
            CGuildMember me = FindMember(g, s.m_Role.UserId);
            bool ok = null != me && (int)enumGuildIndentity.enumGuildIndentity_President == me.Duty && 0 < g.DissolveTime.Length;
            CGameServer.Log("role " + s.m_Role.UserId + " keeps its guild: " + (ok ? "ok" : "refused"));
            if (ok)
            {
                g.DissolveTime = string.Empty;
                AddGuildLog(g, enumGuildLogType.enumGuildLogType_CancelDissolve, s.m_Role.UserId, 0, null);
                CGameServer.Save();
            }
            s.SendCustom(GuildAnswer(CustomServer.CustomServer_CANCEL_DISSOLVE_RESULT, ok ? 0 : 2));
        }

        // the guilds whose day of dissolving has passed end, and their members are free
        static void CheckDissolved()
        {
            foreach (CGuildState g in CGameServer.s_State.Guilds.ToArray())
            {
                if (0 < g.DissolveTime.Length && DateTime.Parse(g.DissolveTime, CultureInfo.InvariantCulture) <= DateTime.Now)
                {
                    CGameServer.Log("guild " + g.Id + " dissolved");
                    CGameServer.s_State.Guilds.Remove(g);
                    g.Members.ForEach(m => SetMembership(m.UserId, 0, 0));
                    CGameServer.Save();
                }
            }
        }

        // 910 notice / 917 signature [text]: by a manager; the members get the new notice (1054)
        static void OnEditText(CGameSession s, CDataArray msg, bool signature)
        {
            string text = msg.GetWideStr(1, string.Empty);
            CGuildState g = RoleGuild(s.m_Role);
            bool ok = IsGuildManager(FindMember(g, s.m_Role.UserId)) && text.Length <= GuildNormDef.MAX_CONTENT_RUNE;
            CGameServer.Log("role " + s.m_Role.UserId + (signature ? " signature: " : " notice: ") + text + (ok ? string.Empty : " (refused)"));
            if (!ok)
            {
                return;
            }
            if (signature)
            {
                g.Signature = text;
            }
            else
            {
                g.Notice = text;
            }
            AddGuildLog(g, signature ? enumGuildLogType.enumGuildLogType_EditSign : enumGuildLogType.enumGuildLogType_EditNotice, s.m_Role.UserId, 0, null);
            CGameServer.Save();
            if (!signature)
            {
                PushToMembers(g, NoticeInfo(g));
            }
        }

        // 921: once a day, SIGN_IN_POINTS of contribution for the member and experience for the guild (0 done, 1 signed today)
        static void OnSignIn(CGameSession s, CDataArray msg)
        {
            CGuildState g = RoleGuild(s.m_Role);
            CGuildMember me = FindMember(g, s.m_Role.UserId);
            int err = null == me ? 2 : GuildDay() == me.SignDay ? 1 : 0;
            CGameServer.Log("role " + s.m_Role.UserId + " signs in at its guild: " + (0 == err ? "ok" : "refused " + err));
            if (0 != err)
            {
                s.SendCustom(GuildAnswer(CustomServer.CustomServer_GUILD_SIGNIN_RESULT, err));
                return;
            }
            int level = GuildLevel(g);
            me.SignDay = GuildDay();
            me.Contribute += SIGN_IN_POINTS;
            g.Exp += SIGN_IN_POINTS;
            s.SetProp("GuildContribute", s.m_Role.GetInt("GuildContribute") + SIGN_IN_POINTS);
            s.SendCustom(GuildAnswer(CustomServer.CustomServer_GUILD_SIGNIN_RESULT, 0));
            PushToMembers(g, GuildAnswer(CustomServer.CustomServer_ADD_CONTRIBUTION_VALUE, me.UserId, me.Contribute));
            if (GuildLevel(g) > level)
            {
                CGameServer.Log("guild " + g.Id + " rises to level " + GuildLevel(g));
                PushToMembers(g, GuildAnswer(CustomServer.CustomServer_GUILD_LEVEL_UPGRADE, GuildLevel(g), MaxMembers(g), g.Exp, NextLevelExp(g)));
            }
            CGameServer.Save();
        }

        // 1007: goods from begin to end: [begin, contribution, goods in all, rows, rows asked, rows (item, guild level, price, most, tag, left, time)]
        static CDataArray ContriShop(CRole role, int begin, int end)
        {
            int count = s_ContriGoods.GetLength(0);
            int last = Math.Min(end, count - 1);
            CDataArray a = GuildAnswer(CustomServer.CustomServer_RESPONSE_CONTISHOP, begin, 0 == role.GetInt("GuildId") ? -1 : role.GetInt("GuildContribute"), count, Math.Max(0, last - begin + 1), end - begin + 1);
            for (int i = begin; i <= last; ++i)
            {
                int bought;
                role.ContriBought.TryGetValue(s_ContriGoods[i, 0], out bought);
                a.Push(s_ContriGoods[i, 0]);
                a.Push(s_ContriGoods[i, 1]);
                a.Push(s_ContriGoods[i, 2]);
                a.Push(s_ContriGoods[i, 3]);
                a.Push(s_ContriGoods[i, 4]);
                a.Push(0 == s_ContriGoods[i, 3] ? 0 : s_ContriGoods[i, 3] - bought);
                a.Push(string.Empty);
            }
            return a;
        }

        // 1155 [begin, end]
        static void OnContriShop(CGameSession s, CDataArray msg)
        {
            s.SendCustom(ContriShop(s.m_Role, Math.Max(0, msg.GetInt(1, 0)), msg.GetInt(2, 0)));
        }

        // 1156 [item]: paid in contribution, for a guild of the goods' level, up to the most a role buys; the item into the package
        static void OnContriBuy(CGameSession s, CDataArray msg)
        {
            int id = msg.GetInt(1, 0);
            CRole role = s.m_Role;
            CGuildState g = RoleGuild(role);
            int i = 0;
            while (i < s_ContriGoods.GetLength(0) && s_ContriGoods[i, 0] != id)
            {
                ++i;
            }
            int bought;
            role.ContriBought.TryGetValue(id, out bought);
            string err = null == g ? "not in a guild" : i == s_ContriGoods.GetLength(0) ? "no such goods"
                : GuildLevel(g) < s_ContriGoods[i, 1] ? "guild level too low" : role.GetInt("GuildContribute") < s_ContriGoods[i, 2] ? "too little contribution"
                : (0 < s_ContriGoods[i, 3] && bought >= s_ContriGoods[i, 3]) ? "none left" : null;
            CGameServer.Log("role " + role.UserId + " buys " + id + " with contribution: " + (err ?? "ok"));
            if (null == err)
            {
                role.ContriBought[id] = bought + 1;
                s.SetProp("GuildContribute", role.GetInt("GuildContribute") - s_ContriGoods[i, 2]);
                s.GiveItem(id, 1, 0);
            }
            s.SendCustom(ContriShop(role, 0, s_ContriGoods.GetLength(0) - 1));
        }

        class CRankRow
        {
            public long UserId;
            public string Name;
            public int Sex, Vip, GuildId, MemberLevel;
            public string GuildName = string.Empty;
            public long Value, Order;
        }

        // a list, best first (at most 100): the roles by the value of its type, or the guilds by experience
        static List<CRankRow> RankList(int type)
        {
            List<CRankRow> rows = new List<CRankRow>();
            if ((int)enumTopListType.enumTaskType_guild == type)
            {
                foreach (CGuildState g in CGameServer.s_State.Guilds)
                {
                    CGuildMember owner = GuildOwner(g);
                    CRole role = CGameServer.FindRole(owner.UserId);
                    rows.Add(new CRankRow { UserId = owner.UserId, Name = role.GetName(), Sex = role.GetInt("Sex"), Vip = role.GetInt("Vip"), GuildId = g.Id, GuildName = g.Name, MemberLevel = role.GetInt("mbship_lv"), Value = g.Exp, Order = g.Exp });
                }
            }
            else
            {
                string prop = (int)enumTopListType.enumTaskType_Level == type ? "Exp" : (int)enumTopListType.enumTaskType_Fashion == type ? "Fashion"
                    : (int)enumTopListType.enumTaskType_Charm == type ? "Charm" : (int)enumTopListType.enumTaskType_cost_gold == type ? "GCash" : null;
                foreach (CRole role in null == prop ? new List<CRole>() : CGameServer.s_State.Roles)
                {
                    CGuildState g = RoleGuild(role);
                    long value = role.GetInt(prop);
                    long order = "Exp" == prop ? (long)role.GetInt("Level") << 32 | value : value;
                    if (0 < order)
                    {
                        rows.Add(new CRankRow { UserId = role.UserId, Name = role.GetName(), Sex = role.GetInt("Sex"), Vip = role.GetInt("Vip"), GuildId = null == g ? 0 : g.Id, GuildName = null == g ? string.Empty : g.Name, MemberLevel = role.GetInt("mbship_lv"), Value = value, Order = order });
                    }
                }
            }
            rows.Sort((x, y) => x.Order != y.Order ? y.Order.CompareTo(x.Order) : x.UserId.CompareTo(y.UserId));
            return rows.GetRange(0, Math.Min(100, rows.Count));
        }

        // 1120 [type + 1, version] -> 1180 [type + 1, whole, rows (rank, user, name, photo, sex, vip, value, guild, guild name, member level)]
        static void OnTopList(CGameSession s, CDataArray msg)
        {
            int type = msg.GetInt(1, 0) - 1;
            List<CRankRow> rows = RankList(type);
            CGameServer.Log("role " + s.m_Role.UserId + " asks for list " + (enumTopListType)type + ": " + rows.Count + " rows");
            CDataArray a = GuildAnswer(CustomServer.CustomServer_TOPLIST_INFORMATION, type + 1, 1, rows.Count);
            for (int i = 0; i < rows.Count; ++i)
            {
                CRole role = CGameServer.FindRole(rows[i].UserId);
                a.Push(i + 1);
                a.Push(rows[i].UserId);
                a.Push(rows[i].Name);
                a.Push(role.Props.ContainsKey("HeadPhoto") ? long.Parse(role.Props["HeadPhoto"]) : 0L);
                a.Push(rows[i].Sex);
                a.Push(rows[i].Vip);
                a.Push(rows[i].Value);
                a.Push(rows[i].GuildId);
                a.Push(rows[i].GuildName);
                a.Push(rows[i].MemberLevel);
            }
            s.SendCustom(a);
        }

        // 1210 -> 1235 [lists, each: type + 1, grades (from, to, items (id, count, valid)), titles (rank, title)]
        static void OnRewardList(CGameSession s, CDataArray msg)
        {
            CDataArray a = GuildAnswer(CustomServer.CustomServer_Get_Reward_List, s_RewardLists.Length);
            foreach (int type in s_RewardLists)
            {
                a.Push(type + 1);
                a.Push(s_RankRewards.Length);
                foreach (int[] grade in s_RankRewards)
                {
                    a.Push(grade[0]);
                    a.Push(grade[1]);
                    a.Push((grade.Length - 2) / 3);
                    for (int i = 2; i < grade.Length; ++i)
                    {
                        a.Push(grade[i]);
                    }
                }
                a.Push(3);
                for (int rank = 1; rank <= 3; ++rank)
                {
                    a.Push(rank);
                    a.Push(rank);   // text/titleCfg: the title of the first, second, third
                }
            }
            s.SendCustom(a);
        }

        static string RankWeekOf(DateTime day)
        {
            return ISOWeek.GetYear(day) + "-" + ISOWeek.GetWeekOfYear(day).ToString("00");
        }

        // the first lobby entry of a new week: the ranks of the past week's lists that earn rewards get them by
        // mail (items; the top three's title too), from the lists as they stand
        static void GiveWeekRewards()
        {
            string week = RankWeekOf(DateTime.Now);
            if (week == CGameServer.s_State.RankWeek)
            {
                return;
            }
            bool first = null == CGameServer.s_State.RankWeek;
            CGameServer.s_State.RankWeek = week;
            CGameServer.Save();
            foreach (int type in first ? new int[0] : s_RewardLists)
            {
                List<CRankRow> rows = RankList(type);
                for (int i = 0; i < rows.Count; ++i)
                {
                    int[] grade = Array.Find(s_RankRewards, x => x[0] <= i + 1 && i + 1 <= x[1]);
                    if (null == grade)
                    {
                        continue;
                    }
                    CMail mail = new CMail { Title = "Ranking reward", Text = "Rank " + (i + 1) + " of last week's " + (enumTopListType)type + " list." };
                    for (int k = 2; k < grade.Length; k += 3)
                    {
                        mail.Attach.Add(new CMailAttach { Type = 1, ConfigId = grade[k], Count = grade[k + 1], Valid = grade[k + 2] });
                    }
                    CGameServer.Log("week " + week + ": " + rows[i].Name + " rank " + (i + 1) + " of " + (enumTopListType)type);
                    SendMail(rows[i].UserId, mail);
                    if (i < 3)
                    {
                        GiveTitle(CGameServer.FindRole(rows[i].UserId), i + 1);
                        CGameSession session = CGameServer.FindSession(rows[i].UserId);
                        if (null != session)
                        {
                            session.SetProp("Title", i + 1);
                        }
                        else
                        {
                            CGameServer.FindRole(rows[i].UserId).Props["Title"] = (i + 1).ToString();
                        }
                    }
                }
            }
            CGameServer.Save();
        }
    }
}
