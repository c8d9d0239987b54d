/*
 * Runs the member-list side of a guild page. It opens and closes the invite, join-request, quit
 * and dissolve sub windows, and it pops a context menu next to a selected guild member. One sub
 * window at a time is tracked in m_WndCurrentActive; opening one dims the bottom windows and locks
 * dragging on the list in m_WndBottomArray[1], and the close handlers restore alpha to 1 and
 * re-enable drag. Selecting a member stores its data in m_Data and picks a menu from the edit
 * state and the duties; menu actions then read m_Data and clear list highlights with
 * SendMessageUpwards. Update polls the guild manager's join-request flag to refill the request
 * list, and ticks a dissolve countdown once per second.
 */
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;

using UnityEngine;

public class uiMyGuildSubWndMgr : MonoBehaviour
{
    public Transform m_WndInvite = null;
    public Transform m_WndJoinRequest = null;
    public Transform m_WndQuit = null;
    public Transform m_WndDissolve = null;
    /// <summary>
    /// Bottom windows that are dimmed while a sub window is open. Element 1 must carry a
    /// DMListView, because the open and close handlers toggle its dragging.
    /// </summary>
    public GameObject[] m_WndBottomArray = null;

    public DMListView m_JoinRequestList = null;

    //menu
    public GameObject m_MenuOrignal = null;
    public GameObject m_MenuOrignalNoConcern = null;
    public GameObject m_MenuEditOnMember = null;
    public GameObject m_MenuEditOnVice = null;

    /// <summary>
    /// Selects which sub window _SubWndActiveChangedHandler sets up. Count has no case there.
    /// </summary>
    private enum enumSubWndFlag : byte
    {
        Invite = 1,
        JoinRequest = 2,
        Quit = 3,
        Dissolve = 4,
        Count,
    };

    /// <summary>
    /// Factors that map screen pixels to a 960 by 640 UI space, so a menu lands under the pointer
    /// at any resolution. They are computed once in Awake, so a later resolution change is not
    /// picked up.
    /// </summary>
    private float m_fScaleX = 0.0f;
    private float m_fScaleY = 0.0f;

    //data
    private CMemberData m_Data = null;
    /// <summary>
    /// Menu currently shown for the member in m_Data, or null when no menu is open. LateUpdate and
    /// each menu action close it through _OnCloseSubMenuProc.
    /// </summary>
    private GameObject m_CurrentSubMemu = null;

    //Invite
    private Transform m_WndCurrentActive = null;

    public GameObject m_invLabelInvite = null;
    public GameObject m_invLabelRequest = null;
    public UISprite m_invInviteActive = null;
    public UISprite m_invInviteDisactive = null;
    public UISprite m_invRequestActive = null;
    public UISprite m_invRequestDisactive = null;
    public UILabel m_invTxtInviteKey = null;
    public UILabel m_invTxtKeyInvalid = null;
    public UILabel m_invTxtAppendMsg = null;

    //Dissolve
    public Transform m_disWndRequest = null;
    public Transform m_disWndWaiting = null;
    public UILabel m_disTxtDoFirst = null;
    public UILabel m_disTxtDoSecond = null;
    public UILabel m_disTxtDoThird = null;
    public UILabel m_disTxtUnDoFirst = null;
    public UILabel m_disTxtUnDoSecond = null;
    public UILabel m_disTxtUnDoThird = null;
    /// <summary>
    /// Remaining time until the guild is dissolved. TimeSpan.Zero means no countdown, and Update
    /// only ticks while the value is nonzero.
    /// </summary>
    private System.TimeSpan m_ReduceTimeToFinalDissolve = System.TimeSpan.Zero;
    /// <summary>
    /// One second, taken off the countdown each time m_LocalTimer reaches a second.
    /// </summary>
    System.TimeSpan m_UpdateRate = new System.TimeSpan(0, 0, 1);
    float m_LocalTimer = 0.0f;
    /// <summary>
    /// Last day, hour and minute values written to the label, so _RefreshGuildDissovleTime
    /// reformats the text only when the shown number changes. The dissolve branch resets them to 0
    /// so the first refresh always writes.
    /// </summary>
    int m_PreDays = 0;
    int m_PreHours = 0;
    int m_PreMinutes = 0;

