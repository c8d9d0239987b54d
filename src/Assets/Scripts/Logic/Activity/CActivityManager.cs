/*
 * Singleton window that keeps the activity list, the per-activity details and the gift
 * configuration, and builds the outgoing request messages for them. RequestActivityList clears
 * both lists, and FreshActivityList then fills them: regular activities get consecutive positions
 * 0, 1, 2 and independent ones position -1. FreshActivityDetail routes each detail message to its
 * entry, checking the regular list before the independent one. FreshGiftConfig fills the gift
 * configuration separately, and it is read back by name. The static CurrentActivityID chooses the
 * entry that CurrentActivityDetail and IsNeedRefreshAll act on.
 */
using System;
using System.Collections.Generic;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    public class CActivityManager : CSimpleDelayBindWndBase
    {
        public static enumActivity CurrentActivityID
        {
            get
            {
                return s_target_activity;
            }
            set
            {
                s_target_activity = value;
            }
        }

        /// <summary>
        /// Goes through GetInstance, so reading it creates the singleton if needed; returns null
        /// while the current id is in neither list.
        /// </summary>
        public static IActivityDetail CurrentActivityDetail
        {
            get
            {
                return GetInstance().GetActivityDetail(CurrentActivityID);
            }
        }

        public bool IsNeedRefreshAll
        {
            get { return m_IsNeedRefreshAll; }
            // Setting true makes the current activity recompute its local data at once; setting
            // false only stores the flag.
            set
            {
                m_IsNeedRefreshAll = value;
                if (m_IsNeedRefreshAll)
                {
                    IActivityDetail activity = GetActivityDetail(CurrentActivityID);
                    if (activity != null)
                    {
                        activity.FreshLocalData();
                    }
                }
            }
        }

        public static bool HasActivityBillShowOver
        {
            get { return s_has_activity_bill_show_over; }
            set { s_has_activity_bill_show_over = value; }
        }

        public static bool IsActivityListChanged { get; set; }

        private CActivityManager()
        {
            // This goes through the property setter; with false it does no lookup, so it touches
            // nothing even though the dictionaries are not created yet.
            IsNeedRefreshAll = false;
            m_is_in_update = false;
            m_is_activity_list_ready = false;
            m_activity_detail_list = new Dictionary<enumActivity, IActivityDetail>();
            m_independent_activity_list = new Dictionary<enumActivity, IActivityDetail>();
            m_gift_config = new Dictionary<string, CAwardList>();
            m_descrip.m_ifSelfClose = true;
            PushAtlasMat("ui/personal/activity/mat/Activity");
        }

        /// <summary>
        /// Created lazily on the first call; CurrentActivityDetail reaches the instance through
        /// here.
        /// </summary>
        public static CActivityManager GetInstance()
        {
            if (s_intance == null)
            {
                s_intance = new CActivityManager();
            }

            return s_intance;
        }

        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_Activity;
        }

        public IActivityDetail GetActivityDetail(enumActivity activity_id)
        {
            if (null == m_activity_detail_list)
            {
                return null;
            }
            IActivityDetail item = null;
            if (m_activity_detail_list.TryGetValue(activity_id, out item))
            {
                return item;
            }
            if (m_independent_activity_list.TryGetValue(activity_id, out item))
            {
                return item;
            }
            return null;
        }

        /// <summary>
        /// Matches pos against the index each detail was created with, not the dictionary order,
        /// using a linear scan. Positions at or above ActivityCount return null, and independent
        /// activities are never found here because they are kept in the other list.
        /// </summary>
        public IActivityDetail GetActivityDetailByIndex(int pos)
        {
            if (pos >= ActivityCount)
            {
                return null;
            }
            foreach(var item in m_activity_detail_list)
            {
                if (item.Value != null && item.Value.GetIndex() == pos)
                {
                    return item.Value;
                }
            }
            return null;
        }

        public int ActivityCount
        {
            get
            {
                return m_activity_detail_list == null ? 0 : m_activity_detail_list.Count;
            }
        }

        public void RequestActivityList()
        {
            // Stays true until a caller runs UpdateFinished; nothing else in this class clears it.
            m_is_in_update = true;
            m_is_activity_list_ready = false;
            // Both lists stay empty until FreshActivityList runs, so lookups in between return
            // null.
            m_activity_detail_list.Clear();
            m_independent_activity_list.Clear();
            CDataArray msg = new CDataArray();
            // The message holds only the value 935, with no arguments.
            msg.Push(935);
            msg.Flush();
        }

        public bool IsInUpdate()
        {
            return m_is_in_update;
        }

        public void UpdateFinished()
        {
            m_is_in_update = false;
        }

        public bool IsActivityListReady()
        {
            return m_is_activity_list_ready;
        }

        /// <summary>
        /// Expects RequestActivityList to have cleared the lists, since a repeated activity id
        /// makes Dictionary.Add throw ArgumentException. Each activity takes 17 values starting at
        /// index 2: id, target level, vip switch, ciph switch, independent flag, six start values
        /// and six end values. The second activity therefore starts at index 19.
        /// </summary>
        public void FreshActivityList(CDataArray msg)
        {
            m_is_activity_list_ready = true;
            int start_pos = 0;
            int activity_count = msg.GetInt(++start_pos, 0);
            IActivityDetail temp_detail = null;
            for(int i = 0; i < activity_count; ++i)
            {
                int activity_id = msg.GetInt(++start_pos, 0);
                int target_level = msg.GetInt(++start_pos, 0);
                int vip_switch = msg.GetInt(++start_pos, 0);
                int ciph_switch = msg.GetInt(++start_pos, 0);
                int is_independent = msg.GetInt(++start_pos, 0);

                List<int> start_date = new List<int>();
                for (int j = 0; j < 6; ++j)
                {
                    start_date.Add(msg.GetInt(++start_pos, 0));
                }

                List<int> end_date = new List<int>();
                for (int j = 0; j < 6; ++j)
                {
                    end_date.Add(msg.GetInt(++start_pos, 0));
                }

                // All 17 values are read before this filter, so a skipped entry still leaves the
                // read position aligned for the next activity.
                if (target_level == 0 || target_level == 2)			  
                {
                    continue;
                }

                // An entry is kept when target level is 3. For any other level except 0 and 2, it
                // is kept only when vip switch is 1 and ciph switch is 0. For example, target
                // level 1 with switches 1 and 0 is kept, and with 1 and 1 it is dropped.
                if (target_level == 3 || ( vip_switch == 1 && ciph_switch == 0 ))
                {
                    if (is_independent == 0)
                    {
                        // The position is the regular list's count before the add, so kept entries
                        // get 0, 1, 2 with no gaps even when Create returns null for some.
                        temp_detail = IActivityDetail.Create(activity_id, m_activity_detail_list.Count, start_date, end_date);
                        if (temp_detail == null)
                        {
                            continue;
                        }
                        m_activity_detail_list.Add(temp_detail.GetActivityId(), temp_detail);
                    }
                    else
                    {
                        temp_detail = IActivityDetail.Create(activity_id, -1, start_date, end_date);
                        if (temp_detail == null)
                        {
                            continue;
                        }
                        m_independent_activity_list.Add(temp_detail.GetActivityId(), temp_detail);
                    }
                }
            }
            // 最后添加一个空的活动
            temp_detail = IActivityDetail.Create(-1, m_activity_detail_list.Count);
            // The trailing entry is created with id -1 and the next free position, so its index is
            // the highest in the list; it is added only when Create returns an object.
            if (temp_detail != null)
            {
                m_activity_detail_list.Add(temp_detail.GetActivityId(), temp_detail);
            }

            // This class sets the flag but never clears it.
            IsActivityListChanged = true;
        }

        public void RequestIndependentActivityDetail(enumActivity activity_id)
        {
            // 如果没有该活动，就需要新建一个
            IActivityDetail activity = null;
            // When the id is missing, an entry with position -1 is created so that a later detail
            // message has somewhere to go. If Create returns null the request below is still sent,
            // and FreshActivityDetail ignores a detail message for that id.
            if (!m_independent_activity_list.TryGetValue(activity_id, out activity))
            {
                activity = IActivityDetail.Create((int)activity_id, -1);
                if (activity != null)
                {
                    m_independent_activity_list.Add(activity_id, activity);
                }
            }
            RequestActivityDetail(activity_id);
        }

        public void RequestActivityDetail(enumActivity activity_id)
        {
            CDataArray msg = new CDataArray();
            msg.Push(936);
            msg.Push((int)activity_id);
            msg.Flush();
        }

        /// <summary>
        /// Uses the same leading code 936 and id as RequestActivityDetail, followed by the gift key
        /// string.
        /// </summary>
        public void RequestActivityGiftInfo(enumActivity activityId, string giftKey)
        {
            CDataArray msg = new CDataArray();
            msg.Push(936);
            msg.Push((int)activityId);
            msg.Push(giftKey);
            msg.Flush();
        }

        /// <summary>
        /// Reads the activity id from index 1 and hands the whole message to the matching entry; an
        /// id found in neither list is ignored.
        /// </summary>
        public void FreshActivityDetail(CDataArray msg)
        {
            int activity_id = msg.GetInt(1, -1);
            IActivityDetail activity = null;
            if (m_activity_detail_list.TryGetValue((enumActivity)activity_id, out activity))
            {
                if (activity != null)
                {
                    activity.OnFreshData(msg);
                }
            }
            else if (m_independent_activity_list.TryGetValue((enumActivity)activity_id, out activity))
            {
                if (activity != null)
                {
                    activity.OnFreshData(msg);
                }
            }
        }

        /// <summary>
        /// Each AcceptAward message starts with 937 and the id. The overloads below add one extra
        /// value whose type is chosen by the compile-time type of extMsg.
        /// </summary>
        public void AcceptAward(enumActivity activityId)
        {
            CDataArray msg = new CDataArray();
            msg.Push(937);
            msg.Push((int)activityId);
            msg.Flush();
        }

        public void AcceptAward(enumActivity activityId, int extMsg)
        {
            CDataArray msg = new CDataArray();
            msg.Push(937);
            msg.Push((int)activityId);
            msg.Push(extMsg);
            msg.Flush();
        }

        public void AcceptAward(enumActivity activityId, float extMsg)
        {
            CDataArray msg = new CDataArray();
            msg.Push(937);
            msg.Push((int)activityId);
            msg.Push(extMsg);
            msg.Flush();
        }

        public void AcceptAward(enumActivity activityId, string extMsg)
        {
            CDataArray msg = new CDataArray();
            msg.Push(937);
            msg.Push((int)activityId);
            msg.Push(extMsg);
            msg.Flush();
        }

        public void AcceptAwardResult(CDataArray msg)
        {
            enumActivity activityId = (enumActivity)msg.GetInt(1, -1);
            // Details are requested again only for ids 0 to 25, excluding Activity_GiftExchange;
            // for example, id 26 or -1 triggers no request.
            if ((int)activityId > -1 && (int)activityId < 26
                && activityId != enumActivity.Activity_GiftExchange)
            {
                RequestActivityDetail(activityId);
            }
        }

        public string GetCommonDescText(enumActivity activityID)
        {
            // The key ends in the numeric id, so id 7 looks up multi_activity_desc_7. A missing or
            // empty text returns String.Empty without reading the format.
            string desc = CTextHelp.GetInstance().GetText("multi_activity_desc_" + (int)activityID);
            if (String.IsNullOrEmpty(desc))
            {
                return String.Empty;
            }
            string format = CTextHelp.GetInstance().GetText("multi_activity_desc_format");
            return String.Format(format, desc);
        }

        public string GetCommonActivityTime(List<int> startInfo, List<int> endInfo)
        {
            if (startInfo == null || endInfo == null)
            {
                return string.Empty;
            }
            string format = CTextHelp.GetInstance().GetText("multi_activity_date_format");
            // Uses only the first three of the six values in each list, so each list needs at
            // least three entries or indexing throws ArgumentOutOfRangeException.
            return String.Format(format, startInfo[0], startInfo[1], startInfo[2],
                endInfo[0], endInfo[1], endInfo[2]);
        }

        /// <summary>
        /// Index 1 holds the gift count. Each gift is a wide string name, a valid count, then an
        /// award list read by CAwardList.Diserial, which returns the last index it consumed.
        /// Example: name at 2, valid count at 3, award count at 4 with one triple at 5 to 7;
        /// Diserial returns 7 and the next name is read at 8. A repeated name makes Dictionary.Add
        /// throw.
        /// </summary>
        public void FreshGiftConfig(CDataArray msg)
        {
            m_gift_config.Clear();
            int startPos = 0;
            int giftsCount = msg.GetInt(++startPos, 0);
            for (int i = 0; i < giftsCount; ++i)
            {
                string giftName = msg.GetWideStr(++startPos, String.Empty);
                int giftValidCount = msg.GetInt(++startPos, -1);
                // The name and valid count are packed into a description array that the new list
                // holds.
                CDataArray giftDesc = new CDataArray();
                giftDesc.Push(giftName);
                giftDesc.Push(giftValidCount);
                CAwardList newList = new CAwardList(giftDesc);
                startPos = newList.Diserial(msg, ++startPos);
                m_gift_config.Add(giftName, newList);
            }
        }

        /// <summary>
        /// An empty gift message also leaves this false, so ready means at least one gift was
        /// stored.
        /// </summary>
        public bool IsGiftConfigReady()
        {
            return null != m_gift_config && m_gift_config.Count != 0;
        }

        /// <summary>
        /// Returns the flat triples from CAwardList.Serial, or null for an unknown name or a gift
        /// with no items.
        /// </summary>
        public CDataArray GetGiftList(string gift_name)
        {
            CAwardList awardList = null;
            if (m_gift_config.TryGetValue(gift_name, out awardList) && awardList != null)
            {
                return awardList.Serial();
            }
            return null;
        }

        /// <summary>
        /// Returns the list's own array, not a copy.
        /// </summary>
        public CAwardItem[] GetGiftArray(string gift_name)
        {
            CAwardList awardList = null;
            if (m_gift_config.TryGetValue(gift_name, out awardList) && awardList != null)
            {
                return awardList.GetAwardList();
            }
            return null;
        }

        bool m_is_in_update;                 // 信息是否正在更新
        bool m_is_activity_list_ready;       // 活动列表是否刷新完成
        bool m_IsNeedRefreshAll;

        Dictionary<enumActivity, IActivityDetail> m_activity_detail_list;       // 活动信息列表
        Dictionary<enumActivity, IActivityDetail> m_independent_activity_list;  // 独立的活动信息列表
        Dictionary<string, CAwardList> m_gift_config;   // 礼包配置列表
        static bool s_has_activity_bill_show_over = false;  // 单次生命周期是否会需要播放活动账单
        /// <summary>
        /// Activity_Max is the value before any activity is chosen.
        /// </summary>
        static enumActivity s_target_activity = enumActivity.Activity_Max;
        private static CActivityManager s_intance;
    }   
}
