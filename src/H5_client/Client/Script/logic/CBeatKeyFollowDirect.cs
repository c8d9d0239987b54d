/*
 * Implements a follow key whose ball moves along a straight line from the key's center, at m_Angle
 * degrees for m_fRadius scaled units. OnAnim judges the key point by point. The first point needs
 * a timed click; each later point, spaced evenly in time, is perfect if the pointer is inside the
 * area there and a miss otherwise. SetJudgeResult advances m_nJudgeIndex after every judgment, so
 * OnAnim and OnPaint stop once it reaches GetJudgeCount. All positions come from
 * GetJudgeCenterByStep, where step 0 is the center and step 1 the far end.
 */
using UnityEngine;

using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;


namespace ZaldaDor.DanceMode
{
    public class CBeatKeyFollowDirect : IBeatKeyFollow
    {
        /// <summary>
        /// Line length in unscaled units, 200 by default. It is multiplied by GetScale wherever
        /// positions are computed.
        /// </summary>
        float m_fRadius;
        /// <summary>
        /// Line direction in degrees. GetAngleByStep returns it unchanged for every step, so the
        /// path is straight.
        /// </summary>
        float m_Angle;
        /// <summary>
        /// Index of the next judge point to evaluate. SetJudgeResult increments it and Reset sets
        /// it back to 0.
        /// </summary>
        int m_nJudgeIndex;
        /// <summary>
        /// Smaller side of the unscaled background image. The finger hint is inset from it by half
        /// the difference from the hint image width, less 6.
        /// </summary>
        float m_fWidth;//基本节点背景图片

        public CBeatKeyFollowDirect()
        {
            m_nJudgeIndex = 0;
            m_fRadius = 200;
            m_Angle = 0;
            m_fWidth = 128;
        }

        public override void OnInit()
        {
            //固定点击缩放比例因子
            float fScale = GetScale();
            //设置判定中心点绝对位置
            Rect BackRound = new Rect();
            CUIAtlasHelp.GetImageRect(ref BackRound, "ui/beatkey/beatkey_items", GetBackRoundTextureName());
            // The judge box uses the scaled image size, while m_fWidth keeps the unscaled size.
            m_fWidth = Mathf.Min(BackRound.width, BackRound.height);
            SetJudgeBox(fScale * BackRound.width, fScale * BackRound.height);

            return;
        }

        public override void Reset()
        {
            base.Reset();

            m_nJudgeIndex = 0;
            return;
        }
        public override string GetUniqueName()
        {
            return "BeatKeyFollowDirect";
        }
        public override enumBeatKeyType GetBeatKeyType()
        {
            return enumBeatKeyType.BEAT_KEY_FOLLOW_DIRECT;
        }

        public int GetJudgedIndex()
        {
            return m_nJudgeIndex;
        }

        public float GetLength()
        {
            return m_fRadius;
        }
        public void SetLength(float fLength)
        {
            m_fRadius = fLength;
        }
        public float GetAngle()
        {
            return m_Angle;
        }
        public void SetAngle(float f)
        {
            m_Angle = f;
        }

        /// <summary>
        /// Clamps the center so that both it and the far end stay at least half a judge box inside
        /// the screen, then stores it as a fraction of the screen size. Example: screen width 1000,
        /// judge box width 100 and an x offset of 300 give the range 50 to 650. A center at 800
        /// becomes 650, the end lands at 950, and 0.65 is stored.
        /// </summary>
        public override void SetCenter(Vector2 pointCenter)
        {
            m_BeatCenter = pointCenter;
            //辅助
            float angle = m_Angle * Mathf.PI / 180.0f;
            Vector2 judgeBox = GetJudgeBox();
            Vector2 offsetPt = new Vector2(
                GetScale() * m_fRadius * Mathf.Cos(angle),
                -GetScale() * m_fRadius * Mathf.Sin(angle)
                );
            Rect canMoveRect = new Rect();
            canMoveRect.x = 0.5f * judgeBox.x;
            canMoveRect.xMax = Screen.width - 0.5f * judgeBox.x;
            canMoveRect.y = 0.5f * judgeBox.y;
            canMoveRect.yMax = Screen.height - 0.5f * judgeBox.y;

            // Shrinking the width keeps the end point in range for positive offsets. For negative
            // offsets the start is also moved inward by the offset size, and the width stays the
            // same.
            canMoveRect.width = canMoveRect.width - Mathf.Abs(offsetPt.x);
            if (0 >= offsetPt.x)
            {
                canMoveRect.x = canMoveRect.x - offsetPt.x;
            }
            canMoveRect.height = canMoveRect.height - Mathf.Abs(offsetPt.y);
            if (0 >= offsetPt.y)
            {
                canMoveRect.y = canMoveRect.y - offsetPt.y;
            }

            m_BeatCenter.x = Mathf.Clamp(m_BeatCenter.x, canMoveRect.x, canMoveRect.xMax);
            m_BeatCenter.y = Mathf.Clamp(m_BeatCenter.y, canMoveRect.y, canMoveRect.yMax);
            m_BeatCenter.x /= Screen.width;
            m_BeatCenter.y /= Screen.height;
            return;
        }

