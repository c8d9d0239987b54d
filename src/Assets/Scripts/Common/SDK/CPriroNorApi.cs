using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Net;

public class CPriroNorApi : MonoBehaviour
{
	const string USER_INFO_ID = "USER_INFO_ID";
	const string USER_INFO_NAME = "USER_INFO_NAME";
	const string USER_INFO_LEVEL = "USER_INFO_LEVEL";
	const string USER_INFO_VIP_LEVEL = "USER_INFO_VIP_LEVEL";
	const string USER_INFO_BALANCE = "USER_INFO_BALANCE";
	const string USER_INFO_GUILD_NAME = "USER_INFO_GUILD_NAME";
	const string USER_INFO_SERVER_ID = "USER_INFO_SERVER_ID";
	const string USER_INFO_SERVER_NAME = "USER_INFO_SERVER_NAME";

	const string UNITY_INVOKE_METHOD = "wnd_main";

	private AndroidJavaClass jClsPrironor;

    private static CPriroNorApi s_instance = null;
	bool m_bEnable = false;

    public static CPriroNorApi GetInstance()
    {
        return s_instance;
    }

    void Awake()
    {
		jClsPrironor = new AndroidJavaClass("com.plugin.belterio.BelterioSDK");
        s_instance = this;

		m_bEnable = false;
    }

	
	// Use this for initialization
	void Start()
    {
	
	}
	
	// Update is called once per frame
	void Update()
    {
	
	}

    public void OnClkLogoutOK( bool confirm,  CDataArray data )
    {
        if (confirm)
        {
			SwitchAccount(string.Empty);
        }
    }

    public void OnLogoutGame( string value )
    {
        if (value == "1")
        {
            CMsgBoxControl.GetInstance().Push( enumMsgBoxType.enumMsgBox_Confirm , CTextHelp.GetInstance().GetText( "please_relogin_game1" ) , OnReLogin );
        }
        else
        {
            OnReLogin( true , null );
        }
    }
	
	private static void OnReLogin( bool confirm , CDataArray data )
    {
		if (!UserGuideManager.Instance.CheckOver ())
		{
			UserGuideManager.Instance.HideBG();
		}
		CRoot.GetInstance().GetNetService().Close();
		CRoot.GetInstance().GetNetControl().SetNetState(ZaldaDor.Net.enumNetState.enumNetStateInvalid);
		CNetMainLogic.ClearAllCachedServerTable();
		IHelp.GetSceneManager().DestroyAll(true);
		// 清除上一个玩家在内存中的缓存资源
		ZaldaDor.Framework.Resource.IResourceManager.GetInstance().ClearCache();
		if( Application.loadedLevelName.CompareTo( "start" ) != 0 ) {
		    Application.LoadLevel("start");
		}
    }

	public bool IsEnable()
	{
		if(!m_bEnable)
			return false;
		return null != jClsPrironor;
	}
	
	public void SetEnable(bool bEnable)   //在华为平台关闭SDK
	{
		m_bEnable = bEnable;
	}

    // 设置用户信
    public void UpdateUserInfo()
    {
        CMainRole mainRole = IHelp.GetMainRole();
        if (mainRole == null)
            return;

		if (null != jClsPrironor)
		{
			jClsPrironor.CallStatic<bool>("updateUserInfo", USER_INFO_ID, mainRole.GetUserId().ToString());
			jClsPrironor.CallStatic<bool>("updateUserInfo", USER_INFO_NAME, mainRole.GetNetProperty().GetWideStr("Name", string.Empty));
			jClsPrironor.CallStatic<bool>("updateUserInfo", USER_INFO_LEVEL, mainRole.GetNetProperty().GetInt("Level", 1).ToString());
			jClsPrironor.CallStatic<bool>("updateUserInfo", USER_INFO_VIP_LEVEL, mainRole.GetNetProperty().GetInt("Vip", 0).ToString());
			jClsPrironor.CallStatic<bool>("updateUserInfo", USER_INFO_BALANCE, mainRole.GetNetProperty().GetInt("DCash", 0).ToString());
            jClsPrironor.CallStatic<bool>("updateUserInfo", USER_INFO_GUILD_NAME, mainRole.GetNetProperty().GetInt("GuildId", 0).ToString());
			jClsPrironor.CallStatic<bool>("updateUserInfo", USER_INFO_SERVER_ID, CNetServerConfig.GetInstance().GetConfigString("logicServerID", "1"));
			jClsPrironor.CallStatic<bool>("updateUserInfo", USER_INFO_SERVER_NAME, "love");
			jClsPrironor.CallStatic("freshUserInfo");
		}

    }

    public string GetChannelId()
	{
		return jClsPrironor.CallStatic<string>("getCurChannelId");
    }
	
	public void ShowLogin( string extraInfo )
    {
		jClsPrironor.CallStatic("showLogin", extraInfo, UNITY_INVOKE_METHOD, "OnLoginFinished");
    }
	
	public void SwitchAccount( string extraInfo )
	{
		jClsPrironor.CallStatic("switchAccount", extraInfo, UNITY_INVOKE_METHOD, "OnLoginFinished");
	}
	
	public void ShowChargeWithPrice( string price, string desc, string extraInfo, string productid )
    {
		jClsPrironor.CallStatic("showChangeWithPrice", extraInfo, desc, price, "Wnd_XXRecharge", "OnOrderCreated", productid);
    }
	
	public void ShowChargeWithPrice_IOS( string productID, string extraInfo, string desc )
    {
    }
	
	public void ShowSetting()
	{
		jClsPrironor.CallStatic("showSDKSetting");
	}

	public void Exit()
	{
        jClsPrironor.CallStatic("exit", "GameController", "OnShowQuitConfirmMsgBox");
	}

    public void FinalExit()
	{
		jClsPrironor.CallStatic("exitApp");
    }
	
	public void SetServerID( string serverid )
	{
		#if UNITY_EDITOR
		#elif UNITY_WINPHONE
		#elif UNITY_ANDROID
		jClsPrironor.CallStatic("SetServerID", serverid);
		#else
		#endif
	}
	
	public void SetSDKUrl( string url )
	{
		#if UNITY_EDITOR
		#elif UNITY_WINPHONE
		#elif UNITY_ANDROID
		jClsPrironor.CallStatic("SetSDKURL", url);
		#else
		#endif
	}
	
	public void SetPhotoPostUrl( string url )
	{
	}
}
