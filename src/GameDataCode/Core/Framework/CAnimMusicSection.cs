/*
 * A timeline node for one music section, split into phases by time: Prepare from the section
 * start, BeatKey after PrepareTime, Final at FinalTime before the end, then End. OnAnimBegin asks
 * the dance mode manager for this section's index. Each OnAnim call moves at most one phase
 * forward once Tell() reaches that phase's start, and runs its handler: Prepare triggers a scene
 * effect, and Final submits the score and may trigger applause. During Prepare, OnPaint draws the
 * round banner and, in classical key mode, a 3-2-1 countdown. Both phase lengths are saved to and
 * loaded from XML.
 */
using System.Xml;
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;
using ZaldaDor.DanceMode;

namespace ZaldaDor.Framework.Movie
{
	public class CAnimMusicSection : CAnimNode
	{
		// 扩展属性
		private float m_fPrepareTime;
		private float m_fFinalTime;
		// 当前状态
		private enumTriggerState m_TriggerIndex;
		// 第几段.
		private int m_CurIndex;

		public CAnimMusicSection()
		{
			m_fPrepareTime = 2.0f;
			m_fFinalTime = 5.0f;
			// -1 means no section index has been assigned yet; Reset restores it.
			this.m_CurIndex = -1;
			m_TriggerIndex = enumTriggerState.Trigger_None;
		}


		public override string GetUniqueName()
		{
			return "CAnimMusicSection";
		}

		public int CurTriggerIndex()
		{
			return this.m_CurIndex;
		}

		/// <summary>
		/// Example: with a time range of 10 to 40, PrepareTime 2 and FinalTime 5, the Prepare phase
		/// starts at 10, BeatKey at 12, Final at 35 and End at 40.
		/// </summary>
		public float GetTriggerTime(enumTriggerState state)
		{
			float fStartTime = 0.0f;
			float fEndTime = 0.0f;
			GetTimeRange(ref fStartTime, ref fEndTime);

			switch (state)
			{
				case enumTriggerState.Trigger_None:
				case enumTriggerState.Trigger_Prepare:
					{
						return fStartTime;
					}
				case enumTriggerState.Trigger_BeatKey:
					{
						return fStartTime + this.PrepareTime;
					}
				case enumTriggerState.Trigger_Final:
					{
						return fEndTime - this.FinalTime;
					}
				case enumTriggerState.Trigger_End:
					{
						return fEndTime;
					}
			}

			// A state outside the switch falls back to the section end.
			return fEndTime;
		}

		public enumTriggerState GetTriggerState()
		{
			return this.m_TriggerIndex;
		}

		/// <summary>
		/// 准备时间长短
		/// </summary>
		public float PrepareTime
		{
			get
			{
				return m_fPrepareTime;
			}
			set
			{
				m_fPrepareTime = value;
			}
		}

		public float FinalTime
		{
			get
			{
				return m_fFinalTime;
			}
			set
			{
				this.m_fFinalTime = value;
			}
		}

		public float BeatKeyTime
		{
			get
			{
				float fStartTime = 0.0f;
				float fEndTime = 0.0f;
				GetTimeRange(ref fStartTime, ref fEndTime);

				// Using the same numbers, 40 - 10 - 2 - 5 gives 23 seconds of beat-key play; this
				// can go negative if the two phases are longer than the section.
				return fEndTime - fStartTime - this.PrepareTime - this.FinalTime;
			}
		}

		// 从xml读取新加属性
		public override void SerialToXml(XmlDocument document,
												   ref XmlElement element)
		{
			base.SerialToXml(document, ref element);
			element.SetAttribute("PrepareTime", this.PrepareTime.ToString());
			element.SetAttribute("FinalTime", this.FinalTime.ToString());
		}
		public override void DeserialFromXml(XmlElement element)
		{
			base.DeserialFromXml(element);
			// Missing attributes fall back to the same 2 and 5 seconds that the constructor sets.
			PrepareTime = CMiscHelp.GetXmlElemFloat(element, "PrepareTime", 2.0f);
			FinalTime = CMiscHelp.GetXmlElemFloat(element, "FinalTime", 5.0f);
		}

