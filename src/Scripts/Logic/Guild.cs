/*
 * Holds a guild's client-side state. CGuild wraps a CGuildData record and keeps three lists:
 * members, re-sorted by Duty after each add, and logs and join requests, kept in the order they
 * were added. Members and requests are found by user id with a linear Find. The add methods reject
 * null input, and AddMember also rejects a user id that is already present. The index getters
 * return null instead of throwing when the index is out of range. The remaining classes are data
 * holders whose constructors set their fields to zero, false or empty strings, except
 * CCreateCondition, which starts with fixed creation requirements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{

    public class CGuild
    {
        /// <summary>
        /// Reads and writes through m_Data, so setting GuildID changes the CGuildData object that
        /// was handed to the constructor.
        /// </summary>
        public int GuildID
        {
            get { return m_Data.GuildID; }
            set { m_Data.GuildID = value; }
        }

        /// <summary>
        /// Replacing Data swaps the record but leaves the member, log and request lists untouched.
        /// </summary>
        public CGuildData Data
        {
            set
            {
                m_Data = value;
            }
            get { return m_Data; }
        }

        /// <summary>
        /// Only stored here; within CGuild it is set only to false, in the constructor.
        /// </summary>
        public bool IsBaseInfoReady
        {
            set { m_IsBaseInfoReady = value; }
            get { return m_IsBaseInfoReady; }
        }

        #region Data memebers
        private CGuildData m_Data; //公会相关数据
        private List<CGuildRole> m_MemberList; //成员列表
        private List<CGuildLog> m_LogList; //公会日志
        private List<CJoinInRequest> m_JoinReqList; //申请人列表

        private bool m_IsBaseInfoReady; //是否准备好公会基本信息

        #endregion
        
        #region constructor

        public CGuild(CGuildData dataVal)
        {
            // Keeps the reference it is given; the constructor does not copy it.
            m_Data = dataVal;
            m_MemberList = new List<CGuildRole>();
            m_LogList = new List<CGuildLog>();
            m_JoinReqList = new List<CJoinInRequest>();
            m_IsBaseInfoReady = false;
        }
        #endregion

        #region public interfaces
        /// <summary>
        /// 公会添加新成员
        /// </summary>
        /// <param name="dataVal">新成员的数据包</param>
        /// <returns>添加成功则返回true否则返回false</returns>
        public bool AddMember(CMemberData dataVal)
        {
            if (dataVal == null) {
                return false;
            }
                        
            //如果已add过则过滤
            CGuildRole clanMemInfo = GetGuildMember(dataVal.UserID);
            // A user id already in the list is rejected, so each user appears at most once through
            // this method.
            if (clanMemInfo != null)
            {
                return false;
            }

            CGuildRole guildRole = new CGuildRole(dataVal);
            // The whole list is re-sorted after each add so that lower Duty values come first.
            // Example: duties 1 and 3 plus a new 2 give 1, 2, 3. List.Sort is not stable, so
            // members with equal Duty may change places.
            m_MemberList.Add(guildRole);

            //排班
            m_MemberList.Sort(_Sortfunctor);

            return true;
        }

        /// <summary>
        /// 公会添加日志
        /// </summary>
        /// <param name="dataVal">新日志数据包</param>
        /// <returns>添加成功则返回ture否则返回false</returns>
        public bool AddLog(CLogData dataVal)
        {
            if (dataVal == null) {
                return false;
            }

            CGuildLog guildLog = new CGuildLog(dataVal);
            // Logs are appended without a duplicate check, so GetGuildLogByIndex(0) returns the
            // earliest log still in the list.
            m_LogList.Add(guildLog);

            return true;
        }

        /// <summary>
        /// 公会添加申请人
        /// </summary>
        /// <param name="dataVal">新申请人数据包</param>
        /// <returns>添加成功则返回true否则返回false</returns>
        public bool AddJoinInRequest(CJoinRequstData dataVal)
        {
            if (dataVal == null) {
                return false;
            }

            CJoinInRequest joinInRequest = new CJoinInRequest(dataVal);
            // Requests are not checked for duplicates, and DelJoinInRequest removes only the first
            // entry with a given user id.
            m_JoinReqList.Add(joinInRequest);

            return true;
        }

        /// <summary>
        /// 公会删除成员
        /// </summary>
        /// <param name="userID">被删除成员的ID</param>
        /// <returns>删除成功则返回true否则返回false</returns>
        public bool DelMember(long userID)
        {
            CGuildRole targetRole = GetGuildMember(userID);
            if (targetRole == null)
            {
                return false;
            }
            // Remove works by reference on the role found above; the remaining members keep their
            // sorted order.
            return m_MemberList.Remove(targetRole);
        }

        /// <summary>
        /// 公会删除申请人
        /// </summary>
        /// <param name="userID">被删除申请人的ID</param>
        /// <returns>删除成功则返回true否则返回false</returns>
        public bool DelJoinInRequest(long userID)
        {
            CJoinInRequest target = GetJoinInRequest(userID);
            if (target == null) {
                return false;
            }
            return m_JoinReqList.Remove(target);
        }

        /// <summary>
        /// 清除公会的所有数据
        /// </summary>
        public void ClearAll()
        {
            // Empties all three lists but keeps m_Data and IsBaseInfoReady as they are.
            m_MemberList.RemoveRange(0,m_MemberList.Count);
            m_LogList.RemoveRange(0,m_LogList.Count);
            m_JoinReqList.RemoveRange(0,m_JoinReqList.Count);
        }


        /// <summary>
        /// 清除公会成员列表
        /// </summary>
        public void ClearMember() {
            m_MemberList.RemoveRange(0,m_MemberList.Count);
        }

        /// <summary>
        /// 清除公会日志列表
        /// </summary>
        public void ClearLog() {
            m_LogList.RemoveRange(0,m_LogList.Count);
        }

        /// <summary>
        /// 清除公会申请人列表
        /// </summary>
        public void ClearJoinInRequest() {
            m_JoinReqList.RemoveRange(0,m_JoinReqList.Count);
        }

        /// <summary>
        /// 得到公会的成员数量
        /// </summary>
        /// <returns>公会成员数量</returns>
        public int GetMemberCount() {
            return m_MemberList.Count;
        }

        /// <summary>
        /// 得到公会的日志数量
        /// </summary>
        /// <returns>公会日志数量</returns>
        public int GetLogCount() {
            return m_LogList.Count;
        }

        /// <summary>
        /// 得到公会的申请人数量
        /// </summary>
        /// <returns>公会申请人数量</returns>
        public int GetJoinInRequestCount() {
            return m_JoinReqList.Count;
        }

        // 得到手下的数量   会长返回其他人 jijaja返回成员 成员返回自己
        public int GetSubordinateCount() {
            // Counts the members whose Duty is numerically greater than the current user's.
            // Example: with the user's own Duty 2 and member duties 1, 2, 3, 3, the result is 2.
            // Returns 0 when the current user is not in the member list.
            CGuildRole me = GetGuildMember(IHelp.GetMainRole().GetUserId());
            if (me == null) {
                return 0;
            }
            int sum = 0;
            for (int i = 0;i < m_MemberList.Count; ++i) {
                if (m_MemberList[i].Data.Duty > me.Data.Duty) {
                    ++sum;
                }
            }
            return sum;
        }

        /// <summary>
        /// 得到指定ID的公会成员
        /// </summary>
        /// <param name="userID">成员ID</param>
        /// <returns>指定ID的成员（若不存在则返回null）</returns>
        public CGuildRole GetGuildMember(long userID)
        {
            // The empty check is only a shortcut; Find would also return null when nothing
            // matches.
            if (m_MemberList.Count == 0) {
                return null;
            }
            
            //需查询在查询队列中存在大量成员信息时使用
            return m_MemberList.Find((curGuildRole) => { return curGuildRole.UserID == userID; });
        }

        /// <summary>
        /// 得到指定ID的加入者
        /// </summary>
        /// <param name="userID">加入者ID</param>
        /// <returns>指定ID的加入者（若不存在则返回null）</returns>
        public CJoinInRequest GetJoinInRequest(long userID)
        {
            if (m_JoinReqList.Count == 0) {
                return null;
            }

            //需查询在查询队列中存在大量成员信息时使用
            return m_JoinReqList.Find((curRequest) => { return curRequest.UserID == userID; });
        }

        /// <summary>
        /// 得到公会会长
        /// </summary>
        /// <returns>公会会长</returns>
        public CGuildRole GetGuildMaster()
        {
            // Returns the first member with Duty 1. Because AddMember keeps the list sorted by
            // ascending Duty, that member sits at the front when present.
            if(m_MemberList.Count == 0) {
                return null;
            }

            //需查询在查询队列中存在大量成员信息时使用
            return m_MemberList.Find(curGuildRole => 1 == curGuildRole.Data.Duty);
        }

        /// <summary>
        /// 得到指定下标的公会成员
        /// </summary>
        /// <param name="index">成员下标</param>
        /// <returns>指定下下标的成员（若超出范围则返回null）</returns>
        public CGuildRole GetGuildMemberByIndex(int index)
        {
            if (m_MemberList.Count == 0) {
                return null;
            }

            // Negative or past-the-end indexes return null instead of throwing.
            if (index < 0 || index >= m_MemberList.Count) {
                return null;
            }

            return m_MemberList[index];
        }

        /// <summary>
        /// 得到指定下标的公会日志
        /// </summary>
        /// <param name="index">日志下标</param>
        /// <returns>指定下下标的日志（若超出范围则返回null）</returns>
        public CGuildLog GetGuildLogByIndex(int index)
        {
            if (m_LogList.Count == 0) {
                return null;
            }

            if (index < 0 || index >= m_LogList.Count) {
                return null;
            }

            return m_LogList[index];
        }

        /// <summary>
        /// 得到指定下标的申请人
        /// </summary>
        /// <param name="index">申请人下标</param>
        /// <returns>指定下下标的申请人（若超出范围则返回null）</returns>
        public CJoinInRequest GetJoinInRequestByIndex(int index) {
            if (m_JoinReqList.Count == 0) {
                return null;
            }

            if (index < 0 || index >= m_JoinReqList.Count) {
                return null;
            }

            return m_JoinReqList[index];
        }

        /// <summary>
        /// 根据成员名得到公会成员ID
        /// </summary>
        /// <param name="name">成员名</param>
        /// <returns>成员ID（若不存在则返回-1）</returns>
        public long GetMemberIDByName(string name)
        {
            // Compares names exactly with string ==, returns the first match, and returns -1 when
            // none matches. It reads Data.UserID rather than the role's UserID property.
            foreach (CGuildRole curGuildRole in m_MemberList) {
                if (curGuildRole.Data.Name == name) {
                    return curGuildRole.Data.UserID;
                }
            }

            return -1L;
        }
        #endregion

        #region private functions
        /// <summary>
        /// Comparison used by m_MemberList.Sort: a null entry sorts before any role, and the rest
        /// sort by ascending Duty through int.CompareTo.
        /// </summary>
        private static int _Sortfunctor(CGuildRole lth, CGuildRole rth)
        {
            if (lth == null) {
                return rth == null ? 0 : -1;
            }

            if (rth == null) {
                return 1;
            }

            return lth.Data.Duty.CompareTo(rth.Data.Duty);
        }
        #endregion
    }

    /// <summary>
    /// 公会日志
    /// </summary>
    public class CGuildLog
    {
        public int OpType
        {
            // Read from the wrapped CLogData on every call, so it follows any later change to
            // Data.
            get { return m_Data.OpType; }
        }

        public CLogData Data
        {
            set
            {
                m_Data = value;
            }
            get { return m_Data; }
        }

        #region construction

        /// <summary>
        /// Does not check for null; CGuild.AddLog filters out null before wrapping.
        /// </summary>
        public CGuildLog(CLogData dataVal)
        {
            m_Data = dataVal;
        }
        #endregion


        #region Data members
        private CLogData m_Data;
        #endregion
    }

    /// <summary>
    /// 加入着，申请加入者
    /// </summary>
    public class CJoinInRequest
    {
        #region public fields

        public long UserID
        {
            // Read from the wrapped request data on every call; GetJoinInRequest matches on this
            // value.
            get { return m_Data.UserID; }
        }

        public CJoinRequstData Data
        {
            set
            {
                m_Data = value;
            }
            get { return m_Data; }
        }
        #endregion

        #region contructor

        public CJoinInRequest(CJoinRequstData dataVal)
        {
            m_Data = dataVal;
        }
        #endregion

        #region Data members
        private CJoinRequstData m_Data;
        #endregion
    }

    /// <summary>
    /// 公会操作包数据
    /// </summary>
    public class CGuildData
    {
        public int GuildID;
        public long PhotoID; //logo图片ID
        public string GuildName;
        public int GuildLevel;
        public int CurLevelExperience;
        public string OwnerName;
        public int DistrictID;
        public int CurMemberCount;
        public int MaxMemberCount;
        public bool IsBeApplying;
        public string CreateDate;
        public string Signature;
        public string Notice;
        public string DissolveTime;
        public string CurServerTime;
        /// <summary>
        /// Not set in the constructor, so it stays default(DateTime) until assigned.
        /// </summary>
        public DateTime CurClientTime;
        public int UpLevelExperience;

        public CGuildData()
        {
            GuildID = 0;
            PhotoID = 0;
            GuildName = string.Empty;
            GuildLevel = 0;
            CurLevelExperience = 0;
            OwnerName = string.Empty;
            DistrictID = 0;
            CurMemberCount = 0;
            MaxMemberCount = 0;
            IsBeApplying = false;
            CreateDate = string.Empty;
            Signature = string.Empty;
            Notice = string.Empty;
            DissolveTime = string.Empty;
            CurServerTime = string.Empty;
            UpLevelExperience = 0;
        }
    }

    public class CMemberData
    {
        public long PhotoID;
        /// <summary>
        /// AddMember passes this id to GetGuildMember to reject a member who is already listed.
        /// </summary>
        public long UserID;
        public string Name;
        public int Sex;
        public int Level;
        /// <summary>
        /// Orders members in CGuild: smaller values sort first, and GetGuildMaster looks for the
        /// value 1.
        /// </summary>
        public int Duty;
        public int TitleID;
        public int ConValue;
        public bool IsOnline;
        public bool IsConcern;
        public int VipLevel;
        public bool IsSignIn;
        public int MemberLevel;

        public CMemberData()
        {
            PhotoID = 0;
            UserID = 0;
            Name = string.Empty;
            Sex = 0;
            Level = 0;
            Duty = 0;
            TitleID = 0;
            ConValue = 0;
            IsOnline = false;
            IsConcern = false;
            VipLevel = 0;
            IsSignIn = false;
            MemberLevel = 0;
        }
    }

    public class CLogData
    {
        public int OpType;
        public string OpTime;
        public string Operator;
        public string Operatee;
        public string Params;

        public CLogData()
        {
            OpType = 0;
            OpTime = string.Empty;
            Operator = string.Empty;
            Operatee = string.Empty;
            Params = string.Empty;
        }
    }

    public class CJoinRequstData
    {
        /// <summary>
        /// The key that GetJoinInRequest and DelJoinInRequest match on, read through
        /// CJoinInRequest.UserID.
        /// </summary>
        public long UserID;
        public string UserName;
        public int UserLevel;
        public int FashionVal; 
        public int PopularityVal;
        public int VipLevel;
        public int MemberLevel;

        public CJoinRequstData()
        {
            UserID = 0;
            UserName = string.Empty;
            UserLevel = 0;
            FashionVal = 0; 
            PopularityVal = 0;
            VipLevel = 0;
            MemberLevel = 0;
        }
    }
    // 全局创建公会的条件
    public class CCreateCondition {
        public int NeedGold; // 需要的金币
        public int NeedLevel; // 需要的等级
        public int NameLength; // 公会名，公告和宣言的长度

        public CCreateCondition() {
            // Fixed starting values; nothing in this class changes them after construction.
            NeedGold = 500;
            NeedLevel = 10;
            NameLength = 6;
        }
    }
}
