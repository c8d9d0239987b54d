/*
 * Shows one shop slot bound to a page type and a flat item index. Each frame it reads the item
 * back from CShopManager and redraws the icon, tag badge, countdown, price, validity and quality
 * signs. SetShopItemIndex resets the slot's own state and rebinds it. UpdataTimeData either writes
 * a fixed time label or starts a millisecond countdown, which Update then runs down. A click runs
 * OnItemClickedProc: clothing is tried on and the action buttons appear. The buy, gift and detail
 * handlers open windows on ScenePersonalWndShop. CShopManager keeps the active slot index, and
 * pressing a slot deselects the previous one through the parent ScenePersonalShopItemGroup.
 */
using UnityEngine;

public class ScenePersonalShopItem : MonoBehaviour {
    public GameObject m_UIRoot;
    public UITexture m_TextureIcon;
    public GameObject m_ObjIfNew;
    public UILabel m_LabelName;
    public UILabel m_LabePrice;
    public GameObject m_IfOwned;

    public UISprite m_BackGround;
    public UISprite m_CashIcon;
    public UILabel m_Fashion;
    public GameObject m_Empty;
    public GameObject m_ActiveRoot;
    public GameObject m_BtnShopCart;
    public GameObject m_BtnDetail;
    public GameObject m_BtnSendGift;
    public GameObject m_FashionTag;
    public GameObject m_uiVip;
    public UISprite m_uiValid;
    public GameObject[] m_QualitySign;  

    public GameObject m_uiTimeobj;
    public UILabel m_Labeltime;
    public UILabel m_LabelCount;
    public UISprite m_uiTagBg;//如果已经开抢，背景改为m_uiStart = "countdownBG2";

    public GameObject m_uiStart;

    /// <summary>
    /// While true, Update subtracts each frame's time from m_leftTime and rewrites the countdown
    /// label.
    /// </summary>
    private bool m_bChangeTime;
    /// <summary>
    /// Countdown in milliseconds, seeded by UpdataTimeData from seconds times 1000. A positive
    /// value is also what Update reads as "started" for group and limited badges.
    /// </summary>
    private long m_leftTime;
    /// <summary>
    /// Stays false until LoadImage reports the icon settled, so Update keeps retrying while the
    /// resource is still loading.
    /// </summary>
    private bool m_bTextureDone;
    private int m_Type;
    private int m_Index;
    /// <summary>
    /// Last value written by FreshFashion; -1 makes the next call always write the label.
    /// </summary>
    private int m_OldFashion;
    /// <summary>
    /// Set by SetShopItemIndex so that an Awake running after a binding does not reset its fields.
    /// </summary>
    private bool m_bIsInit;

    void Awake()
    {
        if(!m_bIsInit)
        {
            m_Type = -1;
            m_Index = -1;
            m_OldFashion = -1;
            m_bTextureDone = false;
            m_bChangeTime = false;
            m_leftTime = 0;
        }
        SetQuality(ZaldaDor.Logic.ItemQuality.COUNT);
    }
    /// <summary>
    /// Resets countdown, texture and fashion state and hides the owned, icon, time and count
    /// widgets before rebinding. The index is a flat item index; ScenePersonalShopItemGroup passes
    /// 3 * row + column.
    /// </summary>
    public void SetShopItemIndex(int nType, int index)
    {
        m_Type = nType;
        m_Index = index;
        m_bTextureDone = false;
        m_OldFashion = -1;
        m_bIsInit = true;
        m_bChangeTime = false;
        m_leftTime = 0;

        m_IfOwned.SetActive(false);       
        m_TextureIcon.gameObject.SetActive(false);

        m_uiTimeobj.SetActive(false);
        m_LabelCount.gameObject.SetActive(false);

        // Only clothing gets its name here. For other items the label stays empty, and Update
        // fills it from local properties.
        ZaldaDor.Logic.CShopItemData data = ZaldaDor.Logic.CShopManager.GetInstance().GetItem(m_Type, m_Index, ZaldaDor.Logic.shopModel.GetInstance().IsActiveMale());
        if (data != null && ZaldaDor.Logic.CShopManager.IsClothing(data.modelID))
        {
            m_LabelName.text = ZaldaDor.Logic.CShopConfig.GetInstance().GetName(data.modelID);
            if (data.itemTag == ZaldaDor.Logic.ItemTag.GROUP ||
                data.itemTag == ZaldaDor.Logic.ItemTag.LIMTT ||
                data.itemTag == ZaldaDor.Logic.ItemTag.LIMTN)
            {
                // Seeds the timer only for clothing. For other group or limited-time items, Update
                // calls UpdataTimeData itself with a start time of 0.
                UpdataTimeData(data.nStartTime, data.nLeftTime);
            }
        }
        else
        {
            m_LabelName.text = string.Empty;
        }
        // Draws the slot now, then OnMouseOut shows it in the unselected state, instead of waiting
        // for the next frame.
        Update();
        OnMouseOut();
    }

