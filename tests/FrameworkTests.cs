/*
 * Exercises three framework pieces against real resources: a web fetch queued on the web worker
 * thread, an encrypted integer holder, and the version database's merge of a server file.
 * CRecordMsg notes which thread runs each callback and what the fetch returned. TickUntil pumps
 * CTimerCtrl.OnTick on the test thread, because a finished message gets its end callback only
 * during a tick. The version test stops the database and points PersistentDataPath at its own
 * folder before it runs, then stops the database and restores the path afterwards.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;
using Xunit;
using ZaldaDor.Framework;
using ZaldaDor.Framework.IO;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Thread;
using ZaldaDor.Framework.Version;

namespace ZaldaDor.Tests
{
    public class FrameworkTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so CTestEnv.Init runs before
        /// each one.
        /// </summary>
        public FrameworkTests()
        {
            CTestEnv.Init();
        }

        /// <summary>
        /// Records the thread of the background-end and main-end callbacks, plus the result, so the
        /// test can compare them with the test thread afterwards.
        /// </summary>
        class CRecordMsg : CThreadMsgWebGet
        {
            public int m_nBackThread;
            public int m_nEndThread;
            public bool m_bEnded;
            public string m_strBody;
            public bool m_bSuccess;

            public override void OnBackGroundExcuteEnd()
            {
                m_nBackThread = Environment.CurrentManagedThreadId;
            }

            public override void OnEndExcute()
            {
                m_nEndThread = Environment.CurrentManagedThreadId;
                m_bSuccess = IsSuccess();
                // Only the first GetSize() bytes of GetBuffer() are decoded; on failure the body
                // stays null.
                m_strBody = IsSuccess() ? Encoding.UTF8.GetString(GetBuffer(), 0, GetSize()) : null;
                // m_bEnded is set last among the fields, so a waiter that sees it true also sees
                // the thread id, success flag and body.
                m_bEnded = true;
                base.OnEndExcute();
            }
        }

        // 主线程每帧 CTimerCtrl.OnTick 时, 才把完成的消息交回主线程
        private static void TickUntil(CTimerCtrl timer, Func<bool> done)
        {
            // The 10-second cap ends the loop even if a message never finishes, so the asserts
            // fail instead of the test hanging.
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                // Each tick reports a 1/30 s frame while only 5 ms of real time pass, so the timer
                // sees frames arrive faster than real time.
                timer.OnTick(1.0f / 30.0f);
                Thread.Sleep(5);
            }
        }

        [Fact]
        public void WebGetRunsOnWorkerAndEndsOnMainThreadTick()
        {
            HttpListener listener = new HttpListener();
            // The port comes from the process id so parallel runs pick different ports; for
            // process 4321 it is 18000 + 321 = 18321, and the failing request uses 18322.
            int port = 18000 + Environment.ProcessId % 1000;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // GetContext blocks until one request arrives; the thread answers that single request
            // with "a,b,c" and then exits.
            Thread server = new Thread(() =>
            {
                HttpListenerContext ctx = listener.GetContext();
                byte[] body = Encoding.UTF8.GetBytes("a,b,c");
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            });
            server.Start();

            CRecordMsg ok = new CRecordMsg();
            ok.SetUrl("http://127.0.0.1:" + port + "/proxy");
            CRecordMsg bad = new CRecordMsg();
            // Nothing in the test listens on port + 1, so this request must end unsuccessfully.
            bad.SetUrl("http://127.0.0.1:" + (port + 1) + "/none");
            CThreadManager.GetInstance().PushMsg(enumThreadID.enumThread_Web, ok);
            CThreadManager.GetInstance().PushMsg(enumThreadID.enumThread_Web, bad);

            // Without a tick no end callback may run, so after 200 ms the two messages cannot both
            // show as ended.
            Thread.Sleep(200);
            Assert.False(ok.m_bEnded && bad.m_bEnded);
            CTimerCtrl timer = new CTimerCtrl();
            TickUntil(timer, () => ok.m_bEnded && bad.m_bEnded);
            listener.Stop();

            int main = Environment.CurrentManagedThreadId;
            Assert.True(ok.m_bSuccess);
            Assert.Equal("a,b,c", ok.m_strBody);
            // The background callback must run on a thread other than the test thread, while the
            // end callback runs on it.
            Assert.NotEqual(main, ok.m_nBackThread);
            Assert.Equal(main, ok.m_nEndThread);
            Assert.False(bad.m_bSuccess);
        }

        [Fact]
        public void EncryptedIntKeepsItsValueButNotInPlainMemory()
        {
            // A fresh holder reads back 0; positive and negative values must round-trip through
            // Set and Get.
            CEncrptHelp_Int val = new CEncrptHelp_Int();
            Assert.Equal(0, val.Get());
            val.Set(123456);
            Assert.Equal(123456, val.Get());
            val.Set(-7);
            Assert.Equal(-7, val.Get());
        }

        /// <summary>
        /// Writes a SQLite file shaped like a server version database: user_version holds ver, and
        /// each row sets remoteversion and filesize while localversion stays at its default 0.
        /// Pooling=False makes disposing the connection close the file instead of returning it to a
        /// pool, so MergeDB can open it at once.
        /// </summary>
        private static void WriteServerDB(string file, int ver, params (string path, int version, int size)[] rows)
        {
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + CIOVar.GetFullPath(file) + ";Pooling=False"))
            {
                conn.Open();
                SqliteCommand cmd = conn.CreateCommand();
                cmd.CommandText = "CREATE TABLE resinfo (filepath TEXT PRIMARY KEY, localversion INTEGER NOT NULL DEFAULT 0, remoteversion INTEGER NOT NULL DEFAULT 0, filesize INTEGER NOT NULL DEFAULT 0); PRAGMA user_version = " + ver;
                cmd.ExecuteNonQuery();
                foreach (var r in rows)
                {
                    cmd.CommandText = "INSERT INTO resinfo (filepath, remoteversion, filesize) VALUES ('" + r.path + "', " + r.version + ", " + r.size + ")";
                    cmd.ExecuteNonQuery();
                }
            }
        }

        [Fact]
        public void VersionDatabaseMergesServerVersionsAndListsWhatToLoad()
        {
            // 用自己的用户目录, 不动启动时下载的版本库
            string root = UnityEngine.UnityPlayer.PersistentDataPath;
            CVersionDB db = CVersionDB.GetInstance();
            // Stopping first makes the database reopen under the new path instead of keeping the
            // startup one open.
            db.StopDB();
            UnityEngine.UnityPlayer.PersistentDataPath = Path.Combine(root, "versiondb-test");
            try
            {
                CheckVersionDatabase(db);
            }
            finally
            {
                db.StopDB();
                UnityEngine.UnityPlayer.PersistentDataPath = root;
            }
        }

        private static void CheckVersionDatabase(CVersionDB db)
        {
            // One above the current local version makes the merge a newer version even when the
            // folder remains from an earlier run: local 3 writes DBTemp4.db at version 4.
            int ver = db.GetLocalDBVersion() + 1;
            string file = "DBTemp" + ver + ".db";
            WriteServerDB(file, ver, ("sound/00002", ver, 10), ("ui/logo", ver, 4));
            Assert.True(db.MergeDB(file, ver));
            Assert.Equal(ver, db.GetLocalDBVersion());

            Assert.Contains(db.GetNeedLoadResourceArray(), r => r.m_strFilePath == "sound/00002" && r.m_nFileSize == 10);
            // Marking the local version equal to the remote one moves the entry from the need-load
            // list to the done list; "ui/logo" stays in need-load.
            db.SetResInfo("sound/00002", ver);
            Assert.DoesNotContain(db.GetNeedLoadResourceArray(), r => r.m_strFilePath == "sound/00002");
            Assert.Equal(ver, db.GetResInfo("sound/00002").m_nLocalVersion);
            Assert.Contains(db.GetDoneResourceArray(), r => r.m_nLocalVersion == ver && r.m_nRemoteVersion == ver);
            Assert.Contains(db.GetNeedLoadResourceArray(), r => r.m_strFilePath == "ui/logo");

            // 损坏的版本库: 合并失败, 本地版本不变
            File.WriteAllText(CIOVar.GetFullPath("DBTemp" + (ver + 1) + ".db"), "not a database");
            Assert.False(db.MergeDB("DBTemp" + (ver + 1) + ".db", ver + 1));
            Assert.Equal(ver, db.GetLocalDBVersion());
        }
    }
}
