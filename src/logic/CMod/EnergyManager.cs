/*
 * Holds the energy purchase settings for each VIP level and builds the requests for the config,
 * for buying and for the award. ReponseEnergyConfig fills two tables keyed by VIP level. The
 * properties combine those tables with the main role's network properties and the VIP level the
 * server reported. A static flag blocks repeated buy requests until ResetWaitingSign clears it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZaldaDor.Logic
{
    public class CEnergyManager : CSimpleDelayBindWndBase
    {
        private CEnergyManager()
        {
            m_BuyTimes              = new Dictionary<int, int>();
            m_PriceInfo             = new Dictionary<int, KeyValuePair<int, int>>();
        }

        private static CEnergyManager s_Instance;

        /// <summary>
        /// Set when a buy request is sent and cleared only by ResetWaitingSign; while it is set,
        /// RequestBuyEnergy does nothing.
        /// </summary>
        private static bool s_WaitingForServerReponse = false;

        public static CEnergyManager GetInstance()
        {
            if (null == s_Instance)
            {
                s_Instance = new CEnergyManager();
            }

            return s_Instance;
        }

        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_EnergyValue;
        }

        //////////////////////////////////////////////////////////////////////////

        public void                                     RequestEnergyConfig()
        {
            //不需要频繁的初始化
            if (m_BuyTimes.Count != 0 || m_PriceInfo.Count != 0)
                return;

            //发起获取配置文件请求
            CDataArray array = new CDataArray();
            // Reached only while both tables are empty, so the request is not repeated once a
            // response has filled them.
            array.Push(1503);
            array.Flush();
        }
        //从server端反馈过来的体力数值应该均为有效值,故此处并不进行判空或有效值检测
        public void                                     ReponseEnergyConfig(CDataArray msg)
        {
            if (null == msg)
                return;

            // Layout: slot 1 holds the entry count, followed by four ints per entry: VIP level,
            // buy times, cost and get way.
            int index = 0;
            int vipLevelCount   = msg.GetInt(++index, 0);
            
            for (int loopIndex = 0; loopIndex < vipLevelCount; loopIndex++)
            {
                int curVipLevel     = msg.GetInt(++index, 0);
                //超出vip等级的配置请舍去
                if (curVipLevel > Common.MAX_VIP_LEVEL)
                {
                    // Skips the three values left in an over-limit entry so the next entry stays
                    // aligned; for example, after the level is read at slot 2, index becomes 5 and
                    // the next level is read from slot 6.
                    index += 3;
                    continue;
                }

                int curBuyTimes     = msg.GetInt(++index, 0);
                int curCost         = msg.GetInt(++index, 0);
                int curGetWay       = msg.GetInt(++index, 0);

                // A VIP level repeated in the response makes Dictionary.Add throw before
                // IsConfigDataReady is set.
                m_BuyTimes.Add(curVipLevel, curBuyTimes);
                // Stored as (get way, cost), so Key is the get way and Value is the cost.
                m_PriceInfo.Add(curVipLevel, new KeyValuePair<int, int>(curGetWay, curCost));
            }

            // Set even when the count was 0 and no entry was stored.
            IsConfigDataReady = true;
        }
        public void                                     RequestBuyEnergy()
        {
            //如果还没有得到服务器的反馈
            if (s_WaitingForServerReponse)
                return;

            CDataArray array = new CDataArray();
            array.Push(1502);
            array.Flush();
            s_WaitingForServerReponse = true;
        }
        public void                                     RequestGetEnergyAward()
        {
            CDataArray array = new CDataArray();
            array.Push(1504);
            array.Flush();
        }
        public void                                     ResetWaitingSign()
        {
            s_WaitingForServerReponse = false;
        }

        // 根据玩家VIP计算消费信息。在调用该接口前应确保VIP等级信息以及从服务器获取到该配置数据.
        public KeyValuePair<int, int>                   GetEnergyBuyInfo()
        {
            // Returns (0, 0) when the level has no entry, for example before the config arrives.
            int vipLevel = CVipManager.GetInstance().GetVipLevelFromSvr();

            if (!m_PriceInfo.ContainsKey(vipLevel))
            {
                return new KeyValuePair<int, int>(0, 0);
            }

            return m_PriceInfo[vipLevel];
        }
        public int                                      MaxEnergyValue
        {
            get
            {
                return IHelp.GetMainRole().GetNetProperty().GetInt("MaxTili", 0);
            }
        }
        public int                                      UpLimitedTimes
        {
            get
            {
                // Buy times at the highest VIP level, which is the most any level can get when the
                // table grows with level.
                return _GetBuyTimes(Common.MAX_VIP_LEVEL);
            }
        }
        public int                                      MaxTimes
        {
            get
            {
                return _GetBuyTimes(CVipManager.GetInstance().GetVipLevelFromSvr());
            }
        }
        public int                                      ElapsedTimes
        {
            get
            {
                return IHelp.GetMainRole().GetNetProperty().GetInt("BuyTiliCount", 0);
            }
        }
        public int                                      RemainTimes
        {
            get
            {
                // Clamps to the range 0 to MaxTimes; for example, 3 allowed with 5 already used
                // gives 0.
                return Mathf.Clamp((MaxTimes - ElapsedTimes), 0, MaxTimes);
            }
        }

        public bool                                     IsConfigDataReady
        {
            get;
            set;
        }
        //体力是否已盈满(两种情况考虑：溢出技能得到的体力情况/首先得超出允许所拥有的体力最大值)
        public bool                                     IsOverflow
        {
            get
            {
                // True at the cap as well as above it.
                return CurrencyGetManager.Energy.CurValue >= MaxEnergyValue;
            }
        }

        private int _GetBuyTimes(int vipLevel)
        {
            // Levels with no entry allow one purchase, so MaxTimes is 1 before the config arrives.
            if (!m_BuyTimes.ContainsKey(vipLevel))
            {
                return 1;
            }

            return m_BuyTimes[vipLevel];
        }

        private Dictionary<int/*vip level*/, int/*buy times*/>              m_BuyTimes;
        private Dictionary<int/*vip level*/, KeyValuePair<int, int>>        m_PriceInfo;
    }
}
