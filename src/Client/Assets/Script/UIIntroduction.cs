/*
 * Drives the dance tutorial scene, with the looping audio source acting as the clock for all
 * animation. Start moves the "roleAnim" sequence into a private CAnimSystem, shows the start page,
 * and plays the "Sound/00002" clip. CallUIPageEnd leaves a text page for a 3D section, where
 * StartNetBeatKeyGroup builds three beat keys of a type chosen by m_activePageIndex.
 * OnBeatKeyGroupEnd then advances to the next page if any key scored, or shows the same page
 * again. After the last page the role plays a win animation and the end page appears. Restart and
 * end tear everything down and reload "loading" with a different target scene name.
 */
using UnityEngine;
using System;


public class UIIntroduction : MonoBehaviour
{
    public GameObject m_Start;
    public GameObject m_End;
    public GameObject[] m_Pages;
    public GameObject m_3DSceneUI;
    public GameObject m_PauseBtn;
    public GameObject m_PauseWnd;
    public AudioClip m_WinAudio;
    public AudioSource m_audioSource;
    /// <summary>
    /// Audio time of the first beat; GetNextBeatTime uses it to align the beat grid.
    /// </summary>
    public float m_MusicStart;
    /// <summary>
    /// Beats per minute; one grid unit is 2 * 60 / m_MusicBpm seconds, which is 1 s at the default
    /// 120.
    /// </summary>
    public int m_MusicBpm = 120;
    public UILabel[] m_StepDetail;

    // 动画
    private bool m_bActiveMovie = false;    // 是否播放动画序列
    /// <summary>
    /// Starts at -1 on the start page; values from 0 to m_Pages.Length - 1 select a page and its
    /// beat-key group.
    /// </summary>
    private int m_activePageIndex;          // 正在播放的动画序列
    private bool m_First;                   // 第一帧
    /// <summary>
    /// Set once the page index runs past the last page; Update then keeps ticking the root with
    /// frame time.
    /// </summary>
    private bool m_bEndPage = false;
    private float m_timeLast = 0f;          // 暂停所用上次播放时间
    /// <summary>
    /// Audio time when the current beat-key group was built, so movie time 0 lines up with that
    /// moment in the music.
    /// </summary>
    private float m_movieLabor = 0f;
    /// <summary>
    /// Time since level load when the last section succeeded; CallUIPageEnd measures the minimum
    /// page display time from it.
    /// </summary>
    private float m_uiBeginTime = 0f;
    /// <summary>
    /// Audio time seen in the previous Update, used to detect the looping clip jumping back. It
    /// starts at -1 so the first frame is never treated as a jump.
    /// </summary>
    private float m_fLastAnimTime;

    /// <summary>
    /// Private animation player that plays the role's "roleAnim" nodes in step with the audio,
    /// apart from the shared movie system that holds beat keys.
    /// </summary>
    private ZaldaDor.Framework.Movie.CAnimSystem m_SingleAnimPlayer;

