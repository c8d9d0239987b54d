namespace ZaldaDor.Framework.Version
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Data.Sqlite;
    using ZaldaDor.Framework.IO;

    // 本地资源版本数据库 (SQLite, 用户目录下 DB_FILE)
    //   表 resinfo(filepath TEXT PRIMARY KEY, localversion INTEGER, remoteversion INTEGER, filesize INTEGER)
    //   数据库版本存于 PRAGMA user_version
    // 服务器的版本库 ({ver}/version.db) 用同一张表, 合并时取其 filepath/remoteversion/filesize
    public class CVersionDB
    {
        public const string DB_FILE = "localversion.db";
        private const string SCHEMA = "CREATE TABLE IF NOT EXISTS resinfo (filepath TEXT PRIMARY KEY, localversion INTEGER NOT NULL DEFAULT 0, remoteversion INTEGER NOT NULL DEFAULT 0, filesize INTEGER NOT NULL DEFAULT 0)";

        private static CVersionDB s_Instance = null;
        private SqliteConnection m_Conn = null;
        private SqliteTransaction m_Trans = null;

        private CVersionDB()
        {
            Open();
        }

        public static CVersionDB GetInstance()
        {
            if (null == s_Instance)
            {
                s_Instance = new CVersionDB();
            }
            return s_Instance;
        }

        public static bool IsExistDBFile()
        {
            return CIOVar.IsFileExist(DB_FILE);
        }

        private static SqliteConnection OpenFile(string fullPath, SqliteOpenMode mode)
        {
            SqliteConnectionStringBuilder sb = new SqliteConnectionStringBuilder();
            sb.DataSource = fullPath;
            sb.Mode = mode;
            // With pooling off, disposing a connection closes the file. This matters for the
            // server file that MergeDB reads and that is then deleted.
            sb.Pooling = false;
            SqliteConnection conn = new SqliteConnection(sb.ToString());
            conn.Open();
            return conn;
        }

        private SqliteConnection Open()
        {
            if (null == m_Conn)
            {
                // The directory must exist first, because ReadWriteCreate creates the file but not
                // its folders.
                CWriteVar.CreateDirectoryFull(CIOVar.GetUserRootPath());
                m_Conn = OpenFile(CIOVar.GetFullPath(DB_FILE), SqliteOpenMode.ReadWriteCreate);
                // The schema runs once per connection. IF NOT EXISTS keeps an existing table and
                // its rows.
                Exec(SCHEMA);
            }
            return m_Conn;
        }

        private SqliteCommand Cmd(string sql, params object[] args)
        {
            SqliteCommand cmd = Open().CreateCommand();
            cmd.CommandText = sql;
            // Every command joins the open transaction. Microsoft.Data.Sqlite rejects commands on
            // a connection with a pending transaction unless they name it.
            cmd.Transaction = m_Trans;
            for (int i = 0; i < args.Length; i++)
            {
                // Arguments are named by position, so the SQL refers to them as $p0, $p1 and so
                // on. A name used twice, such as $p1, binds the same value in both places.
                cmd.Parameters.AddWithValue("$p" + i, args[i]);
            }
            return cmd;
        }

        private int Exec(string sql, params object[] args)
        {
            using (SqliteCommand cmd = Cmd(sql, args))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public bool BeginTransaction()
        {
            // Returns false when a transaction is already open. The caller then knows it does not
            // own that transaction and must not end it.
            if (null != m_Trans)
            {
                return false;
            }
            try
            {
                m_Trans = Open().BeginTransaction();
                return true;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("[VersionDB] BeginTransaction: " + e.Message);
                return false;
            }
        }

        public void EndTransaction()
        {
            if (null != m_Trans)
            {
                m_Trans.Commit();
                m_Trans.Dispose();
                m_Trans = null;
            }
        }

        // 关闭数据库 (退出时)
        public void StopDB()
        {
            // Any pending transaction is committed before the connection is disposed.
            EndTransaction();
            if (null != m_Conn)
            {
                m_Conn.Dispose();
                m_Conn = null;
            }
        }

        public DBResInfo GetResInfo(string filePath)
        {
            List<DBResInfoFull> list = Query("WHERE filepath = $p0", filePath);
            // filepath is the primary key, so there is at most one row. Comparison is
            // case-sensitive, and MergeDB stores lowercase paths, so lookups of merged rows need
            // lowercase input.
            return 0 < list.Count ? list[0] : null;
        }

        // 资源已下载到 version 版本
        public void SetResInfo(string filePath, int version)
        {
            // A new path, say with version 3, becomes (local 3, remote 3, size 0). On an existing
            // row with remote 5, only local becomes 3, so the row is still pending.
            Exec("INSERT INTO resinfo (filepath, localversion, remoteversion, filesize) VALUES ($p0, $p1, $p1, 0) " +
                 "ON CONFLICT(filepath) DO UPDATE SET localversion = $p1", filePath, version);
        }

        // 本地解压得到的资源: 记录版本和大小 (服务器若已有更新版本则保留其版本和大小)
        public void ForceSetResInfo(string filePath, int version, int fileSize)
        {
            // Example: an existing row with remote 5 and size 100, given version 3 and size 80,
            // ends as local 3, remote 5, size 100. With remote 2 it ends as local 3, remote 3,
            // size 80. SQLite evaluates the CASE on the old remoteversion even though
            // remoteversion is also assigned.
            Exec("INSERT INTO resinfo (filepath, localversion, remoteversion, filesize) VALUES ($p0, $p1, $p1, $p2) " +
                 "ON CONFLICT(filepath) DO UPDATE SET localversion = $p1, " +
                 "filesize = CASE WHEN remoteversion > $p1 THEN filesize ELSE $p2 END, " +
                 "remoteversion = MAX(remoteversion, $p1)", filePath, version, fileSize);
        }

        public int GetLocalDBVersion()
        {
            using (SqliteCommand cmd = Cmd("PRAGMA user_version"))
            {
                // user_version is 0 in a new SQLite file, so the first update task asks for
                // version 1.
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        // 需要下载的资源 (本地版本低于服务器)
        public List<DBResInfoFull> GetNeedLoadResourceArray()
        {
            return Query("WHERE localversion < remoteversion");
        }

        // 已是最新的资源
        public List<DBResInfo> GetDoneResourceArray()
        {
            // The 0 < localversion test leaves out rows that were never downloaded and whose
            // remote version is also 0.
            return new List<DBResInfo>(Query("WHERE localversion >= remoteversion AND 0 < localversion"));
        }

        // 本地已有的歌曲 (sound/{id})
        public List<int> GetExistMusicIDList()
        {
            List<int> result = new List<int>();
            // SQLite's LIKE ignores ASCII case. A path such as "sound/1024" yields 1024 only if
            // "fitfundata/sound/1024" exists. A tail that is not an integer, such as "1024.ogg",
            // is skipped.
            List<DBResInfoFull> list = Query("WHERE filepath LIKE 'sound/%' AND localversion >= remoteversion AND 0 < localversion");
            for (int i = 0; i < list.Count; i++)
            {
                int id;
                if (int.TryParse(list[i].m_strFilePath.Substring("sound/".Length), out id)
                    && CIOVar.IsFileExist("fitfundata/" + list[i].m_strFilePath))
                {
                    result.Add(id);
                }
            }
            return result;
        }

        // 合并服务器版本库 (用户目录下的 dbFile), 成功后本地库版本为 version
        public bool MergeDB(string dbFile, int version)
        {
            // All remote rows are read into memory and the server file is closed before the local
            // database is written.
            List<DBResInfoFull> remote = new List<DBResInfoFull>();
            try
            {
                using (SqliteConnection conn = OpenFile(CIOVar.GetFullPath(dbFile), SqliteOpenMode.ReadOnly))
                using (SqliteCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT filepath, remoteversion, filesize FROM resinfo";
                    using (SqliteDataReader r = cmd.ExecuteReader())
                    {
                        while (r.Read())
                        {
                            DBResInfoFull info = new DBResInfoFull();
                            info.m_strFilePath = r.GetString(0).ToLower();
                            info.m_nRemoteVersion = r.GetInt32(1);
                            info.m_nFileSize = r.GetInt32(2);
                            remote.Add(info);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("[VersionDB] MergeDB " + dbFile + ": " + e.Message);
                // An unreadable or malformed file returns false and leaves both the rows and
                // user_version unchanged.
                return false;
            }

            // If a caller already opened a transaction, the merge runs inside it and leaves the
            // commit to that caller.
            bool bOwnTrans = BeginTransaction();
            for (int i = 0; i < remote.Count; i++)
            {
                // New paths start at local 0, so they show up as pending. Existing rows keep their
                // local version and take the server's remote version and size.
                Exec("INSERT INTO resinfo (filepath, localversion, remoteversion, filesize) VALUES ($p0, 0, $p1, $p2) " +
                     "ON CONFLICT(filepath) DO UPDATE SET remoteversion = $p1, filesize = $p2",
                     remote[i].m_strFilePath, remote[i].m_nRemoteVersion, remote[i].m_nFileSize);
            }
            Exec("PRAGMA user_version = " + version.ToString());
            if (bOwnTrans)
            {
                EndTransaction();
            }
            return true;
        }

        /// <summary>
        /// The where text is appended as it is, so any value in it must be passed through args as
        /// $pN.
        /// </summary>
        private List<DBResInfoFull> Query(string where, params object[] args)
        {
            List<DBResInfoFull> list = new List<DBResInfoFull>();
            using (SqliteCommand cmd = Cmd("SELECT filepath, localversion, remoteversion, filesize FROM resinfo " + where, args))
            using (SqliteDataReader r = cmd.ExecuteReader())
            {
                while (r.Read())
                {
                    DBResInfoFull info = new DBResInfoFull();
                    info.m_strFilePath = r.GetString(0);
                    info.m_nLocalVersion = r.GetInt32(1);
                    info.m_nRemoteVersion = r.GetInt32(2);
                    info.m_nFileSize = r.GetInt32(3);
                    list.Add(info);
                }
            }
            return list;
        }
    }
}
