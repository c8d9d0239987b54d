/*
 * Drives the start page of the personal scene: the player's head photo, name, level and fashion
 * stars, activity and energy buttons, the task badge, and a menu panel that slides in and out.
 * Awake groups the top and right buttons into two icon aligners, and each visibility change is
 * followed by a rearrange so the remaining buttons close the gaps. Update polls flags from the
 * guide and activity managers, and it animates the menu through enumMenuState with AutoShowMenu as
 * the toggle. OnPageShow registers a watch on the "TiliActSDTime" property that OnPageHide
 * removes, so the two must be called in pairs.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class ScenePersonalWndGameStart : MonoBehaviour
{
    public UITexture        m_Head;
    public UILabel          m_LabelName;
    public UILabel          m_Level;
    public UILabel          m_Fashion;

    public Transform        m_MenuWnd;

    public Transform        m_BtnSignIn;
    public Transform        m_BtnOnlineAward;
    public Transform        m_BtnDayRechargeAward;
    public Transform        m_BtnFullDown;
    public Transform        m_BtnFstRechargeAward;
    public Transform        m_BtnGetEnergy;

    public Transform        m_BtnMember;
    public Transform        m_BtnTask;
    public Transform        m_BtnActivity;
    public Transform        m_BtnLottery;
    public Transform        m_BtnVip;
    public Transform        m_BtnWish;

    public GameObject       m_TaskRoot;

    public GameObject       m_BtnStartGame;
    public GameObject       m_PlayModeRoot;

    public GameObject        m_EffectFullDownBtn;

    /// <summary>
    /// ShowAll means the menu rests at x 0, and None means it is hidden at x 830. MoveLeft and
    /// MoveRight are the 0.2 second slides between those two positions.
    /// </summary>
    private enum enumMenuState
    {
        enumMenuState_None,
        enumMenuState_MoveLeft,
        enumMenuState_MoveRight,
        enumMenuState_ShowAll,
    }

    /// <summary>
    /// Head photo id last shown. It starts at -1 so that the first known value, even 0, always
    /// differs and triggers a refresh.
    /// </summary>
    private long m_HeadPhoto;
    private int m_LastTaskCnt;
    private enumMenuState m_MenuState;
    private float m_MenuTime;

    private CIconAlign m_IconTop;
    private CIconAlign m_IconRight;

    void Awake()
    {
        m_HeadPhoto = -1;
        m_LastTaskCnt = 0;
        m_MenuState = enumMenuState.enumMenuState_ShowAll;
        m_MenuTime = 0f;

        // Top buttons are laid out right to left and right-side buttons top to bottom. When a
        // button is hidden, Rearrange repacks the rest of its group.
        m_IconTop = new CIconAlign(enumAlignType.R2L);
        m_IconTop.AddObject(new Transform[] { m_BtnSignIn, m_BtnOnlineAward, m_BtnDayRechargeAward, m_BtnFullDown, m_BtnFstRechargeAward, m_BtnGetEnergy });

        m_IconRight = new CIconAlign(enumAlignType.T2B);
        m_IconRight.AddObject(new Transform[] { m_BtnMember, m_BtnTask, m_BtnActivity, m_BtnLottery, m_BtnVip, m_BtnWish });
    }

    void Start()
    {
        // Passing true here differs from the per-frame call in Update, which passes false to read
        // whether the full-download effect should show.
        CFullDownController.ExistNeedLoadRes(true);
        UserGuideManager.Instance.CheckLevelOpenData();
    }

    void Update()
    {
        // The guide manager asks for a relayout by setting this flag. It is cleared here so the
        // rearrange runs once.
        if (CGuideManager.GetInstance().IsNeedRearrangeIcon)
        {
            CGuideManager.GetInstance().IsNeedRearrangeIcon = false;
            _RearrangeTRButtons();
        }

        if (CActivityManager.IsActivityListChanged)
        {
            CActivityManager.IsActivityListChanged = false;
            // Each activity button is shown only when its activity detail exists.
            IActivityDetail detail = CActivityManager.GetInstance().GetActivityDetail(enumActivity.Activity_DayRecharge);
            CMiscHelp.SetActive(m_BtnDayRechargeAward, null == detail ? false : true);

            detail = CActivityManager.GetInstance().GetActivityDetail(enumActivity.Activity_OnlineAward);
            CMiscHelp.SetActive(m_BtnOnlineAward, null == detail ? false : true);

            detail = CActivityManager.GetInstance().GetActivityDetail(enumActivity.Activity_FstRechargeAward);
            CMiscHelp.SetActive(m_BtnFstRechargeAward, null == detail ? false : true);

            _RearrangeTRButtons();
        }

        CMiscHelp.SetActive(m_EffectFullDownBtn, CFullDownController.ExistNeedLoadRes(false));

        if (IHelp.GetMainRole().GetNetProperty().Check("HeadPhoto"))
        {
            long headphoto = IHelp.GetMainRole().GetNetProperty().GetLong("HeadPhoto", 0);

            // A photo id of 0 means no custom photo, so a default texture chosen by the Sex
            // property is used.
            if (m_HeadPhoto != headphoto)
            {
                if (0 == headphoto)
                {
                    if (IHelp.GetMainRole().GetNetProperty().Check("Sex"))
                    {
                        // The id is recorded before the texture is checked, so a missing default
                        // texture is not retried on later frames.
                        m_HeadPhoto = 0;
                        int sex = IHelp.GetMainRole().GetNetProperty().GetInt("Sex");
                        Texture t = CMiscHelp.GetDefaultUserPhoto(sex);
                        if (null != t)
                        {
                            m_Head.mainTexture = t;
                            m_Head.gameObject.SetActive(true);
                        }
                        else
                        {
                            m_Head.gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    long userid = IHelp.GetMainRole().GetUserId(); ;
                    if (0 < userid)
                    {
                        CPlayerPhotoLib playerPhotoLib = CPhotoManager.GetInstance().GetPlayerPhotoLib(userid);
                        // The id is recorded only when the texture comes back. Until the photo is
                        // loaded, the request is repeated every frame and the head stays hidden.
                        Texture2D t = (Texture2D)playerPhotoLib.RequsetHeadPhoto();
                        if (null != t)
                        {
                            m_HeadPhoto = headphoto;
                            m_Head.mainTexture = t;
                            m_Head.gameObject.SetActive(true);
                        }
                        else
                        {
                            m_Head.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }

        m_LabelName.text     = IHelp.GetMainRole().GetNetProperty().GetWideStr("Name", "???");
        m_Level.text         = IHelp.GetMainRole().GetNetProperty().GetInt("Level", 0).ToString();

        FashionStarsManager.GetInstance().SetFashionStar(IHelp.GetMainRole().GetNetProperty().GetInt("Fashion", 0), m_Fashion);

        float fMoveTime = 0.2f;
        // Slide out to the right: the x position is 830 times the elapsed fraction. When it
        // finishes, the panel rests at 830 and is deactivated.
        if (m_MenuState == enumMenuState.enumMenuState_MoveRight)
        {
            m_MenuTime += Time.deltaTime;
            if (fMoveTime <= m_MenuTime)
            {
                m_MenuWnd.localPosition = new Vector3(830f, 0f, 0f);
                m_MenuTime = 0f;
                m_MenuState = enumMenuState.enumMenuState_None;
                m_MenuWnd.gameObject.SetActive(false);
            }
            else
            {
                float fPercent = m_MenuTime / fMoveTime;
                m_MenuWnd.localPosition = new Vector3(830f * fPercent, 0f, 0f);
            }
        }
        else if (m_MenuState == enumMenuState.enumMenuState_MoveLeft)
        {
            m_MenuTime += Time.deltaTime;
            if (fMoveTime <= m_MenuTime)
            {
                m_MenuWnd.localPosition = Vector3.zero;
                m_MenuTime = 0f;
                m_MenuState = enumMenuState.enumMenuState_ShowAll;
            }
            else
            {
                float fPercent = m_MenuTime / fMoveTime;
                m_MenuWnd.localPosition = new Vector3(830f * (1f - fPercent), 0f, 0f);
            }
        }

        m_LastTaskCnt = CTaskManager.GetInstance().GetTaskNotReadCnt();
        CMiscHelp.SetActive(m_TaskRoot, ( 0 < m_LastTaskCnt ));
    }

    void HideMenu()
    {
        // Jumps straight to the hidden end state without animating.
        m_MenuWnd.localPosition = new Vector3(830f, 0f, 0f);
        m_MenuTime = 0f;
        m_MenuState = enumMenuState.enumMenuState_None;
        m_MenuWnd.gameObject.SetActive(false);
    }

    /// <summary>
    /// Toggles the menu. From None it activates the panel and slides it in, and from ShowAll it
    /// slides it out. During a slide it reverses direction and mirrors the elapsed time so the
    /// panel continues from where it is. For example, 0.05 s into MoveLeft the x position is 830 ×
    /// 0.75 = 622.5, and after the switch MoveRight starts at 0.15 s, which also gives 830 × 0.75 =
    /// 622.5.
    /// </summary>
    void AutoShowMenu()
    {
        float fMoveTime = 0.2f;

        if (enumMenuState.enumMenuState_None == m_MenuState)
        {
            m_MenuWnd.gameObject.SetActive(true);
            m_MenuState = enumMenuState.enumMenuState_MoveLeft;
            m_MenuTime = 0f;
        }
        else if (m_MenuState == enumMenuState.enumMenuState_MoveLeft)
        {
            m_MenuState = enumMenuState.enumMenuState_MoveRight;
            m_MenuTime = Mathf.Clamp(fMoveTime - m_MenuTime, 0f, fMoveTime);
        }
        else if (m_MenuState == enumMenuState.enumMenuState_MoveRight)
        {
            m_MenuState = enumMenuState.enumMenuState_MoveLeft;
            m_MenuTime = Mathf.Clamp(fMoveTime - m_MenuTime, 0f, fMoveTime);
        }
        else
        {
            m_MenuState = enumMenuState.enumMenuState_MoveRight;
            m_MenuTime = 0f;
        }
    }

    public void OnPageShow()
    {
        // Shows the avatar again and brings back the main role, since other pages may have hidden
        // or swapped it.
        CMiscHelp.InitAvatarLocation(null);
        CMiscHelp.SetAvatarVisible( true );
        Transform tfBtn = transform.Find("Btn_ClikRole");
        if (null != tfBtn)
        {
            tfBtn.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
        }

        shopModel.GetInstance().ResumeMainRole();
        IHelp.GetMainRole().SetEnable(true);
        _SetModeButtonState(false);

        // The energy button is synced once now because the watch registered below reports only
        // later changes.
        _CheckEnergyButtonState( "TiliActSDTime" );
        IHelp.GetMainRole().GetNetProperty().RegisterWatchKey( "TiliActSDTime", _CheckEnergyButtonState );

        CActivityManager.GetInstance().RequestActivityList();
    }

    public void OnPageHide()
    {
        IHelp.GetMainRole().GetNetProperty().UnRegisterWatchKey("TiliActSDTime", _CheckEnergyButtonState);
    }

    void OnChoosePlayMode()
    {
        _SetModeButtonState( true );
    }

    void OnReturnToStartBtn()
    {
        _SetModeButtonState( false );
    }

    /// <summary>
    /// Exactly one of the start button and the play-mode panel is visible at a time.
    /// </summary>
    void _SetModeButtonState( bool bShowModeBtn )
    {
        CMiscHelp.SetActive( m_BtnStartGame, !bShowModeBtn );
        CMiscHelp.SetActive( m_PlayModeRoot, bShowModeBtn );
    }

    /// <summary>
    /// Called directly and as the property watch callback, so keys other than "TiliActSDTime" are
    /// ignored. An empty value hides the energy button. This rearranges only if the button was
    /// visible, which avoids needless relayout. Otherwise the value is shown as the button's time
    /// label and the button is shown.
    /// </summary>
    void _CheckEnergyButtonState( string keyName )
    {
        if (null == m_BtnGetEnergy || string.Compare( keyName, "TiliActSDTime" ) != 0 )
            return;

        string budgeName = IHelp.GetMainRole().GetNetProperty().GetWideStr( keyName, string.Empty );
        if ( string.IsNullOrEmpty( budgeName ) )
        {
            if ( m_BtnGetEnergy.gameObject.activeInHierarchy )
            {
                CMiscHelp.SetActive( m_BtnGetEnergy, false );
                _RearrangeTRButtons();
            }
            return;
        }

        Transform tf_label_time = m_BtnGetEnergy.FindChild("root/Label_time");
        UILabel label_time = null != tf_label_time ? tf_label_time.GetComponent<UILabel>() : null;
        if ( null != label_time )
        {
            label_time.text = budgeName;
        }
        CMiscHelp.SetActive( m_BtnGetEnergy, true );
        _RearrangeTRButtons();
    }

    void _RearrangeTRButtons()
    {
        m_IconTop.Rearrange();
        m_IconRight.Rearrange();
    }
}
