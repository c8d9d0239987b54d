/*
 * Controls the shop page of the personal scene as a single live instance reached through
 * GetInstance. OnPageShow sets up the camera messages, avatar, sex sprite and main-type page, and
 * OnPageHide undoes them. The page switches between shop view and cart view by toggling the
 * m_ShopOwned and m_ShopCartOwned objects and the m_bInShopWnd flag; return, quick-buy close and
 * the per-frame fashion refresh all read that flag. The amount, balance, single-buying and
 * group-buying windows are opened through this class. The amount window's confirm is routed either
 * to an immediate balance purchase or to a cart slot update, and quick buy hides both views and
 * sets m_bInQuickBuyWnd until it is closed.
 */
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Net;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Misc;
public class ScenePersonalWndShop : MonoBehaviour 
{
    public Transform m_ShopCartWnd;
    public Transform m_ShopCartCnt;
    public Transform m_Sex;

    public EquipBtnList m_EquipArea;
    public PropBtnList m_PropArea;
    public uiBtnList m_btnList;

    public ItemPageGroup m_PageGroup = null;
    public ScenePersonalShopList m_ShopList;

    public DetailWnd m_WndDetail;
    public AmountWnd m_WndAmount;
    public BalanceWnd m_WndBlance;

    public ScenePersonalShopListViewAnim m_ShopListViewAnim;

    public GameObject[] m_ShopOwned;
    public GameObject[] m_ShopCartOwned;

    public GameObject m_GroupFashionUp;
    public UISprite m_SpriteFashionUp;
    public GameObject m_GroupFashionDown;
    public UISprite m_SpriteFashionDown;

    public GameObject m_QuickBuyWnd;

    public GameObject m_IconShop;
    public GameObject m_IconShopCart;

    public UILabel m_star_numbers;

    public GameObject m_arrowTop;
    public GameObject m_arrowBottom;

    public ScenePersonalShopGroupbuying m_uiGorupBuying;
    public ScenePersonalShopbuying m_uiBuying;

    public GameObject m_commend;
    public GameObject m_QuickBuy;

    /// <summary>
    /// True while the player's own role is displayed; OnClkChangeShowModel flips it to show the
    /// opposite-sex model instead.
    /// </summary>
    private bool m_bMainRole;
    private int m_ChangeFlag;
    private float m_fChangeTime;
    /// <summary>
    /// True in shop view and false in cart view; OnClkReturn, OnCallCloseQuickBuyWnd and both
    /// fashion refreshes branch on it.
    /// </summary>
    private bool m_bInShopWnd;
    /// <summary>
    /// Set while the quick-buy window is open; UpdateFashionChange hides the fashion groups while
    /// it is set.
    /// </summary>
    private bool m_bInQuickBuyWnd;

    /// <summary>
    /// Pools of cloned digit sprites for the up and down fashion numbers. Entry i holds digit i +
    /// 1, because digit 0 is drawn on the template sprite itself.
    /// </summary>
    private List<UISprite> m_ListSpriteUp;
    private List<UISprite> m_ListSpriteDown;
    private List<UISprite> m_ListSpriteMyFashion;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so GetInstance returns null when no page is alive.
    /// </summary>
    private static ScenePersonalWndShop s_instance = null;
    /// <summary>
    /// Last fashion value written to the star label; because it starts at 0, the first non-zero
    /// value triggers a refresh.
    /// </summary>
    private int m_nMyFashionOld;
    /// <summary>
    /// Offset drawn last by UpdateFashionChange, used to skip redrawing an unchanged number.
    /// </summary>
    private int m_nFashionOffsetOld;

    /// <summary>
    /// Selects the deferred first call to OnInitPageShop in OnPageShow.
    /// </summary>
    bool m_bFirstOpen;

    public static ScenePersonalWndShop GetInstance()
    {
        return s_instance;
    }