    void Awake()
    {
        // 场景初始化
        m_timeLast = 0f;
        m_First = true;
        m_bEndPage = false;
        m_movieLabor = 0f;
        if (null != m_StepDetail)
        {
            for (int i = 0; i < m_StepDetail.Length; i++)
            {
                // Each label gets its text by index, for example label 2 reads text key
                // "Introducing_ShowText_2".
                m_StepDetail[i].text = ZaldaDor.Framework.Misc.CTextHelp.GetInstance().GetText("Introducing_ShowText_" + i);
            }
        }
    }
    // Use this for initialization
    void Start ()
    {
        // 设置模式(火力全开)
        ZaldaDor.DanceMode.CDanceModeManager.KeyMode = ZaldaDor.DanceMode.ENUM_KEY_MODE.KEY_MODE_PAOPAO;
        ZaldaDor.DanceMode.CDanceModeManager.PlayMode = ZaldaDor.DanceMode.ENUM_PLAY_MODE.PLAY_MODE_NORMAL;
        ZaldaDor.DanceMode.CDanceModeManager.ClearAll();

        //
        // 开始页面
        // 
        m_activePageIndex = -1;
        m_bActiveMovie = false;
        m_fLastAnimTime = -1f;
        m_SingleAnimPlayer = new ZaldaDor.Framework.Movie.CAnimSystem();
        // Auto-stop on overrun is turned off so the player keeps running on a long looping track;
        // the range set below is 0 to 8000.
        m_SingleAnimPlayer.SetOverTimeAutoStop(false);
        m_SingleAnimPlayer.Pause();

        ZaldaDor.Framework.Movie.CAnimSequence seq = ZaldaDor.IHelp.GetMovieSystem().GetSequence("roleAnim");
        if (null!=seq)
        {
            // The nodes are copied into the private player and the shared sequence is then
            // deleted, so only m_SingleAnimPlayer drives "roleAnim".
            ZaldaDor.Framework.Movie.CAnimSequence seq0 = m_SingleAnimPlayer.CreateSequence("roleAnim");
            m_SingleAnimPlayer.SetSequenceTimeRange("roleAnim", 0f, 8000f);
            for (int i = 0; i < seq.GetNodeCount(); i++)
            {
                seq0.AddNode(seq.GetNode(i));
            }
        }
        ZaldaDor.IHelp.GetMovieSystem().DelSequence("roleAnim");
        for (int i = 0; i < m_Pages.Length; i++)
        {
            m_Pages[i].SetActive(false);
        }
        m_End.SetActive(false);
        m_Start.SetActive(true);

        //
        // 构造舞蹈介绍（动画系统）
        //
        ZaldaDor.IHelp.GetMovieSystem().SetIntroduceMode(true);
        ZaldaDor.IHelp.GetMovieSystem().DelSequenceAll();
        ZaldaDor.IHelp.GetMovieSystem().Pause();
        ZaldaDor.CRoot.GetInstance().OnSceneLoadedEnd();
        ZaldaDor.IHelp.GetMainRole().SubmitToScene();
        ZaldaDor.IHelp.GetSceneManager().GetSceneObj().SubmitToScene();
        ZaldaDor.CRoot.GetInstance().Reset();

        // build win
        ZaldaDor.CAnimManager.GetAnimClip(ZaldaDor.IHelp.GetMainRole().GetSex() == 0 ? "misc/boy/B_WIN02" : "misc/girl/G_WIN02");
        AnimationClip dance = ZaldaDor.CAnimManager.GetAnimClip("misc/ParterDance");
        // The role idles on the partner-dance clip; the 0.001 s update applies it right away.
        ZaldaDor.IHelp.GetMainRole().SetIdleAnim(dance);
        ZaldaDor.IHelp.GetMainRole().Update(0.001f);

        // This is the sound that CLoadingIntroduction waited to have in memory. It loops, and
        // Update derives movie time from its playback position.
        AudioClip clip = (ZaldaDor.Framework.Resource.IResourceManager.GetInstance().CreateResource("Sound/00002", false) as AudioClip);
        if (null != clip)
        {
            m_audioSource.clip = clip;
            m_audioSource.playOnAwake = true;
            m_audioSource.loop = true;
            m_audioSource.clip.name = "00002";
            m_audioSource.Play();
        }
    }

    void CallUIPageEnd()
    {
        // Minimum time a text page stays up before it can be dismissed: 0.8 s for pages 0 and 1,
        // and 2 s otherwise.
        float maxTime = 0f;
        if (m_activePageIndex == 0)
        {
            maxTime = 0.8f;
        }
        else if (m_activePageIndex == 1)
        {
            maxTime = 0.8f;
        }
        else if (m_activePageIndex == 2)
        {
            maxTime = 2f;
        }
        else
        {
            maxTime = 2f;
        }

        float curTime = Time.timeSinceLevelLoad - m_uiBeginTime;
        // Calls made too early are ignored. Example: with page 2 shown 1.5 s ago, 2 >= 1.5 and
        // nothing happens.
        if (maxTime>= curTime)
        {
            return;
        }

        m_Start.SetActive(false);
        m_End.SetActive(false);
        for (int i = 0; i < m_Pages.Length; i++)
        {
            m_Pages[i].SetActive(false);
        }

        m_3DSceneUI.SetActive(true);

        // 动画开始
        if (ZaldaDor.IHelp.GetSceneManager().GetSceneObj().IsValid())
        {
            ZaldaDor.IHelp.GetSceneManager().GetSceneObj().GetTransform().SendMessage("OnDefaultEffect", 0f, SendMessageOptions.DontRequireReceiver);
        }

        // resume
        m_bActiveMovie = true;
        ZaldaDor.IHelp.GetMovieSystem().Resume();

        // The movie system is resumed before the group is built; StartNetBeatKeyGroup clears and
        // resets it again.
        StartNetBeatKeyGroup();
    }
    void CallScenePageEnd()
    {
        // 动画到达某一段的结束
        m_uiBeginTime = Time.timeSinceLevelLoad;
        OnScenePageEndImpl(true);
    }
    
