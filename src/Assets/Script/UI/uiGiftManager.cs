/*
 * Runs the gift panel: the crystal, lily, perfume and rose gifts each have a stock label, a
 * selected/unselected sprite pair and a quick-count panel, and selecting one goes through
 * InitState into GiveGift. With stock, GiveGift fills and opens the send window, where the count
 * is changed by clicks, long presses or quick picks and clamped by UpdateAmount. Without stock, it
 * opens a buy-and-send or not-enough popup depending on the player's currency. The chosen gift and
 * send count are kept in CGiftManager, not here, and DoGiveGift reads both when sending. While any
 * popup is open, InitState ignores new selections.
 */
using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;
using System;
using System.Collections.Generic;
using UnityEngine;

public class uiGiftManager : MonoBehaviour
{
    public UILabel m_LabelCrystal;
    public UILabel m_LabelLily;
    public UILabel m_LabelPerfume;
    public UILabel m_LabelRose;

    public UISprite m_ActiveCrystal;
    public UISprite m_ActiveLily;
    public UISprite m_ActivePerfume;
    public UISprite m_ActiveRose;

    public UISprite m_DisactiveCrystal;
    public UISprite m_DisactiveLily;
    public UISprite m_DisactivePerfume;
    public UISprite m_DisactiveRose;

    public GameObject m_CountCrystal;
    public GameObject m_CountLily;
    public GameObject m_CountPerfume;
    public GameObject m_CountRose;

    // 购买成功后，弹出的窗口
    public GameObject m_WndEnough;
    public GameObject m_WndBuyAndSend;
    public GameObject m_WndNotEnough;
    public GameObject m_bgSprite;

    public Transform m_NewWndSend;

    //赠送窗口
    public UITexture m_ItemIcon;
    public UILabel m_ItemIconNum;
    public UILabel m_ItemName;
    public UILabel m_ItemDesc;
    public UILabel m_ItemSendCount;
    public UILabel m_labelNotice;

    //个性页面新增
    public UILabel m_RoseName;
    public UILabel m_LilyName;
    public UILabel m_Perfume;
    public UILabel m_CrystalName;

    //数量检查
    private int m_lastCrystal;
    private int m_lastLily;
    private int m_lastPerfume;
    private int m_lastRose;

    //缓存换装状态
    private bool m_bNeedResumeRole;
    //快速选择赠送个数
    private long m_pressTime;
    //长按
    private long m_pressTime_1;
    /// <summary>
    /// At most one of these is true at a time. Update repeats the +10 or -10 step while it is set,
    /// and the release handlers clear it.
    /// </summary>
    private bool m_pressAdd;
    private bool m_pressSubtrac;

    static Dictionary<string, int> di;
    //暂存动作字典
    private Dictionary<int, string> m_currentUseDic;

