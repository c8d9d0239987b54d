/*
 * Loads recommended shop item sets for male and female characters from a text asset and hands out
 * one set at random per request. The singleton's constructor queues the asset
 * "text/commendShopItem" through PushTask from ITextBase, and OnLoad then parses it as XML into
 * two lists of integer lists. Until loading succeeds both lists are empty and GetRecomendItems
 * returns null. Each sex keeps its own last index, so consecutive picks try not to repeat.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using UnityEngine;

namespace ZaldaDor.Logic
{
    public class shopRecommend : ITextBase
    {
        /// <summary>
        /// Each inner list is one recommended set of item ids, in attribute order.
        /// </summary>
        private List<List<int>> m_maleList;
        private List<List<int>> m_femaleList;

        /// <summary>
        /// Index handed out last for each sex; -1 before the first pick.
        /// </summary>
        private int m_lastMaleIndex;
        private int m_lastFemaleIndex;

        private shopRecommend()
        {
            m_maleList = new List<List<int>>();
            m_femaleList = new List<List<int>>();

            m_lastMaleIndex = -1;
            m_lastFemaleIndex = -1;

            PushTask("text/commendShopItem", 0);
        }

        private static shopRecommend s_Instance;
        /// <summary>
        /// Created on the first call, which also starts loading the data.
        /// </summary>
        public static shopRecommend GetInstance()
        {
            if (null != s_Instance)
            {
                return s_Instance;
            }

            s_Instance = new shopRecommend();
            return s_Instance;
        }


        /// <summary>
        /// Returns the stored list itself, not a copy. Integer Random.Range excludes its upper
        /// bound, so the draw covers 0 to total-2, and the last set is reached only when the draw
        /// hits the previous index and is moved forward by one. Example: total 3 and last 1 turn a
        /// draw of 1 into 2; with total 1 the draw is 0 and stays 0.
        /// </summary>
        public List<int> GetRecomendItems(bool bMale)
        {
            List<int> listItems = null;
            if (bMale)
            {
                int total = m_maleList.Count;
                if (0 == total)
                {
                    return null;
                }

                int newIndex = UnityEngine.Random.Range(0, total - 1);
                if (newIndex == m_lastMaleIndex)
                {
                    newIndex = (int)((m_lastMaleIndex + 1) % total);
                }

                m_lastMaleIndex = newIndex;
                listItems = m_maleList[newIndex];
            }
            else
            {
                int total = m_femaleList.Count;
                if (0 == total)
                {
                    return null;
                }

                int newIndex = UnityEngine.Random.Range(0, total - 1);
                if (newIndex == m_lastFemaleIndex)
                {
                    newIndex = (int)((m_lastFemaleIndex + 1) % total);
                }

                m_lastFemaleIndex = newIndex;
                listItems = m_femaleList[newIndex];
            }


            return listItems;
        }

        /// <summary>
        /// Returns false for a null asset, a document without a root, or any exception, which is
        /// logged; the int argument is not read.
        /// </summary>
        protected override bool OnLoad(TextAsset loadedObj, int UnUsed)
        {
            try
            {
                // function check
                if (null == loadedObj)
                {
                    return false;
                }

                // construct xml document
                XmlDocument document = new XmlDocument();
                document.LoadXml(loadedObj.text);

                // read all the items
                XmlNode xmlRoot = document.DocumentElement; ;
                if (null == xmlRoot
                    || null == xmlRoot.ChildNodes)
                {
                    return false;
                }

                // type level
                for (int i = 0; i < xmlRoot.ChildNodes.Count; ++i)
                {
                    XmlElement typeElem = xmlRoot.ChildNodes.Item(i) as XmlElement;
                    List<List<int>> listPtr = null;

                    // retrive the type
                    if (typeElem.Name.CompareTo("male") == 0)
                    {
                        listPtr = m_maleList;
                    }
                    else if (typeElem.Name.CompareTo("female") == 0)
                    {
                        listPtr = m_femaleList;
                    }

                    // function check
                    if (null == listPtr)
                    {
                        continue;
                    }

                    // Clearing before filling means a reload, or a second element for the same
                    // sex, replaces the earlier sets instead of appending to them.
                    listPtr.Clear();

                    for (int j = 0; j < typeElem.ChildNodes.Count; ++j)
                    {
                        XmlElement setElem = typeElem.ChildNodes.Item(j) as XmlElement;

                        List<int> listRcItem = new List<int>();
                        int index = 0;
                        String itemNameStr = "item" + index;
                        // Reads the attributes item0, item1 and so on in sequence until one is
                        // missing or reads as 0, which is also the default passed to
                        // GetXmlElemInt. For example, <set item0="101" item1="205" item3="7"/>
                        // yields [101, 205].
                        while (true == setElem.HasAttribute(itemNameStr))
                        {
                            int itemVal = CMiscHelp.GetXmlElemInt(setElem, itemNameStr, 0);
                            if (0 == itemVal)
                            {
                                break;
                            }

                            listRcItem.Add(itemVal);

                            ++index;
                            itemNameStr = "item" + index;
                        }

                        // Sets with no items are dropped, so GetRecomendItems only picks non-empty
                        // lists.
                        if (0 != listRcItem.Count)
                        {
                            listPtr.Add(listRcItem);
                        }
                    }

                    listPtr = null;
                }

                return true;
            }
            catch (Exception xe)
            {
                IHelp.GetLogManager().LogFile(xe.ToString());
                return false;
            }
        }

    }
}
