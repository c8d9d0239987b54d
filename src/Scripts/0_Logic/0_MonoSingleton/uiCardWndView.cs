/*
 * Drives the player card window, which shows the profile of the user that logicCardManager
 * currently targets, either the local player or someone else. OnPageInit looks up every label and
 * sprite by hierarchy path once. OnOpen shows the self or other sub-window, sends the room and
 * lover-state requests and marks the card data as changed. Update calls FillUI every frame, but
 * FillUI only redraws while logicCardManager reports a change and then clears that flag. Update
 * also keeps polling for the head photo until it has loaded. The click handlers turn button
 * presses into network requests, room entry, gift, photo-view or recharge windows.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework;





/******************************************************************************************************/
public class uiCardWndView : MonoBehaviour {

    /// <summary>
    /// Full width of the experience bar, applied as the progress sprite's local x scale when the
    /// current experience equals the level-up experience.
    /// </summary>
    const float PLAYERINFOCSTLevelBarSize = 216f;

    UILabel m_LabelName = null;
    UILabel m_LabelCharm = null;
    UILabel m_LabelTitle = null;
    UILabel m_LabelStarSign = null;
    UILabel m_LabelHomeTown = null;
    UILabel m_LabelSign = null;
    UILabel m_LabelFashion = null;
    UILabel m_LabelUsrID = null;
    UILabel m_LabelProfile = null;
    UILabel m_LabelDistance = null;
    UILabel m_LabelLevel = null;
    UISprite m_VIPLevel = null;
    UILabel m_LabelPrised = null;

    UITexture m_HeadTexture = null;

    GameObject m_SubWndMine = null;
    GameObject m_SubWndOther = null;
    GameObject m_PhotoGroupRoot = null;

    UISprite m_MyCurLevelProgress = null;
    UILabel m_ExperienceBar = null;

    UILabel m_GuildName = null;
	
	Transform m_OtherPersonButtonGroup = null;
    Transform m_BtnPriseOther = null;
    Transform m_StatusLocation = null;

    /// <summary>
    /// Set on the first OnPageInit call, so later calls from Awake, Start or outside skip the
    /// repeated Transform.Find lookups.
    /// </summary>
    bool isPageInit = false;
    /// <summary>
    /// Head photo ID from the last FillUI pass; 0 means the default sex-based photo is shown. While
    /// it is non-zero and the avatar is hidden, Update keeps requesting the photo.
    /// </summary>
    long m_OldHeadPhotoID = 0;


    /*********************************************************/
    void Awake() {
        // Both Awake and Start call OnPageInit; the isPageInit guard makes only the first call do
        // the lookups.
        OnPageInit();
    }

    /*********************************************************/
    public void OnPageInit() {
        // Every path below must exist under this transform; a missing node makes Find return null
        // and the GetComponent call that follows throws.
        if (!isPageInit) {
            isPageInit = true;
            m_LabelName = transform.Find("panel1/wnd/infomation/info/label(name)").GetComponent<UILabel>();
            m_LabelCharm = transform.Find("panel1/wnd/infomation/info/label_Charm").GetComponent<UILabel>();
            m_LabelTitle = transform.Find("panel1/wnd/infomation/info/label(Title)").GetComponent<UILabel>();
            m_LabelStarSign = transform.Find("panel1/wnd/infomation/info/label_StarSign").GetComponent<UILabel>();
            m_LabelHomeTown = transform.Find("panel1/wnd/infomation/info/label(hometown)").GetComponent<UILabel>();
            m_LabelSign = transform.Find("panel1/wnd/infomation/info/label_Sign").GetComponent<UILabel>();
            m_LabelFashion = transform.Find("panel1/wnd/infomation/info/label_fashion").GetComponent<UILabel>();
            m_LabelProfile = transform.Find("panel1/wnd/infomation/info/label_Profile").GetComponent<UILabel>();
            m_LabelDistance = transform.Find("panel1/wnd/subWndOther/labelDistance").GetComponent<UILabel>();
            m_LabelLevel = transform.Find("panel1/wnd/infomation/info/label(lv)").GetComponent<UILabel>();
            m_VIPLevel = transform.Find("panel1/wnd/infomation/info/SpriteVip").GetComponent<UISprite>();
            m_LabelPrised = transform.Find("panel1/wnd/infomation/info/label_Priased").GetComponent<UILabel>();
            m_LabelUsrID = transform.Find("panel1/wnd/infomation/info/label(id)").GetComponent<UILabel>();

            m_HeadTexture = transform.Find("panel1/wnd/infomation/photo_avatar").GetComponent<UITexture>();
            m_SubWndMine = transform.Find("panel1/wnd/subWndMine").gameObject;
            m_SubWndOther = transform.Find("panel1/wnd/subWndOther").gameObject;
            m_PhotoGroupRoot = transform.Find("panel1/wnd/infomation/album").gameObject;
            m_MyCurLevelProgress = transform.Find("panel1/wnd/subWndMine/exp/Sprite(Exp2)").GetComponent<UISprite>();
            m_ExperienceBar = transform.Find("panel1/wnd/subWndMine/exp/label(exp)").GetComponent<UILabel>();
            m_GuildName = transform.Find("panel1/wnd/infomation/info/label(Title)1").GetComponent<UILabel>();

            m_OtherPersonButtonGroup = transform.Find("panel0/bg/ButtonAnchor");
            m_BtnPriseOther = transform.Find("panel1/wnd/subWndOther/Btn_Prise");

            m_StatusLocation = transform.Find("panel1/wnd/infomation/info/GameObject");
        }
    }

