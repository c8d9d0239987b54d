/*
 * Drives one timed animation node with a half-open time window [start, end), a fade-in value and
 * an optional nested CAnimTrack. A static factory turns a type-name string into a concrete
 * subclass, which is how CAnimSequence rebuilds nodes from XML. Each frame the owner calls
 * OnUpdate with the elapsed time. OnUpdate stores that time, fires OnAnimBegin once on entering
 * the window, and then calls OnAnim. OnAfterUpdate then reads the stored time and fires
 * OnAfterAnim while inside the window, or OnAnimEnd once after leaving it. The m_bTriggered flag
 * links the begin and end callbacks across these two calls.
 */
using UnityEngine;
using System.Xml;
using ZaldaDor.Framework.Misc;
using ZaldaDor.DanceMode;

namespace ZaldaDor.Framework.Movie
{
    public class CAnimNode
    {
        public CAnimNode()
        {
            m_pAnimTrack = null;
        }

        /// <summary>
        /// Matches name exactly and case-sensitively against the known type names. Any other name,
        /// null included, returns null so that the caller can skip it.
        /// </summary>
        public static CAnimNode CreateAnimNodeByName(string name)
        {
            if (0 == string.Compare("BeatKeySimple", name))
            {
                return new ZaldaDor.DanceMode.CBeatKeySimple();
            }
            else if (0 == string.Compare("BeatKeyFollowSphere", name))
            {
                return new ZaldaDor.DanceMode.CBeatKeyFollowSphere();
            }
            else if (0 == string.Compare("BeatKeyHold", name))
            {
                return new ZaldaDor.DanceMode.CBeatKeyHold();
            }
            else if (0 == string.Compare("BeatKeyFollowDirect", name))
            {
                return new ZaldaDor.DanceMode.CBeatKeyFollowDirect();
            }
            else if (0 == string.Compare("CameraUnityAnim", name))
            {
                return new CCameraUnityAnim();
            }
            else if (0 == string.Compare("CAnimNodeRole", name))
            {
                return new CAnimNodeRole();
            }
            else if(0 == string.Compare("CAnimMusicSection", name))
            {
                return new CAnimMusicSection();
            }
            else if(0 == string.Compare("BeatKeyCouple", name))
            {
                return new ZaldaDor.DanceMode.CBeatKeyCouple();
            }
            else if(0 == string.Compare("ClassicalKey", name))
            {
                return new ZaldaDor.DanceMode.ClassicalKeyQueue();
            }
            
            return null;
        }

        /// <summary>
        /// Writes the time values with float.ToString, which uses the current culture. The nested
        /// track goes into an "animTrack" child element only when one exists.
        /// </summary>
        public virtual void SerialToXml(XmlDocument document, ref XmlElement element)
        {
            element.SetAttribute("timeStart", m_fTimeStart.ToString());
            element.SetAttribute("timeEnd", m_fTimeEnd.ToString());
            element.SetAttribute("fadeIn", m_fFadeIn.ToString());
            if (m_pAnimTrack != null)
            {
                XmlElement eleTrack = document.CreateElement("animTrack");
                element.AppendChild(eleTrack);
                m_pAnimTrack.SerialToXml(document, ref eleTrack);
            }
        }

        /// <summary>
        /// A missing attribute falls back to 0. The track is read only when the very first child
        /// node is named animTrack; otherwise any existing m_pAnimTrack is kept.
        /// </summary>
        public virtual void DeserialFromXml(XmlElement element)
        {
            m_fTimeStart = CMiscHelp.GetXmlElemFloat(element, "timeStart", 0.0f);
            m_fTimeEnd = CMiscHelp.GetXmlElemFloat(element, "timeEnd", 0.0f);
            m_fFadeIn = CMiscHelp.GetXmlElemFloat(element, "fadeIn", 0.0f);

            if (null != element.FirstChild
                && 0 == string.Compare("animTrack", element.FirstChild.Name))
            {
                m_pAnimTrack = null;
                m_pAnimTrack = new CAnimTrack();
                m_pAnimTrack.DeserialFromXml(element.FirstChild as XmlElement);
            }
        }

        public virtual bool IsReady()
        {
            return true;
        }

        public virtual string GetUniqueName()
        {
            return string.Empty;
        }

