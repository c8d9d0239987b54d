/*
 * On Awake, sets the six shop labels (dress title and unit price, tool title, unit price and
 * amount, and total price) to their localized texts under fixed keys.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;

public class uiInitShoppingBance : MonoBehaviour
{
    public UILabel m_dressTitle;
    public UILabel m_dressOnePrice;
    public UILabel m_ToolTitle;
    public UILabel m_ToolOnePrice;
    public UILabel m_ToolNum;
    public UILabel m_tatolPirce;

    void Awake()
    {
        m_dressTitle.text = CTextHelp.GetInstance().GetText("WndShop_dressTitle");
        m_dressOnePrice.text = CTextHelp.GetInstance().GetText("WndShop_dressOnePrice");
        m_ToolTitle.text = CTextHelp.GetInstance().GetText("WndShop_ToolTitle");
        m_ToolOnePrice.text = CTextHelp.GetInstance().GetText("WndShop_ToolOnePrice");
        m_ToolNum.text = CTextHelp.GetInstance().GetText("WndShop_ToolNum");
        m_tatolPirce.text = CTextHelp.GetInstance().GetText("WndShop_tatolPirce");
    }

}
