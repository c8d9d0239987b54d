using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using ZaldaDor.DanceMode;
using ZaldaDor.Host;

namespace ZaldaDor.Tests
{
    // 跳舞: 教学 (任务 12) 按键的时刻由日志给出, 输入行 Touch 在判定时刻按下去; 判定、连击与分数的规则
    public class DanceTests : CHostDriver, IClassFixture<CServerProcess>
    {
        private int m_nLogMark = 0;

        // 等下一个键出现 ("screen: key NAME at X Y[, hold H s], judged at J s (in T s)"), 在判定时刻再晚 late 秒按下去
        private void PressNextKey(float late)
        {
            Match m = null;
            RunUntil(() =>
            {
                string[] lines = CTestEnv.s_Log.ToArray();
                for (; m_nLogMark < lines.Length && (null == m || !m.Success); ++m_nLogMark)
                {
                    m = Regex.Match(lines[m_nLogMark], @"screen: key \w+ at (\d+) (\d+)(?: and \d+ \d+)?(?:, hold ([\d.]+) s)?, judged at [\d.]+ s \(in ([\d.]+) s\)");
                }
                return null != m && m.Success;
            }, "a beat key", 40);
            float wait = float.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture) + late;
            int hold = m.Groups[3].Success ? (int)(float.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) / CHost.FRAME_TIME) + 6 : 1;
            m_Host.RunFrames((int)Math.Round(wait / CHost.FRAME_TIME) - 1);
            Assert.True(m_Host.Deliver("Touch " + m.Groups[1].Value + " " + m.Groups[2].Value + " " + hold));
        }

        private string[] JudgedSince(int mark)
        {
            string[] lines = CTestEnv.s_Log.ToArray();
            return Array.FindAll(lines[mark..], l => l.StartsWith("screen: judged "));
        }

        [Fact]
        public void NewRolePlaysTheTutorialToItsEndByTouchingAtTheKeysTimesAndEntersTheLobby()
        {
            BootToLogin();
            RegisterNewAccount();
            Type("BtnFemale OnClick", "InputName OnInput " + NewName("Tut"), "BtnSubmit OnClick");
            RunUntil(() => "Introduction" == Application.loadedLevelName, "the tutorial");
            m_Host.RunFrames(10);
            Type("BtnStart OnClick");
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
            Assert.Equal(new[] { "screen: judged PERFECT, combo 1, score 100", "screen: judged COOL, combo 2, score 160", "screen: judged HIT, combo 3, score 190" }, judged);

            // 第二页没按: 再来一遍; 按了才到下一页 (双键、跟随键、长按键)
            RunUntil(() => null != GameObject.Find("Page1"), "the second page");
            m_Host.RunFrames(40);
            Type("BtnNext OnClick");
            RunUntil(() => null != GameObject.Find("Page1"), "the second page again", 40);
            for (int page = 1; page < 4; ++page)
            {
                m_Host.RunFrames(70);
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
            DateTime settled = DateTime.Now.AddSeconds(1.5);
            RunUntil(() => DateTime.Now > settled, "the lobby to settle (its music is downloaded)");
        }

        [Fact]
        public void KeyScoreIsTheJudgementsPointsTimesTheComboRatioAndAMissEndsTheCombo()
        {
            CDanceModeManager.KeyMode = ENUM_KEY_MODE.KEY_MODE_PAOPAO;
            CBeatKeyCtrlNode ctrl = new CBeatKeyCtrlNode();
            ctrl.SetSectionCnt(1);
            ctrl.SetCurSectionIndex(0);
            // text/danceScoreRatio: x10, from combo 20 x12; x15 from combo 50 needs 3 fashion stars
            for (int i = 0; i < 20; ++i)
            {
                ctrl.PushResult(enumJudgeResult.KEY_PERFECT, false);
            }
            Assert.Equal(19 * 100 + 120, ctrl.GetScore());
            ctrl.PushResult(enumJudgeResult.KEY_COOL, false);
            ctrl.PushResult(enumJudgeResult.KEY_MISS, false);
            ctrl.PushResult(enumJudgeResult.KEY_HIT, false);
            Assert.Equal(19 * 100 + 120 + 72 + 30, ctrl.GetScore());
            Assert.Equal(1, ctrl.GetCombo());
            Assert.Equal(21, ctrl.GetComboMax());
            for (int i = 0; i < 60; ++i)
            {
                ctrl.PushResult(enumJudgeResult.KEY_PERFECT, false);
            }
            Assert.Equal(19 * 100 + 120 + 72 + 30 + 18 * 100 + 42 * 120, ctrl.GetScore());
            BeatKeyResult result = ctrl.GetBeatkeySectionResult(0);
            Assert.Equal(new[] { 80, 1, 1, 1 }, new[] { result.m_PerfectCnt, result.m_CoolCnt, result.m_NiceCnt, result.m_MissCnt });
        }

        [Fact]
        public void TheEndRankingPutsMoreSectionsWonFirstThenTheHigherAddedUpScore()
        {
            CDanceModeManager.PlayMode = ENUM_PLAY_MODE.PLAY_MODE_NORMAL;
            CDanceMode mode = CDanceModeManager.GetDanceModeIns();
            mode.Clear();
            // 三段的结果 (各人: 赢的段数至今, 这一段的分): 1 赢两段分少, 2 赢一段分多, 3 与 4 没赢, 4 的分比 3 多
            int[,] wins = { { 1, 2, 2 }, { 0, 0, 1 }, { 0, 0, 0 }, { 0, 0, 0 } };
            int[,] scores = { { 500, 500, 100 }, { 400, 400, 2000 }, { 300, 300, 300 }, { 350, 350, 350 } };
            for (int section = 0; section < 3; ++section)
            {
                for (int role = 0; role < 4; ++role)
                {
                    mode.SetData_Total(new CRoleBeatKeyData_Total { userId = 9001 + role, winCount = wins[role, section], score = scores[role, section] });
                }
            }
            mode.SortRoleResult();
            long[] order = new long[4];
            for (int i = 0; i < 4; ++i)
            {
                order[i] = mode.GetData_TotalByIndex(i).userId;
            }
            Assert.Equal(new long[] { 9001, 9002, 9004, 9003 }, order);
            Assert.Equal(2800, mode.GetData_TotalByUserID(9002).score);
            mode.Clear();
        }
    }
}