    void Awake()
    {
        m_lastCrystal = -1;
        m_lastLily = -1;
        m_lastPerfume = -1;
        m_lastRose = -1;

        m_bNeedResumeRole = false;

        // The send window stays hidden until GiveGift finds stock for the selected gift.
        m_NewWndSend.gameObject.SetActive(false);

        //个性页面
        m_RoseName.text = CTextHelp.GetInstance().GetText("RoseCount");
        m_LilyName.text = CTextHelp.GetInstance().GetText("LilyCount");
        m_Perfume.text = CTextHelp.GetInstance().GetText("PerfumeCount");
        m_CrystalName.text = CTextHelp.GetInstance().GetText("CrystalCount");
    }

#region ==Update==
    void Update()
    {
        if (null != m_LabelRose)
        {
            // Prop id 30001 drives the rose label, just as 30004, 30002 and 30003 drive the
            // crystal, lily and perfume labels below.
            int lCurrentRose = CPropManager.GetInstance().GetPropAmount(30001);
            if (lCurrentRose != m_lastRose)
            {
                //道具数量改变，重绘玫瑰数量
                m_lastRose = lCurrentRose;
                m_LabelRose.text = m_lastRose.ToString();
                if (m_lastRose == 0)
                {
                    m_LabelRose.color = Color.red;
                }

                m_LabelRose.gameObject.SetActive(true);
            }
        }

        if (null != m_LabelCrystal)
        {
            int lCurrentCrystal = CPropManager.GetInstance().GetPropAmount(30004);
            if (lCurrentCrystal != m_lastCrystal)
            {
                //道具数量改变，重绘水晶数量
                m_lastCrystal = lCurrentCrystal;
                m_LabelCrystal.text = m_lastCrystal.ToString();
                if (m_lastCrystal == 0)
                {
                    m_LabelCrystal.color = Color.red;
                }

                m_LabelCrystal.gameObject.SetActive(true);
            }
        }

        if (null != m_LabelLily)
        {
            int lCurrentLily = CPropManager.GetInstance().GetPropAmount(30002);
            if (lCurrentLily != m_lastLily)
            {
                //道具数量改变，重绘百合数量
                m_lastLily = lCurrentLily;
                m_LabelLily.text = m_lastLily.ToString();
                if (m_lastLily == 0)
                {
                    m_LabelLily.color = Color.red;
                }
                m_LabelLily.gameObject.SetActive(true);
            }
        }

        if (null != m_LabelPerfume)
        {
            int lCurrentPerfume = CPropManager.GetInstance().GetPropAmount(30003);
            if (lCurrentPerfume != m_lastPerfume)
            {
                //道具数量改变，重绘香水数量
                m_lastPerfume = lCurrentPerfume;
                m_LabelPerfume.text = m_lastPerfume.ToString();
                if (m_lastPerfume == 0)
                {
                    m_LabelPerfume.color = Color.red;
                }

                m_LabelPerfume.gameObject.SetActive(true);
            }
        }

        // Long-press auto-repeat: m_pressTime counts milliseconds and fires +10 once it passes
        // 1100, then drops by 100 so it fires again about every 100 ms. Once m_pressTime_1 passes
        // 5000 ms, the threshold is 1050 with a 50 ms drop, so repeats come about twice as fast.
        // At most one step happens per frame, so frames longer than the interval slow the rate.
        if (m_pressAdd)
        {
            m_pressTime += (long)(Time.deltaTime * 1000);
            m_pressTime_1 += (long)(Time.deltaTime * 1000);
            if (m_pressTime_1 > 5000)
            {
                if (m_pressTime > 1050)
                {
                    UpdateAmount(CGiftManager.GetInstance().GetSendCount() + 10);
                    m_pressTime -= 50;
                }
            }
            else
            {
                if (m_pressTime > 1100)
                {
                    UpdateAmount(CGiftManager.GetInstance().GetSendCount() + 10);
                    m_pressTime -= 100;
                }
            }
        }

        // Same timing as the add branch, but stepping down by 10; UpdateAmount keeps the result at
        // 1 or more.
        if (m_pressSubtrac)
        {
            m_pressTime += (long)(Time.deltaTime * 1000);
            m_pressTime_1 += (long)(Time.deltaTime * 1000);
            if (m_pressTime_1 > 5000)
            {
                if (m_pressTime > 1050)
                {
                    UpdateAmount(CGiftManager.GetInstance().GetSendCount() - 10);
                    m_pressTime -= 50;
                }
            }
            else
            {
                if (m_pressTime > 1100)
                {
                    UpdateAmount(CGiftManager.GetInstance().GetSendCount() - 10);
                    m_pressTime -= 100;
                }
            }
        }

        // LoadTexture hides the icon when loading fails, so the load is retried every frame until
        // it succeeds. With no active gift, LoadTexture returns at once without showing the icon.
        if (!m_ItemIcon.gameObject.activeSelf)
        {
            LoadTexture();
        }
    }
#endregion

#region ==Start==
    void Start()
    {
        // Only in the Personal scene: an enabled avatar is switched off, and m_bNeedResumeRole
        // records that OnClkClose or OnConfirm must switch it back on.
        if (CRoot.GetInstance().GetLoadingSceneName().CompareTo("Personal") == 0)
        {
            if (shopModel.GetInstance().IfAvatarEnable())
            {
                m_bNeedResumeRole = true;
                shopModel.GetInstance().SetAvatarEnable(false);
            }
        }
    }
    void OnEnable()
    {
        // GIFT_NONE resets the highlights and quick-count panels and, through GiveGift's early
        // return, opens no window. Like any selection, it is skipped while a popup is open.
        InitState(enumGift.GIFT_NONE);
    }
#endregion

#region ==按钮响应的消息==
    private void OnClkClose()
    {
        //缓存动作导致换装还原
        if (m_bNeedResumeRole && CRoot.GetInstance().GetLoadingSceneName().CompareTo("Personal") == 0)
        {
            m_bNeedResumeRole = false;
            shopModel.GetInstance().SetAvatarEnable(true);
        }


        CDelayBindWndCtrl.GetInstance().DestroyDelayWnd(enumPersonPage.PersonPage_Gift);
    }

