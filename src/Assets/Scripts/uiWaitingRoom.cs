/*
 * Drives the multiplayer waiting-room screen. Update checks flags on WaitingRoomHelper and the
 * guild manager, clears each flag and repaints only the part it marks as stale. OnEnable repaints
 * everything and starts property watching, which OnDisable stops. LateUpdate tests each tap
 * against the projected bodies of the other roles and, if the hit role is idle, opens a context
 * menu whose type depends on room ownership and guild rank. When guild data must load first, the
 * menu target is held in static fields until it arrives. Button handlers toggle the setting
 * windows, send ready and team choices as CDataArray messages, and swap the room UI for bag, shop
 * or top-up pages.
 */
using UnityEngine;
using ZaldaDor;
using Logic = ZaldaDor.Logic;
using Misc = ZaldaDor.Framework.Misc;
using DanceMode = ZaldaDor.DanceMode;
using Framework = ZaldaDor.Framework;

public class uiWaitingRoom : MonoBehaviour {

    /// <summary>
    /// Inspector references; most are dereferenced without null checks, so those must be assigned
    /// in the scene.
    /// </summary>
    public GameObject m_RoleBtnGroup = null;
    public GameObject m_RoleBtnGroupRight = null;

    public GameObject m_WndInvite = null;
    public GameObject m_BGInvite = null;

    public GameObject m_WndAnchor = null;

    public GameObject m_QuickChatRoot = null;

    public GameObject m_WndRoomSetting = null;
    public GameObject m_WndChooseScene = null;
    public GameObject m_WndChooseMusic = null;
    public GameObject m_WndChooseMode = null;

    public GameObject m_ModeHeartRoot = null;
    public GameObject m_ModeHeart_RedActive = null;
    public GameObject m_ModeHeart_RedDisactive = null;
    public GameObject m_ModeHeart_BlueActive = null;
    public GameObject m_ModeHeart_BlueDisactive = null;

    public GameObject m_BtnRoomSetting = null;
    public GameObject m_BtnChooseScene = null;
    public GameObject m_BtnChooseMusic = null;
    public GameObject m_BtnChooseMode = null;
    public GameObject m_BtnReady = null;
    public UISprite m_DoReady = null;
    public UISprite m_UndoReady = null;
    public GameObject m_BtnStart = null;

    public UILabel m_RoomID = null;
    public UISprite m_RoomLocked = null;
    public UISprite m_RoomTopCard = null;
    public UILabel m_RoomName = null;
    public UILabel m_DanceMusicLevel = null;
    public UILabel m_DanceMusicName = null;
    public UILabel m_DanceSceneName = null;
    public UILabel m_DanceModeName = null;
    public Transform m_Background = null;

    public Transform m_CurrencyUI = null;

    public GameObject m_uiMainWaitingRoom = null;
    public GameObject m_uiBagAndShop = null;
    public GameObject m_uiShortCut = null;
    public GameObject m_uiChatMessageList = null;

    /// <summary>
    /// Written only through SetActiveCardTime; being static, the value is shared by every instance.
    /// </summary>
    private static float s_fTimeCardShow = 0.0f;
    /// <summary>
    /// User id of the role whose menu the last tap opened; 0 when the last tap hit no idle role.
    /// </summary>
    private long m_ClkedRoleUserID = 0;
    /// <summary>
    /// Unread-task badge under the shortcut menu; stays null if the child path is not found, and
    /// Update then skips the badge logic.
    /// </summary>
    private Transform m_AchievedTaskRoot = null;
	/// <summary>
	/// Runs before OnEnable, so the background is hidden and IsUIVisibleChanged is cleared before
	/// OnEnable tests that flag.
	/// </summary>
	void Awake () {
        Resources.UnloadUnusedAssets();

        m_ClkedRoleUserID = 0;
        m_Background.gameObject.SetActive(false);
        Logic.WaitingRoomHelper.IsUIVisibleChanged = false;

        // Path lookup is relative to this object's transform, so renaming any node on the path
        // leaves the badge null.
        m_AchievedTaskRoot = this.transform.FindChild("ShortcutMenu/anchorRight/btn_Task/taskRoot/taskShow");
    }

