/*
 * The PVE stage HUD. Start publishes a static instance and fills up to three quest rows from the
 * current stage's factor list. Update refreshes the values and pass/failed marks about twice a
 * second; it also hides the pause controls when dancing stops and tears the scene down for the
 * lobby-logon network state. Static PausePVE and ResumePVE stop and restart the movie, main audio
 * and role animations, and the click handlers drive pause, resume, restart and quit. m_FactorOld
 * links Start and Update: Update reads the entries Start wrote.
 */
using UnityEngine;
using ZaldaDor.DanceMode;
using ZaldaDor.Framework.Misc;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;
using System.Collections.Generic;
using ZaldaDor.Net;
using ZaldaDor.Framework.Scene;

public class GameStagePVE : MonoBehaviour {
	/// <summary>
	/// Set in Start and cleared in OnDestroy, so GetPVEStageUI returns null before Start and after
	/// destruction.
	/// </summary>
	private static GameStagePVE s_Instance = null;
	public static GameStagePVE GetPVEStageUI() { return s_Instance; }
	
	public GameObject m_WndPauseRoot;
	public GameObject m_BtnPause;
	public GameObject m_WndQuest0;
	public GameObject m_WndQuestPass0;
	public GameObject m_WndQuestFailed0;
	public UILabel m_LabelDescription0;
	public UILabel m_LabelCurValue0;
	public GameObject m_WndQuest1;
	public GameObject m_WndQuestPass1;
	public GameObject m_WndQuestFailed1;
	public UILabel m_LabelDescription1;
	public UILabel m_LabelCurValue1;
	public GameObject m_WndQuest2;
	public GameObject m_WndQuestPass2;
	public GameObject m_WndQuestFailed2;
	public UILabel m_LabelDescription2;
	public UILabel m_LabelCurValue2;
	/// <summary>
	/// Holds the elapsed time used to limit the quest refresh in Update to about every half second.
	/// </summary>
	float m_TimeLabor;
	bool m_bFirstFindFailed;
	
	/// <summary>
	/// Stores the last value shown for each factor type. Factors of the same type would share one
	/// entry.
	/// </summary>
	Dictionary<int, int> m_FactorOld;
	
	
	void OnDestroy() { s_Instance = null; }
	void Awake() {
		m_FactorOld = new Dictionary<int, int>();
		
		m_TimeLabor = 0;
		m_bFirstFindFailed = true;
	}
	
