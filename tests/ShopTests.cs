/*
 * Covers buying and using goods: the shop list, the cart and quick buy, renewals and props in the
 * package, the room's shop, gifts to a second player, and a server started from saved state. Most
 * tests make a fresh role in the lobby, select goods through PickGoods and confirm in the balance
 * box. They then wait for GCash, DCash, Equip and item values to reach amounts computed from the
 * starting money. CShopStateServer writes a state.json holding an expired blouse and a group buy
 * already joined by two, and ShopStateTests logs into it by account.
 */
using System;
using UnityEngine;
using Xunit;
using ZaldaDor.Logic;

namespace ZaldaDor.Tests
{
    // 商城、背包与道具、送礼: 新角色 (女, 1000 金 100 钻) 用 README 的输入行
    public class ShopTests : CHostDriver, IClassFixture<CServerProcess>
    {
        private static int Prop(string name)
        {
            return IHelp.GetMainRole().GetNetProperty().GetInt(name, 0);
        }

        private static string Text(string path)
        {
            GameObject obj = GameObject.Find(path);
            return null == obj ? null : obj.GetComponent<UILabel>().text;
        }

        // 商城第 row 行第 n 件: 点它 (试穿), 再点它的购物车按钮 (购物车 + 结账框)
        private void PickGoods(int row, int n)
        {
            // Rows and columns map to itemR/ObjN, so PickGoods(1, 2) selects item1/Obj2; waiting
            // for its UIRoot keeps the clicks from arriving before the list is filled.
            string item = "item" + row + "/Obj" + n;
            RunUntil(() => null != GameObject.Find("ShopList/Controler/" + item + "/UIRoot"), "the goods " + item);
            Type("ShopList/Controler/" + item + " OnItemClickedProc", item + "/ActiveRoot/BtnShopCart OnClick");
        }

        // 背包里名为 name 的物品 ("itemR/ObjN"); 同一进程里先前角色的道具也还在客户端的道具池里
        private static string FindPkgItem(string name)
        {
            // Scans four rows of three slots in order and returns the first slot whose name label
            // matches, or null when none does or the package has not been drawn yet.
            for (int row = 0; row < 4; ++row)
            {
                for (int n = 0; n < 3; ++n)
                {
                    if (name == Text("PkgList/Controler/item" + row + "/Obj" + n + "/UIRoot/Name"))
                    {
                        return "item" + row + "/Obj" + n;
                    }
                }
            }
            return null;
        }

        private void OpenShop()
        {
            NewRoleInLobby(NewName("Ann"));
            Type("Camera OnClkToShop");
        }

        [Fact]
        public void BoughtClothesAreTriedOnPaidWornAndShownInThePackage()
        {
            if (InFreshClient()) return;
            OpenShop();
            PickGoods(0, 0);    // Long curls, 300 gold, for ever
            // Clicking the goods tries them on at once: the hair model changes before anything is
            // paid.
            Assert.Equal(101, IHelp.GetMainRole().GetModelItem((int)ZaldaDor.Framework.Scene.enumModelCategory.CategoryHair).GetSubModelItemIndex());
            Type("BtnBalanceOK OnClick");
            // Confirming pays 300 gold: 1000 - 300 = 700.
            RunUntil(() => 700 == Prop("GCash"), "the payment");
            RunUntil(() => 20200101 == Prop("Equip_2") && 20 == Prop("Fashion"), "the curls worn");
            Type("Camera OnClkToMyPackage");
            RunUntil(() => "Long curls" == Text("PkgList/Controler/item0/Obj0/UIRoot/Name"), "the curls in the package");
            Assert.Equal("For ever", Text("PkgList/Controler/item0/Obj0/UIRoot/DayLeft"));
            // An equipState of 1 marks the bought curls as worn in the client's item manager.
            Assert.Equal(1, CItemManager.GetInstance().GetItemByID(20200101).equipState);
        }