    void Awake()
    {
        s_instance = this;
        m_bInQuickBuyWnd = false;
        m_bInShopWnd = true;
        m_bMainRole = true;
        m_bFirstOpen = true;
        m_ChangeFlag = 0;
        m_fChangeTime = 0.0f;
        m_nFashionOffsetOld = 0;
        m_ListSpriteUp = new List<UISprite>();
        m_ListSpriteDown = new List<UISprite>();
        m_ListSpriteMyFashion = new List<UISprite>();
        m_nMyFashionOld = 0;
        // Sub-type button changes go straight to the shop list, and page group changes go to
        // ChangeMainType.
        m_btnList.SetChangedHandle(m_ShopList.ChangeList);

        m_PageGroup.SetChangedHandler(ChangeMainType);
    }

    void OnDestroy()
    {
        s_instance = null;
    }

    // Use this for initialization
    void Start () {

        // The return value is discarded; the call only touches the config singleton before the
        // lists use it.
        CShopConfig.GetInstance();

        int nSex = IHelp.GetMainRole().GetSex();
        
        // Sex 0 selects the male sprite; any other value selects female.
        m_Sex.GetComponent<UISprite>().spriteName = nSex == 0 ? "male" : "female";

        m_btnList.OnUpdataRoleSex(nSex);

    }
	
	// Update is called once per frame
	void Update ()
    {
        UpdateMyFashion();

    }
    /// <summary>
    /// The parameters follow the event manager's callback shape and are ignored. The page index is
    /// set before ChangeMainType so that the page group and the list agree on the type.
    /// </summary>
    void OnInitPageShop(bool firstCall, float fTimeDelta, int userData)
    {
        int deafultType = CShopManager.GetInstance().MainType;
        m_PageGroup.InitPageIndex(deafultType);
        ChangeMainType(deafultType);
    }

    public void ShowItemDetailWnd(int configId)
    {
        if (null != m_WndDetail)
        {
            m_WndDetail.SetDetail(configId);
        }
    }

    public void PlayShopCartAnim(int configId, Vector2 pos)
    {
        if(null != m_ShopListViewAnim)
        {
            m_ShopListViewAnim.AddAnimObj(configId, pos);
        }
    }

    public AmountWnd GetAmountWnd()
    {
        return m_WndAmount;
    }

    /// <summary>
    /// Index -1 marks a purchase made outside the cart; the confirm goes to OnConfirmAmount.
    /// </summary>
    public void OpenAmountWnd(int configId, int price, int count, string name, string iconPath, bool bDiamond)
    {
        if(null != m_WndAmount)
        {
            m_WndAmount.SetListener(OnConfirmAmount, OnCloseAmountWnd);
            m_WndAmount.OpenWnd(configId, price, count, name, iconPath, -1, bDiamond);
        }
    }

    /// <summary>
    /// Does nothing when no balance window is assigned, as do the other Open methods when their
    /// window is unassigned.
    /// </summary>
    public void OpenBalanceWnd(CDataArray userData, BalanceWnd.OnClickMsgCallBack callBack)
    {
        if(null != m_WndBlance)
        {
            m_WndBlance.OpenWnd(userData, callBack);
        }
    }

    public void OpenGroupBuyingWnd(CDataArray userData, int nConfigId, ScenePersonalShopGroupbuying.OnClickMsgCallBack callBack)
    {
        if (null != m_uiGorupBuying)
        {
            CDataArray ConfigUserData = new CDataArray();
            ConfigUserData.Push(934);
            ConfigUserData.Push(nConfigId);
            ConfigUserData.Flush();
            m_uiGorupBuying.OpenWnd(userData, callBack);
        }
    }

    public void OpenBuyingWnd(CDataArray userData, ItemTag type, int nTime, int nNum, ScenePersonalShopbuying.OnClickMsgCallBack callBack)
    {
        if (null != m_uiBuying)
        {
            m_uiBuying.OpenWnd(userData, type, nTime, nNum, callBack);
        }
    }

    /// <summary>
    /// index names the cart row being edited; the confirm goes to OnConfirmAmountInShopCart, which
    /// writes back to that row.
    /// </summary>
    public void OpenAmountWndInShopCart(int configId, int price, int count, string name, string iconPath, int index, bool bDiamond)
    {
        if (null != m_WndAmount)
        {
            m_WndAmount.SetListener(OnConfirmAmountInShopCart, OnCloseAmountWnd);
            m_WndAmount.OpenWnd(configId, price, count, name, iconPath, index, bDiamond);
        }
    }