		public override void OnAnimBegin()
		{
			this.m_TriggerIndex = enumTriggerState.Trigger_None;

			// The section index is fetched anew each time the animation begins, so it follows the
			// order in which sections start.
			this.m_CurIndex = CDanceModeManager.GetDanceModeIns().TriggerNewSection();
		}

		public override void OnAnimEnd()
		{
			SetTriggerState(enumTriggerState.Trigger_End);
		}

		// 操作时间接口.
		public override void Seek(float fTime)
		{
			base.Seek(fTime);

			// PVE 不用重置
			if (CPveManager.GetInstance().IsPveMode())
			{
				return;
			}

			// After the reset, this single OnAnim call can only reach Prepare. Later calls step
			// one phase each through the rest and run their handlers again, including the score
			// submission.
			SetTriggerState(enumTriggerState.Trigger_None);

			OnAnim();
		}
		public override void OnAnim()
		{
			if (enumTriggerState.Trigger_End <= GetTriggerState())
			{
				return;
			}

			// The +1 steps to the next phase, so the enum values must run None, Prepare, BeatKey,
			// Final, End in order.
			if (this.GetTriggerTime(GetTriggerState() + 1) <= Tell())
			{
				SetTriggerState(GetTriggerState() + 1);


				////////////////////////////////////
				switch (GetTriggerState())
				{
					case enumTriggerState.Trigger_Prepare:
						{
							OnTriggerPrepare();
						}
						break;
					case enumTriggerState.Trigger_BeatKey:
						{
							OnTriggerBeatKey();
						}
						break;
					case enumTriggerState.Trigger_Final:
						{
							OnTriggerFinal();
						}
						break;
					default:
						break;
				}


			}

		}

		public override void OnPaint()
		{
			// 只有在进入开始状态后, 才执行对应绘制操作.
			float fTime = Elapsed();
			switch (GetTriggerState())
			{
				case enumTriggerState.Trigger_Prepare:
					{
						if(CDanceModeManager.PlayMode != ENUM_PLAY_MODE.PLAY_MODE_SCORE)
						{
							PushDrawRoundCommand();

							if(CDanceModeManager.KeyMode == ENUM_KEY_MODE.KEY_MODE_CLASSICAL)
							{
								PushDrawCountDownCommand(fTime);
							}							
						}
					}
					break;

				default:
					break;
			}

		}

		/// <summary>
		/// 逻辑函数也在这里?明明是个数据结构
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			// Both fields go back to their constructor values, so the next OnAnimBegin starts from
			// None again.
			this.m_CurIndex = -1;
			this.m_TriggerIndex = enumTriggerState.Trigger_None;
		}

		private void OnTriggerPrepare()
		{
			// 调用用于准备的音效.
			float fStartTime = 0.0f;
			float fEndTime = 0.0f;
			GetTimeRange(ref fStartTime, ref fEndTime);
			// The duration passed is the section length minus FinalTime, which is the Prepare plus
			// BeatKey span: 25 s for a 30 s section with FinalTime 5.
			CSceneEffectManager.GetInstance().CallDefaultEffect(fEndTime - fStartTime  - this.FinalTime);
		}

		private void OnTriggerBeatKey()
		{
		}

		private void OnTriggerFinal()
		{
			// 因为真正的输入检查发生在打击点, 为了同步, 把上传逻辑后置.

			if(CDanceModeManager.PlayMode != ENUM_PLAY_MODE.PLAY_MODE_SCORE 
				|| (CDanceModeManager.PlayMode == ENUM_PLAY_MODE.PLAY_MODE_SCORE && 
				this.m_CurIndex >= ClassicalKeyLogic.FakeSectionID))
			{
				// Outside score mode the score is always sent; in score mode it is sent only when
				// the index is at least ClassicalKeyLogic.FakeSectionID.
				IHelp.GetBeatKeyManager().SubmitCurScoreToServer(m_CurIndex);
			}

			float fStartTime = 0.0f;
			float fEndTime = 0.0f;
			GetTimeRange(ref fStartTime, ref fEndTime);

			// 偶数就播 鼓掌
			if(0 != m_CurIndex && 0 == (m_CurIndex % 2) && ((m_CurIndex + 1) != CDanceModeManager.GetDanceModeIns().GetSectionCount()) )
			{
				// The duration is the section time that remains after the current point.
				CSceneEffectManager.GetInstance().CallShowTimeEffect(fEndTime - fStartTime - this.Elapsed());
			}
		}

