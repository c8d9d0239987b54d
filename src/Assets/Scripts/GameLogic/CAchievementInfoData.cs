/*
 * Plain data holders for achievements: award entries, a per-achievement completion flag,
 * per-achievement progress detail, and a list that groups items by achievement group. CAchItemList
 * is filled through AddItem. It is then queried by group for counts, by position over all items or
 * over completed items only, or across all groups by achievement id.
 */
using System;
using System.Collections.Generic;

namespace ZaldaDor.Logic
{
    /// <summary>
    /// AwardInfo
    /// </summary>
    public class AwardInfo
    {
        public int configID;
        public int num;
        public int valid;
        public int sex;

        public AwardInfo()
        {
            configID = 0;
            num = 0;
            valid = 0;
            sex = 0;
        }
    }

    /// <summary>
    /// 成就节点对象
    /// </summary>
    public class CAchItem
    {
        /// <summary>
        /// 成就ID
        /// </summary>
        public int AchID;

        /// <summary>
        /// 是否完成
        /// </summary>
        public bool isComp;

        ///<summary>
        /// 成就组
        ///</summary>
        public int group;

        /// <summary>
        /// construct
        /// </summary>
        public CAchItem()
        {
            AchID = 0;
            isComp = false;
            group = 0;
        }
    }

    /// <summary>
    /// 每个成就的具体信息，点击详细时请求
    /// </summary>
    public class CAchDetail
    {
        /// <summary>
        /// 玩家成就ID
        /// </summary>
        public int achID;

        /// <summary>
        /// 玩家当前进度
        /// </summary>
        public int curStep;
        /// <summary>
        /// 玩家成就的终结点
        /// </summary>
        public int totalStep;
        /// <summary>
        /// 玩家成就获得的称谓
        /// </summary>
        public int titleID;
        /// <summary>
        /// 是否领取物品
        /// </summary>
        public bool isDraw;

        /// <summary>
        /// 完成的奖励物品列表
        /// </summary>
        public List<AwardInfo> awardList;

        /// <summary>
        /// totalStep starts at 1 rather than 0, so a newly built detail with curStep 0 does not
        /// count as complete in IsComp.
        /// </summary>
        public CAchDetail()
        {
            achID = 0;
            curStep = 0;
            totalStep = 1;
            titleID = 0;
            isDraw = false;
            awardList = new List<AwardInfo>();
        }

        public bool IsGetAward()
        {
            return isDraw;
        }

        public bool IsComp()
        {
            // Progress at or past the end point counts as complete: curStep 3 with totalStep 3 is
            // complete, and so is 5 with 3.
            return curStep >= totalStep;
        }

    }

    /// <summary>
    /// 成就列表
    /// </summary>
    public class CAchItemList
    {
        /// <summary>
        /// 成就列表，以成就组作为索引，方便分组显示
        /// </summary>
        public Dictionary<int, List<CAchItem>> AchList;

        /// <summary>
        /// construct
        /// </summary>
        public CAchItemList()
        {
            // The key is the group id. Each list keeps the order in which AddItem appended its
            // items, and the index lookups use that order.
            AchList = new Dictionary<int, List<CAchItem>>();
        }

        /// <summary>
        /// Clear
        /// </summary>
        public void Clear()
        {
            AchList.Clear();
        }

        /// <summary>
        /// 计算某个成就组的总数
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public int GetAllCout(int group)
        {
            List<CAchItem> eachAch = null;
            // An unknown group counts as zero items rather than failing.
            if (AchList.TryGetValue(group, out eachAch))
            {
                return eachAch.Count;
            }
            return 0;
        }

        /// <summary>
        /// 获取组完成数
        /// </summary>
        /// <param name="group"></param>
        /// <returns></returns>
        public int GetCompCount(int group)
        {
            List<CAchItem> eachAch = null;
            // Only items flagged isComp are counted; an unknown group yields 0.
            if (!AchList.TryGetValue(group, out eachAch))
            {
                return 0;
            }

            int count = 0;
            for (int i = 0; i < eachAch.Count; i++)
            {
                if (eachAch[i].isComp)
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// 增加一个成就Item时调用
        /// </summary>
        /// <param name="group">组ID</param>
        /// <param name="item">成就节点对象</param>
        public void AddItem(int group, CAchItem item)
        {
            List<CAchItem> lst = null;
            // A group's list is created on first use. Items are not checked for duplicates, so
            // adding the same item twice makes it count twice in both counts.
            if (!AchList.TryGetValue(group, out lst))
            {
                lst = new List<CAchItem>();
                AchList.Add(group, lst);
            }
            lst.Add(item);
        }

        /// <summary>
        /// Find
        /// </summary>
        /// <param name="group"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public CAchItem FindItemByIndex(int group, int index)
        {
            List<CAchItem> eachAchList = null;
            if (!AchList.TryGetValue(group, out eachAchList))
            {
                return null;
            }

            // Out-of-range indexes, negative ones included, return null instead of throwing.
            if (0 <= index && index < eachAchList.Count)
            {
                return eachAchList[index];
            }

            return null;
        }

        /// <summary>
        /// Find
        /// </summary>
        /// <param name="group"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public CAchItem FindCompItemByIndex(int group, int index)
        {
            List<CAchItem> eachAchList = null;
            if (!AchList.TryGetValue(group, out eachAchList))
            {
                return null;
            }

            // index counts completed items only. For a group of [done, open, done], index 0 gives
            // the first item and index 1 gives the third; an index past the last completed item
            // returns null.
            int findValue = 0;
            for (int i = 0; i < eachAchList.Count; ++i)
            {
                CAchItem itpEachAch = eachAchList[i];
                if (itpEachAch.isComp)
                {
                    if (findValue == index)
                    {
                        return itpEachAch;
                    }
                    findValue++;
                }
            }

            return null;
        }

        /// <summary>
        /// 根据成就ID找成就Item
        /// 前提是已经找到了成就cfg 
        /// </summary>
        /// <param name="achID"></param>
        /// <returns></returns>
        public CAchItem FindItemByID(int achID)
        {
            // Scans every group in turn and returns the first match. If one id sits in several
            // groups, dictionary enumeration order decides which item is returned. Unknown ids
            // return null.
            foreach (KeyValuePair<int, List<CAchItem>> eachGroupAch in AchList)
            {
                List<CAchItem> achs = eachGroupAch.Value;
                for (int j = 0; j < achs.Count; j++)
                {
                    if (achs[j].AchID == achID)
                    {
                        return achs[j];
                    }
                }
            }
            return null;
        }
    }
}