    private void Awake()
    {
        // Example: on a 1920 by 1280 screen both factors are 0.5, so a pointer at x 1920 becomes
        // 960 before OnSelectedChangedProc shifts it by 480.
        m_fScaleX = ((float)960 / Screen.width);
        m_fScaleY = ((float)640 / Screen.height);

        m_ReduceTimeToFinalDissolve = System.TimeSpan.Zero;
        m_disTxtDoFirst.text = CTextHelp.GetInstance().GetText("Guild_DeleteNotice");
    }

    private void Start()
    {
        // The invite, quit and dissolve windows and the invite error label start hidden, so
        // nothing shows until a handler opens it.
        m_WndInvite.gameObject.SetActive(false);
        m_WndQuit.gameObject.SetActive(false);
        m_WndDissolve.gameObject.SetActive(false);
        m_invTxtKeyInvalid.gameObject.SetActive(false);
    }

    void Update()
    {
        // Countdown tick. deltaTime is summed, and once it reaches a second the timer restarts
        // from zero, one second comes off the remaining time, and the label is refreshed.
        if (System.TimeSpan.Zero != m_ReduceTimeToFinalDissolve)
        {
            m_LocalTimer += Time.deltaTime;
            if (m_LocalTimer >= 1.0f)
            {
                m_LocalTimer = 0.0f;

                m_ReduceTimeToFinalDissolve -= m_UpdateRate;

                _RefreshGuildDissovleTime();
            }
        }

        // The guild is fetched only when the request flag is set. With no guild the frame ends and
        // the flag stays set, so the refill is tried again on later frames.
        CGuild guild = null;
        //change channel.
        if (CGuildManager.GetInstance().IsSelfJoinInRequestChanged)
        {
            guild = CGuildManager.GetInstance().GetSelfGuild();
            if (null == guild)
            {
                return;
            }
        }

        // The flag is cleared only while the request list is visible, so changes made while it is
        // hidden are applied when it next opens. Example: three requests resize the list to three
        // cells and each cell gets its request's data; a null request leaves its cell unchanged.
        if (CGuildManager.GetInstance().IsSelfJoinInRequestChanged && m_JoinRequestList.gameObject.activeSelf)
        {
            CGuildManager.GetInstance().IsSelfJoinInRequestChanged = false;
            int nCnt = guild.GetJoinInRequestCount();
            m_JoinRequestList.SetCount(nCnt);

            for (int i = 0; i < nCnt; ++i)
            {
                CJoinInRequest request = guild.GetJoinInRequestByIndex(i);
                if (null == request)
                {
                    continue;
                }
                uiJoinRequstListCell work = m_JoinRequestList.GetChild(i).GetComponent<uiJoinRequstListCell>();
                if (null != work)
                {
                    work.SetData(request.Data);
                }
            }
        }
    }

    private void LateUpdate()
    {
        // When a menu reference exists but its object is inactive in the hierarchy, the pointer
        // check is skipped this frame.
        if (null != m_CurrentSubMemu && (!m_CurrentSubMemu.gameObject.activeInHierarchy))
        {
            return;
        }

        Vector2 vMouPos = Vector2.zero;
        // A pointer or touch position (any result other than -1) with no UI object hovered counts
        // as a click outside. List highlights are cleared and the menu closes.
        if (-1 != CInputHelp.GetMousePosition(true, ref vMouPos))
        {
            if (null == UICamera.hoveredObject)
            {
                gameObject.SendMessageUpwards("OnClearListItemActive", SendMessageOptions.DontRequireReceiver);
                _OnCloseSubMenuProc();
            }
        }
    }

    private void OnEnable()
    {
        // Each time the page is enabled, the request list and the four member menus start hidden.
        m_JoinRequestList.gameObject.SetActive(false);
        _SetVisible(m_MenuOrignal, false);
        _SetVisible(m_MenuOrignalNoConcern, false);
        _SetVisible(m_MenuEditOnMember, false);
        _SetVisible(m_MenuEditOnVice, false);
    }