		// 设置阶段
		private void SetTriggerState(enumTriggerState state)
		{
			this.m_TriggerIndex = state;
		}



		//------------------
		// 绘制一些动画表现
		private void PushDrawRoundCommand()
		{
			float fTime = Elapsed();

			// The banner runs for the shorter of 2 s and 80% of PrepareTime. With PrepareTime 2
			// that is 1.6 s, which is then normalised to 0..1.
			float fLast = Mathf.Min(2.0f, 0.80f * PrepareTime);
			if (fLast > fTime)
			{
				float fTimeDivised = fTime / fLast;

				// 中间坐标
				// 需要根据白色的背景确定最终的中间
				Vector2 v2Center = Vector2.zero;
				{
					v2Center.x = 0.50f * Screen.width;
					v2Center.y = 0.50f * Screen.height;
				}

				float fScale = 1.0f;
				float fSuitScale = 1.40f;
				{
					// For the first 20% of the run the banner slides in from the left edge to the
					// centre.
					if (0.20f > fTimeDivised)
					{
						v2Center.x = Mathf.Lerp(0, v2Center.x, 5 * fTimeDivised);
					}
					else if (0.80f > fTimeDivised)
					{
						// 回弹
						if (0.40f > fTimeDivised)
						{
							// From 20% to 40%, the digit scale comes from CMathHelp.GetPingPong
							// between 1.4 and 2.0; from 40% to 80% the banner rests at the centre
							// with scale 1.4.
							fSuitScale = CMathHelp.GetPingPong(1.4f, 2.0f, (fTimeDivised - 0.2f) * 5.0f);
						}
					}
					else
					{
						// In the last 20% it slides from the centre to the right edge of the
						// screen.
						float fInter = (fTimeDivised - 0.8f) * 5.0f;
						v2Center.x = Mathf.Lerp(v2Center.x, (float)Screen.width, fInter);
					}
				}

				// 轮次和 打x/燃x
				///////////////////////////////////////////////
				Texture2D imgBG = null;

				int nSectionIndex = CDanceModeManager.GetDanceModeIns().GetSectionIndex();
				float fRealSuitScale = CAppOSHelp.GetScale();
				float fRealScale = fRealSuitScale * fSuitScale;
				if (ENUM_PLAY_MODE.PLAY_MODE_HEART == CDanceModeManager.PlayMode)
				{
					//第七次 准备时间的背景
					if (nSectionIndex < 6)
					{

						imgBG = IResourceManager.GetInstance().GetTexture("ui/beatkey/musicItems/round");
						Texture2D imgNum = IResourceManager.GetInstance().GetTexture("ui/beatkey/musicItems/round" + (nSectionIndex + 1).ToString());
						if (null != imgNum && null != imgBG)
						{
							CImageHelp.DrawImageSA(v2Center, imgBG, new Vector2(fRealSuitScale, fRealSuitScale), fScale);

							Vector2 realCenter = Vector2.zero;
							// The number is placed to the right of the background: half the
							// background width at the fixed scale plus half the number width at
							// the bouncing scale. Only the number uses the bounce.
							realCenter.x = v2Center.x + 0.5f * fRealSuitScale * imgBG.width + 0.5f * fRealScale * imgNum.width;
							realCenter.y = v2Center.y;
							CImageHelp.DrawImageSA(realCenter, imgNum, new Vector2(fRealScale, fRealScale), fScale);
						}
					}
					else
					{
						imgBG = IResourceManager.GetInstance().GetTexture("ui/beatkey/musicItems/round7");
						CImageHelp.DrawImageSA(v2Center, imgBG, new Vector2(fRealScale, fRealScale), fScale);
					}

				}
				else
				{
					// PK 还是 挑战
					if (0 == (nSectionIndex % 2) && 0 != nSectionIndex)
					{
						// PK
						imgBG = IResourceManager.GetInstance().GetTexture("ui/beatkey/musicItems/pk");
					}
					else
					{


						if (IHelp.GetMainRole().GetNetProperty().Check("PosPoint") && 1000 <= IHelp.GetMainRole().GetNetProperty().GetInt("PosPoint", 0))
						{
							imgBG = IResourceManager.GetInstance().GetTexture("ui/beatkey/musicItems/challeng0");
						}
						else
						{
							imgBG = IResourceManager.GetInstance().GetTexture("ui/beatkey/musicItems/challeng1");
						}

					}


					CImageHelp.DrawImageSA(v2Center, imgBG, new Vector2(fRealScale, fRealScale), fScale);
				}
				///////////////////////////////////////////////
			}
		}

