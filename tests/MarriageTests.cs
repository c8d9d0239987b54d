/*
 * Drives multi-client scenarios for lovers and marriage. CMarriageDriver reads label text and
 * waits on another client process's log while this client keeps running frames. CoupleTests uses a
 * plain server: this client creates a passworded room, a second CHostProcess joins it, the
 * confession is accepted, and the couple card's intimacy is checked before and after one watering.
 * CMarriageStateServer writes a saved state with five roles and two couples. MarriageTests logs in
 * with saved accounts, proposes, enters the wedding as couple and as guest, hands out and takes
 * candies, blesses, runs the ceremony, and checks that proposing as a married role is refused.
 */
using System;
using UnityEngine;
using Xunit;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Logic;

namespace ZaldaDor.Tests
{
    // 两个任务的测试共用: 标签的字, 等另一个玩家 (本进程的客户端照常跑帧)
    public class CMarriageDriver : CHostDriver
    {
        /// <summary>
        /// A missing object gives null rather than throwing, so the waits can keep comparing until
        /// the label appears.
        /// </summary>
        protected static string Text(string path)
        {
            GameObject obj = GameObject.Find(path);
            return null == obj ? null : obj.GetComponent<UILabel>().text;
        }

        /// <summary>
        /// RunUntil keeps this process's client running while it polls the other process's log; the
        /// awaited text also serves as the wait's description.
        /// </summary>
        protected void Await(CHostProcess player, string text)
        {
            RunUntil(() => player.LogContains(text), text, 40);
        }
    }

    // 情侣与表白: 两个新角色在一个等待房间里, 一个向另一个表白, 被接受后是情侣, 名片上的情侣页有亲密度
    public class CoupleTests : CMarriageDriver, IClassFixture<CServerProcess>
    {
        /// <summary>
        /// Walks the scene's roles by index until GetRoleObj gives null and matches on the
        /// wide-string Name. It returns null when no role matches, which the wait that uses it
        /// treats as "not yet".
        /// </summary>
        private static ISceneRole FindRole(string name)
        {
            ISceneBaseObj obj;
            for (int i = 0; null != (obj = IHelp.GetSceneManager().GetRoleObj(i)); ++i)
            {
                if (name == obj.GetNetProperty().GetWideStr("Name", string.Empty))
                {
                    return (ISceneRole)obj;
                }
            }
            return null;
        }

        [Fact]
        public void ConfessionInAWaitingRoomMakesLoversWhoseCoupleCardShowsTheIntimacyTheLoveTreeRaises()
        {
            if (InFreshClient()) return;
            string ann = NewName("An"), bob = NewName("Bo");
            NewRoleInLobby(ann);
            Type("Camera OnClkToCreateRoom");
            RunUntil(() => null != GameObject.Find("BtnCreateRoom"), "the dance hall");
            Type("BtnCreateRoom OnClick", "InputNewRoomName OnInput Love", "InputNewRoomPwd OnInput 5", "BtnCreateOK OnClick");
            RunUntil(() => "waitingRoom" == Application.loadedLevelName, "the waiting room", 30);
            // The using block disposes the second client when it ends, even if an assertion inside
            // fails.
            using (CHostProcess player2 = new CHostProcess())
            {
                player2.NewRoleInLobby(bob);
                player2.Type("Camera OnClkToCreateRoom");
                Await(player2, "OnFreshRoomList");
                // Joins the first room in the list with the same password "5" the creator set, so
                // this relies on the new room being listed first.
                player2.Type("item1/Room0 OnClick", "BtnDetailJoin OnClick", "InputRoomPwd OnInput 5", "BtnPwdOK OnClick");
                Await(player2, "host: scene waitingRoom");

                // 点他, 菜单里的 "Confess love"
                ISceneRole role = null;
                // Waits for both the role's data and its scene object "role" + UserId, because the
                // next click targets that object. role is assigned inside the lambda and read once
                // the wait returns.
                RunUntil(() => null != (role = FindRole(bob)) && null != GameObject.Find("role" + role.GetUserId()), "the other role");
                Type("role" + role.GetUserId() + " OnClick");
                int row = -1;
                // Searches menu rows 0 to 6 for the "Confess love" label. FindIndex gives -1 until
                // some row shows it, which keeps the wait going. If item2's Desc matches, row
                // becomes 2 and that row is clicked.
                RunUntil(() => 0 <= (row = Array.FindIndex(new[] { 0, 1, 2, 3, 4, 5, 6 }, i => "Confess love" == Text("Wnd_Menu/List0/Controler/item" + i + "/Desc"))), "the menu");
                Type("Wnd_Menu/List0/Controler/item" + row + " OnClick");
                RunUntil(() => "You confess your love to " + bob + ". Wait for the answer." == Text("Wnd_Profess/Info"), "the confession page");
                // Each side is checked in its own way: the confessor through its own label, the
                // receiver through its process's logged screen text.
                Await(player2, "screen: Wnd_Profess/Info " + ann + " confesses love to you. Accept?");
                player2.Type("Btn_Accept OnClick");
                RunUntil(() => CTestEnv.LogContains("screen: hint You and " + bob + " are lovers now!"), "the answer");
                Await(player2, "screen: hint You and " + ann + " are lovers now!");

                // 离开房间回大厅, 自己的名片上的情侣按钮: 两人, 亲密度; 浇一次爱情树
                Type("BtnQuitRoom OnClick");
                RunUntil(() => "Personal" == Application.loadedLevelName, "the lobby", 30);
                m_Host.RunFrames(30);
                Type("Camera OnClkMyCard");
                RunUntil(() => null != GameObject.Find("Btn_Lover"), "the card");
                Type("Btn_Lover OnClick");
                // A new couple starts at intimacy 0 against a daily limit of 50.
                RunUntil(() => "Intimacy 0 (today 0/50)" == Text("Wnd_Couples/Intimacy"), "the couple card");
                Assert.Equal(ann, Text("Wnd_Couples/Name1"));
                Assert.Equal(bob, Text("Wnd_Couples/Name2"));
                Type("BtnLoveTree OnClick");
                // One watering adds 10, taking intimacy from 0 to 10 and today's count from 0/50
                // to 10/50.
                RunUntil(() => "Intimacy 10 (today 10/50)" == Text("Wnd_Couples/Intimacy"), "the watered tree");
                Assert.Equal("10/50", Text("Wnd_Couples/Progress"));
                Assert.Null(GameObject.Find("BtnLoveTree"));      // once a day: the server's answer leaves no waterings today
            }
        }
    }

