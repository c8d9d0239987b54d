// Plain stand-in for ZaldaDor's game server: the PVE campaign. The chapters are Config/pveCfg (id,
// stage_count, and for the server unlock_level and award: a gift of the gift config) and each stage is
// PVE/<chapter>_<stage> (for the server: Energy, what a dance of it takes, Award and Material, "id,count;..."),
// the client's own files. 1059 -> 1236 gives that config (each stage's energy, awards and materials, each
// chapter's unlock level and award); 1053 -> 1040 the stages the role has passed (stage, stars, best score);
// 1505 [stage] -> 1503 [1] when the stage is open and the role has the energy, else [0]; 1052 [stage, stars,
// score, time, wins, passed, boss] takes the stage's energy, keeps the best stars and score and, passed, gives
// the stage's awards (1039 [1, the awards] or [0]); 1058 [chapter] gives the chapter's award once all its stages
// have three stars (IsPVEAward<N>); 1524 [stage, count] sweeps a passed stage count times (VIP, a sweep card
// 10005 and the stage's energy each time, the stars of pve_sweep_star) -> 1524 [1, the awards] or [0]; 1110
// keeps the story's place (PVEStoryIndex) and 941 whether the role is in a PVE dance. The dance itself is the
// client's: its local server simulator answers the match's messages.
namespace ZaldaDor.GameServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using UnityEngine;
    using ZaldaDor;
    using ZaldaDor.Framework.Misc;
    using ZaldaDor.Net;

    public partial class CRole
    {
        public SortedDictionary<int, int[]> PveStages = new SortedDictionary<int, int[]>();    // 过关: 关卡 -> {星, 最高分}
    }

    public partial class CGameSession
    {
        public int m_PveState = 1;      // 941: 1 大厅, 2 PVE 中
    }

    public class CPveStageCfg
    {
        public int Id, Energy;
        public int[][] Awards, Materials;   // {配置号, 数量}
    }

    public static partial class CCustomHandlers
    {
        public const int SWEEP_CARD = 10005;
        static readonly SortedDictionary<int, CPveStageCfg> s_PveStages = new SortedDictionary<int, CPveStageCfg>();
        static readonly SortedDictionary<int, int[]> s_PveChapters = new SortedDictionary<int, int[]>();   // 章 -> {关数, 解锁等级}
        static readonly Dictionary<int, string> s_PveChapterAwards = new Dictionary<int, string>();
        static int s_SweepStars = 3;

        static partial void AddPve()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(((TextAsset)Resources.Load("Config/pveCfg")).text);
            foreach (XmlElement e in doc.DocumentElement.ChildNodes)
            {
                int chapter = CMiscHelp.GetXmlElemInt(e, "id"), count = CMiscHelp.GetXmlElemInt(e, "stage_count");
                s_PveChapters[chapter] = new[] { count, CMiscHelp.GetXmlElemInt(e, "unlock_level") };
                s_PveChapterAwards[chapter] = e.GetAttribute("award");
                CGameServer.AddProp("IsPVEAward" + chapter, emUnitType.UNIT_TYPE_DWORD);
                for (int i = 1; i <= count; ++i)
                {
                    XmlDocument stage = new XmlDocument();
                    stage.LoadXml(((TextAsset)Resources.Load("PVE/" + chapter + "_" + i)).text);
                    s_PveStages[chapter * 10 + i] = new CPveStageCfg { Id = chapter * 10 + i, Energy = CMiscHelp.GetXmlElemInt(stage.DocumentElement, "Energy"),
                        Awards = ParseItems(stage.DocumentElement.GetAttribute("Award")), Materials = ParseItems(stage.DocumentElement.GetAttribute("Material")) };
                }
            }
            doc.LoadXml(((TextAsset)Resources.Load("text/textItem")).text);
            s_SweepStars = int.Parse(((XmlElement)doc.SelectSingleNode("//text[@id='pve_sweep_star']")).GetAttribute("text"));
            // 章的奖励是礼包配置里的礼包 (1200 -> 1230 把它们告诉客户端)
            s_Gifts["pve_chapter1"] = new[] { new[] { 5, 20, 999 }, new[] { SWEEP_CARD, 2, 999 } };
            s_Gifts["pve_chapter2"] = new[] { new[] { 5, 30, 999 }, new[] { SWEEP_CARD, 3, 999 } };
            CGameServer.AddProp("PVEStoryIndex", emUnitType.UNIT_TYPE_DWORD);
            s_Table[(int)CustomClient.CustomClient_GET_PVE_CONFIG] = OnPveConfig;
            s_Table[(int)CustomClient.CustomClient_PVE_GET_LIST] = OnPveList;
            s_Table[(int)CustomClient.CustomClient_BEGIN_PVE_GAME] = OnBeginPve;
            s_Table[(int)CustomClient.CustomClient_PVE_SET_RESULT] = OnPveResult;
            s_Table[(int)CustomClient.CustomClient_GET_PVE_AWARD] = OnPveChapterAward;
            s_Table[(int)CustomClient.CustomClient_REQUEST_SWEEP] = OnSweep;
            s_Table[(int)CustomClient.CustomClient_SET_PVE_STORY_INDEX] = (session, msg) =>
            {
                CGameServer.Log("role " + session.m_UserId + " PVE story at " + msg.GetInt(1, 0));
                session.SetProp("PVEStoryIndex", Math.Max(0, msg.GetInt(1, 0)));
            };
            s_Table[(int)CustomClient.CustomClient_REPORT_PVE_STATE] = (session, msg) => session.m_PveState = msg.GetInt(1, 1);
        }

        static int[][] ParseItems(string text)
        {
            return Array.ConvertAll(text.Split(';', StringSplitOptions.RemoveEmptyEntries), x => Array.ConvertAll(x.Split(','), int.Parse));
        }

        // 1059: 每关的体力、奖励 (标记 1) 与材料 (标记 0); 每章的解锁等级与奖励 (礼包名)
        static void OnPveConfig(CGameSession session, CDataArray msg)
        {
            CDataArray a = NewAnswer(CustomServer.CustomServer_GET_PVE_CONFIG);
            a.Push(s_PveStages.Count);
            foreach (CPveStageCfg stage in s_PveStages.Values)
            {
                a.Push(stage.Id);
                a.Push(stage.Energy);
                a.Push(stage.Awards.Length + stage.Materials.Length);
                foreach (int[][] list in new[] { stage.Awards, stage.Materials })
                {
                    foreach (int[] item in list)
                    {
                        a.Push(item[0]);
                        a.Push(item[1]);
                        a.Push(1);
                        a.Push(list == stage.Awards ? 1 : 0);
                    }
                }
            }
            a.Push(s_PveChapters.Count);
            foreach (KeyValuePair<int, int[]> chapter in s_PveChapters)
            {
                a.Push(chapter.Key);
                a.Push(chapter.Value[1]);
                a.Push(s_PveChapterAwards[chapter.Key]);
            }
            session.SendCustom(a);
        }

        // 1053: 过了的关 (关卡, 星, 最高分)
        static void OnPveList(CGameSession session, CDataArray msg)
        {
            CDataArray a = NewAnswer(CustomServer.CustomServer_PVE_LIST);
            a.Push(session.m_Role.PveStages.Count);
            foreach (KeyValuePair<int, int[]> stage in session.m_Role.PveStages)
            {
                a.Push(stage.Key);
                a.Push(stage.Value[0]);
                a.Push(stage.Value[1]);
            }
            session.SendCustom(a);
        }

        // 开放的关: 第一关, 过了的关, 过了的最后一关的下一关; 它的章已到解锁等级
        public static bool IsPveStageOpen(CRole role, int stageId)
        {
            int last = 0;
            foreach (int passed in role.PveStages.Keys)
            {
                last = Math.Max(last, passed);
            }
            int chapter = stageId / 10;
            int next = 0 == last ? 11 : (last % 10 < s_PveChapters[last / 10][0] ? last + 1 : (last / 10 + 1) * 10 + 1);
            return s_PveStages.ContainsKey(stageId) && stageId <= next && role.GetInt("Level") >= s_PveChapters[chapter][1];
        }

        // 1505: 能开始吗 (关已开放, 体力够) -> 1503 [1 或 0]
        static void OnBeginPve(CGameSession session, CDataArray msg)
        {
            int stageId = msg.GetInt(1, 0);
            bool ok = IsPveStageOpen(session.m_Role, stageId) && session.m_Role.GetInt("Tili") >= s_PveStages[stageId].Energy;
            CGameServer.Log("role " + session.m_UserId + " begins PVE stage " + stageId + ": " + (ok ? "ok" : "refused (Tili " + session.m_Role.GetInt("Tili") + ")"));
            CDataArray a = NewAnswer(CustomServer.CustomServer_BEGIN_PVE_GAME);
            a.Push(ok ? 1 : 0);
            session.SendCustom(a);
        }

        // 一关的奖励与材料: 进钱 (1 金币)、经验 (4) 或包裹; 记下给出的 {配置号, 数量}
        static void GivePveAwards(CGameSession session, CPveStageCfg stage, List<int[]> given)
        {
            foreach (int[] item in stage.Awards.Concat(stage.Materials))
            {
                if (4 == item[0])
                {
                    session.SetProp("Exp", session.m_Role.GetInt("Exp") + item[1]);
                }
                else
                {
                    GiveAward(session, new[] { item[0], item[1], 999 });
                }
                given.Add(item);
            }
        }

        // 1052: 一次跳舞的结果: 扣体力, 记下最好的星与分; 过了关给奖励 (1039)
        static void OnPveResult(CGameSession session, CDataArray msg)
        {
            CRole role = session.m_Role;
            int stageId = msg.GetInt(1, 0), stars = Math.Clamp(msg.GetInt(2, 0), 0, 3), score = msg.GetInt(3, 0);
            CPveStageCfg stage;
            if (!s_PveStages.TryGetValue(stageId, out stage))
            {
                return;
            }
            session.SetProp("Tili", Math.Max(0, role.GetInt("Tili") - stage.Energy));
            CGameServer.Log("role " + session.m_UserId + " PVE stage " + stageId + ": " + stars + " stars, score " + score + ", Tili -" + stage.Energy);
            CDataArray a = NewAnswer(CustomServer.CustomServer_SAVE_PVE_SCORE_RESULT);
            if (1 != msg.GetInt(6, 0) || 0 == stars)
            {
                a.Push(0);
                session.SendCustom(a);
                return;
            }
            int[] best;
            role.PveStages[stageId] = role.PveStages.TryGetValue(stageId, out best) ? new[] { Math.Max(stars, best[0]), Math.Max(score, best[1]) } : new[] { stars, score };
            CGameServer.Save();
            List<int[]> given = new List<int[]>();
            GivePveAwards(session, stage, given);
            a.Push(1);
            a.Push(given.Count);
            foreach (int[] item in given)
            {
                a.Push(item[0]);
                a.Push(item[1]);
                a.Push(999);
            }
            session.SendCustom(a);
        }

        // 1058: 章的奖励, 章里每关三星, 一次
        static void OnPveChapterAward(CGameSession session, CDataArray msg)
        {
            CRole role = session.m_Role;
            int chapter = msg.GetInt(1, 0);
            int[] cfg;
            int[] best;
            bool ok = s_PveChapters.TryGetValue(chapter, out cfg) && 0 == role.GetInt("IsPVEAward" + chapter);
            for (int i = 1; ok && i <= cfg[0]; ++i)
            {
                ok = role.PveStages.TryGetValue(chapter * 10 + i, out best) && 3 == best[0];
            }
            CGameServer.Log("role " + session.m_UserId + " PVE chapter " + chapter + " award: " + (ok ? s_PveChapterAwards[chapter] : "refused"));
            if (ok)
            {
                session.SetProp("IsPVEAward" + chapter, 1);
                Array.ForEach(s_Gifts[s_PveChapterAwards[chapter]], award => GiveAward(session, award));
            }
        }

        // 1524: 扫荡 count 次: VIP, 每次一张扫荡卡与关卡的体力, 关卡的星够 -> 每次的奖励 (配置号, 数量, 第几次)
        static void OnSweep(CGameSession session, CDataArray msg)
        {
            CRole role = session.m_Role;
            int stageId = msg.GetInt(1, 0), count = msg.GetInt(2, 0);
            CPveStageCfg stage;
            int[] best;
            string refused = !s_PveStages.TryGetValue(stageId, out stage) || 1 > count ? "no such stage"
                : 0 >= role.GetInt("Vip") ? "not VIP"
                : !role.PveStages.TryGetValue(stageId, out best) || best[0] < s_SweepStars ? "too few stars"
                : role.CountItem(SWEEP_CARD) < count ? "too few sweep cards"
                : role.GetInt("Tili") < stage.Energy * count ? "too little energy" : null;
            CGameServer.Log("role " + session.m_UserId + " sweeps PVE stage " + stageId + " x" + count + ": " + (refused ?? "ok"));
            CDataArray a = NewAnswer(CustomServer.CustomServer_RESPONSE_SWEEP);
            if (null != refused)
            {
                a.Push(0);
                session.SendCustom(a);
                return;
            }
            session.TakeItem(SWEEP_CARD, count);
            session.SetProp("Tili", role.GetInt("Tili") - stage.Energy * count);
            a.Push(1);
            a.Push(count * (stage.Awards.Length + stage.Materials.Length));
            for (int i = 1; i <= count; ++i)
            {
                List<int[]> given = new List<int[]>();
                GivePveAwards(session, stage, given);
                foreach (int[] item in given)
                {
                    a.Push(item[0]);
                    a.Push(item[1]);
                    a.Push(i);
                }
            }
            session.SendCustom(a);
        }
    }
}
