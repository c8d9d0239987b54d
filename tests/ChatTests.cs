/*
 * Chat tests against a server seeded with three known accounts. Each test logs in with a fixed
 * account instead of creating a role. CChatServerProcess writes the state file and passes its
 * folder to the server. ChatTests logs in through LoginToLobby, and a second player comes from
 * NewPlayerInLobby in its own host process. Channel changes go through ChooseChannel. Results are
 * read from logged screen lines, the main role's DCash, prop counts and the chat history file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using ZaldaDor.Framework.IO;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;

namespace ZaldaDor.Tests
{
    // 聊天的服务器替身: 它的状态里已有三个角色 (alice 与 carol 各有 100 钻石, 即一条小喇叭的钱, carol 还有一个小喇叭, 编号不与别的测试的物品相同;
    // alice 还有 200 金币, 即两句世界频道的话; bob 什么也没有)
    public class CChatServerProcess : CServerProcess
    {
        /// <summary>
        /// The seeded folder is passed as an extra --data pair, after the one CServerProcess adds.
        /// </summary>
        public CChatServerProcess() : base(new[] { "--data", Seed() })
        {
        }

        private static string Seed()
        {
            string dir = Path.Combine(Path.GetTempPath(), "zaldador-chat-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string accounts = string.Empty, roles = string.Empty;
            string[] names = { "alice", "bob", "carol" };
            for (int i = 0; i < names.Length; ++i)
            {
                string sep = 0 < i ? "," : string.Empty;
                // Worked case i = 2: account chatcarol, user id 10003, role Carol with Sex and
                // Model 0 (i % 2), GCash 0, DCash 100 and one item. The comma separator starts
                // from the second entry.
                accounts += sep + "{\"Name\":\"chat" + names[i] + "\",\"Secret\":\"pw\",\"UserId\":" + (10001 + i) + ",\"Activated\":true}";
                roles += sep + "{\"UserId\":" + (10001 + i) + ",\"Props\":{\"Name\":\"" + char.ToUpper(names[i][0]) + names[i].Substring(1)
                    + "\",\"Sex\":\"" + (i % 2) + "\",\"Model\":\"" + (i % 2) + "\",\"Level\":\"1\",\"Tili\":\"100\",\"MaxTili\":\"100\",\"Vip\":\"0\",\"GCash\":\"" + (0 == i ? 200 : 0) + "\",\"DCash\":\""
                    + (1 == i ? 0 : 100) + "\",\"Fashion\":\"0\",\"mbship_lv\":\"0\",\"Title\":\"0\",\"HeadPhoto\":\"0\",\"IsRecharge\":\"0\"}"
                    + (2 == i ? ",\"Items\":[{\"ConfigId\":20001,\"ItemId\":90001,\"Count\":1}],\"NextItemId\":90002}" : "}");
            }
            // state.json holds the Accounts and Roles arrays built above.
            File.WriteAllText(Path.Combine(dir, "state.json"), "{\"Accounts\":[" + accounts + "],\"Roles\":[" + roles + "]}");
            return dir;
        }
    }

    // 聊天: 公共频道 (小喇叭)、私聊 (对方离线时留给他)、屏蔽词、记录; 世界频道号; 小喇叭的花费
    public class ChatTests : CHostDriver, IClassFixture<CChatServerProcess>, IDisposable
    {
        const long ALICE = 10001, BOB = 10002;

        // 断开, 服务器随后推来的 (如频道人数) 不再进到别的测试里
        public void Dispose()
        {
            CRoot.GetInstance().GetNetControl().Close();
        }

        private void LoginToLobby(string account)
        {
            // 如新开的程序: 大厅从主页开始, 没有别的测试留下的待显示的得到物品窗口
            CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_Main);
            typeof(GetItemWndManager).GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            BootToLogin();
            // After the login manager opens, 30 frames pass before the account fields are typed.
            Type("BtnLoginManager OnClick");
            m_Host.RunFrames(30);
            Type("InputAccount OnInput " + account, "InputSecret OnInput pw", "BtnLoginAcc OnClick");
            RunUntil(() => "Personal" == Application.loadedLevelName, "the lobby");
            m_Host.RunFrames(30);
        }

        private static CHostProcess NewPlayerInLobby(string account)
        {
            CHostProcess player = new CHostProcess();
            player.WaitFor("screen: message box");
            player.Type("BtnMsgOK OnClick");
            player.WaitFor("host: scene Login");
            player.Type("BtnLoginManager OnClick", "InputAccount OnInput " + account, "InputSecret OnInput pw", "BtnLoginAcc OnClick");
            player.WaitFor("host: scene Personal");
            Thread.Sleep(1500);
            return player;
        }

        // 频道表 (大厅, 无公会): 公共、私聊、世界中除去当前的, 依次是 btn_Selection1, 2
        private void ChooseChannel(enumChatChannel channel)
        {
            // Example: with Public active, asking for World removes Public and leaves Private,
            // World. World is at index 1, so btn_Selection2 is clicked. If the channel is already
            // active, nothing is clicked.
            List<enumChatChannel> options = new List<enumChatChannel> { enumChatChannel.enumChatChannel_Public, enumChatChannel.enumChatChannel_Private, enumChatChannel.enumChatChannel_World };
            if (channel != CChatManager.GetInstance().ActiveChannel)
            {
                options.Remove(CChatManager.GetInstance().ActiveChannel);
                Type("btn_ChooseChannel OnClick", "btn_Selection" + (options.IndexOf(channel) + 1) + " OnClick");
            }
        }

        private static int LogCount(string text)
        {
            // Counts lines that contain the text, unlike the exact match used for hints in the
            // activity tests.
            int count = 0;
            foreach (string line in CTestEnv.s_Log)
            {
                count += line.Contains(text) ? 1 : 0;
            }
            return count;
        }

        [Fact]
        public void TwoPlayersChatOnTheLoudspeakerAndInPrivateWithMaskedWordsAndKeptHistory()
        {
            if (InFreshClient()) return;
            // 对方离线时的私聊: 服务器留着, 他进大厅时收到
            LoginToLobby("chatalice");
            // 打错的用户 ID 不是数字: 宿主说一声, 不退出
            Assert.False(m_Host.Deliver("Camera OnOpenPrivateChatPage bob"));
            Type("Camera OnOpenPrivateChatPage " + BOB);
            // The label reads "@Bob: " only after the name for user id 10002 has arrived.
            RunUntil(() => null != GameObject.Find("PrivateName") && "@Bob: " == GameObject.Find("PrivateName").GetComponent<UILabel>().text, "his name from the server");
            Type("Input_Private OnInput hi bob, admin here", "btn_Send OnClick");
            // admin is masked to *** before the line is shown.
            RunUntil(() => CTestEnv.LogContains("screen: chat Alice: hi bob, *** here"), "the private line");

            // Bob logs in only after Alice's private line was sent, so he can receive it only as a
            // message kept while he was offline.
            using (CHostProcess bob = NewPlayerInLobby("chatbob"))
            {
                // 公共频道: 屏蔽词先被遮住要再发, 没有小喇叭就花 100 钻石, 人人都收到
                ChooseChannel(enumChatChannel.enumChatChannel_Public);
                // BtnMsgOK follows the first send, and the disallowed-word hint must be in the log
                // by then. After 30 frames the line is sent and confirmed again.
                Type("Input_Chat OnInput hello GM /smile", "btn_Send OnClick", "BtnMsgOK OnClick");
                Assert.True(CTestEnv.LogContains("screen: hint Your line holds a word that is not allowed"));
                m_Host.RunFrames(30);
                Type("btn_Send OnClick", "BtnMsgOK OnClick");
                bob.WaitFor("screen: loudspeaker Alice: hello *** [UI_Face_01]");
                RunUntil(() => CTestEnv.LogContains("screen: chat Alice: hello *** [UI_Face_01]"), "the public line");
                // Alice had no loudspeaker and 100 diamonds, so the confirmed public line leaves
                // DCash at 0.
                Assert.Equal(0, IHelp.GetMainRole().GetNetProperty().GetInt("DCash", -1));

                // 他从最近联系人里找到她, 看到留言, 回话
                bob.Type("Camera OnClkToChatPage", "btn_Recent OnClick", "ContactList/Controler/item0 OnClick");
                bob.WaitFor("screen: chat Alice: hi bob, *** here");
                bob.Type("Input_Private OnInput hi alice", "btn_Send OnClick");
                // Reopening her private page with Bob is what shows his reply here.
                Type("Camera OnOpenPrivateChatPage " + BOB);
                RunUntil(() => CTestEnv.LogContains("screen: chat Bob: hi alice"), "the reply");
            }

            // 关上聊天页, 记录写进 ChatData/<我>-3-<他>.xml; 再打开时又显示出来
            Type("btn_Close OnClick");
            // The file name puts 3 between the two user ids: 10001-3-10002.xml.
            string history = File.ReadAllText(CIOVar.GetUserRootPath() + "/ChatData/" + ALICE + "-3-" + BOB + ".xml");
            Assert.Contains("hi bob, *** here", history);
            Assert.Contains("hi alice", history);
            int shown = LogCount("screen: chat Bob: hi alice");
            Type("Camera OnOpenPrivateChatPage " + BOB);
            // Reopening must log the reply line again, so its count has to grow past the one taken
            // before.
            RunUntil(() => LogCount("screen: chat Bob: hi alice") > shown, "the history shown again");
            Type("btn_Close OnClick");
        }

        [Fact]
        public void SensitiveWordsAreMaskedWhereverTheyStand()
        {
            if (InFreshClient()) return;
            CTestEnv.Init();
            CSensitiveWordManager words = CSensitiveWordManager.GetInstance();
            // Every occurrence is masked, each as ***.
            Assert.Equal("*** said *** twice: ***", words.FilterSensitiveWord("admin said GM twice: GM"));
            // Masking also works inside a word: badminton loses its admin.
            Assert.Equal("b***ton", words.FilterSensitiveWord("badminton"));
            // Matching is case-sensitive, so gm is not a listed word.
            Assert.False(words.IfExistSensitiveWord("gm is lower case"));
            Assert.Equal("plain words", words.FilterSensitiveWord("plain words"));
        }

        [Fact]
        public void WorldChannelChangeMovesThePlayerAndEachChannelCountsItsOwn()
        {
            if (InFreshClient()) return;
            // Bob is in the lobby before Alice logs in.
            using (CHostProcess bob = NewPlayerInLobby("chatbob"))
            {
                LoginToLobby("chatalice");
                Type("Camera OnClkToChatPage");
                ChooseChannel(enumChatChannel.enumChatChannel_World);
                Type("btn_WorldChannel OnClick", "Input_Channel OnInput 7", "btn_SubmitChannel OnClick");
                // Alone on channel 7 the count is 1; back on channel 1 it is 2, which includes
                // Bob.
                RunUntil(() => "7" == CChatManager.GetInstance().GetWorldChannel() && 1 == CChatManager.GetInstance().GetCurChannelNum(), "channel 7 alone");
                // 世界频道的话经 Yunva 的频道只到同一频道的人: 7 上的这句她自己看到, 1 上的 bob 收不到
                bob.Type("Camera OnClkToChatPage");
                Type("Input_Chat OnInput on seven", "btn_Send OnClick", "BtnMsgOK OnClick");
                RunUntil(() => CTestEnv.LogContains("screen: chat Alice: on seven"), "her line on 7");
                Type("Input_Channel OnInput 1", "btn_SubmitChannel OnClick");
                RunUntil(() => "1" == CChatManager.GetInstance().GetWorldChannel() && 2 == CChatManager.GetInstance().GetCurChannelNum(), "channel 1 with bob");
                Type("Input_Chat OnInput on one", "btn_Send OnClick", "BtnMsgOK OnClick");
                RunUntil(() => CTestEnv.LogContains("screen: chat Alice: on one"), "her line on 1");
                bob.WaitFor("screen: chat Alice: on one");
                // Bob's whole log is searched, so "on seven" must never have reached him.
                Assert.False(bob.LogContains("on seven"));
                Type("btn_Close OnClick");
            }
        }

        [Fact]
        public void LoudspeakerLineTakesALoudspeakerThenHundredDiamondsAndIsNotSentWithout()
        {
            if (InFreshClient()) return;
            LoginToLobby("chatcarol");
            // The chat page is opened only after item 20001 from the seed shows up in Carol's
            // package.
            RunUntil(() => 1 == CPropManager.GetInstance().GetPropAmount(20001), "the package");
            Type("Camera OnClkToChatPage");
            ChooseChannel(enumChatChannel.enumChatChannel_Public);
            // 有小喇叭: 不问, 用掉它
            Type("Input_Chat OnInput first line", "btn_Send OnClick");
            RunUntil(() => CTestEnv.LogContains("screen: loudspeaker Carol: first line"), "the first line");
            RunUntil(() => 0 == CPropManager.GetInstance().GetPropAmount(20001), "the loudspeaker used");
            // While a loudspeaker is held no confirmation box appears, and diamonds stay at 100.
            Assert.False(CTestEnv.LogContains("send this line to everyone for 100 diamonds"));
            Assert.Equal(100, IHelp.GetMainRole().GetNetProperty().GetInt("DCash", -1));

            // 没有了: 问过后花 100 钻石
            m_Host.RunFrames(30);
            Type("Input_Chat OnInput second line", "btn_Send OnClick", "BtnMsgOK OnClick");
            RunUntil(() => CTestEnv.LogContains("screen: loudspeaker Carol: second line"), "the second line");
            Assert.Equal(0, IHelp.GetMainRole().GetNetProperty().GetInt("DCash", -1));

            // 钱也不够: 不发
            m_Host.RunFrames(30);
            Type("Input_Chat OnInput third line", "btn_Send OnClick", "BtnMsgOK OnClick");
            // Carol now has 0 diamonds, so the third line brings the Too few diamonds box, which
            // is then cancelled.
            RunUntil(() => CTestEnv.LogContains("screen: message box [Notice] Too few diamonds"), "the refusal");
            Type("BtnMsgCancel OnClick");
            m_Host.RunFrames(60);
            // After 60 frames the third line must not appear anywhere in the log.
            Assert.False(CTestEnv.LogContains("Carol: third line"));
            Type("btn_Close OnClick");
        }
    }
}
