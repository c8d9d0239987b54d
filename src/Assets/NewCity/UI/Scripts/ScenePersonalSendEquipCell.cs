/*
 * Shows one candidate recipient (photo, level and name color) and turns a selection into updates
 * on the shared shopSendGiftTarget. Clothing gifts are checked against the recipient's sex. Other
 * items open a quantity window, and its confirm sends OnRequestSendProc to the panel returned by
 * GetUI.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

public class ScenePersonalSendEquipCell : MonoBehaviour
{
    //对象
    public UILabel m_TargetLevel;
    public UITexture m_HeadPhoto;
    public UILabel m_TargetName;
    public Transform m_FashionLevel;
    public GameObject m_StateActive;
    public GameObject m_StateDisactive;

    //数据
    private CFriendInfo m_Data;
    private bool m_IsUserPhotoReady;
    private Vector3 m_PhotoSize;
    private AmountWnd m_WndAmount;

    //框架函数
    void Awake()
    {
        m_IsUserPhotoReady = false;
        // The scale is captured once in Awake and passed to every photo load, so later photo
        // changes do not alter the size that is requested.
        m_PhotoSize = m_HeadPhoto.transform.localScale;
        m_WndAmount = null;
    }

    /// <summary>
    /// Retries the photo load every frame until GetCustomUserPhoto reports true; it does nothing
    /// while no data is set.
    /// </summary>
    void Update()
    {
        if ( !m_IsUserPhotoReady && null != m_Data )
        {
            m_IsUserPhotoReady = CMiscHelp.GetCustomUserPhoto(m_HeadPhoto, m_Data._userID, m_Data._photoHeadID, m_Data._sex, m_PhotoSize);
        }
    }

    /// <summary>
    /// A null entry clears the data and returns without touching the labels, which then keep their
    /// previous text.
    /// </summary>
    public void SetTargetInfo(CFriendInfo destInfo)
    {
        m_Data = destInfo;
        if ( null == destInfo )
        {
            return;
        }

        m_IsUserPhotoReady = CMiscHelp.GetCustomUserPhoto(m_HeadPhoto, m_Data._userID, m_Data._photoHeadID, m_Data._sex, m_PhotoSize);
        m_TargetLevel.text = destInfo._Level.ToString();
        m_TargetName.text = destInfo._name;
        m_TargetName.color = CMiscHelp.GetRoleNameColor((int)destInfo._member_level, destInfo._userID, destInfo._sex);

        //关闭假性时装栏位
        m_FashionLevel.gameObject.SetActive(false);
    }

    void OnActive()
    {
        if ( null == m_Data )
        {
            return;
        }

        // For clothing, CheckSex decides the outcome and fills sex through ref. On a mismatch the
        // stored recipient is cleared to null and -1, and the hint key is chosen by sex, with 0
        // giving the male key.
        if (CShopManager.IsClothing(shopSendGiftTarget.GetInstance().TargetGiftID))
        {
            //支持男女通赠可以
            int sex = 0;
            if (shopSendGiftTarget.GetInstance().CheckSex(m_Data._sex, ref sex))
            {
                shopSendGiftTarget.GetInstance().TargetUserName = (null != m_Data ? m_Data._name : string.Empty);
                shopSendGiftTarget.GetInstance().TargetUserId = (null != m_Data ? m_Data._userID : -1);

                m_StateActive.SetActive(true);
                m_StateDisactive.SetActive(false);
            }
            else
            {
                //不匹配不可以
                shopSendGiftTarget.GetInstance().TargetUserName = null;
                shopSendGiftTarget.GetInstance().TargetUserId = -1;
                CMiscHelp.ShowMessageHint( (0 == sex) ? "send_equipment_sex_invalid_male" : "send_equipment_sex_invalid_female" , true);

                m_StateActive.SetActive(false);
                m_StateDisactive.SetActive(true);
            }
        }
        else
        {
            shopSendGiftTarget.GetInstance().TargetUserName = (null != m_Data ? m_Data._name : string.Empty);
            shopSendGiftTarget.GetInstance().TargetUserId = (null != m_Data ? m_Data._userID : -1);

            m_StateActive.SetActive(true);
            m_StateDisactive.SetActive(false);

            //对于道具需要弹出选择框
            ScenePersonalWndShop personalShopWnd = ScenePersonalWndShop.GetInstance();
            // If there is no shop window, no amount window or no goods config, the count is set to
            // 1 and no window opens.
            m_WndAmount = (null != personalShopWnd) ? personalShopWnd.GetAmountWnd() : null;
            if (null == m_WndAmount)
            {
                shopSendGiftTarget.GetInstance().TargetGiftCount = 1;
                return;
            }

            CShopConfig.GoodsConfig destConfig = CShopConfig.GetInstance().GetGoodsConfig(shopSendGiftTarget.GetInstance().TargetGiftID);
            if (null == destConfig)
            {
                shopSendGiftTarget.GetInstance().TargetGiftCount = 1;
                return;
            }

            m_WndAmount.SetListener(OnConfirmAmount, OnCloseAmountWnd);

            // A nonzero diamond price takes precedence over the gold price. The final argument
            // tells the window which currency applies, and the initial amount shown is 1.
            int destPrice = (0 != destConfig._diamond) ? destConfig._diamond : destConfig._price;
            m_WndAmount.OpenWnd(shopSendGiftTarget.GetInstance().TargetGiftID, destPrice, 1, CShopConfig.GetInstance().GetName(shopSendGiftTarget.GetInstance().TargetGiftID),
                CShopManager.GetIconPath(shopSendGiftTarget.GetInstance().TargetGiftID), -1, (0 != destConfig._diamond));
        }
    }

    void OnDisactive()
    {
        m_StateActive.SetActive(false);
        m_StateDisactive.SetActive(true);
    }

    /// <summary>
    /// Confirmations for a config ID other than the current gift are ignored. Otherwise the count
    /// is stored before the send is triggered, so the prompt shows the new quantity.
    /// </summary>
    void OnConfirmAmount(int configId, int amount, int index)
    {
        if (configId != shopSendGiftTarget.GetInstance().TargetGiftID)
        {
            return;
        }

        shopSendGiftTarget.GetInstance().TargetGiftCount = amount;
        OnRequestSend();
        OnCloseAmountWnd();
    }

    void OnCloseAmountWnd()
    {
        CMiscHelp.SetActive(m_WndAmount, false);
    }

    void OnRequestSend()
    {
        GameObject destObj = shopSendGiftTarget.GetInstance().GetUI();
        if (null == destObj)
        {
            return;
        }

        // The method is invoked by name, and DontRequireReceiver keeps a missing receiver from
        // raising an error.
        destObj.SendMessage("OnRequestSendProc", SendMessageOptions.DontRequireReceiver);
    }
}
