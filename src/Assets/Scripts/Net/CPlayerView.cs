/*
 * Two lazily created single instances, one for the invite list and one for search results. Each
 * holds a list of CFriendInfo keyed by _userID and a changed flag for the UI to poll. Add updates
 * an existing entry in place or appends a new one, and Pop removes an entry by id. Each table asks
 * the server for its data with a one-value message: 1018 for invites and 1001 for search.
 */
using ZaldaDor.Framework.Misc;
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;

namespace ZaldaDor.Logic
{
    #region InviteTable

    public class CPlayerInviteTable
    {
        List<CFriendInfo> s_listRequest;
        bool s_bChanged;//查看是否有改变

        CPlayerInviteTable()
        {
            s_listRequest = new List<CFriendInfo>();
            s_bChanged = false;
        }
        #region "数据定义"
        static CPlayerInviteTable s_Instance = null;
        public static CPlayerInviteTable GetInstance()
        {
            if (s_Instance != null)
                return s_Instance;

            s_Instance = new CPlayerInviteTable();
            return s_Instance;
        }

        public bool IfChanged()
        {
            return s_bChanged;
        }

        public void SetChanged(bool b)
        {
            s_bChanged = b;
        }

        public int GetCount()
        {
            return s_listRequest.Count;
        }

        public CFriendInfo GetPlayer(int nIndex)
        {
            if (nIndex < 0 || GetCount() <= nIndex)
                return null;

            return s_listRequest[nIndex];
        }


        #endregion "数据定义"

        #region "数据增删改查"

        /// <summary>
        /// Upsert by user id: a match is overwritten through Copy, so its position and object
        /// identity stay the same; otherwise the entry is appended. The changed flag is set in both
        /// cases.
        /// </summary>
        public void Add(CFriendInfo info)
        {
            int nIndex = FindIndex(info._userID);
            if (nIndex == -1)
                s_listRequest.Add(info);
            else
                s_listRequest[nIndex].Copy(info);

            SetChanged(true);
        }
        /// <summary>
        /// An id that is not in the list leaves both the list and the changed flag untouched.
        /// </summary>
        public void Pop(long userID)
        {
            int nIndex = FindIndex(userID);
            if (nIndex != -1)
            {
                s_listRequest.RemoveAt(nIndex);
                SetChanged(true);
            }
        }

        /// <summary>
        /// Clear empties the old list object before a new, empty list replaces it; the changed flag
        /// is set even if the list was already empty.
        /// </summary>
        public void ClearAll()
        {
            s_listRequest.Clear();
            s_listRequest = new List<CFriendInfo>();
			SetChanged( true );
        }
		/// <summary>
		/// Linear scan that returns the first index with this id, or -1 when there is none.
		/// </summary>
		public int FindIndex( long userID )
		{
			for( int i = 0; i < s_listRequest.Count; i++ )
			{
				if( userID == s_listRequest[i]._userID )
					return i;
			}

			return -1;
		}
        #endregion "数据增删改查"

		/// <summary>
		/// The request carries only the message code, with no page or filter values.
		/// </summary>
		public void RequestInviteList()
		{
			CDataArray arraydata  = new CDataArray();
			arraydata.Push( 1018 );
			arraydata.Flush();
		}

        /// <summary>
        /// 获取当前选中的玩家数量
        /// </summary>
        /// <returns></returns>
        public int GetSelectedCount()
        {
            int count = 0;
            for (int i = 0, count2 = s_listRequest.Count; i < count2; ++i)
            {
                if (s_listRequest[i]._IsSelected)
                {
                    ++count;
                }
            }

            return count;
        }

        /// <summary>
        /// 设置所有的玩家为不选中状态
        /// </summary>
        public void SetInviteUnSelectedAll()
        {
            for (int i = 0, count = s_listRequest.Count; i < count; ++i)
            {
                if (s_listRequest[i]._IsSelected)
                {
                    s_listRequest[i]._IsSelected = false;
                }
            }
        }

        /// <summary>
        /// 重置所有玩家的邀请次数
        /// </summary>
        public void ResetSendInviteTimesAll()
        {
            // Every entry is reset, whether or not it is selected.
            for (int i = 0, count = s_listRequest.Count; i < count; ++i)
            {
                s_listRequest[i]._SendInviteTimes = 0;
            }
        }


    }
    #endregion InviteTable


    #region Search

    public class CPlayerSearchTable
    {
        List<CFriendInfo> s_listRequest;
        bool s_bChanged;//查看是否有改变

        CPlayerSearchTable()
        {
            s_listRequest = new List<CFriendInfo>();
            s_bChanged = false;
        }

        #region "数据定义"
        static CPlayerSearchTable s_Instance = null;
        public static CPlayerSearchTable GetInstance()
        {
            if (s_Instance != null)
                return s_Instance;

            s_Instance = new CPlayerSearchTable();
            return s_Instance;
        }

        public bool IfChanged()
        {
            return s_bChanged;
        }

        public void SetChanged(bool b)
        {
            s_bChanged = b;
        }

        public int GetCount()
        {
            return s_listRequest.Count;
        }


        public CFriendInfo GetPlayer(int nIndex)
        {
            if (nIndex < 0 || GetCount() <= nIndex)
                return null;

            return s_listRequest[nIndex];
        }

        #endregion "数据定义"


        #region "数据增删改查"

        /// <summary>
        /// Same upsert rule as the invite table: a matching id is updated through Copy in place, a
        /// new id is appended, and the changed flag is set either way.
        /// </summary>
        public void Add(CFriendInfo info)
        {
            int nIndex = FindIndex(info._userID);
            if (nIndex == -1)
                s_listRequest.Add(info);
            else
                s_listRequest[nIndex].Copy(info);

			SetChanged( true );
        }
        public void Pop(long userID)
        {
            int nIndex = FindIndex(userID);
            if (nIndex != -1)
            {
                s_listRequest.RemoveAt(nIndex);
                SetChanged(true);
            }
        }

        public void ClearAll()
        {
            s_listRequest.Clear();
            s_listRequest = new List<CFriendInfo>();
            SetChanged(true);
        }
        /// <summary>
        /// Linear scan that returns the first index with this id, or -1 when there is none.
        /// </summary>
        public int FindIndex(long userID)
        {
            for (int i = 0; i < s_listRequest.Count; i++)
            {
                if (userID == s_listRequest[i]._userID)
                    return i;
            }

            return -1;
        }

        #endregion "数据增删改查"

        /// <summary>
        /// Only the message code is pushed, so no search terms travel with this request.
        /// </summary>
        public void SendServerListRequest()
        {
            CDataArray req = new CDataArray();
            req.Push(1001);
			req.Flush();
        }

    }

    #endregion Search
}
