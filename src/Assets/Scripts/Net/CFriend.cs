/*
 * Keeps the player's three friend lists in one lazily created instance, indexed by enumFriendType
 * values 0 to 2. Beside each list it keeps an online count, a sent flag and a flag saying the
 * server has delivered everything. Every add, update and delete changes the online count by the
 * difference of an offline/online bit instead of recounting, then resorts the list with
 * CCompareRoleOnline and raises s_Changed for the UI to poll. SendServerListRequest asks for one
 * page per list and does not send again for that list until DelFriendAll clears the sent flags.
 */
using ZaldaDor.Framework.Misc;
using System;
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;

namespace ZaldaDor.Logic
{
    public class CFriendManager
    {
        /// <summary>
        /// Number of entries asked for in each list request; CurrentPage picks which page.
        /// </summary>
        public static readonly int PAGE_SIZE = 500;
        static CFriendManager s_Instance;

        /// <summary>
        /// Indexed by enumFriendType value. Most methods that take a type return early for values
        /// outside 0..2, while DelFriend searches all three lists instead.
        /// </summary>
        List<CFriendInfo>[] s_listFriends;
        /// <summary>
        /// Count of friends in each list whose state is not Offline, kept in step by adding the new
        /// state's online bit minus the old one.
        /// </summary>
        int[] m_listOnLineState;
        /// <summary>
        /// Becomes 1 once a request has been sent for that type; only DelFriendAll resets it to 0.
        /// </summary>
        int[] m_SendState;
        /// <summary>
        /// Set through SetRequestOverFlag once a list is fully loaded; while it is true,
        /// SendServerListRequest sends nothing for that type.
        /// </summary>
        bool[] m_RequestOverFlag;

        bool s_Changed;

        CFriendManager()
        {
            m_listOnLineState = new int[3];
            s_listFriends = new List<CFriendInfo>[3];
            m_SendState = new int[3];
            m_RequestOverFlag = new bool[3];
            for (int i = 0; i < 3; ++i)
            {
                s_listFriends[i] = new List<CFriendInfo>();
                m_listOnLineState[i] = 0;
                m_SendState[i] = 0;
                m_RequestOverFlag[i] = false;
            }

            CurrentPage = 1;

            s_Changed = false;
        }

        public static CFriendManager GetInstance()
        {
            if (s_Instance != null)
                return s_Instance;

            s_Instance = new CFriendManager();
            return s_Instance;
        }

        /// <summary>
        /// Server types are the client enum value plus one, so index 0 becomes 1; ToClientType
        /// undoes this.
        /// </summary>
        public static int ToServerType(enumFriendType type)
        {
            return (int)type + 1;
        }
        public static enumFriendType ToClientType(int friendType)
        {
            return (enumFriendType)(friendType - 1);
        }

        //Requests the current page of the given list from the server.
        public void SendServerListRequest(enumFriendType friendType)
        {
            // Skips invalid types, lists marked complete and lists already requested. The message
            // is code 929, the server type, CurrentPage and PAGE_SIZE, pushed in that order and
            // then flushed.
            int nType = (int)friendType;
            if (nType < 0 || nType >= 3)
                return;

            if (IsRequestOverAlready(friendType))
                return;

            if (m_SendState[nType] == 0)
            {
                m_SendState[nType] = 1;
                CDataArray req = new CDataArray();
                req.Push(929);
                req.Push(ToServerType(friendType));
                req.Push(CurrentPage);
                req.Push(PAGE_SIZE);
                req.Flush();
            }
        }

        #region set&get
        public bool IfChanged()
        {
            return s_Changed;
        }
        public void SetChanged(bool b)
        {
            s_Changed = b;
        }

