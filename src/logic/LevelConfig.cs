/*
 * Loads role and guild level thresholds from the text/levelCfg XML and converts experience into a
 * level. The constructor queues the file, and OnLoad fills two tables that map an experience
 * threshold to a level. Until the tables hold data, the lookups return the max level.
 */
using UnityEngine;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using System.Xml;
using System.Collections.Generic;

namespace ZaldaDor.Logic
{
    public class LevelConfig:ITextBase
    {
        private int max_role_level;
        private int max_guild_level;

        /// <summary>
        /// Key is an experience threshold; value is the level it belongs to.
        /// </summary>
        Dictionary<int, int> _level_exp_dic;
        Dictionary<int, int> _guild_level_dic;

        private LevelConfig()
        {
            _level_exp_dic = new Dictionary<int, int>();
            _guild_level_dic = new Dictionary<int, int>();

            PushTask("text/levelCfg", 0);
        }
        //////////////////////////////////////
        private static LevelConfig s_Instance;
        public static LevelConfig GetInstance()
        {
            if (s_Instance != null)
                return s_Instance;

            s_Instance = new LevelConfig();
            return s_Instance;
        }
        //////////////////////////////////////
        public int GetLevelFromExp(long exp) 
        {
            Dictionary<int, int>.Enumerator enumer = _level_exp_dic.GetEnumerator();
            int lowerBound = 0;
            while (enumer.MoveNext())
            {
                // Entries are read in the dictionary's enumeration order. Each key closes a band
                // that starts at the previous key, and a match yields that entry's level minus
                // one, never below 0. With entries (100, 2) then (300, 3), exp 50 gives 1, 150
                // gives 2, and 300 or more falls through to the max level.
                if (exp >= lowerBound && exp < enumer.Current.Key)
                    return enumer.Current.Value -1 >= 0 ? enumer.Current.Value -1:0;

                lowerBound = enumer.Current.Key;
            }

            // Also returned when the table is empty, for example before OnLoad has run.
            return max_role_level;
        }

        public int GetGuildLevelFromExp(long exp)
        {
            Dictionary<int, int>.Enumerator enumer = _guild_level_dic.GetEnumerator();
            int lowerBound = 0;
            while (enumer.MoveNext())
            {
                // Same banding as GetLevelFromExp, applied to the guild table.
                if (exp >= lowerBound && exp < enumer.Current.Key)
                    return enumer.Current.Value -1 >= 0 ? enumer.Current.Value -1:0;

                lowerBound = enumer.Current.Key;
            }

            return max_guild_level;
        }

        //////////////////////////////////////
        protected override bool OnLoad(TextAsset text_asset, int UnUsed)
        {
            if (null == text_asset)
            {
                IHelp.GetLogManager().LogConsole("[Error]:Can't Load levelCfg Config File!");
                return false;
            }

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // With no resolver set, references to external resources are not fetched.
            doc.XmlResolver = null;
            doc.LoadXml(text_asset.text);
            text_asset = null;

            XmlElement root = doc.DocumentElement;
            XmlNodeList nodelist = root.ChildNodes;

            if (null == nodelist)
                return false;

            _level_exp_dic.Clear();
            _guild_level_dic.Clear();

            for (int i = 0; i < nodelist.Count; i++)
            {
                string node_name = nodelist[i].Name;
                if (node_name.CompareTo("role") == 0)
                {
                    XmlNodeList typelist = nodelist[i].ChildNodes;
                    // The max level is the count of all child nodes, including entries skipped
                    // below.
                    max_role_level = typelist.Count;

                    for (int j = 0; j < typelist.Count; j++)
                    {
                        XmlElement ele = typelist.Item(j) as XmlElement;
                        int level = CMiscHelp.GetXmlElemInt(ele, "level", 0);
                        int exp = CMiscHelp.GetXmlElemInt(ele, "exp", 0);

                        // Entries with a zero level or zero exp are dropped; a repeated exp makes
                        // Add throw.
                        if (level != 0 && exp != 0)
                            _level_exp_dic.Add(exp, level);
                    }
                }

                if (node_name.CompareTo("guild") == 0)
                {
                    XmlNodeList typelist = nodelist[i].ChildNodes;
                    max_guild_level = typelist.Count;

                    for (int j = 0; j < typelist.Count; j++)
                    {
                        XmlElement ele = typelist.Item(j) as XmlElement;
                        int level = CMiscHelp.GetXmlElemInt(ele, "level", 0);
                        int exp = CMiscHelp.GetXmlElemInt(ele, "exp", 0);

                        if (level != 0 && exp != 0)
                            _guild_level_dic.Add(exp, level);
                    }
                }

            }

            return true;
        }
    }
}