    /// <summary>
    /// Returns with the amount window still open when the config id is unknown.
    /// </summary>
    void OnConfirmAmount(int configId, int amount, int index)
    {
        CShopConfig.GoodsConfig gc =  CShopConfig.GetInstance().GetGoodsConfig(configId);
        if(null == gc)
        {
            return;
        }
        string strComfirm = CTextHelp.GetInstance().GetText("ShopCartBuy_Tool");

        strComfirm = string.Format(strComfirm, gc._price * amount, gc._diamond * amount);

        // The order is config id, amount, validity, unit gold price and unit diamond price; unit
        // prices are passed, not totals such as 3 × 100 = 300.
        ZaldaDor.CDataArray userData = new ZaldaDor.CDataArray();
        userData.Push(configId);
        userData.Push(amount);
        userData.Push(gc._valid);
        userData.Push(gc._price);
        userData.Push(gc._diamond);
        
        ScenePersonalWndShop shop = ScenePersonalWndShop.GetInstance();
        if (null != shop)
        {
            // The purchase result is handled by ScenePersonalWndShopCart.OnBuyToolResult.
            shop.OpenBalanceWnd(userData, ScenePersonalWndShopCart.OnBuyToolResult);
        }

        // Hidden after the balance window opens, so confirming replaces the amount window with the
        // balance window.
        if (null != m_WndAmount)//关闭界面
        {
            m_WndAmount.gameObject.SetActive(false);
        }
        
    }

    void OnConfirmAmountInShopCart(int configId, int amount, int index)
    {
        CShopConfig.GoodsConfig gc = CShopConfig.GetInstance().GetGoodsConfig(configId);
        if (null == gc)
        {
            return;
        }

        // Copies the goods config into a cart entry with the chosen amount;
        // CShopCartManager.Update applies it at the given index.
        CShopItemData data = new CShopItemData();
        data.itemServerID = configId;
        data.itemAmount = amount;
        data.itemFashion = gc._fashion;
        data.itemPrice = gc._price;
        data.itemDiamond = gc._diamond;
        data.modelID = gc._modelId;
        data.itemTag = gc._tag;
        data.itemLife = gc._valid;

        CShopCartManager.GetInstance().Update(data, index);
        
        if (null != m_ShopListViewAnim && null != m_WndAmount.m_ItemIcon)
        {
            // The fly-to-cart animation starts from the world x and y of the amount window's icon.
            Vector3 worldPos = m_WndAmount.m_ItemIcon.transform.position;
            m_ShopListViewAnim.AddAnimObj(configId, new Vector2(worldPos.x, worldPos.y));
        }

        if (null != m_WndAmount)//关闭界面
        {
            m_WndAmount.gameObject.SetActive(false);
        }
    }

