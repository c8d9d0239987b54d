/*
 * Reads a file resolved by CIOVar.GetFullPath into memory in one call.
 */
namespace ZaldaDor.Framework.IO
{
    using System.IO;

    // 读取用户目录下的文件
    public static class CReadVar
    {
        // 文件不存在或读取失败返回 null
        public static byte[] ReadFile(string path)
        {
            try
            {
                string full = CIOVar.GetFullPath(path);
                // An empty file gives an empty array, not null, so it can be told apart from a
                // missing one.
                return File.Exists(full) ? File.ReadAllBytes(full) : null;
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
