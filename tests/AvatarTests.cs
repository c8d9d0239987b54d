/*
 * Checks avatars in scenes: the two models on the role creation screen with their clips and
 * clothes, the new role in the lobby, and a paired interaction between two players in a waiting
 * room. The first test drives only this process. The second adds a second client in a
 * CHostProcess, typing its input lines and waiting on its log, while this process is stepped with
 * RunUntil. Animation state is read through PlayingClip, and clothes through the role lines
 * clients log.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using ZaldaDor.Framework.Scene;

namespace ZaldaDor.Tests
{
    // 场景里的角色: 模型、衣服、动画, 用输入行驱动客户端, 对着本机的游戏服务器替身
    public class AvatarTests : CHostDriver, IClassFixture<CServerProcess>
    {
        /// <summary>
        /// Gives the name of the Animation component's clip only while the component is playing. A
        /// role without the component, or one not playing, gives null, which fails any clip
        /// comparison.
        /// </summary>
        private static string PlayingClip(ISceneRole role)
        {
            Animation anim = role.GetTransform().GetComponent<Animation>();
            return null != anim && anim.isPlaying ? anim.clip.name : null;
        }

        [Fact]
        public void RoleCreationShowsAndSwitchesBothAvatarsAndTheLobbyShowsTheNewRoleInItsClothes()
        {
            if (InFreshClient()) return;
            BootToLogin();
            RegisterNewAccount();
            // Only lines logged after this mark are searched for exceptions, so earlier lines in
            // the log do not count.
            int mark = CTestEnv.s_Log.Count;
            m_Host.RunFrames(10);
            // On the role creation screen the two avatars are looked up by user ids 0 and 1: the
            // boy and the girl.
            ISceneRole boy = IHelp.GetSceneManager().FindRoleByUserID(0);
            ISceneRole girl = IHelp.GetSceneManager().FindRoleByUserID(1);
            Assert.True(boy.IsValid() && girl.IsValid());
            Vector3 pos = Vector3.zero;
            Quaternion rot = Quaternion.identity;
            Assert.NotNull(boy.GetChildBoneTrans("Bip01 Head", ref pos, ref rot));
            Assert.True(boy.GetModelItem((int)enumModelCategory.CategoryCoat).IsValid());
            Assert.Equal("b_standby01", PlayingClip(boy));

            // Type has already run 20 frames, so each assert reads the clip after that. Choosing
            // one sex plays its entry clip and puts the other avatar back to standby.
            Type("BtnMale OnClick");
            Assert.Equal("b_enterstage", PlayingClip(boy));
            Type("BtnFemale OnClick");
            Assert.Equal("g_enterstage", PlayingClip(girl));
            Assert.Equal("b_standby01", PlayingClip(boy));
            Assert.DoesNotContain(CTestEnv.s_Log.Skip(mark), line => line.Contains("Exception"));

            string name = NewName("Eve");
            // BtnFemale was the last sex clicked, so the created role is female, and the lobby
            // line expected below shows g_standby01.
            Type("InputName OnInput " + name, "BtnSubmit OnClick");
            RunUntil(() => "Introduction" == Application.loadedLevelName, "the tutorial");
            m_Host.RunFrames(10);
            Type("BtnPause OnClick", "BtnEnd OnClick");
            RunUntil(() => "Personal" == Application.loadedLevelName, "the lobby");
            RunUntil(() => CTestEnv.LogContains("screen: role " + name + " (mainRole), clothes 20200004 20700019 21300029 21500003, plays g_standby01"), "the main role in its clothes");
            // In the lobby the main role's transform must hang under the RoleStand object.
            Assert.Equal("RoleStand", IHelp.GetMainRole().GetTransform().parent.name);
        }

        // 两个玩家在一个等待房间: 第二个 (男, host 进程) 点第一个 (女, 本进程) 的角色, 从菜单邀请握手;
        // 第一个接受, 两边都播放这对动作; 再邀请一次, 拒绝了就什么也不播
        [Fact]
        public void TwoPlayersInAWaitingRoomPlayAnAcceptedInteractionOnBothSidesAndNotARefusedOne()
        {
            if (InFreshClient()) return;
            NewRoleInLobby(NewName("Al"));
            Type("Camera OnClkToCreateRoom");
            RunUntil(() => null != GameObject.Find("BtnCreateRoom"), "the dance hall");
            Type("BtnCreateRoom OnClick", "InputNewRoomName OnInput Alice room", "BtnCreateOK OnClick");
            // Room creation and the scene load get 30 seconds instead of RunUntil's default 20.
            RunUntil(() => "waitingRoom" == Application.loadedLevelName, "the waiting room", 30);
            ISceneRole alice = IHelp.GetMainRole();
            // The using block kills the second client's process tree at the end, even when an
            // assert inside fails.
            using (CHostProcess bob = new CHostProcess())
            {
                bob.NewRoleInLobby(NewName("Bo"));
                bob.Type("Camera OnClkToCreateRoom");
                bob.WaitFor("OnFreshRoomList");
                // Bob joins Room0 under the list's item1 entry through its detail page. The later
                // waits pass only if that room is Alice's.
                bob.Type("item1/Room0 OnClick", "BtnDetailJoin OnClick");
                bob.WaitFor("host: scene waitingRoom");
                // Bob's log must show a role in the clothes of Alice's female role, standing,
                // before Alice looks for him.
                bob.WaitFor(", clothes 20200004 20700019 21300029 21500003, plays g_standby01");
                // In Alice's scene the second member is role object 1, and the cast below needs it
                // to be a scene role.
                RunUntil(() => null != IHelp.GetSceneManager().GetRoleObj(1) && IHelp.GetSceneManager().GetRoleObj(1).IsValid(), "the second member");
                ISceneRole bobRole = (ISceneRole)IHelp.GetSceneManager().GetRoleObj(1);

                // Bob clicks Alice's role object, named role plus her user id, then menu list 0
                // item 3 and list 1 item 0. The same three lines are reused for the second
                // invitation.
                string[] invite = { "role" + alice.GetUserId() + " OnClick", "Wnd_Menu/List0/Controler/item3 OnClick", "Wnd_Menu/List1/Controler/item0 OnClick" };
                bob.Type(invite);
                RunUntil(() => CTestEnv.LogContains("invites you: Shake hands. Accept?"), "the invitation");
                Type("BtnMsgOK OnClick");
                // After acceptance Alice plays the _r clip and Bob's role the _s clip. Bob's waits
                // check the same pair from his side, his own role first.
                RunUntil(() => "shakehands_b2g_r" == PlayingClip(alice) && "shakehands_b2g_s" == PlayingClip(bobRole), "the interaction here");
                bob.WaitFor("(mainRole), clothes 10200005 10700038 11300002 11500007, plays shakehands_b2g_s");
                bob.WaitFor("(role" + alice.GetUserId() + "), clothes 20200004 20700019 21300029 21500003, plays shakehands_b2g_r");
                // Waiting for Alice's standby lets the first interaction end before the second
                // invitation is sent.
                RunUntil(() => "g_standby01" == PlayingClip(alice), "the end of it");

                int mark = CTestEnv.s_Log.Count;
                bob.Type(invite);
                // The first invitation text is already in the log, so only lines after the mark
                // count.
                RunUntil(() => CTestEnv.s_Log.Skip(mark).Any(line => line.Contains("invites you: Shake hands")), "the second invitation");
                Type("BtnMsgCancel OnClick");
                // Sixty frames give a refused interaction time to start, and both roles must still
                // be standing after them.
                m_Host.RunFrames(60);
                Assert.Equal("g_standby01", PlayingClip(alice));
                Assert.Equal("b_standby01", PlayingClip(bobRole));
            }
        }
    }
}
