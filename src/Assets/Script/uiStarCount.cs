/*
 * Shows a star value of up to two digits using sprites named "up_" followed by the digit.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiStarCount : MonoBehaviour
{
    public UISprite m_Digital10;
    public UISprite m_Digital1;
    public UISprite m_Star;

    public void SetData(int fashionStarVal)
    {
        CMiscHelp.SetActive(m_Digital10.gameObject, false);
        CMiscHelp.SetActive(m_Digital1.gameObject, false);

        // Zero or negative shows "up_0", and 1 to 9 show one sprite in the tens slot. For 10 to
        // 99, 47 gives "up_4" and "up_7". Above 99, no branch runs, so both digits stay hidden.
        if (fashionStarVal <= 0)
        {
            CMiscHelp.SetActive(m_Digital10.gameObject, true);
            m_Digital10.spriteName = _GetDestResName(0);
        }
        else if (fashionStarVal > 0 && fashionStarVal <= 9)
        {
            CMiscHelp.SetActive(m_Digital10.gameObject, true);
            m_Digital10.spriteName = _GetDestResName(fashionStarVal);
        }
        else if (fashionStarVal > 9 && fashionStarVal <= 99)
        {
            CMiscHelp.SetActive(m_Digital10.gameObject, true);
            CMiscHelp.SetActive(m_Digital1.gameObject, true);
            m_Digital10.spriteName = _GetDestResName(fashionStarVal / 10);
            m_Digital1.spriteName = _GetDestResName(fashionStarVal % 10);
        }
    }

    string _GetDestResName(int digital)
    {
        return "up_" + digital;
    }
}
