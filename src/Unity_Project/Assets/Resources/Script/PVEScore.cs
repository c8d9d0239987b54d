/*
 * Fills the result screen after a PVE dance stage and then plays a timed reveal. OnInit reads the
 * hit totals, the music data, the stage number and the stage's pass state. It stores the star
 * count in m_PassStar, reports it with the score, and queues callbacks on the event manager. When
 * there are stars, OnCallBackShowStarBegin reveals them one per clip and then hands off to
 * OnCallBackMyResult, which shows and scales the success or failure banner and queues the closing
 * sound. Update pumps queued resource loads and the root tick, and leaves for the loading scene
 * once the network state reaches the lobby.
 */
using System;
using ZaldaDor;
using ZaldaDor.DanceMode;
using ZaldaDor.Framework;
using ZaldaDor.Logic;
using ZaldaDor.Net;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Plugin;
using UnityEngine;
using System.Collections;

public class PVEScore : MonoBehaviour
{
    public GameObject m_Success;
    public GameObject m_Failed;

    public GameObject m_Star0;
    public GameObject m_Star1;
    public GameObject m_Star2;

    public GameObject m_StarEffect0;
    public GameObject m_StarEffect1;
    public GameObject m_StarEffect2;



    public UILabel m_BestScore;

    public UILabel m_LabelCombo;
    public UILabel m_LabelPerfect;
    public UILabel m_LabelCool;
    public UILabel m_LabelNice;
    public UILabel m_LabelMiss;
    public UILabel m_LabelPVELevel;

    public UILabel m_LabelScore;

    public UILabel m_LabelMusicName;
    public UILabel m_LabelMusicInfo;
    public UITexture m_TextureMusicIcon;



    public Transform m_uiRoot = null;



    public AudioClip m_AudioSuccess;
    public AudioClip m_AudioFailed;

    public AudioClip m_AudioStep0;
    public AudioClip m_AudioStep1;
    public AudioClip m_AudioStep2;

    /// <summary>
    /// Number of stars to reveal. OnInit sets it and OnCallBackShowStarBegin reads it to decide
    /// whether another star follows. It is forced to 0 when the stage is not passed, so the star
    /// path only ever runs for a passed stage.
    /// </summary>
    private int m_PassStar = 0;


    /// <summary>
    /// One slot per award. OnInit fills slot i from award i and resets every slot past the list's
    /// count.
    /// </summary>
    public uiPVEAwardItem[] m_awardArray = null;   
    public UILabel m_energyCost = null;

    void Awake()
    {
        m_PassStar = 0;
    }

