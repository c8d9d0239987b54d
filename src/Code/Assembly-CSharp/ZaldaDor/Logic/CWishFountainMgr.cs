/*
 * Runs the client side of the wish fountain draw window as a single shared manager. It sends
 * requests for the current draw info, for opening a draw box and for the top list. It holds the
 * latest CDrawItemData behind a change flag that the window can poll. OnFreshPrize either hands a
 * prize message to the open WishFountainWnd or, for one message variant, only runs a currency
 * check. Top-list entries are collected with AddLegendItemData and read back by index. Because
 * RequestLegendItemData returns early once that list has entries, the top list is queried at most
 * once.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    public class CDrawItemData
    {
        public int goldTotal;
        public int freeGoldNum;
        public int goldCDTime;
        public int diamondTotal;
        public int freeDiamondNum;
        public int diamondCDTime;
        public int diamondTotalPrice;
        public int diamondDiscount;
        
        public CDrawItemData()
        {
            goldTotal = 0;
            freeGoldNum = 0;
            goldCDTime = 0;
            diamondTotal = 0;
            freeDiamondNum = 0;
            diamondCDTime = 0;
            diamondTotalPrice = 1800;
            diamondDiscount = 10;
        }

    }
    public class ItemData
    {
        public int nItemID;
        public int nNum;
        public int nValid;
        public int nLevel;
        public ItemData()
        {
            nItemID = 0;
            nNum = 0;
            nValid = 0;
            nLevel = 0;
        }
    }

    public class CWishFountainMgr : CSimpleDelayBindWndBase
    {
        private static CWishFountainMgr s_Instance;
        bool m_bIfChanged;
        CDrawItemData m_drawData;
        List<ItemData> m_DisplayData;
        /// <summary>
        /// Private, so GetInstance is the only way to build the manager. It starts with empty draw
        /// data and an empty top list, and registers the window's atlas material with the base
        /// class.
        /// </summary>
        CWishFountainMgr()
        {
            m_bIfChanged = false;
            m_drawData = new CDrawItemData();
            m_DisplayData = new List<ItemData>();
            LegendItemDataReady = false;
            PushAtlasMat("ui/DrawAPrizes/mat/DrawAPrizes");
        }

        /// <summary>
        /// Creates the instance on first call and returns that same object on every later call.
        /// </summary>
        public static CWishFountainMgr GetInstance()
        {
            if (s_Instance != null)
                return s_Instance;

            s_Instance = new CWishFountainMgr();
            return s_Instance;
        }

        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_Wish;
        }

        public void OnRequestDrawInitData()
        {
            CDataArray data = new CDataArray();
            data.Push((int)enumC2SProtocol.ENUM_C2S_PROTOCOL_GETDRAWINFO);

            data.Flush();
        }

        /// <summary>
        /// Sends the open-box request only when bConfirmed is true. The first two ints of userData
        /// are forwarded unchanged and in order after the protocol id.
        /// </summary>
        public void OnGetDrawAward(bool bConfirmed, CDataArray userData)
        {
            if (bConfirmed)
            {
                //请求协议
                CDataArray data = new CDataArray();
                data.Push((int)enumC2SProtocol.ENUM_C2S_PROTOCOL_OPENDRAWBOX);
                data.Push(userData.GetInt(0));
                data.Push(userData.GetInt(1));

                data.Flush();
            }
        }

        /// <summary>
        /// Keeps the passed object itself rather than a copy. IfChangedData then reports true until
        /// SetChanged(false) is called.
        /// </summary>
        public void FreshData(CDrawItemData itemData)
        {
            m_drawData = itemData;
            m_bIfChanged = true;
        }

        /// <summary>
        /// Index 1 of msg selects the currency and index 3 selects the path. When index 3 is 2, the
        /// window is not touched. Instead the current amount is read: DCash for type 2, GCash for
        /// type 1, and 0 for any other type. CheckCurrencyState is then called with that amount
        /// plus one. For example, type 1 with 500 GCash checks GCash against 501. Any type other
        /// than 1 is checked as DCash.
        /// </summary>
        public void OnFreshPrize(CDataArray msg)
        {
            int moneyType = msg.GetInt(1);
            int oneOrTen = msg.GetInt(3);
            if (oneOrTen == 2)
            {
                int oldMoney = 0;
                if (moneyType == 2)
                {
                    oldMoney = IHelp.GetMainRole().GetNetProperty().GetInt("DCash", 0);
                }
                else if (moneyType == 1)
                {
                    oldMoney = IHelp.GetMainRole().GetNetProperty().GetInt("GCash", 0);
                }
                CurrencyGetManager.CheckCurrencyState(moneyType == 1 ? enumCurrencyType.GCash : enumCurrencyType.DCash, oldMoney + 1);
                return;
            }
            // Prize data is forwarded only if the window object exists and carries a
            // WishFountainWnd component; otherwise the message is dropped.
            GameObject curUI = GetUI();
            if (curUI == null)
                return;
            WishFountainWnd wishWnd = curUI.transform.GetComponent<WishFountainWnd>();
            if (wishWnd != null)
            {
                //处理数据
                wishWnd.OnFreshRewardData(msg);
            }


        }

        public bool IfChangedData()
        {
            return m_bIfChanged;
        }
        public void SetChanged(bool b)
        {
            m_bIfChanged = b;
        }

        public CDrawItemData GetDrawData()
        {
            return m_drawData;
        }

        /// <summary>
        /// Skips the query when the list already has entries. Nothing in this class empties the
        /// list, so after the first batch arrives, later calls send nothing.
        /// </summary>
        public void RequestLegendItemData()
        {
            if (m_DisplayData != null && m_DisplayData.Count > 0)
                return;

            CDataArray data = new CDataArray();
            data.Push((int)enumC2SProtocol.ENUM_C2S_PROTOCOL_QUERY_TOP_LIST);
            data.Flush();
        }

        public bool LegendItemDataReady { get; set; }

        public bool IsLegendItemTimesChanged { get; set; }

        public void AddLegendItemData(ItemData data)
        {
            if (m_DisplayData != null)
                m_DisplayData.Add(data);
        }

        public int GetLegendItemCount()
        {
            return m_DisplayData != null ? m_DisplayData.Count : 0;
        }

        /// <summary>
        /// Returns null for a negative index or one at or past Count, instead of throwing.
        /// </summary>
        public ItemData GetLegendItem(int index)
        {
            if (m_DisplayData == null || index < 0 || index >= m_DisplayData.Count)
                return null;

            return m_DisplayData[index];
        }
    }
}
