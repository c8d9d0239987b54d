/*
 * Runs the account login window. Awake sets the localized default text of the account input.
 * OnOpen starts a 0.3 s slide from x -480 to 0 and fills the fields from the stored account.
 * OnClickLonginAcc sends the typed name and secret through CLogin with OnResult as callback. On
 * success the pair is stored and saved and the main page shown; on failure both fields are
 * cleared.
 */
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using UnityEngine;

public class uiWndLoginAcc : MonoBehaviour
{
    public UILabel m_Account = null;
    public UILabel m_Secret = null;

    private UIInput uiInput;

    /// <summary>
    /// -1 means idle; from 0 it counts the elapsed slide time.
    /// </summary>
    float m_TimeLabor = 0;
    /// <summary>
    /// Kept from the click until OnResult, so only a pair that logged in successfully is saved.
    /// </summary>
    string m_userName = "";
    string m_secret = "";

    void Awake()
    {
        m_TimeLabor = -1.0f;
        m_userName = "";
        m_secret = "";

        if ((null != m_Account))
        {
            CMiscHelp.EnableDefaultValue(m_Account);

            Transform parent = m_Account.transform.parent;
            if (null == parent)
            {
                return;
            }

            uiInput = parent.GetComponent<UIInput>();
            if (null != uiInput)
            {
                if (uiInput.defaultText != m_Account.text)
                {
                    m_Account.text = CTextHelp.GetInstance().GetText("Register_Input_EmailAddress_defaultText");
                }

                // Localized placeholder for the account input.
                uiInput.defaultText = CTextHelp.GetInstance().GetText("Register_Input_EmailAddress_defaultText");
            }
        }
    }

    void OnOpen()
    {
        m_TimeLabor = 0f;
        // Calling Update at once moves the window to x -480 in this frame instead of showing it at
        // its old position.
        Update();

        string userName = string.Empty;
        string userSecret = string.Empty;
        CRoot.GetInstance().GetAccManager().GetCurAcc(ref userName, ref userSecret);

        if (!string.IsNullOrEmpty(userName))
        {
            m_Account.text = userName;
        }
        if (!string.IsNullOrEmpty(userSecret))
        {
            m_Secret.text = userSecret;
        }
    }

    void Update()
    {
        // The -0.5 threshold separates idle (-1) from running (0 or more).
        if (-0.5f > m_TimeLabor)
        {
            return;
        }

        m_TimeLabor += Time.deltaTime;
        // After 0.15 s the value is 0.5, so x = Lerp(-480, 0, 0.5) = -240.
        float value = m_TimeLabor / 0.3f;
        if (1.0f < value)
        {
            value = 1.0f;
            m_TimeLabor = -1.0f;
        }

        float val = -480;
        Vector3 frpos = transform.localPosition;
        frpos.x = Mathf.Lerp(val, 0f, value);
        transform.localPosition = frpos;
    }

    void OnClickLonginAcc()
    {
        // Clicks are ignored while the slide runs; at exactly 0, right after OnOpen, they pass.
        if (0f < m_TimeLabor)
        {
            return;
        }

        string userName = m_Account.text;
        if (null == userName || 1 > userName.Length)
        {
            return;
        }

        string userSecret = m_Secret.text;
        if (null == userSecret || 1 > userSecret.Length)
        {
            return;
        }

        CLogin login = GameObject.Find("UI Root (2D)").GetComponent<CLogin>();
        login.RegisterFunc_LoginAcc(OnResult);
        m_userName = userName;
        m_secret = userSecret;
        login.LoginAcc(userName, userSecret);
    }

    public void OnResult(bool bSuccess)
    {
        if (bSuccess)
        {
            CLogin login = GameObject.Find("UI Root (2D)").GetComponent<CLogin>();
            login.RegisterFunc_LoginAcc(null);


            CRoot.GetInstance().GetAccManager().SetCurAcc(m_userName, m_secret);
            CRoot.GetInstance().GetAccManager().Save();

            GameObject panel = GameObject.Find("UI Root (2D)/Camera/Panel");
            logicLogin_main_page uiphoto = (null != panel) ? panel.GetComponent<logicLogin_main_page>() : null;
            if (null != uiphoto)
            {
                uiphoto.ChangePage(logicLogin_main_page.emPage.em_Page_Main);
            }

            return;
        }

        // On failure both fields are cleared and the callback stays registered.
        m_Account.text = string.Empty;
        m_Secret.text = string.Empty;
    }
}
