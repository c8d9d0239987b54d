/*
 * Diamond exchange window. On show it saves the current avatar visibility, hides the avatar, fades
 * in and requests the exchange counts from CExchangeManager. Update writes the counts as "x/y"
 * whenever the manager flags a change. The two exchange buttons check a diamond cost of 10 or 100
 * before logging and sending exchange request 0 or 1. Closing fades out, and the fade-out callback
 * restores the avatar and deactivates the window.
 */
using UnityEngine;

using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Net;

public class uiExchange : MonoBehaviour
{
    public UILabel m_ExchangeTimes;
    public GameObject m_uiRoot;
    public UILabel m_ExchangeDailyLastTime;
    public UILabel m_ExchangeSurpriseLittle;
    public UILabel m_ExchangeSurpriseBigger;
    /// <summary>
    /// Avatar visibility at show time, restored when the fade-out completes.
    /// </summary>
    private bool s_OldShowRole = new bool();

    private void OnPageShow()
    {
        s_OldShowRole = shopModel.GetInstance().IfAvatarEnable();
        CMiscHelp.SetAvatarVisible(false);

        // Cancels a pending fade-out callback from an earlier close, so it cannot hide the newly
        // shown window.
        IHelp.GetEventManager().StopEvent(OnFadeOutEnd);
        CMiscHelp.PlayUIFadeInAnim(m_uiRoot);

        CExchangeManager.GetInstance().SendExchangeTimesRequest();
    }
    private void OnPageHide()
    {
        CMiscHelp.PlayUIFadeOutAnim(m_uiRoot, OnFadeOutEnd);
    }
    private void OnDestroy()
    {
        IHelp.GetEventManager().StopEvent(OnFadeOutEnd);
    }
    private void OnBtnClickCallback(GameObject destObj)
    {
        if (null == destObj)
        {
            return;
        }

        switch (destObj.name)
        {
            case "btnExchange0":
                {
                    // The cost passed here (10) must match what request 0 charges for the check to
                    // be meaningful; request 1 is checked against 100.
                    if (CurrencyGetManager.CheckCurrencyState(enumCurrencyType.DIAMOND, 10))
                    {
                        CInputStatistics.Increase(SIT.Exchange, 1);
                        CExchangeManager.GetInstance().SendExchangeRequest(0);
                    }
                }
                break;
            case "btnExchange1":
                {
                    if (CurrencyGetManager.CheckCurrencyState(enumCurrencyType.DIAMOND, 100))
                    {
                        CInputStatistics.Increase(SIT.Exchange, 2);
                        CExchangeManager.GetInstance().SendExchangeRequest(1);
                    }
                }
                break;
            case "btnClose":
                {
                    OnPageHide();
                }
                break;
            default:
                break;
        }
    }
    void Awake()
    {
        // Placeholder shown until the first count update arrives through Update.
        m_ExchangeTimes.text = "0/0";
        m_ExchangeDailyLastTime.text = CTextHelp.GetInstance().GetText("Exchange_DailyLastTime");
        m_ExchangeSurpriseLittle.text = CTextHelp.GetInstance().GetText("Exchange_SurpriseLittle");
        m_ExchangeSurpriseBigger.text = CTextHelp.GetInstance().GetText("Exchange_SurpriseBigger");
    }
    void Update()
    {
        if (CExchangeManager.GetInstance().IsTimesChanged)
        {
            // The flag lives on the shared manager; clearing it here means the label is rewritten
            // once per change.
            CExchangeManager.GetInstance().IsTimesChanged = false;
            Vector2 ExchangeTimes = CExchangeManager.GetInstance().CurrentTimes;
            // CurrentTimes packs two counts into a Vector2: x is shown before the slash and y
            // after it.
            m_ExchangeTimes.text = ExchangeTimes.x + "/" + ExchangeTimes.y;
        }
    }

    /// <summary>
    /// When the active page has a description, its 3D-model setting replaces the saved visibility
    /// before it is applied.
    /// </summary>
    private void OnFadeOutEnd(bool firstCall, float fTimeDelta, int userData)
    {
        CDelayWndDescription description = CDelayBindWndCtrl.GetInstance().GetDescription(CDelayBindWndCtrl.GetInstance().GetActivePage());
        if (null != description && s_OldShowRole != description.m_bShow3DModel)
        {
            s_OldShowRole = description.m_bShow3DModel;
        }
        CMiscHelp.SetAvatarVisible(s_OldShowRole);
        CMiscHelp.SetActive(gameObject, false);
    }
}
