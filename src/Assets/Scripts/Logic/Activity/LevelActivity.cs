/*
 * Level reward activity: the detail message holds a list of level entries, each with its level,
 * accepted and acceptable flags and a set of award items. Deserial creates one LevelAward per
 * entry and lets each read its own part of the message, continuing from the index each one
 * returns.
 */
namespace ZaldaDor.Logic
{
    public class CLevelActivity : IActivityDetail
    {
        public class LevelAward
        {
            // 是否已领取奖励
            public bool m_is_accepted;
            // 是否可以领取奖励
            public bool m_is_enable_accept;
            // 等级
            public int m_level;
            // 奖励列表
            public CAwardItem[] m_award_array;

            public LevelAward()
            {
                m_is_accepted = false;
                m_is_enable_accept = false;
                m_level = -1;
                m_award_array = null;
            }

            /// <summary>
            /// Reads, from start_pos: level, accepted flag, acceptable flag, item count, then that
            /// many triples, and returns the last index consumed. A flag is true only for the exact
            /// value 1. Returns -1 for null data or a negative start. It also returns -1 on any
            /// exception, for example when a negative item count makes the array allocation throw,
            /// after resetting every field to the constructor's values.
            /// </summary>
            public int Serial(CDataArray data, int start_pos)
            {
                if (null == data || start_pos < 0)
                {
                    return -1;
                }
                try
                {
                    m_level = data.GetInt(start_pos++, -1);
                    m_is_accepted = data.GetInt(start_pos++, 0) == 1;
                    m_is_enable_accept = data.GetInt(start_pos++, 0) == 1;
                    int award_count = data.GetInt(start_pos++, 0);
                    m_award_array = new CAwardItem[award_count];
                    for (int i = 0; i < award_count; ++i)
                    {
                        m_award_array[i] = new CAwardItem(data.GetInt(start_pos++, 0),
                            data.GetInt(start_pos++, 0), data.GetInt(start_pos++, 0));
                    }
                    return start_pos - 1;
                }
                catch
                {
                    m_is_accepted = false;
                    m_is_enable_accept = false;
                    m_level = -1;
                    m_award_array = null;
                    return -1;
                }
            }
        }

        private LevelAward[] m_award_array;

        public CLevelActivity()
            : base()
        {
            m_award_array = null;
        }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_LevelAward;
        }

        protected override bool Deserial(CDataArray msg)
        {
            // Index 1 is left for the activity id; the entry count is at 2 and the first entry
            // starts at 3. Example: an entry with one item uses 3 to 9 (level, two flags, count 1,
            // triple), Serial returns 9, and the next entry starts at 10.
            int start_pos = 1;
            int count = msg.GetInt(++start_pos, 0);
            m_award_array = new LevelAward[count];
            for (int i = 0; i < count; ++i)
            {
                m_award_array[i] = new LevelAward();
                start_pos = m_award_array[i].Serial(msg, ++start_pos);
            }
            return true;
        }

        public override string GetActivityName()
        {
            return "Activity_Level_Award";
        }

        public LevelAward GetLevelAwardByIndex(int index)
        {
            if (m_award_array == null || index < 0 || index >= m_award_array.Length)
            {
                return null;
            }
            return m_award_array[index];
        }

        public int AwardCount
        {
            get
            {
                return m_award_array == null ? 0 : m_award_array.Length;
            }
        }
    }
}
