/*
 * Gold version of the currency popup, with an extra multiplier badge. InitCurrencyVal displays the
 * amount, plays the sound, optionally shows the badge and schedules OnGoldGetAnimEnd 2.4 seconds
 * out. That callback hides the popup and forwards the carried value to the gold window's
 * DoGoldIncressAnim, while OnShowNext dismisses early with StopGoldIncressAnim. The badge reads
 * CExchangeManager.SurpriseType and then resets it, so each surprise value is shown at most once.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor;

public class uiMonoGoldGet : MonoBehaviour {

	public UILabel m_GoldVal;
	public AudioClip m_midi;
	public Transform m_RateTimes;

	void OnShowNext()
	{	
		CurrencyGetManager.Gold.IsShowing = false;
		this.gameObject.SetActive(false);
		Camera destCamera = IHelp.GetUICamera();
		uiMyGoldWnd _wnd = (null != destCamera) ? destCamera.transform.GetComponentInChildren<uiMyGoldWnd>() : null;

		if ( null != _wnd ) {
			_wnd.transform.SendMessage("StopGoldIncressAnim", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDestroy()
	{
		IHelp.GetEventManager().StopEvent(OnGoldGetAnimEnd);
		CurrencyGetManager.Gold.IsShowing = false;
	}

	void InitCurrencyVal(string strVal)
	{
		// Format is "amount_maxShowTime": "1200_4" shows 1200 and passes 4 along. A missing
		// underscore throws.
		string[] splt = strVal.Split('_');
		int Goldval = 0;
		CMiscHelp.ToInt(splt[0], ref Goldval);

		int MaxShowTime = 0;
		CMiscHelp.ToInt(splt[1], ref MaxShowTime);
        Camera destCamera = IHelp.GetUICamera();
		if (null != destCamera && Application.loadedLevelName.CompareTo("waitingRoom") == 0 && WaitingRoomHelper.IsShowCurrentUI)
		{
			Transform _currencyUI = destCamera.transform.Find("Wnd_WaitingRoom/currencyUI");
			CMiscHelp.SetActive(_currencyUI, true);
		}

		this.gameObject.SetActive(true);
		CurrencyGetManager.Gold.IsShowing = true;
		CMiscHelp.ResetAnim(this.gameObject);
		m_GoldVal.text = string.Format(CTextHelp.GetInstance().GetText("uiCurrencyGet_coin"), CMiscHelp.ToCacheFormat(Goldval));
		if (null != m_midi)
		{
			IHelp.GetSoundManager().PlayOnce(m_midi);			
		}

		// The badge is hidden up front so one left from an earlier popup never lingers when this
		// one has no multiplier.
		if (null != m_RateTimes)
			m_RateTimes.gameObject.SetActive(false);
		int TimesType = CExchangeManager.GetInstance().SurpriseType;
		if (null != m_RateTimes && TimesType > 0)
		{
			// SurpriseType is zeroed as soon as it is used, even if the sprite or its name turns
			// out missing and the badge stays hidden.
			CExchangeManager.GetInstance().SurpriseType = 0;
			Transform bgTrans = m_RateTimes.FindChild("giftBG");
			UISprite _bg = (null != bgTrans) ? bgTrans.GetComponent<UISprite>() : null;
			string resName = this.GetResourceName(TimesType);
			if (null != _bg && !string.IsNullOrEmpty(resName))
			{
				_bg.spriteName = resName;
				m_RateTimes.gameObject.SetActive(true);				
			}
			
		}
	
		// The timer is restarted, not stacked, when InitCurrencyVal runs again.
		IHelp.GetEventManager().StopEvent(OnGoldGetAnimEnd);
		IHelp.GetEventManager().PushOnce(2.4f, OnGoldGetAnimEnd, MaxShowTime);
	}

	void OnGoldGetAnimEnd(bool firstCall, float fTimeDelta, int userData)
	{	
		this.gameObject.SetActive(false);
		CurrencyGetManager.Gold.IsShowing = false;
		Camera destCamera = IHelp.GetUICamera();
		uiMyGoldWnd _wnd = (null != destCamera) ? destCamera.transform.GetComponentInChildren<uiMyGoldWnd>() : null;

		if ( null != _wnd ) {
			_wnd.transform.SendMessage("DoGoldIncressAnim", userData, SendMessageOptions.DontRequireReceiver);
		}

	}

	/// <summary>
	/// Maps 1 to "X2" and 2 to "X4" by doubling with a left shift. Any other type gives an empty
	/// name, which keeps the badge hidden.
	/// </summary>
	string GetResourceName(int surprizeType)
	{
		switch(surprizeType)
		{
		case 1:
		case 2:
				{
					return "X" + (surprizeType << 1);				
				}

		default:	return string.Empty;
		}
	}
}
