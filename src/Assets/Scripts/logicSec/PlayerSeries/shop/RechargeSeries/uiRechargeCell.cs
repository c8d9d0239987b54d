/*
 * One cell of the recharge list. SetData binds a CRechargeUnit to the labels and shows the
 * first-recharge bonus text and icon when the main role's "DoubleRecharge" property is 0; a null
 * unit hides the cell. The icon loads through the resource manager, and Update retries each frame,
 * showing a spinning wait texture, until the texture exists. _BuyProduct checks that recharge is
 * enabled in the server config, logs the request, switches to the active look and opens a confirm
 * box. OnMsgBoxClkCallBack restores the look and, on confirm, hands the unit to
 * CRechargeManager.ProcessRecharge.
 */
using UnityEngine;

using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Net;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

public class uiRechargeCell : MonoBehaviour
{
    public UISprite m_RechargeIconBG;
    public UITexture m_RechargeIcon;
    public UILabel m_RechargeDesc;
    public UILabel m_DiamondCount;
    public UILabel m_Money;
    public UISprite m_RecommendIcon;
    public UISprite m_FirstRechargeIcon;
    public GameObject m_StateActive;
    public GameObject m_StateDeactive;
    public UILabel m_FstRechargeAwardDesc;

    private CRechargeUnit m_Data = null;
    /// <summary>
    /// False until the icon texture has been obtained; Update keeps calling _LoadIcon until it
    /// returns true.
    /// </summary>
    private bool m_IconReady = false;

    void Awake()
    {
        m_Data = null;
        m_IconReady = false;
    }
    void Update()
    {
        if (!m_IconReady)
        {
            m_IconReady = _LoadIcon();
        }
    }
    public void SetData(CRechargeUnit info)
    {
        if (null == info)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);

        m_Data = info;
        m_IconReady = _LoadIcon();
        m_RechargeDesc.text = info.Description;
        m_DiamondCount.text = info.Title;
        // RmbCount is formatted through CMiscHelp.ToMoneyFormat and prefixed with the yuan sign.
        m_Money.text = "￥" + CMiscHelp.ToMoneyFormat(info.RmbCount.ToString());
        m_RecommendIcon.gameObject.SetActive(info.IsRecommend);
        m_StateActive.gameObject.SetActive(false);
        m_StateDeactive.gameObject.SetActive(true);
        // -1 is the default when the property is absent, so only an explicit 0 turns on the
        // first-recharge bonus display.
        bool notZero = (IHelp.GetMainRole().GetNetProperty().GetInt("DoubleRecharge", -1) == 0) ? true : false;
        if (notZero == true)
        {
            string strFstRechargeAwardDesc = CTextHelp.GetInstance().GetText("FstRechargeAwardDesc");
            m_FstRechargeAwardDesc.text = string.Format(strFstRechargeAwardDesc, info.DiamondCount.ToString());
            m_FstRechargeAwardDesc.gameObject.SetActive(true);
            CMiscHelp.SetActive(m_FirstRechargeIcon, notZero);
        }
        else
        {
            m_FstRechargeAwardDesc.gameObject.SetActive(false);
            CMiscHelp.SetActive(m_FirstRechargeIcon, notZero);
        }
    }

    /// <summary>
    /// Returns true when there is nothing to load (no data) or the texture was found. It returns
    /// false while the resource is not yet available, so Update tries again next frame.
    /// </summary>
    bool _LoadIcon()
    {
        if (null == m_Data)
        {
            return true;
        }

        Texture2D texture2D = IResourceManager.GetInstance().CreateResource(m_Data.IconPath, false) as Texture2D;
        if (null == texture2D)
        {
            Texture2D waittexture = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
            if (null != waittexture)
            {
                m_RechargeIcon.mainTexture = waittexture;

                float timeBuf = Time.timeSinceLevelLoad;
                // Maps the fractional part of the seconds since level load to an angle falling
                // from 360 toward 0, giving one turn per second. For example, at 12.25 s the angle
                // is 360 - 360 × 0.25 = 270 degrees.
                timeBuf = 360f - 360f * (timeBuf - Mathf.Floor(timeBuf));
                m_RechargeIcon.transform.localEulerAngles = new Vector3(0.0f, 0.0f, timeBuf);
                // The wait texture is shown at its pixel size; a loaded icon instead takes the
                // background sprite's scale.
                m_RechargeIcon.transform.localScale = new Vector3(waittexture.width, waittexture.height, 1f);
            }
        }
        else
        {
            m_RechargeIcon.mainTexture = texture2D;
            m_RechargeIcon.transform.localScale = m_RechargeIconBG.transform.localScale;
            m_RechargeIcon.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
        }
        m_RechargeIcon.gameObject.SetActive(true);

        return null != texture2D;
    }


    void _BuyProduct()
    {
        // An absent setting defaults to 0, which blocks the purchase and shows the
        // "RechargeNotOpen" hint.
        if (CNetServerConfig.GetInstance().GetConfigInt("enableRecharge", 0) == 0)
        {
            CMsgManager.GetInstance().PushHintUseTextHelp("RechargeNotOpen", true);
            return;
        }
        CInputStatistics.Increase(SIT.RequestRecharge, m_Data.ID, (int)CRechargeManager.GetInstance().RequestFrom);

        m_StateActive.gameObject.SetActive(true);
        m_StateDeactive.gameObject.SetActive(false);
        // A per-unit confirm text from config takes precedence. The generic "Recharge" template,
        // filled with price and diamond count, is built only when no such text exists.
        string tips = CRechargeConfig.GetConfirmTipByID(m_Data.ID);
        if (string.IsNullOrEmpty(tips))
        {
            tips = CTextHelp.GetInstance().GetText("Recharge");
            tips = string.Format(tips, m_Data.RmbCount.ToString(), m_Data.DiamondCount);
            // Same rule as in SetData: only a "DoubleRecharge" value of exactly 0 appends the
            // bonus line to the prompt.
            bool notZero = (IHelp.GetMainRole().GetNetProperty().GetInt("DoubleRecharge", -1) == 0) ? true : false;
            if (notZero == true)
            {
                string strFstRechargeAwardDesc = CTextHelp.GetInstance().GetText("FstRechargeAwardDesc");
                strFstRechargeAwardDesc = string.Format(strFstRechargeAwardDesc, m_Data.DiamondCount);
                tips = tips + "\n" + strFstRechargeAwardDesc;
            }
        }

        CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_ConfirmCancel, tips, OnMsgBoxClkCallBack);
    }
    /// <summary>
    /// Returns the cell to its inactive look whether the box was confirmed or cancelled, before
    /// checking the answer.
    /// </summary>
    void OnMsgBoxClkCallBack(bool bConfirmed, CDataArray userData)
    {
        m_StateActive.gameObject.SetActive(false);
        m_StateDeactive.gameObject.SetActive(true);

        if (!bConfirmed)
        {
            return;
        }

        CRechargeManager.GetInstance().ProcessRecharge(m_Data);
    }
}
