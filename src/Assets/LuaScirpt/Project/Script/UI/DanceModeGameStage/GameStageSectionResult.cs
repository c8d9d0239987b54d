/*
 * Plays the end-of-section result panel. OnVisible sorts the dance-mode role totals, binds one
 * GameStageSectionRole row per total in index order, hides the spare rows and starts a 4.5 s
 * timer. Update then slides the rows in from x = -200 one after another, holds them at x = 0,
 * slides them back out last row first, and hides them all when the timer ends. m_fTimeLabor is the
 * shared state: -1 means idle, and any value from 0 upward is elapsed time.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.DanceMode;

public class GameStageSectionResult : MonoBehaviour
{
	public GameStageSectionRole[] m_listSectionUI = null;
	
	private float m_fTimeLabor = -1f;
	
	// Use this for initialization
	void Awake() 
	{
		m_fTimeLabor = -1f;
	}
	
	public void OnVisible()
	{
		CBeatKeyManager beatKeyMgr = IHelp.GetBeatKeyManager();
		if (null == beatKeyMgr) {
			return;
		}
		
		CDanceModeManager.GetDanceModeIns().SortRoleResult();
		
		int index = 0;
		CRoleBeatKeyData_Total totalData = null;
		// Stops at the first index with no total, or when the rows run out or a row slot is null;
		// the next loop then hides every non-null row from that index onward.
		while (null != (totalData = CDanceModeManager.GetDanceModeIns().GetData_TotalByIndex(index))) {
			if (m_listSectionUI.Length <= index || null == m_listSectionUI[index]) {
				break;
			}

			Vector3 vecPosition = m_listSectionUI[index].transform.localPosition;
			vecPosition.x = -200f;
			m_listSectionUI[index].transform.localPosition = vecPosition;

			m_listSectionUI[index].gameObject.SetActive(true);
			m_listSectionUI[index].SetUserID(totalData.userId);
			
			index++;
		}
		
		for (; index < m_listSectionUI.Length; index++) {
			if (null != m_listSectionUI[index]) {
				m_listSectionUI[index].gameObject.SetActive(false);
			}
		}
		
		m_fTimeLabor = 0f;
	}
	
	// Update is called once per frame
	void Update() 
	{
		if (-0.5f > m_fTimeLabor) {
			return;
		}
		
		m_fTimeLabor += Time.deltaTime;
		if (4.5f <= m_fTimeLabor) {
			m_fTimeLabor = -1f;
			
			for (int i = 0; i < m_listSectionUI.Length; i++) {
				if (null != m_listSectionUI[i]) {
					m_listSectionUI[i].gameObject.SetActive(false);
				}
			}
			return;
		}
		
		if (0.5f >= m_fTimeLabor) {		//飞入屏幕阶段(0.5秒)
			for (int i = 0; i < m_listSectionUI.Length; i++) {
				if (null != m_listSectionUI[i]) {
					// Each row starts 0.1 s after the one before and takes 0.2 s (the ×5). At 0.3
					// s, row 2 gives (0.3 - 0.2) * 5 = 0.5, so its x is -100.
					float fProcess = (m_fTimeLabor - 0.1f * i) * 5f;
					fProcess = Mathf.Clamp(fProcess, 0f, 1f);
					
					Vector3 vecPosition = m_listSectionUI[i].transform.localPosition;
					vecPosition.x = Mathf.Lerp(-200f, 0f, fProcess);
					m_listSectionUI[i].transform.localPosition = vecPosition;
				}
			}
		} else if (4f >= m_fTimeLabor) {	//华丽掠过阶段(3.5秒)
			for (int i = 0; i < m_listSectionUI.Length; i++) {
				if (null != m_listSectionUI[i]) {
					Vector3 vecPosition = m_listSectionUI[i].transform.localPosition;
					// Snaps every row to x = 0, so a row whose staggered slide had not finished by
					// 0.5 s lands in place here.
					vecPosition.x = 0f;
					m_listSectionUI[i].transform.localPosition = vecPosition;
				}
			}
		} else {	//飞出屏幕阶段(0.5秒)
			float fTimeStart = m_fTimeLabor - 4f;
			
			for (int i = 0; i < m_listSectionUI.Length; i++) {
				if (null != m_listSectionUI[i]) {
					// The stagger is reversed: the last row leaves first at 4.0 s and row 0 leaves
					// last.
					float fProcess = (fTimeStart - 0.1f * (m_listSectionUI.Length - i - 1)) * 5f;
					fProcess = Mathf.Clamp(fProcess, 0f, 1f);
					
					Vector3 vecPosition = m_listSectionUI[i].transform.localPosition;
					vecPosition.x = Mathf.Lerp(0f, -200f, fProcess);
					m_listSectionUI[i].transform.localPosition = vecPosition;
				}
			}
		}
	}
}
