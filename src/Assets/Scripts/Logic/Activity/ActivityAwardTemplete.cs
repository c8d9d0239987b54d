/*
 * Stores a current value, a list of conditions each paired with an accept state, and an award
 * bundle per position, all filled by Deserial from one detail message. The three dictionaries
 * share the keys 0, 1, 2 and so on, and the index getters return -1 or null for a position that
 * was never filled. The compose, fashion star, shopping and win point subclasses reuse this
 * parsing and only fix their id and name, while the item exchange subclass parses its own layout.
 */
using System;
using System.Collections.Generic;

namespace ZaldaDor.Logic
{
    public class CActivityAwardTemplete : IActivityDetail
    {
        protected enumActivity m_ActivityID;
        protected int m_CurrentValue;
        protected Dictionary<int, int> m_ConditionInfo; // 条件列表
        protected Dictionary<int, int> m_AcceptState;   // 条件对应的领取状态 
        protected Dictionary<int, CAwardInfo> m_AwardInfo; // 领取条件奖励物品列表

        public CActivityAwardTemplete()
            : base()
        {
            m_CurrentValue = -1;
            m_ActivityID = enumActivity.Activity_Max;
            m_ConditionInfo = new Dictionary<int, int>();
            m_AcceptState = new Dictionary<int, int>();
            m_AwardInfo = new Dictionary<int, CAwardInfo>();
            NeedAcceptConfirm = false;
        }

        public bool NeedAcceptConfirm { get; set; }

        public int CurrentValue
        {
            get
            {
                return m_CurrentValue;
            }
            set
            {
                m_CurrentValue = value;
            }
        }

        public int AwardCount
        {
            get
            {
                return m_AwardInfo.Count;
            }
        }

        public int GetConditionByIndex(int index)
        {
            return m_ConditionInfo.ContainsKey(index) ? m_ConditionInfo[index] : -1;
        }

        public int GetAcceptStateByIndex(int index)
        {
            return m_AcceptState.ContainsKey(index) ? m_AcceptState[index] : -1;
        }

        /// <summary>
        /// Only the numeric state map changes; the CAwardInfo built during Deserial keeps its own
        /// accepted flag, so GetAwardInfoByIndex still reports the value from the message.
        /// </summary>
        public bool SetAcceptStateByIndex(int index, bool isAccepted)
        {
            if (!m_AcceptState.ContainsKey(index))
            {
                return false;
            }
            m_AcceptState[index] = isAccepted ? 1 : 0;
            return true;
        }

        public CAwardInfo GetAwardInfoByIndex(int index)
        {
            return m_AwardInfo.ContainsKey(index) ? m_AwardInfo[index] : null;
        }

        public override enumActivity GetActivityId()
        {
            return m_ActivityID;
        }

        public override string GetActivityName()
        {
            return String.Empty;
        }

        protected override bool Deserial(CDataArray msg)
        {
            if (null == msg)
            {
                return false;
            }
            // Reads from index 1 onward: id, current value, condition count, condition and state
            // pairs, award count, then per award an item count and its triples. Example: [_, 5,
            // 30, 1, 10, 1, 1, 1, 100, 3, 0] gives id 5, value 30, condition 10 with state 1, and
            // one accepted award holding the item (100, 3, 0).
            int start_pos = 0;
            m_ActivityID = (enumActivity)msg.GetInt(++start_pos, -1);
            m_CurrentValue = msg.GetInt(++start_pos, 0);
            int info_count = msg.GetInt(++start_pos, 0);
            for (int i = 0; i < info_count; ++i)
            {
                int condition = msg.GetInt(++start_pos, 0);
                int accept_state = msg.GetInt(++start_pos, 0);
                m_ConditionInfo[i] = condition;
                m_AcceptState[i] = accept_state;
            }
            int award_count = msg.GetInt(++start_pos, 0);
            for (int i = 0; i < award_count; ++i)
            {
                int item_count = msg.GetInt(++start_pos, 0);
                // Award i takes its accepted flag from condition i, so the award count must not
                // exceed the condition count or the lookup throws KeyNotFoundException.
                CAwardInfo award_info = new CAwardInfo(item_count, m_AcceptState[i] == 1);
                for (int j = 0; j < item_count; ++j)
                {
                    // C# evaluates arguments left to right, so the reads take config id, amount
                    // and valid in that order.
                    award_info.SetAwardItem(j, msg.GetInt(++start_pos, 0),
                        msg.GetInt(++start_pos, 0), msg.GetInt(++start_pos, 0));
                }
                m_AwardInfo[i] = award_info;
            }
            return true;
        }
    }
}
