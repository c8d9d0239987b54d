/*
 * Base for follow-style beat keys whose judge point travels along a path. A step from 0 to 1 is
 * derived from time, bouncing back and forth once per circle for the ping-pong count, and
 * subclasses turn a step into a position and angle. Judge time, circle time and ping-pong count
 * together define the key's time range, which OnFillTimeParams recomputes whenever one of them is
 * set or loaded from XML. Drawing helpers pick high-combo textures, swing a return arrow and pulse
 * the background with the BPM.
 */
using System.Xml;
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

namespace ZaldaDor.DanceMode
{
	public abstract class IBeatKeyFollow : IBeatKeys
	{
		public IBeatKeyFollow()
		{
			m_iPingPongCount = 1;
			m_fTimePerCircle = 1.0f;
			m_iJudgePointCount = 2;
		}
		
		#region params
		protected static float[] fAngleArraySin = new float[] { 
			0.087f, 0.866f, 0.866f, 0.087f, -0.906f,-0.985f,-0.707f };
		protected static float[] fAngleArrayCos = new float[] { 
			0.997f, 0.5f, -0.5f, -0.996f, -0.423f,0.174f,0.707f };
		
		protected static float[] fLengthScaleArray = new float[] { 
			0.4f, 0.35f, 0.3f, 0.2f, 0.25f, 0.24f, 0.28f};
		protected static float[] fLengthArray = new float[] { 
			0.30f,0.45f,0.54f,0.48f,0.50f,0.55f,0.40f};
		
		protected static float[] fScaleArray = new float[]{
			0.30f,0.45f,0.54f,0.48f,0.50f,0.55f,0.40f};
		#endregion
		
		#region xml load/save
		/// <summary>
		/// Writes the three follow parameters after the base attributes, under the same names that
		/// DeserialFromXml reads back.
		/// </summary>
		public override void SerialToXml(XmlDocument document, ref XmlElement element)
		{
			base.SerialToXml (document, ref element);
			element.SetAttribute("pingpongCount", m_iPingPongCount.ToString());
			element.SetAttribute("circleTime", m_fTimePerCircle.ToString());
			element.SetAttribute("judgePointCount", m_iJudgePointCount.ToString());
		}
		
		public override void DeserialFromXml(XmlElement element)
		{
			base.DeserialFromXml(element);
			
			m_iPingPongCount = CMiscHelp.GetXmlElemInt(element, "pingpongCount", 1);
			// A missing circleTime loads as 0, unlike the constructor's 1.
			m_fTimePerCircle = CMiscHelp.GetXmlElemFloat(element, "circleTime", 0.0f);
			m_iJudgePointCount = CMiscHelp.GetXmlElemInt(element, "judgePointCount", 2);
			
			// Recomputes the time range from the freshly loaded values.
			OnFillTimeParams();
		}
		
		#endregion
		
		#region beatkey widget

		// texture help
		public string GetBackBorderTextureName()
		{
			return IBeatKeys.IsHighCombo() ? "border_G_H" : "border_G";
		}

		public override string GetBackRoundTextureName()
		{
			return IBeatKeys.IsHighCombo() ? "BallBG_H" : "BallBG";
		}

		public string GetBackRoundEndTextureName()
		{
			return IBeatKeys.IsHighCombo() ? "BallEnd_H" : "BallEnd";
		}
		
		public override void OnAnim()
		{
			base.OnAnim();
		}
		
		public override void SetJudgeTime(float fTime)
		{
			base.SetJudgeTime(fTime);
			OnFillTimeParams();
		}
		
		public int GetJudgePointCount()
		{
			return m_iJudgePointCount;
		}
		
		public void SetJudgePointCount(int nPointCount)
		{
			// Keeps at least two points, so the first and last index map to steps 0 and 1.
			m_iJudgePointCount = Mathf.Max(2, nPointCount);
		}
		
		/// <summary>
		/// Spreads points evenly over the step range; with 3 points, indices 0, 1 and 2 give steps
		/// 0, 0.5 and 1.
		/// </summary>
		public Vector2 GetJudgeCenterByIndex(int nJudgePointIndex)
		{
			float fStep = (float)nJudgePointIndex / (float)(GetJudgePointCount() - 1);
			return GetJudgeCenterByStep(fStep);
		}
		
