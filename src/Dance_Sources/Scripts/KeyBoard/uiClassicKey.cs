/*
 * Runs the classic-mode key panel every frame. It shows or hides the panel from the section state
 * reported by ClassicalKeyLogic. When that logic flags a new active queue, it starts a round. It
 * also slides the ball along its track and pulses the judge point's width. Direction clicks are
 * checked in order against the active key, and the judge click turns the matched count and the
 * timing into a result. A delayed auto-miss event covers the case where no judge click comes.
 * Results go through _ShowKeyResult, which updates the level, pushes the result on, shows the
 * evaluation, plays a sound and may schedule the section submit.
 */
using UnityEngine;

public class uiClassicKey : MonoBehaviour
{
    public Transform m_uiRootBall;
    public Transform m_uiRootOther;
    public GameObject m_uiJudgePoint;
    public GameObject m_uiBall;
    public GameObject m_uiBallBG;
    public GameObject m_uiBallShadow;
    public uiKeyGroup m_keyGroup;
    public GameObject m_uiFinishMove;
    public GameObject m_uiRootLevel;
    public UISprite m_uiLevel;
    public uiKeyEvaluation m_uiKeyEvaluation;
    public GameObject m_effectBeatKey;
    public GameObject m_effectUpKey;
    public GameObject m_effectLeftKey;
    public GameObject m_effectDownKey;
    public GameObject m_effectFinishMove;

    /// <summary>
    /// Judge point widths in local scale units; _RefreshJudgeAreaRange interpolates between these
    /// three within each beat.
    /// </summary>
    public float Min_JudgeScale = 40f;
    public float Mid_JudgeScale = 80f;
    public float Max_JudgeScale = 120f;

    /// <summary>
    /// Computed once, on the first moving frame, from the track length and the queue duration, then
    /// reused for later rounds.
    /// </summary>
    private float           m_ballSpeed;            // 小球移动速度
    /// <summary>
    /// Track length the ball can travel, taken from localScale.x of the background and the ball;
    /// e.g. 400 and 40 give 360, so the ball wraps at plus or minus 180.
    /// </summary>
    private float            m_ballDistance;        // 小球移动范围
    private Vector3         m_ballStartPos;         // 小球起始位置

    /// <summary>
    /// True from the first queue change until the panel is hidden; gates clicks, ball movement and
    /// the judge-area pulse.
    /// </summary>
    private bool      m_bInDancing;
    /// <summary>
    /// Set at each new queue and cleared by a judge click, so the delayed _OnAutoMiss reports a
    /// miss only when the player never judged.
    /// </summary>
    private bool      m_bNeedAutoMiss;

