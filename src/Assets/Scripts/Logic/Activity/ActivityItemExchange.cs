/*
 * Exchange activity whose current value is the local amount of a fragment item, not a number from
 * the message. Deserial reads its own layout, FreshLocalData reads the amount again from
 * CPropManager, and accepting requires confirmation.
 */
namespace ZaldaDor.Logic
{
    public class CActivityItemExchange : CActivityAwardTemplete
    {
        private int m_FragmentID;

        public CActivityItemExchange()
        {
            FragmentID = -1;
            NeedAcceptConfirm = true;
        }

        public int FragmentID
        {
            get
            {
                return m_FragmentID;
            }
            set
            {
                m_FragmentID = value;
            }
        }

        public override void FreshLocalData()
        {
            CurrentValue = CPropManager.GetInstance().GetPropAmount(FragmentID);
        }

        public override string GetActivityName()
        {
            return "Activity_Item_Exchange";
        }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_ItemExchange;
        }

        /// <summary>
        /// After the id comes the entry count, then five values per entry: a slot that only entry 0
        /// reads as the fragment id, the condition, and one award triple. Example with two entries:
        /// fragment at 3, condition 4, award 5 to 7, slot 8 skipped, condition 9, award 10 to 12.
        /// No accept states are stored, so GetAcceptStateByIndex returns -1 and
        /// SetAcceptStateByIndex returns false.
        /// </summary>
        protected override bool Deserial(ZaldaDor.CDataArray msg)
        {
            if (null == msg)
            {
                return false;
            }
            int start_pos = 0;
            m_ActivityID = (enumActivity)msg.GetInt(++start_pos, -1);
            int info_count = msg.GetInt(++start_pos, -1);
            for (int i = 0; i < info_count; ++i)
            {
                if (i == 0)
                {
                    FragmentID = msg.GetInt(++start_pos, -1);
                    CurrentValue = CPropManager.GetInstance().GetPropAmount(FragmentID);
                }
                else
                {
                    ++start_pos;
                }
                m_ConditionInfo[i] = msg.GetInt(++start_pos, -1);

                CAwardInfo award_info = new CAwardInfo(1, false);
                award_info.SetAwardItem(0, msg.GetInt(++start_pos, 0),
                        msg.GetInt(++start_pos, 0), msg.GetInt(++start_pos, 0));

                // 其它信息都不需要
                m_AwardInfo[i] = award_info;
            }
            return true;
        }
    }
}
