// Plain stand-in for ZaldaDor's game server: activities and tasks (jobs 26, 27). The activities are s_Activities,
// each with its period: 935 lists those in their period (1120 [n, (id, target 3, vip, ciph, independent, start
// y,m,d,h,m,s, end ...)]); 936 (id[, gift code]) answers one's detail (1121), 937 (id[, arg]) takes its award once
// (1122 [id, 0]; a refusal is a server error code, errorCode_21xx in text/serverText). The gift code (1), online
// award (5, by the minutes since the role came into the lobby), level awards (10 and 25, by the role's Level) and
// the sign-in (13, once a day, the month's count) are answered here; the first and the day recharge (2, 14) are the
// currency job's (its 936 handler, when it is there). 1200 gives the gift config (1230): the gifts of the codes and
// of the vitality boxes. Tasks are text/taskCfg's rows, whose server attributes say the kind (type: 1 main, 2 daily,
// 3 weekly), what they count (count: Wish, Spin, Compose, Buy or Room, as CountDone counts what the role does) and
// the vitality a daily task gives. The role's tasks go to the client as it enters the lobby (1035) and each one
// again when what it counts changes (1036); 1020 claims a done task's award once; 955 gives the day's vitality and
// its boxes (1255), 956 opens a box once it is reached (1256 [result]). An award of config id 1 is gold, 5 diamonds.
namespace ZaldaDor.GameServer
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Xml;
    using UnityEngine;
    using ZaldaDor;
    using ZaldaDor.Framework.Misc;
    using ZaldaDor.Net;

    public class CActivityCfg
    {
        public int Id;
        public int Indep;       // 1: its own page, not in the activity page's list
        public DateTime Start, End;
    }

    public class CTaskCfg
    {
        public int Id, Type, Pass, Gold, Diamond, ItemId, ItemCount, Vitality;
        public string Count;
    }

    public partial class CRole
    {
        public List<string> ActivityGot = new List<string>();     // 拿过的活动奖励: "10:1" (等级), "code:WELCOME", "5:0@日期", "13@日期"
        public string SignMonth = string.Empty;                    // 签到: 月份与本月签到的天数
        public int SignDays;
        public string TaskDay = string.Empty, TaskWeek = string.Empty;
        public Dictionary<string, int> TaskDayBase = new Dictionary<string, int>();    // 今天/本周开始时做过的事
        public Dictionary<string, int> TaskWeekBase = new Dictionary<string, int>();
        public List<int> TaskGot = new List<int>();                // 已领奖的任务 (日常、每周的到日子清掉)
        public List<int> VitalityGot = new List<int>();            // 今天开过的活跃宝箱
    }

    public static partial class CCustomHandlers
    {
        public const int ERR_ACTIVITY_OFF = 2101, ERR_AWARD_TAKEN = 2102, ERR_AWARD_NOT_YET = 2103, ERR_GIFT_CODE = 2104;
        static readonly DateTime s_Always = new DateTime(2020, 1, 1), s_Never = new DateTime(2099, 12, 31);
        static readonly List<CActivityCfg> s_Activities = new List<CActivityCfg>
        {
            new CActivityCfg { Id = 1, Start = s_Always, End = s_Never },
            new CActivityCfg { Id = 10, Start = s_Always, End = s_Never },
            new CActivityCfg { Id = 25, Start = s_Always, End = s_Never },
            new CActivityCfg { Id = 2, Indep = 1, Start = s_Always, End = s_Never },
            new CActivityCfg { Id = 5, Indep = 1, Start = s_Always, End = s_Never },
            new CActivityCfg { Id = 13, Indep = 1, Start = s_Always, End = s_Never },
            new CActivityCfg { Id = 14, Indep = 1, Start = s_Always, End = s_Never },
            new CActivityCfg { Id = 12, Start = new DateTime(2014, 12, 31), End = new DateTime(2015, 1, 1) },  // 跨年活动: 已过
        };
        // 奖励: {配置号, 数量, 天数}
        static readonly int[] s_OnlineMinutes = { 0, 10, 30, 60 };
        static readonly int[][] s_OnlineAwards = { new[] { 10001, 1, 999 }, new[] { 1, 200, 999 }, new[] { 30001, 2, 999 }, new[] { 5, 20, 999 } };
        static readonly Dictionary<int, int[][]> s_LevelAwards = new Dictionary<int, int[][]>
        {
            { 10, new[] { new[] { 1, 1, 300, 999 }, new[] { 5, 10002, 2, 999 }, new[] { 10, 5, 50, 999 } } },     // {等级, 配置号, 数量, 天数}
            { 25, new[] { new[] { 1, 10001, 2, 999 }, new[] { 3, 30001, 3, 999 }, new[] { 6, 5, 30, 999 } } },
        };
        static readonly int[][] s_SignAwards = { new[] { 10001, 1, 999 }, new[] { 1, 100, 999 }, new[] { 30001, 2, 999 }, new[] { 10002, 1, 999 }, new[] { 5, 10, 999 } };
        // 礼包: 名字 -> 物品; 礼品码 -> 礼包名与类型 (0 普通, 1 好友)
        static readonly Dictionary<string, int[][]> s_Gifts = new Dictionary<string, int[][]>
        {
            { "gift_welcome", new[] { new[] { 10001, 3, 999 }, new[] { 1, 500, 999 } } },
            { "gift_dance", new[] { new[] { 10002, 2, 999 }, new[] { 30001, 1, 999 } } },
            { "vitality_box_1", new[] { new[] { 1, 100, 999 }, new[] { 10001, 1, 999 } } },
            { "vitality_box_2", new[] { new[] { 5, 10, 999 } } },
            { "vitality_box_3", new[] { new[] { 10002, 2, 999 } } },
        };
        static readonly Dictionary<string, KeyValuePair<string, int>> s_GiftCodes = new Dictionary<string, KeyValuePair<string, int>>
        {
            { "WELCOME", new KeyValuePair<string, int>("gift_welcome", 0) },
            { "DANCE2U", new KeyValuePair<string, int>("gift_dance", 1) },
        };
        static readonly int[] s_VitalityBoxes = { 20, 50, 80 };     // 第 N 个宝箱要的活跃度, 礼包 vitality_box_N
        static readonly List<CTaskCfg> s_Tasks = new List<CTaskCfg>();
        static readonly Dictionary<long, DateTime> s_OnlineSince = new Dictionary<long, DateTime>();
        static Handler s_CurrencyActivity;          // 充值两活动的详情 (货币的那份 936), 若有

        static partial void AddActivities()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(((TextAsset)Resources.Load("text/taskCfg")).text);
            foreach (XmlElement e in doc.DocumentElement["task"].ChildNodes)
            {
                s_Tasks.Add(new CTaskCfg { Id = CMiscHelp.GetXmlElemInt(e, "id"), Type = CMiscHelp.GetXmlElemInt(e, "type"), Pass = CMiscHelp.GetXmlElemInt(e, "passValue"),
                    Gold = CMiscHelp.GetXmlElemInt(e, "gold"), Diamond = CMiscHelp.GetXmlElemInt(e, "diamond"), ItemId = CMiscHelp.GetXmlElemInt(e, "itemID"),
                    ItemCount = CMiscHelp.GetXmlElemInt(e, "itemCount"), Vitality = CMiscHelp.GetXmlElemInt(e, "vitality"), Count = e.GetAttribute("count") });
            }
            s_Table.TryGetValue((int)CustomClient.CLIENT_CUSTOMMSG_GET_ACTIVITY_DATA, out s_CurrencyActivity);
            s_Table[(int)CustomClient.CLIENT_CUSTOMMSG_GET_ACTIVITY_LIST] = OnActivityList;
            s_Table[(int)CustomClient.CLIENT_CUSTOMMSG_GET_ACTIVITY_DATA] = OnActivityDetail;
            s_Table[(int)CustomClient.CLIENT_CUSTOMMSG_RECEIVE_ACTIVITY_AWARD] = OnActivityAward;
            s_Table[(int)CustomClient.CustomClient_GET_GIFT_BAG_INFO] = OnGiftConfig;
            s_Table[(int)CustomClient.CustomClient_QUERY_TASK_AWARD] = OnTaskAward;
            s_Table[(int)CustomClient.CustomClient_GET_VITALITY_DATA] = OnVitality;
            s_Table[(int)CustomClient.CustomClient_GET_VITALITY_AWARD] = OnVitalityBox;
            s_OnEnterLobby.Add(OnEnterLobbyTasks);
            s_OnLeave.Add(session => s_OnlineSince.Remove(session.m_UserId));
        }

        static void PushDate(CDataArray a, DateTime t)
        {
            foreach (int v in new[] { t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second })
            {
                a.Push(v);
            }
        }

        static void PushAwards(CDataArray a, int[][] awards)
        {
            a.Push(awards.Length);
            foreach (int[] award in awards)
            {
                a.Push(award[0]);
                a.Push(award[1]);
                a.Push(award[2]);
            }
        }

        // 奖励进钱 (1 金币, 5 钻石) 或进包裹
        static void GiveAward(CGameSession session, int[] award)
        {
            string money = 1 == award[0] ? "GCash" : (5 == award[0] ? "DCash" : null);
            if (null != money)
            {
                CGameServer.Log("role " + session.m_Role.UserId + " gets " + award[1] + " " + money);
                session.SetProp(money, session.m_Role.GetInt(money) + award[1]);
            }
            else
            {
                session.GiveItem(award[0], award[1], award[2]);
            }
        }

        static CActivityCfg FindActivity(int id)
        {
            return s_Activities.Find(x => x.Id == id && x.Start <= DateTime.Now && DateTime.Now < x.End);
        }

        // 935: 进行中的活动
        static void OnActivityList(CGameSession session, CDataArray msg)
        {
            List<CActivityCfg> list = s_Activities.FindAll(x => null != FindActivity(x.Id));
            CDataArray a = NewAnswer(CustomServer.CustomServer_MSG_GET_ACTIVITY_LIST_ACK);
            a.Push(list.Count);
            foreach (CActivityCfg act in list)
            {
                a.Push(act.Id);
                a.Push(3);
                a.Push(0);
                a.Push(0);
                a.Push(act.Indep);
                PushDate(a, act.Start);
                PushDate(a, act.End);
            }
            session.SendCustom(a);
        }

        static int OnlineMinutes(CGameSession session)
        {
            DateTime since;
            return s_OnlineSince.TryGetValue(session.m_UserId, out since) ? (int)(DateTime.Now - since).TotalMinutes : 0;
        }

        static bool CanSign(CRole role)
        {
            return !role.ActivityGot.Contains("13@" + Today());
        }

        static int SignDaysThisMonth(CRole role)
        {
            return DateTime.Now.ToString("yyyy-MM") == role.SignMonth ? role.SignDays : 0;
        }

        // 936: 一个活动的详情
        static void OnActivityDetail(CGameSession session, CDataArray msg)
        {
            int id = msg.GetInt(1, 0);
            CRole role = session.m_Role;
            if (null == FindActivity(id))
            {
                CGameServer.Log("role " + role.UserId + " activity " + id + ": not on");
                session.SendError(ERR_ACTIVITY_OFF);
                return;
            }
            if (2 == id || 14 == id)
            {
                if (null != s_CurrencyActivity)
                {
                    s_CurrencyActivity(session, msg);
                }
                return;
            }
            CDataArray a = NewAnswer(CustomServer.CustomServer_MSG_GET_ACTIVITY_DATA_ACK);
            a.Push(id);
            if (1 == id)
            {
                string code = msg.GetWideStr(2, string.Empty);
                KeyValuePair<string, int> gift;
                if (!s_GiftCodes.TryGetValue(code, out gift))
                {
                    CGameServer.Log("role " + role.UserId + " gift code " + code + ": unknown");
                    session.SendError(ERR_GIFT_CODE);
                    return;
                }
                bool bUsed = role.ActivityGot.Contains("code:" + code);
                CGameServer.Log("role " + role.UserId + " gift code " + code + ": " + gift.Key + (bUsed ? ", used" : string.Empty));
                a.Push(code);
                a.Push(bUsed ? 1 : 0);
                a.Push(gift.Value);
                a.Push(gift.Key);
            }
            else if (5 == id)
            {
                a.Push(OnlineMinutes(session));
                a.Push(s_OnlineMinutes.Length);
                for (int i = 0; i < s_OnlineMinutes.Length; ++i)
                {
                    a.Push(s_OnlineMinutes[i]);
                    a.Push(role.ActivityGot.Contains("5:" + i + "@" + Today()) ? 1 : 0);
                }
                a.Push(s_OnlineAwards.Length);
                foreach (int[] award in s_OnlineAwards)
                {
                    PushAwards(a, new[] { award });
                }
            }
            else if (10 == id || 25 == id)
            {
                a.Push(s_LevelAwards[id].Length);
                foreach (int[] level in s_LevelAwards[id])
                {
                    a.Push(level[0]);
                    a.Push(role.ActivityGot.Contains(id + ":" + level[0]) ? 1 : 0);
                    a.Push(level[0] <= role.GetInt("Level") ? 1 : 0);
                    PushAwards(a, new[] { new[] { level[1], level[2], level[3] } });
                }
            }
            else if (13 == id)
            {
                a.Push(CanSign(role) ? 0 : 1);
                a.Push(SignDaysThisMonth(role));
                a.Push(0);
                a.Push(DateTime.Now.Month);
                int days = DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month);
                a.Push(days);
                for (int i = 0; i < days; ++i)
                {
                    int[] award = s_SignAwards[i % s_SignAwards.Length];
                    foreach (int v in new[] { i, 0, 0, 0, 1, award[0], award[1], award[2], 0 })
                    {
                        a.Push(v);
                    }
                }
            }
            else
            {
                CGameServer.Log("role " + role.UserId + " activity " + id + ": nothing to show");
                a.Push(1);
            }
            session.SendCustom(a);
        }

        // 937: 领一个活动的奖, 每份一次
        static void OnActivityAward(CGameSession session, CDataArray msg)
        {
            int id = msg.GetInt(1, 0);
            CRole role = session.m_Role;
            int[][] awards = null;
            string key = null, code = msg.GetWideStr(2, string.Empty);
            int error = null == FindActivity(id) ? ERR_ACTIVITY_OFF : (1 == id && !s_GiftCodes.ContainsKey(code) ? ERR_GIFT_CODE : 0);
            if (0 != error)
            {
            }
            else if (1 == id)
            {
                key = "code:" + code;
                awards = s_Gifts[s_GiftCodes[code].Key];
            }
            else if (5 == id && 0 <= msg.GetInt(2, -1) && msg.GetInt(2, -1) < s_OnlineMinutes.Length)
            {
                key = "5:" + msg.GetInt(2, 0) + "@" + Today();
                awards = s_OnlineMinutes[msg.GetInt(2, 0)] <= OnlineMinutes(session) ? new[] { s_OnlineAwards[msg.GetInt(2, 0)] } : null;
            }
            else if (10 == id || 25 == id)
            {
                int[] level = Array.Find(s_LevelAwards[id], x => x[0] == msg.GetInt(2, 0));
                key = id + ":" + msg.GetInt(2, 0);
                awards = null != level && level[0] <= role.GetInt("Level") ? new[] { new[] { level[1], level[2], level[3] } } : null;
            }
            else if (13 == id)
            {
                key = "13@" + Today();
                awards = new[] { s_SignAwards[SignDaysThisMonth(role) % s_SignAwards.Length] };
            }
            if (0 == error)
            {
                error = null != key && role.ActivityGot.Contains(key) ? ERR_AWARD_TAKEN : (null != awards ? 0 : ERR_AWARD_NOT_YET);
            }
            CGameServer.Log("role " + role.UserId + " takes the award of activity " + id + ": " + (0 == error ? "awarded" : "refused " + error));
            if (0 != error)
            {
                session.SendError(error);
                return;
            }
            if (13 == id)
            {
                role.SignDays = SignDaysThisMonth(role) + 1;
                role.SignMonth = DateTime.Now.ToString("yyyy-MM");
            }
            role.ActivityGot.Add(key);
            foreach (int[] award in awards)
            {
                GiveAward(session, award);
            }
            CGameServer.Save();
            CDataArray a = NewAnswer(CustomServer.CustomServer_MSG_RECEIVE_ACTIVITY_AWARD_ACK);
            a.Push(id);
            a.Push(0);
            session.SendCustom(a);
        }

        // 1200: 礼包配置
        static void OnGiftConfig(CGameSession session, CDataArray msg)
        {
            CDataArray a = NewAnswer(CustomServer.CustomServer_MSG_GET_GIFT_BAG_ACK);
            a.Push(s_Gifts.Count);
            foreach (KeyValuePair<string, int[][]> gift in s_Gifts)
            {
                a.Push(gift.Key);
                a.Push(-1);
                PushAwards(a, gift.Value);
            }
            session.SendCustom(a);
        }

        // 到了新的一天 (一周): 日常 (每周) 任务从现在做过的事重新数起
        static void NewTaskPeriod(CRole role)
        {
            string week = ISOWeek.GetYear(DateTime.Now) + "-" + ISOWeek.GetWeekOfYear(DateTime.Now);
            if (Today() != role.TaskDay)
            {
                role.TaskDay = Today();
                role.TaskDayBase = new Dictionary<string, int>(role.Done);
                role.TaskGot.RemoveAll(id => s_Tasks.Exists(t => t.Id == id && 2 == t.Type));
                role.VitalityGot.Clear();
            }
            if (week != role.TaskWeek)
            {
                role.TaskWeek = week;
                role.TaskWeekBase = new Dictionary<string, int>(role.Done);
                role.TaskGot.RemoveAll(id => s_Tasks.Exists(t => t.Id == id && 3 == t.Type));
            }
        }

        static int TaskValue(CRole role, CTaskCfg task)
        {
            int done, start = 0;
            role.Done.TryGetValue(task.Count, out done);
            (2 == task.Type ? role.TaskDayBase : (3 == task.Type ? role.TaskWeekBase : new Dictionary<string, int>())).TryGetValue(task.Count, out start);
            return Math.Min(task.Pass, done - start);
        }

        // 任务: 类型, 编号, 进度, 目标, 状态 (1 进行中, 2 完成, 3 已领奖)
        static void PushTask(CDataArray a, CRole role, CTaskCfg task)
        {
            a.Push(task.Type);
            a.Push(task.Id);
            a.Push(TaskValue(role, task));
            a.Push(task.Pass);
            a.Push(role.TaskGot.Contains(task.Id) ? 3 : (task.Pass <= TaskValue(role, task) ? 2 : 1));
        }

        static void OnEnterLobbyTasks(CGameSession session)
        {
            if (!s_OnlineSince.ContainsKey(session.m_UserId))
            {
                s_OnlineSince[session.m_UserId] = DateTime.Now;
            }
            NewTaskPeriod(session.m_Role);
            CDataArray a = NewAnswer(CustomServer.CustomServer_TASK_LIST);
            a.Push(s_Tasks.Count);
            s_Tasks.ForEach(task => PushTask(a, session.m_Role, task));
            session.SendCustom(a);
        }

        // 角色做了一件事 (CountDone): 数它的任务的新进度
        static void PushTaskProgress(CGameSession session, string what)
        {
            NewTaskPeriod(session.m_Role);
            foreach (CTaskCfg task in s_Tasks.FindAll(t => t.Count == what))
            {
                CDataArray a = NewAnswer(CustomServer.CustomServer_TASK_ITEM_FRESH);
                PushTask(a, session.m_Role, task);
                session.SendCustom(a);
            }
        }

        // 1020: 领完成了的任务的奖, 一次
        static void OnTaskAward(CGameSession session, CDataArray msg)
        {
            CRole role = session.m_Role;
            NewTaskPeriod(role);
            CTaskCfg task = s_Tasks.Find(t => t.Id == msg.GetInt(1, 0));
            bool bOk = null != task && task.Pass <= TaskValue(role, task) && !role.TaskGot.Contains(task.Id);
            CGameServer.Log("role " + role.UserId + " claims task " + msg.GetInt(1, 0) + ": " + (bOk ? "awarded" : "refused"));
            if (null == task)
            {
                return;
            }
            if (bOk)
            {
                role.TaskGot.Add(task.Id);
                foreach (int[] award in new[] { new[] { 1, task.Gold, 0 }, new[] { 5, task.Diamond, 0 }, new[] { task.ItemId, task.ItemCount, 999 } })
                {
                    if (0 < award[0] && 0 < award[1])
                    {
                        GiveAward(session, award);
                    }
                }
                CGameServer.Save();
            }
            CDataArray a = NewAnswer(CustomServer.CustomServer_TASK_ITEM_FRESH);
            PushTask(a, role, task);
            session.SendCustom(a);
        }

        // 今天的活跃度: 今天领了奖的日常任务的活跃度之和
        static int Vitality(CRole role)
        {
            int value = 0;
            s_Tasks.FindAll(t => 2 == t.Type && role.TaskGot.Contains(t.Id)).ForEach(t => value += t.Vitality);
            return value;
        }

        // 955: 活跃度与宝箱: 等级, 要的活跃度, 状态 (0 未达成, 1 可领, 2 已领), 礼包名
        static void OnVitality(CGameSession session, CDataArray msg)
        {
            CRole role = session.m_Role;
            NewTaskPeriod(role);
            CDataArray a = NewAnswer(CustomServer.CutomServer_GET_VITALITY_DATA_ACK);
            a.Push(Vitality(role));
            a.Push(s_VitalityBoxes.Length);
            for (int i = 0; i < s_VitalityBoxes.Length; ++i)
            {
                a.Push(i + 1);
                a.Push(s_VitalityBoxes[i]);
                a.Push(role.VitalityGot.Contains(i + 1) ? 2 : (s_VitalityBoxes[i] <= Vitality(role) ? 1 : 0));
                a.Push("vitality_box_" + (i + 1));
            }
            session.SendCustom(a);
        }

        // 956: 开宝箱; 结果 0 开了, 1 活跃度不够, 2 今天开过了
        static void OnVitalityBox(CGameSession session, CDataArray msg)
        {
            CRole role = session.m_Role;
            NewTaskPeriod(role);
            int level = msg.GetInt(1, 0);
            int result = level < 1 || level > s_VitalityBoxes.Length || Vitality(role) < s_VitalityBoxes[level - 1] ? 1 : (role.VitalityGot.Contains(level) ? 2 : 0);
            CGameServer.Log("role " + role.UserId + " opens vitality box " + level + " at " + Vitality(role) + ": " + (0 == result ? "awarded" : "refused " + result));
            if (0 == result)
            {
                role.VitalityGot.Add(level);
                foreach (int[] award in s_Gifts["vitality_box_" + level])
                {
                    GiveAward(session, award);
                }
                CGameServer.Save();
            }
            CDataArray a = NewAnswer(CustomServer.CutomServer_GET_VITALITY_AWARD_ACK);
            a.Push(result);
            session.SendCustom(a);
        }
    }
}