    private void OnDisable()
    {
        m_JoinRequestList.gameObject.SetActive(false);
        // Hides whichever sub window was last opened and lets the member list drag again.
        if (null != m_WndCurrentActive)
        {
            m_WndCurrentActive.gameObject.SetActive(false);
            m_WndBottomArray[1].gameObject.GetComponent<DMListView>().EnableDrag(true);
        }
    }

    private void OnChangeLogoProc()
    {

    }

    private void OnInviteProc()
    {
        _SubWndActiveChangedHandler(enumSubWndFlag.Invite);
    }

    private void OnJoinRequestProc()
    {
        _SubWndActiveChangedHandler(enumSubWndFlag.JoinRequest);

        //Delete Signs.
        CDataArray dataArr = new CDataArray();
        if (null != dataArr)
        {
            // Removes signs through CSignsManager once the request window has been opened.
            dataArr.Push(6);
            CSignsManager.GetInstance().DeleteSigns(dataArr);
        }
    }

    private void OnDissolveProc()
    {
        _SubWndActiveChangedHandler(enumSubWndFlag.Dissolve);
    }

    private void OnQuitProc()
    {
        // A guild with one member or fewer is not left but dissolved: accepting the prompt opens
        // the dissolve window through SureQuitOnlyOneMember.
        int nTotalCnt = CGuildManager.GetInstance().GetSelfGuild().GetMemberCount();
        if(nTotalCnt <= 1)
        {
            string strDesc = CTextHelp.GetInstance().GetText("guild_quit_only_one_member");
            CMsgBoxControl.GetInstance().PushUseTextHelp(enumMsgBoxType.enumMsgBox_AcceptCancel, strDesc, SureQuitOnlyOneMember, null);  
            return;
        }

        // A president gets a hint to transfer ownership first, and the quit window does not open.
        enumGuildIndentity whoAmI = (enumGuildIndentity)(CGuildManager.GetInstance().GetSelfInfo().Data.Duty);
        if (enumGuildIndentity.enumGuildIndentity_President == whoAmI)
        {
            string strDesc = CTextHelp.GetInstance().GetText("guild_quit_transfer_owner_first");
            CMsgBoxControl.GetInstance().PushUseTextHelp(enumMsgBoxType.enumMsgBox_Confirm, strDesc, null, null);
            return;
        }
        _SubWndActiveChangedHandler(enumSubWndFlag.Quit);
    }

    /// <summary>
    /// Message box callback. userData is not read, and only an accepted box opens the dissolve
    /// window.
    /// </summary>
    void SureQuitOnlyOneMember(bool result, CDataArray userData)
    {
        if (result)
        {
            OnDissolveProc();
        }
    }

