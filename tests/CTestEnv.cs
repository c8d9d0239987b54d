/*
 * Process-wide test setup. A static constructor points the engine's persistent data path at a temp
 * folder and routes every engine log line into s_Log and the console. Init does nothing itself;
 * calling it makes sure that constructor has run.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZaldaDor.Tests
{
    // 测试共用: 引擎替身的用户目录放在临时目录, 日志收集到内存
    public static class CTestEnv
    {
        public static readonly System.Collections.Concurrent.ConcurrentQueue<string> s_Log = new System.Collections.Concurrent.ConcurrentQueue<string>();

        static CTestEnv()
        {
            // The folder is keyed by the test process id, so separate runs write user files to
            // separate folders.
            UnityPlayer.PersistentDataPath = Path.Combine(Path.GetTempPath(), "zaldador-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(UnityPlayer.PersistentDataPath);
            // s_Log is what LogContains and the tests' own counters read.
            UnityPlayer.LogSink = line => { s_Log.Enqueue(line); Console.WriteLine(line); };
        }

        public static void Init()
        {
        }

        public static bool LogContains(string text)
        {
            foreach (string line in s_Log)
            {
                if (line.Contains(text))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
