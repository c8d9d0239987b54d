/*
 * Each test makes a new role in the lobby, then plays through the client UI. Type sends "object
 * message" inputs, and RunUntil waits until a condition holds; its second argument names what is
 * awaited. Results are read back from the client's prop and item managers and from the main role's
 * net properties, and compared with counts taken before the action. The three tests cover a
 * first-wish achievement claimed once and shown in the museum, wheel spins whose price rises until
 * the money runs out, and the workshop composing clothes from fountain fragments and decomposing
 * them back.
 */
using System;
using UnityEngine;
using Xunit;
using ZaldaDor.Logic;

namespace ZaldaDor.Tests
{
    // 成就与成就馆、转盘与许愿池、碎片工坊: 新角色 (1000 金 100 钻) 用 README 的输入行;
    // 同一进程里先前角色的道具还在客户端的道具池里, 所以数的是变化
    public class AchievementTests : CHostDriver, IClassFixture<CServerProcess>
    {
        private static int Prop(string name)
        {
            // 0 is passed to GetInt as the fallback for a property the role lacks.
            return IHelp.GetMainRole().GetNetProperty().GetInt(name, 0);
        }

        private static int Amount(int configId)
        {
            return CPropManager.GetInstance().GetPropAmount(configId);
        }

        private static int Clothes(int configId)
        {
            // This counts the matching item entries across all clothing, not a stacked amount.
            return CItemManager.GetInstance().GetItems(enumShopClothingType.EquipAll).FindAll(x => x.configID == configId).Count;
        }

        // 许愿池打开且有了免费次数
        private void OpenFountain()
        {
            Type("Camera OnClkToWish");
            // The first Find only guards against null, so the label is looked up again to read its
            // text.
            RunUntil(() => null != GameObject.Find("GoldDraw/FPrice") && "Free" == GameObject.Find("GoldDraw/FPrice").GetComponent<UILabel>().text, "the fountain");
        }

        private void Confirm()
        {
            // This must follow an action that opens WndMsgBox, because the OK click is only typed
            // once the box exists.
            RunUntil(() => null != GameObject.Find("WndMsgBox"), "the confirm");
            Type("BtnMsgOK OnClick");
        }

        [Fact]
        public void FirstWishIsReachedByAWishClaimedOnceAndShownInTheMuseum()
        {
            // When InFreshClient() is true, the test returns at once and checks nothing.
            if (InFreshClient()) return;
            NewRoleInLobby(NewName("Wi"));
            int fragments = Amount(80001), cards = Amount(10001);
            OpenFountain();
            Type("BtnGoldOnce OnClick");
            RunUntil(() => fragments + 1 == Amount(80001), "the wish");
            // Gold stays at 1000 because OpenFountain waited for the Free price.
            Assert.Equal(1000, Prop("GCash"));

            Type("Camera OnClkToAchievement");
            RunUntil(() => null != CAchievementMgr.GetInstance().GetActiveDetail() && 1 == CAchievementMgr.GetInstance().GetActiveDetail().achID, "the first wish's detail");
            Assert.True(CAchievementMgr.GetInstance().GetActiveDetail().IsComp());
            Type("BtnAchDraw OnClick");
            RunUntil(() => cards + 2 == Amount(10001), "the award");
            // 领过了: 领奖按钮收起, 点不到; 服务器也不发第二次
            RunUntil(() => null == GameObject.Find("BtnAchDraw"), "the claim button hidden");
            // Deliver must report false, since the button object no longer exists.
            Assert.False(m_Host.Deliver("BtnAchDraw OnClick"));
            // This calls the claim directly, skipping the hidden button; after 60 frames the count
            // must still be cards + 2.
            CAchievementMgr.GetInstance().OnDrawAward();
            m_Host.RunFrames(60);
            Assert.Equal(cards + 2, Amount(10001));
            Assert.True(CAchievementMgr.GetInstance().GetActiveDetail().IsGetAward());

            Type("BtnAchMuseum OnClick");
            RunUntil(() => null != GameObject.Find("Wnd_AchievementMuseum/Growth0/Texture"), "the museum");
            Assert.Equal(1, CAchievementMuseumMgr.GetInstance().GetAchID(1, 0));
            // Only the first growth slot shows a texture, holding achievement 1.
            Assert.Null(GameObject.Find("Wnd_AchievementMuseum/Growth1/Texture"));
        }

