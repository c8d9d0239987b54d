/*
 * Keeps the customization shop's item lists and exchanges list, buy and equip messages with the
 * server. The request methods build a CDataArray and Flush it. The response methods parse the
 * replies, update the matching CustomItemList, and raise IsCustomizationListChanged or
 * IsCustomizationCellChanged, with ChangedCellID naming the item that changed. Only the
 * DanceShowAction type has a list; every other type resolves to null and is ignored.
 */
using System.Collections.Generic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Network;
using ZaldaDor.Framework.Misc;
using UnityEngine;

namespace ZaldaDor.Logic
{
    /// <summary>
    /// Item collection for one customization type; it holds at most one item per IsEqual match, and
    /// the state setters look items up by ID.
    /// </summary>
    public class CustomItemList
    {
        private List<CustomItem> m_ItemList;

        public CustomItemList()
        {
            m_ItemList = new List<CustomItem>();
        }

        /// <summary>
        /// Returns false for null or for an item IsEqual to one already held, so a repeated entry
        /// keeps the first copy.
        /// </summary>
        public bool AddItem(CustomItem item)
        {
            if (null == item)
            {
                return false;
            }

            CustomItem foundItem = m_ItemList.Find((CustomItem curItem) => 
                {
                    return item.IsEqual(curItem);
                });

            if (null != foundItem)
            {
                return false;
            }

            m_ItemList.Add(item);

            return true;
        }

        public void Clear()
		{
            m_ItemList.Clear();
		}

		public int GetItemCount()
		{
            return m_ItemList.Count;
		}

        public CustomItem GetItemByIndex(int index)
		{
            if (index < 0 || index >= GetItemCount())
			{
                return null;
			}

			return m_ItemList[index];
		}

		/// <summary>
		/// Returns the first item whose ID matches, or null.
		/// </summary>
		public CustomItem GetItemByID(int ID)
		{
			return m_ItemList.Find((CustomItem curItem) =>
				{
					return curItem.ID == ID;
				});
		}

		/// <summary>
		/// Each setter returns false and changes nothing when no item has that ID.
		/// </summary>
		public bool SetOwnState(int ID, bool ownState)
		{
            CustomItem foundItem = GetItemByID(ID);
            if (null == foundItem)
			{
                return false;
			}

			foundItem.IsOwned = ownState;
			return true;
		}

		public bool SetEquipState(int ID, bool equipState)
		{
			CustomItem foundItem = GetItemByID(ID);
			if (null == foundItem)
			{
				return false;
			}

			foundItem.IsEquiped = equipState;
			return true;
		}

		public bool SetRemainderTime(int ID, long remainderTime)
		{
			CustomItem foundItem = GetItemByID(ID);
			if (null == foundItem)
			{
				return false;
			}

			foundItem.RemainderTime = remainderTime;
			return true;
		}
    }

    public class CCustomizationManager : CSimpleDelayBindWndBase
    {
        /// <summary>
        /// Number of items asked for in one list request.
        /// </summary>
        private static readonly int s_PageSize = 20;

        private static   CCustomizationManager s_Instance;

        private CustomItemList m_ActionDanceShow;

        /// <summary>
        /// This class only ever sets these flags to true; ChangedCellID stays -1 until a buy or
        /// equip succeeds.
        /// </summary>
        public  bool   IsCustomizationListChanged { get; set; }
        public  bool   IsCustomizationCellChanged { get; set; }
        public  int    ChangedCellID              { get; set; }

        private CCustomizationManager()
        {
            m_ActionDanceShow            = new CustomItemList();
            IsCustomizationListChanged   = false;
            IsCustomizationCellChanged   = false;
            ChangedCellID                = -1;
        }

        public static CCustomizationManager GetInstance()
        {
            if( null == s_Instance )
            {
                s_Instance = new CCustomizationManager();
            }
            return s_Instance;
        }

        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_CustomShop;
        }

        /// <summary>
        /// Only DanceShowAction maps to a list; any other type returns null.
        /// </summary>
        public CustomItemList GetItemListPtr(enumCustomizationType type)
        {
            switch (type)
            {
                case enumCustomizationType.DanceShowAction:
                    return m_ActionDanceShow;
                default:
                    break;
            }

            return null;
        }

        /// <summary> 1. 加载第一页数据 2. 由于限时商品，必须要重新请求数据 </summary>
        public void RequestCustomization(enumCustomizationType type, bool isForced)
        {
            CustomItemList itemList = GetItemListPtr(type);
            
            // Because && binds tighter than ||, the request is skipped when the type has no list,
            // or when the list is already filled and the call is not forced. The flag is still
            // raised so the UI redraws from the items already held.
            if (null == itemList || itemList.GetItemCount() > 0 && !isForced)
            {
                IsCustomizationListChanged = true;
                return;
            }

            CDataArray stream = new CDataArray();
            // Fields go out in this order: the leading value, the main role's sex, the type, a
            // start of 0 and the page size.
            stream.Push(965);
            stream.Push(IHelp.GetMainRole().GetSex());
            stream.Push((int)type);
            stream.Push(0);
            stream.Push(s_PageSize);
            stream.Flush();
        }

