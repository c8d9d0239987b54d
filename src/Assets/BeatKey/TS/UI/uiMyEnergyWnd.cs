/*
 * Shows the player's energy as the current value over the maximum and counts it up to a new total
 * with an effect. Awake reads the start from CurrencyGetManager.Energy.PreValue.
 * DoEnergyIncressAnim stops any running events, then schedules UpdateEnergyAnim for 1.5 s from the
 * shown value, and OnGetAnimEnd at 3 s to hide the effect and the waiting-room currency bar.
 * DirectChangeEnergy cancels the count-up and sets both stored values to the target.
 */
using UnityEngine;

using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiMyEnergyWnd : MonoBehaviour
{
	private int m_OldEnergy;
	private int m_CurEnergy;

	private UILabel m_labelEnergy;

	private GameObject m_GetAnimationRoot;

	void Awake()
	{
		m_OldEnergy = 0;
		m_CurEnergy = 0;
		Transform trans = this.transform.FindChild("uiRootMin/anchorRT/heart/Label_heart");
		if (null != trans)
		{
			m_labelEnergy = trans.GetComponent<UILabel>();
		}


		m_OldEnergy = CurrencyGetManager.Energy.PreValue;
		m_CurEnergy = m_OldEnergy;
		_SetValueInternal(m_OldEnergy);


		Transform anim_root = this.transform.FindChild("uiRootMin/anchorRT/heart/heartFX");
		if (null != anim_root)
		{
			this.m_GetAnimationRoot = anim_root.gameObject;
			CMiscHelp.SetActive(this.m_GetAnimationRoot, false);
		}
	}

	void DoEnergyIncressAnim(int targetEnergy)
	{
		// The start comes from m_OldEnergy, which each animation step overwrites, so a new target
		// given mid-count continues from the number on screen.
		this.m_CurEnergy = targetEnergy;
		CMiscHelp.SetActive(this.m_GetAnimationRoot, true);
		CMiscHelp.ResetAnim(this.m_GetAnimationRoot);

		Camera ui = IHelp.GetUICamera();
		if (null != ui && Application.loadedLevelName.CompareTo("waitingRoom") == 0)
		{
			if (WaitingRoomHelper.IsShowCurrentUI)
			{
				Transform tfCurrency = ui.transform.Find("Wnd_WaitingRoom/currencyUI");
				CMiscHelp.SetActive(tfCurrency, true);
			}
		}

		IHelp.GetEventManager().StopEvent(OnGetAnimEnd);
		IHelp.GetEventManager().StopEvent(UpdateEnergyAnim);
		IHelp.GetEventManager().Push(0.0f, 1.5f, UpdateEnergyAnim, m_OldEnergy);
		IHelp.GetEventManager().PushOnce(3.0f, OnGetAnimEnd);
	}

	void StopEnergyIncressAnim()
	{
		// The snap comes before hiding the effect, so cutting the count-up short still leaves the
		// final value shown.
		DirectChangeEnergy(this.m_CurEnergy);
		OnGetAnimEnd(false, 0, 0);
	}

	void OnGetAnimEnd(bool firstCall, float fTimeDelta, int userData)
	{
		CMiscHelp.SetActive(this.m_GetAnimationRoot, false);

		Camera ui = IHelp.GetUICamera();
		if (null != ui && Application.loadedLevelName.CompareTo("waitingRoom") == 0)
		{
			Transform tfCurrency = ui.transform.Find("Wnd_WaitingRoom/currencyUI");
			CMiscHelp.SetActive(tfCurrency, false);
		}
	}

	void DirectChangeEnergy(int target)
	{
		// 盖棺定论
		IHelp.GetEventManager().StopEvent(UpdateEnergyAnim);
		m_OldEnergy = target;
		m_CurEnergy = target;
		_SetValueInternal(target);
	}

	void UpdateEnergyAnim(bool firstCall, float fTimeDelta, int userData)
	{
		float lerp_value = fTimeDelta;
		lerp_value = Mathf.Clamp(lerp_value, 0.0f, 1.0f);
		// Lerp and rounding reach the target exactly at progress 1. For example, going from 20 to
		// 30, progress 0.47 gives 24.7, which rounds to 25.
		int temp = Mathf.RoundToInt(Mathf.Lerp((float)userData, (float)this.m_CurEnergy, lerp_value));
		m_OldEnergy = temp;
		_SetValueInternal(temp);
	}


	void _SetValueInternal(int value)
	{
		if (null != m_labelEnergy)
		{
			// The maximum is read again on every call, so a change to MaxEnergyValue shows at the
			// next update. For example, 12 with a maximum of 60 becomes the formatted 12 followed
			// by "/60".
			m_labelEnergy.text = CMiscHelp.ToCacheFormat(value) + "/" + CEnergyManager.GetInstance().MaxEnergyValue;
		}
	}
}
