/*
 * Card purchase activity: Deserial reads the remaining days, the purchase state and a single award
 * item from the detail message, and the get methods return them.
 */
namespace ZaldaDor.Logic
{
    public class CCardActivity : IActivityDetail
    {
        // 活动剩余天数
        private int m_leftDay = -1;
        // 状态 0 未买卡，1, 购买成功但未领取，2 购买成功并领取
        private int m_state = 0;
        private int m_count;
        private int m_goodsId;
        private int m_valid;

        public CCardActivity()
            : base()
        {
        }

        public int getLeftDayNum()
        {
            return m_leftDay;
        }
        public int getState()
        {
            return m_state;
        }

        public int getAwardGoodsId()
        {
            return m_goodsId;
        }

        public int getAwardCount()
        {
            return m_count;
        }

        public int getAwardValid()
        {
            return m_valid; 
        }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_CardAward;
        }

        /// <summary>
        /// Reading starts after index 1, which CActivityManager.FreshActivityDetail reads as the
        /// activity id. The layout is days left at 2, state at 3 and goods count at 4, then one
        /// goods id, amount and valid at 5 to 7. Only that one goods entry is read, whatever the
        /// count says.
        /// </summary>
        protected override bool Deserial(CDataArray msg)
        {
            int start_pos = 1;
            m_leftDay = msg.GetInt(++start_pos, 0);
            m_state = msg.GetInt(++start_pos, 0);
            int goods_id_count = msg.GetInt(++start_pos, 0);
            m_goodsId = msg.GetInt(++start_pos, 0);
            m_count = msg.GetInt(++start_pos, 0);
            m_valid = msg.GetInt(++start_pos, 0);
            return true;
        }

        public override string GetActivityName()
        {
            return "Activity_Card_Award";
        }
    }

}
