/*
 * Builds random role names from three word lists (prefix, middle, postfix) loaded from XML, either
 * one shared set or separate male and female sets. Each name joins one word from each list in one
 * of six orders picked at random, and is redrawn when the sensitive-word manager flags it. The
 * private constructor loads the lists and reseeds Unity's random generator, so GetInstance is the
 * way in.
 */
using System;
using System.Xml;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using UnityEngine;
using System.Collections.Generic;

namespace ZaldaDor.Logic
{
    /// <summary>
    /// One draw: m_order is an encoded list order and m_index0 to m_index2 are word positions in
    /// its first, second and third list.
    /// </summary>
    public class CRandomRoleNameIndex
    {
        public int m_order;

        public int m_index0;
        
        public int m_index1;
        
        public int m_index2;
    }

    public class CRandomRoleName
    {
        private CRandomRoleName()
        {
            // Each value encodes a permutation of list slots 0, 1, 2 as decimal digits, hundreds
            // first; 12 reads as 0,1,2 because its hundreds digit is 0.
            m_NameOrder = new List<int>();
            //Order:012
            m_NameOrder.Add(12);
            //Order:021
            m_NameOrder.Add(21);
            //Order:102
            m_NameOrder.Add(102);
            //Order:120
            m_NameOrder.Add(120);
            //Order:201
            m_NameOrder.Add(201);
            //Order:210
            m_NameOrder.Add(210);

            // Slot 0 holds prefixes, 1 middles, 2 postfixes; the loader refuses containers with
            // fewer than three slots.
            m_NameArrayMale = new List<string>[3];

            for (int i = 0; i < 3; i++)
            {
                m_NameArrayMale[i] = new List<string>();
            }

            m_NameArrayFemale = new List<string>[3];

            for (int i = 0; i < 3; i++)
            {
                m_NameArrayFemale[i] = new List<string>();
            }

            LoadNameLib();
        }

        private static readonly int MAX_TRY_COUNT = 3;
        private static readonly string CONFIG_PATH = "Config/roleNameCfg";

        private List<string>[] m_NameArrayMale;
        private List<string>[] m_NameArrayFemale;
        private List<int> m_NameOrder;

        /// <summary>
        /// True when the single shared file loaded, in which case both sexes draw from the male
        /// arrays.
        /// </summary>
        private bool m_IsSharedNameLib;

        private static CRandomRoleName s_Instance;
        public static CRandomRoleName GetInstance()
        {
            if (null != s_Instance)
            {
                return s_Instance;
            }

            s_Instance = new CRandomRoleName();
            return s_Instance;
        }

        public bool IsShareNameLib
        {
            get
            {
                return m_IsSharedNameLib;
            }
        }

        /// <summary>
        /// True when the library chosen for this sex has any of its three lists empty.
        /// </summary>
        public bool IsEmptyNameLib(int sex)
        {
            List<string>[] randomLib = RandomLibrary(sex);
            if(null == randomLib)
            {
                return true;
            }

            return false;
        }

        public string GetName(int sex)
        {
            string name = string.Empty;
            int tryCount = 0;
            List<string>[] nameLib = RandomLibrary(sex);
            if(null == nameLib)
            {
                return name;
            }

            // Stops at the first non-empty name free of sensitive words or after MAX_TRY_COUNT
            // attempts; after three flagged attempts the last built name is returned as it is.
            while ((string.IsNullOrEmpty(name) || CSensitiveWordManager.GetInstance().IfExistSensitiveWord(name)) && tryCount < MAX_TRY_COUNT)
            {
                // On a retry the rejected name is logged and cleared, because each attempt appends
                // to name.
                if (tryCount > 0)
                {
                    IHelp.GetLogManager().LogFile("[CRandomRoleName::GetName] Name(" + name + ") contains sensitive word!!!");
                    name = string.Empty;
                }

                ++tryCount;

                CRandomRoleNameIndex nameIndex = RandomIndex(nameLib);

                int curNameOrder = nameIndex.m_order;

                // Decodes the order digit by digit; for 120 the lists used are 1, 2, then 0,
                // giving middle + postfix + prefix.
                int curArrayIndex = curNameOrder /100;
                name += nameLib[curArrayIndex][nameIndex.m_index0];

                curArrayIndex = curNameOrder / 10 % 10;
                name += nameLib[curArrayIndex][nameIndex.m_index1];

                curArrayIndex = curNameOrder % 10;
                name += nameLib[curArrayIndex][nameIndex.m_index2];
            }

            return name;
        }

        private void LoadNameLib()
        {
            m_IsSharedNameLib = true;

            // Tries the shared file first; only when that load reports failure are the "_male" and
            // "_female" files loaded into separate arrays.
            if(false == LoadNameLib(CONFIG_PATH, ref m_NameArrayMale))
            {
                m_IsSharedNameLib = false;
                LoadNameLib(CONFIG_PATH + "_male", ref m_NameArrayMale);
                LoadNameLib(CONFIG_PATH + "_female", ref m_NameArrayFemale);                
            }

            //重置随机种子
            UnityEngine.Random.seed = (int)(DateTime.Now.Ticks & 0xffffffff);
        }

