using System;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using ZaldaDor.Host;
using ZaldaDor.Net;
using ZaldaDor.Logic;

namespace ZaldaDor.Tests
{
    // 测试共用: 在本进程里用输入行驱动客户端 (第一个玩家), 对着本机的游戏服务器替身
    public class CHostDriver
    {
        protected CHost m_Host;

        public CHostDriver()
        {
            CTestEnv.Init();
            m_Host = new CHost();
        }

        protected void RunUntil(Func<bool> done, string what, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                m_Host.RunFrames(1);
                Thread.Sleep(2);
            }
        }

        protected void Type(params string[] lines)
        {
            foreach (string line in lines)
            {
                Assert.True(m_Host.Deliver(line), line);
                m_Host.RunFrames(20);
            }
        }

        // 像游戏自己回到启动场景那样: 断开连接, 清掉缓存的服务器表; 大厅像新启动的程序一样从主页开始
        protected void BootToLogin()
        {
            CRoot.GetInstance().GetNetControl().Close();
            CNetMainLogic.ClearAllCachedServerTable();
            CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_Main);
            CDelayBindWndCtrl.GetInstance().Clear();
            // 道具按服务器的物品号保存, 而每个测试类有自己的服务器 (物品号从头算): 像新进程一样清空;
            // 大厅的特效队列也像新进程一样 (上一个测试可能停在转盘转动时, 特效暂停着)
            foreach (Type type in new Type[] { typeof(CPropManager), typeof(CPropItemPool), typeof(CEffectWndManager) })
            {
                type.GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            }
            m_Host.Start();
            RunUntil(() => null != GameObject.Find("WndMsgBox") || "Login" == Application.loadedLevelName, "the announcement");
            if (null != GameObject.Find("WndMsgBox"))
            {
                Type("BtnMsgOK OnClick");
            }
            RunUntil(() => "Login" == Application.loadedLevelName, "Login");
        }

        protected static string NewAccount()
        {
            return "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        // 注册新账号 (注册页), 直到进入创建角色
        protected string RegisterNewAccount()
        {
            string acc = NewAccount();
            Type("BtnLoginManager OnClick", "BtnGoRegister OnClick", "InputRegAccount OnInput " + acc, "InputRegSecret OnInput pw1", "BtnRegisterAcc OnClick");
            RunUntil(() => "createRole" == Application.loadedLevelName, "role creation");
            return acc;
        }

        // 新账号, 新角色 (名字 name, 男 BtnMale 或女 BtnFemale), 跳过教学, 直到大厅; 返回账号
        protected string NewRoleInLobby(string name, string sexButton = "BtnFemale")
        {
            BootToLogin();
            string acc = RegisterNewAccount();
            Type(sexButton + " OnClick", "InputName OnInput " + name, "BtnSubmit OnClick");
            RunUntil(() => "Introduction" == Application.loadedLevelName, "the tutorial");
            Type("BtnPause OnClick", "BtnEnd OnClick");
            RunUntil(() => "Personal" == Application.loadedLevelName, "the lobby");
            m_Host.RunFrames(30);
            return acc;
        }

        // 同一账号再登录 (保存的账号), 直到大厅
        protected void LoginAgainToLobby()
        {
            BootToLogin();
            Type("BtnLoginStart OnClick");
            RunUntil(() => "Personal" == Application.loadedLevelName, "the lobby");
            m_Host.RunFrames(30);
        }

        protected static string NewName(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 4);
        }

        protected static int ScenesLoaded()
        {
            int count = 0;
            foreach (string line in CTestEnv.s_Log)
            {
                count += line.StartsWith("host: scene ") ? 1 : 0;
            }
            return count;
        }

        // 自某时起依次加载的场景
        protected static string ScenesSince(int count)
        {
            string scenes = string.Empty;
            foreach (string line in CTestEnv.s_Log)
            {
                if (line.StartsWith("host: scene ") && 0 > --count)
                {
                    scenes += line.Substring("host: scene ".Length) + " ";
                }
            }
            return scenes.Trim();
        }
    }
}