        public override void SerialToXml(System.Xml.XmlDocument document, ref System.Xml.XmlElement element)
        {
            base.SerialToXml(document, ref element);
            element.SetAttribute("radius", m_fRadius.ToString());
            element.SetAttribute("angle", m_Angle.ToString());
        }
        public override void DeserialFromXml(System.Xml.XmlElement element)
        {
            // Reads radius and angle, with defaults of 200 and 0. It then re-clamps the current
            // center for the new line and finally recomputes the judge box.
            base.DeserialFromXml(element);

            m_fRadius = CMiscHelp.GetXmlElemFloat(element, "radius", 200);
            m_Angle = CMiscHelp.GetXmlElemFloat(element, "angle", 0);
            SetCenter(GetCenter());
            OnInit();
        }

        public override Rect GetJudgeRect()
        {
            Vector2 tmp = GetJudgeCenterByTime(Tell());
            Rect result = new Rect(tmp.x - 0.5f * m_JudgeBox.x, tmp.y - 0.5f * m_JudgeBox.y, m_JudgeBox.x, m_JudgeBox.y);///< not calc scale factor
            return result;
        }

        /// <summary>
        /// Nothing is judged before the fade-in show time or after the last point.
        /// </summary>
        public override void OnAnim()
        {
            base.OnAnim();

            int nCount = GetJudgeCount();
            if (m_nJudgeIndex >= nCount)
            {
                return;
            }
            //lfBPM提前出现时间
            if (GetJudgeTime() - GetFadeInShowTime() > Tell())
            {
                return;
            }
            // Points are spaced evenly over one circle. Example: a circle time of 2 with 5 judge
            // points gives 0.5 s steps, so index 2 is due at judge time + 1.0 s.
            float fTimeBPM = GetTimePerCircle() / (GetJudgePointCount() - 1);
            float t0 = GetJudgeTime() + fTimeBPM*m_nJudgeIndex;
            float t1 = GetJudgeTime() + fTimeBPM * (m_nJudgeIndex+1);

            float fClkRadius = (0 == m_nJudgeIndex) ? 1.2f : 2.4f;//最后出分提示背景球点区域更大
            float fStep = GetStepByTime(t0);
            Vector2 posCurr = GetJudgeCenterByStep(fStep);
            Rect area = new Rect(posCurr.x - 0.5f * fClkRadius * GetJudgeBox().x, posCurr.y - 0.5f * fClkRadius * GetJudgeBox().y, fClkRadius * GetJudgeBox().x, fClkRadius * GetJudgeBox().y);
            if (0 == m_nJudgeIndex)
            {
                bool isFirstHit = false;//判断是否进行了一次点击
                Vector2 vClk = new Vector2();
                // A click counts only if its area is not already marked, and the hit then marks
                // that area with the manager.
                if (false == IHelp.GetBeatKeyManager().IsClkAreaMarked(area) && CInputHelp.IsRectAreaLogicFirstClicked(area, ref vClk))
                {
                    isFirstHit = true;
                    IHelp.GetBeatKeyManager().PushClkAreaMark(vClk, (fClkRadius * GetJudgeBox().x), (fClkRadius * GetJudgeBox().y));
                }
                // 超时或者提前点击 
                float dt = Tell() - GetJudgeTime();
                enumJudgeResult value = GetJudgeValByOffTime(dt);
                //超出有效范围 进行Miss判定
                if ((0.0f < dt && value == enumJudgeResult.KEY_MISS) || (t1 < Tell()))
                {
                    SetJudgeResult(enumJudgeResult.KEY_MISS);
                }
                else if (isFirstHit)
                {
                    SetJudgeResult(value);
                }

            }
            else
            {
                // From its time onward, a later point is judged in the first frame it is checked.
                // Because the index then advances, each point is judged once.
                if (t0 <= Tell())
                {
                    bool isCatch = false;
                    if (CInputHelp.CheckMouseContains(area) != -1)
                    {
                        isCatch = true;
                    }
                    SetJudgeResult((isCatch) ? enumJudgeResult.KEY_PERFECT : enumJudgeResult.KEY_MISS);//按住则P判，否则miss判
                }
            }
        }