    /// <summary>
    /// Hides the previous sub window and sets up the requested one as current. It then dims the
    /// bottom windows to 0.1 with fonts at 0.01 and locks list drag before showing the new window.
    /// </summary>
    private void _SubWndActiveChangedHandler(enumSubWndFlag newWndFlag)
    {
        if (null != m_WndCurrentActive)
        {
            m_WndCurrentActive.gameObject.SetActive(false);
        }

        switch (newWndFlag)
        {
            case enumSubWndFlag.Invite:
                {
                    m_WndCurrentActive = m_WndInvite;
                    // The invite and request labels act as two tabs, and the active and inactive
                    // sprites mark the selected one. Opening the invite tab clears the key, the
                    // message and the error label.
                    m_invLabelInvite.gameObject.SetActive(true);
                    m_invLabelRequest.gameObject.SetActive(true);
                    m_JoinRequestList.gameObject.SetActive(false);

                    m_invInviteActive.gameObject.SetActive(true);
                    m_invInviteDisactive.gameObject.SetActive(false);
                    m_invRequestActive.gameObject.SetActive(false);
                    m_invRequestDisactive.gameObject.SetActive(true);

                    //Refresh.
                    m_invTxtInviteKey.text = string.Empty;
                    m_invTxtAppendMsg.text = string.Empty;
                    m_invTxtKeyInvalid.text = string.Empty;
                    m_invTxtKeyInvalid.gameObject.SetActive(false);
                }                

                break;
            case enumSubWndFlag.JoinRequest:
                {
                    m_WndCurrentActive = m_WndJoinRequest;
                    m_invLabelInvite.gameObject.SetActive(true);
                    m_invLabelRequest.gameObject.SetActive(true);
                    m_JoinRequestList.gameObject.SetActive(true);

                    m_invInviteActive.gameObject.SetActive(false);
                    m_invInviteDisactive.gameObject.SetActive(true);
                    m_invRequestActive.gameObject.SetActive(true);
                    m_invRequestDisactive.gameObject.SetActive(false);

                    // Asks the guild manager for the request list. Update fills m_JoinRequestList
                    // once IsSelfJoinInRequestChanged is set.
                    CGuildManager.GetInstance().OpenRequestJoinInList();
                }
                break;
            case enumSubWndFlag.Quit:
                {
                    m_WndCurrentActive = m_WndQuit;
                }
                break;
            case enumSubWndFlag.Dissolve:
                {
                    CGuild selfGuild = CGuildManager.GetInstance().GetSelfGuild();
                    // Without a guild or its data the handler returns before dimming, locking or
                    // showing anything, so the previous sub window simply stays hidden.
                    if(null == selfGuild || null == selfGuild.Data)
                    {
                        return;
                    }

                    //Refresh time.
                    if(string.IsNullOrEmpty(selfGuild.Data.DissolveTime))
                    {
                        m_ReduceTimeToFinalDissolve = System.TimeSpan.Zero;
                        m_disWndRequest.gameObject.SetActive(true);
                        m_disWndWaiting.gameObject.SetActive(false);
                    }
                    else
                    {
                        // Remaining server-side time is DissolveTime minus CurServerTime, taken
                        // when the guild data arrived. The client time passed since CurClientTime
                        // is subtracted, and the result is clamped at zero. Example: a dissolve
                        // due 2 days after the server time, with 3 hours passed locally, leaves 1
                        // day 21 hours, shown with the day tip and 1.
                        System.TimeSpan requestTime = System.Convert.ToDateTime(selfGuild.Data.DissolveTime) - 
                                                      System.Convert.ToDateTime(selfGuild.Data.CurServerTime);
                        System.TimeSpan localTimeEscape = System.DateTime.Now - selfGuild.Data.CurClientTime;
                        if(requestTime.CompareTo(localTimeEscape) < 0)
                        {
                            m_ReduceTimeToFinalDissolve = new System.TimeSpan(0, 0, 0);
                        }
                        else
                        {
                            m_ReduceTimeToFinalDissolve = requestTime - localTimeEscape;
                        }

                        // Resetting the timer and the cached values makes
                        // _RefreshGuildDissovleTime write the label now, before the waiting view
                        // is shown.
                        m_LocalTimer = 0.0f;
                        m_PreDays = 0;
                        m_PreHours = 0;
                        m_PreMinutes = 0;
                        _RefreshGuildDissovleTime();
                        m_disWndRequest.gameObject.SetActive(false);
                        m_disWndWaiting.gameObject.SetActive(true);
                    }
                    

                    //Go on.
                    m_WndCurrentActive = m_WndDissolve;
                }
                break;
            default:
                m_WndCurrentActive = null;
                break;
        }

        AdjustWndAlphaVal(0.1f, 0.01f);
        m_WndBottomArray[1].gameObject.GetComponent<DMListView>().EnableDrag(false);

        m_WndCurrentActive.gameObject.SetActive(true);
    }

    /// <summary>
    /// Generic close for the current sub window. It does nothing when no sub window has been opened
    /// yet.
    /// </summary>
    private void OnCloseSubWndProc()
    {
        if(null == m_WndCurrentActive)
        {
            return;
        }

        m_WndCurrentActive.gameObject.SetActive(false);
        m_WndBottomArray[1].gameObject.GetComponent<DMListView>().EnableDrag(true);
        AdjustWndAlphaVal(1.0f, 1.0f);
    }

