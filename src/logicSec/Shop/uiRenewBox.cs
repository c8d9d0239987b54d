/*
 * Renewal dialog for an owned item. Init takes a config id and a server id, fills the name, days
 * and star value from the package item, stores the dialog's path under the UI camera in static
 * s_localPath, requests renewal info and fades in. Update then keeps retrying the icon and the
 * renewal data until each is ready. OnConfirm checks readiness and compares the "DCash" property
 * with the discounted cost before sending a single renew request. The static OnClose and
 * OnFadeOutEnd locate the dialog again through s_localPath to cancel or destroy it, and the latter
 * tells CRenewMsgBoxControl the box is closed.
 */
using UnityEngine;

using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Net;

public class uiRenewBox : MonoBehaviour
{
    public GameObject m_uiRenewPanel;
    public UILabel m_uiGoodsName;
    public UILabel m_uiGoodsPrice;
    public UILabel m_uiRenewCost;
    public UILabel m_uiLevel;
    public UITexture m_uiGoodsIcon;

    private bool m_isDataReady;
    private bool m_isIconReady;
    /// <summary>
    /// Blocks repeated renew requests from the same dialog after the first confirmed one; Init
    /// clears it.
    /// </summary>
    private bool m_isWaitingResult;
    private int m_goodsId;
    private int m_serverId;
    private int m_renewCost;
    /// <summary>
    /// The icon's prefab scale, captured before the wait texture overrides it and restored once the
    /// real icon loads.
    /// </summary>
    private Vector3 m_iconScale;

    /// <summary>
    /// Static so the static callbacks can reach the dialog; set only by the first Init and kept
    /// after that.
    /// </summary>
    private static string s_localPath = null;

    void Awake()
    {
        m_goodsId = -1;
        m_serverId = -1;
        m_renewCost = 0;
        m_isDataReady = false;
        m_isIconReady = false;
        m_isWaitingResult = false;
        m_iconScale = m_uiGoodsIcon.transform.localScale;
    }

    void Start()
    {
    }
    void Update()
    {
        if (!m_isIconReady)
        {
            // Uses m_goodsId, which is -1 until Init runs.
            m_isIconReady = LoadIcon(m_goodsId);
        }
        if (!m_isDataReady)
        {
            m_isDataReady = LoadRenewData(m_goodsId, m_serverId);
        }
    }

    //商品信息
    public void Init(int goodsId, int serverId)
    {
        m_goodsId = goodsId;
        m_serverId = serverId;
        CItemBase item = CMyPackageManager.GetInstance().GetItemData(goodsId, serverId);
        if (item == null)
        {
            // Returns before the info request and the fade-in, while Update keeps polling the icon
            // and data with the stored ids.
            return;
        }

        string nameTemplate = CTextHelp.GetInstance().GetText("RenewGoodsName");
        string goodsName = CShopConfig.GetInstance().GetName(m_goodsId);
        int day = item.property.GetInt("BuyDay", 0);
        m_uiGoodsName.text = string.Format(nameTemplate, goodsName, day);
        m_uiLevel.text = item.fashionStarValue.ToString();
        m_uiRenewCost.text = string.Empty;
        m_uiGoodsPrice.text = string.Empty;
        if (s_localPath == null)
        {
            s_localPath = CMiscHelp.FindTransNameFromUICamera(this.transform);
        }

        m_isWaitingResult = false;
        m_isDataReady = false;
        m_isIconReady = LoadIcon(m_goodsId);
        // The reply is read later by LoadRenewData through GetRenewItemInfo, which Update polls.
        shopRenewItem.RequestRenewItemInfo(m_goodsId, m_serverId);

        IHelp.GetEventManager().StopEvent(OnFadeOutEnd);
        CMiscHelp.PlayUIFadeInAnim(m_uiRenewPanel);
    }

