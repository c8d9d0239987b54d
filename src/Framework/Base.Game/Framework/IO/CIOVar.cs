/*
 * Resolves paths against the persistent data folder and tests for or deletes files and folders
 * there. Every path goes through GetFullPath. The delete methods return false only when the file
 * system or the path building throws.
 */
namespace ZaldaDor.Framework.IO
{
    using System.IO;

    // 用户目录 (Application.persistentDataPath) 下的文件操作; 相对路径以用户目录为根, 绝对路径原样使用
    public static class CIOVar
    {
        public static string GetUserRootPath()
        {
            // Trailing separators are trimmed so the root never ends with one before Combine joins
            // the parts.
            return UnityEngine.Application.persistentDataPath.TrimEnd('/', '\\');
        }

        public static string GetFullPath(string path)
        {
            return Path.Combine(GetUserRootPath(), path);
        }

        public static bool IsFileExist(string path)
        {
            // A null or empty path is false before any path is built.
            return !string.IsNullOrEmpty(path) && File.Exists(GetFullPath(path));
        }

        public static bool DeleteFile(string path)
        {
            try
            {
                string full = GetFullPath(path);
                // A missing file counts as deleted and returns true; a null path makes
                // Path.Combine throw, which is caught as false.
                if (File.Exists(full))
                {
                    File.Delete(full);
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        // 删除目录及其中所有文件
        public static bool RemoveDirectory(string path)
        {
            try
            {
                string full = GetFullPath(path);
                if (Directory.Exists(full))
                {
                    // A missing folder also returns true, as a missing file does when deleting a
                    // file.
                    Directory.Delete(full, true);
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
