/*
 * Holds the PVE stage and chapter reward configuration received from the server and hands it out
 * to callers. CPveAwardManager is a lazily created singleton. RequestConfigDataFromServer sends a
 * request until a reply has been parsed. ResponseConfigDataRequest unpacks the reply into
 * per-stage energy, card-flip rewards and material lists, plus per-chapter unlock levels and
 * reward text, and then marks the data ready; stage and chapter getters return -1 or null until
 * that flag is set. CPVEAward is the value object for gold, diamond, experience and item ids, and
 * a separate award list is kept from FreshAward until ClearAward.
 */
using System;
using System.Collections.Generic;
using ZaldaDor;
using UnityEngine;
using ZaldaDor.Framework.Movie;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    // pve通关翻牌奖励实现
    public class CPVEAward
    {
        private int _Gold;
        private int _Diamond;
        private int _Exp;
		private List<int> _ArrayItems;

		/// <summary>
		/// Copies the ids into a new list; a null or empty input leaves the list null, which the
		/// getters treat as zero items.
		/// </summary>
		public CPVEAward(int gold, int diamond, int exp, List<int> itemArray)
		{
            _Gold = gold;
            _Exp  = exp;
            _Diamond = diamond;
			if (itemArray != null && 0 != itemArray.Count)
			{
				_ArrayItems = new List<int>();
				for (int i = 0; i < itemArray.Count; ++i)
				{
					_ArrayItems.Add(itemArray[i]);
				}
			}
			else
			{
				_ArrayItems = null;
			}
		}

        /// <summary>
        /// Starts with an empty list instead of null; both forms read back as zero items.
        /// </summary>
        public CPVEAward()
        {
            _Gold = 0;
            _Exp = 0;
            _Diamond = 0;
            _ArrayItems = new List<int>();
        }

		public int GetGold() 
		{ return _Gold; }

		public int GetExp() 
		{ return _Exp; }

        public int GetDiamond() 
		{ return _Diamond; }

		public int GetItemCount() 
		{ return (_ArrayItems != null ? _ArrayItems.Count : 0); }

		public int GetItemID(int index) 
		{ 
			// Negative or out-of-range indices, or having no items, return -1 instead of throwing.
			if (_ArrayItems == null || 0 > index || _ArrayItems.Count <= index) { return -1; }
			else { return _ArrayItems[index]; }
		}
    }

    // PVE系统奖励管理模块. 维护从服务器获取的关卡能量、关卡翻牌奖励、关卡材料、章节解锁等级和章节奖励配置
    public class CPveAwardManager
    {  
        /// <summary>
        /// All maps are created here and only cleared later, so lookups never meet a null map.
        /// </summary>
        private CPveAwardManager()
        {
            m_SectionUnlockLevel = new Dictionary<int, int>();
            m_SectionAward = new Dictionary<int, string>();
            m_StageEnergy = new Dictionary<int, int>();
            m_StageAward = new Dictionary<int, CPVEAward>();
            m_StageMaterial = new Dictionary<int, List<KeyValuePair<CFragment, int>>>();

            m_IsConfigDataReady = false;
            m_pveAward = null;
        }
        private static CPveAwardManager s_instance = null;
        /// <summary>
        /// Created on first call and reused afterwards.
        /// </summary>
        public static CPveAwardManager GetInstance()
        {
            if (null != s_instance) { return s_instance; }
            s_instance = new CPveAwardManager();
            return s_instance;
        }

        public void RequestConfigDataFromServer()
        {
            // Once a reply has been stored, the request is skipped.
            if (m_IsConfigDataReady) { return; }
            CDataArray sendData = new CDataArray();
            sendData.Push(1059);
            sendData.Flush();
        }

        // 解析服务器返回的关卡配置和章节配置
        public void ResponseConfigDataRequest(CDataArray info)
        {
            // A null reply leaves the previous data and the ready flag untouched.
            if (info == null) { return; }
            // Clearing first makes each reply replace the whole configuration instead of merging
            // with old entries.
            m_StageEnergy.Clear();
            m_StageAward.Clear();
            m_StageMaterial.Clear();
            m_SectionUnlockLevel.Clear();
            m_SectionAward.Clear();

            // pos is incremented before each read, so the first value is read at index 1: stage
            // count at 1, first stage id at 2, energy at 3, gift count at 4, first gift fields at
            // 5 to 8. Reads must keep this exact order because each field shifts the rest.
            int pos = 0;
            int stagecount = info.GetInt(++pos, 0);
            for (int ii = 0; ii < stagecount; ++ii)
            {
                int stageId = info.GetInt(++pos, 0);
                int stageEnergy = info.GetInt(++pos, 0);
                m_StageEnergy[stageId] = stageEnergy;
                List<CAwardItem> giftList = new List<CAwardItem>();
                List<KeyValuePair<CFragment, int>> materialList = new List<KeyValuePair<CFragment, int>>();
                int giftcount = info.GetInt(++pos, 0);
                for (int c = 0; c < giftcount; ++c)
                {
                    int Id = info.GetInt(++pos, 0);
                    int amount = info.GetInt(++pos, 0);
                    int quality = info.GetInt(++pos, 0);
                    // Gifts flagged 1 go into the card-flip reward; any other flag value makes the
                    // entry a material.
                    bool isfragment = info.GetInt(++pos, 0) == 1 ? true : false;
                    if (isfragment == true)
                    {
                        giftList.Add(new CAwardItem(Id, amount, quality));
                    }
                    else
                    {
                        // A material id already in this stage's list is skipped, so the first
                        // amount seen for that id is kept.
                        bool isMaterialExist = false;
                        for (int j = 0, len2 = materialList.Count; j < len2; j++)
                        {
                            if (Id == materialList[j].Key.ConfigID)
                            {
                                isMaterialExist = true;
                                break;
                            }
                        }
                        if (!isMaterialExist)
                        {
                            CFragment temp = new CFragment(Id, quality);
                            materialList.Add(new KeyValuePair<CFragment, int>(temp, amount));
                        }
                    }
                }
                // Stages with no flagged gifts store null here, since GiftListToPVEAward returns
                // null for an empty array.
                m_StageAward[stageId] = GiftListToPVEAward(giftList.ToArray());
                m_StageMaterial[stageId] = materialList;
            }

            int sectioncount = info.GetInt(++pos, 0);
            for (int c = 0; c < sectioncount; ++c)
            {
                int sectionId = info.GetInt(++pos, 0);
                int unlockLevel = info.GetInt(++pos, 0);
                // Chapter rewards are kept as raw text and converted only when GetSectionAward is
                // called.
                string awardArray = info.GetWideStr(++pos, string.Empty);
                m_SectionUnlockLevel[sectionId] = unlockLevel;
                m_SectionAward[sectionId] = awardArray;
            }

            // Set last, so the getters stay closed until the whole reply is parsed.
            m_IsConfigDataReady = true;
        }

        // 获取指定关卡能量值
        public int GetStageEnergy(int mainLevel, int subLevel)
        {
            if (!m_IsConfigDataReady) { return -1; }
            int stageId = CPveManager.LevelToStageID(mainLevel, subLevel);
            if (!m_StageEnergy.ContainsKey(stageId)) { return -1; }
            return m_StageEnergy[stageId];
        }

        // 获取指定关卡物品列表，list内容为资源对象与资源数量的的键值对
        public List<KeyValuePair<CFragment, int>> GetStageMaterial(int mainLevel, int subLevel)
        {
            if (!m_IsConfigDataReady) { return null; }
            int stageId = CPveManager.LevelToStageID(mainLevel, subLevel);
            if (!m_StageMaterial.ContainsKey(stageId)) { return null; }
            // Returns the stored list itself, so changes made by the caller alter the cached
            // configuration.
            return m_StageMaterial[stageId];
        }

        public List<int> GetStageContainMaterial(int materialID)
        {
            // Does not check the ready flag. Each stage id is added at most once because of the
            // break, in dictionary enumeration order, and an empty result is returned as null.
            List<int> ret = new List<int>();
            Dictionary<int, List<KeyValuePair<CFragment, int>>>.Enumerator itr = m_StageMaterial.GetEnumerator();
            while (itr.MoveNext())
            {
                List<KeyValuePair<CFragment, int>> stageMaterial = itr.Current.Value;
                List<KeyValuePair<CFragment, int>>.Enumerator itrr = stageMaterial.GetEnumerator();
                while (itrr.MoveNext())
                {
                    if (itrr.Current.Key.ConfigID == materialID)
                    {
                        ret.Add(itr.Current.Key);
                        break;
                    }
                }
            }

            return ret.Count != 0 ? ret : null;
        }

        // 获取指定关卡奖励物品列表
        public CPVEAward GetStageAward(int mainLevel, int subLevel)
        {
            if (!m_IsConfigDataReady) { return null; }
            int stageId = CPveManager.LevelToStageID(mainLevel, subLevel);
            CPVEAward award = null;
            if (m_StageAward.TryGetValue(stageId, out award) && award != null) { return award; }
            return null;
        }

        // 获取指定关卡章节奖励物品列表
        public CPVEAward GetSectionAward(int mainLevel)
        {
            if (!m_IsConfigDataReady) { return null; }
            if (!m_SectionAward.ContainsKey(mainLevel)) { return null; }
            // Builds a new CPVEAward from the stored text on every call.
            return this.GiftListToPVEAward(CActivityManager.GetInstance().GetGiftArray(m_SectionAward[mainLevel]));
        }

        // 根据章节id，得到章节解锁需要的玩家等级
        public int GetUnlockLevel(int stageID)
        {
            // The id is looked up in the chapter unlock map; -1 means not ready or unknown.
            if (!m_IsConfigDataReady) { return -1; }
            if (!m_SectionUnlockLevel.ContainsKey(stageID))
            {
                return -1;
            }
            return m_SectionUnlockLevel[stageID];
        }

        // 判断指定章节是否已经解锁
        public bool IsUnlockedAlready(int stageID)
        {
            // A -1 from GetUnlockLevel lets any level pass, so chapters count as unlocked before
            // config arrives or when their id is unknown; the role level defaults to 1 when the
            // property is absent.
            int needLevel = GetUnlockLevel(stageID);
            int level = IHelp.GetMainRole().GetNetProperty().GetInt("Level", 1);
            if (level >= needLevel) { return true; }
            return false;
        }

        private CPVEAward GiftListToPVEAward(CAwardItem[] giftList)
        {
            // Null or empty input yields null rather than an empty award.
            if (giftList == null || giftList.Length == 0) { return null; }
            int gold = 0;
            int diamond = 0;
            int exp = 0;
            List<int> itemList = new List<int>();
            for (int i = 0, len = giftList.Length; i < len; i++)
            {
                var temp = giftList[i];
                if (temp == null)
                {
                    continue;
                }
                // Gold, diamond and experience are assigned, not summed, so gold entries of 100
                // then 50 leave 50; other ids keep only their config id and lose their amount.
                if (CItemBase.GoldID == temp.ConfigId) { gold = temp.Amount; }
                else if (CItemBase.DiamondID == temp.ConfigId) { diamond = temp.Amount; }
                else if (CItemBase.ExpID == temp.ConfigId) { exp = temp.Amount; }
                else { itemList.Add(temp.ConfigId); }
            }
            return new CPVEAward(gold, diamond, exp, itemList);
        }


        public bool IsSectionAwardGetAlready(int mainLevel)
        {
            // The flag is a per-chapter net property, such as "IsPVEAward3" for chapter 3, and any
            // nonzero value means claimed.
            string key = "IsPVEAward" + mainLevel;
            if (0 == IHelp.GetMainRole().GetNetProperty().GetInt(key, 0))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public void FreshAward(CDataArray awardData, int startPos)
        {
            // Each call discards the previous award list and deserializes a new one from awardData
            // starting at startPos.
            m_pveAward = new CAwardList(null);
            m_pveAward.Diserial(awardData, startPos);
        }

        public void ClearAward()
        {
            m_pveAward = null;
        }

        /// <summary>
        /// Null until FreshAward runs and again after ClearAward.
        /// </summary>
        public CAwardList PVEAward
        {
            get { return m_pveAward; }
        }

        private Dictionary<int, int> m_SectionUnlockLevel; // 代表章节解锁需要角色等级
        /// <summary>
        /// Raw reward text per chapter, parsed on demand by GetSectionAward.
        /// </summary>
        private Dictionary<int, string> m_SectionAward; // 代表章节的翻牌奖励内容
        private Dictionary<int, int> m_StageEnergy;  // 代表每个关卡的能量值
        /// <summary>
        /// May hold null for stages with no flagged gifts.
        /// </summary>
        private Dictionary<int, CPVEAward> m_StageAward; // 代表每个关卡的翻牌内容物品内容
        /// <summary>
        /// Material amounts per stage keyed by CFragment, one entry per config id.
        /// </summary>
        private Dictionary<int, List<KeyValuePair<CFragment, int>>> m_StageMaterial; // 代表每个关卡的材料列表


        // 表示客户端是否已经拿到服务器返回的配置信息了
        private bool m_IsConfigDataReady;

        /// <summary>
        /// Filled by FreshAward and independent of the configuration maps and the ready flag.
        /// </summary>
        private CAwardList m_pveAward;
    }
}
