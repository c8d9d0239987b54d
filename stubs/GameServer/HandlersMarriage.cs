// Plain stand-in for ZaldaDor's game server: marriage and the wedding room, couples and the love
// confession. It keeps the couples (saved in state.json): the two lovers, since when, the wedding day,
// intimacy (and today's part of it), the love tree's waterings, the couple's gift, a parting under way, the
// blessings the wedding got and the love history. A wedding room is a room of the rooms' stand-in (type
// MARRY_ROOM_TYPE, scene 2001) with the couple as its hosts, the candies they hand out and the red envelope each
// guest is handed as he first comes in.
//   confession (in a waiting room): 1506 [1, to] -> 1504 [1, ...] to the room; the other's 1506 [1 yes / 0 no, from]
//     -> 1504 [2 lovers / 3 refused, ...] to the room; 943 [1 gift / 2 cheer, kind, to] -> 1505 to the room
//   couple: 1523 [user] -> 1523 state; 1508 [user] -> 1508 card; 1507 love tree -> 1507 [added, waterings left,
//     intimacy, level]; 1509 gift -> 1509; 1511 [1 part / 2 stay] -> 1511; 1518 divorce -> 1511 [3];
//     1512 -> 1512 love history
//   marriage: 1513 proposal -> 1513 to the lover, who answers 1514 [1 yes / 2 no]: married, 1519 tags, a wedding
//     room, the marriage list (19 -> 174) again; 20 -> 175 and into the room; 1517 -> 1518 to the room; candies
//     958 [count] -> 1514 and 1515 to the room, 1515 -> 1516 to the taker and 1515 to the room; blessings
//     961 [item, count, room] -> 1521, 1522 -> 1522 in packets
namespace ZaldaDor.GameServer
{
    using System;
    using System.Collections.Generic;
    using ZaldaDor;
    using ZaldaDor.Framework.Scene;
    using ZaldaDor.Net;
    using ZaldaDor.Net.Protocol;

    public class CLoveLog
    {
        public int Type;            // uiLoveHisItem: 1 lovers, 2 tree, 3 blessing, 4 parting, 5 staying, 6 married, 7 wedding
        public string Time, P1, P2 = string.Empty, P3 = string.Empty;
    }

    public class CCouple
    {
        public long User1, User2;           // User1 confessed
        public string LoveDay = string.Empty, MarryDay = string.Empty;
        public int Qinmi, QinmiDay;
        public string QinmiDate = string.Empty;
        public List<long> Watered = new List<long>();       // who watered the love tree on QinmiDate
        public bool GiftTaken;
        public long RemoveBy, RemoveUntil;  // a parting under way: who asked, when it happens (UTC ticks)
        public int Bless;
        public List<CLoveLog> Log = new List<CLoveLog>();

        public long Other(long userId)
        {
            return userId == User1 ? User2 : User1;
        }

        public bool IsMarried()
        {
            return !string.IsNullOrEmpty(MarryDay);
        }
    }

    public partial class CState
    {
        public List<CCouple> Couples = new List<CCouple>();
    }

    public static partial class CCustomHandlers
    {
        public const int MARRY_ROOM_TYPE = 3, MARRY_ROOMS_A_PAGE = 9, BLESS_A_PACKET = 5, PROPOSAL_SECONDS = 30;
        public const int ITEM_CANDY = 30005, ITEM_SMALL_RED = 30006, ITEM_BIG_RED = 30007, WEDDING_CANDIES = 5;
        public const int WATER_QINMI = 10, QINMI_DAY_MAX = 50, GIFT_QINMI = 50, REMOVE_SECONDS = 86400;
        public const int ERR_NO_LOVER_ONLINE = 1801, ERR_MARRIED = 1802, ERR_REFUSED = 1803, ERR_NOT_COUPLE = 1804, ERR_NO_CANDIES = 1805;
        public const int ERR_TOO_FEW = 1806, ERR_OWN_WEDDING = 1807, ERR_NO_CONFESSION = 1808, ERR_NO_LOVER = 1809, ERR_WATERED = 1810, ERR_TAKEN = 1811;

        class CWedding
        {
            public CCouple Couple;
            public int Candies1, Candies2;      // handed out by User1 and User2, not yet taken
            public List<long> Takers = new List<long>();     // who has had a candy
            public List<long> Guests = new List<long>();     // who has come as a guest (and had his red envelope)
            public DateTime Made = DateTime.Now;
        }

