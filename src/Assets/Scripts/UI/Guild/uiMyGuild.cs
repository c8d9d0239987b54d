/*
 * Drives the player's own-guild panel. Update polls change flags on the guild manager and, for
 * each flag that is set, refreshes the header, member rows, log rows or duty-based buttons,
 * clearing that flag as it goes. _SwitchState toggles between a read-only view and an edit view,
 * swapping menus, icon pairs and input colliders and passing OnSwitchState to the sub-windows.
 * Signature and notice edits are saved through a confirm dialog whose callback reads the text
 * parked in m_TempInputSignature or m_TempInputNotice, so the prompt and its callback share that
 * field.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;

public class uiMyGuild : MonoBehaviour {

    public UITexture m_GuildPhoto;
    public UILabel m_GuildName;
    public UILabel m_GuildID;
    public UILabel m_OwnerName;
    public UILabel m_District;
    public UILabel m_CreateDate;
    public UILabel m_MemberCount;
    public UILabel m_Level;
    public UILabel m_Signature;
    public UILabel m_Notice;
    public GameObject m_LevelProgress;
    public GameObject m_InputSignature;
    public GameObject m_InputNotice;

    // 成员列表和日志列表
    public DMListView m_MemberList;
    public DMListView m_LogList;

    // 静态菜单项
    public GameObject m_MenuStatic;
    public GameObject m_BtnSignIn;
    public UISprite m_NotSignFlag;
    public UISprite m_IsSignedFlag;
    public UISprite m_NotSignText;
    public UISprite m_IsSignedText;

    // 管理菜单项
    public GameObject m_MenuManage;
    public GameObject m_BtnQuit;
    public GameObject m_BtnInvite;
    public GameObject m_BtnChangeLogo;
    public GameObject m_BtnDissolve;
    public GameObject m_BtnGuildMgr;
    public UISprite[] m_TexGuildMgr;
    public GameObject m_WndGuildLog;

    // 下级界面列表
    public GameObject m_SubWndList;

    /// <summary>
    /// Hold the caret-stripped text between showing a save prompt and its confirm callback; reset
    /// to empty after each callback and in OnEnable.
    /// </summary>
    private string m_TempInputSignature;
    private string m_TempInputNotice;

    void Awake ()
    {
        // Starts in the read-only view, with isFirstTime passed on to sub-windows through
        // OnSwitchState.
        _SwitchState(false, true);
    }

	void Update() {
        // pGuild is fetched only when some flag is set, and every block below that dereferences it
        // requires its own flag. A missing guild returns early and leaves all flags set, so the
        // refresh is retried next frame.
        CGuild pGuild = null;
        if (CGuildManager.GetInstance().IsSelfGuildBaseChanged ||
            CGuildManager.GetInstance().IsSelfGuildMemberChanged ||
            CGuildManager.GetInstance().IsSelfGuildLogChanged ||
			CGuildManager.GetInstance().IsGuildDutyChanged)
        {
            pGuild = CGuildManager.GetInstance().GetSelfGuild();
            if (pGuild == null) return;
        }

        if (CGuildManager.GetInstance().IsSelfGuildBaseChanged)
        {
            CGuildManager.GetInstance().IsSelfGuildBaseChanged = false;

            m_GuildName.text = pGuild.Data.GuildName.Trim();
            m_GuildID.text = " (ID: " + pGuild.Data.GuildID + ")";
            m_OwnerName.text = pGuild.Data.OwnerName.Trim();
            m_District.text = CGuildManager.GetInstance().GetDistrictName((enumGuildDistrictID)pGuild.Data.DistrictID);
            m_CreateDate.text = pGuild.Data.CreateDate.Trim();
            m_MemberCount.text = pGuild.Data.CurMemberCount + "/" + pGuild.Data.MaxMemberCount;
            m_Level.text = pGuild.Data.GuildLevel.ToString();
            m_Signature.text = pGuild.Data.Signature.Trim();
            m_Notice.text = pGuild.Data.Notice.Trim();
            Vector3 tempScale = m_LevelProgress.transform.localScale;
            // Bar width is the experience ratio times 197, held between 1 and 197: 50 of 200 gives
            // 0.25 × 197 = 49.25. Zero experience still shows 1, and experience above the
            // threshold caps at 197.
            tempScale.x = Mathf.Clamp((float)pGuild.Data.CurLevelExperience / (float)pGuild.Data.UpLevelExperience * 197f, 1f, 197f);
            m_LevelProgress.transform.localScale = tempScale;

            // Places the ID label just right of the guild name by adding the name's drawn pixel
            // width to its x position, so it follows names of any length.
            CMiscHelp.SetObjectPositionX(m_GuildID.gameObject, m_GuildName.transform.localPosition.x + CFontHelp.GetDrawPixelWidth(m_GuildName));
        }

        // The flag is cleared only while the member list is active; otherwise the change stays
        // pending until a frame where the list is shown.
        if (CGuildManager.GetInstance().IsSelfGuildMemberChanged && m_MemberList.gameObject.activeSelf)
        {
            CGuildManager.GetInstance().IsSelfGuildMemberChanged = false;
            
            int memberCount = pGuild.GetMemberCount();
            // The list is sized before filling so GetChild(i) has a row for every index; entries
            // whose role or data is null are skipped and their rows are not refreshed.
            m_MemberList.SetCount(memberCount);

            for (int i = 0; i < memberCount; ++i)
            {
                CGuildRole guildRole = pGuild.GetGuildMemberByIndex(i);
                if (guildRole == null || guildRole.Data == null) 
                    continue;

                uiMemberListCell cell = m_MemberList.GetChild(i).GetComponent<uiMemberListCell>();
                if (null != cell)
                {
                    cell.SetData(guildRole.Data);
                }

                // Reaching the player's own entry triggers a sign-in button refresh, which reads
                // the player's record through GetSelfInfo.
                if (guildRole.Data.UserID == IHelp.GetMainRole().GetUserId())
                {
                    _SetSignInButtonState();
                }
            }
        }

        // Same pending rule as the member list: the log flag stays set until the log list is
        // visible, e.g. after OnOpenLogWndProc shows it.
        if (CGuildManager.GetInstance().IsSelfGuildLogChanged && m_LogList.gameObject.activeSelf)
        {
            CGuildManager.GetInstance().IsSelfGuildLogChanged = false;

            int iLogCount = pGuild.GetLogCount();
            m_LogList.SetCount(iLogCount);

            for (int i = 0; i < iLogCount; ++i)
            {
                CGuildLog pLog = pGuild.GetGuildLogByIndex(i);
                if (pLog == null) continue;

                uiLogListCell cell = m_LogList.GetChild(i).GetComponent<uiLogListCell>();
                if (null != cell)
                {
                    cell.SetData(pLog.Data);
                }
            }
        }

        // Duty changes rebuild the quit, invite and dissolve buttons only while in edit state;
        // outside it the flag stays set, and _SwitchState rebuilds the buttons on entering edit.
        if (CGuildManager.GetInstance().IsGuildDutyChanged && CGuildManager.GetInstance().IsInEditState())
        {
			CGuildManager.GetInstance().IsGuildDutyChanged = false;

			CGuildRole pRole = CGuildManager.GetInstance().GetSelfInfo();
			if (pRole != null)
			{
				_SetEditMenuItem((enumGuildIndentity)pRole.Data.Duty);
			}
        }
	}

    void OnEnable()
    {   
        // Each enable resets the panel: member list shown, log window hidden, read-only view with
        // isFirstTime true, sign-in button synced and no pending edit text.
        m_MemberList.gameObject.SetActive(true);

        _SetLogWndVisible(false);
        _SwitchState(false, true);
        _SetSignInButtonState();
        // Same member-list call that OnClearListItemActive makes.
        m_MemberList.SetActive(-1);

        m_TempInputSignature = string.Empty;
        m_TempInputNotice = string.Empty;
    }
    void OnDisable()
    {
        m_MemberList.gameObject.SetActive(false);
        m_LogList.gameObject.SetActive(false);

        // Only one branch runs: a signature with sensitive words is replaced by its filtered text,
        // else a flagged notice is, and an open edit is saved only when both texts pass.
        if (false == CMiscHelp.CheckUserInput(m_Signature.text, "guild_signature_has_sensitive_word"))
        {
            m_Signature.text = CSensitiveWordManager.GetInstance().FilterSensitiveWord(m_Signature.text);
        }
        else if (false == CMiscHelp.CheckUserInput(m_Notice.text, "guild_notice_has_sensitive_word"))
        {
            m_Notice.text = CSensitiveWordManager.GetInstance().FilterSensitiveWord(m_Notice.text);
        }
        else if (CGuildManager.GetInstance().IsInEditState())
        {
            OnSaveSignatureProc();
            OnSaveNoticeProc();
        }
    }
    
    // 打开公会商城界面
    void OnOpenShop()
    {
        Camera uiCamera = IHelp.GetUICamera();
        if (null != uiCamera)
        {
            // DontRequireReceiver keeps SendMessage from raising an error when nothing on the
            // camera object handles the message.
            uiCamera.gameObject.SendMessage("OnClkToContriShop", SendMessageOptions.DontRequireReceiver);
        }

        // 上传行为数据
        CDataArray szData = new CDataArray();
        szData.Push(1155);
        szData.Push(0);
        szData.Push(19);
        szData.Flush();
    }

    // 保存签名
    void OnSaveSignatureProc()
    {
        // Empty text is never saved and opens no prompt.
        if (string.IsNullOrEmpty(m_Signature.text))
            return;

        // The compared and saved text is the RemoveInputCaratChar result, not the raw label text.
        string szText = CMiscHelp.RemoveInputCaratChar(m_InputSignature, m_Signature);
        CGuild pSelfGuild = CGuildManager.GetInstance().GetSelfGuild();
        bool bIsAlreayInGuild = CGuildManager.GetInstance().IsAlreayInGuild();
        // No prompt when the text matches the stored signature or the player is not in a guild;
        // otherwise the text is parked for the confirm callback.
        if ((pSelfGuild != null && pSelfGuild.Data.Signature == szText) || !bIsAlreayInGuild)
            return;
        else
            m_TempInputSignature = szText;

        CMiscHelp.ShowMessageBox(ZaldaDor.enumMsgBoxType.enumMsgBox_ConfirmCancel,
                                     "guild_save_signature_confirm_tip",
                                     _OnSaveSignatureConfirmProc);
    }
    void _OnSaveSignatureConfirmProc(bool result, CDataArray userData)
    {
        CGuild selfGuild = CGuildManager.GetInstance().GetSelfGuild();
        // If the guild is gone, the callback returns before clearing the parked text.
        if (selfGuild == null || selfGuild.Data == null)
            return;

     	if (result)
        {	
            selfGuild.Data.Signature = m_TempInputSignature;
            CGuildManager.GetInstance().GuildSignatureManage(m_TempInputSignature); 
        }
        // Confirmed or cancelled, the label is reset from the stored signature, so a cancel
        // reverts the edit and a confirm shows the value just stored.
        m_TempInputSignature = string.Empty;
        m_Signature.text = selfGuild.Data.Signature;
    }
    // 保存通告
    void OnSaveNoticeProc()
    {
        // Mirrors OnSaveSignatureProc for the notice, using m_TempInputNotice and the notice
        // confirm tip.
        if (string.IsNullOrEmpty(m_Notice.text))
            return;

        string szText = CMiscHelp.RemoveInputCaratChar(m_InputNotice, m_Notice);
        CGuild pSelfGuild = CGuildManager.GetInstance().GetSelfGuild();
        bool bIsAlreayInGuild = CGuildManager.GetInstance().IsAlreayInGuild();
        if ((pSelfGuild != null && pSelfGuild.Data.Notice == szText) || !bIsAlreayInGuild)
            return;
        else
            m_TempInputNotice = szText;

        CMiscHelp.ShowMessageBox(ZaldaDor.enumMsgBoxType.enumMsgBox_ConfirmCancel,
                                     "guild_save_notice_confirm_tip",
                                     _OnSaveNoticeConfirmProc);
    }
    void _OnSaveNoticeConfirmProc(bool result, CDataArray userData)
    {
        // Mirrors the signature callback: it stores the text locally and sends it through
        // GuildNoticeManage only on confirm, then resets the label from stored data.
        CGuild selfGuild = CGuildManager.GetInstance().GetSelfGuild();
        if (selfGuild == null || selfGuild.Data == null)
            return;

        if (result)
        {   
            selfGuild.Data.Notice = m_TempInputNotice;
            CGuildManager.GetInstance().GuildNoticeManage(m_TempInputNotice);
        }
        m_TempInputNotice = string.Empty;
        m_Notice.text = selfGuild.Data.Notice;
    }

    // 打开日志清单
    void OnOpenLogWndProc()
    {
        // Log info is requested on every press, even when the press hides the window; the list is
        // filled later in Update once the log flag is set and the list is visible.
        CGuildManager.GetInstance().RequestGuildLogInfo();
        _SetLogWndVisible(!m_WndGuildLog.gameObject.activeSelf);
    }

    // 打开签到界面
    void OnOpenSignWndProc()
    {
        CGuildRole pRole = CGuildManager.GetInstance().GetSelfInfo();
        if (pRole == null)
            return;

        // Only an unsigned player sends the request. The button is not changed here;
        // _SetSignInButtonState updates it when Update rebuilds the member list or on the next
        // OnEnable.
        if (!pRole.Data.IsSignIn)
        {
            CGuildManager.GetInstance().SendSignInRequest();
            CDataArray data = new CDataArray();
            if (null != data)
            {
                data.Push(27);
                CSignsManager.GetInstance().DeleteSigns(data);
            }
        }
    }

    // 菜单按钮
    void OnShowMenuProc()
    {
        // Any sensitive word stops the toggle: the text is replaced with its filtered form and the
        // button must be pressed again.
        if (false == CMiscHelp.CheckUserInput(m_Signature.text, "guild_signature_has_sensitive_word"))
        {
            m_Signature.text = CSensitiveWordManager.GetInstance().FilterSensitiveWord(m_Signature.text);
            return;
        }
        if (false == CMiscHelp.CheckUserInput(m_Notice.text, "guild_notice_has_sensitive_word"))
        {
            m_Notice.text = CSensitiveWordManager.GetInstance().FilterSensitiveWord(m_Notice.text);
            return;
        }

        // When leaving edit state, both saves run first, each opening its own confirm dialog if
        // its text changed; then the state flips.
        bool isInEditState = CGuildManager.GetInstance().IsInEditState();
        if (isInEditState)
        {
            OnSaveSignatureProc();
            OnSaveNoticeProc();
        }
        _SwitchState(!isInEditState, false);
    }

    void _SwitchState(bool isIntoEditState, bool isFirstTime)
    {
        if (isIntoEditState)
        {
            // Entering edit needs the player's own guild record; without it the call returns
            // before any menu, sub-window or log change.
            CGuildRole pRole = CGuildManager.GetInstance().GetSelfInfo();
            if (pRole == null)
                return;

            // The edit flag is stored on the main role's user properties: 1 here, 0 when leaving.
            IHelp.GetMainRole().GetUserProperty().Add("IsGuildEdit", 1);

            m_MenuStatic.gameObject.SetActive(false);
            m_MenuManage.gameObject.SetActive(true);

            enumGuildIndentity duty = (enumGuildIndentity)pRole.Data.Duty;
			_SetEditMenuItem(duty);
            // m_TexGuildMgr is used as three pairs, 0/1, 2/3 and 4/5, with one of each pair shown,
            // so it needs at least six entries.
            m_TexGuildMgr[0].gameObject.SetActive(true);							// 更改公会商城图标
            m_TexGuildMgr[1].gameObject.SetActive(false);

            // Duty values below 3 unlock the signature and notice inputs; other duties keep the
            // colliders and icons as the read-only branch set them.
            if ((int)duty < 3)
            {
                m_InputSignature.GetComponent<BoxCollider>().enabled = true;
                m_TexGuildMgr[2].gameObject.SetActive(true);
                m_TexGuildMgr[3].gameObject.SetActive(false);
                m_InputNotice.GetComponent<BoxCollider>().enabled = true;
                m_TexGuildMgr[4].gameObject.SetActive(true);
                m_TexGuildMgr[5].gameObject.SetActive(false);
            }

            // The edit view tints both labels and inputs with the "em" colour; the read-only
            // branch restores white.
            Color emColor = NGUITools.ParseColor(ColorMap.GetColorValue("em"), 0);
            m_Signature.GetComponent<UILabel>().color = emColor;
            m_Notice.GetComponent<UILabel>().color = emColor;
            m_InputSignature.GetComponent<UIInput>().activeColor = emColor;
            m_InputNotice.GetComponent<UIInput>().activeColor = emColor;
        }
        else
        {
            IHelp.GetMainRole().GetUserProperty().Add("IsGuildEdit", 0);

            m_MenuStatic.gameObject.SetActive(true);
            m_MenuManage.gameObject.SetActive(false);

            m_TexGuildMgr[0].gameObject.SetActive(false);								// 还原公会商城图标
            m_TexGuildMgr[1].gameObject.SetActive(true);
            m_InputSignature.GetComponent<BoxCollider>().enabled = false;
            m_TexGuildMgr[2].gameObject.SetActive(false);
            m_TexGuildMgr[3].gameObject.SetActive(true);
            m_InputNotice.GetComponent<BoxCollider>().enabled = false;
            m_TexGuildMgr[4].gameObject.SetActive(false);
            m_TexGuildMgr[5].gameObject.SetActive(true);

            m_Signature.GetComponent<UILabel>().color = Color.white;
            m_Notice.GetComponent<UILabel>().color = Color.white;
            m_InputSignature.GetComponent<UIInput>().activeColor = Color.white;
            m_InputNotice.GetComponent<UIInput>().activeColor = Color.white;
        }

        // Sub-windows receive the same isFirstTime flag, and DontRequireReceiver lets the message
        // pass silently if none handles it.
        m_SubWndList.SendMessage("OnSwitchState", isFirstTime, SendMessageOptions.DontRequireReceiver);

        // Any state switch closes an open log window.
        if (m_LogList.gameObject.activeSelf)
        {
            _SetLogWndVisible(false);
        }
    }

    /// <summary>
    /// President gets quit, invite and dissolve; vice president gets quit and invite; member gets
    /// quit only; any other duty hides all three. The logo and guild manager buttons are not
    /// changed here.
    /// </summary>
    void _SetEditMenuItem(enumGuildIndentity duty)
    {
        switch (duty)
        {
            case enumGuildIndentity.enumGuildIndentity_President:
                m_BtnQuit.gameObject.SetActive(true);
                m_BtnInvite.gameObject.SetActive(true);
                m_BtnDissolve.gameObject.SetActive(true);
                break;
            case enumGuildIndentity.enumGuildIndentity_VicePresident:
                m_BtnQuit.gameObject.SetActive(true);
                m_BtnInvite.gameObject.SetActive(true);
                m_BtnDissolve.gameObject.SetActive(false);
                break;
            case enumGuildIndentity.enumGuildIndentity_Member:
                m_BtnQuit.gameObject.SetActive(true);
                m_BtnInvite.gameObject.SetActive(false);
                m_BtnDissolve.gameObject.SetActive(false);
                break;
            default:
                m_BtnQuit.gameObject.SetActive(false);
                m_BtnInvite.gameObject.SetActive(false);
                m_BtnDissolve.gameObject.SetActive(false);
                break;
        }
    }
    /// <summary>
    /// With no self record, the button keeps its current state. Otherwise its collider and press
    /// scale are enabled only while the player is unsigned, and the matching flag and text sprite
    /// pair is shown.
    /// </summary>
    void _SetSignInButtonState()
    {
        CGuildRole pRole = CGuildManager.GetInstance().GetSelfInfo();
        if (pRole != null)
        {
            bool enable = !pRole.Data.IsSignIn;
            m_BtnSignIn.GetComponent<BoxCollider>().enabled = enable;
            m_BtnSignIn.GetComponent<UIButtonScale>().enabled = enable;
            if (enable)
            {
                m_NotSignFlag.gameObject.SetActive(true);
                m_NotSignText.gameObject.SetActive(true);
                m_IsSignedFlag.gameObject.SetActive(false);
                m_IsSignedText.gameObject.SetActive(false);
            }
            else
            {
                m_NotSignFlag.gameObject.SetActive(false);
                m_NotSignText.gameObject.SetActive(false);
                m_IsSignedFlag.gameObject.SetActive(true);
                m_IsSignedText.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The log window and log list share visibility, and the member list cannot be dragged while
    /// the log is showing.
    /// </summary>
    void _SetLogWndVisible(bool visible)
    {
        m_WndGuildLog.gameObject.SetActive(visible);
        m_LogList.gameObject.SetActive(visible);

        m_MemberList.EnableDrag(!visible);
    }
    void OnClearListItemActive()
    {
        // Same member-list call that OnEnable makes.
        m_MemberList.SetActive(-1);
    }
}
