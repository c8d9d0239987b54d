/*
 * Handles the personal main page's button clicks and runs its background music. Most handlers open
 * a page through CDelayBindWndCtrl.ChangePage. Some first prime a manager, or record the current
 * page in CRoot so the return handler can go back to it. Recharge, exchange and energy windows are
 * made visible directly, behind the IsEnableChangePage gate. Music runs as a loop:
 * OnPlayMusicByIndex frees the last track and starts loading the next one, Update polls until the
 * clip is in memory and plays it, and the end event picks another index.
 */
using System;
using System.Collections.Generic;
using ZaldaDor;
using UnityEngine;
using ZaldaDor.Framework;
using ZaldaDor.Net.Protocol;
using ZaldaDor.Net;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;

public class ScenePersonalBtnCallBack : MonoBehaviour
{
    /// <summary>
    /// When set, a return click is forwarded to this object as an OnClkReturn message and no page
    /// change happens; ClearWatchReturnObj removes it.
    /// </summary>
    GameObject m_WatchReturnObj;

    /// <summary>
    /// Index into the music list of the track last requested. It is -1 until the first request,
    /// which keeps Update idle and stops OnPlayMusicByIndex from freeing a previous track.
    /// </summary>
    int m_PlayIndex;
    /// <summary>
    /// True once the current clip has been handed to the sound manager; OnPlayMusicByIndex resets
    /// it so Update polls for the new track.
    /// </summary>
    bool m_bPlaying;
    void Awake()
    {
        m_PlayIndex = -1;
        m_WatchReturnObj = null;
        m_bPlaying = false;
    }

    void Start () 
    {
        OnPlayMusicByIndex(CMusicManager.GetInstance().GetActiveMusicIndex());
	}
	
	void Update () 
    {
        // Polling stops while a clip is playing or before any track has been requested.
        if (m_bPlaying || 0 > m_PlayIndex)
        {
            return;
        }

        int id = CMusicManager.GetInstance().GetMusicIDByIndex(m_PlayIndex);
        // The resource path is built from the music ID, not the index, and must match the path
        // OnPlayMusicByIndex uses to create and free it. Any other state repeats the check next
        // frame.
        enumResState state = IResourceManager.GetInstance().GetResState("Sound/" + id);
        if (state == enumResState.enumResState_InMemory)
        {
            AudioClip clip = IResourceManager.GetInstance().GetAudioClip("Sound/" + id);
            if (null != clip)
            {
                m_bPlaying = true;
                IHelp.GetSoundManager().PlayAsRoot(clip);
                // Queues OnMusicPlayEnd after the clip's length in seconds, which chains to the
                // next track; OnClkPauseMusic re-queues or stops this event.
                IHelp.GetEventManager().PushOnce(clip.length, OnMusicPlayEnd);
            }
        }
	}

    public void ClearWatchReturnObj()
    {
        m_WatchReturnObj = null;
    }

