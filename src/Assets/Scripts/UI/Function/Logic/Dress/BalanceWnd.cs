using ZaldaDor;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using UnityEngine;

public class BalanceWnd : MonoBehaviour
{
    public Transform m_DressWnd;
    public Transform m_ToolWnd;

    public UILabel m_DressPrice;
    public UILabel m_ToolUnitPrice;
    public UILabel m_ToolAmount;
    public UILabel m_ToolTotal;

    public UISprite m_DressIcon;
    public UISprite m_ToolIcon1;
    public UISprite m_ToolIcon2;
    private int m_price;
    private int m_Diamond;
    private int m_count;
    private int m_configId;

    public delegate void OnClickMsgCallBack(bool bConfirmed, CDataArray userData);

    private OnClickMsgCallBack m_CallBack;
    CDataArray m_data;
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OpenWnd(CDataArray userData, OnClickMsgCallBack callBack)
    {
        CMiscHelp.SetAvatarVisible(false);
        gameObject.SetActive(true);
        m_data = userData;
        m_configId = m_data.GetInt((int)EDataRow.ITEM_LIST_ID);
        m_count = m_data.GetInt((int)EDataRow.ITEM_LIST_COUNT);
        m_price = m_data.GetInt((int)EDataRow.ITEM_LIST_PRICE);
        m_Diamond = m_data.GetInt((int)EDataRow.ITEM_LIST_DIAMOND);
        m_CallBack = callBack;

        int showPrice = 0;
        if (m_Diamond != 0)
        {
            showPrice = m_Diamond;
            m_DressIcon.spriteName = "icon_diamond";
            m_ToolIcon1.spriteName = "icon_diamond";
            m_ToolIcon2.spriteName = "icon_diamond";
        }
        else 
        {
            showPrice = m_price;
            m_DressIcon.spriteName = "Gold";
            m_ToolIcon1.spriteName = "Gold";
            m_ToolIcon2.spriteName = "Gold";
        }
        
        if (CShopManager.IsClothing(m_configId))//服装
        {
            m_DressWnd.gameObject.SetActive(true);
            m_ToolWnd.gameObject.SetActive(false);
            m_DressPrice.text = showPrice.ToString();
        }
        else//道具
        {
            m_DressWnd.gameObject.SetActive(false);
            m_ToolWnd.gameObject.SetActive(true);

            m_ToolUnitPrice.text = showPrice.ToString();
            m_ToolAmount.text = m_count.ToString();
            m_ToolTotal.text = (showPrice * m_count).ToString();
        }
    }

    private void OnClkOK()
    {
        if (m_CallBack != null)
        {
            m_CallBack.Invoke(true, m_data);
        }

        gameObject.SetActive(false);
        CMiscHelp.SetAvatarVisible(true);
    }

    private void OnClkCancel()
    {
        if (m_CallBack != null)
        {
            m_CallBack.Invoke(false, m_data);
        }

        gameObject.SetActive(false);
        CMiscHelp.SetAvatarVisible(true);
    }
}
