/*
 * Handles the account-login button. It reads the account and secret from sibling input labels,
 * hands them to the CLogin component on "UI Root (2D)", and waits for its callback. OnClick
 * registers OnResult with CLogin before calling LoginAcc, and keeps the entered pair in fields so
 * OnResult can save it later. Both methods return at once when the CPriroNorApi component reports
 * IsEnable(), which leaves login to that path.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Net;
using ZaldaDor.Net.Protocol;
using ZaldaDor.Framework.Thread;

public class btnLogin_account_login : MonoBehaviour
{
    /// <summary>
    /// Copy of the last submitted account and secret. OnClick sets them and only OnResult reads
    /// them, when the save-password checkbox is ticked.
    /// </summary>
    string m_userName;
    string m_secret;

    void Start()
    {
        
    }

    void OnClick()
    {//登录-正式登录
        CPriroNorApi prironorScript = GameObject.Find("prironorApi").GetComponent<CPriroNorApi>();//乐逗 
        if (prironorScript != null && prironorScript.IsEnable())
            return;

        Transform labelTransAccount = gameObject.transform.parent.Find("input_account/Label");
        UILabel labelAccount = null != labelTransAccount ? labelTransAccount.gameObject.GetComponent<UILabel>() : null;
        string strAccount = null != labelAccount ? labelAccount.text : string.Empty;
        // An empty account ends the click with no request sent; a missing label gives string.Empty
        // and is caught the same way. The secret gets the same check below.
        if (strAccount == null || strAccount.Length == 0)
            return;

        Transform labelTransSecret = gameObject.transform.parent.Find("input_secret/Label");
        UILabel labelSecret = null != labelTransSecret ? labelTransSecret.gameObject.GetComponent<UILabel>() : null;
        string strSecret = null != labelSecret ? labelSecret.text : string.Empty;
        if (strSecret == null || strSecret.Length == 0)
            return;

        //Login
        CLogin logic = GameObject.Find("UI Root (2D)").GetComponent<CLogin>();
        // The callback is registered before LoginAcc is sent, so OnResult is already in place for
        // the reply.
        logic.RegisterFunc_LoginAcc(OnResult);//注册回调函数,当登录成功时跳转到该页面
        //临时保存
        m_userName = strAccount;
        m_secret = strSecret;

        logic.LoginAcc(strAccount, strSecret);//发消息给服务器 
    }

    public void OnResult(bool bSuccess)
    {
        CPriroNorApi prironorScript = GameObject.Find("prironorApi").GetComponent<CPriroNorApi>();//乐逗 
        if (prironorScript != null && prironorScript.IsEnable())
            return;

        if (bSuccess)
        {
            //Remove call back
            CLogin logic = GameObject.Find("UI Root (2D)").GetComponent<CLogin>();
            // Registering null detaches OnResult, so later login results no longer reach this
            // button.
            logic.RegisterFunc_LoginAcc(null);

            // Save pass
            Transform trans = gameObject.transform.parent.Find("Checkbox");
            UICheckbox box = null != trans ? trans.gameObject.GetComponent<UICheckbox>() : null;
            if (null != box && box.isChecked)
            {
                ZaldaDor.CRoot.GetInstance().GetAccManager().SetCurAcc(m_userName, m_secret);
                ZaldaDor.CRoot.GetInstance().GetAccManager().Save();
            }

            // Change page
            GameObject logicPanelObj = GameObject.Find("UI Root (2D)/Camera/Panel");
            logicLogin_main_page logicPanel = null != logicPanelObj ? logicPanelObj.GetComponent<logicLogin_main_page>() : null;
            if (null != logicPanel)
            {
                // ChangePage leaves every page as it is for em_Page_Node and only hides the effect
                // root.
                logicPanel.ChangePage(logicLogin_main_page.emPage.em_Page_Node);
            }
        }
        else
        {
            // On failure both input labels are blanked so the user types account and secret again;
            // the login callback stays registered, since only success removes it.
            Transform trans = gameObject.transform.parent.Find("input_account/Label");
            UILabel userNameLabel = null != trans ? trans.gameObject.GetComponent<UILabel>() : null;
            userNameLabel.text = string.Empty;
            trans = gameObject.transform.parent.Find("input_secret/Label");
            UILabel secretLabel = null != trans ? trans.gameObject.GetComponent<UILabel>() : null;
            secretLabel.text = string.Empty;
        }
    }
}