        [Fact]
        public void RoleInAWaitingRoomBuysInTheRoomShopSeesItInTheRoomPackageAndClosesThemBackToTheRoom()
        {
            if (InFreshClient()) return;
            NewRoleInLobby(NewName("Ann"));
            Type("Camera OnClkToCreateRoom");
            RunUntil(() => null != GameObject.Find("BtnCreateRoom"), "the dance hall");
            Type("BtnCreateRoom OnClick", "InputNewRoomName OnInput Ann room", "BtnCreateOK OnClick");
            RunUntil(() => "waitingRoom" == Application.loadedLevelName, "the waiting room", 30);
            m_Host.RunFrames(30);
            Type("BtnShop OnClick");
            // BusyState is 1 while the room's shop is open and goes back to 0 once the bag or shop
            // is closed.
            RunUntil(() => 1 == Prop("BusyState") && null != GameObject.Find("Wnd_SimpleShop"), "the room's shop");
            PickGoods(0, 0);    // Long curls, 300 gold
            Type("BtnBalanceOK OnClick");
            RunUntil(() => 700 == Prop("GCash"), "the payment");
            Type("BtnToPackage OnClick");
            RunUntil(() => null != FindPkgItem("Long curls"), "the curls in the room's package");
            // Going to the package closes the shop window, and closing the package returns to the
            // room rather than the lobby.
            Assert.Null(GameObject.Find("Wnd_SimpleShop"));
            Type("BtnCloseBagOrShop OnClick");
            RunUntil(() => 0 == Prop("BusyState") && null == GameObject.Find("Wnd_SimplePackage"), "back to the room");
            Assert.NotNull(GameObject.Find("MainWaitingRoom"));
        }

        [Fact]
        public void CartBuysItsGoodsForItsTotalAndTooLittleMoneyBuysNothing()
        {
            if (InFreshClient()) return;
            OpenShop();
            PickGoods(1, 1);    // Crystal heels, 5000 gold
            Type("BtnBalanceOK OnClick");
            // 5000 gold is more than the 1000 held, so money and items stay unchanged.
            RunUntil(() => CTestEnv.LogContains("screen: hint Not bought: too little money"), "the refusal");
            Assert.Equal(1000, Prop("GCash"));
            Assert.Null(CItemManager.GetInstance().GetItemByID(21500102));

            // The cart is emptied of the failed buy before three goods are added; each pick opens
            // the balance box, which is cancelled so the goods stay only in the cart.
            CShopCartManager.GetInstance().Clear();
            PickGoods(0, 0);    // Long curls, 300 gold
            Type("BtnBalanceCancel OnClick");
            PickGoods(0, 1);    // Silk blouse, 30 diamonds
            Type("BtnBalanceCancel OnClick");
            PickGoods(0, 2);    // Pleated skirt, 400 gold
            Type("BtnBalanceCancel OnClick", "BtnCart OnClick");
            // The label adds the gold prices only, 300 + 400 = 700, while the blouse's 30 diamonds
            // are summed apart.
            Assert.Equal("700", Text("ShopCart/TotalPrice"));
            Assert.Equal(30, CShopCartManager.GetInstance().GetTotalDiamond());
            Type("BtnCartBuy OnClick");
            Assert.True(CTestEnv.LogContains("Buy the cart for 700 gold and 30 diamonds?"));
            Type("BtnMsgOK OnClick");
            // Paying leaves 1000 - 700 = 300 gold and 100 - 30 = 70 diamonds, and the cart is
            // empty afterwards.
            RunUntil(() => 300 == Prop("GCash") && 70 == Prop("DCash"), "the cart paid");
            RunUntil(() => null != CItemManager.GetInstance().GetItemByID(21300101), "the cart's goods");
            Assert.Equal(0, CShopCartManager.GetInstance().GetCount());

            // 快速购买: 试穿的鞋子里尚未拥有的
            PickGoods(1, 0);    // Ballet flats, 200 gold
            // Cancelling keeps the flats tried on but unbought; quick buy lists that one unowned
            // piece, and buying it leaves 300 - 200 = 100 gold with the flats worn.
            Type("BtnBalanceCancel OnClick", "BtnQuickBuy OnClick");
            RunUntil(() => 1 == shopQuickBuyManager.GetInstance().GetBuyItemCount(), "the quick buy list");
            Type("BtnQuickBuyBuy OnClick", "BtnMsgOK OnClick");
            RunUntil(() => 100 == Prop("GCash") && 21500101 == Prop("Equip_15"), "the quick buy");
        }

