/*
 * Sets up servers with prepared saved state and drives the client through titles, renaming,
 * dance-action purchases, system settings with account switching, and platform start-up failures.
 * CSettingsServerProcess writes a state.json into a fresh temp directory and passes it with
 * --data. Each of its five accounts, all with password pw, therefore logs straight into a role in
 * a known condition. SettingsTests logs in by account through LoginToLobby and checks results
 * through the main role's net properties, the card and customization managers, labels and log
 * lines. CPlatformServerProcess instead turns on activation codes and a newer app version for
 * PlatformTests.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using ZaldaDor.Logic;
using ZaldaDor.Net.Protocol;

namespace ZaldaDor.Tests
{
    // 服务器替身带着保存的状态启动: 有称号 1 与 3 的角色 (周排行给的), 带一张改名卡的角色, 名字已被占用的角色,
    // 一个跳舞的角色 (1000 金币, 100 钻石)
    public class CSettingsServerProcess : CServerProcess
    {
        /// <summary>
        /// StateDir is evaluated to build the base constructor's arguments, so the directory and
        /// file are written before the base constructor runs.
        /// </summary>
        public CSettingsServerProcess() : base(new[] { "--data", StateDir() })
        {
        }

        /// <summary>
        /// Builds one role's JSON by hand, giving every role the same props, 1000 GCash and 100
        /// DCash among them. extra is pasted right after Props, so it must be empty or begin with a
        /// comma, as the callers' titles, items and Welcomed flags do.
        /// </summary>
        static string Role(long id, string name, string extra)
        {
            return "{ \"UserId\": " + id + ", \"Props\": { \"Name\": \"" + name + "\", \"Sex\": \"1\", \"Model\": \"1\", \"Level\": \"1\", \"Tili\": \"0\", \"MaxTili\": \"100\", \"Vip\": \"0\", "
                + "\"GCash\": \"1000\", \"DCash\": \"100\", \"Fashion\": \"0\", \"mbship_lv\": \"0\", \"Title\": \"0\", \"HeadPhoto\": \"0\", \"IsRecharge\": \"0\" }" + extra + " }";
        }

        static string StateDir()
        {
            // A GUID in the directory name gives each fixture instance its own state, so one run's
            // saved changes do not reach another's.
            string dir = Path.Combine(Path.GetTempPath(), "zaldador-settings-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string accounts = string.Empty;
            string[] names = { "titled", "renamer", "taken", "dancer", "setter" };
            for (int i = 0; i < names.Length; ++i)
            {
                // Account i gets UserId 10001 + i, so titled is 10001 and setter is 10005,
                // matching the ids passed to Role below; the comma is written only before the
                // second and later entries.
                accounts += (0 < i ? ", " : string.Empty) + "{ \"Name\": \"" + names[i] + "\", \"Secret\": \"pw\", \"UserId\": " + (10001 + i) + ", \"Activated\": true }";
            }
            // RankWeek is the ISO year and two-digit ISO week of the moment this runs, formatted
            // as the year, a dash and, for week 7, "07".
            File.WriteAllText(Path.Combine(dir, "state.json"), "{ \"Accounts\": [ " + accounts + " ], \"Roles\": [ "
                + Role(10001, "Tia", ", \"Titles\": [ 1, 3 ], \"Welcomed\": true") + ", "
                + Role(10002, "Ren", ", \"Items\": [ { \"ConfigId\": 6, \"ItemId\": 9001, \"Count\": 1 } ], \"Welcomed\": true") + ", "
                + Role(10003, "Taken", string.Empty) + ", " + Role(10004, "Dee", ", \"Welcomed\": true") + ", " + Role(10005, "Sam", ", \"Welcomed\": true")
                + " ], \"NextItemId\": 9100, \"RankWeek\": \"" + System.Globalization.ISOWeek.GetYear(DateTime.Now) + "-" + System.Globalization.ISOWeek.GetWeekOfYear(DateTime.Now).ToString("00") + "\" }");
            return dir;
        }
    }

    // 称号, 改名, 舞蹈动作定制, 系统设置与切换账号
    public class SettingsTests : CHostDriver, IClassFixture<CSettingsServerProcess>
    {
        /// <summary>
        /// Reads an integer net property of the logged-in role, giving 0 when it is absent.
        /// </summary>
        static int Prop(string name)
        {
            return IHelp.GetMainRole().GetNetProperty().GetInt(name, 0);
        }

        static string Text(string path)
        {
            GameObject obj = GameObject.Find(path);
            // Returns null rather than throwing when the object is not there, so RunUntil
            // conditions can poll before the window exists.
            return null == obj ? null : obj.GetComponent<UILabel>().text;
        }

        /// <summary>
        /// Logs in through the account page with the shared password pw, then runs 30 more frames
        /// after the lobby scene loads before the caller types anything.
        /// </summary>
        void LoginToLobby(string account)
        {
            BootToLogin();
            Type("BtnLoginManager OnClick", "InputAccount OnInput " + account, "InputSecret OnInput pw", "BtnLoginAcc OnClick");
            RunUntil(() => "Personal" == Application.loadedLevelName, "the lobby");
            m_Host.RunFrames(30);
        }

        [Fact]
        public void TitleIsChosenOnTheCardAndShownInTheRoomButOneNotOwnedIsRefused()
        {
            if (InFreshClient()) return;
            LoginToLobby("titled");
            long id = IHelp.GetMainRole().GetUserId();
            Type("Camera OnClkMyCard");
            // The card is polled until the card manager holds one for this user id.
            RunUntil(() => null != logicCardManager.GetInstance().GetUserCardInfo(id), "the card");
            Type("Btn_Edit OnClick", "Btn_Title OnClick");
            // The saved role owns titles 1 and 3, so the list shows the second entry as not owned.
            RunUntil(() => CTestEnv.LogContains("screen: titles | Champion | Runner-up (not owned) | Third"), "the titles owned");

            // 第三名: 戴上, 保存; 名片上是它
            Type("TitleList/Controler/item2 OnClickTitleItem", "BtnWearTitle OnClick", "BtnCloseTitleList OnClick", "Btn_Save OnClick");
            RunUntil(() => 3 == Prop("Title"), "the title worn");
            // Wearing is checked twice: the role's Title property and the card's title id must
            // both become 3.
            RunUntil(() => 3 == logicCardManager.GetInstance().GetUserCardInfo(id).GetInt(enumCardParams.enumCardParam_TitleID, 0), "the card's title");

            // 没有的称号 (亚军): 戴的按钮关着, NGUI 不给它点击; 签名存了, 称号不变
            Type("Btn_Edit OnClick", "Btn_Title OnClick", "TitleList/Controler/item1 OnClickTitleItem");
            // Deliver reports false when the disabled button takes no touch, and the host logs the
            // reason.
            Assert.False(m_Host.Deliver("BtnWearTitle OnClick"));
            Assert.True(CTestEnv.LogContains("host: BtnWearTitle is disabled: NGUI gives it no touch"));
            Type("BtnCloseTitleList OnClick", "InputCardSign OnInput Third place", "Btn_Save OnClick");
            RunUntil(() => "Third place" == logicCardManager.GetInstance().GetUserCardInfo(id).GetWideStr(enumCardParams.enumCardParam_ProfileSign), "the signature saved");
            // Saving the signature keeps the title worn earlier at 3.
            Assert.Equal(3, Prop("Title"));

            // 房间里头上画着它
            Type("Camera OnClkToCreateRoom", "BtnCreateRoom OnClick", "InputNewRoomName OnInput Tia room", "BtnCreateOK OnClick");
            // Creating a room moves into the waiting room, where the title is drawn over the head
            // of the role named Tia.
            RunUntil(() => CTestEnv.LogContains("screen: titles over the heads: Tia titled Third"), "the title in the room");
        }

        [Fact]
        public void RenameCardRenamesButATakenOrBadNameIsRefusedAndATakenRandomNameIsCheckedAgain()
        {
            if (InFreshClient()) return;
            LoginToLobby("renamer");
            Type("Camera OnClkToMyPackage", "BtnPageProp OnClick");
            RunUntil(() => "Rename card" == Text("PkgList/Controler/item0/Obj0/UIRoot/Name"), "the rename card in the package");
            Type("PkgList/Controler/item0/Obj0 OnItemPress", "item0/Obj0/UIRoot/ActiveRoot/BtnUse OnClick");
            RunUntil(() => null != GameObject.Find("Wnd_ChangeName/Root/Confirm"), "the rename window");

            // The saved state holds a role named Taken, so this request gets the taken-name hint.
            Type("InputNewName OnInput Taken", "Wnd_ChangeName/Root/Confirm OnClick");
            RunUntil(() => CTestEnv.LogContains("screen: hint This name is already taken."), "the taken name refused");
            Type("InputNewName OnInput Bad!", "Wnd_ChangeName/Root/Confirm OnClick");
            // Bad! contains a symbol; the refusal hint carries code 5.
            RunUntil(() => CTestEnv.LogContains("screen: hint A name has 1 to 16 letters, digits or _ (code 5)."), "the symbol refused");
            // Neither refusal spends the rename card, config id 6 from the saved state.
            Assert.Equal(1, CPropManager.GetInstance().GetPropAmount(6));

            // 随机名字: 服务器说已被占用, 就换一个再查 (至多三次)
            CChangeNameManager.GetInstance().RecieveCheckNameMsgFromServer(new SMsgCheckNameResult { result = 1 });
            // The wait passes once the input holds a nonempty name other than the one last typed.
            RunUntil(() => !string.IsNullOrEmpty(Text("InputNewName/Label")) && "Bad!" != Text("InputNewName/Label"), "another random name checked");

            string name = NewName("Ren");
            Type("InputNewName OnInput " + name, "Wnd_ChangeName/Root/Confirm OnClick");
            RunUntil(() => name == IHelp.GetMainRole().GetNetProperty().GetWideStr("Name", string.Empty), "the new name");
            // Only after the rename succeeds does the card's count reach 0 and the window close.
            RunUntil(() => 0 == CPropManager.GetInstance().GetPropAmount(6) && null == GameObject.Find("Wnd_ChangeName/Root/Confirm"), "the card used, the window closed");
        }

        [Fact]
        public void DanceActionsAreBoughtAndOneIsWornAtATimeButAVipActionIsRefused()
        {
            if (InFreshClient()) return;
            LoginToLobby("dancer");
            Type("Camera OnClkMyCard", "Btn_Customization OnClick");
            // The listing shows three actions with prices and currencies; the dancer role starts
            // with 1000 gold and 100 diamonds.
            RunUntil(() => CTestEnv.LogContains("screen: dance actions | item0 Moonwalk 300 gold (buy) | item1 Windmill 20 diamond (buy) | item2 Robot 500 gold VIP (buy)"), "the actions");

            Type("ActionList/Controler/item0/BtnAction OnClick");
            // The first click buys, leaving 1000 - 300 = 700 gold with action 7 owned; a second
            // click on the owned action wears it.
            RunUntil(() => 700 == Prop("GCash") && CCustomizationManager.GetInstance().GetItemListPtr(enumCustomizationType.DanceShowAction).GetItemByID(7).IsOwned, "the moonwalk bought");
            Type("ActionList/Controler/item0/BtnAction OnClick");
            RunUntil(() => 7 == Prop("DanceShowAction"), "the moonwalk worn");

            // 第二个: 穿上它, 第一个就脱下了
            Type("ActionList/Controler/item1/BtnAction OnClick");
            // The windmill costs diamonds: 100 - 20 = 80.
            RunUntil(() => 80 == Prop("DCash") && CCustomizationManager.GetInstance().GetItemListPtr(enumCustomizationType.DanceShowAction).GetItemByID(8).IsOwned, "the windmill bought");
            Type("ActionList/Controler/item1/BtnAction OnClick");
            RunUntil(() => 8 == Prop("DanceShowAction"), "the windmill worn");
            CustomItemList actions = CCustomizationManager.GetInstance().GetItemListPtr(enumCustomizationType.DanceShowAction);
            // Wearing action 8 takes off 7, so exactly one of the two is worn.
            RunUntil(() => actions.GetItemByID(8).IsEquiped && !actions.GetItemByID(7).IsEquiped, "one worn at a time");

            // VIP 1 的动作: 拒绝, 金币不动
            Type("ActionList/Controler/item2/BtnAction OnClick");
            RunUntil(() => CTestEnv.LogContains("screen: hint Your VIP level is too low for this action."), "the VIP action refused");
            // The refused VIP purchase leaves gold at 700 and action 9 unowned.
            Assert.Equal(700, Prop("GCash"));
            Assert.False(actions.GetItemByID(9).IsOwned);
        }

        [Fact]
        public void SettingsAreSavedAndStillThereAfterARestartAndTheAccountSwitchGoesBackToLogin()
        {
            if (InFreshClient()) return;
            string data = Path.Combine(Path.GetTempPath(), "zaldador-setter-" + Guid.NewGuid().ToString("N"));
            UnityPlayer.PersistentDataPath = data;      // 这个玩家自己的数据目录: 设置不留给别的测试
            LoginToLobby("setter");
            Type("Camera OnClkToSystemSet");
            // A fresh data directory starts with vibrator, MIDI and accept on and download mode
            // off.
            RunUntil(() => CTestEnv.LogContains("screen: settings CbVibrator on CbPlayMidi on CbDownMode off CbAccept on"), "the settings page");
            Type("CbVibrator OnClick", "CbDownMode OnClick", "BtnSystemSetClose OnClick");
            Assert.False(IHelp.GetAccManager().IfVibrator());
            // Toggling both boxes and closing writes Account.bytes in the data directory: the
            // vibrator, on, becomes 0 and download mode, off, becomes 1.
            Assert.Contains("vibrator=\"0\" downMode=\"1\"", File.ReadAllText(Path.Combine(data, "Account.bytes")));

            // 切换账号: 没有平台 SDK, 回到登录, 账号页; 没人登录
            Type("Camera OnClkToSystemSet", "BtnChangeAccount OnClick");
            // The switch may show a message box first or go straight to Login, so either ends this
            // wait.
            RunUntil(() => null != GameObject.Find("WndMsgBox") || "Login" == Application.loadedLevelName, "the start again");
            Type("BtnMsgOK OnClick");
            RunUntil(() => "Login" == Application.loadedLevelName, "Login");
            Type("BtnLoginManager OnClick");
            Assert.NotNull(GameObject.Find("PageAccount"));
            // After the switch the account page is shown and no network link is alive.
            Assert.False(CRoot.GetInstance().GetNetControl().IsLinkAlive());

            // 重新启动 (另一个进程, 同一数据目录): 设置还在
            using (CHostProcess again = new CHostProcess(data))
            {
                // This second host process uses the same data directory, so its settings page must
                // show vibrator off and download mode on, read back from the saved file.
                again.WaitFor("screen: message box");
                again.Type("BtnMsgOK OnClick");
                again.WaitFor("host: scene Login");
                again.Type("BtnLoginStart OnClick");
                again.WaitFor("screen: pages Wnd_Speaker Wnd_GameStart");
                again.Type("Camera OnClkToSystemSet");
                again.WaitFor("screen: settings CbVibrator off CbPlayMidi on CbDownMode on CbAccept on");
            }
        }
    }

    // 服务器替身要新账号的激活码, 且有新版本的应用
    public class CPlatformServerProcess : CServerProcess
    {
        /// <summary>
        /// Turns on activation codes and offers app version 2.0.0 to clients.
        /// </summary>
        public CPlatformServerProcess() : base(new[] { "--activation", "on", "--app-version", "2.0.0" })
        {
        }
    }

    // 平台: 自动更新没有更新服务, 激活码被拒绝, 平台 SDK 的登录没人应
    public class PlatformTests : CHostDriver, IClassFixture<CPlatformServerProcess>
    {
        [Fact]
        public void UpdateCheckFailsAndTheStartGoesOnAnActivationCodeIsRefusedAndTheSdkSignsNobodyIn()
        {
            if (InFreshClient()) return;
            m_Host.Start();
            // With no update service reachable, the start shows the failed-check notice and goes
            // on.
            RunUntil(() => CTestEnv.LogContains("screen: message box [Notice] The update could not be checked."), "the update error");
            // 更新的确认框点了取消: 不下载
            CDataArray update = new CDataArray();
            update.Push("2.0.0");
            update.Push("An update of 1.0 MB is ready.");
            new GameObject("update").AddComponent<CAutoUpdate>().OnContinueUpdate(false, update);
            Assert.False(CTestEnv.LogContains("device: AutoUpdate downloadUpdate("));
            Type("BtnMsgOK OnClick");
            // Closing the notice leads to the announcement box, and closing that reaches Login.
            RunUntil(() => CTestEnv.LogContains("screen: message box [Announcement]"), "the announcement");
            Type("BtnMsgOK OnClick");
            RunUntil(() => "Login" == Application.loadedLevelName, "Login");

            // Registering a new account while activation is on leads to the activation page.
            Type("BtnLoginManager OnClick", "BtnGoRegister OnClick", "InputRegAccount OnInput " + NewAccount(), "InputRegSecret OnInput pw", "BtnRegisterAcc OnClick");
            RunUntil(() => null != GameObject.Find("PageActivation"), "the activation page");
            Type("InputActivationCode OnInput ABCD-1234", "btnOK OnClick");
            RunUntil(() => CTestEnv.LogContains("screen: message box [Notice] This activation code is not valid."), "the code refused");
            Type("BtnMsgOK OnClick");
            Assert.NotNull(GameObject.Find("PageActivation"));
            // After the refusal the page stays open, its code input is emptied and the scene is
            // still Login.
            Assert.Equal(string.Empty, GameObject.Find("InputActivationCode/Label").GetComponent<UILabel>().text);
            Assert.Equal("Login", Application.loadedLevelName);

            // 平台 SDK 开着: 登录交给 SDK, 那边没人, 谁也没登录
            Type("btnClose OnClick");
            // With the component enabled, the start button goes through the SDK's login, which
            // shows up as a device log line; with nobody answering, the scene stays Login.
            GameObject.Find("prironorApi").GetComponent<CPriroNorApi>().SetEnable(true);
            Type("BtnLoginStart OnClick");
            m_Host.RunFrames(30);
            Assert.True(CTestEnv.LogContains("device: PriroNor showLogin("));
            Assert.Equal("Login", Application.loadedLevelName);
        }
    }
}
