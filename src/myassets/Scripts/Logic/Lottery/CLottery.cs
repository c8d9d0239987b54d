/*
 * Client-side state of a prize wheel: award slots, per-draw costs, already-used slots, recent
 * winners, and a state value for the request and animation cycle. Request methods set a waiting
 * state and flush a one-value message. The Refresh methods parse a server CDataArray, replace the
 * stored data and set the matching ready flag. RefreshLotteryUI moves the state to waiting and
 * FreshLotteryResult to wheel-animation start, and the Wheel methods let the caller step through
 * the animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    public class CLottery
    {
        /// <summary>
        /// One award slot; _index is zero-based, because RefreshLotteryUI subtracts 1 from the
        /// server's slot number.
        /// </summary>
        public class stAwardInfo
        {
            public int _index;
            public int _count;
            public int _goodsId;

            public stAwardInfo(int index, int goodsId, int count)
            {
                _index = index;
                _count = count;
                _goodsId = goodsId;
            }
        }

        /// <summary>
        /// Cost of one draw, stored in m_awardCost under its lottery_count.
        /// </summary>
        public class stAwardCost
        {
            public int lottery_count;
            public int cost_ticket_id;
            public int cost_ticket_count;
            public int cost_gold;
            public int cost_diamond;

            public stAwardCost(int count, int ticket_id, int ticket_count, int gold, int diamond)
            {
                lottery_count = count;
                cost_ticket_id = ticket_id;
                cost_ticket_count = ticket_count;
                cost_gold = gold;
                cost_diamond = diamond;
            }
        }

        public enum enumLotterySection : int
        {
            enumLotterySection_First = 0,
            enumLotterySection_Second,
            enumLotterySection_Last,
        }

        public enum enumLotteryState : int
        {
            enumLotteryState_Initial = 0,
            enumLotteryState_WaitAwardList,
            enumLotteryState_WaitLotteryResult,
            enumLotteryState_Waiting,
            enumLotteryState_WheelAnimBegin,
            enumLotteryState_WheelAnimRunning,
            enumLotteryState_WheelAnimEnd,
            enumLotteryState_Max,
            /// <summary>
            /// None is an alias of Initial, so the two compare equal.
            /// </summary>
            enumLotteryState_None = enumLotteryState_Initial,
        }

        public class stAwardGetInfo
        {
            public string player_name;
            public string item_name;
            public int vip;
            public int sex;

            public stAwardGetInfo()
            {
                player_name = string.Empty;
                vip = 0;
                item_name = string.Empty;
                sex = 0;
            }
        }

        Dictionary<int, stAwardCost> m_awardCost;
        Dictionary<int, stAwardInfo> m_awardList;
        List<stAwardGetInfo> m_awardGetInfo;
        /// <summary>
        /// Slot numbers already used, kept one-based as received; CheckValid adds 1 to a zero-based
        /// index before comparing.
        /// </summary>
        List<int> m_HasUsedPlot;

        enumLotteryState m_curState;
        /// <summary>
        /// Stays -1 until the first RefreshLotteryUI, which is how that method tells the first
        /// entry from a later refresh.
        /// </summary>
        int m_LotteryLevel;
        int m_CurLotteryCount;
        int m_ResetLeftTime;
        int m_curDiceIndex;
        int m_awardID;
        bool m_isLevelUp;
        bool m_isAwardListOK;
        bool m_isInfoOK;
        bool m_isCostConfigOK;

        /// <summary>
        /// All counters start at -1 and all ready flags at false, so the getters return -1 until
        /// server data arrives.
        /// </summary>
        protected CLottery()
        {
            m_awardID = -1;
            m_curDiceIndex = -1;
            m_LotteryLevel = -1;
            m_CurLotteryCount = -1;
            m_ResetLeftTime = -1;
            m_isLevelUp = false;

            m_curState = enumLotteryState.enumLotteryState_Initial;
            this.m_isAwardListOK = false;
            this.m_isInfoOK = false;
            this.m_isCostConfigOK = false;
            m_awardList = new Dictionary<int, stAwardInfo>();
            m_awardCost = new Dictionary<int, stAwardCost>();

            m_awardGetInfo = new List<stAwardGetInfo>();
            m_HasUsedPlot = new List<int>();
        }

        static CLottery s_lottery = null;


        public static CLottery GetInstance()
        {
            if (s_lottery == null)
            {
                s_lottery = new CLottery();
            }
            return s_lottery;
        }

        public int GetAwardID()
        {
            return m_awardID;
        }

        public int GetCurDiceIndex()
        {
            return m_curDiceIndex;
        }

        public int GetLotteryLevel()
        {
            return m_LotteryLevel;
        }

        public int GetCurrentLotteryCount()
        {
            return m_CurLotteryCount;
        }

        public int GetResetLeftTime()
        {
            return m_ResetLeftTime;
        }

        public enumLotteryState GetLotteryState()
        {
            return m_curState;
        }

        /// <summary>
        /// Tests whether any award slot is stored, independently of IsAwardListOK.
        /// </summary>
        public bool IsAwardDataReady()
        {
            return m_awardList.Count > 0;
        }

        public bool IsLotteryLevevlUp
        {
            set { this.m_isLevelUp = value; }
            get { return m_isLevelUp; }
        }

        public bool IsAwardListOK
        {
            get { return this.m_isAwardListOK; }
            set { this.m_isAwardListOK = value; }
        }

        public bool IsCostConfigOK
        {
            get { return this.m_isCostConfigOK; }
            set { this.m_isCostConfigOK = value; }
        }

        public bool IsInfoOK
        {
            get { return this.m_isInfoOK; }
            set { this.m_isInfoOK = value; }
        }

        /// <summary>
        /// These methods change only the state and none checks the current state first, so the
        /// caller decides the order.
        /// </summary>
        public void WheelContinue()
        {
            m_curState = enumLotteryState.enumLotteryState_Waiting;
        }

        public void WheelBegin()
        {
            m_curState = enumLotteryState.enumLotteryState_WheelAnimBegin;
        }

        public void WheelRunning()
        {
            m_curState = enumLotteryState.enumLotteryState_WheelAnimRunning;
        }

        public void WheelEnd()
        {
            m_curState = enumLotteryState.enumLotteryState_WheelAnimEnd;
        }

        public void WatingLotteryResult()
        {
            m_curState = enumLotteryState.enumLotteryState_WaitLotteryResult;
        }

        public int GetShowInfoCount()
        {
            return this.m_awardGetInfo.Count;
        }

        public stAwardGetInfo GetShowInfo(int index)
        {
            if (this.m_awardGetInfo.Count == 0)
            {
                return null;
            }

            if (index < 0 || index >= this.m_awardGetInfo.Count)
            {
                return null;
            }

            return this.m_awardGetInfo[index];
        }

        /// <summary>
        /// Keyed by the zero-based slot; a missing slot returns null.
        /// </summary>
        public stAwardInfo GetAwardInfo(int idx)
        {
            stAwardInfo info = null;
            if (this.m_awardList.TryGetValue(idx, out info))
            {
                return info;
            }

            return null;
        }

        /// <summary>
        /// Looks up the cost for draw number m_CurLotteryCount + 1, i.e. the next draw; e.g. after
        /// 2 draws it returns the entry keyed 3, or null if none is configured.
        /// </summary>
        public stAwardCost GetCurLotteryCost()
        {
            stAwardCost info = null;
            if (this.m_awardCost.TryGetValue(m_CurLotteryCount + 1, out info))
            {
                return info;
            }

            return null;
        }

        /// <summary>
        /// Example: with used slots [3, 7], index 2 returns false and index 3 returns true.
        /// </summary>
        public bool CheckValid(int index)
        {
            for (int i = 0; i < m_HasUsedPlot.Count; i++)
            {
                if (m_HasUsedPlot[i] == (index + 1))
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Clears the state and two of the three ready flags; the stored lists, level, counts and
        /// IsCostConfigOK are kept.
        /// </summary>
        public void InitLotteryData()
        {
            IsInfoOK = false;
            IsAwardListOK = false;
            m_curState = enumLotteryState.enumLotteryState_Initial;
        }

        public void SetAwardItem(int idx, int goodsId, int count)
        {
            // Dictionary.Add throws an ArgumentException if the slot index is already present, so
            // m_awardList must be cleared first.
            m_awardList.Add(idx, new stAwardInfo(idx, goodsId, count));
        }

        /// <summary>
        /// 消息要求发送
        /// </summary>
        public void RequestAwardListInfo()
        {
            m_curState = enumLotteryState.enumLotteryState_WaitAwardList;

            CDataArray clientMsg = new CDataArray();
            clientMsg.Push(1525);
            clientMsg.Flush();
        }

        /// <summary>
        /// Reads, starting after the first slot, the dice index, a single-refresh flag, the level,
        /// the draw count, a '|'-separated used-slot string and the reset time left. Then comes a
        /// count, followed by that many slot, item and amount triples.
        /// </summary>
        public void RefreshLotteryUI(CDataArray msg)
        {
            if (msg == null)
            {
                return;
            }

            // Saved before parsing so the new level can be compared with the old one below.
            bool isFirstEntry = m_LotteryLevel == -1 ? true : false;
            int tempLevel = m_LotteryLevel;


            // Both collections are emptied before parsing so a refresh replaces their contents;
            // otherwise SetAwardItem would throw on a repeated slot.
            m_awardList.Clear();
            m_HasUsedPlot.Clear();
            int idex = 0;
            // Stored zero-based: a value of 1 becomes 0, and 0 becomes -1.
            this.m_curDiceIndex = msg.GetInt(++idex, 0) - 1;
            int isSingleRefresh = msg.GetInt(++idex, 0);
            this.m_LotteryLevel = msg.GetInt(++idex, 0);
            this.m_CurLotteryCount = msg.GetInt(++idex, 0);
            string strTemp = msg.GetWideStr(++idex, string.Empty);
            if (!string.IsNullOrEmpty(strTemp))
            {
                // Example: "3|7|" gives [3, 7] and the empty piece after the last bar is skipped,
                // while a non-numeric piece makes Convert.ToInt32 throw.
                string[] arrUsed = strTemp.Split(new char[] { '|' });
                for (int i = 0; i < arrUsed.Length; i++)
                {
                    if (!string.IsNullOrEmpty(arrUsed[i]))
                    {
                        m_HasUsedPlot.Add(Convert.ToInt32(arrUsed[i]));
                    }
                }
            }

            this.m_ResetLeftTime = msg.GetInt(++idex, 0);

            int count = msg.GetInt(++idex, 0);
            for (int i = 0; i < count; ++i)
            {
                int nIndex = msg.GetInt(++idex, 0);
                int goodsId = msg.GetInt(++idex, 0);
                int numCount = msg.GetInt(++idex, 0);
                SetAwardItem(nIndex - 1, goodsId, numCount);
            }

            this.m_isAwardListOK = true;

            // Level-up detection runs only for a single refresh while the lottery page is active;
            // otherwise m_isLevelUp keeps its previous value.
            if (isSingleRefresh == 1 && CDelayBindWndCtrl.GetInstance().GetActivePage() == enumPersonPage.PersonPage_Lottery)
            {


                // Example: level 2 before and 3 now sets the flag. An equal level clears it and
                // shows the refresh hint, except on the first entry, where the flag is only
                // cleared.
                if ((!isFirstEntry) && m_LotteryLevel > tempLevel)
                {
                    m_isLevelUp = true;
                }
                else
                {
                    m_isLevelUp = false;
                    if (!isFirstEntry)
                    {
                        CMiscHelp.ShowMessageHint("RefreshLotteryUISucess", true);
                    }
                }

                Debug.Log("Last Lottery Level is: " + tempLevel);
                Debug.Log("Current Lottery Level is: " + m_LotteryLevel);
            }

            m_curState = enumLotteryState.enumLotteryState_Waiting;

        }

        /// <summary>
        /// Reads a count, then that many five-int cost entries keyed by draw number; a repeated
        /// draw number makes Dictionary.Add throw.
        /// </summary>
        public void RefreshLotteryConfig(CDataArray msg)
        {
            if (msg == null)
            {
                return;
            }
            this.m_awardCost.Clear();

            int idx = 0;
            int count = msg.GetInt(++idx, 0);
            for (int i = 0; i < count; ++i)
            {
                int lottery_count = msg.GetInt(++idx, 0);
                int cost_ticket_id = msg.GetInt(++idx, 0);
                int cost_ticket_count = msg.GetInt(++idx, 0);
                int cost_gold = msg.GetInt(++idx, 0);
                int cost_diamond = msg.GetInt(++idx, 0);
                this.m_awardCost.Add(lottery_count, new stAwardCost(lottery_count, cost_ticket_id, cost_ticket_count, cost_gold, cost_diamond));
            }

            this.m_isCostConfigOK = true;
        }


        /// <summary>
        /// Uses the same waiting state as RequestAwardListInfo.
        /// </summary>
        public void RequestResetAwardState()
        {
            m_curState = enumLotteryState.enumLotteryState_WaitAwardList;
            CDataArray clientMsg = new CDataArray();
            clientMsg.Push(1527);
            clientMsg.Flush();
        }

        public void RequestLotteryResult()
        {
            m_curState = enumLotteryState.enumLotteryState_WaitLotteryResult;
            CDataArray clientMsg = new CDataArray();
            clientMsg.Push(1526);
            clientMsg.Flush();
        }

        /// <summary>
        /// A -1 in any argument drops the whole result and leaves the state unchanged. Unlike
        /// RefreshLotteryUI, diceIdx is stored as given, without subtracting 1.
        /// </summary>
        public void FreshLotteryResult(int diceIdx, int nAwardId, int lotteryCount)
        {
            if (diceIdx == -1 || nAwardId == -1 || lotteryCount == -1)
            {
                return;
            }
            m_curDiceIndex = diceIdx;
            m_awardID = nAwardId;
            m_CurLotteryCount = lotteryCount;
            m_curState = enumLotteryState.enumLotteryState_WheelAnimBegin;
        }


        #region "获奖信息与领奖"

        /// <summary>
        /// Sends the request only; IsInfoOK and the winner list stay as they are until
        /// RefreshAwardGetInfo runs.
        /// </summary>
        public void RequestAwardGetInfo()
        {
            CDataArray infoMsg = new CDataArray();

            infoMsg.Push(1528);
            infoMsg.Flush();
        }

        /// <summary>
        /// Replaces the winner list with count entries, each read as sex, vip, player name and item
        /// name, in that order.
        /// </summary>
        public void RefreshAwardGetInfo(CDataArray msg)
        {
            if (null == msg)
            {
                return;
            }

            this.m_awardGetInfo.Clear();

            int idx = 0;
            int count = msg.GetInt(++idx, 0);
            for (int i = 0; i < count; i++)
            {
                stAwardGetInfo info = new stAwardGetInfo();
                info.sex = msg.GetInt(++idx, 0);
                info.vip = msg.GetInt(++idx, 0);
                info.player_name = msg.GetWideStr(++idx, string.Empty);
                info.item_name = msg.GetWideStr(++idx, string.Empty);
                this.m_awardGetInfo.Add(info);
            }

            this.m_isInfoOK = true;
        }

        /// <summary>
        /// The state returns to waiting before the request is sent, without waiting for a reply.
        /// </summary>
        public void AcceptAward()
        {
            this.m_curState = enumLotteryState.enumLotteryState_Waiting;
            CDataArray infoMsg = new CDataArray();
            infoMsg.Push(1529);
            infoMsg.Flush();
        }


        #endregion

    }
}
