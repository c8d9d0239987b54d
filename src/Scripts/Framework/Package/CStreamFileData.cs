/*
 * One stream-list entry: a packaged asset path and its version number.
 */
namespace ZaldaDor.Framework.Package
{
    public class CStreamFileData
    {
        public string _filePath;
        public int _fileVersion;
    }
}