    void Start() {

        // This screen is not used in PVE mode, so the whole object is destroyed.
        if (Logic.CPveManager.GetInstance().IsPveMode()){
            Destroy(this.gameObject);
        }
        Logic.CInteractiveConfig.GetInstance();
        CSignsManager.GetInstance().SetCurrentPageType(Logic.enumPersonPage.PersonPage_MaxVal);

        // These two flags make the first Update pull the key and play modes and the team id from
        // the network properties.
        Logic.WaitingRoomHelper.IsNeedRefreshDanceMode = true;
        Logic.WaitingRoomHelper.IsNeedRefreshTeamID = true;
    }

    public static void SetActiveCardTime(float fTime) {
        s_fTimeCardShow = fTime;
    }

    // Update is called once per frame
    void Update()
    {
        // The quick-chat bar is shown only while the chat manager has no UI open, so the two never
        // appear together.
        if (null != m_QuickChatRoot){
            if (null == Logic.CChatManager.GetInstance().GetUI()){
                if ( ! m_QuickChatRoot.activeSelf){
                    m_QuickChatRoot.SetActive(true);
                }
            }
            if (null != Logic.CChatManager.GetInstance().GetUI()){
                if (m_QuickChatRoot.activeSelf){
                    m_QuickChatRoot.SetActive(false);
                }
            }
        }

        // Anchors the broadcast strip to the top of the screen in centred coordinates: 220 scaled
        // pixels in from each side and 120 down, using the smaller scale factor. For 1280x720 at
        // scale 1, la is (-420, 240, -8) and lb is (420, 240, -8).
        if (Logic.CSystemBroadCast.GetInstance().IfShowValid()) {
            Vector3 la = Vector3.zero;
            Vector3 lb = Vector3.zero;
            float lfHalfWidth = 0.5f * Screen.width;
            float lfHalfHeight = 0.5f * Screen.height;
            float lfRealScaleX = Misc.CAppOSHelp.GetRealScaleX();
            float lfRealScaleY = Misc.CAppOSHelp.GetRealScaleY();
            float lfRTvoX = Mathf.Min(lfRealScaleX, lfRealScaleY);
            la.Set(-lfHalfWidth + 220 * lfRealScaleX, lfHalfHeight - 120 * lfRTvoX, -8);
            lb.Set(lfHalfWidth - 220 * lfRealScaleX, lfHalfHeight - 120 * lfRTvoX, -8);

            Logic.CSystemBroadCast.GetInstance().Invok(la, lb);
        }

        // The badge is visible whenever the unread-task count is not zero.
        if (null != m_AchievedTaskRoot) {
            int lnTaskCount = Logic.CTaskManager.GetInstance().GetTaskNotReadCnt();
            if (0 == lnTaskCount) {
                m_AchievedTaskRoot.gameObject.SetActive(false);
            } else {
                m_AchievedTaskRoot.gameObject.SetActive(true);
            }
        }

        // The flag is cleared only while the label is active in the hierarchy, so a request made
        // while it is hidden waits until it shows. D5 pads the id, so 42 shows as 00042.
        if (Logic.WaitingRoomHelper.IsNeedRefreshRoomID && m_RoomID.gameObject.activeInHierarchy){
            Logic.WaitingRoomHelper.IsNeedRefreshRoomID = false;
            m_RoomID.text = string.Format("{0:D5}", IHelp.GetMainRole().GetNetProperty().GetInt("RoomId", -1));
        }

        // The lock icon shows only when the room has a non-empty password.
        if (Logic.WaitingRoomHelper.IsNeedRefreshRoomPwd){
            Logic.WaitingRoomHelper.IsNeedRefreshRoomPwd = false;
            string lstrRoomPwd = IHelp.GetSceneManager().GetSceneNetProperty().GetWideStr("RoomPwd", string.Empty);
            m_RoomLocked.gameObject.SetActive(! string.IsNullOrEmpty(lstrRoomPwd));
        }

        // Unlike the other flags, this one means "recheck" rather than "room has a top card"; the
        // icon's visibility comes from TopCardTime being above 0.
        if (Logic.WaitingRoomHelper.IsRoomTopCard) {
            Logic.WaitingRoomHelper.IsRoomTopCard = false;
            int lnTopCardShowTime = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("TopCardTime", 0);
            m_RoomTopCard.gameObject.SetActive(lnTopCardShowTime > 0);
        }

        // An empty room name falls back to the localised default text, or to "???" if that key is
        // missing.
        if (Logic.WaitingRoomHelper.IsNeedRefreshRoomName && m_RoomName.gameObject.activeInHierarchy){
            Logic.WaitingRoomHelper.IsNeedRefreshRoomName = false;
            string lstrRoomName = IHelp.GetSceneManager().GetSceneNetProperty().GetWideStr("RoomName", string.Empty);
            m_RoomName.text = (string.IsNullOrEmpty(lstrRoomName)) ?
                Misc.CTextHelp.GetInstance().GetText("Room_Default_Name", "???") : lstrRoomName;
        }

        if (Logic.WaitingRoomHelper.IsNeedRefreshMusicName) {
            Logic.WaitingRoomHelper.IsNeedRefreshMusicName = false;
            Logic.WaitingRoomHelper.SetMusicInfo(m_DanceMusicLevel);
        }

        // This waits until the scene label is visible, like the room id and name refreshes.
        if (Logic.WaitingRoomHelper.IsNeedRefreshSceneName && m_DanceSceneName.gameObject.activeInHierarchy){
            Logic.WaitingRoomHelper.IsNeedRefreshSceneName = false;
            _SetSceneInfo();
        }

        // A change of room owner re-runs _InitUI, which swaps the owner and member button sets.
        if (Logic.WaitingRoomHelper.IsNeedRefreshRoomOwner) {
            Logic.WaitingRoomHelper.IsNeedRefreshRoomOwner = false;
            _InitUI();
        }

        if (Logic.WaitingRoomHelper.IsNeedRefreshReadyState) {
            Logic.WaitingRoomHelper.IsNeedRefreshReadyState = false;
            _RefreshReadyState();
        }

        // Key and play modes are stored on CDanceModeManager first, because the heart root, the
        // mode label and SetMusicInfo below all read them from there.
        if (Logic.WaitingRoomHelper.IsNeedRefreshDanceMode) {
            Logic.WaitingRoomHelper.IsNeedRefreshDanceMode = false;
            DanceMode.CDanceModeManager.KeyMode = (DanceMode.ENUM_KEY_MODE)IHelp.GetSceneManager().GetSceneNetProperty().GetInt("KeyMode", 0);
            DanceMode.CDanceModeManager.PlayMode = (DanceMode.ENUM_PLAY_MODE)IHelp.GetSceneManager().GetSceneNetProperty().GetInt("PlayMode", 0);
          
            // The heart team selector is shown only in heart play mode.
            Misc.CMiscHelp.SetActive(m_ModeHeartRoot, (DanceMode.CDanceModeManager.PlayMode == DanceMode.ENUM_PLAY_MODE.PLAY_MODE_HEART)?true:false);

            if (null != m_DanceModeName) {
                // The mode label's text key is built from the id that MakeDanceMode combines from
                // both modes; heart mode gets one tint and every other mode a second.
                int lnDanceModeID = DanceMode.CDanceModeManager.MakeDanceMode((int)DanceMode.CDanceModeManager.KeyMode, (int)DanceMode.CDanceModeManager.PlayMode);
                m_DanceModeName.text = Misc.CTextHelp.GetInstance().GetText("Room_Dance_Mode_" + lnDanceModeID);
                if (DanceMode.CDanceModeManager.PlayMode == DanceMode.ENUM_PLAY_MODE.PLAY_MODE_HEART) {
                    m_DanceModeName.color = new Color(1.0f, 0.855f, 0.8667f, 1.0f);
                } else {
                    m_DanceModeName.color = new Color(0.255f, 1.0f, 0.8667f, 1.0f);
                }
            }

            // Music info is redrawn after the mode changes so the level label matches the new
            // mode.
            Logic.WaitingRoomHelper.SetMusicInfo(m_DanceMusicLevel);
        }

        if (Logic.WaitingRoomHelper.IsNeedRefreshTeamID) {
            Logic.WaitingRoomHelper.IsNeedRefreshTeamID = false;

            // Team 1 lights the red heart and team 2 the blue one; any other value, such as the
            // default 0, leaves both unlit. The ids match those sent by OnClkChooseHeartRed and
            // OnClkChooseHeartBlue.
            int lnTeamID = IHelp.GetMainRole().GetNetProperty().GetInt("TeamId", 0);
            Misc.CMiscHelp.SetActive(m_ModeHeart_RedActive, 1 == lnTeamID);
            Misc.CMiscHelp.SetActive(m_ModeHeart_RedDisactive, !(1 == lnTeamID));
            Misc.CMiscHelp.SetActive(m_ModeHeart_BlueActive, 2 == lnTeamID);
            Misc.CMiscHelp.SetActive(m_ModeHeart_BlueDisactive, !(2 == lnTeamID));
        }

        // Handles a menu that OnShowMenu put off while guild info loaded. The flag stays set until
        // the player's guild is found with its base info ready.
        if (Logic.CGuildManager.GetInstance().IsSelfGuildMemberChanged) {
            Logic.CGuild lselfGuild = Logic.CGuildManager.GetInstance().GetGuildByID(IHelp.GetMainRole().GetNetProperty().GetInt("GuildId", 0));
            if (null != lselfGuild)
            {
                if (lselfGuild.IsBaseInfoReady)
                {
                    Logic.CGuildManager.GetInstance().IsSelfGuildMemberChanged = false;
                    // The deferred menu is rebuilt only if a menu UI already exists, using the
                    // static id and name kept by OnShowMenu.
                    if ((bool)CMenuManager.GetInstance().GetUI())
                    {
                        SetMenuType(ClickUserID, ClickUserName);
                    }
                }
            }
        }


	}

