/*
 * Drives the heads-up display during a dance round. Each frame, Update refreshes the score digits,
 * the section or remaining-time bar and the combo counter, then checks for a new system broadcast.
 * While a broadcast starts or ends, it slides the score bar. Start picks the panel for the current
 * play mode, loads an extra key prefab in classic key mode, measures the combo digit sprite and
 * registers show-time callbacks. Broadcast movement state lives in static fields: OnInit,
 * UpdateSystemBroadCast and OnSystemBroadCastEnd reset it, and _AdjustScoreBarPos advances it
 * until the slide ends.
 */
using UnityEngine;
using System.Collections.Generic;

using ZaldaDor;
using ZaldaDor.DanceMode;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Scene;

/// <summary>
/// The public fields are Inspector references that must be assigned before Start and Update run,
/// because most of them are used without a null check.
/// </summary>
public class CGameDancing : MonoBehaviour {

    #region UI对象
    /// <summary>
    /// There is one panel per play mode; Start enables only the one that matches PlayMode, and only
    /// when the main type is normal.
    /// </summary>
    public GameObject m_ModeNormal = null;
    public GameObject m_ModeHeart = null;
    public GameObject m_ModeScore = null;

    /// <summary>
    /// The crown and section roots show in non-score modes, while the time root and m_musicTime
    /// show in score mode.
    /// </summary>
    public GameObject m_rootCrown = null;
    public GameObject m_rootTime = null;
    public UILabel m_musicTime = null;

    public GameObject m_rootSection = null;
    /// <summary>
    /// m_SectionStep is a progress bar whose X scale runs from 1 to 960; m_MyScore is the first
    /// score digit and the template that UpdateScore clones for extra digits.
    /// </summary>
    public UISprite m_CurSection = null;
    public UISprite m_MaxSection = null;
    public UISprite m_MyScore = null;
    public UISprite m_SectionStep = null;

    /// <summary>
    /// m_ComboRoot slides on X as the combo appears or vanishes; GetComboStep chooses which of the
    /// three level variants is visible.
    /// </summary>
    public Transform m_ComboRoot = null;
    public Transform m_ComboLevel0 = null;
    public Transform m_ComboLevel1 = null;
    public Transform m_ComboLevel2 = null;

    public Transform m_ComboRateRoot = null;
    /// <summary>
    /// These show the score ratio as two digits: m_ComboRate0 holds the ones and m_ComboRate1 holds
    /// the tens.
    /// </summary>
    public UISprite m_ComboRate0 = null;
    public UISprite m_ComboRate1 = null;

    public Transform m_ShowTime = null;

    /// <summary>
    /// These transforms move vertically between Y 0 and Y 34 while a broadcast slides in or out.
    /// </summary>
    public Transform[] m_ScoreRoot = null;
    #endregion


    /// <summary>
    /// Holds the score digit sprites, with m_MyScore at index 0; the list only grows as the score
    /// gains digits.
    /// </summary>
    private List<UISprite> m_ListScores = null;

    /// <summary>
    /// Holds the panel that SetActiveDanceMode returns; it stays null when the main type is not
    /// normal.
    /// </summary>
    GameObject m_targetDanceMode = null;
    GameObject m_KeyClassical = null;

    /// <summary>
    /// Sets the duration in seconds of the score bar slide and also the window for the combo pop
    /// animation.
    /// </summary>
    static readonly float CHANGE_HEIGHT_TIME = 0.4f;
    static bool s_IsMoveUp = true;
    /// <summary>
    /// Holds extra transforms, registered through AddBroadTransform, that get the same Y as the
    /// score bar.
    /// </summary>
    private List<Transform> m_broadControlerList = null;

    // Combo Effect
    int m_LastScore = 0;
    /// <summary>
    /// Together with the trigger time, this restarts the pop animation whenever the combo value
    /// changes.
    /// </summary>
    int m_LastComboVal = 0;
    float m_LastComboTriggerTime = 0.0f;

