/*
 * Loads the text/propsAll XML through the ITextBase task mechanism and keeps one CDataProperty per
 * prop config id. The constructor queues the load with PushTask, and OnLoad fills the table from
 * the asset it is handed. GetProperty returns null for any id not in the table, including before
 * OnLoad has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    public class CPropLocalConfig : ZaldaDor.Framework.ITextBase
    {
        CPropLocalConfig()
        {
            m_configList = new Dictionary<int, CDataProperty>();

            PushTask("text/propsAll", 0);
        }

        private static CPropLocalConfig s_instance = null;
        public static CPropLocalConfig GetInstance()
        {
            if (null == s_instance)
            {
                s_instance = new CPropLocalConfig();
            }

            return s_instance;
        }

        public CDataProperty GetProperty(int configId)
        {
            CDataProperty property = null;
            if (m_configList.TryGetValue(configId, out property))
            {
                return property;
            }

            return null;
        }
        
        protected override bool OnLoad(UnityEngine.TextAsset loadedObj, int UnUsed)
        {
            if (null == loadedObj)
            {
                IHelp.GetLogManager().LogConsole("[Error]:Can't Load CPropLocalConfig File!");
                return false;
            }
            
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(loadedObj.text);
                
                XmlElement rootElement = doc.DocumentElement;
                XmlNodeList table = rootElement.ChildNodes;
 
                if (null == table)
                {
                    return false;
                }
                
                // Cleared only after the text has parsed and the root has children, so a parse
                // failure keeps the previous table.
                m_configList.Clear();
                for (int i = 0; i < table.Count; ++i)
                {
                    XmlElement elem = table[i] as XmlElement;
                    // Rows without an ID are stored under 0.
                    int configId = CMiscHelp.GetXmlElemInt(elem, "ID", 0);
                    
                    CDataProperty data = new CDataProperty();
                    data.DeserialFromXml(elem);
                    
                    // Indexer assignment, so when an ID repeats, the last row wins.
                    m_configList[configId] = data;
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged to file, and the method still returns true.
                IHelp.GetLogManager().LogFile(e.ToString());
            }

            return true;
        }

        private Dictionary<int, CDataProperty> m_configList;
    }
}
