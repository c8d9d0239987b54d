/*
 * Handlers for server messages that drive a dance round and its aftermath. They read positional
 * fields from a CDataArray, feed the dance mode instance and managers, and tell scene objects what
 * happened through Unity SendMessage. At music end, OnMusicEndResult stores the revenue and
 * schedules OnBeforeMusicEnd for when the track finishes. That step stops the dance and schedules
 * OnAfterMusicEnd eight seconds later, which either sends the PVE score or tears the scene down
 * and shows the results. In PVE, a timer id kept in a static field links the score request to
 * OnSavePveScoreSuccess or to the timeout handler. The pre-dance countdown shares a static second
 * counter across DisplayCountDown and OnCountDownCallback until the stage scene is loaded.
 */
namespace ZaldaDor.Net
{
	/// <summary>
	/// Message proc... sample
	/// </summary>
	public static class CCustomMsgProc
	{
	    //--------------------------------------------------------------
	    private static int s_PveScoreTimerID = -1;
	    /// <summary>
	    /// Seconds left on the pre-dance countdown. OnStartCountDownForSwitchToDance resets it to 3
	    /// and OnCountDownCallback lowers it by one per tick.
	    /// </summary>
	    private static int s_CountDownSecond = 3;
	    
	    /// <summary>
	    /// On all ready......
	    /// </summary>
	    /// <param name="msg">Message.</param>
	    public static void OnAllReady(CDataArray msg)
	    {
			// With RequireReceiver, Unity logs an error when LogicRoot has no matching method. The
			// roles are shown before the waiting-room UI is destroyed.
			UnityEngine.GameObject objRoot = UnityEngine.GameObject.Find("LogicRoot");
			if(null != objRoot)
			{
				objRoot.SendMessage("OnBeforeMusicShowRoles", UnityEngine.SendMessageOptions.RequireReceiver);
				objRoot.SendMessage("DestroyWaittingRoomUI", UnityEngine.SendMessageOptions.RequireReceiver);
			}
	    }
	    
	    /// <summary>
	    /// Starts the game.
	    /// </summary>
	    /// <param name="bFirstCall">If set to <c>true</c> first call.</param>
	    /// <param name="fDelTime">Del time.</param>
	    /// <param name="userData">User data.</param>
	    public static void _StartGame(bool bFirstCall, float fDelTime, int userData)
	    {
			// It takes the same (bool, float, int) shape as the callbacks passed to PushOnce, and
			// none of the arguments are read.
			UnityEngine.GameObject objRoot = UnityEngine.GameObject.Find("LogicRoot");
			if(null != objRoot)
			{
				objRoot.SendMessage("OnStartDanceGame", UnityEngine.SendMessageOptions.RequireReceiver);
			}
	    }