        /*
        * @param [nOnline] - The friend's online state.
        * @param [ret] - True if the state is changed.
        */
        public bool SetFriendState(long userID, enumOnlineState nOnline)
        {
            // FindFriend overwrites Type with the index of the list holding the first match,
            // searched in the order 0, 1, 2.
            enumFriendType Type = enumFriendType.enumFriendType_Max;
            CFriendInfo pFriend = FindFriend(userID, ref Type);
            if (null == pFriend)
            {
                IHelp.GetLogManager().LogFile("[Error] : CFriendManager.SetFriendState Can't Find UserID" + userID.ToString());
                return false;
            }

            // Only offline versus any other state counts here: Offline to InLobby adds 1, InLobby
            // to InDance adds 0, and InDance to Offline subtracts 1.
            int OldState = (pFriend._OnlineState == enumOnlineState.enumOnlineState_Offline ? 0 : 1);
            int NewState = (nOnline == enumOnlineState.enumOnlineState_Offline ? 0 : 1);

            m_listOnLineState[(int)Type] += NewState - OldState;

            pFriend._OnlineState = nOnline;
            // The online state is a sort key, so the list is resorted after every state change.
            SortOnline(pFriend._FriendType);
            SetChanged(true);

            // The chat manager is told after the local list is updated, whether or not the online
            // bit changed.
            CChatManager.GetInstance().RefreshOnlineState(userID, nOnline);

            return true;
        }

