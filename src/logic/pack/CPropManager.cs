/*
 * Keeps in-memory inventory and wardrobe state and supports windows that load their resources
 * late. CPropManager files prop server ids into one group per prop type plus the "All" group. The
 * item objects and their network properties stay in CPropItemPool, and dance props also notify
 * CPropEquipManager. CItemManager holds clothing in groups indexed by enumShopClothingType,
 * derives each item's category from its config id, and records worn items per sub-category from
 * the "EquipState" property. IDelayBindWndBase queues window messages and reference-counts
 * material and texture paths through CDelayBindWndCtrl. Both managers are created on their first
 * GetInstance call.
 */
#region

using System;
using System.Collections.Generic;
using ZaldaDor.Framework.Network;
using ZaldaDor.Framework.Scene;
using UnityEngine;

#endregion

namespace ZaldaDor.Logic
{
    #region Manager

    /// <summary>
    /// Indexes props by server id into typed groups. Every group holds only server ids, and each
    /// lookup of an item goes back to CPropItemPool.
    /// </summary>
    public class CPropManager
    {
        /// <summary>
        /// Creates an empty group for every enum value below enumPropType_MaxCount. Because of
        /// this, GetGroup returns a non-null group for any type in range.
        /// </summary>
        private CPropManager()
        {
            m_groupArr = new CPropGroup[(int)enumPropType.enumPropType_MaxCount];
            for (int i = 0; i < (int)enumPropType.enumPropType_MaxCount; i++)
            {
                m_groupArr[i] = new CPropGroup();
            }
        }

        /// <summary>
        /// Lazy singleton. The first call builds the instance, and every later call returns that
        /// same object.
        /// </summary>
        public static CPropManager GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new CPropManager();
            }