		/// <summary>
		/// On music section result.
		/// </summary>
		/// <param name="msg">Message.</param>
		public static void OnMusicSectionResult(CDataArray msg)
		{
			// Reads start at index 1 because of the pre-increment, so slot 0 is not read here. The
			// layout is [1] section length, [2] role count, then eight values per role.
			int iIndex = 0;
			ZaldaDor.DanceMode.CDanceMode modeIns = ZaldaDor.DanceMode.CDanceModeManager.GetDanceModeIns();
			int iConstSectionID = modeIns.GetServerSectionIndex();
			int iSectionID = modeIns.GetSectionIndex();
			// The server section index is shifted up by one before it is passed to the judge. For
			// example, server index 4 is judged as section 5.
			iConstSectionID += 1;
			int iEndIndex = iConstSectionID + 1;
			bool bIsSectionPassed = (iSectionID < iConstSectionID) ? true : false;
            int iSectionLength = msg.GetInt(++iIndex, -1);
			int iRoleCount = msg.GetInt(++iIndex, -1);
			// In score play mode the section id is replaced by the fixed FakeSectionID, so every
			// result lands on the same section.
			if(ZaldaDor.DanceMode.CDanceModeManager.PlayMode == ZaldaDor.DanceMode.ENUM_PLAY_MODE.PLAY_MODE_SCORE)
			{
				iConstSectionID = (int)ZaldaDor.DanceMode.ClassicalKeyLogic.FakeSectionID;
			}
			//------------------------------------------
			for(int index = 0; index < iRoleCount; index++)
			{
				// Role k's eight values sit at indices 3+8k to 10+8k: userId, winCount, score,
				// perfect, great, good, miss, maxCombo. Role 0 uses 3..10 and role 1 uses 11..18.
				// A missing value reads as -1.
				ZaldaDor.DanceMode.CRoleBeatKeyData_Total dataTotal = new ZaldaDor.DanceMode.CRoleBeatKeyData_Total();
				dataTotal.userId = msg.GetLong(++iIndex, -1);
				dataTotal.winCount = msg.GetInt(++iIndex, -1);
				dataTotal.score = msg.GetInt(++iIndex, -1);
				int iTempPerfectCount = msg.GetInt(++iIndex, -1);
				int iTempGreatCount = msg.GetInt(++iIndex, -1);
				int iTempGoodCount = msg.GetInt(++iIndex, -1);
				int iTempMissCount = msg.GetInt(++iIndex, -1);
				dataTotal.maxCombo = msg.GetInt(++iIndex, -1);
				//-------------------------------------
				modeIns.SetData_Total(dataTotal);
				// The totals are stored before the per-section judge counts are handed over for
				// the same user.
				modeIns.OnServer_SectionJudgeResult(dataTotal.userId, iConstSectionID, iTempPerfectCount, iTempGreatCount, iTempGoodCount, iTempMissCount);
				//-------------------------------------
				if(ZaldaDor.DanceMode.CDanceModeManager.KeyMode != ZaldaDor.DanceMode.ENUM_KEY_MODE.KEY_MODE_CLASSICS)
				{
					// The effect plays only in non-classic key modes, with zero misses and at
					// least one non-miss hit. A role with all counts at zero gets no effect, and a
					// missing miss count reads as -1, which also gets none.
					if(0 == iTempMissCount)
					{
						if(iTempPerfectCount != 0 || iTempGreatCount != 0 || iTempGoodCount != 0)
						{
							// The user may have no role in the scene, so the effect call is
							// guarded.
							ZaldaDor.Framework.Scene.ISceneRole roleTarget = IHelp.GetSceneManager().FindRoleByUserID(dataTotal.userId);
							if(null != roleTarget)
								roleTarget.PlayEffect("206", ZaldaDor.Framework.enumEffectType.enumEffect_Combine, 8f);
						}
					}
				}
			}
			//------------------------------------------
			modeIns.ServerCallTriggerNextSection();
			//-------------------------------------
			UnityEngine.Transform trans = ZaldaDor.Framework.Misc.CMiscHelp.FindTransFromUICamera("GameDancing");
			// This runs after every role has been applied and the next section has been triggered.
			// If GameDancing is not under the UI camera, the UI is not told.
			if(null != trans)
				trans.SendMessage("OnSectionResult", UnityEngine.SendMessageOptions.RequireReceiver);
		}
		
		/// <summary>
		/// On music end result.
		/// </summary>
		/// <param name="msg">Message.</param>
	    public static void OnMusicEndResult(CDataArray msg)
	    {
	    	// The layout is [1] role count, then two values per role (userId, win count), then
	    	// seven exp values and seven gold values.
	    	int iIndex = 0;
			int roleCount = msg.GetInt(++iIndex, -1);
	    	// The loop moves iIndex past the per-role pairs so the revenue fields are read at the
	    	// right positions. With 4 roles, indices 2..9 are passed and ExpBase is read from 10.
	    	for(int index = 0; index < roleCount; ++index)
	    	{
	    		long userId = msg.GetLong(++iIndex, -1);
	    		int beatKeyWinCount = msg.GetInt(++iIndex, -1);
	    	}

			// The order is fixed: ExpBase through ExpMemberFlag, then GoldBase through
			// GoldMemberFlag, at consecutive indices. Reordering these lines shifts every later
			// field.
			IHelp.GetBeatKeyManager().RevenueDetail.ExpBase = msg.GetInt(++iIndex, -1);
			IHelp.GetBeatKeyManager().RevenueDetail.ExpAdd = msg.GetInt(++iIndex, -1);
			IHelp.GetBeatKeyManager().RevenueDetail.ExpFirstWinFlag = msg.GetInt(++iIndex, -1);
			IHelp.GetBeatKeyManager().RevenueDetail.ExpDoubleFlag = msg.GetInt(++iIndex, -1);
			IHelp.GetBeatKeyManager().RevenueDetail.ExpVipFlag = msg.GetInt(++iIndex, -1);
			IHelp.GetBeatKeyManager().RevenueDetail.ExpLoverFlag = msg.GetInt(++iIndex, -1);
			IHelp.GetBeatKeyManager().RevenueDetail.ExpMemberFlag = msg.GetInt(++iIndex, -1);

			IHelp.GetBeatKeyManager().RevenueDetail.GoldBase = msg.GetInt(++iIndex, -1);
			IHelp.GetBeatKeyManager().RevenueDetail.GoldAdd = msg.GetInt(++iIndex, -1);
			IHelp.GetBeatKeyManager().RevenueDetail.GoldFirstWinFlag = msg.GetInt(++iIndex, -1);
			IHelp.GetBeatKeyManager().RevenueDetail.GoldDoubleFlag = msg.GetInt(++iIndex, -1);
			IHelp.GetBeatKeyManager().RevenueDetail.GoldVipFlag = msg.GetInt(++iIndex, -1);
			IHelp.GetBeatKeyManager().RevenueDetail.GoldLoverFlag = msg.GetInt(++iIndex, -1);
			IHelp.GetBeatKeyManager().RevenueDetail.GoldMemberFlag = msg.GetInt(++iIndex, -1);
			//-----------------------
			float fDelayCallTime = 0;
			// The delay is the part of the clip still to play. For example, a 180 s clip at time
			// 172.5 gives 7.5 s. It stays 0 when the audio object is missing or not playing.
			UnityEngine.GameObject audioObj = UnityEngine.GameObject.Find("MainCamera/Audio");
			UnityEngine.AudioSource audio = (null != audioObj) ? audioObj.GetComponent<UnityEngine.AudioSource>() : null;
			if(null != audio && audio.isPlaying)
			{
				fDelayCallTime = audio.clip.length - audio.time;
			}
			//-----------------------
			
			if(fDelayCallTime > .001f)
			{
				// A delay above 1 ms defers the end-of-music step until the track has finished.
				IHelp.GetEventManager().PushOnce(fDelayCallTime, OnBeforeMusicEnd);
			}
			else
			{
				// At or below 1 ms the step runs at once, with the arguments a first-call event
				// would get.
				OnBeforeMusicEnd(true, 0.0f, 0);
			}
			//-----------------------
			ZaldaDor.Logic.shopModel.GetInstance().SetAvatarEnable(true);
			// This runs right away even when OnBeforeMusicEnd was deferred, so the avatar is
			// enabled before the dance stops.
			ZaldaDor.Logic.shopModel.GetInstance().SetShowAvatarTarget(IHelp.GetMainRole().GetUserId());
	    }

