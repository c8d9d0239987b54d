/*
 * Turns activity payloads from the server into typed objects that hold each activity's state. The
 * static factory `Create` maps an activity id to a concrete subclass and stamps it with an index
 * and optional start and end time lists. `OnFreshData` then hands a `CDataArray` to the subclass's
 * `Deserial`, which reads fields by position starting at index 2. The result becomes both the
 * ready flag and the new-update flag. Callers then read the parsed values through each subclass's
 * getters; most of these return null or default values until a parse has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZaldaDor.Logic
{   
    public abstract class IActivityDetail
    {
        /// <summary>
        /// Passes null for both time lists, so an object built this way has null `startTime` and
        /// `endTime` rather than the empty lists the field initialisers create.
        /// </summary>
        public static IActivityDetail Create(int activity_id, int index)
        {
            return Create(activity_id, index, null, null);
        }
        public static IActivityDetail Create(int activity_id, int index, List<int> timeStart, List<int> timeEnd)
        {
            IActivityDetail detail = null;
            // Each listed activity id gets its own subclass, and -1 maps to `CWaitForMore`; the
            // case order has no effect.
            switch (activity_id)
            {
                case -1: detail = new CWaitForMore(); break;
                case 1: detail = new CActivityGiftExchange(); break;
                case 2: detail = new CActivityFstRechargeAward(); break;
                case 3: detail = new CActivityNewPlayerAward(); break;
                case 4: detail = new CActivityLoginAward(); break;
                case 5: detail = new CActivityOnlineAward(); break;
                case 6: detail = new CActivityFirstWinAward(); break;
                case 7: detail = new CActivityDoubleAward(); break;
                case 8: detail = new CCardActivity(); break;
                case 9: detail = new CSignActivity(); break;
                case 10: detail = new CLevelActivity(); break;
                case 11: detail = new CValentineDayActivity(); break;
                case 12: detail = new CNewYearEveActivity(); break;
                case 13: detail = new CSignInNewActivity(); break;
                case 14: detail = new CActivityDayRechargeAward(); break;
                case 18: detail = new CActivityINGuild(); break;
                case 22: detail = new CActivityComulRechargeAward(); break;
                case 19: detail = new CActivityWinPointAward(); break;
                case 20: detail = new CActivityFashionStarAward(); break;
                case 21: detail = new CActivityComposeAward(); break;
                case 23: detail = new CActivityShoppingAward(); break;
                case 24: detail = new CActivityItemExchange(); break;
                case 25: detail = new CLevelFastActivity(); break;
                case 17: detail = new CActivityTreviDiscount(); break;
                // Any id not listed returns null, so callers must check the result before use.
                default: return null;
            }

            if (null != detail)
            {
                detail.SetIndex(index);
                // These assignments replace the empty lists made at construction, so the object
                // holds the caller's list references, or null from the short overload.
                detail.startTime = timeStart;
                detail.endTime = timeEnd;
            }

            return detail;
        }

        /// <summary>
        /// Stays -1 until `Create` calls `SetIndex`, which is private, so only the factory can give
        /// an object its index.
        /// </summary>
        private int m_index = -1;
        private bool m_isNewUpdate = false;
        private bool m_isDataReady = false;
        private List<int> m_startTime = new List<int>();
        private List<int> m_endTime = new List<int>();

        private void SetIndex(int index) { m_index = index; }
        public int GetIndex() { return m_index; }
        /// <summary>
        /// Base version does nothing, and none of the subclasses here override it.
        /// </summary>
        public virtual void FreshLocalData() { }
        /// <summary>
        /// A failed parse clears both flags. A successful one sets both, so every successful
        /// refresh marks the activity as new until `SetNewTag(false)` is called.
        /// </summary>
        public void OnFreshData(CDataArray msg) { m_isDataReady = Deserial(msg); SetNewTag(m_isDataReady); }
        /// <summary>
        /// Resets only the ready flag; the new-update flag and any parsed fields are left
        /// unchanged.
        /// </summary>
        public void ClearData() { m_isDataReady = false; }
        public void SetNewTag(bool isNewUpdate) { m_isNewUpdate = isNewUpdate; }
        public bool IsNewUpdate() { return m_isNewUpdate; }
        public bool IsDataReady() { return m_isDataReady; }
        
        abstract public string GetActivityName();
        abstract public enumActivity GetActivityId();

        public List<int> startTime
        {
            get { return m_startTime; }
            set { m_startTime = value; }
        }
        public List<int> endTime
        {
            get { return m_endTime; }
            set { m_endTime = value; }
        }

        /// <summary>
        /// Subclasses read their fields from `msg` and return whether the data is usable. Fields
        /// already assigned before a false return keep their new values.
        /// </summary>
        protected abstract bool Deserial(CDataArray msg);
    }

    public class CActivityTreviDiscount : IActivityDetail
    {
        public CActivityTreviDiscount() { }
        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_Trevi_Discount;
        }
        /// <summary>
        /// Reads nothing from the message, so every refresh marks this activity ready.
        /// </summary>
        protected override bool Deserial(CDataArray msg)
        {
            return true;
        }
        public override string GetActivityName()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// 礼品码兑换
    /// </summary>
    public class CActivityGiftExchange : IActivityDetail
    {
        public string m_giftKey;
        public int m_giftType;
        public int m_keyStatus;
        public string m_giftName;

        public CActivityGiftExchange() { }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_GiftExchange;
        }

        /// <summary>
        /// The fields are read in this order: index 2 is the key, 3 the status, 4 the type and 5
        /// the name. Each call supplies string.Empty or 0 as its default, and the method always
        /// reports success.
        /// </summary>
        protected override bool Deserial(CDataArray msg)
        {
            // 类型
            int nEvent = 1;

            // 礼品码
            m_giftKey = msg.GetWideStr(++nEvent, string.Empty);

            // 状态
            m_keyStatus = msg.GetInt(++nEvent, 0);

            // 好友礼品码或普通礼品码
            m_giftType = msg.GetInt(++nEvent, 0);

            // 活动名称
            m_giftName = msg.GetWideStr(++nEvent, string.Empty);

            return true;
        }

        public override string GetActivityName()
        {
            return "Activity_GiftCode_Award";
        }
    }

    //in guild find a single 卡牌
    public class CActivityINGuild : IActivityDetail
    {
        //reward dec
        private CAwardInfo m_awardInfo = null;
        public int m_isFinish = 0;

        public CActivityINGuild() { }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_InGuildAward;
        }

        //0:not get 1:already get
        public int GetIsFinish()
        {
            return this.m_isFinish;
        }
        
        //explain data
        protected override bool Deserial(CDataArray msg)
        {
            // Index 2 is the finish flag and index 3 the item count. Items follow as triples of
            // config id, number and validity, so a count of 2 reads indices 4 through 9.
            int nEvent = 1;
            this.m_isFinish = msg.GetInt(++nEvent, 0);
            int nCount = msg.GetInt(++nEvent, 0);
            // `m_isFinish` has already been overwritten at this point, while `m_awardInfo` keeps
            // the package from the previous successful parse.
            if (nCount <= 0)
                return false;

            // The package is created with its accepted flag set to false whatever `m_isFinish`
            // holds.
            this.m_awardInfo = new CAwardInfo(nCount, false);
            for (int i = 0; i < this.m_awardInfo.AwardCount; i++)
            {
                int configID = msg.GetInt(++nEvent, 0);
                int num = msg.GetInt(++nEvent, 0);
                int valid = msg.GetInt(++nEvent, 0);

                this.m_awardInfo.SetAwardItem(i, configID, num, valid);
            }

            return true;
        }

        public override string GetActivityName()
        {
            return "Activity_IN_Guild";
        }

        public CAwardInfo AwardPackage
        {
            get { return this.m_awardInfo; }
        }
    }

    //new user gift data class
    public class CActivityNewPlayerAward : IActivityDetail
    {
        //reward dec
        private CAwardInfo m_awardInfo = null;

        public CActivityNewPlayerAward() { }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_NewPlayerAward;
        }

        //explain data
        protected override bool Deserial(CDataArray msg)
        {
            int nEvent = 1;
            // Only a state of exactly 1 marks the package as accepted, so 0, 2 or a missing value
            // all count as not accepted.
            int accepte_state = msg.GetInt(++nEvent, 0);
            int nCount = msg.GetInt(++nEvent, 0);
            // On a non-positive count the previous package is kept and the parse reports failure.
            if (nCount <= 0) return false;

            this.m_awardInfo = new CAwardInfo(nCount, accepte_state == 1);
            for (int i = 0; i < this.m_awardInfo.AwardCount; i++)
            {
                int configID = msg.GetInt(++nEvent, 0);
                int num = msg.GetInt(++nEvent, 0);
                int valid = msg.GetInt(++nEvent, 0);

                this.m_awardInfo.SetAwardItem(i, configID, num, valid);
            }

            return true;
        }

        public override string GetActivityName()
        {
            return "Activity_New_Player_Award";
        }

        public CAwardInfo AwardPackage
        {
            get { return this.m_awardInfo; }
        }
    }

    //first recharge gift data class
    public class CActivityFstRechargeAward : IActivityDetail
    {
        private int m_recharge = 0;
        private int m_state = -1;
        private long m_left_time = 0;
        private long m_leftSecond = 0;
        private int m_IsHourRecharge = 0;

        //reward dec
        private CAwardInfo m_wardInfo = null;
        /// <summary>
        /// Fixes how many award ids `Deserial` reads, and so where `m_IsHourRecharge` sits in the
        /// message.
        /// </summary>
        public static readonly int AWARD_CNT = 3;

        public CActivityFstRechargeAward() { }

        public CAwardItem GetAwardByIndex(int index)
        {
            // Returns null until the first parse has built the package.
            if (m_wardInfo == null)
                return null;
            return m_wardInfo.GetAwardItem(index);
        }

        // 充值值
        public int GetRecharge()
        {
            return m_recharge;
        }

        // 状态
        public int GetState()
        {
            return m_state;
        }

        // 剩余时间(s)
        public long GetRemainSecond()
        {
            return m_leftSecond;
        }

        // 剩余时间(ms)
        public long GetRemainTime()
        {
            return m_left_time;
        }

        public int GetHourRechargeState()
        {
            return m_IsHourRecharge;
        }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_FstRechargeAward;
        }

        //explain data
        protected override bool Deserial(CDataArray msg)
        {
            // The layout is recharge at 2, state at 3, remaining milliseconds at 4 and remaining
            // seconds at 5. Three award ids follow at 6 to 8, then the hourly-recharge flag at 9.
            int nEvent = 1;
            this.m_recharge = msg.GetInt(++nEvent, 0);
            this.m_state = msg.GetInt(++nEvent, 0);
            this.m_left_time = msg.GetLong(++nEvent, 0);
            this.m_leftSecond = msg.GetLong(++nEvent, 0);
            //新建礼包
            this.m_wardInfo = new CAwardInfo(AWARD_CNT, (this.m_state > 0));
            for (int i = 0, cnt = AWARD_CNT; i < cnt; i++)
            {
                // Only the config id comes from the message; every item is stored with number 1
                // and validity 999.
                this.m_wardInfo.SetAwardItem(i, msg.GetInt(++nEvent, 0), 1, 999);
            }

            this.m_IsHourRecharge = msg.GetInt(++nEvent, 0);

            // Negative remaining times are clamped to zero after reading, so the getters never
            // return a negative value.
            if (m_left_time < 0)
            {
                m_left_time = 0;
            }

            if (m_leftSecond < 0)
            {
                m_leftSecond = 0;
            }

            return true;
        }

        public override string GetActivityName()
        {
            return "Activity_Fst_Recharge_Award";
        }
    }

    //compel recharge award
    public class CActivityComulRechargeAward : IActivityDetail
    {
        private float m_rmb = 0;
        private List<ComulInfo> m_detail_array = null;

        public CActivityComulRechargeAward() { }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_ComulRecharge;
        }

        //explain data
        protected override bool Deserial(CDataArray msg)
        {
            int nEvent = 1;
            // Index 2 is the total amount and index 3 the tier count. Each tier then takes three
            // slots: threshold, state and a '|'-separated item string.
            this.m_rmb = msg.GetFloat(++nEvent, 0);
            int count = msg.GetInt(++nEvent, 0);
            //创建礼包
            m_detail_array = new List<ComulInfo>();
            for (int i = 0; i < count; i++)
            {
                ComulInfo v_info = new ComulInfo();
                //解析数据
                float rmb = msg.GetFloat(++nEvent, 0);
                int state = msg.GetInt(++nEvent, 0);
                string str = msg.GetWideStr(++nEvent, string.Empty);

                //解析奖励物品
                List<string> v_items = new List<string>();
                // Empty pieces are dropped, so "a||b|" yields the two items "a" and "b".
                string[] itemList = str.Split(new char[] { '|' });
                for (int j = 0; j < itemList.Length; j++)
                {
                    if (itemList[j] != string.Empty)
                        v_items.Add(itemList[j]);
                }

                //把当前解析出来的数据赋值写新的结构进行挂载
                v_info.cond = rmb;
                v_info.state = state;
                v_info.items = v_items;

                m_detail_array.Add(v_info);
            }

            return true;
        }

        public override string GetActivityName()
        {
            return "Activity_Comul_Recharge_Award";
        }

        public float Rmb
        {
            get
            {
                return this.m_rmb;
            }
        }

        public List<ComulInfo> Detail
        {
            get
            {
                return this.m_detail_array;
            }
        }
    }

    /// <summary>
    /// daily compel
    /// </summary>
    public class CActivityDayRechargeAward : IActivityDetail
    {
        private int m_accepte_state = 0;
        private CAwardItem[] m_award_array = null;

        public CActivityDayRechargeAward() { }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_DayRecharge;
        }

        protected override bool Deserial(CDataArray msg)
        {
            // Index 2 is the accepted state and index 3 the item count, followed by triples of
            // table id, number and validity. A count of 0 gives an empty array, not null.
            int nEvent = 1;
            this.m_accepte_state = msg.GetInt(++nEvent, 0);
            int count = msg.GetInt(++nEvent, 0);

            this.m_award_array = new CAwardItem[count];
            int goods_tableid, num, valid;
            for (int i = 0; i < count; i++)
            {
                goods_tableid = msg.GetInt(++nEvent, 0);
                num = msg.GetInt(++nEvent, 0);
                valid = msg.GetInt(++nEvent, 0);
                m_award_array[i] = new CAwardItem(goods_tableid, num, valid);
            }

            return true;
        }

        public override string GetActivityName()
        {
            return "Activity_Day_Recharge_Award";
        }

        /// <summary>
        /// 领取状态
        /// </summary>
        public int State
        {
            get { return m_accepte_state; }
        }

        /// <summary>
        /// 奖励物品信息
        /// </summary>
        public CAwardItem[] AwardArray
        {
            get
            {
                return this.m_award_array;
            }
        }
    }

    public class CActivityLoginAward : IActivityDetail
    {
        private CAwardInfo[] m_awardArr = null;
        private int m_loginDays = 0;
        private int[] m_acceptState = null;

        public CActivityLoginAward() { }

        public int LoginDays
        {
            get { return m_loginDays; }
        }

        public int[] AcceptedState
        {
            get { return m_acceptState; }
        }

        public CAwardInfo[] LoginAward
        {
            get { return m_awardArr; }
        }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_LoginAward;
        }

        //explain data
        protected override bool Deserial(CDataArray msg)
        {
            // Index 2 is the login day count and index 3 the state count N, followed by N state
            // values. Next comes the package count M, then for each package an item count and that
            // many triples. With N=2, states sit at 4 and 5 and M at 6.
            int nEvent = 1;
            this.m_loginDays = msg.GetInt(++nEvent, 0);

            //get accepted state array
            int nCount = msg.GetInt(++nEvent, 0);
            // Either count being non-positive returns false. Any fields filled before that point
            // keep their new values.
            if (nCount <= 0)
                return false;
            this.m_acceptState = new int[nCount];
            for (int i = 0; i < nCount; i++)
            {
                this.m_acceptState[i] = msg.GetInt(++nEvent, 0);
            }

            //获取数组个数
            nCount = msg.GetInt(++nEvent, 0);
            if (nCount <= 0)
                return false;
            //创建礼包
            this.m_awardArr = new CAwardInfo[nCount];
            for (int i = 0; i < nCount; i++)
            {
                // Package i takes its accepted flag from state i, so the package count must not
                // exceed the state count read above.
                this.m_awardArr[i] = new CAwardInfo(msg.GetInt(++nEvent, 0), this.m_acceptState[i] == 1);
                for (int j = 0; j < this.m_awardArr[i].AwardCount; j++)
                {
                    int configID = msg.GetInt(++nEvent, 0);
                    int num = msg.GetInt(++nEvent, 0);
                    int valid = msg.GetInt(++nEvent, 0);
                    this.m_awardArr[i].SetAwardItem(j, configID, num, valid);
                }
            }

            return true;
        }

        public override string GetActivityName()
        {
            return "Activity_Login_Award";
        }
    }

    public class CActivityOnlineAward : IActivityDetail
    {
        private long m_onlineTime = 0;
        private CAwardInfo[] m_awardArr = null;
        private int[] m_conditon = null;
        private int[] m_accepteState = null;

        public CActivityOnlineAward() { }

        public int[] AcceptedState
        {
            get { return m_accepteState; }
        }

        public int[] AcceptCondtion
        {
            get { return m_conditon; }
        }

        public long OnlineTime
        {
            get { return m_onlineTime; }
        }

        public CAwardInfo[] AwardArr
        {
            get { return m_awardArr; }
        }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_OnlineAward;
        }

        //explain data
        protected override bool Deserial(CDataArray msg)
        {
            // The first list interleaves pairs of condition and accepted state, so with a count of
            // 2 they occupy indices 4 to 7. The package section after it has the same layout as
            // the login award.
            int nEvent = 1;
            this.m_onlineTime = msg.GetInt(++nEvent, 0);

            //获取条件及领取状态数组
            int nCount = msg.GetInt(++nEvent, 0);
            if (nCount <= 0)
                return false;
            this.m_conditon = new int[nCount];
            this.m_accepteState = new int[nCount];
            for (int i = 0; i < nCount; i++)
            {
                this.m_conditon[i] = msg.GetInt(++nEvent, 0);
                this.m_accepteState[i] = msg.GetInt(++nEvent, 0);
            }

            //获取数组个数
            nCount = msg.GetInt(++nEvent, 0);
            if (nCount <= 0)
                return false;
            //创建礼包
            this.m_awardArr = new CAwardInfo[nCount];
            for (int i = 0; i < nCount; i++)
            {
                // Package i reads its accepted flag from `m_accepteState[i]`, so the package count
                // must not exceed the pair count.
                this.m_awardArr[i] = new CAwardInfo(msg.GetInt(++nEvent, 0), this.m_accepteState[i] == 1);
                for (int j = 0; j < this.m_awardArr[i].AwardCount; j++)
                {
                    int configID = msg.GetInt(++nEvent, 0);
                    int num = msg.GetInt(++nEvent, 0);
                    int valid = msg.GetInt(++nEvent, 0);
                    this.m_awardArr[i].SetAwardItem(j, configID, num, valid);
                }
            }

            return true;
        }

        public override string GetActivityName()
        {
            return "Activity_Online_Award";
        }
    }

    public class CActivityFirstWinAward : IActivityDetail
    {
        private int m_awardState = 0;   //奖励状态
        private int m_goodsId = 0;      //物品编号
        private int m_num = 0;          //领取数量
        private int m_valid = 0;        //有效期

        public CActivityFirstWinAward() { }

        public int AwardState
        {
            get { return m_awardState; }
        }

        public int AwardNum
        {
            get { return m_num; }
        }

        public int AwardGoodsId
        {
            get { return m_goodsId; }
        }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_FstWinAward;
        }

        //explain data
        protected override bool Deserial(CDataArray msg)
        {
            // Index 2 holds the award state. The single item's goods id, number and validity are
            // read from indices 4 to 6.
            int nEvent = 1;
            this.m_awardState = msg.GetInt(++nEvent, 0);
            int nCount = msg.GetInt(++nEvent, 0);
            this.m_goodsId = msg.GetInt(++nEvent, 0);
            this.m_num = msg.GetInt(++nEvent, 0);
            this.m_valid = msg.GetInt(++nEvent, 0);
            return true;
        }

        public override string GetActivityName()
        {
            return "Activity_FirstWin_Award";
        }
    }

    public class CNewYearEveActivity : IActivityDetail
    {
        private bool m_award_has_accepted = false;

        public CNewYearEveActivity() { }

        public bool HasAccepted
        {
            get { return m_award_has_accepted; }
        }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_New_Year_Eve;
        }

        public override string GetActivityName()
        {
            return "Activity_New_Year_Eve";
        }

        protected override bool Deserial(CDataArray msg)
        {
            int nEvent = 1;
            // Only a value of exactly 1 marks the award as taken; a missing value falls back to 0
            // and reads as not taken.
            this.m_award_has_accepted = msg.GetInt(++nEvent, 0) == 1;
            return true;
        }
    }

    public class CValentineDayActivity : IActivityDetail
    {
        private bool m_award_has_accepted = false;

        public CValentineDayActivity() { }

        public bool HasAccepted
        {
            get { return m_award_has_accepted; }
        }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_Valentine_Day;
        }

        public override string GetActivityName()
        {
            return "Activity_Valentine_Day";
        }

        protected override bool Deserial(CDataArray msg)
        {
            int nEvent = 1;
            // Only a value of exactly 1 marks the award as taken; any other value reads as not
            // taken.
            this.m_award_has_accepted = msg.GetInt(++nEvent, 0) == 1;
            return true;
        }
    }

    public class CActivityDoubleAward : IActivityDetail
    {
        public class ValidTimeSection
        {
            public string _begin_time;
            public string _end_time;

            public ValidTimeSection()
            {
                _begin_time = string.Empty;
                _end_time = string.Empty;
            }
        }

        public class DoubleAwardInfo
        {
            public int _activity_type;
            public int _activity_state;
            public int _remain_time;
            public List<ValidTimeSection> _valid_time;

            public DoubleAwardInfo()
            {
                _activity_type = 0;
                _activity_state = 0;
                _remain_time = 0;
                _valid_time = new List<ValidTimeSection>();
            }
        }

        private int[] _which_days = null;
        private Dictionary<int, DoubleAwardInfo> _awards_info = null;

        /// <summary>
        /// Starts with seven zero entries, one per day slot, so `GetAwardValidDay` never returns
        /// null.
        /// </summary>
        public CActivityDoubleAward()
        {
            _which_days = new int[7];
            for (int i = 0; i < 7; ++i)
            {
                _which_days[i] = 0;
            }

            _awards_info = new Dictionary<int, DoubleAwardInfo>();
        }

        public int[] GetAwardValidDay()
        {
            return _which_days;
        }

        public Dictionary<int, DoubleAwardInfo> GetAwardInfo()
        {
            return _awards_info;
        }

        public override enumActivity GetActivityId()
        {
            return enumActivity.Activity_DoubleAward;
        }

        protected override bool Deserial(CDataArray msg)
        {
            int nEvent = 1;
            // Index 2 is read but not stored. Indices 3 to 9 fill the seven day slots and index 10
            // holds the entry count.
            int activity_type = msg.GetInt(++nEvent, -1);
            for (int i = 0; i < 7; ++i)
            {
                _which_days[i] = msg.GetInt(++nEvent, 0);
            }

            int count = msg.GetInt(++nEvent, 0);
            // Returning here leaves `_awards_info` unchanged, because the dictionary is never
            // cleared between parses.
            if (0 == count) return true;

            for (int i = 0; i < count; ++i)
            {
                DoubleAwardInfo v_award_info = new DoubleAwardInfo();
                v_award_info._activity_type = msg.GetInt(++nEvent, 0);
                // With one entry holding one time section, the type is at 11, the section count at
                // 12, the begin and end times at 13 and 14, the state at 15 and the remaining time
                // at 16.
                int count_2 = msg.GetInt(++nEvent, 0);
                for (int j = 0; j < count_2; ++j)
                {
                    ValidTimeSection v_time_section = new ValidTimeSection();
                    // "???" is passed as the default for a missing time string, unlike the empty
                    // defaults used elsewhere.
                    v_time_section._begin_time = msg.GetWideStr(++nEvent, "???");
                    v_time_section._end_time = msg.GetWideStr(++nEvent, "???");
                    v_award_info._valid_time.Add(v_time_section);
                }

                v_award_info._activity_state = msg.GetInt(++nEvent, 0);
                v_award_info._remain_time = msg.GetInt(++nEvent, 0);

                // Entries are keyed by activity type, so a repeated type replaces the earlier
                // entry and types absent from this message keep their old data.
                _awards_info[v_award_info._activity_type] = v_award_info;
            }

            return true;
        }

        public override string GetActivityName()
        {
            return "Activity_Double_Award";
        }
    }
}
