/*
 * Monthly sign-in activity: Deserial reads today's sign state, the number of days signed, the
 * make-up state, the month and a table of per-day rewards. Each DayData reads its own nine-value
 * part of the message and returns the last index used. Deserial adds one to that index to reach
 * the next day. Before any message arrives, the month reads as 1 and the table is empty.
 */
namespace ZaldaDor.Logic
{
    public class CSignInNewActivity : IActivityDetail
    {
        public class DayData
        {
            public int nDayIndex;
            public int nVipLevel;
            public int nDouble;
            public int nNormal;
            public int nItemID;
            public int nNum;
            public int nValid;
            public int nFashion;

            public DayData()
            {
                nDayIndex = -1;
                nVipLevel = 0;
                nDouble = 0;
                nNormal = 0;
                nItemID = 0;
                nNum = 0;
                nValid = 0;
                nFashion = 0;
            }

            /// <summary>
            /// Reads nine values: day index, vip level, double, normal, one value read only to step
            /// past it, then item id, amount, valid and fashion. Returns the index of the last
            /// value read, or -1 for null data or a negative start.
            /// </summary>
            public int Serial(CDataArray data, int start_pos)
            {
                if (null == data || start_pos < 0)
                {
                    return -1;
                }

                nDayIndex	= data.GetInt(start_pos++, -1);
				nVipLevel	= data.GetInt(start_pos++, 0);
				nDouble		= data.GetInt(start_pos++, 0);
				nNormal		= data.GetInt(start_pos++, 0);
                int num = data.GetInt(start_pos++, 0);
			    nItemID		= data.GetInt(start_pos++, 0);
				nNum		= data.GetInt(start_pos++, 0);
				nValid		= data.GetInt(start_pos++, 0);
                nFashion    = data.GetInt(start_pos++, 0);

                return start_pos - 1;
            }
        }

        private DayData[] m_dataList;   // 日期数据表
        private bool m_bIsSignIn;       // 当天是否已签到
        private int m_nSignInDay;       // 当前签到总天数
        private int m_nMonth;           // 当前的月份
        private bool m_bIsCompensate;   // 是否已补签

        public CSignInNewActivity() : base() 
        {
            m_dataList = null;
            m_bIsSignIn = false;
            m_bIsCompensate = false;
            m_nSignInDay = 0;
            m_nMonth = 1;
        }

        public bool bIsSignIn   // 当天是否已经签到
        {
            get
            {
                return m_bIsSignIn;
            }
        }

        public bool bIsCompensate   // 本期是否已补签
        {
            get
            {
                return m_bIsCompensate;
            }
        }

        public int nSignInDay       // 当月已签到总天数
        {
            get
            {
                return m_nSignInDay;
            }
        }

        public int nMonth
        {
            get
            {
                return m_nMonth;
            }
        }

        // 获取活动类型
        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_SignIn_new;
        }

        // 获取每日的数据
        public DayData GetSignInData(int index)
        {
            // Returns null for any index outside the table, including before the first Deserial.
            if (null == m_dataList || index < 0 || index >= m_dataList.Length)
            {
                return null;
            }

            return m_dataList[index];
        }

        // 获取数据数量
        public int dataCount
        {
            get
            {
                return m_dataList == null ? 0 : m_dataList.Length;
            }
        }

        // 数据解析
        protected override bool Deserial(CDataArray msg)
        {
            // Index 1 is the activity id slot. The layout is sign flag at 2, signed days at 3,
            // make-up flag at 4, month at 5 and day count at 6, with days from 7. The two flags
            // read in opposite ways: 0 at position 2 means signed in, while any non-zero value at
            // position 4 means made up. Example: with a day count of 2, the first day uses 7 to 15
            // and the second 16 to 24.
            int current = 1;
            int flag = msg.GetInt(++current, 0);
            m_bIsSignIn = (0 == flag);
            m_nSignInDay = msg.GetInt(++current, 0);
            int nFlag = msg.GetInt(++current, 0);
            m_bIsCompensate = !(0 == nFlag);
            m_nMonth = msg.GetInt(++current, 0);
            
            int count = msg.GetInt(++current, 0);
            m_dataList = new DayData[count];
            for (int i = 0; i < count; ++i)
            {
                DayData data = new DayData();
                current = data.Serial(msg, ++current);
                m_dataList[i] = data;
            }

            return true;
        }

        public override string GetActivityName()
        {
            return "CSignInNewActivity";
        }
    }
}
