/*
 * Checks the lobby against the test game server: the main page with its newbie guide and music,
 * the guide continuing on a later login, the activity bill shown on a new launch, the mail
 * reminder dot, and the menu opened on another player. Guide returns the guide's text only while
 * its background is active, so null means no guide step is showing. A new launch is a separate
 * CHostProcess, checked through its logged output.
 */
using UnityEngine;
using Xunit;
using ZaldaDor.Framework;
using ZaldaDor.Logic;

namespace ZaldaDor.Tests
{
    // 大厅: 页面、新手引导、音乐、提醒、玩家菜单, 用输入行驱动, 对着游戏服务器替身
    public class LobbyTests : CHostDriver, IClassFixture<CServerProcess>
    {
        private static string Guide()
        {
            UserGuideManager guide = UserGuideManager.Instance;
            return guide.m_BG.activeSelf ? guide.m_Text.text : null;
        }

        private static AudioSource Music()
        {
            return GameObject.Find("MainCamera/Audio").GetComponent<AudioSource>();
        }

        [Fact]
        public void MainPageShowsItsGuideAndMusicAReturningRoleGoesOnWithTheGuideAndThenSeesTheActivityBills()
        {
            if (InFreshClient()) return;
            // The account name is kept so a later, separate launch can log in to the same role.
            string acc = NewRoleInLobby(NewName("Pg"));
            Assert.Equal(enumPersonPage.PersonPage_Main, CDelayBindWndCtrl.GetInstance().GetActivePage());
            Assert.True(GameObject.Find("UI Root (2D)/Camera/Wnd_GameStart").activeInHierarchy);
            Assert.False(CDelayBindWndCtrl.GetInstance().IfInCoroutine);

            // 新角色: 引导第 1 步的三个小步, 第二步点了下一首歌; 第 1 步做完存在服务器
            RunUntil(() => "This is you. Drag to turn around, tap to go on." == Guide(), "the guide's first step");
            // Two taps move through the first step's parts to its last one.
            Type("BG OnClick", "BG OnClick");
            RunUntil(() => "When you are ready, Start leads to the dance." == Guide(), "the step's last part");
            RunUntil(() => 1 == IHelp.GetMainRole().GetNetProperty().GetInt("NewbieGuideStep", 0), "the step saved");
            Type("BG OnClick");
            Assert.Null(Guide());

            // 音乐: 暂停、继续、下一首 (另一首歌)
            RunUntil(() => Music().isPlaying, "the lobby music");
            AudioClip song = Music().clip;
            Type("BtnPauseMusic OnClick");
            // Pausing and resuming take effect within the Type call, so no wait is needed.
            Assert.False(Music().isPlaying);
            Type("BtnPauseMusic OnClick");
            Assert.True(Music().isPlaying);
            Type("BtnNextMusic OnClick");
            RunUntil(() => Music().isPlaying && song != Music().clip, "the next song");

            // 再登录: 第 1 步不再出现, 接着是第 2 步
            LoginAgainToLobby();
            RunUntil(() => null != Guide(), "the guide");
            Assert.Equal("Tap Start to choose how to dance.", Guide());
            Type("BG OnClick");
            Assert.Equal("That is all. Have a good dance!", Guide());
            // Finishing the second step saves step 3.
            RunUntil(() => 3 == IHelp.GetMainRole().GetNetProperty().GetInt("NewbieGuideStep", 0), "the second step saved");
            Type("BG OnClick");

            // 引导做完: 下次启动 (活动海报一次启动只开一次) 登录, 大厅先开活动海报, 关掉回到主页面
            using (CHostProcess again = new CHostProcess())
            {
                again.WaitFor("screen: message box");
                again.Type("BtnMsgOK OnClick");
                again.WaitFor("host: scene Login");
                again.Type("BtnLoginManager OnClick", "InputAccount OnInput " + acc, "InputSecret OnInput pw1", "BtnLoginAcc OnClick");
                again.WaitFor("Wnd_ActivityBill");
                // The new launch must log no first-step guide text.
                Assert.False(again.LogContains("screen: guide: This"));
                again.Type("BtnBillClose OnClick");
                again.WaitFor("Wnd_GameStart");
            }
        }

        [Fact]
        public void NewRoleSeesTheWelcomeMailReminderUntilTheMailPageClearsIt()
        {
            if (InFreshClient()) return;
            NewRoleInLobby(NewName("Rm"));
            string dot = "UI Root (2D)/Camera/Wnd_GameStart/Menu/NewMessageSign";
            RunUntil(() => null != GameObject.Find(dot), "the mail's red dot");

            // 邮件页 (ScenePersonalWndMessage) 打开、看过系统邮件时那样: 提醒删掉 (940); 回到主页面, 红点没了
            CSignsManager.GetInstance().SetCurrentPageType(enumPersonPage.PersonPage_Message);
            CDataArray system = new CDataArray();
            system.Push((int)enumMessageType.enumMessageType_System);
            CSignsManager.GetInstance().DeleteSigns(system);
            CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_Main);    // 返回按钮 (OnClkReturn2MainPage)
            m_Host.RunFrames(30);
            Assert.Null(GameObject.Find(dot));

            // The dot stays gone after another login, so clearing it outlasts the session.
            LoginAgainToLobby();
            m_Host.RunFrames(60);
            Assert.Null(GameObject.Find(dot));
        }
    }

    public class PlayerMenuTests : CHostDriver, IClassFixture<CServerProcess>
    {
        [Fact]
        public void MenuOnAnotherPlayerShowsItsItemsGetsItsClothesAndOpensTheInteractions()
        {
            if (InFreshClient()) return;
            string name2 = NewName("Mn");
            using (CHostProcess player2 = new CHostProcess())
            {
                player2.NewRoleInLobby(name2);
                NewRoleInLobby(NewName("Me"));
                // The other role's id is taken as one less than this role's, which holds when the
                // server numbers new roles in order and player2's role was made just before.
                long id2 = IHelp.GetMainRole().GetUserId() - 1;
                CAvatarEquipManager.GetInstance().ClearAll();   // 之前的服务器替身上的同号角色不算

                // 好友列表的行点开菜单时那样 (ScenePersonalWndFriends)
                CMenuManager.GetInstance().OnShowMenu(MainMenuType.MAIN_MENU_TYPE_FRIEND, id2, name2);
                m_Host.RunFrames(2);
                Assert.Equal("View card", GameObject.Find("Wnd_Menu/List0/Controler/item0/Desc").GetComponent<UILabel>().text);
                // A row at item6 means the menu lists at least seven items.
                Assert.NotNull(GameObject.Find("Wnd_Menu/List0/Controler/item6"));
                RunUntil(() => 0 == CAvatarEquipManager.GetInstance().GetAvatarInfo(id2).GetSex(), "the other's clothes (0x403)");

                // Item 3 opens a second menu level, List1.
                Type("Wnd_Menu/List0/Controler/item3 OnClick");
                Assert.Equal("Hug", GameObject.Find("Wnd_Menu/List1/Controler/item1/Desc").GetComponent<UILabel>().text);
                // The first mask tap closes the second level and the next one closes the menu,
                // leaving the main page active.
                Type("MenuMask OnClick", "MenuMask OnClick");
                Assert.Null(GameObject.Find("Wnd_Menu"));
                Assert.Equal(enumPersonPage.PersonPage_Main, CDelayBindWndCtrl.GetInstance().GetActivePage());
            }
        }
    }
}
