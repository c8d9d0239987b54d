/*
 * Shows one of three voice-recording tips and animates the start tip. SetVoiceInputTip hides all
 * three tips, then shows the requested one together with its parent. For the start tip it also
 * arms a three-step sprite animation. Update advances that animation every m_RateTime seconds. For
 * the not-enough-time tip, Update clears it after MAX_CONTINUE_TIME by passing the Count value,
 * which matches no case and so leaves every tip hidden. Count is also the no-tip state that Awake
 * sets.
 */
using ZaldaDor.Framework.Misc;
using ZaldaDor;
using UnityEngine;

public class uiVoiceInputTips : MonoBehaviour
{
    public Transform m_TipStartInput;
    public UISprite[] m_AniResources;
    public Transform m_TipStopInput;
    public Transform m_TipNeedMoreTime;
    public UILabel m_StartTip;
    public UILabel m_EndTip;
    public UILabel m_NeedMore;
    private enumVoiceInputTip m_TipType;
    private int m_DisplayedCnt;
    private float m_TotalTime;
    private float m_RateTime;
    private bool m_IsNeedPlay = false;
    private float m_ContinueTime = 0f;
    private float MAX_CONTINUE_TIME = 0.5f;

    public uiVoiceInputTips()
    {
    }

    private void Awake()
    {
        // Count stands for "no tip shown", both here and when the short-time tip expires.
        this.m_TipType = enumVoiceInputTip.enumVoiceInputTip_Count;
        this.m_DisplayedCnt = 0;
        this.m_TotalTime = 0f;
        // Seconds between animation steps.
        this.m_RateTime = 0.3f;
        this.m_IsNeedPlay = false;
        this.m_ContinueTime = 0f;
        this.m_StartTip.text = CTextHelp.GetInstance().GetText("Voice_NoticeStart");
        this.m_EndTip.text = CTextHelp.GetInstance().GetText("Voice_NoticeEnd");
        this.m_NeedMore.text = CTextHelp.GetInstance().GetText("Voice_NeedMoreVoice");
    }

    public enumVoiceInputTip GetVoiceInputTipType()
    {
        return this.m_TipType;
    }

    public void SetVoiceInputTip(enumVoiceInputTip destTip)
    {
        this.m_TipType = destTip;
        this.m_TipStartInput.gameObject.SetActive(false);
        this.m_TipStopInput.gameObject.SetActive(false);
        this.m_TipNeedMoreTime.gameObject.SetActive(false);
        // Cleared for every tip, so the animation runs only while the start tip is the current
        // one.
        this.m_IsNeedPlay = false;
        switch (destTip)
        {
            case enumVoiceInputTip.enumVoiceInputTip_Start:
                // The parent is activated too, because a child cannot show under an inactive
                // parent. Nothing in this class deactivates these parents again.
                this.m_TipStartInput.parent.gameObject.SetActive(true);
                this.m_TipStartInput.gameObject.SetActive(true);
                // The animation starts at step 1, so the first change, 0.3 s later, shows sprites
                // 0 and 1.
                this.m_DisplayedCnt = 1;
                this.m_IsNeedPlay = true;
                break;

            case enumVoiceInputTip.enumVoiceInputTip_Stop:
                this.m_TipStopInput.parent.gameObject.SetActive(true);
                this.m_TipStopInput.gameObject.SetActive(true);
                break;

            case enumVoiceInputTip.enumVoiceInputTip_NotEnoughTime:
                this.m_TipNeedMoreTime.parent.gameObject.SetActive(true);
                this.m_TipNeedMoreTime.gameObject.SetActive(true);
                this.m_ContinueTime = 0f;
                break;
        }
    }

    private void Update()
    {
        if (this.m_IsNeedPlay && (this.m_TipType == enumVoiceInputTip.enumVoiceInputTip_Start))
        {
            this.m_TotalTime += Time.deltaTime;
            // Time builds up across frames until one step interval has passed.
            if (this.m_TotalTime < this.m_RateTime)
            {
                return;
            }
            // Resetting to zero drops the overshoot, so each step lasts at least 0.3 s.
            this.m_TotalTime = 0f;
            // Steps cycle 1 → 2 → 3 → 1 and show sprites {0,1}, then {0,1,2}, then {0}.
            // m_AniResources needs at least three entries.
            switch (this.m_DisplayedCnt)
            {
                case 1:
                    this.m_AniResources[0].gameObject.SetActive(true);
                    this.m_AniResources[1].gameObject.SetActive(true);
                    this.m_AniResources[2].gameObject.SetActive(false);
                    this.m_DisplayedCnt = 2;
                    break;

                case 2:
                    this.m_AniResources[0].gameObject.SetActive(true);
                    this.m_AniResources[1].gameObject.SetActive(true);
                    this.m_AniResources[2].gameObject.SetActive(true);
                    this.m_DisplayedCnt = 3;
                    break;

                case 3:
                    this.m_AniResources[0].gameObject.SetActive(true);
                    this.m_AniResources[1].gameObject.SetActive(false);
                    this.m_AniResources[2].gameObject.SetActive(false);
                    this.m_DisplayedCnt = 1;
                    break;
            }
        }
        // Runs whenever this tip is current, regardless of m_IsNeedPlay.
        if (this.m_TipType == enumVoiceInputTip.enumVoiceInputTip_NotEnoughTime)
        {
            this.m_ContinueTime += Time.deltaTime;
            // At 60 fps this clears the tip after about 30 frames.
            if (this.m_ContinueTime >= this.MAX_CONTINUE_TIME)
            {
                this.SetVoiceInputTip(enumVoiceInputTip.enumVoiceInputTip_Count);
            }
        }
    }
}
