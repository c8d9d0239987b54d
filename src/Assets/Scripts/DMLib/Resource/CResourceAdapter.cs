/*
 * Works out, once per process, where packaged resources are fetched from and whether that location
 * is a web address. The single instance is created lazily by GetInstance. Its constructor reads
 * the "resServerAndroid" config entry when the package system is on, and sets the web flag when
 * that value begins with "http". The package-system flag returned by IfUsePkgSystem is what
 * IResourceManager uses to choose its implementation.
 */
using UnityEngine;
using ZaldaDor.Net;

namespace ZaldaDor.Framework.Resource
{
    /// <summary>
    /// 资源加载方式适配器
    /// </summary>
    public class CResourceAdapter
    {
        private bool m_httpType;
        private string m_strBaseUrl = null;     //资源访问路径
        private bool m_bUsePkgSystem = true;    //是否使用资源打包机制
        private static CResourceAdapter s_Instance = null;
        private CResourceAdapter()
        {
            if (m_bUsePkgSystem)
                m_strBaseUrl = CNetServerConfig.GetInstance().GetConfigString("resServerAndroid", "http://assets.example/version/android/"); //加载本地资源
            else
                m_strBaseUrl = string.Empty;
            if (!string.IsNullOrEmpty(m_strBaseUrl) && 0 == m_strBaseUrl.IndexOf("http"))
            {
                m_httpType = true;
            }
            else
            {
                m_httpType = false;
            }
        }

        public static CResourceAdapter GetInstance()
        {
            if (null != s_Instance)
            {
                return s_Instance;
            }

            s_Instance = new CResourceAdapter();

            return s_Instance;
        }

        public bool IfUsePkgSystem()
        {
            return m_bUsePkgSystem;
        }

        public string GetBaseWWWUrl()
        {
            // Reads the config again on every call, this time with an empty default, and
            // overwrites the stored URL. The web flag stays as the constructor computed it.
            m_strBaseUrl = CNetServerConfig.GetInstance().GetConfigString("resServerAndroid",string.Empty); 
            return m_strBaseUrl;
        }

        public bool IfWWWType()
        {
            return m_httpType;
        }
    };
}
