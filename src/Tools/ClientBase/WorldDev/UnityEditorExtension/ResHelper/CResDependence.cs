/*
 * Models resource dependencies loaded from XML. CResDependenceService is a lazy singleton mapping
 * a CGUID alias to a CResDependenceItem. Each item lists the aliases it depends on, plus
 * script-name lists grouped by transform path. DeSerialFromXML rebuilds the whole map from the
 * child elements of a root node. CreateDepdenceItem and FindDepdenceItem first require
 * CResInfoService to recognise the alias. CScriptDepList is a small insertion-ordered set of
 * script names.
 */
using System.Xml;                   // for reading-writing xml
using System.Diagnostics;
using System.Collections.Generic;   // for using list and more utils
using System;

using ZaldaDor.Framework.Misc;        // for tool-utils
namespace ZaldaDor.Framework.Resource
{
    /// <summary>
    /// 脚本依赖列表
    /// </summary>
    public class CScriptDepList
    {
        /// <summary>
        /// Keeps first-insertion order; PushDepScript prevents duplicates.
        /// </summary>
        private List<string> m_listScripts;
        public CScriptDepList()
        {
            m_listScripts = new List<string>();
        }

        public void PushDepScript(string name)
        {
            // The linear Contains check drops repeated names, so the count reflects distinct
            // scripts only.
            if (!m_listScripts.Contains(name))
                m_listScripts.Add(name);
        }


        /// <summary>取得脚本数量</summary>
        public int GetCount()
        {
            return m_listScripts.Count;
        }

        /// <summary>取得脚本名</summary>
        public string GetScriptName(int index)
        {
            // Any out-of-range index, negative included, returns null instead of throwing.
            if (0 <= index && GetCount() > index)
                return m_listScripts[index];
            return null;
        }
    }

    /// <summary>
    /// 计算一个资源中应该释放出来的所有的依赖项。
    /// 例如某个场景中依赖了很多建筑模型，场景如果释放了，那必然会导致
    /// 装入内存的建筑模型没有对象对其进行依赖，从而导致这个建筑模型资
    /// 源会泄漏了，那么场景资源释放一次，就必须把所有的依赖项目都要
    /// clean，如果依赖组装中的一个基本牌资源被另外一个依赖队列引用了，
    /// 那么不能一下子clean掉，需要等到另外一个依赖都清除了才可以，引
    /// 入这个机制主要的作用是如何理清资源中的依赖图纹，理清过程在编辑
    /// 器打包的时候执行，并在框架初始化的时候读取，然后在依赖图纹钟只
    /// 记录那些可以直接被代码用到的顶级的资源，我们称为top-resource，
    /// 而想被在编辑器环境中播包平台点名播包出来的目标组，称为build-resource。
    /// </summary>
    public class CResDependenceItem
    {
        private CGUID m_Alias;                          //当前别名
        /// <summary>
        /// Stays null until the first PushDependence, which is why GetCount and GetItemAlias check
        /// for null.
        /// </summary>
        private List<CGUID> m_depenceList;              //被依赖的ResourceDependence列表
        /// <summary>
        /// Keyed by transform path and created on the first non-empty PushDepScriptName, so it may
        /// still be null when read.
        /// </summary>
        private Dictionary<string, CScriptDepList> m_listDepScrip;

        public CResDependenceItem(CGUID nAlias)
        { 
            m_Alias = nAlias;
        }

        private CResDependenceItem()
        {
            
        }

        /// <summary>加入依赖项</summary>
        public void PushDependence(CGUID nAlias)
        {
            if (null == m_depenceList)
            {
                m_depenceList = new List<CGUID>();
            }

            // A self-dependency is only logged; it is still added to the list below.
            if (m_Alias.Equals(nAlias))
            {
                UnityEngine.Debug.Log("PushDependence SAME :" + nAlias.ToString());
            }

            // A repeated alias is ignored, so each dependency appears once, in first-push order.
            if (!m_depenceList.Contains(nAlias))
            {
                m_depenceList.Add(nAlias);
            }
        }

        /// <summary>加入依赖项脚本</summary>
        public void PushDepScriptName(string transFull, List<string> scriptName)
        {
            // Null or empty input creates no dictionary entry.
            if (null == scriptName || 0 == scriptName.Count)
                return;

            if (null == m_listDepScrip)
                m_listDepScrip = new Dictionary<string, CScriptDepList>();

            CScriptDepList depList = null;
            // A path that already has an entry is logged as an error, but its scripts are still
            // merged into the existing list.
            if (m_listDepScrip.TryGetValue(transFull, out depList)){
                IHelp.GetLogManager().LogError(m_Alias.ToString() + " Contains :" + transFull);
            }
            else{
                depList = new CScriptDepList();
                m_listDepScrip.Add(transFull, depList);
            }

            for (int i = 0; i < scriptName.Count; ++i)
                depList.PushDepScript(scriptName[i]);
        }

        /// <summary>取得依赖的数量</summary>
        public int GetCount()
        {
            // Returns 0 when no dependency has been pushed.
            return (null != m_depenceList) ? m_depenceList.Count : 0;
        }

        /// <summary>获得被依赖的ResourceDependence的别名</summary>
        public CGUID GetItemAlias(int index)
        {
            // Both negative and too-large indexes return CGUID.Empty.
            if (0 > index || GetCount() <= index)
            {
                return CGUID.Empty;
            }

            return m_depenceList[index];
        }
        
