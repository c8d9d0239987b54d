/*
 * Decodes wish-fountain messages from fixed index positions and hands the results to the
 * wish-fountain manager. Draw state is read into one data object and applied in a single call.
 * Legend items are added one at a time, and a ready flag is set once the list is complete.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Net
{
    public static class cbDraw
    {

        /// <summary>
        /// Reads fixed indexes 1 to 8; index 0 is never read here.
        /// </summary>
        public static void OnFreshDrawData(CDataArray msg)
        {
            var data = new CDrawItemData();
            // The paid count is read into a temporary and used only to derive the free count. The
            // same variable is reused for the diamond side at index 4.
            int paidTimes = msg.GetInt(1);
            data.goldTotal = msg.GetInt(2);
            // Free draws are total minus paid, for example total 5 and paid 2 gives 3 free.
            // Nothing clamps the result, so more paid than total gives a negative count.
            data.freeGoldNum = data.goldTotal - paidTimes;
            data.goldCDTime = msg.GetInt(3);    
            paidTimes = msg.GetInt(4);
            data.diamondTotal = msg.GetInt(5);
            data.freeDiamondNum = data.diamondTotal - paidTimes;
            data.diamondCDTime = msg.GetInt(6);  
            data.diamondDiscount = msg.GetInt(7); 
            data.diamondTotalPrice = msg.GetInt(8); 
            CWishFountainMgr.GetInstance().FreshData(data);          
        }    

        public static void OnFreshPrize(CDataArray msg)
        {
            CWishFountainMgr.GetInstance().OnFreshPrize(msg);
        }

        /// <summary>
        /// The layout is a count at index 1, then an (item ID, number, level) triple for each item.
        /// With a count of 3 the reads cover indexes 2 to 10.
        /// </summary>
        public static void OnFreshLegendItemData(CDataArray msg)
        {
            int nPos = 0;
            int nCount = msg.GetInt(++nPos);
            for (int i = 0; i < nCount; ++i)
            {
                var itemData = new ItemData();
                itemData.nItemID = msg.GetInt(++nPos);
                itemData.nNum = msg.GetInt(++nPos);
                itemData.nLevel = msg.GetInt(++nPos);
                CWishFountainMgr.GetInstance().AddLegendItemData(itemData);
            }
            // The flag is set even when the count is zero, so readers can tell an empty list that
            // has arrived from one that has not.
            CWishFountainMgr.GetInstance().LegendItemDataReady=true;
        }      
    }
}