        static readonly Dictionary<int, CWedding> s_Weddings = new Dictionary<int, CWedding>();       // room id -> wedding
        static readonly Dictionary<long, long> s_Proposals = new Dictionary<long, long>();             // to -> from
        static readonly Dictionary<long, KeyValuePair<long, DateTime>> s_Confessions = new Dictionary<long, KeyValuePair<long, DateTime>>();   // to -> from, when

        static partial void AddMarriage()
        {
            CGameServer.AddProp("LoveState", emUnitType.UNIT_TYPE_DWORD);
            foreach (string name in new[] { "RoomHostSex1", "RoomHostSex2", "WatchNum", "WatchNumMax" })
            {
                CGameServer.AddProp(name, emUnitType.UNIT_TYPE_DWORD);
            }
            CGameServer.AddProp("RoomHostId1", emUnitType.UNIT_TYPE_LONG);
            CGameServer.AddProp("RoomHostId2", emUnitType.UNIT_TYPE_LONG);
            CGameServer.AddProp("RoomHostName1", emUnitType.UNIT_TYPE_WIDESTR);
            CGameServer.AddProp("RoomHostName2", emUnitType.UNIT_TYPE_WIDESTR);

            s_C2S[(short)enumC2S.CLIENT_QUERY_MARRYLIST] = OnMarryList;
            s_C2S[(short)enumC2S.CLIENT_ENTRY_MARRYROOM] = OnEntryMarryRoom;
            s_Table[(int)CustomClient.CustomClient_REQUEST_APPLY_MARRY] = OnApplyMarry;
            s_Table[(int)CustomClient.CustomClient_REQUEST_ANSWER_MARRY] = OnAnswerMarry;
            s_Table[(int)CustomClient.CustomClient_REQUEST_BEGIN_MARRAY] = OnBeginMarry;
            s_Table[(int)CustomClient.CustomClient_REQUEST_GIVE_CANDIES] = OnGiveCandies;
            s_Table[(int)CustomClient.CustomClient_REQUEST_GET_CANDIES] = OnGetCandies;
            s_Table[(int)CustomClient.CustomClient_REQUEST_MARRAY_BLESS] = OnBless;
            s_Table[(int)CustomClient.CustomClient_REQUEST_MARRAY_BLESSLIST] = OnBlessList;
            s_Table[(int)CustomClient.CustomClient_REQUEST_LOVERS_DATA] = OnCoupleInfo;
            s_Table[(int)CustomClient.CustomClient_REQUEST_IS_LOVERS] = (session, msg) => SendInt(session, CustomServer.CustomServer_RESPONSE_IS_LOVERS, LoveState(FindCouple(msg.GetLong(1, 0))));
            s_Table[(int)CustomClient.CustomClient_REQUEST_WATER_LOVE_TREE] = OnWaterTree;
            s_Table[(int)CustomClient.CustomClient_REQUEST_COUPLE_GIFT] = OnCoupleGift;
            s_Table[(int)CustomClient.CustomClient_REQUEST_RELIVE_LOVERS] = OnPart;
            s_Table[(int)CustomClient.CustomClient_REQUEST_BREAK_MARRAY] = OnDivorce;
            s_Table[(int)CustomClient.CustomClient_REQUEST_LOVE_LOG] = OnLoveLog;
            s_Table[(int)CustomClient.CustomClient_REQUEST_PROFESS] = OnProfess;
            s_Table[(int)CustomClient.CustomClient_REQUEST_LOVERS_DECLARATION] = OnFlowerEgg;
            s_OnEnterLobby.Add(FreshWatchNum);
            s_OnLeave.Add(FreshWatchNum);
        }

        static string Now()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        static string NameOf(long userId)
        {
            CRole role = CGameServer.FindRole(userId);
            return null == role ? string.Empty : role.GetName();
        }

        static void SendInt(CGameSession session, CustomServer id, params int[] values)
        {
            CDataArray answer = NewAnswer(id);
            Array.ForEach(values, v => answer.Push(v));
            session.SendCustom(answer);
        }

        // 0 no lover, 1 lovers, 2 married (IdolIslover)
        static int LoveState(CCouple couple)
        {
            return null == couple ? 0 : (couple.IsMarried() ? 2 : 1);
        }

        // a role's couple; a parting whose time has run out ends it here
        // how the other is tagged in one's friend list: 1 one's lover, 2 one's partner, else 0
        public static int LoverTag(long userId, long other)
        {
            CCouple couple = FindCouple(userId);
            return null != couple && couple.Other(userId) == other ? LoveState(couple) : 0;
        }