    /// <summary>
    /// pos carries the pointer's screen position in x and y and the member index in z. A z of -1
    /// means no member was hit.
    /// </summary>
    private void OnSelectedChangedProc(Vector3 pos)
    {
        if ((int)pos.z == -1)
        {
            return;
        }

        CGuild guild = CGuildManager.GetInstance().GetSelfGuild();
        if(null == guild)
        {
            return;
        }
        m_Data = null;
        int nIndex = System.Convert.ToInt32(pos.z);
        CGuildRole work = guild.GetGuildMemberByIndex(nIndex);
        m_Data = null == work ? null : work.Data;
        
        // No menu opens when the index has no member or the member is the player. The open menu is
        // then closed and the selection cleared.
        if (null == m_Data || m_Data.UserID == IHelp.GetMainRole().GetUserId())
        {
            _OnCloseSubMenuProc();
            m_Data = null;
            m_CurrentSubMemu = null;
            return;
        }

        if (null != m_CurrentSubMemu)
        {
            m_CurrentSubMemu.gameObject.SetActive(false);
            m_CurrentSubMemu = null;
        }

        _SelectSubMemu();

        //Reset child 
        if (null != m_CurrentSubMemu)
        {
            Vector3 newPos = m_CurrentSubMemu.transform.localPosition;
            // Maps the scaled position into a space centred on 0: x from 0 to 960 becomes -480 to
            // 480, and y from 0 to 640 becomes 320 to -320, so pos.y grows downwards.
            newPos.x = pos.x * m_fScaleX - 480.0f;
            newPos.y = 320.0f - pos.y * m_fScaleY;
            m_CurrentSubMemu.transform.localPosition = newPos;
            _SetVisible(m_CurrentSubMemu, true);
        }
    }

    private void OnSwitchState(bool isFirstTime)
    {
        if (null == m_Data || null == m_CurrentSubMemu)
        {
            return;
        }

        CGuildRole whoAmI = CGuildManager.GetInstance().GetSelfInfo();
        // Closes the menu when isFirstTime is set, or when the member's duty value is not greater
        // than the player's. Otherwise it picks the menu again and shows it at the same spot.
        if (isFirstTime || (null != whoAmI && m_Data.Duty <= whoAmI.Data.Duty))
        {
            _OnCloseSubMenuProc();
            return;
        }

        Vector3 vPos = m_CurrentSubMemu.transform.localPosition;
        _SetVisible(m_CurrentSubMemu, false);
        _SelectSubMemu();
        m_CurrentSubMemu.transform.localPosition = vPos;
        _SetVisible(m_CurrentSubMemu, true);
    }

    /// <summary>
    /// Menu actions share a pattern: close the menu first, stop if no member is selected, act on
    /// m_Data, then clear list highlights upwards.
    /// </summary>
    private void OnMLCardProc()
    {
        _OnCloseSubMenuProc();
        if (null == m_Data)
        {
            return;
        }

        // Records the guild page as the one to open, then asks the UI camera object to show the
        // member's card. DontRequireReceiver means a missing handler raises no error.
        CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_Guild);
        Camera uiCam = CRoot.GetInstance().GetCamera().GetUICamera();
        if (null != uiCam)
        {
            uiCam.gameObject.SendMessage("OnShowOtherCard", m_Data.UserID, SendMessageOptions.DontRequireReceiver);
        }

