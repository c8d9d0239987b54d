/*
 * Shows the player's gold in a label and counts it up to a new total while an effect plays. Awake
 * takes the start value from CurrencyGetManager.Gold.PreValue and keeps the effect hidden.
 * DoGoldIncressAnim stores the target and queues UpdateGoldAnim for 1.5 s from the shown value,
 * plus OnGetAnimEnd after 3 s. Both stored values must match after DirectChangeGold, which ends
 * any running count.
 */
using UnityEngine;

using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiMyGoldWnd : MonoBehaviour
{
	private int m_OldGold;
	private int m_CurGold;

	private UILabel m_labelGold;

	private GameObject m_GetAnimationRoot;

	void Awake()
	{
		m_OldGold = 0;
		m_CurGold = 0;
		Transform trans = this.transform.FindChild("uiRootMin/anchorRT/gold/Label_Gold");
		if (null != trans)
		{
			m_labelGold = trans.GetComponent<UILabel>();
		}


		m_OldGold = CurrencyGetManager.Gold.PreValue;
		m_CurGold = m_OldGold;
		_SetValueInternal(m_OldGold);


		Transform anim_root = this.transform.FindChild("uiRootMin/anchorRT/gold/goldFX");
		if (null != anim_root)
		{
			this.m_GetAnimationRoot = anim_root.gameObject;
			CMiscHelp.SetActive(this.m_GetAnimationRoot, false);
		}
	}


	void DoGoldIncressAnim(int targetGold)
	{
		// m_CurGold becomes the end point, while m_OldGold, the last shown value, is passed below
		// as the start.
		this.m_CurGold = targetGold;
		CMiscHelp.SetActive(this.m_GetAnimationRoot, true);
		CMiscHelp.ResetAnim(this.m_GetAnimationRoot);

		// 仅在等待大厅有金币UI.
		Camera ui = IHelp.GetUICamera();
		if (null != ui && Application.loadedLevelName.CompareTo("waitingRoom") == 0)
		{
			if (WaitingRoomHelper.IsShowCurrentUI)	// 显示login ui的时候, 大厅的货币UI不应该显示.
			{
				Transform tfCurrency = ui.transform.Find("Wnd_WaitingRoom/currencyUI");
				CMiscHelp.SetActive(tfCurrency, true);
			}
		}


		// Stopping first means repeated calls never leave two count-ups or two end callbacks
		// queued at once.
		IHelp.GetEventManager().StopEvent(OnGetAnimEnd);
		IHelp.GetEventManager().StopEvent(UpdateGoldAnim);
		IHelp.GetEventManager().Push(0.0f, 1.5f, UpdateGoldAnim, m_OldGold);
		IHelp.GetEventManager().PushOnce(3.0f, OnGetAnimEnd);
	}

	void StopGoldIncressAnim()
	{
		DirectChangeGold(this.m_CurGold);
		// OnGetAnimEnd is called directly with dummy arguments, so the effect and currency bar
		// hide at once instead of after 3 s.
		OnGetAnimEnd(false, 0, 0);
	}

	void OnGetAnimEnd(bool firstCall, float fTimeDelta, int userData)
	{
		CMiscHelp.SetActive(this.m_GetAnimationRoot, false);

		// 仅在等待大厅有金币UI.
		Camera ui = IHelp.GetUICamera();
		if (null != ui && Application.loadedLevelName.CompareTo("waitingRoom") == 0)
		{
			Transform tfCurrency = ui.transform.Find("Wnd_WaitingRoom/currencyUI");
			CMiscHelp.SetActive(tfCurrency, false);
		}
	}

	void DirectChangeGold(int target)
	{
		// 盖棺定论
		IHelp.GetEventManager().StopEvent(UpdateGoldAnim);
		m_OldGold = target;
		m_CurGold = target;
		_SetValueInternal(target);
	}

	void UpdateGoldAnim(bool firstCall, float fTimeDelta, int userData)
	{
		float lerp_value = fTimeDelta;
		lerp_value = Mathf.Clamp(lerp_value, 0.0f, 1.0f);
		// Progress is clamped to 0..1 and the result is rounded. For example, going from 1000 to
		// 1500, progress 0.3 shows 1150.
		int temp = Mathf.RoundToInt(Mathf.Lerp((float)userData, (float)this.m_CurGold, lerp_value));
		m_OldGold = temp;
		_SetValueInternal(temp);
	}


	void _SetValueInternal(int value)
	{
		if (null != m_labelGold)
		{
			m_labelGold.text = CMiscHelp.ToCacheFormat(value);
		}
	}
}