    void OnCloseAmountWnd()
    {
        if (null != m_WndAmount)//关闭界面
        {
            m_WndAmount.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Re-shows the amount window without resetting its listeners or its content.
    /// </summary>
    public void OnOpenAmountWnd()
    {
        if (null != m_WndAmount)
        {
            m_WndAmount.gameObject.SetActive(true);
        }
    }

    public void OnPageShow()
    {
        m_PageGroup.gameObject.SetActive(true);
        m_GroupFashionUp.SetActive(false);
        m_GroupFashionDown.SetActive(false);

        // Skipped while a package request is already in flight, so a second request is not sent.
        if(!cbPackage.IsInRequest())
        {
            cbPackage.RequestPackageItems();
        }

        Camera vUICamera = IHelp.GetUICamera();
        if (null != vUICamera)
        {

            // DontRequireReceiver lets these messages pass silently when nothing on the camera
            // handles them.
            vUICamera.gameObject.SendMessage("SetWatchReturnObj", gameObject,
                                                        SendMessageOptions.DontRequireReceiver);
            vUICamera.gameObject.SendMessage("ShowUIBackGround", false,
                                                        SendMessageOptions.DontRequireReceiver);
            CDelayBindWndCtrl.GetInstance().CreateDelayBindWnd(enumPersonPage.PersonPage_PersonalAvatarBG);
        }
        OnShowShopWnd();

        CMiscHelp.InitAvatarLocation();

        CSpeaker.GetInstance().IsOpenChat = false;

        m_bMainRole = true;
        m_Sex.GetComponent<UISprite>().spriteName = IHelp.GetMainRole().GetSex() == 0 ? "male" : "female";
        m_btnList.OnUpdataRoleSex(IHelp.GetMainRole().GetSex());

        // The first open defers OnInitPageShop through the event manager by one frame's delta plus
        // 0.01 seconds; later opens run it at once.
        if(m_bFirstOpen)
        {
            m_bFirstOpen = false;
            IHelp.GetEventManager().PushOnce(Time.deltaTime + 0.01f, OnInitPageShop);
        }
        else
        {
            OnInitPageShop(true, 0.0f, 0);
        }

        shopModel.GetInstance().SetShowAvatarTarget(IHelp.GetMainRole().GetUserId());
        shopModel.GetInstance().SetAvatarEnable(true);
        // The star label is set directly here; UpdateMyFashion then refreshes it only when the
        // value changes.
        FashionStarsManager.GetInstance().SetFashionStar(IHelp.GetMainRole().GetNetProperty().GetInt("Fashion", 0), m_star_numbers);

        int suitId = IHelp.GetMainRole().GetNetProperty().GetInt("SuitId", 0);
        // Only a positive suit id is re-worn on the main role.
        if (suitId > 0)
        { 
            IHelp.GetMainRole().WearSuit(suitId);
        }

        CSignsManager.GetInstance().SetCurrentPageType(enumPersonPage.PersonPage_Shop);
        CChatManager.GetInstance().SetOpenChatBtnVisible(false);
    }

    public void OnPageHide()
    {
        Camera vUICamera = IHelp.GetUICamera();
        if (null != vUICamera)
        {
            vUICamera.gameObject.SendMessage("ClearWatchReturnObj",
                                                        SendMessageOptions.DontRequireReceiver);
            // When the next page is MyPackage, the UI background stays hidden and the avatar
            // background window is kept.
            if (CDelayBindWndCtrl.GetInstance().GetNeedShowPage() != enumPersonPage.PersonPage_MyPackage)
            {
                vUICamera.gameObject.SendMessage("ShowUIBackGround", true,
                                                        SendMessageOptions.DontRequireReceiver);
                CDelayBindWndCtrl.GetInstance().DestroyDelayWnd(enumPersonPage.PersonPage_PersonalAvatarBG);
            }
        }

        m_PageGroup.gameObject.SetActive(false);
        CSpeaker.GetInstance().IsOpenChat = true;
        // Restores the main role and frees the model icons and avatar resources loaded while
        // browsing.
        shopModel.GetInstance().ResumeMainRole();
        IResHelp.ClearAllModelItemIcon();
        IResHelp.ClearAllAvatarResource();
        shopModel.GetInstance().ClearUnUsedList();

        AnimationClip defaultClip = CAnimManager.GetAnimClip(IHelp.GetMainRole().GetIdleAnimName());
        if (null != defaultClip)
        {
            IHelp.GetMainRole().SetIdleAnim(defaultClip);
        }

        CChatManager.GetInstance().SetOpenChatBtnVisible(true);

    }

    void OnClkChangeShowModel()
    {
        // Flips between the player's own role and an opposite-sex model: with a main sex of 0, the
        // other model uses (0 + 1) % 2 = 1.
        m_bMainRole = !m_bMainRole;

        int nSex = IHelp.GetMainRole().GetSex();
        if(!m_bMainRole)
        {
            nSex = (nSex + 1) % 2; 
        }
        
        m_Sex.GetComponent<UISprite>().spriteName = nSex == 0 ? "male" : "female";

        m_btnList.OnUpdataRoleSex(nSex);

        if (m_bMainRole)
        {
            shopModel.GetInstance().SwitchMainRoleModel();
        }
        else
        {
            // SwitchShowModel receives true for a male model, and the avatar target moves to that
            // model's user id.
            ISceneRole vRole = shopModel.GetInstance().SwitchShowModel(0 == nSex, true);
            shopModel.GetInstance().SetShowAvatarTarget(vRole.GetUserId());
            vRole.SetEnable(true);

        }

        // Re-applies the current main type so the button list matches the newly chosen sex.
        m_btnList.OnSetMainType(m_ShopList.mainType);
        m_btnList.OnPageShow();
    }
    void OnClkRefreshModel()
    {
        
        // Sub-models are resumed first. The base role model is reloaded only when a non-main model
        // is shown, and the idle clip is then reset if one is found.
        shopModel.GetInstance().GetCurShopModel().ResumeSubModels();
        if (!shopModel.GetInstance().IsMainRoleActive())
        {
            shopModel.GetInstance().GetCurShopModel().LoadRoleModel();
        }

        AnimationClip defaultClip = CAnimManager.GetAnimClip(shopModel.GetInstance().GetCurShopModel().GetIdleAnimName());
        if (null != defaultClip)
        {
            shopModel.GetInstance().GetCurShopModel().SetIdleAnim(defaultClip);
        }
    }
    void OnClkReturn()
    {
        // In shop view, return leaves for the main page; in cart view, it goes back to shop view.
        if (m_bInShopWnd)
        {
            Camera vUICamera = IHelp.GetUICamera();
            if (null != vUICamera)
            {
            
                vUICamera.gameObject.SendMessage("ClearWatchReturnObj", SendMessageOptions.DontRequireReceiver);
                vUICamera.gameObject.SendMessage("OnClkReturn2MainPage", SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            OnShowShopWnd();
        }

    }

    void OnShowShopWnd()
    {
        if (null != m_IconShopCart)
        {//隐藏购物车按钮
            m_IconShopCart.SetActive(false);
        }

        if (null != m_IconShop)
        {//显示商城按钮
            m_IconShop.SetActive(true);
        }

        m_bInShopWnd = true;
        // Shop view shows every shop object and hides every cart object; OnShowShopCartWnd does
        // the reverse.
        for (int i = 0; i < m_ShopOwned.Length; ++i)
        {
            m_ShopOwned[i].SetActive(true);
        }


        for (int i = 0; i < m_ShopCartOwned.Length; ++i)
        {
            m_ShopCartOwned[i].SetActive(false);
        }
    }
    void OnShowShopCartWnd()
    {
        if (null != m_IconShopCart)
        {//显示购物车按钮
            m_IconShopCart.SetActive(true);
        }

        if (null != m_IconShop)
        {//隐藏商城按钮
            m_IconShop.SetActive(false);
        }

        m_bInShopWnd = false;
        for (int i = 0; i < m_ShopOwned.Length; ++i)
        {
            m_ShopOwned[i].SetActive(false);
        }

        for (int i = 0; i < m_ShopCartOwned.Length; ++i)
        {
            m_ShopCartOwned[i].SetActive(true);
        }
    }

    

    void UpdateMyFashion()
    {
        // Runs every frame from Update, but only in shop view. It also runs only while the shown
        // model has the main role's sex, so a preview of the other sex leaves the label alone.
        if(!m_bInShopWnd)
        {
            return;
        }
        
        bool bMale = IHelp.GetMainRole().GetNetProperty().GetInt("Sex", 0) == 0 ? true : false;
        if(shopModel.GetInstance().IsActiveMale() != bMale)
        {
            return;
        }

        int nFashion = IHelp.GetMainRole().GetNetProperty().GetInt("Fashion", 0);
        // Updates the star label only when the value has changed.
        if(nFashion != m_nMyFashionOld)
        {
            m_nMyFashionOld = nFashion;        
            FashionStarsManager.GetInstance().SetFashionStar(m_nMyFashionOld, m_star_numbers);
        }
    }

    /// <summary>
    /// Shows how the selected item's fashion value compares to the item equipped in the same model
    /// category, drawn as up_ or down_ digit sprites; every early return hides both groups.
    /// </summary>
    void UpdateFashionChange()
    {
        if (!m_bInShopWnd || m_bInQuickBuyWnd)
        {
            m_GroupFashionUp.SetActive(false);
            m_GroupFashionDown.SetActive(false);
            return;
        }

        bool bMale = IHelp.GetMainRole().GetNetProperty().GetInt("Sex", 0) == 0 ? true : false;
        int nPage = CShopManager.GetInstance().GetActiveItem();
        // A negative active item means nothing is selected.
        if(shopModel.GetInstance().IsActiveMale() != bMale
            || 0 > nPage)
        {
            m_GroupFashionUp.SetActive(false);
            m_GroupFashionDown.SetActive(false);
            return;
        }
        
        int index = CShopManager.GetInstance().GetActivePage();
        // Reads the item at the active page and item slot, filtered by the main role's sex.
        CShopItemData item = CShopManager.GetInstance().GetItem(index, CShopManager.GetInstance().GetActiveItem(), bMale);
        if(null == item || 0 >= item.itemFashion)
        {
            m_GroupFashionUp.SetActive(false);
            m_GroupFashionDown.SetActive(false);
            return;
        }

        int nTypeSex = 0;
        int nModelId = 0;
        int nModelCategory = 0;
        // Fills the category from the item's model id; the equipped item of that category gives
        // the base value, or 0 when nothing is equipped.
        CItemManager.GetSubModelInfo(item.modelID, ref nTypeSex, ref nModelCategory, ref nModelId);
        CItemData EquipItem = CItemManager.GetInstance().GetEquipItemPtr((enumModelCategory)nModelCategory);
        int nFashionEquip = null != EquipItem ? EquipItem.fashionStarValue : 0;

        // The equipped value is scaled by 9/10 with integer math: an item of 50 against an
        // equipped 40 gives 50 - 360 / 10 = 14, drawn as up_1 up_4.
        int nOffset = item.itemFashion - nFashionEquip * 9 / 10;
        if(0 == nOffset)
        {
            m_nFashionOffsetOld = nOffset;
            m_GroupFashionUp.SetActive(false);
            m_GroupFashionDown.SetActive(false);
            return;
        }

        // The same offset with a group still shown needs no redraw; if both groups were hidden by
        // an early return, the number is drawn again.
        if(m_nFashionOffsetOld == nOffset)
        {
            if (m_GroupFashionUp.activeSelf || m_GroupFashionDown.activeSelf)
            {
                return;
            }
        }


        m_nFashionOffsetOld = nOffset;


        UISprite uiGroupSpr = null;
        List<UISprite> uiListSpr = null;

        string strPreName = string.Empty;
        if (0 < nOffset)
        {
            uiGroupSpr = m_SpriteFashionUp;
            uiListSpr = m_ListSpriteUp;
            m_GroupFashionUp.SetActive(true);
            m_GroupFashionDown.SetActive(false);
            strPreName = "up_";
        }
        else
        {
            // Negative offsets are drawn as their absolute value under the down_ prefix, so no
            // minus sign reaches the digit string.
            nOffset = -nOffset;
            uiGroupSpr = m_SpriteFashionDown;
            uiListSpr = m_ListSpriteDown;
            m_GroupFashionDown.SetActive(true);
            m_GroupFashionUp.SetActive(false);
            strPreName = "down_";
        }

        int nUsefulSpr = 0;

        char[] chOffset = nOffset.ToString().ToCharArray();

        // Digits are laid out left to right from the template's x position, each step adding the
        // sprite's x scale.
        float fPos = uiGroupSpr.transform.localPosition.x;
        nUsefulSpr = chOffset.Length;
        for(int nIdex = 0; nIdex < chOffset.Length; ++nIdex)
        {
            if(0 == nIdex)
            {
                // The first digit reuses the template sprite; later digits use pooled sprites.
                uiGroupSpr.spriteName = strPreName + chOffset[nIdex];
                fPos += uiGroupSpr.transform.localScale.x;
            }
            else
            {
                UISprite vUISprite = null;
                int nListIdex = nIdex - 1;
                if(nListIdex < uiListSpr.Count)
                {
                    vUISprite = uiListSpr[nListIdex];
                    vUISprite.gameObject.SetActive(true);
                }
                else
                {
                    // When there are more digits than pooled sprites, the pool grows by cloning
                    // the template under the same parent.
                    GameObject goNew = (GameObject)CMiscHelp.Instantiate(uiGroupSpr.gameObject);
                    goNew.transform.parent = uiGroupSpr.transform.parent;
                    goNew.name = "sprit" + nIdex;
                    vUISprite = goNew.GetComponent<UISprite>();
                    uiListSpr.Add(vUISprite);
                }

                vUISprite.spriteName = strPreName + chOffset[nIdex];
                vUISprite.transform.localPosition = new Vector3(fPos, uiGroupSpr.transform.localPosition.y, uiGroupSpr.transform.localPosition.z);
                vUISprite.transform.localScale = uiGroupSpr.transform.localScale;
                fPos += vUISprite.transform.localScale.x;
            }
        }
        // Hides every pooled sprite past those used. For 14 with a pool of 3, Count - (2 - 1) = 2
        // entries, at indexes 2 and 1, are hidden.
        int nListIdex2 = nUsefulSpr - 1;
        int nNoUsefulSpr = uiListSpr.Count - nListIdex2;
        for(int nIdex = 0; nIdex < nNoUsefulSpr; ++nIdex)
        {
            int nListIdex = uiListSpr.Count - nIdex - 1;
            uiListSpr[nListIdex].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Resolves the shown model's sex and plays the change animation. On a female model it strips
    /// the head item, then wears each id from a fixed one-entry list directly on the current model.
    /// </summary>
    void OnGuideCommend()
    {
        bool bMale = IHelp.GetMainRole().GetNetProperty().GetInt("Sex", 0) == 0 ? true : false;
        if(!shopModel.GetInstance().IsMainRoleActive())
        {
            bMale = !bMale;
        }

        List<int> vItems = new List<int>();
        vItems.Add(31000005);

        shopModel.GetInstance().GetCurShopModel().PlayChangeItemAnim();
        if (!bMale)
        {
            CRoleModelItem pItem14 = shopModel.GetInstance().GetCurShopModel().GetModelItem((int)enumModelCategory.Category_Head);
            if (null != pItem14)
            {
                pItem14.OnDestroy(true);
            }
        }

        for (int i = 0; i < vItems.Count; i++)
        {
            shopModel.GetInstance().GetCurShopModel().WearSubModel(vItems[i], true, true);
        }
        vItems = null;
    }

    /// <summary>
    /// Works like OnGuideCommend, but the items come from shopRecommend for the resolved sex and go
    /// through CShopManager.TryOn. A null or empty list returns before any animation plays.
    /// </summary>
    void OnClkCommend()
    {
        bool bMale = IHelp.GetMainRole().GetNetProperty().GetInt("Sex", 0) == 0 ? true : false;
        if (!shopModel.GetInstance().IsMainRoleActive())
        {
            bMale = !bMale;
        }

        List<int> vItems = shopRecommend.GetInstance().GetRecomendItems(bMale);

        if (null == vItems || vItems.Count == 0)
        {
            return;
        }
        shopModel.GetInstance().GetCurShopModel().PlayChangeItemAnim();
        if (!bMale)
        {
            CRoleModelItem pItem14 = shopModel.GetInstance().GetCurShopModel().GetModelItem((int)enumModelCategory.Category_Head);
            if (null != pItem14)
            {
                pItem14.OnDestroy(true);
            }
        }
        for (int i = 0; i < vItems.Count; i++)
        {
            CShopManager.GetInstance().TryOn(vItems[i]);
        }
        vItems = null;

    }

    void OnClkQuickBuy()
    {
        // Only the main role can quick-buy, and only when the quick-buy window is assigned.
        if(!shopModel.GetInstance().IsMainRoleActive()
            || null == m_QuickBuyWnd)
        {
            return;
        }
        
        // Query layout: the leading 928, then the worn suit id if it is positive, then one
        // sub-model id for each category below Category_Max2 whose sub-model index is positive.
        CDataArray queryData = new CDataArray();
        queryData.Push(928);
        int nSuitId = IHelp.GetMainRole().GetWearSuitID();
        if(0 < nSuitId)
        {
            queryData.Push(nSuitId);
        }
        for (int nIdex = 0; nIdex < (int)enumModelCategory.Category_Max2; ++nIdex)
        {
            CRoleModelItem roleModelItem = IHelp.GetMainRole().GetModelItem(nIdex);
            int nModelIndex = roleModelItem.GetSubModelItemIndex();
            if(0 >= nModelIndex)
            {
                continue;
            }

            int nIsFemale = roleModelItem.GetSexVal();
            int nModelItemId = CItemManager.GetSubModelID(nIsFemale, nIdex, nModelIndex);
            queryData.Push(nModelItemId);            
        }
        queryData.Flush();

        // Hides the avatar, both views, the fashion groups and the scroll arrows before starting
        // the query and opening the window.
        CMiscHelp.SetAvatarVisible(false);
        
        for (int i = 0; i < m_ShopOwned.Length; ++i)
        {
            m_ShopOwned[i].SetActive(false);
        }
        for (int i = 0; i < m_ShopCartOwned.Length; ++i)
        {
            m_ShopCartOwned[i].SetActive(false);
        }
        m_GroupFashionUp.SetActive(false);
        m_GroupFashionDown.SetActive(false);

        m_arrowTop.SetActive(false);
        m_arrowBottom.SetActive(false);

        shopQuickBuyManager.GetInstance().BeginQuery();

        m_QuickBuyWnd.SetActive(true);
        m_QuickBuyWnd.SendMessage("OnInit", SendMessageOptions.DontRequireReceiver);
        
        m_bInQuickBuyWnd = true;
    }

    /// <summary>
    /// Clears quick-buy mode and restores whichever view m_bInShopWnd records.
    /// </summary>
    void OnCallCloseQuickBuyWnd()
    {
        m_bInQuickBuyWnd = false;
        CMiscHelp.SetAvatarVisible(true);
        if(m_bInShopWnd)
        {
            OnShowShopWnd();
        }
        else
        {
            OnShowShopCartWnd();
        }
    }

    /// <summary>
    /// Always returns to shop view and hides the quick-buy window.
    /// </summary>
    void OnClkToShopMainPage()
    {
        m_bInQuickBuyWnd = false;

        CMiscHelp.SetAvatarVisible(true);
        OnShowShopWnd();
        m_QuickBuyWnd.SetActive(false);
    }

    void ChangeMainType(int type)
    {
        m_ShopList.mainType = type;

        m_btnList.OnSetMainType(type);
        m_btnList.OnPageShow();
        // Type 2 hides the scroll arrows and the recommend and quick-buy buttons. Other types show
        // those buttons and leave the arrows to OnStepUpdata.
        if (type == 2)
        {//礼物
            m_arrowTop.SetActive(false);
            m_arrowBottom.SetActive(false);
            m_commend.SetActive(false);
            m_QuickBuy.SetActive(false);
        }
        else
        {
            m_commend.SetActive(true);
            m_QuickBuy.SetActive(true);
        }
    }

    void OnStepUpdata(float step)
    {
        // Ignored for type 2, which keeps its arrows hidden.
        if (m_ShopList.mainType == 2)
        { return; }

        // Step 0 shows only the bottom arrow, step 1 only the top arrow, and any other value shows
        // both.
        if (step == 0)
        {//下
            m_arrowTop.SetActive(false);
            m_arrowBottom.SetActive(true);
        }
        else if (step == 1)// 上
        {
            m_arrowTop.SetActive(true);
            m_arrowBottom.SetActive(false);
        }
        else
        {// 中
            m_arrowTop.SetActive(true);
            m_arrowBottom.SetActive(true);
        }
    }
}
