/*
 * Shows the diamond-gain popup. InitCurrencyVal fills in and plays the popup, then schedules
 * OnDiamondGetAnimEnd 2.4 seconds later; that callback hides it and asks the diamond window to run
 * its increase animation. OnShowNext hides it early and stops that animation instead.
 * CurrencyGetManager.Diamond.IsShowing is set while the popup is up and is cleared on every way
 * out, including destruction.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor;

public class uiMonoDiamondGet : MonoBehaviour {


	public UILabel m_DiamondVal;
	public AudioClip m_midi;

	void OnShowNext()
	{
		CurrencyGetManager.Diamond.IsShowing = false;
		this.gameObject.SetActive(false);
		Camera destCamera = IHelp.GetUICamera();
		uiMyDiamondWnd _wnd = (null != destCamera) ? destCamera.transform.GetComponentInChildren<uiMyDiamondWnd>() : null;
		
		if ( null != _wnd ) {
			_wnd.transform.SendMessage("StopDiamondIncressAnim", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDestroy()
	{
		// Cancels the pending timer so it cannot fire against a destroyed object.
		IHelp.GetEventManager().StopEvent(OnDiamondGetAnimEnd);
		CurrencyGetManager.Diamond.IsShowing = false;
	}

	void InitCurrencyVal(string strVal)
	{
		// strVal is "amount_maxShowTime" and must contain an underscore, or splt[1] throws. For
		// "300_5" the label shows 300, and 5 is carried to the end callback as userData.
		string[] splt = strVal.Split('_');
		int Diamondval = 0;
		CMiscHelp.ToInt(splt[0], ref Diamondval);

		int MaxShowTime = 0;
		CMiscHelp.ToInt(splt[1], ref MaxShowTime);
        Camera destCamera = IHelp.GetUICamera();
		if (null != destCamera && Application.loadedLevelName.CompareTo("waitingRoom") == 0 && WaitingRoomHelper.IsShowCurrentUI)
		{
			Transform _currencyUI = destCamera.transform.Find("Wnd_WaitingRoom/currencyUI");
			CMiscHelp.SetActive(_currencyUI, true);
		}

		this.gameObject.SetActive(true);
		CurrencyGetManager.Diamond.IsShowing = true;
		CMiscHelp.ResetAnim(this.gameObject);
		m_DiamondVal.text = string.Format(CTextHelp.GetInstance().GetText("uiCurrencyGet_diamond"), CMiscHelp.ToCacheFormat(Diamondval));
		if (null != m_midi)
		{
			IHelp.GetSoundManager().PlayOnce(m_midi);			
		}
		
		// Stopping first restarts the 2.4 second timer on a repeat call instead of queueing a
		// second end event.
		IHelp.GetEventManager().StopEvent(OnDiamondGetAnimEnd);
		IHelp.GetEventManager().PushOnce(2.4f, OnDiamondGetAnimEnd, MaxShowTime);
	}

	void OnDiamondGetAnimEnd(bool firstCall, float fTimeDelta, int userData)
	{
		this.gameObject.SetActive(false);
		CurrencyGetManager.Diamond.IsShowing = false;
		Camera destCamera = IHelp.GetUICamera();
		uiMyDiamondWnd _wnd = (null != destCamera) ? destCamera.transform.GetComponentInChildren<uiMyDiamondWnd>() : null;

		if ( null != _wnd ) {
			_wnd.transform.SendMessage("DoDiamondIncressAnim", userData, SendMessageOptions.DontRequireReceiver);
		}

	}
}