        static CCouple FindCouple(long userId)
        {
            CCouple couple = CGameServer.s_State.Couples.Find(c => c.User1 == userId || c.User2 == userId);
            if (null != couple && 0 != couple.RemoveUntil && couple.RemoveUntil < DateTime.UtcNow.Ticks)
            {
                EndCouple(couple);
                return null;
            }
            return couple;
        }

        static void SetLoveState(CCouple couple, int state)
        {
            foreach (long userId in new[] { couple.User1, couple.User2 })
            {
                CGameSession s = CGameServer.FindSession(userId);
                if (null != s)
                {
                    s.SetProp("LoveState", state);
                }
                else
                {
                    CGameServer.FindRole(userId).Props["LoveState"] = state.ToString();
                }
                // 1519: the other's tag in the friend list (cbMarry.OnRefreshMarryTag)
                CDataArray tag = NewAnswer(CustomServer.CustomServer_RESPONSE_REFRESH_MARRAY_TAG);
                tag.Push(couple.Other(userId));
                tag.Push(state);
                s?.SendCustom(tag);
            }
        }

        static void EndCouple(CCouple couple)
        {
            CGameServer.s_State.Couples.Remove(couple);
            SetLoveState(couple, 0);
            CGameServer.Log("couple " + couple.User1 + " and " + couple.User2 + " parted");
            CGameServer.Save();
        }

        static void AddLog(CCouple couple, int type, string p1, string p2 = "", string p3 = "")
        {
            couple.Log.Add(new CLoveLog { Type = type, Time = Now(), P1 = p1, P2 = p2, P3 = p3 });
            CGameServer.Save();
        }

        // ---- the love confession ----

        // everyone in the room of the confession (or the two, when they are not in one)
        static void SendToRoomOf(CGameSession session, long other, CDataArray answer)
        {
            List<CGameSession> to = null != session.m_Room ? session.m_Room.Members : new List<CGameSession> { session };
            to.ForEach(s => s.SendCustom(answer));
            CGameSession o = CGameServer.FindSession(other);
            if (null != o && !to.Contains(o))
            {
                o.SendCustom(answer);
            }
        }

        static CDataArray ProfessAnswer(int type, long from, long to)
        {
            CDataArray answer = NewAnswer(CustomServer.CustomServer_RESPONSE_PROFESS);
            answer.Push(type);
            answer.Push(from);
            answer.Push(NameOf(from));
            answer.Push(to);
            answer.Push(NameOf(to));
            return answer;
        }

        // 1506 [1, to]: a confession to a member of one's waiting room, neither with a lover;
        // 1506 [1 yes / 0 no, from]: the answer to a confession made to me (it waits PROPOSAL_SECONDS)
        static void OnProfess(CGameSession session, CDataArray msg)
        {
            long me = session.m_UserId, other = msg.GetLong(2, 0);
            if (s_Confessions.TryGetValue(me, out KeyValuePair<long, DateTime> c) && c.Key == other && c.Value.AddSeconds(PROPOSAL_SECONDS + 5) > DateTime.Now)
            {
                s_Confessions.Remove(me);
                bool yes = 1 == msg.GetInt(1, 0) && null == FindCouple(me) && null == FindCouple(other);
                CGameServer.Log("confession of " + other + " to " + me + ": " + (yes ? "accepted" : "refused"));
                if (yes)
                {
                    CCouple couple = new CCouple { User1 = other, User2 = me, LoveDay = DateTime.Now.ToString("yyyy-MM-dd") };
                    CGameServer.s_State.Couples.Add(couple);
                    AddLog(couple, 1, NameOf(other), NameOf(me));
                    SetLoveState(couple, 1);
                }
                SendToRoomOf(session, other, ProfessAnswer(yes ? 2 : 3, other, me));
                return;
            }
            CGameSession target = CGameServer.FindSession(other);
            bool ok = 1 == msg.GetInt(1, 0) && null != target && target != session && null != session.m_Room && session.m_Room == target.m_Room
                && null == FindCouple(me) && null == FindCouple(other);
            CGameServer.Log("confession of " + me + " to " + other + ": " + (ok ? "made" : "refused"));
            if (!ok)
            {
                session.SendError(ERR_NO_CONFESSION);
                return;
            }
            s_Confessions[other] = new KeyValuePair<long, DateTime>(me, DateTime.Now);
            SendToRoomOf(session, other, ProfessAnswer(1, me, other));
        }