		/// <summary>
		/// On beat key result.
		/// </summary>
		/// <param name="msg">Message.</param>
		public static void OnBeatKeyResult(CDataArray msg)
		{
			// Nothing is read from the message when there is no beat key manager.
			ZaldaDor.DanceMode.CBeatKeyManager beatKeyManager = IHelp.GetBeatKeyManager();
			if(null == beatKeyManager)
				return;
			//------------------
			int iIndex = 0;
			// The layout is [1] role count, [2] section id (default 0), then three values per
			// role: userId, key score, active value. Role k starts at index 3+3k.
			int roleCount = msg.GetInt(++iIndex, -1);
			int iSectionID = msg.GetInt(++iIndex, 0);
			if(ZaldaDor.DanceMode.CDanceModeManager.PlayMode == ZaldaDor.DanceMode.ENUM_PLAY_MODE.PLAY_MODE_SCORE)
			{
				iSectionID = (int)ZaldaDor.DanceMode.ClassicalKeyLogic.FakeSectionID;
			}
			//------------------
			for(int index=0; index < roleCount; index++)
			{
				long userId = msg.GetLong(++iIndex, -1);
				//------------------
				int keyScore = msg.GetInt(++iIndex, 0);
				int activeValue = msg.GetInt(++iIndex, 0);
				//------------------
				ZaldaDor.DanceMode.CDanceModeManager.GetDanceModeIns().OnServer_ServerRoleBeatKeyResult(userId, keyScore, iSectionID);
				ZaldaDor.DanceMode.CDanceModeManager.GetDanceModeIns().SetData_Active(userId, activeValue);
			}
		}
		
		public static void OnDancePlayResult(CDataArray msg)
		{
			int iIndex = 0;
			// One role per message: [1] userId, [2] active value, [3] judge result. A missing
			// judge value reads as 0 before the cast to enumJudgeResult.
			long userId = msg.GetLong(++iIndex, -1);
			int activeValue = msg.GetInt(++iIndex, 0);
			int iActiveResult = msg.GetInt(++iIndex, 0);
			
			ZaldaDor.DanceMode.CDanceModeManager.GetDanceModeIns().SetData_Active(userId, activeValue, (ZaldaDor.DanceMode.enumJudgeResult)iActiveResult);
		}

