/*
 * Writes messages to the Unity console, to log.txt under the user path, or to both. File writes
 * are serialized by a lock, and any I/O error is swallowed.
 */
namespace ZaldaDor.Framework.Misc
{
    using System;
    using System.IO;
    using ZaldaDor.Framework.IO;

    // 日志: 控制台 (UnityEngine.Debug) 与用户目录下的日志文件; 网络线程也会调用, 故加锁
    public class CLogHelp
    {
        public const string LOG_FILE_NAME = "log.txt";
        /// <summary>
        /// The lock belongs to each instance, so only callers that share one instance are kept from
        /// interleaving lines.
        /// </summary>
        private readonly object m_Lock = new object();

        // 控制台与文件同时输出
        public void LogAuto(string text)
        {
            LogConsole(text);
            LogFile(text);
        }

        public void LogConsole(string text)
        {
            UnityEngine.Debug.Log(text);
        }

        /// <summary>
        /// Errors go to the file as well, whereas LogConsole writes to the console only.
        /// </summary>
        public void LogError(string text)
        {
            UnityEngine.Debug.LogError(text);
            LogFile(text);
        }

        public void LogFile(string text)
        {
            lock (m_Lock)
            {
                try
                {
                    string path = CIOVar.GetFullPath(LOG_FILE_NAME);
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    // Each line starts with local time to the millisecond, followed by the text
                    // and a newline.
                    File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + text + Environment.NewLine);
                }
                catch (Exception)
                {
                    // 日志写失败不影响游戏
                }
            }
        }
    }
}
