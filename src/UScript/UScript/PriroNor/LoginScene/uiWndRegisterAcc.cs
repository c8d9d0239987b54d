/*
 * Reads the two labels when the register button is clicked and sends them through the CLogin on
 * the "UI Root (2D)" object. It then handles the result callback: success returns to the main
 * login page, and failure empties both fields.
 */
using ZaldaDor;
using UnityEngine;

// 注册页 (logicLogin_main_page.m_pageRegister): 新账号与密码交给 CLogin.RegisterAccount;
// 注册成功后网络逻辑保存账号 (CAccManager) 并用它登录
public class uiWndRegisterAcc : MonoBehaviour
{
    public UILabel m_Account = null;
    public UILabel m_Secret = null;

    void OnOpen()
    {
        m_Account.text = string.Empty;
        m_Secret.text = string.Empty;
    }

    void OnClickRegisterAcc()
    {
        string userName = m_Account.text;
        string userSecret = m_Secret.text;
        // Nothing is sent while either field is empty.
        if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(userSecret))
        {
            return;
        }

        CLogin login = GameObject.Find("UI Root (2D)").GetComponent<CLogin>();
        // The callback is registered before the request so that the result reaches OnResult.
        login.RegisterFunc_RegAcc(OnResult);
        login.RegisterAccount(userName, userSecret);
    }

    public void OnResult(bool bSuccess)
    {
        if (bSuccess)
        {
            CLogin login = GameObject.Find("UI Root (2D)").GetComponent<CLogin>();
            // Only success unregisters the callback; after a failure it stays registered for the
            // next attempt.
            login.RegisterFunc_RegAcc(null);

            GameObject panel = GameObject.Find("UI Root (2D)/Camera/Panel");
            logicLogin_main_page uiphoto = (null != panel) ? panel.GetComponent<logicLogin_main_page>() : null;
            if (null != uiphoto)
            {
                uiphoto.ChangePage(logicLogin_main_page.emPage.em_Page_Main);
            }
            return;
        }

        m_Account.text = string.Empty;
        m_Secret.text = string.Empty;
    }
}
