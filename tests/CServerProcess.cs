/*
 * Starts the local game server build as a child process and blocks until the server reports that
 * it is listening. Each test class that uses it as an xUnit class fixture gets one instance,
 * disposed after that class's tests. Derived classes pass extra arguments, which are appended
 * after the data folder and the parent process id.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace ZaldaDor.Tests
{
    // 游戏服务器替身 (stubs/GameServer) 作为独立进程运行在本机
    public class CServerProcess : IDisposable
    {
        private Process m_Process;
        /// <summary>
        /// Set from the output handler when a line contains "game server on".
        /// </summary>
        private ManualResetEventSlim m_Ready = new ManualResetEventSlim(false);

        public CServerProcess() : this(new string[0])
        {
        }

        protected CServerProcess(string[] args)
        {
            string dir = AppContext.BaseDirectory;
            string config = dir.Contains("/Release/") ? "Release" : "Debug";
            while (!File.Exists(Path.Combine(dir, "ZaldaDor.slnx")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            string dll = Path.Combine(dir, "stubs", "GameServer", "bin", config, "net10.0", "GameServer.dll");
            ProcessStartInfo info = new ProcessStartInfo("dotnet");
            info.ArgumentList.Add(dll);
            info.ArgumentList.Add("--data");
            info.ArgumentList.Add(Path.Combine(Path.GetTempPath(), "zaldador-server-" + Guid.NewGuid().ToString("N")));
            info.ArgumentList.Add("--parent");
            // The server is given this process's id with --parent.
            info.ArgumentList.Add(Environment.ProcessId.ToString());
            foreach (string arg in args)
            {
                info.ArgumentList.Add(arg);
            }
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            m_Process = Process.Start(info);
            m_Process.OutputDataReceived += (s, e) =>
            {
                if (null != e.Data)
                {
                    Console.WriteLine(e.Data);
                    if (e.Data.Contains("game server on"))
                    {
                        m_Ready.Set();
                    }
                }
            };
            m_Process.ErrorDataReceived += (s, e) => { if (null != e.Data) Console.WriteLine(e.Data); };
            m_Process.BeginOutputReadLine();
            m_Process.BeginErrorReadLine();
            // The constructor blocks here for up to 30 seconds, so a fixture's server is up before
            // the tests of its class start.
            if (!m_Ready.Wait(TimeSpan.FromSeconds(30)))
            {
                throw new Exception("game-server stand-in did not start: " + dll);
            }
        }

        public void Dispose()
        {
            if (!m_Process.HasExited)
            {
                m_Process.Kill(true);
                m_Process.WaitForExit();
            }
        }
    }
}
