/*
 * Daily sign activity: Deserial reads whether signing is open today, how many days are signed and
 * the list of daily award items, which the properties and GetSignAward expose.
 */
using System;

namespace ZaldaDor.Logic
{
    public class CSignActivity : IActivityDetail
    {
        private CAwardItem[] m_sign_award_info;
        private int m_has_signed_count;
        private bool m_can_sign_today;

        public CSignActivity()
            : base()
        {
            m_sign_award_info = null;
            m_has_signed_count = 0;
            m_can_sign_today = false;
        }

        public bool EnableSign
        {
            get
            {
                return m_can_sign_today;
            }
        }

        public int HasSignedDays
        {
            get
            {
                return m_has_signed_count;
            }
        }

        public CAwardItem GetSignAward(int index)
        {
            if (m_sign_award_info == null || index < 0 || index >= m_sign_award_info.Length)
            {
                return null;
            }
            return m_sign_award_info[index];
        }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_SignAward;
        }

        protected override bool Deserial(CDataArray msg)
        {
            // Index 1 is the activity id slot, 2 the sign flag, 3 the signed-day count and 4 the
            // award count. The award triples follow from 5.
            int start_pos = 1;
            int can_sign_flag = msg.GetInt(++start_pos, 0);
            // The flag is inverted: 0 means signing is allowed today, and any other value means it
            // is not.
            m_can_sign_today = can_sign_flag == 0 ? true : false;
            m_has_signed_count = msg.GetInt(++start_pos, 0);
            int count = msg.GetInt(++start_pos, 0);
            m_sign_award_info = new CAwardItem[count];
            for (int i = 0; i < count; ++i)
            {
                m_sign_award_info[i] = new CAwardItem(msg.GetInt(++start_pos, 0),
                    msg.GetInt(++start_pos, 0), msg.GetInt(++start_pos, 0));
            }
            return true;
        }

        public override string GetActivityName()
        {
            return String.Empty;
        }
    }
}
