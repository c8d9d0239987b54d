/*
 * Tracks the equippable prop slots read from the propEquipCfg XML and how many uses of each prop
 * remain for a dance. The singleton builds a map from slot index to EquipPropInfo once, in its
 * constructor. Other code then feeds owned server ids into the matching slots through
 * AddEquipPropItem and RemoveEquipPropItem. EquipPropInfo reads each server id's live state from
 * CPropManager to decide whether the prop is worn and how many are held, and it caps the usable
 * count against the main role's remaining counts. Equip, unequip and use requests go out as
 * CDataArray events that carry a slot's first server id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    public class CPropEquipManager
    {
        private CPropEquipManager()
        {
            // Starts true; this class only stores it, and it is read and written through
            // IsChanged.
            m_isChanged = true;
            m_equipPropList = new Dictionary<int, EquipPropInfo>();
            // Loading runs only here, so the slot table is fixed for the life of the singleton.
            LoadEquipPropConfig();
        }

        private static CPropEquipManager s_instance = null;
        public static CPropEquipManager GetInstance()
        {
            if (null == s_instance)
            {
                s_instance = new CPropEquipManager();
            }

            return s_instance;
        }

        public bool IsChanged
        {
            get
            {
                return m_isChanged;
            }
            set
            {
                m_isChanged = value;
            }
        }

        public int GetEquipCellCount()
        {
            return m_equipPropList.Count;
        }

        private void LoadEquipPropConfig()
        {
            UnityEngine.TextAsset configFile = (UnityEngine.TextAsset)IResourceManager.GetInstance().CreateResource("Config/propEquipCfg", false);
            if (null == configFile)
            {
                IHelp.GetLogManager().LogConsole("[Error]:Can't Load ShopConfig File!");
                return;
            }

            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, XmlDocument does not fetch external entities or DTDs
                // referenced by the text.
                doc.XmlResolver = null;
                doc.LoadXml(configFile.text);

                // The text is already parsed into the XmlDocument, so the cached asset is released
                // before the elements are walked.
                IResourceManager.GetInstance().ClearCache("Config/propEquipCfg");
                configFile = null;

                XmlElement SubscribeList = doc.DocumentElement;
                XmlNodeList table = SubscribeList.ChildNodes;

                if (null == table)
                {
                    return;
                }
                for (int i = 0; i < table.Count; i++)
                {
                    XmlElement elem = table.Item(i) as XmlElement;

                    // A missing configId or index falls back to -1.
                    int configId = CMiscHelp.GetXmlElemInt(elem, "configId", -1);
                    int index = CMiscHelp.GetXmlElemInt(elem, "index", -1);

                    // Keyed by index. A repeated index, including two rows that both fall back to
                    // -1, makes Add throw; the empty catch then ends loading and keeps only the
                    // earlier rows.
                    m_equipPropList.Add(index, new EquipPropInfo(configId));
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// One config id may sit in more than one slot. The server id goes into every matching
        /// slot, and each slot ignores an id it already holds.
        /// </summary>
        public void AddEquipPropItem(int config_id, int server_id)
        {
            foreach (var item in m_equipPropList)
            {
                if (item.Value.ConfigId == config_id)
                {
                    item.Value.AddEquipItem(server_id);
                }
            }
        }

        public void RemoveEquipPropItem(int config_id, int server_id)
        {
            foreach (var item in m_equipPropList)
            {
                if (item.Value.ConfigId == config_id)
                {
                    item.Value.RemoveEquipItem(server_id);
                }
            }
        }

        //由于道具数量是从DanceSystemData中取出来的，为了防止在使用道具之后，datanet中能使用的数目和己取出来的能使用的数目不相等导致的错误。
        //特刷新EnableUsedItemCount以避免出现使用不了道具的尴尬，如果数值出现不匹配，则显示datanet中的数据。
        public void FreshEnableUsedItemCount()
        {
            foreach (var item in m_equipPropList)
            {
                item.Value.FreshEquipCount();
            }
        }

        /// <summary>
        /// Returns null when no slot was loaded for that index.
        /// </summary>
        public EquipPropInfo GetEquipPropInfoByIndex(int index)
        {
            EquipPropInfo item = null;
            if( true == m_equipPropList.TryGetValue(index, out item))
            {
                return item;
            }

            return null;
        }

        /// <summary>
        /// Returns the first slot, in dictionary enumeration order, whose ConfigId matches, or null
        /// if none does.
        /// </summary>
        public EquipPropInfo GetEquipPropInfoByConfig(int configId)
        {
            foreach(var item in m_equipPropList)
            {
                if (item.Value.ConfigId == configId)
                {
                    return item.Value;
                }
            }

            return null;
        }

        public void EquipProp(int configId)
        {
            // A config with no slot does nothing, and the success flag returned by
            // EquipPropInfo.EquipProp is dropped.
            EquipPropInfo info = GetEquipPropInfoByConfig(configId);
            if (null != info)
            {
                info.EquipProp();
            }
        }

        public void RemoveProp(int configId)
        {
            EquipPropInfo info = GetEquipPropInfoByConfig(configId);
            if (null != info)
            {
                info.RemoveProp();
            }
        }

        public bool IsPropInEquiped(int configId)
        {
            EquipPropInfo info = GetEquipPropInfoByConfig(configId);
            if (null != info)
            {
                return info.IsEquip();
            }

            return false;
        }

        /// <summary>
        /// False when no slot has this config; otherwise the result of UseProp.
        /// </summary>
        public bool UseEquipedProp(int configId)
        {
            EquipPropInfo info = GetEquipPropInfoByConfig(configId);
            if (null != info)
            {
                return info.UseProp();
            }

            return false;
        }


        /// <summary>
        /// One slot: a config id, the server ids of the owned props of that config, and a local
        /// count of uses left in the current dance.
        /// </summary>
        public class EquipPropInfo
        {
            public EquipPropInfo(int configId)
            {
                _config_id = configId;
                _count_enable_use_in_dance = 0;
                _server_id_list = new List<int>();
            }

            public void AddEquipItem(int server_id)
            {
                if (_server_id_list.Contains(server_id))
                {
                    return;
                }

                _server_id_list.Add(server_id);
            }

            public void RemoveEquipItem(int server_id)
            {
                _server_id_list.Remove(server_id);
            }

            public int ConfigId
            {
                get
                {
                    return _config_id;
                }
            }

            /// <summary>
            /// 0 unless IsEquip holds; otherwise the value last set by FreshEquipCount and lowered
            /// by UseProp.
            /// </summary>
            public int EquipCount()
            {
                if (IsEquip() == false)
                {
                    return 0;
                }
                return _count_enable_use_in_dance;
            }

            /// <summary>
            /// Only three config ids map to a remaining-count value on the main role. Any other
            /// config gives 0, which makes FreshEquipCount set the usable count to 0 and makes
            /// UseProp refuse.
            /// </summary>
            public int EquipCountInNet
            {
                get
                {
                    //借用这个方法，是为了统一，容易理解，Dance里的表使用道具已经由datanet上这个地方传下来了，现在转换。
                    switch (_config_id)
                    {
                        case (int)enumPropConfigId.ePROP_CONFIG_ID_ENABLE_USE_HOP:
                            return IHelp.GetMainRole().GetNetProperty().GetInt("RemainHitCount", 0);

                        case (int)enumPropConfigId.ePROP_CONFIG_ID_ENABLE_USE_PERFORMANCE:
                            return IHelp.GetMainRole().GetNetProperty().GetInt("RemainPerfCount", 0);

                        case (int)enumPropConfigId.ePROP_CONFIG_ID_ENABLE_USE_DANCE_DOUBLE_SCORE:
                            return IHelp.GetMainRole().GetNetProperty().GetInt("RemainExpCount", 0);
                    }

                    return 0;
                }
            }
            /// <summary>
            /// Sums the Amount value of each server id that CPropManager resolves; unresolved ids
            /// add nothing. For example, stacks of 3 and 8 give 11.
            /// </summary>
            public int TotalCount()
            {
                if (IsHasProp() == false)
                {
                    return 0;
                }

                int countResult = 0;

                CPropItem curPropItem = null;
                for (int i = 0; i < _server_id_list.Count; i++)
                {
                    curPropItem = CPropManager.GetInstance().GetPropItem(_server_id_list[i]);
                    if (curPropItem != null)
                    {
                        countResult += curPropItem.GetNetProperty().GetInt("Amount", 0);
                    }
                }

                return countResult;
            }

            public bool IsHasProp()
            {
                if (_server_id_list.Count <= 0)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// True only when at least one server id is held and no resolved prop has an EquipState
            /// other than WEARON. A missing EquipState reads as DECREASATBLE, so it counts as not
            /// worn. Ids that CPropManager cannot resolve are skipped, so a list holding only
            /// unresolved ids still counts as equipped.
            /// </summary>
            public bool IsEquip()
            {
                if (IsHasProp() == false)
                {
                    return false;
                }

                CPropItem curPropItem = null;
                for (int i = 0; i < _server_id_list.Count; i++)
                {
                    curPropItem = CPropManager.GetInstance().GetPropItem(_server_id_list[i]);
                    if (curPropItem != null && curPropItem.GetNetProperty().GetInt("EquipState", (int)enumPropEquipState.eU_ITEM_EQUIPSTATE_DECREASATBLE) != (int)enumPropEquipState.eU_ITEM_EQUIPSTATE_WEARON)
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// The usable count is TotalCount capped first by MAX_USE_COUNT and then by
            /// EquipCountInNet. For example, with 14 owned and 6 remaining on the role, min(14, 10)
            /// gives 10, which is then lowered to 6.
            /// </summary>
            public void FreshEquipCount() 
            {
                if (IsEquip())
                {
                    // 使用道具
                    int totalCount = TotalCount();
                    _count_enable_use_in_dance = (totalCount > MAX_USE_COUNT ? MAX_USE_COUNT : totalCount);

                    //刷新和 DataNet 中显示的道具数量
                    if (_count_enable_use_in_dance > EquipCountInNet)
                    {
                        _count_enable_use_in_dance = EquipCountInNet;
                    }
                }
                else
                {
                    _count_enable_use_in_dance = 0;
                }
            }

            /// <summary>
            /// Refuses when the prop is not worn or when either the local or the network count is
            /// 0. Otherwise it lowers only the local count and sends a use request for the first
            /// server id.
            /// </summary>
            public bool UseProp()
            {
                if (IsEquip() == false || _count_enable_use_in_dance == 0 || EquipCountInNet == 0)
                {
                    return false;
                }

                _count_enable_use_in_dance--;
                // 使用道具
                CDataArray ar = new CDataArray();
                ar.Push((int)enumPropEvent.enumPropEvent_RequestUsePropItem);
                ar.Push(_server_id_list[0]);
                ar.Flush();

                return true;
            }

            /// <summary>
            /// Sends an equip request for the first server id. The result is false only when the
            /// slot holds no server ids, whatever the server later answers.
            /// </summary>
            public bool EquipProp()
            {
                if (IsHasProp() == false)
                {
                    return false;
                }

                CDataArray ar = new CDataArray();
                ar.Push((int)enumPropEvent.enumPropEvent_RequestEquipPropItem);
                ar.Push(_server_id_list[0]);
                ar.Push((int)enumEquipPropOptionType.enumOptionEquip);
                ar.Flush();

                return true;
            }

            /// <summary>
            /// Same request as EquipProp, but with the unequip option.
            /// </summary>
            public bool RemoveProp()
            {
                if (IsHasProp() == false)
                {
                    return false;
                }

                CDataArray ar = new CDataArray();
                ar.Push((int)enumPropEvent.enumPropEvent_RequestEquipPropItem);
                ar.Push(_server_id_list[0]);
                ar.Push((int)enumEquipPropOptionType.enumOptionUnEquip);
                ar.Flush();

                return true;
            }

            private const int MAX_SHOW_EQUIP_COUNT = 999;
            /// <summary>
            /// The upper bound on uses per dance that FreshEquipCount applies.
            /// </summary>
            private const int MAX_USE_COUNT = 10;

            private int _config_id;
            /// <summary>
            /// Only FreshEquipCount sets it and UseProp lowers it. It starts at 0, so UseProp
            /// refuses until the first refresh.
            /// </summary>
            private int _count_enable_use_in_dance;
            /// <summary>
            /// Holds no duplicates; the first entry is the one sent in every request.
            /// </summary>
            private List<int> _server_id_list;
        }

        private bool m_isChanged;

        /// <summary>
        /// Keyed by the slot index from the config, not by config id.
        /// </summary>
        private Dictionary<int, EquipPropInfo> m_equipPropList;
    }
}
