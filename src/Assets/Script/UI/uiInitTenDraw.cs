/*
 * Sets the ten-draw label to its localized text on Awake.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;

public class uiInitTenDraw : MonoBehaviour
{
    public UILabel m_TenDraw;

    void Awake()
    {
        m_TenDraw.text = CTextHelp.GetInstance().GetText("TenDraw");
    }
}
