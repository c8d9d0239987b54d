/*
 * Drives a stationary hold key that must be pressed at the judge time and kept touched for the
 * hold time. The hold is split into GetJudgePointCount() evenly spaced points. OnAnim judges them
 * in order through SetJudgeResult, which advances m_nJudgeIndex. OnPaint draws the waiting key
 * before the judge time and a filling ring with pulsing stars while points remain. Changing the
 * judge time or hold time recomputes the drawing time range, and DeserialFromXml ends with OnInit
 * so the judge box matches the background texture.
 */
using System.Xml;
using UnityEngine;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.DanceMode
{
    // 长按按键
    public class CBeatKeyHold : IBeatKeys
    {
        /// <summary>
        /// Length of the hold, in the same units as GetJudgeTime; SetHoldTime keeps it
        /// non-negative.
        /// </summary>
        private float m_fHoldTime;
        /// <summary>
        /// Unscaled background texture width; stays at 128 until OnInit reads the texture.
        /// </summary>
        private float m_BackgroundWidth;
        /// <summary>
        /// Index of the next point to judge, exposed through GetJudgedIndex and reset to 0 by
        /// Reset.
        /// </summary>
        private int m_nJudgeIndex;
        /// <summary>
        /// Kept between 2 and 15 when set through SetJudgePointCount.
        /// </summary>
        private int m_nJudgePointCount;

        public CBeatKeyHold()
        {
            m_nJudgeIndex = 0;
            m_fHoldTime   = 2.0f;
            m_nJudgePointCount = 4;
            m_BackgroundWidth = 128;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void OnInit()
        {
            float fScale = GetScale();
            Rect cRect = new Rect();
            CUIAtlasHelp.GetImageRect(ref cRect, "ui/beatkey/beatkey_items", GetBackRoundTextureName());
            m_BackgroundWidth = cRect.width;
            // The judge box is a square of the scaled background width.
            SetJudgeBox(fScale * m_BackgroundWidth, fScale * m_BackgroundWidth);
        }

        /// <summary>
        /// 获得按键评判总数
        /// </summary>
        /// <returns></returns>
        public override int GetBeatKeyNodeJudgeCount()
        {
            return m_nJudgePointCount;
        }

        /// <summary>
        /// 重置
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            m_nJudgeIndex = 0;
        }

        /// <summary>
        /// 按键类型
        /// </summary>
        /// <returns></returns>
        public override enumBeatKeyType GetBeatKeyType()
        {
            return enumBeatKeyType.BEAT_KEY_HOLD;
        }

        /// <summary>
        /// 唯一名字
        /// </summary>
        /// <returns></returns>
        public override string GetUniqueName()
        {
            return "BeatKeyHold";
        }

        public int GetJudgedIndex()
        {
            return m_nJudgeIndex;
        }

        public override string GetBackRoundTextureName()
        {
            // A different texture is used while the player is on a high combo.
            return IBeatKeys.IsHighCombo() ? "key_H2" : "key_H";
        }

        public override void SetJudgeTime(float fTime)
        {
            // The base call comes first so that OnFillTimeParams reads the new judge time.
            base.SetJudgeTime(fTime);
            OnFillTimeParams();
        }

        /// <summary>
        /// 序列化成XML
        /// </summary>
        /// <param name="document"></param>
        /// <param name="element"></param>
        public override void SerialToXml(XmlDocument document, ref XmlElement element)
        {
            base.SerialToXml(document, ref element);
            element.SetAttribute("holdtime", m_fHoldTime.ToString());
            element.SetAttribute("judgepoint", GetJudgePointCount().ToString());
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="element"></param>
        public override void DeserialFromXml(XmlElement element)
        {
            base.DeserialFromXml(element);
            float fHoldTime = CMiscHelp.GetXmlElemFloat(element, "holdtime", 2.0f);
            SetHoldTime(fHoldTime);
            int nJudgeCount = CMiscHelp.GetXmlElemInt(element, "judgepoint",    4);
            SetJudgePointCount(nJudgeCount);
            OnInit();
        }

        /// <summary>
        /// 获得miss判定时间
        /// </summary>
        /// <returns></returns>
        public override float GetJudgeEndMissTime(int bpm)
        {
            // A faster BPM shortens the grace after the hold ends. Example: bpm 120 adds 0.5, bpm
            // 80 adds 0.75, and bpm 200 is clamped to 160 and adds 0.375.
            int temp = Mathf.Clamp(bpm, 80, 160);
            float fScale = (float)temp / 120.0f;
            return GetJudgeTime() + GetHoldTime() + 0.5f / fScale;
        }

        /// <summary>
        /// 获得Hold持续时间
        /// </summary>
        /// <returns></returns>
        public float GetHoldTime()
        {
            return m_fHoldTime;
        }
        public int GetJudgePointCount()
        {
            return m_nJudgePointCount;
        }
        public void SetJudgePointCount(int nValue)
        {
            // At least 2, so OnAnim's division by count − 1 always has a non-zero divisor.
            m_nJudgePointCount = Mathf.Clamp(nValue, 2, 15);
        }

        /// <summary>
        /// 设置持续时间
        /// </summary>
        /// <param name="fTime"></param>
        public void SetHoldTime(float fTime)
        {
            // A negative value is turned positive, and the drawing range is recomputed for the new
            // length.
            m_fHoldTime = Mathf.Abs(fTime);
            OnFillTimeParams();
        }

        /// <summary>
        /// 动画
        /// </summary>
        public override void OnAnim()
        {
            base.OnAnim();

            // 判定已经结束了
            if (GetJudgePointCount() <= m_nJudgeIndex)
            {
                return;
            }
            // 还未开始
            if (GetJudgeTime() - GetFadeInShowTime() > Tell())
            {
                return;
            }

            // Points are spaced evenly over the hold. Example: hold 2 with 4 points places them at
            // 0, 0.667, 1.333 and 2.0 after the judge time.
            float fHpePerPoint = 1.0f / (GetJudgePointCount() - 1);

            float fHopeBegin = GetJudgeTime() + fHpePerPoint * m_nJudgeIndex * GetHoldTime();
            if (m_nJudgeIndex == 0)
            {
                float fHopeEnd = GetJudgeTime() + fHpePerPoint * GetHoldTime();
                // The first point is missed if it is not pressed before the second point's time.
                if (fHopeEnd <= Tell())
                {
                    SetJudgeResult(enumJudgeResult.KEY_MISS);
                    return;
                }

                Rect rect = GetJudgeRect();
                Vector2 refTouchPoint = new Vector2();
                bool bTouched = false;

                // A click is taken only if no other key has marked this area, and it is marked
                // here so no other key also counts it.
                if (!IHelp.GetBeatKeyManager().IsClkAreaMarked(rect) &&
                    CInputHelp.IsRectAreaLogicFirstClicked(rect, ref refTouchPoint))
                {
                    bTouched = true;
                    IHelp.GetBeatKeyManager().PushClkAreaMark(refTouchPoint, rect.width, rect.height);
                }

                if (bTouched)
                {
                    float fOffTime = Tell() - GetJudgeTime();
                    SetJudgeResult(GetJudgeValByOffTime(fOffTime));
                }
            }
            else
            {
                // Each later point waits until its time has passed, then is judged exactly once: a
                // touch inside the judge rect gives PERFECT, anything else MISS.
                if (fHopeBegin >= Tell())
                {
                    return;
                }
                bool bTouchJudge = false;
                Rect rect = GetJudgeRect();

                if (CInputHelp.CheckMouseContains(rect) != -1)
                {
                    bTouchJudge = true;
                }

                if (bTouchJudge)
                {
                    SetJudgeResult(enumJudgeResult.KEY_PERFECT);
                }
                else
                {
                    SetJudgeResult(enumJudgeResult.KEY_MISS);
                }

            }
        }

        /// <summary>
        /// 绘制
        /// </summary>
        public override void OnPaint()
        {
            Vector2 pointCenter = GetCenter();
            float fAlpha = GetPaintAlpha();
            float fScale = GetScale();
            
            float fJudgeTime = GetJudgeTime();

            // 画背景
            if (fJudgeTime > Tell())
            {
                IHelp.GetBeatKeyManager().PushDrawCommand(GetBackRoundTextureName(), pointCenter, GetBackGroundBPMScale() * fScale * UnityEngine.Vector2.one, 0.0f, fAlpha, 0);
                float fADTime = GetFadeInShowTime();
                // The help tip fades in over GetFadeInShowTime before the judge time.
                if (GetJudgeTime() - fADTime <= Tell())
                {
                    float fDelta = 1.0f - (fJudgeTime - Tell()) / fADTime;
                    float fTipWidth = CBeatKeyManager.GetHelpImageWidth(GetBeatKeyType());
                    IHelp.GetBeatKeyManager().PushHelpDrawCommand(GetBeatKeyType(), pointCenter, 0.5f * (m_BackgroundWidth - fTipWidth) - 6, fDelta);
                }
            }
            // 绘制hoping进度条
            else if (GetJudgePointCount() > m_nJudgeIndex)
            {
                // 进度条
                float fLeftTime = Tell() - GetJudgeTime();
                // Hold progress from 0 to 1, clamped so drawing stays complete after the hold
                // ends.
                float fDeltaRate = fLeftTime / GetHoldTime();
                fDeltaRate = Mathf.Clamp(fDeltaRate, 0.0f, 1.0f);
                float fPhoAngle = 90.0f - 180.0f * fDeltaRate;

                if (0.0f > fPhoAngle)
                {
                    fPhoAngle += 360.0f;
                }
                fPhoAngle = 0.017453292f * fPhoAngle;
                 
                // 脉冲
                float fTimeDelta = 0.22f / IHelp.GetBeatKeyManager().GetBpm();
                // The pulse repeats every 0.22/bpm, and its scale ping-pongs between 1 and 1.22
                // within each period.
                float fPingStep = (fLeftTime % fTimeDelta) / fTimeDelta;
                float fPingScale = CMathHelp.GetPingPong(1.0f, 1.22f, fPingStep);

                Rect cRect = new Rect();
                CUIAtlasHelp.GetImageRect(ref cRect, "ui/beatkey/beatkey_items", "hold_bg");
                for (int i = 0; i < 4; ++i)
                {
                    // Four quarter segments each cover 90·progress degrees, with starts rotating
                    // from 45 to 0, so the ring closes fully at progress 1.
                    IHelp.GetBeatKeyManager().PushDrawCommandRound(cRect, pointCenter, 2.0f * fScale * UnityEngine.Vector2.one * fPingScale, 0, fAlpha, 0, Mathf.Lerp(45.0f, 0.0f, fDeltaRate) + 90.0f * (float)i, 90.0f * fDeltaRate);
                }
                
                // 绘制最前者
                IHelp.GetBeatKeyManager().PushDrawCommand(GetBackRoundTextureName(), pointCenter, fScale * UnityEngine.Vector2.one * fPingScale, 0.0f, fAlpha, 0);

                // 判断是否绘制长按特效, 4个点，每个点给个向里面突突的特效，表示我们的长按在发生
                float fCenterDis = fScale * (cRect.width - 12.0f);
                // Time since the judge time decides between the pop-out stars and the rotating
                // stars.
                float fSpanTime = Tell() - GetJudgeTime();
                // 之间突出的
                if (0.1f >= fSpanTime)
                {
                    // For the first 0.1, the stars move from half to full distance on the
                    // diagonals; 0.7071 ≈ cos 45°. The index picks the signs (+,+), (+,−), (−,+)
                    // and (−,−).
                    fCenterDis *= Mathf.Lerp(0.5f, 1.0f, fSpanTime * 10.0f);
                    Vector2 vecDrawCenter = UnityEngine.Vector2.one;
                    // 长按时的星星
                    for (int i = 0; i < 4; ++i)
                    {
                        float fRatioX = 1 >= i ? 1.0f : -1.0f;
                        float fRatioY = i % 2 == 0 ? 1.0f : -1.0f;
                        vecDrawCenter.x = pointCenter.x + fRatioX * fCenterDis * 0.7071f;
                        vecDrawCenter.y = pointCenter.y + fRatioY * fCenterDis * 0.7071f;

                        IHelp.GetBeatKeyManager().PushDrawCommand("partHoldStar", vecDrawCenter, fScale * UnityEngine.Vector2.one, 0.0f, fAlpha, 0);
                    }
                }
                else
                {
                    fCenterDis *= fPingScale;
                    // 长按时的星星
                    Vector2 vecDrawCenter = UnityEngine.Vector2.one;
                    for (int i = 0; i < 4; ++i)
                    {
                        // The stars rotate from 45° to −45° as the hold progresses, and their
                        // distance follows the pulse.
                        float fAngle = Mathf.Lerp(45.0f, -45.0f, fDeltaRate) + 90.0f * (float)i;
                        fAngle *= 3.1415926f / 180.0f;

                        float fCos = Mathf.Cos(fAngle);
                        float fSin = Mathf.Sin(fAngle);

                        vecDrawCenter.x = pointCenter.x + fCos * fCenterDis;
                        vecDrawCenter.y = pointCenter.y - fSin * fCenterDis;
                        IHelp.GetBeatKeyManager().PushDrawCommand("partHoldStar", vecDrawCenter, fScale * UnityEngine.Vector2.one, 0.0f, fAlpha, 0);

                        // 飘起的星星
                        float fStarAngle = fAngle + 0.5f * Mathf.PI;
                        for (int j = 0; j < 3; ++j)
                        {
                            Vector2 starPos = UnityEngine.Vector2.one;
                            // Floating stars drift perpendicular to the star's direction, up to
                            // 120 scaled units away at the end of the hold.
                            starPos.x = vecDrawCenter.x + 120.0f * fDeltaRate * fScale * Mathf.Cos(fStarAngle);
                            starPos.y = vecDrawCenter.y - 120.0f * fDeltaRate * fScale * Mathf.Sin(fStarAngle);
                            IHelp.GetBeatKeyManager().PushDrawCommand("hold_2", starPos, fScale * UnityEngine.Vector2.one, 90.0f * fDeltaRate, fAlpha, 6);
                        }
                    }
                }

                // 级别
                float fWidth = CBeatKeyManager.GetHelpImageWidth(GetBeatKeyType());
                // The help tip offset scales with the pulse so the tip follows the key's size.
                IHelp.GetBeatKeyManager().PushHelpDrawCommand(GetBeatKeyType(), pointCenter, fPingScale * (0.5f * (m_BackgroundWidth - fWidth) - 6), 1.0f);
            }
            base.OnPaint();
        }

        protected override enumJudgeResult SetJudgeResult(enumJudgeResult result)
        {
            // The MIDI note is allowed only for the first and last points and only if already
            // enabled; the previous setting is restored after the base call.
            bool bMidiApply = m_nJudgeIndex == 0 || GetJudgePointCount() - 1 == m_nJudgeIndex;
            bool bMidiBeat  = CRoot.GetInstance().GetSoundManager().IsBeatKeyMidiEnable();

            CRoot.GetInstance().GetSoundManager().SetBeatKeyMidiEnable(bMidiApply && bMidiBeat);
            enumJudgeResult imResult = base.SetJudgeResult(result);
            CRoot.GetInstance().GetSoundManager().SetBeatKeyMidiEnable(bMidiBeat);

            // The result is always drawn at the key center; only the last point is shown without
            // the 0.16 delay.
            if (GetJudgePointCount() - 1 == m_nJudgeIndex)
            {
                SetDrawResult(imResult, GetCenter());
            }
            else
            {
                SetDrawResult(imResult, GetCenter(), 0.16f);
            }
            ++m_nJudgeIndex;
            return imResult;
        }

        private void OnFillTimeParams()
        {
            // The key is drawn from the start of the fade-in until the fade-out after the hold
            // ends.
            float fDrawBegin = GetJudgeTime() - GetFadeInTime() ;
            float fDrawEnd = GetJudgeTime() + GetHoldTime() + GetFadeOutTime();
            SetTimeRange(fDrawBegin, fDrawEnd);
        }
    }
}