    /// <summary>
    /// Redraws everything from the current shop data each frame. Missing data shows the empty
    /// placeholder and skips the rest.
    /// </summary>
    void Update()
    {
        ZaldaDor.Logic.CShopItemData data = ZaldaDor.Logic.CShopManager.GetInstance().GetItem(m_Type, m_Index, ZaldaDor.Logic.shopModel.GetInstance().IsActiveMale());
        if (data == null)
        {
            m_Empty.SetActive(true);   
            m_UIRoot.SetActive(false);
            m_ActiveRoot.SetActive(false);
            m_uiValid.gameObject.SetActive(false);
            m_CashIcon.gameObject.SetActive(false);
            return;
        }

        if(m_bChangeTime)
        {
            // Seconds become whole milliseconds, truncated. For example, a 0.0167 s frame removes
            // 16 ms.
            m_leftTime -= (long)(Time.deltaTime * 1000);
           
            if (m_leftTime > 0)
            {
                // Example: 3,725,000 ms gives 3725 s, which is 1 h, 2 min and 5 s. Hours are not
                // wrapped at 24, but UpdataTimeData only starts a countdown below one day.
                long lnLeftTime = m_leftTime / 1000;
                long lnHour = lnLeftTime / 3600;
                long lnMin = (lnLeftTime / 60) % 60;
                long lnSec = lnLeftTime % 60;
                string content = ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("RightTime");
                content = string.Format(content, lnHour, lnMin, lnSec);
                m_Labeltime.text = content;
            }
            else
            {
                // The label keeps its last text. With m_leftTime no longer positive, the group and
                // limited branches below fall back to the end-time display.
                m_bChangeTime = false;
            }
        }

        m_UIRoot.SetActive(true);
        m_Empty.SetActive(false);
        m_uiValid.gameObject.SetActive(true);
        m_CashIcon.gameObject.SetActive(true);
        m_uiVip.SetActive(data.itemVip);

        // LoadImage returns false while the icon is still loading, so this retries every frame
        // until it settles.
        if (!m_bTextureDone)
        {
            m_bTextureDone = LoadImage(data.modelID, data.itemServerID);
        }

        if (data.itemTag == ZaldaDor.Logic.ItemTag.NEW)
        {
            m_ObjIfNew.GetComponent<UISprite>().spriteName = "label_New";
            m_ObjIfNew.SetActive(true);
        }
        else if (data.itemTag == ZaldaDor.Logic.ItemTag.HOT)
        {
            m_ObjIfNew.GetComponent<UISprite>().spriteName = "lable_Hot";
            m_ObjIfNew.SetActive(true);
        }
        else if (data.itemTag == ZaldaDor.Logic.ItemTag.GROUP)
        {
            m_ObjIfNew.GetComponent<UISprite>().spriteName = "lable_Tuan";
            m_ObjIfNew.SetActive(true);

            m_uiTimeobj.SetActive(true); 
            m_LabelCount.gameObject.SetActive(true);           
            m_LabelCount.text = string.Format(ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("SurplusNum"), data.nleftNum);

            // No running start countdown means the end-time label is rewritten every frame by the
            // else branch.
            if (m_leftTime > 0)
            {
                m_uiStart.SetActive(true);
                m_uiTagBg.spriteName = "countdownBG2";
            }
            else 
            {
                // A start time of 0 forces UpdataTimeData into its end-time branch, which shows
                // the days or hours left.
                UpdataTimeData(0, data.nLeftTime);
                m_uiStart.SetActive(false);
                m_uiTagBg.spriteName = "countdownBG";
            }
        }
        else if (data.itemTag == ZaldaDor.Logic.ItemTag.LIMTT)
        {
            m_ObjIfNew.GetComponent<UISprite>().spriteName = "lable_Time";
            m_ObjIfNew.SetActive(true);

            m_uiTimeobj.SetActive(true);
            if (m_leftTime > 0)
            {
                m_uiStart.SetActive(true);
                m_uiTagBg.spriteName = "countdownBG2";
            }
            else
            {
                UpdataTimeData(0, data.nLeftTime);
                m_uiStart.SetActive(false);
                m_uiTagBg.spriteName = "countdownBG";
            }
        }
        else if (data.itemTag == ZaldaDor.Logic.ItemTag.LIMTN)
        {
            m_ObjIfNew.GetComponent<UISprite>().spriteName = "lable_Limited";
            m_ObjIfNew.SetActive(true);
            // LIMTN always shows the remaining count, but shows the time widget only while a start
            // countdown runs.
            m_LabelCount.gameObject.SetActive(true);


            if (m_leftTime > 0)
            {
                m_uiStart.SetActive(true);
                m_uiTagBg.spriteName = "countdownBG2";
                m_uiTimeobj.SetActive(true);
            }
            else
                m_uiTimeobj.SetActive(false);
            m_LabelCount.text = string.Format(ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("SurplusNum"), data.nleftNum);           
        }
        else
        {
            m_ObjIfNew.SetActive(false);
        }


        // An item with no gold price is shown with its diamond price and icon; otherwise the gold
        // price wins.
        if (data.itemPrice == 0)
        {
            m_LabePrice.text = ZaldaDor.Framework.Misc.CMiscHelp.ToCacheFormat(data.itemDiamond);
            m_CashIcon.spriteName = "diamondIcon";
        }
        else
        {
            m_LabePrice.text = ZaldaDor.Framework.Misc.CMiscHelp.ToCacheFormat(data.itemPrice);
            m_CashIcon.spriteName = "goldIcon";
        }

        // Only lifetimes 999, 30 and 7 have sprites; any other value leaves whatever sprite was
        // set before.
        if(data.itemLife == 999)
        {
            m_uiValid.spriteName = "aging_permanent";
        }
        else if(data.itemLife == 30)
        {
            m_uiValid.spriteName = "aging_thirty";
        }
        else if(data.itemLife == 7)
        {
            m_uiValid.spriteName = "aging_seven";
        }

        // For clothing, the cart button hides once owned. For other items the cart button is not
        // touched here.
        bool isClothing = ZaldaDor.Logic.CShopManager.IsClothing(data.modelID);
        if (isClothing)
        {
            m_BtnShopCart.SetActive(!data.itemOwnd);
            m_FashionTag.SetActive(true);
            m_IfOwned.SetActive(data.itemOwnd);
            m_Fashion.text = data.itemFashion.ToString();
        }
        else
        {
            m_FashionTag.SetActive(false);
        }

        // Fills the name lazily. A missing property leaves the label empty, so the lookup repeats
        // every frame.
        if(string.IsNullOrEmpty(m_LabelName.text))
        {
            if(isClothing==false)
            {
                ZaldaDor.CDataProperty prop = ZaldaDor.Logic.CPropManager.GetLocalProperty(data.modelID);
                if(prop != null)
                {
                    m_LabelName.text = prop.GetWideStr("name", " ");
                }
                else
                {
                    m_LabelName.text = string.Empty;
                }
            }
            else
            {
                m_LabelName.text = ZaldaDor.Logic.CShopConfig.GetInstance().GetName(data.modelID);
            }
        }

        SetQuality(data.qualityLevel);
    }