        gameObject.SendMessageUpwards("OnClearListItemActive", SendMessageOptions.DontRequireReceiver);
    }

    private void OnMLChatProc()
    {
        _OnCloseSubMenuProc();
        if (null == m_Data)
        {
            return;
        }

        CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_Guild);
        Camera uiCam = CRoot.GetInstance().GetCamera().GetUICamera();
        if(null != uiCam)
        {
            uiCam.gameObject.SendMessage("OnOpenPrivateChatPage", m_Data.UserID, SendMessageOptions.DontRequireReceiver);
        } 
        
        gameObject.SendMessageUpwards("OnClearListItemActive", SendMessageOptions.DontRequireReceiver);
    }

    private void OnMLConcernProc()
    {
        _OnCloseSubMenuProc();
        if(null == m_Data)
        {
            return;
        }

        CDataArray userData = new CDataArray();
        userData.Push(1000);
        userData.Push(m_Data.UserID);
        userData.Flush();
        gameObject.SendMessageUpwards("OnClearListItemActive", SendMessageOptions.DontRequireReceiver);
    }

    private void OnMLPresentProc()
    {
        _OnCloseSubMenuProc();
        if (null == m_Data)
        {
            return;
        }

        // The gift target is set by name and ID before the gift UI is built.
        CGiftManager.GetInstance().SetTarget(m_Data.Name, m_Data.UserID);
        CGiftManager.GetInstance().InitUI();

        gameObject.SendMessageUpwards("OnClearListItemActive", SendMessageOptions.DontRequireReceiver);
    }

    private void OnMLPromotionProc()
    {
        _OnCloseSubMenuProc();
        if (null == m_Data)
        {
            return;
        }
        // Promotion, demotion, transfer and expel wait for a confirm box. The callback reads
        // m_Data when it fires, so it acts on whichever member is selected at that moment.
        CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_ConfirmCancel, "guild_promotion_confirm_tip", _OnPromotionConfirmProc);
    }

    private void _OnPromotionConfirmProc(bool result, CDataArray userData)
    {
        if(result)
        {
            CGuildManager.GetInstance().DistributeGuildRight(m_Data.UserID, 1);
        }        

        // Highlights are cleared whether the box was accepted or cancelled.
        gameObject.SendMessageUpwards("OnClearListItemActive", SendMessageOptions.DontRequireReceiver);
    }

    private void OnMLDemotionProc()
    {
        _OnCloseSubMenuProc();
        if (null == m_Data)
        {
            return;
        }
        CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_ConfirmCancel, "guild_demotion_confirm_tip", _OnDemotionConfirmProc);
    }

    private void _OnDemotionConfirmProc(bool result, CDataArray userData)
    {
        if (result)
        {
            CGuildManager.GetInstance().DistributeGuildRight(m_Data.UserID, 2);
        }        

        gameObject.SendMessageUpwards("OnClearListItemActive", SendMessageOptions.DontRequireReceiver);
    }

    private void OnMLTransferProc()
    {
        _OnCloseSubMenuProc();
        if (null == m_Data)
        {
            return;
        }
        CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_ConfirmCancel, "guild_transfer_confirm_tip", _OnTransferConfirmProc);
    }

    private void _OnTransferConfirmProc(bool result, CDataArray userData)
    {
        if(result)
        {
            CGuildManager.GetInstance().TransferGuildOwner(m_Data.UserID);
        }        

        gameObject.SendMessageUpwards("OnClearListItemActive", SendMessageOptions.DontRequireReceiver);
    }

    private void OnMLExpelProc()
    {
        _OnCloseSubMenuProc();
        if (null == m_Data)
        {
            return;
        }
        CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_ConfirmCancel, "guild_expel_confirm_tip", _OnExpelConfirmProc);
    }

    private void _OnExpelConfirmProc(bool result, CDataArray userData)
    {
        if(result)
        {
            CGuildManager.GetInstance().ExpelGuildMember(m_Data.UserID);
        }        

        gameObject.SendMessageUpwards("OnClearListItemActive", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Chooses m_CurrentSubMemu from the player's duty, the member's duty and the edit state. It
    /// only chooses; showing and placing the menu is left to callers.
    /// </summary>
    private void _SelectSubMemu()
    {
        if (null == m_Data)
        {
            m_CurrentSubMemu = null;
            return;
        }

        CGuildRole whoAmI = CGuildManager.GetInstance().GetSelfInfo();
        if (null == whoAmI)
        {
            m_CurrentSubMemu = null;
            return;
        }
        enumGuildIndentity whoAmIDuty = (enumGuildIndentity)(whoAmI.Data.Duty);
        enumGuildIndentity otherDuty = (enumGuildIndentity)(m_Data.Duty);
        if (CGuildManager.GetInstance().IsInEditState())
        {//in edit state
            // In edit state, a member whose duty value is not greater than the player's gets no
            // menu and a no-right hint. A vice president gets the vice menu, and any other member
            // gets the member menu.
            if (otherDuty <= whoAmIDuty)
            {//no right.
                m_CurrentSubMemu = null;
                string strTips = CTextHelp.GetInstance().GetText("guild_manage_no_right");
                CMsgManager.GetInstance().PushHint(strTips, false);
            }
            else if (enumGuildIndentity.enumGuildIndentity_VicePresident == otherDuty)
            {//on vice
                m_CurrentSubMemu = m_MenuEditOnVice;

            }
            else
            {//on others(member.senior.)
                m_CurrentSubMemu = m_MenuEditOnMember;
            }
        }
        else
        {//orignal state
            // Outside edit state the menu depends only on whether the member's IsConcern is set.
            if (m_Data.IsConcern)
            {
                m_CurrentSubMemu = m_MenuOrignalNoConcern;
            }
            else
            {
                m_CurrentSubMemu = m_MenuOrignal;
            }
        }
    }

    private void _OnCloseSubMenuProc()
    {
        // _SetVisible ignores null, so this works when no menu is open.
        _SetVisible(m_CurrentSubMemu, false);
        m_CurrentSubMemu = null;
    }

    /// <summary>
    /// Passes destVal and fontVal through to CMiscHelp.SetAlphaValueOfAllChild for the bottom
    /// windows and for a shared top panel. With an empty array it returns before touching the
    /// panel.
    /// </summary>
    public void AdjustWndAlphaVal(float destVal, float fontVal)
    {
        int nBottomCnt = m_WndBottomArray.Length;
        if (nBottomCnt <= 0)
        {
            return;
        }

        CMiscHelp.SetAlphaValueOfAllChild(m_WndBottomArray, destVal, fontVal);
        Camera cam = IHelp.GetUICamera();
        // The shared panel is looked up by path under the UI camera. If the camera or the path is
        // missing, only the bottom windows change.
        Transform trans = (null != cam) ? cam.transform.FindChild("Panel/TopWnd_GroupShared0") : null;
        if (null != trans)
        {
            CMiscHelp.SetAlphaValueOfAllChild(trans.gameObject, destVal, fontVal);
        }
    }

    private void _SetVisible(GameObject destObj, bool bShow)
    {
        if (null == destObj)
        {
            return;
        }
        destObj.SetActive(bShow);
    }

    //Invite.
    private void OnSendInviteProc()
    {
        // Sending needs a non-empty key. The error text goes into m_invTxtKeyInvalid, which is
        // made visible.
        if (string.IsNullOrEmpty(m_invTxtInviteKey.text))
        {
            m_invTxtKeyInvalid.gameObject.SetActive(true);
            m_invTxtKeyInvalid.text = CTextHelp.GetInstance().GetText("guild_invite_key_empty");
            return;
        }
        // A message with sensitive words is not sent. Its text is replaced with the filtered
        // version, so the player can send again.
        if (CSensitiveWordManager.GetInstance().IfExistSensitiveWord(m_invTxtAppendMsg.text))
        {
            m_invTxtKeyInvalid.gameObject.SetActive(true);
            m_invTxtKeyInvalid.text = CTextHelp.GetInstance().GetText("guild_invite_appendmsg_has_sensitive_word");
            m_invTxtAppendMsg.text = CSensitiveWordManager.GetInstance().FilterSensitiveWord(m_invTxtAppendMsg.text);
            return;
        }

        // The key text has to parse as a 64-bit integer for Convert.ToInt64.
        CGuildManager.GetInstance().InviteJoinInGuild(System.Convert.ToInt64(m_invTxtInviteKey.text), m_invTxtAppendMsg.text);
    }

    private void OnSubmit()
    {
        // Hides the key error as soon as a key has been entered.
        if (!string.IsNullOrEmpty(m_invTxtInviteKey.text))
        {
            m_invTxtKeyInvalid.gameObject.SetActive(false);
        }
    }

    private void OnCloseInviteWndProc()
    {
        m_WndInvite.gameObject.SetActive(false);
        // Also hides the tab labels, which the invite and request windows share.
        m_invLabelInvite.gameObject.SetActive(false);
        m_invLabelRequest.gameObject.SetActive(false);

        m_WndBottomArray[1].gameObject.GetComponent<DMListView>().EnableDrag(true);
        AdjustWndAlphaVal(1.0f, 1.0f);
    }

    //Join Request.
    private void OnCloseJoinRequestWndProc()
    {
        m_WndJoinRequest.gameObject.SetActive(false);
        m_invLabelInvite.gameObject.SetActive(false);
        m_invLabelRequest.gameObject.SetActive(false);
        m_JoinRequestList.gameObject.SetActive(false);
        m_WndBottomArray[1].gameObject.GetComponent<DMListView>().EnableDrag(true);
        AdjustWndAlphaVal(1.0f, 1.0f);
    }

    //Quit.
    private void OnDoQuitProc()
    {
        //Quit self guild.
        CGuildManager.GetInstance().QuitSelfGuild();

        //Delete self guild channels.
        CChatManager.GetInstance().DeleteChatData(enumChatChannel.enumChatChannel_Guild);

        // Quitting also drops the local guild chat channel, flags the guild ID change on
        // CGuildManager, and closes the quit window through the cancel handler.
        CGuildManager.GetInstance().IsGuildIDChanged = true; //当公会状态改变时
        OnCancelQuitProc();
    }

    private void OnCancelQuitProc()
    {
        m_WndQuit.gameObject.SetActive(false);
        m_WndBottomArray[1].gameObject.GetComponent<DMListView>().EnableDrag(true);
        AdjustWndAlphaVal(1.0f, 1.0f);
    }

    private void OnDoDissolveProc()
    {
        // DissolveSelfGuild gets true here and false in OnUnDoDissolveProc. Both then hide the
        // dissolve window and restore the bottom windows.
        CGuildManager.GetInstance().DissolveSelfGuild(true);
        CGuildManager.GetInstance().IsGuildIDChanged = true; //当公会状态改变时
        OnCancelDoDissolveProc();
    }

    private void OnCancelDoDissolveProc()
    {
        m_WndDissolve.gameObject.SetActive(false);
        m_WndBottomArray[1].gameObject.GetComponent<DMListView>().EnableDrag(true);
        AdjustWndAlphaVal(1.0f, 1.0f);
    }

    private void OnUnDoDissolveProc()
    {
        CGuildManager.GetInstance().DissolveSelfGuild(false);
        OnCloseUnDoDissolveProc();
    }

    private void OnCloseUnDoDissolveProc()
    {
        m_WndDissolve.gameObject.SetActive(false);
        m_WndBottomArray[1].gameObject.GetComponent<DMListView>().EnableDrag(true);
        AdjustWndAlphaVal(1.0f, 1.0f);
    }

    /// <summary>
    /// Shows only the largest nonzero unit of the remaining time. Example: 1 day 5 hours shows the
    /// day tip with 1, 23 hours 59 minutes shows the hour tip with 23, and 40 minutes shows the
    /// minute tip with 40.
    /// </summary>
    private void _RefreshGuildDissovleTime()
    {
        int nDay = m_ReduceTimeToFinalDissolve.Days;
        if (nDay > 0)
        {
            if (m_PreDays != nDay)
            {
                _SetDissoleDesc("guild_dissolve_waiting_tip_d", nDay);
                m_PreDays = nDay;
            }
            return;
        }

        int nHour = m_ReduceTimeToFinalDissolve.Hours;
        if (nHour > 0)
        {
            if (m_PreHours != nHour)
            {
                _SetDissoleDesc("guild_dissolve_waiting_tip_h", nHour);
                m_PreHours = nHour;
            }
            return;
        }

        int nMinute = m_ReduceTimeToFinalDissolve.Minutes;
        if (nMinute > 0)
        {
            if (m_PreMinutes != nMinute)
            {
                _SetDissoleDesc("guild_dissolve_waiting_tip_m", nMinute);
                m_PreMinutes = nMinute;
            }
            return;
        }

        int nSecond = m_ReduceTimeToFinalDissolve.Seconds;
        if (nSecond >= 0)
        {
            // Under a minute, the minute tip is shown with 1. Once Seconds reaches 0 the countdown
            // is set to zero, which stops the ticking in Update.
            _SetDissoleDesc("guild_dissolve_waiting_tip_m", 1);
            if (nSecond <= 0)
            {
                m_ReduceTimeToFinalDissolve = System.TimeSpan.Zero;
            }
        }
    }

    private void _SetDissoleDesc(string descID, int data)
    {
        // The tip's text is formatted with data as its first argument. An empty text from
        // CTextHelp clears the label instead.
        string strWork = CTextHelp.GetInstance().GetText(descID, string.Empty);
        if (!string.IsNullOrEmpty(strWork))
        {
            m_disTxtUnDoFirst.text = string.Format(strWork, data);
        }
        else
        {
            m_disTxtUnDoFirst.text = string.Empty;
        }
    }
}
