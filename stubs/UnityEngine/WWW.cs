// Stand-in for UnityEngine's WWW: a real GET of an http(s):// or file:// URL, run in the background;
// isDone turns true when it ends, and a coroutine that yields it waits until then.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient s_http = new HttpClient();
        volatile bool m_done;
        byte[] m_bytes;
        string m_error;

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    var uri = new Uri(url);
                    if (uri.IsFile) m_bytes = File.ReadAllBytes(uri.LocalPath);
                    else if (uri.Scheme == "http" || uri.Scheme == "https")
                    {
                        using (HttpResponseMessage r = await s_http.GetAsync(uri))
                        {
                            m_bytes = await r.Content.ReadAsByteArrayAsync();
                            if (!r.IsSuccessStatusCode) m_error = (int)r.StatusCode + " " + r.ReasonPhrase;
                        }
                    }
                    else m_error = "Unsupported URL: " + url;
                }
                catch (Exception ex) { m_error = ex.Message; }
                m_done = true;
            });
        }

        public bool isDone => m_done;
        public string error => m_done ? m_error : null;
        public byte[] bytes => m_done ? m_bytes ?? new byte[0] : new byte[0];
    }
}
