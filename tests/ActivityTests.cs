/*
 * Drives one client through the lobby's reward features and checks that each award arrives once
 * and is refused when asked for early or a second time. Each test makes a new role, records two
 * baselines, the count of item 10001 and the main role's gold, and then clicks through pages with
 * input lines. RunUntil polls until the expected rise in either baseline appears. Refusals are
 * checked through the hint line the client logs. Each test ends with extra frames and asserts that
 * the totals did not move after the refused requests.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using ZaldaDor.Logic;

namespace ZaldaDor.Tests
{
    // 活动、签到、在线与等级奖励、礼品码, 任务与活跃度: 新角色 (1000 金) 用 README 的输入行;
    // 同一进程里先前角色的道具还在客户端的道具池里, 所以数的是变化
    public class ActivityTests : CHostDriver, IClassFixture<CServerProcess>
    {
        /// <summary>
        /// Reads the main role's GCash property, with 0 given as the fallback value.
        /// </summary>
        private static int Gold()
        {
            return IHelp.GetMainRole().GetNetProperty().GetInt("GCash", 0);
        }

        private static int Amount(int configId)
        {
            return CPropManager.GetInstance().GetPropAmount(configId);
        }

        /// <summary>
        /// Counts only exact matches of the logged hint line, so a hint with other text on the same
        /// line is not counted.
        /// </summary>
        private static int Hints(string text)
        {
            return CTestEnv.s_Log.Count(line => line == "screen: hint " + text);
        }

        // 做一件事, 等它带来的提示
        private void ExpectHint(string text, System.Action action)
        {
            // Comparing against a count taken first lets one hint text be expected more than once
            // in a test. For example, the already-taken hint is expected for the sign-in and again
            // for the level award.
            int before = Hints(text);
            action();
            RunUntil(() => before < Hints(text), "the hint " + text);
        }

        private void OpenPage(string line, string page)
        {
            Type(line);
            // A page counts as open only when its window exists under the 2D camera and delayed
            // binding reports ready. The next typed line is sent only after both hold.
            RunUntil(() => null != GameObject.Find("UI Root (2D)/Camera/" + page) && CDelayBindWndCtrl.GetInstance().IsReady(), page);
        }

        [Fact]
        public void SignInOnlineAndLevelAwardsAreTakenOnceEachAndNotBeforeTheirTime()
        {
            // In the default load context this reruns the whole test in a fresh copy and returns
            // true. The body below runs only inside that copy.
            if (InFreshClient()) return;
            NewRoleInLobby(NewName("Si"));
            // These are baselines, not absolute values. The sign-in must leave cards at cards + 1
            // and the first online award at cards + 2.
            int cards = Amount(10001), gold = Gold();
            // Opening the sign-in page is the only action before the card count is awaited, so the
            // sign-in award is expected without any click.
            OpenPage("Camera OnClkToSignIn", "Wnd_SignIn");
            RunUntil(() => cards + 1 == Amount(10001), "the sign-in's award");
            // A second request sent straight through the manager, not through the page, must still
            // produce the already-taken hint.
            ExpectHint("This award has already been taken.", () => CActivityManager.GetInstance().AcceptAward(enumActivity.Activity_SignIn_new));
            Type("BtnSignInClose OnClick");

            OpenPage("Camera OnClkOnlineReward", "Wnd_OnlineAward");
            RunUntil(() => null != GameObject.Find("Award0/BtnAccept"), "the online awards");
            Type("Award0/BtnAccept OnClick");
            RunUntil(() => cards + 2 == Amount(10001), "the first online award");
            // 没到时间的奖励: 按钮关着, 点不到; 服务器也不给
            Assert.False(m_Host.Deliver("Award1/BtnAccept OnClick"));
            // Award index 1 pairs with the Award1 button. The same award requested directly must
            // be refused as not yet due.
            ExpectHint("This award can't be taken yet.", () => CActivityManager.GetInstance().AcceptAward(enumActivity.Activity_OnlineAward, 1));
            Type("BtnOnlineClose OnClick");

            OpenPage("Camera OnClkToActivity", "Wnd_Activity");
            RunUntil(() => null != GameObject.Find("ActivityList/Controler/item1"), "the activity list");
            Type("ActivityList/Controler/item1 OnActive");
            RunUntil(() => null != GameObject.Find("Level0/BtnAccept"), "the level awards");
            // A new role is offered only the first level award; the Level1 button must not exist
            // at all.
            Assert.Null(GameObject.Find("Level1/BtnAccept"));
            Type("Level0/BtnAccept OnClick");
            // The Level0 button is the level 1 award, worth 300 gold. The direct requests below
            // address it as index 1, and index 5 as a level not yet reached.
            RunUntil(() => gold + 300 == Gold(), "the level 1 award");
            ExpectHint("This award has already been taken.", () => CActivityManager.GetInstance().AcceptAward(enumActivity.Activity_LevelAward, 1));
            ExpectHint("This award can't be taken yet.", () => CActivityManager.GetInstance().AcceptAward(enumActivity.Activity_LevelAward, 5));
            // Thirty more frames give any wrongly granted award time to arrive before the totals
            // are compared with gold + 300 and cards + 2.
            m_Host.RunFrames(30);
            Assert.Equal(gold + 300, Gold());
            Assert.Equal(cards + 2, Amount(10001));
        }

        [Fact]
        public void GiftCodeGivesItsGiftOnceAndAWrongCodeOrAnEndedActivityIsRefused()
        {
            if (InFreshClient()) return;
            NewRoleInLobby(NewName("Gc"));
            int cards = Amount(10001), gold = Gold();
            OpenPage("Camera OnClkToActivity", "Wnd_Activity");
            RunUntil(() => null != GameObject.Find("InputGiftCode"), "the gift code page");
            // The code is typed into the input first, and the exchange button reads it from there.
            // The gift list then offers BtnGiftAccept.
            Type("InputGiftCode OnInput WELCOME", "BtnGiftExchange OnClick");
            RunUntil(() => null != GameObject.Find("BtnGiftAccept"), "the gift list");
            Type("BtnGiftAccept OnClick");
            // WELCOME must give 500 gold and 3 cards, and both rises must be seen in the same
            // check.
            RunUntil(() => gold + 500 == Gold() && cards + 3 == Amount(10001), "the gift");
            Type("BtnGiftListClose OnClick");

            // The input still holds WELCOME, so clicking exchange again reuses that code, and the
            // click must be refused as already used.
            ExpectHint("This gift code has already been used.", () => Type("BtnGiftExchange OnClick"));
            ExpectHint("This gift code is not valid.", () => Type("InputGiftCode OnInput NOPE", "BtnGiftExchange OnClick"));
            ExpectHint("This activity is not on now.", () => CActivityManager.GetInstance().AcceptAward(enumActivity.Activity_New_Year_Eve));
            CActivityManager.GetInstance().AcceptAward(enumActivity.Activity_GiftExchange, "NOPE");       // 不经页面直接要, 也不给
            // Asking for WELCOME again directly must also give nothing. The asserts after 60
            // frames expect the totals from the single gift.
            CActivityManager.GetInstance().AcceptAward(enumActivity.Activity_GiftExchange, "WELCOME");
            m_Host.RunFrames(60);
            Assert.Equal(gold + 500, Gold());
            Assert.Equal(cards + 3, Amount(10001));
        }

        [Fact]
        public void DailyTaskIsDoneByAWishClaimedOnceAndItsVitalityBoxOpenedOnce()
        {
            if (InFreshClient()) return;
            NewRoleInLobby(NewName("Ta"));
            int cards = Amount(10001), gold = Gold();
            Type("Camera OnClkToWish");
            // The gold wish is clicked only once its price label reads Free, so the later gold
            // checks count only rewards.
            RunUntil(() => null != GameObject.Find("GoldDraw/FPrice") && "Free" == GameObject.Find("GoldDraw/FPrice").GetComponent<UILabel>().text, "the fountain");
            Type("BtnGoldOnce OnClick");
            CTaskItem task = null;
            // task is assigned inside the predicate, so after the wait it holds daily task 101 for
            // the award checks below.
            RunUntil(() => null != (task = CTaskManager.GetInstance().FindTaskItem(enumTaskType.enumTaskType_Daily, 101)) && task.IfDone(), "the wish's daily task");
            // The same single wish must also leave weekly task 201 at a pass value of 2.
            Assert.Equal(2, CTaskManager.GetInstance().FindTaskItem(enumTaskType.enumTaskType_Weekly, 201).GetPassValue());

            OpenPage("Camera OnClkToTask", "Wnd_Task");
            Type("BtnTaskDaily OnClick");
            // Once the list shows the done task, item0's step label reads 1/1, while item1 must
            // still read 0/1.
            RunUntil(() => "1/1" == GameObject.Find("OtherList/Controler/item0/Step").GetComponent<UILabel>().text, "the daily tasks");
            Assert.Equal("0/1", GameObject.Find("OtherList/Controler/item1/Step").GetComponent<UILabel>().text);
            Type("OtherList/Controler/item0/BtnGetAward OnClick");
            RunUntil(() => gold + 50 == Gold() && task.IfGetAward(), "the task's award");
            Assert.True(task.DoGetAward());     // 领过了: 按钮没了, 再要一次服务器也不给
            // The one task's 20 vitality opens the first box (state 1) but not the second (state
            // 0). The wait also requires that daily data is no longer pending.
            RunUntil(() => 20 == CTaskManager.GetInstance().CurDailyActiveValue && !CTaskManager.GetInstance().IsWaitingDailyData, "the vitality");
            Assert.Equal(gold + 50, Gold());
            Assert.Equal(1, CTaskManager.GetInstance().GetDailyAwardConfig(0).AwardState);
            Assert.Equal(0, CTaskManager.GetInstance().GetDailyAwardConfig(1).AwardState);

            // BtnBox0 must raise gold to gold + 150, which is 100 on top of the task's 50, plus
            // one card. Asking AcceptDailyAward(1) afterwards gives the already-opened hint, so
            // index 1 names this box; box 2 lacks vitality.
            Type("BtnBox0 OnClick");
            RunUntil(() => gold + 150 == Gold() && cards + 1 == Amount(10001), "the box's gift");
            ExpectHint("Not enough vitality for this box yet.", () => CTaskManager.GetInstance().AcceptDailyAward(2));
            ExpectHint("This box is already opened today.", () => CTaskManager.GetInstance().AcceptDailyAward(1));
            Assert.Equal(gold + 150, Gold());
        }
    }
}
