/*
 * Keeps the client-side list of guilds and the player's own guild state, and builds outgoing guild
 * command messages. Each request or operation method fills a new CDataArray with a command code
 * and its arguments, then calls Flush on it. Replies come back through ProcessGuildBaseInfoMessage
 * and ProcessResearchResultMessage, which rebuild m_GuildList through AddGuild. UpdateGuild and
 * UpdateGuildMemberInfo apply single changes. The player's own guild is found by reading the main
 * role's GuildId property and looking that ID up in the list. Changes are signalled by boolean
 * flags with public setters, and other code reaches the class through GetInstance.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor.Framework.Task;
using ZaldaDor.Framework.Misc;
namespace ZaldaDor.Logic
{
    public static class GuildNormDef
    {
        /// <summary>
        /// Limits on guild name length; RequestCreateGuild sends the name as given without checking
        /// it against them.
        /// </summary>
        public const int MIN_NAME_RUNE = 3;
        public const int MAX_NAME_RUNE = 10;

        public const int MIN_CONTENT_RUNE = 0;
        public const int MAX_CONTENT_RUNE = 100;

        /// <summary>
        /// Join mode values; RequestJoinInGuild picks its command from a bool and does not read
        /// these.
        /// </summary>
        public const int GUILD_JOIN_NORMAL = 0;
        public const int GUILD_JOIN_APPLY = 1;
    }

    /// <summary>
    /// 帮会权限控制器
    /// 1 2 3 权限依次递减，其中 1 为最高权限 3 最低权限
    /// </summary>
    public class CGuildManager
    {
        /// <summary>
        /// Sent as the page size in every RequestGuildListData call, together with CurrentPage.
        /// </summary>
        public static readonly int PAGE_SIZE = 6;

        /// <summary>
        /// Pending invitations keyed by the inviter's ID; AckInviteJoinInGuild removes the entry
        /// for the inviter it answers.
        /// </summary>
        private ITaskBase<long/*邀请者ID*/> m_InvitorList = new ITaskBase<long>();

        /// <summary>
        /// Guilds known to the client. AddGuild keeps their IDs unique and above zero, so a lookup
        /// with ID 0 never matches.
        /// </summary>
        private List<CGuild> m_GuildList = new List<CGuild>();
        private CCreateCondition m_CreateCondition;

        private int m_ActiveGuildID = -1;//当前被选择的帮会ID

        /// <summary>
        /// Page number for the next guild list request. It starts at 1, ProcessGuildBaseInfoMessage
        /// advances it while more pages are requested, and it is reset to 1 when the list is
        /// complete. A reply that arrives while it is 1 clears the list before adding.
        /// </summary>
        public int CurrentPage { get; set; }

        /// <summary>
        /// Starts at GUILD_LIST_MAX; RequestNextPageGuildMemberInfo switches it to
        /// GUILD_LIST_BASE_INFO before asking for another page.
        /// </summary>
        enumGuildListState m_GuildListState = enumGuildListState.GUILD_LIST_MAX;

        /// <summary>
        /// These flags are exposed through public getters and setters so other code can poll and
        /// reset them. Inside this class only IsGuildDataUpdate, IsGuildListChanged,
        /// IsGuildListChangedReady and IsReadyToGetMoreMembers are written; the rest change only
        /// through their properties.
        /// </summary>
        bool m_IsGuildIDChanged = false;
        bool m_IsGuildDataUpdate = false;

        bool m_IsGuildListChangedReady = false;
        bool m_IsGuildListChanged = false;
        bool m_IsSelfGuildBaseChanged = false;
        bool m_IsSelfGuildMemberChanged = false;
        bool m_IsSelfGuildLogChanged = false;
        bool m_IsSelfJoinInRequestChanged = false;
        bool m_IsCreateConditonChanged = false;
        bool m_IsCreateGuildSuccess = false;
        bool m_IsOtherGuildInfoChanged = false;
        bool m_IsGuildDutyChanged = false;

        /// <summary>
        /// Raised when ProcessGuildBaseInfoMessage decides another page should be fetched;
        /// RequestNextPageGuildMemberInfo sends nothing while it is false.
        /// </summary>
        bool m_IsReadyToGetMoreMemebers = false;

        //上一次搜索的关键字
        string m_LastGuildSearchKey = string.Empty;

        /// <summary>
        /// Private, so the only instance comes from GetInstance; the first page to request is 1.
        /// </summary>
        private CGuildManager()
        {
            CurrentPage = 1;
        }
        static CGuildManager s_Instance = null;
        /// <summary>
        /// Creates the instance on the first call and returns that same instance on every later
        /// call.
        /// </summary>
        public static CGuildManager GetInstance()
        {
            if (null != s_Instance)
            {
                return s_Instance;
            }

            s_Instance = new CGuildManager();

            return s_Instance;
        }

        /// <summary>
        /// 创建帮会
        /// </summary>
        /// <param name="guildName">帮会名</param>
        /// <param name="districtID">区域ID(取值范围为枚举类型 enumGuildDistrictID)</param>
        public void RequestCreateGuild(string guildName, enumGuildDistrictID districtID)
        {
            // Every request method uses this layout. The command code is pushed first as an int,
            // the arguments follow in a fixed order, and Flush is called last. Reordering the
            // pushes changes what is read at each position.
            CDataArray dataBuffer = new CDataArray();

            dataBuffer.Push((int)NetCommand.enGNC_Guild_Create);

            dataBuffer.Push(guildName);
            dataBuffer.Push((int)districtID);

            dataBuffer.Flush();
        }
        /// <summary>
        /// 请求数据
        /// </summary>
        public void RequestGuildListData()
        {
            CDataArray dataBuffer = new CDataArray();

            dataBuffer.Push((int)NetCommand.enGNC_Guild_GetAllList);

            // The page number goes before the page size; with CurrentPage 2 and PAGE_SIZE 6 the
            // message carries 2 and then 6.
            dataBuffer.Push(CurrentPage);
            dataBuffer.Push(PAGE_SIZE);

            dataBuffer.Flush();
        }
        /// <summary>
        /// 向指定玩家发送入帮邀请
        /// </summary>
        /// <param name="beInvitedUser">被邀请玩家ID</param>
        /// <param name="appendMsg">附加信息</param>
        public void InviteJoinInGuild(long beInvitedUser, string appendMsg)
        {
            CDataArray dataBuffer = new CDataArray();

            dataBuffer.Push((int)NetCommand.enGNC_Guild_InviteJoinIn);

            dataBuffer.Push(beInvitedUser);
            dataBuffer.Push(appendMsg);

            dataBuffer.Flush();
        }
        /// <summary>
        /// 对请求入帮的邀请做出接受或拒绝的响应
        /// </summary>
        public void AckInviteJoinInGuild(bool result,CDataArray userData)
        {
            // A null payload sends nothing and leaves the invitation list untouched.
            if (null == userData)
	        {
                return;
	        }

            CDataArray dataBuffer = new CDataArray();

            dataBuffer.Push((int)NetCommand.enGNC_Guild_ConfirmJoinIn);

            // userData is read at fixed positions. The int at index 1 is echoed back first, and
            // the long at index 3 is the inviter ID, which is both sent and used as the key for
            // removal.
            dataBuffer.Push(userData.GetInt(1, 0));            
            dataBuffer.Push(result ? 1 : 0);//0拒绝 1接受
            dataBuffer.Push(userData.GetLong(3, 0));//邀请这的ID

            // The invitation is removed after the reply is flushed, whether it was accepted or
            // rejected.
            dataBuffer.Flush();

            //删除这条被邀请者的信息
            GetInstance().InvitorList.RemoveTask(userData.GetLong(3, 0));
        }
        /// <summary>
        /// 请求入帮
        /// </summary>
        /// <param name="guildID">请求入帮的帮会ID</param>
        /// <param name="isApply">true表示申请入帮  false表示直接入帮</param>
        public void RequestJoinInGuild(int guildID,bool isApply)
        {
            CDataArray dataBuffer = new CDataArray();

            // isApply true sends the apply command and false sends the direct join command; the
            // guild ID follows in both cases.
            dataBuffer.Push(isApply ? (int)NetCommand.enGNC_Guild_ApplyJoinIn : (int)NetCommand.enGNC_Guild_JoinIn);
            dataBuffer.Push(guildID);

            dataBuffer.Flush();
        }
        /// <summary>
        /// 帮主禅让职位  或 帮主副帮主升降级操作
        /// </summary>
        /// <param name="destUserID">目标成员ID</param>
        /// <param name="option">操作类型</param>
        public void DistributeGuildRight(long destUserID,int option)
        {
            CDataArray dataBuffer = new CDataArray();

            dataBuffer.Push((int)NetCommand.enGNC_Guild_Right);

            dataBuffer.Push(destUserID);
            // option is passed through as an int with no range check.
            dataBuffer.Push(option);

            dataBuffer.Flush();
        }
        /// <summary>
        /// 开除指定帮会成员
        /// </summary>
        /// <param name="destUserID">目标成员ID</param>
        public void ExpelGuildMember(long destUserID)
        {
            CDataArray dataBuffer = new CDataArray();

            dataBuffer.Push((int)NetCommand.enGNC_Guild_Reject);

            dataBuffer.Push(destUserID);

            dataBuffer.Flush();
        }
        /// <summary>
        /// 帮主转移帮主之位
        /// </summary>
        /// <param name="destUserID">目标成员ID</param>
        public void TransferGuildOwner(long destUserID)
        {
            CDataArray dataBuffer = new CDataArray();

            dataBuffer.Push((int)NetCommand.enGNC_Guild_Transfer);

            dataBuffer.Push(destUserID);

            dataBuffer.Flush();
        }
        /// <summary>
        /// 解散帮会
        /// </summary>
        /// <param name="bReally">true 为直接解散  false为取消解散帮会操作</param>
        public void DissolveSelfGuild(bool bReally)
        {
            CDataArray dataBuffer = new CDataArray();

            // Only a command code is sent, with no argument: bReally true picks the dissolve
            // command and false the cancel command.
            dataBuffer.Push(bReally ? (int)NetCommand.enGNC_Guild_Dissolve : (int)NetCommand.enGNC_Guild_CancelDissolve);

            dataBuffer.Flush();
        }
        /// <summary>
        /// 离开自己所在的帮会
        /// </summary>
        public void QuitSelfGuild()
        {
            CDataArray dataBuffer = new CDataArray();

            dataBuffer.Push((int)NetCommand.enGNC_Guild_Quit);
            dataBuffer.Flush();
        }
        /// <summary>
        /// 帮会公告操作
        /// </summary>
        /// <param name="content">公告内容</param>
        public void GuildNoticeManage(string content)
        {
            CDataArray dataBuffer = new CDataArray();

            dataBuffer.Push((int)NetCommand.enGNC_Guild_Notice);

            dataBuffer.Push(content);

            dataBuffer.Flush();
        }
        /// <summary>
        /// 帮会目标信号发送
        /// </summary>
        public void SearchTargetGuild(string searchKey)
        {
            CDataArray dataBuffer = new CDataArray();

            dataBuffer.Push((int)NetCommand.enGNC_Guild_Search);

            dataBuffer.Push(searchKey);

            dataBuffer.Flush();
        }
        /// <summary>
        /// 请求本帮会基本信息
        /// </summary>
        public void RequestGuildBaseInfo()
        {
            CDataArray dataBuffer = new CDataArray();

            // Same command as the overload that takes a guild ID, but no ID is pushed after it;
            // the two forms differ only in that trailing argument.
            dataBuffer.Push((int)NetCommand.enGNC_Guild_Overview);

            dataBuffer.Flush();
        }
        /// <summary>
        /// 请求查看指定的帮会信息
        /// </summary>
        /// <param name="guildID">需要查看的帮会ID</param>
        public void RequestGuildBaseInfo(int guildID)
        {
            CDataArray dataBuffer = new CDataArray();

            dataBuffer.Push((int)NetCommand.enGNC_Guild_Overview);
            dataBuffer.Push(guildID);

            dataBuffer.Flush();
        }
        /// <summary>
        /// 请求本帮会所有成员信息
        /// </summary>
        public void RequestGuildMemberInfo()
        {
            CDataArray dataBuffer = new CDataArray();

            dataBuffer.Push((int)NetCommand.enGNC_Guild_All);

            dataBuffer.Flush();
        }
        /// <summary>
        /// 请求本帮会公告信息
        /// </summary>
        public void RequestGuildNoticeInfo()
        {
            CDataArray dataBuffer = new CDataArray();

            dataBuffer.Push((int)NetCommand.enGNC_Guild_GetNotice);

            dataBuffer.Flush();
        }
        /// <summary>
        /// 请求获取帮会最新动态信息
        /// </summary>
        public void RequestGuildLogInfo()
        {
            CDataArray dataBuffer = new CDataArray();

            dataBuffer.Push((int)NetCommand.enGNC_Guild_Log);

            dataBuffer.Flush();
        }
        /// <summary>
        /// 设定帮会个性签名
        /// </summary>
        /// <param name="content">签名内容</param>
        public void GuildSignatureManage(string content)
        {
            CDataArray dataBuffer = new CDataArray();

            dataBuffer.Push((int)NetCommand.enGNC_GuidSignature_Set);

            dataBuffer.Push(content);

            dataBuffer.Flush();
        }
        /// <summary>
        /// 请求帮会入帮请求列表
        /// </summary>
        public void OpenRequestJoinInList()
        {
            CDataArray dataBuffer = new CDataArray();

            dataBuffer.Push((int)NetCommand.enGNC_Guild_GetJoinIn);

            dataBuffer.Flush();
        }
        /// <summary>
        /// 处理入帮请求
        /// </summary>
        public void ProcessJoinInRequest(long destUserID,bool bAllowed)
        {
            CDataArray dataBuffer = new CDataArray();

            dataBuffer.Push((int)NetCommand.enGNC_Guild_ConfirmJoinok);

            dataBuffer.Push(destUserID);
            // The decision follows the applicant's ID and is sent as 1 for allowed or 0 for
            // refused.
            dataBuffer.Push(bAllowed ? 1 : 0);

            dataBuffer.Flush();
        }
        /// <summary>
        /// 每日签到
        /// </summary>
        public void SendSignInRequest()
        {
            CDataArray dataBuffer = new CDataArray();

            dataBuffer.Push((int)NetCommand.enGNC_Guild_SingIn);
            dataBuffer.Flush();
        }
        /// <summary>
        /// 获取创建帮会条件
        /// </summary>
        public void GetCreateGuildCondtion()
        {
            CDataArray dataBuffer = new CDataArray();

            dataBuffer.Push((int)NetCommand.enGNC_Guild_Create_Condition);
            dataBuffer.Flush();
        }

        /// <summary>
        /// 对当前帮会列表排序
        /// </summary>
        public void SortGuildList()
        {
            // An empty list is not sorted. The order comes from _SortFunctor, which puts guilds
            // marked IsBeApplying first.
            if (0 != m_GuildList.Count)
            {
                m_GuildList.Sort(_SortFunctor);
            }
        }
        /// <summary>
        /// 添加帮会
        /// </summary>
        /// <returns>true 成功  false 失败</returns>
        public bool AddGuild(CGuildData dataVal)
        {
            // Rejects null data and any guild ID of zero or below. This matches IsAlreayInGuild,
            // which treats 0 as not being in a guild.
            if (null == dataVal || 0 >= dataVal.GuildID)
            {
                return false;
            }

            CGuild curGuild = GetGuildByID(dataVal.GuildID);
            // An existing ID is not replaced: the call returns false and the stored guild keeps
            // its old data. UpdateGuild is the path that overwrites.
            if (null != curGuild)
            {
                return false;
            }

            // New guilds are appended without sorting, so the list keeps the order received until
            // SortGuildList or UpdateGuild sorts it.
            CGuild newGuild = new CGuild(dataVal);

            m_GuildList.Add(newGuild);

            return true;
        }
        /// <summary>
        /// 删除帮会
        /// </summary>
        /// <param name="guildID">帮会ID</param>
        /// <returns>true 成功 false 失败</returns>
        public bool DelGuild(long guildID)
        {
            CGuild delSrc = GetGuildByID(guildID);
            if (null == delSrc)
            {
                return false;
            }

            // The guild's own sub-lists are cleared before it is dropped. Remove returns true here
            // because the object was just found in the same list.
            delSrc.ClearAll();

            return m_GuildList.Remove(delSrc);
        }      
        /// <summary>
        /// 清空所有
        /// </summary>
        public bool ClearAll()
        {
            int guildCount = m_GuildList.Count;

            if (0 == guildCount)
            {
                return true;
            }

            // guildCount is taken before the loop and the list is cleared only afterwards, so
            // every index stays valid while each guild clears its sub-lists.
            for (int guildIndex = 0; guildIndex < guildCount; ++guildIndex)
            {
                CGuild curGuild = GetGuildByIndex(guildIndex);
                if (null != curGuild)
                {
                    //清除所有子表单
                    curGuild.ClearAll();
                }
            }

            //清除主表单
            m_GuildList.Clear();

            // Returns true in both branches, so callers cannot tell an empty list from a cleared
            // one.
            return true;
        }
        /// <summary>
        /// 更新帮会信息
        /// </summary>
        public bool UpdateGuild(CGuildData dataVal,bool isFirstTime)
        {
            if (null == dataVal || 0 >= dataVal.GuildID)
            {
                return false;
            }

            // An unknown guild is added rather than updated. A known one has its data replaced,
            // the list re-sorted and IsGuildDataUpdate raised. A newly added guild triggers
            // neither the sort nor the flag.
            CGuild curGuild = GetGuildByID(dataVal.GuildID);
            if (null == curGuild)
            {
                AddGuild(dataVal);
            }
            else
            {
                curGuild.Data = dataVal;
                m_GuildList.Sort(_SortFunctor);

                m_IsGuildDataUpdate = true;
            }

            // On the first update the guild is marked as having its base info. After an add,
            // curGuild is still null and is looked up again; that lookup succeeds because the ID
            // already passed AddGuild's checks.
            if (isFirstTime)
            {
                if (null == curGuild)
                {
                    curGuild = GetGuildByID(dataVal.GuildID);
                }
                curGuild.IsBaseInfoReady = true;
            }

            return true;
        }
        /// <summary>
        /// 更新自己帮会成员信息
        /// </summary>
        /// <param name="userID">目标成员ID</param>
        /// <param name="fieldName">字段名称</param>
        /// <param name="value">对应字段值</param>
        public bool UpdateGuildMemberInfo(long userID, string fieldName, string value)
        {
            // Only members of the player's own guild can be changed. Returns false when that guild
            // is not loaded or the user is not one of its members.
            CGuild curGuild = GetSelfGuild();
            if (null == curGuild)
            {
                return false;
            }

            CGuildRole curMember = curGuild.GetGuildMember(userID);
            if (null == curMember)
            {
                return false;
            }
            
            // fieldName must not be null, because ToLower is called on it. Matching ignores case,
            // so "Duty" and "duty" both hit the first case. Unknown names return false without
            // changing anything.
            switch (fieldName.ToLower())    
            {
                case "duty":                        
                        // value must parse as an int: Convert.ToInt32 throws on non-numeric text
                        // and returns 0 for null.
                        curMember.Data.Duty = System.Convert.ToInt32(value);
                    break;
                case "decrease":
                        // value is ignored here; DelMember is called with the user ID.
                        curGuild.DelMember(userID);
                    break;
                case "transfer":
                        // The owner name is set before any duty changes, so it changes even when
                        // the player's own role is not found and no duty is touched.
                        curGuild.Data.OwnerName = curMember.Data.Name;
                        CGuildRole self = GetSelfInfo();
                        if (null != self)
                        {
                            // Duties change according to the player's own role. A president hands
                            // the post to the target and becomes a member. For a vice president or
                            // member, the current master is demoted and the target promoted. Any
                            // other duty value leaves duties unchanged.
                            switch ((enumGuildIndentity)self.Data.Duty)
                            {
                                case enumGuildIndentity.enumGuildIndentity_President:
                                    {
                                        curMember.Data.Duty = (int)enumGuildIndentity.enumGuildIndentity_President;
                                        self.Data.Duty = (int)enumGuildIndentity.enumGuildIndentity_Member;
                                       //万兽宫 放弃帮会，删除万兽宫图腾标识
                                        CDataArray dataBuffer = new CDataArray();
                                        if (null != dataBuffer)
                                        {
                                            // A buffer holding the single value 6 is passed to
                                            // DeleteSigns; the other branch makes the same call.
                                            dataBuffer.Push(6);
                                            CSignsManager.GetInstance().DeleteSigns(dataBuffer);
                                        }
                                        
                                    } break;
                                case enumGuildIndentity.enumGuildIndentity_VicePresident:
                                case enumGuildIndentity.enumGuildIndentity_Member:
                                    {
                                        // The master is looked up before the target is promoted,
                                        // so GetGuildMaster still returns the old president. The
                                        // sign deletion runs only when such a master is found, but
                                        // the target is promoted either way.
                                        CGuildRole GuildMaster = GetSelfGuildMaster();
                                        if (null != GuildMaster)
                                        {
                                            GuildMaster.Data.Duty = (int)enumGuildIndentity.enumGuildIndentity_Member;
                                            //万兽宫 放弃帮会，删除万兽宫图腾标识
                                            CDataArray dataBuffer = new CDataArray();
                                            if (null != dataBuffer)
                                            {
                                                dataBuffer.Push(6);
                                                CSignsManager.GetInstance().DeleteSigns(dataBuffer);
                                            }
                                        }
                                        curMember.Data.Duty = (int)enumGuildIndentity.enumGuildIndentity_President;
                                    }
                                    break;
                            }
                        }
                    break;
                case "add_contribution":
                        // ConValue is overwritten with the parsed value, not added to it.
                        curMember.Data.ConValue = System.Convert.ToInt32(value);
                    break;
                case "sign_in_ok":
                        // These two flags are only ever set to true here, and value is ignored.
                        curMember.Data.IsSignIn = true;
                    break;
                case "concern_ok":
                        curMember.Data.IsConcern = true;
                    break;
                default:
                    return false;
            }

            return true;
        }
        /// <summary>
        /// 获取帮会个数
        /// </summary>
        public int GetGuildCount()
        {
            return m_GuildList.Count;
        }
        /// <summary>
        /// 根据ID获取具体帮会对象引用
        /// </summary>
        public CGuild GetGuildByID(long guildID)
        {
            // Returns the first guild whose ID equals guildID, or null when none match or the list
            // is empty.
            if (0 == m_GuildList.Count)
            {
                return null;
            }

            return m_GuildList.Find((CGuild curGuild) =>
                {
                    return curGuild.GuildID == guildID;
                });
        }
        /// <summary>
        /// 根据指定序号获取帮会
        /// </summary>
        public CGuild GetGuildByIndex(int index)
        {
            if (0 == m_GuildList.Count)
            {
                return null;
            }

            // Out-of-range indexes return null instead of throwing; for example, index 6 on a list
            // of 6 guilds returns null.
            if (index < 0 || index >= m_GuildList.Count)
            {
                return null;
            }

            return m_GuildList[index];
        }

        /// <summary>
        /// 通过用户ID获取他所在帮会 
        /// 注意:主要作为 玩家跟进前调用函数之用，功效不怎么高
        /// </summary>
        /// <param name="userID">需要检测的用户ID</param>
        /// <returns>成功 返回帮会 失败返回null</returns>
        public CGuild GetGuildByUserID(long userID)
        {
            int guildCount = m_GuildList.Count;
            if (0 == guildCount)
            {
                return null;
            }

            // Linear search over every guild's member list. The first guild containing the user is
            // returned, so the cost grows with the number of guilds times the member lookup.
            for (int guildIndex = 0; guildIndex < guildCount; ++guildIndex)
            {
                CGuild tmpGuild = GetGuildByIndex(guildIndex);
                if (null == tmpGuild)
                {
                    continue;
                }

                CGuildRole curRole = tmpGuild.GetGuildMember(userID);
                if (null != curRole)
                {
                    return tmpGuild;
                }
            }

            return null;
        }

        /// <summary>
        /// 是否具有帮会管理当前帮会的权限
        /// </summary>
        public bool IsGuildMananger()
        {
            CGuild myGuild = GetSelfGuild();

            if (null == myGuild)
            {
                return false;
            }

            CGuildRole curRole = GetSelfInfo();
            if (null == curRole)
            {
                return false;
            }

            // Only president and vice president count as managers; a plain member or any unknown
            // duty returns false.
            if (curRole.Data.Duty == (int)enumGuildIndentity.enumGuildIndentity_President ||
                curRole.Data.Duty == (int)enumGuildIndentity.enumGuildIndentity_VicePresident)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 是否已经加入了帮会(跟服务器数据关联)
        /// </summary>
        public bool IsAlreayInGuild()
        {
            // Reads the main role's server-side GuildId property. Any nonzero ID counts, whether
            // or not that guild is in m_GuildList.
            int selfGuildID = IHelp.GetMainRole().GetNetProperty().GetInt("GuildId", 0);
            return 0 != selfGuildID;
        }
        /// <summary>
        /// 获取自己所在的帮会
        /// </summary>
        /// <returns>成功返回帮会引用  失败返回null</returns>
        public CGuild GetSelfGuild()
        {        
            // Returns null when the player has no guild (ID 0, which AddGuild never stores). It
            // also returns null when the guild's data has not yet been loaded into the list.
            long selfGuildID = IHelp.GetMainRole().GetNetProperty().GetInt("GuildId", 0);//获取自己所在帮会ID
            return GetGuildByID(selfGuildID);//获取自己帮会对象
        }
        /// <summary>
        /// 获取自己在帮会中的信息
        /// </summary>
        /// <returns>成功返回成员对象 失败返回null</returns>
        public CGuildRole GetSelfInfo()
        {
            CGuild curGuild = GetSelfGuild();
            // Looks up the main role's user ID among the own guild's members; the result is null
            // if either the guild or the membership is missing.
            return (null == curGuild) ? null : curGuild.GetGuildMember(IHelp.GetMainRole().GetUserId());
        }
        /// <summary>
        /// 获取自己帮会中的帮主信息
        /// </summary>
        /// <returns>成功返回成员对象 失败返回null</returns>
        public CGuildRole GetSelfGuildMaster()
        {
            CGuild curGuild = GetSelfGuild();

            return (null == curGuild) ? null : curGuild.GetGuildMaster();
        }
        /// <summary>
        /// 获取区域名称
        /// </summary>
        public string GetDistrictName(enumGuildDistrictID destID)
        {
            // Each district value maps to one text key; any other value returns an empty string.
            switch (destID)
            {
                case enumGuildDistrictID.enumGuildDistrictID_East:
                    {
                        return CTextHelp.GetInstance().GetText("guild_district_east");
                    }
                case enumGuildDistrictID.enumGuildDistrictID_South:
                    {
                        return CTextHelp.GetInstance().GetText("guild_district_south");
                    }
                case enumGuildDistrictID.enumGuildDistrictID_West:
                    {
                        return CTextHelp.GetInstance().GetText("guild_district_west");
                    }
                case enumGuildDistrictID.enumGuildDistrictID_North:
                    {
                        return CTextHelp.GetInstance().GetText("guild_district_north");
                    }
                case enumGuildDistrictID.enumGuildDistrictID_Center:
                    {
                        return CTextHelp.GetInstance().GetText("guild_district_center");
                    }
                default:
                    break;
            }

            return string.Empty;
        }
        /// <summary>
        /// 获取当前用户所处的身份文本描述
        /// </summary>
        public string GetDutyName(int duty)
        {
            // The duty is cast to enumGuildIndentity; values outside the three known duties return
            // an empty string.
            switch ((enumGuildIndentity)duty)
            {
                case enumGuildIndentity.enumGuildIndentity_President:
                    {
                        return CTextHelp.GetInstance().GetText("guild_duty_president");

                    }
                case enumGuildIndentity.enumGuildIndentity_VicePresident:
                    {
                        return CTextHelp.GetInstance().GetText("guild_duty_vicepresident");
                    }
                case enumGuildIndentity.enumGuildIndentity_Member:
                    {
                        return CTextHelp.GetInstance().GetText("guild_duty_member");
                    }
                default:
                    {
                        return string.Empty;
                    }
            }
        }
        /// <summary>
        /// 当前玩家是否处在编辑
        /// </summary>
        public bool IsInEditState()
        {
            // Only a value of exactly 1 counts as editing; a missing property reads as 0 and
            // returns false.
            int editState = IHelp.GetMainRole().GetUserProperty().GetInt("IsGuildEdit", 0);
            return 1 == editState;
        }
        /// <summary>
        /// 设置创建条件
        /// </summary>
        public bool SetCreateCondtion(int gold,int level,int length)
        {
            // The condition object is created on first use and then overwritten field by field, so
            // the method returns true once that object exists.
            if (null == m_CreateCondition)
            {
                m_CreateCondition = new CCreateCondition();
            }

            if (null != m_CreateCondition)
            {
                m_CreateCondition.NeedGold = gold;
                m_CreateCondition.NeedLevel = level;
                m_CreateCondition.NameLength = length;

                return true;
            }

            return false;
        }
        /// <summary>
        /// 请求下一页帮会列表
        /// </summary>
        public void RequestNextPageGuildMemberInfo()
        {
            // Does nothing unless the last list reply set IsReadyToGetMoreMembers. Otherwise the
            // state switches to base info and the page in CurrentPage is requested, so CurrentPage
            // must already hold the next page.
            if (IsReadyToGetMoreMembers)
            {
                GetInstance().GuildListState = enumGuildListState.GUILD_LIST_BASE_INFO;
                RequestGuildListData();
            }
        }

        public ITaskBase<long> InvitorList { get { return m_InvitorList; } }

        /// <summary>
        /// Before SetCreateCondtion runs, each read returns a new default object that is not
        /// stored, so changes made to it are lost.
        /// </summary>
        public CCreateCondition GetCreateCondtion { get { return null == m_CreateCondition ? new CCreateCondition() : m_CreateCondition; } }

        public int ActiveGuildID { get { return m_ActiveGuildID; } set { this.m_ActiveGuildID = value; } }

        public bool IsGuildListChanged { get { return m_IsGuildListChanged; } set { this.m_IsGuildListChanged = value; } }
        public bool IsGuildListChangedReady { get { return m_IsGuildListChangedReady; } set { this.m_IsGuildListChangedReady = value; } }
        public bool IsSelfGuildBaseChanged { get { return m_IsSelfGuildBaseChanged; } set { this.m_IsSelfGuildBaseChanged = value; } }
        public bool IsSelfGuildMemberChanged { get { return m_IsSelfGuildMemberChanged; } set { this.m_IsSelfGuildMemberChanged = value; } }
        public bool IsSelfGuildLogChanged { get { return m_IsSelfGuildLogChanged; } set { this.m_IsSelfGuildLogChanged = value; } }
        public bool IsSelfJoinInRequestChanged { get { return m_IsSelfJoinInRequestChanged; } set { this.m_IsSelfJoinInRequestChanged = value; } }
        public bool IsCreateConditonChanged { get { return m_IsCreateConditonChanged; } set { this.m_IsCreateConditonChanged = value; } }
        public bool IsCreateGuildSuccess { get { return m_IsCreateGuildSuccess; } set { this.m_IsCreateGuildSuccess = value; } }
        public bool IsOtherGuildInfoChanged { get { return m_IsOtherGuildInfoChanged; } set { this.m_IsOtherGuildInfoChanged = value; } }
        public bool IsGuildDutyChanged { get { return m_IsGuildDutyChanged; } set { this.m_IsGuildDutyChanged = value; } }
        public bool IsReadyToGetMoreMembers { get { return m_IsReadyToGetMoreMemebers; } set { this.m_IsReadyToGetMoreMemebers = value; } }
        public bool IsGuildDataUpdate { get { return m_IsGuildDataUpdate; } set { this.m_IsGuildDataUpdate = value; } }

        public enumGuildListState GuildListState { get { return m_GuildListState; } set { this.m_GuildListState = value; } }
        public bool IsGuildIDChanged { get { return m_IsGuildIDChanged; } set { this.m_IsGuildIDChanged = value; } }

        /// <summary>
        /// 上一次搜索关键字
        /// </summary>
        public string LastGuildSearchKey { get { return m_LastGuildSearchKey; } set { this.m_LastGuildSearchKey = value; } }

        /// <summary>
        /// Nulls sort first. Otherwise guilds with IsBeApplying get key 1 and come before the
        /// others, which get key 2; comparing an applying guild with a non-applying one gives -1.
        /// Equal keys compare as 0, and List.Sort is not stable, so such guilds may swap order on
        /// each sort.
        /// </summary>
        private static int _SortFunctor(CGuild lth, CGuild rth)
        {
            if (null == lth)
            {
                return null == rth ? 0 : -1;
            }

            if (null == rth)
            {
                return 1;
            }
        
            int processFlagL = lth.Data.IsBeApplying ? 1 : 2;
            int processFlagR = rth.Data.IsBeApplying ? 1 : 2;

            return processFlagL.CompareTo(processFlagR);
        }
        /// <summary>
        /// 帮会列表数据处理
        /// </summary>
        public void ProcessGuildBaseInfoMessage(CDataArray dataBuffer)
        {
            if (null == dataBuffer)
            {
                return;
            }

            // Indexes start at 1 because each ++MsgFlag moves to the next field. The header takes
            // page, total and count at indexes 1 to 3, and the first guild starts at 4.
            int MsgFlag = 0;
            int CurPage = dataBuffer.GetInt(++MsgFlag, 0);
            int dataTotal = dataBuffer.GetInt(++MsgFlag, 0);
            int curValue = dataBuffer.GetInt(++MsgFlag, 0);

            // A reply while CurrentPage is 1 starts a fresh list. Later pages are appended, and
            // AddGuild skips IDs that are already present.
            if (GetInstance().CurrentPage == 1)
            {
                GetInstance().ClearAll();
            }

            // Each guild uses ten consecutive fields in this order, so with 2 guilds the reads run
            // from index 4 to 23. The field order must match the sender exactly.
            for (int guildIndex = 0; guildIndex < curValue; ++guildIndex)
            {
                CGuildData curGuildData = new CGuildData();

                curGuildData.GuildID = dataBuffer.GetInt(++MsgFlag, 0);
                curGuildData.PhotoID = dataBuffer.GetLong(++MsgFlag, 0);
                curGuildData.GuildName = dataBuffer.GetWideStr(++MsgFlag, string.Empty);
                curGuildData.GuildLevel = dataBuffer.GetInt(++MsgFlag, 0);
                curGuildData.OwnerName = dataBuffer.GetWideStr(++MsgFlag, string.Empty);
                curGuildData.DistrictID = dataBuffer.GetInt(++MsgFlag, 0);
                curGuildData.CurMemberCount = dataBuffer.GetInt(++MsgFlag, 0);
                curGuildData.MaxMemberCount = dataBuffer.GetInt(++MsgFlag, 0);
                // Only the exact value 1 counts as applying; any other value, including a missing
                // field read as 0, gives false.
                curGuildData.IsBeApplying = 1 == dataBuffer.GetInt(++MsgFlag, 0);
                curGuildData.CreateDate = dataBuffer.GetWideStr(++MsgFlag, string.Empty);

                GetInstance().AddGuild(curGuildData);
            }

            GetInstance().IsGuildListChanged = true;
            // True when the reported total does not exceed this message's count, false otherwise.
            // For example, total 6 with 6 entries gives true, and total 10 with 6 entries gives
            // false.
            GetInstance().IsReadyToGetMoreMembers = (dataTotal > curValue) ? false : true;

            const int MAX_CONTAINER_SIZE = 100;

            // When more members are wanted and the page is below 100, CurrentPage is advanced and
            // that page requested, so the list grows over several replies. Otherwise paging stops,
            // CurrentPage returns to 1, the list is sorted and IsGuildListChangedReady is raised.
            // The cap of 100 bounds how many pages one run can request.
            if (GetInstance().IsReadyToGetMoreMembers && GetInstance().CurrentPage < MAX_CONTAINER_SIZE)
            {
                GetInstance().CurrentPage += 1;            
                GetInstance().RequestNextPageGuildMemberInfo();
    
            }
            else
            {
                GetInstance().CurrentPage = 1;
                GetInstance().SortGuildList();

                GetInstance().IsGuildListChangedReady = true;
            }
        }
        /// <summary>
        /// reseach结果的数据处理
        /// </summary>
        public void ProcessResearchResultMessage(CDataArray dataBuffer)
        {
            if (null == dataBuffer)
            {
                return;
            }

            int MsgFlag = 0;
            int CurPage = dataBuffer.GetInt(++MsgFlag, 0);
            int dataTotal = dataBuffer.GetInt(++MsgFlag, 0);
            int curValue = dataBuffer.GetInt(++MsgFlag, 0);

            // Search results always replace the whole list, whatever CurrentPage holds. Unlike the
            // list handler, this one does not sort, page or raise IsGuildListChangedReady.
            GetInstance().ClearAll();

            for (int guildIndex = 0; guildIndex < curValue; ++guildIndex)
            {
                CGuildData curGuildData = new CGuildData();
                // Same ten-field layout per guild as ProcessGuildBaseInfoMessage, starting at
                // index 4 after the three header fields.
                curGuildData.GuildID = dataBuffer.GetInt(++MsgFlag, 0);
                curGuildData.PhotoID = dataBuffer.GetLong(++MsgFlag, 0);
                curGuildData.GuildName = dataBuffer.GetWideStr(++MsgFlag, string.Empty);
                curGuildData.GuildLevel = dataBuffer.GetInt(++MsgFlag, 0);
                curGuildData.OwnerName = dataBuffer.GetWideStr(++MsgFlag, string.Empty);
                curGuildData.DistrictID = dataBuffer.GetInt(++MsgFlag, 0);
                curGuildData.CurMemberCount = dataBuffer.GetInt(++MsgFlag, 0);
                curGuildData.MaxMemberCount = dataBuffer.GetInt(++MsgFlag, 0);
                curGuildData.IsBeApplying = 1 == dataBuffer.GetInt(++MsgFlag, 0);
                curGuildData.CreateDate = dataBuffer.GetWideStr(++MsgFlag, string.Empty);

                GetInstance().AddGuild(curGuildData);
            }

            GetInstance().IsGuildListChanged = true;
        }
    }
}