        // 943 [1, gift 1-4, to]: the one confessing gives a rose, lily, perfume or crystal (one of his own);
        // [2, 1 cheer / 0 boo, to]: a member of the room calls out -> 1505 to the room
        static void OnFlowerEgg(CGameSession session, CDataArray msg)
        {
            int type = msg.GetInt(1, 0), gift = msg.GetInt(2, 0);
            long to = msg.GetLong(3, 0);
            bool ok = s_Confessions.ContainsKey(to) && null != session.m_Room && (2 == type || (1 == type && 1 <= gift && gift <= 4));
            if (ok && 1 == type && !session.TakeItem(30000 + gift, 1))
            {
                session.SendError(ERR_TOO_FEW);
                return;
            }
            if (!ok)
            {
                return;
            }
            CDataArray answer = NewAnswer(CustomServer.CustomServer_LOVERS_DECLARATION_ACK);
            answer.Push(type);
            answer.Push(gift);
            answer.Push(to);
            answer.Push(NameOf(to));
            answer.Push(session.m_UserId);
            answer.Push(session.m_Role.GetName());
            answer.Push(NameOf(to));
            SendToRoomOf(session, to, answer);
        }

        // ---- the couple ----

        // 1508 [user]: that role's couple card, as cbCouple.OnCoupleInfo reads it
        static void OnCoupleInfo(CGameSession session, CDataArray msg)
        {
            CCouple couple = FindCouple(msg.GetLong(1, 0));
            if (null == couple)
            {
                session.SendError(ERR_NO_LOVER);
                return;
            }
            FreshDay(couple);
            CDataArray answer = NewAnswer(CustomServer.CustomServer_RESPONSE_LOVERS_DATA);
            answer.Push(2);
            answer.Push(couple.Qinmi);
            answer.Push(LoveLevel(couple));
            answer.Push(QINMI_DAY_MAX);
            answer.Push(couple.QinmiDay);
            answer.Push((int)(DateTime.Now - DateTime.Parse(couple.LoveDay)).TotalDays);
            answer.Push(couple.LoveDay);
            answer.Push(0 == couple.RemoveUntil ? 1 : 0);       // LoveTag: 1 together, 0 parting
            answer.Push(0 == couple.RemoveUntil ? 0L : (couple.RemoveUntil - DateTime.UtcNow.Ticks) / TimeSpan.TicksPerSecond);
            answer.Push(GIFT_QINMI);
            answer.Push(couple.Watered.Contains(session.m_UserId) ? 0 : 1);    // TreeTag: waterings left today
            answer.Push(couple.GiftTaken ? 1 : 0);
            answer.Push("30001|3;30002|2;30003|1");
            answer.Push(couple.RemoveBy);
            answer.Push(0);
            answer.Push(couple.MarryDay);
            foreach (long userId in new[] { couple.User1, couple.User2 })
            {
                CRole role = CGameServer.FindRole(userId);
                answer.Push(userId);
                answer.Push(role.GetName());
                answer.Push(0L);
                answer.Push(role.GetInt("Vip"));
                answer.Push(role.GetInt("Sex"));
                answer.Push(role.GetInt("mbship_lv"));
            }
            session.SendCustom(answer);
        }

        static int LoveLevel(CCouple couple)
        {
            return Math.Min(3, 1 + couple.Qinmi / 100);
        }

        // a new day: no intimacy gained today, the love tree can be watered again
        static void FreshDay(CCouple couple)
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            if (couple.QinmiDate != today)
            {
                couple.QinmiDate = today;
                couple.QinmiDay = 0;
                couple.Watered.Clear();
            }
        }

        // 1507: each lover waters the love tree once a day, WATER_QINMI intimacy (at most QINMI_DAY_MAX a day)
        static void OnWaterTree(CGameSession session, CDataArray msg)
        {
            CCouple couple = FindCouple(session.m_UserId);
            if (null == couple)
            {
                session.SendError(ERR_NO_LOVER);
                return;
            }
            FreshDay(couple);
            if (couple.Watered.Contains(session.m_UserId))
            {
                session.SendError(ERR_WATERED);
                return;
            }
            int add = Math.Min(WATER_QINMI, QINMI_DAY_MAX - couple.QinmiDay);
            couple.Watered.Add(session.m_UserId);
            couple.Qinmi += add;
            couple.QinmiDay += add;
            AddLog(couple, 2, session.m_Role.GetName());
            CGameServer.Log("role " + session.m_UserId + " waters the love tree: intimacy " + couple.Qinmi);
            SendInt(session, CustomServer.CustomServer_RESPONSE_WATER_LOVE_TREE, add, 0, couple.Qinmi, LoveLevel(couple));
        }

