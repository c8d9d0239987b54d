/*
 * Caches the shop's item lists, with one list per entry type and per sex, and requests them from
 * the server one page at a time. GetInstance lazily creates a single instance whose constructor
 * builds every group. SendRequestNextPageInfoToServer moves each group's request counter forward.
 * SetGroupTotalCount and PushGroupItem fill the cache, SortByTag orders it, and GetItem and
 * GetItems read it back. The same object also sends buy requests, toggles try-on pieces and suits
 * on the shop model, and holds the latest group-buying offer together with a change flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Scene;

namespace ZaldaDor.Logic
{
    public class CShopManager
    {
        /// <summary>
        /// One cached list. A totalCount of -1 means the server total is not known yet. A
        /// sendRequestCount of -1 means nothing has been requested yet. sendRequestCount counts
        /// items already asked for, so it can run ahead of listDatas.Count until the replies
        /// arrive.
        /// </summary>
        class CShopItemGroup
        {
            public List<CShopItemData> listDatas = new List<CShopItemData>();
            public int totalCount = -1;
            public int sendRequestCount = -1;
        }

        /// <summary>
        /// Page size for paged requests. It is a mutable static, so changing it affects every later
        /// request.
        /// </summary>
        public static int SHOP_ITEM_COUNT_ONE_PAGE = 6;

        /// <summary>
        /// Indexed by entry type. GetGroup returns null for any index outside these arrays.
        /// </summary>
        private CShopItemGroup[] m_listItemGroupMale;
        private CShopItemGroup[] m_listItemGroupFemale;

        /// <summary>
        /// Page values of 30 and above are read as main type 1 (see MainType and SubType). -1 in
        /// m_uiActiveItem means no item is selected.
        /// </summary>
        private int m_uiActivePage;
        private int m_uiActiveItem;

        //大促组团抢商品信息
        private bool m_bGroupBuyingChange;                 // 组团抢大促有变化
        private CShopGroupBuyingData m_GroupBuyingData;    //大促组团抢商品

        #region Shop Item Group Method
        /// <summary>
        /// Bounds-checked lookup that returns null for a negative type or a type at or past
        /// MAX_ENTRY_TYPE. Callers log the error and stop when they get null.
        /// </summary>
        private CShopItemGroup GetGroup(int type, bool male)
        {
            int index = type;

            if (0 > index) return null;

            if (male) return index < m_listItemGroupMale.Length ? m_listItemGroupMale[index] : null;
            else return index < m_listItemGroupFemale.Length ? m_listItemGroupFemale[index] : null;
        }
        #endregion

        #region Singlton
        static CShopManager s_Instance = null;
        /// <summary>
        /// Every group is created here and never replaced, so ClearAll and GetGroup can rely on
        /// non-null entries for in-range types.
        /// </summary>
        CShopManager()
        {
            m_uiActivePage = 0;
            m_uiActiveItem = -1;

            m_bGroupBuyingChange = false;
            m_GroupBuyingData = new CShopGroupBuyingData();

            m_listItemGroupMale = new CShopItemGroup[(int)enumShopUIDef.MAX_ENTRY_TYPE];
            m_listItemGroupFemale = new CShopItemGroup[(int)enumShopUIDef.MAX_ENTRY_TYPE];

            for (int i = 0; i < (int)enumShopUIDef.MAX_ENTRY_TYPE; ++i)
            {
                m_listItemGroupMale[i] = new CShopItemGroup();
                m_listItemGroupFemale[i] = new CShopItemGroup();
            }
        }

        /// <summary>
        /// Builds the instance on the first call and returns that same object on every later call.
        /// </summary>
        public static CShopManager GetInstance()
        {
            if (null == s_Instance)
            {
                s_Instance = new CShopManager();
            }

            return s_Instance;
        }
        #endregion

        /// <summary>
        /// Config ids in the clothing range take their icon from CItemManager, and all other ids
        /// take it from CPropManager.
        /// </summary>
        public static string GetIconPath(int configId)
        {
            if (IsClothing(configId))
            {
                return CItemManager.GetItemIconPath(configId);
            }

            return CPropManager.GetIconPath(configId);
        }

        /// <summary>
        /// Also used by SetShopItemStateBy* to choose between groups 0 and 30.
        /// </summary>
        public static bool IsClothing(int configID)
        {
            return configID >= Common.MIN_CLOTH_CONFIG_ID;
        }

        /// <summary>
        /// Puts every group back to the unknown, not-yet-requested state and resets the page and
        /// item selection. The group-buying data and its change flag are left untouched.
        /// </summary>
        public void ClearAll()
        {
            m_uiActivePage = 0;
            m_uiActiveItem = -1;


            for (int i = 0; i < (int)enumShopUIDef.MAX_ENTRY_TYPE; ++i)
            {
                m_listItemGroupMale[i].listDatas.Clear();
                m_listItemGroupMale[i].sendRequestCount = -1;
                m_listItemGroupMale[i].totalCount = -1;

                m_listItemGroupFemale[i].listDatas.Clear();
                m_listItemGroupFemale[i].sendRequestCount = -1;
                m_listItemGroupFemale[i].totalCount = -1;
            }
        }

        #region data 相关

        public void SetActivePage(int page) { m_uiActivePage = page; }
        public int GetActivePage() { return m_uiActivePage; }

        public void SetActiveItem(int index) { m_uiActiveItem = index; }
        public int GetActiveItem() { return m_uiActiveItem; }

        /// <summary>
        /// Below 0 or under 30 gives 0, and 30 or above gives 1. For example, page 33 gives
        /// MainType 1.
        /// </summary>
        public int MainType
        {
            get
            {
                if (m_uiActivePage < 0)
                {
                    return 0;
                }
                else if (m_uiActivePage >= 30)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Offset inside the main type. Page 33 gives 33 - 30 = 3, and page 5 gives 5.
        /// </summary>
        public int SubType
        {
            get
            {
                if (MainType == 0)
                {
                    return m_uiActivePage;
                }
                else
                {
                    return m_uiActivePage - 30;
                }
            }
        }

        /// <summary>
        /// Requests the next page for one group. With the total unknown (-1/-1), it asks for items
        /// 0..5 and sets sendRequestCount to 6, and later calls do nothing until a total is set.
        /// With total 14 and 6 already sent, it asks for 6..11 (count 12), then 12..13 (count 14),
        /// then stops. endIndex is inclusive.
        /// </summary>
        public void SendRequestNextPageInfoToServer(int equipType, bool male)
        {
            

            CShopItemGroup group = GetGroup(equipType, male);
            if (null == group)
            {
                CRoot.GetInstance().GetLogService().LogConsole("[Error]: CShopManager:SendRequestNextPageInfoToServer Can't Find quipType " + equipType.ToString());
                return;
            }

            // Everything announced by the server is already cached.
            if (group.totalCount == group.listDatas.Count) return;

            ZaldaDor.Net.enumNetState curNetState = CRoot.GetInstance().GetNetControl().GetNetState();
            // Outside the lobby and in-game states it returns before touching the counters, so the
            // same page is asked for again on the next call.
            if (curNetState != ZaldaDor.Net.enumNetState.enumNetStateLogonLobby && curNetState != ZaldaDor.Net.enumNetState.enumNetStateInGame) return;


            int beginIndex = 0;
            int endIndex = 0;

            if (0 == group.totalCount)
            {
                group.sendRequestCount = 0;
                return;
            }

            if (0 < group.totalCount)
            {
                if (group.totalCount <= group.sendRequestCount) return;

                // The counter may still be -1 if the total arrived before any request, so counting
                // starts from the first item.
                if (0 > group.sendRequestCount) group.sendRequestCount = 0;

                int deltaCount = Mathf.Min(SHOP_ITEM_COUNT_ONE_PAGE, group.totalCount - group.sendRequestCount);

                beginIndex = group.sendRequestCount;
                endIndex = beginIndex + deltaCount - 1;

                group.sendRequestCount += deltaCount;
            }
            else
            {
                // While the total is unknown, only the first page is ever requested.
                if (0 <= group.sendRequestCount) return;

                beginIndex = 0;
                endIndex = SHOP_ITEM_COUNT_ONE_PAGE - 1;

                group.sendRequestCount = SHOP_ITEM_COUNT_ONE_PAGE;
            }


            // 0 means male and 1 means female, the same encoding used by
            // SendRequestActivityStoreItem.
            int sexValue = male ? 0 : 1;
            
            CDataArray data = new CDataArray();

            data.Push((int)Net.enumMsgPack.DataMsg_QueryItemList);
            data.Push(sexValue);
            data.Push(equipType);
            data.Push(beginIndex);
            data.Push(endIndex);
            data.Flush();
        }

        // 向服务器请求物品商店中的活动商品
        public void SendRequestActivityStoreItem(bool male)
        {
            // Entry type 40 holds the activity items. Its cache is emptied and its counters reset
            // to unknown before the request, so the reply fills it from scratch. If 40 is out of
            // range, only the request is sent.
            CShopItemGroup group = GetGroup(40, male);
            if (null != group)
            {
                group.listDatas.Clear();
                group.totalCount = -1;
                group.sendRequestCount = -1;
            }

            CDataArray data = new CDataArray();
            int sexValue = male ? 0 : 1;

            data.Push((int)Net.enumMsgPack.DataMsg_ExhibitionItemList);
            data.Push(sexValue);
            data.Flush();
        }
        #endregion

        /// <summary>
        /// Insert-or-replace keyed by itemServerID. A repeated reply overwrites the entry in place
        /// instead of adding a duplicate. Neither totalCount nor sendRequestCount changes. Returns
        /// false only for an unknown type.
        /// </summary>
        public bool PushGroupItem(int equipType, CShopItemData itemValue, bool male)
        {

            CShopItemGroup group = GetGroup(equipType, male);
            if (null == group)
            {
                CRoot.GetInstance().GetLogService().LogConsole("[Error]: CShopManager:PushGroupItem Can't Find quipType " + equipType.ToString());
                return false;
            }

            bool isExisted = false;

            for (int i = 0; i < group.listDatas.Count; ++i)
            {
                if (itemValue.itemServerID == group.listDatas[i].itemServerID)
                {
                    isExisted = true;
                    group.listDatas[i] = itemValue;
                    break;
                }
            }

            if (!isExisted)
            {
                group.listDatas.Add(itemValue);
            }

            return true;
        }

        /// <summary>
        /// Sorts in place by tag priority (NEW, HOT, DISCOUNT, NORMAL, then any other tag), with
        /// ties broken by ascending itemServerID. See _SortFunctor.
        /// </summary>
        public bool SortByTag(int equipType, bool male)
        {
            CShopItemGroup group = GetGroup(equipType, male);
            if (null == group)
            {
                IHelp.GetLogManager().LogConsole("[Error]: CShopManager:PushGroupItem Can't Find quipType " + equipType.ToString());
                return false;
            }

            group.listDatas.Sort(_SortFunctor);
            return true;
        }

        #region

        /// <summary>
        /// Maps the config id to its sub-category, then to an equip type, and updates that group.
        /// The result of the update is dropped.
        /// </summary>
        public void UpdataShopItemState(int configID, bool bOwned)
        {
            int itemType = 0;
            int subItemType = 0;
            int slotID = 0;
            CItemManager.GetSubModelInfo(configID, ref itemType, ref subItemType, ref slotID);

            int nCategory = (int)CItemManager.SubCategoryToEquipType(subItemType);

            SetShopItemStateByConfigID(nCategory, configID, bOwned);
        }

        /// <summary>
        /// Uses the main role's sex, where boy means the male lists. It searches the category group
        /// and also group 0 (clothing ids) or 30 (other ids). An unlimited item only gets its owned
        /// flag set. A buy-once item is removed from the list and the group total drops by one.
        /// Items with any other constraint are left as they are. Returns true if any item matched
        /// with one of these two constraints.
        /// </summary>
        public bool SetShopItemStateByConfigID(int nCategory, int nConfigID, bool bOwned)
        {
            bool isMale = (IHelp.GetMainRole().GetSex() == (int)enumRoleSex.RoleSex_Boy) ? true : false;

            CShopItemGroup group = GetGroup(nCategory, isMale);
            if (null == group)
            {
                CRoot.GetInstance().GetLogService().LogConsole("[Error]: CShopManager:SetShopItemState Can't Find quipType " + nCategory.ToString());
                return false;
            }

            CShopItemGroup[] groupSet = new CShopItemGroup[2] { group, GetGroup(IsClothing(nConfigID) ? 0 : 30, isMale) };

            bool isFound = false;
            for (int i = 0; i < groupSet.Length; ++i)
            {
                for (int i2 = 0; i2 < groupSet[i].listDatas.Count; ++i2)
                {
                    CShopItemData item = groupSet[i].listDatas[i2];
                    if (nConfigID == item.modelID)
                    {
                        switch (item.buyLimited)
                        {
                            case (int)enumCommodityBuyConstraint.ECBC_Infinite:
                                {
                                    isFound = true;
                                    item.itemOwnd = bOwned;
                                    break;
                                }
                            case (int)enumCommodityBuyConstraint.ECBC_BuyOne:
                                {
                                    isFound = true;
                                    groupSet[i].listDatas.RemoveAt(i2);
                                    groupSet[i].totalCount--;
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                }
            }

            return isFound;
        }

        /// <summary>
        /// Same handling as SetShopItemStateByConfigID, but items are matched on itemServerID. The
        /// second group is chosen by passing the server id to IsClothing.
        /// </summary>
        public bool SetShopItemStateByServerID(int nCategory, int nServerItemID, bool bOwned)
        {
            bool isMale = (IHelp.GetMainRole().GetSex() == (int)enumRoleSex.RoleSex_Boy) ? true : false;

            CShopItemGroup group = GetGroup(nCategory, isMale);
            if (null == group)
            {
                CRoot.GetInstance().GetLogService().LogConsole("[Error]: CShopManager:SetShopItemState Can't Find quipType " + nCategory.ToString());
                return false;
            }

            CShopItemGroup[] groupSet = new CShopItemGroup[2] { group, GetGroup(IsClothing(nServerItemID) ? 0 : 30, isMale) };

            bool isFound = false;
            for (int i = 0; i < groupSet.Length; ++i)
            {
                for (int i2 = 0; i2 < groupSet[i].listDatas.Count; ++i2)
                {
                    CShopItemData item = groupSet[i].listDatas[i2];
                    if (nServerItemID == item.itemServerID)
                    {
                        switch (item.buyLimited)
                        {
                            case (int)enumCommodityBuyConstraint.ECBC_Infinite:
                                {
                                    isFound = true;
                                    item.itemOwnd = bOwned;
                                    break;
                                }
                            case (int)enumCommodityBuyConstraint.ECBC_BuyOne:
                                {
                                    isFound = true;
                                    groupSet[i].listDatas.RemoveAt(i2);
                                    groupSet[i].totalCount--;
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                }
            }

            return isFound;
        }
        #endregion

        /// <summary>
        /// Stores the server's item count. Once it is non-negative, paging in
        /// SendRequestNextPageInfoToServer stops at this value.
        /// </summary>
        public void SetGroupTotalCount(int equipType, int totalCount, bool male)
        {
            CShopItemGroup group = GetGroup(equipType, male);
            if (null == group)
            {
                CRoot.GetInstance().GetLogService().LogConsole("[Error]: CShopManager:SetGroupTotalCount Can't Find equipType " + equipType.ToString());
                return;
            }

            group.totalCount = totalCount;
        }


        /// <summary>
        /// Returns null for an unknown type or an index outside the received items.
        /// </summary>
        public CShopItemData GetItem(int type, int index, bool male)
        {
            CShopItemGroup group = GetGroup(type, male);
            if (null == group) return null;

            if (group.listDatas.Count <= index || 0 > index) return null;

            return group.listDatas[index];
        }

        /// <summary>
        /// Copies a window of up to nMaxCount items starting at nStart into result. The list is
        /// reused after clearing, or allocated if null. For example, with 8 cached items, nStart 6
        /// and nMaxCount 6, it copies 2 items. It returns false and leaves result untouched if
        /// nStart is past the end or nMaxCount is not positive.
        /// </summary>
        public bool GetItems(ref List<CShopItemData> result, enumShopClothingType type, int nStart, int nMaxCount, bool male)
        {
            CShopItemGroup group = GetGroup((int)type, male);
            if (null == group) return false;

            if (group.listDatas.Count <= nStart || 0 >= nMaxCount) return false;

            int deltaCount = Mathf.Min(nMaxCount, group.listDatas.Count - nStart);

            if (null == result)
            {
                result = new List<CShopItemData>();
            }
            else
            {
                result.Clear();
            }

            for (int i = 0; i < deltaCount; ++i)
            {
                result.Add(group.listDatas[i + nStart]);
            }

            return true;
        }

        /// <summary>
        /// The received count can be smaller than the total while pages are still arriving. A total
        /// of -1 means it is not known yet.
        /// </summary>
        public bool GetItemGroupState(ref int nReceivedCount, ref int nTotalCount, int type, bool male)
        {
            CShopItemGroup group = GetGroup(type, male);
            if (null == group) return false;

            nReceivedCount = group.listDatas.Count;
            nTotalCount = group.totalCount;

            return true;
        }

        /// <summary>
        /// -1 is returned both for an unknown type and for a group with no request sent yet.
        /// </summary>
        public int GetItemGroupSendCount(int type, bool male)
        {
            CShopItemGroup group = GetGroup(type, male);
            if (null == group) return -1;

            return group.sendRequestCount;
        }

        #region Buy && TryOn Item
        /// <summary>
        /// Sent as message id, wear flag (1/0), config id, amount and validity.
        /// </summary>
        public void SendBuyRequestToServer(bool isWear, int configID, int amount, int validity)
        {
            CDataArray data = new CDataArray();

            data.Push((int)Net.enumMsgPack.DataMsg_BuyItemList);
            data.Push(isWear ? 1 : 0);
            data.Push(configID);
            data.Push(amount); // amount 购买数量
            data.Push(validity); // validity道具有效期
            data.Flush();
        }

        /// <summary>
        /// Works as a toggle on the shop preview model. For a suit, the current suit is taken off
        /// first; if that was the same suit the call ends there, otherwise the new suit is worn.
        /// For a single piece, a worn suit containing a piece of the same sub-category is removed
        /// first. Then, if that slot already shows this model, the model is taken off; otherwise it
        /// is worn.
        /// </summary>
        public void TryOn(int modelID)
        {
            int itemType = 0;

            int subItemType = 0;
            int slotID = 0;
            CItemManager.GetSubModelInfo(modelID, ref itemType, ref subItemType, ref slotID);

            if (subItemType == (int)enumEquipSubCategoryType.ESCT_SkirtSuit || subItemType == (int)enumEquipSubCategoryType.ESCT_TrousersSuit)
            {
                int curSuitId = shopModel.GetInstance().GetCurShopModel().GetWearSuitID();
                if (curSuitId > 0)
                {
                    shopModel.GetInstance().GetCurShopModel().TakeOffSuit(curSuitId);

                    if (curSuitId == modelID)
                    {
                        return; // 当前尝试就是该套装，那么试穿取消
                    }
                }
                shopModel.GetInstance().GetCurShopModel().WearSuit(modelID);
            }
            else
            {
                // 当前穿戴的套装件数检查是否和该单件有冲突之处，如果有，那么先把问题解决点先
                int curSuitId = shopModel.GetInstance().GetCurShopModel().GetWearSuitID();

                if (curSuitId > 0 && checkModelTypeBySuit(subItemType, curSuitId))
                {
                    shopModel.GetInstance().GetCurShopModel().TakeOffSuit(curSuitId);
                }

                CRoleModelItem modelItem = shopModel.GetInstance().GetCurShopModel().GetModelItem(subItemType);

                if (null != modelItem)
                {
                    // Rebuilds the model id shown in the slot from its sex, sub-category and
                    // index, so it can be compared with the requested one.
                    int sexValue = modelItem.GetSexVal();
                    int index = modelItem.GetSubModelItemIndex();

                    int curModelID = CItemManager.GetSubModelID(sexValue, subItemType, index);

                    if (curModelID == modelID)
                    {
                        shopModel.GetInstance().GetCurShopModel().TakeOffModel(modelID);
                        return; // 当前正在穿戴该单件模型，那么尝试取消
                    }
                }

                shopModel.GetInstance().GetCurShopModel().WearSubModel(modelID, true, true);
            }
        }
        #endregion

        /// <summary>
        /// Sets the change flag, then reads the offer fields in a fixed order starting at index 1;
        /// index 0 is not read. Missing integers default to -1 and the text defaults to empty.
        /// </summary>
        public void UpdataGroupBuyingData(CDataArray msg)
        {
            IsGroupBuyingChanged = true;
            int nIndex = 0;
            m_GroupBuyingData.nConfigid = msg.GetInt(++nIndex, -1);
            m_GroupBuyingData.nLeftNum = msg.GetInt(++nIndex, -1);
            m_GroupBuyingData.nLeftTime = msg.GetInt(++nIndex, -1);
            m_GroupBuyingData.joinNum = msg.GetInt(++nIndex, -1);
            m_GroupBuyingData.OriginPriceGold = msg.GetInt(++nIndex, -1);
            m_GroupBuyingData.CurPrice = msg.GetInt(++nIndex, -1);
            m_GroupBuyingData.OriginPriceGem = msg.GetInt(++nIndex, -1);
            m_GroupBuyingData.CurPriceGem = msg.GetInt(++nIndex, -1);
            m_GroupBuyingData.discount_info = msg.GetWideStr(++nIndex, string.Empty);
        }

        public CShopGroupBuyingData GetGroupBuyingData()
        {
            return m_GroupBuyingData;
        }
        /// <summary>
        /// Set by UpdataGroupBuyingData and cleared only through this setter.
        /// </summary>
        public bool IsGroupBuyingChanged
        {
            get { return m_bGroupBuyingChange; }
            set { m_bGroupBuyingChange = value; }
        }

        /// <summary>
        /// True when the suit config exists, reports IsDone, and has at least one item whose
        /// sub-category equals type. Otherwise it returns false.
        /// </summary>
        private bool checkModelTypeBySuit(int type, int suitId)
        {
            CRoleModelItem_SuitConfig suitCfg = CRoleModelItem_SuitConfigManager.GetInstance().GetSuitCfg(suitId);

            if (null != suitCfg && suitCfg.IsDone())
            {
                int itemCount = suitCfg.GetItemCount();
                for (int i = 0; i < itemCount; ++i)
                {
                    int itemType = 0;
                    int subItemType = 0;
                    int slotID = 0;
                    CItemManager.GetSubModelInfo(suitCfg.GetItemID(i), ref itemType, ref subItemType, ref slotID);
                    if (type == subItemType)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Lower values sort first. Tags not listed here come after NORMAL.
        /// </summary>
        private static int GetPriority(ItemTag tag)
        {
            switch (tag)
            {
                case ItemTag.NEW: return 0;
                case ItemTag.HOT: return 1;
                case ItemTag.DISCOUNT: return 2;
                case ItemTag.NORMAL: return 3;
                default: return 4;
            }
        }

        /// <summary>
        /// Returns -1, 0 or 1. Priority is compared first, then itemServerID, so items with unique
        /// ids get a fixed order.
        /// </summary>
        private int _SortFunctor(CShopItemData lth, CShopItemData rth)
        {
            int priorityLHS = GetPriority(lth.itemTag);
            int priorityRHS = GetPriority(rth.itemTag);

            return priorityLHS != priorityRHS
                 ? CMathHelp.Sign(priorityLHS - priorityRHS)
                 : CMathHelp.Sign(lth.itemServerID - rth.itemServerID);
        }
    }
}
