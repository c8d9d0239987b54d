/*
 * Drives the editable card of the local player: OnOpen fills the labels, inputs, experience bar,
 * title, star sign, VIP sprite and status icons from the card params that logicCardManager returns
 * for the main role's user id. While the card targets the player, Update refreshes the head photo
 * and a changed name every frame. The title list, star sign picker and photo source chooser write
 * pending edits into m_curTitleId and m_CurStarSignIndex. OnClkSave checks the text against
 * sensitive words, sends only the changed fields in one CDataArray and then sends OnQuitEdit to
 * the card root; IsContentChanged repeats the same comparisons without sending anything.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework;
using ZaldaDor.Framework.IO;
using ZaldaDor.Framework.Plugin;
public class uiCardWndEdit : MonoBehaviour
{
	public   UIInput         m_InputDescription;
	public   UIInput         m_InputSign;
	public   UIInput         m_InputHomeTown;

	public   UILabel         m_LabelTitle;
	public   UILabel         m_LabelStarSign;
	public   UILabel         m_LabelName;
	public   UILabel         m_LabelCharm;
	public   UILabel         m_LabelFashion;
	public   UILabel         m_LabelUsrID;
	public   UILabel         m_LabelLevel;
	public   UISprite        m_VIPLevel;
	public   UITexture       m_Head;

	//RoleCard
	public   GameObject      m_GameObjCardRoot;
	public   GameObject      m_GameObjSelectDevicePhoto;

	public   UISprite        m_MyCurLevelProgress;
	public   UILabel         m_ExperienceBar;

	public   UILabel         m_GuildName;

	/// <summary>
	/// Pending title for this edit session: read from the card in OnOpen, replaced when the title
	/// list closes, and compared with the card's stored title on save and in IsContentChanged.
	/// </summary>
	private  int             m_curTitleId;
	public   GameObject      m_WndStarSign;
	public   GameObject      m_StarSignAniRoot;
	public   uiTitleSeletect m_WndTitleList;
	public   Transform       m_StatusLocation;

	/// <summary>
	/// OnOpen sets both indices to the stored star sign, the picker changes only the current one,
	/// and save copies current into old, so a differing pair means an unsaved star sign choice.
	/// </summary>
	private int m_OldStarSignIndex = 0;
	private int m_CurStarSignIndex = 0;

	//////////////////////////////////////////////////////////////////////////
	void Update()
	{
		// Cards of other players skip the head photo and name refresh entirely.
		if (!logicCardManager.GetInstance().IfTargetMySelf())
		{
			return;
		}
		
		CUserCardParams userParam = logicCardManager.GetInstance().AllocUserCard(IHelp.GetMainRole().GetUserId());
		
		// A photo id of zero means no uploaded head photo, so a default texture chosen by the main
		// role's Sex property is shown instead.
		long photoId = userParam.GetLong(enumCardParams.enumCardParam_HeadPhotoID, 0);
		
		if (0 == photoId)
		{
			int aSex = IHelp.GetMainRole().GetNetProperty().GetInt("Sex", 0);
			Texture aTexDefaultPhoto = CMiscHelp.GetDefaultUserPhoto(aSex);
			if (null != aTexDefaultPhoto)
			{
				this.m_Head.mainTexture = aTexDefaultPhoto;
				this.m_Head.gameObject.SetActive(true);
			}
		}
		else
		{
			// The head widget stays hidden while there is no photo lib or RequsetHeadPhoto has no
			// texture yet; because this runs every frame, it appears on the first frame a texture
			// is returned.
			bool   bSetOk = false;
			CPlayerPhotoLib aPlayerLib = CPhotoManager.GetInstance().GetPlayerPhotoLib(userParam.GetUserID());
			if (aPlayerLib != null)
			{
				Texture2D aTexHead = aPlayerLib.RequsetHeadPhoto();
				if (null != aTexHead)
				{
					bSetOk = true;
					this.m_Head.mainTexture = aTexHead;
				}
			}
			this.m_Head.gameObject.SetActive(bSetOk);
		}
		if (CChangeNameManager.GetInstance().IsNeedRefreshName() == true)
		{
			// The flag is cleared first so the new name is written once, and the VIP sprite is
			// placed again against the new name's label.
			CChangeNameManager.GetInstance().ResetFreshNameState();
			
			m_LabelName.text = CChangeNameManager.GetInstance().NewName;
			int vipLevel = userParam.GetInt(enumCardParams.enumCardParam_VIP, 0);
			if (0 >= vipLevel)
			{
				m_VIPLevel.gameObject.SetActive(false);
			}
			else
			{
				m_VIPLevel.gameObject.SetActive(true);
				CVipManager.SetVipLevel(m_VIPLevel, vipLevel);
				CMiscHelp.AdjustVipPosition(m_LabelName, m_VIPLevel.gameObject);
			}
		}
	}

	////////////////////////////////////////////////////////////
	void OnOpen()
	{
		this.m_WndTitleList.gameObject.SetActive(false);
		this.m_GameObjSelectDevicePhoto.SetActive(false);

		long aID = IHelp.GetMainRole().GetUserId();
		CUserCardParams  userParam = logicCardManager.GetInstance().AllocUserCard(aID);
		
		// The bar's x scale runs from 1 to 216. For example, 54 of 216 exp gives a rate of 0.25
		// and a width of 54. A level exp of zero gives 0.001, so 0.216, which the clamp raises to
		// 1; exp above the level amount is capped at 216.
		Vector3 aChangeScale = m_MyCurLevelProgress.transform.localScale;
		int aCurExp = userParam.GetInt(enumCardParams.enumCardParam_CurExp,0);
		int aLevelExp = userParam.GetInt(enumCardParams.enumCardParam_LevelUpExp,1);
		float aScaleRate = (aLevelExp != 0) ? ((float)aCurExp / (float)aLevelExp) : 0.001f;
		aChangeScale.x = Mathf.Clamp(216*aScaleRate, 1, 216);
		m_MyCurLevelProgress.transform.localScale = aChangeScale;

		m_ExperienceBar.text = aCurExp + "/" + aLevelExp;

		//try to get real name from main player.
		//it should be changed if user change role name.
		m_LabelName.text = userParam.GetWideStr(enumCardParams.enumCardParam_Name);
		// On the player's own card, the main role's Name property replaces the card's stored name
		// when the two differ.
		if (logicCardManager.GetInstance().IfTargetMySelf())
		{
			string realName = IHelp.GetMainRole().GetNetProperty().GetWideStr("Name",string.Empty);
			if (0 != string.Compare(realName, m_LabelName.text))
			{
				m_LabelName.text = realName;
			}
		}

		m_LabelCharm.text = userParam.GetInt(enumCardParams.enumCardParam_Charm,0).ToString();
		m_LabelFashion.text = userParam.GetInt(enumCardParams.enumCardParam_Fashion,0).ToString();
		m_LabelUsrID.text = "ID: " + aID.ToString();

		string guildName = userParam.GetWideStr(enumCardParams.enumCardParam_GuildName);
		if (string.IsNullOrEmpty(guildName))
		{
			this.m_GuildName.text = CTextHelp.GetInstance().GetText("chat_contact_list_no_guild");
		}
		else
		{
			this.m_GuildName.text = guildName;
		}

		m_curTitleId = userParam.GetInt(enumCardParams.enumCardParam_TitleID, 0);
		// Any id of zero or more, including the default 0, looks up "title_<id>"; only a negative
		// id shows the empty-title text.
		if (0 <= m_curTitleId)
		{
			m_LabelTitle.text = CTextHelp.GetInstance().GetText("title_"+m_curTitleId.ToString());
		}
		else
		{
			m_LabelTitle.text = CTextHelp.GetInstance().GetText("title_empty_show_in_card");
		}

		int aStarSignId = userParam.GetInt(enumCardParams.enumCardParam_StarSign,0);
		// Setting both indices drops any star sign picked earlier but not saved.
		m_OldStarSignIndex = aStarSignId;
		m_CurStarSignIndex = aStarSignId;
		m_LabelStarSign.text = CTextHelp.GetInstance().GetText("starSign" + aStarSignId.ToString());

		m_InputHomeTown.label.text   = userParam.GetWideStr(enumCardParams.enumCardParam_Home);
		m_InputSign.label.text       = userParam.GetWideStr(enumCardParams.enumCardParam_ProfileSign);
		m_InputDescription.label.text= userParam.GetWideStr(enumCardParams.enumCardParam_Description);

		m_LabelLevel.text = userParam.GetInt(enumCardParams.enumCardParam_Level,0).ToString();

		int vipLevel = userParam.GetInt(enumCardParams.enumCardParam_VIP,0);
		if (0 >= vipLevel)
		{
			m_VIPLevel.gameObject.SetActive(false);
		}
		else
		{
			m_VIPLevel.gameObject.SetActive(true);
			CVipManager.SetVipLevel(m_VIPLevel, vipLevel);
			CMiscHelp.AdjustVipPosition(m_LabelName, m_VIPLevel.gameObject);
		}
		int aGuideId = userParam.GetInt(enumCardParams.enumCardParam_Guide,0);
		int aVipLevel = userParam.GetInt(enumCardParams.enumCardParam_MemberLevel,0);
		// Status icons are shown only when the guide id or member level is positive; the returned
		// names are split on '/' into items and laid out from the status location's x at the VIP
		// sprite's y, otherwise existing icons are cleared.
		if (aGuideId > 0 || aVipLevel > 0)
		{
			string aStatusStrs = CVipManager.GetInstance().GetStatusNames(aGuideId, aVipLevel);
			string[] aItems = aStatusStrs.Split('/');
			
			if (aStatusStrs.Length > 0)
			{
				Vector2 aStartPos = new Vector2(m_StatusLocation.localPosition.x, m_VIPLevel.transform.localPosition.y);
				CVipManager.GetInstance().AddStatusItem(this.m_LabelName.transform.parent, aItems, true, aStartPos);
			}
		}
		else
		{
			CVipManager.GetInstance().ClearStatusIcon(this.m_LabelName.transform.parent);
		}

		// The head starts hidden on open; Update shows it once a texture is available.
		m_Head.gameObject.SetActive(false);
	}

	////////////////////////////////////////////////////////////
	void OnClkSave()
	{
		long aID = IHelp.GetMainRole().GetUserId();
		CUserCardParams  userParam = logicCardManager.GetInstance().AllocUserCard(aID);
		
		// The checks short-circuit at the first failing field. On any failure all three inputs are
		// replaced with their filtered text, even ones that passed, and the method returns without
		// sending or leaving edit mode.
		if (   !CMiscHelp.CheckUserInput(m_InputHomeTown.label.text, "card_hometown_has_sensitive_word")
				|| !CMiscHelp.CheckUserInput(m_InputSign.label.text, "card_signature_has_sensitive_word")
				|| !CMiscHelp.CheckUserInput(m_InputDescription.label.text, "card_description_has_sensitive_word"))
		{
			m_InputHomeTown.label.text    = CSensitiveWordManager.GetInstance().FilterSensitiveWord(m_InputHomeTown.label.text);
			m_InputSign.label.text        = CSensitiveWordManager.GetInstance().FilterSensitiveWord(m_InputSign.label.text);
			m_InputDescription.label.text = CSensitiveWordManager.GetInstance().FilterSensitiveWord(m_InputDescription.label.text);
			return;
		}

		logicCardManager.GetInstance().EndEdit();
		bool aDataNeedFlush = false;
		// The packet holds the replace op type followed by one id/value pair for each changed
		// field; for example, a changed signature alone gives [Replace, Sign, text].
		CDataArray anUserData = new CDataArray();
		anUserData.Push((int)DMDefine.enumPlayerProperyOpType.OpType_Replace);	//replace the original profile
		if (0 != string.Compare(m_InputDescription.label.text, userParam.GetWideStr(enumCardParams.enumCardParam_Description)))
		{
			anUserData.Push((int)DMDefine.enumPlayerProperyData.EnumProperty_Description);
			anUserData.Push(m_InputDescription.label.text);
			aDataNeedFlush = true;
		}
		if (0 != string.Compare(m_InputSign.label.text, userParam.GetWideStr(enumCardParams.enumCardParam_ProfileSign)))
		{
			anUserData.Push((int)DMDefine.enumPlayerProperyData.EnumProperty_Sign);
			anUserData.Push(m_InputSign.label.text);
			aDataNeedFlush = true;
		}
		if (0 != string.Compare(m_InputHomeTown.label.text, userParam.GetWideStr(enumCardParams.enumCardParam_Home)))
		{
			anUserData.Push((int)DMDefine.enumPlayerProperyData.EnumProperty_Home);
			anUserData.Push(m_InputHomeTown.label.text);
			aDataNeedFlush = true;
		}

		int aCurTitle = userParam.GetInt(enumCardParams.enumCardParam_TitleID, 0);
		if (aCurTitle != m_curTitleId)
		{
			anUserData.Push((int)DMDefine.enumPlayerProperyData.EnumProperty_CurTitleID);
			anUserData.Push(m_curTitleId);
			aDataNeedFlush = true;
		}

		if (m_OldStarSignIndex != m_CurStarSignIndex)
		{
			// Old takes the saved value here, so a later save or IsContentChanged no longer treats
			// this star sign as pending.
			m_OldStarSignIndex = m_CurStarSignIndex;
			anUserData.Push((int)DMDefine.enumPlayerProperyData.EnumProperty_StarSignID);
			anUserData.Push(m_CurStarSignIndex);
			aDataNeedFlush = true;
		}
		// Nothing is sent when no field changed, but OnQuitEdit is still sent below in either
		// case.
		if (aDataNeedFlush)
		{
			anUserData.Flush();
		}
		m_GameObjCardRoot.SendMessage("OnQuitEdit",SendMessageOptions.DontRequireReceiver);
	}

	void OnClkShowChangeName()
	{
		CChangeNameManager.GetInstance().ProcessUseChangeNameCard();
	}

	void OnClkShowTitleList()
	{
		// The avatar is hidden while the title list is open and shown again when it closes; the
		// list starts on the pending title.
		CMiscHelp.SetAvatarVisible(false);
		this.m_WndTitleList.gameObject.SetActive(true);
		this.m_WndTitleList.Init(m_curTitleId);
	}

	void OnClkHideTitleList()
	{
		CMiscHelp.SetAvatarVisible(true);
		this.m_WndTitleList.gameObject.SetActive(false);
		// The chosen title only becomes pending here and is sent to the server by OnClkSave.
		m_curTitleId = this.m_WndTitleList.GetTitleId();
		m_LabelTitle.text = CTextHelp.GetInstance().GetText("title_"+m_curTitleId.ToString());
	}

	void OnClkShowStarSign()
	{
		this.m_WndStarSign.SetActive(true);
		CMiscHelp.ResetAnim(this.m_StarSignAniRoot);
	}

	void OnClkHideStarSign()
	{
		this.m_WndStarSign.SetActive(false);
	}

	void OnStarSignChanged(GameObject obj)
	{
		// A null object closes the picker and leaves the pending star sign unchanged.
		if (null == obj)
		{
			this.m_WndStarSign.SetActive(false);
			return;
		}

		int aStarIndex = 0;
		// The index is parsed from the object name after its first four characters; for example, a
		// name "abcd7" yields 7.
		CMiscHelp.ToInt(obj.name.Substring(4, obj.name.Length-4), ref aStarIndex);
		m_CurStarSignIndex = aStarIndex;
		m_LabelStarSign.text = CTextHelp.GetInstance().GetText("starSign"+m_CurStarSignIndex.ToString());

		this.m_WndStarSign.SetActive(false);
	}

	///////////////////////////////////////////////////////////////
	//设置头像来源, 画质等级还不能用c++的方式控制，会屏蔽所有c++层实现的弹出框
	void OnClkCanclePhotoDevice()
	{
		m_GameObjSelectDevicePhoto.SetActive(false);
	}

	void OnClkPhotoDeviceCamera()
	{
		// The camera and photo-library handlers share these steps: close the chooser, switch the
		// card root to the photo edit page, and start the snapshot through the CMonoSnapLib on the
		// object named uiCamera. Nothing is started if that object or component is absent; only
		// the cancel callback differs between the two.
		m_GameObjSelectDevicePhoto.SetActive(false);
		m_GameObjCardRoot.SendMessage("OnChangePagePhotoEdit", SendMessageOptions.DontRequireReceiver);
		GameObject uiCamera = GameObject.Find("uiCamera");
		CMonoSnapLib snap = (null != uiCamera) ? uiCamera.GetComponent<CMonoSnapLib>() : null;
		if (null != snap)
		{
			snap.SnapFromCamera(new CSnapshot.OnDoneCallback(OnSnapDoneCallback), new CSnapshot.OnCancelCallback(OnCameraCancelCallback));
		}
	}

	void OnClkPhotoDevicePhotoLib()
	{
		m_GameObjSelectDevicePhoto.SetActive(false);
		m_GameObjCardRoot.SendMessage("OnChangePagePhotoEdit", SendMessageOptions.DontRequireReceiver);
		GameObject uiCamera = GameObject.Find("uiCamera");
		CMonoSnapLib snap = (null != uiCamera) ? uiCamera.GetComponent<CMonoSnapLib>() : null;
		if (null != snap)
		{
			snap.SnapFromPhotoLib(new CSnapshot.OnDoneCallback(OnSnapDoneCallback), new CSnapshot.OnCancelCallback(OnAlbumCancelCallback));
		}
	}

	void OnSnapDoneCallback(string msg)
	{
		Texture2D tex = null;
		// A path under the user root is made relative by cutting off the root plus one separator
		// character; root "/u" and "/u/p/a.jpg" give "p/a.jpg".
		if (msg.StartsWith(CIOVar.GetUserRootPath()))
		{
			msg = msg.Substring(CIOVar.GetUserRootPath().Length+1);
		}
		Debug.Log("OnSnapDoneCallback filePath:" +msg);
		byte[] aBytePhotoData = CReadVar.ReadFile(msg);//新urlcache中可能重名导致URL路径读取问题，所以改为自行建目录管理读取。
		if (null != aBytePhotoData && 0 < aBytePhotoData.Length)
		{
			// The 1x1 texture is only a starting size, since LoadImage resizes it to the decoded
			// image; a missing or empty file leaves tex null, and that null is still passed on
			// with the path.
			tex = new Texture2D (1, 1, TextureFormat.RGB24, false);
			tex.LoadImage(aBytePhotoData);
		}
		aBytePhotoData = null;
		CPhotoManager.GetInstance().SetCurActivePhoto(tex, msg);
	}

	void OnCameraCancelCallback(string msg)
	{
		// Every cancel clears the active photo; a camera cancel message of "2" also shows the
		// camera-failed confirm box.
		CPhotoManager.GetInstance().SetCurActivePhoto(null, string.Empty);
		if (msg.CompareTo("2") == 0)
		{
			CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_Confirm, CTextHelp.GetInstance().GetText("open_camera_failed"), (OnMsgBoxClkCallBack)null, (CDataArray)null);
		}
	}

	void OnAlbumCancelCallback(string msg)
	{
		CPhotoManager.GetInstance().SetCurActivePhoto(null, string.Empty);
	}

	void OnClkPhotoEdit()
	{
		m_GameObjSelectDevicePhoto.SetActive(true);
	}

	//点击头像的缩略图，查看大图  FOR_PHOTO_MANAGER
	void OnClkPhotoView0()
	{
		OnClkPhotoView(0);
	}
	void OnClkPhotoView1()
	{
		OnClkPhotoView(1);
	}
	void OnClkPhotoView2()
	{
		OnClkPhotoView(2);
	}
	void OnClkPhotoView3()
	{
		OnClkPhotoView(3);
	}
	void OnClkPhotoView4()
	{
		OnClkPhotoView(4);
	}
	void OnClkPhotoView5()
	{
		OnClkPhotoView(5);
	}
	void OnClkPhotoView6()
	{
		OnClkPhotoView(6);
	}
	void OnClkPhotoView7()
	{
		OnClkPhotoView(7);
	}

	void OnClkPhotoView(int activeIndex)
	{
		Transform trParent = transform.parent;
		//1. 该头像是名片的头像（正常名片）
		if (null == trParent || 0 != string.Compare("SubWnd_Main", trParent.gameObject.name))
		{
			return;
		}
		//2. 该头像是名片对话框的头像
		Transform trGrandpa = trParent.parent;
		if (null == trGrandpa || 0 != string.Compare("Wnd_Card", trGrandpa.gameObject.name))
		{
			return;
		}

		//打开图片查看wnd
		long lTargetUserID = logicCardManager.GetInstance().GetTargetUserID();
		CPlayerPhotoLib aPlayerLib = CPhotoManager.GetInstance().GetPlayerPhotoLib(lTargetUserID);
		if (aPlayerLib.GetPhotoCount() == 0)
		{
			return;
		}
		// The index must be below the target user's photo count; with 3 photos, index 3 is
		// ignored.
		if (aPlayerLib.GetPhotoCount() <= activeIndex)
		{
			return;
		}

		trGrandpa.SendMessage("OnChangePagePhotoViewAtIndex", activeIndex, SendMessageOptions.DontRequireReceiver);
	}

	public bool IsContentChanged()
	{
		long aID = IHelp.GetMainRole().GetUserId();
		CUserCardParams  userParam = logicCardManager.GetInstance().AllocUserCard(aID);

		
		// With no card params nothing is treated as changed; otherwise this returns true at the
		// first field that differs, checked in the same order and against the same stored values
		// as OnClkSave.
		if (null == userParam)
		{
			return false;
		}
		
		if (0 != string.Compare(m_InputDescription.label.text, userParam.GetWideStr(enumCardParams.enumCardParam_Description)))
		{
			return true;
		}
		if (0 != string.Compare(m_InputSign.label.text, userParam.GetWideStr(enumCardParams.enumCardParam_ProfileSign)))
		{
			return true;
		}
		if (0 != string.Compare(m_InputHomeTown.label.text, userParam.GetWideStr(enumCardParams.enumCardParam_Home)))
		{
			return true;
		}
		
		int aCurTitle = userParam.GetInt(enumCardParams.enumCardParam_TitleID, 0);
		if (aCurTitle != m_curTitleId)
		{
			return true;
		}
		
		if (m_OldStarSignIndex != m_CurStarSignIndex)
		{
			return true;
		}
		return false;
	}
}