        // 1509: the couple's gift, once, when the intimacy reaches GIFT_QINMI
        static void OnCoupleGift(CGameSession session, CDataArray msg)
        {
            CCouple couple = FindCouple(session.m_UserId);
            bool ok = null != couple && !couple.GiftTaken && GIFT_QINMI <= couple.Qinmi;
            if (ok)
            {
                couple.GiftTaken = true;
                session.GiveItem(30001, 3, 999);
                session.GiveItem(30002, 2, 999);
                session.GiveItem(30003, 1, 999);
            }
            SendInt(session, CustomServer.CustomServer_RESPONSE_COUPLE_GIFT, ok ? 1 : 0);
        }

        // 1511 [1]: lovers (not married) start parting, which happens after REMOVE_SECONDS; [2]: either stays -> 1511
        // to the one on the couple card (the other sees it on the card next time)
        static void OnPart(CGameSession session, CDataArray msg)
        {
            CCouple couple = FindCouple(session.m_UserId);
            int type = msg.GetInt(1, 0);
            if (null == couple || couple.IsMarried() || (1 == type) != (0 == couple.RemoveUntil) || (1 != type && 2 != type))
            {
                session.SendError(null == couple ? ERR_NO_LOVER : ERR_NOT_COUPLE);
                return;
            }
            couple.RemoveBy = 1 == type ? session.m_UserId : 0;
            couple.RemoveUntil = 1 == type ? DateTime.UtcNow.AddSeconds(REMOVE_SECONDS).Ticks : 0;
            AddLog(couple, 1 == type ? 4 : 5, session.m_Role.GetName());
            CDataArray answer = NewAnswer(CustomServer.CustomServer_RESPONSE_RELIVE_LOVERS);
            answer.Push(type);
            answer.Push(1);
            answer.Push(1 == type ? REMOVE_SECONDS : 0);
            answer.Push(session.m_UserId);
            session.SendCustom(answer);
        }

        // 1518: a married couple divorces at once -> 1511 [3]; the other's love state and tag go to 0
        static void OnDivorce(CGameSession session, CDataArray msg)
        {
            CCouple couple = FindCouple(session.m_UserId);
            if (null == couple || !couple.IsMarried())
            {
                session.SendError(ERR_NOT_COUPLE);
                return;
            }
            CDataArray answer = NewAnswer(CustomServer.CustomServer_RESPONSE_RELIVE_LOVERS);
            answer.Push(3);
            answer.Push(1);
            answer.Push(0);
            answer.Push(session.m_UserId);
            session.SendCustom(answer);
            EndCouple(couple);
        }

        // 1512: the couple's love history
        static void OnLoveLog(CGameSession session, CDataArray msg)
        {
            CCouple couple = FindCouple(session.m_UserId);
            CDataArray answer = NewAnswer(CustomServer.CustomServer_RESPONSE_LOVE_LOG);
            answer.Push(null == couple ? 0 : couple.Log.Count);
            foreach (CLoveLog log in null == couple ? new List<CLoveLog>() : couple.Log)
            {
                answer.Push(log.Type);
                answer.Push(log.Time);
                answer.Push(log.P1);
                answer.Push(log.P2);
                answer.Push(log.P3);
            }
            session.SendCustom(answer);
        }

        // ---- marriage ----

        // 1513: a proposal to one's lover, who is online and not in a room; not to one's partner again
        static void OnApplyMarry(CGameSession session, CDataArray msg)
        {
            CCouple couple = FindCouple(session.m_UserId);
            CGameSession lover = null == couple ? null : CGameServer.FindSession(couple.Other(session.m_UserId));
            int err = null != couple && couple.IsMarried() ? ERR_MARRIED : (null == lover || null != lover.m_Room || 0 != couple.RemoveUntil ? ERR_NO_LOVER_ONLINE : 0);
            CGameServer.Log("proposal of " + session.m_UserId + ": " + (0 == err ? "to " + lover.m_UserId : "refused " + err));
            if (0 != err)
            {
                session.SendError(err);
                return;
            }
            s_Proposals[lover.m_UserId] = session.m_UserId;
            CDataArray answer = NewAnswer(CustomServer.CustomServer_RESPONSE_APPLY_MARRY);
            answer.Push(PROPOSAL_SECONDS);
            answer.Push(session.m_Role.GetName());
            answer.Push(session.m_Role.GetInt("Sex"));
            lover.SendCustom(answer);
        }

