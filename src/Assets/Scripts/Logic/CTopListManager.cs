/*
 * Caches up to nine ranking lists, one per enumTopListType value from 0 to 8, and exchanges them
 * with the server. QuestTopList sends a request with the type and a stored version. PushList
 * parses the reply into ITopListItem rows and raises the changed flag, which is read with
 * IfChanged and reset with SetChanged. A per-type completion flag from the reply decides whether
 * the next reply starts a fresh list, and ReadyToUpdateRankData re-requests any type whose flag is
 * 0.
 */
using System;
using System.Collections.Generic;
using ZaldaDor.Framework.Misc;
using UnityEngine;

namespace ZaldaDor.Logic
{
	/// <summary>
	/// One ranking row as filled by PushList. Its fields are public and set directly.
	/// </summary>
	public class ITopListItem
	{
		public int _rank;						// 名次，1为TOP1
		public long _userID;						// 用户ID
		public long _photoID;					// 用户头像
		public int _sex;							// 用户性别
		public string _name;						// 用户名
		public int _vipLevel;						//vip等级
		public long _value;						// 参考值，如不同榜单中的分数等
        public int _guildID;						// 公会ID
		public string _guildName;
		public int _member_level;					// 军团成员的职务

		public ITopListItem()
		{

		}
	}	
	
	public class CTopListManager
	{
		private CTopListManager()
		{
			m_bIfChanged = false;
			m_isAllDataOk = new Int32[9];
			m_listTopListAll = new List<ITopListItem>[9];
			m_listTopVersion = new Int32[9];
			m_my_rank = new Int32[9];
			for(int i = 0; i < 9; i++)
			{
				m_listTopListAll[i] = new List<ITopListItem>();
				m_listTopVersion[i] = 0;
				m_isAllDataOk[i] = 0;
                m_my_rank[i] = -1;
			}
			DeltaTime = 0.0f;
		}			
		
		private List<ITopListItem>[] m_listTopListAll;
		private bool m_bIfChanged;
		private Int32[] m_listTopVersion;
		private Int32[] m_isAllDataOk;
		private Int32[] m_my_rank;
		
		static CTopListManager s_Instance = null;
		public static CTopListManager GetInstance()
		{
			if (s_Instance != null)
			{
				return s_Instance;
			}
			s_Instance = new CTopListManager();
			return s_Instance;
		}

        public int RefreshTime
        {
            set;
            get;
        }
		
		/// <summary>
		/// An out-of-range type gives 0 rather than throwing. GetItem likewise returns null for a
		/// bad type or index.
		/// </summary>
		public int GetCount(enumTopListType type)
		{
			int nType = (int)type;
			if (0 > nType || 9 <= nType)
			{
				return 0;
			}
			
			return m_listTopListAll[nType].Count;
		}
		
		public ITopListItem GetItem(enumTopListType type, int index)
		{
			int nType = (int)type;
			if (0 > nType || 9 <= nType)
			{
				return null;
			}
			
			if (0 > index || m_listTopListAll[nType].Count <= index)
			{
				return null;
			}
			
			return m_listTopListAll[nType][index];
		}
		
        //返回排行榜数据是否变更
		public bool IfChanged()
		{
			return m_bIfChanged;
		}
		
		public void SetChanged(bool bVal)
		{
			m_bIfChanged = bVal;
		}

        public float DeltaTime
        {
            get;
            set;
        }

		// 查询排行榜信息
		public void QuestTopList(enumTopListType type)
		{
			int nType = (int)type;
			if (0 > nType || 9 <= nType)
			{
				return;
			}

			CDataArray msg = new CDataArray(); 
			if (msg == null)
			{
				return;
			}
			
			// 发送排行榜信息请求协议
			msg.Push(1120);
            // The type is sent one-based, and PushList subtracts one on the way back.
            msg.Push(nType+1);
			msg.Push(m_listTopVersion[nType]);
			msg.Flush();
		}

		/// <summary>
		/// Reads fields from index 1 onward in a fixed order, with each ++nPos moving to the next
		/// slot. Index 0 is not read here.
		/// </summary>
		public void PushList(CDataArray msg)
		{
			if (msg == null)
			{
				return;
			}
			
			m_bIfChanged = true;
			Int32 nPos = 0;
			Int32 nType = msg.GetInt(++nPos);		// 榜单类型
            nType -= 1;
			Int32 nIsAllOk = msg.GetInt(++nPos);
			// The list is cleared only when the previous reply for this type was marked complete,
			// so flag-0 replies keep appending. Flags 0, 0, 1 build one list from three replies,
			// and the reply after that starts over.
			if (m_isAllDataOk[nType] == 1)
			{
				m_listTopListAll[nType].Clear();
			}
			
			m_isAllDataOk[nType] = nIsAllOk;
			// data
			Int32 listSize = msg.GetInt(++nPos);
			for (Int32 i = 0; i < listSize; i++)
			{
				// prase data items
				ITopListItem IData = new ITopListItem();
				IData._rank = msg.GetInt(++nPos);			// 名次
				IData._userID = msg.GetLong(++nPos);			// 用户ID
				IData._name = msg.GetWideStr(++nPos);			// 用户名
				IData._photoID = msg.GetLong(++nPos);		// 头像id
				IData._sex = msg.GetInt(++nPos);			// 性别
                IData._vipLevel = msg.GetInt(++nPos);			// vip等级
				IData._value = msg.GetLong(++nPos);			// 数据
                IData._guildID = msg.GetInt(++nPos);			// 公会ID
				IData._guildName = msg.GetWideStr(++nPos);	// 公会名称
                IData._member_level = msg.GetInt(++nPos);     //军团成员职务
				m_listTopListAll[nType].Add(IData);
				
			}
		}

		/// <summary>
		/// rank_type is used directly as an index, here and in the per-type methods below. It must
		/// be 0 to 8, or an IndexOutOfRangeException is thrown.
		/// </summary>
		public Int32 IsRankDataOK(int rank_type)
		{
			return m_isAllDataOk[rank_type];
		}

		public Int32 GetMyRank(int rank_type)
		{
			return m_my_rank[rank_type];
		}

        public void SetMyRank(int rank_type, int rank_value)
        {
            m_my_rank[rank_type] = rank_value;
        }

		/// <summary>
		/// When the type's completion flag is 0, empties its list and sends a new request.
		/// </summary>
		public bool ReadyToUpdateRankData(int rank_type)
		{
			if(m_isAllDataOk[rank_type] == 0)
			{
				this.ClearRankData(rank_type);
				QuestTopList((enumTopListType)rank_type);
			}
			return false;
		}

		public void PutListItem(ITopListItem msg,int type)
		{
			if(msg == null)
			{
				return;
			}
			int nType = type;
			m_listTopListAll[nType].Add(msg);
		}

		public void ClearAllRankData()
		{
			for (Int32 i = 0; i < 9; i++)
				m_listTopListAll[i].Clear();

		}

		public void ClearRankData(int rank_type)
		{
			m_listTopListAll[rank_type].Clear();
		}

		/// <summary>
		/// Resets every completion flag to 0, so ReadyToUpdateRankData re-requests each type.
		/// </summary>
		public void ClearALLChangeDataFlag()
		{
			for(int i = 0; i < 9; i++)
				m_isAllDataOk[i] = 0;
		}

	}
}
