/*
 * Drives the chat page UI as a Unity component. Each frame, Update compares the channel, contact
 * tab, private target and world channel held by the CChatManager singleton against copies kept in
 * the m_last* fields. On any change it clears the chat view, and _UpdateChatContent then redraws
 * it one message per frame. Button, input and voice callbacks either change state on CChatManager
 * or hand text, recordings and images to the SDK singleton or to CDataArray packets, and a later
 * Update shows the result. Static fields (the send cooldown timer, the input mode, the channel
 * slot table and the contact buffer) are shared by every instance. OnPageShow prepares each visit:
 * it picks a usable channel and contact tab, hides the avatar and primes the trackers so the
 * contact list and online states refresh right away.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Plugin;

/// <summary>
/// Keeps no chat data of its own: messages, contacts and the active channel live in CChatManager
/// and the friend, guild and recent-contact managers, and this class only mirrors them into NGUI
/// widgets.
/// </summary>
public class uiChatManager : MonoBehaviour
{
    // local static properties
    private static string s_RoomSceneName = "waitingRoom";
    private static string s_MarryRoomSceneName = "marriage";

    /// <summary>
    /// Seconds since the last text send that passed the cooldown; Update adds Time.deltaTime and
    /// OnClkSend resets it to 0, so it is shared by every instance of the page.
    /// </summary>
    private static float s_TimeFromLastSend = 0.0f;
    /// <summary>
    /// Grows every frame; once it reaches Common.CHAT_REFRESH_ONLINESTATE it is set back to 0 and
    /// CRecentInteractiveObj.RefreshOnlineState runs.
    /// </summary>
    private static float s_TimerForRefreshOnlineState = 0.0f;

    /// <summary>
    /// Reused buffer for the rows of the contact list view; created on first use and cleared at the
    /// start of every rebuild, so it only ever holds the current tab's contacts.
    /// </summary>
    private static List<ChatContactInfo> s_ContactInfoList = null;
    /// <summary>
    /// Lowercased before the switch in _SortFunctorCLD, so this value selects the "onlinestate"
    /// ordering.
    /// </summary>
    private static string s_ContactSortKeyName = "OnlineState";

    private enum enumInputType
    {
        enumInputType_Voice = 0,
        enumInputType_Text = 1,
        enumInputType_Count = 2,
    };
    /// <summary>
    /// Static, so a new page instance starts in whatever mode the previous one left;
    /// _ChangeInputType is the only writer.
    /// </summary>
    private static enumInputType s_CurrentInputType = enumInputType.enumInputType_Text;

    /// <summary>
    /// Four visible slots of the channel pop-up, filled in display order by OnClkChooseChannel and
    /// read back by OnClkChangeChannel from the button name; a slot holding enumChatChannel_Count
    /// is ignored on click.
    /// </summary>
    private static enumChatChannel[] SelectionChannel = new enumChatChannel[] { enumChatChannel.enumChatChannel_Count,
                                                                                 enumChatChannel.enumChatChannel_Count,
                                                                                 enumChatChannel.enumChatChannel_Count,
                                                                                 enumChatChannel.enumChatChannel_Count };

    /// <summary>
    /// Minimum seconds between two accepted text sends; for example, a send 0.4 s after the
    /// previous one is refused with a hint and does not reset the timer.
    /// </summary>
    private const float c_ChatCDTime = 1.0f;
    private const float c_SlideDistanceForCancelVoiceInput = 150.0f; // 150 screen pixel for cancel voice input
    private const int c_MaxEmotionColumn = 9;                       // stiff code of emoticon
    private const int c_MaxEmotionRow = 3;                          // stiff code of emoticon
    private const int c_MaxUpdateCountPerFrame = 1;                 // control the frame rate for chat drawing
    /// <summary>
    /// Limits emoticon insertion in the public and world channels only; see ClickEmotionIcon.
    /// </summary>
    private const int c_MaxCharCountOfOneMessage = 35;

    public Transform m_SubWndMain;
    public Transform m_SubWndContact;
    public Transform m_SubWndChatArea;

    /// <summary>
    /// Channel pop-up variants: index 0 is used when the player has no guild and is outside the
    /// waiting room, index 1 when only one of those holds, index 2 otherwise.
    /// </summary>
    public GameObject[] m_ListChannel;
    public UISprite m_SelectedPic;
    /// <summary>
    /// Both sprite tables are indexed by (int)channel, so their order has to follow the channel
    /// enum values 0 to 4.
    /// </summary>
    private readonly string[] SelectionPictureName = new string[] { "tyfonButton", "RoomButton", "GuildButton", "PrivateChatButton", "worldbutton" };
    private readonly string[] SelectedPictureName = new string[] { "tyfonButton2", "RoomButton2", "GuildButton2", "PrivateChatButton2", "worldbutton2" };

    /// <summary>
    /// Index 0 is shown in text mode and index 1 in voice mode.
    /// </summary>
    public UISprite[] m_InputType;
    /// <summary>
    /// Index 0 is the voice-mode background, which OnVoiceStartProc hides while recording; index 1
    /// is the text-mode background.
    /// </summary>
    public GameObject[] m_InputBG;
    public GameObject m_StartVoiceInput;
    public GameObject m_VoiceInputTips;
    public GameObject[] m_InputContent;
    public UILabel[] m_InputLabel;
    public UILabel m_PrivateName;
    public GameObject m_BtnEmoticon;

    public GameObject m_ListEmoticon;
    public Transform[] m_PageActiveFlag;
    public GameObject[] m_emotionPages;

    /// <summary>
    /// Index 0 is shown while the input has text, index 1 while it is empty; OnTextInputChanged
    /// switches between them.
    /// </summary>
    public UISprite[] m_SendOrPic;

    public DMListView m_ContactList;
    /// <summary>
    /// Both state arrays are indexed by (int)enumChatContactLabel in _ContactLabelSelectedChanged.
    /// </summary>
    public GameObject[] m_ActiveState;
    public GameObject[] m_DisactiveState;
    public UISprite m_UnreadMessageSign;
    public GameObject m_BtnGuildLabel;

    public DMListView m_ChatContent;
    public UITexture m_ChatImageContainer;
    /// <summary>
    /// Captured in Start and restored before a loaded image is fitted, because the waiting spinner
    /// overwrites localScale with its own pixel size.
    /// </summary>
    private Vector3 m_chat_image_container_scale;

    public uiChannelSelection m_ChannelSelection;

    public GameObject m_btnVioce;
    public GameObject m_btnChannel;
    public UILabel m_ChannelName;
    public GameObject m_ChannelSwitch;
    public UILabel m_ChannelInput;

    public UILabel m_ChannelNumber;

    /// <summary>
    /// Last values seen from CChatManager; the _Count sentinels set in Awake make the first Update
    /// treat the current channel and tab as a change.
    /// </summary>
    private enumChatChannel m_lastActiveChannel;
    private enumChatContactLabel m_lastActiveContactLabel;

    /// <summary>
    /// -1 in Awake, so any real target ID counts as a change on the first Update.
    /// </summary>
    private long m_lastPrivateTargetID;
    /// <summary>
    /// The pop-up window chosen by the latest OnClkChooseChannel; null until the first open, which
    /// _SetSelectionSprite treats as "do nothing".
    /// </summary>
    private GameObject m_CurChannelListWnd;
    // local instance properties

    private float m_VPosVoiceInputStart;//开始Voice录制时鼠标的y坐标
    /// <summary>
    /// True between OnVoiceStartProc and OnVoiceStopProc; while set, Update tracks the pointer's
    /// vertical slide to switch between the start and cancel tips.
    /// </summary>
    private bool m_IsVoiceInputNow;

    /// <summary>
    /// Avatar visibility read in OnPageShow and written back in OnPageHide.
    /// </summary>
    private bool m_oldShowAvatar;

    /// <summary>
    /// Set on every channel change and cleared after the first complete draw, which triggers one
    /// final scroll to the bottom.
    /// </summary>
    private bool m_uiFirstRefreshEnd;
    /// <summary>
    /// True once every message in the group has been processed; it stops the one-per-frame
    /// incremental draw until something changes.
    /// </summary>
    private bool m_uiRefreshEnd;
    /// <summary>
    /// Ref index of the chat group the view was built from; -1 means no group, and
    /// _UpdateChatContent then returns at once. A mismatch with the group's current ref index
    /// triggers a full rebind.
    /// </summary>
    private int m_uiChatRefVersion;
    /// <summary>
    /// Index of the next message in the chat group to process, and thereby the count of messages
    /// already handled.
    /// </summary>
    private int m_uiChatLabor;

    /// <summary>
    /// Set by OnReleasePage and consumed exactly once by the next Update, which decides whether the
    /// swipe turns an emoticon page.
    /// </summary>
    private bool m_isSlideOK;

    private bool m_isEmotionWindowOpen = false;
    private int m_currentEmotionPage = 0;

    /// <summary>
    /// Pointer positions at press and release of the emoticon page; zeroed after each swipe is
    /// evaluated.
    /// </summary>
    private Vector3 m_beginPosition = Vector3.zero;
    private Vector3 m_endPosition = Vector3.zero;

    //Active Input
    private UILabel m_ActiveInputContent;

    //var
    private string m_lastWorldChannel = string.Empty;

    // Use this for initialization
    void Awake()
    {
        // Sentinels here make the first Update see a channel, tab, target and world-channel
        // change, so the first draw needs no extra call.
        m_lastActiveChannel = enumChatChannel.enumChatChannel_Count;
        m_lastActiveContactLabel = enumChatContactLabel.enumChatContactLabel_Count;
        m_lastPrivateTargetID = -1;
        m_lastWorldChannel = string.Empty;
        m_CurChannelListWnd = null;

        m_VPosVoiceInputStart = 0.0f;
        m_IsVoiceInputNow = false;

        m_uiRefreshEnd = false;

        m_isEmotionWindowOpen = false;
        m_currentEmotionPage = 0;
        m_beginPosition = Vector3.zero;
        m_endPosition = Vector3.zero;
        m_isSlideOK = false;
        // Placeholder until Start reads the container's real scale.
        m_chat_image_container_scale = new Vector3(1f, 1f, 1f);
    }

    void Start()
    {
        // Blocks _UpdateChatContent until the change handling in Update stores the active group's
        // real ref index.
        m_uiChatRefVersion = -1;

        m_SubWndMain.gameObject.SetActive(true);
        m_SubWndContact.gameObject.SetActive(true);
        m_SubWndChatArea.gameObject.SetActive(true);

        m_ContactList.gameObject.SetActive(true);
        m_ChatContent.gameObject.SetActive(true);

        m_UnreadMessageSign.gameObject.SetActive(false);

        m_StartVoiceInput.gameObject.SetActive(false);
        // Passes the same Count value that OnVoiceStopProc sets when a recording ends.
        m_VoiceInputTips.GetComponent<uiVoiceInputTips>().SetVoiceInputTip(enumVoiceInputTip.enumVoiceInputTip_Count);

        m_ChatImageContainer.gameObject.SetActive(false);

        // Read before any image is shown, so it is the designed scale rather than one left by the
        // spinner or a fitted image.
        m_chat_image_container_scale = m_ChatImageContainer.transform.localScale;
        //Channel
        for (int i = 0, icnt = m_ListChannel.Length; i < icnt; ++i)
        {
            m_ListChannel[i].gameObject.SetActive(false);
        }

        // Passing false deactivates the emoticon list and all its pages and sets every page tab to
        // "tabs2".
        HideEmotionPages(false);
        for (int i = 0; i < m_PageActiveFlag.Length; i++)
        {
            UISprite sprite = m_PageActiveFlag[i].gameObject.GetComponent<UISprite>();
            if (sprite != null)
            {
                // "tabs2" marks an inactive page tab; OnClkEmoticon and SlideEmotionPage set
                // "tabs1" on the current page.
                sprite.spriteName = "tabs2";
            }
        }
    }

    void OnDestroy()
    {
        // Destroys the shown image texture, but never the shared "ui/personal/wait" texture, which
        // is left to the resource manager.
        if (m_ChatImageContainer.mainTexture != null && m_ChatImageContainer.mainTexture != IResourceManager.GetInstance().GetTexture("ui/personal/wait"))
        {
            Destroy(m_ChatImageContainer.mainTexture);
        }
    }

    void Update()
    {
        // Drives the send cooldown checked against c_ChatCDTime in OnClkSend.
        s_TimeFromLastSend += Time.deltaTime;

        // 联系人标签改变处理
        bool isActiveContactLabelChanged = (m_lastActiveContactLabel != CChatManager.GetInstance().ActiveContactLabel) ? true : false;
        // Rebuilds the contact list once per tab change, whoever changed ActiveContactLabel.
        if (isActiveContactLabelChanged)
        {
            m_lastActiveContactLabel = CChatManager.GetInstance().ActiveContactLabel;
            _UpdateContactList();
        }

        // 聊天频道改变处理
        bool isActiveChannelChanged = (m_lastActiveChannel != CChatManager.GetInstance().ActiveChannel) ? true : false;
        bool isPrivateTargetIDChanged = (m_lastPrivateTargetID != CChatManager.GetInstance().PrivateTargetID) ? true : false;
        bool isWorldChannelChanged = (m_lastWorldChannel != CChatManager.GetInstance().GetWorldChannel()) ? true : false;
        // Any of the three changes leads to the same reset of the chat view; the world channel
        // label and the input layout are only touched for their own change.
        if (isActiveChannelChanged || isPrivateTargetIDChanged || isWorldChannelChanged)
        {
            m_lastActiveChannel = CChatManager.GetInstance().ActiveChannel;
            m_lastPrivateTargetID = CChatManager.GetInstance().PrivateTargetID;
            m_lastWorldChannel = CChatManager.GetInstance().GetWorldChannel();
            if (isWorldChannelChanged)
            {
                m_ChannelName.text = m_lastWorldChannel;
            }
            if (isPrivateTargetIDChanged)
            {
                // A new private target needs the input reset, because _SetPrivateName re-measures
                // the @name prefix and moves the input label after it.
                _ResetInputContent();
            }

            // Playback is stopped before the cells are deleted, since the playing voice cell is
            // about to go away.
            CYunvaSDK.GetInstance().StopPlay();
            m_ChatContent.DeleteAll();
            CChatGroup chatGroup = CChatManager.GetInstance().GetChatGroup(m_lastActiveChannel);
            // With the version equal to the group's ref index and the labor index at 0,
            // _UpdateChatContent takes its incremental path and redraws the new channel from its
            // first message, one per frame.
            m_uiChatRefVersion = (chatGroup != null) ? chatGroup.GetRefIndex() : -1;
            m_uiChatLabor = 0;
            m_uiRefreshEnd = false;
            m_uiFirstRefreshEnd = true;
        }
        // The member count label is refreshed every frame from CChatManager.GetCurChannelNum.
        m_ChannelNumber.text = string.Format(CTextHelp.GetInstance().GetText("channel_current_num"), CChatManager.GetInstance().GetCurChannelNum());
        CChatManager.GetInstance().UpdateUserInfoOfChatData(CChatManager.GetInstance().ActiveChannel);
        // Runs after the change handling, so a channel switched this frame already gets its first
        // message drawn.
        _UpdateChatContent();
        // The flag is consumed here: cleared first, then the list is rebuilt.
        if (CChatManager.GetInstance().IsNeedRefreshContactList)
        {
            CChatManager.GetInstance().IsNeedRefreshContactList = false;
            _UpdateContactList();
        }

        // Voice & Emoticon input control
        if (m_IsVoiceInputNow)
        {
            // Only the vertical distance from the start point counts. For example, start at y=300
            // and pointer at y=480 gives 180 ≥ 150, so the Stop tip shows and release cancels the
            // upload; moving back within 150 px restores the Start tip.
            float vPosNow = Input.mousePosition.y;
            float deltaY = Mathf.Abs(vPosNow - m_VPosVoiceInputStart);

            enumVoiceInputTip voiceTipType = m_VoiceInputTips.GetComponent<uiVoiceInputTips>().GetVoiceInputTipType();
            if (deltaY >= c_SlideDistanceForCancelVoiceInput)
            {
                if (voiceTipType != enumVoiceInputTip.enumVoiceInputTip_Stop)
                {
                    m_VoiceInputTips.GetComponent<uiVoiceInputTips>().SetVoiceInputTip(enumVoiceInputTip.enumVoiceInputTip_Stop);
                }
            }
            else
            {
                if (voiceTipType != enumVoiceInputTip.enumVoiceInputTip_Start)
                {
                    m_VoiceInputTips.GetComponent<uiVoiceInputTips>().SetVoiceInputTip(enumVoiceInputTip.enumVoiceInputTip_Start);
                }
            }
        }

        // Unread message sign
        bool needShowOnMessageSign = false;
        // The unread badge shows if any recent contact has unread messages; the scan stops at the
        // first one found.
        int recentInteractiveCount = CRecentInteractiveObj.GetRecentInteractiveCount();
        for (int ri = 0; ri < recentInteractiveCount; ri++)
        {
            long userID = CRecentInteractiveObj.GetRecentInteractiveID(ri);
            int unreadChatCount = CChatManager.GetInstance().GetUnreadChatCount(userID);
            if (unreadChatCount > 0)
            {
                needShowOnMessageSign = true;
                break;
            }
        }
        bool isShowMessageSign = m_UnreadMessageSign.gameObject.activeSelf;
        // SetActive is only called when the wanted state differs from the current one.
        if (isShowMessageSign != needShowOnMessageSign)
        {
            m_UnreadMessageSign.gameObject.SetActive(needShowOnMessageSign);
        }

        // Chat image
        if (CChatManager.GetInstance().IsNeedShowImage)
        {
            // While an image is pending, voice playback and its animation are stopped on every
            // frame.
            CChatManager.GetInstance().IsNeedStopVoiceAni = true;
            CYunvaSDK.GetInstance().StopPlay();
            // Polled each frame: IsNeedShowImage stays true until LoadImage returns a texture, and
            // meanwhile the wait image is shown.
            Texture2D chatImg = CYunvaSDK.GetInstance().LoadImage(CChatManager.GetInstance().ChatImageIdentifier);
            if (null == chatImg)
            {
                Texture2D waittingImage = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
                if (null != waittingImage)
                {
                    m_ChatImageContainer.mainTexture = waittingImage;
                    float playHeadPos = Time.timeSinceLevelLoad;
                    // Makes one turn per second, counting down. For example, timeSinceLevelLoad =
                    // 2.25 has fraction 0.25, so the angle is 360 − 90 = 270 degrees.
                    playHeadPos = 360 - 360 * (playHeadPos - Mathf.Floor(playHeadPos));
                    m_ChatImageContainer.transform.localEulerAngles = new Vector3(0, 0, playHeadPos);
                    // The spinner is scaled to its pixel size; the saved container scale is
                    // restored once the real image arrives.
                    m_ChatImageContainer.transform.localScale = new Vector3(waittingImage.width, waittingImage.height, 1f);
                    m_ChatImageContainer.gameObject.SetActive(true);
                }
                else
                {
                    m_ChatImageContainer.gameObject.SetActive(true);
                }
            }
            else
            {
                m_ChatImageContainer.mainTexture = chatImg;
                // Scale and rotation left by the spinner are reset before CMiscHelp.SetObjectScale
                // fits the container to the image's width and height.
                m_ChatImageContainer.transform.localScale = m_chat_image_container_scale;
                m_ChatImageContainer.transform.localEulerAngles = Vector3.zero;
                CMiscHelp.SetObjectScale(m_ChatImageContainer.gameObject, chatImg.width, chatImg.height);
                m_ChatImageContainer.gameObject.SetActive(true);
                CChatManager.GetInstance().IsNeedShowImage = false;
            }
        }

        // Change private chat target
        if (CChatManager.GetInstance().IsPrivateTargetChanged
            && _SetPrivateName())
        {
            // The flag is cleared only when _SetPrivateName finds the target's user info;
            // otherwise the name is retried next frame.
            CChatManager.GetInstance().IsPrivateTargetChanged = false;
        }

        // Play voice control (Anim)
        if (CChatManager.GetInstance().IsNeedStopVoiceAni)
        {
            // Order matters: the current and the previous voice cells are stopped first and the
            // play request runs last, so when all three flags are set for the same index the
            // animation ends up playing.
            CChatManager.GetInstance().IsNeedStopVoiceAni = false;
            _SetVoicePlayAniInternal(CChatManager.GetInstance().ActiveVoiceIndex, false);
        }
        if (CChatManager.GetInstance().IsVoiceIndexChanged)
        {
            CChatManager.GetInstance().IsVoiceIndexChanged = false;
            _SetVoicePlayAniInternal(CChatManager.GetInstance().LastAactiveVoiceIndex, false);
        }
        if (CChatManager.GetInstance().IsNeedPlayVoiceAni)
        {
            CChatManager.GetInstance().IsNeedPlayVoiceAni = false;
            _SetVoicePlayAniInternal(CChatManager.GetInstance().ActiveVoiceIndex, true);
        }

        //emoticon
        if (m_isSlideOK)
        {
            // A swipe counts when it is longer than 10% of the screen width. On a 1080-pixel-wide
            // screen, press at x=600 and release at x=400 moves 200 > 108, so the next page shows;
            // a 90-pixel drag does nothing.
            if ((m_beginPosition.x - m_endPosition.x) > 0.1f * Screen.width)
            {
                SlideEmotionPage(true);
            }
            else if ((m_endPosition.x - m_beginPosition.x) > 0.1f * Screen.width)
            {
                SlideEmotionPage(false);
            }
            // The positions are cleared after every release, so a later press that never releases
            // cannot reuse an old swipe.
            m_beginPosition = Vector3.zero;
            m_endPosition = Vector3.zero;
            m_isSlideOK = false;
        }

        // RefreshOnlineState()
        s_TimerForRefreshOnlineState += Time.deltaTime;
        // Refreshes the recent contacts' online states at the Common.CHAT_REFRESH_ONLINESTATE
        // interval; OnPageShow presets the timer so the first frame refreshes at once.
        if (s_TimerForRefreshOnlineState >= Common.CHAT_REFRESH_ONLINESTATE)
        {
            s_TimerForRefreshOnlineState = 0;
            CRecentInteractiveObj.RefreshOnlineState();
        }
    }

    void OnDisable()
    {
        // Leaving the page saves the recent-contact list and the private chats and stops playback;
        // the stop-animation flag is handled by the next Update that runs.
        CRecentInteractiveObj.SaveRecentInteractive();
        CChatManager.GetInstance().SerializePrivateAll();
        CYunvaSDK.GetInstance().StopPlay();
        m_ChatImageContainer.gameObject.SetActive(false);
        CChatManager.GetInstance().IsNeedStopVoiceAni = true;
    }

    /// <summary>
    /// Hides the image viewer and frees the shown texture unless it is the shared wait texture.
    /// </summary>
    void OnHideChatImageProc()
    {
        m_ChatImageContainer.gameObject.SetActive(false);
        if (m_ChatImageContainer.mainTexture != null && m_ChatImageContainer.mainTexture != IResourceManager.GetInstance().GetTexture("ui/personal/wait"))
        {
            Destroy(m_ChatImageContainer.mainTexture);
        }
        // The reference is dropped so OnDestroy does not destroy the same texture a second time.
        m_ChatImageContainer.mainTexture = null;
    }

    // 输入内容改变
    void OnTextInputChanged(string text)
    {
        // Non-empty input shows the send button, empty input shows the picture button.
        bool showSend = string.IsNullOrEmpty(text) ? false : true;
        m_SendOrPic[0].gameObject.SetActive(showSend);
        m_SendOrPic[1].gameObject.SetActive(!showSend);
    }

    /// <summary>
    /// Both list-ready callbacks rebuild the contact list, which returned early while the list was
    /// still empty.
    /// </summary>
    void OnFriendListInitialized()
    {
        _UpdateContactList();
    }

    void OnGuildMemberListInitialized()
    {
        _UpdateContactList();
    }

    /// <summary>
    /// Sets up each visit to the page: the avatar and 3D scene are hidden, a usable channel is
    /// forced on CChatManager and a contact tab is chosen.
    /// </summary>
    void OnPageShow()
    {
        // Single-pass block; nothing breaks out of it, so every step runs in order.
        do
        {
            //头像
            m_oldShowAvatar = shopModel.GetInstance().IfAvatarEnable();
            // Outside the waiting room and marriage scenes the avatar is hidden; m_oldShowAvatar
            // keeps its prior state for OnPageHide.
            if (s_RoomSceneName != Application.loadedLevelName
                && s_MarryRoomSceneName != Application.loadedLevelName)
            {
                m_oldShowAvatar = shopModel.GetInstance().IfAvatarEnable();
                CMiscHelp.SetAvatarVisible(false);
            }
            Camera camera = CRoot.GetInstance().GetCamera().GetUICamera();
            if (null != camera)
            {
                // DontRequireReceiver makes the message a no-op if nothing on the UI camera
                // handles ShowUIScene.
                camera.gameObject.SendMessage("ShowUIScene", false, SendMessageOptions.DontRequireReceiver);
            }

            // Filter the activeChannel if it's unavailable
            enumChatChannel destChannel = CChatManager.GetInstance().ActiveChannel;
            // An unset or invalid active channel falls back to CChatManager.GetDefaultChannel.
            if (destChannel == enumChatChannel.enumChatChannel_Count
                || !CChatManager.GetInstance().IsValidChannel())
            {
                destChannel = CChatManager.GetDefaultChannel();
            }

            // Filter the activeChannel by CallerPage
            enumPersonPage CallerPage = CChatManager.GetInstance().CallerPage;
            // The calling page can override the channel: the guild page selects guild chat only
            // for a player in a guild, and the speaker page always selects public chat.
            if (CallerPage == enumPersonPage.PersonPage_Guild && CGuildManager.GetInstance().IsAlreayInGuild())
            {
                // from guild page, switch to guild channel
                destChannel = enumChatChannel.enumChatChannel_Guild;
            }
            if (CallerPage == enumPersonPage.PersonPage_Speaker)
            {
                // from speaker page, switch to public channel
                destChannel = enumChatChannel.enumChatChannel_Public;
            }
            CChatManager.GetInstance().SwitchChannelForced(destChannel);

            // Filter the activeContactLabel if it's unavailable
            enumChatContactLabel destContactLabel = CChatManager.GetInstance().ActiveContactLabel;
            // An unset tab defaults to Friend.
            if (destContactLabel == enumChatContactLabel.enumChatContactLabel_Count)
            {
                destContactLabel = enumChatContactLabel.enumChatContactLabel_Friend;
            }
            _ContactLabelSelectedChanged(destContactLabel);
        } while (false);

        // Reset parameters
        OnTextInputChanged(string.Empty);
        m_lastActiveContactLabel = enumChatContactLabel.enumChatContactLabel_Count;   // ensure m_ContactList will flush
        s_TimerForRefreshOnlineState = Common.CHAT_REFRESH_ONLINESTATE;     // ensure CRecentInteractiveObj.RefreshOnlineState () will do on the beginning of updateChatWindow routine
    }

    void OnPageHide()
    {
        // Reset
        CChatManager.GetInstance().CallerPage = enumPersonPage.PersonPage_MaxVal;

        // Undoes OnPageShow: the 3D scene comes back through the UI camera, and the avatar is
        // restored from m_oldShowAvatar.
        Camera camera = CRoot.GetInstance().GetCamera().GetUICamera();
        if (null != camera)
        {
            camera.gameObject.SendMessage("ShowUIScene", true, SendMessageOptions.DontRequireReceiver);
        }

        // The avatar is restored in the marriage scene and in every scene except the waiting room,
        // unless the main role's net property "Hide" equals 1.
        if (s_MarryRoomSceneName == Application.loadedLevelName)
        {
            if (IHelp.GetMainRole().GetNetProperty().GetInt("Hide", 0) != 1)
            {
                CMiscHelp.SetAvatarVisible(m_oldShowAvatar);
            }
        }
        else if (s_RoomSceneName != Application.loadedLevelName)
        {
            if (IHelp.GetMainRole().GetNetProperty().GetInt("Hide", 0) != 1)
            {
                CMiscHelp.SetAvatarVisible(m_oldShowAvatar);
            }
        }
    }

    void OnClkClosePage()
    {
        // Marry
        WaitingRoomHelper.SetMarryRoomUIVisible(true);
        // In the waiting room or marriage scene, closing shows that scene's UI again and destroys
        // the chat UI; elsewhere the UI camera is asked to return to the main page.
        if (s_RoomSceneName == Application.loadedLevelName
            || s_MarryRoomSceneName == Application.loadedLevelName)
        {
            WaitingRoomHelper.SetWaitingRoomUIVisible(true);

            WaitingRoomHelper.IsShowCurrentUI = true;
            CChatManager.GetInstance().DestroyUI();
        }
        else
        {
            Camera camera = CRoot.GetInstance().GetCamera().GetUICamera();
            if (null != camera)
            {
                camera.gameObject.SendMessage("OnClkReturn2MainPage", SendMessageOptions.DontRequireReceiver);
            }
        }
        // Emoticon
        HideEmotionPages(false);
    }

    void OnClkVoice()
    {
        // Toggles between text and voice input; _ChangeInputType may refuse if voice messages are
        // disabled.
        _ChangeInputType((enumInputType)(s_CurrentInputType == enumInputType.enumInputType_Text ? enumInputType.enumInputType_Voice : enumInputType.enumInputType_Text));
    }

    void OnClkChooseChannel()
    {
        // A second click on the channel button closes an open pop-up instead of rebuilding it.
        if (null != m_CurChannelListWnd && m_CurChannelListWnd.gameObject.activeSelf)
        {
            m_CurChannelListWnd.gameObject.SetActive(false);
            return;
        }

        enumChatChannel destChannel = CChatManager.GetInstance().ActiveChannel;
        // Candidate channels in enum order, so writing at (int)destChannel removes the current
        // channel and indices 1 and 2 remove room and guild.
        enumChatChannel[] channelOptionals = new enumChatChannel[]{ enumChatChannel.enumChatChannel_Public ,
                                                                        enumChatChannel.enumChatChannel_Room,
                                                                        enumChatChannel.enumChatChannel_Guild,
                                                                        enumChatChannel.enumChatChannel_Private,
                                                                        enumChatChannel.enumChatChannel_World};
        // Guild membership decides whether guild is offered, and being in the waiting room decides
        // whether room is offered.
        bool haveNoGuild = !CGuildManager.GetInstance().IsAlreayInGuild();
        bool notInWaitingRoom = (s_RoomSceneName == Application.loadedLevelName) ? false : true;

        // For example, with no guild, outside the waiting room and Public active, the Public, Room
        // and Guild entries are blanked, leaving Private and World for the two-option pop-up.
        if (haveNoGuild && notInWaitingRoom)
        {
            m_CurChannelListWnd = m_ListChannel[0];

            channelOptionals[(int)destChannel] = enumChatChannel.enumChatChannel_Count;
            channelOptionals[1] = enumChatChannel.enumChatChannel_Count;
            channelOptionals[2] = enumChatChannel.enumChatChannel_Count;
        }
        else if (haveNoGuild)
        {
            m_CurChannelListWnd = m_ListChannel[1];

            channelOptionals[(int)destChannel] = enumChatChannel.enumChatChannel_Count;
            channelOptionals[2] = enumChatChannel.enumChatChannel_Count;
        }
        else if (notInWaitingRoom)
        {
            m_CurChannelListWnd = m_ListChannel[1];

            channelOptionals[(int)destChannel] = enumChatChannel.enumChatChannel_Count;
            channelOptionals[1] = enumChatChannel.enumChatChannel_Count;
        }
        else
        {
            m_CurChannelListWnd = m_ListChannel[2];

            channelOptionals[(int)destChannel] = enumChatChannel.enumChatChannel_Count;
        }

        // Packs the non-blank candidates into SelectionChannel from slot 0; j starts at −1 and is
        // pre-incremented, so at most four slots are written. With the example above, slot 0 gets
        // Private and slot 1 gets World.
        for (int j = -1, i = 0; j < 4 && i < 5; i++)
        {
            if (channelOptionals[i] != enumChatChannel.enumChatChannel_Count)
            {
                SelectionChannel[++j] = channelOptionals[i];
            }
        }

        // Each pop-up button's background sprite follows the channel in its slot.
        _SetSelectionSprite("btn_Selection1/Background", SelectionChannel[0]);
        _SetSelectionSprite("btn_Selection2/Background", SelectionChannel[1]);
        _SetSelectionSprite("btn_Selection3/Background", SelectionChannel[2]);
        _SetSelectionSprite("btn_Selection4/Background", SelectionChannel[3]);

        if (null != m_CurChannelListWnd)
        {
            m_CurChannelListWnd.gameObject.SetActive(true);
        }


        // Opening the channel pop-up also closes the emoticon panel.
        HideEmotionPages(false);
    }

    /// <summary>
    /// The button's GameObject name selects the slot; unknown names and empty slots leave the
    /// channel unchanged.
    /// </summary>
    void OnClkChangeChannel(GameObject destBtn)
    {
        if (null == destBtn)
        {
            return;
        }
        enumChatChannel destChannel = enumChatChannel.enumChatChannel_Count;
        switch (destBtn.name)
        {
            case "btn_Selection1":
                destChannel = SelectionChannel[0];
                break;
            case "btn_Selection2":
                destChannel = SelectionChannel[1];
                break;
            case "btn_Selection3":
                destChannel = SelectionChannel[2];
                break;
            case "btn_Selection4":
                destChannel = SelectionChannel[3];
                break;
        }
        if (destChannel != enumChatChannel.enumChatChannel_Count)
        {
            _ChangeChannel(destChannel);
        }
    }

    /// <summary>
    /// Syncs m_lastActiveChannel to the current channel, restores a contact tab (Friend if unset),
    /// switches to the requested channel and clears the send button.
    /// </summary>
    void OnChangeChannelExternal(enumChatChannel channel)
    {
        m_lastActiveChannel = CChatManager.GetInstance().ActiveChannel;
        enumChatContactLabel destContactLabel = CChatManager.GetInstance().ActiveContactLabel;
        if (destContactLabel == enumChatContactLabel.enumChatContactLabel_Count)
        {
            destContactLabel = enumChatContactLabel.enumChatContactLabel_Friend;
        }
        _ContactLabelSelectedChanged(destContactLabel);
        _ChangeChannel(channel);

        OnTextInputChanged(string.Empty);
    }

    /// <summary>
    /// Recording starts only in voice mode, and in private chat only with a valid target.
    /// </summary>
    void OnVoiceStartProc()
    {
        if (s_CurrentInputType != enumInputType.enumInputType_Voice)
        {
            return;
        }

        if (CChatManager.GetInstance().ActiveChannel == enumChatChannel.enumChatChannel_Private
            && !CChatManager.GetInstance().IsValidPrivateTarget())
        {
            return;
        }

        m_InputBG[0].gameObject.SetActive(false);
        m_StartVoiceInput.gameObject.SetActive(true);
        m_VoiceInputTips.GetComponent<uiVoiceInputTips>().SetVoiceInputTip(enumVoiceInputTip.enumVoiceInputTip_Start);
        m_IsVoiceInputNow = true;
        // The press height is the reference point for the cancel slide measured in Update.
        m_VPosVoiceInputStart = Input.mousePosition.y;

        int iChannel = (int)CChatManager.GetInstance().ActiveChannel;
        // The record tag is the channel's integer value, followed in private chat by "|" and the
        // target ID, for example "<channel>|12345".
        string channelStr = iChannel.ToString();

        if (CChatManager.GetInstance().ActiveChannel == enumChatChannel.enumChatChannel_Private)
        {
            channelStr += "|" + CChatManager.GetInstance().PrivateTargetID.ToString();
        }
        CYunvaSDK.GetInstance().StartRecord(channelStr);
        Debug.Log("OnVoiceStartProc");
    }

    void OnVoiceStopProc()
    {
        if (s_CurrentInputType != enumInputType.enumInputType_Voice)
        {
            return;
        }

        m_InputBG[0].gameObject.SetActive(true);
        m_StartVoiceInput.gameObject.SetActive(false);

        // The tip type is read before it is reset to Count, because it decides whether the
        // recording is uploaded.
        enumVoiceInputTip voiceTipType = m_VoiceInputTips.GetComponent<uiVoiceInputTips>().GetVoiceInputTipType();
        m_VoiceInputTips.GetComponent<uiVoiceInputTips>().SetVoiceInputTip(enumVoiceInputTip.enumVoiceInputTip_Count);
        m_IsVoiceInputNow = false;
        m_VPosVoiceInputStart = 0.0f;
        // Releasing on the Start tip marks the audio for upload; releasing after sliding onto the
        // Stop tip marks it not to be uploaded. Recording stops in both cases.
        if (voiceTipType == enumVoiceInputTip.enumVoiceInputTip_Start)
        {
            CChatManager.GetInstance().SetbUpLoadAudio(true);
            CYunvaSDK.GetInstance().StopRecord();
            Debug.Log("OnVoiceStopProc");
        }
        else
        {
            CChatManager.GetInstance().SetbUpLoadAudio(false);
            CYunvaSDK.GetInstance().StopRecord();
        }
    }

    void OnClkEmoticon()
    {
        // When open, HideEmotionPages(!true) is HideEmotionPages(false), which closes the panel.
        if (m_isEmotionWindowOpen)
        {
            HideEmotionPages(!m_isEmotionWindowOpen);
        }
        else
        {
            m_isEmotionWindowOpen = true;
            // The panel always reopens on page 0, with that page's tab set to "tabs1".
            m_currentEmotionPage = 0;
            m_ListEmoticon.gameObject.SetActive(m_isEmotionWindowOpen);
            m_emotionPages[m_currentEmotionPage].gameObject.SetActive(m_isEmotionWindowOpen);
            UISprite sprite = m_PageActiveFlag[m_currentEmotionPage].gameObject.GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.spriteName = "tabs1";
            }
        }
    }

    void OnPressPage()
    {
        // Press and release only record positions; Update evaluates the swipe on the next frame.
        m_beginPosition = Input.mousePosition;
    }

    void OnReleasePage()
    {
        m_isSlideOK = true;
        m_endPosition = Input.mousePosition;
    }

    void ClickEmotionIcon(GameObject emotion_button)
    {
        if (emotion_button == null)
        {
            return;
        }
        // CEmotionConfig maps the button name to the text token inserted into the input; an
        // unknown name gives an empty token and nothing is added.
        string parse_name = CEmotionConfig.GetInstance().GetEmotionParseName(emotion_button.name);
        if (String.IsNullOrEmpty(parse_name))
        {
            return;
        }
        if (m_ActiveInputContent == null)
        {
            return;
        }

        if (CChatManager.GetInstance().ActiveChannel == enumChatChannel.enumChatChannel_Public
            || CChatManager.GetInstance().ActiveChannel == enumChatChannel.enumChatChannel_World)
        {
            // In public and world chat the total must stay within 35 characters. A 4-character
            // token is refused when the text is 32 long (32 > 31), but fits at 31, giving exactly
            // 35.
            if (m_ActiveInputContent.text.Length > c_MaxCharCountOfOneMessage - parse_name.Length)
            {
                m_isEmotionWindowOpen = false;
                return;
            }
        }

        m_ActiveInputContent.text += parse_name;
        // Refreshes the send/picture toggle, since the input now has text.
        OnTextInputChanged(m_ActiveInputContent.text);
    }

    // 发送按钮
    void OnClkSend(GameObject obj)
    {
        // Handles both the send and the picture button, told apart by obj.name, and closes the
        // emoticon panel first.
        Debug.Log("uiChatManager OnClkSend");

        HideEmotionPages(false);

        // Returns whenever IsValidPrivateTarget is false, whatever the active channel.
        if (!CChatManager.GetInstance().IsValidPrivateTarget())
        {
            Debug.Log("uiChatManager IsValidPrivateTarget");
            return;
        }

        // In a silenced channel this clears the input, so the empty-content check below then shows
        // its hint and returns.
        _SilenceProcess();

        string name = obj.name;

        if (name == "btn_Send")
        {
            string strFinalContent = (null != m_ActiveInputContent) ? m_ActiveInputContent.text : string.Empty;
            if (null == m_ActiveInputContent || string.IsNullOrEmpty(strFinalContent))
            {
                string content = CTextHelp.GetInstance().GetText("chat_content_is_empty_tip");
                CMsgManager.GetInstance().PushHintUseTextHelp(content);
                return;
            }

            // The cooldown is checked after the empty check, so an empty send does not restart the
            // timer.
            if (s_TimeFromLastSend < c_ChatCDTime)
            {
                string content = CTextHelp.GetInstance().GetText("chat_send_too_fast_tip");
                CMsgManager.GetInstance().PushHintUseTextHelp(content);
                return;
            }
            s_TimeFromLastSend = 0.0f;

            // Text longer than three characters starting with "/GM" in any case (for example "/gm
            // help") goes out as a CDataArray starting with 1022 instead of as chat; text that is
            // exactly "/GM" is not caught.
            if (strFinalContent.Length > 3)
            {
                if (strFinalContent.Substring(0, 3).ToUpper().Equals("/GM"))
                {
                    CDataArray array = new CDataArray();
                    array.Push(1022);
                    array.Push(IHelp.GetMainRole().GetUserId());
                    array.Push(IHelp.GetMainRole().GetName());
                    array.Push(m_ActiveInputContent.text);
                    array.Flush();
                    return;
                }
            }

            enumChatChannel destChannel = CChatManager.GetInstance().ActiveChannel;
            // Room, private and guild sends use this filtered copy; the public and world callbacks
            // re-read the raw input and check it themselves.
            strFinalContent = CSensitiveWordManager.GetInstance().FilterSensitiveWord(strFinalContent);
            Debug.Log("uiChatManager : " + destChannel.ToString() + ", finalInputContent : " + strFinalContent);
            switch (destChannel)
            {
                case enumChatChannel.enumChatChannel_Public: // 公共聊天
                    CDataArray array = new CDataArray();
                    // With a positive amount of prop 20001, flag 0 is pushed and the send goes
                    // straight to the callback; otherwise flag 1 is pushed and a confirm box asks
                    // first.
                    if (CPropManager.GetInstance().GetPropAmount(20001) > 0)
                    {
                        array.Push(0);
                        OnSendPublicChatConfirm(true, array);
                    }
                    else
                    {
                        array.Push(1);
                        string message = CTextHelp.GetInstance().GetText("chat_public_cost_tip");
                        CMsgBoxControl.GetInstance().PushUseTextHelp(enumMsgBoxType.enumMsgBox_AcceptCancel,
                                                                                        message,
                                                                                        OnSendPublicChatConfirm,
                                                                                        array);
                    }
                    // Returns so the input is only cleared by OnSendPublicChatConfirm after an
                    // actual send.
                    return;

                case enumChatChannel.enumChatChannel_Room: // 房间聊天
                    CChatManager.GetInstance().SendSceneChatMsg(strFinalContent);
                    break;

                case enumChatChannel.enumChatChannel_Private: // 私密聊天
                    long targetID = CChatManager.GetInstance().PrivateTargetID;
                    long selfID = IHelp.GetMainRole().GetUserId();
                    // A private message to oneself is refused with a hint.
                    if (targetID == selfID)
                    {
                        CMiscHelp.ShowMessageHint("chat_conversation_target_cant_self");
                        return;
                    }

                    // The target must be known to CChatManager and have a user name.
                    CChatUserInfo chatUser = CChatManager.GetInstance().GetChatUser(targetID);
                    if (chatUser == null || string.IsNullOrEmpty(chatUser.UserName))
                    {
                        CMiscHelp.ShowMessageHint("chat_conversation_target_invalid_tip");
                        return;
                    }

                    CChatManager.GetInstance().SendChatMessage(targetID.ToString(),
                                                                    "personal",
                                                                    "TEXT",
                                                                    strFinalContent,
                                                                    string.Empty);
                    break;

                case enumChatChannel.enumChatChannel_Guild: // 公会聊天
                    CChatManager.GetInstance().SendChatMessage(CChatHelper.GetGuildChannelId(),
                                                                    "guild",
                                                                    "TEXT",
                                                                    strFinalContent,
                                                                    string.Empty);
                    break;
                case enumChatChannel.enumChatChannel_World: // 世界聊天
                    CDataArray array2 = new CDataArray();
                    // Same pattern as public chat, with prop 20002 and OnSendWorldChatConfirm.
                    if (CPropManager.GetInstance().GetPropAmount(20002) > 0)
                    {
                        array2.Push(0);
                        OnSendWorldChatConfirm(true, array2);
                    }
                    else
                    {
                        array2.Push(1);
                        string message = CTextHelp.GetInstance().GetText("chat_world_cost_tip");
                        CMsgBoxControl.GetInstance().PushUseTextHelp(enumMsgBoxType.enumMsgBox_AcceptCancel,
                                                                                        message,
                                                                                        OnSendWorldChatConfirm,
                                                                                        array2);
                    }
                    return;
                default:
                    return;
            }
            // Only room, private and guild sends reach this point; the input is cleared and the
            // send button reverts to the picture button.
            m_ActiveInputContent.text = string.Empty;
            OnTextInputChanged(string.Empty);
        }
        else if (name == "btn_Picture")
        {
            // Pictures need image messages enabled; the mode is forced back to text before the
            // photo library opens.
            if (!CChatManager.IsChatMessageEnabled(enumChatMessageType.enumChatMessageType_Image))
            {
                return;
            }

            _ChangeInputType(enumInputType.enumInputType_Text);
            enumChatChannel destChannel = CChatManager.GetInstance().ActiveChannel;
            // Images can be sent in room, guild and private chat; public and world only show a
            // hint.
            switch (destChannel)
            {
                case enumChatChannel.enumChatChannel_Room:
                case enumChatChannel.enumChatChannel_Guild:
                case enumChatChannel.enumChatChannel_Private:
                    CYunvaSDK.OpenPhotoLib(OnImageDone);
                    break;
                case enumChatChannel.enumChatChannel_Public:
                    CMiscHelp.ShowMessageHint("chat_cant_send_image_in_public");
                    break;
                case enumChatChannel.enumChatChannel_World:
                    CMiscHelp.ShowMessageHint("chat_cant_send_image_in_world");
                    break;
                default:
                    break;
            }
        }
    }

    void OnImageDone(string imagePath)
    {
        Debug.Log("OnImageDone:" + imagePath);
        int iChannel = (int)CChatManager.GetInstance().ActiveChannel;
        // The upload tag is "IMAGE|0|" followed by the channel's integer value, plus "|" and the
        // target ID in private chat.
        string channelStr = "IMAGE|0|" + iChannel;

        if (CChatManager.GetInstance().ActiveChannel == enumChatChannel.enumChatChannel_Private)
        {
            channelStr += "|" + CChatManager.GetInstance().PrivateTargetID.ToString();
        }
        CYunvaSDK.GetInstance().UpLoad(imagePath, channelStr);
    }

    // 发公聊回调
    void OnSendPublicChatConfirm(bool result, CDataArray userData)
    {
        if (result)
        {
            // Flag 1 (no prop available) requires CheckCurrencyState for DIAMOND with 100 to pass;
            // flag 0 skips the check.
            bool useDiamond = (1 == userData.GetInt());
            if (!useDiamond || (useDiamond && CurrencyGetManager.CheckCurrencyState(enumCurrencyType.DIAMOND, 100)))
            {
                string strFinalContent = m_ActiveInputContent.text;
                // If sensitive words are found, the input is replaced by its filtered form and
                // nothing is sent; the user has to press send again.
                if (CSensitiveWordManager.GetInstance().IfExistSensitiveWord(strFinalContent))
                {
                    CMiscHelp.ShowMessageHint("chat_public_has_sensitive_word");
                    strFinalContent = CSensitiveWordManager.GetInstance().FilterSensitiveWord(strFinalContent);
                    m_ActiveInputContent.text = strFinalContent;
                    return;
                }

                // The packet is the number 1016 followed by the text; after it is flushed the
                // input and emoticon panel are reset.
                CDataArray array = new CDataArray();
                array.Push(1016);
                array.Push(strFinalContent);
                array.Flush();

                m_ActiveInputContent.text = string.Empty;
                Debug.Log("OnSendPublicChatConfirm");
                OnTextInputChanged(string.Empty);
                HideEmotionPages(false);
            }
        }//result
    }

    void OnSendWorldChatConfirm(bool result, CDataArray userData)
    {
        if (result)
        {
            bool useGold = (1 == userData.GetInt());
            // Mirrors the public callback, with GOLD and 100 for the check and 1021 as the first
            // packet value.
            if (!useGold || (useGold && CurrencyGetManager.CheckCurrencyState(enumCurrencyType.GOLD, 100)))
            {
                string strFinalContent = m_ActiveInputContent.text;
                if (CSensitiveWordManager.GetInstance().IfExistSensitiveWord(strFinalContent))
                {
                    CMiscHelp.ShowMessageHint("chat_world_has_sensitive_word");
                    strFinalContent = CSensitiveWordManager.GetInstance().FilterSensitiveWord(strFinalContent);
                    m_ActiveInputContent.text = strFinalContent;
                    return;
                }

                CDataArray array = new CDataArray();
                array.Push(1021);
                array.Push(strFinalContent);
                array.Flush();

                m_ActiveInputContent.text = string.Empty;
                Debug.Log("OnSendWorldChatConfirm");
                OnTextInputChanged(string.Empty);
                HideEmotionPages(false);
            }
        }//result
    }

    /// <summary>
    /// The four tab buttons only change the tab; the contact list is rebuilt by Update when it sees
    /// ActiveContactLabel change.
    /// </summary>
    void OnClkFriendLabel()
    {
        _ContactLabelSelectedChanged(enumChatContactLabel.enumChatContactLabel_Friend);
    }

    void OnClkConcernLabel()
    {
        _ContactLabelSelectedChanged(enumChatContactLabel.enumChatContactLabel_Concern);
    }

    void OnClkRecentLabel()
    {
        _ContactLabelSelectedChanged(enumChatContactLabel.enumChatContactLabel_Recently);
    }

    void OnClkGuildLabel()
    {
        _ContactLabelSelectedChanged(enumChatContactLabel.enumChatContactLabel_Guild);
    }

    void OnClkHideChannelFrame()
    {
        m_ChannelSwitch.SetActive(false);
    }

    /// <summary>
    /// The editable field is prefilled with the current world channel name.
    /// </summary>
    void OnClkShowChannelFrame()
    {
        m_ChannelSwitch.SetActive(true);
        m_ChannelInput.text = m_ChannelName.text;
    }

    void OnSubmitChannel()
    {
        int value = 0;
        // Only a positive integer is sent, as 949 followed by the value. For example, "12" sends
        // 12, while "0" or "abc" shows the channel_input_error hint.
        if (int.TryParse(m_ChannelInput.text, out value)
            && value > 0)
        {
            CDataArray array = new CDataArray();
            array.Push(949);
            array.Push(value);
            array.Flush();
        }
        else
        {
            CMiscHelp.ShowMessageHint("channel_input_error");
        }
    }

    void _ChangeChannel(enumChatChannel channel)
    {
        // World chat is ignored entirely when that channel is disabled; the pop-up stays open.
        if (channel == enumChatChannel.enumChatChannel_World
            && !CChatManager.IsChannelEnabled(enumChatChannel.enumChatChannel_World))
        {
            return;
        }

        if (channel != enumChatChannel.enumChatChannel_Count)
        {
            CChatManager.GetInstance().ActiveChannel = channel;
            // The selected-channel sprite comes from SelectedPictureName at the channel's integer
            // value.
            m_SelectedPic.spriteName = SelectedPictureName[(int)channel];
        }

        if (null != m_CurChannelListWnd)
        {
            m_CurChannelListWnd.gameObject.SetActive(false);
        }

        // The world channel swaps the voice button for the channel button, since voice input is
        // not offered there.
        if (channel == enumChatChannel.enumChatChannel_World)
        {
            m_btnVioce.SetActive(false);
            m_btnChannel.SetActive(true);
        }
        else
        {
            m_btnVioce.SetActive(true);
            m_btnChannel.SetActive(false);
        }

        // Every channel change ends in text mode, which also picks the right input label for the
        // new channel.
        _ChangeInputType(enumInputType.enumInputType_Text);
    }

    void _ChangeInputType(enumInputType destType)
    {
        if (s_CurrentInputType != destType)
        {
            // With voice messages disabled no mode change happens at all, in either direction.
            if (!CChatManager.IsChatMessageEnabled(enumChatMessageType.enumChatMessageType_Voice))
            {
                return;
            }
            s_CurrentInputType = destType;

            if (destType == enumInputType.enumInputType_Voice)
            {
                m_InputType[0].gameObject.SetActive(false);
                m_InputType[1].gameObject.SetActive(true);

                m_InputBG[0].gameObject.SetActive(true);
                m_InputBG[1].gameObject.SetActive(false);

                m_BtnEmoticon.gameObject.SetActive(false);

                m_InputContent[0].gameObject.SetActive(false);
                m_InputContent[1].gameObject.SetActive(false);

                Debug.Log("_ChangeInputType");
                // Voice mode hides both text inputs and shows the picture button in place of send.
                OnTextInputChanged(string.Empty);

            }
            else if (destType == enumInputType.enumInputType_Text)
            {
                m_InputType[0].gameObject.SetActive(true);
                m_InputType[1].gameObject.SetActive(false);

                m_InputBG[0].gameObject.SetActive(false);
                m_InputBG[1].gameObject.SetActive(true);

                m_BtnEmoticon.gameObject.SetActive(true);
            }
        }

        // Text mode always re-selects the input label, even without a mode change.
        if (destType != enumInputType.enumInputType_Voice)
        {
            _ResetInputContent();
        }
    }

    void _ResetInputContent()
    {
        // Private chat uses index 0 of the input arrays together with the @name prefix; every
        // other channel uses index 1.
        if (CChatManager.GetInstance().ActiveChannel == enumChatChannel.enumChatChannel_Private)
        {
            m_InputContent[0].gameObject.SetActive(true);
            m_InputContent[1].gameObject.SetActive(false);

            m_ActiveInputContent = m_InputLabel[0];

            m_InputLabel[0].gameObject.SetActive(true);
            m_InputLabel[1].gameObject.SetActive(false);

            _SetPrivateName();
        }
        else
        {
            m_InputContent[0].gameObject.SetActive(false);
            m_InputContent[1].gameObject.SetActive(true);

            m_ActiveInputContent = m_InputLabel[1];

            m_InputLabel[0].gameObject.SetActive(false);
            m_InputLabel[1].gameObject.SetActive(true);
        }
    }

    bool _SetPrivateName()
    {
        // Returns false when the target has no user info, leaving the prefix empty.
        CChatUserInfo targetInfo = CChatManager.GetInstance().GetChatUser(CChatManager.GetInstance().PrivateTargetID);
        if (targetInfo != null)
        {
            m_PrivateName.text = "@" + targetInfo.UserName + ": ";
            m_PrivateName.color = CMiscHelp.GetRoleNameColor(targetInfo.MemberLevel, targetInfo.SenderID, targetInfo.UserSex);

            // The input label is moved 1 px past the drawn name. For example, a name at x=−200
            // drawing 80 px wide puts the input at x=−119.
            float nameDrawWidth = CFontHelp.GetDrawPixelWidth(m_PrivateName);
            Vector3 destPos = m_ActiveInputContent.transform.localPosition;
            destPos.x = m_PrivateName.transform.localPosition.x + nameDrawWidth + 1f;
            m_ActiveInputContent.transform.localPosition = destPos;
            return true;
        }
        else
        {
            m_PrivateName.text = string.Empty;
            return false;
        }
    }

    void _ContactLabelSelectedChanged(enumChatContactLabel label)
    {
        // The comparison is against the page's last seen tab, not the manager's, so the reset in
        // OnPageShow lets the same tab be applied again.
        if (label != m_lastActiveContactLabel)
        {
            CChatManager.GetInstance().ActiveContactLabel = label;
            m_ContactList.DeleteAll();
            for (int i = 0, icnt = m_ActiveState.Length; i < icnt; ++i)
            {
                // Only the tab whose index equals the label shows its active state; all the others
                // show their inactive state.
                if ((int)label == i)
                {
                    m_ActiveState[i].gameObject.SetActive(true);
                    m_DisactiveState[i].gameObject.SetActive(false);
                }
                else
                {
                    m_ActiveState[i].gameObject.SetActive(false);
                    m_DisactiveState[i].gameObject.SetActive(true);
                }
            }

            bool isInGuild = CGuildManager.GetInstance().IsAlreayInGuild();
            // Slot 3 of the inactive states and the guild label's collider are enabled only for a
            // guild member, overriding the loop above.
            m_DisactiveState[3].gameObject.SetActive(isInGuild);
            m_BtnGuildLabel.GetComponent<BoxCollider>().enabled = isInGuild;
        }
        // Any tab selection closes the emoticon panel.
        HideEmotionPages(false);
    }

    void _UpdateContactList()
    {
        if (null == s_ContactInfoList)
        {
            s_ContactInfoList = new List<ChatContactInfo>();
        }
        else
        {
            s_ContactInfoList.Clear();
        }

        enumChatContactLabel destContactLabel = CChatManager.GetInstance().ActiveContactLabel;
        switch (destContactLabel)
        {
            case enumChatContactLabel.enumChatContactLabel_Friend:
                int friendCount = CFriendManager.GetInstance().GetFriendCount(enumFriendType.enumFriendType_Friend);
                // An empty friend list triggers SendServerListRequest and returns without touching
                // the view; OnFriendListInitialized rebuilds it when called.
                if (friendCount <= 0)
                {
                    CFriendManager.GetInstance().SendServerListRequest(enumFriendType.enumFriendType_Friend);
                    return;
                }
                // Null entries are skipped, so the row count can be less than the friend count.
                for (int j = 0; j < friendCount; j++)
                {
                    CFriendInfo friendInfo = CFriendManager.GetInstance().GetFriend(enumFriendType.enumFriendType_Friend, j);
                    if(null == friendInfo)
                    {
                        continue;
                    }
                    CGuild guild = null;
                    s_ContactInfoList.Add(new ChatContactInfo(friendInfo._photoHeadID,
                                                    friendInfo._userID,
                                                    friendInfo._name,
                                                    friendInfo._sex,
                                                    friendInfo._VipLevel,
                                                    friendInfo._member_level,
                                                    guild == null ? string.Empty : guild.Data.GuildName,
                                                    CChatManager.GetInstance().GetUnreadChatCount(friendInfo._userID),
                                                    friendInfo._OnlineState));
                }
                _SetContactListData(true);
                break;

            case enumChatContactLabel.enumChatContactLabel_Concern:
                int concenedCount = CFriendManager.GetInstance().GetFriendCount(enumFriendType.enumFriendType_Focused);
                if (concenedCount <= 0)
                {
                    // Same as the friend case, for the focused list.
                    CFriendManager.GetInstance().SendServerListRequest(enumFriendType.enumFriendType_Focused);
                    return;
                }
                for (int j = 0; j < concenedCount; j++)
                {
                    CFriendInfo friendInfo = CFriendManager.GetInstance().GetFriend(enumFriendType.enumFriendType_Focused, j);
                    if(null == friendInfo)
                    {
                        continue;
                    }
                    CGuild guild = null;
                    s_ContactInfoList.Add(new ChatContactInfo(friendInfo._photoHeadID,
                                                    friendInfo._userID,
                                                    friendInfo._name,
                                                    friendInfo._sex,
                                                    friendInfo._VipLevel,
                                                    friendInfo._member_level,
                                                    guild == null ? string.Empty : guild.Data.GuildName,
                                                    CChatManager.GetInstance().GetUnreadChatCount(friendInfo._userID),
                                                    friendInfo._OnlineState));
                }
                _SetContactListData(true);
                break;

            case enumChatContactLabel.enumChatContactLabel_Recently:
                int historyCount = CRecentInteractiveObj.GetRecentInteractiveCount();
                // Recent contacts keep their stored order (no sort) and include only users
                // CChatManager has info for.
                for (int i = 0; i < historyCount; i++)
                {
                    long targetID = CRecentInteractiveObj.GetRecentInteractiveID(i);
                    CChatUserInfo chatUser = CChatManager.GetInstance().GetChatUser(targetID);
                    if (chatUser == null)
                    {
                        continue;
                    }
                    s_ContactInfoList.Add(new ChatContactInfo(chatUser.SenderID));
                }
                _SetContactListData(false);
                break;

            case enumChatContactLabel.enumChatContactLabel_Guild:
                bool isAlreadyInGuild = CGuildManager.GetInstance().IsAlreayInGuild();
                // Outside a guild the guild tab returns without touching the view; with no guild
                // data yet, RequestGuildBaseInfo is called instead.
                if (!isAlreadyInGuild)
                {
                    return;
                }
                CGuild myGuild = CGuildManager.GetInstance().GetSelfGuild();
                if (myGuild == null)
                {
                    CGuildManager.GetInstance().RequestGuildBaseInfo();
                    return;
                }
                long selfID = IHelp.GetMainRole().GetUserId();
                int memberCount = myGuild.GetMemberCount();
                for (int i = 0; i < memberCount; i++)
                {
                    CGuildRole member = myGuild.GetGuildMemberByIndex(i);
                    // The player's own entry and members with missing data are left out.
                    if (member == null || member.Data == null || (selfID == member.Data.UserID))
                    {
                        continue;
                    }
                    // IsOnline is cast to enumOnlineState as 1 for online and 0 for offline.
                    s_ContactInfoList.Add(new ChatContactInfo(member.Data.PhotoID,
                                                    member.Data.UserID,
                                                    member.Data.Name,
                                                    member.Data.Sex,
                                                    member.Data.VipLevel,
                                                    member.Data.MemberLevel,
                                                    myGuild.Data.GuildName,
                                                    CChatManager.GetInstance().GetUnreadChatCount(member.Data.UserID),
                                                    (enumOnlineState)(member.Data.IsOnline ? 1 : 0)));
                }
                _SetContactListData(true);
                break;
            default:
                break;
        }
    }

    void _SetContactListData(bool needSort)
    {
        if (null == s_ContactInfoList)
        {
            return;
        }
        int destCount = s_ContactInfoList.Count;
        // SetCount runs before the empty check, so an empty buffer still shrinks the view to zero
        // rows.
        m_ContactList.SetCount(destCount);
        if (destCount == 0)
        {
            return;
        }
        if (needSort)
        {
            // Sorted with _SortFunctorCLD under the key in s_ContactSortKeyName.
            s_ContactInfoList.Sort(_SortFunctorCLD);
        }
        for (int i = 0; i < destCount; i++)
        {
            uiContactListCell childCell = m_ContactList.GetChild(i).GetComponent<uiContactListCell>();
            if (null != childCell)
            {
                childCell.SetData(s_ContactInfoList[i]);
            }
            // The row of the current private target is marked active in the list.
            if (s_ContactInfoList[i].UserID == CChatManager.GetInstance().PrivateTargetID)
            {
                m_ContactList.SetActive(i);
            }
        }
    }

    // CLD=>ChatListData
    static int _SortFunctorCLD(ChatContactInfo lth, ChatContactInfo rth)
    {
        // Null entries order before non-null ones; two nulls compare equal.
        if (lth == null)
        {
            return rth == null ? 0 : -1;
        }
        if (rth == null)
        {
            return 1;
        }
        switch (s_ContactSortKeyName.ToLower())
        {
            case "unreadcount":
                return lth.UnreadCount.CompareTo(rth.UnreadCount);
            case "viplevel":
                return lth.VipLevel.CompareTo(rth.VipLevel);
            case "onlinestate":
                // Lower priority values sort first; for example, priorities 0 and 2 give −1. Equal
                // priorities fall back to ascending unread count.
                int lthPriority = CFriendManager.GetPriority(lth.OnlineState);
                int rthPriority = CFriendManager.GetPriority(rth.OnlineState);
                if (lthPriority == rthPriority)
                {
                    return lth.UnreadCount.CompareTo(rth.UnreadCount);
                }
                else
                {
                    return lthPriority < rthPriority ? -1 : 1;
                }
            default:
                break;
        }
        return 0;
    }

    void _UpdateChatContent()
    {
        // Called every frame; returns when the active channel has no group, no version is stored
        // yet, or the group is empty.
        CChatGroup chatGroup = CChatManager.GetInstance().GetChatGroup(CChatManager.GetInstance().ActiveChannel);
        if (chatGroup == null || m_uiChatRefVersion == -1 || chatGroup.GetCount() == 0)
        {
            return;
        }
        bool needMoveToBottom = false;
        long mySelfID = IHelp.GetMainRole().GetUserId();
        // Same version: each call processes at most one message, so a 40-message channel fills in
        // over 40 frames.
        if (m_uiChatRefVersion == chatGroup.GetRefIndex())
        {
            if (true == m_uiRefreshEnd)
            {
                return;
            }

            // The index advances even for system notices and null entries, which are not drawn.
            CChatInfo chatInfo = chatGroup.GetInfo(m_uiChatLabor++);
            if (chatInfo != null && chatInfo.MessageInfo.InfoType == enumSystemNoticeType.enumSystemNoticeType_Count)
            {
                if (mySelfID == chatInfo.UserInfo.SenderID)
                {
                    needMoveToBottom = true;
                }
                // This path marks everything read except voice messages.
                if (chatInfo.MessageInfo.State != enumChatMessageState.enumChatMessageState_Read
                    && chatInfo.MessageInfo.Type != enumChatMessageType.enumChatMessageType_Voice)
                {
                    chatInfo.MessageInfo.State = enumChatMessageState.enumChatMessageState_Read;
                }
                // One cell is appended and bound to the message through ChooseBubble on its
                // uiChatCellMgr.
                m_ChatContent.Increase(1);
                m_ChatContent.GetChild(m_ChatContent.GetCount() - 1).GetComponent<uiChatCellMgr>().ChooseBubble(chatInfo);
            }
            if (needMoveToBottom)
            {
                _MoveToChatAreaBottom();
            }

            // After the last message, drawing stops; the first completion after a channel change
            // also scrolls to the bottom.
            if (chatGroup.GetCount() <= m_uiChatLabor)
            {
                m_uiRefreshEnd = true;
                if (m_uiFirstRefreshEnd)
                {
                    m_uiFirstRefreshEnd = false;
                    _MoveToChatAreaBottom();
                }
            }
        }
        else
        {
            // Version changed: existing cells are rebound to the group's messages from the start,
            // and no cells are added in this path.
            m_uiRefreshEnd = false;
            m_uiChatLabor = 0;
            int cellIndex = 0;
            for (int j = 0; j < chatGroup.GetCount(); j++)
            {
                // Stops once every existing cell is used; any remaining messages are left to the
                // incremental path on later frames.
                if (m_ChatContent.GetCount() <= cellIndex)
                {
                    break;
                }
                CChatInfo chatInfo = chatGroup.GetInfo(j);
                m_uiChatLabor = j + 1;
                if (chatInfo == null)
                {
                    break;
                }
                // Only non-notice messages take a cell; needMoveToBottom ends up reflecting
                // whether the last of them is the player's own.
                if (chatInfo.MessageInfo.InfoType == enumSystemNoticeType.enumSystemNoticeType_Count)
                {
                    needMoveToBottom = false;
                    if (mySelfID == chatInfo.UserInfo.SenderID)
                    {
                        needMoveToBottom = true;
                    }
                    if (chatInfo.MessageInfo.State != enumChatMessageState.enumChatMessageState_Read)
                    {
                        chatInfo.MessageInfo.State = enumChatMessageState.enumChatMessageState_Read;
                    }
                    //刷新气泡
                    m_ChatContent.GetChild(cellIndex).GetComponent<uiChatCellMgr>().ChooseBubble(chatInfo);
                    cellIndex++;
                }
            }
            // Leftover cells past the last rebound one are removed by passing their count to
            // Remove.
            if (cellIndex < m_ChatContent.GetCount())
            {
                m_ChatContent.Remove(m_ChatContent.GetCount() - cellIndex);
            }

            // Storing the new version switches later calls back to the incremental path.
            m_uiChatRefVersion = chatGroup.GetRefIndex();
            if (needMoveToBottom)
            {
                _MoveToChatAreaBottom();
            }

            if (chatGroup.GetCount() <= m_uiChatLabor)
            {
                m_uiRefreshEnd = true;
                if (m_uiFirstRefreshEnd)
                {
                    m_uiFirstRefreshEnd = false;
                    _MoveToChatAreaBottom();
                }
            }
        }
    }

    void _MoveToChatAreaBottom()
    {
        // ReCalculate is sent before MoveToEnd so the end position includes newly bound cells.
        m_ChatContent.SendMessage("ReCalculate", SendMessageOptions.DontRequireReceiver);
        m_ChatContent.SendMessage("MoveToEnd", SendMessageOptions.DontRequireReceiver);
    }

    void _SetVoicePlayAniInternal(int voiceMsgIndex, bool isNeedPlay)
    {
        // The cell at the voice message's index holds its uiChatCell on child 0; a missing cell is
        // ignored.
        UnityEngine.Transform cellTransform = m_ChatContent.GetChild(voiceMsgIndex);
        UnityEngine.Transform cellContent = (null != cellTransform) ? cellTransform.GetChild(0) : null;
        if (null != cellContent)
        {
            cellContent.gameObject.GetComponent<uiChatCell>().SetPlayVoiceAni(isNeedPlay);
        }
    }

    void _SetSelectionSprite(string relativePathInHierachy, enumChatChannel destChannel)
    {
        int destSelIndex = (int)destChannel;
        // Nothing happens without an open pop-up, with an empty path, or for a channel value
        // outside 0 to 4.
        if (null == m_CurChannelListWnd
            || string.IsNullOrEmpty(relativePathInHierachy)
            || destSelIndex < 0 || destSelIndex > 4) //PictureName的下标是[0,4]
        {
            return;
        }
        Transform subSelBtnTransform = m_CurChannelListWnd.transform.FindChild(relativePathInHierachy);
        UISprite subSelBtnSprite = (null != subSelBtnTransform) ? subSelBtnTransform.GetComponent<UISprite>() : null;
        if (null != subSelBtnSprite)
        {
            subSelBtnSprite.spriteName = SelectionPictureName[destSelIndex];
        }
    }

    void _SilenceProcess()
    {
        // SilenceChannel is a bit mask of silenced channels; 0 means none.
        int silence = IHelp.GetMainRole().GetNetProperty().GetInt("SilenceChannel", 0);
        if (silence == 0)
        {
            return;
        }

        // Public is bit 0x1, guild 0x2, room 0x4 and private 0x8. For example, a mask of 6
        // silences guild and room.
        int channleMask = 0;
        switch (CChatManager.GetInstance().ActiveChannel)
        {
            case enumChatChannel.enumChatChannel_Public:
                channleMask = (int)0X00001;
                break;
            case enumChatChannel.enumChatChannel_Guild:
                channleMask = (int)0X00002;
                break;
            case enumChatChannel.enumChatChannel_Room:
                channleMask = (int)0X00004;
                break;
            case enumChatChannel.enumChatChannel_Private:
                channleMask = (int)0X00008;
                break;
            // Channels without a bit here, world included, return before the mask test.
            default:
                channleMask = (int)0X00010;
                return;
        }
        if ((channleMask & silence) != 0)
        {
            m_ActiveInputContent.text = string.Empty;
            Debug.Log("OnClickSend");
            OnTextInputChanged(string.Empty);

            // The hint text is formatted with the main role's "Silence" property.
            int times = IHelp.GetMainRole().GetNetProperty().GetInt("Silence", 0);
            string hint = CTextHelp.GetInstance().GetText("chat_in_silence");
            hint = string.Format(hint, times);
            CMsgManager.GetInstance().PushHintUseTextHelp(hint);
        }
    }

    void HideEmotionPages(bool is_hide)
    {
        // The parameter is the target active state: true shows the list and all pages, false hides
        // them and also resets every tab to "tabs2".
        m_isEmotionWindowOpen = is_hide;
        CMiscHelp.SetActive(m_ListEmoticon, is_hide);
        for (int i = 0; i < m_emotionPages.Length; i++)
        {
            CMiscHelp.SetActive(m_emotionPages[i], is_hide);
        }

        if (!is_hide)
        {
            //restore every icon
            for (int index = 0; index < m_PageActiveFlag.Length; index++)
            {
                Transform transform = m_PageActiveFlag[index];
                if (null == transform)
                {
                    continue;
                }
                UISprite sprite = transform.GetComponent<UISprite>();
                if (sprite != null)
                {
                    sprite.spriteName = "tabs2";
                }
            }
        }
    }

    void SlideEmotionPage(bool is_left)
    {
        // The page index is clamped to 0 or 1, since only two pages are navigated.
        if (m_currentEmotionPage < 0)
        {
            m_currentEmotionPage = 0;
        }
        if (m_currentEmotionPage >= 2)
        {
            m_currentEmotionPage = 1;
        }
        UISprite sprite = m_PageActiveFlag[m_currentEmotionPage].gameObject.GetComponent<UISprite>();
        if (sprite != null)
        {
            sprite.spriteName = "tabs2";
        }

        // Swiping left moves from page 0 to page 1 and swiping right moves back; a swipe past
        // either end only re-marks the current tab.
        if (is_left && m_currentEmotionPage != 1)
        {
            m_emotionPages[m_currentEmotionPage++].SetActive(false);
            m_emotionPages[m_currentEmotionPage].SetActive(true);
        }
        if (!is_left && m_currentEmotionPage != 0)
        {
            m_emotionPages[m_currentEmotionPage--].SetActive(false);
            m_emotionPages[m_currentEmotionPage].SetActive(true);
        }
        sprite = m_PageActiveFlag[m_currentEmotionPage].gameObject.GetComponent<UISprite>();
        if (sprite != null)
        {
            sprite.spriteName = "tabs1";
        }
    }
}
