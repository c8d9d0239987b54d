/*
 * Serves localized strings by id from three XML tables that ITextBase loads: general text (tag 0),
 * server error codes with a quit flag (tag 1) and a local update-confirm table (tag 2). OnLoad
 * uses the tag to pick which table to clear and refill. GetText searches the update table first,
 * then general text, then error codes, and until a table has loaded, lookups fall through to the
 * default.
 */
namespace ZaldaDor.Framework.Misc
{
    using ZaldaDor.Framework;
    using ZaldaDor.Framework.Resource;
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using UnityEngine;

    public class CTextHelp : ITextBase
    {
        private Dictionary<string, string> m_Diction;
        private Dictionary<string, CErrorCodeInfo> m_DictionErrorCode;
        /// <summary>
        /// Checked first by GetText, so its entries override entries with the same id in the other
        /// tables.
        /// </summary>
        private Dictionary<string, string> m_DictionUpdate;
        private static CTextHelp s_Instance;
        private CTextHelp()
        {
            this.m_DictionErrorCode = new Dictionary<string, CErrorCodeInfo>();
            this.m_Diction = new Dictionary<string, string>();
            this.m_DictionUpdate = new Dictionary<string, string>();
            string val = "text/textItem";
            string str2 = "text/serverText";
            base.PushTask(val, 0);
            base.PushTask(str2, 1);
            // Read from local config rather than queued like the other two, and not passed to
            // PushProtecedRes below.
            base.LoadFromLocal("Config/updateConfirm", 2);
            if (CResourceAdapter.GetInstance().IfUsePkgSystem())
            {
                IResourceManager.GetInstance().PushProtecedRes(val);
                IResourceManager.GetInstance().PushProtecedRes(str2);
            }
        }

        public static CTextHelp GetInstance()
        {
            if (s_Instance == null)
            {
                s_Instance = new CTextHelp();
            }
            return s_Instance;
        }

        public string GetText(string val,  string defaultVal)
        {
            string str = null;
            if (this.m_DictionUpdate.TryGetValue(val, out str))
            {
                return str;
            }
            if (this.m_Diction.TryGetValue(val, out str))
            {
                return str;
            }
             CErrorCodeInfo info = null;
            if (this.m_DictionErrorCode.TryGetValue(val, out info))
            {
                return info.m_Text;
            }
            return defaultVal;
        }

        /// <summary>
        /// With no match the id itself is returned, so missing entries show their key.
        /// </summary>
        public string GetText(string val)
        {
            return this.GetText(val, val);
        }

        /// <summary>
        /// False for ids not in the error-code table, including before that table has loaded.
        /// </summary>
        public bool IfErrorCodeNeedQuit(string val)
        {
             CErrorCodeInfo info = null;
            if (this.m_DictionErrorCode.TryGetValue(val, out info))
            {
                return info.m_Quit;
            }
            return false;
        }

        protected override bool OnLoad( TextAsset texAsset,  int userData)
        {
            if (null == texAsset)
            {
                return false;
            }
            try
            {
                 XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(texAsset.text);
                 XmlNode node = doc.DocumentElement;
                if ((node == null) || (node.ChildNodes == null))
                {
                    return false;
                }
                // Only the table named by userData is cleared, so reloading one file leaves the
                // others intact; any tag other than 0 or 1 goes to the update table.
                if (userData == 0)
                {
                    this.m_Diction.Clear();
                }
                else if (userData == 1)
                {
                    this.m_DictionErrorCode.Clear();
                }
                else
                {
                    this.m_DictionUpdate.Clear();
                }
                for (int num = 0; num < node.ChildNodes.Count; num++)
                {
                    // A non-element child makes this cast throw, and the catch below then leaves
                    // the cleared table partly refilled.
                    XmlElement elem = (XmlElement) node.ChildNodes.Item(num);
                    // Repeated ids overwrite earlier ones within the same table.
                    string attribute = elem.GetAttribute("id");
                    if (userData == 0)
                    {
                        this.m_Diction[attribute] = elem.GetAttribute("text");
                    }
                    else if (userData == 1)
                    {
                        CErrorCodeInfo info = new CErrorCodeInfo();
                        info.m_Text = elem.GetAttribute("text");
                         // Any non-zero quit value sets m_Quit, and a missing value reads as 0.
                         int xmlElemInt = CMiscHelp.GetXmlElemInt(elem, "quit", 0);
                        info.m_Quit = xmlElemInt != 0;
                        this.m_DictionErrorCode[attribute] = info;
                    }
                    else
                    {
                        this.m_DictionUpdate[attribute] = elem.GetAttribute("text");
                    }
                }
                return true;
            }
            catch (Exception exception)
            {
                IHelp.GetLogManager().LogFile(exception.ToString());
            }
            return false;
        }

        /// <summary>
        /// Text and quit flag for one server error code.
        /// </summary>
        private class CErrorCodeInfo
        {
            public bool m_Quit;
            public string m_Text;
        }
    }
}
