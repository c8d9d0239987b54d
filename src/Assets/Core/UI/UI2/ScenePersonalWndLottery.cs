/*
 * Drives the lottery roulette page: it polls the CLottery singleton every frame for flags and
 * state, redraws the prize wheel, cost icon, win log and reset countdown, and runs the spinning
 * highlight animation. Data flows one way: buttons and confirm dialogs send requests to CLottery,
 * and results come back only as flags and state that Update reads. The wheel animation is
 * state-driven: WheelAnimBegin calls WheelStart, WheelAnimRunning steps UpdateWheel, and stopping
 * goes through WheelStopCallback into CLottery, with WheelEnd undoing the effect pause and the
 * timeout. Both the page fields and the CLottery state are shared across these paths, so calls
 * depend on the state CLottery reports.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;

public class ScenePersonalWndLottery : MonoBehaviour
{
    public delegate void OnRouletteEndCallBack();

    /// <summary>
    /// Seconds left until the prize pool resets, set from CLottery on each award list refresh and
    /// counted down by OnUpdateTime; while its integer part is 0 or less, the roll button does
    /// nothing.
    /// </summary>
    private float m_leftTime;

    /// <summary>
    /// Step interval for the highlight, compared against a timer that UpdateWheel advances at three
    /// times real time, so each step takes fIntervalTime / 3 seconds (0.3 gives one step every 0.1
    /// s).
    /// </summary>
    public float fIntervalTime;
    public GameObject m_uiRoot;
    public uiLotteryItem[] m_uiLotteryItemArr;
    public UILabel m_ResetTimeLabel;
    public DMListView m_GetInfoList;
    public Transform[] m_costIcon;
    public UILabel m_costLabel;
    public Transform[] m_LevelBackGround;
    public Transform m_uiFx;
    public Transform m_Information;
    /// <summary>
    /// Countdown before the award list is requested again; Awake and OnPageShow overwrite it, so
    /// any Inspector value is not used.
    /// </summary>
    public float m_MaxTimeOut;
    bool m_bRunning;  //轮盘是否在运行状态
    int m_nCurIndex;  //轮盘当前运行下标
    int m_nTarIndex;  //轮盘目标下标
    float m_fTime;
    float m_fInterval;
    /// <summary>
    /// Counts how many times the highlight has ticked while on the target, from 0 to 2; UpdateWheel
    /// stops on the tick after it reaches 2.
    /// </summary>
    int m_lottery_section;  //每次抽取的下标范围

    OnRouletteEndCallBack m_callback; //停止时的回调函数

    void Awake()
    {
        m_bRunning = false;
        m_nCurIndex = -1;
        m_nTarIndex = -1;
        m_fTime = 0;
        m_fInterval = 0;
        m_leftTime = 0;
        m_MaxTimeOut = 0;
        m_lottery_section = 0;
    }

    // Use this for initialization
    void Start()
    {

    }

    void OnPageShow()
    {
        m_uiFx.gameObject.SetActive(false);
        CMiscHelp.SetAvatarVisible(false);
        m_Information.gameObject.SetActive(false);
        // The wheel is reset before the requests are sent, so the previous highlight is cleared
        // before new data arrives in Update.
        WheelInit();
        CLottery.GetInstance().RequestAwardListInfo();
        CLottery.GetInstance().RequestAwardGetInfo();
        m_LevelBackGround[0].gameObject.SetActive(true);

        // Starts the retry countdown that Update uses while the award list request is still
        // waiting.
        m_MaxTimeOut = 5;
        CMiscHelp.PlayUIFadeInAnim(m_uiRoot);
        CSignsManager.GetInstance().SetCurrentPageType(enumPersonPage.PersonPage_Lottery);
    }

    void OnPageHide()
    {
        CLottery.GetInstance().InitLotteryData();
        CMiscHelp.PlayUIFadeOutAnim(m_uiRoot, enumPersonPage.PersonPage_Lottery);
    }
    // Update is called once per frame
    void Update()
    {
        // Each flag is cleared before it is handled, so one server update is applied once, not on
        // every following frame.
        if (CLottery.GetInstance().IsAwardListOK)
        {
            CLottery.GetInstance().IsAwardListOK = false;
            OnRefreshAwardList();
            // The wheel is set to the current dice index right away instead of being animated, so
            // the page shows the last result after a refresh.
            WheelSetSelected(CLottery.GetInstance().GetCurDiceIndex());
            CLottery.GetInstance().WheelContinue();
        }
        if (CLottery.GetInstance().IsInfoOK)
        {
            CLottery.GetInstance().IsInfoOK = false;
            OnRefreshPlayerGetInfo();
        }
        if (CLottery.GetInstance().IsLotteryLevevlUp)
        {
            CLottery.GetInstance().IsLotteryLevevlUp = false;
            m_uiFx.gameObject.SetActive(true);
        }

        if (CLottery.GetInstance().GetLotteryState() == CLottery.enumLotteryState.enumLotteryState_WaitAwardList)
        {
            m_MaxTimeOut -= Time.deltaTime;
            // The integer cast makes the retry fire once the value drops below 1, so starting from
            // 5 a new request goes out after about 4 seconds of waiting.
            if ((int)m_MaxTimeOut <= 0)
            {
                m_MaxTimeOut = 5;
                CLottery.GetInstance().RequestAwardListInfo();
            }
        }
        OnDoLottery();
        OnUpdateTime();
    }

    /// <summary>
    /// 刷新轮盘数据
    /// </summary>
    void OnRefreshAwardList()
    {
        CLottery.stAwardInfo item = null;
        // Slots whose award info is null keep whatever they showed before.
        for (int index = 0; index < m_uiLotteryItemArr.Length; index++)
        {
            item = CLottery.GetInstance().GetAwardInfo(index);
            if (null != item)
            {
                // CheckValid's result goes straight to SetInvalid, which shows the received sign
                // only when it is false.
                m_uiLotteryItemArr[index].SetInvalid(CLottery.GetInstance().CheckValid(index));
                m_uiLotteryItemArr[index].SetAwardId(item._goodsId);
                m_uiLotteryItemArr[index].SetAwardCount(item._count);
            }
        }
        for (int index = 0; index < m_LevelBackGround.Length; index++)
        {
            m_LevelBackGround[index].gameObject.SetActive(false);
        }

        // Maps lottery level to one of four backgrounds: 1–2 to 0, 3–5 to 1, 6–7 to 2, 8 to 3, and
        // any other value to 0; m_LevelBackGround needs at least four entries.
        switch(CLottery.GetInstance().GetLotteryLevel())
        {
            case 1:
            case 2:
                m_LevelBackGround[0].gameObject.SetActive(true);
                break;
            case 3:
            case 4:
            case 5:
                m_LevelBackGround[1].gameObject.SetActive(true);
                break;
            case 6:
            case 7:
                m_LevelBackGround[2].gameObject.SetActive(true);
                break;
            case 8:
                m_LevelBackGround[3].gameObject.SetActive(true);
                break;
            default:
                m_LevelBackGround[0].gameObject.SetActive(true);
                break;
        }

        // Restarts the reset countdown, which also unlocks rolling again after the timer had run
        // out.
        m_leftTime = CLottery.GetInstance().GetResetLeftTime();
        OnSetCostIcon();
    }

    void OnRefreshPlayerGetInfo()
    {
        int count = CLottery.GetInstance().GetShowInfoCount();
        // With zero entries the list is left as it was rather than cleared.
        if (count == 0)
            return;
        m_GetInfoList.SetCount(count);
        for (int index = 0; index < count; index++)
        {
            CLottery.stAwardGetInfo info = CLottery.GetInstance().GetShowInfo(index);
            // Each list child must carry a uiLotteryLogItem component.
            m_GetInfoList.GetChild(index).GetComponent<uiLotteryLogItem>().SetItem(info.player_name, info.sex, info.vip, info.item_name);
        }
    }

    /// <summary>
    /// 设置显示抽取需要的道具
    /// </summary>
    void OnSetCostIcon()
    {
        // Picks the icon in the same order as the roll dialogs: tickets if both ticket fields are
        // nonzero and the player holds enough, else gold if cost_gold is nonzero and GCash is
        // strictly greater (cost 100 with GCash 100 falls to diamond), else diamond; m_costIcon
        // needs three entries.
        CLottery.stAwardCost lottery_cost = CLottery.GetInstance().GetCurLotteryCost();

        if (null == lottery_cost) return;

        m_costIcon[0].gameObject.SetActive(false);
        m_costIcon[1].gameObject.SetActive(false);
        m_costIcon[2].gameObject.SetActive(false);

        if (lottery_cost.cost_ticket_count != 0 && lottery_cost.cost_ticket_id != 0
            && CPropManager.GetInstance().GetPropAmount(lottery_cost.cost_ticket_id) >= lottery_cost.cost_ticket_count)
        {
            m_costIcon[0].gameObject.SetActive(true);
            m_costLabel.text = lottery_cost.cost_ticket_count.ToString();
        }
        else if (lottery_cost.cost_gold != 0 && IHelp.GetMainRole().GetNetProperty().GetInt("GCash", 0) > lottery_cost.cost_gold)
        {
            m_costIcon[1].gameObject.SetActive(true);
            m_costLabel.text = lottery_cost.cost_gold.ToString();
        }
        else
        {
            m_costIcon[2].gameObject.SetActive(true);
            m_costLabel.text = lottery_cost.cost_diamond.ToString();
        }
    }

    void OnDoLottery()
    {
        switch (CLottery.GetInstance().GetLotteryState())
        {
            case CLottery.enumLotteryState.enumLotteryState_WheelAnimBegin://开始动画
                {


                    CEffectWndManager.GetInstance().Pause();//暂停内城特效
                    // The 10-second event makes sure WheelEnd runs even if the wheel never reaches
                    // its stop step.
                    IHelp.GetEventManager().PushOnce(10f, OnTimeOutProc);//超时强制结束
                    // Called before WheelStart, which suggests it moves CLottery to the running
                    // state so this branch is not entered again next frame.
                    CLottery.GetInstance().WheelRunning();
                    Random.seed = System.DateTime.Now.Second;
                    OnSetCostIcon();
                    // The cost icon is refreshed here because the currency used for this spin may
                    // no longer be affordable at the same tier.
                    WheelStart(fIntervalTime, CLottery.GetInstance().GetCurDiceIndex(), WheelStopCallback);
                }
                break;
            case CLottery.enumLotteryState.enumLotteryState_WheelAnimRunning://动画过程
                UpdateWheel();
                break;
            case CLottery.enumLotteryState.enumLotteryState_Waiting://等待请求中
                break;
            case CLottery.enumLotteryState.enumLotteryState_WheelAnimEnd://动画结束
                {
                    // WheelEnd runs on every frame that CLottery reports this state, until
                    // WheelContinue moves the state on.
                    WheelEnd();//客户端结束动画

                }
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 动画超时结束
    /// </summary>
    /// <param name="firstCall"></param>
    /// <param name="fTimeDelta"></param>
    /// <param name="userData"></param>
    void OnTimeOutProc(bool firstCall, float fTimeDelta, int userData)
    {
        // The three arguments are required by the event manager's callback shape and are not used.
        WheelEnd();
    }

    void OnUpdateTime()
    {
        if (null == m_ResetTimeLabel)
            return;

        // Once the countdown's integer part reaches 0, the label stops updating and keeps its last
        // text.
        if ((int)m_leftTime <= 0)
            return;

        m_leftTime -= Time.deltaTime;

        string str = CTextHelp.GetInstance().GetText("ResetLotteryLeftTime");
        // Splits the remaining seconds into fields: 3725.4 gives hour 1, minute 2, second 5.
        int hour = (int)m_leftTime / 3600;
        int mine = ((int)(m_leftTime / 60)) % 60;
        int second = ((int)(m_leftTime)) % 60;

        m_ResetTimeLabel.text = string.Format(str, hour, mine, second);
    }
    /// <summary>
    /// 返回主界面按键
    /// </summary>
    void OnClk2MainPage()
    {
        // Leaving is only allowed while idle, so the page cannot be closed in the middle of a spin
        // or request.
        if (CLottery.GetInstance().GetLotteryState() != CLottery.enumLotteryState.enumLotteryState_Waiting)
            return;

        Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();

        if (null != uiCamera)
        {
            // DontRequireReceiver means nothing happens, and no error is logged, if no component
            // handles the message.
            uiCamera.gameObject.SendMessage("Return2MainPage", SendMessageOptions.DontRequireReceiver);
        }
    }
    /// <summary>
    /// 抽取按钮被点击
    /// </summary>
    void OnClkRoll()
    {
        // Needs both ready award data and an unexpired reset countdown; RequestLotteryResult
        // checks the state again.
        if (CLottery.GetInstance().IsAwardDataReady() && (int)m_leftTime > 0)
            RequestLotteryResult();
    }


    /// <summary>
    /// 详细说明被点击
    /// </summary>
    void OnClkDetail()
    {
        UILabel contentLabel = m_Information.FindChild("GameObject/AwardDescription/NR").GetComponent<UILabel>();
        contentLabel.text = CTextHelp.GetInstance().GetText("LotteryRuleInformation");
        UILabel titleLabel = m_Information.FindChild("GameObject/AwardDescription/title").GetComponent<UILabel>();
        titleLabel.text = CTextHelp.GetInstance().GetText("lotteryDesc");
        m_Information.gameObject.SetActive(true);
    }
    /// <summary>
    /// 关闭详细说明
    /// </summary>
    void OnCloseDetail()
    {
        m_Information.gameObject.SetActive(false);
    }
    /// <summary>
    /// 重置按钮被点击
    /// </summary>
    void OnClkReset()
    {
        if (CLottery.GetInstance().GetLotteryState() == CLottery.enumLotteryState.enumLotteryState_Waiting
            || CLottery.GetInstance().GetLotteryState() == CLottery.enumLotteryState.enumLotteryState_None)
        {
            string content = CTextHelp.GetInstance().GetText("ResetNeedCostDiamond");
            // The 10 diamonds shown here must match the amount OnConfirmReset checks.
            content = string.Format(content, 10);
            CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel,
                content, OnConfirmReset, null);
        }
    }
    /// <summary>
    /// 领奖按钮被点击
    /// </summary>
    void OnClkAcceptAward()
    {
        CLottery.GetInstance().AcceptAward();
    }
    /// <summary>
    /// 结束轮盘特效按钮被点击
    /// </summary>
    void OnCloseFx()
    {
        m_uiFx.gameObject.SetActive(false);
    }







    #region 抽取前确认

    void RequestLotteryResult()
    {
        if (CLottery.GetInstance().GetLotteryState() != CLottery.enumLotteryState.enumLotteryState_Waiting)
        {
            return;
        }

        // Currency priority: tickets if the cost has a ticket count, then gold, then diamond;
        // every path ends in the same confirm callback, which does not get the currency chosen, so
        // only the dialog text differs.
        CLottery.stAwardCost lottery_cost = CLottery.GetInstance().GetCurLotteryCost();

        if (null == lottery_cost)
            return;

        //优先判断使用抽奖券旋转轮盘
        if (lottery_cost.cost_ticket_count != 0)
        {
            DoLotteryByTickets(lottery_cost);
        }
        else if (lottery_cost.cost_gold != 0)
        {
            DoLotteryByGold(lottery_cost);
        }
        else
        {
            //钻石检查货币不足跳转退出窗口
            if (CurrencyGetManager.CheckCurrencyState(enumCurrencyType.DIAMOND, lottery_cost.cost_diamond))
            {
                // CheckCurrencyState decides whether the player has enough diamonds; the dialog
                // appears only when it returns true.
                string str = CTextHelp.GetInstance().GetText("lottery_use_diamond");
                str = string.Format(str, lottery_cost.cost_diamond);
                CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel,
                        str, OnConfirmLotteryCost, null);
            }
        }

    }

    /// <summary>
    /// 使用抽奖券开始转盘
    /// </summary>
    /// <param name="lottery_cost"></param>
    void DoLotteryByTickets(CLottery.stAwardCost lottery_cost)
    {
        // A ticket cost without a ticket id shows no dialog, so the click does nothing.
        if (lottery_cost.cost_ticket_id == 0)
        {
            return;
        }

        string str = string.Empty;
        //转盘已有足够转盘券则默认消耗转盘券
        if (CPropManager.GetInstance().GetPropAmount(lottery_cost.cost_ticket_id) >= lottery_cost.cost_ticket_count)
        {
            // This tier order matches OnSetCostIcon, so the dialog names the currency whose icon
            // is shown.
            str = CTextHelp.GetInstance().GetText("UseTicketsToDoLottery");
            str = string.Format(str, lottery_cost.cost_ticket_count);
            CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel,
                str, OnConfirmLotteryCost, null);
        }
        else if (lottery_cost.cost_gold != 0 && IHelp.GetMainRole().GetNetProperty().GetInt("GCash", 0) > lottery_cost.cost_gold)
        {
            str = CTextHelp.GetInstance().GetText("UseGoldToDoLottery");
            str = string.Format(str, lottery_cost.cost_gold);
            CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel,
                str, OnConfirmLotteryCost, null);
        }
        else
        {
            if (CurrencyGetManager.CheckCurrencyState(enumCurrencyType.DIAMOND, lottery_cost.cost_diamond))
            {
                str = CTextHelp.GetInstance().GetText("UseDiamondToDoLottery");
                str = string.Format(str, lottery_cost.cost_diamond);
                CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel,
                        str, OnConfirmLotteryCost, null);
            }
        }
    }

    void DoLotteryByGold(CLottery.stAwardCost lottery_cost)
    {
        string str = string.Empty;

        // Gold needs GCash strictly above the cost; otherwise it falls back to the diamond check.
        if (IHelp.GetMainRole().GetNetProperty().GetInt("GCash", 0) > lottery_cost.cost_gold)
        {
            str = CTextHelp.GetInstance().GetText("lottery_use_gold");
            str = string.Format(str, lottery_cost.cost_gold);
            CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel,
                str, OnConfirmLotteryCost, null);
        }
        else
        {
            //钻石检查货币不足跳转退出窗口
            if (CurrencyGetManager.CheckCurrencyState(enumCurrencyType.DIAMOND, lottery_cost.cost_diamond))
            {
                str = CTextHelp.GetInstance().GetText("UseDiamondToDoLottery");
                str = string.Format(str, lottery_cost.cost_diamond);
                CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel,
                        str, OnConfirmLotteryCost, null);
            }
        }
    }

    void OnConfirmLotteryCost(bool bConfirmed, CDataArray userData)
    {
        if (!bConfirmed)
            return;

        // Only sends the request; the spin starts later, when CLottery reports WheelAnimBegin.
        CLottery.GetInstance().RequestLotteryResult();
    }



    void OnConfirmReset(bool bConfirmed, CDataArray data)
    {
        if (!bConfirmed)
            return;


        // The diamond check happens after confirmation, against the same 10 shown in the dialog.
        if (CurrencyGetManager.CheckCurrencyState(enumCurrencyType.DIAMOND, 10))
        {
            CLottery.GetInstance().RequestResetAwardState();
        }
    }

    #endregion

    #region 轮盘效果
    void WheelStopCallback()
    {
        // Ends the spin on the CLottery side; the page's own cleanup runs later through the
        // WheelAnimEnd state or the timeout.
        CLottery.GetInstance().WheelEnd();
    }

    public void WheelInit()
    {
        m_bRunning = false;
        m_fTime = 0;
        m_lottery_section = 0;
        // With no item array, only the flags are reset and the current index is left unchanged.
        if (null == m_uiLotteryItemArr) return;

        m_nCurIndex = 0;
        for (int i = 0; i < m_uiLotteryItemArr.Length; ++i)
        {
            m_uiLotteryItemArr[i].Init();
            m_uiLotteryItemArr[i].SetItemActive(i == m_nCurIndex);
        }
    }

    public void WheelSetSelected(int idx)
    {
        if (null == m_uiLotteryItemArr) return;

        m_nCurIndex = idx;
        for (int i = 0; i < m_uiLotteryItemArr.Length; ++i)
        {
            m_uiLotteryItemArr[i].SetItemActive(i == m_nCurIndex);
        }
    }

    public void WheelStart(float fInterval, int nTargetId,
        OnRouletteEndCallBack callback)
    {
        if (null == m_uiLotteryItemArr) return;

        m_bRunning = true;
        m_fTime = 0;
        m_lottery_section = 0;
        // Target ids start at 1 and are wrapped once: with 8 items, id 9 gives index 0; id 0 gives
        // -1, which makes UpdateWheel stop without calling the callback, leaving the timeout to
        // end the spin.
        m_nTarIndex = nTargetId - 1;

        if (m_nTarIndex >= m_uiLotteryItemArr.Length)
            m_nTarIndex -= m_uiLotteryItemArr.Length;

        m_fInterval = fInterval;
        m_callback = callback;
    }

    public void UpdateWheel()
    {
        if (m_nTarIndex < 0)
            m_bRunning = false;
        if (!m_bRunning) return;

        // The timer carries any overshoot into the next step, so long frames do not lose time, but
        // at most one step happens per frame.
        m_fTime += Time.deltaTime*3;
        if (m_fTime < m_fInterval) return;

        m_fTime -= m_fInterval;

        // The check comes before moving, so the highlight passes the target twice and stops on its
        // third arrival; a spin that starts on the target counts that first tick.
        if (m_nCurIndex == m_nTarIndex)
        {
            if (2 == m_lottery_section)
            {
                m_lottery_section = 0;
                m_bRunning = false;
                if (null != m_callback)
                    m_callback();

                // SetInvalid(false) shows the received sign on the won slot right away, before the
                // server refresh.
                m_uiLotteryItemArr[m_nTarIndex].SetInvalid(false);
                return;
            }
            else
            {
                m_lottery_section++;
            }
        }

        if (null == m_uiLotteryItemArr) return;

        m_uiLotteryItemArr[m_nCurIndex].SetItemActive(false);
        m_nCurIndex++;
        // Wraps the highlight back to the first slot after the last one.
        if (m_nCurIndex == m_uiLotteryItemArr.Length) m_nCurIndex = 0;

        m_uiLotteryItemArr[m_nCurIndex].SetItemActive(true);
    }

    public void WheelEnd()
    {
        // Stopping the timeout event here keeps it from calling WheelEnd a second time after a
        // normal finish.
        CLottery.GetInstance().WheelContinue();
        IHelp.GetEventManager().StopEvent(OnTimeOutProc);
        CEffectWndManager.GetInstance().Resume();//继续播放内城特效
    }
    #endregion
}
