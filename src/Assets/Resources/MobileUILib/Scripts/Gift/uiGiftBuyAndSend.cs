/*
 * Fills the buy-and-send prompt for the active gift. It sets the gift and target names, lays the
 * five sentence labels end to end, and shows the player's balance and the price. Roses use one
 * currency and all other gifts another.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiGiftBuyAndSend : MonoBehaviour {
    public UILabel m_StartStatic;
    public UILabel m_GiftName;
    public UILabel m_MiddleStatic;
    public UILabel m_UserName;
    public UILabel m_EndStatic;

    public UILabel m_MyGold;
    public UILabel m_GiftPrice;
    void OnInit()
    {
        enumGift theGift = CGiftManager.GetInstance().GetActiveGift();
        m_GiftName.text = CGiftManager.GetGiftTextName(theGift);
        m_UserName.text = CGiftManager.GetInstance().GetTargetName();
        // Each label's x is the previous label's x plus its drawn width, so the order matters. For
        // example, a start label at x 10 and 40 pixels wide puts the gift name at 50.
        CMiscHelp.SetObjectPositionX(m_GiftName.gameObject, m_StartStatic.transform.localPosition.x + CFontHelp.GetDrawPixelWidth(m_StartStatic));
        CMiscHelp.SetObjectPositionX(m_MiddleStatic.gameObject, m_GiftName.transform.localPosition.x + CFontHelp.GetDrawPixelWidth(m_GiftName));
        CMiscHelp.SetObjectPositionX(m_UserName.gameObject, m_MiddleStatic.transform.localPosition.x + CFontHelp.GetDrawPixelWidth(m_MiddleStatic));
        CMiscHelp.SetObjectPositionX(m_EndStatic.gameObject, m_UserName.transform.localPosition.x + CFontHelp.GetDrawPixelWidth(m_UserName));
        // Roses read "GCash" with the LoveGoldDesc suffix, and every other gift reads "DCash" with
        // DiamondDesc; a missing property shows 0.
        if(theGift == enumGift.GIFT_ROSE)
        {
            int cash = IHelp.GetMainRole().GetNetProperty().GetInt("GCash", 0);
            m_MyGold.text = CMiscHelp.ToCacheFormat(cash) + CTextHelp.GetInstance().GetText("LoveGoldDesc");
            m_GiftPrice.text = CGiftManager.GetGiftPrice(theGift) + CTextHelp.GetInstance().GetText("LoveGoldDesc");
        }
        else
        {
            int Dash = IHelp.GetMainRole().GetNetProperty().GetInt("DCash", 0);
            m_MyGold.text = CMiscHelp.ToCacheFormat(Dash) + CTextHelp.GetInstance().GetText("DiamondDesc");
            m_GiftPrice.text = CGiftManager.GetGiftPrice(theGift) + CTextHelp.GetInstance().GetText("DiamondDesc");
        }

    }
}