            return s_instance;
        }

        /// <summary>
        /// Builds a new CDataArray, pushes one integer onto it and flushes it. The array is not
        /// kept, so each call builds and flushes a fresh one.
        /// </summary>
        public void RequestGiftConfig()
        {
            CDataArray atts1 = new CDataArray();
            atts1.Push(1200);
            atts1.Flush();
        }

        public void FreshPropItem(int serverId, CDataProperty property)
        {
            // The pool is updated before the item is read back, so the type check below sees the
            // refreshed item. An unknown server id sets no flag, and no group membership changes
            // here.
            CPropItemPool.GetInstance().UpdateProperty(serverId, property);

            CPropItem item = CPropItemPool.GetInstance().GetItem(serverId);
            if (item != null && item.GetPropType() == enumPropType.enumPropType_Dance)
            {
                CPropEquipManager.GetInstance().IsChanged = true;
            }
        }

        public CPropGroup GetGroup(int type)
        {
            // Out-of-range types give null rather than throwing. For example, -1 and
            // enumPropType_MaxCount both return null.
            if (type < 0 || type >= (int)enumPropType.enumPropType_MaxCount)
            {
                return null;
            }

            return m_groupArr[type];
        }

        public CPropGroup GetGroup(enumPropType type)
        {
            return GetGroup((int)type);
        }

        /// <summary>
        /// Sums the "Amount" property over every item in the All group whose configID matches. For
        /// example, two stacks with Amount 3 and 5 return 8. A missing Amount counts as 0, and an
        /// unknown config id returns 0.
        /// </summary>
        public int GetPropAmount(int configId)
        {
            CPropGroup packageGroup = GetInstance().GetGroup(enumPropType.enumPropType_All);
            if (packageGroup == null)
            {
                return 0;
            }
            int amount = 0;
            for (int index = 0; index < packageGroup.GetCount(); index++)
            {
                int serverId = packageGroup.GetItemByIndex(index);
                CPropItem item = GetInstance().GetPropItem(serverId);
                if (item != null && item.configID == configId)
                {
                    // The stored value is cast to int before it is added.
                    amount += (int)item.GetNetProperty().GetInt("Amount", 0);
                }
            }
            return amount;
        }

        /// <summary>
        /// Registers the item in the pool, then adds its server id to the group for its own type
        /// and to the All group. A null item is ignored.
        /// </summary>
        public void AddPropItem(CPropItem item)
        {
            if (item == null)
            {
                return;
            }
            CPropItemPool.GetInstance().AddItem(item.serverID, item);
            AddPropItem(item.GetPropType(), item.serverID);
            AddPropItem(enumPropType.enumPropType_All, item.serverID);

            // 如果新增的道具属于动觉道具，需要通知动觉管理器进行动觉继承
            if (item.GetPropType() == enumPropType.enumPropType_Dance)
            {
                // Dance props are also handed to CPropEquipManager by config id and server id.
                CPropEquipManager.GetInstance().AddEquipPropItem(item.configID, item.serverID);
            }
        }

        /// <summary>
        /// Indexes m_groupArr directly without a range check, so a type outside the array throws
        /// IndexOutOfRangeException. A null slot is replaced with a new group before the id is
        /// added.
        /// </summary>
        private void AddPropItem(enumPropType type, int serverId)
        {
            CPropGroup group = m_groupArr[(int)type];
            if (group == null)
            {
                group = new CPropGroup();
                m_groupArr[(int)type] = group;
            }
            group.AddItem(serverId);
        }

        /// <summary>
        /// Reads the item first because its type decides which group to leave. An unknown server id
        /// returns with nothing changed. For dance props, CPropEquipManager is told before the
        /// group entries are removed.
        /// </summary>
        public void DelPropItem(int serverId)
        {
            CPropItem item = GetPropItem(serverId);
            if (item == null)
            {
                return;
            }
            if (item.GetPropType() == enumPropType.enumPropType_Dance)
            {
                CPropEquipManager.GetInstance().RemoveEquipPropItem(item.configID, item.serverID);
            }
            DelPropItem(item.GetPropType(), serverId);
            DelPropItem(enumPropType.enumPropType_All, serverId);
        }

        /// <summary>
        /// A null group means there is nothing to remove, so the call just returns.
        /// </summary>
        private void DelPropItem(enumPropType type, int serverId)
        {
            CPropGroup group = m_groupArr[(int)type];
            if (group == null)
            {
                return;
            }
            group.DelItem(serverId);
        }

        public CPropItem GetPropItem(int serverId)
        {
            return CPropItemPool.GetInstance().GetItem(serverId);
        }

        /// <summary>
        /// Resolves a type and position to a server id through the group, then to the item through
        /// the pool. An out-of-range type gives null.
        /// </summary>
        public CPropItem GetItem(int type, int index)
        {
            CPropGroup group = GetGroup(type);
            if (group == null)
            {
                return null;
            }

            return GetPropItem(group.GetItemByIndex(index));
        }

        public static string GetStrGoodsId(int nGoodsId)
        {
            // Zero-pads the id to at least five digits. For example, 42 becomes "00042", and
            // 123456 stays "123456".
            return string.Format("{0:D5}", (object)nGoodsId);
        }

        public static string GetIconPath(int nGoodsId)
        {
            // For example, goods id 42 yields "Props/00042/icon".
            return "Props/" + GetStrGoodsId(nGoodsId) + "/icon";
        }

        /// <summary>
        /// Looks up static config data, keyed by config id.
        /// </summary>
        public static CDataProperty GetLocalProperty(int configId)
        {
            return CPropLocalConfig.GetInstance().GetProperty(configId);
        }

        /// <summary>
        /// Looks up the live server-side data, keyed by server id rather than config id.
        /// </summary>
        public static CDataProperty GetNetProperty(int serverId)
        {
            return CPropItemPool.GetInstance().GetProperty(serverId);
        }

        /// <summary>
        /// Returns the "name" wide string from the local config. The result is empty when the
        /// config or the field is missing.
        /// </summary>
        public static string GetName(int configId)
        {
            CDataProperty property = GetLocalProperty(configId);
            if (property != null)
            {
                return property.GetWideStr("name", string.Empty);
            }
            return string.Empty;
        }

        #region Members

        /// <summary>
        /// One group per enumPropType value, indexed by the enum's integer value. The All slot
        /// holds every prop's server id.
        /// </summary>
        private CPropGroup[] m_groupArr;

        #endregion

        #region Singleton

        static CPropManager s_instance = null;

        #endregion
    }
    #endregion

    #region Items
    /// <summary>
    /// Thin wrapper that passes every argument to CItemBase. The parameterless form uses zero ids
    /// and fashion, DEFAULT quality, a new empty property and the Clothing type.
    /// </summary>
    public class CItemData : CItemBase
    {
        public CItemData(
            int configId,
            int serverId,
            int fashion,
            ItemQuality quality,
            CDataProperty property,
            PackageItemType type)
            :
            base(configId, serverId, fashion, quality, property, type)
        {
        }

        public CItemData()
            :
            this(
            0,
            0,
            0,
            ItemQuality.DEFAULT,
            new CDataProperty(),
            PackageItemType.Clothing)
        {
        }
    }

    /// <summary>
    /// Wardrobe store. One item object can sit in several groups at once: the All group, the misc
    /// group when its category counts as misc, and its own equip-type group.
    /// </summary>
    public class CItemManager
    {
        public static int ITEM_COUNT_ONE_PAGE = 6;

        #region
        /// <summary>
        /// SetItemData inserts new items at index 0, so each list keeps the most recently added
        /// item first.
        /// </summary>
        private class CItemGroup
        {
            public List<CItemData> listDatas = new List<CItemData>();
        }
        /// <summary>
        /// Sized to enumShopClothingType.EquipCount and indexed by that enum's integer value.
        /// </summary>
        private CItemGroup[] m_listItemGroup;
        #endregion

        /// <summary>
        /// -1 marks that no active item has been set. Every group is created up front, so GetGroup
        /// returns non-null for any index in range.
        /// </summary>
        private CItemManager() 
        {
            m_uiActiveItem = -1;
            m_listItemGroup = new CItemGroup[(int)enumShopClothingType.EquipCount];
            m_DicActiveModel = new Dictionary<int, CItemData>();
            for (int i = 0; i < m_listItemGroup.Length; ++i)
            {
                m_listItemGroup[i] = new CItemGroup();
            }
        }

        #region
        /// <summary>
        /// Holds the lazily created single instance.
        /// </summary>
        static CItemManager s_Instance = null;

        public static CItemManager GetInstance()
        {
            if (null != s_Instance)
            {
                return s_Instance;
            }
            s_Instance = new CItemManager();
            return s_Instance;
        }
        #endregion

        /**
         * 清空衣橱信息
         * */
        public void ClearAll()
        {
            // Restores the same state the constructor sets. The group objects are kept and only
            // their lists are emptied, so lists already returned by GetItems become empty too.
            m_uiActiveItem = -1;
            m_DicActiveModel.Clear();
            for (int i = 0; i < m_listItemGroup.Length; i++)
            {
                m_listItemGroup[i].listDatas.Clear();
            }
        }

        public void SetActiveItem(int index)
        {
            // Stores the index without validation. It is only read back through GetActiveItem.
            m_uiActiveItem = index;
        }

        public int GetActiveItem()
        {
            return m_uiActiveItem;
        }

        public static void GetSubModelInfo(
            int nSubModelId,
            ref int nModelSex,
            ref int nSubCategory,
            ref int nSubModelIndex)
        {
            // Splits a config id written as sex*10000000 + category*100000 + index. For example,
            // 21500042 gives sex 2, category 15 and index 42. The parts only round-trip while the
            // category is 0..99 and the index is 0..99999, because a larger index spills into the
            // category.
            nModelSex = nSubModelId / 10000000;
            nSubCategory = (nSubModelId - nModelSex * 10000000) / 100000;
            nSubModelIndex =
                nSubModelId - nModelSex * 10000000 - nSubCategory * 100000;
        }

        public static int GetSubModelID(
            int nModelSex,
            int nSubCategory,
            int nSubModelIndex)
        {
            // Inverse of GetSubModelInfo. For example, (2, 15, 42) gives 2*10000000 + 15*100000 +
            // 42 = 21500042. Results above int.MaxValue wrap, so the sex value must stay at 214 or
            // below.
            int _nSum = 0;
            _nSum += nModelSex * 10000000;
            _nSum += nSubCategory * 100000;
            _nSum += nSubModelIndex;
            return _nSum;
        }

        /// <summary>
        /// For example, 21500042 becomes "ModelItems/2/15/00042/icon". The category is padded to
        /// two digits and the index to five.
        /// </summary>
        public static String GetItemIconPath(int nSubModelId)
        {
            int _nModelSex = 0;
            int _nSubCategory = 0;
            int _nSubIndex = 0;
            GetSubModelInfo(
                nSubModelId,
                ref _nModelSex,
                ref _nSubCategory,
                ref _nSubIndex);
            String _fullName = "ModelItems/"
                + _nModelSex.ToString() + "/" 
                + String.Format("{0:D2}", _nSubCategory) + "/"
                + String.Format("{0:D5}", _nSubIndex)+"/" 
                + "icon";
            return _fullName;
        }

        public static enumShopClothingType SubCategoryToEquipType(
            int category)
        {
            // Several categories share one group: headwear and hair, back and tail, and bag and
            // hand-grasp. Any value not listed, including ints outside the enum, falls to
            // EquipJeweler.
            enumModelCategory _nCategory = (enumModelCategory)category;
            switch (_nCategory)
            {
                case enumModelCategory.CategoryHeadwear://假发
                case enumModelCategory.CategoryHair://真发
                    {
                        return enumShopClothingType.EquipHair;
                    }                    
                case enumModelCategory.CategoryFace://脸饰
                    {
                        return enumShopClothingType.EquipFace;
                    }                    
                case enumModelCategory.CategoryCoat://上装
                    {
                        return enumShopClothingType.EquipCoat;
                    }                    
                case enumModelCategory.CategoryUnderwear://裤装
                    {
                        return enumShopClothingType.EquipTrousers;
                    }                    
                case enumModelCategory.CategoryShoes://鞋子
                    {
                        return enumShopClothingType.EquipShoes;
                    }                    
                case enumModelCategory.CategoryBack: //背饰
                case enumModelCategory.CategoryTail://尾巴
                    {
                        return enumShopClothingType.EquipBack;
                    }                    
                case enumModelCategory.CategoryHands://手套
                    {
                        return enumShopClothingType.EquipGlove;
                    }                    
                case enumModelCategory.CategoryBag:
                case enumModelCategory.CategoryHandGrasp:
                    {
                        return enumShopClothingType.EquipHandle;
                    }                    
                case enumModelCategory.CategorySocks://袜子
                    {
                        return enumShopClothingType.EquipSocks;
                    }                    
                case enumModelCategory.CategorySuitDefault:
                    {
                        return enumShopClothingType.EquipSuit;
                    }                    
                case enumModelCategory.CategorySuitDress:
                    {
                        return enumShopClothingType.EquipDress;
                    }                    
                default:
                    {
                        return enumShopClothingType.EquipJeweler;
                    }                    
            }
        }
        
        //--是否“小物件”类型
        public static bool IfMiscType(int category)
        {
            // Only face, hair, headwear and shoes are not misc. Every other category, coats
            // included, also goes into the EquipMisc group.
            switch (category)
            {
                case (int)enumModelCategory.CategoryFace:
                case (int)enumModelCategory.CategoryHair:
                case (int)enumModelCategory.CategoryHeadwear:
                case (int)enumModelCategory.CategoryShoes:
                    return false;
                default:
                    return true;
            }

        }

        /**
         * 获取装备的物品
         * */
        public CItemData GetEquipItemPtr(ZaldaDor.Framework.Scene.enumModelCategory category)
        {
            // Returns null both when the slot was never worn and when a removal or unequip set the
            // slot to null.
            int nCategory = (int)category;
            CItemData itemData = null;
            m_DicActiveModel.TryGetValue(nCategory, out itemData);
            return itemData;
        }

        /// <summary>
        /// Decodes the category from configID, records the item as worn when EquipState is nonzero,
        /// then files it into the All, misc and category groups. If an item with the same server id
        /// is already in a group, the new properties are merged into that entry. The method always
        /// returns true.
        /// </summary>
        public bool AddGroupItem(CItemData itemValue)
        {
            int _nModelSex = 0;
            int _nSubCategory = 0;
            int _nSubIndex = 0;
            GetSubModelInfo(
                itemValue.configID,
                ref _nModelSex,
                ref _nSubCategory,
                ref _nSubIndex);

            //分类
            enumShopClothingType _categoryType = SubCategoryToEquipType(_nSubCategory);
            // A zero or missing EquipState leaves any existing worn entry for this sub-category
            // untouched, because only a nonzero state writes to the dictionary.
            bool bIsWeared = false;             //是否是穿
            if (0 != itemValue.property.GetInt(
                "EquipState", 0))
            {
                bIsWeared = true;
            }
            
            if (bIsWeared)
            {
                // Worn items are keyed by raw sub-category, not by equip type. Hair and headwear
                // therefore keep separate worn slots even though they share the EquipHair group.
                m_DicActiveModel[_nSubCategory] = itemValue;
            }
            //--1、设置到“全部”分类中
            CItemGroup _pActivePlants = GetGroup(
                    (int)enumShopClothingType.EquipAll);            
            SetItemData(_pActivePlants, itemValue);

            //--2、小物件
            if (IfMiscType(_nSubCategory))
            {             
                CItemGroup _pActiveMisc = GetGroup(
                        (int)enumShopClothingType.EquipMisc);
                
                SetItemData(_pActiveMisc, itemValue);
            }
            

            //3、 按照具体分类对应分别加入分类列表
            CItemGroup _pActivePtr = GetGroup((int)_categoryType);
            SetItemData(_pActivePtr, itemValue);
            return true;
        }
        /// <summary>
        /// Removes every entry with this server id from every group. The shop state for that config
        /// id is reset once for each group where the item was found. Returns true if any group held
        /// it.
        /// </summary>
        public bool DeleteGroupItem(int nItemServerID)
        {
            bool bFind = false;
            for (int i = 0; i < m_listItemGroup.Length; i++)
            {
                CItemGroup _pGroup = m_listItemGroup[i];
                int j = 0;
                // j only advances when nothing is removed. After RemoveAt, the next entry slides
                // into position j and is checked too.
                while (j < _pGroup.listDatas.Count)
                {
                    if (nItemServerID == _pGroup.listDatas[j].serverID)
                    {
                        bFind = true;
                        // Only the group at index 0 clears the worn slot. Removals from other
                        // groups leave m_DicActiveModel as it is.
                        if (0 == i)//只有在"分类项"中的删除，会影响"当前穿着"的状态
                        {
                            int _nModelSex = 0;
                            int _nSubCategory = 0;
                            int _nSubIndex = 0;
                            GetSubModelInfo(
                                _pGroup.listDatas[j].configID,
                                ref _nModelSex,
                                ref _nSubCategory,
                                ref _nSubIndex);
                            CItemData pItemData = null;
                            if (m_DicActiveModel.TryGetValue(
                                    _nSubCategory,
                                    out pItemData))
                            {
                                if ( null != pItemData
                                    && nItemServerID == pItemData.serverID )
                                {
                                    // The slot is set to null instead of removing the key, so
                                    // TryGetValue still succeeds afterwards and yields null.
                                    m_DicActiveModel[_nSubCategory] = null;
                                }
                            }
                        }
                        CShopManager.GetInstance().UpdataShopItemState(
                            _pGroup.listDatas[j].configID,
                            false);
                        _pGroup.listDatas.RemoveAt(j);
                    }
                    else
                    {
                        j++;
                    }
                }
            }
            return bFind;
        }

        /// <summary>
        /// Appends prop to the entry for this server id in every group. Returns whether any group
        /// held the item.
        /// </summary>
        public bool ChangeItemProperty(int nItemServerID, CDataProperty prop)
        {
            bool bFind = false;
            CItemData pItemData = null;
            for (int i = 0; i < m_listItemGroup.Length; i++)
            {
                CItemGroup _pGroup = m_listItemGroup[i];
                for (int j = 0; j < _pGroup.listDatas.Count; j++)
                {
                    if (nItemServerID == _pGroup.listDatas[j].serverID)
                    {
                        // The worn-state update below uses only the entry from the EquipAll group.
                        // If the item is missing there, EquipState changes do not affect
                        // m_DicActiveModel.
                        if ((int)enumShopClothingType.EquipAll == i)
                        {
                            pItemData = _pGroup.listDatas[j];
                        }
                        bFind = true;
                        _pGroup.listDatas[j].property.Append(prop);
                    }
                }
            }
            // A nonzero EquipState makes the item the worn one for its sub-category. A zero value
            // clears the slot only when this item is the one currently worn, so unequipping a
            // different item leaves the slot intact.
            if (prop.Exist("EquipState"))
            {
                bool bIsWeared = false;
                if (0 != prop.GetInt(
                    "EquipState", 0))
                {
                    bIsWeared = true;
                }

                if (null != pItemData)
                {

                    int _nModelSex = 0;
                    int _nSubCategory = 0;
                    int _nSubIndex = 0;
                    GetSubModelInfo(
                        pItemData.configID,
                        ref _nModelSex,
                        ref _nSubCategory,
                        ref _nSubIndex);
                    if (bIsWeared)
                    {
                        m_DicActiveModel[_nSubCategory] = pItemData;
                    }
                    else
                    {
                        CItemData pItemDataTmp = null;
                        if (m_DicActiveModel.TryGetValue(
                                _nSubCategory,
                                out pItemDataTmp))
                        {
                            if (null != pItemDataTmp
                                && nItemServerID == pItemDataTmp.serverID)
                            {
                                m_DicActiveModel[_nSubCategory] = null;
                            }
                        }
                    }
                }                
            }

            // The main role plays the change animation whenever prop carries a nonzero EquipState,
            // even when no group held the item.
            if (0 != prop.GetInt(
                "EquipState", 0))
            {
                IHelp.GetMainRole().PlayChangeItemAnim();
            }
            
            return bFind;
        }

        public int GetItemGroupCount(int type)
        {
            // An out-of-range type gives a count of 0 rather than an error.
            CItemGroup pGroup = GetGroup(type);
            if (null == pGroup)
            {
                return 0;
            }
            return pGroup.listDatas.Count;
        }
        public CItemData GetItem(int type, int index)
        {
            // Returns null for an out-of-range type and for an index below 0 or at or beyond the
            // list count.
            CItemGroup pGroup = GetGroup(type);
            if (null == pGroup)
            {
                return null;
            }            
            if (pGroup.listDatas.Count <= index || 0 > index)
            {
                return null;
            }            
            return pGroup.listDatas[index];
        }

        //--根据服务器id查询物品
        public CItemData GetItemByServerId(int serverId)
        {
            // Linear search of the All group. It returns the first entry whose server id matches,
            // or null if none does.
            CItemGroup _pGroup = GetGroup(
                    (int)enumShopClothingType.EquipAll);
            if (null != _pGroup)
            {
                //--遍历
                for (int i = 0, _nSize = _pGroup.listDatas.Count;
                        i < _nSize; ++i)
                {
                    if (_pGroup.listDatas[i].serverID == serverId)
                    {
                        return _pGroup.listDatas[i];
                    }
                }
            }
            return null;
        }

        public List<CItemData> GetItems(enumShopClothingType type)
        {
            // Returns the group's live list, not a copy. Changes a caller makes to it change the
            // manager's state. An out-of-range type gives null.
            CItemGroup _pGroup = GetGroup((int)type);
            if (null == _pGroup)
            {
                return null;
            }

            return _pGroup.listDatas;
        }
        public CItemData GetItemByID(int configID)
        {
            // Returns the first entry in the All group with this config id. New items are inserted
            // at the front, so when several share a config id, the most recently added one wins.
            List<CItemData> _pDatas = GetItems(enumShopClothingType.EquipAll);
            if (null == _pDatas)
            {
                return null;
            }
            for (int i = 0, _nSize = _pDatas.Count; i < _nSize; ++i)
            {
                if (_pDatas[i].configID == configID)
                {
                    return _pDatas[i];
                }
            }
            return null;
        }

        //--设置
        private void SetItemData(CItemGroup groupPtr, CItemData itemPtr)
        {
            // A null group or item is ignored. This covers a category that maps to an out-of-range
            // group.
            if (null == groupPtr || null == itemPtr)
            {
                return;
            }

            //-遍历
            bool bFind = false;
            // When an entry with the same server id exists, the incoming properties are appended
            // to that entry's own property object. The incoming item object is not stored.
            for (int i = 0; i < groupPtr.listDatas.Count; ++i)
            {
                if (itemPtr.serverID == groupPtr.listDatas[i].serverID)
                {
                    bFind = true;
                    //--动态更新属性
                    groupPtr.listDatas[i].property.Append(itemPtr.property);
                    break;
                }
            }

            //--添加
            if (!bFind)
            {
                // New items go to the front of the list, so the newest one is found first.
                groupPtr.listDatas.Insert(0, itemPtr);
            }
        }

        private CItemGroup GetGroup(int type)
        {
            // Bounds-checks against the array length and returns null when the index falls outside
            // it.
            if (0 > type
                || m_listItemGroup.Length <= type)
            {
                return null;
            }
            return m_listItemGroup[type];
        }

        /// <summary>
        /// -1 means no active item. SetActiveItem can store any int.
        /// </summary>
        private int m_uiActiveItem;
        /**
         *装备衣橱物品容器(DicCateroty, Item)
         * */
        private Dictionary<int, CItemData> m_DicActiveModel;
    }
    #endregion

    #region //--GM延迟操作Wnd
    /// <summary>
    /// Display flags for a delayed window. All default to false except m_ifNeedReturnBtn, which
    /// defaults to true.
    /// </summary>
    public class CDelayWndDescription
    {
        public CDelayWndDescription()
        {
            m_bPopWnd = false;
            m_ifSelfClose = false;
            m_bShow3DModel = false;
            m_ifNeedReturnBtn = true;
            m_ifHold = false;
        }
        public bool m_bPopWnd;
        public bool m_bShow3DModel;
        public bool m_ifSelfClose;
        public bool m_ifNeedReturnBtn;
        public bool m_ifHold;
    }
    /// <summary>
    /// Pairs a message id with its argument array. Both values are fixed at construction, and the
    /// array reference is kept exactly as passed.
    /// </summary>
    public class CDelayWndMessage
    {
        //--构造函数
        public CDelayWndMessage(int message_id, CDataArray message_args)
        {
            this.message_id = message_id;
            this.message_args = message_args;
        }

        private int message_id;
        private CDataArray message_args;
        public int Id { get { return message_id; } }
        public CDataArray Args { get { return this.message_args; } }
    }
    /// <summary>
    /// Base for windows that open late. Subclasses override the virtual members, and the base
    /// versions return MaxVal or null.
    /// </summary>
    public class IDelayBindWndBase
    {
        //--构造函数
        protected IDelayBindWndBase()
        {
            m_descrip = new CDelayWndDescription();
            this.m_matList = new List<string>();
            this.m_textureList = new List<string>();
            this.m_messageList = new List<CDelayWndMessage>();
        }

        //--.得到Wnd配置文件信息
        public CDelayWndDescription GetDescription()
        {
            return this.m_descrip;
        }
        //--.得到要打开的Warp序号
        public virtual enumPersonPage GetWndPageID()
        {
            // The base returns PersonPage_MaxVal, which marks that no page is set.
            return enumPersonPage.PersonPage_MaxVal;
        }
        //--.得到Wnd的GUI
        public virtual GameObject GetUI()
        {
            return null;
        }
        public virtual GameObject InitUI()
        {
            return null;
        }
        public virtual void DestroyUI()
        {
        }
        //--.放入Message
        public void PostMessage(CDelayWndMessage message)
        {
            // Messages are appended in posting order. MessageList exposes the same live list.
            this.m_messageList.Add(message);
        }
        public List<CDelayWndMessage> MessageList { get { return this.m_messageList; } }

        //--.资源的加载、挂接
        //--1、初始化：主要是加载资源，进行资源引用计数挂接，暂时不挂接到GameObject
        protected void OnInit()
        {
            // Adds one reference per material path, then one per texture path. OnDestroy must
            // release the same paths so that the counts held by CDelayBindWndCtrl balance.
            for (int i = 0; i < this.m_matList.Count; ++i)
            {
                CDelayBindWndCtrl.GetInstance().AddRef(this.m_matList[i]);
            }
            for (int i = 0; i < this.m_textureList.Count; ++i)
            {
                CDelayBindWndCtrl.GetInstance().AddRef(this.m_textureList[i]);
            }
        }
        //--2、销毁
        protected bool OnDestroy()
        {
            // Releases textures first, then materials. When ReleaseRef returns true for a path,
            // the asset is fetched again by path with Resources.Load and passed to
            // Resources.UnloadAsset, and for a material its mainTexture is unloaded first. Returns
            // true if any path was unloaded.
            bool bUnLoaded = false;
            //--释放图片
            for (int i = 0; i < this.m_textureList.Count; ++i)
            {
                if (CDelayBindWndCtrl.GetInstance().ReleaseRef(
                        this.m_textureList[i]))
                {
                    bUnLoaded = true;
                    //--以无托管的方式加载Texture可是释放
                    UnityEngine.Object _Texture = Resources.Load(this.m_textureList[i]);
                    if (null != _Texture)
                    {
                        Resources.UnloadAsset(_Texture);
                        _Texture = null;
                    }
                }
            }

            //--释放Material
            for (int i = 0; i < this.m_matList.Count; ++i)
            {
                if (CDelayBindWndCtrl.GetInstance().ReleaseRef(
                        this.m_matList[i]))
                {
                    bUnLoaded = true;
                    //--以无托管的方式加载Material
                    Material _Mat = Resources.Load(
                        this.m_matList[i],
                        typeof(Material)) as Material;
                    if (null != _Mat)
                    {
                        Resources.UnloadAsset(_Mat.mainTexture);
                        Resources.UnloadAsset(_Mat);
                        _Mat = null;
                    }
                }
            }
            return bUnLoaded;
        }
        //--图集Mat挂接
        protected void PushAtlasMat(string path)
        { 
        }
        //--单张图片挂接
        protected void PushTexture(string path)
        { 
        }

        //--.Wnd配置信息
        protected CDelayWndDescription m_descrip;
        //--.Wnd要挂接的资源(Material)
        private List<string> m_matList;
        //--.Wnd要挂接的资源(Texture)
        private List<string> m_textureList;
        //--.Wnd的消息
        private List<CDelayWndMessage> m_messageList;
    }
    #endregion
}
