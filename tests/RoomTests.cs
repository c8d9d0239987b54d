/*
 * Drives two players through one shared CServerProcess fixture. The in-process client creates a
 * password-protected room and owns it, while a second CHostProcess joins from the dance hall's
 * room list. CreateRoomWithPassword must run first so that the room exists before JoinWithPassword
 * looks for it. Each test disposes the joining process when its using block ends. Progress is
 * checked by waiting on scene names, member counts, room net properties and the log lines each
 * process writes.
 */
using System;
using UnityEngine;
using Xunit;
using ZaldaDor.Framework.Scene;

namespace ZaldaDor.Tests
{
    // 房间与等待房间: 两个玩家在同一个服务器替身上, 第一个在本进程, 第二个是 host 进程
    public class RoomTests : CHostDriver, IClassFixture<CServerProcess>
    {
        // 第一个玩家进大厅, 在舞厅建一个有密码的房间, 直到等待房间
        private void CreateRoomWithPassword(string pwd)
        {
            NewRoleInLobby(NewName("Al"));
            Type("Camera OnClkToCreateRoom");
            // The create button only exists once the dance hall has loaded, so the clicks on the
            // next line wait for it.
            RunUntil(() => null != GameObject.Find("BtnCreateRoom"), "the dance hall");
            Type("BtnCreateRoom OnClick", "InputNewRoomName OnInput Alice room", "InputNewRoomPwd OnInput " + pwd, "BtnCreateOK OnClick");
            // This wait passes an explicit limit of 30, unlike the dance-hall wait above; the 30
            // frames after it let the waiting room's widgets appear before callers read RoomName
            // or RoomLocked.
            RunUntil(() => "waitingRoom" == Application.loadedLevelName, "the waiting room", 30);
            m_Host.RunFrames(30);
        }

        // 第二个玩家在舞厅的列表里找到第一个房间, 用密码进去
        private static CHostProcess JoinWithPassword(params string[] pwds)
        {
            // The second player runs in its own host process; the caller owns it and must dispose
            // it, as both tests do with using.
            CHostProcess bob = new CHostProcess();
            bob.NewRoleInLobby(NewName("Bo"));
            bob.Type("Camera OnClkToCreateRoom");
            bob.WaitFor("OnFreshRoomList");
            // Every password repeats the whole join sequence, starting from a click on the first
            // listed room, so one password makes exactly one attempt and any retry is typed by the
            // test itself.
            foreach (string pwd in pwds)
            {
                bob.Type("item1/Room0 OnClick", "BtnDetailJoin OnClick", "InputRoomPwd OnInput " + pwd, "BtnPwdOK OnClick");
            }
            return bob;
        }

        /// <summary>
        /// Counts scene role objects from index 0 upward and stops at the first null, so with the
        /// owner and one guest it returns 2; a gap in the indices would end the count early.
        /// </summary>
        private int RoleCount()
        {
            int count = 0;
            while (null != IHelp.GetSceneManager().GetRoleObj(count))
            {
                ++count;
            }
            return count;
        }

        [Fact]
        public void RoomIsCreatedWithAPasswordAndJoinedWithItAfterAWrongOneIsRefused()
        {
            if (InFreshClient()) return;
            CreateRoomWithPassword("12");
            Assert.Equal("Alice room", GameObject.Find("RoomName").GetComponent<UILabel>().text);
            Assert.True(GameObject.Find("RoomLocked").activeSelf);
            using (CHostProcess bob = JoinWithPassword("99"))
            {
                // A wrong password ("99" against "12") must produce the hint and leave the guest
                // outside the waiting room, which the next assertion checks in its log.
                bob.WaitFor("screen: hint Wrong room password.");
                Assert.False(bob.LogContains("host: scene waitingRoom"));
                // Only the password box is typed again, without the room list steps, so the retry
                // relies on the password window still being open after the refusal.
                bob.Type("InputRoomPwd OnInput 12", "BtnPwdOK OnClick");
                bob.WaitFor("host: scene waitingRoom");
                // The owner sees the join only when its own scene holds two role objects.
                RunUntil(() => 2 == RoleCount(), "the second member");
            }
        }

        [Fact]
        public void OwnerChoosesSceneModeAndSongAndStartsOnlyWhenTheOtherIsReady()
        {
            if (InFreshClient()) return;
            CreateRoomWithPassword("7");
            using (CHostProcess bob = JoinWithPassword("7"))
            {
                bob.WaitFor("host: scene waitingRoom");
                RunUntil(() => 2 == RoleCount(), "the second member");
                Type("BtnChooseScene OnClick", "WndChooseScene/btnNextScene OnClick");
                m_Host.RunFrames(20);
                Type("WndChooseScene/btnOK OnClick", "BtnChooseMode OnClick", "btnModePaopaoCrown OnClick", "WndChooseMode/btnOK OnClick", "BtnChooseMusic OnClick");
                m_Host.RunFrames(30);
                Type("item0/Song2 OnClick", "BtnSongOK OnClick");
                CProperty room = IHelp.GetSceneManager().GetSceneNetProperty();
                // The random flags are read with a default of -1, so the wait cannot pass just
                // because a property is missing; the room must report each value explicitly, such
                // as RandomMusicId 0 and PlayMode 2.
                RunUntil(() => 10002 == room.GetInt("MusicId", 0) && 0 == room.GetInt("RandomMusicId", -1) && 1 == room.GetInt("StageModel", 0) && 0 == room.GetInt("RandomStageModel", -1) && 2 == room.GetInt("PlayMode", 0), "the room's song, scene and mode");
                m_Host.RunFrames(5);
                Assert.Equal("Neon Stage", GameObject.Find("DanceSceneName").GetComponent<UILabel>().text);
                Assert.Equal("Bubble keys, crown", GameObject.Find("DanceModeName").GetComponent<UILabel>().text);
                Assert.Contains("City Lights", GameObject.Find("DanceMusicLevel").GetComponent<UILabel>().text);

                // 只有房主能开始, 而且要别人都准备好
                bob.Type("Wnd_WaitingRoom OnStartDance");
                // The guest invokes the window's start handler directly rather than a button, and
                // this hint is what shows it was refused.
                bob.WaitFor("screen: hint Only the room's owner can do that.");
                Type("BtnStart OnClick");
                // The owner's own refusal appears in this process's log, and the scene must still
                // be the waiting room afterwards.
                RunUntil(() => CTestEnv.LogContains("screen: hint Everyone in the room must be ready first."), "the refusal");
                Assert.Equal("waitingRoom", Application.loadedLevelName);
                bob.Type("BtnReady OnClick");
                // Index 1 is the second role object, here the guest; its ReadyState net property
                // turns 1 after the ready click.
                ISceneRole bobRole = IHelp.GetSceneManager().GetRoleObj(1) as ISceneRole;
                RunUntil(() => 1 == bobRole.GetNetProperty().GetInt("ReadyState", 0), "the other's ready");
                Type("BtnStart OnClick");
                // Starting switches the owner to the loading scene, with the root naming stage as
                // the scene being loaded; the guest must follow into loading as well.
                RunUntil(() => "loading" == Application.loadedLevelName, "the count-down", 10);
                Assert.Equal("stage", CRoot.GetInstance().GetLoadingSceneName());
                bob.WaitFor("host: scene loading");
            }
        }
    }
}