        [Fact]
        public void WheelSpinIsPaidAndItsAwardAcceptedAndTooLittleMoneySpinsNothing()
        {
            if (InFreshClient()) return;
            NewRoleInLobby(NewName("Lo"));
            CLottery lottery = CLottery.GetInstance();
            Type("Camera OnClkToLottery");
            RunUntil(() => lottery.IsAwardDataReady() && CLottery.enumLotteryState.enumLotteryState_Waiting == lottery.GetLotteryState(), "the wheel");
            Type("BtnRoll OnClick");
            Confirm();
            // The first spin costs 100 gold, so 1000 becomes 900.
            RunUntil(() => 900 == Prop("GCash"), "the payment");
            RunUntil(() => CLottery.enumLotteryState.enumLotteryState_Waiting == lottery.GetLotteryState(), "the wheel's stop");
            Assert.Equal(1, lottery.GetCurrentLotteryCount());
            // The award is read at the dice index minus one, and it must be the item the wheel
            // reports as won.
            CLottery.stAwardInfo won = lottery.GetAwardInfo(lottery.GetCurDiceIndex() - 1);
            Assert.Equal(won._goodsId, lottery.GetAwardID());
            int before = Amount(won._goodsId);
            Type("BtnLotteryAccept OnClick");
            RunUntil(() => before + won._count == Amount(won._goodsId), "the award");
            // Clicking accept a second time must change nothing over 30 frames.
            Type("BtnLotteryAccept OnClick");
            m_Host.RunFrames(30);
            Assert.Equal(before + won._count, Amount(won._goodsId));

            // 每次更贵: 200, 300 金; 第四次金币正好 400, 不多于花费, 如客户端所问付 40 钻; 第五次 50 钻; 第六次 (600 金或 60 钻) 什么也不转
            for (int i = 0; i < 5; ++i)
            {
                // These five raw requests are spins 2 to 6 and skip the confirm box. Gold goes 900
                // → 700 → 400, diamonds go 100 → 60 → 10, and the sixth spin finds only 400 gold
                // and 10 diamonds.
                CDataArray spin = new CDataArray();
                spin.Push((int)ZaldaDor.Net.CustomClient.CustomClient_BEGEN_LOTTERY);
                spin.Flush();
            }
            RunUntil(() => 400 == Prop("GCash") && 10 == Prop("DCash"), "the four paid spins");
            m_Host.RunFrames(60);
            Assert.Equal(10, Prop("DCash"));
            // The count is five: the first spin and four paid ones.
            Assert.Equal(5, lottery.GetCurrentLotteryCount());
        }

        [Fact]
        public void WorkshopComposesTheFountainsFragmentsAndDecomposesTheClothesBackAndTooFewFragmentsComposeNothing()
        {
            if (InFreshClient()) return;
            NewRoleInLobby(NewName("Ws"));
            int silk = Amount(80001), lace = Amount(80002), prints = Amount(90001), hair = Clothes(10200101);
            OpenFountain();
            // The single wish is free, so the ten-wish took 900 of the 1000 gold, leaving 100.
            Type("BtnGoldOnce OnClick", "BtnGoldTen OnClick");
            Confirm();
            RunUntil(() => silk + 3 == Amount(80001) && lace + 2 == Amount(80002) && prints + 2 == Amount(90001), "the wishes");
            Assert.Equal(100, Prop("GCash"));

            Type("Camera OnClkToWorkShop");
            RunUntil(() => null != GameObject.Find("BlueprintList/Controler/item0"), "the blueprints");
            // The blueprint row has to be made active before the compose button acts on it.
            Type("BlueprintList/Controler/item0 OnActive", "btnCompose OnClick");
            RunUntil(() => hair + 1 == Clothes(10200101), "the spiky hair");
            // Composing takes 3 silk, 2 lace, one blueprint and 50 gold, so 100 becomes 50.
            RunUntil(() => silk == Amount(80001) && lace == Amount(80002) && prints + 1 == Amount(90001) && 50 == Prop("GCash"), "the fragments, blueprint and fee taken");
            RunUntil(() => "X " + (prints + 1) == GameObject.Find("BlueprintList/Controler/item0/Count").GetComponent<UILabel>().text, "the blueprint's count shown again");

            Type("BlueprintList/Controler/item0 OnActive", "btnCompose OnClick");
            // Silk and lace are back at their baseline, so a second compose is refused and nothing
            // changes.
            RunUntil(() => CTestEnv.LogContains("screen: hint Too few fragments or blueprints."), "the refusal");
            Assert.Equal(hair + 1, Clothes(10200101));
            Assert.Equal(prints + 1, Amount(90001));
            Assert.Equal(50, Prop("GCash"));

            Type("btnTabDecompose OnClick");
            string row = null;
            RunUntil(() =>
            {
                // RunUntil re-runs this search each time it checks; it scans up to 20 rows and
                // stops at the first whose Name label reads "Spiky hair".
                for (int i = 0; null == row && i < 20; ++i)
                {
                    GameObject name = GameObject.Find("EquipList/Controler/item" + i + "/Name");
                    row = null != name && "Spiky hair" == name.GetComponent<UILabel>().text ? "EquipList/Controler/item" + i : null;
                }
                return null != row;
            }, "the hair in the list");
            Type(row + " OnActive", "btnDecompose OnClick");
            Confirm();
            // Decomposing returns the 3 silk and 2 lace but not the blueprint.
            RunUntil(() => hair == Clothes(10200101) && silk + 3 == Amount(80001) && lace + 2 == Amount(80002), "the fragments back");
        }
    }
}
