/*
 * Switches the login screen between its sub-pages by toggling the GameObjects assigned in the
 * inspector. Each parameterless OnReturn* handler maps to one emPage value and calls ChangePage.
 * ChangePage activates the wanted page, keeps the main page active behind the others, and sends
 * the page messages named in each case. The effect layer follows the same call: it is shown for
 * every page except em_Page_Node.
 */
using UnityEngine;
using ZaldaDor.Net;
using ZaldaDor;

public class logicLogin_main_page : MonoBehaviour {

    // 1.选择界面(默认界面)
    public GameObject m_pageMain;

	// 2.账号登录界面	
	public GameObject m_pageAccount;

    // 3.注册界面
    public GameObject m_pageRegister;

    // 4.激活码界面
    public GameObject m_pageActivation;

    // 5.服务器选择界面
    public GameObject m_pageServerChoice;

    //特效层
    public GameObject m_effectRoot;  

	//===============================================================
	public enum emPage
	{
        /// <summary>
        /// em_Page_Node (-1) means no login page. The rest count up from 0, so Register is 1,
        /// Account 2, ActivationCode 3 and ServerChoice 4.
        /// </summary>
        em_Page_Node        = -1,
        em_Page_Main        = 0,
		em_Page_Register	,
		em_Page_Account     ,
        em_Page_ActivationCode ,
        em_Page_ServerChoice,
    };

    public void OnFirstMainPage()
    {
        // Initializes location data through IHelp's location manager; this method changes no page.
        IHelp.GetLocationManager().InitLocation();
    }

    void OnReturnServerChoice()
    {
        ChangePage(logicLogin_main_page.emPage.em_Page_ServerChoice);
    }

	void OnReturnLogin() {
		ChangePage (logicLogin_main_page.emPage.em_Page_Account);
	}

    void OnReturnRegister()
    {
        ChangePage(logicLogin_main_page.emPage.em_Page_Register);
    }

    void OnReturnMainPage()
    {
        ChangePage(logicLogin_main_page.emPage.em_Page_Main);
    }

    void OnReturnActivationInputWnd()
    {
        ChangePage(logicLogin_main_page.emPage.em_Page_ActivationCode);
    }

    //===============================================================
    public void ChangePage(emPage page)
    {
        switch (page)
        {
            // The main page shows alone and receives OnActiveMsg. DontRequireReceiver lets a page
            // lack the handler without Unity reporting an error.
            case emPage.em_Page_Main:
                ActivePage(m_pageAccount, false);
                ActivePage(m_pageRegister, false);
                ActivePage(m_pageMain, true);
                ActivePage(m_pageActivation, false);
                ActivePage(m_pageServerChoice, false);
                m_pageMain.SendMessage("OnActiveMsg", SendMessageOptions.DontRequireReceiver);
                break;

            case emPage.em_Page_Register:
                ActivePage(m_pageAccount, false);
                // The main page stays active under the register page but is sent OnDisactiveMsg,
                // and the opened page gets OnOpen; the account and activation cases follow the
                // same pattern.
                ActivePage(m_pageMain, true);
                ActivePage(m_pageRegister, true);
                ActivePage(m_pageActivation, false);
                ActivePage(m_pageServerChoice, false);
                m_pageMain.SendMessage("OnDisactiveMsg", SendMessageOptions.DontRequireReceiver);
                m_pageRegister.SendMessage("OnOpen", SendMessageOptions.DontRequireReceiver);
                break;

            case emPage.em_Page_Account:
                ActivePage(m_pageRegister, false);
                ActivePage(m_pageMain, true);
                ActivePage(m_pageAccount, true);
                ActivePage(m_pageActivation, false);
                ActivePage(m_pageServerChoice, false);
                m_pageMain.SendMessage("OnDisactiveMsg", SendMessageOptions.DontRequireReceiver);
                m_pageAccount.SendMessage("OnOpen", SendMessageOptions.DontRequireReceiver);
                break;

            case emPage.em_Page_ActivationCode:
                ActivePage(m_pageRegister, false);
                ActivePage(m_pageMain, true);
                ActivePage(m_pageAccount, false);
                ActivePage(m_pageActivation, true);
                ActivePage(m_pageServerChoice, false);                
                m_pageMain.SendMessage("OnDisactiveMsg", SendMessageOptions.DontRequireReceiver);
                m_pageActivation.SendMessage("OnOpen", SendMessageOptions.DontRequireReceiver);	
                break;

            // No page is touched here. After the switch, m_effectRoot is hidden, which is how the
            // login button clears the effect layer after a successful login.
            case emPage.em_Page_Node:
                break;

            // Unlike the other overlay pages, server choice sends no OnDisactiveMsg to the main
            // page and no OnOpen to its own page.
            case emPage.em_Page_ServerChoice:
                ActivePage(m_pageRegister, false);
                ActivePage(m_pageMain, true);
                ActivePage(m_pageAccount, false);
                ActivePage(m_pageActivation, false);
                ActivePage(m_pageServerChoice, true);
                break;

            // Reached only by a value outside the declared ones, e.g. (emPage)5. Every page is
            // hidden, yet the effect root is still shown because the value is not em_Page_Node.
            default:
                ActivePage(m_pageMain, false);
                ActivePage(m_pageAccount, false);
                ActivePage(m_pageRegister, false);
                ActivePage(m_pageActivation, false);
                ActivePage(m_pageServerChoice, false);
                break;
        }

        //特效层
        ActivePage(m_effectRoot, page != emPage.em_Page_Node);
    }

    //激活静态页面
    private void ActivePage(GameObject obj, bool bActive)
    {
        // Unassigned inspector fields are skipped, so a scene lacking one page still switches the
        // rest.
        if (null != obj)
        {
            obj.SetActive(bActive);
        }
    }
}