		//----------------------------------------------
		/// <summary>
		/// Raises the before music end event.
		/// </summary>
		/// <param name="firstCall">If set to <c>true</c> first call.</param>
		/// <param name="fTimeDelta">F time delta.</param>
		/// <param name="userData">User data.</param>
		private static void OnBeforeMusicEnd(bool firstCall, float fTimeDelta, int userData)
		{
			int index = 0;
			ZaldaDor.Framework.Scene.ISceneBaseObj roleObj = null;
			// Roles are walked by index until the first null, so a gap in the indices ends the
			// walk early.
			while(null != (roleObj = IHelp.GetSceneManager().GetRoleObj(index++)))
			{
				roleObj.StopAnim();
			}
			//---------------------
			for(int iSequenceIndex=0; iSequenceIndex < IHelp.GetMovieSystem().GetSequenceCount(); ++iSequenceIndex)
			{
				ZaldaDor.Framework.Movie.CAnimSequence sequence = IHelp.GetMovieSystem().GetSequence(iSequenceIndex);
				if(null != sequence)
					sequence.SetEnable(false);
			}
			//-------
			UnityEngine.Camera camObj = IHelp.Get3DSceneCamera();
			UnityEngine.Animation anim = (null != camObj) ? camObj.GetComponent<UnityEngine.Animation>() : null;
			// All animation clips are stripped from the 3D scene camera's Animation component.
			ZaldaDor.Framework.Misc.CMiscHelp.RemoveAnimClipAll(anim);
            // With the package system, the protected resources and the dance camera and dance
            // animation caches are cleared.
            if (ZaldaDor.Framework.Resource.CResourceAdapter.GetInstance().IfUsePkgSystem())
            {
                ZaldaDor.Framework.Resource.IResourceManager.GetInstance().ClearAllProtectedRes(); //所有要清理的资源就是跳舞和跳舞镜头
                ZaldaDor.Framework.Resource.IResourceManager.GetInstance().ClearSpecialCache(ZaldaDor.Framework.Resource.IResHelp._FunPathDanceCamera);
                ZaldaDor.Framework.Resource.IResourceManager.GetInstance().ClearSpecialCache(ZaldaDor.Framework.Resource.IResHelp._FunPathDanceAnim);
            }
			//-------
			if(null != CRoot.GetInstance().GetDanceManager())
			{
				CRoot.GetInstance().GetDanceManager().SetDancing(false);
			}
			// The complete window is parented under the UI camera with zero local position and
			// unit scale. Without the prefab or a UI camera, the else branch puts the camera back
			// to its start state instead.
			UnityEngine.GameObject objCompleteRoot = UnityEngine.Resources.Load("Prefab/Wnd_Complete") as UnityEngine.GameObject;
            if (null != objCompleteRoot && null != IHelp.GetUICamera())
			{
				UnityEngine.GameObject obj = (UnityEngine.GameObject)ZaldaDor.Framework.Misc.CMiscHelp.Instantiate(objCompleteRoot);
                obj.transform.parent = IHelp.GetUICamera().transform;
                obj.transform.localPosition = UnityEngine.Vector3.zero;
                obj.transform.localScale = UnityEngine.Vector3.one;
			}
			else
			{
				//处理某些情况下，预制没有加载的时候，摄像机锁怪物问题:)
				CRoot.GetInstance().GetCamera().SetWatchTarget(null);
				CRoot.GetInstance().GetCamera().ResumeStartState();
			}
			
			// Results are sorted before the end-of-music role animations play.
			ZaldaDor.DanceMode.CDanceModeManager.GetDanceModeIns().SortRoleResult();
			ZaldaDor.DanceMode.CDanceModeManager.GetDanceModeIns().OnMusicEndRoleAnim();
			//通知场景处理舞蹈快了逻辑处理
			ZaldaDor.Framework.Scene.CSceneModelObj sceneObj = IHelp.GetSceneManager().GetSceneObj();
			if(null != sceneObj && null != sceneObj.GetTransform())
			{
				sceneObj.GetTransform().SendMessage("OnSceneDanceEnded", UnityEngine.SendMessageOptions.RequireReceiver);
			}

			// After the VS clip starts, OnAfterMusicEnd is scheduled for 8 seconds later,
			// whichever branch ran above.
			IHelp.GetSoundManager().PlayOnce(UnityEngine.Resources.Load("Midi/VSAni") as UnityEngine.AudioClip);
			IHelp.GetEventManager().PushOnce(8.0f, OnAfterMusicEnd);
		}
		