		/// <summary>
		/// Before judge time the step is 0. After the last circle it rests at 1 for an odd
		/// ping-pong count and at 0 for an even one. In between it runs from 0 to 1 on
		/// even-numbered circles and back on odd ones. Example: judge time 10, circle 2, time 12.5
		/// gives a delta of 2.5, one full circle and a remainder of 0.25, reversed to 0.75.
		/// </summary>
		public float GetStepByTime(float fTime)
		{
			float fStep = 0.0f;
			if (GetJudgeTime() >= fTime)
			{
				fStep = 0.0f;
			}
			else if (GetJudgeTime() + GetPingPongCount() * GetTimePerCircle() < fTime)
			{
				fStep = (0 != GetPingPongCount() % 2) ? 1.0f : 0.0f;
			}
			else
			{
				float fTimeDelta = fTime - GetJudgeTime();
				int nCircleCount = (int)(fTimeDelta / GetTimePerCircle());
				fStep = (fTimeDelta - nCircleCount * GetTimePerCircle())/GetTimePerCircle();
				if (0 != nCircleCount % 2)
				{
					fStep = 1.0f - fStep;
				}
			}
			return fStep;
		}
		
		public override Vector2 GetFistJudgeCenter()
		{
			return GetJudgeCenterByStep(0.0f);
		}
		
		public override Vector2 GetLastJudgeCenter()
		{
			// Matches the step where GetStepByTime rests after the last circle.
			float fStep = (0 != GetPingPongCount() % 2) ? 1.0f : 0.0f;
			return GetJudgeCenterByStep(fStep);
		}
		
		public override float GetJudgeEndMissTime(int bpm)
		{
			//更改原因：60和120BPM的动画时间不同，需要计算miss显示偏差
			int clampBPM = Mathf.Clamp(bpm, 80, 160);
			float slowScale = clampBPM / (float)120.0;
			return GetJudgeTime() + GetPingPongCount() * GetTimePerCircle() + 0.5f / slowScale;
		}
		
		public Vector2 GetJudgeCenterByTime(float fTime)
		{
			float fStep = GetStepByTime(fTime);
			return GetJudgeCenterByStep(fStep);
		}
		
		public bool IsJudgeTime(float fTime)
		{
			bool bResult = GetJudgeTime() <= fTime &&
				GetJudgeTime() + GetPingPongCount() * GetTimePerCircle() >= fTime;
			return bResult;
		}
		
		public int GetPingPongCount()
		{
			return m_iPingPongCount;
		}
		
		public void SetPingPongCount(int nCount)
		{
			m_iPingPongCount = Mathf.Max(1, (int)nCount);
			OnFillTimeParams();
		}
		
		public float GetTimePerCircle()
		{
			return m_fTimePerCircle;
		}
		
		public void SetTimePerCircle(float fTime)
		{
			m_fTimePerCircle = fTime;
			OnFillTimeParams();
		}
		
		public abstract Vector2 GetJudgeCenterByStep(float fStep);
		public abstract float GetAngleByStep(float fStep);
		public abstract float GetArrowAngle();
		public virtual float GetTangentByStep(float fStep)
		{
			float fAngle = GetAngleByStep(fStep);
			// Example: a path angle of 90 becomes 360.
			fAngle = 450.0f - fAngle;
			return fAngle;
		}
		
		public override int GetBeatKeyNodeJudgeCount()
		{
			return GetJudgeCount();
		}
		
		protected int GetJudgeCount()
		{
			// Consecutive passes share their end point, so each extra pass adds points minus one;
			// e.g. 3 passes with 4 points give 2*3+4 = 10.
			return (GetPingPongCount() - 1) * (GetJudgePointCount() - 1) + GetJudgePointCount();
		}
		