		private void PushDrawCountDownCommand(float fTime)
		{
			float fScale = CAppOSHelp.GetScale();


			/////////////////////////////////////
			float fCountDownTime = Mathf.Min(0.9f * PrepareTime, 3.0f);			// 倒计时持续时间				
			// The countdown ends at 90% of PrepareTime and lasts at most 3 s. With PrepareTime 2
			// it runs from 0 to 1.8 s; with PrepareTime 5 it runs from 1.5 to 4.5 s.
			float fTimeTmp1 = 0.9f * PrepareTime - fCountDownTime;				// 其实时间
			float fTimeTmp2 = fTimeTmp1 + fCountDownTime;							// 倒计时截止时间
			if (fTimeTmp1 <= fTime && fTimeTmp2 > fTime)
			{
				fTime -= fTimeTmp1;
				// Each digit gets a third of the countdown. For example, with 1.8 s, time 0.9
				// gives 1.5, so the index is 1 and the fraction is 0.5.
				float fTimeLerp = fTime / (0.3333f * fCountDownTime);

				// 小数点只有 0, 33,66, 9后面省略
				int nIndex = Mathf.FloorToInt(fTimeLerp);
				// The clamp keeps the last instant of the window on the final digit instead of
				// giving index 3.
				nIndex = Mathf.Clamp(nIndex, 0, 2);

				fTimeLerp -= nIndex;
				fTimeLerp = Mathf.Clamp(fTimeLerp, 0.0f, 1.0f);
				{
					// For the first 90% of each digit's slot the scale comes from
					// CMathHelp.GetPingPoingMTMBM; for the rest it holds at 1.
					if (0.9f > fTimeLerp)
					{
						fTimeLerp = CMathHelp.GetPingPoingMTMBM(fTimeLerp / 0.9f, 0.7f, 1.6f, 0.8f);
					}
					else
					{
						fTimeLerp = 1.0f;
					}
				}


				// Index 0, 1 and 2 give the images countdown3, countdown2 and countdown1.
				string strCountDown = "countdown" + (3 - nIndex).ToString();
				Rect rcBackground = CBeatKeyManager.GetImageRect(strCountDown);
				// The countdown sits below the screen centre by 1.5 scaled heights of the digit
				// image.
				Vector2 v2DrawPos = new Vector2(0.5f * Screen.width, 0.5f * Screen.height + fScale * 1.5f * rcBackground.height);

				// The background and the digit are pushed with the same position and scale, so
				// they grow and shrink together.
				IHelp.GetBeatKeyManager().PushDrawCommand("countdownBG", v2DrawPos, fScale * fTimeLerp * Vector2.one, 0.0f, 1.0f, 7);
				IHelp.GetBeatKeyManager().PushDrawCommand(strCountDown, v2DrawPos, fScale * fTimeLerp * Vector2.one, 0.0f, 1.0f, 7);
			}
		}

	}
}