    /// <summary>
    /// Must run before any reveal callback, because it sets m_PassStar and queues the first
    /// callback. The combo falls back to "0" when no beat key manager exists, while the hit counts
    /// and score come from the dance mode's total result.
    /// </summary>
    public void OnInit()
    {
        CBeatKeyManager kBeatKeyManager = IHelp.GetBeatKeyManager();
        CDanceManager kDanceManager = CRoot.GetInstance().GetDanceManager();
        BeatKeyResult kBeatKeyResult = CDanceModeManager.GetDanceModeIns().GetMyTotalBeatKeyResult();

        m_LabelCombo.text = (null != kBeatKeyManager) ? kBeatKeyManager.GetCtrlNode().GetComboMax().ToString() : "0";

        m_LabelPerfect.text = kBeatKeyResult.m_PerfectCnt.ToString();

        m_LabelCool.text = kBeatKeyResult.m_CoolCnt.ToString();

        m_LabelNice.text = kBeatKeyResult.m_NiceCnt.ToString();

        m_LabelMiss.text = kBeatKeyResult.m_MissCnt.ToString();

        m_LabelScore.text = CMiscHelp.ToCacheFormat(kBeatKeyResult.m_Score);

        CMusicDescription kMusicDesc = CMusicManager.GetInstance().GetCurMusicDescription();
        m_LabelMusicName.text = kMusicDesc._MusicName;

        int iBpm = kMusicDesc._Bpm;
        string strTempDesc = "BPM: " + iBpm.ToString() + " ";

        // Difficulty defaults to 1 (NORMAL) when there is no dance manager. 0 maps to EASY, 1 to
        // NORMAL and any other value to HARD, so BPM 128 at level 2 gives "BPM: 128 HARD".
        int level = (null != kDanceManager) ? kDanceManager.GetCurMusicLevel() : 1;
        if (level == 0)                     //简单
        {
            strTempDesc += ("EASY");
        }
        else if (level == 1)                //普通
        {
            strTempDesc += ("NORMAL");
        }
        else                                //高级
        {
            strTempDesc += ("HARD");
        }

        Texture2D kCoverTex = null;
        if (null != kDanceManager)
        {
            // The cover is looked up by music ID under SoundInfo/image/. When there is no manager
            // or no texture, the icon object is hidden rather than keeping its old texture.
            kCoverTex = IResourceManager.GetInstance().GetTexture("SoundInfo/image/" + kDanceManager.GetCurMusicID().ToString());
        }

        if (null != kCoverTex)
        {
            m_TextureMusicIcon.gameObject.SetActive(true);
            m_TextureMusicIcon.mainTexture = kCoverTex; 
        }
        else
        {
            m_TextureMusicIcon.gameObject.SetActive(false);
        }

        m_LabelMusicInfo.text = strTempDesc;

        int curLevel = 0;
        int curStage = 0;
        CPveManager.GetInstance().GetCurLevel(ref curLevel, ref curStage);
        // Formatted as level-stage, e.g. level 3, stage 2 gives "3-2".
        m_LabelPVELevel.text = string.Format("{0:D}-{1:D}", curLevel, curStage);

        //显示体力消耗
        m_energyCost.text = CPveAwardManager.GetInstance().GetStageEnergy(curLevel, curStage).ToString();
        

        int iBestTop = 0;

        m_BestScore.text = CMiscHelp.ToCacheFormat(iBestTop);

        CPveStage kCurStage = CPveManager.GetInstance().GetCurStage();
        bool isPassed = (null != kCurStage) ? kCurStage.IsPassed() : false;

        int passStar = (null != kCurStage) ? kCurStage.GetPassStarCount() : 0;

        m_PassStar = passStar;

        if (false == isPassed)
        {
            m_PassStar = 0;
        }

        int iCount = 0;
		CDanceModeManager.GetDanceModeIns().GetData_TotalByUserID(IHelp.GetMainRole().GetUserId(), ref iCount);
      


        // Records the star count (0 when not passed) together with this run's score for the
        // current level and stage.
        CPveManager.GetInstance().SetLevelResultPassedStar(curLevel, curStage, m_PassStar, kBeatKeyResult.m_Score);

        // All stars start hidden, and the star callbacks switch them on one at a time.
        CMiscHelp.SetActive(m_Star0, false);
        CMiscHelp.SetActive(m_Star1, false);
        CMiscHelp.SetActive(m_Star2, false);

        // Both paths first wait for the length of m_AudioStep1. With no stars, the banner callback
        // gets 1 or 0 from isPassed; otherwise the star chain starts at index 0.
        if (0 == m_PassStar)
        {
            IHelp.GetSoundManager().PlayOnce(m_AudioStep1);
            IHelp.GetEventManager().PushOnce(m_AudioStep1.length, OnCallBackMyResult, isPassed ? 1 : 0);
        }
        else
        {
            IHelp.GetSoundManager().PlayOnce(m_AudioStep1);
            IHelp.GetEventManager().PushOnce(m_AudioStep1.length, OnCallBackShowStarBegin, 0);
        }

        IHelp.GetMainRole().SetIdleAnim(null);

        IHelp.GetMainRole().PlayDanceScoreAnim(isPassed);


        //刷新奖励展示信息
        CAwardList awardList = CPveAwardManager.GetInstance().PVEAward;

        // A null award list hides every slot.
        if (null != awardList)
        {
            for (int i = 0; i < m_awardArray.Length; ++i)
            {
                if (i < awardList.Count)
                {
                    m_awardArray[i].SetData(awardList.GetAwardItem(i));
                }
                else
                {
                    m_awardArray[i].Reset();
                }
            }
        }
        else
        {
            for (int i = 0; i < m_awardArray.Length; ++i)
            {
                m_awardArray[i].Reset();
            }
        }
    }

