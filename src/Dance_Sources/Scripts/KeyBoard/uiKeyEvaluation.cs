/*
 * Shows the judgement banner for one result. A perfect uses its own root, with combo digits and a
 * bonus ratio; cool, hit and miss share a second root. Each shown result schedules a hide after
 * 1.5 × BPMScale seconds, which calls SetResult with KEY_INIT to turn both roots off. HideResult
 * separately plays a "disappear" clip on the matching root if one exists. uiClassicKey calls the
 * one-argument SetResult, which reads the current combo for perfects.
 */
using UnityEngine;

public class uiKeyEvaluation : MonoBehaviour
{
    public Transform m_rootPerfect;
    public UISprite m_perfectLightEffect;
    public UISprite m_perfectResult;
    public Transform m_perfectCount;
    public UISprite m_count100;
    public UISprite m_count10;
    public UISprite m_count1;
    public Transform m_perfectRatio;
    public UISprite m_ratioInteger;
    public UISprite m_ratioDigital;

    public Transform m_rootOther;
    public UISprite m_otherLightEffect;
    public UISprite m_otherResult;

    /// <summary>
    /// Kept so the hide timer can carry the shown result as its user data.
    /// </summary>
    private ZaldaDor.DanceMode.enumJudgeResult m_Result;

    public void SetResult(ZaldaDor.DanceMode.enumJudgeResult result)
    {
        // Results other than perfect pass 0; only the perfect branch reads the count.
        int perfectCount = 0;
        if (result == ZaldaDor.DanceMode.enumJudgeResult.KEY_PERFECT)
        {
            perfectCount = ZaldaDor.IHelp.GetBeatKeyManager().GetCombo();
        }
        SetResult(result, perfectCount);
    }

