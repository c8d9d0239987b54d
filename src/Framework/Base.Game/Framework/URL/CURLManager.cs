/*
 * Handles URL tasks of two kinds. A GET message reads a cached file from the user directory or, if
 * that is missing, falls back to the inherited web-get work for name + ".jpg" under the configured
 * webServerGet prefix. A POST message uploads a local file as a multipart form. The push methods
 * only build a message and enqueue it, and OnUpdate later hands every queued message to the web
 * thread through CThreadManager. Results come back through each message's OnEndExcute: GET stores
 * the bytes in m_Objects by name and runs the callback, while POST sets the state that
 * GetPostState reports.
 */
namespace ZaldaDor.Framework.URL
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using ZaldaDor.Framework.IO;
    using ZaldaDor.Framework.Thread;
    using ZaldaDor.Net;

    // 照片等 URL 任务: GET 从 webServerGet 下载 (本地目录缓存), POST 把本地文件上传到 webServerPost
    // 任务先处于等待状态, 由 CMonoWWW 每帧 OnUpdate 交给 web 线程
    public class CURLManager
    {
        public const string GET_EXT = ".jpg";
        /// <summary>
        /// One static client is shared by every POST, with a 60-second timeout. PostAsync is
        /// blocked on with GetResult on the worker thread, and a timeout surfaces as an exception
        /// that the catch turns into a failed upload.
        /// </summary>
        private static readonly HttpClient s_Client = new HttpClient() { Timeout = TimeSpan.FromSeconds(60) };
        private static CURLManager s_Instance = null;

        /// <summary>
        /// This is a plain Queue with no lock, so PushTask, PushPostTask and OnUpdate must all be
        /// called from the same thread.
        /// </summary>
        private Queue<IThreadMsg> m_Waitting = new Queue<IThreadMsg>();
        /// <summary>
        /// Keyed by local path. Pushing the same path again replaces the entry, so GetPostState
        /// reports only the latest upload of that file, even though the earlier message still runs.
        /// </summary>
        private Dictionary<string, CUrlPostMsg> m_PostTasks = new Dictionary<string, CUrlPostMsg>();
        /// <summary>
        /// Holds downloaded bytes by task name until RemoveUrlObject is called. A later successful
        /// GET for the same name overwrites the entry.
        /// </summary>
        private Dictionary<string, byte[]> m_Objects = new Dictionary<string, byte[]>();

        public static CURLManager GetInstance()
        {
            if (null == s_Instance)
            {
                s_Instance = new CURLManager();
            }
            return s_Instance;
        }

        // name: 文件名(缓存键), bForceRemote: 忽略本地缓存, localDir: 用户目录下的缓存目录
        public void PushTask(string name, bool bForceRemote, string localDir, OnUrlGetTaskDown callBack, long userData)
        {
            CUrlGetMsg msg = new CUrlGetMsg();
            msg.m_name = name;
            msg.m_bForceRemote = bForceRemote;
            // For example, localDir "photo" and name "123" give the cache file "photo/123". The
            // cache file carries no extension, while the URL adds ".jpg".
            msg.m_localFile = string.IsNullOrEmpty(localDir) ? name : localDir + "/" + name;
            msg.m_callBack = callBack;
            msg.m_userData = userData;
            // The prefix is concatenated directly with the name, so the configured value must end
            // with its own separator. If the key is missing, the URL is just "123.jpg".
            msg.SetUrl(CNetServerConfig.GetInstance().GetConfigString("webServerGet", string.Empty) + name + GET_EXT);
            m_Waitting.Enqueue(msg);
        }

        // 上传用户目录下的 localPath, 服务器端文件名为 文件名+ext
        public void PushPostTask(string localPath, string ext)
        {
            CUrlPostMsg msg = new CUrlPostMsg();
            msg.m_localPath = localPath;
            // For example, "photo/123" with ext ".jpg" gives the server file name "123.jpg".
            msg.m_fileName = Path.GetFileName(localPath) + ext;
            msg.m_url = CNetServerConfig.GetInstance().GetConfigString("webServerPost", string.Empty);
            // The state is set to Waiting before enqueueing, so GetPostState reports the task as
            // soon as PushPostTask returns.
            msg.m_state = enumUrlState.enumUrlState_Waitting;
            m_PostTasks[localPath] = msg;
            m_Waitting.Enqueue(msg);
        }

        public enumUrlState GetPostState(string localPath)
        {
            CUrlPostMsg msg;
            // A path that was never pushed reports None rather than Failed.
            return m_PostTasks.TryGetValue(localPath, out msg) ? msg.m_state : enumUrlState.enumUrlState_None;
        }

        public byte[] GetUrlObject(string name)
        {
            byte[] data;
            // Null means not fetched yet, failed with no earlier data, or already removed.
            return m_Objects.TryGetValue(name, out data) ? data : null;
        }

        public void RemoveUrlObject(string name)
        {
            m_Objects.Remove(name);
        }

        // 主线程: 启动等待中的任务
        public void OnUpdate()
        {
            // Drains the whole queue, so every task pushed since the last frame starts in this
            // call.
            while (0 < m_Waitting.Count)
            {
                IThreadMsg msg = m_Waitting.Dequeue();
                CUrlPostMsg post = msg as CUrlPostMsg;
                if (null != post)
                {
                    // Running is set on this thread before the hand-off and stays until
                    // OnEndExcute replaces it with Success or Failed.
                    post.m_state = enumUrlState.enumUrlState_Running;
                }
                CThreadManager.GetInstance().PushMsg(enumThreadID.enumThread_Web, msg);
            }
        }

        private class CUrlGetMsg : CThreadMsgWebGet
        {
            public string m_name;
            public string m_localFile;
            public bool m_bForceRemote;
            public OnUrlGetTaskDown m_callBack;
            public long m_userData;
            private byte[] m_cached;

            public override void OnBackGroundExcute()
            {
                // The cache read happens on the worker thread, and bForceRemote skips it entirely.
                m_cached = (!m_bForceRemote) ? CReadVar.ReadFile(m_localFile) : null;
                // A zero-length cache file is treated as absent. Nulling m_cached lets later steps
                // use null to mean that the data came from the network.
                if (null == m_cached || 0 == m_cached.Length)
                {
                    m_cached = null;
                    base.OnBackGroundExcute();
                }
            }

            public override void OnBackGroundExcuteEnd()
            {
                // The cache is written only after a network fetch that succeeded and returned
                // bytes. Cache hits and failures leave the file as it was.
                if (null == m_cached && IsSuccess() && 0 < GetSize())
                {
                    CWriteVar.WriteFile(m_localFile, GetBuffer(), true);
                }
            }

            public override void OnEndExcute()
            {
                // Cached bytes take precedence over the network buffer. On failure nothing is
                // stored, so any earlier bytes for this name stay in m_Objects.
                byte[] data = m_cached ?? ((IsSuccess() && 0 < GetSize()) ? GetBuffer() : null);
                if (null != data)
                {
                    // The bytes are stored before the callback so the callback can read them with
                    // GetUrlObject. The callback runs on success and failure alike.
                    GetInstance().m_Objects[m_name] = data;
                }
                // Drops the message's reference only; m_Objects still holds the same array.
                m_cached = null;
                base.OnEndExcute();
                if (null != m_callBack)
                {
                    m_callBack(m_name, m_userData);
                }
            }
        }

        private class CUrlPostMsg : IThreadMsg
        {
            public string m_localPath;
            public string m_fileName;
            public string m_url;
            public enumUrlState m_state;
            private bool m_bSuccess;

            // multipart/form-data, 字段 "file"
            public override void OnBackGroundExcute()
            {
                m_bSuccess = false;
                byte[] data = CReadVar.ReadFile(m_localPath);
                // A missing local file or an empty webServerPost setting ends as Failed without
                // sending any request.
                if (null == data || string.IsNullOrEmpty(m_url))
                {
                    return;
                }
                try
                {
                    using (MultipartFormDataContent form = new MultipartFormDataContent())
                    {
                        form.Add(new ByteArrayContent(data), "file", m_fileName);
                        using (HttpResponseMessage rsp = s_Client.PostAsync(m_url, form).GetAwaiter().GetResult())
                        {
                            m_bSuccess = rsp.IsSuccessStatusCode;
                        }
                    }
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.Log("[Web] POST " + m_url + " failed: " + e.Message);
                }
            }

            public override void OnEndExcute()
            {
                // The outcome becomes visible only here; until then GetPostState keeps returning
                // Running.
                m_state = m_bSuccess ? enumUrlState.enumUrlState_Success : enumUrlState.enumUrlState_Failed;
            }
        }
    }
}
