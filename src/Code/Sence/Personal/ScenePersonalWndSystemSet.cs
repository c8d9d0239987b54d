/*
 * Runs the system settings page. The check buttons read their state from the account manager and
 * write each click straight back to it. OnPageShow sets which rows are visible from server config
 * and the package system, then takes a snapshot of the settings. OnPageHide compares the current
 * settings with that snapshot and saves only when something changed, reloading the shop model when
 * the download mode changed. The other handlers open account switching, platform settings,
 * customer contact info, the introduction scene and the full download.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Net;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Version;

public class ScenePersonalWndSystemSet : MonoBehaviour
{
    public Transform m_CbVibrator;
    public Transform m_CbPlayMidi;
    public Transform m_CbDownMode;
    public Transform m_CbAccept;
    public Transform m_FullDownBtn;
    public Transform m_FullDownAward;
    public Transform m_platform_manager;
    public Transform m_change_accout_btn;

    /// <summary>
    /// Settings as they were when the page was shown, used by OnPageHide to detect changes.
    /// </summary>
    private bool m_OldDownMode;
    private bool m_OldVibrator;
    private bool m_OldPlayMidi;
    private bool m_Accept;

    void Awake()
    {
    }

	// Use this for initialization
	void Start ()
    {
        // Only the check marks are set here. Clicks go through the OnClk handlers below.
        m_CbVibrator.GetComponent<UICheckButton>().isChecked = IHelp.GetAccManager().IfVibrator();
        m_CbPlayMidi.GetComponent<UICheckButton>().isChecked = IHelp.GetAccManager().IfPlayMidi();
        m_CbDownMode.GetComponent<UICheckButton>().isChecked = IHelp.GetAccManager().IfDownMode();
        m_CbAccept.GetComponent<UICheckButton>().isChecked = IHelp.GetAccManager().IfAccept();
	}

    public void OnPageShow()
    {
        if (!CResourceAdapter.GetInstance().IfUsePkgSystem())
        {
            CMiscHelp.SetActive(m_FullDownBtn, false);
            CMiscHelp.SetActive(m_FullDownAward, false);
        }
        else
        {
            CMiscHelp.SetActive(m_FullDownBtn, true);
            // The award badge shows while the version recorded as rewarded is older than the local
            // database version, for example 3 < 5 shows it and 5 < 5 hides it.
            int nGetAwardVersion = IHelp.GetMainRole().GetNetProperty().GetInt("DownloadAward", 0);
            int nNewVersion = CVersionDB.GetInstance().GetLocalDBVersion();
            CMiscHelp.SetActive(m_FullDownAward, ( nGetAwardVersion < nNewVersion ) ? true : false);
        }

        if (0 == CNetServerConfig.GetInstance().GetConfigInt("enablePlatformManager", 0))
        {
            CMiscHelp.SetActive(m_platform_manager, false);
            // With the platform manager row hidden, the full-download button moves into its place,
            // and the award badge shifts by the same offset so it keeps its position relative to
            // the button. For example, with the button at y -100, the platform row at -40 and the
            // award at -90, the award moves to -90 - (-60) = -30 and the button moves to -40.
            float newBtnPosY = m_FullDownAward.localPosition.y - ( m_FullDownBtn.localPosition.y - m_platform_manager.localPosition.y );
            m_FullDownAward.localPosition = new Vector3( m_FullDownAward.localPosition.x, newBtnPosY, m_FullDownAward.localPosition.z );
            m_FullDownBtn.localPosition = m_platform_manager.localPosition;
        }
        else
        {
            CMiscHelp.SetActive(m_platform_manager, true);
        }

        if (0 == CNetServerConfig.GetInstance().GetConfigInt("enableChangeAccoutInGame", 0))
        {
            CMiscHelp.SetActive(m_change_accout_btn, false);
        }
        else
        {
            CMiscHelp.SetActive(m_change_accout_btn, true);
        }

        // Snapshot taken after the clicks of any earlier visit, so OnPageHide sees only the
        // changes made during this visit.
        m_OldDownMode = IHelp.GetAccManager().IfDownMode();
        m_OldVibrator = IHelp.GetAccManager().IfVibrator();
        m_OldPlayMidi = IHelp.GetAccManager().IfPlayMidi();
        m_Accept = IHelp.GetAccManager().IfAccept();
        CMiscHelp.SetAvatarVisible(false);

        CChatManager.GetInstance().SetOpenChatBtnVisible(false);
    }

    public void OnPageHide()
    {
        // The setters used by the click handlers only change values in memory, and they are
        // persisted here, once, only if a setting differs from the snapshot.
        if (m_OldDownMode != IHelp.GetAccManager().IfDownMode() ||
            m_OldVibrator != IHelp.GetAccManager().IfVibrator() ||
            m_OldPlayMidi != IHelp.GetAccManager().IfPlayMidi() ||
            m_Accept != IHelp.GetAccManager().IfAccept())
        {
            IHelp.GetAccManager().Save();
        }

        // A change of download mode resets the default quality and reloads the current shop model.
        if (m_OldDownMode != IHelp.GetAccManager().IfDownMode())
        {
            CAppOSHelp.SetDefaultQuality();
            shopModel.GetInstance().GetCurShopModel().Reload();
        }

        CChatManager.GetInstance().SetOpenChatBtnVisible( true );
    }

    void OnClkVibrator(bool bChecked)
    {
        IHelp.GetAccManager().SetVibrator(bChecked);
    }

    void OnClkMidi(bool bChecked)
    {
        IHelp.GetAccManager().SetPlayMidi(bChecked);
    }

    void OnClkDownMode(bool bChecked)
    {
        IHelp.GetAccManager().SetDownMode(bChecked);
    }

    void OnClkAccept(bool bChecked)
    {
        IHelp.GetAccManager().SetAccept(bChecked);
    }

    void OnClickChangeAccout()
    {
        Debug.Log("OnClickChangeAccout");
        // With the platform SDK enabled the SDK switches account. Otherwise the game logs out to
        // the login screen itself.
        if (null != CPriroNorApi.GetInstance() && CPriroNorApi.GetInstance().IsEnable())
        {
            CPriroNorApi.GetInstance().SwitchAccount(string.Empty);
        }
        else if (null != CPriroNorApi.GetInstance())
        {
            // 没有平台SDK: 如同SDK的注销, 回到登录 (账号页)
            CPriroNorApi.GetInstance().OnLogoutGame(string.Empty);
        }
    }

    /// <summary>
    /// Destroys the main role, all scenes and cached resources, and records the system-set page as
    /// the page to open, then goes through the "loading" scene with "Introduction" as its target.
    /// </summary>
    void OnClkIntroduction()
    {
        IHelp.GetMainRole().Destroy();
        IHelp.GetSceneManager().DestroyAll(false);
        IResourceManager.ForceClearAll();

        CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_SystemSet);
        CRoot.GetInstance().SetLoadingSceneName("Introduction");
        Application.LoadLevel("loading");
    }

    void OnClkPlatform()
    {
        Debug.Log("OnClkPlatform");
        if (null != CPriroNorApi.GetInstance())
        {
            CPriroNorApi.GetInstance().ShowSetting();
        }
    }

    void OnClkContact()
    {
        // The blank lines pad the phone and email text in the message box. The box is a confirm
        // box with no callbacks.
        string text = "\n\n" + CTextHelp.GetInstance().GetText("customer_service_telephone") + "\n"
                             + CTextHelp.GetInstance().GetText("customer_service_email") + "\n\n";
        string title = CTextHelp.GetInstance().GetText("customer_service_title");
        CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_Confirm, text, null, null, enumMsgBoxCustomKey.MsgBoxKey_Count, -1f, title );
    }

    void OnClkDownLoadFull()
    {
        CFullDownController.RequestStartFullDownProc();
    }
}
