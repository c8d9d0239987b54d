/*
 * Energy counterpart of the currency popup. InitCurrencyVal shows the amount, plays the sound and
 * arms a 2.4 second one-shot event. When it fires, OnEnergyGetAnimEnd hides the popup and passes
 * the carried value to the energy window's DoEnergyIncressAnim, while OnShowNext dismisses early
 * and sends StopEnergyIncressAnim instead. CurrencyGetManager.Energy.IsShowing is set while shown
 * and cleared by all three exit paths.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor;

public class uiMonoEnergyGet : MonoBehaviour {

	public UILabel m_EnergyVal;
	public AudioClip m_midi;

	void OnShowNext()
	{
		CurrencyGetManager.Energy.IsShowing = false;
		this.gameObject.SetActive(false);
		Camera destCamera = IHelp.GetUICamera();
		uiMyEnergyWnd _wnd = (null != destCamera) ? destCamera.transform.GetComponentInChildren<uiMyEnergyWnd>() : null;
		
		if ( null != _wnd ) {
			_wnd.transform.SendMessage("StopEnergyIncressAnim", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDestroy()
	{
		IHelp.GetEventManager().StopEvent(OnEnergyGetAnimEnd);
		CurrencyGetManager.Energy.IsShowing = false;
	}

	void InitCurrencyVal(string strVal)
	{
		// Expects "amount_maxShowTime". With "50_3", 50 is displayed and 3 becomes userData for
		// the end event. Input without an underscore throws on splt[1].
		string[] splt = strVal.Split('_');
		int Energyval = 0;
		CMiscHelp.ToInt(splt[0], ref Energyval);

		int MaxShowTime = 0;
		CMiscHelp.ToInt(splt[1], ref MaxShowTime);
        Camera destCamera = IHelp.GetUICamera();
		// The room's currency bar is switched on only in the waitingRoom scene and only when
		// WaitingRoomHelper.IsShowCurrentUI is set.
		if (null != destCamera && Application.loadedLevelName.CompareTo("waitingRoom") == 0 && WaitingRoomHelper.IsShowCurrentUI)
		{
			Transform _currencyUI = destCamera.transform.Find("Wnd_WaitingRoom/currencyUI");
			CMiscHelp.SetActive(_currencyUI, true);
		}
        
		this.gameObject.SetActive(true);
		CurrencyGetManager.Energy.IsShowing = true;
		CMiscHelp.ResetAnim(this.gameObject);
		m_EnergyVal.text = string.Format(CTextHelp.GetInstance().GetText("uiCurrencyGet_energy"), CMiscHelp.ToCacheFormat(Energyval));
		if (null != m_midi)
		{
			IHelp.GetSoundManager().PlayOnce(m_midi);			
		}
		// Clearing any pending end event first keeps a single timer alive when the popup is
		// triggered again.
		IHelp.GetEventManager().StopEvent(OnEnergyGetAnimEnd);
		IHelp.GetEventManager().PushOnce(2.4f, OnEnergyGetAnimEnd, MaxShowTime);

	}

	void OnEnergyGetAnimEnd(bool firstCall, float fTimeDelta, int userData)
	{
		this.gameObject.SetActive(false);
		CurrencyGetManager.Energy.IsShowing = false;
		Camera destCamera = IHelp.GetUICamera();
		uiMyEnergyWnd _wnd = (null != destCamera) ? destCamera.transform.GetComponentInChildren<uiMyEnergyWnd>() : null;

		if ( null != _wnd ) {
			_wnd.transform.SendMessage("DoEnergyIncressAnim", userData, SendMessageOptions.DontRequireReceiver);
		}

	}
}
