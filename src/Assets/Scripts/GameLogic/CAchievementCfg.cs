/*
 * Loads achievement names and descriptions from an XML text asset into two dictionaries keyed by
 * achievement id, and answers lookups from them. A lazily created singleton queues the asset
 * "text/AchievementCfg" through PushTask in its constructor. OnLoad, overridden from the base,
 * receives the loaded asset and reads Id, Name and Disc from each child of the root element.
 * GetName and GetDesc only read the maps, so they find nothing until a load has succeeded.
 */
using System.Xml;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;

/// <summary>
/// achievement_config
/// </summary>
public class CAchievementCfg : ITextBase
{
    private Dictionary<int, string> m_DicAchName;
    private Dictionary<int, string> m_DicAchDes;

    private static CAchievementCfg   s_Instance;
    /// <summary>
    /// The load task is queued here, so the first GetInstance call starts loading, and lookups
    /// before OnLoad has run find nothing.
    /// </summary>
    private CAchievementCfg() 
    {
        m_DicAchName = new Dictionary<int, string>();
        m_DicAchDes = new Dictionary<int, string>();
        PushTask("text/AchievementCfg", 0);
    }

    public static CAchievementCfg GetInstance()
    {
        if (null != s_Instance)
        {
            return s_Instance;
        }

        s_Instance = new CAchievementCfg();

        return s_Instance;
    }

    /// <summary>
    /// GetName
    /// </summary>
    /// <param name="achId"></param>
    /// <returns></returns>
    public string GetName(int achId)
    {
        // TryGetValue overwrites retStr with the type's default on a miss, so an unknown id
        // returns null, not the empty string; GetDesc behaves the same way.
        string retStr = string.Empty;
        m_DicAchName.TryGetValue(achId, out retStr);
        return retStr;
    }

    /// <summary>
    /// GetDesc
    /// </summary>
    /// <param name="achId"></param>
    /// <returns></returns>
    public string GetDesc(int achId)
    {
        string retStr = string.Empty;
        m_DicAchDes.TryGetValue(achId, out retStr);
        return retStr;
    }

    /// <summary>
    /// OnLoad
    /// </summary>
    /// <param name="loadedObj"></param>
    /// <param name="unUsed"></param>
    /// <returns></returns>
    protected override bool OnLoad(TextAsset loadedObj, int unUsed)
    {
        if (null == loadedObj)
        {
            IHelp.GetLogManager().LogConsole("[Error]:Can't Load AchievementCfg File!");
            return false;
        }

        try
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, the parser does not fetch external DTDs or entities that the text
            // refers to.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(loadedObj.text);

            XmlElement rootElement = xmlDoc != null ? xmlDoc.DocumentElement : null;

            XmlNodeList groupList = rootElement.ChildNodes;
            if (null == groupList)
            {
                return false;
            }

            // Both maps are emptied before refilling, so a reload replaces entries instead of
            // merging them. A repeated Id keeps the last entry's Name and Disc, and an entry is
            // stored under the fallback key -1 when its Id is not read.
            m_DicAchName.Clear();
            m_DicAchDes.Clear();
            for (int itr1 = 0; itr1 < groupList.Count; ++itr1)
            {
                XmlElement curXmlNode = groupList.Item(itr1) as XmlElement;
                int achId = CMiscHelp.GetXmlElemInt(curXmlNode, "Id", -1);

                string strAchName = CMiscHelp.GetXmlElemString(curXmlNode, "Name", string.Empty);
                string strAchDes = CMiscHelp.GetXmlElemString(curXmlNode, "Disc", string.Empty);

                m_DicAchName[achId] = strAchName;
                m_DicAchDes[achId] = strAchDes;
            }
            return true;
        }
        catch
        {
            // On any exception both maps are emptied, and execution falls through to the final
            // return false.
            IHelp.GetLogManager().LogConsole("[Error]:Can't Load AchievementCfg File!");

            m_DicAchName.Clear();
            m_DicAchDes.Clear();
        }
        finally 
        {
            loadedObj = null;
        }

        return false;
    }
}