        public CFriendInfo FindFriend(long userID, ref enumFriendType type)
        {
            for (int j = 0; j < 3; ++j)
            {
                for (int i = 0; i < s_listFriends[j].Count; i++)
                {
                    if (userID == s_listFriends[j][i]._userID)
                    {
                        type = (enumFriendType)j;
                        return s_listFriends[j][i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A case-sensitive match through string.Compare; returns the first hit in list order 0, 1,
        /// 2.
        /// </summary>
        public CFriendInfo FindFriend(string name)
        {
            for (int j = 0; j < 3; ++j)
            {
                for (int i = 0; i < s_listFriends[j].Count; i++)
                {
                    if (string.Compare(s_listFriends[j][i]._name, name) == 0)
                    {
                        return s_listFriends[j][i];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// 获取指定类型好友的数量
        /// </summary>
        /// <param name="type">好友类型</param>
        /// <returns></returns>
        public int GetFriendCount(enumFriendType type)
        {
            int nType = (int)type;
            if (nType < 0 || nType >= 3)
            {
                return 0;
            }

            return s_listFriends[nType].Count;
        }

        /// <summary>
        /// 获取指定类型在线好友的数量
        /// </summary>
        /// <param name="type">好友类型</param>
        /// <returns></returns>
        public int GetFriendOnLineCount(enumFriendType type)
        {
            int nType = (int)type;
            if (nType < 0 || nType >= 3)
            {
                return 0;
            }

            return m_listOnLineState[nType];
        }

        /// <summary>
        /// 根据下标获取指定类型的好友
        /// </summary>
        /// <param name="type">好友类型</param>
        /// <param name="nIndex">下标</param>
        /// <returns></returns>
        public CFriendInfo GetFriend(enumFriendType type, int nIndex)
        {
            int nType = (int)type;
            if (nType < 0 || nType >= 3)
            {
                return null;
            }

            if (0 > nIndex || s_listFriends[nType].Count <= nIndex)
                return null;

            return s_listFriends[nType][nIndex];
        }

        /// <summary>
        /// 根据用户id获取指定类型的好友
        /// </summary>
        /// <param name="type">好友类型</param>
        /// <param name="userID">用户id</param>
        /// <returns></returns>
        public CFriendInfo GetFriend(enumFriendType type, long userID)
        {
            int nType = (int)type;
            if (nType < 0 || nType >= 3)
            {
                return null;
            }

            return s_listFriends[nType].Find(
                delegate (CFriendInfo curInfo)
                {
                    return curInfo._userID == userID;
                }
                );
        }

        /// <summary>
        /// 根据用户名部分匹配指定类型的好友
        /// </summary>
        /// <param name="type">好友类型</param>
        /// <param name="userNamePartly">用户名部分</param>
        /// <returns>用户名中含有userNamePartly的好友集合</returns>
        public List<CFriendInfo> GetFriend(enumFriendType type, string userNamePartly)
        {
            // Returns null for an invalid type but an empty list when nothing matches; Contains is
            // a case-sensitive substring test, so an empty search string matches every friend.
            int nType = (int)type;
            if (nType < 0 || nType >= 3)
            {
                return null;
            }

            List<CFriendInfo> friends = new List<CFriendInfo>();
            List<CFriendInfo> allFriends = s_listFriends[nType];
            for (int i = 0, length = allFriends.Count; i < length; ++i)
            {
                if (allFriends[i]._name.Contains(userNamePartly))
                {
                    friends.Add(allFriends[i]);
                }
            }

            return friends;
        }

        /// <summary>
        /// 当前页
        /// </summary>
        public int CurrentPage
        {
            // One page number shared by all three lists; the constructor sets it to 1.
            get;
            set;
        }
        #endregion set&get

        #region Delete Add

        /*
        * @Add a friend to array over with same UserID.
        * @param [friend] - The new friend information.
        */
        public void AddFriend(CFriendInfo friend)
        {
            // Types outside 0..2 are ignored, and the changed flag is left as it was.
            int nType = (int)friend._FriendType;
            if (0 <= nType && nType < 3)
            {
                bool bExist = false;
                int nPreState = 0;
                for (int i = 0; i < s_listFriends[nType].Count; i++)
                {
                    // An existing entry with the same id is updated in place through Copy, so
                    // references held elsewhere see the new data, and its old online bit is kept
                    // for the count change.
                    if (friend._userID == s_listFriends[nType][i]._userID)
                    {
                        bExist = true;
                        nPreState = (s_listFriends[nType][i]._OnlineState == enumOnlineState.enumOnlineState_Offline ? 0 : 1);
                        s_listFriends[nType][i].Copy(friend);
                        break;
                    }
                }

                if (!bExist)
                {
                    // Lovers (_isLover 1 or 2) go to the front and everyone else to the end;
                    // SortOnline below reorders the list anyway.
                    if (friend._isLover == 1 || friend._isLover == 2)
                    {
                        s_listFriends[nType].Insert(0, friend);
                    }
                    else
                    {
                        s_listFriends[nType].Add(friend);
                    }
                }

                // A new friend has a previous bit of 0, so it adds 1 only if it is online; an
                // existing online friend updated to Offline subtracts 1.
                int online = (friend._OnlineState == enumOnlineState.enumOnlineState_Offline ? 0 : 1);
                m_listOnLineState[nType] += online - nPreState;

                SortOnline(friend._FriendType);
                SetChanged(true);
            }
        }

        /*
        * @Add recently player list.
        */
        public void AddFriends(CFriendInfo[] friends, enumFriendType Type)
        {
            // Each friend goes to the list named by its own _FriendType; the Type argument only
            // decides which lists are resorted afterwards. Unlike AddFriend, new entries are
            // appended whatever their lover status, and the sort places them.
            for (int i = 0; i < friends.Length; i++)
            {
                int nType = (int)friends[i]._FriendType;
                if (0 <= nType && nType < 3)
                {
                    List<CFriendInfo> friendList = s_listFriends[nType];
                    bool bExist = false;
                    int nPreState = 0;
                    for (int j = 0; j < friendList.Count; j++)
                    {
                        if (friends[i]._userID == friendList[j]._userID)
                        {
                            bExist = true;
                            nPreState = (friendList[j]._OnlineState == enumOnlineState.enumOnlineState_Offline ? 0 : 1);
                            friendList[j].Copy(friends[i]);
                            break;
                        }
                    }
                    int nCurState = (friends[i]._OnlineState == enumOnlineState.enumOnlineState_Offline ? 0 : 1);
                    if (bExist)
                    {
                        m_listOnLineState[nType] += nCurState - nPreState;
                    }
                    else
                    {
                        m_listOnLineState[nType] += nCurState;
                        friendList.Add(friends[i]);
                    }

                    friendList = null;
                }
            }
            
            // enumFriendType_Max resorts all three lists; any other value resorts only that one,
            // and SortOnline ignores values outside 0..2.
            if (Type != enumFriendType.enumFriendType_Max)
            {
                SortOnline(Type);
            }
            else
            {
                SortOnline(enumFriendType.enumFriendType_Friend);
                SortOnline(enumFriendType.enumFriendType_Focused);
                SortOnline(enumFriendType.enumFriendType_Fans);
            }

            SetChanged(true);
			// Runs even for an empty array; the message goes to every component under the UI
			// camera's object, and DontRequireReceiver means it does not fail when nothing handles
			// it.
			UnityEngine.Camera c = CRoot.GetInstance().GetCamera().GetUICamera();
			c.gameObject.BroadcastMessage("OnFriendListInitialized", SendMessageOptions.DontRequireReceiver);
		
		}

        /*
        * @Delete a friend over with same UserID.
        */
        public bool DelFriend(long userID, enumFriendType Type)
        {
            // A type in 0..2 searches only that list and returns false if the id is not there; any
            // other value, such as enumFriendType_Max, searches all three lists and removes the
            // first match.
            int nType = (int)Type;
            if (0 <= nType && nType < 3)
            {
                for (int i = 0; i < s_listFriends[nType].Count; i++)
                {
                    if (userID == s_listFriends[nType][i]._userID)
                    {
                        // The online count drops only when the removed friend was not Offline.
                        int online = (s_listFriends[nType][i]._OnlineState == enumOnlineState.enumOnlineState_Offline ? 0 : 1);
                        m_listOnLineState[nType] -= online;
                        s_listFriends[nType].RemoveAt(i);

                        SetChanged(true);
                        return true;
                    }
                }
            }
            else
            {
                nType = 0;
                for (; nType < 3; ++nType)
                {
                    for (int i = 0; i < s_listFriends[nType].Count; i++)
                    {
                        if (userID == s_listFriends[nType][i]._userID)
                        {
                            int online = (s_listFriends[nType][i]._OnlineState == enumOnlineState.enumOnlineState_Offline ? 0 : 1);
                            m_listOnLineState[nType] -= online;
                            s_listFriends[nType].RemoveAt(i);

                            SetChanged(true);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /*
        * @Delete all friend in the array.
        */
        public void DelFriendAll()
        {
            // Also clears the sent and complete flags, so the next SendServerListRequest for each
            // type is sent again.
            for (int j = 0; j < 3; ++j)
            {
                s_listFriends[j].Clear();
                m_listOnLineState[j] = 0;
                m_SendState[j] = 0;
                m_RequestOverFlag[j] = false;
            }

            // Unlike the other mutators, this clears the changed flag instead of setting it.
            s_Changed = false;
        }

        #endregion Delete Add

        #region Sort

        /// <summary>
        /// Orders lovers first, then by GetPriority of the online state with lower values first,
        /// then by sex; otherwise equal entries compare as 0. List.Sort is not stable, so entries
        /// that compare equal may swap places between sorts.
        /// </summary>
        class CCompareRoleOnline : System.Collections.Generic.IComparer<CFriendInfo>
        {
            public int Compare(CFriendInfo lhs, CFriendInfo rhs)
            {
                // The left side is checked first, so a lover on the left is placed before the
                // right-hand entry.
                if (lhs._isLover == 1 || lhs._isLover == 2)
                {
                    return -1;
                }
                if (rhs._isLover == 1 || rhs._isLover == 2)
                {
                    return 1;
                }

                int nLeftValue = GetPriority(lhs._OnlineState);
                int nRightValue = GetPriority(rhs._OnlineState);

                if (nLeftValue != nRightValue)
                {
                    return (nLeftValue < nRightValue) ? -1 : 1;
                }
                else
                {
                    if (lhs._sex != rhs._sex)
                    {
                        // Reads the main role's property set on every comparison where the sexes
                        // differ, so the result depends on the player's own sex at sort time.
                        if (IHelp.GetMainRole().GetNetProperty().Check("Sex"))
                        {
                            // 如果有Sex字段，性别相异相异时优先排在后面的角色是和自己性别一样的角色。女生排在男生上面，男生排在女生上面。
                            int mySex = IHelp.GetMainRole().GetSex();
                            if (lhs._sex != mySex)
                                return -1;
                            else
                                return 1;
                        }
                        else
                        {
                            // 如果没有Sex属性，只能用传统逻辑，即男生排在女生上面
                            return lhs._sex < rhs._sex ? -1 : 1;
                        }
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// 固定好友排序方式：第一举案齐眉的，第二在线的
        /// </summary>
        public static int GetPriority(enumOnlineState nOnlineState)
        {
            // Lower values rank higher: lobby 0 through PVE 4, Offline 238, and any other state
            // 255, so states not listed here sort below offline friends.
            switch (nOnlineState)    
            {
                case enumOnlineState.enumOnlineState_InLobby:
                    return 0;
                case enumOnlineState.enumOnlineState_WaitDance:
                    return 1;
                case enumOnlineState.enumOnlineState_InDance:
                    return 2;
                case enumOnlineState.enumOnlineState_DanceReady:
                    return 3;
                case enumOnlineState.enumOnlineState_InPVE:
                    return 4;
                case enumOnlineState.enumOnlineState_Offline:
                    return 238;
                default:
                    return 255;
            }
        }
        
        public void SortOnline(enumFriendType type)
        {
            int nType = (int)type;
            if (0 <= nType && nType < 3)
            {
                // Creates a new comparer on each call; the comparer keeps no state between
                // comparisons.
                s_listFriends[nType].Sort(new CCompareRoleOnline());
            }
        }

        /// <summary>
        /// 获取选中了的玩家数量
        /// </summary>
        /// <param name="type">邀请列表类型</param>
        /// <returns></returns>
        public int GetSelectedCount(enumFriendType type)
        {
            // An invalid type returns 0, the same as an empty list.
            int count = 0;
            int nType = (int)type;
            if (0 <= nType && nType < 3)
            {
                List<CFriendInfo> infos = s_listFriends[nType];
                for (int i = 0, count2 = infos.Count; i < count2; ++i)
                {
                    if (infos[i]._IsSelected)
                    {
                        ++count;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// 将指定类型中所有玩家设置为没有选中状态
        /// </summary>
        /// <param name="type">邀请列表类型</param>
        public void SetInviteUnSelectedAll(enumFriendType type)
        {
            int nType = (int)type;
            if (0 <= nType && nType < 3)
            {
                List<CFriendInfo> infos = s_listFriends[nType];
                for (int i = 0, count = infos.Count; i < count; ++i)
                {
                    if (infos[i]._IsSelected)
                    {
                        infos[i]._IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// 重置指定类型的玩家邀请次数
        /// </summary>
        /// <param name="type">邀请列表类型</param>
        public void ResetSendInviteTimesAll(enumFriendType type)
        {
            int nType = (int)type;
            if (0 <= nType && nType < 3)
            {
                List<CFriendInfo> infos = s_listFriends[nType];
                for (int i = 0, count = infos.Count; i < count; ++i)
                {
                    // Reset for every friend of the type, selected or not.
                    infos[i]._SendInviteTimes = 0;
                }
            }
        }

        #endregion Sort

        /// <summary>
        /// 设置获取列表是否已经列表都获取完成的标志
        /// </summary>
        /// <param name="type">好友列表类型</param>
        /// <param name="flag">是否列表都获取完成</param>
        public void SetRequestOverFlag(enumFriendType type, bool flag)
        {
            // Invalid types are ignored here, and IsRequestOverAlready reports false for them.
            int nType = (int)type;
            if (0 > nType || 3 <= nType)
            {
                return;
            }

            m_RequestOverFlag[nType] = flag;
        }

        /// <summary>
        /// 获取指定类型列表获取请求是否已经完成
        /// </summary>
        /// <param name="type">好友列表类型</param>
        /// <returns>是否列表都获取完成 true: 列表都获取完成 false: 列表没有都获取完成</returns>
        public bool IsRequestOverAlready(enumFriendType type)
        {
            int nType = (int)type;
            if (0 > nType || 3 <= nType)
            {
                return false;
            }

            return m_RequestOverFlag[nType];
        }
    }
}