	void Start() {
		s_Instance = this;
		
		CPveStage curStage = CPveManager.GetInstance().GetCurStage();
		if(curStage == null) {
			return;
		}
		
		List<IBeatKeyFactor> lisFactorPtr = curStage.GetFactorListPtr();
		if(0 < lisFactorPtr.Count) {
			m_WndQuest0.SetActive(true);
			m_WndQuestPass0.SetActive(false);
			m_WndQuestFailed0.SetActive(false);
			
			m_LabelDescription0.text = lisFactorPtr[0].GetFactorStringShort();
			Vector3 pos0 = m_LabelDescription0.transform.localPosition;
			// The value label is placed just right of the description by adding the description's
			// drawn width in pixels.
			pos0.x += CFontHelp.GetDrawPixelWidth(m_LabelDescription0);
			
			// Negative values are shown as 0, and that clamped value is what gets stored for later
			// comparison.
			int nCurValue0 = Mathf.Max(0, lisFactorPtr[0].GetCurValue());
			m_FactorOld[lisFactorPtr[0].GetFactorType()] = nCurValue0;
			m_LabelCurValue0.text = "( " + nCurValue0 + " )";
			m_LabelCurValue0.transform.localPosition = pos0;
			m_LabelCurValue0.gameObject.SetActive(true);
		} else {
			m_WndQuest0.SetActive(false);
		}
		
		if(1 < lisFactorPtr.Count) {
			m_WndQuest1.SetActive(true);
			m_WndQuestPass1.SetActive(false);
			m_WndQuestFailed1.SetActive(false);
			
			m_LabelDescription1.text = lisFactorPtr[1].GetFactorStringShort();
			Vector3 pos1 = m_LabelDescription1.transform.localPosition;
			pos1.x += CFontHelp.GetDrawPixelWidth(m_LabelDescription1);
			
			int nCurValue1 = Mathf.Max(0, lisFactorPtr[1].GetCurValue());
			m_FactorOld[lisFactorPtr[1].GetFactorType()] = nCurValue1;
			m_LabelCurValue1.text = "( " + nCurValue1 + " )";
			m_LabelCurValue1.transform.localPosition = pos1;
			m_LabelCurValue1.gameObject.SetActive(true);
		} else {
			m_WndQuest1.SetActive(false);
		}
		
		if(2 < lisFactorPtr.Count) {
			m_WndQuest2.SetActive(true);
			m_WndQuestPass2.SetActive(false);
			m_WndQuestFailed2.SetActive(false);
			
			m_LabelDescription2.text = lisFactorPtr[2].GetFactorStringShort();
			Vector3 pos2 = m_LabelDescription2.transform.localPosition;
			pos2.x += CFontHelp.GetDrawPixelWidth(m_LabelDescription2);
			
			int nCurValue2 = Mathf.Max(0, lisFactorPtr[2].GetCurValue());
			m_FactorOld[lisFactorPtr[2].GetFactorType()] = nCurValue2;
			m_LabelCurValue2.text = "( " + nCurValue2 + " )";
			m_LabelCurValue2.transform.localPosition = pos2;
			m_LabelCurValue2.gameObject.SetActive(true);
		} else {
			m_WndQuest2.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Without a beat-key manager nothing below runs, including the lobby check.
		if(IHelp.GetBeatKeyManager() == null) {
			return;
		}
		
		if(!CRoot.GetInstance().GetDanceManager().IfDancing()) {
			m_BtnPause.SetActive(false);
			m_WndPauseRoot.SetActive(false);
		}

		// Teardown order: destroy scene objects, drop movie sequences and clear resources, then
		// stop PVE, reset the root, and load the "loading" scene aimed at the personal PVE page.
		if(CRoot.GetInstance().GetNetControl().GetNetState() == enumNetState.enumNetStateLogonLobby) {
			IHelp.GetSceneManager().DestroyAll(true);
			CRoot.GetInstance().GetMovieSystem().DelSequenceAll();
			IResourceManager.ForceClearAll();
			
			CPveManager.GetInstance().StopPveMode();
			CRoot.GetInstance().Reset();
			CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_PVE);
			CRoot.GetInstance().SetLoadingSceneName("Personal");
			Application.LoadLevel("loading");
			return;
		}
		
		m_TimeLabor += Time.deltaTime;
		// At a steady 60 fps this runs roughly every 31 frames. The timer is zeroed, not reduced,
		// so any overshoot is dropped.
		if(0.5f < m_TimeLabor) {
			bool bFindFailed = false;
			m_TimeLabor = 0;
			CPveStage curStage = CPveManager.GetInstance().GetCurStage();
			List<IBeatKeyFactor> lisFactorPtr = (curStage != null) ? curStage.GetFactorListPtr() : null;
			if(lisFactorPtr != null) {
				if(0 < lisFactorPtr.Count) {
					int nCurValue0 = Mathf.Max(0, lisFactorPtr[0].GetCurValue());
					// This indexing requires the key that Start stored for this factor's type. The
					// label text is rewritten only when the value changes.
					if(nCurValue0 != m_FactorOld[lisFactorPtr[0].GetFactorType()]) {
						m_FactorOld[lisFactorPtr[0].GetFactorType()] = nCurValue0;
						m_LabelCurValue0.text = "( " + nCurValue0 + " )";
					}
					
					// Failed takes precedence over pass. Update only turns these marks on and
					// never hides them again.
					if(lisFactorPtr[0].IsFailed()) {
						bFindFailed = true;
						m_WndQuestFailed0.SetActive(true);
					} else if(lisFactorPtr[0].IsAlreadyPass()) {
						m_WndQuestPass0.SetActive(true);
					}
				}
				
				if(1 < lisFactorPtr.Count) {
					int nCurValue1 = Mathf.Max(0, lisFactorPtr[1].GetCurValue());
					if(nCurValue1 != m_FactorOld[lisFactorPtr[1].GetFactorType()]) {
						m_FactorOld[lisFactorPtr[1].GetFactorType()] = nCurValue1;
						m_LabelCurValue1.text = "( " + nCurValue1 + " )";
					}			
				
					if(lisFactorPtr[1].IsFailed()) {
						bFindFailed = true;
						m_WndQuestFailed1.SetActive(true);
					} else if(lisFactorPtr[1].IsAlreadyPass()) {
						m_WndQuestPass1.SetActive(true);
					}
				}
		
				if(2 < lisFactorPtr.Count) {
					int nCurValue2 = Mathf.Max(0, lisFactorPtr[2].GetCurValue());
					if(nCurValue2 != m_FactorOld[lisFactorPtr[2].GetFactorType()]) {
						m_FactorOld[lisFactorPtr[2].GetFactorType()] = nCurValue2;
						m_LabelCurValue2.text = "( " + nCurValue2 + " )";
					}			
				
					if(lisFactorPtr[2].IsFailed()) {
						bFindFailed = true;
						m_WndQuestFailed2.SetActive(true);
					} else if(lisFactorPtr[2].IsAlreadyPass()) {
						m_WndQuestPass2.SetActive(true);
					}
				}
			}
			
			if(bFindFailed && m_bFirstFindFailed) {
				m_bFirstFindFailed = false;
			}
		}
	}
	