		/// <summary>
		/// Raises the after music end event.
		/// </summary>
		/// <param name="firstCall">If set to <c>true</c> first call.</param>
		/// <param name="fTimeDelta">F time delta.</param>
		/// <param name="userData">User data.</param>
		private static void OnAfterMusicEnd(bool firstCall, float fTimeDelta, int userData)
		{
			// PVE rounds send their score and wait for a reply. Other rounds tear the dance scene
			// down and show the results directly.
			if(ZaldaDor.Logic.CPveManager.GetInstance().IsPveMode())
			{
				int iBigLevel = 0;
				int iSubLevel = 0;
                ZaldaDor.Logic.CPveManager.GetInstance().GetCurLevel(ref iBigLevel, ref iSubLevel);
				int iPassStars = 0;
				ZaldaDor.Logic.CPveStage stage = ZaldaDor.Logic.CPveManager.GetInstance().GetCurStage();
				// Stars are counted only for a passed stage and stay 0 otherwise.
				bool bIsPassed = (null != stage) ? stage.IsPassed() : false;
				if(null != stage && bIsPassed)
				{
					iPassStars = stage.GetPassStarCount();
				}
				//----------------
				ZaldaDor.DanceMode.CBeatKeyManager beatKeyManager = IHelp.GetBeatKeyManager();
				ZaldaDor.DanceMode.BeatKeyResult resultMine = ZaldaDor.DanceMode.CDanceModeManager.GetDanceModeIns().GetMyTotalBeatKeyResult();
				int iMyScore = (null != resultMine) ? resultMine.m_Score : 0;
                int iDanceTime = CRoot.GetInstance().GetDanceManager().GetCurMusicLength();
				int iSussWinCount = 0;
				ZaldaDor.DanceMode.CDanceModeManager.GetDanceModeIns().GetData_TotalByUserID(ZaldaDor.IHelp.GetMainRole().GetUserId(), ref iSussWinCount);
				bool bIsLastLevel = (null != stage) ? stage.IsBossLevel() : false;
				CDataArray msg = new CDataArray ();
				msg.Push (1052);
				// The level is packed as 10 times the big level plus the sub level. For example,
				// big level 3, sub level 2 gives 32.
				msg.Push (10 * iBigLevel + iSubLevel);
				msg.Push (iPassStars);
				msg.Push (iMyScore);
				msg.Push (iDanceTime);
				msg.Push (iSussWinCount + 1); //这里自己的成功数还没有调用统计，需要＋1
				msg.Push (bIsPassed ? 1 : 0);
				msg.Push(bIsLastLevel ? 1 : 0);
				// The push order sets the field order of the request. The timer created next has
				// its id stored in s_PveScoreTimerID so OnSavePveScoreSuccess can kill it; if it
				// fires, OnSavePveScoreTimeOver runs.
				msg.Flush ();
				//------------
				s_PveScoreTimerID = ZaldaDor.Logic.CTimerManager.GetInstance().CreateTimer(Common.NET_MESSAGE_OVER_TIME, OnSavePveScoreTimeOver, 1);
			}
			else
			{
				IHelp.GetMainRole().ClearAllEffect();
				IHelp.GetMainRole().GetUserProperty().Clear();
				CRoot.GetInstance().GetCamera().SetUICamera(null);
				CRoot.GetInstance().GetCamera().SetActiveCamera(null);
				CRoot.GetInstance().GetCamera().SetWatchTarget(null);				
				UnityEngine.GameObject objTempCamera = UnityEngine.GameObject.Find("MainCamera");
				if(null != objTempCamera)
				{
					// DestroyImmediate removes the objects at once rather than at the end of the
					// frame, so later lookups in this call do not find them.
					UnityEngine.Object.DestroyImmediate(objTempCamera, true);
				}
				UnityEngine.GameObject objTempUI = UnityEngine.GameObject.Find("UI Root (2D)");
				if(null != objTempUI)
				{
					UnityEngine.Object.DestroyImmediate(objTempUI, true);
				}
				UnityEngine.GameObject objTempRoot = UnityEngine.GameObject.Find("LogicRoot");
				if(null != objTempRoot)
				{
					UnityEngine.Object.DestroyImmediate(objTempRoot, true);
				}
				
				CRoot.GetInstance().GetMovieSystem().DelSequenceAll();
				
				// The scene object and the main role's animation are stopped before the result UI
				// is prepared.
				IHelp.GetSceneManager().GetSceneObj().Destroy();
				IHelp.GetMainRole().StopAnim();
				
				//处理玩家表现
				ZaldaDor.DanceMode.CDanceModeManager.GetDanceModeIns().OnBeforeShowResultUI();
				
				// Unused assets are unloaded and a collection forced after the scene is gone and
				// before the result UI opens.
				UnityEngine.Resources.UnloadUnusedAssets();
				System.GC.Collect();
				//----------
				ZaldaDor.DanceMode.CDanceModeManager.GetDanceModeIns().OnShowResultUI();
			}
		}
		
