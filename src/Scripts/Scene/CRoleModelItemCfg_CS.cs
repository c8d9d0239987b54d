/*
 * Loads per-suit XML configs that list model item IDs, and lets roles wait until a suit's config
 * is parsed. The manager singleton keeps one config per suit ID plus a list of user IDs waiting on
 * each suit. TryWearSuit gets or creates the config and has it request its resource. It then
 * either notifies the role at once if the config is already parsed, or queues the user ID. When
 * the resource manager calls OnResourceResult with the suit ID as user data, the config parses the
 * XML, every queued role is told through OnSuitCfgDone, and the queue for that suit is dropped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;  

using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
namespace ZaldaDor.Framework.Scene
{

    public class CRoleModelItem_SuitConfig
    {
        public CRoleModelItem_SuitConfig(int suitID)
        {
            m_suitID = suitID;
            m_bIsDone = false;
            m_modelItems = new List<int>();
        }


        CRoleModelItem_SuitConfig()
        {
            m_suitID = 0;
            m_bIsDone = false;
            m_modelItems = new List<int>();
        }
        
        
        //获得配置路径
        public static string GetConfigPath (int suitID)
        {
            int modelMajor = 0;
            int modelSubSort = 0;
            int modelMinor = 0;
            // GetSubModelInfo fills three path parts from the suit ID. For example, parts 1, 2 and
            // 345 with suit 12345678 give ModelItems/1/02/00345/12345678.
            CItemManager.GetSubModelInfo(suitID, ref modelMajor, ref modelSubSort, ref modelMinor);

            return string.Format("ModelItems/{0:D}/{1:D2}/{2:D5}/{3:D8}",modelMajor,modelSubSort,modelMinor,suitID);
        }
        
        //检查配置是否需要检查
        public void Check ()
        {
            // Zero or negative suit IDs return here, so Check never requests a config for them.
            if (0>=m_suitID)
	        {
                return;
	        }

            string strPath = GetConfigPath(m_suitID);
            enumResState state =  IResourceManager.GetInstance().GetResState(strPath);
            // A request is made only in the UnKnow state, so repeated calls during or after
            // loading do not issue duplicates. The suit ID is passed as user data so
            // OnResourceResult can find this config again.
            if (state==enumResState.enumResState_UnKnow)
            {
                IResourceManager.GetInstance().CreateResource(strPath, true, CRoleModelItem_SuitConfigManager.GetInstance().OnResourceResult, m_suitID);
            }  
        }
        
        //配置加载完成
        public void OnResEnd(UnityEngine.Object obj)
        {
            TextAsset text = obj as TextAsset;
            // A result that is not a TextAsset returns without setting done, so the config stays
            // pending.
            if (null == text)
            {
                return;
            }
            // Done is set and the list cleared before parsing, so a malformed file still counts as
            // done and keeps the items added before the exception.
            m_bIsDone = true;
            m_modelItems.Clear();
            
            System.Xml.XmlDocument doc = new XmlDocument();
            // A null resolver stops XmlDocument from resolving external resources while loading.
            doc.XmlResolver = null;
            
            try
            {
                doc.LoadXml(text.text);
                XmlNode root = doc.DocumentElement;
                XmlNodeList nodeItemList =(null!=root)?root.ChildNodes:null;
                if (null!=nodeItemList)
                {
                    for (int index=0; index<nodeItemList.Count; index++)
                    {
                        XmlElement elemItem = nodeItemList.Item(index) as XmlElement;
                        // Each child node of the root is read for an item value, with 0 as the
                        // default. Only positive IDs are kept, in file order and including
                        // duplicates; children that are not elements reach the helper as null.
                        int nItemID = CMiscHelp.GetXmlElemInt(elemItem, "item", 0);
                        if (0 < nItemID)
                        {
                            m_modelItems.Add(nItemID);
                        }
                    }
                }
            }
            catch 
            {
                
            }
            doc = null;
            text = null;

        }
        //返回是否完成
        public bool IsDone ()
        {
            return m_bIsDone;
        }

        //获取请求配置的道具ID
        public int GetItemID(int index)
        {

            // Any out-of-range index returns 0, which never matches a stored ID because only
            // positive IDs are added.
            if (0>index ||GetItemCount() <= index )
            {
                return 0;
            }

            return m_modelItems[index];
        }
        //获取请求配置的道具数量
        public int GetItemCount ()
        {

            return m_modelItems.Count;
        }
        
        private List<int> m_modelItems;
        private bool m_bIsDone;
        private int m_suitID;
    }

    //申明一个服装配置管理类
    public class CRoleModelItem_SuitConfigManager
    {
        private CRoleModelItem_SuitConfigManager()
        {
            m_configItemContainer = new Dictionary<int, CRoleModelItem_SuitConfig>();
            m_cfgCallBack = new Dictionary<int, List<long>>();
        }
        public static CRoleModelItem_SuitConfigManager GetInstance()
        {

            // The instance is created lazily on first use and kept for the rest of the process.
            if (null!=s_Instance)
            {
                return s_Instance;
            }

            s_Instance = new CRoleModelItem_SuitConfigManager();
            
            return s_Instance;
        }

        //获取给定套装的配置信息
        public CRoleModelItem_SuitConfig GetSuitCfg(int suitID)
        {
            // Unlike GetConfigPtr, this never creates an entry; null means the suit has no config
            // entry yet.
            CRoleModelItem_SuitConfig cfgItem = null;
            if (m_configItemContainer.TryGetValue(suitID, out cfgItem))
            {
                return cfgItem;
            }

            return null;
        }
        
        //尝试穿戴给定套装
        public void TryWearSuit(int suitID, long userID)
        {
            // GetConfigPtr creates the entry if needed, so cfgItem is not null here.
            CRoleModelItem_SuitConfig cfgItem = GetConfigPtr(suitID);
            if (null !=  cfgItem)
            {
                // Check runs on every call so that a newly created config requests its resource.
                cfgItem.Check();

                // A parsed config notifies the role immediately. Otherwise the user ID is queued,
                // at most once per suit, so repeated wear calls lead to one callback per user.
                if (cfgItem.IsDone())
                {
                    OnResEndCallBack(suitID, userID);
                }
                else
                {
                    List<long> uidList = null;
                    if (m_cfgCallBack.TryGetValue(suitID, out uidList))
                    {
                        if (!uidList.Contains(userID))
                        {
                            uidList.Add(userID);
                        }
                    }
                    else //没找到先插入列表
                    {
                        uidList = new List<long>();
                        uidList.Add(userID);
                        m_cfgCallBack.Add(suitID, uidList);
                    }

                
                }
                
            }
        }


        //清空数据
        public void Clear()
        {
            // Waiting lists are dropped here, so users queued before Clear are not notified. A
            // later resource result recreates the config for its suit through GetConfigPtr.
            m_cfgCallBack.Clear();
            
            m_configItemContainer.Clear();
        }

        //外部回调
        public void OnResourceResult(string resName, UnityEngine.Object obj, int userData)
        {
            // userData is the suit ID that Check passed to CreateResource.
            CRoleModelItem_SuitConfig cfgItem = GetConfigPtr(userData);
            if (null != cfgItem)
            {
                //先通知当前的配置 剔除引用
                cfgItem.OnResEnd(obj);

                //发送回调时机
                List<long> uidList = null;
                if (m_cfgCallBack.TryGetValue(userData, out uidList))
                {
                    for (int i = 0; i < uidList.Count; i ++)
                    {
                        OnResEndCallBack(userData, uidList[i]);
                    }
                    // The list is cleared and removed only after every queued user has been
                    // notified.
                    uidList.Clear();
					m_cfgCallBack.Remove (userData);
                }
                
            }
        }
        
        //回调事件
        private void OnResEndCallBack(int suitID, long userID)
        {
	        // Users whose role is no longer in the scene are skipped without error.
	        ISceneRole pRole = IHelp.GetSceneManager().FindRoleByUserID(userID);
		    if (null!=pRole)
		    {
                pRole.OnSuitCfgDone(suitID);
		    }
        }
        
        //遍历查找对应的读取类
        private CRoleModelItem_SuitConfig GetConfigPtr(int suitID)
        {
            CRoleModelItem_SuitConfig cfgItem = null;
            // This is get-or-create: a missing suit gets a new, unparsed config stored under its
            // ID.
            if (!m_configItemContainer.TryGetValue(suitID,out cfgItem))
            {
                cfgItem = new CRoleModelItem_SuitConfig(suitID);
                
                m_configItemContainer.Add(suitID, cfgItem);
            } 
            
            return cfgItem;
        }
    
        /// <summary>
        /// Maps suit ID to config; an entry stays until Clear runs.
        /// </summary>
        private Dictionary<int, CRoleModelItem_SuitConfig> m_configItemContainer;
        private static CRoleModelItem_SuitConfigManager s_Instance = null;
        
        
        //外部回调
        private Dictionary<int, List< long > > m_cfgCallBack;
    }
}