    /// <summary>
    /// A non-zero userData means success. While the user guide is unfinished, this sets guide
    /// indices that differ for success and failure. It then repeats the scale animation for the
    /// length of m_AudioStep0 and queues the success or failure sound for the end of that clip.
    /// </summary>
    void OnCallBackMyResult(bool firstCall, float fTimeDelta, int userData)
    {
        if (userData != 0)
        {
            if (UserGuideManager.Instance.CheckOver() == false)
            {
                UserGuideManager.Instance.SetSpecialIndex(2, 6);
                UserGuideManager.Instance.SetSpecialIndex(5, 5);
            }
            
            
            m_Success.SetActive(true);
            m_Failed.SetActive(false);
        }
        else
        {
            if (UserGuideManager.Instance.CheckOver() == false)
            {
                UserGuideManager.Instance.SetSpecialIndex(2, 7);
                UserGuideManager.Instance.SetSpecialIndex(5, 6);
            }
            
            
            m_Failed.SetActive(true);
            m_Success.SetActive(false);
        }

        IHelp.GetSoundManager().PlayOnce(m_AudioStep0);
        IHelp.GetEventManager().Push(0, m_AudioStep0.length, OnCallBackMyResultAnim, userData);
        IHelp.GetEventManager().PushOnce(m_AudioStep0.length, OnCallBackMyResultAnimEnd, userData);
    }

    void OnCallBackMyResultAnim(bool firstCall, float fTimeDelta, int userData)
    {
        // Animates whichever banner OnCallBackMyResult activated, chosen by the same userData.
        GameObject kGameObject = (userData != 0) ? m_Success : m_Failed;

        // r is fTimeDelta as a fraction of the clip length, clamped to 0..1. For the first third
        // of the clip the scale factor is 1 plus a ping-pong value between 0 and 0.6 driven by 3r;
        // after that it is exactly 1.
        float r = Mathf.Clamp(fTimeDelta / m_AudioStep0.length, 0.0f, 1.0f);
        float s = 1.0f;

        if (0.3333f > r)
        {
            s = 1.0f + (float)CMathHelp.GetPingPong(0.0f, (float)0.6f, (float)3.0f * r);
        }
        else
        {
            s = 1.0f;
        }

        UISprite cUISprite = kGameObject.GetComponent<UISprite>();
        Vector3 kScale = kGameObject.transform.localScale;
        // Size is rebuilt from the sprite's inner UV times its texture's pixel size, so s = 1
        // shows it at pixel size. For example, an inner UV width of 0.25 on a 1024-wide texture
        // gives 256, multiplied by s.
        kScale.x = cUISprite.innerUV.width * (cUISprite.mainTexture.width) * s;
        kScale.y = cUISprite.innerUV.height * (cUISprite.mainTexture.height) * s;
        kScale.z = 1.0f;
        kGameObject.transform.localScale = kScale;
    }

    /// <summary>
    /// userData is the zero-based star index, and any value above 1 picks the third star. Each star
    /// plays m_AudioStep2, and after that clip's length either the next star or the success banner
    /// follows. With m_PassStar 2, index 0 queues index 1; index 1 gives curStar 2, which is not
    /// below 2, so OnCallBackMyResult(1) runs.
    /// </summary>
    void OnCallBackShowStarBegin(bool firstCall, float fTimeDelta, int userData)
    {
        IHelp.GetSoundManager().PlayOnce(m_AudioStep2);

        GameObject kGameStar = null;
        GameObject kGameEffect = null;
        if (0 == userData)
        {
            kGameStar = m_Star0;
            kGameEffect = m_StarEffect0;
        }
        else if (1 == userData)
        {
            kGameStar = m_Star1;
            kGameEffect = m_StarEffect1;
        }
        else
        {
            kGameStar = m_Star2;
            kGameEffect = m_StarEffect2;
        }

        CMiscHelp.SetActive(kGameStar, true);
        CMiscHelp.SetActive(kGameEffect, true);

        int curStar = userData + 1;
        if (m_PassStar > curStar)
        {
            IHelp.GetEventManager().PushOnce(m_AudioStep2.length, OnCallBackShowStarBegin, curStar);
        }
        else
        {
            IHelp.GetEventManager().PushOnce(m_AudioStep2.length, OnCallBackMyResult, 1);
        }
    }

    void OnCallBackMyResultAnimEnd(bool firstCall, float fTimeDelta, int userData)
    {
        AudioClip kAudioClip = (userData != 0 ? m_AudioSuccess : m_AudioFailed);

        IHelp.GetSoundManager().PlayOnce(kAudioClip);
    }

    /// <summary>
    /// Gives the root its post-animation step each frame, after every Update has run.
    /// </summary>
    void LateUpdate()
    {
        CRoot.GetInstance().OnAfterAnim();
    }

    /// <summary>
    /// Waits one frame before handing the resource name to the resource manager.
    /// </summary>
    IEnumerator LoadResource(string resName)
    {
        yield return 1;
        IResourceManager.GetInstance().DoResourceCoroutine(resName);
    }

