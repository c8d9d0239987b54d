using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using ZaldaDor.Host;
using ZaldaDor.Logic;

namespace ZaldaDor.Tests
{
    // PVE: 关卡对着 NPC 跳, 舞由客户端的本地服务器模拟器应答; 星、奖励、体力与扫荡由服务器替身记下
    public class PveTests : CHostDriver, IClassFixture<CPveStateServer>
    {
        /// <summary>
        /// Group 1 and group 2 are the two numbers after "at", which are sent back in the touch.
        /// Group 3 is the time left in seconds, which sets the frame for the touch.
        /// </summary>
        private static readonly Regex s_Key = new Regex(@"screen: key \w+ at (\d+) (\d+), judged at [\d.]+ s \(in ([\d.]+) s\)");

        /// <summary>
        /// Reads an integer property of the main role, giving 0 when the property is absent.
        /// </summary>
        protected int Prop(string name)
        {
            return IHelp.GetMainRole().GetNetProperty().GetInt(name, 0);
        }

        // 新角色买 30 体力, 打开 PVE 页 (玩法页的单人模式)
        protected void NewRoleOnThePvePage(string name, bool buyEnergy)
        {
            NewRoleInLobby(name);
            if (buyEnergy)
            {
                Type("Camera ShowEnergyValueWnd", "btnOK OnClick");
                RunUntil(() => 30 == Prop("Tili"), "the energy bought");
            }
            Type("Camera OnClkBeginGame", "BtnStartPVE OnClick");
            RunUntil(() => CTestEnv.LogContains("screen: chapter1: "), "the PVE page");
        }

        // 跳这一关直到成绩: 前 touches 个键在判定时刻按下, 其余的不按; 返回成绩那一行
        protected string DanceStage(int touches)
        {
            // Starting at the log's current length counts only lines logged after the call. mark
            // lives outside the lambda, so each line is scanned once across polls.
            int mark = CTestEnv.s_Log.Count;
            string result = null;
            List<KeyValuePair<int, string>> due = new List<KeyValuePair<int, string>>();
            RunUntil(() =>
            {
                string[] lines = CTestEnv.s_Log.ToArray();
                for (; mark < lines.Length && null == result; ++mark)
                {
                    Match m = s_Key.Match(lines[mark]);
                    // The comparison happens before the decrement, so only the first touches keys
                    // get a touch and the rest count as misses. For example, DanceStage(12) over
                    // 18 keys gives 12 touches and 6 misses.
                    if (m.Success && 0 < touches--)
                    {
                        // Converts the time left into frames and subtracts one. A key 10 frame
                        // times away is due 9 frames from now.
                        int frames = (int)Math.Round(float.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) / CHost.FRAME_TIME) - 1;
                        due.Add(new KeyValuePair<int, string>(m_Host.GetFrameCount() + frames, "Touch " + m.Groups[1].Value + " " + m.Groups[2].Value));
                    }
                    // A result line sets result and ends the loop; every other line resets it to
                    // null.
                    result = lines[mark].StartsWith("screen: PVE result") ? lines[mark] : null;
                }
                // Every touch whose frame has come is delivered and must be accepted. Removing
                // them afterwards stops a second delivery.
                due.FindAll(d => d.Key <= m_Host.GetFrameCount()).ForEach(d => Assert.True(m_Host.Deliver(d.Value)));
                due.RemoveAll(d => d.Key <= m_Host.GetFrameCount());
                return null != result;
            }, "the PVE result", 150);
            return result;
        }

        protected void BackToThePvePage()
        {
            int mark = CTestEnv.s_Log.Count;
            Type("BtnReturnPVE OnClick");
            // Slicing from the mark ignores the chapter line logged before the click.
            RunUntil(() => Array.Exists(CTestEnv.s_Log.ToArray()[mark..], l => l.StartsWith("screen: chapter1: ")), "the PVE page again", 30);
        }

        protected string LastLine(string start)
        {
            // Gives the newest matching line, or null when none exists.
            return Array.FindLast(CTestEnv.s_Log.ToArray(), l => l.StartsWith(start));
        }

        // 存档里的账号登录, 打开 PVE 页 (玩法页的单人模式)
        protected void LoginToThePvePage(string account)
        {
            BootToLogin();
            Type("BtnLoginManager OnClick", "InputAccount OnInput " + account, "InputSecret OnInput pw", "BtnLoginAcc OnClick");
            RunUntil(() => "Personal" == Application.loadedLevelName, "the lobby");
            m_Host.RunFrames(30);
            int mark = CTestEnv.s_Log.Count;
            Type("Camera OnClkBeginGame", "BtnStartPVE OnClick");
            RunUntil(() => Array.Exists(CTestEnv.s_Log.ToArray()[mark..], l => l.StartsWith("screen: chapter1: ")), "the PVE page");
        }