        [Fact]
        public void PropIsBoughtByCountAndUsedAndALimitedItemIsRenewedForItsPrice()
        {
            if (InFreshClient()) return;
            OpenShop();
            PickGoods(0, 1);    // Silk blouse, 30 diamonds, 7 days
            Type("BtnBalanceOK OnClick");
            RunUntil(() => 70 == Prop("DCash"), "the blouse");
            Type("BtnPageProp OnClick");
            PickGoods(1, 2);    // Energy drink, 100 gold
            // Raising the amount once buys two drinks at 100 each: 1000 - 200 = 800.
            Type("BtnAmountAdd OnClick", "BtnAmountOK OnClick", "BtnBalanceOK OnClick");
            RunUntil(() => 800 == Prop("GCash"), "two drinks paid");

            Type("Camera OnClkToMyPackage");
            RunUntil(() => "Silk blouse" == Text("PkgList/Controler/item0/Obj0/UIRoot/Name"), "the blouse in the package");
            // The seven-day blouse already shows six days left.
            Assert.Equal("6 days", Text("PkgList/Controler/item0/Obj0/UIRoot/DayLeft"));
            Type("PkgList/Controler/item0/Obj0 OnItemPress", "item0/Obj0/UIRoot/ActiveRoot/BtnRenew OnClick");
            // Renewal costs 8/10 of the 30-diamond price, 24, leaving 70 - 24 = 46; a validation
            // of 13 equals the six days shown plus another seven.
            RunUntil(() => "24" == Text("Wnd_RenewBox/RenewPanel/RenewCost"), "the renewal price (8/10 of 30)");
            Type("BtnRenewOK OnClick");
            RunUntil(() => 46 == Prop("DCash") && 13 == CItemManager.GetInstance().GetItemByID(20700101).validation, "the renewal");

            Type("BtnPageProp OnClick");
            string drink = null;
            // The assignment inside the condition keeps the slot it found, because other props
            // left in the client's pool by earlier roles can move the drinks to another slot.
            RunUntil(() => null != (drink = FindPkgItem("Energy drink")), "the drinks in the package");
            Assert.Equal("x2", Text("PkgList/Controler/" + drink + "/UIRoot/Count"));
            Type("PkgList/Controler/" + drink + " OnItemPress", drink + "/UIRoot/ActiveRoot/BtnUse OnClick");
            // Using one drink brings Tili to 20 and leaves one of the two.
            RunUntil(() => 20 == Prop("Tili") && 1 == CPropManager.GetInstance().GetPropAmount(50001), "a drink used");
        }

        [Fact]
        public void GiftIsBoughtAndGivenToTheOtherPlayerAndAnItemIsSentToIt()
        {
            if (InFreshClient()) return;
            using (CHostProcess bob = new CHostProcess())
            {
                string bobName = NewName("Bob");
                bob.NewRoleInLobby(bobName);
                NewRoleInLobby(NewName("Ann"));
                long bobId = IHelp.GetMainRole().GetUserId() - 1;      // Bob registered just before

                // 好友、名片、邮件与菜单打开送礼页的方式
                CGiftManager.GetInstance().SetTarget(bobName, bobId);
                CGiftManager.GetInstance().InitUI();
                Type("BtnRose OnClick");
                Assert.True(GameObject.Find("Wnd_Gift/WndBuyAndSend").activeSelf);
                Type("BtnBuyAndSend OnClick");
                // The rose costs 20 gold: 1000 - 20 = 980.
                RunUntil(() => 980 == Prop("GCash"), "the rose bought");
                RunUntil(() => CTestEnv.LogContains("screen: gift you gave " + bobName + " Rose x1"), "the giver's show");
                // WaitFor returns the matching log line from Bob's process, which must name the
                // rose received.
                Assert.Contains("gave you Rose x1", bob.WaitFor("screen: gift "));

                // 赠送商城的道具: 好友列表里选中的对象 (ScenePersonalSendEquipCell), 确认后以邮件寄出
                Type("Camera OnClkToShop", "BtnPageProp OnClick");
                RunUntil(() => null != GameObject.Find("ShopList/Controler/item0/Obj1/UIRoot"), "the props");
                Type("ShopList/Controler/item0/Obj1 OnItemClickedProc", "item0/Obj1/ActiveRoot/BtnSendGift OnClick");
                // The target is written straight into the target holder before confirming, and the
                // mailed gift costs another 20 gold, bringing the total to 960.
                shopSendGiftTarget.GetInstance().TargetUserName = bobName;
                shopSendGiftTarget.GetInstance().TargetUserId = bobId;
                Type("btnOK OnClick", "BtnMsgOK OnClick");
                RunUntil(() => 960 == Prop("GCash"), "the rose sent");
            }
        }
    }