        public override void OnPaint()
        {
            if (m_nJudgeIndex < GetJudgeCount())
            {
                //圆形背景
                float time = (Tell() - GetJudgeTime()) / GetTimePerCircle();

                // Full passes since the judge time, clamped to 0 through GetPingPongCount() - 1.
                int intCount = (Mathf.FloorToInt(time));
                intCount = Mathf.Min(Mathf.Max(0, intCount), GetPingPongCount() - 1);
                //当前透明度 
                float colorVal = GetPaintAlpha();
                float fScale = GetScale();
                //画背景 左半圆
                float start = 0;
                float end = 1;
                float fFadeInTime = GetJudgeTime() - GetFadeInTime();
                // During the first half of the fade-in, the bar grows from step 0.1 to 1.0. At the
                // halfway moment, end = 0.1 + 1.8 × 0.5 = 1.0.
                if (Tell() < fFadeInTime + 0.5f * GetFadeInTime() && fFadeInTime <= Tell())
                {
                    end = 0.1f + 1.8f * (Tell() - fFadeInTime) / GetFadeInTime();
                }
                // On the last pass the bar shrinks with time. Pass-count parity decides whether it
                // shrinks toward step 0 or step 1, and it collapses fully at the final beat.
                if (intCount + 1 == GetPingPongCount())
                {
                    float lfTimeDT = Tell() - GetJudgeTime();//已进入最后commit阶段（倒数第二拍与最终拍之间）
                    if (GetPingPongCount() * GetTimePerCircle() <= lfTimeDT)//已到了最终拍，背景进度圆环应充满
                    {
                        if (0 == GetPingPongCount() % 2)
                        {
                            start = 0;
                            end = (1e-6f);
                        }
                        else
                        {
                            start = 1;
                            end = 1;
                        }
                    }
                    else//倒数第二拍到最终拍动的背景进度条进度条
                    {
                        if (0 == GetPingPongCount() % 2)
                        {
                            start = 0;
                            end = (lfTimeDT % GetTimePerCircle()) / GetTimePerCircle();
                            end = 1.0f - end;
                        }
                        else
                        {
                            start = (lfTimeDT % GetTimePerCircle()) / GetTimePerCircle();
                        }
                    }
                }
                start = Mathf.Clamp(start, 0.0f, (1.0f - 1e-5f));

                //大背景图宽度
                Rect backroundRect = new Rect();
                CUIAtlasHelp.GetImageRect(ref backroundRect, "ui/beatkey/beatkey_items", GetBackBorderTextureName());
                //背景进度点中点
                Vector2 vCenter0 = GetJudgeCenterByStep(end);
                Vector2 vCenter1 = GetJudgeCenterByStep(start);
                Vector2 vCenter = Vector2.Lerp(vCenter1, vCenter0, 0.5f);
                //绘制一条背景条
                Vector2 scale = new Vector2();
                //比例：当前百分比*总长*当前缩放比例/左半原始图片尺寸
                scale.x = fScale * Mathf.Abs(end - start) * GetLength() / (backroundRect.width);
                scale.y = fScale;

                IHelp.GetBeatKeyManager().PushDrawCommand(GetBackBorderTextureName(), vCenter, scale, 360 - m_Angle, 1.2f*colorVal);

                //画背景圆点绝对位置
                float colorValB = 0.5f + 0.5f * colorVal;
                // The center dot switches to the end image on the last pass when there is more
                // than one pass. Otherwise it is drawn only while the bar still starts at step 0.
                if (1 < GetPingPongCount() && intCount + 1 == GetPingPongCount())
                {
                    IHelp.GetBeatKeyManager().PushDrawCommand(GetBackRoundEndTextureName(), GetJudgeCenterByStep(0), GetBackGroundBPMScale() * fScale * Vector2.one, 0, colorValB);
                }
                else if (1e-5f > start)
                {
                    IHelp.GetBeatKeyManager().PushDrawCommand(GetBackRoundTextureName(), GetJudgeCenterByStep(0), GetBackGroundBPMScale() * fScale * Vector2.one, 0, colorValB);
                }
                string textureName0 = (intCount + 1 == GetPingPongCount() ? GetBackRoundEndTextureName() : GetBackRoundTextureName());
                IHelp.GetBeatKeyManager().PushDrawCommand(textureName0, GetJudgeCenterByStep(end), GetBackGroundBPMScale() * fScale * Vector2.one, 0, colorValB);

                //箭头与数字绘制
                DrawNumberIndex();
                DrawPingpongWidget();

                //绘制箭头 定频
                float tmp = m_fRadius / 70.0f;
                float step = 1.0f / tmp;
                step = Mathf.Min(0.5f + 0.001f, step);
                for (float i = step + 0.15f; i < 0.85f; i += step)
                {
                    if (start <= i && end >= i)
                    {
                        Vector2 posArrow = GetJudgeCenterByStep(i);
                        IHelp.GetBeatKeyManager().PushDrawCommand("arrow", posArrow, fScale * Vector2.one, GetTangentByStep(i) + 180.0f, colorVal, 4);
                    }
                }

                int nBpm = IHelp.GetBeatKeyManager().GetBpm();

                bool bDirectClick = false;
                float fActiveStep = GetStepByTime(Tell());
                Vector2 pos = GetJudgeCenterByStep(fActiveStep);
                Rect clickArea = new Rect(pos.x - GetJudgeBox().x, pos.y - GetJudgeBox().y, 2.4f * GetJudgeBox().x, 2.4f * GetJudgeBox().y);//点击判定范围（略大于圆点）
                bool isCatch =((CInputHelp.CheckMouseContains(clickArea) != -1) ? true : false);

                //角度
                float angle = (1.5f * Tell() * (nBpm / 120.0f));
                angle = angle - Mathf.Floor(angle);
                angle *= 360;

                // 兼容了箭头方向与角度的关系，控制节点运球方向
                bool clockwise = (90.0f <= m_Angle && 270.0f > m_Angle) ? false : true;//运球方向
                // The spin is mirrored when the line's direction and the pass parity disagree, so
                // the spin follows the ball's travel.
                if (((clockwise ? 1 : 0) ^ (0 == intCount % 2 ? 1 : 0)) != 0)
                {
                    angle = 360.0f - angle;
                }

                if (isCatch)//命中
                {
                    IHelp.GetBeatKeyManager().PushDrawCommand("ball_Active_H", pos, fScale * Vector2.one, angle, colorVal, 2);
                    bDirectClick = true;

                    float fWidth = CBeatKeyManager.GetHelpImageWidth(GetBeatKeyType());
                    IHelp.GetBeatKeyManager().PushHelpDrawCommand(GetBeatKeyType(), pos, 0.5f * (m_fWidth - fWidth) - 6.0f, 1.0f);//手指提示

                    //特效
                    if (CAppOSHelp.IsHighQuality())
                    {
                        // fTimes cycles from 0 to 1 five times a second, pushing each effect
                        // sprite outward and turning it as it goes.
                        float fTimes = Tell() * 5.0f;
                        fTimes -= Mathf.Floor(fTimes);
                        float fMin = Mathf.Min(GetJudgeBox().x, GetJudgeBox().y);
                        for (int i = 0; i < fAngleArraySin.Length; i++)
                        {
                            Vector2 vScale0 = Vector2.zero;
                            vScale0.x = pos.x + fMin * (fLengthArray[i] + fLengthScaleArray[i] * fTimes) * fAngleArrayCos[i];
                            vScale0.y = pos.y + fMin * (fLengthArray[i] + fLengthScaleArray[i] * fTimes) * fAngleArraySin[i];
                            IHelp.GetBeatKeyManager().PushDrawCommand("Ball-FX3", vScale0, fScaleArray[i] * fScale * Vector2.one, fTimes * 60, 1.2f, 2);
                        }
                    }
                }
                else//未命中
                {
                    IHelp.GetBeatKeyManager().PushDrawCommand("ball_Active", pos, fScale * Vector2.one, angle, colorVal, 2);
                }

                float fFadeInShowTime = GetFadeInShowTime();
                // Before the judge time, while the pointer is not over the ball, the finger hint
                // at the start fades in. Its alpha rises from 0 to 1 over the fade-in show time.
                if (!bDirectClick && Tell() < GetJudgeTime() && GetJudgeTime() - fFadeInShowTime <= Tell())
                {
                    float alpha = 1.0f - (GetJudgeTime() - Tell()) / fFadeInShowTime;
                    float fWidth = CBeatKeyManager.GetHelpImageWidth(GetBeatKeyType());
                    IHelp.GetBeatKeyManager().PushHelpDrawCommand(GetBeatKeyType(), GetJudgeCenterByStep(0), 0.5f * (m_fWidth - fWidth) - 6.0f, alpha);
                }
            }
            base.OnPaint();
        }