        [Fact]
        public void ARoleDancesAStageAgainstItsNpcToItsStarsAndAwardTheChapterShowsThemAndTheStageIsSwept()
        {
            if (InFreshClient()) return;
            LoginToThePvePage("pvevip");
            Assert.Equal("screen: chapter1: 1 open ---, 2 locked, 3 locked", LastLine("screen: chapter1: "));
            RunUntil(() => CTestEnv.LogContains("screen: WndPveStory: Lily: New here?"), "the story");
            Type("BtnStoryContinue OnClick", "chapter1/1 OnClick");
            Assert.StartsWith("screen: StageInfo: Morning Step | Local Band | 120 | 0 | Easy | Fewer than 10 misses", LastLine("screen: StageInfo: "));
            int gold = Prop("GCash");
            Type("BtnStart OnClick");
            RunUntil(() => "stage" == Application.loadedLevelName, "the stage", 30);

            // 每个键都按: 18 个 perfect, 总分的九成以上, 三星; 关卡的奖励与材料, 扣 6 体力
            Assert.Equal("screen: PVE result 1-1 passed, stars 3, score 1,800 (perfect 18, cool 0, hit 0, miss 0), energy 6, awards 1 x100 4 x20 80001 x1"
                + " (BtnReturnPVE, BtnReturnLobby, BtnPlayAgain OnClick)", DanceStage(18));
            Assert.Matches(@"screen: PVE sections: Vera 1800 \(1 won\), Lily \d+ \(0 won\)", LastLine("screen: PVE sections: "));
            // The award adds 100 gold and 20 exp, the stage takes 6 of the 100 energy to leave 94,
            // and one of prop 80001 arrives.
            RunUntil(() => gold + 100 == Prop("GCash") && 20 == Prop("Exp") && 94 == Prop("Tili") && 1 == CPropManager.GetInstance().GetPropAmount(80001), "the award");

            // 回到 PVE 页: 第一关三星, 第二关开放, 故事往下走; 三星的关扫荡一次: 一张扫荡卡与 6 体力换关卡的奖励
            BackToThePvePage();
            Assert.Equal("screen: chapter1: 1 open ***, 2 open ---, 3 locked", LastLine("screen: chapter1: "));
            RunUntil(() => CTestEnv.LogContains("screen: WndPveStory: Lily: Not bad!"), "the next story");
            Type("BtnStoryContinue OnClick", "chapter1/1 OnClick", "BtnSweep OnClick", "BtnSweepOne OnClick");
            // The sweep uses one of the two cards, leaving 1. It takes energy from 94 to 88 and
            // repeats the award, so gold is up 200 and exp is 40.
            RunUntil(() => 1 == CPropManager.GetInstance().GetPropAmount(10005) && 88 == Prop("Tili") && gold + 200 == Prop("GCash") && 40 == Prop("Exp"), "the sweep");
        }

        [Fact]
        public void StarsFollowTheStagesScoreRatesAndAFailedStageGivesNoneButTakesTheEnergy()
        {
            if (InFreshClient()) return;
            NewRoleOnThePvePage(NewName("Pvs"), true);
            Type("chapter1/1 OnClick", "BtnStart OnClick");
            RunUntil(() => "stage" == Application.loadedLevelName, "the stage", 30);

            // 1-1: 三成、六成、九成的总分 (1800) 为一、二、三星; 按 12 个键: 1200 分, 两星
            Assert.StartsWith("screen: PVE result 1-1 passed, stars 2, score 1,200 (perfect 12, cool 0, hit 0, miss 6), energy 6, awards 1 x100", DanceStage(12));
            // The 30 bought energy minus 6 leaves 24.
            RunUntil(() => 24 == Prop("Tili"), "the energy taken");

            // 再来一次: 十个 miss, 过关条件 "少于 10 个 miss" 不满足: 失败, 没有星与奖励, 体力照扣; 最好的两星留着
            Type("BtnPlayAgain OnClick");
            // 10 misses is not fewer than 10, so the stage fails with no award, and energy still
            // falls from 24 to 18.
            Assert.StartsWith("screen: PVE result 1-1 failed, stars 0, score 800 (perfect 8, cool 0, hit 0, miss 10), energy 6, awards none", DanceStage(8));
            RunUntil(() => 18 == Prop("Tili"), "the energy taken again");
            BackToThePvePage();
            // The failed attempt does not lower the best record, so stage 1 keeps two stars.
            Assert.Equal("screen: chapter1: 1 open **-, 2 open ---, 3 locked", LastLine("screen: chapter1: "));
        }