    // 服务器替身从一份存档开始: 一个角色, 一件已过期的上衣, 团购手套已有两人参加
    public class CShopStateServer : CServerProcess
    {
        /// <summary>
        /// Account name and password shared by the state file and the test's login.
        /// </summary>
        public const string ACC = "expiry", SECRET = "pw1";

        public CShopStateServer() : base(new[] { "--data", WriteState() })
        {
        }

        private static string WriteState()
        {
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zaldador-server-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(dir);
            // One day in the past, as ticks, written as the blouse's Until so that it has already
            // run out.
            long past = DateTime.UtcNow.AddDays(-1).Ticks;
            // GroupJoined records two buyers for goods 20800101, and NextItemId 2 follows the
            // single saved item, id 1.
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "state.json"), @"{
  ""Accounts"": [ { ""Name"": """ + ACC + @""", ""Secret"": """ + SECRET + @""", ""UserId"": 20001, ""Activated"": true } ],
  ""NextItemId"": 2,
  ""Roles"": [ { ""UserId"": 20001,
    ""Props"": { ""Name"": ""Eve"", ""Sex"": ""1"", ""Model"": ""1"", ""Level"": ""1"", ""Tili"": ""100"", ""MaxTili"": ""100"", ""GCash"": ""1000"", ""DCash"": ""100"",
      ""Vip"": ""0"", ""Fashion"": ""0"", ""mbship_lv"": ""0"", ""Title"": ""0"", ""HeadPhoto"": ""0"", ""IsRecharge"": ""0"" },
    ""Items"": [ { ""ConfigId"": 20700101, ""ItemId"": 1, ""Count"": 1, ""Valid"": 7, ""Until"": " + past + @" } ] } ],
  ""GroupJoined"": { ""20800101"": 2 }
}");
            return dir;
        }
    }

    public class ShopStateTests : CHostDriver, IClassFixture<CShopStateServer>
    {
        [Fact]
        public void RunOutItemIsNotWornAndAGroupBuyCostsLessAsBuyersJoin()
        {
            if (InFreshClient()) return;
            BootToLogin();
            Type("BtnLoginManager OnClick", "InputAccount OnInput " + CShopStateServer.ACC, "InputSecret OnInput " + CShopStateServer.SECRET, "BtnLoginAcc OnClick");
            RunUntil(() => "Personal" == Application.loadedLevelName, "the lobby");
            m_Host.RunFrames(30);
            Type("Camera OnClkToMyPackage");
            // The ?. lets the wait poll before the label exists instead of throwing.
            RunUntil(() => "Run out" == GameObject.Find("PkgList/Controler/item0/Obj0/UIRoot/DayLeft")?.GetComponent<UILabel>().text, "the run-out blouse");
            Type("PkgList/Controler/item0/Obj0 OnItemPress");
            // An expired item offers no renew button, and the blouse is not worn in Equip_7.
            Assert.Null(GameObject.Find("item0/Obj0/UIRoot/ActiveRoot/BtnRenew"));
            m_Host.RunFrames(30);
            Assert.Equal(0, IHelp.GetMainRole().GetNetProperty().GetInt("Equip_7", 0));

            // 团购: 已有两人参加, 价格为 9/10 (discount 2-90)
            Type("Camera OnClkToShop", "BtnPageActivity OnClick");
            RunUntil(() => null != GameObject.Find("ShopList/Controler/item0/Obj0/UIRoot"), "the activity goods");
            Type("ShopList/Controler/item0/Obj0 OnItemClickedProc", "item0/Obj0/ActiveRoot/BtnShopCart OnClick");
            // With two buyers already joined, the price is 600 * 9/10 = 540, so paying leaves 1000
            // - 540 = 460.
            RunUntil(() => "540 gold (was 600)" == GameObject.Find("GroupBuying/Price")?.GetComponent<UILabel>().text, "the group price");
            Type("BtnGroupBuyOK OnClick");
            RunUntil(() => 460 == IHelp.GetMainRole().GetNetProperty().GetInt("GCash", 0), "the group buy");
        }
    }
}
