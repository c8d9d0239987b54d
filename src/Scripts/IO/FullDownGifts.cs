/*
 * Loads the full-download gift table and answers which gifts a player may still claim. The
 * constructor queues "text/fullDownGifts" through PushTask, and OnLoad parses the XML into a map
 * from version number to gift list. GetCanGetGifts merges the gifts of every version above a given
 * one into a new list, summing counts for repeated item IDs.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;
using System;
using System.Xml;

namespace ZaldaDor.Logic
{
    public class CFullDownGifts : ITextBase
    {
        /// <summary>
        /// Version number to the gifts configured for it; only versions with at least one gift are
        /// stored.
        /// </summary>
        private Dictionary<int, List<cFullDownGift>> m_map;

        private CFullDownGifts()
        {
            m_map = new Dictionary<int, List<cFullDownGift>>();

            PushTask("text/fullDownGifts", 0);
        }

        public class cFullDownGift
        {
            public int _itemID;
            public int _count;
        }

        private static CFullDownGifts s_Instance;
        public static CFullDownGifts GetInstance()
        {
            if (null != s_Instance)
                return s_Instance;

            s_Instance = new CFullDownGifts();
            return s_Instance;
        }

        /// <summary>
        /// Returns null when no version is above lastVersion. Entries are new copies, so summing
        /// counts leaves the stored table unchanged. Example: lastVersion 2 with {2:[A×1], 3:[A×2,
        /// B×1], 5:[A×1]} yields A×3 and B×1.
        /// </summary>
        public List<cFullDownGift> GetCanGetGifts(int lastVersion)
        {
            List<cFullDownGift> ret = null;
            var it = m_map.GetEnumerator();
            while(it.MoveNext())
            {
                if(lastVersion < it.Current.Key)
                {
                    if(null == ret)
                    {
                        ret = new List<cFullDownGift>();
                    }

                    for(int i = 0; i < it.Current.Value.Count; ++i)
                    {
                        var gift = it.Current.Value[i];

                        bool _merged = false;
                        for(int j = 0; j < ret.Count; ++j)
                        {
                            if(ret[j]._itemID == gift._itemID)
                            {
                                ret[j]._count += gift._count;
                                _merged = true;
                                break;
                            }
                        }
                        if(!_merged)
                        {
                            cFullDownGift copy = new cFullDownGift();
                            copy._itemID = gift._itemID;
                            copy._count = gift._count;
                            ret.Add(copy);
                        }
                    }
                }
            }
            return ret;
        }

        protected override bool OnLoad(TextAsset loadedObj, int UnUsed)
        {
            if (null == loadedObj)
            {
                IHelp.GetLogManager().LogConsole("[Error]:Can't Load FullDownGiftsConfig File!");
                return false;
            }

            try
            {
                XmlDocument doc = new XmlDocument();
                // A null resolver stops the parser from fetching external entities or DTDs.
                doc.XmlResolver = null;
                doc.LoadXml(loadedObj.text);
                XmlElement root = (null != doc) ? doc.DocumentElement : null;

                XmlNodeList listRootNode = root.ChildNodes;

                if (null == listRootNode)
                {
                    return false;
                }

                // Cleared before refilling so a reload replaces rather than adds.
                m_map.Clear();

                for (int i = 0; i < listRootNode.Count; ++i )
                {
                    XmlElement step = listRootNode[i] as XmlElement;

                    // Each root child is one version, "ver" defaulting to 1; each of its children
                    // is a gift with "item" defaulting to 0 and "count" to 1.
                    int version = CMiscHelp.GetXmlElemInt(step, "ver", 1);

                    XmlNodeList listGiftNode = step.ChildNodes;

                    List<cFullDownGift> gifts = new List<cFullDownGift>();

                    for (int j = 0; j < listGiftNode.Count; ++j)
                    {
                        XmlElement gift = listGiftNode.Item(j) as XmlElement;

                        cFullDownGift conf = new cFullDownGift();

                        conf._itemID = CMiscHelp.GetXmlElemInt(gift, "item", 0);
                        conf._count = CMiscHelp.GetXmlElemInt(gift, "count", 1);

                        gifts.Add(conf);
                    }

                    if(0 != gifts.Count)
                    {
                        // Dictionary.Add throws on a repeated version; the catch below logs it and
                        // keeps the versions read so far.
                        m_map.Add(version, gifts);
                    }
                }
            }
            catch (Exception exp)
            {
                IHelp.GetLogManager().LogFile(exp.ToString());
            }

            // Returns true whenever text was loaded, even if parsing threw.
            return true;
        }
    }
}
