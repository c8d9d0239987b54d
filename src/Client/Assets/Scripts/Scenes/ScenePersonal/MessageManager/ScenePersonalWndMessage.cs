/*
 * Runs the message window of the personal scene. It has a system-message tab and a player-message
 * tab, a scrolling list of uiMsgCell rows, a detail page with an attachment area, and a pop-up
 * menu of actions on a player message. CMessageManager holds the shared state: ActiveLabel and
 * ActiveIndex choose the tab and the row, its change flags make Update rebuild the list, and its
 * counts decide when more pages are requested from the server. The list grows by at most two cells
 * per Update until it reaches the server total, and cell i is always filled from message i of the
 * active type. Cells report selection and gift collection back through the manager and through
 * numeric messages sent with CDataArray.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class ScenePersonalWndMessage : MonoBehaviour
{
    public enum enumMessageSubPage
    {
        enumMessageSubPage_MainPage,
        enumMessageSubPage_DetailPage,
        enumMessageSubPage_Count
    }


    /// <summary>
    /// Scene references set in the inspector; Awake looks up children under the two tab buttons, so
    /// those buttons must contain the exact child paths it uses.
    /// </summary>
    public Transform m_WndMain;
    public Transform m_BtnSystemMsg;
    public Transform m_BtnPlayerMsg;
    public Transform m_SignEmptyMsg;
    public Transform m_SignUnreadMsg;
    public Transform m_InteractiveMenu;

    public DMListView m_MessageList;

    public Transform m_WndDetail;
    public Transform m_BtnReceiveGift;
    public UILabel m_AppendMsg;
    public UISprite m_GiftImage;
    public UISprite m_ReceivedSign;

    public Transform m_WndReceiveTip;


    /// <summary>
    /// Each tab has an idle and a highlighted child object; _ChangeMessageLabel shows exactly one
    /// of each pair.
    /// </summary>
    private GameObject m_SystemDisactive;
    private GameObject m_SystemActive;

    private GameObject m_PlayerDisactive;
    private GameObject m_PlayerActive;

    /// <summary>
    /// Set when the interactive menu is opened, so that LateUpdate skips one frame and the click
    /// that opened the menu is not taken as a click outside it.
    /// </summary>
    private bool m_bCurLastOne;
    private bool m_bLoadIconDown;
    /// <summary>
    /// Static, so its value is shared by every instance and lasts across enable cycles; it starts
    /// at the Count value so the first Update always counts as a tab change.
    /// </summary>
    private static enumMessageType m_lastActiveLabel = enumMessageType.enumMessageType_Count;

    /// <summary>
    /// The player message chosen in the interactive menu; every OnML handler reads the sender from
    /// it and does nothing while it is null.
    /// </summary>
    private CMessageData m_CurrentSelected = null;

    /// <summary>
    /// Captured in Awake so _ChangeSubPage can restore the layout for messages with attachments
    /// after it has centered the text for messages without one.
    /// </summary>
    private Vector3 m_DetailMsgOrignalPos;
    private UIWidget.Pivot m_DetailMsgOrignalPivot;

    void Awake()
    {
        m_SystemDisactive = m_BtnSystemMsg.FindChild("root/systemTab1").gameObject;
        m_SystemActive = m_BtnSystemMsg.FindChild("root/systemTab2").gameObject;

        m_PlayerDisactive = m_BtnPlayerMsg.FindChild("root/playerTab1").gameObject;
        m_PlayerActive = m_BtnPlayerMsg.FindChild("root/playerTab2").gameObject;

        m_bCurLastOne = false;
        m_bLoadIconDown = false;
        m_DetailMsgOrignalPos = m_AppendMsg.transform.localPosition;
        m_DetailMsgOrignalPivot = m_AppendMsg.pivot;
    }

    /// <summary>
    /// Rebuilds the list when the manager's active tab differs from the last one seen here, or when
    /// the manager flags the active type as changed. _SetMessageData clears that flag only once the
    /// list holds every message, so while the flag stays set the list grows a little on each frame.
    /// </summary>
    void Update()
    {
        enumMessageType activeType = CMessageManager.GetInstance().ActiveLabel;
        if (activeType != m_lastActiveLabel)
        {
            m_lastActiveLabel = activeType;
            _SetMessageData(activeType);
        }
        else
        {
            if (CMessageManager.GetInstance().IsSystemMsgChanged && activeType == enumMessageType.enumMessageType_System)
            {
                _SetMessageData(activeType);
            }
            if (CMessageManager.GetInstance().IsPlayerMsgChanged && activeType == enumMessageType.enumMessageType_Player)
            {
                _SetMessageData(activeType);
            }
        }

        if (!m_bLoadIconDown)
        {
            _LoadSystemItemIcon();
        }
    }

    /// <summary>
    /// Closes the interactive menu on a pointer event that lands on no UI object. The early return
    /// keeps the opening frame from closing the menu at once.
    /// </summary>
    void LateUpdate()
    {
        if (!m_InteractiveMenu.gameObject.activeSelf)
        {
            return;
        }

        if (m_bCurLastOne == true)
        {
            m_bCurLastOne = false;
            return;
        }

        Vector2 mousePos = Vector2.zero;
        // A return value of -1 means no position was read, so nothing is closed on that frame.
        if (CInputHelp.GetMousePosition(true, ref mousePos) != -1)
        {
            if (null == UICamera.hoveredObject)
            {
                _OnCloseMenuClose();
            }
        }
    }

    /// <summary>
    /// Types outside the System..Count range are ignored.
    /// </summary>
    private void ChangeList(enumMessageType message_type)
    {
        if (message_type < enumMessageType.enumMessageType_System || message_type >= enumMessageType.enumMessageType_Count)
        {
            return;
        }

        // The list is emptied first, so the following _SetMessageData calls refill it from index
        // 0.
        m_MessageList.DeleteAll();

        int activeMsgCount = 0;
        int totalAmount = 0;
        CMessageManager.GetInstance().GetMessageCountInfoByType(message_type, ref activeMsgCount, ref totalAmount);
        // An active count of -1 means this type has no data yet. A page is requested and the
        // change flag stays unset, so the list stays empty until the manager's state changes.
        if (-1 == activeMsgCount)
        {
            CMessageManager.GetInstance().SendRequestNextPageInfoToServer((int)message_type);
            return;
        }

        // Setting the change flag makes the next Update call _SetMessageData for this type and
        // refill the emptied list.
        if (message_type == enumMessageType.enumMessageType_Player)
        {
            CMessageManager.GetInstance().IsPlayerMsgChanged = true;
        }
        else if (message_type == enumMessageType.enumMessageType_System)
        {
            CMessageManager.GetInstance().IsSystemMsgChanged = true;
        }
    }

    void OnEnable()
    {
        // Resets the label to Count so the _ChangeMessageLabel call below does not return early
        // when the manager still holds Player from an earlier visit.
        CMessageManager.GetInstance().ActiveLabel = enumMessageType.enumMessageType_Count;
        _ChangeMessageLabel(enumMessageType.enumMessageType_Player);
    }

    void OnDisable()
    {
    }

    void OnPageShow()
    {
        //- 设置回调
        Camera kCamera = IHelp.GetUICamera();
        if (null != kCamera)
        {
            // Registers this object with the UI camera so it can route return actions here;
            // OnPageHide and OnClkReturn undo this with ClearWatchReturnObj.
            kCamera.gameObject.SendMessage("SetWatchReturnObj", this.gameObject, SendMessageOptions.DontRequireReceiver);
        }

        //- 恢复默认操作
        _ChangeSubPage(enumMessageSubPage.enumMessageSubPage_MainPage);
        // If the manager's label is already Player, this call returns early and leaves the tab and
        // list as they are.
        _ChangeMessageLabel(enumMessageType.enumMessageType_Player);

        m_SignUnreadMsg.gameObject.SetActive(false);

        shopModel.GetInstance().ResumeMainRole();
        CMiscHelp.SetAvatarVisible(true);
        CSignsManager.GetInstance().SetCurrentPageType(enumPersonPage.PersonPage_Message);
    }

    void OnPageHide()
    {
        //- 清除回调
        Camera kCamera = IHelp.GetUICamera();
        if (null != kCamera)
        {
            kCamera.gameObject.SendMessage("ClearWatchReturnObj", SendMessageOptions.DontRequireReceiver);
        }

        //- 清除数据
        CMessageManager.GetInstance().SendClearAllReadSign();
        CMessageManager.GetInstance().ClearAll();
    }

    /// <summary>
    /// From the detail page, return only goes back to the list; from the list, it unregisters from
    /// the camera and asks the camera to go back to the main page.
    /// </summary>
    void OnClkReturn()
    {
        if (m_WndDetail.gameObject.activeSelf)
        {
            _ChangeSubPage(enumMessageSubPage.enumMessageSubPage_MainPage);
        }
        else
        {
            Camera kCamera = IHelp.GetUICamera();
            if (null != kCamera)
            {
                kCamera.gameObject.SendMessage("ClearWatchReturnObj", SendMessageOptions.DontRequireReceiver);
                kCamera.gameObject.SendMessage("OnClkReturn2MainPage", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void OnOpenSystemMsgProc()
    {
        _ChangeMessageLabel(enumMessageType.enumMessageType_System);
    }

    void OnOpenPlayerMsgProc()
    {
        _ChangeMessageLabel(enumMessageType.enumMessageType_Player);
    }

    /// <summary>
    /// The z component carries the list index and x, y the screen position. A zero vector or an
    /// index of -1 means no row, so nothing happens.
    /// </summary>
    void OnShowMenu(Vector3 posAndIndex)
    {
        if (posAndIndex == Vector3.zero || (int)posAndIndex.z == -1)
        {
            return;
        }

        //en: Show detail information about this message , if it is a system message.
        //cn: 如果是系统信息,显示信息详情
        if (CMessageManager.GetInstance().ActiveLabel == enumMessageType.enumMessageType_System)
        {
            // System messages open the detail page, which itself does nothing while ActiveIndex is
            // still -1.
            _ChangeSubPage(enumMessageSubPage.enumMessageSubPage_DetailPage);
        }
        //en: Show Menu, if it is a Player message.
        //cn: 如果是玩家显示菜单
        else if (CMessageManager.GetInstance().ActiveLabel == enumMessageType.enumMessageType_Player)
        {
            int iActiveIndex = (int)posAndIndex.z;
            CMessageData kMessageData = CMessageManager.GetInstance().GetMessageByIndex(CMessageManager.GetInstance().ActiveLabel, iActiveIndex);

            // Messages sent by the local player give no menu.
            if (IHelp.GetMainRole().GetUserId() == kMessageData.m_SenderID)
            {
                return;
            }

            // The mail menu gets the sender's ID and name.
            CMenuManager.GetInstance().OnShowMenu(MainMenuType.MAIN_MENU_TYPE_MAIL, kMessageData.m_SenderID, kMessageData.m_SenderName);
        }
    }

    /// <summary>
    /// For system rows, the detail page opens only once ActiveIndex has been set, which
    /// uiMsgCell.OnActive does. For player rows, the message is stored in m_CurrentSelected and the
    /// interactive menu is placed near the pointer.
    /// </summary>
    void OnShowPlayerInteractiveMenuProc(Vector3 pos)
    {
        if (CMessageManager.GetInstance().ActiveLabel == enumMessageType.enumMessageType_System)
        {
            if (CMessageManager.GetInstance().ActiveIndex >= 0)  //- 如果已经双击过则变底页面.
            {
                _ChangeSubPage(enumMessageSubPage.enumMessageSubPage_DetailPage);
            }
        }

        if (CMessageManager.GetInstance().ActiveLabel == enumMessageType.enumMessageType_Player)
        {
            int iActiveIndex = (int)pos.z;
            if (iActiveIndex == -1)
            {
                return;
            }

            m_CurrentSelected = CMessageManager.GetInstance().GetMessageByIndex(CMessageManager.GetInstance().ActiveLabel, iActiveIndex);
            if (IHelp.GetMainRole().GetUserId() == m_CurrentSelected.m_SenderID)
            {
                return;
            }
            // Tells LateUpdate to skip this frame so the menu is not closed at once.
            m_bCurLastOne = true;
            m_InteractiveMenu.gameObject.SetActive(true);

            Vector2 deltaPos = Vector2.zero;
            // X is capped so the menu starts no closer than 160 pixels to the right edge. Worked
            // example: with a 1280x720 screen, pos (1200, 300) and scale 1, x becomes min(1200,
            // 1120) - 640 = 480 and y becomes 360 - 300 = 60.
            deltaPos.x = Mathf.Min(pos.x, Screen.width - 160) - 0.5f * Screen.width;
            deltaPos.y = 0.5f * Screen.height - pos.y;

            // Continuing the example: the menu goes to x = (480 - 640) / 1 - 30 = -190 and y = 60
            // / 1 + 20 = 80, with z fixed at -6.
            float scale = Mathf.Min(CAppOSHelp.GetRealScaleX(), CAppOSHelp.GetRealScaleY());
            Vector3 kMenuPos = m_InteractiveMenu.transform.localPosition;
            kMenuPos.x = (deltaPos.x - 0.5f * Screen.width) / scale - 30;
            kMenuPos.y = deltaPos.y / scale + 20;
            kMenuPos.z = -6;
            m_InteractiveMenu.transform.localPosition = kMenuPos;
        }
    }

    /// <summary>
    /// The open page is set to the message page before the null check, so it is set even when
    /// nothing is selected.
    /// </summary>
    void OnMLCardProc()
    {
        CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_Message);

        if (m_CurrentSelected == null)
        {
            return;
        }

        Camera kCamera = CRoot.GetInstance().GetCamera().GetUICamera();
        if (null != kCamera)
        {
            // The UI camera is asked to show the sender's card, and then the menu closes.
            kCamera.gameObject.SendMessage("OnShowOtherCard", m_CurrentSelected.m_SenderID, SendMessageOptions.DontRequireReceiver);
        }

        _OnCloseMenuClose();
    }

    void OnMLChatProc()
    {
        CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_Message);

        if (m_CurrentSelected == null)
        {
            return;
        }

        Camera kCamera = CRoot.GetInstance().GetCamera().GetUICamera();
        if (null != kCamera)
        {
            // Same flow as OnMLCardProc, but opens a private chat with the sender.
            kCamera.gameObject.SendMessage("OnOpenPrivateChatPage", m_CurrentSelected.m_SenderID, SendMessageOptions.DontRequireReceiver);
        }

        _OnCloseMenuClose();

    }

    void OnMLConcernProc()
    {
        if (m_CurrentSelected == null)
        {
            return;
        }

        // Sends a numeric request code followed by the sender ID; the window keeps no state from
        // it.
        CDataArray kSendMsg = new CDataArray();
        kSendMsg.Push(1000);
        kSendMsg.Push(m_CurrentSelected.m_SenderID);
        kSendMsg.Flush();

        _OnCloseMenuClose();
    }

    void OnMLPresentProc()
    {
        if (m_CurrentSelected == null)
        {
            return;
        }

        // The gift manager gets its target's name and ID before InitUI is called.
        CGiftManager.GetInstance().SetTarget(m_CurrentSelected.m_SenderName, m_CurrentSelected.m_SenderID);
        CGiftManager.GetInstance().InitUI();

        _OnCloseMenuClose();
    }

    /// <summary>
    /// Hides the interactive menu and passes -1 to the list's SetActive, as the other reset paths
    /// in this class also do.
    /// </summary>
    void _OnCloseMenuClose()
    {
        m_InteractiveMenu.gameObject.SetActive(false);
        m_MessageList.SetActive(-1);
    }

    /// <summary>
    /// The detail page needs a selected row (ActiveIndex other than -1). It hides the avatar, main
    /// window, tip and list, then shows the active message. The main page reverses those visibility
    /// changes. Both paths end by hiding the interactive menu.
    /// </summary>
    public void _ChangeSubPage(enumMessageSubPage page)
    {
        if (page == enumMessageSubPage.enumMessageSubPage_DetailPage)
        {
            if (CMessageManager.GetInstance().ActiveIndex == -1)
            {
                return;
            }

            CMiscHelp.SetAvatarVisible(false);
            m_WndMain.gameObject.SetActive(false);
            m_WndReceiveTip.gameObject.SetActive(false);

            m_MessageList.gameObject.SetActive(false);

            m_WndDetail.gameObject.SetActive(true);

            CMessageData messageData = CMessageManager.GetInstance().GetMessageByIndex(CMessageManager.GetInstance().ActiveLabel, CMessageManager.GetInstance().ActiveIndex);
            // With no message at the active index, the attachment controls are hidden and the text
            // and gift texture are cleared.
            if (messageData != null)
            {
                if (messageData.m_HasAttachment == true)
                {
                    // The receive button and the received sign are opposites: an attachment not
                    // yet collected shows the button, and a collected one shows the sign.
                    m_BtnReceiveGift.gameObject.SetActive(!messageData.m_IsGetAttachment);
                    m_ReceivedSign.gameObject.SetActive(messageData.m_IsGetAttachment);
                    m_GiftImage.gameObject.SetActive(true);

                    m_AppendMsg.pivot = m_DetailMsgOrignalPivot;
                    m_AppendMsg.transform.localPosition = m_DetailMsgOrignalPos;
                }
                else
                {
                    m_BtnReceiveGift.gameObject.SetActive(false);
                    m_ReceivedSign.gameObject.SetActive(false);
                    m_GiftImage.gameObject.SetActive(false);

                    // With no attachment the text is top-pivoted and centered at x = 0, keeping
                    // the original y and z.
                    m_AppendMsg.pivot = UIWidget.Pivot.Top;
                    m_AppendMsg.transform.localPosition = new Vector3(0f, m_DetailMsgOrignalPos.y, m_DetailMsgOrignalPos.z);
                }
                m_AppendMsg.text = messageData.m_Description;

                if (messageData.m_HasAttachment == true)
                {
                    _LoadSystemItemIcon();
                }
            }
            else
            {
                m_BtnReceiveGift.gameObject.SetActive(false);
                m_ReceivedSign.gameObject.SetActive(false);

                m_AppendMsg.text = string.Empty;
                m_GiftImage.mainTexture = null;
            }

            m_MessageList.SetActive(-1);
        }
        else
        {
            CMiscHelp.SetAvatarVisible(true);
            m_WndMain.gameObject.SetActive(true);
            m_WndDetail.gameObject.SetActive(false);
            m_WndReceiveTip.gameObject.SetActive(false);
            m_MessageList.gameObject.SetActive(true);
        }

        m_InteractiveMenu.gameObject.SetActive(false);
    }

    // 加载系统信息物件的icon
    void _LoadSystemItemIcon()
    {
        CMessageData messageData = CMessageManager.GetInstance().GetMessageByIndex(CMessageManager.GetInstance().ActiveLabel, CMessageManager.GetInstance().ActiveIndex);
        if (messageData == null)
        {
            return;
        }

        if (messageData.m_HasAttachment == false)
        {
            return;
        }

        IAttachMent attachment = messageData.GetAttachment(0);
        if (attachment == null)
        {
            return;
        }

        CDataArray sData = new CDataArray();
        if (sData == null)
        {
            return;
        }
        attachment.Serial(sData);
        string strPath = CShopManager.GetIconPath(sData.GetInt(0, 0));
        if (string.IsNullOrEmpty(strPath))
        {
            return;
        }


    }

    // 把活跃消息变为要显示的消息标签
    void _ChangeMessageLabel(enumMessageType label)
    {
        if (label == CMessageManager.GetInstance().ActiveLabel)
        {
            return;
        }
        CMessageManager.GetInstance().ActiveLabel = label;
        // ActiveIndex is reset to -1 here, which keeps the detail page closed until a row in the
        // new tab is activated.
        CMessageManager.GetInstance().ActiveIndex = -1;

        switch (label)
        {
            case enumMessageType.enumMessageType_System: //- 系统消息.
                m_SystemDisactive.SetActive(false);
                m_SystemActive.SetActive(true);

                m_PlayerDisactive.SetActive(true);
                m_PlayerActive.SetActive(false);
                break;
            case enumMessageType.enumMessageType_Player: //- 玩家消息.
                m_SystemDisactive.SetActive(true);
                m_SystemActive.SetActive(false);

                m_PlayerDisactive.SetActive(false);
                m_PlayerActive.SetActive(true);
                break;
            default: break;
        }

        ChangeList(label);

        m_MessageList.SetActive(-1);
        m_InteractiveMenu.gameObject.SetActive(false);

        CDataArray kEventData = new CDataArray();
        if (kEventData != null)
        {
            // The sign data holds only the label as an int.
            kEventData.Push((int)label);
            CSignsManager.GetInstance().DeleteSigns(kEventData);
        }
    }

    /// <summary>
    /// Adds list cells up to the server total. When the list already matches, it clears the change
    /// flag for the active type and stops, which also stops the Update rebuilds.
    /// </summary>
    void _SetMessageData(enumMessageType activeType)
    {
        int activeMsgCount = 0;      //- 当前类别总消息数量,即拥有的消息数量.
        int totalAmount = 0;         //- 服务器告知的消息总数量,可能比消息数量大.
        CMessageManager.GetInstance().GetMessageCountInfoByType(activeType, ref activeMsgCount, ref totalAmount);

        int curMsgCount = m_MessageList.GetCount();           //- 当前已加载的消息数量.
        if (totalAmount == curMsgCount)
        {
            if (CMessageManager.GetInstance().IsPlayerMsgChanged && activeType == enumMessageType.enumMessageType_Player)
            {
                CMessageManager.GetInstance().IsPlayerMsgChanged = false;
            }
            if (CMessageManager.GetInstance().IsSystemMsgChanged && activeType == enumMessageType.enumMessageType_System)
            {
                CMessageManager.GetInstance().IsSystemMsgChanged = false;
            }

            return;
        }

        // A total of zero or less shows the empty sign. The change flag stays set in this case
        // unless the list count is also zero, since that case was handled above.
        if (totalAmount <= 0)
        {
            m_SignEmptyMsg.gameObject.SetActive(true);
            return;
        }
        else
        {
            m_SignEmptyMsg.gameObject.SetActive(false);
        }

        if (curMsgCount < totalAmount)
        {
            //- 补齐消息.
            int loadAmount;
            int exceptAmount = totalAmount;

            //- 为了刷新自动刷新，所以这里多加载两条数据，常量必须大于自动刷新的判断常量.
            loadAmount = Mathf.Min(exceptAmount, (curMsgCount+2));

            m_MessageList.Increase(loadAmount - curMsgCount);

            // Cell i is filled from message i, which keeps list children and manager indices in
            // the same order. OnCloseUnDoDissolveProc depends on this when it uses ActiveIndex as
            // a child index.
            for (int i = curMsgCount; i < loadAmount; ++i)
            {
                CMessageData kMsgData = CMessageManager.GetInstance().GetMessageByIndex(activeType, i);
                // A missing message leaves its new cell unfilled.
                if (kMsgData != null)
                {
                    m_MessageList.GetChild(i).GetComponent<uiMsgCell>().SetData(kMsgData);
                }
            }
        }
    }

    /// <summary>
    /// Collects the attachment of the active message. It sends the same request code and message ID
    /// as uiMsgCell.SendToServerGetGift, records the gift state in the manager, and flags the
    /// matching list cell. OnClkReturn then leaves the detail page.
    /// </summary>
    public void OnCloseUnDoDissolveProc()
    {
        CDataArray kSendMsg = new CDataArray();
        if (null == kSendMsg)
        {
            return;
        }

        enumMessageType messageType = CMessageManager.GetInstance().ActiveLabel;
        int activeIndex = CMessageManager.GetInstance().ActiveIndex;
        CMessageData messageData = CMessageManager.GetInstance().GetMessageByIndex(messageType, activeIndex);
        if (null == messageData)
        {
            return;
        }

        kSendMsg.Push(1033);
        kSendMsg.Push(messageData.m_MsgID);
        kSendMsg.Flush();

        //设置该信息的状态
        CMessageManager.GetInstance().SetMessageGetGiftState(messageType, activeIndex, true);
        //改变UI上的附件表示状态
        m_MessageList.GetChild(activeIndex).GetComponent<uiMsgCell>().ChangeReadState();
        OnClkReturn();
    }

    // 滑动条位置变化
    void OnScrollPosChanged(float fValue)
    {
        int activeMsgCount = 0;
        int totalAmount = 0;
        enumMessageType type = CMessageManager.GetInstance().ActiveLabel;
        CMessageManager.GetInstance().GetMessageCountInfoByType(type, ref activeMsgCount, ref totalAmount);
        // A negative held count means no data for this type, so no request is made.
        if (0 > activeMsgCount)
        {
            return;
        }

        // Example: fValue 0.5 with 20 held messages gives a start index of 10, and the end lies
        // two page sizes after it.
        int curShowPageStartIndex = Mathf.CeilToInt(fValue * activeMsgCount);
        int curShowPageEndIndex = curShowPageStartIndex + 2 * (int)CMessageManager.MESSAGE_COUNT_IN_ONE_PAGE;
        int curMsgSendAmout = CMessageManager.GetInstance().GetMessageSendCount((int)type);
        if (curMsgSendAmout < curShowPageEndIndex)
        {
            CMessageManager.GetInstance().SendRequestNextPageInfoToServer((int)type);
        }
    }
}

/// <summary>
/// A single list row. SetData fills it from a CMessageData. OnActive, OnDisactive and the
/// three-entry m_StateList switch between the idle and selected looks. OnClkGet and ChangeReadState
/// change the attachment signs, and m_TypeImage, indexed by ImageType, shows the new, gift, detail
/// or plain icon.
/// </summary>
public class uiMsgCell : MonoBehaviour
{
    private enum ImageType
    {
        IMAGE_TYPE_NEW,
        IMAGE_TYPE_GIFT,
        IMAGE_TYPE_DETAIL,
        IMAGE_TYPE_NONE,
        IMAGE_TYPE_MAX
    }

    /// <summary>
    /// m_StateList needs at least three entries and m_TypeImage at least IMAGE_TYPE_MAX, because
    /// both are indexed directly.
    /// </summary>
    public Transform[] m_StateList;
    public UISprite[] m_TypeImage;
    public UITexture m_PlayerPhoto;
    public UILabel m_Title;
    public UILabel m_Description;
    public UILabel m_Time;

    public Transform m_BtnReceive;
    public UISprite m_NotReceive;
    public UISprite m_AlreadyReceived;
    public UISprite m_DetailSign;

    public Transform m_CharmValueRoot;
    public UISprite m_CharmValueOnes;
    public UISprite m_CharmValueTens;

    private CMessageData m_Data;
    private bool m_readStateChanged;

    void Start()
    {
        m_readStateChanged = false;
    }

    /// <summary>
    /// Applies the flag set by ChangeReadState: it shows the received sign, hides the not-received
    /// sign and refreshes the type icons, all on the next frame.
    /// </summary>
    void Update()
    {
        if (!m_readStateChanged)
        {
            return;
        }

        m_readStateChanged = false;

        _SetVisible(m_AlreadyReceived.gameObject, true);
        _SetVisible(m_NotReceive.gameObject, false);

        SetImageType();
    }

    /// <summary>
    /// Resets every optional sign to hidden, then shows the receive button (attachment), the charm
    /// digits (no attachment and charm above 0), or neither. The row is left in its idle state.
    /// </summary>
    public void SetData(CMessageData _data)
    {
        m_Data = _data;

        m_Title.text = m_Data.m_Title;
        m_Description.text = m_Data.m_Description;
        m_Time.text = m_Data.m_Time;
        _SetVisible(m_PlayerPhoto.gameObject, false);

        SetImageType();

        if (m_Data.m_Type == enumMessageType.enumMessageType_Player)
        {
            // Player rows get the default photo for the sender's sex, although the photo object
            // was hidden just above.
            m_PlayerPhoto.mainTexture = CMiscHelp.GetDefaultUserPhoto(m_Data.m_SenderSex);
        }

        _SetVisible(m_BtnReceive.gameObject, false);
        _SetVisible(m_NotReceive.gameObject, false);
        _SetVisible(m_AlreadyReceived.gameObject, false);
        _SetVisible(m_DetailSign.gameObject, false);

        _SetVisible(m_CharmValueRoot.gameObject, false);
        _SetVisible(m_CharmValueOnes.gameObject, false);
        _SetVisible(m_CharmValueTens.gameObject, false);

        if (m_Data.m_HasAttachment == true)
        {
            _SetVisible(m_BtnReceive.gameObject, true);
            if (m_Data.m_IsGetAttachment == true)
            {
                _SetVisible(m_AlreadyReceived.gameObject, true);
            }
            else
            {
                _SetVisible(m_NotReceive.gameObject, true);
            }
        }
        else if (m_Data.m_CharmValue > 0)
        {
            _SetVisible(m_CharmValueRoot.gameObject, true);

            // Charm is clamped to 1..99 and drawn as digit sprites named "b" followed by the
            // digit. For example, 7 shows only the ones digit "b7", 37 shows "b3" and "b7", and
            // 150 is clamped to 99 and shows "b9" twice.
            int iCharmValue = Mathf.Clamp(m_Data.m_CharmValue, 1, 99);
            if (iCharmValue < 10)
            {
                _SetVisible(m_CharmValueOnes.gameObject, true);
                m_CharmValueOnes.spriteName = "b" + iCharmValue;
            }
            else
            {
                _SetVisible(m_CharmValueOnes.gameObject, true);
                _SetVisible(m_CharmValueTens.gameObject, true);

                int iTens = iCharmValue / 10;
                int iOnes = iCharmValue % 10;
                m_CharmValueTens.spriteName = "b" + iTens;
                m_CharmValueOnes.spriteName = "b" + iOnes;
            }
        }
        else if (!_IsAllShowed())
        {
        }

        // All three state objects are hidden first, then state 0 is shown, so the row always
        // starts in its idle look.
        _SetVisible(m_StateList[0].gameObject, false);
        _SetVisible(m_StateList[1].gameObject, false);
        _SetVisible(m_StateList[2].gameObject, false);
        _SetVisible(m_StateList[0].gameObject, true);
    }

    public void ChangeReadState()
    {
        m_readStateChanged = true;
    }

    /// <summary>
    /// Selecting a system row stores its list index as ActiveIndex, which the window needs before
    /// it opens the detail page.
    /// </summary>
    public void OnActive()
    {
        if (m_Data.m_Type == enumMessageType.enumMessageType_System)
        {
            CMessageManager.GetInstance().ActiveIndex = GetComponent<DMListViewItem>().GetIndex();
        }

        _SetVisible(m_StateList[0].gameObject, false);
        _SetVisible(m_StateList[1].gameObject, true);
        _SetVisible(m_StateList[2].gameObject, false);

        // The first activation marks the message read locally and hides the new icon.
        if (!m_Data.m_IsReadAlready)
        {
            m_Data.SetState("read", true);
            _SetVisible(m_TypeImage[(int)ImageType.IMAGE_TYPE_NEW].gameObject, false);
        }

        //- 这段代码只有系统信息用到.
        if (m_Data.m_Type == enumMessageType.enumMessageType_System && CMessageManager.GetInstance().LastItem != this.gameObject)
        {
            if (CMessageManager.GetInstance().LastItem != null)
            {
                CMessageManager.GetInstance().LastItem.SendMessage("OnDisactive", SendMessageOptions.DontRequireReceiver);
            }
            CMessageManager.GetInstance().LastItem = this.gameObject;
        }

        // The read notice is sent on every activation, even for a message that was already read.
        SendToServerNotifyRead();
    }

    public void OnDisactive()
    {
        _SetVisible(m_StateList[0].gameObject, true);
        _SetVisible(m_StateList[1].gameObject, false);
        _SetVisible(m_StateList[2].gameObject, false);
    }

    /// <summary>
    /// Sends the collect request and then updates the local data and signs right away, without
    /// waiting for a reply.
    /// </summary>
    public void OnClkGet()
    {
        CMenuManager.GetInstance().MenuStateValid = true;
        SendToServerGetGift();

        m_Data.m_IsReadAlready = true;
        m_Data.m_IsGetAttachment = true;
        _SetVisible(m_AlreadyReceived.gameObject, true);
        _SetVisible(m_NotReceive.gameObject, false);

        SetImageType();
    }

    // 设置图片类型
    private void SetImageType()
    {
        for (int i = 0; i < (int)ImageType.IMAGE_TYPE_MAX; ++i)
        {
            _SetVisible(m_TypeImage[i].gameObject, false);
        }

        _SetVisible(m_TypeImage[(int)ImageType.IMAGE_TYPE_NEW].gameObject, !m_Data.m_IsReadAlready);

        if (m_Data.m_HasAttachment == true)
        {
            _SetVisible(m_TypeImage[(int)ImageType.IMAGE_TYPE_GIFT].gameObject, true);
        }
        else if (m_Data.m_Type == enumMessageType.enumMessageType_Player)
        {
            _SetVisible(m_TypeImage[(int)ImageType.IMAGE_TYPE_NONE].gameObject, true);
        }
        else
        {
            _SetVisible(m_TypeImage[(int)ImageType.IMAGE_TYPE_DETAIL].gameObject, true);
        }
    }

    // 通知服务器已读消息
    private void SendToServerNotifyRead()
    {
        CDataArray kSendMsg = new CDataArray();
        if (kSendMsg == null)
        {
            return;
        }
        kSendMsg.Push(1031);
        kSendMsg.Push(m_Data.m_MsgID);
        kSendMsg.Flush();
    }

    // 通知服务器领取奖品
    private void SendToServerGetGift()
    {
        CDataArray kSendMsg = new CDataArray();
        if (kSendMsg == null)
        {
            return;
        }
        kSendMsg.Push(1033);
        kSendMsg.Push(m_Data.m_MsgID);
        kSendMsg.Flush();
    }

    private void _SetVisible(GameObject destObj, bool visible)
    {
        if (null == destObj)
        {
            return;
        }

        destObj.SetActive(visible);
    }

    /// <summary>
    /// Returns false when the drawn width of the description is more than its line width minus 20.
    /// For example, with a line width of 300, a drawn width of 290 returns false.
    /// </summary>
    private bool _IsAllShowed()
    {
        float width = CFontHelp.GetDrawPixelWidth(m_Description);
        float lineWidth = m_Description.lineWidth;

        if (width > (lineWidth - 20))
        {
            return false;
        }

        return true;
    }
}
