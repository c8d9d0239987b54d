/*
 * Drives a new role in the lobby through the energy, exchange, recharge and VIP windows by typing
 * UI commands, then checks the role's net properties and the label texts. Labels are read through
 * Text, which gives null until the object exists, so each RunUntil keeps polling instead of
 * failing while a window is still opening. Requests that a window would block are built by Send
 * and go straight out, and the refusals are read back from the log. Each test makes its own role,
 * so the starting 0 energy and 100 diamonds hold in every test.
 */
using UnityEngine;
using Xunit;
using ZaldaDor.Net;

namespace ZaldaDor.Tests
{
    // 货币: 体力、兑换、充值 (不付款)、VIP
    public class CurrencyTests : CHostDriver, IClassFixture<CServerProcess>
    {
        /// <summary>
        /// Reads an integer net property of the main role, with -1 for a missing name so that it
        /// cannot pass an Assert.Equal against 0.
        /// </summary>
        static int Prop(string name)
        {
            return IHelp.GetMainRole().GetNetProperty().GetInt(name, -1);
        }

        static string Text(string path)
        {
            // Null while the object is not in the scene yet, so a comparison such as "20" ==
            // Text(...) is simply false until the window has opened.
            GameObject obj = GameObject.Find(path);
            return null != obj ? obj.GetComponent<UILabel>().text : null;
        }

        // 不经窗口, 直接发给服务器 (窗口自己会先拦下的请求)
        static void Send(params int[] items)
        {
            CDataArray msg = new CDataArray();
            foreach (int item in items)
            {
                msg.Push(item);
            }
            // Nothing goes out until Flush, after every item has been pushed in argument order.
            msg.Flush();
        }

        [Fact]
        public void EnergyBoughtDiamondsExchangedRechargeLeftUnpaidVipGiftNotOffered()
        {
            if (InFreshClient()) return;
            NewRoleInLobby(NewName("Cu"));
            // The numbers below are traced from these starting values.
            Assert.Equal(0, Prop("Tili"));
            Assert.Equal(100, Prop("DCash"));

            Type("Camera ShowEnergyValueWnd");
            RunUntil(() => "Buys left today: 2" == Text("Wnd_EnergyValue/LabelTitle"), "the energy page");
            Assert.Equal("30 energy for", Text("Wnd_EnergyValue/LabelDesc"));
            Assert.Equal("20", Text("Wnd_EnergyValue/LabelPrice"));
            Type("btnOK OnClick");
            // One buy takes energy from 0 to 30, and its price of 20 takes diamonds from 100 to
            // 80.
            RunUntil(() => 30 == Prop("Tili") && 1 == Prop("BuyTiliCount"), "the energy bought");
            Assert.Equal(80, Prop("DCash"));
            Type("Camera ShowEnergyValueWnd");
            // When the window is reopened, the day's buys left have dropped from 2 to 1.
            RunUntil(() => "Buys left today: 1" == Text("Wnd_EnergyValue/LabelTitle"), "the count");
            Type("btnClose OnClick");

            Type("Camera ShowExchangeWnd");
            RunUntil(() => "10/10" == Text("Wnd_Exchange/LabelTimes"), "the exchanges left");
            Type("btnExchange0 OnClick");
            // Exchange 0 costs 10 diamonds (80 -> 70) and uses one of the ten exchanges shown.
            RunUntil(() => 1100 == Prop("GCash") && "9/10" == Text("Wnd_Exchange/LabelTimes"), "the exchange");
            Assert.Equal(70, Prop("DCash"));
            Type("btnClose OnClick");

            // The buy button only raises a confirm prompt. OK is pressed but nothing is paid, so
            // after 60 frames the diamonds, VIP level, growth value and recharge flag are all
            // unchanged.
            Type("Camera ShowRechargeWnd", "item0/Cell0/BtnBuy OnClick");
            Assert.True(CTestEnv.LogContains("Pay 6 yuan for 60 diamonds?"));
            Type("BtnMsgOK OnClick");
            m_Host.RunFrames(60);
            Assert.Equal(70, Prop("DCash"));
            Assert.Equal(0, Prop("Vip"));
            Assert.Equal(0f, IHelp.GetMainRole().GetNetProperty().GetFloat("GrowValue", -1f));
            Assert.Equal(0f, IHelp.GetMainRole().GetNetProperty().GetFloat("IsRecharge", -1f));

            Type("btnClose OnClick", "Camera OnClkToVIP");
            RunUntil(() => null != GameObject.Find("Wnd_Vip/VipMain/BtnGiftBox"), "the VIP page");
            Type("BtnGiftBox OnClick");
            // At VIP level 0 the gift detail shows its count but offers no collect button.
            Assert.Equal("X 3", Text("Wnd_Vip/GiftDetail/Gift0/LabelCount"));
            Assert.Null(GameObject.Find("BtnGetGift"));
        }

        [Fact]
        public void EnergyBuysStopAtTheVipLevelsCountForTheDay()
        {
            if (InFreshClient()) return;
            NewRoleInLobby(NewName("En"));
            for (int i = 1; i <= 2; ++i)
            {
                Type("Camera ShowEnergyValueWnd");
                RunUntil(() => null != GameObject.Find("Wnd_EnergyValue/btnOK"), "the buy button");
                Type("btnOK OnClick");
                RunUntil(() => i == Prop("BuyTiliCount"), "buy " + i);
            }
            Type("Camera ShowEnergyValueWnd");
            RunUntil(() => "Buys left today: 0" == Text("Wnd_EnergyValue/LabelTitle"), "no buys left");
            Assert.Null(GameObject.Find("Wnd_EnergyValue/btnOK"));
            Assert.NotNull(GameObject.Find("Wnd_EnergyValue/btnGetMore"));

            // Sent straight past the window, which has already hidden its buy button; the server's
            // refusal must leave both buys at 30 energy for 20 diamonds each (60 and 60).
            Send(1502);
            RunUntil(() => CTestEnv.LogContains("screen: hint No more energy buys today."), "the refusal");
            Assert.Equal(60, Prop("Tili"));
            Assert.Equal(60, Prop("DCash"));
            Assert.Equal(2, Prop("BuyTiliCount"));
        }

        [Fact]
        public void DiamondsExchangeAtTheRatesOnlyAndAVipGiftAboveTheLevelIsRefused()
        {
            if (InFreshClient()) return;
            NewRoleInLobby(NewName("Ex"));
            Type("Camera ShowExchangeWnd", "btnExchange1 OnClick");
            RunUntil(() => 2250 == Prop("GCash"), "100 diamonds exchanged");
            Assert.Equal(0, Prop("DCash"));

            // 50 is not one of the exchange rates; 10 is a rate, but only after all 100 diamonds
            // have gone.
            Send(960, 50);
            RunUntil(() => CTestEnv.LogContains("screen: hint That amount cannot be exchanged."), "another amount refused");
            Send(960, 10);
            RunUntil(() => CTestEnv.LogContains("screen: hint Too few diamonds."), "too few diamonds");
            Assert.Equal(2250, Prop("GCash"));

            Send(1046, 1);
            RunUntil(() => CTestEnv.LogContains("screen: hint This VIP gift cannot be collected."), "the VIP gift refused");
            // The gift flag stays an empty string, not the "?" default for a missing property.
            Assert.Equal(string.Empty, IHelp.GetMainRole().GetNetProperty().GetWideStr("VipGiftFlag", "?"));
        }
    }
}