    void Awake()
    {
        m_bInDancing = false;
        m_ballDistance = m_uiBallBG.transform.localScale.x - m_uiBall.transform.localScale.x;
        m_ballSpeed = 0;
        m_ballStartPos = m_uiBall.transform.localPosition;
        // The shadow stays hidden until a judge click marks where the ball was.
        ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_uiBallShadow, false);
    }

    void Update()
    {
        // State is polled from the ClassicalKeyLogic singleton each frame; nothing pushes changes
        // into this component.
        ZaldaDor.Framework.Movie.enumTriggerState curState = ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().GetCurSectionState();
        // The activeInHierarchy checks make _SetUIVisible run once per transition instead of on
        // every frame.
        if (curState == ZaldaDor.Framework.Movie.enumTriggerState.Trigger_BeatKey && 
            !m_uiRootOther.gameObject.activeInHierarchy)
        {
            _SetUIVisible(true);
        }
        if (curState == ZaldaDor.Framework.Movie.enumTriggerState.Trigger_Final || curState == ZaldaDor.Framework.Movie.enumTriggerState.Trigger_None)
        {
            if (m_uiRootOther.gameObject.activeInHierarchy)
            {
                _SetUIVisible(false);
            }
        }
        // The flag is reset here, so each queue change starts exactly one round.
        if (ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().IsActiveQueueIndexChanged)
        {
            ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().IsActiveQueueIndexChanged = false;
            if (!m_bInDancing)
            {
                m_bInDancing = true;
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_uiRootBall, true);
            }
            //每一轮开始，小球回到起始位置
            m_uiBall.transform.localPosition = m_ballStartPos;
            // An empty flag switches all four key effects off.
            _PlayKeyPressEffect(string.Empty);
            m_bNeedAutoMiss = true;
            // The auto-miss delay is the round's JudgeTime plus 0.51 s; _ProcessQueueJudge cancels
            // it if the player judges first.
            ZaldaDor.IHelp.GetEventManager().PushOnce(ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().JudgeTime + 0.51f, this._OnAutoMiss);
            // Lays out the new key set, which also clears lit keys from the previous round.
            m_keyGroup.SetKeysInfo(ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().ActiveKeySet);
        }

        // Both calls return early when no round is running.
        _AdjustJudgePointPostion();
        _RefreshJudgeAreaRange();
    }

    /// <summary>
    /// Dispatches a click by the clicked object's name. Clicks are ignored outside a round, once
    /// the round is judged, or for a null object; unknown names do nothing.
    /// </summary>
    void OnButtonClickProc(GameObject destObj)
    {
        if (!m_bInDancing || ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().IsJudgeAlready ||
            null == destObj)
        {
            return;
        }

        switch (destObj.name)
        {
            case "triggerJudgement":
                _ProcessQueueJudge();
                _PlayKeyPressEffect("beat");
                break;
            case "triggerKeyUp":
                _ProcessKeyPress(ZaldaDor.DanceMode.enumClassicalKeyValue.UP);
                _PlayKeyPressEffect("up");
                break;
            case "triggerKeyLeft":
                _ProcessKeyPress(ZaldaDor.DanceMode.enumClassicalKeyValue.LEFT);
                _PlayKeyPressEffect("left");
                break;
            case "triggerKeyDown":
                _ProcessKeyPress(ZaldaDor.DanceMode.enumClassicalKeyValue.DOWN);
                _PlayKeyPressEffect("down");
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// keyId is the zero-based slot index in the key group.
    /// </summary>
    private void SetKeyResult(int keyId, bool bReult)
    {
        m_keyGroup.SetKeyResult(keyId, bReult);
    }

    /// <summary>
    /// In score mode, when the queue is a finish move, the level digit gives way to the finish-move
    /// banner and its effect. Otherwise the level sprite is "num" plus the level, e.g. level 3
    /// gives "num3".
    /// </summary>
    private void SetLevelNum(int level)
    {
        if (ZaldaDor.DanceMode.CDanceModeManager.PlayMode == ZaldaDor.DanceMode.ENUM_PLAY_MODE.PLAY_MODE_SCORE &&
            ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().IsFinishMoveKey)
        {
            ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_uiRootLevel, false);
            ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_uiFinishMove, true);
            ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_effectFinishMove, true);
        }
        else
        {
            ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_uiRootLevel, true);
            ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_uiFinishMove, false);
            ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_effectFinishMove, false);
            m_uiLevel.spriteName = "num" + level;
        }
    }

    /// <summary>
    /// Keys must be hit in queue order. A correct key advances ActiveKeyIndex and lights its slot;
    /// a wrong key resets progress to 0, redraws the set unlit and flashes the light background.
    /// With no active key, the press does nothing.
    /// </summary>
    private void _ProcessKeyPress(ZaldaDor.DanceMode.enumClassicalKeyValue pressedKeyValue)
    {
        ZaldaDor.DanceMode.ClassicalKeyUnit activeKeyObj = ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().ActiveKeyData;
        if (activeKeyObj != null)
        {
            if (pressedKeyValue == activeKeyObj.KeyValue)
            {
                ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().ActiveKeyIndex++;
                // KeyID counts from 1 here, so KeyID 1 lights slot 0.
                SetKeyResult(activeKeyObj.KeyID - 1, true);
            }
            else
            {
                ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().ActiveKeyIndex = 0;
                m_keyGroup.SetKeysInfo(ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().ActiveKeySet);
                m_keyGroup.SetLightBgVisible(true);
            }
        }
    }

    /// <summary>
    /// A judge click locks further input for the round and cancels the pending auto-miss before
    /// grading.
    /// </summary>
    private void _ProcessQueueJudge()
    {
        ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().IsJudgeAlready = true;
        ZaldaDor.IHelp.GetEventManager().StopEvent(this._OnAutoMiss);
        m_bNeedAutoMiss = false;
        ZaldaDor.DanceMode.enumJudgeResult result = ZaldaDor.DanceMode.enumJudgeResult.KEY_INIT;
        // Timing is graded only when at least one key matched and the index reached
        // ActiveKeyLevel; e.g. level 4 needs 4 correct presses. Otherwise the result is a miss
        // whatever the timing.
        if (ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().ActiveKeyIndex > 0 &&
            ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().ActiveKeyIndex >= ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().ActiveKeyLevel)
        {
            float fTimeToStart = ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().TimeToStart;
            // Offset of the click from the judge moment; GetJudgeValByOffTime maps it to a grade.
            float fOffTime = fTimeToStart - ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().JudgeTime;
            result = ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().GetJudgeValByOffTime(fOffTime);
        }
        else
        {
            result = ZaldaDor.DanceMode.enumJudgeResult.KEY_MISS;
        }

        // The shadow freezes at the ball's position at the click; _OnHideEvaluation hides it
        // later.
        ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_uiBallShadow, true);
        m_uiBallShadow.transform.localPosition = m_uiBall.transform.localPosition;
        _ShowKeyResult(result);
    }

    /// <summary>
    /// Used for both showing and hiding. Both clear the key slots, show NextKeyLevel and clear
    /// effects. Hiding also ends the round, hides the ball and sets IsPartStart. If section data is
    /// pending, hiding submits it at once instead of waiting for the timer.
    /// </summary>
    private void _SetUIVisible(bool visible)
    {
        _HideKeySlot();
        ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_uiRootOther, visible);
        SetLevelNum(ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().NextKeyLevel);
        _PlayKeyPressEffect(string.Empty);
        if (!visible)
        {
            // visible is false on this branch, so this clears m_bInDancing.
            m_bInDancing = visible;
            ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_uiRootBall, visible);
            ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().IsPartStart = true;

            if (ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().IsNeedSendSectionData)
            {
                _OnSendSectionData(false, 0f ,0);
            }
        }
    }

    // 自动完成整个“点”判定操作
    private void _OnAutoMiss(bool firstCall, float fTimeDelta, int userData)
    {
        // Acts only if no judge click cleared the flag. It then locks input as a judge click would
        // and reports a miss.
        if (m_bNeedAutoMiss)
        {
            ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().IsJudgeAlready = true;
            _ShowKeyResult(ZaldaDor.DanceMode.enumJudgeResult.KEY_MISS);
        }
    }

    /// <summary>
    /// TryUsePropItem may replace the result first. KEY_INIT and KEY_MAX count as no result and
    /// change nothing.
    /// </summary>
    private void _ShowKeyResult(ZaldaDor.DanceMode.enumJudgeResult result)
    {
        result = ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().TryUsePropItem(result);
        if (result != ZaldaDor.DanceMode.enumJudgeResult.KEY_INIT && result != ZaldaDor.DanceMode.enumJudgeResult.KEY_MAX)
        {
            _HideKeySlot();
            SetLevelNum(ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().NextKeyLevel);
            ZaldaDor.CRoot.GetInstance().GetDanceManager().GetBeatkeyManager().PushJudgeResult(result, true);
            m_uiKeyEvaluation.SetResult(result);

            if (ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().IsNeedSendSectionData)
            {
                float timeDelay = 3.5f;
                // The submit is scheduled 3.5 s later; hiding the panel may send it sooner, and
                // the flag check in _OnSendSectionData keeps it to one submit.
                ZaldaDor.IHelp.GetEventManager().PushOnce(timeDelay, this._OnSendSectionData);
            }

            // The old hide timer is stopped before a new one is pushed, so back-to-back results
            // restart it. The delay scales with BPMScale: 1.5 s at scale 1, 3 s at scale 2.
            ZaldaDor.IHelp.GetEventManager().StopEvent(this._OnHideEvaluation);
            float fHideTime = 1.5f * ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().BPMScale;
            ZaldaDor.IHelp.GetEventManager().PushOnce(fHideTime, this._OnHideEvaluation, (int)result);

            string res = string.Empty;
            switch (result)
            {
                case ZaldaDor.DanceMode.enumJudgeResult.KEY_PERFECT:
                    // The perfect sound depends on the combo. Combos up to 3 are clamped to 1–3
                    // and play p1 to p3. Above 3, multiples of 5 play p5 and the rest play p4;
                    // e.g. 10 gives p5 and 11 gives p4.
                    int curCombo = ZaldaDor.IHelp.GetBeatKeyManager().GetCombo();
                    if (curCombo <= 3)
                    {
                        res = "Midi/jingdian/p" + Mathf.Clamp(curCombo, 1, 3);
                    }
                    else
                    {
                        if (curCombo % 5 == 0)
                            res = "Midi/jingdian/p5";
                        else
                            res = "Midi/jingdian/p4";
                    }
                    break;
                case ZaldaDor.DanceMode.enumJudgeResult.KEY_COOL:
                    res = "Midi/jingdian/cool";
                    break;
                case ZaldaDor.DanceMode.enumJudgeResult.KEY_HIT:
                    res = "Midi/jingdian/hit";
                    break;
                case ZaldaDor.DanceMode.enumJudgeResult.KEY_MISS:
                    res = "Midi/jingdian/miss";
                    break;
                default:
                    break;
            }
            // Results with no matching case leave res empty and play no sound.
            if (!string.IsNullOrEmpty(res))
            {
                AudioClip clip = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().GetAudioClip(res);
                ZaldaDor.CRoot.GetInstance().GetSoundManager().PlayOnce(clip);
            }
        }
    }

    private void _OnSendSectionData(bool firstCall, float fTimeDelta, int userData)
    {
        // Both the 3.5 s timer and hiding the panel can call this; the flag makes only the first
        // call submit.
        if (!ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().IsNeedSendSectionData)
        {
            return;
        }
        ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().IsNeedSendSectionData = false;
        ZaldaDor.IHelp.GetBeatKeyManager().SubmitCurScoreToServer(ZaldaDor.DanceMode.ClassicalKeyLogic.FakeSectionID);
    }

    private void _OnHideEvaluation(bool firstCall, float fTimeDelta, int userData)
    {
        // Only the ball shadow is hidden here; uiKeyEvaluation hides its own banner.
        ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_uiBallShadow, false);
    }

    // 将键位隐藏
    private void _HideKeySlot()
    {
        m_keyGroup.HideFrame();
    }

    // 调整小球位置
    private void _AdjustJudgePointPostion()
    {
        // m_uiBall is null-checked here, though Awake already read it.
        if (!m_bInDancing || null == m_uiBall)
        {
            return;
        }

        // The speed makes the ball cross the whole track once per queue. For example, a distance
        // of 360, an OneBeatTime of 0.5 and a beat count of 8 give 360 / 4 = 90 units per second.
        if (m_ballSpeed <= 0)
        {
            float fMaxMoveCount = ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().OneBeatTime * ZaldaDor.Common.CLASSICAL_QUEUE_BEAT_COUNT;
            m_ballSpeed = m_ballDistance / fMaxMoveCount;
        }

        // The logic's DeltaTime is used, so the ball stays in step with the logic clock that
        // TimeToStart comes from.
        float deltaTime = ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().DeltaTime;

        float posX = m_uiBall.transform.localPosition.x + m_ballSpeed * deltaTime;
        // The ball wraps around a track centred on 0: with a distance of 360, x = 185 becomes
        // −175.
        if (posX > m_ballDistance / 2)
        {
            posX -= m_ballDistance;
        }
        else if(posX < -(m_ballDistance / 2))
        {
            posX += m_ballDistance;
        }
        ZaldaDor.Framework.Misc.CMiscHelp.SetObjectPositionX(m_uiBall, posX);
    }

    // 刷新判定范围大小
    private void _RefreshJudgeAreaRange()
    {
        if (!m_bInDancing)
        {
            return;
        }

        // The beat index is floor(TimeToStart / OneBeatTime), and the fraction within that beat
        // drives the Lerp. With a beat of 0.5, a TimeToStart of 2.75 gives index 5 and fraction
        // 0.5, so Lerp(40, 120, 0.5) = 80 with the defaults.
        float fTimeToStart = ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().TimeToStart;
        float fOneBeatTime = ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().OneBeatTime;
        int curIdx = Mathf.FloorToInt(fTimeToStart / fOneBeatTime);

        float fJudgeScale = Mid_JudgeScale;
        // Beats 0, 2 and 4 shrink from mid to min; 1, 3 and 7 grow from min to mid; 5 grows to
        // max; 6 falls back to min. Any other index keeps the mid width.
        switch (curIdx)
        {
            case 0:
            case 2:
            case 4:
                fJudgeScale = Mathf.Lerp(Mid_JudgeScale, Min_JudgeScale, (fTimeToStart % fOneBeatTime) / fOneBeatTime);
                break;
            case 1:
            case 3:
            case 7:
                fJudgeScale = Mathf.Lerp(Min_JudgeScale, Mid_JudgeScale, (fTimeToStart % fOneBeatTime) / fOneBeatTime);
                break;
            case 5:
                fJudgeScale = Mathf.Lerp(Min_JudgeScale, Max_JudgeScale, (fTimeToStart % fOneBeatTime) / fOneBeatTime);
                break;
            case 6:
                fJudgeScale = Mathf.Lerp(Max_JudgeScale, Min_JudgeScale, (fTimeToStart % fOneBeatTime) / fOneBeatTime);
                break;
            default:
                break;
        }

        ZaldaDor.Framework.Misc.CMiscHelp.SetObjectScaleX(m_uiJudgePoint, fJudgeScale);
    }

    /// <summary>
    /// "beat", "up", "left" and "down" restart that effect and schedule its switch-off, after 0.55
    /// s for beat and 0.45 s for the others. Any other string, including empty, switches all four
    /// off.
    /// </summary>
    private void _PlayKeyPressEffect(string keyFlag)
    {
        GameObject uiKeyObj = null;
        int keyFlagIdx = -1;
        float fKeyPlayTime = 0.45f;
        switch (keyFlag)
        {
            case "beat":
                uiKeyObj = m_effectBeatKey;
                keyFlagIdx = 0;
                fKeyPlayTime = 0.55f;
                break;
            case "up":
                uiKeyObj = m_effectUpKey;
                keyFlagIdx = 1;
                break;
            case "left":
                uiKeyObj = m_effectLeftKey;
                keyFlagIdx = 2;
                break;
            case "down":
                uiKeyObj = m_effectDownKey;
                keyFlagIdx = 3;
                break;
            default:
                break;
        }

        if (null != uiKeyObj)
        {
            // All four effects share one _OnEffectPlayEnd timer, so stopping it first leaves only
            // the latest press's switch-off pending.
            ZaldaDor.IHelp.GetEventManager().StopEvent(this._OnEffectPlayEnd);
            // Deactivating before activating restarts an effect that is already showing.
            ZaldaDor.Framework.Misc.CMiscHelp.SetActive(uiKeyObj, false);
            ZaldaDor.Framework.Misc.CMiscHelp.SetActive(uiKeyObj, true);
            ZaldaDor.IHelp.GetEventManager().PushOnce(fKeyPlayTime, this._OnEffectPlayEnd, keyFlagIdx);
        }
        else
        {
            ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_effectBeatKey, false);
            ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_effectUpKey, false);
            ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_effectLeftKey, false);
            ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_effectDownKey, false);
        }
    }

    /// <summary>
    /// userData is the index set in _PlayKeyPressEffect: 0 beat, 1 up, 2 left, 3 down.
    /// </summary>
    private void _OnEffectPlayEnd(bool firstCall, float fTimeDelta, int userData)
    {
        switch (userData)
        {
            case 0:
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_effectBeatKey, false);
                break;
            case 1:
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_effectUpKey, false);
                break;
            case 2:
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_effectLeftKey, false);
                break;
            case 3:
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_effectDownKey, false);
                break;
            default:
                break;
        }
    }
};
