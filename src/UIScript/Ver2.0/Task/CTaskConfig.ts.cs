/*
 * Loads the task table from the text asset "text/taskCfg" and answers lookups by task ID. OnLoad
 * fills one dictionary of task rows keyed by id and one of event texts keyed by id. A task points
 * to an event through its event ID, and GetTaskDescription joins the two, inserting the task's
 * pass value into the event text. Lookups for a missing ID log to the console and return a
 * fallback value.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    public class CTaskConfig : ITextBase
    {
        /// <summary>
        /// Per-task row: award amounts, the event it uses, its target value and whether a guide
        /// applies. Every field starts at zero or false.
        /// </summary>
        private class stTaskCfgNode
        {
            public int m_PassValue;
            public int m_EventID;
            public int m_gold;
            public int m_diamand;
            public int m_exp;
            public int m_itemID;
            public int m_itemCount;
            public bool m_IsNeedGuide;
            public stTaskCfgNode()
            {
                m_PassValue = 0;
                m_EventID = 0;
                m_gold = 0;
                m_diamand = 0;
                m_exp = 0;
                m_itemID = 0;
                m_itemCount = 0;
                m_IsNeedGuide = false;
            }
        }

        /// <summary>
        /// Text template for a task event; paramNum decides whether the template is passed through
        /// string.Format.
        /// </summary>
        private class stTaskEvent
        {
            public int paramNum;
            public string description;
        }

        private Dictionary<int, stTaskCfgNode> m_DicTaskNode;
        private Dictionary<int, stTaskEvent> m_DicTaskEvent;

        private static CTaskConfig s_Instance = null;

        private CTaskConfig()
        {
            m_DicTaskNode = new Dictionary<int, stTaskCfgNode>();
            m_DicTaskEvent = new Dictionary<int, stTaskEvent>();
            // The lookup methods rely on OnLoad having filled the dictionaries from this asset.
            this.PushTask("text/taskCfg");
        }

        public static CTaskConfig GetInstance()
        {
            if (s_Instance != null)
                return s_Instance;
            s_Instance = new CTaskConfig();
            return s_Instance;
        }

        public int GetTaskPassValue(int taskID)
        {
            stTaskCfgNode node = null;
            if (m_DicTaskNode.TryGetValue(taskID, out node))
            {
                return node.m_PassValue;
            }
            IHelp.GetLogManager().LogConsole("[Error]: Can't Find TaskPassValue Of TaskID:" + taskID.ToString());
            // Returns 1 for an unknown task, the same default OnLoad uses when passValue is
            // absent.
            return 1;
        }

        public string GetTaskDescription(int taskID)
        {
            stTaskCfgNode node = null;
            if (!m_DicTaskNode.TryGetValue(taskID, out node))
            {
                IHelp.GetLogManager().LogConsole("[Error]: Can't Find TaskID:" + taskID.ToString());
                return string.Empty;
            }
            stTaskEvent evt = null;
            if (!m_DicTaskEvent.TryGetValue(node.m_EventID, out evt))
            {
                IHelp.GetLogManager().LogConsole("[Error]: Can't Find TaskEventLIST Of Event ID:"
                                  + taskID.ToString() + ":" +node.m_EventID.ToString() );
                return string.Empty;
            }
            if (0 == evt.paramNum)
            {
                return evt.description;
            }
            // Example: the description "Reach {0} points" with paramNum 1 and passValue 5 gives
            // "Reach 5 points". Only {0} receives a value, so a template using a higher index
            // makes string.Format throw FormatException.
            return string.Format(evt.description, node.m_PassValue);
           
        }

        /// <summary>
        /// Fills the five ref arguments only when the task is found. On a miss they keep the
        /// caller's values and false is returned.
        /// </summary>
        public bool GetTaskAwardInfo(int taskID,ref int gold,ref int diamond,
                                    ref int exp, ref int itemID, ref int itemCount)
        {
            stTaskCfgNode node = null;
            if (m_DicTaskNode.TryGetValue(taskID, out node))
            {
                gold = node.m_gold;
                diamond = node.m_diamand;
                exp = node.m_exp;
                itemID = node.m_itemID;
                itemCount = node.m_itemCount;
                return true;
            }
            IHelp.GetLogManager().LogConsole("[Error]: Can't Find TaskAwardDescription Of TaskID:" + taskID.ToString());
            return false;
        }

        public bool IsNeedGuide(int taskID)
        {
            stTaskCfgNode node = null;
            if (m_DicTaskNode.TryGetValue(taskID, out node))
            {
                return node.m_IsNeedGuide;
            }

            // An unknown task counts as needing no guide.
            return false;
        }

        #region ITextBase
        protected override bool OnLoad(TextAsset loadedObj, int UnUsed)
        {
            if (null == loadedObj)
            {
                IHelp.GetLogManager().LogConsole("[Error]:Can't Load TaskConfig File!");
                return false;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                // A null resolver stops XmlDocument from fetching external DTDs or entities while
                // parsing.
                doc.XmlResolver = null;
                // A parse error throws here, before the Clear calls, so the tables loaded earlier
                // stay intact.
                doc.LoadXml(loadedObj.text);

                XmlElement rootData = doc?.DocumentElement;
                XmlNodeList dataNodeLst = rootData?.ChildNodes;
                if (null == dataNodeLst)
                {
                    return false;
                }

                // Clearing makes a reload replace the tables rather than merge into them. An
                // exception later in the loop leaves them partly filled.
                m_DicTaskNode.Clear();
                m_DicTaskEvent.Clear();
                for (int i = 0; i < dataNodeLst.Count; i++)
                {
                    // Children named exactly "task" hold task rows; every other child of the root
                    // is read as a list of events.
                    if (0 == dataNodeLst[i].Name.CompareTo("task"))
                    {
                        XmlNodeList taskCfgDataLst = dataNodeLst[i].ChildNodes;
                        for (int j = 0; j < taskCfgDataLst.Count; j++)
                        {
                            XmlElement nodeElement = taskCfgDataLst.Item(j) as XmlElement;
                            stTaskCfgNode cfgNode = new stTaskCfgNode();
                            cfgNode.m_gold = CMiscHelp.GetXmlElemInt(nodeElement, "gold", 0);
                            cfgNode.m_exp = CMiscHelp.GetXmlElemInt(nodeElement, "exp", 0);
                            cfgNode.m_diamand = CMiscHelp.GetXmlElemInt(nodeElement, "diamond", 0);
                            cfgNode.m_itemID = CMiscHelp.GetXmlElemInt(nodeElement, "itemID", 0);
                            cfgNode.m_itemCount = CMiscHelp.GetXmlElemInt(nodeElement, "itemCount", 0);
                            // Only the value 1 turns the guide on; any other number counts as off.
                            cfgNode.m_IsNeedGuide = (1 == CMiscHelp.GetXmlElemInt(nodeElement, "needGuide", 0));
                            cfgNode.m_EventID = CMiscHelp.GetXmlElemInt(nodeElement, "event", 0);
                            // Defaults to 1 when absent, so a task without passValue is done at a
                            // current value of 1.
                            cfgNode.m_PassValue = CMiscHelp.GetXmlElemInt(nodeElement, "passValue", 1);
                            int taskID = CMiscHelp.GetXmlElemInt(nodeElement, "id", 0);
                            // A missing id maps to 0, and a repeated id overwrites the earlier
                            // row.
                            m_DicTaskNode[taskID] = cfgNode;
                        }
                    }
                    else
                    {
                        XmlNodeList evtDataLst = dataNodeLst[i].ChildNodes;
                        for (int j = 0; j < evtDataLst.Count; j++)
                        {
                            XmlElement itemElement = evtDataLst.Item(j) as XmlElement;
                            stTaskEvent cfgNode = new stTaskEvent();
                            cfgNode.description = CMiscHelp.GetXmlElemString(itemElement,"description");
                            cfgNode.paramNum = CMiscHelp.GetXmlElemInt(itemElement, "param", 0);
                            int evtID = CMiscHelp.GetXmlElemInt(itemElement, "id", 0);
                            // As with tasks, a repeated event id overwrites the earlier entry.
                            m_DicTaskEvent[evtID] = cfgNode;
                        }
                    }
                }

                return true;

            }
            catch (Exception e)
            {
                // Any exception is logged to file, and the method then falls through to return
                // false.
                IHelp.GetLogManager().LogFile(e.ToString());
            }
            finally
            {
            }
            return false;
        }
        #endregion
    }
}
