/*
 * Drives a personal-card screen with four sub-pages: card view, card edit, photo-album edit and
 * photo view. Every page change goes through ChageSubPage, which records the active page, toggles
 * the panels and buttons for it, shows or hides the player avatar, and tells the UI camera whether
 * to show the 3D scene. OnPageInit must run before any page change, because it looks up the child
 * objects that every other method uses. Update polls logicCardManager and swaps the lover and
 * partner buttons when it reports a change. OnClkReturn reads the recorded page to decide between
 * leaving edit mode and leaving the screen.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class ScenePersonalWndCard : MonoBehaviour {
    #region WndForm define
    /// <summary>
    /// The numeric values matter: ChageSubPage and SendMessage callers pass plain ints, and 0 is
    /// View.
    /// </summary>
    private enum enumCardSubPage {
        enumCardSubPage_View = 0,       // 查看名片
        enumCardSubPage_Edit,           // 编辑名片
        enumCardSubPage_PhotoEdit,      // 编辑相册
        enumCardSubPage_PhotoView,      // 查看相册图片    
    };
    private Transform m_SubWndView = null;                        // 名片查看
    private Transform m_SubWndEdit = null;                        // 编辑名片。

    // Top窗。
    private Transform m_TopWndMain = null;
    private Transform m_TopWndPhotoEdit = null;                     // 相册编辑。
    private Transform m_TopWndPhotoView = null;
    private GameObject m_WndEdit = null;
    private GameObject m_WndSave = null;
    private GameObject m_WndIconView = null;
    private GameObject m_WndIconEdit = null;

    private GameObject mBtnLover = null;
    private GameObject mBtnPartner = null;
    #endregion

    private bool isPageInit = false;

    /// <summary>
    /// Written only by ChageSubPage; OnClkReturn uses it to tell whether the card is being edited.
    /// </summary>
    private ScenePersonalWndCard.enumCardSubPage m_activeSubPage;
    /// <summary>
    /// Awake and Start both call OnPageInit; the isPageInit flag turns the second call into a
    /// no-op.
    /// </summary>
    void Awake() {
        this.OnPageInit();
    }

    void Start() {
        this.OnPageInit();

    }

    void Update() {
        // Acts only when the manager raises the flag, and clears it first, so each change updates
        // the buttons once. NotIdol and HadIdol take the lover-button branch and IsIdols the
        // partner-button branch. Any other value leaves both buttons unchanged.
        if (logicCardManager.GetInstance().NeedFreshIsLover) {
            logicCardManager.GetInstance().NeedFreshIsLover = false;
            IdolIslover lover = logicCardManager.GetInstance().Islover;
            if (lover == IdolIslover.NotIdol ||
                lover == IdolIslover.HadIdol) {
                CMiscHelp.SetActive(mBtnLover);
                CMiscHelp.SetActive(mBtnPartner, false);
            } else if (lover == IdolIslover.IsIdols) {
                CMiscHelp.SetActive(mBtnLover, false);
                CMiscHelp.SetActive(mBtnPartner);
            }
        }
    }
    // 页面初始化。
    public void OnPageInit() {
        // Runs the lookups once per component, however many times it is called.
        if (isPageInit) {
            return;
        }
        isPageInit = true;

        m_SubWndView = this.transform.Find("SubWnd_Main/SubWnd_ViewCard");
        m_SubWndEdit = this.transform.Find("SubWnd_Main/editCard");

        m_TopWndMain = this.transform.Find("SubWnd_Main");
        m_TopWndPhotoEdit = this.transform.Find("SubWnd_EditPhoto");
        m_TopWndPhotoView = this.transform.Find("SubWnd_ViewPhoto");

        // If any button path is missing, Find returns null and reading .gameObject throws, so the
        // prefab hierarchy must match these paths.
        m_WndEdit = this.transform.Find("SubWnd_Main/PanelShared/anchorRB/Btn_Edit").gameObject;
        m_WndSave = this.transform.Find("SubWnd_Main/PanelShared/anchorRB/Btn_Save").gameObject;
        m_WndIconView = this.transform.Find("SubWnd_Main/PanelShared/anchorLT/SpriteCard").gameObject;
        m_WndIconEdit = this.transform.Find("SubWnd_Main/PanelShared/anchorLT/SpriteEdit").gameObject;

        mBtnLover = this.transform.Find("SubWnd_Main/PanelShared/anchorRT/Btn_Lover").gameObject;
        mBtnPartner = this.transform.Find("SubWnd_Main/PanelShared/anchorRT/Btn_Partner").gameObject;
    }

    // 页面显示。
    public void OnPageShow() {
		// Clears any couple models before the card is shown, and again on hide.
		shopModel.GetInstance().DestroyCoupleModels();

        // 显示玩家的名片信息(玩家本人)。
        // 找到UI摄像机, 设置3D场景窗口返回。
        Camera uiCamera = IHelp.GetUICamera();
        if (null != uiCamera) {
            uiCamera.transform.SendMessage("SetWatchReturnObj", this.gameObject, SendMessageOptions.DontRequireReceiver);
        }

        // Every time the screen is shown it opens on the View page, which also ends any edit left
        // open.
        ChageSubPage(0);

        // 从Characte获取身上装备。
        if (IHelp.GetMainRole().GetUserId() == logicCardManager.GetInstance().GetTargetUserID()) {
            shopModel.GetInstance().ResumeMainRole();
        } else {
            CAvatarEquipManager.GetInstance().GetAvatarInfo(logicCardManager.GetInstance().GetTargetUserID());
        }
    }

    private void OnPageHide() {
		shopModel.GetInstance().DestroyCoupleModels();

        // 清除3D场景窗口的返回。
        Camera uiCamera = IHelp.GetUICamera();
        if (null != uiCamera) {
            uiCamera.transform.SendMessage("ClearWatchReturnObj", SendMessageOptions.DontRequireReceiver);
        }
    }

    // 进入相册编辑。
    private void OnChangePagePhotoEdit() {
        ChageSubPage((int)enumCardSubPage.enumCardSubPage_PhotoEdit);
    }

    // 进入相册浏览。
    private void OnChangePagePhotoView() {
        ChageSubPage((int)enumCardSubPage.enumCardSubPage_PhotoView);

        long rTarUserId = logicCardManager.GetInstance().GetTargetUserID();
        CUserCardParams rUserCardParams = logicCardManager.GetInstance().AllocUserCard(rTarUserId);

        // -1 means "head photo not in the album". A head-photo ID of -1 is also the default when
        // the parameter is missing. Example: photo IDs 11, 42, 7 with head photo 42 give
        // active_index 1, and the viewer opens on the second photo.
        int active_index = -1;
        long rHeadPhotoID = rUserCardParams.GetLong(ZaldaDor.Logic.enumCardParams.enumCardParam_HeadPhotoID, -1);
        for (int i = 0; i < rUserCardParams.GetPhotoCount(); ++i) {
            if (rHeadPhotoID == rUserCardParams.GetPhotoID(i)) {
                active_index = i;
                break;
            }
        }

        // 是当前头像。
        if (-1 != active_index) {
            m_TopWndPhotoView.SendMessage("OnSetActiveIndex", active_index, SendMessageOptions.DontRequireReceiver);
        }

        // This path passes 0 as the return page; OnChangePagePhotoViewAtIndex passes 1.
        m_TopWndPhotoView.SendMessage("SetReturnCardPage", 0, SendMessageOptions.DontRequireReceiver);
    }

    // 进入相册浏览，并选择某张照片。
    private void OnChangePagePhotoViewAtIndex(int index) {
        ChageSubPage((int)enumCardSubPage.enumCardSubPage_PhotoView);
        // The caller's index is forwarded without a range check.
        m_TopWndPhotoView.SendMessage("OnSetActiveIndex", index, SendMessageOptions.DontRequireReceiver);
        m_TopWndPhotoView.SendMessage("SetReturnCardPage", 1, SendMessageOptions.DontRequireReceiver);
    }

    // 窗口切换。
    private void ChageSubPage(int page) {
        // Stored before the branches run, so the recorded page matches the int passed even when
        // the else branch handles it.
        m_activeSubPage = (enumCardSubPage)page;

        bool Is3DScene;
        // 浏览名片。
        if (0 == page) {
            logicCardManager.GetInstance().EndEdit();
            Is3DScene = true;
            SetRolePageVisible(true);

            m_TopWndMain.gameObject.SetActive(true);
            m_TopWndPhotoEdit.gameObject.SetActive(false);
            m_TopWndPhotoView.gameObject.SetActive(false);

            m_SubWndView.gameObject.SetActive(true);
            m_SubWndEdit.gameObject.SetActive(false);
            m_SubWndView.SendMessage("OnOpen", SendMessageOptions.DontRequireReceiver);

            m_WndSave.SetActive(false);
            // The Edit button appears only when the target card is the player's own.
            m_WndEdit.SetActive(logicCardManager.GetInstance().IfTargetMySelf());
            m_WndIconView.SetActive(true);
            m_WndIconEdit.SetActive(false);
        } else if ((int)enumCardSubPage.enumCardSubPage_Edit == page) {	// 编辑名片。
            Is3DScene = true;
            SetRolePageVisible(true);

            m_TopWndMain.gameObject.SetActive(true);
            m_TopWndPhotoEdit.gameObject.SetActive(false);
            m_TopWndPhotoView.gameObject.SetActive(false);

            m_SubWndEdit.gameObject.SetActive(true);
            m_SubWndView.gameObject.SetActive(false);
            m_SubWndEdit.SendMessage("OnOpen", SendMessageOptions.DontRequireReceiver);

            m_WndSave.SetActive(true);
            m_WndEdit.SetActive(false);
            m_WndIconView.SetActive(false);
            m_WndIconEdit.SetActive(true);
        } else if ((int)enumCardSubPage.enumCardSubPage_PhotoEdit == page) {	  // 相册编辑。
            // The album pages switch off the 3D scene and the avatar, and hide the whole main
            // window. The Edit and Save buttons live under it, so they disappear too.
            Is3DScene = false;
            SetRolePageVisible(false);
            m_TopWndPhotoEdit.gameObject.SetActive(true);
            m_TopWndPhotoView.gameObject.SetActive(false);

            m_TopWndMain.gameObject.SetActive(false);

            // 为了显示更大的范围。
            m_WndIconView.SetActive(false);
            m_WndIconEdit.SetActive(false);
        } else {	// 浏览照片。
            Is3DScene = false;
            SetRolePageVisible(false);
            m_TopWndPhotoView.gameObject.SetActive(true);
            m_TopWndPhotoEdit.gameObject.SetActive(false);
            m_TopWndMain.gameObject.SetActive(false);
            // 为了显示更大的范围。
            m_WndIconView.SetActive(false);
            m_WndIconEdit.SetActive(false);

            m_TopWndPhotoView.SendMessage("OnOpen", SendMessageOptions.DontRequireReceiver);
        }

        //	显示UI和3D相机。
        Camera uiCamrea = IHelp.GetUICamera();
        if (null != uiCamrea) {
            // Is3DScene is true only for View and Edit.
            uiCamrea.transform.SendMessage("ShowUIScene", Is3DScene, SendMessageOptions.DontRequireReceiver);
        }
    }

    // 点击编辑。
    private void OnClkEdit() {
        ChageSubPage((int)enumCardSubPage.enumCardSubPage_Edit);
        // The page switches before the edit session begins. Switching to Edit does not call
        // EndEdit, so the session that is started stays open.
        logicCardManager.GetInstance().BeginEdit();
    }
    // 主窗口修正：查看了相册，后返回时点击完成显示的还是编辑界面。
    private void OnClkView() {
        ChageSubPage((int)enumCardSubPage.enumCardSubPage_View);
    }
    // 退出编辑。
    private void OnQuitEdit() {
        ChageSubPage((int)enumCardSubPage.enumCardSubPage_View);
    }
    
    // 打开个人空间
    private void OnClkToLover() {
        long tUserID = logicCardManager.GetInstance().GetTargetUserID();

        CDataArray rPacket = new CDataArray();
        // Sends the fixed value 1508 followed by the target user's ID.
        rPacket.Push(1508);
        rPacket.Push(tUserID);
        rPacket.Flush();
    }

    /// <summary>
    /// 打开成就博物馆
    /// </summary>
    private void OpenAchievementMuseum() {
        CMiscHelp.SetAvatarVisible(false);

        // Despite the local name, this is the target user's ID, which may be another player.
        long MyselfId = logicCardManager.GetInstance().GetTargetUserID();
        CAchievementMuseumMgr.GetInstance().OpenAchMuseumFrame(MyselfId);
    }

    // 形象定制。
    private void OnClkToCustomization() {
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_CustomShop);
    }

    // 在编辑状态还是需要保存修改的信息。
    // 退出照片切换返回到编辑界面
    private void OnClkReturn() {
        // While editing, unsaved changes trigger a confirm box; with no edit component, or no
        // changes, it goes straight back to View. On any other page the screen is left for the
        // main page instead.
        if (this.m_activeSubPage == ScenePersonalWndCard.enumCardSubPage.enumCardSubPage_Edit) {
            uiCardWndEdit cardWndEditComponent = null != m_SubWndEdit ? m_SubWndEdit.GetComponent<uiCardWndEdit>() : null;
            if ((null != cardWndEditComponent) && cardWndEditComponent.IsContentChanged()) {
                CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_ConfirmCancel, "card_save_confirm_tips", this.OnCardSaveConfirmProc);
            } else {
                this.ChageSubPage((int)enumCardSubPage.enumCardSubPage_View);
            }
        } else {
            Camera uiCamera = IHelp.GetUICamera();
            if (null != uiCamera) {
                uiCamera.transform.SendMessage("ClearWatchReturnObj", SendMessageOptions.DontRequireReceiver);
                uiCamera.transform.SendMessage("OnClkReturn2MainPage", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    private void OnCardSaveConfirmProc(bool result, CDataArray userData) {
        // Only a confirmed answer leaves edit mode, through View, which calls EndEdit. Cancelling
        // keeps the edit page open.
        if (result) {
            this.ChageSubPage((int)enumCardSubPage.enumCardSubPage_View);
        }
    }

    // 设置主角显示
    private void SetRolePageVisible(bool bVisible) {
        if (bVisible) {
            // 借用现实主角。
            CMiscHelp.SetAvatarVisible(true);
            // The avatar is placed again each time it becomes visible. The Reset message is sent
            // only when the Panel/Btn_ClikRole child exists.
            CMiscHelp.InitAvatarLocation(null);

            // 恢复初始人物朝向。
            Transform rModelRoot = this.transform.Find("Panel/Btn_ClikRole");
            if (null != rModelRoot) {
                rModelRoot.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
            }
        } else {
            CMiscHelp.SetAvatarVisible(false);
        }
    }
}
