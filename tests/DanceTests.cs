/*
 * Plays the dance scenes through the host driver. The game logs each beat key with its position
 * and the seconds left until its judgement. The tests parse those lines, turn them into Touch
 * input delivered at the matching frame, and read the judgements, combos and results back from the
 * log. m_nLogMark is a cursor into the log that PressNextKey and DanceUntil share, so each key
 * line is acted on only once; tests set it to the log's current count before a new stretch of
 * keys. Two tests build the beat-key controller and the dance mode directly to check the score and
 * ranking rules.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using ZaldaDor.DanceMode;
using ZaldaDor.Host;

namespace ZaldaDor.Tests
{
    // 跳舞: 教学按键的时刻由日志给出, 输入行 Touch 在判定时刻按下去; 判定、连击与分数的规则
    public class DanceTests : CHostDriver, IClassFixture<CServerProcess>
    {
        /// <summary>
        /// Index of the next log line that has not yet been scanned for keys.
        /// </summary>
        private int m_nLogMark = 0;
        /// <summary>
        /// Group 1 and group 2 are the key's position, group 3 is a long key's hold in seconds
        /// (absent for other keys), and group 4 is the seconds until the judgement. An optional
        /// second position is matched but not captured.
        /// </summary>
        private static readonly Regex s_KeyLine = new Regex(@"screen: key \w+ at (\d+) (\d+)(?: and \d+ \d+)?(?:, hold ([\d.]+) s)?, judged at [\d.]+ s \(in ([\d.]+) s\)");

        // 键的那一行 -> 在判定时刻再晚 late 秒按下的输入行, 与从现在起还要等的帧数
        private static string TouchFor(Match m, float late, out int frames)
        {
            // Seconds until the touch. For example, "in 0.5 s" with late 0.17 gives 0.67.
            float wait = float.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture) + late;
            // A long key is held for its length in frames plus six more; any other key is a
            // one-frame touch.
            int hold = m.Groups[3].Success ? (int)(float.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) / CHost.FRAME_TIME) + 6 : 1;
            // Frames to run before delivering the touch: wait rounded to whole frames, less one.
            frames = (int)Math.Round(wait / CHost.FRAME_TIME) - 1;
            return "Touch " + m.Groups[1].Value + " " + m.Groups[2].Value + " " + hold;
        }

        // 等下一个键出现, 在判定时刻再晚 late 秒按下去
        private void PressNextKey(float late)
        {
            Match m = null;
            RunUntil(() =>
            {
                string[] lines = CTestEnv.s_Log.ToArray();
                // The loop stops after the first matching line, but the ++ still runs after that
                // line, so the mark ends just past it and the next call finds the following key.
                // Lines already scanned are not read again on later polls.
                for (; m_nLogMark < lines.Length && (null == m || !m.Success); ++m_nLogMark)
                {
                    m = s_KeyLine.Match(lines[m_nLogMark]);
                }
                return null != m && m.Success;
            }, "a beat key", 40);
            int frames;
            string touch = TouchFor(m, late, out frames);
            // Runs up to the judgement time shifted by late; the host must then accept the touch.
            m_Host.RunFrames(frames);
            Assert.True(m_Host.Deliver(touch));
        }

        // 一直跳: 每个键都在判定时刻按下去, 直到日志里出现 until
        private void DanceUntil(string until, int seconds)
        {
            // Touches still waiting, each paired with the frame count at which it is due.
            List<KeyValuePair<int, string>> due = new List<KeyValuePair<int, string>>();
            RunUntil(() =>
            {
                string[] lines = CTestEnv.s_Log.ToArray();
                for (; m_nLogMark < lines.Length; ++m_nLogMark)
                {
                    Match m = s_KeyLine.Match(lines[m_nLogMark]);
                    if (m.Success)
                    {
                        int frames;
                        string touch = TouchFor(m, 0f, out frames);
                        // The due frame is counted from the frame on which the line is read.
                        due.Add(new KeyValuePair<int, string>(m_Host.GetFrameCount() + frames, touch));
                    }
                    if (lines[m_nLogMark].Contains(until))
                    {
                        // Returns as soon as the until line is read, and any touches still waiting
                        // are dropped.
                        return true;
                    }
                }
                // Delivers every touch whose frame has come, each of which must be accepted, then
                // removes that same set.
                due.FindAll(d => d.Key <= m_Host.GetFrameCount()).ForEach(d => Assert.True(m_Host.Deliver(d.Value)));
                due.RemoveAll(d => d.Key <= m_Host.GetFrameCount());
                return false;
            }, until, seconds);
        }

        // 大厅的音乐下载完 (下一个测试可能换掉版本库)
        private void SettleInTheLobby()
        {
            // Waits 1.5 seconds of wall-clock time, polling through RunUntil rather than counting
            // frames.
            DateTime settled = DateTime.Now.AddSeconds(1.5);
            RunUntil(() => DateTime.Now > settled, "the lobby to settle (its music is downloaded)");
        }

        private string[] JudgedSince(int mark)
        {
            string[] lines = CTestEnv.s_Log.ToArray();
            // Only the judgement lines logged at or after mark, in log order.
            return Array.FindAll(lines[mark..], l => l.StartsWith("screen: judged "));
        }

        [Fact]
        public void NewRolePlaysTheTutorialToItsEndByTouchingAtTheKeysTimesAndEntersTheLobby()
        {
            if (InFreshClient()) return;
            BootToLogin();
            RegisterNewAccount();
            Type("BtnFemale OnClick", "InputName OnInput " + NewName("Tut"), "BtnSubmit OnClick");
            RunUntil(() => "Introduction" == Application.loadedLevelName, "the tutorial");
            m_Host.RunFrames(10);
            Type("BtnStart OnClick");
            // The mark is set after the start click, so only key lines from the tutorial itself
            // are read.
            m_nLogMark = CTestEnv.s_Log.Count;

            // 第一页: 三个单键, 准时、晚 0.17 秒、晚 0.4 秒: perfect, cool, hit
            int mark = m_nLogMark;
            m_Host.RunFrames(40);
            Type("BtnNext OnClick");
            PressNextKey(0f);
            PressNextKey(0.17f);
            PressNextKey(0.4f);
            m_Host.RunFrames(20);
            string[] judged = JudgedSince(mark);
            // Scores are running totals at combos 1 to 3: a perfect adds 100, a cool adds 60 (160)
            // and a hit adds 30 (190).
            Assert.Equal(new[] { "screen: judged PERFECT, combo 1, score 100", "screen: judged COOL, combo 2, score 160", "screen: judged HIT, combo 3, score 190" }, judged);

            // 第二页没按: 再来一遍; 按了才到下一页 (双键、跟随键、长按键)
            RunUntil(() => null != GameObject.Find("Page1"), "the second page");
            m_Host.RunFrames(40);
            Type("BtnNext OnClick");
            // Leaving every key unpressed brings Page1 back.
            RunUntil(() => null != GameObject.Find("Page1"), "the second page again", 40);
            // Pages 1 to 3 each get their three keys pressed on time. Page 1 waits for Page2 and
            // page 2 for Page3, and page 3 ends on BtnFinish instead.
            for (int page = 1; page < 4; ++page)
            {
                m_Host.RunFrames(70);
                // The mark moves to the log's end, so key lines logged before this page are
                // skipped.
                m_nLogMark = CTestEnv.s_Log.Count;
                Type("BtnNext OnClick");
                for (int i = 0; i < 3; ++i)
                {
                    PressNextKey(0f);
                }
                RunUntil(() => null != GameObject.Find(page < 3 ? "Page" + (page + 1) : "BtnFinish"), "the next page", 40);
            }
            Type("BtnFinish OnClick");
            RunUntil(() => "Personal" == Application.loadedLevelName, "the lobby");
            SettleInTheLobby();
        }

        [Fact]
        public void KeyScoreIsTheJudgementsPointsTimesTheComboRatioAndAMissEndsTheCombo()
        {
            if (InFreshClient()) return;
            // Scores are checked in PAOPAO key mode with a single section at index 0.
            CDanceModeManager.KeyMode = ENUM_KEY_MODE.KEY_MODE_PAOPAO;
            CBeatKeyCtrlNode ctrl = new CBeatKeyCtrlNode();
            ctrl.SetSectionCnt(1);
            ctrl.SetCurSectionIndex(0);
            // text/danceScoreRatio: x10, from combo 20 x12; x15 from combo 50 needs 3 fashion stars
            for (int i = 0; i < 20; ++i)
            {
                ctrl.PushResult(enumJudgeResult.KEY_PERFECT, false);
            }
            // Combos 1 to 19 score 100 each at x10. The 20th perfect reaches combo 20 and scores
            // 120 at x12, for 2020 in all.
            Assert.Equal(19 * 100 + 120, ctrl.GetScore());
            ctrl.PushResult(enumJudgeResult.KEY_COOL, false);
            ctrl.PushResult(enumJudgeResult.KEY_MISS, false);
            ctrl.PushResult(enumJudgeResult.KEY_HIT, false);
            // The cool at combo 21 scores 60 x 1.2 = 72. The miss scores nothing and ends the
            // combo, so the hit comes at combo 1 and scores 30 at x10.
            Assert.Equal(19 * 100 + 120 + 72 + 30, ctrl.GetScore());
            Assert.Equal(1, ctrl.GetCombo());
            Assert.Equal(21, ctrl.GetComboMax());
            for (int i = 0; i < 60; ++i)
            {
                ctrl.PushResult(enumJudgeResult.KEY_PERFECT, false);
            }
            // Combos 2 to 19 give 18 perfects at 100, and combos 20 to 61 give 42 at 120. With no
            // fashion stars, the x15 from combo 50 never applies.
            Assert.Equal(19 * 100 + 120 + 72 + 30 + 18 * 100 + 42 * 120, ctrl.GetScore());
            BeatKeyResult result = ctrl.GetBeatkeySectionResult(0);
            // 20 + 60 = 80 perfects; the single hit is counted in the nice slot.
            Assert.Equal(new[] { 80, 1, 1, 1 }, new[] { result.m_PerfectCnt, result.m_CoolCnt, result.m_NiceCnt, result.m_MissCnt });
        }

        [Fact]
        public void TheEndRankingPutsMoreSectionsWonFirstThenTheHigherAddedUpScore()
        {
            if (InFreshClient()) return;
            CDanceModeManager.PlayMode = ENUM_PLAY_MODE.PLAY_MODE_NORMAL;
            CDanceMode mode = CDanceModeManager.GetDanceModeIns();
            // The dance mode instance is shared, so it is cleared before the test and again after
            // it.
            mode.Clear();
            // 三段的结果 (各人: 赢的段数至今, 这一段的分): 1 赢两段分少, 2 赢一段分多, 3 与 4 没赢, 4 的分比 3 多
            int[,] wins = { { 1, 2, 2 }, { 0, 0, 1 }, { 0, 0, 0 }, { 0, 0, 0 } };
            int[,] scores = { { 500, 500, 100 }, { 400, 400, 2000 }, { 300, 300, 300 }, { 350, 350, 350 } };
            for (int section = 0; section < 3; ++section)
            {
                for (int role = 0; role < 4; ++role)
                {
                    // Called once per role per section. winCount is the running total so far,
                    // while score is that section's alone and is summed, as 2800 = 400 + 400 +
                    // 2000 shows below.
                    mode.SetData_Total(new CRoleBeatKeyData_Total { userId = 9001 + role, winCount = wins[role, section], score = scores[role, section] });
                }
            }
            mode.SortRoleResult();
            long[] order = new long[4];
            for (int i = 0; i < 4; ++i)
            {
                order[i] = mode.GetData_TotalByIndex(i).userId;
            }
            // The final wins of 2, 1, 0 and 0 decide first, so 9001 leads although its total of
            // 1100 is below 9002's 2800. Among the roles with no wins, 9004 (1050) passes 9003
            // (900) on score.
            Assert.Equal(new long[] { 9001, 9002, 9004, 9003 }, order);
            Assert.Equal(2800, mode.GetData_TotalByUserID(9002).score);
            mode.Clear();
        }

        [Fact]
        public void AloneInAClassicalRoomTheFirstSetTypedAndJudgedAtItsPrintedTimeIsPerfect()
        {
            if (InFreshClient()) return;
            NewRoleInLobby(NewName("Cl"));
            Type("Camera OnClkToCreateRoom");
            RunUntil(() => null != GameObject.Find("BtnCreateRoom"), "the dance hall");
            Type("BtnCreateRoom OnClick", "InputNewRoomName OnInput Classic", "BtnCreateOK OnClick");
            RunUntil(() => "waitingRoom" == Application.loadedLevelName, "the waiting room", 30);
            m_Host.RunFrames(30);
            Type("BtnChooseMusic OnClick");
            m_Host.RunFrames(30);
            Type("item0/Song1 OnClick", "BtnSongOK OnClick", "BtnChooseMode OnClick", "jingdianBtn OnClick", "btnModeClassicalNormal OnClick", "WndChooseMode/btnOK OnClick");
            // The game starts only after the scene's KeyMode net property reads 1.
            RunUntil(() => 1 == IHelp.GetSceneManager().GetSceneNetProperty().GetInt("KeyMode", 0), "the classical mode");
            Type("BtnStart OnClick");
            RunUntil(() => "stage" == Application.loadedLevelName, "the stage", 60);

            // 第一组 (9 秒判定) 在开始时 (5 秒) 就显示, 离判定还有 4 秒: 按方向键, 到时按判定键
            string line = null;
            RunUntil(() => null != (line = Array.Find(CTestEnv.s_Log.ToArray(), l => l.StartsWith("screen: classical keys"))), "a classical set", 40);
            Match set = Regex.Match(line, @"screen: classical keys (.+), then triggerJudgement in ([\d.]+) s");
            Assert.Equal("triggerKeyUp triggerKeyLeft triggerKeyDown", set.Groups[1].Value);
            float wait = float.Parse(set.Groups[2].Value, CultureInfo.InvariantCulture);
            // The set is printed at 5 s for a judgement at 9 s, so 4 s or just under remain.
            Assert.InRange(wait, 3.9f, 4.0f);
            // The direction keys are delivered at once, in the printed order; only the judgement
            // key is timed.
            foreach (string key in set.Groups[1].Value.Split(' '))
            {
                Assert.True(m_Host.Deliver(key + " OnClick"));
            }
            // The same frame count TouchFor gives for late 0.
            m_Host.RunFrames((int)Math.Round(wait / CHost.FRAME_TIME) - 1);
            Assert.True(m_Host.Deliver("triggerJudgement OnClick"));
            RunUntil(() => CTestEnv.LogContains("screen: judged "), "the judgement");
            Assert.True(CTestEnv.LogContains("screen: judged PERFECT, combo 1"));
        }

        [Fact]
        public void TwoPlayersDanceASongFromTheWaitingRoomAndTheBetterScoreGetsTheWinnersRevenueBackInTheLobby()
        {
            if (InFreshClient()) return;
            NewRoleInLobby(NewName("Al"));
            int gold = IHelp.GetMainRole().GetNetProperty().GetInt("GCash", 0);
            Type("Camera OnClkToCreateRoom");
            RunUntil(() => null != GameObject.Find("BtnCreateRoom"), "the dance hall");
            // The room has password 5, which the second player types in order to join.
            Type("BtnCreateRoom OnClick", "InputNewRoomName OnInput Dance", "InputNewRoomPwd OnInput 5", "BtnCreateOK OnClick");
            RunUntil(() => "waitingRoom" == Application.loadedLevelName, "the waiting room", 30);
            m_Host.RunFrames(30);
            Type("BtnChooseMusic OnClick");
            m_Host.RunFrames(30);
            Type("item0/Song1 OnClick", "BtnSongOK OnClick");
            RunUntil(() => 10001 == IHelp.GetSceneManager().GetSceneNetProperty().GetInt("MusicId", 0), "the song");
            // A second client in its own host process, living only for this using block, joins as
            // the other player.
            using (CHostProcess bob = new CHostProcess())
            {
                bob.NewRoleInLobby(NewName("Bo"));
                bob.Type("Camera OnClkToCreateRoom");
                bob.WaitFor("OnFreshRoomList");
                bob.Type("item1/Room0 OnClick", "BtnDetailJoin OnClick", "InputRoomPwd OnInput 5", "BtnPwdOK OnClick");
                bob.WaitFor("host: scene waitingRoom");
                bob.Type("BtnReady OnClick");
                // Role object 1 is the joined player; the game is started only once its ReadyState
                // is 1.
                RunUntil(() => null != IHelp.GetSceneManager().GetRoleObj(1) && 1 == IHelp.GetSceneManager().GetRoleObj(1).GetNetProperty().GetInt("ReadyState", 0), "the other's ready");
                Type("BtnStart OnClick");
                RunUntil(() => "stage" == Application.loadedLevelName, "the stage", 60);

                // 第一个玩家每个键都按, 第二个一个也不按: 第一个分高, 拿胜者的加成
                m_nLogMark = CTestEnv.s_Log.Count;
                // Up to 150 s of play, pressing every key on time until this client's result line
                // appears.
                DanceUntil("screen: result mine", 150);
                string mine = Array.FindLast(CTestEnv.s_Log.ToArray(), l => l.StartsWith("screen: result mine"));
                Assert.Contains("+10, Gold +", mine);
                Assert.True(CTestEnv.LogContains("screen: result 1. Al"));
                // The second player never touched a key, so its result line shows score 0.
                Assert.Contains(" score 0 ", Array.Find(CTestEnv.s_Log.ToArray(), l => l.StartsWith("screen: result 2. Bo")));
                Assert.Contains("Experience +10 , Gold +20 ", bob.WaitFor("screen: result mine"));
                Assert.True(CTestEnv.LogContains("screen: judged PERFECT"));

                // 回大厅: 收入的金币已记到角色上
                int got = int.Parse(Regex.Match(mine, @"Gold \+(\d+) \+30").Groups[1].Value) + 30;
                Type("BtnReturn OnClick");
                m_Host.RunFrames(10);
                // A message box may come up on leaving the stage; OK is pressed only if it is
                // there.
                if (null != GameObject.Find("WndMsgBox"))
                {
                    Type("BtnMsgOK OnClick");
                }
                RunUntil(() => "Personal" == Application.loadedLevelName, "the lobby", 30);
                // The role's gold must rise by exactly the amount shown on the result line.
                RunUntil(() => gold + got == IHelp.GetMainRole().GetNetProperty().GetInt("GCash", 0), "the gold");
                SettleInTheLobby();
            }
        }
    }
}
