using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Net;

namespace ZaldaDor.Logic
{
    // One currency of the main role as its "got" effect shows it: the role sets the new value
    // before the property changes (CMainRole), the effect queue animates a rise (CEffectWndManager).
    public class CurrencyUnit
    {
        public int PreValue;            //value the money windows show
        public int CurValue;            //value of the server
        public bool IsChanged;
        public bool IsShowing;          //its got-window is up

        private string m_WndName;
        private bool m_IsSet;

        public CurrencyUnit(string wndName)
        {
            m_WndName = wndName;
        }

        public void SetValue(int value)
        {
            //the first value after login is the start, not a gain
            if (!m_IsSet)
            {
                PreValue = value;
                m_IsSet = true;
            }
            CurValue = value;
            IsChanged = CurValue != PreValue;
        }

        //Opens the got-window ("Prefab/" + its name, under the UI camera) with the gain and the new total.
        public void DisplayChangeAni(int gain, int total)
        {
            UnityEngine.Camera uiCam = IHelp.GetUICamera();
            if (null == uiCam)
            {
                return;
            }
            Transform wnd = uiCam.transform.Find(m_WndName);
            if (null == wnd)
            {
                GameObject obj = CMiscHelp.Instantiate(IResourceManager.GetInstance().GetGameObj("Prefab/" + m_WndName)) as GameObject;
                if (null == obj)
                {
                    return;
                }
                wnd = obj.transform;
                wnd.parent = uiCam.transform;
                wnd.localPosition = new Vector3(0, 0, -15);
                wnd.localRotation = Quaternion.identity;
                wnd.localScale = Vector3.one;
                obj.name = m_WndName;
            }
            IsShowing = true;
            wnd.gameObject.SetActive(true);
            wnd.gameObject.SendMessage("InitCurrencyVal", gain + "_" + total, SendMessageOptions.DontRequireReceiver);
        }

        public void Clear()
        {
            PreValue = 0;
            CurValue = 0;
            IsChanged = false;
            IsShowing = false;
            m_IsSet = false;
        }
    }

    // The main role's currencies: enough-checks before spending and the way to get more.
    public static class CurrencyGetManager
    {
        public static readonly CurrencyUnit Gold = new CurrencyUnit("uiGoldGet");
        public static readonly CurrencyUnit Diamond = new CurrencyUnit("uiDiamondGet");
        public static readonly CurrencyUnit Energy = new CurrencyUnit("uiEnergyGet");

        //by enumCurrencyType: role property, the server's not-enough notice, the window that gets more
        private static readonly string[] s_PropKeys = { "GCash", "DCash", "Tili" };
        private static readonly string[] s_NotEnoughText = { "1071", "905", "1184" };

        public static void Clear()
        {
            Gold.Clear();
            Diamond.Clear();
            Energy.Clear();
        }

        //True if the main role has the amount; else offers to go and get more.
        public static bool CheckCurrencyState(enumCurrencyType type, int need)
        {
            int index = (int)type;
            if (index < 0 || index >= (int)enumCurrencyType.COUNT)
            {
                return false;
            }
            if (need <= 0 || IHelp.GetMainRole().GetNetProperty().GetInt(s_PropKeys[index], 0) >= need)
            {
                return true;
            }
            CDataArray userData = new CDataArray();
            userData.Push(index);
            CMsgBoxControl.GetInstance().PushUseTextHelp(enumMsgBoxType.enumMsgBox_ConfirmCancel, s_NotEnoughText[index], OnNotEnoughConfirm, userData);
            return false;
        }

        public static bool CheckCurrencyState(int gold, int diamond)
        {
            return CheckCurrencyState(enumCurrencyType.GOLD, gold) && CheckCurrencyState(enumCurrencyType.DIAMOND, diamond);
        }

        //Diamonds come only by recharge, which the server's config may close.
        public static bool CanDo(enumCurrencyType type)
        {
            if (enumCurrencyType.DIAMOND == type && 0 == CNetServerConfig.GetInstance().GetConfigInt(NetServerKey.ENABLE_RECHARGE, 0))
            {
                CMsgManager.GetInstance().PushHintUseTextHelp("RechargeNotOpen", true);
                return false;
            }
            return true;
        }

        private static void OnNotEnoughConfirm(bool bConfirmed, CDataArray userData)
        {
            enumCurrencyType type = (enumCurrencyType)userData.GetInt(0, -1);
            UnityEngine.Camera uiCam = IHelp.GetUICamera();
            if (!bConfirmed || null == uiCam || !CanDo(type))
            {
                return;
            }
            switch (type)
            {
                case enumCurrencyType.GOLD:
                    uiCam.gameObject.SendMessage("ShowExchangeWnd", SendMessageOptions.DontRequireReceiver);
                    break;
                case enumCurrencyType.DIAMOND:
                    uiCam.gameObject.SendMessage("ShowRechargeWndInternal", CRechargeManager.enumRequestFrom.Other, SendMessageOptions.DontRequireReceiver);
                    break;
                case enumCurrencyType.ENERGY:
                    uiCam.gameObject.SendMessage("ShowEnergyValueWnd", SendMessageOptions.DontRequireReceiver);
                    break;
            }
        }
    }
}
