/*
 * Runs the login main panel, from the slide-in of its side groups to handing a finished login over
 * to the node page. Awake hides the waiting spinner, switches the effect objects by graphics
 * quality, and shows the bottom group only when CServerChoice reports more than one server. Update
 * reacts to a changed server selection by closing the network connection, refreshing the server
 * label and passing the server ID to CPriroNorApi. It also spins the waiting indicator until a
 * timeout pushes a retry box, and slides the groups in. Login goes either through CPriroNorApi or
 * through CLogin with the stored account, and OnResult ends the waiting state. The static path
 * lets the static message box callback find this panel again and retry.
 */
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using UnityEngine;

/*************************************
 *  Login Main Panel  
 *************************************/
public class uiLoginMain : MonoBehaviour
{
    /// <summary>
    /// Path of this panel under the UI camera, recorded in Start. OnLoginAfterOutOfTime needs it
    /// because, being static, it has no instance to call.
    /// </summary>
    static string s_transformPath = null;

    public UISprite[] m_SpriteList = null;
    public Transform m_GroupLeft = null;
    public Transform m_GroupRight = null;
    public Transform m_GroupBottom = null;
    public GameObject[] m_FxGroup = null;
    public UITexture m_WaitingAnim = null;
    public UILabel m_LastLoginedServerName = null;

    /// <summary>
    /// True while the slide-in runs; set in Start and cleared once progress reaches 1.
    /// </summary>
    bool m_bNeedPlayAnim = false;
    float m_TimeLabor = 0;
    /// <summary>
    /// Level time when waiting began, or -1 when not waiting.
    /// </summary>
    float m_waitedTime = 0.0f;
    /// <summary>
    /// While true, Update spins m_WaitingAnim and checks for the timeout.
    /// </summary>
    bool m_isWaiting = false;

    /// <summary>
    /// Callback of the "Server_No_Response" box pushed by Update. On confirm it finds the panel by
    /// its stored path and resends OnClickGoLoginInGame to retry. Cancel, an unset path or a
    /// missing panel do nothing.
    /// </summary>
    public static void OnLoginAfterOutOfTime(bool bConfirmed, CDataArray userData)
    {
        if (!bConfirmed) return;
        if (s_transformPath == null) return;

        Transform transitem = CMiscHelp.FindTransFromUICamera(s_transformPath);
        if (null == transitem) return;

        transitem.SendMessage("OnClickGoLoginInGame", SendMessageOptions.DontRequireReceiver);
    }

    void Awake()
    {
        m_bNeedPlayAnim = false;
        // Spinner starts hidden until a login sets the waiting state.
        _SetWaitingState(false);

       bool bUseHighGraphics = CAppOSHelp.IsHighQuality();
        for (int i = 0; i < m_FxGroup.Length; i++)
        {
            m_FxGroup[i].SetActive(bUseHighGraphics);
        }

        CMiscHelp.SetActive(m_GroupBottom, CServerChoice.GetInstance().GetServerCount() > 1);
    }

    void Start()
    {
        m_bNeedPlayAnim = true;
        m_TimeLabor = Time.timeSinceLevelLoad;

        s_transformPath = CMiscHelp.FindTransNameFromUICamera(transform);
    }

    void Update()
    {
        // The flag is cleared first, so this block runs once per selection change.
        if (CServerChoice.GetInstance().IsSelectionChanged)
        {
            CServerChoice.GetInstance().IsSelectionChanged = false;

            CServerChoice.GetInstance().IsFirstTimeLinked = true;
            CRoot.GetInstance().GetNetControl().Close();

            m_LastLoginedServerName.text = CServerChoice.GetInstance().selectedServerName;

            CPriroNorApi prironorApi = GameObject.Find("prironorApi").GetComponent<CPriroNorApi>();
            if (prironorApi != null && prironorApi.IsEnable())
            {
                string serverID = CServerChoice.GetInstance().selectedServerID;
                // An empty selected ID falls back to the "logicServerID" config string, default
                // "1".
                serverID = string.IsNullOrEmpty(serverID) ? (ZaldaDor.Net.CNetServerConfig.GetInstance().GetConfigString("logicServerID", "1")) : serverID;
                prironorApi.SetServerID(serverID);
            }
        }

        if (m_isWaiting)
        {
            // Waiting ends before the box is pushed, so only one box appears per timeout.
            if (Time.timeSinceLevelLoad - m_waitedTime > Common.NET_MESSAGE_OVER_TIME)
            {
                _SetWaitingState(false);

                // request time out, prepare to show the 'Server No Response' msg and retry login.
                CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel, CTextHelp.GetInstance().GetText("Server_No_Response"), new OnMsgBoxClkCallBack(uiLoginMain.OnLoginAfterOutOfTime), null);
            }
            else
            {
                float timeSinceLevelLoad = Time.timeSinceLevelLoad;
                // One turn per second, counting down. At 2.25 s the fraction is 0.25, so rotZ is
                // 360 - 90 = 270.
                float rotZ = 360f - 360f * (timeSinceLevelLoad - Mathf.Floor(timeSinceLevelLoad));
                m_WaitingAnim.transform.localEulerAngles = new Vector3(0.0f, 0.0f, rotZ);
            }
        }

