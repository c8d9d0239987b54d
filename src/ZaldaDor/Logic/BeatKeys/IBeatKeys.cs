/*
 * Drives one timed beat key on the animation timeline it inherits: it keeps the key's position as
 * screen fractions, a pixel judge box and a judge time, and grades how far a press is from that
 * time into a judge result. SetJudgeResult passes that result through equipped props, vibration,
 * broadcast and sound, and reports it to the beat key manager. SetDrawResult queues the result,
 * and any prop upgrade, for animation. OnPaint replays every queued entry through draw commands
 * and drops it once its animations or its lifetime run out. Position and judge time round-trip
 * through XML attributes, with OnInit called after loading, and a particle layout is built once
 * and shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Movie;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;

namespace ZaldaDor.DanceMode
{
    /// <summary>
    /// 节奏按键信息
    ///</summary>
    public class IBeatKeys : CAnimNode
    {
        private class stEffectInfo
        {
            public bool m_PlayEffect;
            public float m_EffectStartTime;
            public bool m_HighEffect;
            public float m_EffectAngleStart;
            public Vector2 m_EffectCenter;
            public float m_EffectHalfLength;

            public stEffectInfo()
            {
                m_PlayEffect = false;
                m_EffectStartTime = 0.0f;
                m_HighEffect = false;
                m_EffectAngleStart = 0f;
                m_EffectCenter = Vector2.zero;
                m_EffectHalfLength = 0;
            }
        }
        // 判定结果的动画数据
        private class stResultInfo
        {
            /// <summary>
            /// m_result is what is finally shown; m_beforeResult differs from it only when a prop
            /// upgraded the result, and OnPaint then replays the before result first.
            /// </summary>
            public enumJudgeResult m_result;
            public enumJudgeResult m_beforeResult;
            /// <summary>
            /// Tell() time when the entry was queued; every animation phase in OnPaint is measured
            /// from it.
            /// </summary>
            public float m_fTimeStart;
            public Vector2 m_v2Center;
            /// <summary>
            /// Where the judge text is drawn, 80 real-scale units above m_v2Center in y, as set by
            /// SetDrawResult.
            /// </summary>
            public Vector2 m_v2ResultCenter;
            /// <summary>
            /// IsHighCombo captured at queue time; it picks the h_ background and enables the spark
            /// ring.
            /// </summary>
            public bool m_bHigh;
            /// <summary>
            /// Upper bound in seconds on the entry's life, applied even if its animations have not
            /// finished.
            /// </summary>
            public float m_ValidTime;

            public stResultInfo()
            {
                m_v2Center = new Vector2();
                m_v2ResultCenter = new Vector2();
            }
        }
        // 道具消耗的动画信息
        private class stPropUseInfo
        {
            /// <summary>
            /// Tell() time of the prop use; OnPaint removes the icon one second after it.
            /// </summary>
            public float m_fTimeLabor;
            public Vector2 m_v2Center;
            /// <summary>
            /// Chooses the icon of prop 10002 when true, otherwise that of prop 10001.
            /// </summary>
            public bool m_toPerfect;
            /// <summary>
            /// Drift direction, chosen in SetDrawResult from which half of the screen the key is
            /// on.
            /// </summary>
            public bool m_toLeft;
        }
        // 特效信息
        private class stParticleInfo
        {
            public string name;
            /// <summary>
            /// Radians; OnPaint places the spark at x plus cosine and y minus sine of this angle.
            /// </summary>
            public float angle;
            public float size;
            /// <summary>
            /// scale0 and scale1 bound the distance multiplier lerped over the flash time; size
            /// scales the sprite itself.
            /// </summary>
            public float scale0;
            public float scale1;
        }

        /// <summary>
        /// Held as fractions of the screen size by SetCenter; GetCenter multiplies back to pixels
        /// using the current resolution.
        /// </summary>
        protected Vector2 m_BeatCenter;
        /// <summary>
        /// Pixel width and height of the touch area centered on GetCenter, set through SetJudgeBox.
        /// </summary>
        protected Vector2 m_JudgeBox;
        /// <summary>
        /// -1 means unset; DrawNumberIndex draws nothing for values of 0 or below.
        /// </summary>
        private int m_NumIndex;
        protected enumJudgeResult m_JudgeResult;
        /// <summary>
        /// Timeline time at which the key should be hit; saved as the judegTime attribute.
        /// </summary>
        private float m_fJudgeTime;
        /// <summary>
        /// Tell() time of the last trigger, -1 until RecordTriggerTime runs and again after Reset.
        /// </summary>
        protected float m_fJudgeTriggerTime;
        /// <summary>
        /// Pending result animations, appended by SetDrawResult and pruned inside OnPaint.
        /// </summary>
        private List<stResultInfo> m_listResults;
        private List<stPropUseInfo> m_listUseProp;
        /// <summary>
        /// Shared by all instances and filled by the first constructor that finds it empty.
        /// </summary>
        private static List<stParticleInfo> s_ListParticles;
        /// <summary>
        /// Set by TryUsePropItem when a prop changed the result; SetDrawResult reads and clears
        /// them to queue the prop icon.
        /// </summary>
        private bool m_bUseMissProp;
        private bool m_bUsePerfectProp;
        
        /// <summary>
        /// 构造函数
        /// </summary>
        public IBeatKeys()
        {
            m_JudgeBox = new Vector2();
            // KEY_INIT marks an unjudged key; OnAnimEnd and DrawNumberIndex both test for it.
            m_JudgeResult = enumJudgeResult.KEY_INIT;
            m_fJudgeTime = 0;
            m_fJudgeTriggerTime = -1.0f;
            m_BeatCenter = new Vector2();
            m_bUseMissProp = false;
            m_bUsePerfectProp = false;
            
            m_NumIndex = -1;
            m_listResults = new List<stResultInfo>();
            m_listUseProp = new List<stPropUseInfo>();
            
            // Created lazily, then filled only while empty, so later instances reuse the same
            // entries.
            if (null == s_ListParticles)
            {
                s_ListParticles = new List<stParticleInfo>();
            }
            if (0 == s_ListParticles.Count)
            {
                // The constant is the degrees-to-radians factor, so the three pat1 sparks sit at
                // 110, 230 and 350 degrees, 120 apart, and move out from 1 to 2.5 times their base
                // distance.
                for (int i = 0; 3 > i; ++i)
                {
                    stParticleInfo stInfo = new stParticleInfo();
                    stInfo.angle = 0.01745329251994329576923690768489f * (110 + 120 * i);
                    stInfo.name = "pat1";
                    stInfo.scale0 = 1.0f;
                    stInfo.scale1 = 2.5f;
                    stInfo.size = 1.0f;
                    
                    s_ListParticles.Add(stInfo);
                }
                
                // Six smaller pat4 sparks follow at fixed radian angles, with end distance
                // multipliers of 1.5 or 1.8 and sizes of 0.4 or 0.6.
                stParticleInfo stInfo1 = new stParticleInfo();
                stInfo1.angle = 1.4835298641950911586514695078487f;
                stInfo1.name = "pat4";
                stInfo1.scale0 = 1.0f;
                stInfo1.scale1 = 1.5f;
                stInfo1.size = 0.4f;
                s_ListParticles.Add(stInfo1);

                stParticleInfo stInfo3 = new stParticleInfo();
                stInfo3.angle = 0.48869219055841229339456861416423f;
                stInfo3.name = "pat4";
                stInfo3.scale0 = 1.0f;
                stInfo3.scale1 = 1.8f;
                stInfo3.size = 0.4f;
                s_ListParticles.Add(stInfo3);

                stParticleInfo stInfo4 = new stParticleInfo();
                stInfo4.angle = 4.1015237421116744293891416916897f;
                stInfo4.name = "pat4";
                stInfo4.scale0 = 1.0f;
                stInfo4.scale1 = 1.5f;
                stInfo4.size = 0.4f;
                s_ListParticles.Add(stInfo4);

                stParticleInfo stInfo5 = new stParticleInfo();
                stInfo5.angle = 0.08726646255830807768668205243504f;
                stInfo5.name = "pat4";
                stInfo5.scale0 = 1.0f;
                stInfo5.scale1 = 1.8f;
                stInfo5.size = 0.6f;
                s_ListParticles.Add(stInfo5);

                stParticleInfo stInfo6 = new stParticleInfo();
                stInfo6.angle = 4.6774827699864744266431874950966f;
                stInfo6.name = "pat4";
                stInfo6.scale0 = 1.0f;
                stInfo6.scale1 = 1.8f;
                stInfo6.size = 0.6f;
                s_ListParticles.Add(stInfo6);

                stParticleInfo stInfo7 = new stParticleInfo();
                stInfo7.angle = 2.8274333882308138040780920466102f;
                stInfo7.name = "pat4";
                stInfo7.scale0 = 1.0f;
                stInfo7.scale1 = 1.8f;
                stInfo7.size = 0.6f;
                s_ListParticles.Add(stInfo7);
            }
        }
        
        /// <summary>
        /// 获取所要缩放的值
        /// </summary>
        /// <returns></returns>
        public float GetScale()
        {
            // UI scale from CAppOSHelp, multiplied into every size and pixel offset that OnPaint
            // computes.
            return CAppOSHelp.GetScale();
        }
        
        // 是否是高连击
        public static bool IsHighCombo()
        {
            // False when there is no beat key manager, so callers need no null check; true from a
            // combo of 30 upward.
            return IHelp.GetBeatKeyManager() != null && 30 <= IHelp.GetBeatKeyManager().GetCombo() ? true : false;
        }

        /// <summary>
        /// OnInit
        /// </summary>
        public virtual void OnInit()
        {
        }

        /// <summary>
        /// 绘制判定结果
        /// </summary>
        public override void OnPaint()
        {
            // Returning here also skips the prop icon loop at the end of the method.
            if (0 == m_listResults.Count)
            {
                return;
            }
            // Spans in seconds: background pulse, spark flash, judge text motion, and the replay
            // of a result that a prop replaced.
            float fFrenzySpan = 0.4f;
            float fCoolSpan = 0.3f;
            float fMissSpan = 0.6f;
            float fChangeSpan = 0.3f;
            
            // Current timeline time; each entry's age is this minus its start.
            float fTimeBetween = Tell();
            float fScale = GetScale();
            
            
            // Only rect.width is used, as the base radius of the spark ring.
            Rect rect = CBeatKeyManager.GetImageRect(GetBackRoundTextureName());
            // The index advances only when an entry is kept, because RemoveAt shifts the next
            // entry into slot i.
            for (int i = 0; m_listResults.Count > i;)
            {
                stResultInfo stInfo = m_listResults[i];
                
                float fTime = fTimeBetween - stInfo.m_fTimeStart;
                enumJudgeResult result = stInfo.m_result;
                bool typeChange = false;
                bool playMiss = true;
                
                float fFrenzy = fTime / fFrenzySpan;
                float fMissOrCool = fTime / fMissSpan;
                // A prop changed the result: for the first 0.3 s the old result is replayed, and
                // the new text's motion starts 0.1 s late.
                if (stInfo.m_result != stInfo.m_beforeResult)
                {
                    if (fChangeSpan > fTime)
                    {
                        typeChange = true;
                        // During the change, fFrenzy tracks the 0.3 s change span instead of the
                        // 0.4 s pulse, so the background pulse follows it too.
                        fFrenzy = fTime / fChangeSpan;
                        result = stInfo.m_beforeResult;
                    }
                    if (0.1f <= fTime)
                    {
                        // Example: at an age of 0.4 s, fMissOrCool is (0.4 - 0.1) / 0.6 = 0.5.
                        fMissOrCool = (fTime - 0.1f) / fMissSpan;
                    }
                    else
                    {
                        // Before 0.1 s the new result's text is not drawn at all.
                        playMiss = false;
                    }
                }
                
                float fFlash = fTime / fCoolSpan;
                // Dropped once past m_ValidTime, or when pulse, flash and text progress have all
                // passed 1.
                if (fTime > stInfo.m_ValidTime || (1 < fFrenzy && 1 < fFlash && 1 < fMissOrCool))
                {
                    m_listResults.RemoveAt(i);
                }
                else
                {
                    ++i;
                    
                    fFrenzy = Mathf.Clamp01(fFrenzy);
                    fFlash = Mathf.Clamp01(fFlash);
                    fMissOrCool = Mathf.Clamp01(fMissOrCool);
                    
                    // Uses the final result; a result with no texture name, such as KEY_INIT,
                    // draws nothing for this entry.
                    string TextureName = GetJudgeResultTextureName(stInfo.m_result);
                    if (null == TextureName || 0 == TextureName.Length)
                    {
                        continue;
                    }
                    
                    // Full alpha for the first quarter of the pulse, then a linear fall to 0 at 1;
                    // e.g. fFrenzy 0.625 gives (1 - 0.625) / 0.75 = 0.5.
                    float fAlpha = 0.25f > fFrenzy? 1.0f : (1.0f - fFrenzy) / 0.75f;
                    // Scale climbs along a sine from 0.6 to 1.2 in the first quarter and then
                    // holds; e.g. fFrenzy 0.125 gives 0.6 + 0.6 * sin(45°) ≈ 1.02.
                    float fScale1 = 0.25f > fFrenzy? (0.6f + 0.6f * Mathf.Sin(90 * Mathf.Deg2Rad * (fFrenzy / 0.25f))) : 1.2f;
                    
                    string tName = string.Empty;
                    // The h_ background is used for perfect, and for any non-miss result queued
                    // during a high combo.
                    if (stInfo.m_result == enumJudgeResult.KEY_PERFECT || (stInfo.m_result != enumJudgeResult.KEY_MISS && stInfo.m_bHigh))
                        tName = "h_" + TextureName + "_1";
                    else
                        tName = TextureName + "_1";
                    
                    // 画背景
                    IHelp.GetBeatKeyManager().PushDrawCommand(
                        tName, 
                        stInfo.m_v2Center, 
                        2.0f * fScale1 * fScale * Vector2.one, 
                        0f, 
                        fAlpha, 
                        (int)EDanceLayer.EDL_4_Misc);
                    
                    // 判定字的放大系数
                    float fTextScale = result == enumJudgeResult.KEY_PERFECT ? 0.8f * 0.8f : 0.8f;
                    // A copy, so the per-phase offsets below never change the stored position.
                    Vector2 szResultCenter = Vector2.zero;
                    szResultCenter.x = stInfo.m_v2ResultCenter.x;
                    szResultCenter.y = stInfo.m_v2ResultCenter.y;
                    float alpha = 1.0f;
                    float angle = 0;
                    
                    // 判定有切换
                    if (typeChange)
                    {
                        // The first third fades the old text to 0.9; the remaining two thirds move
                        // it 120 scaled units toward negative y, fade it to 0.75 and shrink it to
                        // 0.8.
                        float fTimeValue = fFrenzy;
                        if (0.333f > fTimeValue)
                        {
                            fTimeValue *= 3f;
                        
                            alpha = Mathf.Lerp(1f, 0.9f, fTimeValue);
                        }
                        else
                        {
                            fTimeValue = (fTimeValue - 0.333f) / (1f - 0.333f);
                            // 绘制上移
                            szResultCenter.y += fScale * Mathf.Lerp(0.0f, -120f, fTimeValue);
                            alpha = Mathf.Lerp(0.9f, 0.75f, fTimeValue);
                            fTextScale *= Mathf.Lerp(1f, 0.8f, fTimeValue);
                        }

                        // 绘制上一次的判定
                        string before = GetJudgeResultTextureName(stInfo.m_beforeResult);
                        // Perfect uses the PERFECT2 texture rather than the name from
                        // GetJudgeResultTextureName.
                        string tex = stInfo.m_beforeResult == enumJudgeResult.KEY_PERFECT ? "PERFECT2" : before;
                        IHelp.GetBeatKeyManager().PushDrawCommand(
                            tex,
                            szResultCenter, 
                            fTextScale * fScale * fScale1 * Vector2.one,
                            angle,
                            alpha, 
                            (int)EDanceLayer.EDL_4_Misc);
                    }
                    
                    // From here the final result is drawn, also when the change branch above drew
                    // the old one.
                    result = stInfo.m_result;
                    if (playMiss)
                    {
                        if (result == enumJudgeResult.KEY_MISS)
                        {
                            // Miss motion on fMissOrCool: y offset goes from -40 to +10, back to
                            // 0, holds until 0.6, then moves to +90 while fading to 0.2, shrinking
                            // to 0.7 and turning through 180.
                            if(0.125f > fMissOrCool)
                            {
                                float fPhase = fMissOrCool / 0.125f;
                                szResultCenter.y += fScale * Mathf.Lerp(-40f, 10f, fPhase);
                                alpha = Mathf.Lerp(0.8f, 1.0f, fPhase);
                                fTextScale *= Mathf.Lerp(0.8f, 1.0f, fPhase);
                            }
                            else if (0.2f > fMissOrCool)
                            {
                                float fPhase = (fMissOrCool - 0.125f) / 0.075f;
                                szResultCenter.y += fScale * Mathf.Lerp(10, 0, fPhase);
                                alpha = 1f;
                                fTextScale *= Mathf.Lerp(0.8f,1.0f,fPhase);
                            }
                            else if (0.6f > fMissOrCool)
                            {
                                alpha = 1f;
                            }
                            else
                            {
                                float fPhase = (fMissOrCool - 0.6f) / 0.4f;
                                szResultCenter.y += fScale * Mathf.Lerp(0.0f, 90f, fPhase);
                                alpha = Mathf.Lerp(1f, 0.2f, fPhase);
                                fTextScale *= Mathf.Lerp(1f, 0.7f, fPhase);
                                angle = 180f * fPhase;
                            }
                        }
                        else
                        {
                            if (0.6f > fMissOrCool)
                            {
                                // Replaced result: scale eases from 2.2 to 1.6, then pulses with
                                // CMathHelp.GetPingPong between 1 and 1.8, then holds until 0.6.
                                if (stInfo.m_result != stInfo.m_beforeResult)
                                {
                                if (0.2f > fMissOrCool)
                                {
                                    float fPhase = fMissOrCool / 0.2f;
                                    
                                    alpha = 1f;
                                    fTextScale *= Mathf.Lerp(2.2f, 1.6f, fPhase);
                                }
                                else if (0.4f > fMissOrCool)
                                {
                                    float fPhase = (fMissOrCool - 0.2f) / 0.2f;
                                    szResultCenter.y = stInfo.m_v2ResultCenter.y;
                                    alpha = 1f;
                                    fTextScale *= CMathHelp.GetPingPong(1f, 1.8f, fPhase);
                                }
                                else
                                {
                                    alpha = 1.0f;
                                }
                                }
                                else
                                {
                                    // Direct result: slides in from a 50-unit y offset while
                                    // growing from 1.2 to 1.8, then pulses with GetPingPong
                                    // between 1 and 1.4, then holds until 0.6.
                                    if (0.12f > fMissOrCool)
                                {
                                    float fPhase = fMissOrCool / 0.12f;
                                    
                                    szResultCenter.y = stInfo.m_v2ResultCenter.y + fScale * Mathf.Lerp(50f, 0f, fPhase);
                                    alpha = 1f;
                                    fTextScale *= Mathf.Lerp(1.2f, 1.8f, fPhase);
                                }
                                else if (0.24f > fMissOrCool)
                                {
                                    float fPhase = (fMissOrCool - 0.12f) / 0.12f;
                                
                                    szResultCenter.y = stInfo.m_v2ResultCenter.y;
                                    alpha = 1f;
                                    fTextScale *= CMathHelp.GetPingPong(1f, 1.4f, fPhase);
                                }
                                else
                                {
                                    alpha = 1.0f;
                                }
                            }
                            }
                            else if (0.675f > fMissOrCool)
                            {
                                // Exit shared by non-miss results: a 10-unit y offset until 0.675,
                                // then the offset moves to -80 while fading and shrinking.
                                float fPhase = (fMissOrCool - 0.6f) / 0.075f;
                                
                                szResultCenter.y += fScale * Mathf.Lerp(0f, 10, fPhase);
                                alpha = 1f;
                            }
                            else
                            {
                                // Example: fMissOrCool 0.8375 gives fPhase 0.5, a y offset of -35
                                // and alpha 0.6.
                                float fPhase = (fMissOrCool - 0.675f) / 0.325f;                                
                                szResultCenter.y += fScale * Mathf.Lerp(10.0f, -80f, fPhase);
                                alpha = Mathf.Lerp(1f, 0.2f, fPhase);
                                fTextScale *= Mathf.Lerp(1f, 0.7f, fPhase);
                            }
                        }
                        
                        string tex = result == enumJudgeResult.KEY_PERFECT ? "PERFECT2" : TextureName;
                        IHelp.GetBeatKeyManager().PushDrawCommand(
                            tex,
                            szResultCenter, 
                            fTextScale * fScale * fScale1 * Vector2.one,
                            angle,
                            alpha, 
                            (int)EDanceLayer.EDL_4_Misc);

                    }
                    
                    // Perfect or high-combo results get a spark ring during the 0.3 s flash.
                    if (stInfo.m_result == enumJudgeResult.KEY_PERFECT || stInfo.m_bHigh)
                    {
                        if (1 >= fFlash)
                        {
                            // Spark alpha rises over the first 40% of the flash and falls to 0 by
                            // its end; e.g. fFlash 0.7 gives 1 - 0.3 / 0.6 = 0.5.
                            float fAlpha1 = 0.4f > fFlash? (fFlash / 0.4f) : (1.0f - ((fFlash - 0.4f) / 0.6f));
                            for (int n = 0; s_ListParticles.Count > n; ++n)
                            {
                                stParticleInfo stPatInfo = s_ListParticles[n];
                                float fFloat = Mathf.Lerp(stPatInfo.scale0, stPatInfo.scale1, fFlash);
                                Vector2 drawCenter = new Vector2();
                                // Distance from the center is half the background image width,
                                // times UI scale and the spark's lerped multiplier.
                                float fHalfLength = fScale * 0.5f * rect.width * fFloat;
                                drawCenter.x = stInfo.m_v2Center.x + fHalfLength * Mathf.Cos(stPatInfo.angle);
                                drawCenter.y = stInfo.m_v2Center.y - fHalfLength * Mathf.Sin(stPatInfo.angle);
                           
                                // Sparks turn from 0 to 70 over the flash.
                                IHelp.GetBeatKeyManager().PushDrawCommand(
                                    stPatInfo.name, 
                                    drawCenter, 
                                    stPatInfo.size * fScale * Vector2.one,
                                    70f * fFlash, 
                                    fAlpha1, 
                                    (int)EDanceLayer.EDL_4_Misc);
                            }
                        }
                    }
                }
            }
            
            // Each prop icon lives one second, sliding 120 real-scale units per second in its
            // drift direction while the last draw argument eases from 1 to 0.6.
            for (int j = 0; m_listUseProp.Count > j;)
            {
                stPropUseInfo stInfo = m_listUseProp[j];
                float fTime = fTimeBetween - stInfo.m_fTimeLabor;
                if (1 <= fTime)
                {
                    m_listUseProp.RemoveAt(j);
                }
                else
                {
                    // The icon follows the prop used: 10002 for the cool-to-perfect upgrade, 10001
                    // for the miss-to-hit rescue.
                    Texture2D iconTexture = IResourceManager.GetInstance().GetTexture(stInfo.m_toPerfect ? CPropManager.GetIconPath(10002) : CPropManager.GetIconPath(10001));
                    Vector2 szImageCenter = new Vector2(stInfo.m_v2Center.x, stInfo.m_v2Center.y);
                    float fLength = fTime * 120f * CAppOSHelp.GetRealScaleX();
                    if (stInfo.m_toLeft)
                    {
                        szImageCenter.x -= fLength;
                    }
                    else
                    {
                        szImageCenter.x += fLength;
                    }
                    CImageHelp.DrawImageSA(szImageCenter, iconTexture, 0.5f, Mathf.Lerp(1f, 0.6f, fTime));
                    ++j;
                }
            }
        }
        
        /// <summary>
        /// Seek
        /// </summary>
        /// <param name="fTime"></param>
        public override void Seek(float fTime)
        {
            // In PVE mode a plain seek; otherwise, if the new time is outside the live window,
            // judge state is reset and the seek is repeated after Reset.
            if (CPveManager.GetInstance().IsPveMode())
            {
                base.Seek(fTime);
            }
            else
            {
                base.Seek(fTime);
                if (!IsValide())
                {
                    Reset();
                }
                
                base.Seek(fTime);
            }
        }
        
        /// <summary>
        /// IsValide
        /// </summary>
        /// <returns></returns>
        public override bool IsValide()
        {
            // Live window runs from m_fTimeStart to 0.3 s past m_fTimeEnd, keeping the key valid
            // briefly after it ends.
            return m_fTimeStart <= Tell() && Tell() < (m_fTimeEnd + 0.3f) ? true : false;
        }
        
        /// <summary>
        /// IsValide
        /// </summary>
        /// <param name="fTime"></param>
        /// <returns></returns>
        public override bool IsValide(float fTime)
        {
            // For a given time the window opens 1 s before m_fTimeStart and closes at m_fTimeEnd,
            // without the 0.3 s grace.
            return (m_fTimeStart - 1) <= fTime && fTime < m_fTimeEnd ? true : false;
        }

        /// <summary>
        /// 获取按键类型
        /// </summary>
        /// <returns></returns>
        public virtual enumBeatKeyType GetBeatKeyType()
        {
            // The base key reports no type; subclasses override this.
            return enumBeatKeyType.BEAT_KEY_NONE;
        }
        
        public virtual string GetBackRoundTextureName()
        {
            // key_G2 is used during a high combo; OnPaint also sizes the spark ring from this
            // texture's rect.
            string textureName = "key_G";
            if (IsHighCombo())
                textureName += "2";
            return textureName;
        }
        
        public static string GetJudgeResultTextureName(enumJudgeResult result)
        {
            // Results without a case, such as KEY_INIT, map to an empty string, which OnPaint
            // treats as nothing to draw.
            string textureName = string.Empty;
            switch(result)
            {
            case enumJudgeResult.KEY_PERFECT:
                textureName = "perfect";
                break;
            case enumJudgeResult.KEY_MISS:
                textureName = "miss";
                break;
            case enumJudgeResult.KEY_COOL:
                textureName = "cool";
                break;
            case enumJudgeResult.KEY_HIT:
                // KEY_HIT is shown with the nice texture.
                textureName = "nice";
                break;
            }
            return textureName;
        }

        /// <summary>
        /// 取得号码
        /// </summary>
        /// <returns></returns>
        public int GetNumberIndex()
        {
            return m_NumIndex;
        }
        
        /// <summary>
        /// 设置号码
        /// </summary>
        /// <param name="nValue"></param>
        public virtual void SetNumberIndex(int nValue)
        {
            m_NumIndex = nValue;
        }

        /// <summary>
        /// 验证是否按下了Judge键
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public virtual bool PtInside(Vector2 pt)
        {
            // Hit test against the pixel judge rectangle around the current center.
            if (GetJudgeRect().Contains(pt))
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// 获取判定值
        /// </summary>
        /// <returns></returns>
        
        public enumJudgeResult GetJudgeResult()
        {
            return m_JudgeResult;
        }
        
        /// <summary>
        /// Reset
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            // Clears pending result animations and returns the key to unjudged, so it can be
            // judged again after a rewind.
            m_listResults.Clear();
            m_JudgeResult = enumJudgeResult.KEY_INIT;
            m_fJudgeTriggerTime = -1.0f;
        }
        
        /// <summary>
        /// SerialToXml
        /// </summary>
        /// <param name="document"></param>
        /// <param name="element"></param>
        public override void SerialToXml(XmlDocument document, ref XmlElement element)
        {
            base.SerialToXml(document, ref element);
            
            // Writes the stored screen fractions, which DeserialFromXml multiplies back by screen
            // size.
            element.SetAttribute("x", m_BeatCenter.x.ToString());
            element.SetAttribute("y", m_BeatCenter.y.ToString());
            // The attribute name judegTime has to match the one read in DeserialFromXml.
            element.SetAttribute("judegTime", m_fJudgeTime.ToString());
        }
        
        /// <summary>
        /// DeserialFromXml
        /// </summary>
        /// <param name="element"></param>
        public override void DeserialFromXml(XmlElement element)
        {
            base.DeserialFromXml(element);
            
            Vector2 v2 = new Vector2();
            // Values are screen fractions, defaulting to 0.5; SetCenter then clamps them in pixels
            // and stores fractions again.
            v2.x = CMiscHelp.GetXmlElemFloat(element, "x", 0.5f) * Screen.width;
            v2.y = CMiscHelp.GetXmlElemFloat(element, "y", 0.5f) * Screen.height;
            SetCenter(v2);
            
            SetJudgeTime(CMiscHelp.GetXmlElemFloat(element, "judegTime", 0f));
            // Called last, so overrides see the loaded center and judge time.
            OnInit();
        }
        
        public override float CalculateTimeOffset(float fTime)
        {
            // Absolute distance in seconds from the judge time, ignoring whether the time is early
            // or late.
            float fValue = Mathf.Abs(GetJudgeTime() - fTime);
            return fValue;
        }

        public virtual int GetBeatKeyNodeJudgeCount()
        {
            // One judge point by default, which is why the first and last judge centers below both
            // return the center.
            return 1;
        }
        
        public virtual Vector2 GetFistJudgeCenter()
        {
            return GetCenter();
        }

        public virtual Vector2 GetLastJudgeCenter()
        {
            return GetCenter();
        }

        public virtual void SetCenter(Vector2 pointCenter)
        {
            // Input is in pixels; it is clamped in pixels and then stored as fractions.
            m_BeatCenter = pointCenter;
            
            // 获取当前的x和y分辨率
            int cx = Screen.width;
            int cy = Screen.height;

            // Keeps the whole judge box at least 6 pixels inside the screen; e.g. width 800 with a
            // box 100 wide clamps x to 56..744.
            m_BeatCenter.x = Mathf.Clamp(m_BeatCenter.x, 6 + 0.5f * GetJudgeBox().x, Screen.width - 0.5f * GetJudgeBox().x - 6);
            m_BeatCenter.y = Mathf.Clamp(m_BeatCenter.y, 6 + 0.5f * GetJudgeBox().y, Screen.height - 0.5f * GetJudgeBox().y - 6);
            
            // Divides by the resolution read on this call.
            m_BeatCenter.x /= cx;
            m_BeatCenter.y /= cy;
        }

        public Vector2 GetCenter()
        {
            // Converted with the resolution at call time, so a stored key scales with the screen.
            return new Vector2(m_BeatCenter.x * Screen.width, m_BeatCenter.y * Screen.height);
        }

        public virtual Rect GetJudgeRect()
        {
            // Rect takes a corner, so the box is shifted by half its size to center it on
            // GetCenter.
            Rect rtJudge = new Rect(
                GetCenter().x - 0.5f * m_JudgeBox.x, 
                GetCenter().y - 0.5f * m_JudgeBox.y, 
                m_JudgeBox.x, 
                m_JudgeBox.y);
            return rtJudge;
        }
        
        public virtual void SetJudgeTime(float fTime)
        {
            m_fJudgeTime = fTime;
        }

        /// <summary>
        /// GetJudgeTiem
        /// </summary>
        /// <returns></returns>
        public float GetJudgeTime()
        {
            return m_fJudgeTime;
        }

        public override void OnAnim()
        {
            base.OnAnim();
            
            float fNow = Tell();
            
            // Until one second before the node's end, the manager is told on each call that a beat
            // key exists.
            if ((m_fTimeEnd - 1.0f) > fNow)
            {
                IHelp.GetBeatKeyManager().TellExistBeatKeyColor();
            }
        }


        public override void OnAnimBegin()
        {
            // 此时可以压入新的节奏key了
            Vector2 vBound = GetTimeRange();
            // Registers this key with the manager using its first and last judge centers, the y of
            // GetTimeRange and the judge time.
            CRoot.GetInstance().GetDanceManager().GetBeatkeyManager().PushNextBeatKey(GetFistJudgeCenter(), GetLastJudgeCenter(), vBound.y, GetJudgeTime(), this);
        }

        public override void OnAnimEnd()
        {
            // A key still unjudged when its animation ends becomes a miss through SetJudgeResult,
            // so a prop can still rescue it.
            if (enumJudgeResult.KEY_INIT == GetJudgeResult())
            {
                SetJudgeResult(enumJudgeResult.KEY_MISS);
            }
        }

        /// <summary>
        /// GetJudgleTriggerTime
        /// </summary>
        /// <returns></returns>
        public float GetJudgeTriggerTime()
        {
            return m_fJudgeTriggerTime;
        }

        /// <summary>
        /// GetFadeInTiem
        /// </summary>
        /// <returns></returns>
        public float GetFadeInShowTime(int bpm)
        {
            // bpm is clamped to 80..160; e.g. 120 gives 0.6 s, 160 gives 0.45 s and 80 gives 0.9
            // s.
            int tBpm = Mathf.Clamp(bpm, 80, 160);
                     
            float fRtn = 0.6f * 120 / tBpm;

            return fRtn;
        }

        public virtual float GetJudgeEndMissTime(int bpm)
        {
            int tBpm = Mathf.Clamp(bpm, 80, 160);
            float fRtn = tBpm / 120f;

            // The miss deadline is 0.5 s after the judge time at 120 bpm, scaled by 120 / bpm;
            // e.g. 160 bpm gives 0.375 s.
            return GetJudgeTime() + 0.5f / fRtn;
        }
        public float GetFadeInShowTime()
        {
            // Falls back to 120 bpm when there is no manager.
            int iBpm = null != IHelp.GetBeatKeyManager() ?  IHelp.GetBeatKeyManager().GetBpm() : 120;
            return GetFadeInShowTime(iBpm);
        }

        public float GetFadeInTime()
        {
            return 1;
        }

        public float GetFadeOutTime()
        {
            return 1.2f;
        }

        public Vector2 GetJudgeBox()
        {
            return m_JudgeBox;
        }

        protected float GetPaintAlpha()
        {
            float fAlpha = 1.0f;
            float fShowTime = 0f;
            float fEndTime = 0f;
            // GetTimeRange fills the show and end times that bound the fade in and fade out.
            GetTimeRange(ref fShowTime, ref fEndTime);
            float fNow = Tell();
            if (fNow < GetJudgeTime())
            {
                // Fade-in completes halfway from show time to judge time; e.g. show 1.0, judge 2.0
                // and now 1.25 give alpha 0.5.
                float fLerp = 2 * (Tell() - fShowTime) / (GetJudgeTime() - fShowTime);
                fLerp = Mathf.Clamp(fLerp, 0f, 1f);
                fAlpha = Mathf.Lerp(0f, 1.0f, fLerp);                
            }
            else
            {
                float fTimeLeft = fEndTime - fNow;
                // After the judge time, alpha falls linearly to 0 over the last 0.4 s; e.g. 0.2 s
                // left gives 0.5.
                if (0f <= fTimeLeft && 0.4f >= fTimeLeft)
                {
                    fAlpha = fTimeLeft * 2.5f;
                }
            }
            
            return fAlpha;
        }
        
        /// <summary>
        /// 绘制号码
        /// </summary>
        protected void DrawNumberIndex()
        {
            // No number in edit or introduce mode, for an unset index, or once the key is judged.
            if (CRoot.GetInstance().GetMovieSystem().IsEditMode() || CRoot.GetInstance().GetMovieSystem().IsIntroduceMode())
            {
                return;
            }
            
            if (0 >= GetNumberIndex())
            {
                return;
            }
            
            if (enumJudgeResult.KEY_INIT != GetJudgeResult())
            {
                return;
            }

            float fAlpha = GetPaintAlpha();
            
            float fScale = GetScale() * GetBackGroundBPMScale();
            // Clamped to two digits; 1 to 9 draw one sprite named by the digit at the first judge
            // center.
            int nValue = Mathf.Clamp(GetNumberIndex(), 1, 99);
            if (9 >= nValue)
            {
                IHelp.GetBeatKeyManager().PushDrawCommand(
                    nValue.ToString(),
                    GetFistJudgeCenter(),
                    fScale * Vector2.one,
                    0.0f,
                    fAlpha,
                    1);
            }
            else
            {
                Rect rect = new Rect();
                // The width of the image named 1 in the beatkey_items atlas sets the spacing; e.g.
                // 42 draws 4 and 2 half a width either side of the center.
                CUIAtlasHelp.GetImageRect(ref rect, "ui/beatkey/beatkey_items", "1");
                
                Vector2 v2Real = GetFistJudgeCenter();
                Vector2 n1 = Vector2.zero;
                n1.Set(v2Real.x - 0.5f * rect.width * fScale, v2Real.y);
              
                Vector2 n2 = Vector2.zero;
                n2.Set(v2Real.x + 0.5f * rect.width * fScale, v2Real.y);
                 
                
                IHelp.GetBeatKeyManager().PushDrawCommand(
                    (nValue / 10).ToString(),
                    n1,
                    fScale * Vector2.one,
                    0.0f,
                    fAlpha,
                    1);

                IHelp.GetBeatKeyManager().PushDrawCommand(
                    (nValue % 10).ToString(),
                    n2,
                    fScale * Vector2.one,
                    0.0f,
                    fAlpha,
                    1);
            }
        }
        
        /// <summary>
        /// 设置判定框
        /// </summary>
        /// <param name="fWidth"></param>
        /// <param name="fHeight"></param>
        protected void SetJudgeBox(float fWidth, float fHeight)
        {
            m_JudgeBox.x = fWidth;
            m_JudgeBox.y = fHeight;
        }

        protected void RecordTriggerTime()
        {
            m_fJudgeTriggerTime = Tell();
        }

        protected enumJudgeResult TryUsePropItem(enumJudgeResult result)
        {
            // Props are never consumed in introduce mode.
            if(IHelp.GetMovieSystem().IsIntroduceMode())
            {
                return result;
            }

            // A miss tries to consume prop 10001 and becomes a hit; a cool tries 10002 and becomes
            // perfect; other results pass through unchanged.
            if (enumJudgeResult.KEY_MISS == result)
            {
                bool ret = CPropEquipManager.GetInstance().UseEquipedProp(10001);
                if (ret)
                {
                    m_bUseMissProp = true;
                }
                return ret ? enumJudgeResult.KEY_HIT : enumJudgeResult.KEY_MISS;
            }
            else if (enumJudgeResult.KEY_COOL == result)
            {
                bool ret = CPropEquipManager.GetInstance().UseEquipedProp(10002);
                if (ret)
                {
                    m_bUsePerfectProp = true;
                }
                return ret ? enumJudgeResult.KEY_PERFECT : result;
            }
            else
            {
                return result;
            }
        }
        protected virtual enumJudgeResult SetJudgeResult(enumJudgeResult result)
        {
            // The post-prop result is stored first, so every later step sees the upgraded value.
            m_JudgeResult = TryUsePropItem(result);
            
            if (!IHelp.GetMovieSystem().IsEditMode())
            {
                if (enumJudgeResult.KEY_MISS == m_JudgeResult)
                {
                    // 触发震动
                    CBeatKeyManager beatKeyManager = IHelp.GetBeatKeyManager();
                    CBeatKeyCtrlNode ctrlNode = null != beatKeyManager ? beatKeyManager.GetCtrlNode() : null;
                    int combo = null != ctrlNode ? ctrlNode.GetCombo() : 0;
                    // Vibration and a highlight broadcast happen only when the score ratio for the
                    // current combo is above 10; with no control node the combo counts as 0.
                    int ratio = CDanceScoreRatio.GetInstance().GetSelfScoreRatio(combo);
                    if (10 < ratio)
                    {
                        CAppOSHelp.Vibrator();

                        CDataArray msg = CMiscHelp.CreateBroadCastMsg();
                        msg.Push((int)enumHighLightType.HLT_BeatKeyMiss);
                        msg.Push(IHelp.GetMainRole().GetUserId());
                        // The message carries the highlight type, then the main role's user id.
                        msg.Flush();
                    }
                }
                
                if (enumJudgeResult.KEY_PERFECT == m_JudgeResult)
                {
                    // A perfect plays a one-shot clip only when beat key midi is enabled.
                    if (IHelp.GetSoundManager().IsBeatKeyMidiEnable())
                    {
                        AudioClip clip = IResourceManager.GetInstance().GetAudioClip("Midi/BeatKey/perfect");
                        IHelp.GetSoundManager().PlayOnce(clip);
                    }
                }
            }
            
            // Reported to the manager in every mode, edit mode included.
            CRoot.GetInstance().GetDanceManager().GetBeatkeyManager().PushJudgeResult(m_JudgeResult, false);
            
            if (CPveManager.GetInstance().IsPveMode())
            {
                CPveManager.GetInstance().TriggerBeatKey();
            }
            
            return m_JudgeResult;
        }
        
        protected void SetDrawResult(enumJudgeResult result, Vector2 center, float fShowStep)
        {
            // The prop branches below match only the upgraded results KEY_HIT and KEY_PERFECT
            // together with the flags TryUsePropItem set.
            stResultInfo stInfo = new stResultInfo();
            enumJudgeResult finalResult = result;
            
            // fShowStep caps the entry's lifetime in OnPaint; the two-argument overload passes 1
            // s.
            stInfo.m_ValidTime = fShowStep;
            stInfo.m_result = finalResult;
            // 偏移判定字符位置
            stInfo.m_v2ResultCenter.x = center.x;
            // The text sits 80 real-scale units from the key center in negative y.
            stInfo.m_v2ResultCenter.y = center.y - 80 * CAppOSHelp.GetRealScaleY();
            
            stInfo.m_v2Center.x = center.x;
            stInfo.m_v2Center.y = center.y;
            
            stInfo.m_fTimeStart = Tell();
            stInfo.m_bHigh = IsHighCombo();
            
            // Clearing the flag ties each prop use to one queued hit animation.
            if (enumJudgeResult.KEY_HIT == result && m_bUseMissProp)
            {
                m_bUseMissProp = false;
                stInfo.m_beforeResult = enumJudgeResult.KEY_MISS;
                stPropUseInfo useInfo = new stPropUseInfo();
                useInfo.m_toPerfect = false;
                useInfo.m_v2Center = center;
                // The icon starts 100 real-scale units from the key toward the screen's middle and
                // keeps drifting that way.
                if (0.5f * Screen.width > useInfo.m_v2Center.x)
                {
                    useInfo.m_toLeft = false;
                    useInfo.m_v2Center.x += 100 * CAppOSHelp.GetRealScaleX();
                }
                else
                {
                    useInfo.m_toLeft = true;
                    useInfo.m_v2Center.x -= 100 * CAppOSHelp.GetRealScaleX();
                }
                useInfo.m_v2Center.y -= 80 * CAppOSHelp.GetRealScaleY();
                useInfo.m_fTimeLabor = Tell();
                m_listUseProp.Add(useInfo);
            }
            else if (enumJudgeResult.KEY_PERFECT == result && m_bUsePerfectProp)
            {
                m_bUsePerfectProp = false;
                stInfo.m_beforeResult = enumJudgeResult.KEY_COOL;
                stPropUseInfo useInfo = new stPropUseInfo();
                useInfo.m_toPerfect = true;
                useInfo.m_v2Center = center;
                if (0.5f * Screen.width > useInfo.m_v2Center.x)
                {
                    useInfo.m_toLeft = false;
                    useInfo.m_v2Center.x += 100 * CAppOSHelp.GetRealScaleX();
                }
                else
                {
                    useInfo.m_toLeft = true;
                    useInfo.m_v2Center.x -= 100 * CAppOSHelp.GetRealScaleX();
                }
                useInfo.m_v2Center.y -= 80 * CAppOSHelp.GetRealScaleY();
                useInfo.m_fTimeLabor = Tell();
                m_listUseProp.Add(useInfo);
            }
            else
            {
                // Without a prop, before equals result, so OnPaint skips the change replay.
                stInfo.m_beforeResult = finalResult;
            }
            
            
            m_listResults.Add(stInfo);
        }
        
        protected void SetDrawResult(enumJudgeResult result, Vector2 center)
        {
            SetDrawResult(result, center, 1f);
        }
        
        protected enumJudgeResult GetJudgeValByOffTime(float fTime)
        {
            // Offsets are multiplied by bpm / 120 with bpm clamped to 80..160; e.g. at 160 bpm
            // 0.06 s becomes 0.08 and stays perfect, while 0.07 s becomes about 0.093 and is cool.
            int tBpm = Mathf.Clamp(IHelp.GetBeatKeyManager().GetBpm(), 80, 160);
            float fRate = tBpm / 120f;
            fTime *= fRate;
            // Scaled values below -0.2 return KEY_HIT without grading, so e.g. -0.3 is a hit and
            // never a miss; other negatives are graded by size.
            if (0 > fTime)
            {
                //偏早最大值取值为-0.2
                if (-0.2f > fTime)
                {
                    return enumJudgeResult.KEY_HIT;
                }
                fTime = -fTime;
            }
            
            // Bands on the scaled size: up to 0.08 perfect, up to 0.2 cool, up to 0.5 hit, beyond
            // that miss.
            if (0.08f >= fTime)
            {
                return enumJudgeResult.KEY_PERFECT;
            }
            else if (0.2f >= fTime)
            {
                return enumJudgeResult.KEY_COOL;
            }
            else if (0.5f >= fTime)
            {
                return enumJudgeResult.KEY_HIT;
            }
            else
            {
                return enumJudgeResult.KEY_MISS;
            }
            
        }
        
        protected virtual float GetBackGroundBPMScale()
        {
            // After the judge time the background stays at scale 1.
            float fTimeSub = Tell() - GetJudgeTime();
            if (0 < fTimeSub)
            {
                return 1f;
            }
            
            int iBpm = null != IHelp.GetBeatKeyManager() ? IHelp.GetBeatKeyManager().GetBpm() : 120;            
            // Pulses once per beat: the first half of each beat before the judge time eases from
            // 1.1 to 1; e.g. 120 bpm and 0.6 s before judge give 1.2 beats, fraction 0.2 and scale
            // 1.06.
            float fStep =  60f / iBpm;
            
            fTimeSub = Mathf.Abs(fTimeSub);
            fTimeSub /= fStep;
            fTimeSub -= Mathf.Floor(fTimeSub);
            
            if (0.5f <= fTimeSub)
            {
                return 1f;
            }
            else
            {
                // 动态伸缩进行缓进
                return Mathf.Lerp(1.1f, 1f, fTimeSub * 2);
            }
        }
    }
}