    /*********************************************************/
    void Start() {
        OnPageInit();
    }

    /*********************************************************/
    void Update() {
        FillUI();
        // FillUI hides the avatar when a non-zero head photo is not ready yet, so this retries
        // each frame until RequsetHeadPhoto returns a texture, then shows it.
        if (!m_HeadTexture.gameObject.activeSelf && m_OldHeadPhotoID != 0) {
            long targetUserId = logicCardManager.GetInstance().GetTargetUserID();
            CUserCardParams CardData = logicCardManager.GetInstance().AllocUserCard(targetUserId);
            bool bValid = false;
            CPlayerPhotoLib PhotoLib = CPhotoManager.GetInstance().GetPlayerPhotoLib(CardData.GetUserID());
            if (PhotoLib != null) {
                Texture2D NewTexture = PhotoLib.RequsetHeadPhoto();
                if (null != NewTexture) {
                    bValid = true;
                    m_HeadTexture.mainTexture = NewTexture;
                }
            }
            m_HeadTexture.gameObject.SetActive(bValid);
        }

        // The flag is cleared before the refresh, so each room-info change updates the follow
        // button exactly once.
        if (logicCardManager.GetInstance().IsCardRoomInfoChanged) {
            logicCardManager.GetInstance().IsCardRoomInfoChanged = false;
            RefreshFollowBtnState();
        }
    }

    //发送请求获取显示对象婚姻状态
    void RequestLoverState() {
        // Packs a numeric request code followed by the target user ID and sends it with Flush.
        CDataArray DataArray = new CDataArray();
        DataArray.Push(1523);
        DataArray.Push(logicCardManager.GetInstance().GetTargetUserID());
        DataArray.Flush();
        IHelp.GetLogManager().LogConsole("send request lover state");
    }

    /*********************************************************/
    void OnOpen() {
        // Room info is only requested in the waitingRoom scene; in other scenes the follow button
        // depends on whatever room data logicCardManager already holds.
        if (Application.loadedLevelName == "waitingRoom") {
            logicCardManager.GetInstance().RequestCardRoomInfo(logicCardManager.GetInstance().GetTargetUserID());
        }

        //请求婚姻状态
        RequestLoverState();

        // True when the card shows the local player. That choice swaps the self sub-window
        // (experience bar) for the other-user sub-window and button group.
        bool bShowBtn = logicCardManager.GetInstance().IfTargetMySelf();
        CMiscHelp.SetActive(m_SubWndMine, bShowBtn);
        CMiscHelp.SetActive(m_SubWndOther, !bShowBtn);
        CMiscHelp.SetActive(m_OtherPersonButtonGroup, !bShowBtn);

        // Marking both managers as changed forces the FillUI call below, and the next Update, to
        // redraw instead of returning early.
        CFriendManager.GetInstance().SetChanged(true);
        logicCardManager.GetInstance().SetChanged(true);
        // Resetting the photo ID and hiding the avatar stops Update from loading a stale photo
        // from the previous target before FillUI sets the new ID.
        m_OldHeadPhotoID = 0;
        m_HeadTexture.gameObject.SetActive(false);
        if (!bShowBtn) {
            OnProcessFocusButton();
        }
        // DontRequireReceiver keeps the album from raising an error if nothing there handles
        // OnOpen.
        m_PhotoGroupRoot.SendMessage("OnOpen", SendMessageOptions.DontRequireReceiver);

        FillUI();
    }