        /// <summary>
        /// Moves step × scaled radius along the angle. The sin term is negated, and a step of 0.5
        /// gives the midpoint.
        /// </summary>
        public override Vector2 GetJudgeCenterByStep(float fStep)
        {
            float fScale = GetScale();
            Vector2 vTmp = new Vector2();
            float angle = Mathf.PI / 180.0f * GetAngleByStep(fStep);
            Vector2 vCenter = GetCenter();
            vTmp.x = vCenter.x + fStep * fScale * m_fRadius * Mathf.Cos(angle);
            vTmp.y = vCenter.y - fStep * fScale * m_fRadius * Mathf.Sin(angle);
            return vTmp;
        }
        /// <summary>
        /// With the constant angle, 30° gives an arrow angle of 150.
        /// </summary>
        public override float GetArrowAngle()
        {
            float angle = GetAngleByStep(1);//取结束角度，这样直线判定时箭头方向是传统方向
            angle = (180.0f - angle);//坐标系转换
            return angle;
        }
        /// <summary>
        /// Reverses the direction on odd passes. Example: an angle of 30 gives 150 on even passes
        /// and 330 on odd passes.
        /// </summary>
        public override float GetTangentByStep(float fStep)
        {
            float fTimePat = (Tell() - GetJudgeTime()) / GetTimePerCircle();
            fTimePat = Mathf.Max(0.0f, fTimePat);
            int nCount = (Mathf.FloorToInt(fTimePat));
            float fAngle = 180.0f - GetAngleByStep(fStep);
            if (0 != nCount % 2)
            {
                fAngle = fAngle + 180;
            }
            fAngle %= 360.0f;

            return fAngle;
        }

