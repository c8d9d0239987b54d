/*
 * Shows one stage slot's player. On start it reads a slot number from the object's name, finds the
 * scene role whose "PosPoint" matches, and hides the slot if there is none. Each frame it looks
 * that role up again by user ID and shows the role's score for the current dance section. It also
 * keeps trying to set the head texture until a photo is found. If the role is gone, the score
 * reads "0" and the name, marker and head are hidden.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Scene;
using ZaldaDor.DanceMode;
using ZaldaDor.Logic;

public class GameStageRoleHeart : MonoBehaviour {
	private long 	m_UserID		= 0;
	
	/// <summary>
	/// Stays false until a head texture is set or there is no avatar widget, so the photo lookup is
	/// retried every frame.
	/// </summary>
	private bool 	m_bFindHead		= false;

	private UILabel m_LabelName		= null;
	private UILabel m_LabelScore	= null;
	private UITexture m_Head = null;
	private Transform m_IfMe = null;
	// Use this for initialization
	void Start() 
	{
		m_LabelName = CMiscHelp.GetChildComponent<UILabel>(transform, "name");
		m_LabelScore = CMiscHelp.GetChildComponent<UILabel>(transform, "score");
		m_Head = CMiscHelp.GetChildComponent<UITexture>(transform, "avatar");
		m_IfMe = transform.Find("me");

		// 初始化设定
		OnInit();
	}
	
	// Update is called once per frame
	void Update() 
	{
		ISceneRole role = IHelp.GetSceneManager().FindRoleByUserID(m_UserID);
		if (null == role) {
			if (null != m_LabelScore) {
				m_LabelScore.text = "0";
			}

			CMiscHelp.SetActive(m_LabelName, false);
			CMiscHelp.SetActive(m_IfMe, false);
			CMiscHelp.SetActive(m_Head, false);

			return;
		}

		// 设置分数
		CRoleBeatKeyData_Section seaData = CDanceModeManager.GetDanceModeIns().GetData_Section(m_UserID, CDanceModeManager.GetDanceModeIns().GetSectionIndex());
		// Missing section data counts as a score of 0.
		int iScore = null != seaData ? seaData._score : 0;

		if (null != m_LabelScore) {
			m_LabelScore.text = iScore.ToString();
		}

		// set texture photo
		if (!m_bFindHead) {
			if (null == m_Head) {
				m_bFindHead = true;
				return;
			}

			long head_photo_id = role.GetNetProperty().GetLong("HeadPhoto", 0);
			if (0 == head_photo_id) // 默认头像
			{
				int sex_id = role.GetNetProperty().GetInt("Sex", 0);
				Texture photoTexture = CMiscHelp.GetDefaultUserPhoto(sex_id);

				if (null != photoTexture)
				{
					m_Head.gameObject.SetActive(true);

					m_Head.mainTexture = photoTexture;
				}

				m_bFindHead = true;
			}
			else
			{
				bool activeHead = false;

				CPlayerPhotoLib PhotoLib = CPhotoManager.GetInstance().GetPlayerPhotoLib(m_UserID);
				if (null != PhotoLib)
				{
					Texture2D photoTexture = PhotoLib.GetHeadPhotoTexture();

					if (null != photoTexture)
					{
						m_bFindHead = true;
						activeHead = true;

						m_Head.mainTexture = photoTexture;
					}
				}

				// With no photo texture the head is hidden and the flag stays false, so the next
				// frame tries again.
				m_Head.gameObject.SetActive(activeHead);
			}
		}
	}

	// 初始化记录
	void OnInit()
	{
		int occur_num		= 0;
		int room_pos_id		= 0;
		// For a name with 'B' at index 4, the slot digit is at index 8 and the pos point is even;
		// otherwise the digit is at index 7 and the pos point is odd. Example: digit 3 gives 6 in
		// the first case and 7 in the second.
		if (5 < gameObject.name.Length && 'B' == gameObject.name[4])
		{
			occur_num		= 2;
			CMiscHelp.ToInt(gameObject.name[8], ref room_pos_id);
		}
		else
		{
			occur_num		= 1;
			CMiscHelp.ToInt(gameObject.name[7], ref room_pos_id);
		}

		int pos_point		= room_pos_id * 2;
		if (1 == occur_num)
		{
			pos_point++;
		}

		// 先设置为0
		m_UserID			= 0;

		int index			= 0;
		ISceneRole role		= null;
		// Walks roles by index until GetRoleObj yields nothing that is an ISceneRole; the first
		// role with a matching PosPoint wins.
		while (null != (role = IHelp.GetSceneManager().GetRoleObj(index++) as ISceneRole))
		{
			if (pos_point == role.GetNetProperty().GetInt("PosPoint", 0))
			{
				m_UserID	= role.GetUserId();
				break;
			}
		}

		m_bFindHead = false;
		CMiscHelp.SetActive(m_Head, false);

		// If no role matched, m_UserID is still 0, and this lookup decides whether the slot is
		// shown.
		role				= IHelp.GetSceneManager().FindRoleByUserID(m_UserID);
		if (null == role)
		{
			gameObject.SetActive(false);
			return;
		}

		gameObject.SetActive(true);

		m_LabelName.text = role.GetNetProperty().GetWideStr("Name", string.Empty);

		// The "me" marker shows only when this slot holds the main role.
		CMiscHelp.SetActive(m_IfMe, IHelp.GetMainRole().GetUserId() == m_UserID);
	}
}