    // 结婚与婚礼房间: 服务器从一份存档开始, Ann 与 Bob 是情侣, Cid 是客人, Dan 与 Eve 已经结婚
    public class CMarriageStateServer : CServerProcess
    {
        /// <summary>
        /// Each id serves as the account's UserId, the role's UserId and a member of a couple.
        /// </summary>
        public const long ANN = 40001, BOB = 40002, CID = 40003, DAN = 40004, EVE = 40005;

        public CMarriageStateServer() : base(new[] { "--data", WriteState() })
        {
        }

        /// <summary>
        /// The sex argument is written to both Sex and Model. love becomes LoveState: Ann and Bob
        /// get 1, Cid 0, and Dan and Eve 2, matching the lovers, guest and married of the class
        /// comment.
        /// </summary>
        private static string Role(long id, string name, int sex, int love)
        {
            return "{ \"UserId\": " + id + ", \"Props\": { \"Name\": \"" + name + "\", \"Sex\": \"" + sex + "\", \"Model\": \"" + sex + "\", \"Level\": \"5\", \"GCash\": \"0\", \"DCash\": \"0\", "
                + "\"Tili\": \"100\", \"MaxTili\": \"100\", \"Vip\": \"0\", \"Fashion\": \"0\", \"mbship_lv\": \"0\", \"Title\": \"0\", \"HeadPhoto\": \"0\", \"IsRecharge\": \"0\", \"LoveState\": \"" + love + "\" } }";
        }

