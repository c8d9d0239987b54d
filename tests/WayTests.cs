/*
 * Four tests walk the client from boot through announcement, login, registration and role creation
 * into the lobby, against a server process shared through the class fixture. Each test returns
 * early when InFreshClient is true, then feeds input lines to Type in the form "ObjectName Event
 * [argument]" and blocks on a predicate with RunUntil, whose second argument names what is
 * awaited. The checks cover loaded scene names, UI label text, network config, the saved account,
 * role properties and the order of scenes loaded.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;
using ZaldaDor.Host;
using ZaldaDor.Framework.Version;
using ZaldaDor.Net;

namespace ZaldaDor.Tests
{
    // 从启动场景到大厅的路, 用输入行驱动客户端, 对着本机的游戏服务器替身
    public class WayTests : CHostDriver, IClassFixture<CServerProcess>
    {
        [Fact]
        public void BootChecksVersionsReadsTheProxyShowsTheAnnouncementAndLoadsLogin()
        {
            if (InFreshClient()) return;
            // Closes the current network connection before m_Host.Start, so the boot path begins
            // with no open connection.
            CRoot.GetInstance().GetNetControl().Close();
            m_Host.Start();
            RunUntil(() => null != GameObject.Find("WndMsgBox"), "the announcement");
            uiMessageBox box = GameObject.Find("WndMsgBox").GetComponent<uiMessageBox>();
            Assert.Contains("Welcome to ZaldaDor", box.m_LabelText.text);
            Assert.Equal("start", Application.loadedLevelName);
            // Zero is the fallback argument, so a missing key fails this equality instead of
            // passing by accident.
            Assert.Equal(2001, CNetServerConfig.GetInstance().GetConfigInt("logicServerPort", 0));
            // 资源版本库: 服务器的版本 1 已合并, 版本 2 不存在, 更新结束
            Assert.True(CVersionManager.GetInstance().IfDone());
            Assert.True(1 <= CVersionDB.GetInstance().GetLocalDBVersion());
            Type("BtnMsgOK OnClick");
            RunUntil(() => "Login" == Application.loadedLevelName, "Login");
        }

        [Fact]
        public void AccountIsRegisteredKeptInItsFileAndAWrongPasswordIsRefused()
        {
            if (InFreshClient()) return;
            BootToLogin();
            string acc = NewAccount();
            Type("BtnLoginManager OnClick", "BtnGoRegister OnClick", "InputRegAccount OnInput " + acc, "InputRegSecret OnInput pw1", "BtnRegisterAcc OnClick");
            RunUntil(() => "loading" == Application.loadedLevelName || "createRole" == Application.loadedLevelName, "role creation");
            string savedAcc = string.Empty, savedSecret = string.Empty;
            // A new CAccManager reads back the stored current account, so the check covers what
            // was saved and not state held by a live object.
            new ZaldaDor.CAccManager().GetCurAcc(ref savedAcc, ref savedSecret);
            Assert.Equal(acc, savedAcc);
            Assert.Equal("pw1", savedSecret);

            // A second boot with a wrong password must leave the client on Login, with the
            // server's refusal code written to the log.
            BootToLogin();
            Type("BtnLoginManager OnClick", "InputAccount OnInput " + acc, "InputSecret OnInput wrong", "BtnLoginAcc OnClick");
            RunUntil(() => null != GameObject.Find("WndMsgHint"), "the refusal");
            Assert.Equal("Login", Application.loadedLevelName);
            Assert.True(CTestEnv.LogContains("Server Error Code : 1003"));
        }
    

        [Fact]
        public void NewAccountCreatesARoleWithACheckedRandomNameAndEntersTheGame()
        {
            if (InFreshClient()) return;
            BootToLogin();
            RegisterNewAccount();
            Type("BtnSubmit OnClick");
            // Submitting before a sex is chosen raises a message box; it is dismissed and female
            // is picked, which the Sex check below expects as 1.
            RunUntil(() => null != GameObject.Find("WndMsgBox"), "the sex refusal");
            Type("BtnMsgOK OnClick", "BtnFemale OnClick");
            UILabel label = GameObject.Find("InputName/Label").GetComponent<UILabel>();
            // The label text is taken before the random name request, so the wait below ends only
            // once the text has changed.
            string empty = label.text;
            Type("BtnRandomName OnClick");
            RunUntil(() => label.text != empty, "a checked random name");
            string name = label.text;
            // The scene count is taken before submitting, so ScenesSince(before) lists,
            // space-separated, only the scenes loaded after it.
            int before = ScenesLoaded();
            Type("BtnSubmit OnClick");
            RunUntil(() => enumNetState.enumNetStateLogonLobby == CRoot.GetInstance().GetNetControl().GetNetState(), "the lobby login");
            Assert.Equal(name, IHelp.GetMainRole().GetNetProperty().GetWideStr("Name", string.Empty));
            Assert.Equal(1, IHelp.GetMainRole().GetNetProperty().GetInt("Sex", -1));
            RunUntil(() => "Introduction" == Application.loadedLevelName, "the tutorial");
            Type("BtnPause OnClick", "BtnEnd OnClick");
            RunUntil(() => "Personal" == Application.loadedLevelName, "the lobby");
            Assert.Equal("loading Introduction loading Personal", ScenesSince(before));
        }

        [Fact]
        public void ReturningAccountGoesThroughLoadingIntoTheLobbyWithoutRoleCreation()
        {
            if (InFreshClient()) return;
            BootToLogin();
            RegisterNewAccount();
            // The name gets the first four hex digits of a new GUID, for example "Bob3f9a", so
            // repeated runs use different names.
            Type("BtnMale OnClick", "InputName OnInput Bob" + Guid.NewGuid().ToString("N").Substring(0, 4), "BtnSubmit OnClick");
            RunUntil(() => "loading" == Application.loadedLevelName, "loading");

            BootToLogin();
            int before = ScenesLoaded();
            // The account from the first session is started directly, and the expected sequence
            // "loading Personal" shows no role creation or tutorial scene.
            Type("BtnLoginStart OnClick");
            RunUntil(() => "Personal" == Application.loadedLevelName, "the lobby");
            Assert.Equal("loading Personal", ScenesSince(before));
            Assert.NotNull(GameObject.Find("UI Root (2D)/Camera").GetComponent<ScenePersonalMainPage>());
        }
    }
}
