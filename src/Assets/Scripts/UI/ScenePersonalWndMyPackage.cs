/*
 * Drives the personal "my package" page and exposes the live instance through a static accessor.
 * The three tab lists report changes straight to the package list, while the page group goes
 * through OnPageChanged to also update the button list. When the page is shown, it requests
 * package items unless a request is already pending and initializes the page from the package
 * manager's main type. It also hides the UI background and binds the avatar background window.
 * Hiding restores the background unless the shop is next. Each frame it polls the role's "Fashion"
 * property and redraws the star label only when that value changes.
 */
using UnityEngine;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Misc;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Net;

public class ScenePersonalWndMyPackage : MonoBehaviour {
    public EquipBtnList m_equipArea;
    public PropBtnList m_propArea;
    public uiBtnList m_btnList;
    public ItemPageGroup m_pageArea;
    public DetailWnd m_WndDetail;
	public ScenePersonalPkgList m_PkgList;
	public UILabel m_starNumber;
	public GameObject m_arrowTop;
	public GameObject m_arrowBottom;
	
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so GetInstance returns null when no instance is
    /// alive, and a newer instance replaces an older one.
    /// </summary>
    private static ScenePersonalWndMyPackage s_instance = null;
    public static ScenePersonalWndMyPackage GetInstance()
    {
        return s_instance;
    }
    bool m_bFirstOpen;
    /// <summary>
    /// Last "Fashion" value drawn; starting at 0 means a role whose value is 0 never triggers a
    /// redraw from UpdateMyFashion, so OnPageShow draws the stars directly.
    /// </summary>
    int m_nMyFashionOld;

    void Awake()
    {
        s_instance = this;
        m_bFirstOpen = true;

        m_nMyFashionOld = 0;
        m_propArea.SetChangedHandle(m_PkgList.ChangeListType);
        m_equipArea.SetChangedHandle(m_PkgList.ChangeListType);
        m_btnList.SetChangedHandle(m_PkgList.ChangeListType);
        m_pageArea.SetChangedHandler(OnPageChanged);
    }
    void OnDestroy()
    {
        s_instance = null;
    }
    void Start()
    {            
        CShopConfig temp = CShopConfig.GetInstance(); //初始化CShopConfig，如果不在wndShop加载过，则加载配置表
        int nMyRoleSex = IHelp.GetMainRole().GetSex();
        m_equipArea.OnUpdataRoleSex(nMyRoleSex);
        m_btnList.OnUpdataRoleSex(nMyRoleSex);
    }

    /// <summary>
    /// Matches the event manager callback shape; all three arguments are ignored and the current
    /// main type is read from CMyPackageManager.
    /// </summary>
    void OnInitPageMyPackage(bool firstCall, float fTimeDelta, int userData)
    {
        int mainType = CMyPackageManager.GetInstance().MainType;
        m_pageArea.InitPageIndex(mainType);
        OnPageChanged(mainType);
    }

    public void ShowItemDetailWnd(int configId)
    {
        if (null != m_WndDetail)
        {
            m_WndDetail.SetDetail(configId);
        }
    }

    public void OnPageShow()
    {
        if (!cbPackage.IsInRequest())
        {
            cbPackage.RequestPackageItems();
        }

        CMiscHelp.InitAvatarLocation(null);

        // On the first open, initialization is queued with PushOnce to run once, deltaTime plus
        // 0.01 seconds later; later opens run it at once.
        if (m_bFirstOpen)
        {
            m_bFirstOpen = false;
            IHelp.GetEventManager().PushOnce(Time.deltaTime + 0.01f, OnInitPageMyPackage);
        }
        else
        {
            OnInitPageMyPackage(true, 0.0f, 0);
        }

        Camera uiCamera = IHelp.GetUICamera();
        if (null != uiCamera)
        {
            uiCamera.gameObject.SendMessage("ShowUIBackGround", false, SendMessageOptions.DontRequireReceiver);

            CDelayBindWndCtrl.GetInstance().CreateDelayBindWnd(enumPersonPage.PersonPage_PersonalAvatarBG);
        }

        shopModel.GetInstance().SetShowAvatarTarget(IHelp.GetMainRole().GetUserId());
        shopModel.GetInstance().SetAvatarEnable(true);

		FashionStarsManager.GetInstance().SetFashionStar( IHelp.GetMainRole().GetNetProperty().GetInt( "Fashion", 0 ), m_starNumber );
        CSignsManager.GetInstance().SetCurrentPageType(enumPersonPage.PersonPage_MyPackage);
    }
    public void OnPageHide()
    {
        //隐藏背景，如果下一步打开的页面不是商店，也删除该背景(因为背景平面会随着页面切换到下一个页面)
        Camera uiCamera = IHelp.GetUICamera();
        // Only restores the background when the shop is not next.
        if (null != uiCamera && CDelayBindWndCtrl.GetInstance().GetNeedShowPage() != enumPersonPage.PersonPage_Shop)
        {
            uiCamera.gameObject.SendMessage("ShowUIBackGround", true, SendMessageOptions.DontRequireReceiver);
            CDelayBindWndCtrl.GetInstance().DestroyDelayWnd(enumPersonPage.PersonPage_PersonalAvatarBG);
        }
    }

    private void OnClkToShop()
    {
        Camera uiCamera = IHelp.GetUICamera();
        if (null != uiCamera)
        {
            uiCamera.gameObject.SendMessage("OnClkToShop", SendMessageOptions.DontRequireReceiver);
        }
    }

    void Update()
    {
        UpdateMyFashion();
    }

    void OnPageChanged(int pageIndex)
    {
        m_PkgList.SetMainType(pageIndex);        
        m_btnList.OnSetMainType(pageIndex);
        m_btnList.OnPageShow();
    }
	/// <summary>
	/// Exact float comparison: 0 shows only the bottom arrow, 1 only the top, and any other value,
	/// such as 0.5, shows both.
	/// </summary>
	void OnStepUpdata(float step)
	{
		if(step == 0)
		{
			m_arrowTop.SetActive(false);
			m_arrowBottom.SetActive(true);
		}
		else if(step == 1)
		{
			m_arrowTop.SetActive(true);
			m_arrowBottom.SetActive(false);
		}
		else 
		{
			m_arrowTop.SetActive(true);
			m_arrowBottom.SetActive(true);
		}
	}

    void UpdateMyFashion()
    {
        int fashionTemp = IHelp.GetMainRole().GetNetProperty().GetInt("Fashion", 0);

        // Redraws only on change, so a move from 0 to 3 calls SetFashionStar once and later frames
        // with 3 do nothing.
        if (fashionTemp != m_nMyFashionOld)
        {
            m_nMyFashionOld = fashionTemp;

            FashionStarsManager.GetInstance().SetFashionStar(fashionTemp, m_starNumber);
        }
    }
}
