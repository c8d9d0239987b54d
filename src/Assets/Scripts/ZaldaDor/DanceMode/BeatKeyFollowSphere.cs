/*
 * Drives a follow-type beat key whose ball travels along a circular arc inside a ring band around
 * a center point. GetAngleByStep maps a step in [0,1] onto the arc, and GetJudgeCenterByStep turns
 * that step into a screen point on the band's middle radius. Hit testing, drawing, arrow tangents
 * and the on-screen bounding box are all built on these two methods. OnAnim judges the points
 * along the path in order through SetJudgeResult, which advances m_nJudgeIndex. OnPaint draws the
 * shrinking arc, arrows, ball and help tips for the same index, and the ball reverses direction on
 * each ping-pong round.
 */
using System;
using System.Linq;
using System.Xml;
using UnityEngine;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.DanceMode
{
    // 跟随类的按键
	public class CBeatKeyFollowSphere:IBeatKeyFollow
	{
        /// <summary>
        /// Holds the radius already multiplied by GetScale (see SetRadius). SerialToXml divides the
        /// scale back out.
        /// </summary>
        private float   m_fInsideRadius;
        /// <summary>
        /// Unscaled height of the border texture, set in OnInit. It is 0 until then, so
        /// GetRadiusOutside equals the inside radius before OnInit runs.
        /// </summary>
        private float   m_fBorderWidth;
        private float   m_fAngleBegin;          // 角度的起始角
        private float   m_fAngleEnd;            // 角度的终止角
        /// <summary>
        /// When true, the ball moves from begin to end counterclockwise. OnPaint and
        /// GetTangentByStep flip this on every odd ping-pong round.
        /// </summary>
        private bool    m_bCCW;                 // 运动方向
        /// <summary>
        /// Index of the next point to judge. SetJudgeResult increments it and Reset returns it to
        /// 0, so OnAnim and OnPaint stop once it reaches GetJudgeCount().
        /// </summary>
        private int     m_nJudgeIndex;          // 正在判定的角标
        /// <summary>
        /// Smaller side of the unscaled background key texture, used to offset the help tip from
        /// the ball.
        /// </summary>
        private float   m_fWidth;               // 半径

        public CBeatKeyFollowSphere()
        {
            m_fInsideRadius   = 100.0f;
            m_fAngleBegin = 0.0f;
            m_fAngleEnd = 180.0f;
            // SetRadius multiplies by GetScale, so the stored radius becomes 100 times the current
            // scale.
            SetRadius(m_fInsideRadius);
            m_bCCW = true;
            m_nJudgeIndex = 0;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void OnInit()
        {
            Rect rect = new Rect();
            CUIAtlasHelp.GetImageRect(ref rect, "ui/beatkey/beatkey_items", GetBackRoundTextureName());
            // Width and height stay unscaled here; the scale is applied where the value is used.
            m_fWidth = Mathf.Min(rect.width, rect.height);

            float fScale = GetScale();
            Rect   rect2 = new Rect();
            CUIAtlasHelp.GetImageRect(ref rect2, "ui/beatkey/beatkey_items", GetBackBorderTextureName());
            // GetRadiusOutside adds this height, scaled, to the inside radius to get the ring's
            // outer edge.
            m_fBorderWidth = rect2.height;

            // The judge box is the scaled background key size, used by GetJudgeRect, OnAnim and
            // OnPaint.
            SetJudgeBox(fScale * rect.width, fScale * rect.height);
        }

        /// <summary>
        /// 重置当前系统时间
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            // Restarts judging from the first point along the path.
            m_nJudgeIndex = 0;
        }

        /// <summary>
        /// 获得类型名字
        /// </summary>
        /// <returns></returns>
        public override string GetUniqueName()
        {
            return "BeatKeyFollowSphere";
        }

        /// <summary>
        /// 获得按键类型
        /// </summary>
        public override enumBeatKeyType GetBeatKeyType()
        {
            return enumBeatKeyType.BEAT_KEY_FOLLOW_SPHERE;
        }

        /// <summary>
        /// 设置中心点
        /// </summary>
        /// <param name="pointCenter"></param>
        public override void SetCenter(Vector2 pointCenter)
        {
            m_BeatCenter = pointCenter;
            Rect rect = GetBoundingBox();
            // GetBoundingBox returns extents relative to the center, with negative x and y for
            // left and top. Clamping between these limits keeps the whole ring, plus the key size
            // at its ends, inside the screen.
            float fLeft = -rect.x;
            float fRight = Screen.width - rect.xMax;
            float fTop = -rect.y;
            float fBottom = Screen.height - rect.yMax;
            m_BeatCenter.x = Mathf.Clamp(m_BeatCenter.x, fLeft, fRight);
            m_BeatCenter.y = Mathf.Clamp(m_BeatCenter.y, fTop, fBottom);

            // The center is stored as a fraction of the screen size rather than in pixels.
            m_BeatCenter.x /= Screen.width;
            m_BeatCenter.y /= Screen.height;
           
        }

		/// <summary>
		/// 判断Pt是否在圆环按键中
		/// </summary>
		/// <param name="pt"></param>
		/// <returns></returns>
        public override bool PtInside(Vector2 pt)
        {
            Vector2 centerPoint = GetCenter();
            float   radius = Vector2.Distance(centerPoint, pt);

            // First test: the point must lie between the inner and outer radius of the band.
            if (GetRadiusInside() > radius || GetRadiusOutside() < radius)
            {
                return false;
            }
            // The y component is flipped because screen y grows downward while arc angles grow
            // counterclockwise, the same convention GetJudgeCenterByStep uses.
            Vector2 normalVect = new Vector2(pt.x - centerPoint.x, centerPoint.y - pt.y);
            normalVect.Normalize();

            // Reference direction is the middle of the arc, so the angle test below is symmetric
            // around it.
            float fStepAngle = GetAngleByStep(0.5f);
            fStepAngle *= 3.1415926f / 180.0f;
            Vector2 xAxis = new Vector2(Mathf.Cos(fStepAngle), Mathf.Sin(fStepAngle));

            float angle = Mathf.Acos(Vector2.Dot(normalVect, xAxis));
            // Half the arc span in radians; a point is inside if it is at most this far from the
            // arc's middle, plus the key extension.
            float fDesireAngle = 0.5f * 3.1415926f / 180.0f * GetAngleSum();
            Rect cRect = new Rect();
            CUIAtlasHelp.GetImageRect(ref cRect, "ui/beatkey/beatkey_items", GetBackRoundTextureName());
            // atan2(width, inner+outer) is the half-angle that the key image covers at the middle
            // radius, letting touches reach the edge of the keys at both arc ends, and 0.02π adds
            // about 3.6 degrees of slack. Example: 180° arc, scaled width 60, radii 100 and 160:
            // atan2(60,260) ≈ 13°, so points up to about 106.6° from the middle count.
            float fExtAngle = Mathf.Atan2(GetScale() * cRect.width, GetRadiusInside() + GetRadiusOutside());
            return (angle <= fDesireAngle + fExtAngle + 0.02f * Mathf.PI) ? true : false;
        }

        /// <summary>
        /// 设置内侧半径 SetRadius
        /// </summary>
        /// <param name="fInside"></param>
        public void SetRadius(float fInside)
        {
            float fScale = GetScale();
            // The argument is an unscaled radius. DeserialFromXml passes the raw XML value here,
            // which is why the stored field is always scaled.
            m_fInsideRadius = fScale * fInside;
            Rect cRect = new Rect();
            CUIAtlasHelp.GetImageRect(ref cRect, "ui/beatkey/beatkey_items", GetBackRoundTextureName());
            // Refreshes the judge box, because the scale may have changed since OnInit.
            SetJudgeBox(fScale * cRect.width, fScale * cRect.height);
        }

        /// <summary>
        /// 获得内侧半径
        /// </summary>
        /// <returns></returns>
        public float GetRadiusInside()
        {
            return m_fInsideRadius;
        }

        /// <summary>
        /// 获得外侧半径
        /// </summary>
        /// <returns></returns>
        public float GetRadiusOutside()
        {
            float fScale = GetScale();
            // Outer edge = scaled inside radius + scaled border width. Example: scale 1, inside
            // 100, border 60 gives 160.
            return m_fInsideRadius + m_fBorderWidth * fScale;
        }

        // 设置角度
        public void SetAngleRange(float fBegin, float fEnd)
        {
            // Angles are in degrees and stored exactly as given. Wrap-around past 360 is resolved
            // later by GetAngleSum and GetAngleByStep.
            m_fAngleBegin = fBegin;
            m_fAngleEnd = fEnd;
        }
        public float GetAngleBegin() { return m_fAngleBegin; }
        public float GetAngleEnd() { return m_fAngleEnd; }


        // 设置运动朝向
        public void SetCCW(bool bCCW)
        {
            m_bCCW = bCCW;
        }
        public bool GetCCW() { return m_bCCW; }


        /// <summary>
        /// 序列化到XML中
        /// </summary>
        /// <param name="document"></param>
        /// <param name="element"></param>
        public override void SerialToXml(XmlDocument document, ref XmlElement element)
        {
            base.SerialToXml(document, ref element);
            // The scale is divided out so the saved radius matches what DeserialFromXml feeds back
            // into SetRadius.
            element.SetAttribute("raduisInside", (m_fInsideRadius / GetScale()).ToString());
            element.SetAttribute("angleMin", m_fAngleBegin.ToString());
            element.SetAttribute("angleMax", m_fAngleEnd.ToString());
            element.SetAttribute("ccw", m_bCCW ? "1" : "0");
        }

        /// <summary>
        /// XML反序列化
        /// </summary>
        /// <param name="element"></param>
        public override void DeserialFromXml(XmlElement element)
        {
            base.DeserialFromXml(element);
            // This is the unscaled file value; SetRadius below scales it and overwrites the field.
            m_fInsideRadius     = CMiscHelp.GetXmlElemFloat(element, "raduisInside", 100.0f);
            m_fAngleBegin       = CMiscHelp.GetXmlElemFloat(element, "angleMin", 0.0f);
            // If both angle attributes are missing, begin and end are both 0 and GetAngleSum
            // returns 0, giving an arc of no length.
            m_fAngleEnd         = CMiscHelp.GetXmlElemFloat(element, "angleMax", 0.0f);
            // Any value other than 1 reads as clockwise.
            m_bCCW              = CMiscHelp.GetXmlElemInt(element, "ccw", 1) == 1 ? true : false;
            SetRadius(m_fInsideRadius);
            // 重置中心参数
            SetCenter(GetCenter());
            // Reloads texture sizes, including the border width used by GetRadiusOutside and the
            // key width used by PtInside.
            OnInit();   
        }

        /// <summary>
        /// 获得判定区域
        /// </summary>
        /// <returns></returns>
        public override Rect GetJudgeRect()
        {
            Vector2 pointCenter = GetJudgeCenterByTime(Tell());
            // Judge-box-sized rectangle centered on where the ball is at the current time.
            Rect rect = new Rect(pointCenter.x - 0.5f * m_JudgeBox.x,
                                 pointCenter.y - 0.5f * m_JudgeBox.y,
                                 m_JudgeBox.x, m_JudgeBox.y);
            return rect;
        }

        /// <summary>
        /// 动画
        /// </summary>
        public override void OnAnim()
        {
            base.OnAnim();
            int nJudgeCount = GetJudgeCount();
            // All points along the path have been judged.
            if (m_nJudgeIndex >= nJudgeCount)
            {
                return;
            }
            // Judging starts only once the key is shown, GetFadeInShowTime before the judge time.
            if (GetJudgeTime() - GetFadeInShowTime() > Tell())
            {
                return;
            }

            // Time between consecutive judge points: one circle's time split into
            // GetJudgePointCount()-1 intervals. Point i's window runs from judge time + i·interval
            // to the next point's time. Example: 2 s per circle and 5 points give 0.5 s, so index
            // 2 covers 1.0–1.5 s after the judge time.
            float fTimePerCircle = GetTimePerCircle() / (GetJudgePointCount() - 1);
            float fJudgeBegin = GetJudgeTime() + fTimePerCircle * m_nJudgeIndex;
            float fJudgeEnd = GetJudgeTime() + fTimePerCircle * (m_nJudgeIndex + 1);

            // 判定区域
            float fJudgeExtScale = m_nJudgeIndex == 0 ? 1.2f : 2.4f;

            // The click area is centered on the ball's position at the start of the window and
            // enlarged 1.2 times for the first point, 2.4 times for later ones.
            float fStepFollow = GetStepByTime(fJudgeBegin);
            Vector2 pointCenter = GetJudgeCenterByStep(fStepFollow);
            Rect judgeClickRect = new Rect(pointCenter.x - 0.5f * fJudgeExtScale * GetJudgeBox().x,
                pointCenter.y - 0.5f * fJudgeExtScale * GetJudgeBox().y,
                fJudgeExtScale * GetJudgeBox().x, fJudgeExtScale * GetJudgeBox().y);


            // 第0点的判定，是不能根跟随开始之前动画播放的
            if (m_nJudgeIndex == 0)
            {
                bool bTouched = false;
                Vector2 refTouchPoint = new Vector2();

                // A click is taken only if no other key has marked this area. Marking it here
                // keeps one tap from being counted by two keys.
                if (!IHelp.GetBeatKeyManager().IsClkAreaMarked(judgeClickRect) &&
                    CInputHelp.IsRectAreaLogicFirstClicked(judgeClickRect, ref refTouchPoint))
                {
                    bTouched = true;
                    IHelp.GetBeatKeyManager().PushClkAreaMark(refTouchPoint,
                        fJudgeExtScale * GetJudgeBox().x, fJudgeExtScale * GetJudgeBox().y);
                }
                // Positive means the player is late, negative early.
                float fOffMissTime = Tell() - GetJudgeTime();
                enumJudgeResult imVal = GetJudgeValByOffTime(fOffMissTime);
                // Counted as a miss when later than GetJudgeValByOffTime's hit range or when this
                // point's window has ended. With no touch and still in time, nothing is set and
                // the check repeats on the next call.
                if ((fOffMissTime > 0.0f && imVal == enumJudgeResult.KEY_MISS) ||
                    fJudgeEnd < Tell())
                {
                    // 错过了
                    SetJudgeResult(enumJudgeResult.KEY_MISS);
                }
                else if (bTouched)
                {
                    SetJudgeResult(imVal);
                }
            }
            // 从1开始的判定点，当跟随结束后，默认命中
            else if (fJudgeBegin <= Tell())
            {
                // Later points are checked once, at the first call on or after their window start:
                // a touch inside the enlarged area gives PERFECT, otherwise MISS, and
                // SetJudgeResult moves on to the next point.
                bool bTouchJudge = false;

                // 如果触摸了区域，则认为已经命中了

                if (CInputHelp.CheckMouseContains(judgeClickRect) != -1)
                {
                    bTouchJudge = true;
                }
                SetJudgeResult(bTouchJudge ? enumJudgeResult.KEY_PERFECT : enumJudgeResult.KEY_MISS);
            }
        }

        /// <summary>
        /// 绘制
        /// </summary>
        public override void OnPaint()
        {
            if (m_nJudgeIndex < GetJudgeCount())
            {
                // Number of ping-pong rounds elapsed since the judge time; this is negative before
                // the judge time.
                float fPingStep = (Tell() - GetJudgeTime()) / GetTimePerCircle();
                int   nRound = Mathf.FloorToInt(fPingStep);
                // Clamped to [0, GetPingPongCount()-1], so round 0 is used before the judge time
                // and the last round after the end.
                nRound = Mathf.Min(Mathf.Max(0, nRound), GetPingPongCount() - 1);

                float fAlpha = GetPaintAlpha();
                float fScale = GetScale();

                // 回绘前一区间
                float fFrontRightStep = 0.0f;
                // The visible arc runs from step fFrontRightStep to fFrontLeftStep; by default it
                // is the whole arc, 0 to 1.
                float fFrontLeftStep = 1.0f;
                float fFadeInStartTime = GetJudgeTime() - GetFadeInTime();

                // During the first half of the fade-in, the arc grows from step 0.1 to 1.0.
                // Example: a quarter into the fade-in gives 0.1 + 1.8·0.25 = 0.55.
                if (Tell() < fFadeInStartTime + 0.5f * GetFadeInTime() && fFadeInStartTime <= Tell())
                {
                    fFrontLeftStep = 0.1f + 1.8f * (Tell() - fFadeInStartTime) / GetFadeInTime();
                }
                // In the last round the arc is eaten away toward the end where the ball stops:
                // step 0 when the round count is even, step 1 when it is odd.
                if (nRound + 1 == GetPingPongCount())
                {
                    float fSpan = (Tell() - GetJudgeTime());

                    // Once all rounds have passed, the arc collapses to an almost empty segment at
                    // that end.
                    if (GetPingPongCount() * GetTimePerCircle() <= fSpan)
                    {
                        if (GetPingPongCount() % 2 == 0)
                        {
                            fFrontRightStep = 0.0f;
                            fFrontLeftStep  = 0.000001f;
                        }
                        else
                        {
                            fFrontRightStep = 1.0f;
                            fFrontLeftStep = 1.0f;
                        }
                    }
                    else if (GetPingPongCount() % 2 == 0)
                    {
                        fFrontRightStep = 0.0f;
                        // Example: 2 rounds, 1 s per circle, 1.25 s after the judge time gives
                        // 1.25 % 1 = 0.25, so left = 0.75 and the arc spans steps 0 to 0.75.
                        fFrontLeftStep = (fSpan) % GetTimePerCircle();
                        fFrontLeftStep /= GetTimePerCircle();
                        fFrontLeftStep = 1.0f - fFrontLeftStep;
                    }
                    else
                    {
                        fFrontRightStep = (fSpan) % GetTimePerCircle();
                        fFrontRightStep /= GetTimePerCircle();
                    }
                }
                // Keeps the right step just below 1, so an odd-count arc ending at step 1 still
                // has a tiny span.
                fFrontRightStep = Mathf.Clamp(fFrontRightStep, 0.0f, 0.99999f);

                Vector2 vecCenter = GetCenter();
                Rect rect = new Rect();
                CUIAtlasHelp.GetImageRect(ref rect, "ui/beatkey/beatkey_items", GetBackBorderTextureName());
                float fRadius = GetRadiusInside() / fScale;
                // The ring is centered on the middle angle of the visible segment and spans (left
                // − right) · GetAngleSum degrees. The radius is passed unscaled, with the scale
                // given separately.
                IHelp.GetBeatKeyManager().PushDrawCommandRing(rect, vecCenter, fRadius, fScale * Vector2.one, fAlpha, 0,
                    GetAngleByStep(0.5f * (fFrontLeftStep + fFrontRightStep)),
                    (fFrontLeftStep - fFrontRightStep) * GetAngleSum());
      

                {
                    // Maps fAlpha 0 to 0.5 and 1 to 1, so the keys fade less than the ring.
                    float fInsideAlpha = 0.5f + 0.5f * fAlpha;
                    // In the last round of a multi-round key, the key at step 0 uses the end
                    // texture.
                    if (1 < GetPingPongCount() && nRound + 1 == GetPingPongCount())
                    {
                        IHelp.GetBeatKeyManager().PushDrawCommand(GetBackRoundEndTextureName(), GetJudgeCenterByStep(0.0f), GetBackGroundBPMScale() * fScale * Vector2.one, 0.0f, fInsideAlpha, 0);
                    }
                    else if (0.00001f > fFrontRightStep)
                    {
                        IHelp.GetBeatKeyManager().PushDrawCommand(GetBackRoundTextureName(), GetJudgeCenterByStep(0.0f), GetBackGroundBPMScale() * fScale * Vector2.one, 0.0f, fInsideAlpha, 0);
                    }
                    string key = nRound + 1 == GetPingPongCount() ? GetBackRoundEndTextureName() : GetBackRoundTextureName();
                    IHelp.GetBeatKeyManager().PushDrawCommand(key, GetJudgeCenterByStep(fFrontLeftStep), GetBackGroundBPMScale() * fScale * Vector2.one, 0.0f, fInsideAlpha, 0);

                    // 绘制数字
                    DrawNumberIndex();
                    // 计算外圈需要箭头的部分
                    {
                        DrawPingpongWidget();    
                        // Arrow count is roughly the arc length at the inside radius divided by
                        // 70. Example: radius 100 and 180° give 6.28·100/70·0.5 ≈ 4.49, so the
                        // step is ≈ 0.223 and arrows fall at 0.373, 0.596 and 0.819. The 0.501 cap
                        // keeps at least one arrow inside the 0.15–0.85 range.
                        float fRadiusAngle = 6.28f * GetRadiusInside();
                        fRadiusAngle /= 70.0f;
                        fRadiusAngle *= GetAngleSum();
                        fRadiusAngle /= 360.0f;

                        float fArrowStep = 1.0f / fRadiusAngle;
                        fArrowStep = Mathf.Min(0.501f, fArrowStep);
                        for (float i = fArrowStep + 0.15f; i < 0.85f; i += fArrowStep)
                        {
                            // Only arrows on the currently visible part of the arc are drawn.
                            if (fFrontRightStep <= i && fFrontLeftStep >= i)
                            {
                                Vector2 arrowPos = GetJudgeCenterByStep(i);
                                // Adding 180 turns the sprite around relative to
                                // GetTangentByStep's direction.
                                IHelp.GetBeatKeyManager().PushDrawCommand("arrow", arrowPos, fScale * UnityEngine.Vector2.one, GetTangentByStep(i) + 180.0f, fAlpha, 4);
                            }
                        }
                    }
                    // 绘制跟随块
                    int nBpm = IHelp.GetBeatKeyManager().GetBpm();
                    bool bInstruction = false;

                    float fFollowStep = GetStepByTime(Tell());

                    Vector2 pointCenter = GetJudgeCenterByStep(fFollowStep);

                    // The hover area starts one judge box left of and above the ball and spans 2.4
                    // boxes in each direction.
                    Rect instructionRect = new Rect(pointCenter.x - GetJudgeBox().x,
                                                    pointCenter.y - GetJudgeBox().y,
                                                    2.4f * GetJudgeBox().x,
                                                    2.4f * GetJudgeBox().y);
                    bool bMouseContains = CInputHelp.CheckMouseContains(instructionRect) != -1 ? true : false;
                    // Even rounds use the configured direction and odd rounds the opposite one,
                    // matching the ping-pong travel.
                    bool bIsCCW = ((nRound % 2) == 0) ? GetCCW() : !GetCCW();
                    // Ball spin is the fraction of the current round times bpm/120 turns, reduced
                    // to [0,1). Example: bpm 180 halfway through a round gives 0.75 → 270°, and
                    // 90° when counterclockwise.
                    float fAngle = (fPingStep - nRound) * (nBpm / 120.0f);
                    fAngle -= Mathf.Floor(fAngle);
                    fAngle *= 360.0f;
                    if (bIsCCW)
                    {
                        fAngle = 360.0f - fAngle;
                    }
                    if (bMouseContains)
                    {
                        // Under the finger, the ball is drawn highlighted and the help tip is
                        // shown at full strength.
                        IHelp.GetBeatKeyManager().PushDrawCommand("ball_Active_H", pointCenter, fScale * UnityEngine.Vector2.one, fAngle, fAlpha, 2);
                        bInstruction = true;
                        // 点击中了，需要将玩法介绍绘制出来
                        float fTipWidth = CBeatKeyManager.GetHelpImageWidth(GetBeatKeyType());
                        IHelp.GetBeatKeyManager().PushHelpDrawCommand(GetBeatKeyType(), pointCenter, 0.5f * (m_fWidth - fTipWidth) - 6, 1.0f);

                        // 绘制光晕
                        if (CAppOSHelp.IsHighQuality())
                        {
                            // fDrawTime cycles from 0 to 1 five times per time unit of Tell(),
                            // driving both the distance and the spin of the glow sprites.
                            float fDrawTime = Tell() * 5.0f;
                            fDrawTime = fDrawTime - Mathf.Floor(fDrawTime);

                            float fMinEdge = Mathf.Min(GetJudgeBox().x, GetJudgeBox().y);

                            // One glow sprite is drawn per entry in the shared static angle,
                            // length and scale arrays.
                            for (int i = 0; i < IBeatKeyFollow.fAngleArrayCos.Length; i++)
                            {
                                Vector2 pos = Vector2.zero;
                                pos.x = pointCenter.x + fMinEdge * (IBeatKeyFollow.fLengthArray[i] + IBeatKeyFollow.fLengthScaleArray[i] * fDrawTime) * IBeatKeyFollow.fAngleArrayCos[i];
                                pos.y = pointCenter.y + fMinEdge * (IBeatKeyFollow.fLengthArray[i] + IBeatKeyFollow.fLengthScaleArray[i] * fDrawTime) * IBeatKeyFollow.fAngleArraySin[i];

                                IHelp.GetBeatKeyManager().PushDrawCommand("Ball-FX3", 
                                    pos,
                                    IBeatKeyFollow.fScaleArray[i] * fScale * UnityEngine.Vector2.one, 
                                    fDrawTime * 60.0f, 1.2f,
                                    2);
                            }
                        }

                    }
                    else
                    {
                        IHelp.GetBeatKeyManager().PushDrawCommand("ball_Active", pointCenter, fScale * UnityEngine.Vector2.one, fAngle, fAlpha, 2);
                    }
                    // 除此之外，还有一些信息需要传递过去
                    float fPreTime = GetFadeInShowTime();
                    // Without hover, the help tip fades in during the GetFadeInShowTime before the
                    // judge time.
                    if (!bInstruction && Tell() < GetJudgeTime() && GetJudgeTime() - fPreTime <= Tell())
                    {
                        // Grows from 0 to 1 as the judge time nears. Example: 1 s lead with 0.25 s
                        // left gives 0.75.
                        float fDelta = 1.0f - (GetJudgeTime() - Tell()) / fPreTime;
                        float fTipWidth = CBeatKeyManager.GetHelpImageWidth(GetBeatKeyType());
                        IHelp.GetBeatKeyManager().PushHelpDrawCommand(GetBeatKeyType(), GetJudgeCenterByStep(0), 0.5f * (m_fWidth - fTipWidth) - 6, fDelta);
                    }
                }
            }
            // The base drawing runs even after every point has been judged.
            base.OnPaint();
        }

        /// <summary>
        /// 通过Step步长获得位置
        /// </summary>
        /// <returns></returns>
        public override Vector2 GetJudgeCenterByStep(float fStep)
        {
            Vector2 vecCenter = new Vector2();
            // 0.017453292 is π/180.
            float  fAngle = 0.017453292f * GetAngleByStep(fStep);

            // 半径求的
            float fRadius = 0.5f * (GetRadiusOutside() + GetRadiusInside());

            Vector2 pointCenter = GetCenter();
            vecCenter.x = pointCenter.x + fRadius * Mathf.Cos(fAngle);
            // y is subtracted because screen y points down, so increasing angles still appear
            // counterclockwise on screen.
            vecCenter.y = pointCenter.y - fRadius * Mathf.Sin(fAngle);


            return vecCenter;
        }

        public override float GetTangentByStep(float fStep)
        {

            // Uses the same round and direction rules as OnPaint, except that times before the
            // judge time count as round 0.
            float fPingStep = (Tell() - GetJudgeTime()) / GetTimePerCircle();
            fPingStep = Mathf.Max(0.0f, fPingStep);

            int   nRound = Mathf.FloorToInt(fPingStep);
            bool  bIsCCW = ((nRound % 2) == 0) ? GetCCW() : !GetCCW();
            float fAngle = GetAngleByStep(fStep);
            // Converts the arc angle into a sprite rotation. Example: angle 0 counterclockwise
            // gives 450 % 360 = 90, and 270 clockwise.
            fAngle = 90.0f - fAngle + 360.0f;
            if (!bIsCCW)
            {
                fAngle += 180.0f;
            }
            fAngle %= 360.0f;
            return fAngle;
        }

        public override float GetArrowAngle()
        {
            float fAngle = GetAngleByStep(1.0f);
            // Uses the base direction at the arc's end and is not reduced modulo 360, so results
            // range from 90 to 630.
            fAngle = 90.0f - fAngle + 360.0f;
            if (!GetCCW())
            {
                fAngle += 180.0f;
            }
            return fAngle;
        }

        /// <summary>
        /// 获得角度总和
        /// </summary>
        /// <returns></returns>
        public float GetAngleSum()
        {
            float lSumAngle = 0.0f;
            // Counterclockwise spans are measured upward from begin, clockwise spans downward,
            // adding 360 when needed. Example: counterclockwise 300→60 gives 420 − 300 = 120;
            // clockwise 0→180 gives 360 − 180 = 180; equal angles give 0.
            if (GetCCW())
            {
                // 逆时针
                float fAngleEnd = GetAngleBegin() > GetAngleEnd() ? GetAngleEnd() + 360.0f : GetAngleEnd();
                lSumAngle = fAngleEnd - GetAngleBegin();
            }
            else
            {
                float fAngleBegin = GetAngleBegin() < GetAngleEnd() ? GetAngleBegin() + 360.0f : GetAngleBegin();
                lSumAngle = fAngleBegin - GetAngleEnd();
            }
            return lSumAngle;
        }

        public override float GetAngleByStep(float fStep)
        {
            // Steps outside [0,1] are clamped to the arc's ends.
            fStep = Mathf.Clamp(fStep, 0.0f, 1.0f);
            float fAngle = 0.0f;
            if (GetCCW())
            {
               // 逆时针旋转
                float fAngleEnd = GetAngleBegin() > GetAngleEnd() ? GetAngleEnd() + 360.0f : GetAngleEnd();
                fAngle = Mathf.Lerp(GetAngleBegin(), fAngleEnd, fStep);
            }
            else
            {
                float fAngleBegin = GetAngleBegin() < GetAngleEnd() ? GetAngleBegin() + 360.0f : GetAngleBegin();
                fAngle = Mathf.Lerp(fAngleBegin, GetAngleEnd(), fStep);
            }
            // Only one 360 is removed. Example: counterclockwise 300→60 at step 0.75 gives 390 →
            // 30, while step 0.5 returns exactly 360.
            if (fAngle > 360.0f)
            {
                fAngle -= 360.0f;
            }
            return fAngle;
        }

        /// <summary>
        /// 计算最近角的偏移量
        /// </summary>
        /// <param name="fAngle"></param>
        /// <returns></returns>
        private float CalcNearestAngleOffset(float fAngle)
        {
            // The query angle is normalized to [0,360).
            fAngle %= 360.0f;
            if (0.0f > fAngle)
            {
                fAngle += 360.0f;
            }
            float fComAngle = 20.0f;
            Rect cRect = new Rect();
            CUIAtlasHelp.GetImageRect(ref cRect, "ui/beatkey/beatkey_items", GetBackRoundTextureName());
            // Half-angle covered by the unscaled key image at the middle radius, converted to
            // degrees below.
            fComAngle = Mathf.Atan2(cRect.width, GetRadiusInside() + GetRadiusOutside());
            fComAngle *= 57.2957795f;

            // Half the arc plus the key's half-angle, measured around the arc's middle angle.
            float fAngleDeltaPho = 0.5f * GetAngleSum() + fComAngle;
            float fLeftStep = GetAngleByStep(0.5f);
            float fAngleLeft = fLeftStep - fAngleDeltaPho;
            float fAngleRight = fLeftStep + fAngleDeltaPho;

            float fLeftMinOffset = Mathf.Abs(fAngle - fLeftStep);
            fLeftMinOffset = Mathf.Min(fLeftMinOffset, Mathf.Abs(360.0f + fAngle - fLeftStep));
            // The query direction lies on the extended arc, so the ring reaches the full outer
            // radius there.
            if (fLeftMinOffset < fAngleDeltaPho)
            {
                return 0.0f;
            }

            float fDeltaLeft = Mathf.Abs(fAngle - fAngleLeft);
            fDeltaLeft = Mathf.Min(fDeltaLeft, Mathf.Abs(360.0f + fAngle - fAngleLeft));
            float fDeltaRight = Mathf.Abs(fAngle - fAngleRight);
            fDeltaRight = Mathf.Min(fDeltaRight, Mathf.Abs(360.0f + fAngle - fAngleRight));
            // Otherwise, returns the angular distance to the nearer extended end of the arc.
            return Mathf.Min(fDeltaLeft, fDeltaRight);
        }

        /// <summary>
        /// 获得矩阵
        /// </summary>
        /// <returns></returns>
        private Rect GetBoundingBox()
        {
            Rect cRect = new Rect();
            // 计算上方
            float fAngleOffset = CalcNearestAngleOffset(90.0f);
            // Each extent works out to the outer radius times cos(offset), so an offset of 0 gives
            // the full outer radius. Example: a 0–180° counterclockwise arc contains 90°, so its
            // top is the outer radius above the center.
            cRect.y = -GetRadiusOutside() * Mathf.Sin(0.017453292f * (90.0f + fAngleOffset));

            float fAngleOffset2 = CalcNearestAngleOffset(270.0f);
            cRect.yMax = -GetRadiusOutside() * Mathf.Sin(0.017453292f * (270.0f + fAngleOffset2));

            // 计算左边
            float fAngleOffset3 = CalcNearestAngleOffset(180.0f);
            cRect.x = GetRadiusOutside() * Mathf.Cos(0.017453292f * (180.0f + fAngleOffset3));

            // 计算右边
            float fAngleOffset4 = CalcNearestAngleOffset(0.0f);
            cRect.xMax = GetRadiusOutside() * Mathf.Cos(0.017453292f * fAngleOffset4);

            return cRect;
        }

        protected override enumJudgeResult SetJudgeResult(enumJudgeResult result)
        {
            // The MIDI note is allowed only for the first and last points, and only if it was
            // already enabled. The previous setting is restored right after the base call.
            bool bBeatKeyMidiApplay = (m_nJudgeIndex == 0 || GetJudgeCount() - 1 == m_nJudgeIndex) ? true : false;
            bool bBeatKeyMidiEnable = CRoot.GetInstance().GetSoundManager().IsBeatKeyMidiEnable();

            CRoot.GetInstance().GetSoundManager().SetBeatKeyMidiEnable(bBeatKeyMidiApplay && bBeatKeyMidiEnable);

            enumJudgeResult imResult = base.SetJudgeResult(result);
            CRoot.GetInstance().GetSoundManager().SetBeatKeyMidiEnable(bBeatKeyMidiEnable);

            if (GetJudgeCount() - 1 == m_nJudgeIndex)
            {
                // 最后一个并不延时特效，因为最后一个点并没有一个时间上的跟随效应
                Vector2 posQuery = GetJudgeCenterByStep(GetPingPongCount() % 2 == 0 ? 0.0f : 1.0f);
                // For the last point, the result is shown where the ball stops (step 0 for an even
                // ping-pong count, 1 for odd), with no delay.
                SetDrawResult(imResult, posQuery);
            }
            else
            {
                float fStep = GetStepByTime(Tell());
                Vector2 pos = GetJudgeCenterByStep(fStep);
                // Earlier points show the result at the ball's current position, with a delay
                // argument of 0.16.
                SetDrawResult(imResult, pos, 0.16f);
            }
            // Moves to the next point only after the result is recorded, so the first/last checks
            // above use the point just judged.
            ++m_nJudgeIndex;
            return imResult;
        }
	}
}