        /// <summary>
        /// Slot 0 is skipped. Slots 1 to 4 hold the sex, the type, the per-item stride and the item
        /// count, and item i then starts after slot 4 + i * itemSize.
        /// </summary>
        public void ResponseCustomization(CDataArray msg)
        {
            if (null == msg)
                return;

            int nIndex = 0;

            int fixedSex = msg.GetInt(++nIndex, 0);
            enumCustomizationType type = (enumCustomizationType)msg.GetInt(++nIndex, -1);
            CustomItemList itemList = GetItemListPtr(type);
            if (null == itemList)
            {
                return;
            }

            IsCustomizationListChanged = true;

            itemList.Clear();

            int itemSize = msg.GetInt(++nIndex, 0);
            int itemCount = msg.GetInt(++nIndex, 0);
            for (int i = 0; i < itemCount; ++i)
            {
                // Each item begins at its own stride offset, and the pre-increments read its nine
                // fields from the next slot on. With itemSize 9, item 0 uses slots 5 to 13 and
                // item 1 uses slots 14 to 22.
                int curItemPos = nIndex + i * itemSize;
                CustomItem newItem = new CustomItem();

                newItem.ID           = msg.GetInt      (++curItemPos, 0);
                newItem.Name         = msg.GetWideStr  (++curItemPos, string.Empty);
                newItem.VipLevel     = msg.GetInt      (++curItemPos, 0);
                newItem.Gold         = msg.GetInt      (++curItemPos, 0);
                newItem.Diamond      = msg.GetInt      (++curItemPos, 0);
                // The sex comes from the message header, so every item in one reply gets the same
                // value.
                newItem.FixedSex     = fixedSex;
                newItem.Validation   = msg.GetInt      (++curItemPos, 0);
                newItem.IsOwned      = msg.GetInt      (++curItemPos, 0) == 1 ? true : false;
                newItem.IsEquiped    = msg.GetInt      (++curItemPos, 0) == 1 ? true : false;
                newItem.RemainderTime= msg.GetLong     (++curItemPos, 0L);

                // AddItem drops any item in this reply that repeats an earlier one.
                itemList.AddItem(newItem);
            }
        }

        public void RequestBuy(enumCustomizationType type, int ID)
        {
            CustomItemList itemList = GetItemListPtr(type);
            CustomItem item = itemList != null ? itemList.GetItemByID(ID) : null;
            if (null == item)
            {
                return;
            }

            // Stops here, sending nothing, when CheckCurrencyState rejects the item's gold and
            // diamond prices.
            if (!CurrencyGetManager.CheckCurrencyState(item.Gold, item.Diamond))
            {
                return;
            }

            CDataArray stream = new CDataArray();

            stream.Push(1220);
            stream.Push(ID);
            stream.Push((int)type);
            stream.Flush();
        }

        /// <summary>
        /// Reads the item id, type, result code and remaining time from slots 1 to 4. A result of 0
        /// marks the item owned with the new remaining time; any other code shows the hint keyed by
        /// that code, so code 3 gives customization_buy_fail_3.
        /// </summary>
        public void ResponseBuy(CDataArray msg)
        {
            if (null == msg)
                return;

            int nIndex = 0;
            int itemID = msg.GetInt(++nIndex, -1);
            enumCustomizationType type = (enumCustomizationType)msg.GetInt(++nIndex, -1);
            int buyResult = msg.GetInt(++nIndex, -1);
            long remainderTime = msg.GetLong(++nIndex, -1L);
            if (0 == buyResult)
            {
                CustomItemList itemList = GetItemListPtr(type);
                if (null != itemList)
                {
                    itemList.SetOwnState(itemID, true);
                    itemList.SetRemainderTime(itemID, remainderTime);
                }
                // The cell flag is raised on success even when the type has no list.
                ChangedCellID = itemID;
                IsCustomizationCellChanged = true;
            }
            else
            {
                CMiscHelp.ShowMessageHint("customization_buy_fail_" + buyResult, true);
            }
        }
        
        public void RequestEquip(enumCustomizationType type, int ID, bool isEquipAlready)
        {
            CDataArray stream = new CDataArray();

            stream.Push(1221);
            // Sends 1 to equip an item and 2 to take off an item that is already equipped.
            stream.Push(isEquipAlready ? 2 : 1);
            stream.Push((int)type);
            stream.Push(ID);
            stream.Flush();
        }
        
        public void ResponseEquip(CDataArray msg)
        {
            if (null == msg)
                return;

            int nIndex = 0;
            int isEquipOrDemount = msg.GetInt(++nIndex, -1);
            enumCustomizationType type = (enumCustomizationType)msg.GetInt(++nIndex, -1);
            int itemID = msg.GetInt(++nIndex, -1);
            int equipResult = msg.GetInt(++nIndex, -1);
            if (0 == equipResult)
            {
                // A reply value of 1 means equipped; any other value, such as 2, marks the item as
                // taken off.
                ChangeEquipState(type, itemID, isEquipOrDemount == 1 ? true : false);
            }
            else
            {
                CMiscHelp.ShowMessageHint("customization_equip_fail_" + equipResult, true);
            }
        }
        
        /// <summary>
        /// Updates the item's equip state and marks its cell as changed; an unknown type returns
        /// before ChangedCellID or the flag is touched.
        /// </summary>
        public void ChangeEquipState(enumCustomizationType type, int itemID, bool isEquip)
        {
            CustomItemList itemList = GetItemListPtr(type);
            if (null == itemList)
            {
                return;
            }

            itemList.SetEquipState(itemID, isEquip);
            ChangedCellID = itemID;
            IsCustomizationCellChanged = true;
        }

    }
}
