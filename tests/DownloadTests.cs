/*
 * Checks resource versions and downloads against a server whose song list is at version 2. A new
 * client data folder must end up holding the newer files, with the version recorded in the local
 * SQLite version database, and a second start must leave every file untouched. A full download
 * from the lobby must fetch everything and be awarded only once. File state is compared through
 * snapshots of sorted paths and write times, and the version is read straight from the database
 * file.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Data.Sqlite;
using UnityEngine;
using Xunit;
using ZaldaDor.Framework.Version;
using ZaldaDor.Logic;

namespace ZaldaDor.Tests
{
    // 资源服务器上歌曲列表是版本 2 (改过一次)
    public class CServerSongListAtVersion2 : CServerProcess
    {
        /// <summary>
        /// Starts the server with the song list resource marked at version 2.
        /// </summary>
        public CServerSongListAtVersion2() : base(new[] { "--res-version", "soundinfo/soundall=2" })
        {
        }
    }

    // 资源版本与下载, 完整下载与它的奖励
    public class DownloadTests : CHostDriver, IClassFixture<CServerSongListAtVersion2>
    {
        static string FilesSnapshot(string dir)
        {
            // Sorted paths with their last write times in ticks, so a file that is rewritten
            // changes the snapshot even when its content is the same.
            return string.Join("\n", Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f).Select(f => f + " " + File.GetLastWriteTimeUtc(f).Ticks));
        }

        static int LocalVersion(string data, string resPath)
        {
            // With pooling off, disposing the connection closes it rather than keeping it in a
            // pool.
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + Path.Combine(data, CVersionDB.DB_FILE) + ";Pooling=False"))
            {
                conn.Open();
                SqliteCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT localversion FROM resinfo WHERE filepath = $p";
                cmd.Parameters.AddWithValue("$p", resPath);
                // A missing row gives null, which Convert.ToInt32 turns into 0.
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        [Fact]
        public void FirstStartFetchesTheNewerFilesIntoTheDataFolderAndTheSecondFetchesNothing()
        {
            if (InFreshClient()) return;
            // A new folder under the temp path, so the first start finds no local files.
            string data = Path.Combine(Path.GetTempPath(), "zaldador-player-" + Guid.NewGuid().ToString("N"));
            string fitfun = Path.Combine(data, "fitfundata");
            using (CHostProcess first = new CHostProcess(data))
            {
                first.NewRoleInLobby(NewName("Dl"));
                // 大厅的音乐: 一首歌也下载到了
                for (int i = 0; i < 100 && !Directory.Exists(Path.Combine(fitfun, "sound")); ++i)
                {
                    Thread.Sleep(100);
                }
                Thread.Sleep(500);
            }
            Assert.Equal(2, LocalVersion(data, "soundinfo/soundall"));
            Assert.Single(Directory.GetFiles(Path.Combine(fitfun, "sound")));
            string before = FilesSnapshot(fitfun);
            Assert.Contains("soundall", before);

            using (CHostProcess second = new CHostProcess(data))
            {
                // The second start passes a message box before it reaches the login scene.
                second.WaitFor("screen: message box");
                second.Type("BtnMsgOK OnClick");
                second.WaitFor("host: scene Login");
                second.Type("BtnLoginStart OnClick");
                second.WaitFor("host: scene Personal");
                Thread.Sleep(2000);
            }
            // An identical snapshot shows that the second start wrote no file.
            Assert.Equal(before, FilesSnapshot(fitfun));
        }

        [Fact]
        public void FullDownloadFromTheLobbyFetchesEveryFileAndIsAwardedOnce()
        {
            if (InFreshClient()) return;
            // 像新装的游戏第一次启动: 新的用户目录
            UnityPlayer.PersistentDataPath = Path.Combine(Path.GetTempPath(), "zaldador-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(UnityPlayer.PersistentDataPath);
            NewRoleInLobby(NewName("Fd"));
            int ver = CVersionDB.GetInstance().GetLocalDBVersion();
            Assert.Equal(2, ver);
            Type("Camera OnClkFullDown");
            RunUntil(() => null != GameObject.Find("WndMsgBox"), "the confirm");
            Type("BtnMsgOK OnClick");
            RunUntil(() => "loading" == Application.loadedLevelName, "the loading");
            RunUntil(() => "Personal" == Application.loadedLevelName, "the lobby", 40);
            // The award property takes the version that was downloaded, here 2.
            RunUntil(() => ver == IHelp.GetMainRole().GetNetProperty().GetInt("DownloadAward", 0), "the award");
            Assert.Empty(CVersionDB.GetInstance().GetNeedLoadResourceArray());
            Assert.True(File.Exists(Path.Combine(UnityPlayer.PersistentDataPath, "fitfundata", "config", "welcome.txt")));
            RunUntil(() => 2 == CPropManager.GetInstance().GetPropAmount(10001) && 1 == CPropManager.GetInstance().GetPropAmount(10002), "the gifts");

            // 再来一次: 已全部下载, 不再奖励; 同一版本再报给服务器也不再给
            Type("Camera OnClkFullDown");
            RunUntil(() => CTestEnv.LogContains("Every resource is already downloaded"), "the notice");
            Type("BtnMsgOK OnClick");
            // Claims the award again for the same version by a direct request; after 60 frames the
            // gift count must still be 2.
            CDataArray claim = new CDataArray();
            claim.Push(1074);
            claim.Push(ver);
            claim.Flush();
            m_Host.RunFrames(60);
            Assert.Equal(2, CPropManager.GetInstance().GetPropAmount(10001));
        }
    }
}
