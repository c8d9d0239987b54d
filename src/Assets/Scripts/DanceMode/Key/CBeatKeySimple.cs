/*
 * A single-tap key. Its judge box comes from the size of its background image. Once visible, it
 * takes the first unclaimed tap in its judge rect and grades it by the timing offset, or records a
 * miss 0.5 s after its judge time. Until judged, it queues its background and a guide ring that
 * shrinks toward it.
 */
using System;
using System.Xml;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Movie;
using ZaldaDor.Framework.Misc;

using UnityEngine;

namespace ZaldaDor.DanceMode
{
    public class CBeatKeySimple : IBeatKeys
    {
        /// <summary>
        /// The smaller side of the unscaled background image; sets the guide-ring radius in
        /// OnPaint.
        /// </summary>
        private float m_fWidth = 0;
        public CBeatKeySimple()
        {
        }

        public override void OnInit()
        {
            float fScale = GetScale();
            Rect rt = new Rect();
            CUIAtlasHelp.GetImageRect(ref rt, "ui/beatkey/beatkey_items", GetBackRoundTextureName());

            m_fWidth = Mathf.Min(rt.width, rt.height);

            // The judge box is scaled, while m_fWidth stays in unscaled image units.
            SetJudgeBox(fScale * rt.width, fScale * rt.height);
        }

        public override void DeserialFromXml(XmlElement element)
        {
            base.DeserialFromXml(element);
            // Re-runs sizing once the base has read its fields from the element.
            OnInit();
        }

        public override String GetUniqueName()
        {
            return "BeatKeySimple";
        }

        public override enumBeatKeyType GetBeatKeyType()
        {
            return enumBeatKeyType.BEAT_KEY_SIMPLE;
        }

        public override int GetBeatKeyNodeJudgeCount()
        {
            return 1;
        }

        public override void OnAnim()
        {
            base.OnAnim();

            if (enumJudgeResult.KEY_UNKOWN != GetJudgeResult())
                return;

            // Taps are ignored until the fade-in show window before the judge time has begun.
            if (GetJudgeTime() - GetFadeInShowTime() > Tell())
                return;

            Rect rt = base.GetJudgeRect();

            bool bStepOnBox = false;

            Vector2 vPosition = new Vector2();
            // The mark is centred on the tap point with this key's judge size, so an overlapping
            // key checking later in the same update cannot use the same tap.
            if (!IHelp.GetBeatKeyManager().IsClkAreaMarked(rt) && CInputHelp.IsRectAreaLogicFirstClicked(rt, ref vPosition))
            {
                bStepOnBox = true;
                IHelp.GetBeatKeyManager().PushClkAreaMark(vPosition, rt.width, rt.height);
            }

            float fTimeToJudge = Tell() - GetJudgeTime();

            // A key more than 0.5 s late is marked a miss before any tap is graded, so a tap that
            // late still misses.
            if (GetJudgeTime() < Tell() && 0.5f < fTimeToJudge)
            {
                enumJudgeResult nJudge = SetJudgeResult(enumJudgeResult.KEY_MISS);
                SetDrawResult(nJudge, GetCenter());
                RecordTriggerTime();
                return;
            }

            if (!bStepOnBox)
                return;
            // The offset is negative for early taps and positive for late ones.
            enumJudgeResult judge = GetJudgeValByOffTime(fTimeToJudge);

            enumJudgeResult saveJudge = SetJudgeResult(judge);
            SetDrawResult(saveJudge, GetCenter());

            RecordTriggerTime();

        }

        public override void SetJudgeTime(float fTime)
        {
            base.SetJudgeTime(fTime);
            // The key is live from fade-in before the judge time to fade-out after it. For
            // example, judge time 10, fade-in 1 and fade-out 0.5 give 9 to 10.5.
            SetTimeRange(fTime - GetFadeInTime(), fTime + GetFadeOutTime());
        }

        public override void OnPaint()
        {
            base.OnPaint();

            float fAlpha = GetPaintAlpha();

            float fScale = GetScale();
            Vector2 v2Scale = new Vector2(fScale, fScale);

            if (enumJudgeResult.KEY_UNKOWN == GetJudgeResult())
            {
                IHelp.GetBeatKeyManager().PushDrawCommand(GetBackRoundTextureName(), GetCenter(), GetBackGroundBPMScale() * v2Scale, 0.0f, fAlpha, 0);

                DrawNumberIndex();
            }

            if (enumJudgeResult.KEY_UNKOWN == GetJudgeResult())
            {
                float fTimeShow = GetFadeInShowTime();
                if (GetJudgeTime() - fTimeShow < Tell())
                {
                    float fStep = 1.0f;
                    if (GetJudgeTime() > Tell())
                    {
                        // The step rises from 0 at the start of the show window to 1 at the judge
                        // time. With a 1 s window, judge time 10 and current time 9.5, it is 0.5.
                        fStep = 1.0f - (GetJudgeTime() - Tell()) / fTimeShow;
                    }

                    float fHelpWidth = CBeatKeyManager.GetHelpImageWidth(GetBeatKeyType());
                    // The ring radius is half the gap between the background size and the help
                    // image size, less 6.
                    IHelp.GetBeatKeyManager().PushHelpDrawCommand(GetBeatKeyType(), GetCenter(), 0.5f * (m_fWidth - fHelpWidth) - 6.0f, fStep);
                }
            }
        }
    }
}
