// Plain stand-in for ZaldaDor's game server: achievements. 945 (userId) lists a role's achievements (1220), 947
// gives one's progress and award (1222), 946 claims the award once it is reached (1221 carries the progress after
// each change). Achievements are text/AchievementCfg's rows, whose server attributes say what each counts (count:
// Wish, Spin, Compose or Spent, counted here as the role does them (Spent: gold spent on the wheel, the fountain and
// the workshop); Items, the items the role holds; else a role property, such as DownloadAward), the goal, the group
// (1 growth, 2 special) and the award ("configId-count;..."). AddAchievements also joins the lottery wheel, the wish
// fountain and the fragment workshop (HandlersLottery.cs, HandlersFragments.cs).
namespace ZaldaDor.GameServer
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using UnityEngine;
    using ZaldaDor;
    using ZaldaDor.Framework.Misc;
    using ZaldaDor.Net;

    public class CAchCfg
    {
        public int Id;
        public int Group;
        public int Goal;
        public string Count;
        public List<int[]> Award = new List<int[]>();
    }

    public partial class CRole
    {
        public Dictionary<string, int> Done = new Dictionary<string, int>();    // 做过的事, 按计数名
        public List<int> AchDrawn = new List<int>();                            // 已领奖的成就
    }

    public static partial class CCustomHandlers
    {
        static List<CAchCfg> s_Achs = new List<CAchCfg>();

        static partial void AddAchievements()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(((TextAsset)Resources.Load("text/AchievementCfg")).text);
            foreach (XmlElement e in doc.DocumentElement.ChildNodes)
            {
                CAchCfg ach = new CAchCfg { Id = CMiscHelp.GetXmlElemInt(e, "Id"), Group = CMiscHelp.GetXmlElemInt(e, "group"), Goal = CMiscHelp.GetXmlElemInt(e, "goal"), Count = e.GetAttribute("count") };
                foreach (string award in e.GetAttribute("award").Split(';'))
                {
                    ach.Award.Add(Array.ConvertAll(award.Split('-'), int.Parse));
                }
                s_Achs.Add(ach);
            }
            s_Table[(int)CustomClient.CustomClient_GET_ACHIEVEMENT] = OnAchList;
            s_Table[(int)CustomClient.CustomClient_GET_ACHIEVEMENT_DATA] = OnAchDetail;
            s_Table[(int)CustomClient.CustomClient_RECV_ACHIEVEMENT_AWARD] = OnAchDraw;
            AddLottery();
            AddWish();
            AddFragments();
        }

        static int AchValue(CRole role, CAchCfg ach)
        {
            int done;
            return "Items" == ach.Count ? role.Items.Count : (role.Props.ContainsKey(ach.Count) ? role.GetInt(ach.Count) : (role.Done.TryGetValue(ach.Count, out done) ? done : 0));
        }

        // 角色做了一件事: 记下, 并把各成就的进度推给客户端
        public static void CountDone(CGameSession session, string what, int count)
        {
            int done;
            session.m_Role.Done[what] = (session.m_Role.Done.TryGetValue(what, out done) ? done : 0) + count;
            CGameServer.Save();
            s_Achs.ForEach(ach => PushAchProgress(session, ach));
            PushTaskProgress(session, what);
        }

        static void PushAchProgress(CGameSession session, CAchCfg ach)
        {
            CDataArray a = NewAnswer(CustomServer.CustomServer_UPDATE_COND_ACK);
            a.Push(ach.Id);
            a.Push(Math.Min(ach.Goal, AchValue(session.m_Role, ach)));
            a.Push(ach.Goal <= AchValue(session.m_Role, ach) ? 1 : 0);
            a.Push(session.m_Role.AchDrawn.Contains(ach.Id) ? 1 : 0);
            session.SendCustom(a);
        }

        // 945: 某角色 (自己或别人, 成就馆) 的成就: 编号、组、是否达成
        static void OnAchList(CGameSession session, CDataArray msg)
        {
            CRole role = CGameServer.FindRole(msg.GetLong(1, 0));
            CGameServer.Log("role " + session.m_Role.UserId + " looks at the achievements of " + msg.GetLong(1, 0) + ": " + (null == role ? "no such role" : s_Achs.FindAll(x => x.Goal <= AchValue(role, x)).Count + " of " + s_Achs.Count + " reached"));
            CDataArray a = NewAnswer(CustomServer.CustomServer_GET_ACHIEVEMENT_ACK);
            a.Push(msg.GetLong(1, 0));
            a.Push(null == role ? 0 : s_Achs.Count);
            foreach (CAchCfg ach in null == role ? new List<CAchCfg>() : s_Achs)
            {
                a.Push(ach.Id);
                a.Push(ach.Group);
                a.Push(ach.Goal <= AchValue(role, ach) ? 1 : 0);
            }
            session.SendCustom(a);
        }

        // 947: 一个成就的进度、目标、是否已领、称号与奖励
        static void OnAchDetail(CGameSession session, CDataArray msg)
        {
            CAchCfg ach = s_Achs.Find(x => x.Id == msg.GetInt(1, 0));
            if (null == ach)
            {
                return;
            }
            CDataArray a = NewAnswer(CustomServer.CustomServer_GET_ACHIEVEMENT_DATA_ACK);
            a.Push(ach.Id);
            a.Push(Math.Min(ach.Goal, AchValue(session.m_Role, ach)));
            a.Push(ach.Goal);
            a.Push(session.m_Role.AchDrawn.Contains(ach.Id) ? 1 : 0);
            a.Push(0);
            a.Push(ach.Award.Count);
            foreach (int[] award in ach.Award)
            {
                a.Push(award[0]);
                a.Push(award[1]);
                a.Push(0);
            }
            session.SendCustom(a);
        }

        // 946: 领奖, 只在达成且未领时
        static void OnAchDraw(CGameSession session, CDataArray msg)
        {
            CAchCfg ach = s_Achs.Find(x => x.Id == msg.GetInt(1, 0));
            bool bOk = null != ach && ach.Goal <= AchValue(session.m_Role, ach) && !session.m_Role.AchDrawn.Contains(ach.Id);
            CGameServer.Log("role " + session.m_Role.UserId + " claims achievement " + msg.GetInt(1, 0) + ": " + (bOk ? "awarded" : "refused"));
            if (bOk)
            {
                session.m_Role.AchDrawn.Add(ach.Id);
                ach.Award.ForEach(award => session.GiveItem(award[0], award[1], 0));
            }
            if (null != ach)
            {
                PushAchProgress(session, ach);
            }
        }
    }
}
