/*
 * A per-team heart panel. SetTeamID picks the team; until it is called, the enum's zero value is
 * used. Every frame, Update adds up the team's scores for the current section and shows them as a
 * fill and a percentage of twice the beat-key manager's section maximum. OnSectionResult reads the
 * team's win count from the total data. When the count rises, it plays a sound and an effect, and
 * the label is written when the effect ends, or at once if there is no effect.
 */
using UnityEngine;
using ZaldaDor.DanceMode;
using ZaldaDor.Framework.Misc;
using ZaldaDor;
using System.Collections.Generic;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Resource;


public class GameStageHeart : MonoBehaviour {
	UISprite m_spriteStep;
	UISprite m_spriteStep2;
	UILabel m_winPt;
	UILabel m_scoreStep;
	Transform m_winEffect;
	
	enumTEAM_ID m_teamID;
	public void SetTeamID(enumTEAM_ID temID) {
  		m_teamID = temID;
	}
	
	public void OnSectionResult() {
		int winCount = 0;
		int n = 0;
		CRoleBeatKeyData_Total data = null;
		// The scan stops at the first null entry. The first total whose role belongs to the team
		// supplies winCount; if none does, winCount stays 0.
		while ((data = CDanceModeManager.GetDanceModeIns().GetData_TotalByIndex(n)) != null) {
			ISceneRole targetRole = IHelp.GetSceneManager().FindRoleByUserID(data.userId);
  			if(targetRole != null && (int)m_teamID == targetRole.GetNetProperty().GetInt("TeamId", 0)) {
  				winCount = data.winCount;
  				break;
			}
			n++;
		}

		// Only a rise plays the effect. A fall just records the new value and leaves the label
		// showing the old number.
		if(winCount != m_nWinPtOld) {
	   		if(m_nWinPtOld < winCount) {
	   			SetWinPt(winCount);
	   			CRoot.GetInstance().GetSoundManager().PlayOnce(IResourceManager.GetInstance().GetAudioClip("Midi/heart/winPt"));
			}
			m_nWinPtOld = winCount;
		}
	}
	
	void Start() {
		m_spriteStep = CMiscHelp.GetChildComponent<UISprite>(transform, "spriteStep");
		m_spriteStep2 = CMiscHelp.GetChildComponent<UISprite>(transform, "spriteStep");
		m_winPt = CMiscHelp.GetChildComponent<UILabel>(transform, "winPt");
		m_scoreStep = CMiscHelp.GetChildComponent<UILabel>(transform, "score");
		m_winEffect = transform.Find("up");
		CMiscHelp.SetActive(m_winEffect, false);
		m_nWinPtOld = 0;
	}
	
	void Update() {
		int curSectionIndex = CDanceModeManager.GetDanceModeIns().GetSectionIndex();
		List<CRoleBeatKeyData_Section> dataSectionList = CDanceModeManager.GetDanceModeIns().GetData_SectionList(curSectionIndex);
		if(dataSectionList == null) {
			SetStep(0f);
			return;
		}

		int curSectionScore = 0;
		for(int i = 0; i < dataSectionList.Count; i++) {
			ISceneRole targetRole = IHelp.GetSceneManager().FindRoleByUserID(dataSectionList[i]._userId);
  			if(targetRole != null && (int)m_teamID == targetRole.GetNetProperty().GetInt("TeamId", 0)) {
  				curSectionScore += dataSectionList[i]._score;
			}
		}
		
		// Example: a section maximum of 500 gives 1000. Team scores of 300 and 450 give 750, so
		// the ratio is 0.75 and the label shows "75%".
		int maxSectionScore = (IHelp.GetBeatKeyManager() != null) ? 2*IHelp.GetBeatKeyManager().GetSetionMaxScore(curSectionIndex) : 0;
		// A zero maximum, which includes the case with no beat-key manager, yields 0 instead of
		// dividing by zero.
		float fEvaluate = (maxSectionScore != 0) ? (float)curSectionScore/(float)maxSectionScore : 0f;
		SetStep(fEvaluate);
	}
	
	void SetWinPt(int winPt) {
		if(null != m_winEffect) {
			m_winEffect.gameObject.SetActive(true);
			CMiscHelp.ResetAnim(m_winEffect.gameObject);
			
			// The win count is passed as user data, so the callback writes the value that started
			// this effect after 1.2 seconds.
			IHelp.GetEventManager().PushOnce(1.2f, OnWinPtEffectEnd, (int)winPt);
		} else {
			OnWinPtEffectEnd(true, 0f, winPt);
		}
	}
	
	void OnWinPtEffectEnd(bool firstCall, float fTimeDelta, int userData) {
		if(null != m_winPt) {
			m_winPt.text = userData.ToString();
		}
		CMiscHelp.SetActive(m_winEffect, false);
	}
	
	int m_nWinPtOld;
	void SetStep(float fStep) {
		// Clamping keeps the fill within 0..1 and the text at 100% or below. Example: 0.456 rounds
		// to 46 and shows "46%".
		fStep = Mathf.Clamp(fStep, 0f, 1f);
	    if(null != m_spriteStep) {
	        m_spriteStep.fillAmount = fStep;
	    }
	    
	    if(null != m_scoreStep) {
	    	int nPercent = Mathf.RoundToInt(100f * fStep);
	    	m_scoreStep.text = "" + string.Format("{0:D}%", nPercent);
		}
	}
}
