/*
 * Describes one crafting formula as an ordered list of fragments, each paired with the amount
 * needed, plus a fee type, a fee amount and a target item ID. Fragments can be looked up by
 * position or by config ID. Both paths go through private helpers that return a pair of null and 0
 * when nothing matches, so callers get a null fragment and a zero count rather than an exception.
 */
namespace ZaldaDor.Logic
{
    using System;
    using System.Collections.Generic;

    public class CFormula
    {
        /// <summary>
        /// Never holds a null fragment, which lets _GetPairByID read Key.ConfigID without a check.
        /// </summary>
        private List<KeyValuePair<CFragment, int>> m_FragmentList;
        private enumCurrencyType m_FeeType;
        private int m_FeeCount;
        private int m_TargetItemID;

        /// <summary>
        /// Uses -1 as the target item ID.
        /// </summary>
        public CFormula() : this(-1)
        {
        }

        public CFormula(int targetItemID)
        {
            this.m_FragmentList = new List<KeyValuePair<CFragment, int>>();
            // The fee starts as COUNT with an amount of 0.
            this.m_FeeType = enumCurrencyType.COUNT;
            this.m_FeeCount = 0;
            this.m_TargetItemID = targetItemID;
        }

        /// <summary>
        /// A null fragment is ignored; duplicates are allowed and kept in insertion order.
        /// </summary>
        public void AddFragment(CFragment info, int needCount)
        {
            if (info == null)
            {
            }
            else
            {
                this.m_FragmentList.Add(new KeyValuePair<CFragment, int>(info, needCount));
            }
        }

        public CFragment GetFragmentByIndex(int index)
        {
            return this._GetPairByIndex(index).Key;
        }

        public CFragment GetFregmentByID(int configID)
        {
            return this._GetPairByID(configID).Key;
        }

        public int GetNeedCountByIndex(int index)
        {
            return this._GetPairByIndex(index).Value;
        }

        public int GetNeedCountByID(int configID)
        {
            return this._GetPairByID(configID).Value;
        }

        public enumCurrencyType FeeType
        {
            get
            {
                return this.m_FeeType;
            }
            set
            {
                this.m_FeeType = value;
            }
        }

        public int FeeCount
        {
            get
            {
                return this.m_FeeCount;
            }
            set
            {
                this.m_FeeCount = value;
            }
        }

        public int TargetItemID
        {
            get
            {
                return this.m_TargetItemID;
            }
            set
            {
                this.m_TargetItemID = value;
            }
        }

        public int FragmentCount
        {
            get
            {
                return ((this.m_FragmentList != null) ? this.m_FragmentList.Count : 0);
            }
        }

        private bool _IsValidIndex(int index)
        {
            if ((index >= 0) && (index < this.m_FragmentList.Count))
            {
                return true;
            }
            return false;
        }

        private KeyValuePair<CFragment, int> _GetPairByIndex(int index)
        {
            if (this._IsValidIndex(index))
            {
                return this.m_FragmentList[index];
            }
            return new KeyValuePair<CFragment, int>(null, 0);
        }

        /// <summary>
        /// A linear scan that returns the first pair whose config ID matches, so with duplicates
        /// the earlier entry wins.
        /// </summary>
        private KeyValuePair<CFragment, int> _GetPairByID(int configID)
        {
            int index = 0;
            int count = this.m_FragmentList.Count;
            while (index < count)
            {
                if (this.m_FragmentList[index].Key.ConfigID == configID)
                {
                    return this.m_FragmentList[index];
                }
                index++;
            }
            return new KeyValuePair<CFragment, int>(null, 0);
        }
    }
}