        /// <summary>
        /// MIDI playback is allowed only for the first and last judge points. The previous setting
        /// is restored right after the base call. The result hint appears at the far end or the
        /// center for the last point, and at the ball's current position for all other points.
        /// </summary>
        protected override enumJudgeResult SetJudgeResult(enumJudgeResult result)
        {
            //是否需要midi音符分割
            bool bBreakMidi = ((0 == m_nJudgeIndex || GetJudgeCount() - 1 == m_nJudgeIndex) ? true : false);
            bool lastMidiValue = CRoot.GetInstance().GetSoundManager().IsBeatKeyMidiEnable();
            CRoot.GetInstance().GetSoundManager().SetBeatKeyMidiEnable(bBreakMidi && lastMidiValue);
            enumJudgeResult judgeResult = base.SetJudgeResult(result);
            CRoot.GetInstance().GetSoundManager().SetBeatKeyMidiEnable(lastMidiValue);
            if (GetJudgeCount() - 1 == m_nJudgeIndex)
            {
                // Pass-count parity chooses which end the ball finishes on, step 0 or step 1.
                Vector2 vCenter = GetJudgeCenterByStep((0 == GetPingPongCount() % 2) ? 0 : 1);
                SetDrawResult(judgeResult, vCenter);//最后一次出分提示
            }
            else
            {
                float fStep = GetStepByTime(Tell());
                Vector2 vCenter = GetJudgeCenterByStep(fStep);
                SetDrawResult(judgeResult, vCenter, 0.16f);
            }
            m_nJudgeIndex++;
            return judgeResult;
        }

        public override float GetAngleByStep(float fStep)
        {
            return m_Angle;
        }
    }
}