		protected void OnFillTimeParams()
		{
			// The range runs from the fade-in before judge time to the fade-out after the last
			// circle.
			float fStart = GetJudgeTime() - GetFadeInTime();
			float fEnd = GetJudgeTime() + m_fTimePerCircle * m_iPingPongCount + GetFadeOutTime();
			SetTimeRange(fStart, fEnd);
		}

		protected void DrawPingpongWidget()
		{
			// Drawn only for keys with more than one pass, from half the fade-in before judge time
			// until the first circle ends.
			if (1 >= GetPingPongCount())
			{
				return;
			}
			float fTime = Tell() - (GetJudgeTime() - 0.5f * GetFadeInTime());
			if (0 > fTime)
			{
				return;
			}
			if (GetJudgeTime() + GetTimePerCircle() < Tell()) 
			{
				return;
			}
			const float fKeepTime = 0.26f;
			const float fBlankTime = 0.26f;
			
			float fArrowRotate = GetArrowAngle();
			
			float fTotalCircleTime = fKeepTime + fBlankTime;
			// In each 0.52 s cycle the arrow swings from -12 to +12 degrees and back during the
			// first 0.26 s, then holds still at its base angle.
			float fCurCircle = fTime % fTotalCircleTime;
			if (fKeepTime > fCurCircle)
			{
				fCurCircle = 2.0f *(fCurCircle / fKeepTime);
				if (1.0f < fCurCircle)
				{
					fCurCircle = 2.0f - fCurCircle;
				}
				float fMaxRotateAngle = 12.0f;
				fArrowRotate += Mathf.Lerp(-fMaxRotateAngle, fMaxRotateAngle, fCurCircle);
			}
			
			const string szArrowTexture = "arrow";
			Vector2 vLastJudge = GetJudgeCenterByStep(1.0f);
			float fScale = GetScale();
			IHelp.GetBeatKeyManager().PushDrawCommand(szArrowTexture, vLastJudge, 
				fScale * Vector2.one, fArrowRotate, 1.0f, 4);
		}
		
		protected override float GetBackGroundBPMScale()
		{
			// Falls back to 120 BPM when no beat key manager exists; at that BPM a beat lasts 0.5
			// s.
			int nBpm = IHelp.GetBeatKeyManager() != null? IHelp.GetBeatKeyManager().GetBpm() : 120;
			const float fMaxScale = 1.0f;
			const float fMinScale = 1.1f;
			
			float fBeatTime = 60.0f / nBpm;
			float fCurTime = Tell() - GetJudgeTime();
			// After judge time the scale holds 1.0 for the first half of each beat, then lerps
			// toward 1.1.
			if (0.0f < fCurTime)
			{
				fCurTime /= fBeatTime;
				fCurTime -= Mathf.Floor(fCurTime);
				if (0.5f > fCurTime)
				{
					return fMaxScale;
				}
				return Mathf.Lerp(fMaxScale, fMinScale, (fCurTime - 0.5f) * 2.0f);
			}
			// Before judge time the beat is measured backward: the scale goes from 1.1 down to 1.0
			// in the first half and holds 1.0 after.
			fCurTime = Mathf.Abs(fCurTime);
			fCurTime /= fBeatTime;
			fCurTime -= Mathf.Floor(fCurTime);
			if (0.5f <= fCurTime)
			{
				return fMaxScale;
			}
			return Mathf.Lerp(fMinScale, fMaxScale, (fCurTime) * 2.0f);
		}
		
		#endregion
		
		#region member define
		private int m_iPingPongCount;
		private float m_fTimePerCircle;
		private int m_iJudgePointCount;
		#endregion
	}
	
	public class CBeatKeySequenceInfo
	{
		public int beatKeyCount;
		public int judgeCount;
		public int maxScore;
		public int simpleCount;
		public int coupleCount;
		public int holdCount;
		public int followSphereCount;
		public int followDirectCount;
		
		public CBeatKeySequenceInfo()
		{
			beatKeyCount = 0;
			judgeCount = 0;
			maxScore = 0;
			simpleCount = 0;
			coupleCount = 0;
			holdCount = 0;
			followSphereCount = 0;
			followDirectCount = 0;
		}
	}
}