        // Placed after the waiting block so the spinner and timeout keep working after the
        // slide-in ends.
        if (!m_bNeedPlayAnim)
        {
            return;
        }

        float time = Time.timeSinceLevelLoad - m_TimeLabor;
        // Slide lasts 0.3 s; at 0.15 s the value is 0.5.
        float value = time / 0.3f;
        if (1.0f < value)
        {
            m_bNeedPlayAnim = false;
            value = 1.0f;
        }

        float initPosOffset = -480;
        float finalPosOffset = -30.0f;
        Vector3 groupLeftPos = m_GroupLeft.localPosition;
        // The groups mirror each other. At value 0.5 the left x is Lerp(-480, -30, 0.5) = -255,
        // and the right x is Lerp(480, 30, 0.5) = 255.
        groupLeftPos.x = Mathf.Lerp(initPosOffset, finalPosOffset, value);
        m_GroupLeft.localPosition = groupLeftPos;

        Vector3 groupRightPos = m_GroupRight.localPosition;
        groupRightPos.x = Mathf.Lerp(-initPosOffset, -finalPosOffset, value);
        m_GroupRight.localPosition = groupRightPos;
    }

    /**********************************************
     * disactive gui
     **********************************************/
    void OnDisactiveMsg()
    {
        // Dims every listed sprite to 0.3 alpha; OnActiveMsg restores them to 1.
        for (int i = 0; i < m_SpriteList.Length; i++)
        {
            m_SpriteList[i].alpha = 0.3f;
        }
    }
    void OnActiveMsg()
    {
        for (int i = 0; i < m_SpriteList.Length; i++)
        {
            m_SpriteList[i].alpha = 1f;
        }
    }

    /// <summary>
    /// With the API enabled it calls OnClkLogoutOK and returns; otherwise it switches to the
    /// account page if the panel is found. OnClickGoLoginInGame also calls it when no stored
    /// account exists.
    /// </summary>
    void OnClkOpenAccPage()
    {
        CPriroNorApi prironorApi = GameObject.Find("prironorApi").GetComponent<CPriroNorApi>();
        if (prironorApi != null && prironorApi.IsEnable())
        {
            prironorApi.OnClkLogoutOK(true, null);
            return;
        }

        GameObject panel = GameObject.Find("UI Root (2D)/Camera/Panel");
        logicLogin_main_page uiphoto = (null != panel) ? panel.GetComponent<logicLogin_main_page>() : null;
        if (null != uiphoto)
        {
            uiphoto.ChangePage(logicLogin_main_page.emPage.em_Page_Account);

        }
    }

    // last login
    void OnEnable()
    {
        // Refreshes the label each time the panel is enabled, not only on a selection change.
        m_LastLoginedServerName.text = CServerChoice.GetInstance().selectedServerName;
    }

    // Show reformed server list
    void OnClickServerList()
    {
        GameObject panel = GameObject.Find("UI Root (2D)/Camera/Panel");
        logicLogin_main_page uiphoto = (null != panel) ? panel.GetComponent<logicLogin_main_page>() : null;
        if (null != uiphoto)
        {
            uiphoto.ChangePage(logicLogin_main_page.emPage.em_Page_ServerChoice);
        }
    }

    /// <summary>
    /// With the API enabled it only shows the API login. Otherwise it uses the stored account,
    /// sending an empty name or secret to the account page. Unlike OnLoginFinished it does not
    /// start the waiting state, so no timeout applies here.
    /// </summary>
    void OnClickGoLoginInGame()
    {
        CPriroNorApi prironorApi = GameObject.Find("prironorApi").GetComponent<CPriroNorApi>();
        if (prironorApi != null && prironorApi.IsEnable())
        {
            prironorApi.ShowLogin(string.Empty);
            return;
        }

        string userName = "";
        string userSecret = "";
        CRoot.GetInstance().GetAccManager().GetCurAcc(ref userName, ref userSecret);

        if (0 == userName.Length || 0 == userSecret.Length)
        {
            OnClkOpenAccPage();
            return;
        }

        CLogin login = GameObject.Find("UI Root (2D)").GetComponent<CLogin>();
        login.RegisterFunc_LoginAcc(OnResult);
        login.LoginAcc(userName, userSecret);
    }

    /// <summary>
    /// this is call back for SDK
    /// </summary>
    void OnLoginFinished(string msg)
    {
        //msg == usrID, token, appID
        string[] userLoginInfo = msg.Split(',');
        // Expects three comma-separated fields. Another count is logged; fewer than three returns,
        // and more uses only the first three, so "a,b,c,d" uses a, b, c.
        if (userLoginInfo.Length != 3)
        {
            IHelp.GetLogManager().LogFile("Valid login data");
            if (userLoginInfo.Length < 3) return;
        }

        CLogin login = GameObject.Find("UI Root (2D)").GetComponent<CLogin>();
        login.RegisterFunc_LoginAcc(OnResult);
        login.LoginPrironor(userLoginInfo[0], userLoginInfo[1], userLoginInfo[2], CRoot.GetInstance().GetAccManager().GetWhiteSign());
        // setup waitinghint
        _SetWaitingState(true);
        Debug.Log("OnLoginFinished wait server result");
    }

    /// <summary>
    /// Same flow as OnLoginFinished, but it calls LoginPrironor_Guest.
    /// </summary>
    void OnLoginFinished_Guest(string msg)
    {
        //msg == usrID, token, appID
        string[] userLoginInfo = msg.Split(',');
        if (userLoginInfo.Length != 3)
        {
            IHelp.GetLogManager().LogFile("Valid login data");
            if (userLoginInfo.Length < 3) return;
        }

        CLogin login = GameObject.Find("UI Root (2D)").GetComponent<CLogin>();
        login.RegisterFunc_LoginAcc(OnResult);
        login.LoginPrironor_Guest(userLoginInfo[0], userLoginInfo[1], userLoginInfo[2], CRoot.GetInstance().GetAccManager().GetWhiteSign());
        // setup waitinghint
        _SetWaitingState(true);
        Debug.Log("OnLoginFinished wait server result");
    }

    /// <summary>
    /// Always ends waiting. On success it unregisters itself and switches to the node page. On
    /// failure the callback stays registered and the page is unchanged.
    /// </summary>
    public void OnResult(bool bSuccess)
    {
        Debug.Log("RegisterFunc_LoginAcc result : " + bSuccess);
        _SetWaitingState(false);

        if (bSuccess)
        {
            CLogin login = GameObject.Find("UI Root (2D)").GetComponent<CLogin>();
            login.RegisterFunc_LoginAcc(null);

            GameObject panel = GameObject.Find("UI Root (2D)/Camera/Panel");
            logicLogin_main_page uiphoto = (null != panel) ? panel.GetComponent<logicLogin_main_page>() : null;
            if (null != uiphoto)
            {
                uiphoto.ChangePage(logicLogin_main_page.emPage.em_Page_Node);
            }

            return;
        }
    }

    /// <summary>
    /// True records the start time and shows the spinner; false hides it and resets the time to -1.
    /// </summary>
    void _SetWaitingState(bool startWating)
    {
        if (startWating == true)
        {
            m_isWaiting = true;
            m_waitedTime = Time.timeSinceLevelLoad;
            m_WaitingAnim.gameObject.SetActive(true);
        }
        else
        {
            // cancel waiting state
            m_WaitingAnim.gameObject.SetActive(false);
            m_waitedTime = -1.0f;
            m_isWaiting = false;
        }
    }
}
