/*
 * Holds a quick-buy list of items, each with a gold and a diamond price, plus running totals for
 * both currencies. A result message fills the list and totals, RemoveItem takes out one entry and
 * subtracts its prices, and Reset or BeginQuery empties everything. Loading and removing both
 * raise a changed flag, which callers poll with IfChanged and clear with SetChanged(false). One
 * shared instance is reached through GetInstance.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ZaldaDor.Logic
{
    public class stBuyItemData
    {
        public int m_modelID;
        public int m_nGcash;
        public int m_nDiamond;
    }

    public class shopQuickBuyManager
    {
        private bool m_bChanged;

        private int m_TotalGCash;
        private int m_TotalDCash;
        private List<stBuyItemData> m_listArray;

        private shopQuickBuyManager()
        {
            m_bChanged = false;

            m_TotalGCash = 0;
            m_TotalDCash = 0;
            m_listArray = new List<stBuyItemData>();
        }

        //单实例
        static shopQuickBuyManager s_Instance = null;
        /// <summary>
        /// Creates the instance on the first call and returns that same object afterwards.
        /// </summary>
        public static shopQuickBuyManager GetInstance()
        {
            if (s_Instance != null)
            {
                return s_Instance;
            }

            s_Instance = new shopQuickBuyManager();
            return s_Instance;
        }

        public void BeginQuery()
        {
            Reset();
        }

        /// <summary>
        /// Removes only the first entry with a matching model ID. Returns false and leaves the flag
        /// untouched when nothing matches.
        /// </summary>
        public bool RemoveItem(int modelID)
        {
            for (int i = 0; i < m_listArray.Count; i++)
            {
                if (m_listArray[i].m_modelID == modelID)
                {
                    m_TotalGCash -= m_listArray[i].m_nGcash;
                    m_TotalDCash -= m_listArray[i].m_nDiamond;
                    m_listArray.RemoveAt(i);

                    SetChanged(true);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reading starts at slot 1 because k is pre-incremented. Slots 1 and 2 hold the totals and
        /// slot 3 the item count, followed by three ints per item, so a count of 2 reads slots 4-6
        /// and 7-9. The totals are taken as sent, not summed from the items.
        /// </summary>
        public void SetCurQuickBuyResult(CDataArray msg)
        {
            int k = 0;
            m_TotalGCash = msg.GetInt(++k, 0);
            m_TotalDCash = msg.GetInt(++k, 0);

            m_listArray.Clear();
            int total = msg.GetInt(++k, 0);
            for (int i = 0; i < total; i++)
            {
                stBuyItemData newdata = new stBuyItemData();
                newdata.m_modelID = msg.GetInt(++k, 0);
                newdata.m_nGcash = msg.GetInt(++k, 0);
                newdata.m_nDiamond = msg.GetInt(++k, 0);
                m_listArray.Add(newdata);
            }
            SetChanged(true);
        }

        public bool IfChanged()
        {
            return m_bChanged;
        }

        public void SetChanged(bool bChanged)
        {
            m_bChanged = bChanged;
        }

        public int GetTotalPrice()
        {
            return m_TotalGCash;
        }

        public int GetTotalDiamond()
        {
            return m_TotalDCash;
        }

        public int GetBuyItemCount()
        {
            return m_listArray.Count;
        }

        /// <summary>
        /// Returns null rather than throwing for any index outside 0 to count-1.
        /// </summary>
        public stBuyItemData GetBuyItemPtr(int index)
        {
            if (0 > index
                || GetBuyItemCount() <= index)
            {
                return null;
            }

            return m_listArray[index];
        }

        /// <summary>
        /// Also clears the changed flag, so a reset on its own does not signal a change.
        /// </summary>
        public void Reset()
        {
            m_bChanged = false;
            m_TotalGCash = 0;
            m_TotalDCash = 0;
            m_listArray.Clear();
        }

    }
}
