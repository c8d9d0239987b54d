/*
 * Loads and caches the sender and receiver animation names for paired animations. Each comes from
 * a small XML file at "Model/skeleton/mutual/<name>/info". GetMutualAnimInfo looks in the
 * dictionary first. On a miss it loads the text asset, parses it and releases the cached asset. It
 * then copies eight root attributes into a CMutualAnimInfo. Failures are stored as null entries.
 */
using System.Collections.Generic;

using ZaldaDor.Framework.Scene;
using UnityEngine;
using ZaldaDor.Framework.Resource;
using System.Xml;
namespace ZaldaDor.Framework.Scene
{
    public class CMutualAnimInfo
    {
        public string m_senderB2B;
        public string m_senderB2G;
        public string m_senderG2B;
        public string m_senderG2G;

        public string m_receiverB2G;
        public string m_receiverB2B;
        public string m_receiverG2B;
        public string m_receiverG2G;
    }
    public class CMutualAnimManager
    {
        private static string s_rootPath = "Model/skeleton/mutual/";
        protected Dictionary<string, CMutualAnimInfo> m_dictionary;
        static CMutualAnimManager s_Instance;

        CMutualAnimManager()
        {
            m_dictionary = new Dictionary<string, CMutualAnimInfo>();
        }
        public static CMutualAnimManager GetInstance()
        {
            if (null != s_Instance)
            {
                return s_Instance;
            }

            s_Instance = new CMutualAnimManager();
            return s_Instance;
        }

        public static string GetMutualRootPath() { return s_rootPath; }
        public CMutualAnimInfo GetMutualAnimInfo(string animName)
        {
            CMutualAnimInfo info = null;
            // A hit also covers earlier failures, since those were stored as null, so a missing
            // file is not loaded again.
            if (m_dictionary.TryGetValue(animName, out info))
            {
                return info;
            }

            // E.g. animName "hug" gives "Model/skeleton/mutual/hug/info".
            string resPath = GetMutualRootPath() + animName + "/info";
            try
            {
                TextAsset xml = (TextAsset)IResourceManager.GetInstance().CreateResource(resPath, false);
                if (null == xml)
                {
                    m_dictionary[animName] = null;
                    return null;
                }

                XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(xml.text);
                // The asset is cleared from the resource cache right after its text is parsed, so
                // the cache keeps only the parsed info.
                IResourceManager.GetInstance().ClearCache(resPath);

                XmlElement root = (null != xmlDoc) ? xmlDoc.DocumentElement : null;
                if (null == root)
                {
                    m_dictionary[animName] = null;
                    return null;
                }

                info = new CMutualAnimInfo();
                // XmlElement.GetAttribute returns an empty string for a missing attribute, so
                // absent names end up empty rather than null.
                info.m_senderB2G = root.GetAttribute("SenderB2G");
                info.m_senderB2B = root.GetAttribute("SenderB2B");
                info.m_senderG2B = root.GetAttribute("SenderG2B");
                info.m_senderG2G = root.GetAttribute("SenderG2G");
                info.m_receiverB2G = root.GetAttribute("ReceiverB2G");
                info.m_receiverB2B = root.GetAttribute("ReceiverB2B");
                info.m_receiverG2B = root.GetAttribute("ReceiverG2B");
                info.m_receiverG2G = root.GetAttribute("ReceiverG2G");

                m_dictionary[animName] = info;
                return info;
            }
            catch
            {
                m_dictionary[animName] = null;
                return null;
            }
        }


    }

}
