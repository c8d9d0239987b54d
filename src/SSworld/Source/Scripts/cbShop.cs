/*
 * Parses shop server messages. It handles paged group items, activity items placed in the fixed
 * group 40, purchase results and renew results. Group-buying, quick-buy and renew-info messages
 * are passed whole to their managers. Each parsed shop item is registered both in CShopConfig and
 * in the matching group of CShopManager. A state value of 0 marks the first page, and that flag is
 * passed to both the total-count call and every item push. After any purchase result, the UI
 * camera hierarchy is broadcast a message that refreshes the shop main page.
 */
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using UnityEngine;

namespace ZaldaDor.Net
{
    public static class cbShop
    {
        public static void OnShopPageData(CDataArray msg)
        {
            int offset = 0;
            // Layout: state, group id, first shop id and item count, then 11 ints per item.
            int state = msg.GetInt(++offset, -1);
            int groupID = msg.GetInt(++offset, -1);
            int nfirstShopID = msg.GetInt(++offset, -1);
            int itemCount = msg.GetInt(++offset, -1);
            // Only state 0 means first page; any other value, including the -1 default, does not.
            bool IsFirstPage = state == 0 ? true : false;
            // Here the third argument is the first shop id, whereas the activity handler passes
            // the item count in that position.
            CShopManager.GetInstance().SetGroupTotalCount(groupID, nfirstShopID, IsFirstPage);
            for (int iIndex = 0; iIndex < itemCount; ++iIndex)
            {
                CShopItemData itemData = new CShopItemData();
                itemData.itemServerID = msg.GetInt(++offset, -1);
                itemData.modelID = msg.GetInt(++offset, -1);
                itemData.itemPrice = msg.GetInt(++offset, -1);
                itemData.itemDiamond = msg.GetInt(++offset, -1);
                itemData.itemLife = msg.GetInt(++offset, -1);
                itemData.itemTag = (ItemTag)msg.GetInt(++offset, -1);
                // The VIP and owned flags are true only for values above 0, so a missing field
                // (default 0) gives false.
                itemData.itemVip = 0 < msg.GetInt(++offset, 0) ? true : false;
                itemData.itemOwnd = 0 < msg.GetInt(++offset, 0) ? true : false;
                itemData.itemFashion = msg.GetInt(++offset, 0);
                itemData.qualityLevel = (ItemQuality)msg.GetInt(++offset, 0);
                itemData.buyLimited = msg.GetInt(++offset, 0);
                //local shop config data.
                CShopConfig.GetInstance().AddGoodsConfig(itemData);
                //add shop manager.
                CShopManager.GetInstance().PushGroupItem(groupID, itemData, IsFirstPage);
            }
        }
        public static void OnShopAcitvityData(CDataArray msg)
        {
            int offset = 0;

            int state = msg.GetInt(++offset, -1);
            int itemCount = msg.GetInt(++offset, -1);
            // Activity items always go to group 40, the same group that purchase results map
            // group-buy and limited tags to.
            int groupID = 40;
            bool IsFirstPage = state == 0 ? true : false;
            CShopManager.GetInstance().SetGroupTotalCount(groupID, itemCount, IsFirstPage);
            for (int iIndex = 0; iIndex < itemCount; ++iIndex)
            {
                CShopItemData itemData = new CShopItemData();
                // Each record has 14 ints: the same 11 as a page item, plus the left count, left
                // time and start time.
                itemData.itemServerID = msg.GetInt(++offset, -1);
                itemData.modelID = msg.GetInt(++offset, -1);
                itemData.itemPrice = msg.GetInt(++offset, -1);
                itemData.itemDiamond = msg.GetInt(++offset, -1);
                itemData.itemLife = msg.GetInt(++offset, -1);
                itemData.itemTag = (ItemTag)msg.GetInt(++offset, -1);
                itemData.itemVip = 0 < msg.GetInt(++offset, 0) ? true : false;
                itemData.itemOwnd = 0 < msg.GetInt(++offset, 0) ? true : false;
                itemData.itemFashion = msg.GetInt(++offset, 0);
                itemData.qualityLevel = (ItemQuality)msg.GetInt(++offset, 0);
                itemData.buyLimited = msg.GetInt(++offset, 0);
                itemData.nleftNum = msg.GetInt(++offset, 0);
                itemData.nLeftTime = msg.GetInt(++offset, 0);
                itemData.nStartTime = msg.GetInt(++offset, 0);

                //local shop config data.
                CShopConfig.GetInstance().AddGoodsConfig(itemData);
                //add shop manager.
                CShopManager.GetInstance().PushGroupItem(groupID, itemData, IsFirstPage);
            }
        }
        public static void OnGroupBuyingData(CDataArray msg)
        {
            CShopManager.GetInstance().UpdataGroupBuyingData(msg);
        }
        public static void OnShopBuyItemResult(CDataArray msg)
        {
            int offset = 0;
            bool IsExceptClothing = true;
            // The record count is derived from the message size, with 3 ints per record. For
            // example, a size of 8 gives (8 - 2) / 3 = 2 records, and the integer division drops
            // any remainder.
            int num = (msg.GetCount() - 2)/3;
            // Only 1 counts as success; any other value, including the -1 default, shows the
            // failure hint.
            int isSuccess = msg.GetInt(++offset, -1);
            if (isSuccess == 1)
            {
                for (int iIndex = 0; iIndex < num; ++iIndex)
                {
                    int itemConfigID = msg.GetInt(++offset, -1);
                    int shopConfigID = msg.GetInt(++offset, -1);                    
                    ItemTag itemTag = (ItemTag)msg.GetInt(++offset, -1);
                    // Group-buy and limited-tag items live in activity group 40, so their state is
                    // updated there instead of under the sent shop id.
                    if (itemTag == ItemTag.GROUP || itemTag == ItemTag.LIMTN || itemTag == ItemTag.LIMTT)
                    {
                        shopConfigID = 40;
                    }
                    CShopManager.GetInstance().SetShopItemStateByServerID(shopConfigID, itemConfigID, true);
                    // IsExceptClothing stays true only when every bought item is clothing; in that
                    // case a sign is pushed instead of the success hint. With zero records it also
                    // stays true.
                    if (!CShopManager.IsClothing(itemConfigID))
                    {
                        IsExceptClothing = false;
                    }
                }
                if (!IsExceptClothing)
                {
                    CMsgManager.GetInstance().PushHint(CTextHelp.GetInstance().GetText("BuySuccessed"), true);
                }
                else
                {
                    CSignsManager.GetInstance().PushSigns(6, 21);
                }
            }
            else
            {
                CMsgManager.GetInstance().PushHint(CTextHelp.GetInstance().GetText("BuyFailed"), true);
            }

            // Refresh shop ui's buttons.
            UnityEngine.Camera cameraUI = CRoot.GetInstance().GetCamera().GetUICamera();
            if (null != cameraUI)
            {
                // Runs after both success and failure. DontRequireReceiver avoids an error when no
                // object handles the message.
                cameraUI.transform.BroadcastMessage("OnClkToShopMainPage", SendMessageOptions.DontRequireReceiver);
            }
        }
        public static void OnQuickBuyResult(CDataArray msg)
        {
            shopQuickBuyManager.GetInstance().SetCurQuickBuyResult(msg);
        }
        public static void OnFreshRnewItemInfo(CDataArray msg)
        {
            shopRenewItem.OnFreshRenewItemInfo(msg);
        }
        public static void OnRenewItemResult(CDataArray msg)
        {
            int offset = 0;
            // A missing field defaults to 0, which selects "RenewFailed".
            int isSuccess = msg.GetInt(++offset, 0);
            CMsgManager.GetInstance().PushHint(CTextHelp.GetInstance().GetText ( isSuccess == 0 ? "RenewFailed" : "RenewSuccess" ), true);
        }
    }
}
