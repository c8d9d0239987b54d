/*
 * Maps a skeleton sub-category and index to link-bone data read from an XML info text asset,
 * caching each result. GetLinkBoneName checks both numbers, packs them into one key and returns
 * the cached entry if there is one. Otherwise it loads the asset, reads three root attributes and
 * stores them under the key. A failed load is cached as null, so later calls for that key return
 * null without loading again.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using UnityEngine;

using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

namespace ZaldaDor.Framework.Scene
{
    public class CSkeletonLinkManager
    {
        private class stSkeletonInfo
        {
            public string m_baseBoneName;
            public string m_idle;
            public string m_localRoot;
        }

        /// <summary>
        /// Key multiplier: index 1..9 stays below it, so sub-category 2 with index 1 gives key 21
        /// and keys from different sub-categories never collide.
        /// </summary>
        private const int SKELETON_SUBTYPE_INTERVEL = 10;

        private Dictionary<int, stSkeletonInfo> m_dictionary;


        private static CSkeletonLinkManager s_Instance;
        private CSkeletonLinkManager()
        {
            this.m_dictionary = new Dictionary<int, stSkeletonInfo>();

        }


        public static CSkeletonLinkManager GetInstance()
        {
            if (null != s_Instance)
            {
                return s_Instance;
            }

            s_Instance = new CSkeletonLinkManager();
            return s_Instance;
        }

        /// <summary>
        /// Returns the root's bip attribute and fills idleName and localRoot; a null return leaves
        /// both ref arguments unchanged.
        /// </summary>
        public string GetLinkBoneName(int nSubCategory, int nIndex, ref string idleName, ref string localRoot)
        {
            if ((0 > nSubCategory) || (100 <= nSubCategory))
            {
                IHelp.GetLogManager().LogConsole("[Error]: SubCategory:" + nSubCategory.ToString());
                return null;
            }

            if ((1 > nIndex) || (10 <= nIndex))
            {
                IHelp.GetLogManager().LogConsole("[Error]: SubCategory's Index:" + nIndex.ToString());
                return null;
            }


            int nKey = ((SKELETON_SUBTYPE_INTERVEL * nSubCategory) + nIndex);
            stSkeletonInfo info = null;
            if (this.m_dictionary.TryGetValue(nKey, out info))
            {
                if (null == info)
                {
                    return null;
                }

                idleName = info.m_idle;
                localRoot = info.m_localRoot;
                return info.m_baseBoneName;
            }


            //读 Model\skeleton\SubModel\02\1\info
            string strPath = "Model/skeleton/SubModel/" + string.Format("{0:D2}", nSubCategory) + "/" + string.Format("{0:D1}", nIndex) + "/info";

            // The path pads the sub-category to two digits, so (2, 1) gives
            // Model/skeleton/SubModel/02/1/info. An exception returns null without caching, so the
            // next call tries the load again.
            try
            {
                TextAsset asset = (TextAsset)IResourceManager.GetInstance().CreateResource(strPath, false);
                if (null == asset)
                {
                    this.m_dictionary[nKey] = null;
                    return null;
                }


                XmlDocument doc = new XmlDocument();
                doc.LoadXml(asset.text);

                // The text is already parsed into the XmlDocument, so the cached resource for this
                // path is released.
                IResourceManager.GetInstance().ClearCache(strPath);

                XmlElement elemRoot = (null != doc) ? doc.DocumentElement : null;
                if (null == elemRoot)
                {
                    this.m_dictionary[nKey] = null;
                    return null;
                }

                info = new stSkeletonInfo();
                // GetAttribute returns an empty string, not null, for a missing attribute.
                info.m_baseBoneName = elemRoot.GetAttribute("bip");
                info.m_idle = elemRoot.GetAttribute("idle");
                info.m_localRoot = elemRoot.GetAttribute("localRoot");

                idleName = info.m_idle;
                localRoot = info.m_localRoot;
                this.m_dictionary[nKey] = info;

                return info.m_baseBoneName;
            }
            catch
            {
                return null;
            }
        }
    }
}
