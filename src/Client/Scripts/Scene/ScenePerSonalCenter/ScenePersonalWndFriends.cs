/*
 * Drives the personal-center friends window and its list rows. ScenePersonalWndFriends switches
 * between a friend list page and a player search page. Its Update polls the friend manager or the
 * search table every frame and rebuilds the matching DMListView only when that source reports a
 * change, handing each row its CFriendInfo. LogicFriendItem and logicSearchItem rows show name,
 * level, VIP and photo, and send their own requests through CDataArray packets or SendMessage to
 * the UI camera. Tab changes, page switches and searches mark the source as changed or ask the
 * server for a new list, and the next Update picks that up.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;



/// <summary>
/// One friend row: SetFriendInfo fills it, and Update keeps retrying the head photo until it is
/// ready.
/// </summary>
public class LogicFriendItem : MonoBehaviour
{
    public GameObject m_ActiveRoot;
    public GameObject m_DisActiveRoot;
    public UITexture m_Head;
    public UILabel m_Level;
    public UISprite m_VipSprite;
    public UILabel m_LabelName;
    public GameObject m_InGame;
    public GameObject m_OnLine;
    public GameObject m_OffLine;

    CFriendInfo m_Friend;
    bool m_IsActive;
    bool m_IsUserPhotoReady;
    Vector3 m_PhotoSize;

    void Awake()
    {
        m_IsActive = false;
        m_IsUserPhotoReady = false;
        // The head's starting scale is kept and passed as the size to every photo request.
        m_PhotoSize = m_Head.transform.localScale;
        m_OnLine.SetActive(false);
        m_OffLine.SetActive(false);
    }

    void Start()
    {
    }

    void Update()
    {
        // Retries each frame until GetCustomUserPhoto returns true; with no friend set, nothing is
        // fetched.
        if (!m_IsUserPhotoReady && null != m_Friend)
        {
            m_IsUserPhotoReady = CMiscHelp.GetCustomUserPhoto(m_Head, m_Friend._userID, m_Friend._photoHeadID, m_Friend._sex, m_PhotoSize);
        }
    }

    public void SetFriendInfo(CFriendInfo info)
    {
        m_Friend = info;
        // On null the row keeps its previous labels and m_Friend stays null, so Update stops
        // fetching the photo.
        if (null == m_Friend)
        {
            IHelp.GetLogManager().LogConsole("[Error] : Null To Friend Infomation!!");
            return;
        }

        //设置删除按钮状态
        Transform mDeleteButton = m_ActiveRoot.transform.FindChild("Btn_Delete");
        if (null != mDeleteButton)
        {
            // Fans get no delete button, and OnClkDelete also ignores fans.
            mDeleteButton.gameObject.SetActive(m_Friend._FriendType != enumFriendType.enumFriendType_Fans);
        }

        //设置情侣或搭档显示
        string strLover = string.Empty;
        // An _isLover value of 1 appends the lover text to the name and 2 appends the partner
        // text; any other value appends nothing.
        if (1 == info._isLover)
        {
            strLover = CTextHelp.GetInstance().GetText("lover");
        }
        if (2 == info._isLover)
        {
            strLover = CTextHelp.GetInstance().GetText("partner");
        }


        m_LabelName.text = m_Friend._name+ strLover;

        //根据是否在线显示信息
        Color nameColor = CMiscHelp.ProcessOnlineState(info._OnlineState, m_Head, info._member_level, info._userID, info._sex);

        m_LabelName.color = nameColor;
        m_LabelName.effectColor = nameColor;   //描边颜色

        m_Level.text = info._Level.ToString();

        //VIP信息
        if (0 < info._VipLevel)
        {
            m_VipSprite.gameObject.SetActive(true);
            CVipManager.SetVipLevel(m_VipSprite, info._VipLevel);
            CMiscHelp.AdjustVipPosition(m_LabelName, m_VipSprite.gameObject);
        }
        else
        {
            m_VipSprite.gameObject.SetActive(false);
        }

        //对战游戏标识
        m_InGame.SetActive(enumOnlineState.enumOnlineState_InDance == info._OnlineState);

        //get user photo
        m_IsUserPhotoReady = CMiscHelp.GetCustomUserPhoto(m_Head, m_Friend._userID, m_Friend._photoHeadID, m_Friend._sex, m_PhotoSize);
    }

    void OnActive()
    {
        m_IsActive = true;
        m_ActiveRoot.SetActive(true);
        m_DisActiveRoot.SetActive(false);
    }

    void OnDisactive()
    {
        m_IsActive = false;
        m_ActiveRoot.SetActive(false);
        m_DisActiveRoot.SetActive(true);
    }

    void OnClkDelete()
    {
        if (null == m_Friend || m_Friend._FriendType == enumFriendType.enumFriendType_Fans)
            return;
        // The packet holds the request code, the server-side friend type and the user id, pushed
        // in that order before Flush; the row itself is left as is here.
        CDataArray pData = new CDataArray();
        pData.Push(1002);                                                   //删除请求
        pData.Push(CFriendManager.ToServerType(m_Friend._FriendType));      //删除类型
        pData.Push(m_Friend._userID);                                       //删除好友
        pData.Flush();
    }

    void OnClkChatPrivate()
    {
        // Records the friend page with CRoot, then asks the UI camera's object to open private
        // chat for this user; no receiver is required.
        CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_Friend);

        Camera root = CRoot.GetInstance().GetCamera().GetUICamera();
        if (null != root)
        {
            root.gameObject.SendMessage("OnOpenPrivateChatPage", m_Friend._userID,SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnClkSendGift()
    {
        CGiftManager.GetInstance().SetTarget(m_Friend._name, m_Friend._userID);
        CGiftManager.GetInstance().InitUI();
    }

    void OnClkShowBusinessCard()
    {
        CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_Friend);

        // Unlike the chat button, the camera here is found by the scene path UI Root/Camera.
        GameObject uiRoot = GameObject.Find("UI Root/Camera");
        if (null != uiRoot)
        {
            uiRoot.SendMessage("OnShowOtherCard", m_Friend._userID,SendMessageOptions.DontRequireReceiver);
        }
    }
}

/// <summary>
/// Owns the two pages and the friend-type tab. m_ShownFriends keeps the order in which rows were
/// last filled, and OnShowMenu uses it to map a row index back to a friend.
/// </summary>
public class ScenePersonalWndFriends : MonoBehaviour
{
    public Transform m_WndList;
    public Transform m_WndSearch;
    public DMListView m_ListFriends;
    public DMListView m_ListSearch;
    public GameObject m_SpritFriendActive;
    public GameObject m_SpritFriendDisActive;
    public GameObject m_SpritFocusActive;
    public GameObject m_SpritFocusDisActive;
    public GameObject m_SpritFansActive;
    public GameObject m_SpritFansDisActive;
    public UILabel m_LabelSearchKey;

    enumFriendType m_activeFriendType;
    List<CFriendInfo> m_ShownFriends = new List<CFriendInfo>();
    public enum enumFriendPage
    {
        enumPageList,
        enumPageSearch
    };
    enumFriendPage m_ActivePage;

    void Awake()
    {
        // Starts on the Friend tab and the list page; Start then calls ShowSubPage to set up the
        // windows.
        m_activeFriendType = enumFriendType.enumFriendType_Friend;
        m_ActivePage = enumFriendPage.enumPageList;
    }

    void Start()
    {
        ShowSubPage(enumFriendPage.enumPageList);
    }

    void Update()
    {
        // Runs every frame, but each update method returns at once unless its source's changed
        // flag is set.
        if (enumFriendPage.enumPageList == m_ActivePage)
            OnUpdateFriendsList();
        else
            OnUpdateSearchList();
    }

    void OnEnable()
    {
        // Each time the window is enabled, both lists get -1 through SetActive, the same value
        // OnClearListItemActive uses for the current page.
        m_ListFriends.SetActive(-1);
        m_ListSearch.SetActive(-1);
    }

    #region PageChange

    public void ShowSubPage(enumFriendPage page)
    {
        switch (page)
        {
            case enumFriendPage.enumPageList:
                {
                    m_WndSearch.gameObject.SetActive(false);
                    m_WndList.gameObject.SetActive(true);
                    m_ListFriends.gameObject.SetActive(true);
                    m_ListSearch.gameObject.SetActive(false);
                    m_ListFriends.SetActive(-1);
                    m_ListSearch.SetActive(-1);
                    // Marking the source changed makes the next Update refill the list that was
                    // just shown.
                    CFriendManager.GetInstance().SetChanged(true);
                }
                break;
            case enumFriendPage.enumPageSearch:
                {
                    m_WndList.gameObject.SetActive(false);
                    m_WndSearch.gameObject.SetActive(true);
                    m_ListFriends.gameObject.SetActive(false);
                    m_ListSearch.gameObject.SetActive(true);
                    m_ListFriends.SetActive(-1);
                    m_ListSearch.SetActive(-1);
                    CPlayerSearchTable.GetInstance().SetChanged(true);
                }
                break;
        }
        m_ActivePage = page;
    }

    public enumFriendType ActiveLabel
    {
        get
        {
            return m_activeFriendType;
        }
    }

    public enumFriendPage ActivePage
    {
        get
        {
            return m_ActivePage;
        }
    }
    #endregion
    // change list page
    void ClkShowFriends()
    {
        ChangeActiveFriendType(enumFriendType.enumFriendType_Friend);
    }

    void ClkShowFans()
    {
        ChangeActiveFriendType(enumFriendType.enumFriendType_Fans);
    }

    void ClkShowFocus()
    {
        ChangeActiveFriendType(enumFriendType.enumFriendType_Focused);
    }

    void ChangeActiveFriendType(enumFriendType type)
    {
        // Clicking the tab that is already active does nothing, so no request is repeated.
        if (type == m_activeFriendType)
            return;
        m_activeFriendType = type;
        // change light
        m_SpritFriendActive.SetActive(type == enumFriendType.enumFriendType_Friend);
        m_SpritFriendDisActive.SetActive(type != enumFriendType.enumFriendType_Friend);

        m_SpritFocusActive.SetActive(type == enumFriendType.enumFriendType_Focused);
        m_SpritFocusDisActive.SetActive(type != enumFriendType.enumFriendType_Focused);

        m_SpritFansActive.SetActive(type == enumFriendType.enumFriendType_Fans);
        m_SpritFansDisActive.SetActive(type != enumFriendType.enumFriendType_Fans);
        // reset list
        CFriendManager.GetInstance().SetChanged(true);
        // The new tab's type is also pushed as an int into a CDataArray for DeleteSigns, and
        // Update is then called directly so the rows refresh in the same frame.
        CFriendManager.GetInstance().SendServerListRequest(type);

        CDataArray arr = new CDataArray();
        if (arr != null)
        {
            arr.Push((int)m_activeFriendType);
            CSignsManager.GetInstance().DeleteSigns(arr);
        }


        // ui update
        this.Update();
    }

    //按钮
    void OnClkAddFriend()
    {
        // Sends the same search-table request that an empty search key sends, then switches to the
        // search page.
        CPlayerSearchTable.GetInstance().SendServerListRequest();
        ShowSubPage(enumFriendPage.enumPageSearch);
    }

    void OnClkReturn()
    {
        // On the list page Return clears the UI camera's return target and goes back to the main
        // page; on the search page it only goes back to the list.
        if (enumFriendPage.enumPageList == m_ActivePage)
        {
            Camera uiCamera = IHelp.GetUICamera();
            if (null!=uiCamera)
            {
                uiCamera.transform.SendMessage("ClearWatchReturnObj", SendMessageOptions.DontRequireReceiver);
                uiCamera.transform.SendMessage("OnClkReturn2MainPage", SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            ShowSubPage(enumFriendPage.enumPageList);
        }
    }


    //搜索栏
    void OnClkSearch()
    {
        if (null == m_LabelSearchKey)
            return;
        // Old results are cleared before either branch, so an empty key shows a hint and then
        // requests a fresh list.
        CPlayerSearchTable.GetInstance().ClearAll();
        if (string.IsNullOrEmpty(m_LabelSearchKey.text))
        {
            ZaldaDor.Framework.Misc.CMiscHelp.ShowMessageHint("send_equipment_search_key_invalid", true);
            CPlayerSearchTable.GetInstance().SendServerListRequest();
        }
        else
        {
            CDataArray pData = new CDataArray();
            pData.Push(1004);
            pData.Push(m_LabelSearchKey.text);
            pData.Flush();
        }
    }

    /// <summary>
    /// Runs when the page is shown: it resets avatar placement and the role button, requests the
    /// Friend list, and registers this object as the UI camera's return target, which OnPageHide
    /// and OnClkReturn clear again. It also sets the current page for signs.
    /// </summary>
    void OnPageShow()
    {
        CMiscHelp.InitAvatarLocation(null);
        Transform obj = base.transform.Find("Panel/Btn_ClikRole");
        if (null != obj)
        {
            obj.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
        }

        CFriendManager.GetInstance().SendServerListRequest(enumFriendType.enumFriendType_Friend);

        Camera uiCamera = IHelp.GetUICamera();
        if (null != uiCamera)
        {
            uiCamera.transform.SendMessage("SetWatchReturnObj", this.gameObject, SendMessageOptions.DontRequireReceiver);
        }
        shopModel.GetInstance().ResumeMainRole();
        CMiscHelp.SetAvatarVisible(true);


        CSignsManager.GetInstance().SetCurrentPageType(enumPersonPage.PersonPage_Friend);
     
    }

    void OnPageHide()
    {
        Camera uiCamera = IHelp.GetUICamera();
        if (null != uiCamera)
        {
            uiCamera.transform.SendMessage("ClearWatchReturnObj", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Rebuilds the friend rows after a change. It reads every entry of the active type, moves a
    /// lover or partner entry to the top, stores that order in m_ShownFriends and fills each row's
    /// LogicFriendItem.
    /// </summary>
    void OnUpdateFriendsList()
    {
        if (!CFriendManager.GetInstance().IfChanged())
            return;

        // set item count
        int num = CFriendManager.GetInstance().GetFriendCount(m_activeFriendType);
        m_ListFriends.SetCount(num);

        CFriendInfo lover = null;
        List<CFriendInfo> list = new List<CFriendInfo>();
        for (int i = 0; i < num; ++i)
        {
            CFriendInfo Friend = CFriendManager.GetInstance().GetFriend(m_activeFriendType, i);
            // Only one lover or partner entry is held, and each later match replaces the earlier
            // one in lover.
            if (Friend._isLover == 1 || Friend._isLover == 2)
            {
                lover = Friend;
            }
            else
            {
                list.Add(Friend);
            }
        }
        // E.g. entries A, lover B, C become B, A, C.
        if (lover != null) 
        {
            list.Insert(0, lover);
        }
        m_ShownFriends = list;
        // The changed flag is cleared only when every row had a LogicFriendItem, so a missing
        // component makes the next frame try again.
        bool pass = true;
        for (int i = 0; i < list.Count; ++i)
        {
            CFriendInfo Friend = list[i];

            //item
            LogicFriendItem item = m_ListFriends.GetChild(i).GetComponent<LogicFriendItem>();
            if (null != item)
            {
                item.SetFriendInfo(Friend);
            }
            else
            {
                pass = false;
            }
        }

        m_ListFriends.Reset();
        if (pass)
        {
            CFriendManager.GetInstance().SetChanged(false);
        }
    }

    /// <summary>
    /// Same refresh pattern for search results, kept in the table's own order with no reordering.
    /// </summary>
    void OnUpdateSearchList()
    {
        if (!CPlayerSearchTable.GetInstance().IfChanged())
            return;
        // set item count
        int num = CPlayerSearchTable.GetInstance().GetCount();
        m_ListSearch.SetCount(num);

        bool pass = true;
        for (int i = 0; i < num; ++i)
        {
            logicSearchItem item = m_ListSearch.GetChild(i).GetComponent<logicSearchItem>();
            if (null != item)
            {
                item.SetRoleInfo(CPlayerSearchTable.GetInstance().GetPlayer(i));
            }
            else
            {
                pass = false;
            }
        }
        m_ListSearch.Reset();
        if (pass)
        {
            CPlayerSearchTable.GetInstance().SetChanged(false);
        }
    }

    /// <summary>
    /// The row index travels in z; a zero vector or an index of -1 means no row, so no menu is
    /// shown.
    /// </summary>
    void OnShowMenu(Vector3 posAndIndex)
    {
        if (Vector3.zero == posAndIndex || -1 == (int)posAndIndex.z)
        {
            return;
        }

        CFriendInfo info = null;

        // On the search page the index goes straight to the search table; on the list page it goes
        // through m_ShownFriends, so a lover moved to the top still maps to the right entry.
        if (enumFriendPage.enumPageSearch == this.m_ActivePage)
            info = CPlayerSearchTable.GetInstance().GetPlayer(Mathf.RoundToInt(posAndIndex.z));
        else
        {
            int index = Mathf.RoundToInt(posAndIndex.z);
            if (index >= 0 && index < m_ShownFriends.Count)
                info = m_ShownFriends[index];
        }

        if (null == info)
        {
            return;
        }

        // No menu is shown for the player's own entry.
        if (info._userID == IHelp.GetMainRole().GetUserId())
        {
            return;
        }

        long id = info._userID;
        string name = info._name;
        //[2014-2-11-Add:显示菜单]
        //菜单类型
        MainMenuType menuType = MainMenuType.MAIN_MENU_TYPE_MAX;

#region 设置菜单类型
        // Search results always get the fans menu, while list rows get the menu for the active
        // tab.
        if (enumFriendPage.enumPageSearch == this.m_ActivePage)
            menuType = MainMenuType.MAIN_MENU_TYPE_FANS;
        else if (enumFriendType.enumFriendType_Friend == m_activeFriendType)
            menuType = MainMenuType.MAIN_MENU_TYPE_FRIEND;
        else if (enumFriendType.enumFriendType_Focused == m_activeFriendType)
            menuType = MainMenuType.MAIN_MENU_TYPE_FOCUS;
        else if (enumFriendType.enumFriendType_Fans == m_activeFriendType)
            menuType = MainMenuType.MAIN_MENU_TYPE_FANS;
#endregion

        if (MainMenuType.MAIN_MENU_TYPE_MAX == menuType)
            return;
        CMenuManager.GetInstance().OnShowMenu(menuType, id, name);
    }

    /// <summary>
    /// Presses focus on the first search result, if the list has one with a logicSearchItem.
    /// </summary>
    void OnGuideAddFocus()
    {
        if (m_ListSearch.GetCount() == 0)
        {
            return;
        }
        logicSearchItem item = m_ListSearch.GetChild(0).GetComponent<logicSearchItem>();
        if (null == item)
        {
            return;
        }
        item.OnAddFocus();
    }

    void OnClearListItemActive()
    {
        switch (m_ActivePage)
        {
            case enumFriendPage.enumPageList:
                m_ListFriends.SetActive(-1);
                break;
            case enumFriendPage.enumPageSearch:
                m_ListSearch.SetActive(-1);
                break;
        }
    }
}
