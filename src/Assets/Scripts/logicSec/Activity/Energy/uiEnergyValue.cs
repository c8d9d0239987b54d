/*
 * Shows the energy-purchase dialog. On show it records the avatar visibility, plays a fade-in and
 * asks CEnergyManager for the energy config. Update then polls until that config is ready and
 * fills the labels and button group once. Button clicks either buy energy when enough diamonds are
 * held, jump to the recharge window, or close; closing goes through CEnergyManager.DestroyUI. The
 * fade-out handler applies the active page's avatar setting before deactivating this object.
 */
using UnityEngine;
using System.Collections.Generic;

using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Net;

public class uiEnergyValue : MonoBehaviour
{
    public UILabel m_TitleAppendMsg;
    public UILabel m_EnergyDesc;
    public UILabel m_EnergyPrice;
    public UILabel m_EnergyUnitPrice;
    public GameObject[] m_BtnGroup;
    public GameObject m_uiRoot;

    /// <summary>
    /// Reset on every page show so Update re-reads the freshly requested config; set to true once
    /// the data has been written.
    /// </summary>
    private bool s_IsInitialized = false;
    /// <summary>
    /// Avatar visibility captured when the page opens; _OnFadeOutEnd replaces it with the active
    /// page's 3D-model setting when a description exists.
    /// </summary>
    private bool s_OldShowRole = false;
    private void OnPageShow()
    {
        s_IsInitialized = false;
        s_OldShowRole = shopModel.GetInstance().IfAvatarEnable();

        // Cancels any pending fade-out callback, so a close still in progress cannot deactivate
        // the window right after it is shown again.
        IHelp.GetEventManager().StopEvent(_OnFadeOutEnd);
        CMiscHelp.PlayUIFadeInAnim(m_uiRoot);

        CEnergyManager.GetInstance().RequestEnergyConfig();
    }
    private void OnPageHide()
    {
        CEnergyManager.GetInstance().DestroyUI();
    }
    private void OnDestroy()
    {
        IHelp.GetEventManager().StopEvent(_OnFadeOutEnd);
    }
    private void Update()
    {
        // Polled every frame, but after the first successful fill nothing refreshes until the next
        // OnPageShow resets the flag.
        if (!s_IsInitialized)
        {
            if (CEnergyManager.GetInstance().IsConfigDataReady)
            {
                s_IsInitialized = true;
                _SetData();
            }
        }
    }

    private void OnBtnClickCallback(GameObject destObj)
    {
        if (null == destObj)
        {
            return;
        }

        switch (destObj.name)
        {
            case "btnOK":
                {
                    // The Value of the buy info is the diamond price. The buy request is sent only
                    // when the currency check passes, but the window closes either way.
                    if (CurrencyGetManager.CheckCurrencyState(enumCurrencyType.DIAMOND, CEnergyManager.GetInstance().GetEnergyBuyInfo().Value))
                    {
                        CEnergyManager.GetInstance().RequestBuyEnergy();
                    }
                    OnPageHide();
                }
                break;
            case "btnGetMore":
                {
                    Camera uiCamera = IHelp.GetUICamera();
                    if (null != uiCamera)
                    {
                        CEnergyManager.GetInstance().DestroyUI();
                        // DontRequireReceiver means no error is raised if nothing on the camera
                        // handles this message.
                        uiCamera.transform.SendMessage("ShowRechargeWndInternal", CRechargeManager.enumRequestFrom.VIP, SendMessageOptions.DontRequireReceiver);
                    }
                }
                break;
            case "btnNGOK":
            case "btnClose":
                {
                    OnPageHide();
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Prefers the active page's m_bShow3DModel when a description exists and otherwise keeps the
    /// value captured at show time. It applies that value to the avatar, then hides this window.
    /// </summary>
    private void _OnFadeOutEnd(bool firstCall, float fTimeDelta, int userData)
    {
        CDelayWndDescription description = CDelayBindWndCtrl.GetInstance().GetDescription(CDelayBindWndCtrl.GetInstance().GetActivePage());
        if (null != description && s_OldShowRole != description.m_bShow3DModel)
        {
            s_OldShowRole = description.m_bShow3DModel;
        }
        CMiscHelp.SetAvatarVisible(s_OldShowRole);
        CMiscHelp.SetActive(gameObject, false);
    }
    private void _SetData()
    {
        m_TitleAppendMsg.text = string.Format(CTextHelp.GetInstance().GetText("Energy_Wnd_Title_Desc"), CEnergyManager.GetInstance().RemainTimes);

        // Key is the energy amount placed in the description text; Value is the diamond price
        // shown on its own label.
        KeyValuePair<int, int> energyBuyInfo = CEnergyManager.GetInstance().GetEnergyBuyInfo();
        m_EnergyDesc.text = string.Format(CTextHelp.GetInstance().GetText("Energy_Wnd_Buy_Desc"), energyBuyInfo.Key);
        m_EnergyPrice.text = string.Empty + energyBuyInfo.Value;
        m_EnergyUnitPrice.text = CTextHelp.GetInstance().GetText("WndShop_dressOnePrice");

        _SetButtonState();
    }
    /// <summary>
    /// Hides every entry, then shows exactly one of the first three. Index 0 shows while
    /// RemainTimes &gt; 0, index 1 when none remain but MaxTimes is below UpLimitedTimes, and index
    /// 2 otherwise. For example, RemainTimes 0, MaxTimes 3 and UpLimitedTimes 5 select index 1.
    /// m_BtnGroup needs at least three entries.
    /// </summary>
    private void _SetButtonState()
    {
        for (int i = 0, icnt = m_BtnGroup.Length; i < icnt; i++)
        {
            CMiscHelp.SetActive(m_BtnGroup[i], false);
        }

        if (CEnergyManager.GetInstance().RemainTimes > 0)
        {
            CMiscHelp.SetActive(m_BtnGroup[0], true);
        }
        else if (CEnergyManager.GetInstance().MaxTimes < CEnergyManager.GetInstance().UpLimitedTimes)
        {
            CMiscHelp.SetActive(m_BtnGroup[1], true);
        }
        else
        {
            CMiscHelp.SetActive(m_BtnGroup[2], true);
        }
    }
}
