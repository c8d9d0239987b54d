/*
 * On Awake, sets the waiting label to the localized text under the key wnd_Waitting_Loading.
 */
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;
using UnityEngine;

public class uiWndWaiting : MonoBehaviour
{
    public UILabel m_TextWait;

    void Awake()
    {
        m_TextWait.text = CTextHelp.GetInstance().GetText("wnd_Waitting_Loading");
    }
}