        [Fact]
        public void TooLittleEnergyOrALockedStageIsRefusedByTheClientAndTheServer()
        {
            if (InFreshClient()) return;
            NewRoleOnThePvePage(NewName("Pvr"), false);
            Type("BtnStoryContinue OnClick", "chapter1/1 OnClick", "BtnStart OnClick");
            RunUntil(() => CTestEnv.LogContains("screen: message box [Notice] Too little energy. Buy energy?"), "the refusal");

            // 服务器也查: 体力不够, 关卡没开放 -> 不开始; 都满足才开始
            int begun = 0;
            // Ids 11 and 12 are the keys the saved state uses for stages 1-1 and 1-2. Here the new
            // role has no energy, so the server must not call back.
            CPveManager.GetInstance().RequestCheckEnergyState(11, () => ++begun);
            m_Host.RunFrames(30);
            Type("BtnMsgCancel OnClick", "Camera ShowEnergyValueWnd", "btnOK OnClick");
            RunUntil(() => 30 == Prop("Tili"), "the energy bought");
            // There is energy now but stage 12 is still locked for this role, so again there is no
            // callback. The request for 11 that follows meets both conditions.
            CPveManager.GetInstance().RequestCheckEnergyState(12, () => ++begun);
            m_Host.RunFrames(30);
            Assert.Equal(0, begun);
            CPveManager.GetInstance().RequestCheckEnergyState(11, () => ++begun);
            RunUntil(() => 1 == begun, "the start");
        }

        [Fact]
        public void OnlyAVipSweepsAThreeStarStageWithACardForEachTime()
        {
            if (InFreshClient()) return;
            NewRoleOnThePvePage(NewName("Pvw"), false);
            Type("BtnStoryContinue OnClick", "chapter1/1 OnClick", "BtnSweep OnClick");
            RunUntil(() => CTestEnv.LogContains("screen: hint Sweeping is for VIPs."), "the sweep refused to a new role");

            // VIP 1, 一张扫荡卡, 1-1 三星, 1-2 两星: 两星的关不扫荡, 五次要五张卡 (客户端与服务器都查)
            LoginToThePvePage("pvesweep");
            Assert.Equal("screen: chapter1: 1 open ***, 2 open **-, 3 open --- (NPC)", LastLine("screen: chapter1: "));
            Type("chapter1/2 OnClick", "BtnSweep OnClick");
            RunUntil(() => CTestEnv.LogContains("screen: hint Only a stage passed with three stars can be swept."), "the stars refused");
            Type("BtnPveReturn OnClick", "chapter1/1 OnClick", "BtnSweep OnClick", "BtnSweepFive OnClick");
            RunUntil(() => CTestEnv.LogContains("screen: hint Too few sweep cards."), "the cards refused");
            // These direct requests skip the client's checks, so only the server refuses them.
            // Stage 12 has two stars, and five sweeps of 11 need five cards against one. The card
            // count staying at 1 and energy at 100 shows that nothing was spent.
            PveSweepManager.GetInstance().RequestSweep(12, 1);
            PveSweepManager.GetInstance().RequestSweep(11, 5);
            m_Host.RunFrames(30);
            Assert.Equal(1, CPropManager.GetInstance().GetPropAmount(10005));
            Assert.Equal(100, Prop("Tili"));
        }
    }

    // 服务器替身从一份存档开始: 两个 VIP 1 的角色, 100 体力; pvevip 两张扫荡卡, 没过关; pvesweep 一张, 1-1 三星, 1-2 两星
    public class CPveStateServer : CServerProcess
    {
        public CPveStateServer() : base(new[] { "--data", WriteState() })
        {
        }

        /// <summary>
        /// extra is spliced in after Props as further role fields, such as Items or PveStages.
        /// </summary>
        static string Role(long id, string name, string extra)
        {
            return "{ \"UserId\": " + id + ", \"Props\": { \"Name\": \"" + name + "\", \"Sex\": \"1\", \"Model\": \"1\", \"Level\": \"1\", \"Tili\": \"100\", \"MaxTili\": \"100\", \"Vip\": \"1\", "
                + "\"GCash\": \"1000\", \"DCash\": \"100\", \"Fashion\": \"0\", \"mbship_lv\": \"0\", \"Title\": \"0\", \"HeadPhoto\": \"0\", \"IsRecharge\": \"0\" }, " + extra + " }";
        }

        private static string WriteState()
        {
            string dir = Path.Combine(Path.GetTempPath(), "zaldador-server-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // NextItemId 3 follows the item ids 1 and 2 used below. In PveStages the first number
            // of each pair matches the star counts in the class comment.
            File.WriteAllText(Path.Combine(dir, "state.json"), "{ \"Accounts\": [ { \"Name\": \"pvevip\", \"Secret\": \"pw\", \"UserId\": 20001, \"Activated\": true }, "
                + "{ \"Name\": \"pvesweep\", \"Secret\": \"pw\", \"UserId\": 20002, \"Activated\": true } ], \"NextItemId\": 3, \"Roles\": [ "
                + Role(20001, "Vera", "\"Items\": [ { \"ConfigId\": 10005, \"ItemId\": 1, \"Count\": 2, \"Valid\": 999 } ]") + ", "
                + Role(20002, "Sue", "\"Items\": [ { \"ConfigId\": 10005, \"ItemId\": 2, \"Count\": 1, \"Valid\": 999 } ], \"PveStages\": { \"11\": [3, 1800], \"12\": [2, 1500] }") + " ] }");
            return dir;
        }
    }
}