        private static string WriteState()
        {
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zaldador-server-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(dir);
            // Only four accounts are written, so Eve has a role but no login. Any name other than
            // ann, bob or cid maps to DAN.
            string accounts = string.Join(", ", Array.ConvertAll(new[] { "ann", "bob", "cid", "dan" }, n => "{ \"Name\": \"" + n + "\", \"Secret\": \"pw\", \"UserId\": "
                + (n == "ann" ? ANN : n == "bob" ? BOB : n == "cid" ? CID : DAN) + ", \"Activated\": true }"));
            // Both couples have a love day, and only the DAN/EVE pair also has a marry day; that
            // pair is what the refusal test relies on.
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "state.json"), "{ \"Accounts\": [ " + accounts + " ], \"Roles\": [ " + Role(ANN, "Ann", 1, 1) + ", " + Role(BOB, "Bob", 0, 1)
                + ", " + Role(CID, "Cid", 0, 0) + ", " + Role(DAN, "Dan", 0, 2) + ", " + Role(EVE, "Eve", 1, 2) + " ], \"Couples\": [ { \"User1\": " + ANN + ", \"User2\": " + BOB
                + ", \"LoveDay\": \"2026-01-01\" }, { \"User1\": " + DAN + ", \"User2\": " + EVE + ", \"LoveDay\": \"2026-01-01\", \"MarryDay\": \"2026-02-01\" } ] }");
            return dir;
        }
    }

    public class MarriageTests : CMarriageDriver, IClassFixture<CMarriageStateServer>
    {
        private void LoginAs(string acc)
        {
            BootToLogin();
            Type("BtnLoginManager OnClick", "InputAccount OnInput " + acc, "InputSecret OnInput pw", "BtnLoginAcc OnClick");
            RunUntil(() => "Personal" == Application.loadedLevelName, "the lobby");
            m_Host.RunFrames(30);
        }

        /// <summary>
        /// Starts a separate client and drives it only through its log: it dismisses the opening
        /// message box, waits for the Login scene, logs in and waits for the Personal scene. The
        /// process is returned still running, and the caller owns it and must dispose it.
        /// </summary>
        private static CHostProcess Player(string acc)
        {
            CHostProcess player = new CHostProcess();
            player.WaitFor("screen: message box");
            player.Type("BtnMsgOK OnClick");
            player.WaitFor("host: scene Login");
            player.Type("BtnLoginManager OnClick", "InputAccount OnInput " + acc, "InputSecret OnInput pw", "BtnLoginAcc OnClick");
            player.WaitFor("host: scene Personal");
            return player;
        }

        // 进婚礼列表里第一个婚礼 (自己的: 点它就进; 别人的: 点它再点 BtnLook)
        private void EnterWedding(CHostProcess player, bool guest)
        {
            // Waiting for "Cell0/Name1 Ann" ties this to Ann's wedding being first in the list.
            // The owner enters with one click, while a guest also needs BtnLook.
            player.Type("Camera OnClkToMarry");
            Await(player, "screen: Cell0/Name1 Ann");
            player.Type(guest ? new[] { "item0/Cell0 OnClick", "item0/Cell0/BtnLook OnClick" } : new[] { "item0/Cell0 OnClick" });
            Await(player, "host: scene marriage");
        }

        [Fact]
        public void ProposalAcceptedGivesAWeddingRoomWithCandiesUntilTheyRunOutABlessingAndTheCeremony()
        {
            if (InFreshClient()) return;
            LoginAs("ann");
            using (CHostProcess bob = Player("bob"))
            using (CHostProcess cid = Player("cid"))
            {
                Type("Camera OnClkToMarry", "BtnApply OnClick");
                Await(bob, "screen: message box [Proposal] Ann asks for your hand. Marry her?");
                bob.Type("BtnMsgOK OnClick");
                RunUntil(() => "Bob" == Text("item0/Cell0/Name2"), "the wedding room in the list");
                // The new wedding gives the proposer five of prop 30005. The count then goes to 3
                // after handing out two, and back to 4 when she takes the last one.
                RunUntil(() => 5 == CPropManager.GetInstance().GetPropAmount(30005), "the wedding's candies");
                Type("item0/Cell0 OnClick");
                RunUntil(() => "Bob" == Text("MainMarryRoom/Name2"), "the wedding room", 30);
                EnterWedding(bob, false);

                // 发两颗糖; 客人 Cid 进来拿一颗, 用进门时得到的小红包祝福
                Type("BtnShowCandy OnClick", "BtnCandyAdd OnClick", "BtnGiveCandy OnClick");
                RunUntil(() => 3 == CPropManager.GetInstance().GetPropAmount(30005), "the candies handed out");
                EnterWedding(cid, true);
                // The candy window shows the two handed out; Cid's take leaves 1.
                Await(cid, "screen: Wnd_MarryCandy/Num 2");
                cid.Type("Wnd_MarryCandy OnClick");
                Await(cid, "screen: Wnd_MarryCandy/Num 1");
                cid.Type("BtnBless OnClick", "BtnSmallRed OnClick", "BtnSendBless OnClick");
                Await(cid, "screen: hint Your blessing was sent.");

                // 最后一颗糖 Ann 自己拿了, 再拿就没有了
                RunUntil(() => "1" == Text("Wnd_MarryCandy/Num"), "the candy left");
                Type("Wnd_MarryCandy OnClick");
                // 3 plus the taken candy gives 4, and the window disappears once none are left.
                RunUntil(() => 4 == CPropManager.GetInstance().GetPropAmount(30005) && null == GameObject.Find("Wnd_MarryCandy"), "the last candy taken");
                // Asks for a candy directly, since the window is gone, so that the empty case
                // produces its hint.
                CCandyManager.GetInstance().GetCandy();
                RunUntil(() => CTestEnv.LogContains("screen: hint There are no candies left."), "no candies left");

                // 婚礼: 剧情放完, 新人的开始按钮不再有
                Type("BtnStartMarry OnClick");
                // Both the couple's client and the guest's client must log the end of the
                // storyboard.
                RunUntil(() => CTestEnv.LogContains("screen: wedding storyboard ends"), "the ceremony's end", 15);
                m_Host.RunFrames(5);
                Assert.Null(GameObject.Find("BtnStartMarry"));
                Await(cid, "screen: wedding storyboard ends");
            }
        }

        [Fact]
        public void MarriedPlayerCannotBeProposedToAgain()
        {
            if (InFreshClient()) return;
            LoginAs("dan");
            Type("Camera OnClkToMarry", "BtnApply OnClick");
            // Dan is in the married couple of the saved state, so the application is refused with
            // a hint.
            RunUntil(() => CTestEnv.LogContains("screen: hint Already married."), "the refusal");
        }
    }
}