    private void OnClkCryStal()
    {
        InitState(enumGift.GIFT_CRYSTAL);
    }
    private void OnClkLily()
    {
        InitState(enumGift.GIFT_LILY);
    }
    private void OnClkPerfume()
    {
        InitState(enumGift.GIFT_PERFUME);
    }
    private void OnClkRose()
    {
        InitState(enumGift.GIFT_ROSE);
    }

    //buy & sendgift
    private void OnClkBuyAndSend()
    {
        // Both the buy-and-send and direct-give buttons end in DoGiveGift, using the gift and
        // count stored in CGiftManager.
        DoGiveGift();

    }

    //给礼物
    private void OnClkDirGiveGift()
    {
        DoGiveGift();
    }

    //充值
    private void OnClkRecharge()
    {
        // The not-enough popup is hidden first. The recharge window is then requested from the UI
        // camera by message, and DontRequireReceiver keeps a missing handler from raising an
        // error.
        m_WndNotEnough.gameObject.SetActive(false);
        Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
        if (null != uiCamera)
        {
            uiCamera.gameObject.SendMessage("ShowRechargeWndInternal", CRechargeManager.enumRequestFrom.Other, SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnChooseSendCount(GameObject destObj)
    {
        if (null == destObj)
        {
            return;
        }

        // Quick-pick buttons are told apart by GameObject name; any unlisted name falls back to 1.
        int count = 1;
        switch (destObj.name)
        {
            case "count1":
                count = 1;
                break;
            case "count99":
                count = 99;
                break;
            case "count520":
                count = 520;
                break;
            case "count999":
                count = 999;
                break;
            default:
                count = 1;
                break;
        }
        CGiftManager.GetInstance().SetSendCount(count);

        //关闭快速选择
		m_CountCrystal.SetActive(false);
		m_CountLily.SetActive(false);
		m_CountPerfume.SetActive(false);
		m_CountRose.SetActive(false);

        // GiveGift can run InitSendCountWnd, which resets the send count to 1, so the chosen count
        // is stored again afterward and written to the label.
        GiveGift(CGiftManager.GetInstance().GetActiveGift());
        CGiftManager.GetInstance().SetSendCount(count);
        m_ItemSendCount.text = count.ToString();
    }


    void DoGiveGift()
    {
        // Sending to oneself is refused with a hint before anything is pushed.
        long mainGuid = IHelp.GetMainRole().GetUserId();
        long giftGuid = CGiftManager.GetInstance().GetTargetUserID();
        if (mainGuid == giftGuid)
        {
            //自己送自己提示需要选择对方
            CMiscHelp.ShowMessageHint("gift_send_target_cant_self", true);
            return;
        }

        // The argument array holds 1008, the target user id, the gift's enum value as an int and
        // the send count, in that order; Flush is then called.
        CDataArray args = new CDataArray();
        args.Push(1008);
        args.Push(giftGuid);
        args.Push((int)CGiftManager.GetInstance().GetActiveGift());
        args.Push(CGiftManager.GetInstance().GetSendCount());
        args.Flush();
        // All three popups and their backdrop are hidden after sending, which also lets InitState
        // accept the next selection.
        m_WndEnough.SetActive(false);
        m_WndBuyAndSend.SetActive(false);
        m_WndNotEnough.SetActive(false);
        m_bgSprite.gameObject.SetActive(false);


        //添加到最近互动
        CRecentInteractiveObj.AddToRecentInteractive(giftGuid);
    }



    void InitState(enumGift giftIndex)
    {
        // Any open popup blocks reselection, leaving the current gift and highlights as they are
        // until DoGiveGift or OnClkBuyCancel hides the popups.
        bool bIsWindowActiveSelf = m_WndEnough.activeSelf;
        bool isWindowActiveSelf1 = m_WndBuyAndSend.activeSelf;
        bool isWindowActiveSelf2 = m_WndNotEnough.activeSelf;
        if (bIsWindowActiveSelf || isWindowActiveSelf1 || isWindowActiveSelf2)
        {
            return;
        }
        CGiftManager.GetInstance().SetActiveGift(giftIndex);
        //初始化数据
        m_ActiveCrystal.gameObject.SetActive(false);
        m_ActiveLily.gameObject.SetActive(false);
        m_ActivePerfume.gameObject.SetActive(false);
        m_ActiveRose.gameObject.SetActive(false);

        m_DisactiveCrystal.gameObject.SetActive(true);
        m_DisactiveLily.gameObject.SetActive(true);
        m_DisactivePerfume.gameObject.SetActive(true);
        m_DisactiveRose.gameObject.SetActive(true);

        m_CountCrystal.SetActive(false);
        m_CountLily.SetActive(false);
        m_CountPerfume.SetActive(false);
        m_CountRose.SetActive(false);

        switch (giftIndex)
        {
            case enumGift.GIFT_CRYSTAL:
                m_ActiveCrystal.gameObject.SetActive(true);
                m_DisactiveCrystal.gameObject.SetActive(false);
                m_currentUseDic = CGiftManager.GetInstance().m_AnimateDirCrystal;
                break;

            case enumGift.GIFT_LILY:
                m_ActiveLily.gameObject.SetActive(true);
                m_DisactiveLily.gameObject.SetActive(false);
                m_currentUseDic = CGiftManager.GetInstance().m_AnimateDirLily;
                break;

            case enumGift.GIFT_PERFUME:
                m_ActivePerfume.gameObject.SetActive(true);
                m_DisactivePerfume.gameObject.SetActive(false);
                m_currentUseDic = CGiftManager.GetInstance().m_AnimateDirPerfume;
                break;

            case enumGift.GIFT_ROSE:
                m_ActiveRose.gameObject.SetActive(true);
                m_DisactiveRose.gameObject.SetActive(false);
                m_currentUseDic = CGiftManager.GetInstance().m_AnimateDirRose;
                break;
        }

        // A result of -1 leaves the notice empty; any other value is formatted into the
        // gift_notice text.
        int value = CGiftManager.GetInstance().GetMinGiftNum(giftIndex);
        if (value == -1)
        {
            m_labelNotice.text = string.Empty;
        }
        else
        {
            m_labelNotice.text = string.Format(CTextHelp.GetInstance().GetText("gift_notice"), value);
        }

        GiveGift(giftIndex);
    }

    void GiveGift(enumGift giftIndex)
    {
        // GIFT_NONE stops here, so no window opens.
        if (enumGift.GIFT_NONE == giftIndex)
        {
            return;
        }

        // The gift enum value is used directly as the prop id for the stock lookup.
        int Amount = CPropManager.GetInstance().GetPropAmount((int)giftIndex);
        if (0 == Amount)
        {
            CMsgManager.GetInstance().PushHint(CTextHelp.GetInstance().GetText("not_enough_gift_to_send"), false);

            //没有礼物: 钱够则买下并赠送, 不够则去充值
            string cashKey = CGiftManager.GetCurrencyType(giftIndex) == enumCurrencyType.GOLD ? "GCash" : "DCash";
            // Gold-priced gifts compare the GCash net property with the price, and others compare
            // DCash; a missing property counts as 0, and an amount equal to the price counts as
            // enough.
            bool bEnough = IHelp.GetMainRole().GetNetProperty().GetInt(cashKey, 0) >= CGiftManager.GetGiftPrice(giftIndex);
            GameObject wnd = bEnough ? m_WndBuyAndSend : m_WndNotEnough;
            m_bgSprite.SetActive(true);
            wnd.SetActive(true);
            // OnInit is sent by message so the chosen popup can set itself up; no receiver is
            // required.
            wnd.SendMessage("OnInit", SendMessageOptions.DontRequireReceiver);
            return;
        }

        InitSendCountWnd();
        m_NewWndSend.gameObject.SetActive(true);
    }

    void OnCheckResult(bool bConfirmed)
    {
        //确认关闭礼物
        if (bConfirmed)
        {
            CGiftManager.GetInstance().DestroyUI();
        }
    }

    void ProcessGiveGiftCallBack(bool is_ok, CDataArray data)
    {
        // A positive result sends the gift; anything else just closes the popups.
        if (is_ok)
        {
            DoGiveGift();
        }
        else
        {
            OnClkBuyCancel();
        }
    }

    void OnClkBuyCancel()
    {
        m_WndEnough.SetActive(false);
        m_WndBuyAndSend.SetActive(false);
        m_WndNotEnough.SetActive(false);
        m_bgSprite.gameObject.SetActive(false);
    }
#endregion


#region ==UI响应的消息==
    private void OnAdd()
    {
        UpdateAmount(CGiftManager.GetInstance().GetSendCount() + 1);
    }

    private void OnPressAdd()
    {
        // Starting a press resets both timers and cancels any subtract repeat, so the two
        // directions never run together.
        m_pressTime = 0;
        m_pressTime_1 = 0;
        m_pressAdd = true;
        m_pressSubtrac = false;
    }

    private void OnReleaseAdd()
    {
        m_pressTime = 0;
        m_pressTime_1 = 0;
        m_pressAdd = false;
    }

    private void OnClickMaxButton()
    {
        // UpdateAmount still lowers this to the stock held; for example, with 120 roses it becomes
        // 120.
        UpdateAmount(999);   //设定最大的赠送个数为999
    }

    private void OnSubtract()
    {
        UpdateAmount(CGiftManager.GetInstance().GetSendCount() - 1);
    }

    private void OnPressSubtract()
    {
        m_pressTime = 0;
        m_pressTime_1 = 0;
        m_pressAdd = false;
        m_pressSubtrac = true;
    }

    private void OnReleaseSubtract()
    {
        m_pressTime = 0;
        m_pressTime_1 = 0;
        m_pressSubtrac = false;
    }



    private void OnConfirm()
    {
        // The gift is sent and the send window hidden before the animation check, which reads the
        // send count still stored in CGiftManager.
        DoGiveGift();
        OnCancelSendWnd();
        // m_currentUseDic is set only once InitState has seen a real gift. A non-empty result from
        // CheckAnimateUse for this count leads to the avatar restore and window teardown below.
        if(m_currentUseDic != null)
        {
            string AnimateUse = CGiftManager.GetInstance().CheckAnimateUse(m_currentUseDic, CGiftManager.GetInstance().GetSendCount());
            if (AnimateUse != string.Empty)
            {
                //缓存动作导致换装还原
                if (m_bNeedResumeRole && CRoot.GetInstance().GetLoadingSceneName().CompareTo("Personal") == 0)
                {
                    m_bNeedResumeRole = false;
                    shopModel.GetInstance().SetAvatarEnable(true);
                }

                //直接给礼物的話动作一定会被还原，这里直接销毁窗口防止动作残缺
                CDelayBindWndCtrl.GetInstance().DestroyDelayWnd(enumPersonPage.PersonPage_Gift);
            }
        }
    }


    private void OnCancelSendWnd()
    {
        m_NewWndSend.gameObject.SetActive(false);
    }
#endregion

    void InitSendCountWnd()
    {
        // Press state is cleared so that a repeat left running from an earlier window cannot fire.
        m_pressTime = 0;
        m_pressTime_1 = 0;
        m_pressAdd = false;
        m_pressSubtrac = false;

        int uiPropID = (int)CGiftManager.GetInstance().GetActiveGift();
        // With no active gift, or no local property data, the method returns before resetting the
        // count or labels.
        if (0 == uiPropID)
        {
            return;
        }

        CDataProperty uiPropLocal = CPropManager.GetLocalProperty(uiPropID);
        if (null == uiPropLocal)
        {
            return;
        }

        // Each opening of the send window starts the count at 1.
        CGiftManager.GetInstance().SetSendCount(1);
        m_ItemIconNum.text = CPropManager.GetInstance().GetPropAmount(uiPropID).ToString();
        m_ItemName.text = CPropManager.GetName((int)CGiftManager.GetInstance().GetActiveGift());
        m_ItemSendCount.text = CGiftManager.GetInstance().GetSendCount().ToString();
        m_ItemDesc.text = uiPropLocal.GetWideStr("desc", "desc");
        LoadTexture();
    }

    void UpdateAmount(int newAmount)
    {
        // The upper bound is the stock held, capped at 999. The lower bound of 1 is checked first,
        // so with zero stock the count still ends at 1. Example: with 30 held and a count of 25, a
        // long-press +10 gives 35, which is clamped to 30.
        int maxAmount = Mathf.Min(999, CPropManager.GetInstance().GetPropAmount((int)CGiftManager.GetInstance().GetActiveGift()));
        if (newAmount < 1)
        {
            newAmount = 1;
        }
        else if (newAmount > maxAmount)
        {
            newAmount = maxAmount;
        }
        CGiftManager.GetInstance().SetSendCount(newAmount);
        m_ItemSendCount.text = newAmount.ToString();
    }

    bool LoadTexture()
    {
        // Returns true when there is nothing to load or the icon was set, and false when the
        // resource is not a Texture2D. The false case hides the icon so Update tries again.
        int uiProdID = (int)CGiftManager.GetInstance().GetActiveGift();
        if (0 == uiProdID)
        {
            return true;
        }

        Texture2D loadTex = IResourceManager.GetInstance().CreateResource(CPropManager.GetIconPath(uiProdID), false) as Texture2D;

        if (null != loadTex)
        {
            m_ItemIcon.mainTexture = loadTex;
            m_ItemIcon.gameObject.SetActive(true);
            return true;
        }
        else
        {
            m_ItemIcon.gameObject.SetActive(false);
            return false;
        }
    }
}