		//---------------------------
		/// <summary>
		/// PVE场景成绩得分保存！！
		/// </summary>
		/// <param name="msg">Message.</param>
		public static void OnSavePveScoreSuccess(CDataArray msg)
		{
			// A null message returns early and leaves the timeout timer running.
			if(null == msg)
			{
				return;
			}
			//---------------------------------
			if(s_PveScoreTimerID >= 0)
			{
				// The timer is killed so the timeout handler no longer runs for this request.
				ZaldaDor.Logic.CTimerManager.GetInstance().KillTimer(s_PveScoreTimerID);
				s_PveScoreTimerID = -1;
			}
			//---------------------------------
			bool bIsAchievement = (1 == msg.GetInt(1, 0)) ? true : false;
			if(bIsAchievement)
			{
				ZaldaDor.Logic.CPveAwardManager.GetInstance().FreshAward(msg, 2);
			}
			else
			{
				ZaldaDor.Logic.CPveAwardManager.GetInstance().ClearAward();
			}
			//---------------------------------
			IHelp.GetMainRole().ClearAllEffect();
			IHelp.GetMainRole().GetUserProperty().Clear();
			CRoot.GetInstance().GetCamera().SetUICamera(null);
			CRoot.GetInstance().GetCamera().SetActiveCamera(null);
			CRoot.GetInstance().GetCamera().SetWatchTarget(null);
			UnityEngine.GameObject objTempCamera = UnityEngine.GameObject.Find("MainCamera");
			if(null != objTempCamera)
			{
				// This path uses Destroy, so the objects go at the end of the frame, not at once.
				UnityEngine.Object.Destroy(objTempCamera);
			}
			UnityEngine.GameObject objTempUI = UnityEngine.GameObject.Find("UI Root (2D)");
			if(null != objTempUI)
			{
				UnityEngine.Object.Destroy(objTempUI);
			}
			UnityEngine.GameObject objTempRoot = UnityEngine.GameObject.Find("LogicRoot");
			if(null != objTempRoot)
			{
				UnityEngine.Object.Destroy(objTempRoot);
			}
			//---------------------------------
			IHelp.GetSceneManager().DestroyAll(false);
			IHelp.GetMainRole().StopAnim();
			//---------------------------------
			string animName = IHelp.GetMainRole().GetIdleAnimName();
			UnityEngine.AnimationClip anim = CAnimManager.GetAnimClip(animName);
			IHelp.GetMainRole().SetIdleAnim(anim);
            // With the package system, the dance caches and protected resources are cleared.
            // HoldResources then runs on the main role before the avatar cache is cleared.
            if (ZaldaDor.Framework.Resource.CResourceAdapter.GetInstance().IfUsePkgSystem())
            {
                ZaldaDor.Framework.Resource.IResourceManager.GetInstance().ClearSpecialCache(ZaldaDor.Framework.Resource.IResHelp._FunPathDanceAnim);
                ZaldaDor.Framework.Resource.IResourceManager.GetInstance().ClearSpecialCache(ZaldaDor.Framework.Resource.IResHelp._FunPathDanceCamera);
                ZaldaDor.Framework.Resource.IResourceManager.GetInstance().ClearAllProtectedRes(); //所有要清理的资源就是跳舞和跳舞镜头

                IHelp.GetMainRole().HoldResources();
                ZaldaDor.Framework.Resource.IResourceManager.GetInstance().ClearSpecialCache(ZaldaDor.Framework.Resource.IResHelp._FunPathAvatar);
            }
			UnityEngine.Resources.UnloadUnusedAssets();
			System.GC.Collect();
			//--------------------------------
			UnityEngine.GameObject objPveScoreRoot = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().GetGameObj("Prefab/PVEScoreRoot");
			if(null != objPveScoreRoot)
			{
				objPveScoreRoot = (UnityEngine.GameObject)ZaldaDor.Framework.Misc.CMiscHelp.Instantiate(objPveScoreRoot);
				objPveScoreRoot.name = "PVEScoreRoot";
				objPveScoreRoot.SetActive(true);
				objPveScoreRoot.transform.localScale = UnityEngine.Vector3.one;
				//--------------
				ZaldaDor.Logic.CDelayBindWndCtrl.DoWithWndEnable(objPveScoreRoot);
				//根据排名调整4个角色的位置
				ZaldaDor.DanceMode.CDanceModeManager.GetDanceModeIns().SortRoleResult();
				// The main role is moved under 3DRoot/RolePos with identity local position,
				// rotation and scale.
				if(null != ZaldaDor.IHelp.GetMainRole() && ZaldaDor.IHelp.GetMainRole().IsValid())
				{
					UnityEngine.Transform trans = objPveScoreRoot.transform.Find("3DRoot/RolePos");
					ZaldaDor.IHelp.GetMainRole().GetTransform().parent = trans;
	                ZaldaDor.IHelp.GetMainRole().GetTransform().localPosition = UnityEngine.Vector3.zero;
					ZaldaDor.IHelp.GetMainRole().GetTransform().localRotation = UnityEngine.Quaternion.identity;
					ZaldaDor.IHelp.GetMainRole().GetTransform().localScale = UnityEngine.Vector3.one;
				}
				//--------------
				PVEScore pveScoreCtrl = objPveScoreRoot.transform.Find("UIRoot/Camera/UI_PVE").GetComponent<PVEScore>();
				// The score panel is initialised after the role is placed, and all movie sequences
				// are then deleted.
				pveScoreCtrl.OnInit();
				//--------------
				CRoot.GetInstance().GetMovieSystem().DelSequenceAll();
			}
		}
		
