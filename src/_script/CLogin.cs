/*
 * Handles the login screen: account registration, password login and SDK login, either as a guest
 * or not. Each request first stores its credentials in fields. If the network link is not alive,
 * it starts a connection through StartLink and returns. On the first frame that the net state
 * reaches the link state, Update replays the pending request from those fields, choosing by
 * IsWaitForRegisterAccount and m_bSDK. Results come back through OnRegisterAccResult and
 * OnLoginAccResult and are forwarded to the delegates set by the Register methods. Update also
 * loads the Personal scene once the lobby state is reached, and OnServerCallRegAvatar builds
 * default male and female models before loading createRole.
 */
using System;
using System.Security.AccessControl;
using Microsoft.Win32.SafeHandles;
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Net;
using ZaldaDor.Logic;
    public class CLogin : MonoBehaviour 
    { 
        public delegate void _OnRegisterAccResult(bool bSuccess);
        /// <summary>
        /// Holds one callback; registering again replaces the previous one, and Start clears it to
        /// null.
        /// </summary>
        private _OnRegisterAccResult m_funcRegisterResult; 

        public void RegisterFunc_RegAcc(_OnRegisterAccResult func) { m_funcRegisterResult = func; }
        //-------------------------------------------------------------------
        // register new account
        public void RegisterAccount(string account, string secret)
        {
            // Ignored while a registration request is already waiting for an answer.
            if (CRoot.GetInstance().GetNetControl().GetNetState() == enumNetState.enumNetStateWaittingRegisterAcc)
            {
                return;
            }

            // save account
            m_account = account;  m_secret   = secret;
            // Tells Update's first-link handler to rerun this registration once the connection
            // comes up.
            CServerChoice.GetInstance().IsWaitForRegisterAccount = true;

            if (!CRoot.GetInstance().GetNetControl().IsLinkAlive())
            {
                StartLink();
                return;
            }

            // Records the account as current before sending the register request.
            CRoot.GetInstance().GetAccManager().SetCurAcc(account, secret);
            CRoot.GetInstance().GetNetControl().Register(account, secret);
        }

        public void OnRegisterAccResult(Boolean bSuccess)
        {
            // Does nothing when no callback has been registered.
            if (null != m_funcRegisterResult) m_funcRegisterResult(bSuccess);
        }

        //-------------------------------------------------------------------
        public delegate void _OnRegisterLoginUserAccResult(Boolean bSuccess);
        /// <summary>
        /// Holds one login-result callback; registering again replaces it, and Start clears it to
        /// null.
        /// </summary>
        private _OnRegisterLoginUserAccResult m_funcLoginAcc = null;
        public void RegisterFunc_LoginAcc(_OnRegisterLoginUserAccResult func) { m_funcLoginAcc = func; }
        //-------------------------------------------------------------------
        // verify password, login
        public void LoginAcc(string account, string secret)
        {
            // Ignored while a login request is already waiting for an answer.
            if (CRoot.GetInstance().GetNetControl().GetNetState() == enumNetState.enumNetStateWaittingAcc)
            {
                return;
            }

            // save account
            m_account = account; m_secret = secret;
            // Clearing m_bSDK makes Update's replay after connecting use LoginAcc instead of the
            // SDK path.
            m_bSDK = false;

            if (!CRoot.GetInstance().GetNetControl().IsLinkAlive())
            {
                StartLink();
                return;
            }
            // Sends the stored account and secret to the network control for login.
            CRoot.GetInstance().GetNetControl().SetUserACC(m_account, m_secret);
        }

        /// <summary>
        /// Stores the SDK credentials with the guest flag off; if there is no live link, Update
        /// sends them after connecting.
        /// </summary>
        public void LoginPrironor(string gameId, string openId, string sessionId, string whiteSign)
        {
            m_gameid = gameId;
            m_openid = openId;
            m_sessionId = sessionId;
            m_whiteSign = whiteSign;
            m_bGuest = false;
            m_bSDK = true;

            // Only gameId and openId are written to the log.
            IHelp.GetLogManager().LogFile("CLogin LoginAcc" + gameId + "," + openId);
            if (!CRoot.GetInstance().GetNetControl().IsLinkAlive())
            {
                StartLink();
                return;
            }
            CRoot.GetInstance().GetNetControl().LoginPrironor(m_gameid, m_openid, m_sessionId,m_whiteSign, false);
        }

        /// <summary>
        /// Same as LoginPrironor, except the guest flag is set and true is passed as the last
        /// argument.
        /// </summary>
        public void LoginPrironor_Guest(string gameId, string openId, string sessionId, string whiteSign)
        {
            m_gameid = gameId;
            m_openid = openId;
            m_sessionId = sessionId;
            m_whiteSign = whiteSign;
            m_bGuest = true;
            m_bSDK = true;

            IHelp.GetLogManager().LogFile("CLogin LoginAcc_Guest" + gameId + "," + openId);
            if (!CRoot.GetInstance().GetNetControl().IsLinkAlive())
            {
                StartLink();
                return;
            }
            CRoot.GetInstance().GetNetControl().LoginPrironor(gameId, openId, sessionId, whiteSign, true);
        }

        public void OnLoginAccResult(Boolean bSuccess)
        {
            if (null != m_funcLoginAcc) m_funcLoginAcc(bSuccess);
        }

        //-----------------------------------------------------
        // server call you regist avatar
        public void OnServerCallRegAvatar()
        {

            // m_bWaitChange guards against a second call; it is the same flag that stops Update's
            // lobby scene change, so only one scene switch starts.
            if (m_bWaitChange)
            {
                return;
            }

            m_bWaitChange = true;


            // preload
            CAnimManager.GetAnimClip("misc/boy/B_Standby01"); 
            CAnimManager.GetAnimClip("misc/girl/G_Standby01"); 

            // create male role model
            ISceneRole roleMale = (IHelp.GetSceneManager().CreateGameObj("male", enumSceneObjType.SCENE_OBJ_ROLE) as ISceneRole);
            // The male role uses user id 0 and the female role 1, and both are marked with
            // IsSimulatorRole.
            roleMale.SetUserId(0);
            roleMale.GetUserProperty().Add("IsSimulatorRole", 1);
            roleMale.LoadFromPrefab("Model/boy/boy", true);
            // Each category's default item is fetched with true for the male model and false for
            // the female one.
            roleMale.WearSubModel(CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(true, enumModelCategory.CategoryHair), true, false);
            roleMale.WearSubModel(CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(true, enumModelCategory.CategoryCoat), true, false);
            roleMale.WearSubModel(CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(true, enumModelCategory.CategoryUnderwear), true, false);
            roleMale.WearSubModel(CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(true, enumModelCategory.CategoryShoes), true, false);

            // create female role model
            ISceneRole roleFemale = (IHelp.GetSceneManager().CreateGameObj("female", enumSceneObjType.SCENE_OBJ_ROLE) as ISceneRole);
            roleFemale.SetUserId(1);
            roleFemale.GetUserProperty().Add("IsSimulatorRole", 1);
            roleFemale.LoadFromPrefab("Model/girl/girl", true);
            roleFemale.WearSubModel(CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(false, enumModelCategory.CategoryHair), true, false);
            roleFemale.WearSubModel(CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(false, enumModelCategory.CategoryCoat), true, false);
            roleFemale.WearSubModel(CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(false, enumModelCategory.CategoryUnderwear), true, false);
            roleFemale.WearSubModel(CJuniorRoleModelItem.GetInstance().GetDefaultModelItem(false, enumModelCategory.CategoryShoes), true, false);

            // wait for load male and female, but we will check the state in Update.
            CRoot.GetInstance().SetLoadingSceneName(@"createRole");
            // Goes through the loading level toward the createRole scene.
            Application.LoadLevel(@"loading");
        }

        //-------------------------------------------------------------------
        private void StartLink()
        {
            // Returns early when the link is already valid, so repeated calls do not open a second
            // connection.
            if (CRoot.GetInstance().GetNetControl().IsLinkValid())
            {
                return;
            }

            // Server settings come from the config with built-in defaults; port 2001 and a DNS
            // flag of 0, which means the host name is used as given.
            string serverIP = CNetServerConfig.GetInstance().GetConfigString("logicServerIP", "203.0.113.10");
            int port        = CNetServerConfig.GetInstance().GetConfigInt("logicServerPort", 2001);
            bool bIsDNS     = CNetServerConfig.GetInstance().GetConfigInt("logicServerDNS", 0) != 0 ? true : false;

            String strIP = String.Empty;
            try
            {
                // With DNS on, the first resolved address is used; any exception, including an
                // empty address list, shows the dnsFailed hint and skips the connection.
                strIP = (bIsDNS) ? System.Net.Dns.GetHostEntry(serverIP).AddressList[0].ToString() : serverIP;
            }
            catch
            {
                CMsgManager.GetInstance().PushHintUseTextHelp("dnsFailed", true);
                return;
            }

            CRoot.GetInstance().GetNetControl().Link(strIP, port);
        }

        // 本地记录账号
        private string m_account;
        private string m_secret;


        //SDK，账号
        private string m_gameid;
        private string m_openid;
        private string m_sessionId;
        private string m_whiteSign;
        private bool m_bSDK;
        private bool m_bGuest;//游客账号

        /// <summary>
        /// Set once a scene change or avatar creation has started, so Update and
        /// OnServerCallRegAvatar do not trigger it twice.
        /// </summary>
        private bool m_bWaitChange;         // 等待界面发生切换

        //---------------------------------------
        void Awake() 
        { 
            // IsFirstTimeLinked is set here so Update replays the pending request when the first
            // connection is made.
            m_bWaitChange = false; 
            m_account = String.Empty;
            m_secret = String.Empty;
            CServerChoice.GetInstance().IsFirstTimeLinked = true; 
            CServerChoice.GetInstance().IsWaitForRegisterAccount = false;
            m_bGuest = false;
            m_bSDK = false;
            m_gameid = String.Empty;
            m_openid = String.Empty;
            m_sessionId = String.Empty;
            m_whiteSign = String.Empty;
        }

        /// <summary>
        /// A nonzero disEnableLoginManager setting hides the manager button and moves the start
        /// button to x 240.
        /// </summary>
        void Start()
        {
            // 初始化清理
            CRoot.GetInstance().OnSceneLoadedEnd();

            //------------------------------------
            int disableLoginManagerPage = CNetServerConfig.GetInstance().GetConfigInt("disEnableLoginManager", 0);
            if (0 == disableLoginManagerPage)
            {
                CMiscHelp.SetActive(m_btnLoginStart,true);
                CMiscHelp.SetActive(m_btnLoginManager,true);
            }
            else
            {
                CMiscHelp.SetActive(m_btnLoginManager,false);
                if (null != m_btnLoginStart)
                {
                    m_btnLoginStart.SetActive(true);
                    Vector3 vLocalPos = m_btnLoginStart.transform.localPosition;
                    vLocalPos.x = 240.0f;
                    m_btnLoginStart.transform.localPosition = vLocalPos;
                }
            }

            m_funcRegisterResult = null;
            m_funcLoginAcc = null;
            // The return value is discarded here.
            CRoot.GetInstance().GetAccManager();
            CAppOSHelp.SetMiscSetting();
            // Opens the main page and runs its first-show handling.
            m_logicMainPage.ChangePage(logicLogin_main_page.emPage.em_Page_Main);
            m_logicMainPage.OnFirstMainPage();
        } 

        void Update()
        {
            // 如果网络回调了, 说明已经连接上了
			enumNetState EnumNetState = CRoot.GetInstance().GetNetControl().GetNetState(); 
            // Any net state at or above the link state counts as connected; IsFirstTimeLinked
            // limits this replay to the first such frame.
            if (EnumNetState >= enumNetState.enumNetStateLink && CServerChoice.GetInstance().IsFirstTimeLinked)
            {
                CServerChoice.GetInstance().IsFirstTimeLinked = false;
                if (CServerChoice.GetInstance().IsWaitForRegisterAccount)
                {
                    CServerChoice.GetInstance().IsWaitForRegisterAccount = false;
                    RegisterAccount(m_account, m_secret);
                }
                else 
                {
                    //方式不一样， 请求验证的时候通过SDK的方式
                    if (m_bSDK)
                    {
                        // SDK logins resend the stored fields directly, with the stored guest
                        // flag.
                        CRoot.GetInstance().GetNetControl().LoginPrironor(m_gameid, m_openid, m_sessionId, m_whiteSign, m_bGuest);
                    }
                    else
                    {
                        LoginAcc(m_account, m_secret);
                    }
                }
            }

            //-------------------------
            CRoot.GetInstance().OnTick(Time.deltaTime);

            // 此刻登陆上游戏
            if (!m_bWaitChange && EnumNetState == enumNetState.enumNetStateLogonLobby)
            {
                //处理掉场景节点信息
                m_bWaitChange = true;
				
                // Scene objects are destroyed with false here, unlike the true used when leaving
                // the dance scene, before loading Personal.
                IHelp.GetSceneManager().DestroyAll(false);
                CRoot.GetInstance().SetLoadingSceneName(@"Personal");
                Application.LoadLevel(@"loading");
            }
        }

        /// <summary>
        /// Set in the Unity inspector; Start uses it to show the main page, so it must be assigned.
        /// </summary>
        public logicLogin_main_page m_logicMainPage;

        public GameObject m_btnLoginStart;
        public GameObject m_btnLoginManager;
    } 
