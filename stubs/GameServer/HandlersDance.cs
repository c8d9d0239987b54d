// Plain stand-in for ZaldaDor's game server: the dance match (CustomClient 100-107). A match is the players
// that start a song together (StartMatch, called when a room's dance starts); the server keeps what each
// player's client reports and answers from it: every player loaded (103) -> AllReady (1); a key's running
// score (104) -> the others (4); a section's result (102) from every player -> the section's winner and the
// totals (2); the last section -> the ranking and each player's revenue, credited to the role (3); the
// broadcasts (106 -> 0x6A) and classical results (107 -> 0x6B) to the others; again (101 -> 6, back to
// the room) and back to the lobby (100).
namespace ZaldaDor.GameServer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using ZaldaDor;
    using ZaldaDor.Net;

    public class CDancePlayer
    {
        public CGameSession Session;
        public bool Loaded;
        public int Section = 0;             // the section being danced
        public int SectionScore, Combo;     // running values (104)
        public int Score, Perfect, Cool, Nice, Miss, MaxCombo, WinCount;
        public List<int> SectionScores = new List<int>();
        public List<int[]> SectionCounts = new List<int[]>();  // 每段的 perfect, cool, nice, miss
        public int ExpGot, GoldGot;         // the revenue of the end
    }

    public class CDanceMatch
    {
        public int MusicId, MusicLevel, SceneId;
        public int SectionCount, SectionsSent;
        public List<CDancePlayer> Players = new List<CDancePlayer>();
        public bool Started, Ended;
    }

    public static partial class CCustomHandlers
    {
        public const int EXP_BASE = 10, GOLD_BASE = 20;
        public const int EXP_WIN = 10, GOLD_WIN = 30;
        public static readonly List<CDanceMatch> s_Matches = new List<CDanceMatch>();

        static partial void AddDance()
        {
            s_Table[(int)CustomClient.CLIENT_CUSTOMMSG_LOAD_COMPLETE] = OnLoadComplete;
            s_Table[(int)CustomClient.CLIENT_CUSTOMMSG_KEY_RESULT] = OnKeyResult;
            s_Table[(int)CustomClient.CustomClient_MusicSectionResult] = OnSectionResult;
            s_Table[(int)CustomClient.CLIENT_CUSTOMMSG_BROADCAST_MSG] = OnBroadcast;
            s_Table[(int)CustomClient.CLIENT_CUSTOMMSG_PLAY_RESULT] = OnPlayResult;
            s_Table[(int)CustomClient.CustomClient_RestartGame] = OnRestartGame;
            s_Table[(int)CustomClient.CustomClient_ReturnLobby] = OnReturnLobby;
            s_C2S[(short)ZaldaDor.Net.Protocol.enumC2S.CLIENT_READY] = (session, msg, offset) => { };   // 舞台已加载: 等 103
            s_OnLeave.Add(LeaveMatch);
            CGameServer.AddProp("Exp", emUnitType.UNIT_TYPE_DWORD);     // 角色的经验 (跳舞的收入)
        }

        // 一首歌开始: 这些玩家一起跳; 段数取自歌的谱面 (资源服务器上的 soundinfo/<id>)
        public static CDanceMatch StartMatch(List<CGameSession> players, int musicId, int musicLevel, int sceneId, bool classical)
        {
            CDanceMatch match = new CDanceMatch { MusicId = musicId, MusicLevel = musicLevel, SceneId = sceneId };
            match.SectionCount = CountSections(musicId, classical ? "musicSectionClassical" : "musicSection");
            foreach (CGameSession s in players)
            {
                LeaveMatch(s);
                match.Players.Add(new CDancePlayer { Session = s });
            }
            s_Matches.Add(match);
            CGameServer.Log("dance: song " + musicId + ", " + match.SectionCount + " sections, " + players.Count + " players");
            return match;
        }

        static int CountSections(int musicId, string sequence)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "files", "res", "soundinfo", musicId.ToString());
            if (!File.Exists(file))
            {
                return 1;
            }
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            XmlNode seq = doc.DocumentElement.SelectSingleNode("sequence[@name='" + sequence + "']");
            return null != seq ? Math.Max(1, seq.ChildNodes.Count) : 1;
        }

        public static CDancePlayer FindDancer(CGameSession session, out CDanceMatch match)
        {
            foreach (CDanceMatch m in s_Matches)
            {
                CDancePlayer p = m.Players.Find(x => x.Session == session);
                if (null != p)
                {
                    match = m;
                    return p;
                }
            }
            match = null;
            return null;
        }

        static void SendToOthers(CDanceMatch match, CGameSession from, CDataArray data)
        {
            foreach (CDancePlayer p in match.Players)
            {
                if (p.Session != from)
                {
                    p.Session.SendCustom(data);
                }
            }
        }

        // 离开 (断线, 回大厅): 不再等他
        static void LeaveMatch(CGameSession session)
        {
            CDanceMatch match;
            CDancePlayer me = FindDancer(session, out match);
            if (null == me)
            {
                return;
            }
            match.Players.Remove(me);
            if (0 == match.Players.Count)
            {
                s_Matches.Remove(match);
            }
            else if (!match.Ended)
            {
                CheckAllLoaded(match);
                CheckSectionDone(match);
            }
        }

        // 103: 加载完毕; 都完毕了, 一起开始 (1)
        static void OnLoadComplete(CGameSession session, CDataArray msg)
        {
            CDanceMatch match;
            CDancePlayer me = FindDancer(session, out match);
            if (null == me || me.Loaded)
            {
                return;
            }
            me.Loaded = true;
            CheckAllLoaded(match);
        }

        static void CheckAllLoaded(CDanceMatch match)
        {
            if (!match.Started && match.Players.TrueForAll(x => x.Loaded))
            {
                match.Started = true;
                CGameServer.Log("dance: all ready");
                foreach (CDancePlayer p in match.Players)
                {
                    p.Session.SendCustom(NewAnswer(CustomServer.CustomServer_AllReady));
                }
            }
        }

        // 104: 本段即时分数与连击 -> 其他人 (4)
        static void OnKeyResult(CGameSession session, CDataArray msg)
        {
            CDanceMatch match;
            CDancePlayer me = FindDancer(session, out match);
            if (null == me)
            {
                return;
            }
            me.SectionScore = msg.GetInt(1, 0);
            me.Combo = msg.GetInt(2, 0);
            CDataArray a = NewAnswer(CustomServer.CustomServer_CUSTOMMSG_KEY_RESULT);
            a.Push(1);
            a.Push(me.Section);
            a.Push(session.m_UserId);
            a.Push(me.SectionScore);
            a.Push(me.Combo);
            SendToOthers(match, session, a);
        }

        // 102: 一段的成绩 (段, 分, perfect, cool, nice, miss, 连击, 最大连击)
        static void OnSectionResult(CGameSession session, CDataArray msg)
        {
            CDanceMatch match;
            CDancePlayer me = FindDancer(session, out match);
            int section = msg.GetInt(1, -1);
            if (null == me || section != me.SectionScores.Count)
            {
                return;     // 不是下一段 (重复或不在比赛中)
            }
            int score = msg.GetInt(2, 0);
            me.SectionScores.Add(score);
            me.Score += score;
            int[] counts = { msg.GetInt(3, 0), msg.GetInt(4, 0), msg.GetInt(5, 0), msg.GetInt(6, 0) };
            me.SectionCounts.Add(counts);
            me.Perfect += counts[0];
            me.Cool += counts[1];
            me.Nice += counts[2];
            me.Miss += counts[3];
            me.MaxCombo = Math.Max(me.MaxCombo, msg.GetInt(8, 0));
            me.Section = section + 1;
            CheckSectionDone(match);
        }

        // 每个人都交了这一段: 段分最高者赢这一段 (2); 最后一段之后是结束 (3)
        static void CheckSectionDone(CDanceMatch match)
        {
            int reported = int.MaxValue;
            match.Players.ForEach(p => reported = Math.Min(reported, p.SectionScores.Count));
            for (; match.SectionsSent < reported && match.SectionsSent < match.SectionCount; ++match.SectionsSent)
            {
                int index = match.SectionsSent;
                int best = 0;
                match.Players.ForEach(p => best = Math.Max(best, p.SectionScores[index]));
                CDataArray a = NewAnswer(CustomServer.CustomServer_MusicSectionResult);
                a.Push(match.SectionCount);
                a.Push(match.Players.Count);
                foreach (CDancePlayer p in match.Players)
                {
                    p.WinCount += (0 < best && p.SectionScores[index] == best) ? 1 : 0;
                    // 这一段的分数与判定 (客户端累加分数), 赢的段数与最大连击是至今的
                    a.Push(p.Session.m_UserId);
                    a.Push(p.WinCount);
                    a.Push(p.SectionScores[index]);
                    foreach (int count in p.SectionCounts[index])
                    {
                        a.Push(count);
                    }
                    a.Push(p.MaxCombo);
                }
                CGameServer.Log("dance: section " + index + " done");
                match.Players.ForEach(p => p.Session.SendCustom(a));
            }
            if (match.SectionsSent == match.SectionCount && !match.Ended)
            {
                EndMatch(match);
            }
        }

        // 名次: 分高者在前
        public static List<CDancePlayer> Ranking(CDanceMatch match)
        {
            List<CDancePlayer> rank = new List<CDancePlayer>(match.Players);
            rank.Sort((x, y) => y.Score.CompareTo(x.Score));
            return rank;
        }

        // 结束: 名次与每人的收入 (经验, 金币), 记到角色上 (GCash, Exp)
        static void EndMatch(CDanceMatch match)
        {
            match.Ended = true;
            List<CDancePlayer> rank = Ranking(match);
            foreach (CDancePlayer p in rank)
            {
                bool winner = 1 < rank.Count && p == rank[0] && p.Score > rank[1].Score;
                int expBase = EXP_BASE + p.Score / 1000, goldBase = GOLD_BASE + p.Score / 500;
                int expAdd = winner ? EXP_WIN : 0, goldAdd = winner ? GOLD_WIN : 0;
                p.ExpGot = expBase + expAdd;
                p.GoldGot = goldBase + goldAdd;
                CDataArray a = NewAnswer(CustomServer.CustomServer_MusicEndResult);
                a.Push(rank.Count);
                foreach (CDancePlayer r in rank)
                {
                    a.Push(r.Session.m_UserId);
                    a.Push(r.WinCount);
                }
                // 经验: 基础, 加成, 首胜/双倍/VIP/情侣/会员 标记; 金币同样
                foreach (int v in new[] { expBase, expAdd, 0, 0, 0, 0, 0, goldBase, goldAdd, 0, 0, 0, 0, 0 })
                {
                    a.Push(v);
                }
                p.Session.SendCustom(a);
                CRole role = p.Session.m_Role;
                p.Session.SetProps(new Dictionary<string, string> {
                    { "GCash", (role.GetInt("GCash") + p.GoldGot).ToString() },
                    { "Exp", (role.GetInt("Exp") + p.ExpGot).ToString() } });
                CGameServer.Log("dance: " + role.GetName() + " score " + p.Score + ", exp +" + p.ExpGot + ", gold +" + p.GoldGot);
                // 这首歌这个难度的最高分 (房间的排行榜读它); 房间又在等待
                string key = match.MusicId + "_" + match.MusicLevel;
                role.BestScores[key] = Math.Max(p.Score, role.BestScores.TryGetValue(key, out int best) ? best : 0);
                if (null != p.Session.m_Room)
                {
                    p.Session.m_Room.State = 0;
                }
            }
        }

        // 106: 广播给其他人 (0x6A), 内容照转
        static void OnBroadcast(CGameSession session, CDataArray msg)
        {
            CDanceMatch match;
            if (null == FindDancer(session, out match))
            {
                return;
            }
            CDataArray a = NewAnswer(CustomServer.CustomServer_CUSTOMMSG_BROADCAST_MSG);
            for (int i = 1; i < msg.GetCount(); ++i)
            {
                switch ((emUnitType)msg.GetUnitType(i))
                {
                    case emUnitType.UNIT_TYPE_LONG: a.Push(msg.GetLong(i, 0)); break;
                    case emUnitType.UNIT_TYPE_FLOAT: a.Push(msg.GetFloat(i, 0f)); break;
                    case emUnitType.UNIT_TYPE_WIDESTR: a.Push(msg.GetWideStr(i)); break;
                    case emUnitType.UNIT_TYPE_BYTE: a.Push(msg.GetByte(i, 0)); break;
                    case emUnitType.UNIT_TYPE_WORD: a.Push(msg.GetShort(i, 0)); break;
                    default: a.Push(msg.GetInt(i, 0)); break;
                }
            }
            SendToOthers(match, session, a);
        }

        // 107: 经典模式一次判定 (连击, 结果) -> 其他人 (0x6B)
        static void OnPlayResult(CGameSession session, CDataArray msg)
        {
            CDanceMatch match;
            if (null == FindDancer(session, out match))
            {
                return;
            }
            CDataArray a = NewAnswer(CustomServer.CustomServer_CUSTOMMSG_PLAY_RESULT);
            a.Push(session.m_UserId);
            a.Push(msg.GetInt(1, 0));
            a.Push(msg.GetInt(2, 0));
            SendToOthers(match, session, a);
        }

        // 101: 再来一首: 回到房间 (6: 场景, 歌, 难度)
        static void OnRestartGame(CGameSession session, CDataArray msg)
        {
            CDanceMatch match;
            if (null == FindDancer(session, out match))
            {
                return;
            }
            CDataArray a = NewAnswer(CustomServer.CustomServer_CUSTOMMSG_RESTART_GAME);
            a.Push(match.SceneId);
            a.Push(match.MusicId);
            a.Push(match.MusicLevel);
            CGameServer.Log("dance: " + session.m_Role.GetName() + " again, back to the room");
            LeaveMatch(session);
            session.SendCustom(a);
        }

        // 100: 回大厅
        static void OnReturnLobby(CGameSession session, CDataArray msg)
        {
            CGameServer.Log("dance: " + session.m_Role.GetName() + " back to the lobby");
            LeaveMatch(session);
            session.EnterLobby(session.m_Role);
        }
    }
}
