/*
 * CAwardItem holds one config id, amount and valid triple. CAwardList reads a counted run of
 * triples from a message and can write them back as a flat list. CAwardInfo is a fixed-size set of
 * items with an accepted flag that is set once, at construction.
 */
namespace ZaldaDor.Logic
{
    public class CAwardItem
    {
        private int m_configId;
        private int m_amount;
        private int m_valid;

        public CAwardItem()
        {
            Init(-1, 0, 0);
        }

        public CAwardItem(int configId, int amount, int valid)
        {
            Init(configId, amount, valid);
        }

        /// <summary>
        /// Reads three consecutive values and leaves start_pos on the first unread slot, so a
        /// caller can read several items in a row.
        /// </summary>
        public CAwardItem(CDataArray award_data, ref int start_pos)
        {
            m_configId = award_data.GetInt(start_pos++, -1);
            m_amount = award_data.GetInt(start_pos++, -1);
            m_valid = award_data.GetInt(start_pos++, -1);
        }

        private void Init(int configId, int amount, int valid)
        {
            m_configId = configId;
            m_amount = amount;
            m_valid = valid;
        }

        public int ConfigId
        {
            get
            {
                return m_configId;
            }
        }

        public int Amount
        {
            get
            {
                return m_amount;
            }
        }

        public int Valid
        {
            get
            {
                return m_valid;
            }
        }
    }

    public class CAwardList
    {
        private CDataArray m_award_list_desc;
        private CAwardItem[] m_award_array;

        public CAwardList(CDataArray list_desc)
        {
            m_award_list_desc = list_desc;
            m_award_array = null;
        }

        /// <summary>
        /// Reads the count at start_pos, then that many triples, and returns the index of the last
        /// slot consumed, so the caller continues with ++. Example: start_pos 5 with count 2 reads
        /// the count at 5 and items at 6 to 8 and 9 to 11, and returns 11; a count of 0 returns 5.
        /// </summary>
        public int Diserial(CDataArray award_data, int start_pos)
        {
            int awardCount = award_data.GetInt(start_pos++, 0);
            m_award_array = new CAwardItem[awardCount];
            for (int i = 0; i < awardCount; ++i)
            {
                m_award_array[i] = new CAwardItem(award_data, ref start_pos);
            }
            return start_pos - 1;
        }

        /// <summary>
        /// The output has no count prefix, only config id, amount and valid for each non-null item.
        /// It returns null instead of an empty array when there are no items, which includes before
        /// Diserial has run.
        /// </summary>
        public CDataArray Serial()
        {
            if (Count == 0)
            {
                return null;
            }
            CDataArray msg = new CDataArray();
            for (int i = 0; i < Count; ++i)
            {
                if (m_award_array[i] != null)
                {
                    msg.Push(m_award_array[i].ConfigId);
                    msg.Push(m_award_array[i].Amount);
                    msg.Push(m_award_array[i].Valid);
                }
            }
            return msg;
        }

        public int Count
        {
            get
            {
                return m_award_array == null ? 0 : m_award_array.Length;
            }
        }

        public CAwardItem GetAwardItem(int index)
        {
            if (m_award_array == null || index < 0 || index >= m_award_array.Length)
            {
                return null;
            }
            return m_award_array[index];
        }

        /// <summary>
        /// Returns the stored array itself, not a copy, so the caller's changes show through; it is
        /// null before Diserial.
        /// </summary>
        public CAwardItem[] GetAwardList()
        {
            return m_award_array;
        }
    }

    public class CAwardInfo
    {
        /// <summary>
        /// Every slot stays null until SetAwardItem fills it. SetAwardItem ignores an index at or
        /// beyond item_count, and GetAwardItem returns null for one.
        /// </summary>
        public CAwardInfo(int item_count, bool is_accepted)
        {
            m_award_array = new CAwardItem[item_count]; ;
            m_is_accepted = is_accepted;
        }

        public int AwardCount
        {
            get
            {
                return m_award_array == null ? 0 : m_award_array.Length;
            }
        }

        public bool IsAccepted
        {
            get
            {
                return m_is_accepted;
            }
        }

        public CAwardItem GetAwardItem(int index)
        {
            return m_award_array == null || index >= m_award_array.Length ? null : m_award_array[index];
        }

        public void SetAwardItem(int index, int configId, int amount, int valid)
        {
            if (m_award_array != null && index < m_award_array.Length)
            {
                m_award_array[index] = new CAwardItem(configId, amount, valid);
            }
        }

        CAwardItem[] m_award_array;
        bool m_is_accepted;
    }
}