    public void SetResult(ZaldaDor.DanceMode.enumJudgeResult result, int perfectCount)
    {
        // The animation on this result's root is disabled before the banner is redrawn, so a
        // disappear clip started by HideResult stops.
        Animation animObj = _GetAnimComponent(result);
        if (null != animObj)
        {
            animObj.enabled = false;
        }
        m_Result = result;
        switch (result)
        {
            // INIT and MAX mean no result: both roots go off and no hide timer is scheduled.
            case ZaldaDor.DanceMode.enumJudgeResult.KEY_INIT:
            case ZaldaDor.DanceMode.enumJudgeResult.KEY_MAX:
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_rootPerfect, false);
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_rootOther, false);
                break;
            case ZaldaDor.DanceMode.enumJudgeResult.KEY_PERFECT:
                {
                    ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_rootPerfect, true);
                    ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_rootOther, false);
                    // Every shown result restarts the hide timer.
                    _FireHideProc();
                    m_perfectLightEffect.spriteName = _GetEffectRes(result);
                    m_perfectResult.spriteName = _GetResultRes(result);
                    _RefreshPerfectCount(perfectCount);
                    _RefreshPerfectRatio(perfectCount);
                    ZaldaDor.Framework.Misc.CMiscHelp.ResetAnim(m_rootPerfect.gameObject);
                }
                break;
            default:
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_rootPerfect, false);
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_rootOther, true);
                _FireHideProc();
                m_otherLightEffect.spriteName = _GetEffectRes(result);
                m_otherResult.spriteName = _GetResultRes(result);
                ZaldaDor.Framework.Misc.CMiscHelp.ResetAnim(m_rootOther.gameObject);
                break;
        }
    }

    public void HideResult(ZaldaDor.DanceMode.enumJudgeResult result)
    {
        Animation animObj = _GetAnimComponent(result);
        // Returns without effect when the root has no Animation or no clip named "disappear".
        AnimationClip disappearClip = null != animObj ? animObj.GetClip("disappear") : null;
        if (null == disappearClip)
        {
            return;
        }
        // WrapMode.Once makes the clip play a single time instead of looping.
        disappearClip.wrapMode = WrapMode.Once;
        animObj.enabled = true;
        animObj.Play(disappearClip.name);
    }

    private string _GetEffectRes(ZaldaDor.DanceMode.enumJudgeResult result)
    {
        switch (result)
        {
            case ZaldaDor.DanceMode.enumJudgeResult.KEY_PERFECT:
                return "lightBg";
            case ZaldaDor.DanceMode.enumJudgeResult.KEY_COOL:
                return "coolBG";
            case ZaldaDor.DanceMode.enumJudgeResult.KEY_HIT:
                return "hitBG";
            case ZaldaDor.DanceMode.enumJudgeResult.KEY_MISS:
                return "missBG";
            default:
                return string.Empty;
        }
    }

    private string _GetResultRes(ZaldaDor.DanceMode.enumJudgeResult result)
    {
        switch (result)
        {
            case ZaldaDor.DanceMode.enumJudgeResult.KEY_PERFECT:
                return "P";
            case ZaldaDor.DanceMode.enumJudgeResult.KEY_COOL:
                return "cool";
            case ZaldaDor.DanceMode.enumJudgeResult.KEY_HIT:
                return "hit";
            case ZaldaDor.DanceMode.enumJudgeResult.KEY_MISS:
                return "miss";
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Perfect maps to m_rootPerfect and every other result to m_rootOther; HideResult and
    /// SetResult share this choice.
    /// </summary>
    private Animation _GetAnimComponent(ZaldaDor.DanceMode.enumJudgeResult result)
    {
        Transform rootObj = result == ZaldaDor.DanceMode.enumJudgeResult.KEY_PERFECT ? m_rootPerfect : m_rootOther;
        return null != rootObj ? rootObj.GetComponent<Animation>() : null;
    }

    // perfect
    private void _RefreshPerfectCount(int perfectCount)
    {
        // The count is clamped to 0–999 for three digit sprites, and digits fill from m_count100
        // onward. For example, 7 shows "num7"; 42 shows "num4" and "num2"; 305 shows "num3",
        // "num0" and "num5". A count of 0 or less hides the counter.
        int showCount = Mathf.Clamp(perfectCount, 0, 999);

        if (showCount <= 0)
        {
            ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_perfectCount, false);
        }
        else
        {
            ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_perfectCount, true);

            if (showCount < 10)
            {
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_count100, true);
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_count10, false);
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_count1, false);
                m_count100.spriteName = "num" + showCount;
            }
            else if (showCount < 100)
            {
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_count100, true);
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_count10, true);
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_count1, false);
                m_count100.spriteName = "num" + showCount / 10;
                m_count10.spriteName = "num" + showCount % 10;
            }
            else
            {
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_count100, true);
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_count10, true);
                ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_count1, true);
                m_count100.spriteName = "num" + showCount / 100;
                m_count10.spriteName = "num" + (showCount % 100) / 10;
                m_count1.spriteName = "num" + showCount % 10;
            }
        }
    }
    /// <summary>
    /// The ratio comes from CDanceScoreRatio for this combo and is shown as two "bonus" digits;
    /// e.g. 15 shows "bonus1" and "bonus5".
    /// </summary>
    private void _RefreshPerfectRatio(int perfectCount)
    {
        if (null == m_perfectRatio)
        {
            return;
        }
        ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_perfectRatio, true);
        ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_ratioInteger, true);
        ZaldaDor.Framework.Misc.CMiscHelp.SetActive(m_ratioDigital, true);
        int showRatio = ZaldaDor.DanceMode.CDanceScoreRatio.GetInstance().GetSelfScoreRatio(perfectCount);
        m_ratioInteger.spriteName = "bonus" + showRatio / 10;
        m_ratioDigital.spriteName = "bonus" + showRatio % 10;
    }

    /// <summary>
    /// Stopping before pushing keeps a single hide timer pending; the delay is 1.5 s at a BPMScale
    /// of 1.
    /// </summary>
    private void _FireHideProc()
    {
        ZaldaDor.IHelp.GetEventManager().StopEvent(this._OnHideEvaluation);
        float fHideTime = 1.5f * ZaldaDor.DanceMode.ClassicalKeyLogic.GetInstance().BPMScale;
        ZaldaDor.IHelp.GetEventManager().PushOnce(fHideTime, this._OnHideEvaluation, (int)m_Result);
    }

    private void _OnHideEvaluation(bool firstCall, float fTimeDelta, int userData)
    {
        // Resetting to KEY_INIT turns both banner roots off.
        SetResult(ZaldaDor.DanceMode.enumJudgeResult.KEY_INIT);
    }
}
