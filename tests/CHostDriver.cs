/*
 * Base class for the single-client tests. It owns a CHost that runs the client in this process,
 * feeds it input lines and steps it frame by frame. Each test starts with InFreshClient, which
 * reruns the test method in a new load context and closes the client's connection afterwards. Type
 * and RunUntil are how tests act and wait; BootToLogin, RegisterNewAccount, NewRoleInLobby and
 * LoginAgainToLobby chain them into the login and role flows. The scene helpers read the host's
 * scene lines from the shared log.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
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
            // Init is called before the host exists, so CTestEnv's static constructor has already
            // set the data path and the log sink.
            CTestEnv.Init();
            m_Host = new CHost();
        }

        // 每个测试都像新启动的程序: 游戏的程序集 (ZaldaDor, ZaldaDor.Host) 与测试本身装进一个新的加载上下文,
        // 客户端的单例与静态量都从头来, 上一个测试留下的线程与连接也碰不到它。测试的第一行:
        // if (InFreshClient()) return;
        protected bool InFreshClient([CallerMemberName] string test = null)
        {
            // Inside the fresh copy the test assembly belongs to CFreshContext, so this returns
            // false and the test body runs. Only the copy in the default context reruns itself.
            if (AssemblyLoadContext.Default != AssemblyLoadContext.GetLoadContext(GetType().Assembly))
            {
                return false;
            }
            // Loading the same file again gives new types, so GetType(FullName) finds this class
            // in the new context. The method is then called by the name CallerMemberName supplied.
            Assembly tests = new CFreshContext().LoadFromAssemblyPath(GetType().Assembly.Location);
            object driver = Activator.CreateInstance(tests.GetType(GetType().FullName));
            try
            {
                driver.GetType().GetMethod(test).Invoke(driver, null);
            }
            catch (TargetInvocationException e)
            {
                // The test's own exception is rethrown with its original stack, not wrapped in the
                // reflection exception, so the real failure is reported.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally
            {
                // 程序结束时连接随之断开
                driver.GetType().GetMethod("EndClient", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(driver, null);
            }
            // true tells the caller's first line to return, so the body never runs in the default
            // context.
            return true;
        }

        protected void EndClient()
        {
            CRoot.GetInstance().GetNetControl().Close();
        }

        private class CFreshContext : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                // Only ZaldaDor assemblies found next to the tests get fresh copies. Returning
                // null leaves every other assembly to the default context, where it is shared.
                return name.Name.StartsWith("ZaldaDor") && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
            }
        }

        protected void RunUntil(Func<bool> done, string what, int seconds = 20)
        {
            // The predicate is checked before the deadline, so a condition met on the last pass
            // still succeeds. Each pass runs one frame and sleeps 2 ms.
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
                // A line the host refuses fails the test with the line itself as the message. The
                // 20 frames after each line let it take effect before the next one is sent.
                Assert.True(m_Host.Deliver(line), line);
                m_Host.RunFrames(20);
            }
        }

        // 像游戏自己回到启动场景那样: 断开连接, 清掉缓存的服务器表
        protected void BootToLogin()
        {
            CRoot.GetInstance().GetNetControl().Close();
            CNetMainLogic.ClearAllCachedServerTable();
            m_Host.Start();
            // The announcement box may or may not appear. Either the box or the Login scene ends
            // this wait, and the box is dismissed only if shown.
            RunUntil(() => null != GameObject.Find("WndMsgBox") || "Login" == Application.loadedLevelName, "the announcement");
            if (null != GameObject.Find("WndMsgBox"))
            {
                Type("BtnMsgOK OnClick");
            }
            RunUntil(() => "Login" == Application.loadedLevelName, "Login");
        }

        protected static string NewAccount()
        {
            // The account is u plus the first 8 hex digits of a new GUID, for example u1a2b3c4d.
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
            // The lobby gets 30 more frames before the account is returned.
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
            // The name is the prefix plus 4 hex digits of a new GUID, so NewName("Si") gives Si
            // followed by four hex digits.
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
                // count is decremented on each scene line, and only lines after it drops below
                // zero are kept. With count 2 and the scenes Login, createRole, Introduction, only
                // Introduction is returned.
                if (line.StartsWith("host: scene ") && 0 > --count)
                {
                    scenes += line.Substring("host: scene ".Length) + " ";
                }
            }
            return scenes.Trim();
        }
    }
}