    public void SetWatchReturnObj(GameObject obj)
    {
        m_WatchReturnObj = obj;
    }
    void OnClkReturn2MainPage()
    {
        // No return while page changes are locked, which the main page does during the operation
        // guide.
        if(false == CDelayBindWndCtrl.GetInstance().IsEnableChangePage)
        {
            return;
        }
        
        if (null != m_WatchReturnObj)
        {
            m_WatchReturnObj.SendMessage("OnClkReturn", SendMessageOptions.DontRequireReceiver);
            return;
        }
        
        // The target is the page stored in CRoot, which the chat, package and shop handlers set to
        // the page active when they were clicked. For example, opening the shop while page X is
        // active stores X; return then changes to X and the stored page falls back to Main.
        enumPersonPage curPage = CRoot.GetInstance().GetOpenPage();
        CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_Main);
        CDelayBindWndCtrl.GetInstance().ChangePage(curPage);
    }

    public void Return2MainPage()
    {
        OnClkReturn2MainPage();
    }

    public void OnClkBeginGame()
    {
        // enter play mode wnd
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_PlayMode);
    }

    void OnClkToContriShop()
    {
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_ContriShop);
    }

    void OnClkToChatPage()
    {
        // The active page is kept both as the chat's caller page and as CRoot's open page, the
        // return handler's target; PersonPage_MaxVal is never stored in CRoot.
        enumPersonPage curPage = CDelayBindWndCtrl.GetInstance().GetActivePage();
        CChatManager.GetInstance().CallerPage = curPage;

        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_Chat);
        if(enumPersonPage.PersonPage_MaxVal != curPage)
        {
            CRoot.GetInstance().SetOpenPage(curPage);
        }
    }

    void OnOpenPrivateChatPage(long userID)
    {
        // Channel and target are set before the page change, and unlike OnClkToChatPage no caller
        // page is recorded.
        CChatManager.GetInstance().ActiveChannel = enumChatChannel.enumChatChannel_Private;
        CChatManager.GetInstance().PrivateTargetID = userID;

        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_Chat);
    }

    void ShowRechargeWnd()
    {
        ShowRechargeWndInternal(CRechargeManager.enumRequestFrom.RechargeUI);
    }

    /// <summary>
    /// Proceeds only while page changes are allowed and CanDo accepts diamonds, and only then
    /// records the request source and the AddDiamond statistic. The window is made visible directly
    /// rather than through ChangePage.
    /// </summary>
    void ShowRechargeWndInternal(CRechargeManager.enumRequestFrom requestFrom)
    {
        if(false == CDelayBindWndCtrl.GetInstance().IsEnableChangePage)
        {
            return;
        }

        if(false == CurrencyGetManager.CanDo(enumCurrencyType.DIAMOND))
        {
            return;
        }
        CRechargeManager.GetInstance().RequestFrom = requestFrom;
        
        CInputStatistics.Increase(SIT.AddDiamond);

        CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(enumPersonPage.PersonPage_Recharge, true);
    }

    void ShowExchangeWnd()
    {
        if(false == CDelayBindWndCtrl.GetInstance().IsEnableChangePage)
        {
            return;
        }

        CInputStatistics.Increase(SIT.AddGold);
        CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(enumPersonPage.PersonPage_Exchange, true);
    }

    void ShowEnergyValueWnd()
    {
        if(false == CDelayBindWndCtrl.GetInstance().IsEnableChangePage)
        {
            return;
        }

        if(CEnergyManager.GetInstance().IsOverflow)
        {
            // A full energy store shows a hint instead of opening the purchase window.
            CMiscHelp.ShowMessageHint("buy_energy_over_flow", true);
            return;
        }
        CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(enumPersonPage.PersonPage_EnergyValue, true);
    }

    void OnClkToMyPackage()
    {
        OnClkToMyPackageToSpecialType(new KeyValuePair<int, int>(0, 0));
    }

    void OnClkToMyPackageToSpecialType(KeyValuePair<int, int> type)
    {
        enumPersonPage curPage = CDelayBindWndCtrl.GetInstance().GetActivePage();
        // The category is set on the package manager before the page change; the caller page is
        // stored as in OnClkToChatPage.
        CMyPackageManager.GetInstance().MainType = type.Key;
        CMyPackageManager.GetInstance().SubType = type.Value;

        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_MyPackage);
        if(enumPersonPage.PersonPage_MaxVal != curPage)
        {
            CRoot.GetInstance().SetOpenPage(curPage);
        }
    }

    void OnClkToShop()
    {
        OnClkToShopToSpecialType(0);
    }

    void OnClkToShopToSpecialType(int type)
    {
        enumPersonPage curPage = CDelayBindWndCtrl.GetInstance().GetActivePage();
        CShopManager.GetInstance().SetActivePage(type);

        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_Shop);
        if(enumPersonPage.PersonPage_MaxVal != curPage)
        {
            CRoot.GetInstance().SetOpenPage(curPage);
        }
    }

    void OnClkToFriends()
    {
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_Friend);
    }

    void OnClkToMessage()
    {
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_Message);
    }
    
    void OnClkMember()
    {
        CDataArray data = new CDataArray();
        data.Push(970);
        data.Flush();
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_Member);
    }

    void OnClkToSystemSet()
    {
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_SystemSet);
    }

    void OnClkToMarry()
    {
        
        // Clears the candy manager's changed and scene-ready flags, then asks the server for the
        // first page of the marry list with select type 0 before opening the list page.
        CCandyManager.GetInstance().Changed = false;
        CCandyManager.GetInstance().IsMarriySceneReady = false;
        CMsgRequestMarryList msg = new CMsgRequestMarryList();
        msg.nSelectType = 0;
        msg.nPage = 1;
        CRoot.GetInstance().GetNetService().SendMsgStruct(msg);
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_MarryList);
    }

    void OnClkToWorkShop()
    {
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_WorkShop);
    }
    public void OnClkToTask()
    {
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_Task);
        
    }

    void OnClkToTopList()
    {
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_TopList);
    }

    void OnClkToGuild()
    {
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_Guild);
    }

    void OnClkToVIP()
    {
        CInputStatistics.Increase(SIT.VIP);
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_VIP);
    }

    void OnClkToLottery()
    {
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_Lottery);
    }

    void OnClkToActivity()
    {
        CActivityManager.CurrentActivityID = enumActivity.Activity_Max;
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_Activity);
    }

    void OnClkFirstRecharge()
    {
        CActivityManager.GetInstance().RequestIndependentActivityDetail(enumActivity.Activity_FstRechargeAward);
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_FstRecharge);
    }

    void OnClkOnlineReward()
    {
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_OnlineReward);
    }

    void OnClkDayRecharge()
    {
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_DayRecharge);
    }

    void OnClkGetEnergy()
    {
        CEnergyManager.GetInstance().RequestGetEnergyAward();
    }

    void OnClkFullDown()
    {
        CFullDownController.RequestStartFullDownProc();
    }

    void OnClkToCreateRoom()
    {
        CInputStatistics.Increase(SIT.PVP);
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_CreateRoom);
    }

    void OnClkToWish()
    {
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_Wish);
    }
    void OnClkToSignIn()
    {
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_SignIn);
    }
    void OnClkToAchievement()
    {
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_Achievement);
    }

    /// <summary>
    /// Event callback signature; the arguments are ignored and it just moves to another track.
    /// </summary>
    void OnMusicPlayEnd(bool firstCall, float fTimeDelta, int userData)
    {
        OnClkNextMusic();
    }

    void OnClkNextMusic()
    {
        // Random.Range with ints excludes its upper bound, so next falls in 0..count-2, and a hit
        // on the current index is bumped by one and wrapped at count. For example, with count 5
        // and current 3, a roll of 3 gives 4.
        int count = CMusicManager.GetInstance().GetMusicCount();
        int next = UnityEngine.Random.Range(0, CMusicManager.GetInstance().GetMusicCount() - 1);
        if(m_PlayIndex == next)
        {
            next++;
            if(count <= next)
            {
                next = 0;
            }
        }

        OnPlayMusicByIndex(next);
    }

    void OnPlayMusicByIndex(int id)
    {
        // The parameter is a list index, not a music ID. Clearing m_bPlaying first makes Update
        // wait for the new clip, and the previous track's cached resource is freed before the new
        // one is created.
        m_bPlaying = false;
        if (0 <= m_PlayIndex)
        {
            int exist = CMusicManager.GetInstance().GetMusicIDByIndex(m_PlayIndex);
            IResourceManager.GetInstance().ClearCache("Sound/" + exist);
        }

        m_PlayIndex = id;
        int newID = CMusicManager.GetInstance().GetMusicIDByIndex(id);
        IResourceManager.GetInstance().CreateResource("Sound/" + newID, true);
    }

    void OnClkPauseMusic()
    {
        // AutoPlayPause toggles playback. If the root track is playing afterwards, the end event
        // is re-queued with the remaining time; otherwise it is stopped so a paused track does not
        // advance.
        IHelp.GetSoundManager().AutoPlayPause();
        if(IHelp.GetSoundManager().IsRootPlaying())
        {
            IHelp.GetEventManager().PushOnce(
                                    IHelp.GetSoundManager().RootAudioLeftTime(), 
                                    OnMusicPlayEnd);
        }
        else
        {
            IHelp.GetEventManager().StopEvent(OnMusicPlayEnd);
        }
    }

    void OnClkMyCard()
    {
        OnShowOtherCard(IHelp.GetMainRole().GetUserId());
    }

    void OnShowOtherCard(long userID)
    {
        // Requests the card data and sets the target user before the card page opens.
        logicCardManager.GetInstance().RequestCardInfo(userID, true);
        logicCardManager.GetInstance().SetTarget(userID);

        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_Card);
    }
}