		public static void OnSavePveScoreTimeOver()
		{
			// A missing save reply is handled the same way as a lost connection.
			CRoot.GetInstance().GetNetControl().OnLinkUnConnected();
		}
		//--------------------------------------
		/// <summary>
		/// On recharge....
		/// </summary>
		/// <param name="msg">Message.</param>
		public static void OnRechargeCallSignedCode(CDataArray msg)
		{
			// The signed code is the wide string at index 1, or empty if it is missing.
			string strSignedCode = msg.GetWideStr(1, string.Empty);
			ZaldaDor.Logic.CRechargeManager.GetInstance().OnServerCallProductSign(strSignedCode);
		}
		//--------------------------------------
		/// <summary>
		/// On pve level results from server
		/// </summary>
		/// <param name="msg">Message.</param>
		public static void OnCallPveResultList(CDataArray msg)
		{
			ZaldaDor.Logic.CPveManager.GetInstance().SetLevelResultByServer(msg);
		}
		
		
		/// <summary>
		/// 回到等待大厅！！
		/// </summary>
		/// <param name="msg">Message.</param>
		public static void OnRestartGame(CDataArray msg)
		{
			// The layout is [1] scene id, [2] music id, [3] level, each defaulting to 0.
			int iIndex = 0;
			int iSceneID = msg.GetInt(++iIndex, 0);
			int iMusicID = msg.GetInt(++iIndex, 0);
			int iLevel = msg.GetInt(++iIndex, 0);
			//--------------------------
			UnityEngine.Camera uiCamera = IHelp.GetUICamera();
			// The UI camera's Panel child is hidden. A null transform is passed on when there is
			// no UI camera.
			UnityEngine.Transform trans = (null != uiCamera) ? uiCamera.transform.Find("Panel") : null;
			ZaldaDor.Framework.Misc.CMiscHelp.SetActive(trans, false);
			//--------------------------
			IHelp.GetSceneManager().GetSceneObj().Destroy();
			int index = 0;
			ZaldaDor.Framework.Scene.ISceneBaseObj roleObj = null;
			// Every role is destroyed, walking indices until the first null.
			while(null != (roleObj = IHelp.GetSceneManager().GetRoleObj(index++)))
			{
				roleObj.Destroy();
			}
            CRoot.GetInstance().GetMovieSystem().DelSequenceAll();
            // The root is reset first, then the new scene id and the MusicId and MusicLevel
            // properties are set for the next scene.
            CRoot.GetInstance().Reset();
            IHelp.GetSceneManager().SetSceneID(iSceneID);
            ZaldaDor.Framework.Scene.CProperty prop = new ZaldaDor.Framework.Scene.CProperty();
            prop.SetInt("MusicId", iMusicID);
            prop.SetInt("MusicLevel", iLevel);
            ZaldaDor.Framework.Scene.CSceneService sceneService = CRoot.GetInstance().GetSceneService();
            sceneService.GetSceneNetProperty().Append(prop);
            //----------------------
            ZaldaDor.Framework.Resource.IResourceManager.ForceClearAll();
			//-------
			CRoot.GetInstance().SetLoadingSceneName("waitingRoom");
			// The loading scene is opened with waitingRoom as its target.
			UnityEngine.Application.LoadLevel("loading");
		}
		
		
		
		//-----------------------跳转到跳舞界面--------------------
		/// <summary>
		/// 服务器广播其他用户此消息可以启动倒计时5秒，并锁定玩家，让玩家等待服务器移动玩家！！
		/// </summary>
		/// <param name="msg">Message.</param>
		public static void OnStartCountDownForSwitchToDance(CDataArray msg)
		{
			// Every role the scene service holds, other than the main role, is added to recent
			// interactions. The walk stops at the first index that is null or not an ISceneRole.
			long userIDMine = IHelp.GetMainRole().GetUserId();
			int index = 0;
			ZaldaDor.Framework.Scene.ISceneRole roleObj = CRoot.GetInstance().GetSceneService().GetRoleObj(index) as ZaldaDor.Framework.Scene.ISceneRole;
			while(null != roleObj)
			{
				long userID = roleObj.GetUserId();
				if(userIDMine != userID)
				{
					ZaldaDor.Logic.CRecentInteractiveObj.AddToRecentInteractive(userID);
				}
				//------
				roleObj = CRoot.GetInstance().GetSceneService().GetRoleObj(++index) as ZaldaDor.Framework.Scene.ISceneRole;
			}
			//--------
			s_CountDownSecond = 3;
			// This shows 3 and schedules a tick. Ticks lower the counter to 2 and then 1, showing
			// each, and the tick that reaches 0 switches to the stage about 3 s after the start.
			DisplayCountDown(s_CountDownSecond);
		}
		
