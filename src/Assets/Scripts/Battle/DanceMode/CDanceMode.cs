/*
 * Keeps the per-match scoring state of a dance battle on the client. CDanceManager holds the
 * settings of the music being played and the dancing flag, and owns a CBeatKeyManager child.
 * CDanceMode keeps three stores: live combo data per user, per-section results keyed by section
 * index, and running totals per user. Server handlers fill the section lists and re-sort them with
 * CCompare_SectionLower after each score update, while SetData_Total merges totals that
 * FilterRoleBeatKeyData and SortRoleResult then prepare for the result screen. Section progress is
 * counted twice, once by the client and once for server results, both starting at -1 so the first
 * advance yields section 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Movie;

namespace ZaldaDor.DanceMode
{
	
	#region Data
	public class RevenueDetailData
    {
        public int ExpBase;
        public int ExpAdd;
        public int ExpFirstWinFlag;
        public int ExpDoubleFlag;
        public int ExpVipFlag;
        public int ExpLoverFlag;
		public int ExpMemberFlag;

        public int GoldBase;
        public int GoldAdd;
        public int GoldFirstWinFlag;
        public int GoldDoubleFlag;
        public int GoldVipFlag;
        public int GoldLoverFlag;
		public int GoldMemberFlag;

		/// <summary>
		/// Every field starts at -1 rather than 0, so a value that was never filled in can be told
		/// apart from a real zero.
		/// </summary>
		public RevenueDetailData()
        {
			ExpBase = -1;
            ExpAdd = -1;
            ExpFirstWinFlag = -1;
            ExpDoubleFlag = -1;
            ExpVipFlag = -1;
            ExpLoverFlag = -1;
			ExpMemberFlag = -1;
			
            GoldBase = -1;
            GoldAdd = -1;
            GoldFirstWinFlag = -1;
            GoldDoubleFlag = -1;
            GoldVipFlag = -1;
            GoldLoverFlag = -1;
			GoldMemberFlag = -1;
        }

        public override string ToString()
        {
			return string.Format("ExpBase = {0}, ExpAdd = {1}, ExpFirstWinFlag = {2}, ExpDoubleFlag = {3}, ExpVipFlag = {4}, ExpLoverFlag = {5}, ExpMemberFlag = {6},\r\n                  GoldBase = {7}, GoldAdd = {8}, GoldFirstWinFlag = {9}, GoldDoubleFlag = {10}, GoldVipFlag = {11}, GoldLoverFlag = {12}, GoldMemberFlag = {13}",
                ExpBase, ExpAdd, ExpFirstWinFlag, ExpDoubleFlag, ExpVipFlag, ExpLoverFlag, ExpMemberFlag,
                GoldBase, GoldAdd, GoldFirstWinFlag, GoldDoubleFlag, GoldVipFlag, GoldLoverFlag, GoldMemberFlag);
        }
    }
	
	/// <summary>
	/// Counters and score for one user, each kept behind a CEncrptHelp_Int and read or written only
	/// through the matching property; GetTotalBeatKeyResultByUserId adds section values onto a
	/// fresh instance.
	/// </summary>
	public class BeatKeyResult
	{
		public BeatKeyResult()
		{
			// The wrappers must exist before Reset runs, because Reset writes through the
			// properties, which call Set on them.
			_CoolCnt    = new CEncrptHelp_Int();
			_NiceCnt    = new CEncrptHelp_Int();
			_MissCnt    = new CEncrptHelp_Int();
			_Score      = new CEncrptHelp_Int();
			_PerfectCnt = new CEncrptHelp_Int();
			
			Reset ();
		}
		
		private CEncrptHelp_Int _CoolCnt;
		public int m_CoolCnt{
			get{ return _CoolCnt.Get(); }
			set{ _CoolCnt.Set(value);   }
		}
		
		private CEncrptHelp_Int _NiceCnt;
		public int m_NiceCnt{
			get{ return _NiceCnt.Get(); }
			set{ _NiceCnt.Set(value);   }
		}
		
		private CEncrptHelp_Int _MissCnt;
		public int m_MissCnt{
			get{ return _MissCnt.Get(); }
			set{ _MissCnt.Set(value);   }
		}
		
		private CEncrptHelp_Int _Score;
		public int m_Score{
			get{ return _Score.Get(); }
			set{ _Score.Set(value);   }
		}
		
		private CEncrptHelp_Int _PerfectCnt;
		public int m_PerfectCnt{
			get{ return _PerfectCnt.Get(); }
			set{ _PerfectCnt.Set(value);   }
		}
		
		public void Reset()
		{
			m_CoolCnt		= 0;
			m_NiceCnt  		= 0;
			m_MissCnt		= 0;
			m_Score			= 0;
		}
		
		public override string ToString() 
		{
			string result = string.Format("PerfectCnt<{0}>, CoolCnt<{1}>, NiceCnt<{2}>, MissCnt<{3}>, Score<{4}>",m_PerfectCnt,m_CoolCnt,m_NiceCnt,m_MissCnt,m_Score);
			return result;
		}
	}
	
	/// <summary>
	/// Live combo and latest judge result for one user, stored in CDanceMode.m_listActive;
	/// _playResult stays KEY_INIT until the three-argument SetData_Active overwrites it.
	/// </summary>
	public class CRoleBeatKeyData_Active
	{
		public CRoleBeatKeyData_Active()
		{
			_combo      = 0;
			_playResult = enumJudgeResult.KEY_INIT;
		}
		
		public int _combo;
		public enumJudgeResult _playResult;
	}
	
	// save two section
	public class CRoleBeatKeyData_Section
	{
		/// <summary>
		/// One user's result in one section; the score goes through the wrapper, while the judge
		/// counts are plain fields filled by OnServer_SectionJudgeResult.
		/// </summary>
		public CRoleBeatKeyData_Section()
		{
			_scoreEncrpt = new CEncrptHelp_Int();
			_score = 0;
		}
		
		
		// data
		public long _userId;
		private CEncrptHelp_Int _scoreEncrpt;
	    public int _score
	    { 
	        get{ return _scoreEncrpt.Get(); }
	        set{ _scoreEncrpt.Set(value); }
	    }
		public int _perfectCnt;
		public int _coolCnt;
		public int _hitCnt;
		public int _missCnt;
	}
	
	/// <summary>
	/// Running total for one user across the match, merged by SetData_Total and ordered by
	/// CCompare_TotalLower.
	/// </summary>
	public class CRoleBeatKeyData_Total
	{
		public CRoleBeatKeyData_Total()
		{
			_scoreEncrpt = new CEncrptHelp_Int();
			score = 0;
		}
		
		// data
		public long userId;
		private CEncrptHelp_Int _scoreEncrpt;
	    public int score
	    { 
	        get{ return _scoreEncrpt.Get(); }
	        set{ _scoreEncrpt.Set(value); }
	    }
		/// <summary>
		/// SetData_Total replaces this on each call for a known user, whereas score is added up.
		/// </summary>
		public int winCount;
		public string userName;
		public int maxCombo;
	}
	
	#endregion
	
	#region Compare
	/// <summary>
	/// Orders section entries best first: higher score first, then the higher Fashion net property
	/// of the role found in the scene (0 when the role is gone), then the larger user id. Example:
	/// comparing a 300 entry with a 500 entry returns 1, so the 500 entry sorts ahead.
	/// </summary>
	public class CCompare_SectionLower : IComparer<CRoleBeatKeyData_Section>
	{
		public int Compare( CRoleBeatKeyData_Section lhs, CRoleBeatKeyData_Section rhs )
		{
			// Returning 0 for the same reference keeps the comparer consistent when an item is
			// compared with itself.
			if ( lhs == rhs ) return 0;
			if ( lhs._score != rhs._score )
			{
				return (lhs._score < rhs._score) ? 1 : -1;
			}
			
			ISceneRole lhsRole = IHelp.GetSceneManager().FindRoleByUserID( lhs._userId );
			ISceneRole rhsRole = IHelp.GetSceneManager().FindRoleByUserID( rhs._userId );
			int lhsFashion = ( lhsRole != null ) ? lhsRole.GetNetProperty().GetInt("Fashion", 0) : 0;
			int rhsFashion = ( rhsRole != null ) ? rhsRole.GetNetProperty().GetInt("Fashion", 0) : 0;
			if ( lhsFashion != rhsFashion )
			{
				return (lhsFashion < rhsFashion) ? 1 : -1;
			}
			// Equal score and equal Fashion fall back to user id, with the larger id first.
			return (lhs._userId < rhs._userId) ? 1 : -1;
		}
	}
	
	/// <summary>
	/// Orders totals with more wins first, then higher score first.
	/// </summary>
	public class CCompare_TotalLower : IComparer<CRoleBeatKeyData_Total>
	{
		public int Compare( CRoleBeatKeyData_Total lhs, CRoleBeatKeyData_Total rhs )
		{
			if ( lhs == rhs ) return 0;
			if ( lhs.winCount != rhs.winCount )
			{
				return (lhs.winCount <= rhs.winCount) ? 1 : -1;
			}
			return (lhs.score <= rhs.score) ? 1 : -1;
		}
	}
	#endregion
	
	#region Manager
	/// <summary>
	/// Holds the current music id, level and length and the dancing flag; the constructor also adds
	/// the instance under CRoot, so creating one attaches it to the root's children.
	/// </summary>
	public class CDanceManager : ILogicBase
	{
		private int m_curMusicID;
		private int m_curMusicLevel;
		private int m_curMusicLength;
		
		private bool m_bDancing;
		private CBeatKeyManager m_BeatKeyManager;
		
		public CDanceManager()
		{
			m_bDancing = false;
			m_curMusicID = 0;
			m_curMusicLength = 0;
			m_curMusicLevel = 0;
			m_BeatKeyManager = new CBeatKeyManager ();
			AddChild(m_BeatKeyManager);
			CRoot.GetInstance().AddChild(this);
		}
		
		public CBeatKeyManager GetBeatkeyManager()
		{
			return m_BeatKeyManager;
		}
		
		public bool IfDancing()
		{
			return m_bDancing;
		}
		
		public void SetDancing(bool bDance)
		{
			m_bDancing = bDance;
		}
		
		public int GetCurMusicLength()
		{
			return m_curMusicLength;
		}
		
		public void SetCurMusicLength(int secondes)
		{
			m_curMusicLength = secondes;
		}
		
		public int GetCurMusicID()
		{
			return m_curMusicID;
		}
		
		public int GetCurMusicLevel()
		{
			return m_curMusicLevel;
		}
		
		public void SetCurMusicID(int musicID)
		{
			m_curMusicID = musicID;
		}
		
		public void SetCurMusicLevel(int musicLevel)
		{
			m_curMusicLevel = musicLevel;
		}
		
		/// <summary>
		/// Picks the classic or normal section sequence by key mode, then returns the node at the
		/// dance mode's client section index. Returns null when the sequence is missing or the node
		/// is not a CAnimMusicSection; before the first TriggerNewSection the index is -1.
		/// </summary>
		public CAnimMusicSection GetCurMusicSection()
		{
			CAnimSequence seq = IHelp.GetMovieSystem().GetSequence(
				CDanceModeManager.KeyMode == ENUM_KEY_MODE.KEY_MODE_CLASSICS ? "musicSectionClassical" : "musicSection");
			if (null == seq)
			{
				return null;
			}
			int index = CDanceModeManager.GetDanceModeIns().GetSectionIndex();
			return seq.GetNode(index) as CAnimMusicSection;
		}
		//配置文件为predone，方向键中心向左，从上面逆时针数起即是3020；musicplay是  012 3456。所以要转换一下
		public static int IndexToPos(int index)
		{
			// Trace: index 0 maps to 2, 1 to 0, 2 to 1, 3 stays 3, and any other index gives -1.
			switch(index)
			{
				
			case 0: return 2;									
			case 1: return 0;									
			case 2: return 1;									
			case 3: return 3;						
			default: return -1;					
			}
		}
		
		/// <summary>
		/// A reset only clears the dancing flag; music id, level and length keep their values.
		/// </summary>
		protected override void OnReset()
		{
			m_bDancing = false;
		}
	}
	#endregion
	
	#region DanceMode
	
	/// <summary>
	/// Base for dance modes; the constructor is protected, so instances come only from subclasses.
	/// m_listActive is keyed by user id, m_listSection by section index with one list per section,
	/// and m_listTotal stays in insertion order until SortRoleResult.
	/// </summary>
	public class CDanceMode
	{
        public delegate void OnRoleAnimEnd();

		#region data
		private Dictionary<long, CRoleBeatKeyData_Active> m_listActive;
		private Dictionary<int, List<CRoleBeatKeyData_Section> > m_listSection;
		private List<CRoleBeatKeyData_Total> m_listTotal;
		/// <summary>
		/// Client section counter, -1 until the first TriggerNewSection.
		/// </summary>
		private int m_SectionIndex;
		private int m_SectionCount;
		/// <summary>
		/// Server section counter, advanced only by ServerCallTriggerNextSection.
		/// </summary>
		private int m_ServerResultSectionIndex;
		protected CDanceMode.OnRoleAnimEnd m_ptrRoleAnimEnd;
		#endregion
		
		protected CDanceMode()
		{
			m_listActive = new Dictionary<long, CRoleBeatKeyData_Active>();
			m_listSection = new Dictionary<int, List<CRoleBeatKeyData_Section>>();
			m_listTotal = new List<CRoleBeatKeyData_Total>();
			m_ServerResultSectionIndex = -1;
			m_SectionIndex = -1;
			m_SectionCount = 0;
		}
		
		#region tools
		/// <summary>
		/// Static, so all dance modes share one role task, which OnSectionRoleMoveing steps.
		/// </summary>
		protected static CSectionRoleTask s_roleTask = new CSectionRoleTask();

		#endregion
		
		#region Section
		public int GetSectionIndex()
		{
			return m_SectionIndex;
		}
		
		public int GetSectionCount()
		{
			return m_SectionCount;
		}
		
		public void SetSectionCount(int val)
		{
			m_SectionCount = val;
		}
		
		/// <summary>
		/// Advances the client index first, so OnSectionChangedClient and the beat key control node
		/// both see the new value. The control node is updated only outside edit mode, when a beat
		/// key manager exists, and when play mode is not score mode. Example: starting from -1, the
		/// first call returns 0.
		/// </summary>
		public int TriggerNewSection()
		{
			++m_SectionIndex;
			OnSectionChangedClient();
			
			if (!CRoot.GetInstance().GetMovieSystem().IsEditMode() 
				&& null != IHelp.GetBeatKeyManager()
				&& CDanceModeManager.PlayMode != ENUM_PLAY_MODE.PLAY_MODE_SCORE)
			{
				IHelp.GetBeatKeyManager().GetCtrlNode().SetCurSectionIndex(m_SectionIndex);				
			}
			
			// In PVE mode the PVE manager is also moved to its next section.
			if (ZaldaDor.Logic.CPveManager.GetInstance().IsPveMode())
			{
				ZaldaDor.Logic.CPveManager.GetInstance().TriggerNextSection();
			}
			
			return m_SectionIndex;
		}
		
		public int GetServerSectionIndex()
		{
			return m_ServerResultSectionIndex;
		}
		
		/// <summary>
		/// Moves independently of the client counter; subclasses see the change through
		/// OnSectionChanged.
		/// </summary>
		public void ServerCallTriggerNextSection()
		{
			++ m_ServerResultSectionIndex;
			OnSectionChanged();
		}
		public void ServerCallMusicEnd()
		{
		}

		virtual protected  void OnSectionChanged()
		{
		}
		
        virtual protected void OnSectionChangedClient() 
        {
        }
		
        /// <summary>
        /// Moves the shared role task 2 units per second of elapsed time, e.g. a delta of 0.5 s
        /// gives a step of 1.0.
        /// </summary>
        static protected void OnSectionRoleMoveing(bool firstCall, float fTimeDelta, int userData)
        {
			float fDistance = 2.0f * fTimeDelta;
			s_roleTask.OnStep(fDistance);
        }
		#endregion
		
		#region get
		public CRoleBeatKeyData_Active GetData_Active(long userID)
		{
			CRoleBeatKeyData_Active find = null;
			if (m_listActive.TryGetValue(userID, out find))
			{
				return find;
			}
			return null;
		}
		
		/// <summary>
		/// Uses the client section index, so before the first section starts it looks up section -1
		/// and returns null.
		/// </summary>
		public CRoleBeatKeyData_Section GetData_Section(long userID)
		{
			return GetData_Section(userID, GetSectionIndex());
		}
		
		public CRoleBeatKeyData_Section GetData_Section(long userID, int nSectionIndex)
		{
			List<CRoleBeatKeyData_Section> secondList = null;
			if (!m_listSection.TryGetValue(nSectionIndex, out secondList))
			{
				return null;
			}
			for (int i = 0; i < secondList.Count; i ++)
			{
				if (userID == secondList[i]._userId)
				{
					return secondList[i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// rank is the index in the section list, where 0 is the first entry; it is -1 when the
		/// section or the user is missing.
		/// </summary>
		public CRoleBeatKeyData_Section GetData_SectionRank(long userID, int nSectionIndex, ref int rank)
		{
			List<CRoleBeatKeyData_Section> secondList = null;
			rank = -1;
			if (!m_listSection.TryGetValue(nSectionIndex, out secondList))
			{
				return null;
			}
			for (int i = 0; i < secondList.Count; i ++)
			{
				if (userID == secondList[i]._userId)
				{
					rank = i;
					return secondList[i];
				}
			}
			return null;
		}
		
		public List<CRoleBeatKeyData_Section> GetData_SectionList(int nSectionIndex)
		{
			if (!m_listSection.ContainsKey(nSectionIndex))
			{
				return null;
			}
			return m_listSection[nSectionIndex];
		}
		
		public BeatKeyResult GetMyTotalBeatKeyResult()
		{
			return GetTotalBeatKeyResultByUserId(IHelp.GetMainRole().GetUserId());
		}

		/// <summary>
		/// Sums every section the user appears in; a user with no data gets all zeros. Example:
		/// section scores 300 and 450 give m_Score 750. Section hit counts are added to m_NiceCnt.
		/// </summary>
		public BeatKeyResult GetTotalBeatKeyResultByUserId(long userId)
		{
			BeatKeyResult myBeatKeyResult = new BeatKeyResult();
			Dictionary<int, List<CRoleBeatKeyData_Section>>.Enumerator iter = m_listSection.GetEnumerator();
			while (iter.MoveNext())
			{
				List<CRoleBeatKeyData_Section> secondList = iter.Current.Value;
				CRoleBeatKeyData_Section userData = secondList.Find(curUserInfo => curUserInfo._userId == userId);
				if (userData != null)
				{
					myBeatKeyResult.m_PerfectCnt	+= userData._perfectCnt;
					myBeatKeyResult.m_CoolCnt		+= userData._coolCnt;
					myBeatKeyResult.m_NiceCnt		+= userData._hitCnt;
					myBeatKeyResult.m_MissCnt		+= userData._missCnt;
					myBeatKeyResult.m_Score			+= userData._score;
				}
			}
			return myBeatKeyResult;
		}

		public int GetData_TotalCount()
		{
			return m_listTotal.Count;
		}

		public CRoleBeatKeyData_Total GetData_TotalByIndex(int nIndex)
		{
			if (0 <= nIndex && m_listTotal.Count > nIndex)
			{
				return m_listTotal[nIndex];
			}
			return null;
		}
		
		public CRoleBeatKeyData_Total GetData_TotalByUserID(long userID)
		{
			for (int i = 0; i < m_listTotal.Count; i ++)
			{
				if (m_listTotal[i].userId == userID)
				{
					return m_listTotal[i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// Unlike GetData_SectionRank, Rank is left unchanged when the user is not found.
		/// </summary>
		public CRoleBeatKeyData_Total GetData_TotalByUserID(long userID, ref int Rank)
		{
			for (int i = 0; i < m_listTotal.Count; i ++)
			{
				if (m_listTotal[i].userId == userID)
				{
					Rank = i;
					return m_listTotal[i];
				}
			}
			return null;
		}

        /// <summary>
        /// 将结算数据中，到结算界面时已离开战斗场景的玩家数据过滤掉（客户端结算UI显示玩家）
        /// </summary>
        public void FilterRoleBeatKeyData()
		{
			// The index advances only when nothing is removed, because RemoveAt shifts the next
			// entry into slot i.
			for( int i = 0; i < m_listTotal.Count; )
			{
                CRoleBeatKeyData_Total itemTotal = m_listTotal[i];
                // Null entries are kept and skipped.
                if (itemTotal == null)
                {
                    i++;
                    continue;
                }
                ISceneBaseObj itemSceneBaseObj = IHelp.GetSceneManager().FindRoleByUserID(itemTotal.userId);
                // 结算界面角色对象已经不存在
                if (itemSceneBaseObj == null)
                    m_listTotal.RemoveAt(i);
                else
                    i++;
			}
		}
		
		/// <summary>
		/// More wins come first, and score breaks ties.
		/// </summary>
		public void SortRoleResult()
		{
			if (m_listTotal.Count == 0)
				return;
			m_listTotal.Sort( new CCompare_TotalLower() );
		}
		#endregion
		
		#region set
		/// <summary>
		/// For a known user the previous combo is copied into a fresh object before it is
		/// overwritten, so OnActiveDataChanged can compare old and new. For a new user old stays
		/// null, which the default handler treats as nothing to do.
		/// </summary>
		public void SetData_Active(long userID, int combo)
		{
			CRoleBeatKeyData_Active oldData = null;
			CRoleBeatKeyData_Active curData = null;
			if( m_listActive.TryGetValue(userID, out curData) )
			{
				oldData = new CRoleBeatKeyData_Active();
				oldData._combo = curData._combo;
				curData._combo = combo;
			}
			else
			{
				m_listActive.Add(userID, new CRoleBeatKeyData_Active());
				curData = m_listActive[userID];
				curData._combo = combo;
			}
			OnActiveDataChanged(userID, oldData, curData);
		}
		
		/// <summary>
		/// Unlike the two-argument overload, this never creates an entry; unknown users are ignored
		/// and no hook fires.
		/// </summary>
		public void SetData_Active(long userID, int combo, enumJudgeResult result)
		{
			CRoleBeatKeyData_Active targetActiveData = null;
			if( !m_listActive.TryGetValue(userID, out targetActiveData) )
			{
				return;
			}
			
			if ( null == targetActiveData )
			{
				return;
			}
			targetActiveData._combo = combo;
			targetActiveData._playResult = result;
			OnPlayResultChanged(userID);
		}
		
		// add a total count
		public void SetData_Total(CRoleBeatKeyData_Total data)
		{
			// Totals are not collected in edit mode.
			if(CRoot.GetInstance().GetMovieSystem().IsEditMode())
				return;
			bool bAddUp = false;
			// For a known user the score is added and the win count replaced, and the passed
			// object is not stored. Example: a stored 800 plus an incoming 300 gives 1100.
			for (int i = 0; i < m_listTotal.Count; i ++)
			{
				if (m_listTotal[i].userId == data.userId)
				{
					bAddUp = true;
					m_listTotal[i].score += data.score;
					m_listTotal[i].winCount = data.winCount;
                    break;
				}
			}
			if (!bAddUp)
			{
				// A new entry without a name takes the role's Name net property, using the default
				// "???" when that property is absent; the name stays empty if the role is not in
				// the scene.
				if (string.IsNullOrEmpty(data.userName))
				{
					ISceneRole roleOf = IHelp.GetSceneManager().FindRoleByUserID( data.userId );
					if (roleOf != null)
					{
						data.userName = roleOf.GetNetProperty().GetWideStr("Name", "???");
					}
				}
				m_listTotal.Add(data);
			}
		}
		#endregion
		
		#region server
		/// <summary>
		/// Creates the section list on first use. A user missing from the scene has the score
		/// forced to 0, and that 0 replaces any stored score; otherwise a stored score only rises.
		/// Example: stored 500 with incoming 400 keeps 500, while incoming 600 stores 600. The list
		/// is re-sorted after every call.
		/// </summary>
		public void OnServer_ServerRoleBeatKeyResult(long userID, int score, int nSectionIndex)
		{
			if (!m_listSection.ContainsKey(nSectionIndex))
			{
	            m_listSection.Add(nSectionIndex, new List<CRoleBeatKeyData_Section>());
			}
			
			bool bRoleOutOfScene = (IHelp.GetSceneManager().FindRoleByUserID(userID) == null) ? true : false;
			if ( bRoleOutOfScene )
			{
				score = 0;
			}
			
			List<CRoleBeatKeyData_Section> secondList = m_listSection[nSectionIndex];
			// True while the user still needs a new entry in this section.
			bool bFind = true;
			for (int i = 0; i < secondList.Count; i ++)
			{
				if (userID == secondList[i]._userId)
				{
					if ( secondList[i]._score < score || bRoleOutOfScene )
					{
						secondList[i]._score = score;
					}
					bFind = false;
					break;
				}
			}
			
			if (bFind)
			{
				CRoleBeatKeyData_Section userData = new CRoleBeatKeyData_Section();
				userData._userId = userID;
				userData._score = score;
				secondList.Add(userData);
			}
			
			secondList.Sort( new CCompare_SectionLower() );
		}
		
		/// <summary>
		/// Replaces the previous judge counts. An entry created here keeps score 0 and the list is
		/// not re-sorted, so the entry stays at the end until the next score update sorts it.
		/// </summary>
		public void OnServer_SectionJudgeResult(long userID, int nSectionIndex, int perfect, int cool, int hit, int miss)
		{
			if (!m_listSection.ContainsKey(nSectionIndex))
			{
				m_listSection.Add(nSectionIndex, new List<CRoleBeatKeyData_Section>());
			}
			
			List<CRoleBeatKeyData_Section> secondList = m_listSection[nSectionIndex];
			for (int i = 0; i < secondList.Count; i ++)
			{
				if (userID == secondList[i]._userId)
				{
					secondList[i]._perfectCnt	= perfect;
					secondList[i]._coolCnt		= cool;
					secondList[i]._hitCnt		= hit;
					secondList[i]._missCnt		= miss;
					return;
				}
			}
			
			CRoleBeatKeyData_Section userData = new CRoleBeatKeyData_Section();
			userData._userId = userID;
			userData._perfectCnt	= perfect;
			userData._coolCnt		= cool;
			userData._hitCnt		= hit;
			userData._missCnt		= miss;
			secondList.Add( userData );
		}
		
		/// <summary>
		/// Time left in the given section of the "musicSection" sequence: section end, minus its
		/// FinalTime, minus the movie's current time. Example: end 30, FinalTime 2 and current time
		/// 20 give 8. Returns -1 when the sequence is missing, the index is past the end, or the
		/// node is not a music section.
		/// </summary>
		public static float PickLeftTime(int nDestSectionIndex)
		{
			CAnimSequence seq = CRoot.GetInstance().GetMovieSystem().GetSequence("musicSection");
			if (null == seq || seq.GetNodeCount() <= nDestSectionIndex)
			{
				return -1.0f;
			}
			CAnimMusicSection section = null;
			float fCurTime = CRoot.GetInstance().GetMovieSystem().Tell();
			section = seq.GetNode(nDestSectionIndex) as CAnimMusicSection;
			float fLeftTime = -1.0f;
			if (null != section)
			{
				float fStart = 0.0f;
				float fEnd = 0.0f;
				section.GetTimeRange(ref fStart, ref fEnd);
				fLeftTime = fEnd - section.FinalTime - fCurTime;
			}
			return fLeftTime;
		}
				
		#endregion
		
		#region client
		/// <summary>
		/// Resets both section counters to -1, drops the stored anim-end callback and empties all
		/// three stores; an override that skips the base leaves them filled.
		/// </summary>
		virtual public void Clear()
		{
			m_ServerResultSectionIndex = -1;
			m_SectionIndex = -1;
			m_SectionCount = 0;
			m_ptrRoleAnimEnd = null;
			
			m_listActive.Clear();
			m_listSection.Clear();
			m_listTotal.Clear();
		}
		
		/// <summary>
		/// Requests the voice clips, two icons and the beat key atlas up front; the returned
		/// objects are not kept here.
		/// </summary>
		virtual public void PrepareResources()
		{
			IResourceManager resMgr = IResourceManager.GetInstance();
			//voice
			resMgr.GetAudioClip("Midi/VSAni");
			resMgr.GetAudioClip("Midi/v_show_time");
			resMgr.GetAudioClip("Midi/v_ready");
			resMgr.GetAudioClip("Midi/v_go");
				
			//prepare icon
			resMgr.CreateResource( ZaldaDor.Logic.CPropManager.GetIconPath(10002), true );
			resMgr.CreateResource( ZaldaDor.Logic.CPropManager.GetIconPath(10001), true );
			ZaldaDor.Framework.CUIAtlasHelp.GetImageTexuture("ui/beatkey/music_items");
		}
		
		virtual public void OnRoleReady(ISceneRole role){}
		/// <summary>
		/// Stores the callback; this class does not call it, and Clear sets it back to null.
		/// </summary>
		virtual public void OnStartRoleAnim(OnRoleAnimEnd ptrRoleAnimEnd)
		{
			m_ptrRoleAnimEnd = ptrRoleAnimEnd;
		}
		virtual public void OnMusicEndRoleAnim(){}
		virtual public void OnBeforeShowResultUI(){}
		virtual public void OnShowResultUI(){}
		
		/// <summary>
		/// Plays a miss animation when a combo breaks. This happens only on the "stage" level,
		/// outside classic key mode, when a previous value exists, when the new combo is lower, and
		/// when the score ratio for the old combo exceeds 10.
		/// </summary>
		virtual protected void OnActiveDataChanged(long userID, CRoleBeatKeyData_Active old, CRoleBeatKeyData_Active cur)
		{
			if (old == null || cur == null
				|| 0 != Application.loadedLevelName.CompareTo("stage"))
			{
				return;
			}
			ISceneRole role = IHelp.GetSceneManager().FindRoleByUserID(userID);
			if (role == null)
			{
				return;
			}
			if (CDanceModeManager.KeyMode == ENUM_KEY_MODE.KEY_MODE_CLASSICS)
			{
				return;
			}
			int scoreRatio = CDanceScoreRatio.GetInstance().GetCurScoreRatio(old._combo, role.GetNetProperty().GetInt("Fashion", 0));
			if (10 < scoreRatio && old._combo > cur._combo)
			{
				// Uses the next server section. On even non-zero sections, roles with PosPoint
				// below 1000 skip the animation. Example: server index 1 gives 2, which is even,
				// so a role with PosPoint 800 returns here.
				int SectionIndex = GetServerSectionIndex() + 1;
				if( 0 != SectionIndex && 0 == SectionIndex % 2 && 1000 > role.GetNetProperty().GetInt("PosPoint", 0))
				{
					return;
				}
				AnimationClip animClip = (role.GetSex() == 0)? 
					CAnimManager.GetAnimClip("misc/boy/B_Miss") : CAnimManager.GetAnimClip("misc/girl/G_Miss");
				if(null != animClip)
				{
					// Playing to length minus 0.001 stops the clip just short of its last frame.
					role.PlayAnimClip(animClip, "animMiss", 1, animClip.length - 0.001f, 0, true);
				    role.Update(0.0001f);
				}
			}
		}

		protected virtual void OnPlayResultChanged(long userID)
		{
		}
		#endregion
	}
	#endregion
}
