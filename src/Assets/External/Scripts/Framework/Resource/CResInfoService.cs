/*
 * Keeps an in-memory catalogue of resources, read from XML, and answers lookups by GUID or by
 * path. DeSerialFromXML reads each child element into a CResInfo. It fills two maps: lower-cased
 * path to GUID, and GUID to CResInfo. Path lookups go path → GUID → info, so a path resolves only
 * if it is in the first map. Check guards callers: it accepts a GUID only if it is non-null, not
 * the CGUID.Empty instance, and present in the info map.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Framework.Resource
{
    #region CResInfo

    /// <summary>
    /// Holds one resource's metadata as read from its XML element; the constructor sets every field
    /// and the class only exposes getters, so an entry does not change after parsing.
    /// </summary>
    public class CResInfo
    {
        protected enumResType m_resType;
        protected int m_version;
        protected string m_resPath;
        protected string m_resDashName; //添加DashName
        protected int m_fileSize;
        protected int m_fileHash;
        protected string m_fileMd5;
        public CResInfo(enumResType resType,string resPath,string resPathDashName,int version,int fileSize,int fileHash,string fileMd5)
        {
            m_resType = resType;
            m_resPath = resPath;
            m_resDashName = resPathDashName;
            m_version = version;
            m_fileSize = fileSize;
            m_fileHash = fileHash;
            m_fileMd5 = fileMd5;
        }

        public enumResType GetResType()
        {
            return m_resType;
        }

        public string GetResPath()
        {
            return m_resPath;
        }
        public string GetResPathDashName()
        {
            return m_resDashName;
        }

        /// <summary>
        /// Joins path and dash name with no separator, e.g. path "ui/icon" and dash name "_a" give
        /// "ui/icon_a".
        /// </summary>
        public string GetResPathFull()
        {
            return m_resPath + m_resDashName;
        }

        public int GetVersion()
        {
            return m_version;
        }

        public int GetFileSize()
        {
            return m_fileSize;
        }

        public int GetFileHash()
        {
            return m_fileHash;
        }

        public string GetFileMD5()
        {
            return m_fileMd5;
        }
    }

    #endregion

    #region CResInfoService

    // 资源信息服务器端
    public class CResInfoService
    {
        /// <summary>
        /// Keys are lower-cased paths; each path holds one GUID, so the duplicate rule in
        /// DeSerialFromXML decides which GUID a shared path resolves to.
        /// </summary>
        protected Dictionary<string, CGUID> m_mapPathToGUID;
        /// <summary>
        /// Every parsed entry lands here, including one whose path lost the duplicate contest, so
        /// such a GUID still resolves by GUID but not by path.
        /// </summary>
        protected Dictionary<CGUID, CResInfo> m_resMap;
        static CResInfoService s_Instance;

        CResInfoService()
        {
            m_mapPathToGUID = new Dictionary<string, CGUID>();
            m_resMap = new Dictionary<CGUID, CResInfo>();
        }

        /// <summary>
        /// Creates the single instance on first call and returns that same object afterwards.
        /// </summary>
        public static CResInfoService GetInstance()
        {
            if (s_Instance != null)
            {
                return s_Instance;
            }
            s_Instance = new CResInfoService();
            return s_Instance;
        }

        /// <summary>
        /// A null root or root without children returns early and leaves the current maps as they
        /// were; otherwise both maps are cleared first, so a load replaces rather than merges.
        /// </summary>
        public void DeSerialFromXML(XmlNode root)
        {

            XmlNodeList nodes = (null != root) ? root.ChildNodes : null;
            if (null == nodes)
            {
                return;
            }
            m_mapPathToGUID.Clear();
            m_resMap.Clear();

            for (int i = 0; i < nodes.Count; i++)
            {

                // Children that are not elements, such as comments or text nodes, are skipped.
                XmlElement elem = nodes.Item(i) as XmlElement;
                if(null == elem)
                {
                    continue;
                }

                //获得解析xml文件res编号
                string guid = CMiscHelp.GetXmlElemString(elem,"guid");
                //获得解析xml文件res路径
                string path = CMiscHelp.GetXmlElemString(elem, "path");

                //当路径格式不对时跳出
                if(string.IsNullOrEmpty(guid) || string.IsNullOrEmpty(path))
                {
                    continue;
                }

                //将解析文件路径内容以小写形式赋值
                path = path.ToLower();

                //获得解析xml资源类型
                int type = CMiscHelp.GetXmlElemInt(elem, "type", -1);
                //获得解析xml资源版本
                int version = CMiscHelp.GetXmlElemInt(elem, "version", 0);
                //获得解析xml资源文件大小
                int fileSize = CMiscHelp.GetXmlElemInt(elem, "fileSize", 0);
                //获得解析xml资源文件的Hash码
                int fileHash = CMiscHelp.GetXmlElemInt(elem, "fileHash", 0);
                //获得解析xml资源文件的MD5
				string fileMd5 = CMiscHelp.GetXmlElemString(elem, "fileMD5");
                //获得解析xml资源文件的名称
                string DashName = CMiscHelp.GetXmlElemString(elem, "dashName");
                CGUID guidRes = new CGUID(guid);
                // On a repeated path the first GUID stays unless the later entry has type 101,
                // which overwrites it; e.g. entries A (type 3) then B (type 101) for the same path
                // leave the path pointing at B.
                if (m_mapPathToGUID.ContainsKey(path))
                {
                    if (type == 101)
                    {
                        m_mapPathToGUID[path] = guidRes;
                    }
                    
                }
                else
                {
                    m_mapPathToGUID.Add(path, guidRes);
                }
                //声明一个资源文件类型
                CResInfo resInfo = new CResInfo((enumResType)type, path, DashName, version, fileSize, fileHash,fileMd5);
                // Dictionary.Add throws on a GUID already present, which ends the load with the
                // maps partly filled.
                m_resMap.Add(guidRes, resInfo);

            }
        }
        //所有资源文件信息检错。
        public bool Check(CGUID guid)
        {
            //如果获得的资源ID不为空且不是Empty，且在当前资源信息中存在
            if ((null != guid) && !object.ReferenceEquals(CGUID.Empty, guid) && m_resMap.ContainsKey(guid))
            {
                return true;
            }
            return false;
        }

        //根据文件路径来获取文件编码
        public CGUID GetGUIDByPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return CGUID.Empty;
            }
            // Backslashes become slashes and the text is lower-cased, so "UI\Icon" is looked up as
            // "ui/icon".
            path = path.Replace('\\', '/').ToLower();

            CGUID guid = null;

            if (m_mapPathToGUID.TryGetValue(path, out guid))
            {
                return guid;
            }
            return CGUID.Empty;
        }

        //根据文件编码来获取文件路径
        public string GetResPathByGUID(CGUID guid)
        {
            // Returns the stored path without the dash name, or an empty string when the GUID is
            // unknown.
            CResInfo info = GetInfoByGUID(guid);
            if (null != info)
            {
                return info.GetResPath();
            }
            return string.Empty;
        }

        //根据文件编码来获取文件信息
        public CResInfo GetInfoByGUID(CGUID guid)
        {
            CResInfo info = null;
            if (m_resMap.TryGetValue(guid, out info))
            {
                return info;
            }
            return null;
        }
        //根据文件路径来获取文件信息
        public CResInfo GetInfoByPath(string path)
        {
            // An empty or unknown path yields CGUID.Empty, which is then looked up like any other
            // key.
            CGUID guid = GetGUIDByPath(path);
            return GetInfoByGUID(guid);
        }
    }

    #endregion
}
