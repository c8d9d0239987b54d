using System.Linq;
using UnityEngine;
using Xunit;
using ZaldaDor.Framework.Scene;

namespace ZaldaDor.Tests
{
    // 场景里的角色 (任务 11): 模型、衣服、动画, 用输入行驱动客户端, 对着本机的游戏服务器替身
    public class AvatarTests : CHostDriver, IClassFixture<CServerProcess>
    {
        private static string PlayingClip(ISceneRole role)
        {
            Animation anim = role.GetTransform().GetComponent<Animation>();
            return null != anim && anim.isPlaying ? anim.clip.name : null;
        }

        [Fact]
        public void RoleCreationShowsAndSwitchesBothAvatarsAndTheLobbyShowsTheNewRoleInItsClothes()
        {
            BootToLogin();
            RegisterNewAccount();
            int mark = CTestEnv.s_Log.Count;
            m_Host.RunFrames(10);
            ISceneRole boy = IHelp.GetSceneManager().FindRoleByUserID(0);
            ISceneRole girl = IHelp.GetSceneManager().FindRoleByUserID(1);
            Assert.True(boy.IsValid() && girl.IsValid());
            Vector3 pos = Vector3.zero;
            Quaternion rot = Quaternion.identity;
            Assert.NotNull(boy.GetChildBoneTrans("Bip01 Head", ref pos, ref rot));
            Assert.True(boy.GetModelItem((int)enumModelCategory.CategoryCoat).IsValid());
            Assert.Equal("b_standby01", PlayingClip(boy));

            Type("BtnMale OnClick");
            Assert.Equal("b_enterstage", PlayingClip(boy));
            Type("BtnFemale OnClick");
            Assert.Equal("g_enterstage", PlayingClip(girl));
            Assert.Equal("b_standby01", PlayingClip(boy));
            Assert.DoesNotContain(CTestEnv.s_Log.Skip(mark), line => line.Contains("Exception"));

            string name = NewName("Eve");
            Type("InputName OnInput " + name, "BtnSubmit OnClick");
            RunUntil(() => "Introduction" == Application.loadedLevelName, "the tutorial");
            m_Host.RunFrames(10);
            Type("BtnPause OnClick", "BtnEnd OnClick");
            RunUntil(() => "Personal" == Application.loadedLevelName, "the lobby");
            RunUntil(() => CTestEnv.LogContains("screen: role " + name + " (mainRole), clothes 20200004 20700019 21300029 21500003, plays g_standby01"), "the main role in its clothes");
            Assert.Equal("RoleStand", IHelp.GetMainRole().GetTransform().parent.name);
        }
    }
}