    /// <summary>
    /// Tap handling runs in LateUpdate, after this frame's Update work.
    /// </summary>
    void LateUpdate() {
        OnCheckClkRole();
    }

    void OnHideEmotionPage()
    {
        if (m_QuickChatRoot == null)
        {
            return;
        }
        // DontRequireReceiver keeps SendMessage from logging an error when no component handles
        // HideEmotionPages.
        m_QuickChatRoot.SendMessage("HideEmotionPages", false, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Static pending target for a menu. OnShowMenu sets it and SetMenuType resets it to 0 and an
    /// empty name.
    /// </summary>
    static private long ClickUserID { get; set; }
    static private string ClickUserName { get; set; }

    void OnShowMenu(Framework.Scene.ISceneRole role_obj){
        if (role_obj == null)
        {
            return;
        }

        ClickUserID = role_obj.GetUserId();
        ClickUserName = role_obj.GetNetProperty().GetWideStr("Name", "???");

        // If the player is in a guild whose data has not loaded, base info is requested and the
        // menu waits. The guild branch in Update then calls SetMenuType with the stored target.
        if (Logic.CGuildManager.GetInstance().IsAlreayInGuild())
        {
            Logic.CGuild lselfGuild = Logic.CGuildManager.GetInstance().GetSelfGuild();
            if (null == lselfGuild)
            {
                Logic.CGuildManager.GetInstance().RequestGuildBaseInfo();
                return;
            }
        }

        SetMenuType(ClickUserID, ClickUserName);
    }

    void SetMenuType(long user_id,string user_name)
    {
        MainMenuType menuType = MainMenuType.MAIN_MENU_TYPE_MAX;
        // Priority: owner who is also guild manager, then owner, then guild manager, then a plain
        // member.
        if (Logic.WaitingRoomHelper.IsRoomOwner() && Logic.CGuildManager.GetInstance().IsGuildMananger())
        {
            menuType = MainMenuType.MAIN_MENU_TYPE_WAITING_GUILD_ROOM_OWNER;
        }
        else if (Logic.WaitingRoomHelper.IsRoomOwner())
        {
            menuType = MainMenuType.MAIN_MENU_TYPE_WAITING_OWNER;
        }
        else if (Logic.CGuildManager.GetInstance().IsGuildMananger())
        {
            menuType = MainMenuType.MAIN_MENU_TYPE_WAITING_GUILD;
        }
        else
        {
            menuType = MainMenuType.MAIN_MENU_TYPE_WAITING_COMMON;
        }

        CMenuManager.GetInstance().OnShowMenu(menuType, user_id, user_name);
        // The pending target is cleared once shown, so a later guild update cannot reopen this
        // menu.
        ClickUserID = 0;
        ClickUserName = string.Empty;

    }

    void OnCheckClkRole() {
        if (Logic.CPveManager.GetInstance().IsPveMode()) {
            return;
        }

        Vector2 lstrTapMousePos = Vector2.zero;
        // A result of -1 means there is no tap to handle this frame.
        int iMousePosResult = Misc.CInputHelp.GetMousePosition(true, ref lstrTapMousePos);
        if (-1 == iMousePosResult){
            return;
        }

        // A pointer over an NGUI widget belongs to the UI, so it is not treated as a tap on a role
        // in the scene.
        if (UICamera.hoveredObject != null) {
            return;
        }

        Camera lActiveCamera = CRoot.GetInstance().GetCamera().GetActiveCamera();
        if (null == lActiveCamera) {
            return;
        }

        Framework.Scene.ISceneBaseObj lSceneBaseObj = null;
        int lnSceneRoleSeq = 0;

        Framework.Scene.ISceneBaseObj lClkedBaseObj = null;
        Vector3 lClkedBaseObjScreenPos = Vector3.zero;

        long RoleId = IHelp.GetMainRole().GetUserId();

        // Walks role slots from index 0 until GetRoleObj returns null, skipping the main role, and
        // stops at the first role whose rectangle holds the tap.
        while ((lSceneBaseObj = IHelp.GetSceneManager().GetRoleObj(lnSceneRoleSeq++)) != null)
        {
            if (RoleId == ((Framework.Scene.ISceneRole)lSceneBaseObj).GetUserId()) {
                continue;
            }

            Vector3 lstrSceneBaseObjPos = Vector3.zero;
            // A valid object is placed by its footsteps bone. Otherwise its PosPoint stage
            // transform is used, and a negative or unresolved point skips the role.
            if (lSceneBaseObj.IsValid())
            {
                Quaternion lstrSceneBaseObjQuat = Quaternion.identity;
                Transform lstrSceneBaseObjTrans = lSceneBaseObj.GetChildBoneTrans("Bip01 Footsteps", ref lstrSceneBaseObjPos, ref lstrSceneBaseObjQuat);
                lstrSceneBaseObjPos = lstrSceneBaseObjTrans.position;
            }
            else{
                int lnPosPoint = lSceneBaseObj.GetNetProperty().GetInt("PosPoint", -1);
                if ((0 > lnPosPoint)) {
                    continue;
                }
                Transform lStagePos = IHelp.GetSceneManager().GetScenePointTrans(lnPosPoint);
                if (null != lStagePos) {
                    lstrSceneBaseObjPos = lStagePos.position;
                }
                else{
                    continue;
                }
            }
            

            //get before transform the 2 points of player skeleton.
            Vector3 lWorldHeadPoint = new Vector3(lstrSceneBaseObjPos.x, lstrSceneBaseObjPos.y + 1.74f, lstrSceneBaseObjPos.z );
            // The body is modelled as a box 1.74 units tall and 0.44 wide centred on the feet; the
            // head point gives its top and the two foot points give its width.
            Vector3 lWorldFootLeftPoint = new Vector3(lstrSceneBaseObjPos.x - 0.22f, lstrSceneBaseObjPos.y + 0, lstrSceneBaseObjPos.z);
            Vector3 lWorldFootRightPoint = new Vector3(lstrSceneBaseObjPos.x + 0.22f, lstrSceneBaseObjPos.y + 0, lstrSceneBaseObjPos.z);

            //transform to screen point.
            Vector3 lScreenHeadPoint = lActiveCamera.WorldToScreenPoint(lWorldHeadPoint);
            Vector3 lScreenFootPoint = lActiveCamera.WorldToScreenPoint(lstrSceneBaseObjPos);
            // WorldToScreenPoint measures y from the bottom, so it is flipped to measure from the
            // top. With height 720, a head at 500 and feet at 300 become 220 and 420, the
            // rectangle's top and bottom.
            lScreenHeadPoint.y = Screen.height - lScreenHeadPoint.y;
            lScreenFootPoint.y = Screen.height - lScreenFootPoint.y;

            // Only the x values of the foot points are used, so they are not flipped.
            Vector3 lScreenFootLeftPoint = lActiveCamera.WorldToScreenPoint(lWorldFootLeftPoint);
            Vector3 lScreenFootRightPoint = lActiveCamera.WorldToScreenPoint(lWorldFootRightPoint);

            Rect lPlayerDisplayRect = new Rect();
            lPlayerDisplayRect.y = lScreenHeadPoint.y;
            lPlayerDisplayRect.yMax = lScreenFootPoint.y;
            lPlayerDisplayRect.x = Mathf.Min(lScreenFootLeftPoint.x, lScreenFootRightPoint.x);
            lPlayerDisplayRect.width = Mathf.Abs(lScreenFootLeftPoint.x - lScreenFootRightPoint.x);

            if (Misc.CMathHelp.PtInRect(lstrTapMousePos, lPlayerDisplayRect)) {
                lClkedBaseObj = lSceneBaseObj;
                // The anchor point is the top centre of the hit rectangle, but it stays local and
                // nothing else reads it.
                lClkedBaseObjScreenPos.x = lPlayerDisplayRect.center.x;
                lClkedBaseObjScreenPos.y = lPlayerDisplayRect.y;
                break;
            }
        }


        // Any tap that reaches this point, hit or miss, first closes the emotion pages.
        OnHideEmotionPage();
        if (lClkedBaseObj == null) {
            m_ClkedRoleUserID = 0;
            return;
        } else {
            // A role whose ActionState is not idle, or is missing and so defaults to idle, decides
            // whether the menu can open; a busy role clears the selection.
            if (lClkedBaseObj.GetNetProperty().GetInt("ActionState", (int)GAME.ENUM_ACTION_STATE.action_state_idle) != (int)GAME.ENUM_ACTION_STATE.action_state_idle) {
                m_ClkedRoleUserID = 0;
                return;
            }
            m_ClkedRoleUserID = ((Framework.Scene.ISceneRole)lClkedBaseObj).GetUserId();
            OnShowMenu((Framework.Scene.ISceneRole)lClkedBaseObj);
        }
    }

    void OnReadyClked()
    {
        OnReadyBtnClked();
    }

    private void OnReadyBtnClked() {

        // _RefreshReadyState redraws the buttons and returns the current state, and the request
        // asks for the opposite: a ready player (1) sends 0 and an unready one sends 1. The
        // buttons change again when the server updates ReadyState.
        bool l_Result = _RefreshReadyState();
        int l_ReadyState = (l_Result) ? 0 : 1;
        CDataArray l_DataArray = new CDataArray();
        l_DataArray.Push((int)Protocol.CG_UPDATE_READY_STATE);
        l_DataArray.Push(l_ReadyState);
        l_DataArray.Flush();
    }

    void OnStartDance(){
        Logic.WaitingRoomHelper.StartDance();
    }

    void OnClkShowInvite() {
        if (null != m_WndInvite)  {
            m_WndInvite.SetActive(true);
            m_BGInvite.SetActive(true);
        }
    }

    public void OnClkHideInvite() {
        if (null != m_WndInvite) {
            m_WndInvite.SetActive(false);
            m_BGInvite.SetActive(false);
        }
    }

    public void HideSettings() {
        m_WndRoomSetting.SetActive(false);
        m_WndChooseMode.SetActive(false);
        m_WndChooseMusic.SetActive(false);
        m_WndChooseScene.SetActive(false);
    }

    /// <summary>
    /// This and the next two handlers toggle their window using activeInHierarchy.
    /// </summary>
    void OnClkShowRoomSetting(){
        if (null == m_WndRoomSetting) {
            return;
        }

        m_WndRoomSetting.SetActive(!m_WndRoomSetting.activeInHierarchy);
    }
    
    void OnClkChooseMusic() {
        if (null == m_WndChooseMusic) {
            return;
        }

        m_WndChooseMusic.SetActive(!m_WndChooseMusic.activeInHierarchy);
    }

    void OnClkChooseScene() {
        if (null == m_WndChooseScene) {
            return;
        }
        m_WndChooseScene.SetActive(!m_WndChooseScene.activeInHierarchy );
    }

    void OnClkChooseMode() {
        if (null == m_WndChooseMode) {
            return;
        }

        // The window is initialised before it is activated, so it opens with current data; closing
        // skips the initialisation.
        bool lbShow = !m_WndChooseMode.activeSelf;
        if (lbShow) {
            uiChooseMode lComp = m_WndChooseMode.GetComponent<uiChooseMode>();
            if (null != lComp) {
                lComp.OnInitUI();
            }
        }
        
        m_WndChooseMode.SetActive(lbShow);
    }

    void OnClkChooseHeartRed() {
        // Sends team 1, which Update draws as the red heart once TeamId changes.
        CDataArray lMsg = new CDataArray();
        lMsg.Push((int)Protocol.CG_MODE_HEART_BAT_CHOOSE);
        lMsg.Push(1);
        lMsg.Flush();
    }

    void OnClkChooseHeartBlue() {
        CDataArray lMsg = new CDataArray();
        lMsg.Push((int)Protocol.CG_MODE_HEART_BAT_CHOOSE);
        lMsg.Push(2);
        lMsg.Flush();
    }

    void OnClkToTask() {
        Logic.CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(Logic.enumPersonPage.PersonPage_Task, true);
    }

    void OnClkToActivity() {
        Logic.CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(Logic.enumPersonPage.PersonPage_Activity, true);
    }

    /// <summary>
    /// Reverses OpenBagResult and OpenShopResult by restoring the room UI, ending the main role's
    /// current state change and hiding the loading effect if it is still visible.
    /// </summary>
    void CloseBagOrShop() {
        m_uiBagAndShop.SetActive(false);
        m_uiShortCut.SetActive(true);
        m_uiChatMessageList.SetActive(true);
        m_uiMainWaitingRoom.SetActive(true);

        CWaitingRoomCtrl.CloseShopOrBag();

        long RoleId = IHelp.GetMainRole().GetUserId();

        Logic.CStateManager.GetInstance().ChangeMainRoleState(Logic.CStateManager.GetInstance().GetRoleState(RoleId), (int)Logic.ChangeState.ChangeState_Over);
        GameObject lLoadEff = GameObject.Find("LogicRoot/LoadingEff");
        if (null != lLoadEff && lLoadEff.activeInHierarchy)
        {
            lLoadEff.SetActive(false);
        }
    }

    void OpenBag() {
        // Bag and shop cannot be opened while the player is ready. The UI switch waits for the
        // callback and happens only if the state change succeeds.
        if (Logic.WaitingRoomHelper.IsInReadyState()) {
            return;
        }
        Logic.CStateManager.GetInstance().ChangeMainRoleState(2, 1, OpenBagResult);
    }

    void OpenBagResult(bool result, int state, int op, CDataArray data) {
        if (result) {
            m_uiShortCut.SetActive(false);
            m_uiMainWaitingRoom.SetActive(false);
            m_uiBagAndShop.SetActive(true);
            m_uiChatMessageList.SetActive(false);

            CWaitingRoomCtrl.Change2BagShow();
        }
    }

    void OpenShop() {

        if (Logic.WaitingRoomHelper.IsInReadyState()) {
            return;
        }

        Logic.CStateManager.GetInstance().ChangeMainRoleState(1, 1, OpenShopResult);
    }

    void OpenShopResult(bool result, int state, int op, CDataArray data) {
        if (result) {
            m_uiShortCut.SetActive(false);
            m_uiMainWaitingRoom.SetActive(false);
            m_uiBagAndShop.SetActive(true);
            m_uiChatMessageList.SetActive(false);

            CWaitingRoomCtrl.Change2ShopShow();
        }
    }

    /// <summary>
    /// Property watching is tied to visibility and is stopped again in OnDisable.
    /// </summary>
    void OnEnable() {
        Logic.WaitingRoomHelper.StartWatchPropertyChange();
        
        // When IsUIVisibleChanged is set, the flag is consumed and the random resend is skipped.
        // Otherwise an owner with local random music or scene sends a new random pick.
        if (Logic.WaitingRoomHelper.IsUIVisibleChanged) {
            Logic.WaitingRoomHelper.IsUIVisibleChanged = false;
        }
        else
        {
            if (Logic.WaitingRoomHelper.IsRoomOwner()) {
                if (Logic.CSongManager.GetInstance().IsRandomLocal) {
                    Logic.WaitingRoomHelper.SendRandomDanceMusic();
                }
                if (Logic.DanceSceneManager.IsRandomLocal) {
                    Logic.WaitingRoomHelper.SendRandomDanceScene();
                }
            }
        }

        // Unlike Update, this repaints every field at once without checking the refresh flags.
        m_RoomID.text = string.Format("{0:D5}", IHelp.GetMainRole().GetNetProperty().GetInt("RoomId", 0));

        string lstrRoomPwd = IHelp.GetSceneManager().GetSceneNetProperty().GetWideStr("RoomPwd", string.Empty);
        m_RoomLocked.gameObject.SetActive(! string.IsNullOrEmpty(lstrRoomPwd));

        int lnTopCardShowTime = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("TopCardTime", 0);
        m_RoomTopCard.gameObject.SetActive(lnTopCardShowTime > 0);

        string lstrRoomName = IHelp.GetSceneManager().GetSceneNetProperty().GetWideStr("RoomName", string.Empty);
        m_RoomName.text = (string.IsNullOrEmpty(lstrRoomName)) ? 
            Misc.CTextHelp.GetInstance().GetText("Room_Default_Name", "???") : lstrRoomName;
        Logic.WaitingRoomHelper.SetMusicInfo(m_DanceMusicLevel);
        _SetSceneInfo();
        _RefreshReadyState();
        _InitUI();

    }

    void OnDisable() {
        Logic.WaitingRoomHelper.StopWatchPropertyChange();
    }

    void _InitUI() {
        // Owners get the settings button, working choose buttons and Start. Members lose the
        // settings button, and their choose buttons stay visible but with colliders disabled so
        // they take no clicks; members see Ready instead of Start.
        if (Logic.WaitingRoomHelper.IsRoomOwner()) {
            m_BtnRoomSetting.SetActive(true);
            m_BtnRoomSetting.GetComponent<BoxCollider>().enabled = true;
            m_BtnChooseScene.GetComponent<BoxCollider>().enabled = true;
            m_BtnChooseMusic.GetComponent<BoxCollider>().enabled = true;
            m_BtnChooseMode.GetComponent<BoxCollider>().enabled = true;
            m_BtnReady.SetActive(false);
            m_BtnStart.SetActive(true);
        } else {
            m_BtnRoomSetting.GetComponent<BoxCollider>().enabled = false;
            m_BtnRoomSetting.SetActive(false);
            m_BtnChooseScene.GetComponent<BoxCollider>().enabled = false;
            m_BtnChooseMusic.GetComponent<BoxCollider>().enabled = false;
            m_BtnChooseMode.GetComponent<BoxCollider>().enabled = false;
            m_BtnReady.SetActive(true);
            m_BtnStart.SetActive(false);
        }
    }

    void _SetSceneInfo() {

        // A negative RandomStageModel means a random scene: the label shows the random text and
        // ActiveIndex is left as it is.
        int lnRandomStageModel = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("RandomStageModel", 0);
        if (lnRandomStageModel < 0) {
            m_DanceSceneName.text = Misc.CTextHelp.GetInstance().GetText("random_music_name");
            return;
        }

        int lnStageModel = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("StageModel", -1);
        m_DanceSceneName.text = Logic.DanceSceneManager.GetSceneNameByID(lnStageModel);
        // Keeps the scene manager's selected index in line with the stage the server reports.
        Logic.DanceSceneManager.ActiveIndex = Logic.DanceSceneManager.GetSceneIndex(lnStageModel);
    }

    bool _RefreshReadyState() {

        // Only 1 counts as ready; any other value, including the default 0, shows the Ready
        // button.
        int lnReadyState = IHelp.GetMainRole().GetNetProperty().GetInt("ReadyState", 0);

        bool lbIsReady = (1 == lnReadyState);

        Misc.CMiscHelp.SetActive(m_DoReady.gameObject, ! lbIsReady);
        Misc.CMiscHelp.SetActive(m_UndoReady.gameObject, ( lbIsReady));

        return lbIsReady;
    }

    /// <summary>
    /// Hides the currency panel; the arguments are ignored.
    /// </summary>
    void _OnCurrencyAnimEnd(bool firstCall, float fTimeDelta, int userData) {
        Misc.CMiscHelp.SetActive(m_CurrencyUI, false);
    }

    void ShowRechargeWnd() {
        ShowRechargeWndInternal(Logic.CRechargeManager.enumRequestFrom.RechargeUI);
    }

    void ShowRechargeWndInternal(Logic.CRechargeManager.enumRequestFrom requestFrom)
    {
        // Page changes are refused while the window controller does not allow them. The request
        // source is stored before the page opens, and the statistics counter is increased.
        if (!Logic.CDelayBindWndCtrl.GetInstance().IsEnableChangePage)  {
            return;
        }
        Logic.CRechargeManager.GetInstance().RequestFrom = requestFrom;
        Logic.CInputStatistics.Increase(Logic.SIT.AddDiamond);
        Logic.CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(Logic.enumPersonPage.PersonPage_Recharge, true);
    }

    void ShowExchangeWnd() {
        if (!Logic.CDelayBindWndCtrl.GetInstance().IsEnableChangePage)  {
            return;
        }
        Logic.CInputStatistics.Increase(Logic.SIT.AddGold);
        Logic.CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(Logic.enumPersonPage.PersonPage_Exchange, true);
    }

    void ShowEnergyValueWnd() {

        if (!Logic.CDelayBindWndCtrl.GetInstance().IsEnableChangePage) {
            return ;
        }

        // When energy is already overflowing, a hint is shown and the energy page stays closed.
        if (Logic.CEnergyManager.GetInstance().IsOverflow) {
            Misc.CMiscHelp.ShowMessageHint("buy_energy_over_flow");
            return;
        }

         Logic.CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(Logic.enumPersonPage.PersonPage_EnergyValue, true);
    }
}