        // 1514 [1 yes / 2 no]: married, each gets the wedding's candies, and their wedding room is made
        static void OnAnswerMarry(CGameSession session, CDataArray msg)
        {
            if (!s_Proposals.Remove(session.m_UserId, out long from))
            {
                return;
            }
            CCouple couple = FindCouple(session.m_UserId);
            CGameSession proposer = CGameServer.FindSession(from);
            bool yes = 1 == msg.GetInt(1, 0) && null != couple && couple.Other(session.m_UserId) == from && !couple.IsMarried();
            CGameServer.Log("proposal of " + from + " to " + session.m_UserId + ": " + (yes ? "accepted" : "refused"));
            if (!yes)
            {
                proposer?.SendError(ERR_REFUSED);
                return;
            }
            couple.MarryDay = DateTime.Now.ToString("yyyy-MM-dd");
            AddLog(couple, 6, NameOf(from), session.m_Role.GetName());
            SetLoveState(couple, 2);

            CRole r1 = CGameServer.FindRole(from), r2 = session.m_Role;
            CRoom room = NewRoom(session, MARRY_ROOM_TYPE, r1.GetName() + " & " + r2.GetName(), string.Empty);
            room.Owner = from;
            room.Props["RoomHost"] = from.ToString();
            room.Props["RoomHostId1"] = from.ToString();
            room.Props["RoomHostId2"] = session.m_UserId.ToString();
            room.Props["RoomHostName1"] = r1.GetName();
            room.Props["RoomHostName2"] = r2.GetName();
            room.Props["RoomHostSex1"] = r1.GetInt("Sex").ToString();
            room.Props["RoomHostSex2"] = r2.GetInt("Sex").ToString();
            room.Props["WatchNum"] = "0";
            room.Props["WatchNumMax"] = (ROOM_MEMBERS_MAX - 2).ToString();
            s_Weddings[room.Id] = new CWedding { Couple = couple };
            CGameServer.Log("wedding room " + room.Id + " for " + room.Name);
            foreach (CGameSession s in new[] { proposer, session })
            {
                s?.GiveItem(ITEM_CANDY, WEDDING_CANDIES, 999);
                if (null != s)
                {
                    SendMarryList(s, 1);
                }
            }
        }

        static List<CRoom> WeddingRooms()
        {
            return s_Rooms.FindAll(r => MARRY_ROOM_TYPE == r.Type && s_Weddings.ContainsKey(r.Id));
        }

        static int Guests(CRoom room)
        {
            return room.Members.FindAll(s => !IsHost(room, s.m_UserId)).Count;
        }

        static bool IsHost(CRoom room, long userId)
        {
            CCouple couple = s_Weddings[room.Id].Couple;
            return userId == couple.User1 || userId == couple.User2;
        }

        // 19 [select, page]: the wedding rooms, MARRY_ROOMS_A_PAGE a page, one's own first -> 174
        static void OnMarryList(CGameSession session, byte[] m, int i)
        {
            int selectType = 0, page = 0;
            Help.Pop(m, ref i, ref selectType);
            Help.Pop(m, ref i, ref page);
            SendMarryList(session, page);
        }

        static void SendMarryList(CGameSession session, int page)
        {
            List<CRoom> rooms = WeddingRooms();
            rooms.Sort((a, b) => (IsHost(b, session.m_UserId) ? 1 : 0).CompareTo(IsHost(a, session.m_UserId) ? 1 : 0));
            int totalPage = Math.Max(1, (rooms.Count + MARRY_ROOMS_A_PAGE - 1) / MARRY_ROOMS_A_PAGE);
            page = Math.Clamp(page, 1, totalPage);
            rooms = rooms.GetRange((page - 1) * MARRY_ROOMS_A_PAGE, Math.Min(MARRY_ROOMS_A_PAGE, rooms.Count - (page - 1) * MARRY_ROOMS_A_PAGE));
            BetterList<byte> b = CGameSession.Begin(enumS2C.SERVER_MARRYLIST);
            Help.Push(ref b, totalPage);
            Help.Push(ref b, page);
            Help.Push(ref b, rooms.Count);
            Help.Push(ref b, 0);
            foreach (CRoom r in rooms)
            {
                Help.Push(ref b, r.Id);
                Help.Push(ref b, r.Name, r.Name.Length);
                Help.Push(ref b, r.State);
                Help.Push(ref b, 0);
                Help.Push(ref b, (int)(DateTime.Now - s_Weddings[r.Id].Made).TotalMinutes);
                Help.Push(ref b, 0);
                Help.Push(ref b, Guests(r));
                Help.Push(ref b, ROOM_MEMBERS_MAX - 2);
                CCouple couple = s_Weddings[r.Id].Couple;
                foreach (long userId in new[] { long.Parse(r.Props["RoomHostId1"]), long.Parse(r.Props["RoomHostId2"]) })
                {
                    CRole role = CGameServer.FindRole(userId);
                    Help.Push(ref b, userId);
                    Help.Push(ref b, role.GetName(), role.GetName().Length);
                    Help.Push(ref b, role.GetInt("Sex"));
                    Help.Push(ref b, 0L);
                    Help.Push(ref b, role.GetInt("Vip"));
                }
            }
            session.Send(b);
        }