    /// <summary>
    /// Both arguments are in seconds. A positive start time takes precedence over the end time; if
    /// both are 0 or less, nothing changes.
    /// </summary>
    void UpdataTimeData(int nStartTime, int nEndTime)
    {
        if (nStartTime > 0)
        {
            // Example: a start of 90000 s gives day 1 and a fixed "RightTime1" label with no
            // countdown. A start of 5000 s gives day 0 and a 5,000,000 ms countdown.
            int day = nStartTime / (24 * 3600);
            if (day > 0)
            {
                m_Labeltime.text = string.Format(ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("RightTime1"), day);
            }
            else
            {
                // The product is computed in int before widening. Below one day it is at most
                // 86,399,000, which fits.
                m_leftTime = nStartTime * 1000;
                m_bChangeTime = true;
            }
        }
        else if(nEndTime > 0)
        {
            int day = nEndTime / (24 * 3600);
            // This is the total hours, but it is only used when day is 0, so it is 0 to 23. For
            // example, 7200 s gives 2.
            int hour = nEndTime / 3600;
            if (day > 0)
            {
                m_Labeltime.text = string.Format(ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("OverDay"), day);
            }
            else if(hour>0)
            {
                m_Labeltime.text = string.Format(ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("OverHour"), hour);
            }
            else
            {
                m_Labeltime.text = ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("OverEnd"); 
            }
        }
    }

