/*
 * Drives a loading screen's progress display. Start attaches one scene-specific loading component,
 * chosen by the name CRoot reports for the scene being loaded. It also decides whether the package
 * system is in full-download mode, which swaps the random tip widgets for a download countdown.
 * Update refreshes that countdown every five seconds and scrolls an overlay texture. The progress
 * bar is drawn by moving the clip rectangle of a panel. SetStep and ShowTotalProcessTips reveal
 * the bar widgets before changing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;

/// <summary>
/// 用于显示进度的控件
/// </summary>
public class CLoadingWatch : MonoBehaviour
{
	public UILabel m_LBTips;
	public UIPanel m_panelClipStep;
	public UILabel m_labelTotalTips;
	public Transform m_bg1;
	public Transform m_stepObj;
	public UITexture m_spriteStep;
	public UITexture m_effOverAll;
	public Transform		m_FullDownRoot;
	public Transform[]		m_NotFullDownWidgets;

	private bool		m_bFullDownloadMode;
	private float		m_TimeLabor;

	private static Dictionary<string, int> dl;

	void Awake()
	{
		// m_bEnableTotalInfo starts false, so the first OnEnableTotalInfo(true) is a real state
		// change that shows the bar widgets.
		this.m_bFullDownloadMode = false;
		this.m_TimeLabor = 0f;
		this.m_bEnableTotalInfo = false;

		Resources.UnloadUnusedAssets();
	}

	public void EnableTotalProcess(bool bEnable)
	{
		OnEnableTotalInfo(bEnable);
	}

	public void EnableLabelTip(bool bEnable)
	{
		if (null != m_LBTips)
			m_LBTips.gameObject.SetActive(bEnable);
	}

	public void CancelFullDownMode()
	{
		this.m_labelTotalTips.text = string.Empty;
		CMiscHelp.SetActive(this.m_FullDownRoot, false);
	}

	/// <summary>
	/// Enabling first may reset the bar to 0 but leaves the current text, which is then
	/// overwritten.
	/// </summary>
	public void ShowTotalProcessTips(string tips)
	{
		OnEnableTotalInfo(true);

		m_labelTotalTips.text = tips;
	}

	/// <summary>
	/// fStep is a fraction from 0 to 1; OnSetStep clamps values outside that range.
	/// </summary>
	public void SetStep(float fStep)
	{
		OnEnableTotalInfo(true);

		OnSetStep(fStep);
	}

	void Start()
	{
	    CAppOSHelp.SetMiscSetting();
		CRoot.GetInstance().OnSceneLoadedEnd();
		IHelp.GetMainRole().SetEnable(true);

		this.m_bFullDownloadMode = false;
		shopModel.GetInstance().DestroyCoupleModels();

		String strScene = ZaldaDor.CRoot.GetInstance().GetLoadingSceneName();
		// Scene names with no matching case add no loading component, and full-download mode stays
		// false.
		if (String.IsNullOrEmpty(strScene) == false)
		{
			switch (strScene)
			{
				case "stage":
				{
					this.gameObject.AddComponent<CLoadingStage>();
				}
				break;

				case "waitingRoom":
				{
					this.gameObject.AddComponent<CLoadingWaitingRoom>();
				}
				break;

				case "marriage":
				{
					this.gameObject.AddComponent<CLoadingMarryRoom>();
				}
				break;

				// Only this case and createRole ask the package service for full-download mode,
				// and only when the package system is in use.
				case "Personal":
				{
					bool bPkg	= CResourceAdapter.GetInstance().IfUsePkgSystem();
					if (bPkg)
					{
						CPkgResService pkg = (CPkgResService)IResourceManager.GetInstance();
						this.m_bFullDownloadMode = pkg.IfFullDownMode();
					}

					if (this.m_bFullDownloadMode)
						this.gameObject.AddComponent<CLoadingPersonalDownLoad>();
					else
						this.gameObject.AddComponent<CLoadingPersonal>();
				}
				break;

				case "Login":
				{
					this.gameObject.AddComponent<CLoadingLogin>();
				}
				break;

				case "Introduction":
				{
					this.gameObject.AddComponent<CLoadingIntroduction>();
				}
				break;

				case "createRole":
				{
					bool bPkg	= CResourceAdapter.GetInstance().IfUsePkgSystem();
					if (bPkg)
					{
						CPkgResService pkg = (CPkgResService)IResourceManager.GetInstance();
						this.m_bFullDownloadMode = pkg.IfFullDownMode();
					}

					if (this.m_bFullDownloadMode)
						this.gameObject.AddComponent<CLoadingPersonalDownLoad>();
					else
						this.gameObject.AddComponent<CLoadingCreateRole>();
				}
				break;
			}
		}

		CMiscHelp.SetActive(this.m_FullDownRoot, this.m_bFullDownloadMode);
		if (this.m_bFullDownloadMode)
		{
			m_LBTips.text = string.Format(CTextHelp.GetInstance().GetText("downloadFullTips"), "00:00");
			// Both timestamps start at the same moment: m_fTimeBegin gives the elapsed time for
			// the estimate, and m_fTimeLast throttles refreshes.
			m_fTimeLast = Time.timeSinceLevelLoad;
			m_fTimeBegin = Time.timeSinceLevelLoad;

			for (int i = 0; i < this.m_NotFullDownWidgets.Length; ++i)
				CMiscHelp.SetActive(this.m_NotFullDownWidgets[i], false);
		} else {
			if (0 < m_NotFullDownWidgets.Length) {
				int idx = 0;
				// The integer overload of Random.Range excludes its upper bound, so exactly one
				// widget, at index 0 to Length-1, stays visible.
				idx = UnityEngine.Random.Range(0, m_NotFullDownWidgets.Length);
				idx = Mathf.Clamp(idx, 0, m_NotFullDownWidgets.Length - 1);
				for (int i = 0; i < m_NotFullDownWidgets.Length; ++i)
					CMiscHelp.SetActive(this.m_NotFullDownWidgets[i], idx == i ? true : false);
			}
			m_LBTips.text = CLoadingTipManager.GetInstance().GetTip();
		}
	}

	void Update()
	{
		this.m_TimeLabor += Time.deltaTime;
		this.m_TimeLabor = this.m_TimeLabor - Mathf.Floor(this.m_TimeLabor);

		if (this.m_bFullDownloadMode)
		{
			CPkgResService pkg = (CPkgResService)IResourceManager.GetInstance();
			if (pkg.IfFullDownMode())
			{
				float fTimeNow = Time.timeSinceLevelLoad;
				// The remaining-time text is recomputed at most once every five seconds.
				if (5f < fTimeNow - m_fTimeLast)
				{
					m_fTimeLast = fTimeNow;

					int downsize = 0, fullsize = 0;
					pkg.GetFullDownInfo(ref downsize, ref fullsize);
					float fProcess = (float)downsize / fullsize;

					// 30 / x  = 100 / (100 - y)
					float fTimeDuration = fTimeNow - m_fTimeBegin;
					// Remaining time is elapsed time scaled by the not-yet-downloaded share. For
					// example, 30 s elapsed at 25% progress gives 30 / 0.25 * 0.75 = 90 s.
					float fRestTime		= fTimeDuration / fProcess * (1f - fProcess);
					// The estimate is floored and capped at 120 * 60 = 7200 seconds before
					// formatting.
					int iFree = Mathf.Clamp(Mathf.FloorToInt(fRestTime), 0, 120 * 60);
					m_LBTips.text = string.Format(CTextHelp.GetInstance().GetText("downloadFullTips"), CMiscHelp.ToTimeFormat(iFree));
				}				
			}
			else
			{
				// Once the service leaves full-download mode, the countdown is replaced by one
				// normal tip and polling stops.
				this.m_bFullDownloadMode = false;
				m_LBTips.text = CLoadingTipManager.GetInstance().GetTip();
			}
		}

		if (null != this.m_effOverAll)
		{
			Rect r = m_effOverAll.uvRect;

			// Starting from the fraction 1 minus frac(t), scaled by 4, with the fractional part
			// kept. At t = 10.3 that gives 0.7, then 2.8, then 0.8, so the V offset wraps four
			// times per second.
			float fTime1 = 1f + Mathf.Floor(Time.timeSinceLevelLoad) - Time.timeSinceLevelLoad;
			fTime1 *= 4;
			fTime1 -= Mathf.Floor(fTime1);
			r.y = fTime1;

			m_effOverAll.uvRect = r;
		}
	}

	void OnEnableTotalInfo(bool bEnable)
	{
		// Repeated calls with the same value return early, so an already visible bar is not reset
		// to 0.
		if (this.m_bEnableTotalInfo == bEnable)
			return;

		this.m_bEnableTotalInfo = bEnable;

		this.m_panelClipStep.gameObject.SetActive(bEnable);
		this.m_labelTotalTips.gameObject.SetActive(bEnable);
		this.m_stepObj.gameObject.SetActive(bEnable);
		this.m_spriteStep.gameObject.SetActive(bEnable);
		this.m_bg1.gameObject.SetActive(bEnable);

		if (this.m_bEnableTotalInfo)
			OnSetStep(0);
	}

	void OnSetStep(float fStep)
	{
		// NGUI clipRange holds the centre in x and y and the size in z and w. The clip grows
		// rightward from the sprite's left edge. For example, with a width of 400, fmin of 1 and a
		// step of 0.5, the width is 200 and the centre is -100, covering -200 to 0.
		Vector3 pos = this.m_spriteStep.transform.localPosition;
		Vector3 se = this.m_spriteStep.transform.localScale;

		fStep = Mathf.Clamp(fStep, 0f, 1f);
		float fOffsetX = fStep * se.x;

		float fmin = Mathf.Min(CAppOSHelp.GetRealScaleX(), CAppOSHelp.GetRealScaleY());
		Vector4 v4 = Vector4.one;
		// The clip width never drops below 1, even at a step of 0.
		v4.z = Mathf.Max(1, fOffsetX * fmin);
		v4.x = Mathf.Lerp(-0.5f * se.x, 0, fStep) * fmin;
		v4.y = pos.y * fmin;
		v4.w = se.y * fmin + 4;

		m_panelClipStep.clipRange = v4;
	}

	private bool m_bEnableTotalInfo;
	private float m_fTimeLast;
	private float m_fTimeBegin;
}
