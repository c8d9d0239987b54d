/*
 * Renders one row of the invite list and handles its selection. SetRoleInfo fills the name, level,
 * VIP badge, head photo and selection background from a CFriendInfo. Update keeps retrying the
 * head photo until GetCustomUserPhoto reports it ready. OnClkSelect and OnClkUnSelect write
 * _IsSelected onto that shared CFriendInfo, which the invite window reads for its counts and its
 * send packet.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiWaitingRoomInviteItem : MonoBehaviour 
{
	public UILabel	m_name			= null;
	public UILabel	m_level			= null;
	public UISprite m_vipLevel      = null;
	public UITexture m_textureHead  = null;
	public GameObject m_SelectBG	= null;
	public GameObject m_UnSelectBG	= null;

	bool 	m_bSelected;
	CFriendInfo	m_firendInfo;
	bool m_IsUserPhotoReady;
	Vector3 m_PhotoSize;

	// Use this for initialization
	void Awake () 
	{
		m_bSelected = false;
		m_firendInfo = null;
		m_IsUserPhotoReady = false;
		// The prefab's photo scale is cached before any SetRoleInfo, so every photo load uses the
		// original size.
		m_PhotoSize = m_textureHead.transform.localScale;
	}
	
	public void SetRoleInfo(CFriendInfo info) 
	{
		m_firendInfo = info;
		m_name.text = info._name;
		m_name.color = CMiscHelp.GetRoleNameColor(info._member_level, info._userID, info._sex);
		m_level.text = info._Level.ToString();
	
		if (0 < info._VipLevel)
		{
			m_vipLevel.gameObject.SetActive(true);
			m_vipLevel.spriteName = "V" + info._VipLevel.ToString();
		    CVipManager.SetVipLevel(m_vipLevel, info._VipLevel);
			CMiscHelp.AdjustVipPosition(m_name, m_vipLevel.gameObject, 20f);
		}
		else
		{
			m_vipLevel.gameObject.SetActive(false);
		}
		
		// A false result leaves Update to retry every frame.
		m_IsUserPhotoReady = CMiscHelp.GetCustomUserPhoto(m_textureHead, m_firendInfo._userID, m_firendInfo._photoHeadID, m_firendInfo._sex, m_PhotoSize);

		m_SelectBG.SetActive(info._IsSelected);
		m_UnSelectBG.SetActive(!info._IsSelected);
	}

	void Update()
	{
		if (!m_IsUserPhotoReady)
		{
			m_IsUserPhotoReady = CMiscHelp.GetCustomUserPhoto(m_textureHead, m_firendInfo._userID, m_firendInfo._photoHeadID, m_firendInfo._sex, m_PhotoSize);
		}
	}
	
	void OnClkSelect()
	{
		int iSelectedSystemCount = CPlayerInviteTable.GetInstance().GetSelectedCount();
		int iSelectedFriendCount = CFriendManager.GetInstance().GetSelectedCount(enumFriendType.enumFriendType_Friend);
		// The limit of five counts selections from both the invite table and the friend list,
		// matching the window's MAX_INVITE_COUNT. At the limit only a hint is shown and nothing
		// changes.
		if (iSelectedSystemCount + iSelectedFriendCount >= 5)
		{
			// no more
			CMiscHelp.ShowMessageHint("invite_at_up_limited_tip", false);
		}
		else
		{
			m_bSelected = true;
			m_firendInfo._IsSelected = m_bSelected;
			m_SelectBG.SetActive(m_bSelected);
			m_UnSelectBG.SetActive(!m_bSelected);
		}
	}
	
	void OnClkUnSelect()
	{
		m_bSelected = false;
		m_firendInfo._IsSelected = m_bSelected;
		m_SelectBG.SetActive(m_bSelected);
		m_UnSelectBG.SetActive(!m_bSelected);
	}
	
	public bool IfSelected()
	{
		// Returns this row's own flag, which only the click handlers set; SetRoleInfo does not
		// change it.
		return m_bSelected;
	}
}