    /******************************************************/
    void OnProcessFocusButton() {
        // The focus button is greyed out and its collider turned off when the target is already in
        // the focused list or the friend list, so the user cannot follow them again.
        Transform FouceButton = null != m_OtherPersonButtonGroup ? m_OtherPersonButtonGroup.FindChild("Btn_Focus/Sprite (attentionButton)") : null;
        UISprite  FouceButtonSprite = null != FouceButton ? FouceButton.GetComponent<UISprite>() : null;
        if (FouceButtonSprite != null) {
            long targetUserId = logicCardManager.GetInstance().GetTargetUserID();
            CFriendInfo focusInfo = CFriendManager.GetInstance().GetFriend(enumFriendType.enumFriendType_Focused, targetUserId);
            CFriendInfo friendInfo = CFriendManager.GetInstance().GetFriend(enumFriendType.enumFriendType_Friend, targetUserId);

            BoxCollider FollowButtonCollider = FouceButton.parent.GetComponent<BoxCollider>();
            if (null != friendInfo || null != focusInfo) {
                FouceButtonSprite.color = Color.grey;
                FollowButtonCollider.enabled = false;
            } else {
                FouceButtonSprite.color = Color.white;
                FollowButtonCollider.enabled = true;
            }
        }
    }

    /*********************************************************/
    void OnConcernSuccess() {
        // Locks the focus button the same way OnProcessFocusButton does, but without checking the
        // friend lists, since the follow request has just succeeded.
        Transform FouceButton = null != m_OtherPersonButtonGroup ? m_OtherPersonButtonGroup.FindChild("Btn_Focus/Sprite (attentionButton)") : null;
        UISprite FouceButtonSprite = null != FouceButton ? FouceButton.GetComponent<UISprite>() : null;
        if (FouceButtonSprite != null) {
            BoxCollider FollowButtonCollider = FouceButton.parent.GetComponent<BoxCollider>();
            FouceButtonSprite.color = Color.grey;
            FollowButtonCollider.enabled = false;
        }
    }

    /*********************************************************/
    void OnCloseWndProc() {
        // The window destroys itself only in the waitingRoom and marriage scenes; in other scenes
        // this handler leaves it alone.
        if ("waitingRoom" == Application.loadedLevelName || "marriage" == Application.loadedLevelName) {
            Destroy(gameObject);
        }
    }

    /*********************************************************/
    void OnClkRecharge() {
        GameObject ScenceRoot = GameObject.Find("UI Root/Camera");
        if (null != ScenceRoot) {
            ScenceRoot.SendMessage("ShowRechargeWndInternal", CRechargeManager.enumRequestFrom.Other, SendMessageOptions.DontRequireReceiver);
        }
    }

    /*********************************************************/
    void OnClkGift() {
        // Gifts cannot be sent to yourself.
        if (logicCardManager.GetInstance().IfTargetMySelf())
            return;

        // In these two scenes the card window at this path is destroyed before the gift UI opens.
        // Unity defers Destroy to the end of the frame, so the rest of this method still runs.
        if ("waitingRoom" == Application.loadedLevelName || "marriage" == Application.loadedLevelName) {
            GameObject Wnd = GameObject.Find("UI Root (2D)/Camera/SubWnd_ViewCard");
            if (null != Wnd) {
                Destroy(Wnd);
                Wnd = null;
            }
        }

        long targetUserId = logicCardManager.GetInstance().GetTargetUserID();
        CUserCardParams CardData = logicCardManager.GetInstance().AllocUserCard(targetUserId);

        CGiftManager.GetInstance().SetTarget(CardData.GetWideStr(enumCardParams.enumCardParam_Name), targetUserId);
        CGiftManager.GetInstance().InitUI();
    }

    /*********************************************************/
    void OnClkFocus() {
        if (logicCardManager.GetInstance().IfTargetMySelf())
            return;

        // Packs a numeric request code and the target user ID. It is the same packet layout as
        // RequestLoverState but with a different code.
        CDataArray DataArray = new CDataArray();
        DataArray.Push(1000);
        DataArray.Push(logicCardManager.GetInstance().GetTargetUserID());
        DataArray.Flush();
    }

