/*
 * Handles classical eight-beat key play: a lazily created singleton tracks the active key queue,
 * the key inside it and the section flags, and turns time offsets into judge results. A paired key
 * type draws and judges two linked squares. Queues come from the movie system's
 * "classicalKeyNormalScore" sequence in score play mode and from "classicalKeyNormal" otherwise.
 * Setting ActiveQueueIndex reloads the queue data, resets the per-queue key and judge state, and
 * in score mode with classic keys starts or ends the show-time effect. CBeatKeyCouple keeps the
 * main result in its base class and the second square's result in its own field, and judges both
 * in each animation step.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Movie;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;

namespace ZaldaDor.DanceMode
{
	//-----------------------------------------------------------------------------
	// 经典按键逻辑处理类
	// 逻辑变种。用来处理经典八拍谱和普通连续八拍谱的逻辑,作用是判定该什么时候显示、什么时候判定、什么时候结算
	// 这个类被设计用来显示阶段更新，计算当前组类型及当前按键状态
	// b1.13或wb109中被修改。主要是经典下落式667、人气王667等的游戏显示进度、服务器计算逻辑变更
	//-----------------------------------------------------------------------------
	/**
	 * @brief 经典按键逻辑处理类
	*/
	public class ClassicalKeyLogic
	{
		/// <summary>
		/// The constructor is private, so GetInstance is the only way to get an object;
		/// _InternalInit runs here and again on every Init.
		/// </summary>
		private ClassicalKeyLogic ()
		{
			_InternalInit ();
		}
		
		static private ClassicalKeyLogic s_Instance = null;
		/** @brief 用来获取单实例对象 */
		static public ClassicalKeyLogic GetInstance ()
		{
			if (null == s_Instance) 
			{
				s_Instance = new ClassicalKeyLogic ();
			}
			
			return s_Instance;
		}
		
		public void Init ()
		{
			// Init clears all queue and flag state first, then moves the control node to
			// FakeSectionID, which is the last musicSection node.
			_InternalInit();
			IHelp.GetBeatKeyManager().GetCtrlNode().SetCurSectionIndex (FakeSectionID);
		}
		
		/**
		 * @brief 尝试使用道具
		*/
		public enumJudgeResult TryUsePropItem (enumJudgeResult result)
		{
			// In introduce mode the result is returned unchanged and no prop is used.
			if (false != IHelp.GetMovieSystem().IsIntroduceMode())//若是介绍模式，则不使用道具
			{
				return result;
			}
				
			if (enumJudgeResult.KEY_MISS == result)
			{
				// A miss tries prop 10001 and becomes USE_PROP_BACK if it is used; a cool tries
				// prop 10002 and becomes USE_PROP_COOL. Every other result passes through as it
				// is.
				bool hasUsedProp = CPropEquipManager.GetInstance().UseEquipedProp (10001);
				return (false == hasUsedProp) ? enumJudgeResult.KEY_MISS : enumJudgeResult.USE_PROP_BACK;
			}
			
			else if (enumJudgeResult.KEY_COOL == result)
			{
				bool hasUsedProp = CPropEquipManager.GetInstance().UseEquipedProp (10002);
				return (false == hasUsedProp) ? result : enumJudgeResult.USE_PROP_COOL;
			}
			return result;
		}
		
		// 获取当前运行的经典8拍组个数
		public int GetQueueCount ()
		{
			// Uses the same sequence-name choice as _GetDestKeyQueue, so the count matches the
			// indices that method accepts; it returns 0 when the sequence is absent.
			string webplayerDescName = (CDanceModeManager.PlayMode == ENUM_PLAY_MODE.PLAY_MODE_SCORE) ?
					"classicalKeyNormalScore" : "classicalKeyNormal";
			CAnimSequence queueSet = IHelp.GetMovieSystem ().GetSequence (webplayerDescName);
			return (null != queueSet) ? queueSet.GetNodeCount () : 0;
		}
		
		// 获取判定结果. 传进来的是时间差
		public enumJudgeResult GetJudgeValByOffTime (float deltaTime)
		{
			// The offset is scaled by BPMScale before the bands are checked, so the windows narrow
			// at high tempo. At 160 bpm the scale is 1.333: 0.3 s late becomes 0.4, which is HIT.
			// At 80 bpm the scale is 0.667: 0.3 s becomes 0.2, which is not above 0.2, so COOL.
			// Both signs use the same bands, with the bounds exclusive.
			deltaTime *= BPMScale;
			if (0 > deltaTime) 
			{
				if (-0.5f > deltaTime) 
				{
					return enumJudgeResult.KEY_MISS;
				}
				else if (-0.2f > deltaTime) 
				{
					return enumJudgeResult.KEY_HIT;
				}
				else if (-0.06f > deltaTime) 
				{
					return enumJudgeResult.KEY_COOL;
				}
				else 
				{
					return enumJudgeResult.KEY_PERFECT;
				}
			}
			else 
			{
				if (0.5f < deltaTime) 
				{
					return enumJudgeResult.KEY_MISS;
				}
				else if (0.2f < deltaTime) 
				{
					return enumJudgeResult.KEY_HIT;
				}
				else if (0.06f < deltaTime) 
				{
					return enumJudgeResult.KEY_COOL;
				}
				else 
				{
					return enumJudgeResult.KEY_PERFECT;
				}
			}
		}
		
		public enumTriggerState GetCurSectionState ()
		{
			// Score mode derives the state from the key queues. The other modes read it from the
			// current music section, or return None when there is none.
			if (CDanceModeManager.PlayMode == ENUM_PLAY_MODE.PLAY_MODE_SCORE)
			{
				int queueCount = GetQueueCount();
				// Once the active queue is the last one, the section data flag is raised. After
				// the movie passes the last queue's end time, which _InternalInit stores, the
				// state is Final.
				if ((0 < queueCount) && (ActiveQueueIndex+1 >= GetQueueCount ()))
				{
					if (false == IsNeedSendSectionData)
					{
						IsNeedSendSectionData = true;
					}
					
					float movieTime = IHelp.GetMovieSystem ().Tell ();
					if (movieTime >= m_FinalQueueEndTime) 
					{
						return enumTriggerState.Trigger_Final;
					}
				}
				
				if (0 <= ActiveQueueIndex)
				{
					ClassicalKeyQueue tmpData = _GetDestKeyQueue (ActiveQueueIndex);
					if (null != tmpData) 
					{
						// A queue with a nonzero KeyLevel is Special and one with level 0 is
						// Normal; no active queue gives None.
						return (0 != tmpData.KeyLevel) ? enumTriggerState.Trigger_Special : enumTriggerState.Trigger_Normal;
					}
				}
				
				return enumTriggerState.Trigger_None;
			}
			else
			{
				CDanceManager danceManager = CRoot.GetInstance ().GetDanceManager ();
				CAnimMusicSection section = (null != danceManager) ? danceManager.GetCurMusicSection () : null;
				return (null != section) ? section.GetTriggerState () : enumTriggerState.Trigger_None;
			}
		}
		
		public float GetCurSectionPrepareTime ()
		{
			CAnimMusicSection section = CRoot.GetInstance ().GetDanceManager ().GetCurMusicSection ();
			// Falls back to 2 seconds of prepare time when there is no current music section.
			return (null != section) ? section.PrepareTime : 2f;
		}
		
		public float GetCurSectionBeatKeyEndTime ()
		{
			CAnimMusicSection section = CRoot.GetInstance ().GetDanceManager ().GetCurMusicSection ();
			// With no section, int.MaxValue is converted to float, so the end time is never
			// reached.
			return (null != section) ? section.BeatKeyTime : int.MaxValue;
		}
		
		public float BPMScale
		{
			get 
			{
				// BPM is clamped to 80..160 and divided by 120, so the scale stays in
				// 0.667..1.333; 200 bpm clamps to 160 and gives 1.333.
				int bpm = Mathf.Clamp (IHelp.GetBeatKeyManager ().GetBpm (), 80, 160);
				return (bpm / 120f);
			}
		}
		public float DeltaTime
		{
			get 
			{
				// Each read advances m_LastFrameTime to the current movie time, so every read
				// measures only the time since the previous read. A second read at the same movie
				// time returns 0.
				float nowTime = IHelp.GetMovieSystem ().Tell ();
				float deltaTime = nowTime - m_LastFrameTime;
				m_LastFrameTime = nowTime;				
				return deltaTime;
			}
		}
		public float JudgeTime
		{
			get 
			{
				if (null == m_ActiveQueueData)
				{
					return float.MaxValue;
				}
				// The judge time is given relative to the start (x) of the active queue's time
				// range; with no queue it is float.MaxValue.
				Vector2 timeRange = m_ActiveQueueData.GetTimeRange ();
				return m_ActiveQueueData.JudgeTime - timeRange.x;
			}
		}
		public float OneBeatTime
		{
			get 
			{
				CMusicDescription musicDes = CMusicManager.GetInstance ().GetCurMusicDescription ();
				// Seconds per beat from the unclamped music BPM, so 120 bpm gives 0.5 s.
				return 60f / musicDes._Bpm;
			}
		}
		public float TimeToStart
		{
			get 
			{
				return (null != m_ActiveQueueData) ? m_ActiveQueueData.Elapsed () : float.MaxValue;
			}
		}
		
		public ClassicalKeyUnit ActiveKeyData 
		{
			get 
			{
				if (null == ActiveKeySet)
				{
					return null;
				}
				
				// The index is checked against the active key set before it indexes the same
				// queue's KeyData; out of range gives null.
				if ((0 <= m_ActiveKeyIndex) && (m_ActiveKeyIndex < ActiveKeySet.Count)) 
				{
					return m_ActiveQueueData.KeyData[m_ActiveKeyIndex];
				}
				
				return null;
			}
		}
		public int ActiveKeyLevel
		{
			get
			{
				if (null == m_ActiveQueueData)
					return 0;
				
				return m_ActiveQueueData.KeyLevel;
			}
		}
		
		public int NextKeyLevel
		{
			get 
			{
				// Despite its name, this returns the key count of the next queue, or -1 when that
				// queue does not exist. In score mode the first read after IsPartStart clears the
				// flag and looks at the active queue instead, so the opening queue is not skipped.
				int nextQueueIndex = ActiveQueueIndex+1;
				if ((CDanceModeManager.PlayMode == ENUM_PLAY_MODE.PLAY_MODE_SCORE)
						&& true == IsPartStart)
				{
					IsPartStart = false;
					nextQueueIndex = ActiveQueueIndex;
				}
				
				ClassicalKeyQueue activeQueue = _GetDestKeyQueue (nextQueueIndex);
				if (null == activeQueue)
				{
					return -1;
				}
				
				// A queue with level -1 sets IsFinishMoveKey as a side effect of this read.
				if (-1 == activeQueue.KeyLevel)
				{
					IsFinishMoveKey = true;
				}
				
				return (null != activeQueue.KeyData) ? activeQueue.KeyData.Count : 0;
			}
		}
		
		public List<ClassicalKeyUnit> ActiveKeySet
		{
			get 
			{
				if (null == m_ActiveQueueData) 
				{
					return null;
				}
				
				return m_ActiveQueueData.KeyData;
			}
		}
		public ClassicalKeyQueue ActiveQueueData
		{
			get { return m_ActiveQueueData; }
			private set { m_ActiveQueueData = value; }
		}
		public int ActiveKeyIndex 
		{
			get { return m_ActiveKeyIndex; }
			set { m_ActiveKeyIndex = value; }
		}
		
		public int ActiveQueueIndex
		{
			get { return m_ActiveQueueIndex; }
			set 
			{
				// Only a real change does anything, so setting the same index again keeps the key
				// index and the judge flag. A change resets the key index to 0 and the judge flag,
				// then reloads the queue data before any level checks read it.
				if (value != m_ActiveQueueIndex) 
				{
					ActiveKeyIndex = 0;
					IsJudgeAlready = false;
					m_ActiveQueueIndex = value;
					m_ActiveQueueData = _GetDestKeyQueue (m_ActiveQueueIndex);
					// Only queues with a positive level raise IsActiveQueueIndexChanged; consumers
					// have to clear it themselves.
					if (ActiveKeyLevel > 0)
					{
						IsActiveQueueIndexChanged = true;
					}
					
					// The first queue after a section change reseeds m_LastFrameTime with that
					// queue's start, so the next DeltaTime read measures from the queue start.
					if (true == m_IsFirstQueueOfThisSection)
					{
						m_IsFirstQueueOfThisSection = false;
						m_LastFrameTime = (null != m_ActiveQueueData) ? m_ActiveQueueData.GetTimeRange ().x : float.MaxValue;
					}
					
					// 此处处理生放送下落式667的开始、结束表演
					if ((CDanceModeManager.PlayMode == ENUM_PLAY_MODE.PLAY_MODE_SCORE)
							&& ENUM_KEY_MODE.KEY_MODE_CLASSICS == CDanceModeManager.KeyMode)
					{
						// Show time starts on a level-0 queue that is not the last and only when
						// it is not already running; a level-1 queue ends it and restores the
						// default effect.
						if ((0 == ActiveKeyLevel) && (m_ActiveQueueIndex + 1 < GetQueueCount ()) && !m_IsInShowTime) 
						{// 开始表演
							m_IsInShowTime = true;
							CSceneEffectManager.GetInstance().CallShowTimeEffect (0);
							IsFinishMoveKey = false;
						}
						if (1 == ActiveKeyLevel)
						{// 结束表演
							m_IsInShowTime = false;
							CSceneEffectManager.GetInstance().CallDefaultEffect (0);
						}
					}
				}
			}
		}
		
		public bool IsActiveQueueIndexChanged
		{ get; set; }
		
		public bool IsMusicSectionChangedClient
		{
			get { return m_IsMusicSectionChanged; }
			set 
			{
				// Any assignment, true or false, also marks the next queue as the first of its
				// section.
				m_IsMusicSectionChanged = value;
				m_IsFirstQueueOfThisSection = true;
			}
		}
		public bool IsJudgeAlready
		{
			get { return m_IsJudgeAlready; }
			set { m_IsJudgeAlready = value; }
		}
		
		public bool IsNeedSendSectionData
		{ get; set; }
		public bool IsPartStart
		{ get; set; }
		public bool IsFinishMoveKey
		{ get; private set; }
		
		public bool IsNeedRefreshPlayResult 
		{ get; set; }
		
		public bool IsNeedRefreshScore 
		{ get; set; }
		
		public long RefreshedUserID
		{ get; set; }
		
		static public int FakeSectionID
		{ 
			get 
			{ 
				CAnimSequence sequence = IHelp.GetMovieSystem().GetSequence("musicSection");
				// Index of the last musicSection node; 6 is used when that sequence is missing.
				return (null != sequence) ? (sequence.GetNodeCount() - 1) : 6;
			}
		}
		
		
		private ClassicalKeyQueue _GetDestKeyQueue (int queueIndex)
		{
			string webplayerDescName = (CDanceModeManager.PlayMode == ENUM_PLAY_MODE.PLAY_MODE_SCORE) ?
					"classicalKeyNormalScore" : "classicalKeyNormal";
			
			CAnimSequence queueSet = IHelp.GetMovieSystem().GetSequence (webplayerDescName);
			if (null == queueSet)
				return null;

			// Returns null for a missing sequence, an out-of-range index (including -1) or a node
			// that is not a ClassicalKeyQueue.
			if ((queueIndex < 0) || (queueIndex >= queueSet.GetNodeCount()))
				return null;
			
			return queueSet.GetNode(queueIndex) as ClassicalKeyQueue;
		}

		private void _InternalInit ()
		{
			m_ActiveQueueData = null;
			m_ActiveQueueIndex = -1;
			m_ActiveKeyIndex = -1;
			
			// Reads the first and last queues now, so the movie sequences have to be loaded before
			// Init. With no queues, the index is -1, m_LastFrameTime becomes -1 and the final end
			// time becomes float.MaxValue.
			ClassicalKeyQueue firstQueue = _GetDestKeyQueue (0);
			m_LastFrameTime = (null != firstQueue) ? firstQueue.GetTimeRange ().x : -1;
			
			ClassicalKeyQueue finalQueue = _GetDestKeyQueue (GetQueueCount () - 1);
			m_FinalQueueEndTime = (null != finalQueue) ? finalQueue.GetTimeRange ().y : float.MaxValue;
			
			m_IsMusicSectionChanged = false;
			m_IsFirstQueueOfThisSection = false;
			m_IsJudgeAlready = false;
			m_IsInShowTime = false;
			
			IsActiveQueueIndexChanged = false;
			// IsPartStart begins true, so the first NextKeyLevel read in score mode looks at the
			// active queue.
			IsPartStart = true;
			IsFinishMoveKey = false;
			IsNeedRefreshPlayResult = false;
			IsNeedRefreshScore = false;
			RefreshedUserID	= 0;
			IsNeedSendSectionData = false;
		}
		
		private ClassicalKeyQueue m_ActiveQueueData;
		private int m_ActiveQueueIndex = -1;
		
		private int m_ActiveKeyIndex = -1;
		
		private float m_LastFrameTime;
		private float m_FinalQueueEndTime;
		
		private bool m_IsMusicSectionChanged;				// 现在的曲子段是否已经改变
		private bool m_IsFirstQueueOfThisSection;			// 是否是此曲目的第一个按键组
		private bool m_IsJudgeAlready;						// 当前判定线判定过没有
		private bool m_IsInShowTime;						// 生放送下落式667的表演。未来会变更为常规选项
	}

	//-----------------------------------------------------------------------------
	// 经典8拍点，为了间歇一拍显示而设计
	//-----------------------------------------------------------------------------
	/**
 	* @brief 经典8拍点，为了间歇一拍显示而设计
	*/
	public class CBeatKeyCouple : IBeatKeys
	{
		/// <summary>
		/// Offset of the second square as a fraction of screen width and height; the default is
		/// (0.3, 0).
		/// </summary>
		private Vector2 m_Offset;
		/// <summary>
		/// Judge result of the second square; the base class keeps the main square's result.
		/// </summary>
		private enumJudgeResult m_JudgeOther;
		/// <summary>
		/// Shorter side of the background image, later used to place the help image.
		/// </summary>
		private float m_fWidth;
		
		public CBeatKeyCouple () : base()
		{
			m_Offset = new Vector2 (0.3f,0);
			m_JudgeOther = enumJudgeResult.KEY_INIT;
		}
		
		public override void Reset ()
		{
			base.Reset ();
			m_JudgeOther = enumJudgeResult.KEY_INIT;
		}
		
		public override void OnInit ()
		{
			float fScale = GetScale ();
			Rect rect = new Rect ();
			CUIAtlasHelp.GetImageRect (ref rect, "ui/beatkey/beatkey_items", GetBackRoundTextureName ());
			// The judge box is the atlas image size times the key scale; the same box is used for
			// both squares.
			m_fWidth = Mathf.Min(rect.width , rect.height);
			SetJudgeBox (fScale * rect.width, fScale * rect.height);
		}
		
		public override void SerialToXml (System.Xml.XmlDocument document, ref System.Xml.XmlElement element)
		{
			base.SerialToXml (document, ref element);
			element.SetAttribute ("offsetX", m_Offset.x.ToString ());
			element.SetAttribute ("offsetY", m_Offset.y.ToString ());
		}
		
		public override void DeserialFromXml (System.Xml.XmlElement element)
		{
			base.DeserialFromXml (element);
			// Missing attributes fall back to the constructor defaults; OnInit runs again so the
			// judge box follows the loaded data.
			m_Offset.x = CMiscHelp.GetXmlElemFloat (element, "offsetX", 0.3f);
			m_Offset.y = CMiscHelp.GetXmlElemFloat (element, "offsetY", 0.0f);
			OnInit ();
		}
		
		public override string GetUniqueName ()
		{
			return "BeatKeyCouple";
		}
		
		public override enumBeatKeyType GetBeatKeyType ()
		{
			return enumBeatKeyType.BEAT_KEY_COUPLE;
		}
		
		public override string GetBackRoundTextureName ()
		{
			string name = "key_P";
			// High combo switches to the "key_P2" image.
			if (IBeatKeys.IsHighCombo ())
				name = name + "2";
			return name;
		}
		
		public override int GetBeatKeyNodeJudgeCount ()
		{
			// A couple counts as two judgements.
			return 2;
		}
		
		public float GetOffsetOtherX ()
		{
			return m_Offset.x;
		}
		
		public void SetOffsetOtherX (float fX)
		{
			m_Offset.x = fX;
		}
		
		public float GetOffsetOtherY ()
		{
			return m_Offset.y;
		}
		
		
		public void SetOffsetOtherY (float fY)
		{
			m_Offset.y = fY;
		}
		
		public override void OnAnim ()
		{
			base.OnAnim ();
			
			// 如果这个键已经完成判定则直接退出
			if (enumJudgeResult.KEY_INIT != GetJudgeResult () &&
					enumJudgeResult.KEY_INIT != GetJudgeResultOther ())
				return;
			
			// 还没到可以判定的时候直接退出
			if (GetJudgeTime () - GetFadeInShowTime () > Tell ())
				return;
			
			// 判定
			OnJudge (true);
			// The main half is judged before the other, so the other half's sound check can see a
			// Perfect the main half set in the same step.
			OnJudge (false);
		}
		
		public override void SetJudgeTime (float fTime)
		{
			base.SetJudgeTime (fTime);
			// The visible range runs from fade-in before to fade-out after the judge time.
			SetTimeRange (fTime - GetFadeInTime (), fTime + GetFadeOutTime ());
		}
		
		public override void OnPaint ()
		{
			OnPaintHalf (true);
			OnPaintHalf (false);
			OnPaintLinkLine ();
			base.OnPaint ();
		}
		
		public override void SetCenter (Vector2 pointCenter)
		{
			// Clamps the center so that both squares stay on screen. Example: a 1000-pixel-wide
			// screen, a 100-pixel box and offset x 0.3 (300 px) give the range 50..650, so x 800
			// becomes 650 and is stored as 0.65.
			Vector2 vSelfRectSize = GetJudgeBox ();
			Vector2 vOtherRectOffset = new Vector2(m_Offset.x, m_Offset.y);
			vOtherRectOffset.x *= Screen.width;
			vOtherRectOffset.y *= Screen.height;
			
			Rect margin;
			margin = new Rect ();;
			margin.x = 0.5f * vSelfRectSize.x;
			margin.xMax = Screen.width - 0.5f * vSelfRectSize.x;
			margin.y = 0.5f * vSelfRectSize.y;
			margin.yMax = Screen.height - 0.5f * vSelfRectSize.y;
			
			// A positive offset pulls in the far edge; a negative one raises the near edge.
			// Setting xMin moves x while keeping xMax.
			if (0 < vOtherRectOffset.x)
				margin.xMax -= vOtherRectOffset.x;
			else 
				margin.xMin -= vOtherRectOffset.x;
			
			if (0 < vOtherRectOffset.y)
				margin.yMax -= vOtherRectOffset.y;
			else 
				margin.yMin -= vOtherRectOffset.y;
			
			m_BeatCenter.x = Mathf.Clamp (pointCenter.x, margin.x, margin.xMax);
			m_BeatCenter.y = Mathf.Clamp (pointCenter.y, margin.y, margin.yMax);
			
			m_BeatCenter.x /= Screen.width;
			m_BeatCenter.y /= Screen.height;
		}
		
		
		public enumJudgeResult GetJudgeResultOther ()
		{
			return m_JudgeOther;
		}
		
		protected void SetJudgeResultOther (enumJudgeResult otherOne)
		{
			m_JudgeOther = otherOne;
		}
		
		protected Rect GetJudgeRectOther ()
		{
			Vector2 vCenterOther = GetCenterOther ();
			Vector2 vRectSize = GetJudgeBox ();
			// The second square's rect has the same size as the main one, centered at
			// GetCenterOther.
			Rect rect = new Rect (vCenterOther.x - 0.5f * vRectSize.x,
				vCenterOther.y - 0.5f * vRectSize.y,
				vRectSize.x, vRectSize.y);
			return rect;
		}
		
		protected Vector2 GetCenterOther ()
		{
			// The fractional offset is scaled to screen pixels and added to GetCenter.
			Vector2 vOtherRectOffset = new Vector2(m_Offset.x, m_Offset.y);
			vOtherRectOffset.x *= Screen.width;
			vOtherRectOffset.y *= Screen.height;
			Vector2 vCenterOther = GetCenter () + vOtherRectOffset;
			return vCenterOther;
		}
		
		// 判定流程
		private void OnJudge (bool bMain)
		{
			// 如果这个方格已经完成判定
			enumJudgeResult enumMyJudgeResult = bMain ? GetJudgeResult () : GetJudgeResultOther ();
			// A half that already holds a result is not judged again.
			if (enumJudgeResult.KEY_INIT != enumMyJudgeResult)
				return;
			
			// 获取判定区
			Rect rectJudge = bMain ? GetJudgeRect () : GetJudgeRectOther ();
			
			// 判定点击
			bool bClk = false;
			Vector2 ptOut;
			ptOut = new Vector2 ();
			// A click only counts on a rect the manager has not marked. A counted click pushes a
			// mark at the click point with the rect's size.
			if (!IHelp.GetBeatKeyManager ().IsClkAreaMarked (rectJudge)
				&& CInputHelp.IsRectAreaLogicFirstClicked (rectJudge, ref ptOut))
			{
				bClk = true;
				IHelp.GetBeatKeyManager ().PushClkAreaMark (ptOut, rectJudge.width, rectJudge.height);
			}
			
			// 判断是否应该将判定设为 MISS
			float delta = Tell () - GetJudgeTime ();
			if (0.5f < delta)
			{// 0.5 秒后设定为 MISS 
				if (bMain)
				{
					enumJudgeResult resultMain = SetJudgeResult (enumJudgeResult.KEY_MISS);
					SetDrawResult (resultMain, rectJudge.center);
				}
				else
				{
					// The base SetJudgeResult only stores one result. The main result and trigger
					// time are saved, the base call runs for its side effects and return value,
					// then the main values are restored and the returned result goes into
					// m_JudgeOther.
					float fOtherTime = GetJudgeTriggerTime ();
					enumJudgeResult enumOtherJudgeResult = GetJudgeResult ();
					enumJudgeResult otherResult = SetJudgeResult (enumJudgeResult.KEY_MISS);
					SetDrawResult (otherResult, rectJudge.center);
					m_JudgeResult = enumOtherJudgeResult;
					m_fJudgeTriggerTime = fOtherTime;
					SetJudgeResultOther (otherResult);
				}
				return;
			}
			
			// 判定点击
			if (!bClk)
				return;
			
			// 判断判定结果
			enumJudgeResult resultNotMiss = GetJudgeValByOffTime (delta);
			if (bMain)
			{
				bool bWasEnabled = IHelp.GetSoundManager ().IsBeatKeyMidiEnable ();
				// If the other half is already Perfect, the MIDI sound is turned off for this
				// judgement and then set back to its earlier state.
				if (enumJudgeResult.KEY_PERFECT == m_JudgeOther)
				{// 对方已经判定为 Perfect 则自己的音源不会播出
					IHelp.GetSoundManager ().SetBeatKeyMidiEnable (false);
				}
				
				enumJudgeResult result = SetJudgeResult (resultNotMiss);
				SetDrawResult (result, rectJudge.center);
				IHelp.GetSoundManager ().SetBeatKeyMidiEnable (bWasEnabled);
			}
			else 
			{
				float beforeOtherTime = GetJudgeTriggerTime ();
				enumJudgeResult enumBeforeOtherResult = GetJudgeResult ();
				bool bWasEnabled = IHelp.GetSoundManager ().IsBeatKeyMidiEnable ();
				if (enumBeforeOtherResult == enumJudgeResult.KEY_PERFECT)
				{// 对方已经判定为 Perfect 则自己的音源不会播出
					IHelp.GetSoundManager ().SetBeatKeyMidiEnable (false);
				}
				
				enumJudgeResult otherResult = SetJudgeResult (resultNotMiss);
				SetDrawResult (otherResult, rectJudge.center);

				// Same save, call and restore order as the miss path, so the main half's stored
				// result is not overwritten.
				m_JudgeResult = enumBeforeOtherResult;
				m_fJudgeTriggerTime = beforeOtherTime;
				SetJudgeResultOther (otherResult);
			
				IHelp.GetSoundManager ().SetBeatKeyMidiEnable (bWasEnabled);
			}
		}
		
		private void OnPaintHalf (bool bMain)
		{
			// 获取参数
			float fAlpha = GetPaintAlpha ();
			float fScale = GetScale ();
			Vector2 vScale = new Vector2 (fScale, fScale);
			Vector2 vCenter = bMain ? GetCenter () : GetCenterOther ();
			
			enumJudgeResult enumMyJudgeResult = bMain ? GetJudgeResult () : GetJudgeResultOther ();
			
			// 判定完成后的背景图上会有被判定的结果
			if (enumJudgeResult.KEY_INIT == enumMyJudgeResult)
			{
				IHelp.GetBeatKeyManager ().PushDrawCommand (GetBackRoundTextureName(),vCenter,
						vScale * GetBackGroundBPMScale() , 0, fAlpha, 0);
			}
			
			// 显示序列号		
			if (0 < GetNumberIndex () && enumJudgeResult.KEY_INIT == enumMyJudgeResult)
			{
				// The number is clamped to 1..99. Two digits are split around the center by half
				// the width of image "1": 37 draws "3" on the left and "7" on the right.
				int num = Mathf.Clamp (GetNumberIndex (), 1, 99);
				float fNewScale = fScale * GetBackGroundBPMScale ();
				
				if (9 >= num)
				{
					IHelp.GetBeatKeyManager().PushDrawCommand (num.ToString(),vCenter,fNewScale*Vector2.one,0,fAlpha,1);
				}
				else
				{
					Rect rectBg;
					rectBg = new Rect ();
					CUIAtlasHelp.GetImageRect (ref rectBg, "ui/beatkey/beatkey_items", "1");
					Vector2 vBgCenter = vCenter;
					Vector2 vLCenter = Vector2.zero;
					vLCenter.Set (vBgCenter.x - 0.5f * rectBg.width * fNewScale, vBgCenter.y);
					Vector2 vRCenter = Vector2.zero;
					vRCenter.Set (vBgCenter.x + 0.5f * rectBg.width * fNewScale, vBgCenter.y);
					IHelp.GetBeatKeyManager().PushDrawCommand ((num/10).ToString(),vLCenter,fNewScale*Vector2.one,0,fAlpha,1);
					IHelp.GetBeatKeyManager().PushDrawCommand ((num % 10).ToString(),vRCenter,fNewScale*Vector2.one,0,fAlpha,1);
				}
			}
			
			// 绘制帮助
			if ((enumJudgeResult.KEY_INIT == enumMyJudgeResult))
			{
				// 计算帮助绘制时间
				float fHelpTime = GetFadeInShowTime ();
				// The help image appears fHelpTime before the judge time and fades in linearly.
				// With fHelpTime 0.5 and 0.25 s left, the fade is 0.5, and after the judge time it
				// stays 1.
				if (GetJudgeTime () - fHelpTime < Tell ())
				{
					// 计算渐变值
					float fFade = 1;
					if (GetJudgeTime () > Tell ())
					{
						fFade = 1 - (GetJudgeTime () - Tell ()) / fHelpTime;
					}
					
					// 压入绘制命令
					float fkeyWidth = CBeatKeyManager.GetHelpImageWidth (GetBeatKeyType());
					IHelp.GetBeatKeyManager ().PushHelpDrawCommand(GetBeatKeyType (),vCenter,
							0.5f * (m_fWidth - fkeyWidth) - 6f, fFade);
				}
			}
		}
		
		private void OnPaintLinkLine ()
		{
			float fAlpha = GetPaintAlpha ();
			// The link line is drawn only while the alpha is above 0.5 and neither half is judged.
			if ((0.5f >= fAlpha) || (enumJudgeResult.KEY_INIT != GetJudgeResult ())
					|| (enumJudgeResult.KEY_INIT != GetJudgeResultOther ()))
				return;
			
			float fDeltaTime = Tell () - m_fTimeStart;
			
			// Cycles Lightning1..4 at 20 frames per second; 0.12 s gives floor(2.4)=2, then
			// 2%4+1=3.
			int keyIndex = Mathf.FloorToInt (fDeltaTime * 20) % 4 + 1;
			float fScale = GetScale ();
			Vector2 vThisCenter = GetCenter ();
			Vector2 vNeighbourCenter = GetCenterOther ();
			
			Rect imageRect;
			imageRect = new Rect ();
			CUIAtlasHelp.GetImageRect (ref imageRect, "ui/beatkey/beatkey_items", "Lightning"+keyIndex.ToString());
			
			// 计算方向
			Vector2 vMidCenter = Vector2.Lerp (vThisCenter, vNeighbourCenter, 0.5f);
			// The line spans the distance between the centers less 0.8 box widths; the x scale
			// stretches the image to that length, and the rotation follows the center-to-center
			// angle.
			float fls = Vector2.Distance (vThisCenter, vNeighbourCenter) - 0.8f 
					* GetJudgeBox ().x;
			Vector2 vDiff = vNeighbourCenter - vThisCenter;
			float fRotateZ = Mathf.Atan2 (vDiff.y, vDiff.x);
			fRotateZ *= Mathf.Rad2Deg;
			
			IHelp.GetBeatKeyManager().PushDrawCommand(imageRect,vMidCenter,new Vector2(fls / imageRect.width,fScale),fRotateZ,1.2f,0);
		}
	}
}