        /// <summary>
        /// Returns false for an empty name, a container under three slots, a missing asset or XML
        /// with no root children; otherwise true, even when parsing threw partway.
        /// </summary>
        private bool LoadNameLib(string fileName, ref List<string>[] container)
        {
            if (string.IsNullOrEmpty(fileName) || container.Length < 3)
            {
                return false;
            }

            TextAsset configRes = (TextAsset)IResourceManager.GetInstance().CreateResource(fileName, false);

            if (null == configRes)
            {
                IHelp.GetLogManager().LogFile("[Error]:Can't load " + fileName + " file!");
                return false;
            }

            try
            {
                XmlNodeList nameNodes = null;

                XmlDocument doc = new XmlDocument();

                if (null != doc)
                {
                    doc.XmlResolver = null;
                    doc.LoadXml(configRes.text);

                    XmlElement root = (null != doc) ? doc.DocumentElement : null;

                    nameNodes = (null != root) ? root.ChildNodes : null;
                }

                if (null == nameNodes)
                {
                    return false;
                }

                // Root children named "prefix", "middle" or "postfix" fill slots 0, 1 and 2 with
                // the trimmed "text" value of each child; other names are ignored.
                for (int i = 0, count = nameNodes.Count; i < count; ++i)
                {
                    string nodeName = nameNodes[i].Name;

                    XmlNodeList nameSubNodes = nameNodes[i].ChildNodes;

                    if (nodeName.CompareTo("prefix") == 0)
                    {
                        for (int j = 0, jMax = nameSubNodes.Count; j < jMax; ++j)
                        {
                            XmlElement curNode = nameSubNodes.Item(j) as XmlElement;
                            string curText = CMiscHelp.GetXmlElemString(curNode, "text", string.Empty);

                            if (IfExistSensitiveWord(curText, "prefix"))
                                continue;

                            container[0].Add(curText.Trim());
                        }
                    }

                    if (nodeName.CompareTo("middle") == 0)
                    {
                        for (int j = 0, jMax = nameSubNodes.Count; j < jMax; j++)
                        {
                            XmlElement curNode = nameSubNodes.Item(j) as XmlElement;
                            string curText = CMiscHelp.GetXmlElemString(curNode, "text", string.Empty);

                            if (IfExistSensitiveWord(curText, "middle"))
                                continue;

                            container[1].Add(curText.Trim());
                        }
                    }

                    if (nodeName.CompareTo("postfix") == 0)
                    {
                        for (int j = 0, jMax = nameSubNodes.Count; j < jMax; j++)
                        {
                            XmlElement curNode = nameSubNodes.Item(j) as XmlElement;
                            string curText = CMiscHelp.GetXmlElemString(curNode, "text", string.Empty);

                            if (IfExistSensitiveWord(curText, "postfix"))
                                continue;

                            container[2].Add(curText.Trim());
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                IHelp.GetLogManager().LogFile(exp.ToString());
            }
            finally
            {
                // Releases the cached asset whether parsing succeeded, threw or returned early
                // inside the try.
                IResourceManager.GetInstance().ClearCache(fileName);
            }

            return true;
        }

        #region 已不再使用，以前用来过滤服务器生成的随机词汇
        /// <summary>
        /// Returns false for every entry, so loading skips no word.
        /// </summary>
        private bool IfExistSensitiveWord(string curText, string logFormat)
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Sex 1 picks the female arrays only when libraries are separate; any other value, or a
        /// shared library, uses the male arrays.
        /// </summary>
        private List<string>[] RandomLibrary(int sex)
        {
            List<string>[] nameArray = m_NameArrayMale;

            if(1 == sex && false == m_IsSharedNameLib)
            {
                nameArray = m_NameArrayFemale;
            }

            bool isEmpty = false;

            for (int i = 0, iMax = nameArray.Length; i < iMax; ++i)
            {
                if (nameArray[i].Count == 0)
                {
                    isEmpty = true;
                    break;
                }
            }

            return isEmpty ? null : nameArray;
        }

        private CRandomRoleNameIndex RandomIndex(List<string>[] nameLib)
        {
            CRandomRoleNameIndex index = new CRandomRoleNameIndex();

            //Order Index
            int index_first = UnityEngine.Random.Range(0, m_NameOrder.Count);
            // Integer Random.Range excludes its upper bound, so every index stays inside its list;
            // RandomLibrary has already ruled out empty lists.
            index.m_order = m_NameOrder[index_first];

            int curArrayIndex = index.m_order / 100;
            index.m_index0 = UnityEngine.Random.Range(0, nameLib[curArrayIndex].Count);

            curArrayIndex = (index.m_order / 10) % 10;
            index.m_index1 = UnityEngine.Random.Range(0, nameLib[curArrayIndex].Count);

            curArrayIndex = index.m_order % 10;
            index.m_index2 = UnityEngine.Random.Range(0, nameLib[curArrayIndex].Count);

            return index;
        }
    }
}