        // 20 [entry type, room type, room]: into a wedding room (the couple, or up to WatchNumMax guests) -> 175
        // (8: full or over), then the room's scene 2001 as the rooms' EnterRoom gives it; a guest is handed a small
        // red envelope the first time, to bless a wedding with
        static void OnEntryMarryRoom(CGameSession session, byte[] m, int i)
        {
            int entryType = 0, roomType = 0, roomId = 0;
            Help.Pop(m, ref i, ref entryType);
            Help.Pop(m, ref i, ref roomType);
            Help.Pop(m, ref i, ref roomId);
            CRoom room = WeddingRooms().Find(r => r.Id == roomId);
            bool ok = null != room && null == session.m_Room && (IsHost(room, session.m_UserId) || Guests(room) < ROOM_MEMBERS_MAX - 2);
            CGameServer.Log("entry wedding room " + roomId + " by " + session.m_UserId + ": " + (ok ? "ok" : "refused"));
            SendResult(session, enumS2C.SERVER_ENTRY_MARRYROOM, ok ? 0 : 8);
            if (!ok)
            {
                return;
            }
            EnterRoom(session, room);
            FreshWatchNum(session);
            SendCandies(room, session);
            if (!IsHost(room, session.m_UserId) && !s_Weddings[room.Id].Guests.Contains(session.m_UserId))
            {
                s_Weddings[room.Id].Guests.Add(session.m_UserId);
                session.GiveItem(ITEM_SMALL_RED, 1, 999);
            }
        }

        // the guests' count of each wedding room, as roles come and go
        static void FreshWatchNum(CGameSession session)
        {
            foreach (CRoom room in WeddingRooms())
            {
                if (room.Props["WatchNum"] != Guests(room).ToString())
                {
                    SetRoomProps(room, new Dictionary<string, string> { { "WatchNum", Guests(room).ToString() } });
                }
            }
        }

        // the candies waiting in the room, by the one who gave them (1515) -> to one member, or to all
        static void SendCandies(CRoom room, CGameSession to)
        {
            CWedding w = s_Weddings[room.Id];
            CDataArray answer = NewAnswer(CustomServer.CustomServer_RESPONSE_REFRESH_CANDIES);
            answer.Push(w.Couple.User1);
            answer.Push(w.Candies1);
            answer.Push(w.Couple.User2);
            answer.Push(w.Candies2);
            (null != to ? new List<CGameSession> { to } : room.Members).ForEach(s => s.SendCustom(answer));
        }

        static CRoom WeddingOf(CGameSession session)
        {
            return null != session.m_Room && s_Weddings.ContainsKey(session.m_Room.Id) ? session.m_Room : null;
        }

        // 1517: the couple, both in the room, starts its ceremony once -> 1518 to every member
        static void OnBeginMarry(CGameSession session, CDataArray msg)
        {
            CRoom room = WeddingOf(session);
            CCouple couple = null == room ? null : s_Weddings[room.Id].Couple;
            bool ok = null != couple && 0 == room.State && IsHost(room, session.m_UserId)
                && room.Members.Exists(s => s.m_UserId == couple.User1) && room.Members.Exists(s => s.m_UserId == couple.User2);
            CGameServer.Log("wedding in room " + (null == room ? 0 : room.Id) + " by " + session.m_UserId + ": " + (ok ? "begins" : "refused"));
            if (!ok)
            {
                session.SendError(ERR_NOT_COUPLE);
                return;
            }
            room.State = 1;
            AddLog(couple, 7, NameOf(couple.User1), NameOf(couple.User2));
            room.Members.ForEach(s => s.SendCustom(NewAnswer(CustomServer.CustomServer_RESPONSE_BEGIN_MARRAY)));
        }