    /*********************************************************/
    void OnClkFollow() {
        long targetUserId = logicCardManager.GetInstance().GetTargetUserID();
        // Following works only when the card's target is the host in the latest room info;
        // otherwise the click does nothing.
        if (targetUserId != logicCardManager.GetInstance().RoomInfoHost) {
            return;
        }

        // Password rooms open the uiPasswordCheck child with the room ID and set the room type
        // first. Other rooms are entered directly, chosen by MainRoomType: 0 is a normal room
        // entry, 1 is a marriage-room request, and any other value does nothing.
        if (logicCardManager.GetInstance().NeedPassword) {
            Transform checkRoot = transform.FindChild("uiPasswordCheck");
            uiPassWordCheck check = null != checkRoot ? checkRoot.GetComponent<uiPassWordCheck>() : null;
            if (null != check) {
                CRoomMananger.GetInstance().CurRoomType = (CRoomMananger.RoomType)logicCardManager.GetInstance().RoomType;
                check.Init(logicCardManager.GetInstance().RoomID);
            }
        } else {
            switch (logicCardManager.GetInstance().MainRoomType)
            {
            case 0:
                CRoomMananger.GetInstance().EntryRoom(0, logicCardManager.GetInstance().RoomType, logicCardManager.GetInstance().RoomID, string.Empty);
                break;
            case 1:
                CMarryListManager.GetInstance().RequestEntryMarryRoom(0, 0, logicCardManager.GetInstance().RoomID);
                break;
                default:break;
            }
            
        }
    }

    /*********************************************************/
    void OnClkPhotoView0() {
        OnClkPhotoView(0);
    }

    /*********************************************************/
    void OnClkPhotoView1() {
        OnClkPhotoView(1);
    }

    /*********************************************************/
    void OnClkPhotoView2() {
        OnClkPhotoView(2);
    }

    /*********************************************************/
    void OnClkPhotoView3() {
        OnClkPhotoView(3);
    }

    /*********************************************************/
    void OnClkPhotoView4() {
        OnClkPhotoView(4);
    }

    /*********************************************************/
    void OnClkPhotoView5() {
        OnClkPhotoView(5);
    }

    /*********************************************************/
    void OnClkPhotoView6() {
        OnClkPhotoView(6);
    }

    /*********************************************************/
    void OnClkPhotoView7() {
        OnClkPhotoView(7);
    }

    /*********************************************************/
    void OnClkPhotoView(int activeIndex) {
        // The photo view only opens when this window sits under SubWnd_Main, which itself sits
        // under Wnd_Card; when it is hosted anywhere else the click is ignored.
        Transform WndSubMain = transform.parent;
        if (null == WndSubMain || string.Compare("SubWnd_Main", WndSubMain.gameObject.name) != 0)
            return;

        Transform WndCard = WndSubMain.parent;
        if (null == WndCard || string.Compare("Wnd_Card", WndCard.gameObject.name) != 0)
            return;

        long targetUserId = logicCardManager.GetInstance().GetTargetUserID();
        CPlayerPhotoLib PhotoLib = CPhotoManager.GetInstance().GetPlayerPhotoLib(targetUserId);
        if (PhotoLib.GetPhotoCount() == 0)
            return;

        // The index must be below the photo count. For example, with 3 photos, buttons 0 to 2 open
        // the viewer and buttons 3 to 7 do nothing.
        if (PhotoLib.GetPhotoCount() <= activeIndex) {
            return;
        }
        WndCard.SendMessage("OnChangePagePhotoViewAtIndex", activeIndex, SendMessageOptions.DontRequireReceiver);
    }

    /*********************************************************/
    void OnClkPrise() {
        CDataArray DataArray = new CDataArray();
        DataArray.Push(1007);
        DataArray.Push(logicCardManager.GetInstance().GetTargetUserID());
        DataArray.Flush();

        // Turning the effect off and then on again re-runs its enable logic, so it replays on
        // every praise click even while it is already active.
        Transform PriseEffect = m_BtnPriseOther.Find("effect");
        if (null != PriseEffect) {
            PriseEffect.gameObject.SetActive(false);
            PriseEffect.gameObject.SetActive(true);
        }

        /*将点赞信息加入List 用于聊天界面判断好友在线否 */
        CRecentInteractiveObj.AddToRecentInteractive(logicCardManager.GetInstance().GetTargetUserID());
    }

