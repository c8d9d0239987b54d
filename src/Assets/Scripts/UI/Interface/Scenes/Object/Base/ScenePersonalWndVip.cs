/*
 * Drives a two-page VIP panel. The main page shows recharge progress toward the next VIP level, a
 * privilege list and a gift box for a browsable level; the detail page lists that level's gift
 * items. OnPageShow starts watching VIP property changes and opens the main page, and OnPageHide
 * stops watching. Update polls refresh flags on the VIP manager singleton and redraws whichever
 * page is active. m_CurrentPrivilegePage is shared by both pages: the arrow handlers step it, and
 * the detail page and the gift request read it.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;

public class ScenePersonalWndVip : MonoBehaviour
{
    private enum enumVipSubPage : byte
    {
        enumVipSubPage_VipMain = 0,
        enumVipSubPage_VipGift,
    }

	public Transform m_WndVipMain;											//VIP主界面
    public Transform m_WndGiftDetail;										//礼包详情界面
    
    public DMListView m_PrivilegeList;                                     //VIP特权列表

    // VIP主界面
    public UILabel m_RechargeDesc;                                                              //充值进度描述文本
    public UISprite m_ProgressVipNum;                                                           //进度文本中的数量
    public UISprite m_RechargeProgress;                                                         //充值进度条
    public UISprite m_BarStart;																	//进度条起始端
    public UISprite m_BarEnd;																	//进度条结束端
    public UILabel m_TargetCount;                                                               //充值进度数量
    public GameObject m_AniLeft;                                                                //向左动画箭头
    public GameObject m_AniRight;                                                               //向右动画箭头
    public GameObject m_BtnLeft;                                                                //向左箭头
    public GameObject m_BtnRight;                                                               //向右箭头
    public UISprite m_PrivilegeVipNum;                                                          //特权等级数字
    public GameObject m_GiftBox;                                                                //礼包图片
    public GameObject m_BoxNameFirst;                                                           //恭喜入门书标签
    public GameObject m_BoxNameCanGet;                                                          //精致礼包标签
    public GameObject m_BoxNameAlreadyGet;                                                      //已领精致礼包标签
    public GameObject m_BoxNameVip;                                                             //VIP精致礼物
    public UISprite m_BoxNameVipNum;                                                            //VIP精致礼包数字
	
    //礼包细节界面
    public UISprite m_DetailVipNum;                                                             //礼包等级数字
    public GameObject m_BtnGetGift;                                                             //领取按钮
    public GameObject[] m_ArrayGiftInfo;                                                        //礼包信息
    public UITexture[] m_ArrayGiftImage;                                                        //礼包图片
    public UILabel[] m_ArrayGiftCount;                                                          //礼品数量

    
    /// <summary>
    /// Full bar width, in the units passed to SetObjectScaleX; recharge progress between two level
    /// thresholds maps onto 0..416.
    /// </summary>
    private const int VIP_LEVEL_BAR_LENGTH = 416;           //进度条长度
    /// <summary>
    /// Level being browsed, not necessarily the player's level. The first main-page draw after
    /// OnPageShow sets it from the server level, and the arrow handlers move it.
    /// </summary>
    private int m_CurrentPrivilegePage = 0;                 //VIP当前特权等级
    /// <summary>
    /// Set by OnPageShow so the first main-page draw syncs the browsed level to the player's level,
    /// then cleared so later refreshes keep whatever level the player browsed to.
    /// </summary>
    private bool m_IsFirstTime = false;                     //判断界面是否刚打开    

    /// <summary>
    /// Original scale of the gift image slots, handed to SetTextureIcon so loaded icons keep that
    /// size.
    /// </summary>
    private Vector3 m_PhotoSize = Vector3.zero;

    // Use this for initialization
    #region MonoBehaviour
    void Awake()
    {
        // Requires m_ArrayGiftImage to have at least one element; every slot is assumed to share
        // the first one's scale.
        m_PhotoSize = m_ArrayGiftImage[0].transform.localScale;
    }
	
	// Update is called once per frame
	void Update () 
    {
        if (m_WndVipMain.gameObject.activeSelf == true)
        {
            // The flag is cleared before redrawing, so one manager change causes exactly one
            // redraw.
            if (CVipManager.GetInstance().IsNeedRefreshMainPage)
            {
                //重置刷新标志
                CVipManager.GetInstance().IsNeedRefreshMainPage = false;

                _ChageSubPage(enumVipSubPage.enumVipSubPage_VipMain);
            }
        }

        if (m_WndGiftDetail.gameObject.activeSelf == true)
        {
            if (CVipManager.GetInstance().IsNeedRefreshGiftPage)
            {
                //重置刷新标志
                CVipManager.GetInstance().IsNeedRefreshGiftPage = false;

                // Refreshes the privilege list and gift box state for the browsed level as well as
                // the detail page.
                _SetVipPrivilege(m_CurrentPrivilegePage);
                _ChageSubPage(enumVipSubPage.enumVipSubPage_VipGift);
            }
            
            // Checked every frame while the detail page is open, so icons are re-requested as long
            // as the manager reports them as needing a refresh for the browsed level.
            if (CVipManager.GetInstance().IsNeedRefreshGiftIcon(m_CurrentPrivilegePage))
            {
                _SetVipGiftIcon();
            }
        }
	}
    
    void OnEnable()
    {
        // Runs on each enable, so gift box states are recomputed before the page draws them.
        CVipManager.GetInstance().SetGiftBoxState();
    }
    #endregion

    #region 其它(包含主动函数和被动函数)
    void OnPageShow()
    {
        CMiscHelp.SetAvatarVisible(false);

        // Must be set before _ChageSubPage below, otherwise the main page would keep a stale
        // browsed level instead of jumping to the player's level.
        m_IsFirstTime = true;
        //启动观察VIP属性变化
        CVipManager.GetInstance().StartWatchVipPropertyChange();
        //切换子界面
        _ChageSubPage(enumVipSubPage.enumVipSubPage_VipMain);

        CSignsManager.GetInstance().SetCurrentPageType(enumPersonPage.PersonPage_VIP);

        // vip礼品即将为领取被领取的话，需要清除标记
        if (false == CVipManager.GetInstance().IfVIPGiftCanGet())
        {
            // When no VIP gift can be collected, removes the VIP-gift sign from this page; the
            // array carries the sign type ids to delete.
            CDataArray dataArray = new CDataArray();
            if (null != dataArray)
            {
                dataArray.Push((int)CSignsConfig.enumSignType.SignType_VIPGift);
                CSignsManager.GetInstance().DeleteSigns(enumPersonPage.PersonPage_VIP, dataArray);
            }
        }
    }

    void OnPageHide()
    {
        //停止观察VIP属性变化
        CVipManager.GetInstance().StopWatchVipPropertyChange();

        // vip礼品即将为领取被领取的话，需要清除标记
        if (false == CVipManager.GetInstance().IfVIPGiftCanGet())
        {
            CDataArray dataArray = new CDataArray();
            if (null != dataArray)
            {
                dataArray.Push((int)CSignsConfig.enumSignType.SignType_VIPGift);
                CSignsManager.GetInstance().DeleteSigns(enumPersonPage.PersonPage_VIP, dataArray);
            }
        }
    }
    #endregion
    
    #region 函数

    //打开礼包详情界面
    void OnOpenGiftDetailWndProc()
    {
        _ChageSubPage(enumVipSubPage.enumVipSubPage_VipGift);
    }

    //关闭礼包详情界面
    void OnCloseGiftDetailWndProc()
    {
        _ChageSubPage(enumVipSubPage.enumVipSubPage_VipMain);
    }

    //返回
    void OnClkReturn()
    {
        // On the detail page, return goes back to the main page. Otherwise the UI camera is told
        // to clear its watched return object and go to the main page; DontRequireReceiver means a
        // missing handler is silently ignored.
        if (m_WndGiftDetail.gameObject.activeSelf == true)
        {
            _ChageSubPage(enumVipSubPage.enumVipSubPage_VipMain);
        }
        else
        {
            Camera uiCam = IHelp.GetUICamera();
            if (null != uiCam)
            {
                uiCam.transform.SendMessage("ClearWatchReturnObj", SendMessageOptions.DontRequireReceiver);
                uiCam.transform.SendMessage("OnClkReturn2MainPage", SendMessageOptions.DontRequireReceiver);
            }
        }
	}
    
    //打开充值界面
    void OnOpenRechargedWndProc()
    {
        Camera uiCam = IHelp.GetUICamera();
        if (null != uiCam)
        {
            // Passes VIP as the request source so the recharge window knows where it was opened
            // from.
            uiCam.transform.SendMessage("ShowRechargeWndInternal", CRechargeManager.enumRequestFrom.VIP, SendMessageOptions.DontRequireReceiver);
        }
    }

    //查看前一个VIP等级
    void OnPreLevelProc()
    {
        // Pre-decrement updates the field before the redraw. _SetVipPrivilege clamps only its
        // local copy, so the field itself can leave the level range; the arrow colliders disabled
        // at the ends are what stop further steps.
        _SetVipPrivilege(--m_CurrentPrivilegePage);
    }

    //查看后一个VIP等级
    void OnNextLevelProc()
    {
        _SetVipPrivilege(++m_CurrentPrivilegePage);
    }

    //领取礼包
    void OnRequestGetGiftProc()
    {
        //发送领取礼包请求
        CVipManager.GetInstance().SendGetGiftRequest(m_CurrentPrivilegePage);
    }
    #endregion
    
    #region 函数2
    //切换子界面
    private void _ChageSubPage(enumVipSubPage page)
    {
        if (enumVipSubPage.enumVipSubPage_VipMain == page)
        {
            m_WndVipMain.gameObject.SetActive(true);
            m_PrivilegeList.gameObject.SetActive(true);
            m_WndGiftDetail.gameObject.SetActive(false);

            //当前 VIP 等级
            int currentVipLevel = CVipManager.GetInstance().GetVipLevelFromSvr();
            //下一个级别 VIP 等级
            int nextVipLevel = currentVipLevel <= ZaldaDor.Common.MAX_VIP_LEVEL ? currentVipLevel + 1 : ZaldaDor.Common.MAX_VIP_LEVEL;
            //当前等级充值额度
            float currentVipLevelRMB = CVipConfig.GetLevelRMB(currentVipLevel);
            //下一个等级充值额度
            float nextVipLevelRMB = CVipConfig.GetLevelRMB(nextVipLevel);
            //已充值金额
            float rechargedValue = CVipManager.GetInstance().GetRechargedValueFromSvr();                        

            // With no positive threshold for the next level, the else branch shows a full bar and
            // the at-end text instead of progress.
            if (nextVipLevel > 0 && nextVipLevelRMB > 0)
            {
                //进度条长度
                float barLength = Mathf.Round((rechargedValue - currentVipLevelRMB) / (nextVipLevelRMB - currentVipLevelRMB) * VIP_LEVEL_BAR_LENGTH);
                // The lower bound 0.0001 instead of 0 lets the check below tell real progress (1
                // or more after rounding) from none.
                barLength = Mathf.Clamp(barLength, 0.0001f, VIP_LEVEL_BAR_LENGTH);

                m_TargetCount.gameObject.SetActive(true);

                //还差金额
                float difValue = nextVipLevelRMB - rechargedValue;

                //<<进度描述文本
                string rechargeDesc = CTextHelp.GetInstance().GetText(currentVipLevel <= 0 ? "vip_recharge_progress_desc_non" : "vip_recharge_progress_desc");
                rechargeDesc = string.Format(rechargeDesc, CMiscHelp.ToMoneyFormat(difValue.ToString()), ColorMap.GetColorValue("VIP" + nextVipLevel), nextVipLevel.ToString());
                m_RechargeDesc.text = rechargeDesc;

                //VIP数字
                m_ProgressVipNum.spriteName = "vip" + currentVipLevel;

                // 先重置显示
                if (barLength < 5)
                {
                    m_BarStart.gameObject.SetActive(barLength > 0.0001f ? true : false);
                    m_RechargeProgress.gameObject.SetActive(false);
                    m_BarEnd.gameObject.SetActive(false);
                }
                else
                {
                    m_BarStart.gameObject.SetActive(true);
                    m_RechargeProgress.gameObject.SetActive(true);
                    m_BarEnd.gameObject.SetActive(false);

                    // Above 400 the bar snaps to the full 416 and the end cap is shown; for
                    // example, 410 is drawn as 416.
                    if (barLength > 400)
                    {
                        m_BarEnd.gameObject.SetActive(true);
                        barLength = VIP_LEVEL_BAR_LENGTH;
                    }

                    CMiscHelp.SetObjectScaleX(m_RechargeProgress.gameObject, barLength);
                }

                // 进度额度
                m_TargetCount.text = CMiscHelp.ToMoneyFormat(rechargedValue.ToString()) + "/" + CMiscHelp.ToMoneyFormat(nextVipLevelRMB.ToString());
            }
            else
            {
                m_TargetCount.gameObject.SetActive(false);

                //<<进度描述文本
                m_RechargeDesc.text = string.Format(CTextHelp.GetInstance().GetText("vip_recharge_progress_desc_at_end"), ColorMap.GetColorValue("VIP" + currentVipLevel), currentVipLevel);
                //VIP数字
                m_ProgressVipNum.spriteName = "vip" + currentVipLevel;
                //<<进度条
                CMiscHelp.SetObjectScaleX(m_RechargeProgress.gameObject, VIP_LEVEL_BAR_LENGTH);
                m_BarStart.gameObject.SetActive(true);
                m_RechargeProgress.gameObject.SetActive(true);
                m_BarEnd.gameObject.SetActive(true);
            }

            if (m_IsFirstTime)
            {
                // A player at level 0 starts browsing at level 1.
                m_CurrentPrivilegePage = (currentVipLevel <= 0) ? 1 : currentVipLevel;  
                _SetVipPrivilege(m_CurrentPrivilegePage);
                m_IsFirstTime = false;
            }
        }
        else
        {
            m_WndGiftDetail.gameObject.SetActive(true);
            m_WndVipMain.gameObject.SetActive(false);
            m_PrivilegeList.gameObject.SetActive(false);
            _SetVipGift();
        }
    }

    //设置VIP特权
    private void _SetVipPrivilege(int destVipLevel)
    {
        // The clamped level drives the config lookups, gift box and arrows; the level digit sprite
        // uses the raw value.
        int clampLevel = Mathf.Clamp(destVipLevel, ZaldaDor.Common.MIN_VIP_LEVEL, ZaldaDor.Common.MAX_VIP_LEVEL);
        m_PrivilegeVipNum.spriteName = "vip" + destVipLevel;

        //清空
        int haveAmount = m_PrivilegeList.GetCount();
        // Existing rows are removed before SetCount rebuilds the list for the new level.
        if (haveAmount != 0)
        {
            m_PrivilegeList.DeleteAll();
        }

        //设置
        string[] privilegeArray = CVipConfig.GetPrivilege(clampLevel);
        // A null privilege array yields an empty list.
        int arrayAmount = (null != privilegeArray) ? privilegeArray.Length : 0;
        m_PrivilegeList.SetCount(arrayAmount);
        for (int i = 0; i < arrayAmount; i++)
        {            
            // Relies on SetCount having created i+1 children; rows without a uiPrivilegeCell are
            // skipped.
            uiPrivilegeCell privilege = m_PrivilegeList.GetChild(i).GetComponent<uiPrivilegeCell>();
            if (null != privilege)
            {
                privilege.SetData(privilegeArray[i]);
            }
        }

        //设置礼品盒状态
        _SetGiftBoxState(clampLevel);

        //最前,分开处理箭头动画        
        if (clampLevel <= ZaldaDor.Common.MIN_VIP_LEVEL)
        {
            m_AniLeft.gameObject.SetActive(false);
            m_BtnLeft.GetComponent<BoxCollider>().enabled = false;

            m_AniRight.gameObject.SetActive(true);
            m_BtnRight.GetComponent<BoxCollider>().enabled = true;
        }
        //最后,分开处理箭头动画
        else if (clampLevel >= ZaldaDor.Common.MAX_VIP_LEVEL)
        {
            m_AniLeft.gameObject.SetActive(true);
            m_BtnLeft.GetComponent<BoxCollider>().enabled = true;

            m_AniRight.gameObject.SetActive(false);
            m_BtnRight.GetComponent<BoxCollider>().enabled = false;            
        }
        //其它状态
        else
        {
            m_AniLeft.gameObject.SetActive(true);
            m_BtnLeft.GetComponent<BoxCollider>().enabled = true;

            m_AniRight.gameObject.SetActive(true);
            m_BtnRight.GetComponent<BoxCollider>().enabled = true;
        }
    }

    private void _SetGiftBoxState(int destLevel)
    {
        enumVipGiftState state = CVipConfig.GetGiftState(destLevel);

        // All name labels are hidden first so exactly one set shows per state; an unknown state
        // leaves them all hidden and the box animation unchanged.
        m_BoxNameFirst.gameObject.SetActive(false);
        m_BoxNameCanGet.gameObject.SetActive(false);
        m_BoxNameAlreadyGet.gameObject.SetActive(false);
        m_BoxNameVip.gameObject.SetActive(false);
        m_BoxNameVipNum.gameObject.SetActive(false);

        switch (state)
        {
            // Not yet reachable: shows the VIP gift label with this level's digits.
            case enumVipGiftState.CantGet:
                m_GiftBox.GetComponent<Animation>().enabled = true;

                m_BoxNameVip.gameObject.SetActive(true);
                m_BoxNameVipNum.gameObject.SetActive(true);
                m_BoxNameVipNum.spriteName = "vip" + destLevel;
                break;
            case enumVipGiftState.CanGet:
                m_GiftBox.GetComponent<Animation>().enabled = true;
                m_BoxNameCanGet.gameObject.SetActive(true);
                break;
            case enumVipGiftState.AlreadyGetted:
                // Once collected, the box animation stops.
                m_GiftBox.GetComponent<Animation>().enabled = false;
                m_BoxNameAlreadyGet.gameObject.SetActive(true);
                break;
            default:
                break;
        }
    }

    //设置礼包
    private void _SetVipGift()
    {
        m_DetailVipNum.spriteName = "vip" + m_CurrentPrivilegePage;

        // Every slot is hidden first, so a level with fewer gifts shows no leftovers from the
        // previous level; with no gift node the slots stay hidden and the get button is left as it
        // was.
        int giftAmount = m_ArrayGiftInfo.GetLength(0);
        for (int i = 0; i < giftAmount; i++)
        {
            m_ArrayGiftInfo[i].gameObject.SetActive(false);
        }
        
        GiftInfoNode node = CVipConfig.GetGift(m_CurrentPrivilegePage);
        if(null == node)
        {
            return;
        }

        // The get button is visible and clickable only while the gift is collectable.
        m_BtnGetGift.GetComponent<BoxCollider>().enabled = node.State == enumVipGiftState.CanGet ? true : false;
        m_BtnGetGift.gameObject.SetActive(node.State == enumVipGiftState.CanGet ? true : false);
        _SetVipGiftIcon();
    }

    private void _SetVipGiftIcon()
    {
        GiftInfoNode node = CVipConfig.GetGift(m_CurrentPrivilegePage);
        if (null == node)
        {
            return;
        }

        // Slots are indexed by gift position, so GiftSet must not have more entries than
        // m_ArrayGiftInfo, m_ArrayGiftImage or m_ArrayGiftCount.
        int giftAmount = node.GiftSet.Count;
        for (int i = 0; i < giftAmount; i++)
        {
            m_ArrayGiftInfo[i].gameObject.SetActive(true);
            m_ArrayGiftImage[i].gameObject.SetActive(true);
            m_ArrayGiftCount[i].gameObject.SetActive(true);

            int targetId = node.GiftSet[i].Key;
            // A successful texture load marks that item id's icon state true in CVipConfig.
            if(CMiscHelp.SetTextureIcon(m_ArrayGiftImage[i],CShopManager.GetIconPath(targetId), m_PhotoSize))
            {
                CVipConfig.SetGiftIconState(targetId, true);
            }
            // Value is the item quantity, shown like "X 5".
            m_ArrayGiftCount[i].text = "X " + node.GiftSet[i].Value;
        }
    }

    #endregion		
}