    /// <summary>
    /// Stores the width and height of the COMBO_1 atlas image, used as the base scale for every
    /// combo digit.
    /// </summary>
    Vector2 m_v2ComboNum = Vector2.zero;
    float m_lastZero = 0.0f;
    /// <summary>
    /// Starts at -1 so that early frames count as long past a non-zero combo. For example, at
    /// elapsed 0.1 the gap is 1.1, which exceeds 0.3, so nothing slides out.
    /// </summary>
    float m_lastNotZero = -1.0f;
    /// <summary>
    /// Starts at -1 so the first ratio above a combo of 1 always writes the bonus sprites.
    /// </summary>
    int m_lastComboPower = -1;
    /// <summary>
    /// Is false while the PVE guide is shown, which freezes the combo display.
    /// </summary>
    bool m_bEnableUpdateCombo = true;
    

    private void Awake() {

        m_bEnableUpdateCombo = true;

        m_lastComboPower = -1;
        m_LastComboVal = 0;
        m_LastComboTriggerTime = 0.0f;

        m_lastZero = 0.0f;
        m_lastNotZero = -1.0f;

        m_LastScore = 0;
        m_ListScores = new List<UISprite>();
        // Seeds the list with the template so that UpdateScore can clone and position the next
        // digit from index i-1.
        m_ListScores.Add(m_MyScore);

        m_v2ComboNum = Vector2.zero;

        // Keeps any transforms that AddBroadTransform registered earlier.
        if (null == m_broadControlerList) {
            m_broadControlerList = new List<Transform>();
        }
    }

    private void Start() {

        ENUM_PLAY_MODE playModel = CDanceModeManager.PlayMode;
        if (CDanceModeManager.s_main_Type == ENUM_MAIN_TYPE.MAIN_TYPE_NORMAL) {

            CMiscHelp.SetActive(m_ModeNormal, ENUM_PLAY_MODE.PLAY_MODE_NORMAL == playModel);
            CMiscHelp.SetActive(m_ModeHeart, ENUM_PLAY_MODE.PLAY_MODE_HEART == playModel);
            CMiscHelp.SetActive(m_ModeScore, ENUM_PLAY_MODE.PLAY_MODE_SCORE == playModel);
        }

        // In classic key mode the combo rate is hidden by UpdateMyCombo, and this extra key prefab
        // is placed beside the mode panels.
        if (CDanceModeManager.KeyMode == ENUM_KEY_MODE.KEY_MODE_CLASSICS) {

            var obj = IResourceManager.GetInstance().GetGameObj("ui/beatkey/New Anjian/BeatKeyClassical");
            m_KeyClassical = CMiscHelp.Instantiate(obj) as GameObject;
            if (null != m_KeyClassical) {

                // Requires m_ModeNormal to be assigned even when another play mode is active.
                m_KeyClassical.transform.parent = m_ModeNormal.transform.parent;
                m_KeyClassical.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
                m_KeyClassical.transform.localRotation = Quaternion.identity;
                m_KeyClassical.transform.localScale = Vector3.one;

                m_KeyClassical.name = "BeatKeyClassical";
                m_KeyClassical.SetActive(true);
            }
        }

        // SetActiveDanceMode only returns the panel; OnInit and OnSectionResult are what activate
        // it.
        m_targetDanceMode = SetActiveDanceMode(CDanceModeManager.PlayMode);

        Rect rcRes = new Rect();
        // Reads the digit size once so that per-frame scaling needs no atlas lookup.
        CUIAtlasHelp.GetImageRect(ref rcRes, "ui/GameStage/gameStage", "COMBO_1");
        m_v2ComboNum.x = rcRes.width;
        m_v2ComboNum.y = rcRes.height;

        // The banner stays hidden until show time; the two callbacks then drive it through delayed
        // events.
        CMiscHelp.SetActive(m_ShowTime, false);
        CSceneEffectManager.GetInstance().RegisterDefaultTimeCallback(OnDefaultEffect);
        CSceneEffectManager.GetInstance().RegisterShowTimeCallback(OnShowTime);
    }