        public Dictionary<string, CScriptDepList> GetScripDepAll()
        { 
            // May return null when no script dependencies were pushed.
            return m_listDepScrip;
        }
    }

    /// <summary>
    /// 一个单例对象，作为资源服务系统的一个子功能(资源依赖服务)
    /// </summary>
    public class CResDependenceService
    {
        /// <summary>
        /// Holds exactly one item per alias; both deserialization and CreateDepdenceItem add to it.
        /// </summary>
        private Dictionary<CGUID, CResDependenceItem> m_map;            //依赖映射表
        
        // 字典式索引结构，通过GUID映射到依赖item
        private CResDependenceService() 
        {
            m_map = new Dictionary<CGUID, CResDependenceItem>();
        }

        private static CResDependenceService s_Instance = null;
        public static CResDependenceService GetInstance()
        {
            if (null != s_Instance)
            {
                return s_Instance;
            }

            s_Instance = new CResDependenceService();

            return s_Instance;
        }
        #region temp-class so far

        /// <summary>从XML中反序列化</summary>
        public void DeSerialFromXML(System.Xml.XmlNode root)
        {
            // A null root or a root without children leaves the existing map untouched. Otherwise
            // the map is cleared before reloading.
            XmlNodeList root_dependencies = (null != root) ? root.ChildNodes : null;
            if (null == root_dependencies)
            {
                return;
            }

            m_map.Clear();
            for (uint dependence_iter = 0; dependence_iter < root_dependencies.Count; ++dependence_iter)
            {
                // Child nodes that are not elements, such as text or comments, are skipped.
                XmlElement root_dependence = root_dependencies.Item((int)dependence_iter) as XmlElement;
                if (null == root_dependence)
                {
                    continue;
                }

                // Elements without a guid value are skipped entirely.
                string strguid = CMiscHelp.GetXmlElemString(root_dependence, "guid");
                if (string.IsNullOrEmpty(strguid))
                {
                    continue;
                }
                
                CGUID guidalias = new CGUID(strguid);
                CResDependenceItem newDependenceItem = new CResDependenceItem(guidalias);
                // Dictionary.Add throws on a guid that appears twice in the XML, which ends the
                // load with the map only partly filled.
                m_map.Add(guidalias, newDependenceItem);

                int childidx = 0;
                string strChildguid = string.Empty;
                
                // Children are read as child0, child1 and so on, stopping when the lookup returns
                // null or an empty string. With child0, child1 and child3, only two are read.
                while (null != (strChildguid = CMiscHelp.GetXmlElemString(root_dependence, "child" + childidx.ToString(), null)))
                {
                    if (0 >= strChildguid.Length)
                        break;
                    
                    CGUID childguid = new CGUID(strChildguid);
                    newDependenceItem.PushDependence(childguid);
                    childidx++;
                }

                // Each element under this dependence element is checked for numbered script names;
                // elements without scriptName0 contribute nothing.
                XmlNodeList rootDepScripts = root_dependence.ChildNodes; 
                if (null == rootDepScripts)
                    continue;
                for (int j = 0; j < root_dependence.ChildNodes.Count; ++j)
                {
                    XmlElement rootDepScript = rootDepScripts.Item(j) as XmlElement;
                    if (null == rootDepScript)
                        continue;

                    //取得脚本路径
                    string strTransPath = CMiscHelp.GetXmlElemString(rootDepScript, "transPath");

                    childidx = 0;
                    strChildguid = string.Empty;
                    List<string> scriptName = new List<string>();
                    // Uses the same numbering rule as the child guids: scriptName0, scriptName1
                    // and so on, up to the first missing or empty value.
                    while (null != (strChildguid = CMiscHelp.GetXmlElemString(rootDepScript, "scriptName"+childidx.ToString(), null)))
                    {
                        if (0 >= strChildguid.Length)
                            break;
                        
                        scriptName.Add(strChildguid);
                        childidx++;
                    }

                    // Only elements with at least one script name are recorded, keyed by their
                    // transPath value.
                    if (0 < scriptName.Count)
                    {
                        newDependenceItem.PushDepScriptName(strTransPath, scriptName);
                    }
                }
            }
        }
        #endregion

        /// <summary>依据别名创造可用于添加依赖的条目</summary>
        public CResDependenceItem CreateDepdenceItem(CGUID nAlias)
        {
            // For an alias unknown to CResInfoService, an error is logged and null returned, and
            // no item is created.
            if (!CResInfoService.GetInstance().Check(nAlias))
            {
                IHelp.GetLogManager().LogError("[Error]: CResDependenceService.GetDepdenceItem Unknow Alias" + nAlias.ToString());
                return null;
            }

            CResDependenceItem _Item = null;
            // An existing item is returned unchanged, so repeated calls always give the same
            // instance.
            if (m_map.TryGetValue(nAlias, out _Item))
            {
                return _Item;
            }

            _Item = new CResDependenceItem(nAlias);
            m_map.Add(nAlias, _Item);
            return _Item;
        }

        /// <summary>依据别名查找依赖项</summary>
        public CResDependenceItem FindDepdenceItem(CGUID nAlias)
        {
            // Unlike CreateDepdenceItem, an unknown alias quietly returns null here without
            // logging.
            if (!CResInfoService.GetInstance().Check(nAlias))
            {
                return null;
            }

            CResDependenceItem _Item = null;
            if (m_map.TryGetValue(nAlias, out _Item))
            {
                return _Item;
            }

            return null;
        }
    }
}
