/*
 * Runs the incremental update one database version at a time. PopTaskPath names the file for local
 * user_version + 1 and marks a task as in flight, so further calls return an empty string until
 * PushTaskResult arrives. A successful merge raises user_version, and the next pop asks for the
 * version after it. An empty result or a failed merge sets the done flag, after which no more
 * tasks are issued.
 */
namespace ZaldaDor.Framework.Version
{
    using ZaldaDor.Framework.IO;

    // 数据库增量更新: 依次下载 本地版本+1 的版本库 ({ver}/version.db), 合并到本地库; 下载失败(无更新版本)即结束
    public class CVersionManager
    {
        private static CVersionManager s_Instance = null;
        private bool m_bDone;
        private bool m_bLoading;
        private int m_nCurTaskVersion;

        private CVersionManager()
        {
            m_bDone = false;
            m_bLoading = false;
            m_nCurTaskVersion = 0;
        }

        public static CVersionManager GetInstance()
        {
            if (null == s_Instance)
            {
                s_Instance = new CVersionManager();
            }
            return s_Instance;
        }

        public bool IfDone()
        {
            return m_bDone;
        }

        // 下一个任务的相对路径 (相对资源服务器根); 无任务返回空串
        public string PopTaskPath()
        {
            if (m_bDone || m_bLoading)
            {
                return string.Empty;
            }
            m_bLoading = true;
            m_nCurTaskVersion = CVersionDB.GetInstance().GetLocalDBVersion() + 1;
            // For example, user_version 4 gives "5/version.db".
            return string.Format("{0:D}/version.db", m_nCurTaskVersion);
        }

        public int GetCurTaskVersion()
        {
            return m_nCurTaskVersion;
        }

        // 任务结果: 下载的数据库文件(用户目录下), 空串表示失败/没有新版本
        public void PushTaskResult(string dbFile)
        {
            m_bLoading = false;
            // MergeDB stamps m_nCurTaskVersion as the new user_version, which is what advances the
            // next PopTaskPath.
            if (string.IsNullOrEmpty(dbFile) || !CVersionDB.GetInstance().MergeDB(dbFile, m_nCurTaskVersion))
            {
                m_bDone = true;
            }
            if (!string.IsNullOrEmpty(dbFile))
            {
                // The downloaded file is deleted whether or not the merge succeeded.
                CIOVar.DeleteFile(dbFile);
            }
        }
    }
}
