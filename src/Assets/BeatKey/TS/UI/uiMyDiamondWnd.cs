/*
 * Shows the player's diamond count in a label and counts it up to a new total with an effect.
 * Awake takes the starting value from CurrencyGetManager.Diamond.PreValue and hides the effect
 * object. DoDiamondIncressAnim stores the target and schedules two callbacks on the shared event
 * manager: UpdateDiamondAnim for 1.5 s, starting from the shown value, and OnGetAnimEnd at 3 s.
 * StopDiamondIncressAnim shows the target at once and hides the effect.
 */
using UnityEngine;

using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiMyDiamondWnd : MonoBehaviour
{
	/// <summary>
	/// m_OldDiamond holds the number currently on the label and is where the next count-up starts;
	/// m_CurDiamond is where the count-up ends.
	/// </summary>
	private int m_OldDiamond;
	private int m_CurDiamond;

	private UILabel m_labelDiamond;

	private GameObject m_GetAnimationRoot;

	void Awake()
	{
		m_OldDiamond = 0;
		m_CurDiamond = 0;
		Transform trans = this.transform.FindChild("uiRootMin/anchorRT/diamond/Label_Gold");
		if (null != trans)
		{
			m_labelDiamond = trans.GetComponent<UILabel>();
		}


		m_OldDiamond = CurrencyGetManager.Diamond.PreValue;
		m_CurDiamond = m_OldDiamond;
		_SetValueInternal(m_OldDiamond);


		Transform anim_root = this.transform.FindChild("uiRootMin/anchorRT/diamond/diamondFX");
		if (null != anim_root)
		{
			this.m_GetAnimationRoot = anim_root.gameObject;
			CMiscHelp.SetActive(this.m_GetAnimationRoot, false);
		}
	}


	void DoDiamondIncressAnim(int targetDiamond)
	{
		// Both running events are stopped before rescheduling, so a call during a count-up
		// restarts from the partial value in m_OldDiamond.
		this.m_CurDiamond = targetDiamond;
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
		IHelp.GetEventManager().StopEvent(UpdateDiamondAnim);
		IHelp.GetEventManager().Push(0.0f, 1.5f, UpdateDiamondAnim, m_OldDiamond);
		IHelp.GetEventManager().PushOnce(3.0f, OnGetAnimEnd);
	}

	void StopDiamondIncressAnim()
	{
		// The value is set before the effect is hidden, so the label ends on the target even when
		// the count-up is cut short.
		DirectChangeDiamond(this.m_CurDiamond);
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

	void DirectChangeDiamond(int target)
	{
		// 盖棺定论
		IHelp.GetEventManager().StopEvent(UpdateDiamondAnim);
		m_OldDiamond = target;
		m_CurDiamond = target;
		_SetValueInternal(target);
	}

	void UpdateDiamondAnim(bool firstCall, float fTimeDelta, int userData)
	{
		int nValue = 0;


		// Progress is clamped to 0..1, and from 0.99 on the target is used directly. Below that,
		// the (int) cast truncates: going from 100 to 200, progress 0.333 gives 133.3, which shows
		// as 133.
		if (0.99f <= fTimeDelta)
		{
			nValue = this.m_CurDiamond;
		}
		else
		{
			double lerp_value = Mathf.Clamp(fTimeDelta, 0.0f, 1.0f);
			double lerped_value = ((double)userData) * (1.0f - lerp_value) + lerp_value * this.m_CurDiamond;

			nValue = (int)lerped_value;
		}

		m_OldDiamond = nValue;
		_SetValueInternal(nValue);
	}


	/// <summary>
	/// If the label child was not found in Awake, the value is dropped without an error.
	/// </summary>
	void _SetValueInternal(int value)
	{
		if (null != m_labelDiamond)
		{
			m_labelDiamond.text = CMiscHelp.ToCacheFormat(value);
		}
	}
}