    void Update()
    {
        // At most one queued async resource task is started per frame.
        string loadObj = IResourceManager.GetInstance().PopAsyncTask();
        if (loadObj != null)
            StartCoroutine ("LoadResource",loadObj);

        CRoot.GetInstance().OnTick(Time.deltaTime);
        CEffectWndManager.GetInstance().OnUpdate();


        // Once the network state reaches LogonLobby, scenes, movie sequences and resources are
        // cleared, the root is reset and PVE mode is stopped. The loading scene then opens with
        // "Personal" as its target.
        if (CRoot.GetInstance().GetNetControl().GetNetState() == enumNetState.enumNetStateLogonLobby)
        {
            IHelp.GetSceneManager().DestroyAll(true);
            CRoot.GetInstance().GetMovieSystem().DelSequenceAll();
            IResourceManager.ForceClearAll();
            CRoot.GetInstance().Reset();
            CPveManager.GetInstance().StopPveMode();

            CRoot.GetInstance().SetLoadingSceneName("Personal");
            Application.LoadLevel("loading");
        }
    }



    /// <summary>
    /// Hides the result UI, picks the page to open, moves the network state to WaittingLoginLobby
    /// and sends the scene-change message. The state check keeps a second click from sending it
    /// again; Update performs the actual scene change later.
    /// </summary>
    void OnClkReturnLobby()
    {
        CMiscHelp.SetActive(m_uiRoot, false);

        CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_Main);

        if (enumNetState.enumNetStateWaittingLoginLobby != CRoot.GetInstance().GetNetControl().GetNetState())
        {
            CRoot.GetInstance().GetNetControl().SetNetState(enumNetState.enumNetStateWaittingLoginLobby);

            //发送切换场景协议
            CDataArray tmpChgGameArray = new CDataArray();
            tmpChgGameArray.Push(100);
            tmpChgGameArray.Flush();
        }
    }

    /// <summary>
    /// Same as OnClkReturnLobby, but opens the PVE page.
    /// </summary>
    public void OnClkReturnPVE()
    {
        CMiscHelp.SetActive(m_uiRoot, false);

        CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_PVE);

        if (enumNetState.enumNetStateWaittingLoginLobby != CRoot.GetInstance().GetNetControl().GetNetState())
        {
            CRoot.GetInstance().GetNetControl().SetNetState(enumNetState.enumNetStateWaittingLoginLobby);

            //发送切换场景协议
            CDataArray tmpChgGameArray = new CDataArray();
            tmpChgGameArray.Push(100);
            tmpChgGameArray.Flush();
        }
    }

    /// <summary>
    /// Asks the PVE manager to check energy for the current stage ID; the replay itself happens in
    /// CheckEnergyStateCallback.
    /// </summary>
    void OnClkPlayAgain()
    {
        int curLevel = 0;
        int curStage = 0;
        CPveManager.GetInstance().GetCurLevel(ref curLevel, ref curStage);
        CPveManager.GetInstance().RequestCheckEnergyState(CPveManager.LevelToStageID(curLevel, curStage), CheckEnergyStateCallback);
    }


    private void CheckEnergyStateCallback()
    {
        CMiscHelp.SetActive(m_uiRoot, false);

        int stage = 0;
        int level = 0;
        CPveManager.GetInstance().GetCurLevel(ref stage, ref level);
        // The stage is replayed only if it is still unlocked; otherwise the UI just stays hidden.
        if (!CPveManager.GetInstance().IsUnlockedAlready(stage, level))
        {
            return;
        }

        // PVE is stopped before the level is set and PVE is restarted. The stage is then committed
        // and its state reset before the loading scene opens with "stage" as its target.
        IHelp.GetSceneManager().DestroyAll(true);
        CRoot.GetInstance().GetMovieSystem().DelSequenceAll();
        IResourceManager.ForceClearAll();
        CRoot.GetInstance().Reset();

        CPveManager.GetInstance().StopPveMode();

        CPveManager.GetInstance().SetCurLevel(stage, level);

        CPveManager.GetInstance().StartPveMode();

        CPveManager.GetInstance().CommitToStage();
        CPveManager.GetInstance().GetCurStage().Reset();

        CRoot.GetInstance().SetLoadingSceneName("stage");
        Application.LoadLevel("loading");
    }

    void OnClkShare()
    {
        // Shares a screenshot with the localized text for key Share_0.
        CShareApi.GetInstance().ScreenShotShare(CTextHelp.GetInstance().GetText("Share_0"));
    }
}
