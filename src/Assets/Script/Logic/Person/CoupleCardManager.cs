/*
 * Drives a couples card window created once and reused, whose GameObject carries a uiCouples
 * component that receives incoming data. While the window's UI exists the chat open button is
 * hidden, and it is shown again on destroy. Outgoing requests each build a CDataArray headed by a
 * message id and flush it. SetCoupleInf and SetCoupleWater build the UI on demand first, while
 * ReliveLovers and GiftResult need InitUI to have run already.
 */
using ZaldaDor.Framework.Misc;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Net;
using UnityEngine;

public class CoupleCardManager : ZaldaDor.Logic.CSimpleDelayBindWndBase
{
    /// <summary>
    /// Real time of the last watering request that was actually sent, used to throttle WaterTree.
    /// </summary>
    private float mTimerIndex = 0;
    private static CoupleCardManager s_Instance = null;
    private uiCouples mUICouples = null;
    private CoupleCardManager()
        : base()
    {
        m_descrip.m_bShow3DModel = true;
        PushAtlasMat("ui/MarriageSystem/couples/mat/couples");
        PushAtlasMat("ui/MarriageSystem/couples/mat/couples2");
    }


    public static CoupleCardManager GetInstance()
    {
        if (s_Instance != null)
        {
            return s_Instance;
        }
        // Built on the first call and returned on every later call.
        s_Instance = new CoupleCardManager();
        return s_Instance;
    }

    public override ZaldaDor.Logic.enumPersonPage GetWndPageID()
    {
        return ZaldaDor.Logic.enumPersonPage.PersonPage_LoveCard;
    }


    public bool IfActive()
    {
        // True only when the UI object exists and is active.
        return (null != GetUI() && GetUI().activeSelf);
    }

    public override GameObject InitUI()
    {
        GameObject tmpUI = (GameObject)base.InitUI();
        if (null == tmpUI)
        {
            return null;
        }
        // Cached so that forwarding methods reach the view without looking up the component again.
        mUICouples = tmpUI.GetComponent<uiCouples>();

        CChatManager.GetInstance().SetOpenChatBtnVisible(false);

        return tmpUI;
    }
    public override void DestroyUI()
    {
        base.DestroyUI();
        // Undoes the hiding done in InitUI.
        CChatManager.GetInstance().SetOpenChatBtnVisible(true);
    }

    public void SetCoupleInf(CoupleInfo couple)
    {
        // Binds the view on first use, so callers need not open the window beforehand.
        if (mUICouples == null)
            InitUI();
        mUICouples.Init(couple);
    }

    /// <summary>
    /// 将情侣好感度给接口
    /// </summary>
    /// <param name="add"></param>
    /// <param name="qinmidu"></param>
    /// <param name="times"></param>
    /// <param name="loveLevel"></param>
    public void SetCoupleWater(int add, int qinmidu, int times, int loveLevel)
    {
        if (mUICouples == null)
            InitUI();
        mUICouples.RefreshInfo(add, qinmidu, times, loveLevel);
    }
    /// <summary>
    /// 浇水请求
    /// </summary>
    public void WaterTree()
    {
        float time = Time.realtimeSinceStartup;
        // Example: last send at 10.0 s, click at 11.5 s gives 1.5 < 2, so a hint is shown and the
        // timestamp is not updated. A click at 12.0 s is then sent.
        if (time - mTimerIndex < 2)
        {
            string _str = CTextHelp.GetInstance().GetText("click_too_fast_to_response");
            CMsgManager.GetInstance().PushHint(_str, true);
            return;
        }
        mTimerIndex = time;

        CDataArray tmpData = new CDataArray();
        tmpData.Push((int)CMessageDefine.GAME_WOO_WATER);
        tmpData.Flush();
    }
    /// <summary>
    /// 领取奖励请求
    /// </summary>
    public void GetGift()
    {
        CDataArray tmpData = new CDataArray();
        tmpData.Push((int)CMessageDefine.GAME_WOO_GIFT);
        tmpData.Flush();
    }

    public void RemoveReliveLover(int type)
    {
        CDataArray tmpData = new CDataArray();
        tmpData.Push((int)CMessageDefine.GAME_WOO_RESET);
        // The reset type goes after the message id.
        tmpData.Push(type);
        tmpData.Flush();
    }

    public void BreakMarry()
    {
        CDataArray tmpData = new CDataArray();
        tmpData.Push((int)CMessageDefine.GAME_PROP2_MARRY_PARTINER);
        tmpData.Flush();
    }

    public void ReliveLovers(int type, int time, long firstUserId)
    {
        mUICouples.ReliveLovers(type, time, firstUserId);
    }
    public void GiftResult(int result)
    {
        mUICouples.OnFreshGift(result);
    }

    public void RequestLoveLog()
    {
        CDataArray tmpData = new CDataArray();
        tmpData.Push((int)CMessageDefine.GAME_WOO_LIST);
        tmpData.Flush();
    }
}