    /*********************************************************/
    void FillUI() {
        // Returns early unless logicCardManager reports a change. Update calls this every frame,
        // so the card is rebuilt only after OnOpen or an outside SetChanged(true).
        long targetUserId = logicCardManager.GetInstance().GetTargetUserID();
        if (!logicCardManager.GetInstance().IfChanged()) {
            return;
        }
        CUserCardParams CardData = logicCardManager.GetInstance().AllocUserCard(targetUserId);
        m_LabelName.text = CardData.GetWideStr(enumCardParams.enumCardParam_Name);
        int memberLevel = CardData.GetInt(enumCardParams.enumCardParam_MemberLevel, 0);
        // A non-zero member level recolours the name using the ColorMap entry "member" + level;
        // for example, level 2 looks up "member2".
        if (memberLevel != 0) {
            m_LabelName.color = NGUITools.ParseColor(ColorMap.GetColorValue("member" + memberLevel), 0);  //魅影特权颜色
        }
        // For the local player, the role's live Name property replaces the card's stored name when
        // the two differ.
        if (logicCardManager.GetInstance().IfTargetMySelf()) {
            string roleName = IHelp.GetMainRole().GetNetProperty().GetWideStr("Name", string.Empty);
            if (string.Compare(roleName, m_LabelName.text) != 0) {
                m_LabelName.text = roleName;
            }
        }

        m_LabelCharm.text = CardData.GetInt(enumCardParams.enumCardParam_Charm, 0).ToString();
        m_LabelPrised.text = CardData.GetInt(enumCardParams.enumCardParam_Praise, 0).ToString();
        m_LabelUsrID.text = "ID: " + targetUserId.ToString();

        if (null != m_BtnPriseOther) {
            UIButton priaseButton = m_BtnPriseOther.GetComponent<UIButton>();
            if (null != priaseButton) {
                // The praise button is enabled only when the EnablePraise parameter is exactly 1;
                // the default of 0 disables it.
                priaseButton.isEnabled = (1 == CardData.GetInt(enumCardParams.enumCardParam_EnablePraise, 0));
            }
        }

        FashionStarsManager.GetInstance().SetFashionStar(CardData.GetInt(enumCardParams.enumCardParam_Fashion,0), m_LabelFashion);

        string strTitle = CardData.GetWideStr(enumCardParams.enumCardParam_GuildName);
        if (string.IsNullOrEmpty(strTitle)) {
            m_GuildName.text = CTextHelp.GetInstance().GetText("chat_contact_list_no_guild");
        } else {
            m_GuildName.text = strTitle;
        }

        int TitleID = CardData.GetInt(enumCardParams.enumCardParam_TitleID, 0);
        // Because the default is 0, a missing title still looks up "title_0"; only a negative ID
        // shows the empty-title text.
        if (0 <= TitleID) {
            m_LabelTitle.text = CTextHelp.GetInstance().GetText("title_" + TitleID.ToString());
        } else {
            m_LabelTitle.text = CTextHelp.GetInstance().GetText("title_empty_show_in_card");
        }
        int StarSignId = CardData.GetInt(enumCardParams.enumCardParam_StarSign, 0);
        m_LabelStarSign.text = CTextHelp.GetInstance().GetText("starSign" + StarSignId.ToString());
        m_LabelHomeTown.text = CardData.GetWideStr(enumCardParams.enumCardParam_Home);
        m_LabelSign.text = CardData.GetWideStr(enumCardParams.enumCardParam_ProfileSign);
        m_LabelProfile.text = CardData.GetWideStr(enumCardParams.enumCardParam_Description);
        m_LabelLevel.text = CardData.GetInt(enumCardParams.enumCardParam_Level, 0).ToString();

        // The experience bar is updated only for the local player. For example, 54/216 experience
        // gives a ratio of 0.25 and a scale of 0.25 × 216 = 54. A level-up value of 0 falls back
        // to a ratio of 0.001, and the clamp raises the result to its minimum of 1. The ratio can
        // exceed 1, but the clamp caps it at 216.
        if (logicCardManager.GetInstance().IfTargetMySelf()) {
            Vector3 tempScale = m_MyCurLevelProgress.transform.localScale;
            int nCurExp = CardData.GetInt(enumCardParams.enumCardParam_CurExp, 0);
            int nLevelUpExp = CardData.GetInt(enumCardParams.enumCardParam_LevelUpExp, 1);
            float level = nLevelUpExp != 0 ? ((float)nCurExp / (float)nLevelUpExp) : 0.001f;
            tempScale.x = Mathf.Clamp(PLAYERINFOCSTLevelBarSize * level, 1, PLAYERINFOCSTLevelBarSize);
            m_MyCurLevelProgress.transform.localScale = tempScale;
            m_ExperienceBar.text = nCurExp + "/" + nLevelUpExp;
        }
        int VIPLevel = CardData.GetInt(enumCardParams.enumCardParam_VIP, 0);
        // A VIP level of 0 or less hides the VIP sprite. Otherwise the sprite shows that level and
        // is moved next to the name.
        if (0 >= VIPLevel) {
            m_VIPLevel.gameObject.SetActive(false);
        } else {
            m_VIPLevel.gameObject.SetActive(true);
            CVipManager.SetVipLevel(m_VIPLevel, VIPLevel);
            CMiscHelp.AdjustVipPosition(m_LabelName, m_VIPLevel.gameObject);
        }

		int guide = CardData.GetInt (enumCardParams.enumCardParam_Guide, 0);
		// Status icons come from a '/'-separated name list for the guide and member levels. They
		// are placed at the x of the status anchor and the y of the VIP sprite, under the name
		// label's parent. When both levels are 0, any earlier icons are cleared.
		if (guide > 0 || memberLevel > 0) {
            string sStatusNames = CVipManager.GetInstance().GetStatusNames(guide, memberLevel);
            string[] arrStatusNames = sStatusNames.Split('/');
            if (sStatusNames.Length > 0) {
                Vector2 statusLocation = new Vector2(m_StatusLocation.localPosition.x, m_VIPLevel.transform.localPosition.y);
                CVipManager.GetInstance().AddStatusItem(m_LabelName.transform.parent, arrStatusNames, true, statusLocation);
            }
        } else {
            CVipManager.GetInstance().ClearStatusIcon(m_LabelName.transform.parent);
        }
        // The avatar is hidden first and only shown again once a texture is available. A photo ID
        // of 0 uses the default sex-based picture. Otherwise the photo library is given the ID and
        // asked for the photo, and Update keeps retrying while it is not ready.
        m_OldHeadPhotoID = CardData.GetLong(enumCardParams.enumCardParam_HeadPhotoID, 0L);
        m_HeadTexture.gameObject.SetActive(false);

        int nSex = CardData.GetInt(enumCardParams.enumCardParam_Sex, 0);
        if (0 == m_OldHeadPhotoID) {
            Texture defTexture = CMiscHelp.GetDefaultUserPhoto(nSex);
            if (null != defTexture) {
                m_HeadTexture.mainTexture = defTexture;
                m_HeadTexture.gameObject.SetActive(true);
            }
        } else {
            CPlayerPhotoLib PhotoLib = CPhotoManager.GetInstance().GetPlayerPhotoLib(CardData.GetUserID());
            if (PhotoLib != null) {
                PhotoLib.SetHeadPhotoID(m_OldHeadPhotoID, nSex);
                Texture2D NewTexture = PhotoLib.RequsetHeadPhoto();
                if (null != NewTexture) {
                    m_HeadTexture.gameObject.SetActive(true);
                    m_HeadTexture.mainTexture = NewTexture;
                }
            }
        }

        // Distance text: a negative value shows the "unknow" text, values below 1000 show " <
        // 1KM", and larger values use integer division by 1000. For example, 2500 becomes "2KM".
        int distance = CardData.GetInt(enumCardParams.enumCardParam_Distance, 0);
        if (0 > distance) {
            m_LabelDistance.text = CTextHelp.GetInstance().GetText("unknow");
        } else if (1000 > distance) {
            m_LabelDistance.text = " < 1KM";
        } else {
            int kmDis = distance / 1000;
            m_LabelDistance.text = kmDis.ToString() + "KM";
        }

        // Clears the change flag so later Update calls skip the rebuild until something marks the
        // card changed again.
        logicCardManager.GetInstance().SetChanged(false);
        RefreshFollowBtnState();
    }

    /*********************************************************/
    void RefreshFollowBtnState() {
        // The follow button is shown only when the target is the current room-info host and the
        // room ID is positive; in every other case it is hidden.
        Transform FollowButton = null != m_OtherPersonButtonGroup ? m_OtherPersonButtonGroup.FindChild("Btn_Follow") : null;
        if (null == FollowButton) {
            return;
        }

        bool isEnableFollow = false;
        long roomUserID = logicCardManager.GetInstance().GetTargetUserID();
        if (roomUserID == logicCardManager.GetInstance().RoomInfoHost) {
            isEnableFollow = (logicCardManager.GetInstance().RoomID > 0) ? true : false;
        }
        CMiscHelp.SetActive(FollowButton, isEnableFollow);
    }
}