        // 958 [count]: one of the couple hands out candies of his own -> 1514 and 1515 to every member
        static void OnGiveCandies(CGameSession session, CDataArray msg)
        {
            CRoom room = WeddingOf(session);
            int count = msg.GetInt(1, 0);
            if (null == room || !IsHost(room, session.m_UserId) || 0 >= count || !session.TakeItem(ITEM_CANDY, count))
            {
                session.SendError(null == room || !IsHost(room, session.m_UserId) ? ERR_NOT_COUPLE : ERR_TOO_FEW);
                return;
            }
            CWedding w = s_Weddings[room.Id];
            w.Candies1 += session.m_UserId == w.Couple.User1 ? count : 0;
            w.Candies2 += session.m_UserId == w.Couple.User2 ? count : 0;
            CGameServer.Log("role " + session.m_UserId + " hands out " + count + " candies in room " + room.Id + ": " + (w.Candies1 + w.Candies2) + " left");
            CDataArray answer = NewAnswer(CustomServer.CustomServer_RESPONSE_GIVE_CANDIES);
            answer.Push(session.m_UserId);
            answer.Push(count);
            room.Members.ForEach(s => s.SendCustom(answer));
            SendCandies(room, null);
        }

        // 1515: a member takes one of the candies handed out, one each, while any are left -> 1516 [1 taken / 0],
        // 1515 to all
        static void OnGetCandies(CGameSession session, CDataArray msg)
        {
            CRoom room = WeddingOf(session);
            CWedding w = null == room ? null : s_Weddings[room.Id];
            int err = null == w || 0 == w.Candies1 + w.Candies2 ? ERR_NO_CANDIES : (w.Takers.Contains(session.m_UserId) ? ERR_TAKEN : 0);
            CGameServer.Log("role " + session.m_UserId + " takes a candy: " + (0 == err ? "ok" : "refused " + err));
            if (0 != err)
            {
                session.SendError(err);
                SendInt(session, CustomServer.CustomServer_RESPONSE_GET_CANDIES, 0);
                return;
            }
            w.Takers.Add(session.m_UserId);
            if (w.Candies1 >= w.Candies2)
            {
                --w.Candies1;
            }
            else
            {
                --w.Candies2;
            }
            session.GiveItem(ITEM_CANDY, 1, 999);
            SendInt(session, CustomServer.CustomServer_RESPONSE_GET_CANDIES, 1);
            SendCandies(room, null);
        }

        // 961 [item, count, room]: a red envelope's blessing points (10 or 100 each) for the couple of a wedding room
        static void OnBless(CGameSession session, CDataArray msg)
        {
            int item = msg.GetInt(1, 0), count = msg.GetInt(2, 0);
            CRoom room = WeddingRooms().Find(r => r.Id == msg.GetInt(3, 0));
            int points = ITEM_SMALL_RED == item ? 10 : (ITEM_BIG_RED == item ? 100 : 0);
            int err = null == room || 0 == points || 0 >= count ? ERR_TOO_FEW : (IsHost(room, session.m_UserId) ? ERR_OWN_WEDDING : 0);
            if (0 == err && !session.TakeItem(item, count))
            {
                err = ERR_TOO_FEW;
            }
            if (0 != err)
            {
                session.SendError(err);
                SendInt(session, CustomServer.CustomServer_RESPONSE_MARRAY_BLESS, 0, 0);
                return;
            }
            CCouple couple = s_Weddings[room.Id].Couple;
            couple.Bless += points * count;
            AddLog(couple, 3, session.m_Role.GetName(), item.ToString(), count.ToString());
            CGameServer.Log("role " + session.m_UserId + " blesses room " + room.Id + ": " + couple.Bless + " blessing points");
            SendInt(session, CustomServer.CustomServer_RESPONSE_MARRAY_BLESS, 1, 1);
        }

        // 1522: the married couples by their blessing points, BLESS_A_PACKET rows a packet, the last marked 1
        static void OnBlessList(CGameSession session, CDataArray msg)
        {
            List<CCouple> couples = CGameServer.s_State.Couples.FindAll(c => c.IsMarried());
            couples.Sort((a, b) => b.Bless.CompareTo(a.Bless));
            int n = 0;
            do
            {
                int count = Math.Min(BLESS_A_PACKET, couples.Count - n);
                CDataArray answer = NewAnswer(CustomServer.CustomServer_RESPONSE_MARRAY_BLESSLIST);
                answer.Push(count);
                answer.Push(n + count >= couples.Count ? 1 : 0);
                for (int i = n; i < n + count; ++i)
                {
                    answer.Push(i + 1);
                    answer.Push(NameOf(couples[i].User1));
                    answer.Push(CGameServer.FindRole(couples[i].User1).GetInt("Vip"));
                    answer.Push(NameOf(couples[i].User2));
                    answer.Push(CGameServer.FindRole(couples[i].User2).GetInt("Vip"));
                    answer.Push(couples[i].Bless);
                }
                session.SendCustom(answer);
                n += count;
            }
            while (n < couples.Count);
        }
    }
}
