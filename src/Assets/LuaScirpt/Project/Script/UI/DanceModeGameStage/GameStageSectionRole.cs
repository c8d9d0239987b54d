/*
 * Fills one row of the section result panel for a user. SetUserID reads the scene role's net
 * properties and the user's dance-mode totals, then sets the self and master markers, the name,
 * the score and the win stars; Update keeps retrying the head image and drives a star animation.
 * The animation only runs when the user has at least one win, is found in the scene and has a
 * PosPoint of 1000 or more. It slides the newest star in from the right and pulses its scale.
 * m_fTimeLabor below -0.5 means the animation is idle.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Scene;
using ZaldaDor.DanceMode;
using ZaldaDor.Logic;

public class GameStageSectionRole : MonoBehaviour
{
	public Transform 	m_IfMe 			= null;
	public Transform 	m_IfMaster 		= null;
	
	public Transform 	m_WinPtRoot 	= null;
	public Transform[] 	m_WinPtItems 	= null;
	
	public UITexture 	m_RoleHead 		= null;
	public UILabel 		m_RoleName 		= null;
	public UILabel 		m_RoleScore 	= null;

	private int 	m_sex 		= 0;
	private long 	m_userID 	= 0;
	private long 	m_imgageID 	= 0;

	private bool 	m_bLoadImage 	= false;	// 是否加载过头像

	private float m_fTimeLabor = 0f;
	private int m_winPtIndex = 0;
	
	// Use this for initialization
	void Awake() 
	{
		m_bLoadImage = false;

		m_userID = 0;
		m_imgageID = 0;
		m_sex = 0;
	}

	public void SetUserID(long userID)
	{
		m_userID = userID;

		m_imgageID = 0;
		m_sex = 0;
		
		bool asMaster = false;
		bool IsMyself = userID == IHelp.GetMainRole().GetUserId() ? true : false;
		
		CMiscHelp.SetActive(m_IfMe, IsMyself);

		ISceneRole role = IHelp.GetSceneManager().FindRoleByUserID(userID);
		if (null != role) {
			m_imgageID = role.GetNetProperty().GetLong("HeadPhoto", 0);
			m_sex = role.GetNetProperty().GetInt("Sex", 0);

			asMaster = 1000 <= role.GetNetProperty().GetInt("PosPoint", 0) ? true : false;
			CMiscHelp.SetActive(m_IfMaster, asMaster);

			if (null != m_RoleName) {
				m_RoleName.gameObject.SetActive(true);
				m_RoleName.text = role.GetNetProperty().GetWideStr("Name", "???");

				m_RoleName.color = CMiscHelp.GetRoleNameColor(role);
			}
		} else {
			CMiscHelp.SetActive(m_IfMaster, false);

			if (null != m_RoleName) {
				m_RoleName.gameObject.SetActive(false);
			}
		}

		// 星星
		CRoleBeatKeyData_Total roleTotalData = CDanceModeManager.GetDanceModeIns().GetData_TotalByUserID(userID);
		m_winPtIndex = -1;
		if (null != roleTotalData) {
			CMiscHelp.SetActive(m_WinPtRoot, true);

			for (int i = 0; i < m_WinPtItems.Length; i++) {
				CMiscHelp.SetActive(m_WinPtItems[i], i < roleTotalData.winCount ? true : false);
			}

			// The newest star is index winCount - 1; with no wins this stays -1, and the animation
			// is not started.
			m_winPtIndex = roleTotalData.winCount - 1;

			if (null != m_RoleScore) {
				m_RoleScore.text = roleTotalData.score.ToString();
			}
		} else {
			CMiscHelp.SetActive(m_WinPtRoot, false);

			if (null != m_RoleScore) {
				m_RoleScore.text = "0";
			}
		}

		if (0 <= m_winPtIndex && null != role && asMaster) {
			m_fTimeLabor = 0f;
		} else {
			m_fTimeLabor = -1f;
		}

		m_bLoadImage = false;
		// Called once here so the image and the star are set on this frame rather than on the next
		// Update.
		OnLoadImage();
		OnWinPtAnim();
	}
	
	// Update is called once per frame
	void Update() 
	{
		OnLoadImage();
		OnWinPtAnim();
	}

	void OnWinPtAnim()
	{
		if (-0.5f > m_fTimeLabor) {
			return;
		}
		
		float fProgressXY = 0f;
		float fScaleValue = 0.7f;
		m_fTimeLabor += Time.deltaTime;
		
		// Timeline: from 0 to 0.6 s the star waits at its start point, and from 0.6 to 1.1 s it
		// slides ((t - 0.6) * 2 reaches 1 at 1.1). From 1.1 to 1.4 s its scale comes from
		// GetPingPong between 0.7 and 1.4. At 1.4 s it is put at its slot with scale 0.7, and the
		// timer returns to idle.
		if (1.4f <= m_fTimeLabor) {
			m_fTimeLabor = -1f;
			fProgressXY = 1f;
		} else {
			if (0.6f >= m_fTimeLabor) {
				fProgressXY = 0f;
			} else {
				fProgressXY = (m_fTimeLabor - 0.6f) * 2f;
			}
			
			if (1.1f <= m_fTimeLabor) {
				fScaleValue = CMathHelp.GetPingPong(0.7f, 1.4f, ((m_fTimeLabor - 1.1f) * 3.333333f));
			}
		}
		
		fProgressXY = Mathf.Clamp(fProgressXY, 0f, 1f);

		// Moves from x = 460 to 33 times the star's index, offset by this row's own x. For index 2
		// at progress 0.5, that is 263 minus the row's x.
		float fPositionX = Mathf.Lerp(460f, 33f * m_winPtIndex, fProgressXY) - transform.localPosition.x;
		if (0 <= m_winPtIndex && m_WinPtItems.Length > m_winPtIndex && null != m_WinPtItems[m_winPtIndex]) {
			Vector3 vecPosition = m_WinPtItems[m_winPtIndex].localPosition;
			vecPosition.x = fPositionX;
			m_WinPtItems[m_winPtIndex].localPosition = vecPosition;
			
			Vector3 vecLocalScale = Vector3.one * fScaleValue;
			m_WinPtItems[m_winPtIndex].localScale = vecLocalScale;
		}
	}

	void OnLoadImage()
	{
		if (m_bLoadImage || null == m_RoleHead) {
			return;
		}
		
		// A zero photo id means the sex-based default texture is used, and the flag is set so the
		// load is not tried again.
		if (0 == m_imgageID) {		// 默认头像
			m_bLoadImage = true;
			Texture photoTexture = CMiscHelp.GetDefaultUserPhoto(m_sex);
			
			if (null != m_RoleHead) {
				m_RoleHead.gameObject.SetActive(true);
				m_RoleHead.mainTexture = photoTexture;
			} else {
				m_RoleHead.gameObject.SetActive(false);
			}
		} else {
			// A custom photo may not be ready yet. The head then stays hidden and the flag stays
			// false, so Update retries every frame.
			CPlayerPhotoLib PhotoLib = CPhotoManager.GetInstance().GetPlayerPhotoLib(m_userID);
			if (null != PhotoLib) {
				Texture2D photoTexture = PhotoLib.GetHeadPhotoTexture();
				
				if (null != photoTexture) {
					m_bLoadImage = true;
					m_RoleHead.mainTexture = photoTexture;
				}
			}
			
			m_RoleHead.gameObject.SetActive(m_bLoadImage);
		}
	}
}