		/// <summary>
		/// 通知玩家在自己的终端锁定人物！！
		/// </summary>
		/// <param name="msg">Message.</param>
		public static void OnBeforeSwitchPosition(CDataArray msg)
		{
			CRoot.GetInstance().LockPosition(true);
		}
		
		/// <summary>
		/// 人物表达与倒计时动画播放！！
		/// </summary>
		/// <param name="firstCall">If set to <c>true</c> first call.</param>
		/// <param name="fTimeDelta">F time delta.</param>
		/// <param name="userData">User data.</param>
		private static void OnCountDownCallback(bool firstCall, float fTimeDelta, int userData)
		{
			// Each tick is scheduled by DisplayCountDown, so a tick runs only after a display.
			s_CountDownSecond--;
			if(s_CountDownSecond > 0)
			{
				//表明倒计时没有结束！！
				DisplayCountDown(s_CountDownSecond);
			}
			else
			{
				//倒计时结束，玩家等待服务器的位置调整！！
				OnSwitchToDanceStage();
			}
		}
		
		private static void DisplayCountDown(int second)
		{
			// The next tick is queued even when the countdown transform is missing, so the switch
			// to the stage still happens.
			UnityEngine.Transform trans = ZaldaDor.Framework.Misc.CMiscHelp.FindTransFromUICamera("countdown");
			if(null != trans)
			{
				trans.gameObject.SetActive(true);
				trans.SendMessage("DisplayCountDown", second, UnityEngine.SendMessageOptions.RequireReceiver);
			}
			// Each tick is scheduled 1.001 s after the display.
			IHelp.GetEventManager().PushOnce(1.001f, OnCountDownCallback);
		}
		
		/// <summary>
		/// Switches to the dance stage.
		/// </summary>
		private static void OnSwitchToDanceStage()
		{
			// The scene and every role are destroyed and all resources cleared before the reset
			// and the load of the stage scene through loading.
			IHelp.GetSceneManager().GetSceneObj().Destroy();
			int index = 0;
			ZaldaDor.Framework.Scene.ISceneBaseObj roleObj = null;
			while(null != (roleObj = IHelp.GetSceneManager().GetRoleObj(index++)))
			{
				roleObj.Destroy();
			}
            ZaldaDor.Framework.Resource.IResourceManager.ForceClearAll();
            CRoot.GetInstance().Reset();
            CRoot.GetInstance().SetLoadingSceneName("stage");
            UnityEngine.Application.LoadLevel("loading");
		}
		
		//------------------------ 歌曲相关消息!!!
		/// <summary>
		/// 首页4个热门广告以及“查看更多热门歌曲按钮”的状态。！！
		/// </summary>
		/// <param name="msg">Message.</param>
		public static void OnFreshHotMusic(CDataArray msg)
		{
			// The whole message is passed to the song manager for parsing.
			ZaldaDor.Logic.CSongManager.GetInstance().OnFreshHotSong(msg);
		}

		/// <summary>
		/// On fresh song info my score.
		/// </summary>
		/// <param name="msg">Message.</param>
		public static void OnFreshSongInfoMyScore(CDataArray msg)
		{
			ZaldaDor.Logic.CSongManager.GetInstance().OnFreshMyScore(msg);
		}

		/// <summary>
		/// On fresh song info rank list.
		/// </summary>
		/// <param name="msg">Message.</param>
		public static void OnFreshSongInfoRankList(CDataArray msg)
		{
			ZaldaDor.Logic.CSongManager.GetInstance().OnFreshSongDetail(msg);
		}

		/// <summary>
		/// On change role state.
		/// </summary>
		/// <param name="msg">Message.</param>
		public static void OnChangeRoleState(CDataArray msg)
		{
			// The layout is [1] UI flag, where only 0 means use the UI, [2] tip text index
			// (default 1048575), [3] wait seconds (default 0).
			int index = 0;
			bool bUseUI = msg.GetInt(++index, 0) == 0 ? true : false;
			int iTipTextIndex = msg.GetInt(++index, 1048575);
			int iSecondWaitTime = msg.GetInt(++index, 0);

			ZaldaDor.Logic.CStateManager.GetInstance().ChangeMainRoleStateResult(bUseUI, iTipTextIndex, iSecondWaitTime);
		}
		//--------------------------------------
	}
}
