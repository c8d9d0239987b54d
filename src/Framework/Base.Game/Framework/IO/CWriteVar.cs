/*
 * Writes byte ranges to files under the persistent data folder, creates folders and moves files,
 * resolving each relative path with CIOVar.GetFullPath. The write, create and move methods catch
 * file system exceptions and return false.
 */
namespace ZaldaDor.Framework.IO
{
    using System.IO;

    // 写入用户目录下的文件 (自动创建所在目录)
    public static class CWriteVar
    {
        public static bool WriteFile(string path, byte[] data, bool bOverWrite)
        {
            // A null array passes size 0 here and is then refused by the argument check.
            return WriteFile(path, data, 0, null != data ? data.Length : 0, bOverWrite);
        }

        public static bool WriteFile(string path, byte[] data, int offset, int size, bool bOverWrite)
        {
            // The range must lie inside data: offset 2 with size 5 needs at least 7 bytes. Size 0
            // with a valid offset writes an empty file.
            if (string.IsNullOrEmpty(path) || null == data || 0 > offset || 0 > size || offset + size > data.Length)
            {
                return false;
            }
            try
            {
                string full = CIOVar.GetFullPath(path);
                if (!bOverWrite && File.Exists(full))
                {
                    return false;
                }
                // The folder is made before the stream opens because FileStream does not create
                // folders. FileMode.Create then truncates any existing file.
                Directory.CreateDirectory(Path.GetDirectoryName(full));
                using (FileStream fs = new FileStream(full, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(data, offset, size);
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        // 用户目录下的相对目录
        public static bool CreateDirectory(string path)
        {
            // The path is resolved before the try of CreateDirectoryFull, so an exception while
            // resolving it reaches the caller.
            return CreateDirectoryFull(CIOVar.GetFullPath(path));
        }

        // 完整路径
        public static bool CreateDirectoryFull(string fullPath)
        {
            try
            {
                // A folder that already exists is not an error and returns true.
                Directory.CreateDirectory(fullPath);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public static bool MoveFile(string srcPath, string dstPath)
        {
            try
            {
                string src = CIOVar.GetFullPath(srcPath);
                string dst = CIOVar.GetFullPath(dstPath);
                if (!File.Exists(src))
                {
                    // A missing source returns false without touching the destination.
                    return false;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(dst));
                // The third argument lets the move replace an existing destination file.
                File.Move(src, dst, true);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
