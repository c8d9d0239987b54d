/*
 * Handles the player's package (inventory) messages. It sends the item request, rebuilds clothing
 * and prop entries from a refresh message, and removes deleted items. It also queues a "got item"
 * window for each newly received item. Every handler reads fields in sequence with a
 * pre-incremented offset, so reading begins at index 1. After a refresh or a delete, the fragment
 * and activity managers are flagged to rebuild everything. A static flag can be queried with
 * IsInRequest and cleared with ResetRequestState.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

namespace ZaldaDor.Net
{
    public static class cbPackage
    {
        /// <summary>
        /// Request flag reported by IsInRequest and set back to false by ResetRequestState; it
        /// starts out false.
        /// </summary>
        private static bool s_ifQuestServer = false;

        public static void RequestPackageItems()
        {
            // Only the request code is pushed before Flush, so the request carries no parameters.
            CDataArray msg = new CDataArray();
            msg.Push((int)enumC2L.C2L_Request_PlayerItems);
            msg.Flush();
        }
        //服务器信息变化处理
        //事件派发：请求包裹--完成
        public static bool IsInRequest()
        {
            return s_ifQuestServer;
        }
        //事件派发：重置请求--完成
        public static void ResetRequestState()
        {
            s_ifQuestServer = false;
        }
        //事件派发：刷新包裹--完成
        public static void OnFreshPackage(CDataArray msg)
        {
            // Every read pre-increments the offset, so the first field comes from index 1 and
            // index 0 is never read here.
            int offset = 0;
            // Layout: the item count, then for each item its config id, item id, count, quality
            // and property count, followed by that many (property index, value) pairs. For
            // example, an item with 2 properties takes 5 + 4 = 9 slots.
            int itemCount = msg.GetInt(++offset, Common.INVALID_ID);
            int itemConfigId, itemID, itemCount_A;
            ItemQuality itemQuality = ItemQuality.DEFAULT;
            int propCount;
            CDataProperty itemProp = null;
            for (int iIndex = 0; iIndex < itemCount; ++iIndex)
            {
                itemConfigId = msg.GetInt(++offset, Common.INVALID_ID);
                itemID = msg.GetInt(++offset, Common.INVALID_ID);
                itemCount_A = msg.GetInt(++offset, 0);
                itemQuality = (ItemQuality)msg.GetInt(++offset, 0);
                propCount = msg.GetInt(++offset, Common.INVALID_ID);

                itemProp = new CDataProperty();
                for (int jIndex = 0; jIndex < propCount; ++jIndex)
                {
                    int propIndex = msg.GetInt(++offset, Common.INVALID_ID);
                    emUnitType unitType = CPropDictionary.GetType(propIndex);
                    string propName = CPropDictionary.GetName(propIndex);
                    // When a property index is unknown, offset++ skips its value slot so that
                    // later reads stay aligned. Without it, the value would be read as the next
                    // property index.
                    if (unitType == emUnitType.UNIT_TYPE_MAX || propName == null || propName.Length == 0)
                    {
                        offset++;
                        CRoot.GetInstance().GetLogService().LogConsole("[Error]: OnItemEquipResult Can't Find PropIndex " + propIndex);
                        continue;
                    }
                    // The value is taken as a raw data unit, so it keeps whatever type the message
                    // holds.
                    IDataUnit data = msg.GetItem(++offset);
                    itemProp.AddOrg(propName, data);
                }

                //衣服
                if (CShopManager.IsClothing(itemConfigId))
                {
                    // Clothing is stored with its count passed directly, and its property set is
                    // left as read.
                    CItemManager.GetInstance().AddGroupItem(new CItemData(itemConfigId, itemID, itemCount_A, itemQuality, itemProp, PackageItemType.Clothing));
                }
                //道具
                else
                {
                    // For props the count goes into the property set under "Amount", because
                    // CPropItem.Create takes no count argument.
                    itemProp.Add("Amount", itemCount_A);
                    CPropManager.GetInstance().AddPropItem(CPropItem.Create(itemConfigId, itemID, itemQuality, itemProp, PackageItemType.Props));
                }
            }
            // Set once, after every item has been added.
            CFragmentManager.GetInstance().IsNeedRefreshAll = true;

            CActivityManager.GetInstance().IsNeedRefreshAll = true;
        }
        //事件派发：删除物品--完成
        public static void OnItemDelete(CDataArray msg)
        {
            int offset = 0;
            // The message gives only the item id, so the delete is sent to both the clothing and
            // the prop managers.
            int itemID = msg.GetInt(++offset, Common.INVALID_ID);

            CItemManager.GetInstance().DeleteGroupItem(itemID);
            CPropManager.GetInstance().DelPropItem(itemID);
            CFragmentManager.GetInstance().IsNeedRefreshAll = true;

            CActivityManager.GetInstance().IsNeedRefreshAll = true;
        }
        //事件派发：物品解锁--完成
        public static void OnGetItemNoticeProc(CDataArray msg)
        {
            int offset = 0;
            bool needHint = false;
            // High mode brackets the whole loop that queues the windows and is ended right after
            // it.
            IResourceManager.GetInstance().BeginHighMode();
            // Layout: a count, then (config id, count, valid) triples.
            int iCount = msg.GetInt(++offset, 0);
            for (int iIndex = 0; iIndex < iCount; ++iIndex)
            {
                int configId = msg.GetInt(++offset, 0);
                int cnt = msg.GetInt(++offset, 0);
                int valid = msg.GetInt(++offset, 0);
                if (CShopManager.IsClothing(configId))
                {
                    // Any clothing item in the batch leads to a single sign push after the loop.
                    needHint = true;
                }
                CShopManager.GetInstance().UpdataShopItemState(configId, true);
                CallGetItemWnd(configId, cnt, valid);
            }
            IResourceManager.GetInstance().EndHighMode();

            GetItemWndManager.GetInstance().IsEnd = false;
            if (needHint)
            {
                // This is the same sign pair that a clothing-only purchase pushes in cbShop.
                CSignsManager.GetInstance().PushSigns(6, 21);
            }
        }
        private static void CallGetItemWnd(int config_id, int count, int valid)
        {
            // Packs config id, count and valid in that order, with no command code in front, and
            // queues the result in the got-item window list.
            CDataArray msg = new CDataArray();
            msg.Push(config_id);
            msg.Push(count);
            msg.Push(valid);
            GetItemWndManager.GetInstance().PushWndIntoList(msg);
        }

        #region NoWindow Item Hint Method -library
        /// <summary>
        /// Shows a hint without a window. The name comes from the shop config for clothing,
        /// otherwise from the local property "name". If neither source applies, the name stays
        /// empty.
        /// </summary>
        private static void CallGetItemHint(int modelID, int count, int valid)
        {
            Debug.Log("CallGetItemHint modelId:" + modelID);
            string name = string.Empty;
            if (CShopManager.IsClothing(modelID))
            {
                name = CShopConfig.GetInstance().GetName(modelID);
            }
			else if (CPropManager.GetLocalProperty (modelID)!=null){
				name = CPropManager.GetLocalProperty(modelID).GetWideStr("name", string.Empty);
				
			}
            string text = CTextHelp.GetInstance().GetText("get_new_item");
            // The validity text key is built from the number, e.g. valid 7 gives "valid_day_7".
            // The placeholders are filled in the order name, validity, count.
            text = string.Format(text, name, CTextHelp.GetInstance().GetText("valid_day_" + valid), count);
            CMsgManager.GetInstance().PushHint(text, false);
        }
        #endregion
    }
}
