/*
 * Row holders filled by CVersionDB. DBResInfoFull adds the resource path, which MergeDB stores
 * lowercased.
 */
namespace ZaldaDor.Framework.Version
{
    // 资源版本数据库中的一条记录
    public class DBResInfo
    {
        public int m_nLocalVersion;     // 本地已有版本
        public int m_nRemoteVersion;    // 服务器最新版本
        public int m_nFileSize;         // 文件大小
    }

    // 带资源路径的记录
    public class DBResInfoFull : DBResInfo
    {
        public string m_strFilePath;
    }
}
