/*
 * Lazily loads a list of fixed quick-chat message strings from an XML config resource and serves
 * them by position. It also holds the selected message position together with a flag marking that
 * a selection was made. Both getters load the shared list when it is null or empty, parsing the
 * resource and then clearing its cache. The flag is raised by the ActiveIndex setter and lowered
 * only through IsMessageSelectedChanged.
 */
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    public class QuickChatConfig
    {
        private static int s_ActiveIndex = -1;
        private static string CONFIG_PATH = @"Config/quickChatCfg";

        /// <summary>
        /// Stays null until a load finds a root element, which is why both getters check for null
        /// again after loading.
        /// </summary>
        private static List<string> s_StaticMessageList;

        public static int GetStaticChatCount()
        {
            if (null == s_StaticMessageList || 0 == s_StaticMessageList.Count)
                _LoadConfig();
            return null == s_StaticMessageList ? 0 : s_StaticMessageList.Count;
        }

        public static string GetStaticChatContent(int index)
        {
            if (null == s_StaticMessageList || 0 == s_StaticMessageList.Count)
                _LoadConfig();

            // Rechecked after loading because a missing resource or root leaves the list null; for
            // example, index 3 with two messages gives an empty string.
            if (null == s_StaticMessageList || index < 0 || index >= s_StaticMessageList.Count)
                return string.Empty;
            return s_StaticMessageList[index];
        }

        public static int ActiveIndex
        {
            get { return s_ActiveIndex; }
            set
            {
                if (value != s_ActiveIndex)
                {
                    s_ActiveIndex = value;
                }
                // Set even when the assigned value equals the current one, so re-selecting the
                // same message still marks a change.
                s_IsMessageSelectedChanged = true;
            }
        }
        private static bool s_IsMessageSelectedChanged = false;
        public static bool IsMessageSelectedChanged
        {
            get { return s_IsMessageSelectedChanged; }
            set { s_IsMessageSelectedChanged = value; }
        }
        private static bool _LoadConfig()
        {
            TextAsset textData = (TextAsset)IResourceManager.GetInstance().CreateResource(CONFIG_PATH, false);
            if (null == textData)
            {
                IHelp.GetLogManager().LogConsole("[Error]:Can't Load QuickChatCfg File!");
                return false;
            }
            try
            {
                XmlNodeList nodeList = null;
                XmlDocument document = new XmlDocument();
                if (null != document)
                {
                    document.XmlResolver = null;
                    document.LoadXml(textData.text);
                    XmlElement root = document.DocumentElement;
                    nodeList = null != root ? root.ChildNodes : null;
                }
                if (null == nodeList) { return false; }
                if (null == s_StaticMessageList) { s_StaticMessageList = new List<string>(); }
                else { s_StaticMessageList.Clear(); }
                for (int i = 0, max = nodeList.Count; i < max; ++i)
                {
                    XmlElement elem = nodeList.Item(i) as XmlElement;
                    String strContent = CMiscHelp.GetXmlElemString(elem, "static_content", string.Empty);
                    // Elements without non-empty static_content are skipped, so positions count
                    // only real messages.
                    if (string.IsNullOrEmpty(strContent))
                        continue;
                    s_StaticMessageList.Add(strContent);
                }
            }
            catch (Exception e)
            {
                // The error is logged to file and the method still returns true with whatever
                // messages were added.
                IHelp.GetLogManager().LogFile(e.ToString());
            }
            finally
            {
                // Drops the cached config resource whether parsing succeeded or threw.
                IResourceManager.GetInstance().ClearCache(CONFIG_PATH);
            }
            return true;
        }
    }
}