	//加载图片
    bool LoadIcon(int goodsId)
    {
        string icon = CShopManager.GetIconPath(goodsId);
        Texture2D texture2D = IResourceManager.GetInstance().CreateResource(icon, false) as Texture2D;
        if (null == texture2D)
        {
            Texture2D waittexture = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
            if (null != waittexture)
            {
                m_uiGoodsIcon.mainTexture = waittexture;

                float timeBuf = Time.timeSinceLevelLoad;
                // One turn per second: the angle is 360 - 360 × the fractional seconds since level
                // load.
                timeBuf = 360f - 360f * (timeBuf - Mathf.Floor(timeBuf));
                m_uiGoodsIcon.transform.localEulerAngles = new Vector3(0.0f, 0.0f, timeBuf);
                m_uiGoodsIcon.transform.localScale = new Vector3(waittexture.width, waittexture.height, 1f);
            }

            return false;
        }

        m_uiGoodsIcon.mainTexture = texture2D;
        m_uiGoodsIcon.transform.localScale = m_iconScale;
        m_uiGoodsIcon.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
        return true;
    }

    //续费信息
    bool LoadRenewData(int goodsId, int serverId)
    {
        CRenewItemInfo info = shopRenewItem.GetRenewItemInfo();
        // Only info matching both ids counts, so a reply for another item is ignored and polling
        // continues.
        if (null == info || info.m_configId != goodsId || info.m_serverId != serverId)
        {
            return false;
        }

        // A zero price means the item cannot be renewed. It opens a confirm box whose callback
        // closes the dialog, and returns true so the box is not pushed again.
        if (info.m_dCash == 0)
        {
            CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_Confirm, CTextHelp.GetInstance().GetText("Renew_Goods_Unable_Renew"), OnClose);
            return true;
        }

        // Discount is in tenths; for example, a price of 200 at discount 8 gives floor(200 × 8 /
        // 10) = 160.
        m_renewCost = Mathf.FloorToInt(info.m_dCash * info.m_discount / 10.0f);
        m_uiRenewCost.text = m_renewCost.ToString();
        m_uiGoodsPrice.text = info.m_dCash.ToString();
        return true;
    }

    public static void OnClose(bool bConfirmed, CDataArray userData)
    {
        Transform localtrans = CMiscHelp.FindTransFromUICamera(s_localPath);
        if (null == localtrans)
        {
            return;
        }

        localtrans.gameObject.SendMessage("OnCancel", SendMessageOptions.DontRequireReceiver);
    }
    public void OnConfirm()
    {
        if (!m_isDataReady)
        {
            CMsgManager.GetInstance().PushHint(CTextHelp.GetInstance().GetText("Renew_Waite_GoodsInfo"), true);
            return;
        }

        // The "DCash" role property is compared directly with the discounted cost, and a shortfall
        // offers a recharge instead.
        int MyDiamond = IHelp.GetMainRole().GetNetProperty().GetInt("DCash", 0);
        if (MyDiamond < m_renewCost)
        {
            CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel, CTextHelp.GetInstance().GetText("not_enough_money_please_recharge"), OnRecharge);
            return;
        }

        if (m_isWaitingResult)
        {
            return;
        }

        m_isWaitingResult = true;
        shopRenewItem.RenewMyItem(m_goodsId, m_serverId);
        // The dialog fades out right after sending, without waiting for the result.
        OnCancel();
    }
    public void OnRecharge(bool bConfirmed, CDataArray userData)
    {
        if (bConfirmed)
        {
            OnCancel();

            Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
            if (null != uiCamera)
            {
                uiCamera.gameObject.SendMessage("ShowRechargeWndInternal", CRechargeManager.enumRequestFrom.Other, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
    public void OnCancel()
    {
        CMiscHelp.PlayUIFadeOutAnim(m_uiRenewPanel, OnFadeOutEnd);
    }

    static void OnFadeOutEnd(bool firstCall, float fTimeDelta, int userData)
    {
        // Looks the dialog up by its stored path, because this static callback has no instance to
        // work on.
        Transform localtrans = CMiscHelp.FindTransFromUICamera(s_localPath);
        if (null == localtrans)
        {
            return;
        }

        // Destroys the found object, then notifies the renew box controller.
        Destroy(localtrans.gameObject);

        CRenewMsgBoxControl.GetIntance().CloseRenewBox();
    }
}