    /// <summary>
    /// Values 2 to 5 switch on m_QualitySign[quality - 2], so the array needs at least four
    /// entries. That branch leaves the other signs as they were. Any value outside 2 to 5 hides
    /// every sign.
    /// </summary>
    void SetQuality(ZaldaDor.Logic.ItemQuality destLevel)
    {
        int quality = (int)destLevel;
        if (quality <= 1 ||
            quality >= 6)
        {
            for (int i = 0, count = m_QualitySign.Length; i < count; i++)
            {
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_QualitySign[i].gameObject, false);
            }
            return;
        }

        ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_QualitySign[quality - 2].gameObject, true);
    }

    /// <summary>
    /// Returns true once settled: either the icon is loaded, or the resource manager reports it as
    /// NotExist, which hides the icon and logs a warning. While loading, it shows the rotating wait
    /// texture and returns false so Update retries.
    /// </summary>
    bool LoadImage(int configId, int serverId)
    {
        bool nDestroyCameras = false;
        string iconPath = ZaldaDor.Logic.CShopManager.GetIconPath(configId);
        Object resource = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().CreateResource(iconPath, true);
        if (null == resource)
        {
            if (ZaldaDor.Framework.Resource.IResourceManager.GetInstance().GetResState(iconPath) == ZaldaDor.Framework.Resource.enumResState.enumResState_NotExist)
            {
                nDestroyCameras = true;
                m_TextureIcon.gameObject.SetActive(false);
                Debug.Log("[Warning] : Cant't Find Model ICON : MODEL_ID : " + configId + " SERVER_ID : " + serverId);
            }
            else
            {
                Texture2D texture = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().GetTexture("ui/personal/wait");
                if (null != texture)
                {
                    m_TextureIcon.mainTexture = texture;
                    float deltaTime = Time.timeSinceLevelLoad;
                    // Maps the fractional second to an angle. Example: at 12.25 s it gives 360 -
                    // 90 = 270 degrees, turning once per second.
                    deltaTime = 360f - 360f * (deltaTime - Mathf.Floor(deltaTime));
                    m_TextureIcon.transform.localEulerAngles = new Vector3(0f, 0f, deltaTime);
                    // Sizes the widget to the texture's pixel dimensions.
                    m_TextureIcon.transform.localScale = new Vector3(texture.width, texture.height, 1f);
                    m_TextureIcon.gameObject.SetActive(true);
                }
            }
        }
        else
        {
            nDestroyCameras = true;
            Texture2D texture = (Texture2D)resource;
            m_TextureIcon.mainTexture = texture;
            m_TextureIcon.transform.localScale = new Vector3(texture.width, texture.height, 1f);
            m_TextureIcon.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
            m_TextureIcon.gameObject.SetActive(true);
        }
        return nDestroyCameras;
    }

    /// <summary>
    /// Touches the label only when the value changes.
    /// </summary>
    void FreshFashion(int fashion)
    {
        if (m_OldFashion != fashion)
        {
            m_OldFashion = fashion;
            m_Fashion.text = fashion.ToString();
        }
    }

    /// <summary>
    /// Requires the main role to be active. Owned clothing returns early with a hint, before the
    /// action root is hidden. Group and limited items open their own windows. Other clothing goes
    /// to the cart and the balance window. Other items use the balance window when buyLimited is 1,
    /// and the amount window otherwise.
    /// </summary>
    void OnClkShopCart()
    {
        if (!ZaldaDor.Logic.shopModel.GetInstance().IsMainRoleActive())
        {
            return;
        }
        ZaldaDor.Logic.CShopItemData data = ZaldaDor.Logic.CShopManager.GetInstance().GetItem(m_Type, m_Index, ZaldaDor.Logic.shopModel.GetInstance().IsActiveMale());
        if (data == null)
        {
            return;
        }
        if (ZaldaDor.Logic.CShopManager.IsClothing(data.modelID))
        {
            if (data.itemOwnd)
            {
                string strContent = ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("shop_hasOwndInBag");
                ZaldaDor.CMsgManager.GetInstance().PushHint(strContent, true);
                return;
            }
            // Clothing packs seven fields in this order: server ID, amount, life, gold price,
            // diamond price, remaining count, remaining time.
            ZaldaDor.CDataArray destData = new ZaldaDor.CDataArray();
            destData.Push(data.itemServerID);
            destData.Push(data.itemAmount);
            destData.Push(data.itemLife);
            destData.Push(data.itemPrice);
            destData.Push(data.itemDiamond);
            destData.Push(data.nleftNum);
            destData.Push(data.nLeftTime);
             

            ScenePersonalWndShop pWndShop = ScenePersonalWndShop.GetInstance();
            if (null != pWndShop)
            {
                if(data.itemTag==ZaldaDor.Logic.ItemTag.GROUP)
                {
                    pWndShop.OpenGroupBuyingWnd(destData, data.itemServerID, ScenePersonalWndShopCart.OnBuyDressResult);
                }
                else if (data.itemTag == ZaldaDor.Logic.ItemTag.LIMTN || data.itemTag == ZaldaDor.Logic.ItemTag.LIMTT)
                {
                    pWndShop.OpenBuyingWnd(destData, data.itemTag, data.nLeftTime, data.nleftNum, ScenePersonalWndShopCart.OnBuyDressResult);
                }
                else
                {
                    // The Exist check keeps the cart free of duplicate server IDs. The pushed copy
                    // carries only a subset of fields.
                    if (!ZaldaDor.Logic.CShopCartManager.GetInstance().Exist(data.itemServerID))
                    {
                        ZaldaDor.Logic.CShopCartManager.GetInstance().Push(new ZaldaDor.Logic.CShopItemData { itemServerID = data.itemServerID, modelID = data.modelID,
                            itemPrice = data.itemPrice, itemDiamond = data.itemDiamond, itemLife = data.itemLife, itemFashion = data.itemFashion, itemTag = data.itemTag });
                    }
                    // The slot's world x and y are passed as the start point of the cart
                    // animation.
                    pWndShop.PlayShopCartAnim(data.itemServerID, new Vector2(transform.position.x, transform.position.y));
                    pWndShop.OpenBalanceWnd(destData, ScenePersonalWndShopCart.OnBuyDressResult);
                }
            }
        }
        else
        {
            ScenePersonalWndShop pWndShop = ScenePersonalWndShop.GetInstance();
            if (null != pWndShop)
            {
                ZaldaDor.CDataArray destData = new ZaldaDor.CDataArray();
                destData.Push(data.itemServerID);
                destData.Push(data.itemAmount);
                destData.Push(data.itemLife);
                destData.Push(data.itemPrice);
                destData.Push(data.itemDiamond);
                // Non-clothing packs six fields, with a fixed 0 where clothing has the remaining
                // count, and no time field.
                destData.Push(0);

                if (data.itemTag == ZaldaDor.Logic.ItemTag.GROUP)
                {
                    pWndShop.OpenGroupBuyingWnd(destData, data.itemServerID, ScenePersonalWndShopCart.OnBuyToolResult);
                }
                else if (data.itemTag == ZaldaDor.Logic.ItemTag.LIMTN || data.itemTag == ZaldaDor.Logic.ItemTag.LIMTT)
                {
                    pWndShop.OpenBuyingWnd(destData, data.itemTag, data.nLeftTime, data.nleftNum, ScenePersonalWndShopCart.OnBuyToolResult);
                }
                else if (data.buyLimited == 1)
                {
                    pWndShop.OpenBalanceWnd(destData, ScenePersonalWndShopCart.OnBuyToolResult);
                }
                else
                {
                    // A nonzero diamond price wins. Example: diamond 0 and gold 500 give price
                    // 500, and the diamond flag is false.
                    int price = (data.itemDiamond != 0 ? data.itemDiamond : data.itemPrice);
                    pWndShop.OpenAmountWnd(data.itemServerID, price, 1, m_LabelName.text, ZaldaDor.Logic.CShopManager.GetIconPath(data.modelID), data.itemDiamond != 0);
                }
            }
        }

        m_ActiveRoot.SetActive(false);
    }

    void OnClkSendGift()
    {
        ZaldaDor.Logic.CShopItemData data = ZaldaDor.Logic.CShopManager.GetInstance().GetItem(m_Type, m_Index, ZaldaDor.Logic.shopModel.GetInstance().IsActiveMale());
        if (data == null)
        {
            return;
        }
        // Clears any previous recipient, then caches this item as a single gift.
        ZaldaDor.Logic.shopSendGiftTarget.GetInstance().TargetUserName = string.Empty;
        ZaldaDor.Logic.shopSendGiftTarget.GetInstance().TargetUserId = -1;
        ZaldaDor.Logic.shopSendGiftTarget.GetInstance().TargetGiftName = ZaldaDor.Logic.CShopConfig.GetInstance().GetName(data.modelID);
        ZaldaDor.Logic.shopSendGiftTarget.GetInstance().TargetGiftID = data.itemServerID;
        ZaldaDor.Logic.shopSendGiftTarget.GetInstance().TargetGiftCount = 1;
        // Here any positive diamond price selects diamonds. The value 1 or 0 is cast to the
        // currency enum for the check.
        bool bDiamond = (data.itemDiamond > 0) ? true : false;
        int pice = bDiamond ? data.itemDiamond : data.itemPrice;
        ZaldaDor.Logic.shopSendGiftTarget.GetInstance().CacheGiftPrice(pice, bDiamond);
        // The gift UI opens only when the currency check passes; the action root hides either way.
        if (ZaldaDor.Logic.CurrencyGetManager.CheckCurrencyState((ZaldaDor.Logic.enumCurrencyType)(bDiamond ? 1 : 0), pice))
        {
            GameObject uiRoot = ZaldaDor.Logic.shopSendGiftTarget.GetInstance().InitUI();
            if (null != uiRoot && uiRoot.activeInHierarchy == false)
            {
                uiRoot.SetActive(true);
            }
        }

        m_ActiveRoot.SetActive(false);
    }

    void OnClickDetail()
    {
        Debug.Log("Shop click detail");
        ZaldaDor.Logic.CShopItemData data = ZaldaDor.Logic.CShopManager.GetInstance().GetItem(m_Type, m_Index, ZaldaDor.Logic.shopModel.GetInstance().IsActiveMale());
        if (data == null)
        {
            return;
        }
        // Clothing returns early, so the action root stays visible.
        if (ZaldaDor.Logic.CShopManager.IsClothing(data.modelID))
        {
            return;
        }
        ScenePersonalWndShop pWndShop = ScenePersonalWndShop.GetInstance();
        if (null != pWndShop)
        {
            pWndShop.ShowItemDetailWnd(data.modelID);
        }
        m_ActiveRoot.SetActive(false);
    }

    /// <summary>
    /// Tries the item on first, then shows the action buttons and marks the slot active.
    /// </summary>
    private void OnItemClickedProc()
    {
        OnClkItem();
        OnItemPress();
    }
    /// <summary>
    /// Acts only on clothing: it plays the model's change animation, applies the item with TryOn,
    /// then calls AutoPushAndClearUnused for it.
    /// </summary>
    void OnClkItem()
    {
        ZaldaDor.Logic.CShopItemData data = ZaldaDor.Logic.CShopManager.GetInstance().GetItem(m_Type, m_Index, ZaldaDor.Logic.shopModel.GetInstance().IsActiveMale());
        if (data == null)
        {
            return;
        }
        if (!ZaldaDor.Logic.CShopManager.IsClothing(data.modelID))
        {
            return;
        }

        ZaldaDor.Logic.shopModel.GetInstance().GetCurShopModel().PlayChangeItemAnim();

        ZaldaDor.Logic.CShopManager.GetInstance().TryOn(data.modelID);

        ZaldaDor.Logic.shopModel.GetInstance().AutoPushAndClearUnused(data.modelID);
    }
    void OnItemPress()
    {
        ZaldaDor.Logic.CShopItemData data = ZaldaDor.Logic.CShopManager.GetInstance().GetItem(m_Type, m_Index, ZaldaDor.Logic.shopModel.GetInstance().IsActiveMale());
        if (data == null)
        {
            return;
        }
        m_ActiveRoot.SetActive(true);
        // Clothing shows only the gift button, moved into the detail button's spot. Other items
        // allow gifting only when the property enableSendInShop is nonzero and buyLimited is not
        // 1.
        if (ZaldaDor.Logic.CShopManager.IsClothing(data.modelID))
        {
            m_BtnDetail.SetActive(false);
            m_BtnSendGift.SetActive(true);
            m_BtnSendGift.transform.localPosition = m_BtnDetail.transform.localPosition;
        }
        else
        {
            m_BtnDetail.SetActive(true);
            bool nEnableSendInShop = false;
            ZaldaDor.CDataProperty data_prop = ZaldaDor.Logic.CPropManager.GetLocalProperty(data.modelID);
            if(data_prop!=null)
            {
                nEnableSendInShop = data_prop.GetInt("enableSendInShop", 0) != 0 ? true : false;
            }           
            bool nEnableSend = data.buyLimited == 1 ? false : true;
            m_BtnSendGift.SetActive(nEnableSendInShop && nEnableSend);
        }
        int destIndex = ZaldaDor.Logic.CShopManager.GetInstance().GetActiveItem();
        // Deselects the previously active slot when it is a different index. A value of -1, set by
        // the list on a page change, means no slot is active.
        if (destIndex != -1 && m_Index != destIndex)
        {
            // The parent must carry ScenePersonalShopItemGroup. Its GetItem maps the flat index
            // back to a row and column.
            ScenePersonalShopItemGroup group = transform.parent.GetComponent<ScenePersonalShopItemGroup>();
            ScenePersonalShopItem item = group.GetItem(destIndex);
            if (null != item)
            {
                item.OnMouseOut();
            }
        }
        ZaldaDor.Logic.CShopManager.GetInstance().SetActiveItem(m_Index);

        m_BackGround.spriteName = "itemActive";
        // Inner UV size times the atlas size gives pixels. Example: a width of 0.25 on a 512-wide
        // atlas gives 128.
        m_BackGround.transform.localScale = new Vector3(m_BackGround.innerUV.width*m_BackGround.atlas.texture.width, m_BackGround.innerUV.height*m_BackGround.atlas.texture.height, 1f);
    }
    /// <summary>
    /// Returns the slot to its unselected look by hiding the action buttons and restoring the
    /// normal background.
    /// </summary>
    void OnMouseOut()
    {
        ZaldaDor.Logic.CShopItemData data = ZaldaDor.Logic.CShopManager.GetInstance().GetItem(m_Type, m_Index, ZaldaDor.Logic.shopModel.GetInstance().IsActiveMale());
        if (data == null)
        {
            return;
        }
        m_ActiveRoot.SetActive(false);
        m_BackGround.spriteName = "itemBackground";
        m_BackGround.transform.localScale = new Vector3(m_BackGround.innerUV.width * m_BackGround.atlas.texture.width, m_BackGround.innerUV.height * m_BackGround.atlas.texture.height, 1f);
    }
}
