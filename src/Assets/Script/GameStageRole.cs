/*
 * Keeps one player's in-stage status row up to date every frame: the name and self marker, the
 * combo multiplier digits, the section score progress, the win stars, the crown, the challenger
 * and VS markers, and the head image. SetUserID binds a user and a section index; changing the
 * user resets the cached marker states, runs OnInit and refreshes at once. Update reads the scene
 * role and the dance-mode manager's section, total and active data, and hides the row root while
 * the role is missing. The m_last* flags remember each marker's previous state, so a slide
 * animation is queued through the event manager only when a state changes.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Scene;
using ZaldaDor.DanceMode;
using ZaldaDor.Logic;

public class GameStageRole : MonoBehaviour
{
	public UILabel m_LabelName = null;

	/// <summary>
	/// finv: the arrow indicates player's progress
	/// </summary>
	public UISprite m_ScoreStep = null;

	/// <summary>
	/// this is a new: directly replace m_ScoreStep, using fillAmount
	/// </summary>
	public UISprite m_ScoreStep1 = null;

	/// <summary>
	/// the avatar of player
	/// </summary>
    public UITexture m_Head = null;

	/// <summary>
	/// is it me?
	/// </summary>
    public GameObject m_IfMe = null;

    /// <summary>
    /// One icon per win; the first winCount icons are shown.
    /// </summary>
    public GameObject[] m_IconWinPts = null;

	/// <summary>
	/// Largest x scale of the older m_ScoreStep bar, used only when m_ScoreStep1 is not set.
	/// </summary>
	public float m_ScoreStepMax = 1f;

	public Transform m_wndChampion = null;
	public Transform m_wndChallenger = null;

	public Transform m_uiRoot = null;

	/// <summary>
	/// the img of the combo number, both number img of tens and units position
	/// </summary>
    public UISprite m_comboType = null;

    public UISprite m_comboVal0 = null;
    public UISprite m_comboVal1 = null;

	public Transform m_VSBetter = null;
	/// <summary>
	/// x is the start height and y the end height of the VS marker's slide.
	/// </summary>
	public Vector2 m_VSBetterRange = Vector2.zero;

	private long m_UserID = 0;

	/// <summary>
	/// Set once a head texture has been applied, so the head lookup stops.
	/// </summary>
	private bool m_bFindHead = false;

	private bool m_lastAsMaster = false;
	private bool m_lastAsChallenger = false;
	private bool m_lastBetter = false;

	private int m_sectionIndex = 0;

	// Use this for initialization
	void Awake() 
	{
		m_UserID = 0;

		m_bFindHead = false;

		m_lastAsMaster = false;
		m_lastAsChallenger = false;
		m_lastBetter = false;
	}


	/// <summary>
	/// Gets the user ID.
	/// </summary>
	/// <returns>The user ID.</returns>
	public long GetUserID()
	{
		return m_UserID;
	}

    //设置用户
	public void SetUserID(long userID, int sectionIndex)
	{
		// The section index is updated even when the user is unchanged, but the early return then
		// skips the immediate refresh.
		m_sectionIndex = sectionIndex;

		if (m_UserID == userID) {
			return;
		}

		m_UserID = userID;

		// 状态分配失败
		m_bFindHead = false;

		// 皇冠状态
		m_lastAsMaster = false;
		m_lastAsChallenger = false;
		m_lastBetter = false;

		OnInit();

		// 需要立即刷新一下
		Update();
	}
	
	// Update is called once per frame
	void Update() 
	{
        if (IHelp.GetBeatKeyManager() == null)
        {
            return;
        }

		ISceneRole role = IHelp.GetSceneManager().FindRoleByUserID(m_UserID);
		// Only the row root is hidden, so the row reappears on its own once the role is found.
		if (null == role) {
			m_uiRoot.gameObject.SetActive(false);

			return;
		}

		m_uiRoot.gameObject.SetActive(true);

        //模式状态切换
        if (null != m_comboType)
        {
            if (CDanceModeManager.KeyMode == ENUM_KEY_MODE.KEY_MODE_CLASSICS)
            {
                m_comboType.spriteName = "bonusBG3";
            }
            else
            {
                m_comboType.spriteName = "bonusBG2";
            }
        }

        //设置连击
        if (null != m_comboVal0 &&
            null != m_comboVal1)
        {
			int combo = 0;
			// The local player's combo comes from the beat key manager; other players' combos come
			// from their active dance-mode data, or 0 if there is none.
			if (IHelp.GetMainRole().GetUserId() == m_UserID) {
				combo = IHelp.GetBeatKeyManager().GetCombo();
			} else {
				CRoleBeatKeyData_Active active = CDanceModeManager.GetDanceModeIns().GetData_Active(m_UserID);
				combo = null != active ? active._combo : 0;
			}

            int ratio = CDanceScoreRatio.GetInstance().GetSelfScoreRatio(combo);

            // The ratio is split into decimal digits: 23 shows bonus3 on m_comboVal0 and bonus2 on
            // m_comboVal1.
            int combo0 = ratio % 10;
            int combo1 = ratio / 10;

            m_comboVal0.spriteName = "bonus" + combo0;
            m_comboVal1.spriteName = "bonus" + combo1;
        }

		// 进度条
		CRoleBeatKeyData_Section roleSectionData = CDanceModeManager.GetDanceModeIns().GetData_Section(m_UserID, m_sectionIndex);
		float stepValue = 0f;
		if (null != roleSectionData) {
			int maxScore = IHelp.GetBeatKeyManager().GetSetionMaxScore(m_sectionIndex);
			// A zero max score leaves progress at 0 instead of dividing by zero.
			if (0 != maxScore) {
				stepValue = (float)roleSectionData._score / (float)maxScore;
			}
		}

		if (null != m_ScoreStep1) {
			m_ScoreStep1.fillAmount = Mathf.Clamp01(stepValue);
		} else if (null != m_ScoreStep) {
			Vector3 localScale = m_ScoreStep.transform.localScale;
			// The old bar is scaled in whole units and never below 1. With m_ScoreStepMax 200 and
			// progress 0.37, the x scale is 74; with no score it is 1.
			localScale.x = Mathf.Round(Mathf.Clamp(m_ScoreStepMax * stepValue, 1f, m_ScoreStepMax));
			m_ScoreStep.transform.localScale = localScale;
		}

		// 星星
		if (null != m_IconWinPts && 0 != m_IconWinPts.Length) {
			CRoleBeatKeyData_Total roleTotalData = CDanceModeManager.GetDanceModeIns().GetData_TotalByUserID(m_UserID);
			int winCount = null != roleTotalData ? roleTotalData.winCount : 0;

			for (int i = 0; i < m_IconWinPts.Length; i++) {
				if (i < winCount) {
					m_IconWinPts[i].gameObject.SetActive(true);
				} else {
					m_IconWinPts[i].gameObject.SetActive(false);
				}
			}
		}

		// 皇冠
		if (null != m_wndChampion) {
			bool asMaster = 0 != role.GetUserProperty().GetInt("IsMaster", 0) ? true : false;
			// Only a change from not-master to master restarts the crown slide; while the state is
			// unchanged, only visibility is set.
			if (m_lastAsMaster != asMaster) {
				m_lastAsMaster = asMaster;
				if (m_lastAsMaster) {
					Vector3 vecPos = m_wndChampion.localPosition;
					vecPos.y = -42f;
					m_wndChampion.localPosition = vecPos;

					// userData 20 pairs with the 0.2 here: OnAnimMaster's progress is fTimeDelta *
					// 100 / 20, which reaches 1 at 0.2.
					IHelp.GetEventManager().Push(0f, 0.2f, new OnEventCall(OnAnimMaster), 20);
				}
			}

			m_wndChampion.gameObject.SetActive(asMaster);
		}

		// 黄 icon
		if (null != m_wndChallenger) {
			// 获取本小节的所有玩家数据 
			List<CRoleBeatKeyData_Section> roleSecSectionList = CDanceModeManager.GetDanceModeIns().GetData_SectionList(m_sectionIndex);

			bool asChallenger = false;

			// 先找到皇冠玩家，不是皇冠玩家的就是挑战者
			// 挑战者只有再分数大于0的时候才会出黄色标记
			if (null != roleSecSectionList) {
				// Only the first listed entry whose role is found and is not master is checked. So
				// at most one player, in list order, can be the challenger, and only with a
				// nonzero score.
				for (int i = 0; i < roleSecSectionList.Count; i++) {
					ISceneRole roleTarget = IHelp.GetSceneManager().FindRoleByUserID(roleSecSectionList[i]._userId);
					if (null != roleTarget && 0 == roleTarget.GetUserProperty().GetInt("IsMaster", 0)) {
						asChallenger = (m_UserID == roleSecSectionList[i]._userId && 0 != roleSecSectionList[i]._score) ? true : false;
						break;
					}
				}
			}

			roleSecSectionList = null;
			m_wndChallenger.gameObject.SetActive(asChallenger);

			// 挑战者执黄隧
			if (asChallenger != m_lastAsChallenger) {
				m_lastAsChallenger = asChallenger;
				if (m_lastAsChallenger) {
					Vector3 vecPos = m_wndChallenger.localPosition;
					vecPos.y = -42f;
					m_wndChallenger.localPosition = vecPos;

					IHelp.GetEventManager().Push(0f, 0.2f, new OnEventCall(OnAnimChallenger), 20);
				}
			}
		}
		
		if (null != m_VSBetter) {
			// 获取本小节的所有玩家数据 
			List<CRoleBeatKeyData_Section> roleSecSectionList = CDanceModeManager.GetDanceModeIns().GetData_SectionList(m_sectionIndex);
			
			bool asBetter = false;
			
			if (null != roleSecSectionList) {
				// The first listed entry whose role has IsMaster or IsChallenger decides. This row
				// shows the VS marker only if that entry is this user with a nonzero score.
				for (int i = 0; i < roleSecSectionList.Count; i++) {
					ISceneRole roleTarget = IHelp.GetSceneManager().FindRoleByUserID(roleSecSectionList[i]._userId);
					if (null != roleTarget) {
						// 人员带状态的时候显示
						if (0 != roleTarget.GetUserProperty().GetInt("IsMaster", 0) || 0 != roleTarget.GetUserProperty().GetInt("IsChallenger", 0)) {
							asBetter = (m_UserID == roleSecSectionList[i]._userId && 0 != roleSecSectionList[i]._score) ? true : false;
							break;
						}
					}
				}
			}
			
			roleSecSectionList = null;
			
			// Any change, on or off, snaps the marker to m_VSBetterRange.y and queues
			// OnAnimBetter, which moves it only while m_lastBetter is still true.
			if (asBetter != m_lastBetter) {
				m_lastBetter = asBetter;
					Vector3 vecPos = m_VSBetter.localPosition;
					vecPos.y = m_VSBetterRange.y;
					m_VSBetter.localPosition = vecPos;
					
					IHelp.GetEventManager().Push(0f, 0.2f, new OnEventCall(OnAnimBetter), 20);
			}
			
			m_VSBetter.gameObject.SetActive(asBetter);
		}

		if (!m_bFindHead) {
			if (null == role) {
				m_Head.gameObject.SetActive(false);
			} else {
				long head_photo_id = role.GetNetProperty().GetLong("HeadPhoto", 0);
				// With the default photo, a null texture leaves m_bFindHead false, so the lookup
				// is repeated on the next frame.
				if (0 == head_photo_id) // 默认头像
				{
					int sex_id = role.GetNetProperty().GetInt("Sex", 0);
					Texture photoTexture = CMiscHelp.GetDefaultUserPhoto(sex_id);

					if (null != photoTexture) {
						m_Head.gameObject.SetActive(true);

						m_Head.mainTexture = photoTexture;

						m_bFindHead = true;
					} else {
						m_bFindHead = false;
					}
				} else {
					bool activeHead = false;

					// A custom photo stays hidden until the photo library returns a texture; until
					// then this branch runs every frame.
					CPlayerPhotoLib PhotoLib = CPhotoManager.GetInstance().GetPlayerPhotoLib(m_UserID);
					if (null != PhotoLib) {
						Texture2D photoTexture = PhotoLib.GetHeadPhotoTexture();

						if (null != photoTexture) {
							m_bFindHead = true;
							activeHead = true;

							m_Head.mainTexture = photoTexture;
						}
					}

					m_Head.gameObject.SetActive(activeHead);
				}
			}
		}
	}

	void OnAnimMaster(bool firstCall, float fTimeDelta, int userData)
	{
		// Returns without moving the crown once the master state has been cleared or the crown
		// hidden, so a queued animation stops taking effect.
		if (!m_lastAsMaster || null == m_wndChampion || !m_wndChampion.gameObject.activeSelf) {
			return;
		}

		float progress = Mathf.Clamp(fTimeDelta * 100f / userData, 0f, 1f);

		Vector3 vecPos = m_wndChampion.localPosition;
		vecPos.y = Mathf.Lerp(-42f, -10f, progress);
		m_wndChampion.localPosition = vecPos;
	}

	void OnAnimChallenger(bool firstCall, float fTimeDelta, int userData) {
		if (!m_lastAsChallenger || null == m_wndChallenger || !m_wndChallenger.gameObject.activeSelf) {
			return;
		}

		// Same slide from y -42 to -10 as OnAnimMaster, timed by fTimeDelta * 100 / userData.
		float progress = Mathf.Clamp(fTimeDelta * 100f / userData, 0f, 1f);

		Vector3 vecPos = m_wndChallenger.localPosition;
		vecPos.y = Mathf.Lerp(-42f, -10f, progress);
		m_wndChallenger.localPosition = vecPos;
	}

	void OnAnimBetter(bool firstCall, float fTimeDelta, int userData) {
		if (!m_lastBetter || null == m_VSBetter || !m_VSBetter.gameObject.activeSelf) {
			return;
		}
		
		// Slides from m_VSBetterRange.x to m_VSBetterRange.y with the same timing as the crown.
		float progress = Mathf.Clamp(fTimeDelta * 100f / userData, 0f, 1f);
		
		Vector3 vecPos = m_VSBetter.localPosition;
		vecPos.y = Mathf.Lerp(m_VSBetterRange.x, m_VSBetterRange.y, progress);
		m_VSBetter.localPosition = vecPos;
	}

    // 角色初始化
	void OnInit()
	{
		ISceneRole role = IHelp.GetSceneManager().FindRoleByUserID(m_UserID);
		if (null == role)
		{
			// Deactivating the whole object stops Unity from calling Update on it, unlike the
			// root-only hide in Update, and it stays off until something reactivates it.
			gameObject.SetActive(false);
			return;
		}

        // 名字
		m_LabelName.text = role.GetNetProperty().GetWideStr("Name", string.Empty);

		if (null != m_IfMe) {
			m_IfMe.SetActive(IHelp.GetMainRole().GetUserId() == m_UserID);
		}
    }
}
