/*
 * Fetches the body of a URL on a worker thread. OnBackGroundExcute blocks on one shared HttpClient
 * and either keeps the bytes or sets the failed flag. Readers check IsSuccess and GetBuffer before
 * OnEndExcute drops the buffer.
 */
namespace ZaldaDor.Framework.Thread
{
    using System;
    using System.Net.Http;

    // 后台 HTTP GET: 结果保存在缓冲区, 子类在 OnBackGroundExcuteEnd/OnEndExcute 读取
    public class CThreadMsgWebGet : IThreadMsg
    {
        /// <summary>
        /// All instances share one client, so connections are reused and the 30-second timeout
        /// applies to every request.
        /// </summary>
        private static readonly HttpClient s_Client = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };

        private string m_Url = string.Empty;
        private byte[] m_Buffer = null;
        private bool m_bFailed = false;

        public void SetUrl(string url)
        {
            m_Url = url;
        }

        public override void OnBackGroundExcute()
        {
            m_Buffer = null;
            if (string.IsNullOrEmpty(m_Url))
            {
                // An empty URL fails without any request.
                m_bFailed = true;
                return;
            }
            try
            {
                m_Buffer = s_Client.GetByteArrayAsync(m_Url).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                m_Buffer = null;
                m_bFailed = true;
                UnityEngine.Debug.Log("[Web] GET " + m_Url + " failed: " + e.Message);
            }
        }

        public bool IsSuccess()
        {
            return !m_bFailed;
        }

        public void SetFailded()
        {
            m_bFailed = true;
        }

        public void ResetFaildFlag()
        {
            // The failed flag is cleared only here; OnBackGroundExcute sets it but never clears
            // it.
            m_bFailed = false;
        }

        public int GetSize()
        {
            return null != m_Buffer ? m_Buffer.Length : 0;
        }

        public byte[] GetBuffer()
        {
            return m_Buffer;
        }

        // 释放缓冲区
        public override void OnEndExcute()
        {
            // After this GetSize returns 0 and GetBuffer returns null.
            m_Buffer = null;
        }
    }
}