    /// <summary>
    /// With bActiveNext false the index is unchanged, so the same page is shown again for a retry.
    /// </summary>
    void OnScenePageEndImpl(bool bActiveNext)
    {
        if (bActiveNext)
        {
            m_activePageIndex++;
        }

        m_3DSceneUI.SetActive(false);
        m_Start.SetActive(false);
        // Example: with 4 pages, the index reaching 4 marks the end and all pages stay hidden.
        m_bEndPage = (m_Pages.Length <= m_activePageIndex)?true:false;

        for (int i = 0; i < m_Pages.Length; i++)
        {
            m_Pages[i].SetActive(m_bEndPage == false && m_activePageIndex == i);
        }
        m_End.SetActive(false);

        m_bActiveMovie = false;
        ZaldaDor.IHelp.GetMovieSystem().Pause();

        if (m_bEndPage)
        {
            m_PauseWnd.SetActive(false);
            m_PauseBtn.SetActive(false);
            ZaldaDor.IHelp.GetMovieSystem().DelSequenceAll();
            // Stops the root-level sound and plays the win jingle once; the end page is scheduled
            // 0.5 s after the jingle's length.
            ZaldaDor.IHelp.GetSoundManager().PlayAsRoot(null);
            ZaldaDor.IHelp.GetSoundManager().PlayOnce(m_WinAudio);
            AnimationClip win = ZaldaDor.CAnimManager.GetAnimClip(ZaldaDor.IHelp.GetMainRole().GetSex() == 0 ? "misc/boy/B_WIN02" : "misc/girl/G_WIN02");
            m_SingleAnimPlayer.DelSequenceAll();
            ZaldaDor.IHelp.GetMainRole().SetIdleAnim(null);
            ZaldaDor.IHelp.GetMainRole().StopAnim();
            // The win clip is played up to just short of its full length.
            ZaldaDor.IHelp.GetMainRole().PlayAnimClip(win, "Win", 1f, win.length - 0.0001f, 0f, true, 0f);

            ZaldaDor.CRoot.GetInstance().GetEventManager().PushOnce(m_WinAudio.length+0.5f, OnWillShowEndPage);
        }
        else
        {
            m_SingleAnimPlayer.Pause();
            ZaldaDor.IHelp.GetMainRole().StopAnim();
            // Between sections the role goes back to idling on the partner dance while the page is
            // shown.
            AnimationClip dance = ZaldaDor.CAnimManager.GetAnimClip("misc/ParterDance");
            ZaldaDor.IHelp.GetMainRole().SetIdleAnim(dance);
            ZaldaDor.IHelp.GetMainRole().Update(0.001f);

            if (ZaldaDor.IHelp.GetSceneManager().GetSceneObj().IsValid())
            {
                ZaldaDor.IHelp.GetSceneManager().GetSceneObj().GetTransform().SendMessage("OnSceneStart", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Tears down the private player, movie sequences, role, scene and all resources, then reloads
    /// "loading" with "Introduction" as target, so the tutorial runs again from its loader.
    /// </summary>
    void OnClkRestart()
    {
        m_SingleAnimPlayer.DelSequenceAll();
        m_SingleAnimPlayer = null;
        ZaldaDor.IHelp.GetMovieSystem().SetIntroduceMode(false);
        ZaldaDor.IHelp.GetMovieSystem().DelSequenceAll();

        ZaldaDor.IHelp.GetSceneManager().GetMainRole().Destroy();
        ZaldaDor.IHelp.GetSceneManager().GetSceneObj().Destroy();
        ZaldaDor.Framework.Resource.IResourceManager.ForceClearAll();

        ZaldaDor.CRoot.GetInstance().SetLoadingSceneName("Introduction");
        Application.LoadLevel("loading");
    }

    /// <summary>
    /// Same teardown as OnClkRestart, but the loading scene then goes to "Personal".
    /// </summary>
    void OnClkEnd()
    {
        m_SingleAnimPlayer.DelSequenceAll();
        m_SingleAnimPlayer = null;
        ZaldaDor.IHelp.GetMovieSystem().SetIntroduceMode(false);
        ZaldaDor.IHelp.GetMovieSystem().DelSequenceAll();

        ZaldaDor.IHelp.GetSceneManager().GetMainRole().Destroy();
        ZaldaDor.IHelp.GetSceneManager().GetSceneObj().Destroy();
        ZaldaDor.Framework.Resource.IResourceManager.ForceClearAll();

        ZaldaDor.CRoot.GetInstance().SetLoadingSceneName("Personal");
        Application.LoadLevel("loading");
    }
    void OnFinishStudy()
    {
        ZaldaDor.CDataArray data = new ZaldaDor.CDataArray();
        // Pushes the value 1072 and flushes the array, then leaves through OnClkEnd.
        data.Push(1072);
        data.Flush();

        OnClkEnd();
    }
    void OnClkContinue()
    {
        m_PauseWnd.SetActive(false);
        m_PauseBtn.SetActive(true);

        // Resumes the music from the position saved by OnClkPause so the movie clock derived from
        // it carries on where it stopped.
        m_audioSource.time = m_timeLast;
        m_audioSource.Play();
        // 动画开始
        if (ZaldaDor.IHelp.GetSceneManager().GetSceneObj().IsValid())
        {
            ZaldaDor.IHelp.GetSceneManager().GetSceneObj().GetTransform().SendMessage("OnDefaultEffect", 0f, SendMessageOptions.DontRequireReceiver);
        }

        // resume
        m_bActiveMovie = true;
        m_SingleAnimPlayer.Resume();
        ZaldaDor.IHelp.GetMovieSystem().Resume();
        // This mirrors OnClkPause step by step; the private player, movie system and role
        // animation are all resumed together.
        ZaldaDor.IHelp.GetMainRole().ResumeAnim();
    }
    void OnClkPause()
    {
        m_PauseBtn.SetActive(false);
        m_PauseWnd.SetActive(true);

        // The audio position is saved because Update derives movie and animation time from it.
        m_timeLast = m_audioSource.time;
        m_audioSource.Pause();
        if (ZaldaDor.IHelp.GetSceneManager().GetSceneObj().IsValid())
        {
            ZaldaDor.IHelp.GetSceneManager().GetSceneObj().GetTransform().SendMessage("OnSceneStart", SendMessageOptions.DontRequireReceiver);
        }

        m_bActiveMovie = false;
        m_SingleAnimPlayer.Pause();
        ZaldaDor.IHelp.GetMovieSystem().Pause();
        ZaldaDor.IHelp.GetMainRole().PauseAnim();
    }
    void LateUpdate()
    {
        ZaldaDor.CRoot.GetInstance().OnAfterAnim();
    }
    // Update is called once per frame
    void Update ()
    {
        //
        // 动画系统刷新
        //
        if (m_bActiveMovie==true)
        {
            // Movie time is the music position relative to m_movieLabor. A negative result means
            // the looping clip wrapped. Example: a 60 s clip, m_movieLabor 55 and audio time 3
            // give -52 + 60 = 8.
            float timeMusic = m_audioSource.time- m_movieLabor;
            if (0f> timeMusic)
            {
                timeMusic += m_audioSource.clip.length;
            }
            // The root is ticked by the difference between that movie time and the root's Tell
            // value.
            ZaldaDor.CRoot.GetInstance().OnTick(timeMusic - ZaldaDor.CRoot.GetInstance().Tell());
        }
        else if (m_bEndPage)
        {
            ZaldaDor.CRoot.GetInstance().OnTick(Time.deltaTime);
        }

        if (null != m_SingleAnimPlayer)
        {
            // A drop of more than 5 s means the audio looped or jumped back. Example: 59.8 then
            // 0.2 is a drop of 59.6, so the player is reset and updated with the absolute audio
            // time.
            if (5f < m_fLastAnimTime - m_audioSource.time)
            {
                m_SingleAnimPlayer.Reset();
                m_SingleAnimPlayer.Update(m_audioSource.time);
            }
            else
            {
                // Otherwise it is advanced by the gap between the audio position and the player's
                // Tell value.
                m_SingleAnimPlayer.Update(m_audioSource.time - m_SingleAnimPlayer.Tell());
            }
        }

        m_fLastAnimTime =m_audioSource.time;
        // 第一帧通知舞蹈开始
        if (m_First)
        {
            m_First = false;
            if (ZaldaDor.IHelp.GetSceneManager().GetSceneObj().IsValid())
            {
                ZaldaDor.IHelp.GetSceneManager().GetSceneObj().GetTransform().SendMessage("OnSceneStart", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void OnWillShowEndPage(bool firstCall, float fTimeDelta, int userData)
    {
        if (ZaldaDor.IHelp.GetSceneManager().GetSceneObj().IsValid())
        {
            ZaldaDor.IHelp.GetSceneManager().GetSceneObj().GetTransform().SendMessage("OnSceneStart", SendMessageOptions.DontRequireReceiver);
        }
        m_End.SetActive(true);
    }

    void OnBeatKeyGroupEnd(bool firstCall, float fTimeDelta, int userData)
    {
        ZaldaDor.DanceMode.BeatKeyResult info = ZaldaDor.IHelp.GetBeatKeyManager().GetCtrlNode().GetBeatkeySectionResult(0);
        // A single Perfect, Cool or Nice in section 0 is enough to pass; otherwise the page is
        // shown again.
        if (0 < info.m_PerfectCnt || 0 < info.m_CoolCnt || 0 < info.m_NiceCnt)
        {
            CallScenePageEnd();
        }
        else
        {
            OnScenePageEndImpl(false);
        }
    }

    float GetNextBeatTime()
    {
        // Returns the first grid point at or after the current audio time. Example: at 120 bpm the
        // unit is 1 s; with m_MusicStart 0.5 and audio time 3.2, ceil(2.7) = 3 gives 3.5. A time
        // exactly on a beat returns itself.
        float second_per_beat = 2f * 60f / (float)(m_MusicBpm);
        float inmusic_time = m_audioSource.time;
        float index = (inmusic_time-m_MusicStart) / second_per_beat;
        index = Mathf.Ceil(index);
        float nextBeatTime = m_MusicStart + index * second_per_beat;
        return nextBeatTime;
    }

    void StartNetBeatKeyGroup()
    {
        // Clears the shared movie system and root clock so beat-key times count from 0, which
        // Update lines up with m_movieLabor.
        ZaldaDor.IHelp.GetMovieSystem().DelSequenceAll();
        ZaldaDor.IHelp.GetMovieSystem().Reset();
        // CurTime
        ZaldaDor.CRoot.GetInstance().Reset();
        ZaldaDor.IHelp.GetBeatKeyManager().GetCtrlNode().SetSectionCnt(1);
        ZaldaDor.IHelp.GetBeatKeyManager().GetCtrlNode().SetCurSectionIndex(0);

        ZaldaDor.Framework.Movie.CAnimSequence seq = ZaldaDor.IHelp.GetMovieSystem().CreateSequence("beatKey");
        ZaldaDor.IHelp.GetMovieSystem().SetSequenceTimeRange("beatKey", 0f, 100f);

        m_SingleAnimPlayer.Reset();
        m_SingleAnimPlayer.Resume();
        // Seeks the private player to the current audio time, which matches the absolute time
        // Update feeds it.
        m_SingleAnimPlayer.Seek(m_audioSource.time);
     
        ZaldaDor.IHelp.GetMainRole().SetIdleAnim(null);

        m_movieLabor = m_audioSource.time;
        float second_per_beat = 2f * 60f / (float)(m_MusicBpm);
        float musicTime = m_audioSource.time;
        float judgeTime = GetNextBeatTime()+2f*second_per_beat;
        // The first judge time, relative to now, is the next grid point plus two units. Example:
        // at 120 bpm with the values from GetNextBeatTime, the judge is at 5.5, so beginOffset is
        // 2.3.
        float beginOffset = judgeTime -musicTime;

        if(m_activePageIndex==0)
        {
            // 三个
            const float offset = 2.2f;
            // Key spacing is rounded up to whole grid units. Example: a 2.2 s offset over a 1 s
            // unit gives 3 s, so keys fall at 2.3, 5.3 and 8.3.
            float offsetReal = Mathf.Ceil(offset / second_per_beat) * second_per_beat;
            for (int i = 0; i < 3; i++)
            {
                ZaldaDor.DanceMode.CBeatKeySimple beatKey = new ZaldaDor.DanceMode.CBeatKeySimple();
                beatKey.SetJudgeTime(beginOffset);
                beatKey.SetTimeRange(beginOffset - 1f, beginOffset + 1.2f);
                beatKey.SetCenter(new Vector2(0.5f * Screen.width, 0.5f * Screen.height));
                beatKey.OnInit();
                seq.AddNode(beatKey);

                // Spacing is skipped after the last key, so beginOffset ends on the last judge
                // time. The end callback fires 1.5 s after it, which is 9.8 in the example.
                if (i != (3 - 1))
                {
                    beginOffset += offsetReal;
                }
            }

            ZaldaDor.IHelp.GetEventManager().PushOnce(beginOffset + 1.5f, OnBeatKeyGroupEnd);
        }
        else if(m_activePageIndex == 1)
        {
            const float offset = 2.2f;
            float offsetReal = Mathf.Ceil(offset / second_per_beat) * second_per_beat;
            for (int i = 0; i < 3; i++)
            {
                ZaldaDor.DanceMode.CBeatKeyCouple beatKey = new ZaldaDor.DanceMode.CBeatKeyCouple();
                beatKey.SetJudgeTime(beginOffset);
                beatKey.SetTimeRange(beginOffset - 1f, beginOffset + 1.2f);
                beatKey.SetCenter(new Vector2(0.3f * Screen.width, 0.5f * Screen.height));
                beatKey.SetOffsetOtherX(0.4f);
                beatKey.SetOffsetOtherY(0f);
                beatKey.OnInit();
                seq.AddNode(beatKey);

                if (i != (3 - 1))
                {
                    beginOffset += offsetReal;
                }
            }

            ZaldaDor.IHelp.GetEventManager().PushOnce(beginOffset + 1.5f, OnBeatKeyGroupEnd);
        }
        else if (m_activePageIndex == 2)
        {
            const float offset = 2.9f;
            float offsetReal = Mathf.Ceil(offset / second_per_beat) * second_per_beat;
            for (int i = 0; i < 3; i++)
            {
                // This page also adds three units before every key. Example: from 2.3 with 1 s
                // units and a spacing of ceil(2.9) = 3, the judges are 5.3, 11.3 and 17.3, and the
                // end is at 19.5.
                beginOffset += (3f * second_per_beat);
                ZaldaDor.DanceMode.CBeatKeyFollowDirect beatKey = new ZaldaDor.DanceMode.CBeatKeyFollowDirect();
                beatKey.SetJudgeTime(beginOffset);
                beatKey.SetTimeRange(beginOffset - 1f, beginOffset + 1.9f);
                beatKey.SetCenter(new Vector2(0.725f * Screen.width, 0.5f * Screen.height));
                beatKey.SetPingPongCount(1);
                beatKey.SetTimePerCircle(1.2f);
                beatKey.SetJudgePointCount(5);
                beatKey.SetAngle(180f);
                beatKey.SetLength(300f);
                beatKey.OnInit();
                seq.AddNode(beatKey);

                if (i != (3 - 1))
                {
                    beginOffset += offsetReal;
                }
            }

            ZaldaDor.IHelp.GetEventManager().PushOnce(beginOffset + 2.2f, OnBeatKeyGroupEnd);
        }
        else if (m_activePageIndex == 3)
        {
            // 三个
            const float offset = 3.4f;
            float offsetReal = Mathf.Ceil(offset / second_per_beat) * second_per_beat;
            for (int i = 0; i < 3; i++)
            {
                ZaldaDor.DanceMode.CBeatKeyHold beatKey = new ZaldaDor.DanceMode.CBeatKeyHold();
                beatKey.SetJudgeTime(beginOffset);
                beatKey.SetTimeRange(beginOffset - 1f, beginOffset + 2.4f);
                beatKey.SetCenter(new Vector2(0.5f * Screen.width, 0.5f * Screen.height));
                beatKey.SetJudgePointCount(6);
                beatKey.SetHoldTime(1.2f);
                beatKey.OnInit();
                seq.AddNode(beatKey);

                if (i != (3 - 1))
                {
                    beginOffset += offsetReal;
                }
            }

            // Hold keys get the longest margin, 3 s after the last judge, to match their 2.4 s
            // late window.
            ZaldaDor.IHelp.GetEventManager().PushOnce(beginOffset + 3f, OnBeatKeyGroupEnd);
        }
        else
        {
            // Any index outside 0 to 3 builds no keys and schedules no end callback.
            ZaldaDor.IHelp.GetLogManager().LogConsole("[Error]:Intrduction Error Beatkey Index!!");
        }
    }
}
