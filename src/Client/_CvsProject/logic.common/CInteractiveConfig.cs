/*
 * Maps interaction action IDs to names that are read once from the Config/interactiveCfg XML
 * resource when the singleton is first created. Each child of the root element contributes its id
 * and name. GetActionName then looks names up and falls back to an empty string.
 */
namespace ZaldaDor.Logic
{
    using ZaldaDor.Framework.Misc;
    using ZaldaDor.Framework.Resource;
    using System.Collections.Generic;
    using System.Xml;
    using UnityEngine;

    public class CInteractiveConfig
    {
        private Dictionary<string, string> m_acitonConfig;
        private static CInteractiveConfig s_Instance;

        private CInteractiveConfig()
        {
            this.m_acitonConfig = new Dictionary<string, string>();
            // If the resource is missing, an error is logged and the map stays empty.
            TextAsset asset = (TextAsset) IResourceManager.GetInstance().CreateResource("Config/interactiveCfg", false);
            if (null == asset)
            {
                IHelp.GetLogManager().LogConsole("[Error]:Can't Load InteractiveCfg File!");
            }
            else
            {
                // Any exception during parsing is swallowed, which leaves whatever entries were
                // stored before it.
                try
                {
                    XmlDocument document = new XmlDocument();
                    // With no resolver, no external resources are fetched while parsing.
                    document.XmlResolver = null;
                    document.LoadXml(asset.text);
                    // The resource cache entry is released once the text has been parsed, because
                    // the asset is not needed afterwards.
                    IResourceManager.GetInstance().ClearCache("Config/interactiveCfg");
                    asset = null;
                    XmlElement firstChild = document.DocumentElement;
                    XmlNodeList childNodes = firstChild.ChildNodes;
                    if (childNodes != null)
                    {
                        int index = 0;
                        int count = childNodes.Count;
                        while (index < count)
                        {
                            XmlElement xmlElem = childNodes.Item(index) as XmlElement;
                            string actionID = CMiscHelp.GetXmlElemString(xmlElem, "id");
                            string actionName = CMiscHelp.GetXmlElemString(xmlElem, "name");
                            // Children without an id are skipped, and a repeated id overwrites the
                            // earlier name.
                            if (!string.IsNullOrEmpty(actionID))
                            {
                                this.m_acitonConfig[actionID] = actionName;
                            }
                            index++;
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Unknown IDs return string.Empty; a null id makes the dictionary throw.
        /// </summary>
        public string GetActionName(string id)
        {
            string name;
            if (this.m_acitonConfig.TryGetValue(id, out name))
            {
                return name;
            }
            return string.Empty;
        }

        public static CInteractiveConfig GetInstance()
        {
            if (s_Instance != null)
            {
                return s_Instance;
            }
            s_Instance = new CInteractiveConfig();
            return s_Instance;
        }
    }
}