        /// <summary>
        /// Gives the distance from fTime to the nearer window boundary, whether fTime is inside or
        /// outside. For window [2,5], time 3 gives min(1,2)=1 and time 7 gives min(5,2)=2.
        /// </summary>
        public virtual float CalculateTimeOffset(float fTime)
        {            
            float   fTimeToStart    = Mathf.Abs(m_fTimeStart - fTime);
            float   fTimeToEnd      = Mathf.Abs(m_fTimeEnd - fTime);
            return  Mathf.Min(fTimeToStart, fTimeToEnd);
        }

        // 检查是否开始
        public virtual bool IsValide(float fTime)
        {
            // The window is half-open: a time equal to m_fTimeEnd is outside, and a node whose
            // start equals its end is never valid.
            return (m_fTimeStart <= fTime && fTime < m_fTimeEnd);
        }

        public virtual bool IsValide()
        {
            return (m_fTimeStart <= Tell() && Tell() < m_fTimeEnd);
        }

        /// <summary>
        /// Only clears the trigger flag; Reset also rewinds the elapsed time.
        /// </summary>
        public virtual void OnReset()
        {
            m_bTriggered = false;
        }

        // 播放中
        public virtual void OnAnim()
        {
            
        }

        // 动作结束
        public virtual void OnAfterAnim()
        {
            
        }

        // 第一次播放
        public virtual void OnAnimBegin()
        {

        }
        
        // 播放结束
        public virtual void OnAnimEnd()
        {
            
        }

        public virtual void OnPaint()
        {

        }

        public virtual void Seek(float fTime)
        {
            m_fTimeElapsed = fTime;
        }

        /// <summary>
        /// Uses the time stored by the last OnUpdate or Seek. OnAnimEnd fires only if OnAnimBegin
        /// fired earlier, and clearing the flag lets a later re-entry begin again.
        /// </summary>
        public void OnAfterUpdate()
        {
            if (IsValide(Tell()))
            {
                OnAfterAnim();
            }
            else
            {
                if(m_bTriggered)
                {
                    OnAnimEnd();
                    m_bTriggered = false;
                }
            }
        }

        /// <summary>
        /// If the time jumps over the whole window in a single step, neither OnAnimBegin nor OnAnim
        /// runs for that node.
        /// </summary>
        public void OnUpdate(stAnimParam param)
        {
            m_fTimeElapsed = param.m_fTimeElapsed;
            if (IsValide(m_fTimeElapsed))
            {
                if (!m_bTriggered)
                {
                    OnAnimBegin();
                    m_bTriggered = true;
                }

                OnAnim();
            }
        }

        public virtual void Reset()
        {
            m_bTriggered = false;
            m_fTimeElapsed = 0.0f;
        }

        public virtual void Pause()
        {
            
        }

        public virtual void Resume()
        {
            
        }

        public float Tell()
        {
            return m_fTimeElapsed;
        }

        /// <summary>
        /// Negative while the stored time is still before the window start.
        /// </summary>
        public float Elapsed()
        {
            return Tell() - m_fTimeStart;
        }

        public void SetTimeRange(float fStart, float fEnd)
        {
            m_fTimeStart = fStart;
            m_fTimeEnd = fEnd;
        }

        public void GetTimeRange(ref float fStartOut, ref float fEndOut)
        {
            fStartOut = m_fTimeStart;
            fEndOut = m_fTimeEnd;
        }

        public Vector2 GetTimeRange()
        {
            return new Vector2(m_fTimeStart, m_fTimeEnd);
        }

        /// <summary>
        /// Negative if the end was set before the start; SetTimeRange does not check the order.
        /// </summary>
        public float GetTimeLength()
        {
            return m_fTimeEnd - m_fTimeStart;
        }

        public void SetFadeIn(float fFadeIn)
        {
            m_fFadeIn = fFadeIn;
        }

        public float GetFadeIn()
        {
            return m_fFadeIn;
        }
        /// <summary>
        /// Null unless a track was set up by DeserialFromXml.
        /// </summary>
        public CAnimTrack GetAnimTrack()
        {
            return m_pAnimTrack;
        }

        /// <summary>
        /// Set by CAnimSequence.AddNode.
        /// </summary>
        public CAnimSequence Owner
        {
            get;
            set;
        }

        protected float m_fTimeStart;
        protected float m_fTimeEnd;
        protected float m_fFadeIn;
        protected CAnimTrack m_pAnimTrack;

        protected float m_fTimeElapsed;
        protected bool m_bTriggered;

        
    }

    
}
