/*
 * Runs a second client as a separate host process and drives it through its standard input, one
 * line at a time. Its standard output is collected into a queue that WaitFor searches from a
 * cursor, so successive waits find lines in log order. NewRoleInLobby chains these calls to
 * register and reach the lobby. Dispose kills the process tree.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace ZaldaDor.Tests
{
    // 第二个玩家: 客户端的管理器都是单例, 所以另一个玩家是同一服务器替身上的另一个 host 进程, 由输入行驱动
    public class CHostProcess : IDisposable
    {
        private Process m_Process;
        /// <summary>
        /// Only standard output lines are queued; standard error is echoed to the console but never
        /// searched.
        /// </summary>
        private ConcurrentQueue<string> m_Log = new ConcurrentQueue<string>();
        /// <summary>
        /// Index into the queued lines just past the last line WaitFor returned.
        /// </summary>
        private int m_nMark = 0;

        // data: the player's data folder (a new one when null)
        public CHostProcess(string data = null)
        {
            string dir = AppContext.BaseDirectory;
            string config = dir.Contains("/Release/") ? "Release" : "Debug";
            // Walks up from the test output folder to the folder holding ZaldaDor.slnx. The host
            // path is then built under it for the same Release or Debug build as the tests.
            while (!File.Exists(Path.Combine(dir, "ZaldaDor.slnx")))
            {
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            ProcessStartInfo info = new ProcessStartInfo("dotnet");
            info.ArgumentList.Add(Path.Combine(dir, "host", "bin", config, "net10.0", "ZaldaDor.Host.dll"));
            info.ArgumentList.Add("--data");
            // Without a data folder, each process gets a new temp folder of its own.
            info.ArgumentList.Add(data ?? Path.Combine(Path.GetTempPath(), "zaldador-player-" + Guid.NewGuid().ToString("N")));
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            m_Process = Process.Start(info);
            m_Process.OutputDataReceived += (s, e) => { if (null != e.Data) { m_Log.Enqueue(e.Data); Console.WriteLine("[player 2] " + e.Data); } };
            m_Process.ErrorDataReceived += (s, e) => { if (null != e.Data) Console.WriteLine("[player 2] " + e.Data); };
            m_Process.BeginOutputReadLine();
            m_Process.BeginErrorReadLine();
        }

        public void Type(params string[] lines)
        {
            foreach (string line in lines)
            {
                m_Process.StandardInput.WriteLine(line);
                m_Process.StandardInput.Flush();
                // No frame stepping reaches the other process, so a fixed 700 ms after each line
                // gives it time to act.
                Thread.Sleep(700);
            }
        }

        // 等到日志里 (自上次等到之处起) 出现 text; 返回那一行
        public string WaitFor(string text, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end)
            {
                // This is a snapshot of the queue; lines added meanwhile are seen on the next
                // poll, 50 ms later.
                string[] lines = m_Log.ToArray();
                for (int i = m_nMark; i < lines.Length; ++i)
                {
                    if (lines[i].Contains(text))
                    {
                        // Moving the mark past the match keeps a later WaitFor for the same text
                        // from returning this line again.
                        m_nMark = i + 1;
                        return lines[i];
                    }
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("player 2: timed out waiting for '" + text + "'");
        }

        public bool LogContains(string text)
        {
            // Unlike WaitFor, this searches every line and leaves the mark alone.
            foreach (string line in m_Log)
            {
                if (line.Contains(text))
                {
                    return true;
                }
            }
            return false;
        }

        // 新账号, 新角色 (README 的输入行), 跳过教学, 直到大厅
        public void NewRoleInLobby(string name, string sexButton = "BtnMale")
        {
            WaitFor("screen: message box");
            Type("BtnMsgOK OnClick");
            WaitFor("host: scene Login");
            Type("BtnLoginManager OnClick", "BtnGoRegister OnClick", "InputRegAccount OnInput a" + Guid.NewGuid().ToString("N").Substring(0, 8), "InputRegSecret OnInput pw2", "BtnRegisterAcc OnClick");
            WaitFor("host: scene createRole");
            Type(sexButton + " OnClick", "InputName OnInput " + name, "BtnSubmit OnClick");
            WaitFor("host: scene Introduction");
            Type("BtnPause OnClick", "BtnEnd OnClick");
            WaitFor("host: scene Personal");
            // Waits 1.5 s after the lobby scene before the caller goes on.
            Thread.Sleep(1500);
        }

        public void Dispose()
        {
            if (!m_Process.HasExited)
            {
                // Kill(true) also ends the process's children.
                m_Process.Kill(true);
                m_Process.WaitForExit();
            }
        }
    }
}