    /// <summary>
    /// Returns the panel for the mode without changing its active state; it returns null for other
    /// main types or unknown modes.
    /// </summary>
    GameObject SetActiveDanceMode(ENUM_PLAY_MODE danceMode) {

        if (CDanceModeManager.s_main_Type == ENUM_MAIN_TYPE.MAIN_TYPE_NORMAL) {
            switch (danceMode) {
                case ENUM_PLAY_MODE.PLAY_MODE_NORMAL: return m_ModeNormal;
                case ENUM_PLAY_MODE.PLAY_MODE_HEART: return m_ModeHeart;
                case ENUM_PLAY_MODE.PLAY_MODE_SCORE: return m_ModeScore;
            }
        }

        return null;
    }

    // OnDefaultTime
    void OnDefaultEffect(float fTimeDuration)
    {
        // UI: ShowTime
        m_ShowTime.gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits 0.15 s before the banner appears.
    /// </summary>
    void OnShowTime(float fTimeDuration)
    {
        IHelp.GetEventManager().PushOnce(0.15f, OnUIShowTimeStart);
    }

    /// <summary>
    /// Restarts the banner animation and hides it 4.2 s later, so it is visible from about 0.15 s
    /// to 4.35 s after show time begins.
    /// </summary>
    void OnUIShowTimeStart(bool firstCall, float fTimeDelta, int userData)
    {
        CMiscHelp.ResetAnim(m_ShowTime.gameObject);
        m_ShowTime.gameObject.SetActive(true);

        IHelp.GetEventManager().PushOnce(4.2f, OnUIShowTimeEnd);
    }

    void OnUIShowTimeEnd(bool firstCall, float fTimeDelta, int userData)
    {
        // Unity's overloaded null check also catches a banner destroyed before the delayed event
        // fires.
        if (null != m_ShowTime) {
            m_ShowTime.gameObject.SetActive(false);
        }
    }


    public void AddBroadTransform(Transform trans)
    {
        if (null == m_broadControlerList)
        {
            m_broadControlerList = new List<Transform>();
        }
        // Ignores duplicates, so a transform registered twice is still moved only once per frame.
        if (!m_broadControlerList.Contains(trans))
        {
            m_broadControlerList.Add(trans);
        }
    }

    /// <summary>
    /// Resolves the mode panel lazily if Start has not set it, enables it and forwards OnInit to
    /// it.
    /// </summary>
    void OnInit() {

        // Init DancDemandMode
        if (null == m_targetDanceMode) {
            m_targetDanceMode = SetActiveDanceMode(CDanceModeManager.PlayMode);
        }
        if (null != m_targetDanceMode) {
            CMiscHelp.SetActive(m_targetDanceMode, true);
            m_targetDanceMode.SendMessage("OnInit", SendMessageOptions.DontRequireReceiver);
        }

        //同步开始播报
        if (CSystemBroadCast.GetInstance().IsPlaying())
        {
            Vector3 from = Vector3.zero;
            Vector3 to = Vector3.zero;

            float halfW = 0.5f * Screen.width;
            float halfH = 0.5f * Screen.height;

            float realScaleX = CAppOSHelp.GetRealScaleX();
            float realScaleY = CAppOSHelp.GetRealScaleY();
            float min = Mathf.Min(realScaleX, realScaleY);
            float offset = 320;
            // Coordinates are relative to the screen centre. For example, on a 1280x720 screen at
            // scale 1 the path runs from (-320, -345) to (320, -345) at Z -8.
            from.Set(-halfW + offset * realScaleX, -halfH + 15.0f * min, -8.0f);
            to.Set(halfW - offset * realScaleX, -halfH + 15.0f * min, -8.0f);

            s_NeedMove = true;
            s_IsMoveUp = true;
            s_TimeElapsed = 0.0f;

            CSystemBroadCast.GetInstance().TryMove(from, to, OnCallSystemBroadCastEnd);
        }
    }

    /// <summary>
    /// Switches the current scene model between solid and non-solid by message name; nothing
    /// happens if there is no scene object.
    /// </summary>
    void OnClkEnableScene(bool bCheck) {

        CSceneModelObj scenObj = IHelp.GetSceneManager().GetSceneObj();
        Transform trans = (null != scenObj)? scenObj.GetTransform() : null;

        if (null != trans) {
            trans.SendMessage(bCheck ? "EnableSolid" : "DisableSolid",SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Follows the same lazy panel resolution as OnInit, but forwards OnSectionResult.
    /// </summary>
    void OnSectionResult() {

        // Init DancDemandMode
        if (null == m_targetDanceMode) {
            m_targetDanceMode = SetActiveDanceMode(CDanceModeManager.PlayMode);
        }
        if (null != m_targetDanceMode) {
            CMiscHelp.SetActive(m_targetDanceMode, true);
            m_targetDanceMode.SendMessage("OnSectionResult", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Is static so it can be passed as the broadcast end callback; it finds this HUD by the name
    /// GameDancing under the UI camera.
    /// </summary>
    static void OnCallSystemBroadCastEnd()
    {
        Transform trans = CMiscHelp.FindTransFromUICamera("GameDancing");
        if (null != trans) {
            trans.SendMessage("OnSystemBroadCastEnd", SendMessageOptions.DontRequireReceiver);
        }
    }
    /// <summary>
    /// Starts lowering the score bar from 34 back to 0.
    /// </summary>
    void OnSystemBroadCastEnd()
    {
        s_NeedMove = true;
        s_IsMoveUp = false;
        s_TimeElapsed = 0.0f;
    }
    /// <summary>
    /// Runs every frame. When a new broadcast is valid, this starts it through Invok with a
    /// 300-unit inset (OnInit uses 320 and TryMove) and raises the score bar.
    /// </summary>
    void UpdateSystemBroadCast()
    {
        //播放广播
        if (CSystemBroadCast.GetInstance().IfShowValid())
        {
            Vector3 from = Vector3.zero;
            Vector3 to = Vector3.zero;

            float halfW = 0.5f * Screen.width;
            float halfH = 0.5f * Screen.height;

            float realScaleX = CAppOSHelp.GetRealScaleX();
            float realScaleY = CAppOSHelp.GetRealScaleY();
            float min = Mathf.Min(realScaleX, realScaleY);
            float offset = 300;
            from.Set(-halfW + offset * realScaleX, -halfH + 15.0f * min, -8.0f);
            to.Set(halfW - offset * realScaleX, -halfH + 15.0f * min, -8.0f);

            s_NeedMove = true;
            s_IsMoveUp = true;
            s_TimeElapsed = 0.0f;

            CSystemBroadCast.GetInstance().Invok(from, to, true, OnCallSystemBroadCastEnd);
        }
    }

    void Update() {

        // Check
        if (IHelp.GetBeatKeyManager() == null) {
            // Skips all HUD updates until a beat key manager exists; UpdateMyCombo relies on this
            // check.
            return;
        }

        UpdateScore();
        UpdateMusicSection();
        UpdateMyCombo();
        UpdateSystemBroadCast();

        // The slide runs only after a broadcast start or end sets s_NeedMove.
        if (s_NeedMove) {
            _AdjustScoreBarPos(Time.deltaTime);
        }
    }

    void UpdateMusicSection() {

        // Score mode shows the remaining time of the musicSection sequence; other modes show the
        // current and total section icons.
        if (CDanceModeManager.PlayMode == ENUM_PLAY_MODE.PLAY_MODE_SCORE) {

            CMiscHelp.SetActive(m_rootCrown, false);
            CMiscHelp.SetActive(m_rootTime, true);
            CMiscHelp.SetActive(m_rootSection, false);

            float fromTime = 0.0f;
            float toTime = 0.0f;
            IHelp.GetMovieSystem().GetSequenceTimeRange("musicSection", ref fromTime, ref toTime);
            float curTime = IHelp.GetMovieSystem().Tell();
            float fCurTimeRate = 0.0f;
            string strRemain = "0:00";
            // For example, with toTime 185 and curTime 60 the rate is 0.324 and the label reads
            // 2:05. With toTime 0 or curTime past the end, the label reads 0:00 and the bar clamps
            // to 1.
            if (0.0f < toTime && curTime <= toTime) {
                fCurTimeRate = (curTime / toTime);
                float fSub = toTime - curTime;
                int min = Mathf.FloorToInt(fSub / 60.0f);
                int sec = Mathf.FloorToInt(fSub % 60.0f);
                strRemain = string.Format("{0}:{1:D2}", min, sec);
            }
            CMiscHelp.SetObjectScaleX(m_SectionStep.gameObject, Mathf.Clamp(960.0f * fCurTimeRate, 1.0f, 960.0f));

            m_musicTime.text = strRemain;
        }
        else {

            CMiscHelp.SetActive(m_rootCrown, true);
            CMiscHelp.SetActive(m_rootTime, false);
            CMiscHelp.SetActive(m_rootSection, true);

            // Cur MusicSection
            int curIndex = CDanceModeManager.GetDanceModeIns().GetSectionIndex();
            int count = CDanceModeManager.GetDanceModeIns().GetSectionCount();
            // The section index is zero-based, so index 0 shows icon_1.
            m_CurSection.spriteName = "icon_" + (curIndex + 1).ToString();
            m_MaxSection.spriteName = "icon_" + (count).ToString();

            // Cur MusicSection Time
            float curTimeRate = 0.0f;
            float curTime = 0.0f;
            float totalTime = 0.0f;
            // If no section time is available, the rate stays 0 and the bar clamps to its minimum
            // width of 1.
            if (CBeatKeyManager.GetSectionTime(curIndex, ref curTime, ref totalTime)) {
                curTimeRate = (curTime / totalTime);
            }
            CMiscHelp.SetObjectScaleX(m_SectionStep.gameObject, Mathf.Clamp(960.0f * curTimeRate, 1.0f, 960.0f));
        }
    }

    void UpdateScore() {

        // Check
        if (IHelp.GetBeatKeyManager() == null) {
            return;
        }

        // Get
        int mScore = IHelp.GetBeatKeyManager().GetCtrlNode().GetScore();
        // Rebuilds the digits only when the score changes.
        if (m_LastScore != mScore)
        {
            m_LastScore = mScore;
            // Each character of the score becomes a sprite name; a score of 1234, for instance,
            // sets the digits to 1, 2, 3 and 4.
            char[] fScoreList = m_LastScore.ToString().ToCharArray();

            for (int i = 0; i < fScoreList.Length; i++) {

                // Clones the template for each missing digit. Each clone takes the previous
                // digit's X plus the clone's X scale, so the digits line up left to right.
                if (m_ListScores.Count <= i) {
                    GameObject goScore = CMiscHelp.Instantiate(m_MyScore.gameObject) as GameObject;
                    goScore.name = "Sprite" + (i + 1).ToString();
                    goScore.transform.parent = m_ListScores[0].transform.parent;

                    goScore.transform.localScale = m_ListScores[0].transform.localScale;
                    goScore.transform.localRotation = m_ListScores[0].transform.localRotation;
                    Vector3 newPos = new Vector3(m_ListScores[i - 1].transform.localPosition.x + goScore.transform.localScale.x, m_ListScores[0].transform.localPosition.y, m_ListScores[0].transform.localPosition.z);
                    goScore.transform.localPosition = newPos;

                    UISprite mSprite = goScore.GetComponent<UISprite>();
                    m_ListScores.Add(mSprite);
                }

                m_ListScores[i].spriteName = fScoreList[i].ToString();
            }
        }
    }

    void UpdateMyCombo() {
        
        // When disabled, only the rate root is hidden; the combo root keeps whatever state it had.
        if(!m_bEnableUpdateCombo || CDanceModeManager.KeyMode == ENUM_KEY_MODE.KEY_MODE_CLASSICS) {
            m_ComboRateRoot.gameObject.SetActive(false);
            return;
        }

        // elapsed
        float elapsed = CRoot.GetInstance().Tell();

        // Check
        int sCombo = (IHelp.GetBeatKeyManager()!=null) ? IHelp.GetBeatKeyManager().GetCombo() : 0;

        // save last zero / non zero
        if (0 >= sCombo) {
            m_lastZero = elapsed;
        }
        else {
            m_lastNotZero = elapsed;
        }

        // During show time the combo is hidden and the last value is reset, so the pop replays
        // when the combo returns.
        if (CSceneEffectManager.GetInstance().IsInShowTime()) {

            m_ComboRoot.gameObject.SetActive(false);
            m_LastComboVal = 0;
            m_LastComboTriggerTime = elapsed;
            return;
        }

        m_ComboRoot.gameObject.SetActive(true);

        // Update ComboRate
        if (1 < sCombo) {
            m_ComboRateRoot.gameObject.SetActive(true);
            // Changes the bonus sprites only when the ratio changes. For example, a ratio of 15
            // gives bonus5 in the ones slot and bonus1 in the tens slot.
            int baseVal = CDanceScoreRatio.GetInstance().GetSelfScoreRatio(sCombo);
            if (baseVal != m_lastComboPower) {
                m_lastComboPower = baseVal;

                int base0 = m_lastComboPower % 10;
                int base1 = m_lastComboPower / 10;

                m_ComboRate0.spriteName = "bonus" + base0.ToString();
                m_ComboRate1.spriteName = "bonus" + base1.ToString();
            }
        }
        else {
            m_ComboRateRoot.gameObject.SetActive(false);
        }

        // prefix
        string prefix = "COMBO";
        // Step 0 uses the COMBOa_ prefix, step 1 uses COMBO_ and every other step uses COMBOc_;
        // exactly one level transform is left active.
        int step = IHelp.GetBeatKeyManager().GetComboStep();
        Transform curComboLevel = null;
        if (0 == step) {
            prefix += "a_";
            m_ComboLevel1.gameObject.SetActive(false);
            m_ComboLevel2.gameObject.SetActive(false);
            m_ComboLevel0.gameObject.SetActive(true);
            curComboLevel = m_ComboLevel0;
        }
        else if (1 == step) {
            prefix += "_";
            m_ComboLevel0.gameObject.SetActive(false);
            m_ComboLevel2.gameObject.SetActive(false);
            m_ComboLevel1.gameObject.SetActive(true);
            curComboLevel = m_ComboLevel1;
        }
        else {
            prefix += "c_";
            m_ComboLevel0.gameObject.SetActive(false);
            m_ComboLevel1.gameObject.SetActive(false);
            m_ComboLevel2.gameObject.SetActive(true);
            curComboLevel = m_ComboLevel2;
        }

        // Static
        UISprite spriteCp = curComboLevel.Find("comboStatic").GetComponent<UISprite>();

        // Radix
        UISprite spriteW = curComboLevel.Find("combo0").GetComponent<UISprite>();
        UISprite spriteD = curComboLevel.Find("combo1").GetComponent<UISprite>();
        UISprite spriteC = curComboLevel.Find("combo2").GetComponent<UISprite>();

        // Update ComboVal
        if (0 >= sCombo) {

            // NotZero
            float notZero = elapsed - m_lastNotZero;
            // For 0.3 s after the combo drops to zero, this shows COMBO_0 and slides the root from
            // X 0 to X -220. At 0.15 s, for example, X is -110.
            if (0.3f > notZero) {
                spriteCp.gameObject.SetActive(true);
                spriteW.gameObject.SetActive(false);
                spriteD.gameObject.SetActive(false);
                spriteC.gameObject.SetActive(true);
                spriteC.spriteName = "COMBO_0";
                Vector3 pos = m_ComboRoot.localPosition;
                pos.x = Mathf.Lerp(0.0f, -220.0f, notZero / 0.3f);
                m_ComboRoot.localPosition = pos;
            }
            else {
                spriteCp.gameObject.SetActive(false);
                spriteW.gameObject.SetActive(false);
                spriteD.gameObject.SetActive(false);
                spriteC.gameObject.SetActive(false);
            }

        }
        else {

            // static
            spriteCp.gameObject.SetActive(true);

            float zero = elapsed - m_lastZero;
            // Slides the root back in from X -220 to X 0 over 0.3 s after the last zero frame.
            if (0.3f > zero) {
                Vector3 pos = m_ComboRoot.localPosition;
                pos.x = Mathf.Lerp(-220.0f, 0.0f, zero / 0.3f);
                m_ComboRoot.localPosition = pos;
            }
            else {
                Vector3 pos = m_ComboRoot.localPosition;
                pos.x = 0.0f;
                m_ComboRoot.localPosition = pos;
            }

            // check
            if (m_LastComboVal != sCombo) {
                m_LastComboVal = sCombo;
                m_LastComboTriggerTime = elapsed;
            }

            // update
            float fTime = elapsed - m_LastComboTriggerTime;
            // The pop lasts 0.24 s, which is 0.6 of the 0.4 s window. During it the digits
            // ping-pong from scale 1 up to 1.2 on X and 1.6 on Y, then settle at 1.
            float fTimeRate = Mathf.Clamp(fTime / CHANGE_HEIGHT_TIME, 0.0f, 1.0f);

            float fScaleRateX = ((0.6f <= fTimeRate) ? 1.0f : CMathHelp.GetPingPong(1.0f, 1.2f, fTimeRate / 0.6f));
            float fScaleRateY = ((0.6f <= fTimeRate) ? 1.0f : CMathHelp.GetPingPong(1.0f, 1.6f, fTimeRate / 0.6f));

            // Count
            int radixW = sCombo % 10;
            int radixD = (sCombo / 10) % 10;
            int radixC = sCombo / 100;

            float tPositionX = 0.0f;
            Vector3 scaleVec3 = Vector3.zero;
            scaleVec3.x = fScaleRateX * m_v2ComboNum.x;
            scaleVec3.y = fScaleRateY * m_v2ComboNum.y;
            scaleVec3.z = 1.0f;
            // spriteC always holds the leading digit and keeps its own X. Each following digit
            // sits one digit width minus 4 further right, so with width 40 they sit at +36 and
            // +72.
            if (1 <= radixC) {

                spriteC.gameObject.SetActive(true);
                spriteC.spriteName = prefix + (radixC).ToString();
                spriteC.transform.localScale = scaleVec3;
                tPositionX = spriteC.transform.localPosition.x + scaleVec3.x - 4.0f;

                spriteD.gameObject.SetActive(true);
                spriteD.spriteName = prefix + radixD.ToString();
                spriteD.transform.localScale = scaleVec3;
                Vector3 pos = spriteD.transform.localPosition;
                pos.x = tPositionX;
                spriteD.transform.localPosition = pos;
                tPositionX += scaleVec3.x;
                tPositionX -= 4.0f;

                spriteW.gameObject.SetActive(true);
                spriteW.spriteName = prefix + radixW.ToString();
                spriteW.transform.localScale = scaleVec3;
                Vector3 pos1 = spriteW.transform.localPosition;
                pos1.x = tPositionX;
                spriteW.transform.localPosition = pos1;
            }
            else if (1 <= radixD) {

                spriteC.gameObject.SetActive(true);
                spriteC.spriteName = prefix + radixD.ToString();
                spriteC.transform.localScale = scaleVec3;
                tPositionX = spriteC.transform.localPosition.x + scaleVec3.x - 4.0f;

                spriteD.gameObject.SetActive(true);
                spriteD.spriteName = prefix + radixW.ToString();
                spriteD.transform.localScale = scaleVec3;
                Vector3 pos = spriteD.transform.localPosition;
                pos.x = tPositionX;
                spriteD.transform.localPosition = pos;

                spriteW.gameObject.SetActive(false);
            }
            else {

                // A single-digit combo uses only the C slot.
                spriteC.gameObject.SetActive(true);
                spriteC.spriteName = prefix + radixW.ToString();
                spriteC.transform.localScale = scaleVec3;

                spriteD.gameObject.SetActive(false);
                spriteW.gameObject.SetActive(false);
            }

        }

    }

    /// <summary>
    /// Shows only the static combo label on level 0 and stops UpdateMyCombo from changing it until
    /// OnEndPVEGuide.
    /// </summary>
    public void OnBeginPVEGuide() {
        m_ComboRoot.gameObject.SetActive(true);
        m_ComboLevel1.gameObject.SetActive(false);
        m_ComboLevel2.gameObject.SetActive(false);
        m_ComboLevel0.gameObject.SetActive(true);
        m_bEnableUpdateCombo = false;

        m_ComboLevel0.Find("comboStatic").gameObject.SetActive(true);
        m_ComboLevel0.Find("combo0").gameObject.SetActive(false);
        m_ComboLevel0.Find("combo1").gameObject.SetActive(false);
        m_ComboLevel0.Find("combo2").gameObject.SetActive(false);
    }
    /// <summary>
    /// Resumes the PVE stage, hides the combo and lets per-frame combo updates run again.
    /// </summary>
    void OnEndPVEGuide() {
        GameStagePVE.ResumePVE();
        m_ComboRoot.gameObject.SetActive(false);
        m_bEnableUpdateCombo = true;
    }

    /// <summary>
    /// These are static, so every instance shares them and they keep their values across scene
    /// loads.
    /// </summary>
    static bool s_NeedMove = false;
    static float s_TimeElapsed = 0.0f;

    void _AdjustScoreBarPos(float deltaTime)
    {
        // Returns before advancing the timer, so s_NeedMove stays true while m_ScoreRoot is null.
        if (null == m_ScoreRoot)
        {
            return;
        }
        s_TimeElapsed += deltaTime;

        float fStartPosY = 34.0f;
        float fEndPosY = 0.0f;
        if (s_IsMoveUp)
        {
            fStartPosY = 0.0f;
            fEndPosY = 34.0f;
        }
        float fTimeRate = s_TimeElapsed / CHANGE_HEIGHT_TIME;
        // Mathf.Lerp clamps its rate, so at 0.4 s or later the result equals the end value exactly
        // and the slide stops. Moving up at 0.1 s, for example, gives Y 8.5.
        float fPosY = Mathf.Lerp(fStartPosY, fEndPosY, fTimeRate);
        if (fPosY == fEndPosY)
        {
            s_NeedMove = false;
        }

        float endPosY = Mathf.Clamp(fPosY, 0.0f, 34.0f);
        int length = m_ScoreRoot.Length;
        for (int i = 0; i < length; ++i)
        {
            Transform trans = m_ScoreRoot[i];
            if (null == trans)
            {
                continue;
            }
            CMiscHelp.SetObjectPositionY(trans.gameObject, endPosY);
        }
        // System broad cast
        if (null != m_broadControlerList)
        {
            for (int i = 0; i < m_broadControlerList.Count; ++i)
            {
                Transform trans = m_broadControlerList[i];
                if (null != trans)
                {
                    CMiscHelp.SetObjectPositionY(trans.gameObject, endPosY);
                }
            }
        }
    }
}
