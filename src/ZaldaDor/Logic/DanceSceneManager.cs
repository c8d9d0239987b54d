/*
 * Lazily loads a list of dance scenes (numeric id, name, image path) from an XML config resource
 * and answers lookups by list position or by id. Every public getter first checks whether the
 * shared static list is empty and, if so, runs _LoadConfig, which fills that list in file order
 * and then clears the resource cache for the config path. The positions returned by GetSceneIndex
 * are the same positions the index-based getters accept. ActiveIndex and IsRandomLocal are plain
 * static values that loading never touches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZaldaDor.Logic
{
    public class DanceSceneManager
    {
        /// <summary>
        /// Starts at -1, meaning no position is chosen; the ActiveIndex setter stores any value
        /// without checking it against the list range.
        /// </summary>
        private static int s_ActiveIndex = -1;
        private static string CONFIG_PATH = @"Config/danceSceneCfg";

        internal class DanceSceneNode
        {
            public int SceneID;
            public string SceneName;
            public string ImagePath;

            public DanceSceneNode()
            {
                SceneID = -1;
                SceneName = string.Empty;
                ImagePath = string.Empty;
            }
        }

        /// <summary>
        /// Shared by all getters; an empty list triggers a load on the next call, so if the config
        /// yields no valid entries, every call loads and parses again.
        /// </summary>
        private static List<DanceSceneNode> s_DanceSceneList = new List<DanceSceneNode>();

        public static int GetSceneCount()
        {
            if (null == s_DanceSceneList || 0 == s_DanceSceneList.Count)
                _LoadConfig();
            return s_DanceSceneList.Count;
        }

        public static int GetSceneIndex(int sceneID)
        {
            if (null == s_DanceSceneList || 0 == s_DanceSceneList.Count)
                _LoadConfig();

            // Linear scan that returns the first position whose id matches, so with duplicate ids
            // the earlier entry wins: for ids [3, 7, 7], sceneID 7 gives 1.
            for (int i = 0; i < s_DanceSceneList.Count; ++i)
			{
			    if (null != s_DanceSceneList[i] && s_DanceSceneList[i].SceneID == sceneID)
			    {
			        return i;
			    }
			}

            return -1;
        }

        public static int GetSceneID(int index)
        {
            if (null == s_DanceSceneList || 0 == s_DanceSceneList.Count)
                _LoadConfig();

            // An out-of-range index yields 0 here, unlike the -1 that GetSceneIndex uses for an id
            // that is not found.
            if (index < 0 || index >= s_DanceSceneList.Count)
                return 0;
            return s_DanceSceneList[index].SceneID;
        }

        public static string GetSceneName(int index)
        {
            if (null == s_DanceSceneList || 0 == s_DanceSceneList.Count)
                _LoadConfig();

            if (index < 0 || index >= s_DanceSceneList.Count)
                return string.Empty;
            return s_DanceSceneList[index].SceneName;
        }

        public static string GetSceneNameByID(int sceneID)
        {
            if (null == s_DanceSceneList || 0 == s_DanceSceneList.Count)
                _LoadConfig();

            // Find returns the first matching node or null, so an unknown id maps to an empty
            // string.
            DanceSceneNode node = s_DanceSceneList.Find(curData => curData.SceneID == sceneID);

            return null == node ? string.Empty : node.SceneName;
        }

        public static string GetSceneImagePath(int index)
        {
            if (null == s_DanceSceneList || 0 == s_DanceSceneList.Count)
                _LoadConfig();

            if (index < 0 || index >= s_DanceSceneList.Count)
                return string.Empty;
            return s_DanceSceneList[index].ImagePath;
        }

        public static bool IsRandomLocal { get; set; }

        public static int ActiveIndex
        {
            get { return s_ActiveIndex; }
            set { s_ActiveIndex = value; }
        }

        private static bool _LoadConfig()
        {
            TextAsset textData = (TextAsset)ZaldaDor.Framework.Resource.IResourceManager.GetInstance().CreateResource(CONFIG_PATH, false);
            if (null == textData)
            {
                IHelp.GetLogManager().LogConsole("[Error]:Can't Load DanceSceneCfg File!");
                return false;
            }
            try
            {
                System.Xml.XmlNodeList nodeList = null;
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                if (null != document)
                {
                    // A null XmlResolver keeps the parser from fetching external resources such as
                    // a referenced DTD.
                    document.XmlResolver = null;
                    document.LoadXml(textData.text);
                    System.Xml.XmlElement root = document.DocumentElement;
                    nodeList = null != root ? root.ChildNodes : null;
                }
                if (null == nodeList) { return false; }
                // The list is cleared rather than appended to, so a reload replaces the earlier
                // entries instead of duplicating them.
                if (null == s_DanceSceneList) { s_DanceSceneList = new List<DanceSceneNode>(); }
                else { s_DanceSceneList.Clear(); }
                for (int i = 0, max = nodeList.Count; i < max; ++i)
                {
                    System.Xml.XmlElement elem = nodeList.Item(i) as System.Xml.XmlElement;
                    int sceneID = ZaldaDor.Framework.Misc.CMiscHelp.GetXmlElemInt(elem, "id", -1);
                    // Entries with a negative id are skipped, with -1 being the default passed for
                    // the read, so positions count only accepted entries: for ids 5, -2, 9 the
                    // kept scenes sit at positions 0 and 1.
                    if (sceneID < 0) continue;
                    DanceSceneNode node = new DanceSceneNode();
                    node.SceneID = sceneID;
                    node.SceneName = ZaldaDor.Framework.Misc.CMiscHelp.GetXmlElemString(elem, "name", string.Empty);
                    node.ImagePath = ZaldaDor.Framework.Misc.CMiscHelp.GetXmlElemString(elem, "imagePath", string.Empty);

                    s_DanceSceneList.Add(node);
                }
            }
            catch (System.Exception e)
            {
                // A parse failure is logged to file and the method still reaches return true,
                // keeping any entries added before the failure.
                IHelp.GetLogManager().LogFile(e.ToString());
            }
            finally
            {
                // Runs on every path once the resource was obtained, including the early false
                // return when the document has no root.
                ZaldaDor.Framework.Resource.IResourceManager.GetInstance().ClearCache(CONFIG_PATH);
            }
            return true;
        }
    }
}
