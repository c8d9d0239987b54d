/*
 * Holds server addresses and related settings for the client. They are picked from a bundled XML
 * file by a setting name read from another bundled text file. GetInstance builds one shared
 * instance on first use. SetURLProxy can later lay a second set of values over the loaded ones,
 * built from a seven-part string array and partly by swapping the host in existing URLs.
 * GetConfigString and GetConfigInt look a key up in the proxy set first, then in CServerChoice,
 * then in plugin config, with the XML value as the fallback.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using ZaldaDor.Framework.Plugin;
using ZaldaDor.Framework.Misc;
using UnityEngine;
using ZaldaDor.Logic;

namespace ZaldaDor.Net
{
    /// <summary>
    /// 游戏服务器IP配置类
    /// </summary>
    public class CNetServerConfig
    {
        private static CNetServerConfig s_Instance = null;
        private CDataProperty m_prop = null;
        private CDataProperty m_propProxy = null;

        string m_Setting;
        private CNetServerConfig()
        {
            // URL Proxy Set
            m_propProxy = null;

            // load from local
            m_prop = new CDataProperty();

            // Used when Config/Setting is missing; otherwise the whole text of that asset becomes
            // the setting name.
            m_Setting = "ABROAD";
            TextAsset tmpURLProxy = Resources.Load("Config/Setting") as TextAsset;
            if (null != tmpURLProxy)
            {
                m_Setting = tmpURLProxy.text;
                Resources.UnloadAsset(tmpURLProxy);
                tmpURLProxy = null;
            }

            TextAsset tmpRes = Resources.Load("Config/serverIP") as TextAsset;
            XmlDocument xmlDoc = new XmlDocument();
            // Keeps the XML parser from resolving external resources such as DTDs.
            xmlDoc.XmlResolver = null;
            bool bInited = false;
            // Any failure here is swallowed and leaves bInited false, including a missing serverIP
            // asset or a child node that is not an element.
            try
            {
                xmlDoc.LoadXml(tmpRes.text);
                XmlElement rootElem = xmlDoc != null ? xmlDoc.DocumentElement : null;
                if (rootElem != null)
                {
                    XmlNodeList arrServerSetting = rootElem != null ? rootElem.ChildNodes : null;
                    if (arrServerSetting == null || arrServerSetting.Count == 0)
                        return;
                    for (int i = 0; i < arrServerSetting.Count; ++i)
                    {
                        XmlElement elemServerSetting = (XmlElement)arrServerSetting[i];
                        string strFlag = elemServerSetting.GetAttribute("name");
                        // The first child whose name attribute equals the setting exactly is used,
                        // and later matches are ignored.
                        if (0 == string.Compare(strFlag, m_Setting))
                        {
                            m_prop.DeserialFromXml(elemServerSetting);
                            bInited = true;
                            break;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            Resources.UnloadAsset(tmpRes);
            xmlDoc = null;
            tmpRes = null;
            if (!bInited)
            {
                // Shown when no matching entry was loaded; lookups then fall back to the other
                // sources and defaults.
                CMsgManager.GetInstance().PushHintUseTextHelp("noServerSetting", true);
            }
        }

        /// <summary>
        /// Created lazily on the first call with no locking, and that first call does all the file
        /// loading in the constructor.
        /// </summary>
        public static CNetServerConfig GetInstance()
        {
            if (null != s_Instance)
                return s_Instance;

            s_Instance = new CNetServerConfig();

            return s_Instance;
        }

        public static string ReplaceServerURL(string oldURL, string newURL)
        {
            string strOut = string.Empty;
            if (string.IsNullOrEmpty(oldURL) || string.IsNullOrEmpty(newURL))
                return strOut;
            int nStart = 0;
            if (oldURL.StartsWith("https"))
                nStart = "https://".Length;
            else if (oldURL.StartsWith("http"))
                nStart = "http://".Length;
            else if (oldURL.StartsWith("ftp"))
                nStart = "ftp://".Length;
            if (nStart > 0)
            {
                int nEnd = oldURL.IndexOf('/', nStart);
                if (nEnd < 0)
                    nEnd = oldURL.Length;
                strOut = oldURL.Replace(oldURL.Substring(nStart, nEnd - nStart), newURL);
            }
            return strOut;
        }

        /// <summary>
        /// Cuts the string at the first exceptChar and drops the rest, e.g. "abc\ndef" with '\n'
        /// gives "abc"; the string is returned unchanged when the char is absent.
        /// </summary>
        public static string RemoveSpeicalChar(string original, char exceptChar)
        {
            if (string.IsNullOrEmpty(original))
                return string.Empty;
            int n = original.IndexOf(exceptChar);
            if (n < 0)
                return original;
            return original.Remove(n);
        }

        public void SetURLProxy(string[] proxyAll)
        {
            // Cleared first, so an array that fails the checks below leaves no proxy and lookups
            // use the loaded config.
            m_propProxy = null;
            // Index layout: 0 server IP, 1 port, 2 photo URL host, 3 URL host, 4 SDK URL, 5 server
            // ID, 6 environment.
            if (null == proxyAll || 7 != proxyAll.Length)
                return;

            for (int i = 0; i < proxyAll.Length; ++i)
            {
                int n = proxyAll[i].IndexOf('\n');
                // Only a newline after the first character is cut off; one at index 0 leaves the
                // entry unchanged.
                if (0 < n)
                {
                    proxyAll[i] = proxyAll[i].Remove(n);
                    if (string.IsNullOrEmpty(proxyAll[i]))
                        return;
                }
            }

            string proxy_photoURL = proxyAll[2];
            string proxy_URL = proxyAll[3];
            string proxy_sdkURL = proxyAll[4];
            CPriroNorApi sdk = GameObject.Find("prironorApi").GetComponent<CPriroNorApi>();
            // The SDK URLs are set only when the component exists and reports itself enabled.
            if(null != sdk && sdk.IsEnable())
            {
                sdk.SetSDKUrl(proxy_sdkURL);
                sdk.SetPhotoPostUrl(proxy_photoURL);
            }

            m_propProxy = new CDataProperty();
            m_propProxy.Add("logicServerIP", proxyAll[0]);
            int port = 2001;
            // 2001 is the starting value passed by ref to CMiscHelp.ToInt.
            CMiscHelp.ToInt(proxyAll[1], ref port);

            m_propProxy.Add("logicServerPort", port);
            m_propProxy.Add("logicServerID", proxyAll[5]);
            m_propProxy.Add("serverEnviroment", proxyAll[6]);

            List<string> URLConfigPhotoURLKey = new List<string>() 
            {
                // URLForPHP
                "webServerPost",
                "webServerGet",
                "webLoginBroadCast",
                "appVersionRequest"
            };

            for (int i = 0; i < URLConfigPhotoURLKey.Count; ++i)
            {
                string strKey = URLConfigPhotoURLKey[i];
                // Only keys present in the loaded XML are proxied. The current URL comes from
                // GetConfigString, which at this point finds no proxy entry for these keys, so it
                // reads CServerChoice or plugin config before the XML value.
                if (m_prop.Exist(strKey))
                {
                    string newURL = ReplaceServerURL(GetConfigString(strKey, string.Empty), proxy_photoURL);
                    // A URL without a known scheme gives an empty result, and the key then keeps
                    // its unproxied value.
                    if (string.IsNullOrEmpty(newURL))
                        continue;
                    m_propProxy.Add(strKey, newURL);
                }
            }

            List<string> URLConfigLogURLKey = new List<string>() 
            {
                // URLForLes
                "webLoginBroadCastRealUrl",
                "resServerAndroid",
                "appVersionUpdate",
                "serverListURL"
            };

            for (int i = 0; i < URLConfigLogURLKey.Count; ++i)
            {
                string strKey = URLConfigLogURLKey[i];
                if (m_prop.Exist(strKey))
                {
                    string newURL = ReplaceServerURL(GetConfigString(strKey, string.Empty), proxy_URL);
                    if (string.IsNullOrEmpty(newURL))
                        continue;
                    m_propProxy.Add(strKey, newURL);
                }
            }
        }

        public string GetConfigString(string key, string defaultVal)
        {
            // Proxy values take priority over every other source once SetURLProxy has completed.
            if (null != m_propProxy && m_propProxy.Exist(key))
            {
                return m_propProxy.GetWideStr(key, defaultVal);
            }
            else if (CServerChoice.GetInstance().Exist(key))
            {
                return CServerChoice.GetInstance().GetConfigInfo(key, defaultVal);
            }
            else 
            {
                // The XML value, or defaultVal when the key is absent, is what the plugin lookup
                // receives as its default.
                return CPluginConfig.getInstance().GetConfigString(key, m_prop.GetWideStr(key, defaultVal));
            }
        }

        public int GetConfigInt(string key, int defaultVal)
        {
            if (null != m_propProxy && m_propProxy.Exist(key))
            {
                return m_propProxy.GetInt(key, defaultVal);
            }
            else if (CServerChoice.GetInstance().Exist(key))
            {
                return CServerChoice.GetInstance().GetConfigInfo(key, defaultVal);
            }
            else{
                // Same order as GetConfigString: proxy, then CServerChoice, then plugin config
                // with the XML int as its default.
                return CPluginConfig.getInstance().GetConfigInt(key, m_prop.GetInt(key, defaultVal));
            }
        }

        public string GetCurSetting()
        {
            // The name that selected the XML entry, taken from Config/Setting or else ABROAD.
            return m_Setting;
        }

    }    
}
