/*
 * Runs guild and ranking flows. GuildTests starts from the default server state and uses two
 * clients, one to create and manage a guild and one to join it, earn contribution and buy in its
 * shop. CGuildStateServer instead starts the server from a JSON state written to a fresh temp
 * folder, and GuildRuleTests logs in to its seeded accounts to check ranking order, full-guild
 * refusal, daily sign-in and duty rights. Text reads a label by object path and gives null while
 * the object is missing, so RunUntil conditions can poll it before the page exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using ZaldaDor.Logic;

namespace ZaldaDor.Tests
{
    // 公会与贡献商店, 排行榜: 两个玩家用 README 的输入行
    public class GuildTests : CHostDriver, IClassFixture<CServerProcess>
    {
        private static string Text(string path)
        {
            GameObject obj = GameObject.Find(path);
            return null == obj ? null : obj.GetComponent<UILabel>().text;
        }

        [Fact]
        public void TwoPlayersRunAGuildFromCreationToItsShopAndSeeThemselvesRanked()
        {
            if (InFreshClient()) return;
            string ann = NewName("Ann"), bob = NewName("Bob"), guild = NewName("Gd");
            NewRoleInLobby(ann);
            // The message box shown next lists the cost and level; creation goes ahead only after
            // BtnMsgOK.
            Type("Camera OnClkToGuild", "BtnOpenCreate OnClick", "InputGuildName OnInput " + guild, "BtnDistrict2 OnClick", "BtnCreateGuild OnClick");
            RunUntil(() => CTestEnv.LogContains("A guild costs 500 gold and needs level 1"), "the conditions");
            Type("BtnMsgOK OnClick");
            RunUntil(() => guild == Text("WndMyGuild/LabelGuildName") && "President" == Text("MemberRows/Controler/item0/Duty"), "the own guild's page");
            Assert.Equal(500, IHelp.GetMainRole().GetNetProperty().GetInt("GCash", 0));

            using (CHostProcess p2 = new CHostProcess())
            {
                p2.NewRoleInLobby(bob);
                // Searching by the first four characters checks a partial match; the generated
                // guild name must be at least four characters long or Substring throws.
                p2.Type("Camera OnClkToGuild", "InputGuildSearch OnInput " + guild.Substring(0, 4), "BtnSearchGuild OnClick");
                p2.WaitFor("GuildRows/Controler/item0/GuildName " + guild);
                p2.Type("GuildRows/Controler/item0 OnCellClickProc");
                p2.WaitFor("WndGuildDetail/DetailOwner " + ann);
                p2.Type("BtnApplyGuild OnClick");

                Type("BtnGuildManage OnClick", "BtnJoinRequests OnClick");
                RunUntil(() => bob == Text("JoinRows/Controler/item0/Name"), "Bob's application");
                Type("JoinRows/Controler/item0 OnAllowJoinInProc", "BtnCloseJoinRequest OnClick");
                // Two of ten places are taken once Bob is let in.
                RunUntil(() => "2/10" == Text("WndMyGuild/LabelMemberCount"), "Bob in the guild");
                p2.WaitFor("WndMyGuild/LabelGuildName " + guild);

                Type("InputNotice OnInput Dance every night", "BtnGuildManage OnClick");
                RunUntil(() => CTestEnv.LogContains("Save the new notice?"), "the notice's box");
                Type("BtnMsgOK OnClick");
                p2.WaitFor("InputNotice/Label Dance every night");

                p2.Type("BtnSignIn OnClick");
                // Ann as president is row 0, so Bob's 50 from signing in appears on row 1.
                p2.WaitFor("MemberRows/Controler/item1/Contribution 50");
                RunUntil(() => "50" == Text("MemberRows/Controler/item1/Contribution"), "Bob's contribution seen by Ann");
                p2.Type("BtnGuildShop OnClick");
                p2.WaitFor("Wnd_ContriShop/LabelMyContri 50");
                p2.Type("ContriRows/Controler/item0/Cell0 OnClickBuy", "BtnContriBuyOK OnClick");
                // Contribution falls from 50 to 20, so the first shop item costs 30.
                p2.WaitFor("Wnd_ContriShop/LabelMyContri 20");

                // 金钱榜: Bob 1000 在前, Ann 500 (建公会花了 500); 公会榜: Ann 的公会, 经验是 Bob 签到的 50
                Type("Camera OnClkToTopList", "BtnRankMoney OnClick");
                RunUntil(() => 2 == CTopListManager.GetInstance().GetCount(enumTopListType.enumTaskType_cost_gold), "the money list");
                ITopListItem first = CTopListManager.GetInstance().GetItem(enumTopListType.enumTaskType_cost_gold, 0);
                ITopListItem second = CTopListManager.GetInstance().GetItem(enumTopListType.enumTaskType_cost_gold, 1);
                // Comparing one array lets a single failure show all five values together.
                Assert.Equal(new object[] { bob, 1000L, ann, 500L, guild }, new object[] { first._name, first._value, second._name, second._value, second._guildName });
                RunUntil(() => bob == Text("RankRows4/Controler/item0/FirstPage/First0/Name") && ann == Text("RankRows4/Controler/item0/FirstPage/First1/Name"), "the rows");
                Type("BtnRankGuild OnClick");
                RunUntil(() => guild == Text("RankRows8/Controler/item0/FirstPage/First0/GuildName"), "the guild list");
                Assert.Equal(50L, CTopListManager.GetInstance().GetItem(enumTopListType.enumTaskType_guild, 0)._value);
            }
        }
    }

    // 服务器替身从一份存档开始: 公会 Full (1 级, 10 人已满: 会长 Ivy, 成员 Jon, Kim, Lee ...), 公会 Moon (会长 Fay, 成员 Gus),
    // 不在公会的 Eve; 上一次发排行奖励是很久以前的一周
    public class CGuildStateServer : CServerProcess
    {
        /// <summary>
        /// Ids 30001 to 30010 are the ten members of guild Full; Fay and Gus are in Moon, and Eve
        /// belongs to no guild.
        /// </summary>
        public const long IVY = 30001, JON = 30002, KIM = 30003, LEE = 30004, FAY = 30011, GUS = 30012, EVE = 30013;

        /// <summary>
        /// The server process gets --data with the folder written by WriteState.
        /// </summary>
        public CGuildStateServer() : base(new[] { "--data", WriteState() })
        {
        }

        /// <summary>
        /// Builds one role as JSON text; every property is a string except UserId, and guild 0
        /// marks a role outside any guild.
        /// </summary>
        private static string Role(long id, string name, int level, int gold, int charm, int guild)
        {
            return "{ \"UserId\": " + id + ", \"Props\": { \"Name\": \"" + name + "\", \"Sex\": \"1\", \"Model\": \"1\", \"Level\": \"" + level + "\", \"GCash\": \"" + gold
                + "\", \"DCash\": \"0\", \"Tili\": \"100\", \"MaxTili\": \"100\", \"Vip\": \"0\", \"Fashion\": \"0\", \"mbship_lv\": \"0\", \"Title\": \"0\", \"HeadPhoto\": \"0\", \"IsRecharge\": \"0\", \"Charm\": \""
                + charm + "\", \"GuildId\": \"" + guild + "\", \"GuildContribute\": \"0\" } }";
        }

        private static string WriteState()
        {
            // A new GUID per fixture instance keeps runs from sharing a saved state.
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "zaldador-server-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(dir);
            List<string> roles = new List<string> { Role(IVY, "Ivy", 5, 300, 0, 1), Role(JON, "Jon", 3, 100, 0, 1), Role(KIM, "Kim", 1, 0, 9, 1), Role(LEE, "Lee", 1, 0, 4, 1),
                Role(FAY, "Fay", 1, 0, 0, 2), Role(GUS, "Gus", 1, 0, 0, 2), Role(EVE, "Eve", 2, 200, 2, 0) };
            List<string> members = new List<string>();
            // Ids 30001 to 30010 become members with duty 1 for Ivy and 3 for the others; roles
            // are added only for ids above Lee (30005 to 30010, named "Mem" + id), because the
            // first four already exist. The nulls are then removed, leaving 13 roles.
            for (long id = IVY; id < IVY + 10; ++id)
            {
                roles.Add(id > LEE ? Role(id, "Mem" + id, 1, 0, 0, 1) : null);
                members.Add("{ \"UserId\": " + id + ", \"Duty\": " + (IVY == id ? 1 : 3) + " }");
            }
            roles.RemoveAll(r => null == r);
            // Only five roles get an account, all with the same test password, so Kim, Lee and the
            // Mem roles cannot log in.
            string accounts = string.Join(", ", Array.ConvertAll(new[] { "ivy", "jon", "fay", "gus", "eve" }, n => "{ \"Name\": \"" + n + "\", \"Secret\": \"pw\", \"UserId\": "
                + (n == "ivy" ? IVY : n == "jon" ? JON : n == "fay" ? FAY : n == "gus" ? GUS : EVE) + ", \"Activated\": true }"));
            // NextGuildId 3 follows the two seeded guild ids, 1 and 2.
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "state.json"), "{ \"Accounts\": [ " + accounts + " ], \"Roles\": [ " + string.Join(", ", roles)
                + " ], \"Guilds\": [ { \"Id\": 1, \"Name\": \"Full\", \"District\": 1, \"Exp\": 500, \"Members\": [ " + string.Join(", ", members)
                + " ] }, { \"Id\": 2, \"Name\": \"Moon\", \"District\": 3, \"Exp\": 100, \"Members\": [ { \"UserId\": " + FAY + ", \"Duty\": 1 }, { \"UserId\": " + GUS
                + ", \"Duty\": 3 } ] } ], \"NextGuildId\": 3, \"RankWeek\": \"2000-01\" }");
            return dir;
        }
    }

    public class GuildRuleTests : CHostDriver, IClassFixture<CGuildStateServer>
    {
        private static string Text(string path)
        {
            GameObject obj = GameObject.Find(path);
            return null == obj ? null : obj.GetComponent<UILabel>().text;
        }

        /// <summary>
        /// Boots to the login scene, logs in, waits for the "Personal" scene and then runs 30 more
        /// frames before the test goes on.
        /// </summary>
        private void LoginAs(string acc)
        {
            BootToLogin();
            Type("BtnLoginManager OnClick", "InputAccount OnInput " + acc, "InputSecret OnInput pw", "BtnLoginAcc OnClick");
            RunUntil(() => "Personal" == Application.loadedLevelName, "the lobby");
            m_Host.RunFrames(30);
        }

        // 自己的公会页, 直到成员列表到了; 返回 name 那一行的序号
        private int OpenOwnGuild(string name)
        {
            Type("Camera OnClkToGuild");
            int row = -1;
            // The assignment inside the lambda keeps the last FindIndex result, -1 until the name
            // shows on one of the ten rows that a full guild needs.
            RunUntil(() => 0 <= (row = Array.FindIndex(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 }, i => name == Text("MemberRows/Controler/item" + i + "/Name"))), "the members");
            return row;
        }

        [Fact]
        public void ListsRankTheRolesByTheirValuesAndANewWeekRewardsTheCharmRanks()
        {
            if (InFreshClient()) return;
            LoginAs("eve");
            // 新的一周: 魅力榜第三名的 Eve 得到第三名的称号 (奖励物品在邮件里)
            RunUntil(() => 3 == IHelp.GetMainRole().GetNetProperty().GetInt("Title", 0), "the week's title");
            Type("Camera OnClkToTopList", "BtnRankLevel OnClick");
            RunUntil(() => 0 < CTopListManager.GetInstance().GetCount(enumTopListType.enumTaskType_Level), "the level list");
            // The seeded levels give Ivy 5, Jon 3 and Eve 2 ahead of the level-1 roles.
            Assert.Equal("Ivy Jon Eve", string.Join(" ", Names(enumTopListType.enumTaskType_Level).GetRange(0, 3)));
            Type("BtnInteractivity OnClick", "BtnRankCharm OnClick");
            RunUntil(() => 3 == CTopListManager.GetInstance().GetCount(enumTopListType.enumTaskType_Charm), "the charm list");
            // Charm 9, 4 and 2 give Kim, Lee, Eve; the list is expected to hold exactly those
            // three.
            Assert.Equal("Kim Lee Eve", string.Join(" ", Names(enumTopListType.enumTaskType_Charm)));
            RunUntil(() => CTestEnv.LogContains("screen: hint You rose to number 3 of the charm list!"), "Eve's rank");
            Type("BtnRankTips OnClick");
            RunUntil(() => "X3" == Text("RewardRows/Controler/item0/RewardRoot/Item1/Num"), "the rewards");
            // A row at item3 means at least four reward rows are listed.
            Assert.NotNull(GameObject.Find("RewardRows/Controler/item3"));
            Type("BtnCloseReward OnClick");
            RunUntil(() => null != GameObject.Find("BtnGrowth"), "the lists again");
            Type("BtnGrowth OnClick", "BtnRankGuild OnClick");
            RunUntil(() => 2 == CTopListManager.GetInstance().GetCount(enumTopListType.enumTaskType_guild), "the guild list");
            // Full's exp of 500 beats Moon's 100.
            Assert.Equal("Full", CTopListManager.GetInstance().GetItem(enumTopListType.enumTaskType_guild, 0)._guildName);

            // 公会榜上看公会: 点那一行, 玩家菜单的 "Guild info" (页面 38)
            Type("RankRows8/Controler/item0/FirstPage/First0 OnClickItem");
            RunUntil(() => "Guild info" == Text("Wnd_Menu/List0/Controler/item0/Desc"), "the menu");
            Type("Wnd_Menu/List0/Controler/item0 OnClick");
            RunUntil(() => "Ivy" == Text("Wnd_GuildInfo/WndDetail/DetailOwner") && "10/10" == Text("Wnd_GuildInfo/WndDetail/DetailMembers"), "the guild's info");
            Type("BtnCloseGuildInfo OnClick");
            RunUntil(() => null != GameObject.Find("BtnRankGuild"), "the lists again");
        }

        private static List<string> Names(enumTopListType type)
        {
            List<string> names = new List<string>();
            for (int i = 0; i < CTopListManager.GetInstance().GetCount(type); ++i)
            {
                names.Add(CTopListManager.GetInstance().GetItem(type, i)._name);
            }
            return names;
        }

        [Fact]
        public void FullGuildTakesNoApplicationAndAnApplicationIsTakenBack()
        {
            if (InFreshClient()) return;
            LoginAs("eve");
            Type("Camera OnClkToGuild");
            int row = -1;
            // Eve's guild list holds the two seeded guilds, so row is 0 or 1 and 1 - row is Moon's
            // row.
            RunUntil(() => 0 <= (row = Array.FindIndex(new[] { 0, 1 }, i => "Full" == Text("GuildRows/Controler/item" + i + "/GuildName"))), "the guild list");
            Assert.Equal("10/10", Text("GuildRows/Controler/item" + row + "/MemberCount"));
            Type("GuildRows/Controler/item" + row + " OnCellClickProc");
            RunUntil(() => "Ivy" == Text("WndGuildDetail/DetailOwner"), "the detail");
            Type("BtnApplyGuild OnClick");
            RunUntil(() => CTestEnv.LogContains("screen: hint Not applied: the guild is full."), "the refusal");
            // The refused application must leave guild 1 not marked as applied to.
            Assert.False(CGuildManager.GetInstance().GetGuildByID(1).Data.IsBeApplying);

            // Moon 有空位: 申请 (申请中的公会排到前面), 再取消 (行上的 BtnCancelApply)
            Type("GuildRows/Controler/item" + (1 - row) + " OnCellClickProc", "BtnApplyGuild OnClick");
            RunUntil(() => "Moon" == Text("GuildRows/Controler/item0/GuildName") && null != GameObject.Find("GuildRows/Controler/item0/BtnCancelApply"), "the application");
            Type("GuildRows/Controler/item0/BtnCancelApply OnClick");
            RunUntil(() => null == GameObject.Find("GuildRows/Controler/item0/BtnCancelApply"), "the application taken back");
            Assert.False(CGuildManager.GetInstance().GetGuildByID(2).Data.IsBeApplying);
        }

        [Fact]
        public void SecondSignInTheSameDayGivesNothing()
        {
            if (InFreshClient()) return;
            LoginAs("gus");
            int row = OpenOwnGuild("Gus");
            Type("BtnSignIn OnClick");
            RunUntil(() => "50" == Text("MemberRows/Controler/item" + row + "/Contribution"), "the sign-in");
            Assert.Equal(50, IHelp.GetMainRole().GetNetProperty().GetInt("GuildContribute", 0));
            // The button is already off, so the request is sent by calling the manager directly.
            CGuildManager.GetInstance().SendSignInRequest();    // 按钮已关: 再发一次, 如同另一个客户端
            RunUntil(() => CTestEnv.LogContains("screen: hint You have signed in today."), "the refusal");
            // Ten more frames give any late property update time to arrive before the contribution
            // is checked again.
            m_Host.RunFrames(10);
            Assert.Equal(50, IHelp.GetMainRole().GetNetProperty().GetInt("GuildContribute", 0));
        }

        [Fact]
        public void OnlyThePresidentGivesDutiesAndManagersSendMembersAway()
        {
            if (InFreshClient()) return;
            LoginAs("jon");
            OpenOwnGuild("Jon");
            // Jon has duty 3; his attempts to send Ivy away and to give Kim a duty must both be
            // refused.
            CGuildManager.GetInstance().ExpelGuildMember(CGuildStateServer.IVY);
            RunUntil(() => CTestEnv.LogContains("screen: hint You have no right to send this member away."), "the expel refused");
            CGuildManager.GetInstance().DistributeGuildRight(CGuildStateServer.KIM, 1);
            RunUntil(() => CTestEnv.LogContains("screen: hint Only the president gives or takes a duty."), "the promotion refused");

            LoginAs("ivy");
            // Logging in again in the same process switches to the president.
            int row = OpenOwnGuild("Jon");
            // The president asking to quit is refused, and that box is closed with BtnMsgOK.
            Type("BtnGuildManage OnClick", "BtnQuitGuild OnClick");
            RunUntil(() => CTestEnv.LogContains("Hand the guild on before you leave it."), "the president kept");
            Type("BtnMsgOK OnClick");
            // Selects Jon's row in the list view directly, since no input line for it is used.
            GameObject.Find("MemberRows").GetComponent<DMListView>().SetActive(row);     // 点 Jon 那一行
            Type("BtnMLPromotion OnClick", "BtnMsgOK OnClick");
            RunUntil(() => "Vice president" == Text("MemberRows/Controler/item" + row + "/Duty"), "Jon promoted");
        }
    }
}