	/// <summary>
	/// The movie pauses first. If no "MainCamera/Audio" object exists, it returns early, leaving
	/// role and camera animations running.
	/// </summary>
	public static void PausePVE() {
		CRoot.GetInstance().GetMovieSystem().Pause();
		if(GameObject.Find("MainCamera/Audio") == null) {
			return;
		}
		AudioSource aMain = GameObject.Find("MainCamera/Audio").GetComponent<AudioSource>();
		if(null != aMain) {
			aMain.Pause();
		}
				
		int n = 0;
		ISceneBaseObj role = null;
		while((role = IHelp.GetSceneManager().GetRoleObj(n++))!= null) {
			role.PauseAnim();
		}
		
		Camera cMain = CRoot.GetInstance().GetCamera().GetActiveCamera();
		// The camera animation is stopped, not paused, and ResumePVE does not restart it.
		Animation aneM = (null != cMain) ? cMain.GetComponent<Animation>() : null;
		if(null != aneM) {
			aneM.Stop();
		}		
	}
	
	void OnPause() {
		PausePVE();
	}
	
	/// <summary>
	/// The pause button's visibility decides the toggle: while it shows, this opens the pause
	/// window, otherwise it resumes.
	/// </summary>
	public void AutoShowPauseWnd() {
		if(m_BtnPause.activeSelf) {
			OnClkShowPauseWnd();
		} else {
			OnClkResumePVE();
		}
	}
	
	void OnClkShowPauseWnd() {
		// Pausing is allowed only while dancing; otherwise the window state is left untouched.
		if(CRoot.GetInstance().GetDanceManager() == null || !CRoot.GetInstance().GetDanceManager().IfDancing()) {
			return;
		}
		m_BtnPause.SetActive(false);
		m_WndPauseRoot.SetActive(true);
		OnPause();
	}
	
	void OnClkRestartPVE() {
		// Until the user guide is finished, restart is refused and a hint is shown instead.
		if(!UserGuideManager.Instance.CheckOver()) {
			string content = CTextHelp.GetInstance().GetText("userguide_pve_exit");
			CMsgManager.GetInstance().PushHint(content, true);
			return;
		}		
		int levelID = 0;
		int stageID = 0;
		CPveManager.GetInstance().GetCurLevel(ref levelID, ref stageID);

		// The restart continues only in the energy-check callback, which reads the current level
		// again.
		CPveManager.GetInstance().RequestCheckEnergyState(CPveManager.LevelToStageID(levelID, stageID), CheckEnergyStateCallback);	
	}
	
	void CheckEnergyStateCallback() {
		int levelID = 0;
		int stageID = 0;
		CPveManager.GetInstance().GetCurLevel(ref levelID, ref stageID);
		// It goes ahead only if the stage is unlocked. Then it clears the scene, restarts PVE on
		// the same level and stage, and loads "loading" headed for "stage".
		if(!CPveManager.GetInstance().IsUnlockedAlready(levelID, stageID)) {
			return;
		}
		IHelp.GetSceneManager().DestroyAll(true);
		CRoot.GetInstance().GetMovieSystem().DelSequenceAll();
		IResourceManager.ForceClearAll();
	
		CRoot.GetInstance().Reset();
		
		CPveManager.GetInstance().StopPveMode();
		CPveManager.GetInstance().SetCurLevel(levelID, stageID);
		CPveManager.GetInstance().StartPveMode();
		CPveManager.GetInstance().CommitToStage();
		CRoot.GetInstance().SetLoadingSceneName("stage");
		Application.LoadLevel("loading");
	}
	
	public static void ResumePVE() {
		CRoot.GetInstance().GetMovieSystem().Resume();
		if(GameObject.Find("MainCamera/Audio") == null) {
			return;
		}
		AudioSource aMain = GameObject.Find("MainCamera/Audio").GetComponent<AudioSource>();
		if(null != aMain) {
			// The movie is moved to the audio's current time before the audio plays, so the two
			// resume in step.
			CRoot.GetInstance().GetMovieSystem().Seek(aMain.time);
			aMain.Play();
		}
				
		int n = 0;
		ISceneBaseObj role = null;
		while((role = IHelp.GetSceneManager().GetRoleObj(n++))!= null) {
			role.ResumeAnim();
		}
		
		CRoot.GetInstance().GetMovieSystem().Update(0);
	}
	
	void OnClkResumePVE() {
		m_WndPauseRoot.SetActive(false);
		m_BtnPause.SetActive(true);
		ResumePVE();
	}
	
	
	void OnClkQuitPVE() {
		if(!UserGuideManager.Instance.CheckOver()) {
			string content = CTextHelp.GetInstance().GetText("userguide_pve_exit");
			CMsgManager.GetInstance().PushHint(content, true);
			return;
		}		
		
		// The guard stops a repeat quit from switching state and sending the data again while
		// already waiting for lobby login.
		if(CRoot.GetInstance().GetNetControl().GetNetState() != enumNetState.enumNetStateWaittingLoginLobby) {
			CRoot.GetInstance().GetNetControl().SetNetState(enumNetState.enumNetStateWaittingLoginLobby);
			CDataArray data = new CDataArray();
			data.Push(100);
			data.Flush();
		}
	}
}
