/*
 * Drives the ranking window. The player picks a ranking type, and the window shows that type's
 * paged list, the player's own rank, a refresh countdown and the reward or no-reward panels.
 * m_activePage is the hub: OnClkRankButton sets it and publishes it to
 * CTopListItemManager.TopListType. Update polls CTopListManager for a change flag and then
 * rebuilds the own-rank display through SetTopListInfo, which also pushes a rank-change hint,
 * while UpdateDMViewList grows or trims the list pages every frame. LateUpdate ticks down the
 * countdown that SetTopListInfo starts. OnPageShow either restores the last type or calls
 * InitPageData, which resets m_activePage to the enumTaskType_Max sentinel before the fashion
 * ranking is selected.
 */
using UnityEngine;
using System;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;

public class uiTopListWnd : MonoBehaviour
{
    private enum PopWindowType
    {
        PopType_Top3,
        PopType_Top10,
        PopType_Top100,
        PopType_Down,

        PopType_Max,
    };

	public GameObject m_BtnLevelActive;
	public GameObject m_BtnLevelDisActive;

    public GameObject m_BtnFashionActive;
    public GameObject m_BtnFashionDisActive;

    public GameObject m_BtnCharmActive;
    public GameObject m_BtnCharmDisActive;

    public GameObject m_moneyActive;
	public GameObject m_moneyDisactive;

    public GameObject m_scoreActive;
    public GameObject m_scoreDisactive;

    public GameObject m_winActive;
    public GameObject m_winDisActive;

    public GameObject m_fansActive;
    public GameObject m_fansDisActive;

    public GameObject m_GuildActive;
    public GameObject m_GuildDisactive;

    public DMListView[] m_RankListViews;
    public UILabel m_LabelRankDescrip;
    public UILabel m_RankListDescription;

    public Transform m_GrowthButtonGroup;
    public Transform m_PowerButtonGroup;
    public Transform m_InterActivityButtonGroup;
    public UISprite m_RankIcon;
    public Transform m_RankTips;

    public UILabel m_RefreshTime;
    public Transform m_RankValueRoot;
    public Transform m_ShowEmptyMonthRank;
    public Transform m_ShowEmptyWeekRank;
    public Transform m_RankRewardInfo;
    public Transform m_RankNoRewardInfo;

    public Transform[] m_PopWindows;
    public GameObject[] m_MainWndArray;
    public UILabel m_RankStimulateChampion;
    public UILabel m_RankStimulateSuperStar;

    /// <summary>
    /// Set in Start so that the static fade-out callback OnFadeOutEnd can reach this window's
    /// panels; while it is still null, that callback only shows the avatar again.
    /// </summary>
    private static uiTopListWnd s_instance;

    /// <summary>
    /// Time left until the next ranking refresh, counted down one second at a time by LateUpdate;
    /// TimeSpan.Zero stops the countdown.
    /// </summary>
    private TimeSpan _delta_time;

    /// <summary>
    /// Ranking type on screen, cast to int to index m_RankListViews and rank_info_list;
    /// enumTaskType_Max means no type is selected yet.
    /// </summary>
    private enumTopListType m_activePage;
	
	/// <summary>
	/// Text keys for each ranking's name, looked up by (int)m_activePage, so their order must
	/// follow the values of enumTopListType.
	/// </summary>
	static private string[] rank_info_list = new string[]{
		 "level_rank" 
		,"fashion_rank" 
		,"charm_rank" 
		,"music_rank"
		,"money_rank"
        ,"score_rank"
        ,"win_rank"
        ,"fans_rank"
	    ,"guild_rank"
		};

    void Awake()
    {        
        this.m_RankStimulateChampion.text = CTextHelp.GetInstance().GetText("Rank_StimulateChampion");
        this.m_RankStimulateSuperStar.text = CTextHelp.GetInstance().GetText("Rank_StimulateSuperStar");
    }

    // Use this for initialization
    void Start()
    {
        // Registers this window for OnFadeOutEnd; the Start of any later instance replaces it.
        s_instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        // The flag is cleared before rebuilding so that one change causes one SetTopListInfo,
        // which also recomputes the player's rank and the hint.
        if (CTopListManager.GetInstance().IfChanged())
        {
            CTopListManager.GetInstance().SetChanged(false);
            SetTopListInfo();
        }

        // Runs every frame because the list view is filled in at most two pages per frame.
        UpdateDMViewList();
    }

    void LateUpdate()
    {
        // DeltaTime lives on CTopListManager, so partial seconds carry over between frames; once
        // it passes one second it is zeroed, one second is taken off, and the label is
        // reformatted, e.g. 125 s left becomes 124 s, shown as minutes 2 and seconds 4.
        if (_delta_time != TimeSpan.Zero)
        {
            CTopListManager.GetInstance().DeltaTime += Time.deltaTime;
            if (CTopListManager.GetInstance().DeltaTime > 1)
            {
                CTopListManager.GetInstance().DeltaTime = 0;
                _delta_time = _delta_time - new TimeSpan(0, 0, 1);

                string str_refresh_rank_text = CTextHelp.GetInstance().GetText("refreshRankTime");

                m_RefreshTime.text = string.Format(str_refresh_rank_text, _delta_time.Minutes, _delta_time.Seconds);
            }
        }
    }

    private void UpdateDMViewList()
    {
        // With no entries the list is left as it is and a week or month empty notice is shown
        // instead.
        int nTotal = CTopListManager.GetInstance().GetCount(this.m_activePage);
        if (nTotal <= 0)
        {
            SetEmptyRankPage();
            return;
        }
        else
        {
            m_ShowEmptyMonthRank.gameObject.SetActive(false);
            m_ShowEmptyWeekRank.gameObject.SetActive(false);
        }
        
        //数据刷新
        int nTotalPage = (nTotal - 3)/ 4 + 2;
        // nTotalPage above is (nTotal - 3) / 4 + 2 with integer division: 1 to 6 entries give 2
        // pages, 7 to 10 give 3, 11 to 14 give 4 and 100 give 26; nCurrentPage is how many page
        // children the view already holds.
        int nCurrentPage = m_RankListViews[(int)this.m_activePage].GetCount();
        if (nTotalPage == nCurrentPage)
            return;

        if (nCurrentPage < nTotalPage)
        {
            // Adds at most two pages per frame and binds each new page to its type and index, e.g.
            // going from 0 held to 26 needed takes thirteen frames.
            int nInc = Mathf.Min(nTotalPage, nCurrentPage + 2);
            m_RankListViews[(int)this.m_activePage].Increase(nInc - nCurrentPage);
            for (int i = nCurrentPage; i < nInc; i++)
            {
                m_RankListViews[(int)this.m_activePage].GetChild(i).GetComponent<uiTopListOnePage>().SetItem(this.m_activePage, i);
            }
        }
        else if (nCurrentPage > nTotalPage)
        {
            // When the count shrank, the extra pages are removed and every remaining page is bound
            // again to its index.
            m_RankListViews[(int)this.m_activePage].Remove(nCurrentPage - nTotalPage);
            for (int i = 0; i < nTotalPage; i++)
            {
                m_RankListViews[(int)this.m_activePage].GetChild(i).GetComponent<uiTopListOnePage>().SetItem(this.m_activePage, i);
            }
        }
    }

    void OnEnable()
    {
        // Brings the main window parts back to full alpha each time the window is enabled.
        AdjustWndAlphaVal(1, 1);
    }

    public void OnPageShow()
    {
        // Returning from the card or chat page keeps the loaded data and reselects the saved type
        // without the server flag; when m_activePage still holds that type, OnClkRankButton
        // returns at once and the current display stays.
        if (CDelayBindWndCtrl.GetInstance().GetLastActivePage() == enumPersonPage.PersonPage_Card ||
            CDelayBindWndCtrl.GetInstance().GetLastActivePage() == enumPersonPage.PersonPage_Chat)
        {
            OnClkRankButton(CTopListItemManager.GetInstance().TopListType, false);
        }
        else
        {
            // Any other arrival clears every change flag and all cached rank data, resets the
            // window and opens on the fashion ranking.
            ZaldaDor.Logic.CTopListManager.GetInstance().ClearALLChangeDataFlag();
            ZaldaDor.Logic.CTopListManager.GetInstance().ClearAllRankData();

            InitPageData();
            OnClkShowFashion();
        }
        CMiscHelp.InitAvatarLocation(null);
        CMiscHelp.SetAvatarVisible(true);

        ZaldaDor.Logic.CTopRewardManager cTopRewardManager = ZaldaDor.Logic.CTopRewardManager.GetInstance();
        // The reward list is requested each time the page is shown, on both paths.
        cTopRewardManager.RequestRewardList();
    }

    public void OnPageHide()
    {

    }

    /// <summary>
    /// Returns the window to its opening state: all list views are hidden and emptied, the growth
    /// button row is shown, the own-rank display, tips, empty notices, reward panels and pop
    /// windows are hidden, and all main window parts are shown. The enumTaskType_Max sentinel lets
    /// the next OnClkRankButton pass its same-type check and skip hiding an old view.
    /// </summary>
    private void InitPageData()
    {
        for (int i = 0; i < m_RankListViews.Length; ++i)
        {
            m_RankListViews[i].gameObject.SetActive(false);
            m_RankListViews[i].DeleteAll();
        }
        m_activePage = enumTopListType.enumTaskType_Max;

        m_GrowthButtonGroup.gameObject.SetActive(true);
        m_PowerButtonGroup.gameObject.SetActive(false);
        m_InterActivityButtonGroup.gameObject.SetActive(false);

        m_RankValueRoot.gameObject.SetActive(false);
        m_RankTips.gameObject.SetActive(false);

        // Zero stops the LateUpdate countdown until SetTopListInfo starts a new one.
        _delta_time = TimeSpan.Zero;

        m_ShowEmptyMonthRank.gameObject.SetActive(false);
        m_ShowEmptyWeekRank.gameObject.SetActive(false);

        m_RankRewardInfo.gameObject.SetActive(false);
        m_RankNoRewardInfo.gameObject.SetActive(false);
        for (int i = 0; i < m_PopWindows.Length; i++)
        {
            m_PopWindows[i].gameObject.SetActive(false);
        }
        // 解决Card界面回退后，不再显示时钟和商店页的问题
        for (int j = 0; j < m_MainWndArray.Length; j++)
        {
            m_MainWndArray[j].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Compares new_rank with the rank stored in CTopListManager for the active type, pushes one
    /// hint, then stores new_rank so that the next call compares against it; -1 means not on the
    /// list and 1 is the top. The stored rank is left as it is when IsRankDataOK returns 0 or the
    /// rank has not changed.
    /// </summary>
    private void SetMyRankChangedHint(int new_rank)
    {
        for (int i = 0; i < m_PopWindows.Length; i++)
        {
            m_PopWindows[i].gameObject.SetActive(false);
        }

        if(CTopListManager.GetInstance().IsRankDataOK((int)m_activePage) == 0)
        {
            return;
        }

        int my_old_rank = CTopListManager.GetInstance().GetMyRank((int)m_activePage);
        if(my_old_rank == new_rank)
        {
            return;
        }

        bool rank_up = false;
        // A rise is either a better positive rank or a first entry to the list; e.g. old 15 to new
        // 2 is a rise, and old 2 to new 15 is not.
        if(new_rank < my_old_rank && new_rank > 0 || 
            new_rank > 0 && my_old_rank == -1)
        { // 排名上升
            rank_up = true;
        }

        // A case that no branch matches, such as a rise from 50 to 20 or a fall from 20 to 40,
        // leaves hint_text empty, and that empty text is still pushed.
        string hint_text = string.Empty;
        string real_hint_text = string.Empty;
        // The guild texts take no ranking name, so only the non-guild formats get rank_type_text
        // as their first argument.
        string rank_type_text = CTextHelp.GetInstance().GetText(rank_info_list[(int)m_activePage]);
        if (rank_up)
        {
            // Reaching places 1 to 3 takes precedence over the top-ten and top-hundred hints, e.g.
            // -1 to 2 gives the top-three text.
            if (new_rank <= 3 && new_rank >= 1)
            {
                if (m_activePage != enumTopListType.enumTaskType_guild)
                {
                    // 上升到第几名
                    real_hint_text = CTextHelp.GetInstance().GetText("up_to_top_3");
                    hint_text = string.Format(real_hint_text, rank_type_text, new_rank);
                }
                else
                {
                    // 上升到第几名
                    real_hint_text = CTextHelp.GetInstance().GetText("guild_up_to_top_3");
                    hint_text = string.Format(real_hint_text, new_rank);
                }
            }
            else if (new_rank <= 10 && my_old_rank > 10 || 
                    new_rank <= 10 && my_old_rank == -1)
            {
                if (m_activePage != enumTopListType.enumTaskType_guild)
                {
                    // 进入十大
                    real_hint_text = CTextHelp.GetInstance().GetText("enter_top_ten");
                    hint_text = string.Format(real_hint_text, rank_type_text);
                }
                else
                {
                    // 进入十大
                    hint_text = CTextHelp.GetInstance().GetText("guild_enter_top_ten");
                }
            }
            else if (new_rank <= 100 && my_old_rank == -1)
            {
                if (m_activePage != enumTopListType.enumTaskType_guild)
                {
                    // 进入百强
                    real_hint_text = CTextHelp.GetInstance().GetText("enter_top_hundrund");
                    hint_text = string.Format(real_hint_text, rank_type_text);
                }
                else
                {
                    // 进入百强
                    hint_text = CTextHelp.GetInstance().GetText("guild_enter_top_hundrund");
                }
            }
        }
        else
        {
            // Falls are tested in this order: leaving the list, dropping but still at 2 or 3,
            // leaving the top three, then leaving the top ten. For example, 1 to 3 gives the first
            // drop text with both ranks, 2 to 5 gives the top-three text and 7 to 12 gives the
            // top-ten text.
            if (new_rank == -1 && my_old_rank > 0)
            { // 掉出排行榜
                if (m_activePage != enumTopListType.enumTaskType_guild)
                {
                    // 掉出百强，真叫一个惨呐
                    real_hint_text = CTextHelp.GetInstance().GetText("out_top_hundrund");
                    hint_text = string.Format(real_hint_text, rank_type_text);
                }
                else
                {
                    // 掉出百强，真叫一个惨呐
                    hint_text = CTextHelp.GetInstance().GetText("guild_out_top_hundrund");
                }
            }
            else if (new_rank > 1 && new_rank <= 3)
            {
                if (m_activePage != enumTopListType.enumTaskType_guild)
                {
                    // 跌出三甲，掉到第几名
                    real_hint_text = CTextHelp.GetInstance().GetText("out_top_3");
                    hint_text = string.Format(real_hint_text, rank_type_text, my_old_rank, new_rank);
                }
                else
                {
                    // 跌出三甲，掉到第几名
                    real_hint_text = CTextHelp.GetInstance().GetText("guild_out_top_3");
                    hint_text = string.Format(real_hint_text, my_old_rank, new_rank);
                }
            }
            else if (my_old_rank <= 3 && new_rank > 3 ||
                    my_old_rank <= 3 && new_rank == -1)
            {//跌出三甲
                if (m_activePage != enumTopListType.enumTaskType_guild)
                {
                    real_hint_text = CTextHelp.GetInstance().GetText("out_top_three");
                    hint_text = string.Format(real_hint_text, rank_type_text);
                }
                else
                {
                    hint_text = CTextHelp.GetInstance().GetText("guild_out_top_three");
                }
            }
            else if (new_rank > 10 && my_old_rank <= 10 || 
                    new_rank == -1 && my_old_rank <= 10)
            { // 跌出十大
                if (m_activePage != enumTopListType.enumTaskType_guild)
                {
                    real_hint_text = CTextHelp.GetInstance().GetText("out_top_ten");
                    hint_text = string.Format(real_hint_text, rank_type_text);
                }
                else
                {
                    hint_text = CTextHelp.GetInstance().GetText("guild_out_top_ten");
                }
            }
        }

        CMsgManager.GetInstance().PushHint(hint_text, false);
        ZaldaDor.Logic.CTopListManager.GetInstance().SetMyRank((int)m_activePage, new_rank);
    }

    /// <summary>
    /// Finds the player's rank in the active ranking, restarts the refresh countdown, shows either
    /// the rank digits or the not-listed label, and then hands the rank to SetMyRankChangedHint.
    /// The guild ranking is matched on the main role's GuildId; with no guild (0) the scan stops
    /// and the rank stays -1. Other rankings match on the user id and stop at the first hit, while
    /// the guild scan keeps going, so a later matching entry wins.
    /// </summary>
    private void SetTopListInfo()
    {
        long my_user_id = IHelp.GetMainRole().GetUserId();
        int my_guild_id = IHelp.GetMainRole().GetNetProperty().GetInt("GuildId", 0);
        int my_rank = -1;
        int count = (int)CTopListManager.GetInstance().GetCount(this.m_activePage);
        for (int i = 0; i < count; i++)
        {
            ZaldaDor.Logic.ITopListItem one_item = CTopListManager.GetInstance().GetItem(this.m_activePage, i);
            if (one_item == null)
            {
                continue;
            }
            if (this.m_activePage == enumTopListType.enumTaskType_guild)
            {
                if(my_guild_id == 0)
                {
                    break;
                }
                if (one_item._guildID == my_guild_id)
                {
                    my_rank = one_item._rank;
                }
            }
            else
            {
                if (my_user_id == one_item._userID)
                {
                    my_rank = one_item._rank;
                    break;
                }
            }
        }

        // The countdown restarts from CTopListManager.RefreshTime seconds each time the ranking
        // info is rebuilt.
        _delta_time = TimeSpan.FromSeconds(CTopListManager.GetInstance().RefreshTime);
        // Only a positive rank counts as listed; -1 and 0 show the not-listed label.
        if (my_rank > 0)
        {
            m_LabelRankDescrip.gameObject.SetActive(false);
            m_RankValueRoot.gameObject.SetActive(true);

            if (m_RankValueRoot.FindChild("Numtxt"))
            {
                Transform tmpTF = m_RankValueRoot.FindChild("Numtxt");

                if (m_activePage != enumTopListType.enumTaskType_guild)
                {
                    tmpTF.GetComponent<UILabel>().text = CTextHelp.GetInstance().GetText("rank_desc_common_text");
                }
                else
                {
                    tmpTF.GetComponent<UILabel>().text = CTextHelp.GetInstance().GetText("rank_desc_guild_text");
                }
            }

            Transform dyna_num_tf = m_RankValueRoot.Find("Number0");
            float adjust_x = 0;
            // AdjustNumberLocation lays out the rank digits under Number0 and returns through
            // adjust_x the x position that the Numtxt label is then moved to, so the label's
            // placement follows the digit layout.
            CTopListItemManager.GetInstance().AdjustNumberLocation(dyna_num_tf, my_rank, "N", ref adjust_x, false);

            Transform ele_text_tf = m_RankValueRoot.Find("Numtxt");
            if (ele_text_tf != null)
            {
                ele_text_tf.transform.localPosition = new Vector3(adjust_x, ele_text_tf.transform.localPosition.y, ele_text_tf.transform.localPosition.z);
            }
        }
        else
        {
            m_LabelRankDescrip.gameObject.SetActive(true);
            m_RankValueRoot.gameObject.SetActive(false);

            m_LabelRankDescrip.text = CTextHelp.GetInstance().GetText("rankShowNotIn");
        }

        this.SetMyRankChangedHint(my_rank);
    }

    /// <summary>
    /// Chooses the week or month empty notice by ranking type. Charm, score and win use the week
    /// notice; the other listed types, and any type not in the switch, keep the default 1 and use
    /// the month notice.
    /// </summary>
    private void SetEmptyRankPage()
    {
        int emptyPageType = 1;
        switch (m_activePage)
        {
            // week rank
            case enumTopListType.enumTaskType_Charm:
                case enumTopListType.enumTaskType_score:
                case enumTopListType.enumTaskType_win:
                emptyPageType = 0;
                break;
                // month rank
                case enumTopListType.enumTaskType_Level:
                case enumTopListType.enumTaskType_Fashion:
                case enumTopListType.enumTaskType_cost_gold:
                case enumTopListType.enumTaskType_fans:
                case enumTopListType.enumTaskType_guild:
                emptyPageType = 1;
                break;
        }

        if (emptyPageType == 1)
        {
            m_ShowEmptyMonthRank.gameObject.SetActive(true);
            m_ShowEmptyWeekRank.gameObject.SetActive(false);    
        }
        else
        {
            m_ShowEmptyMonthRank.gameObject.SetActive(false);
            m_ShowEmptyWeekRank.gameObject.SetActive(true);
        }   
    }

	public enumTopListType GetCurType()
	{
		return m_activePage;
	}

    /// <summary>
    /// Hides every pop window; SetMyRankChangedHint does the same before each rank check.
    /// </summary>
    private void OnClickClosePopWindow()
    {
        for (int i = 0; i < m_PopWindows.Length; i++)
        {
            m_PopWindows[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Switches the window to active_type: sets the rank icon sprite, publishes the type to
    /// CTopListItemManager.TopListType, where uiTopNoRewardWnd and OnPageShow read it, shows the
    /// active or inactive image of each ranking button, swaps the visible list view and rebuilds
    /// the player's rank. Picking the type already shown does nothing.
    /// </summary>
    private void OnClkRankButton(enumTopListType active_type, bool is_send_to_server)
    {
        if (active_type == this.m_activePage)
        {
            return;
        }

        enumTopListType OldTypePage = this.m_activePage;

        this.m_activePage = active_type;
        switch (m_activePage)
        {
            case enumTopListType.enumTaskType_Charm:
                m_RankIcon.spriteName = "glamour";
                break;
            case enumTopListType.enumTaskType_Fashion:
                m_RankIcon.spriteName = "fashion";
                break;
            case enumTopListType.enumTaskType_Level:
                m_RankIcon.spriteName = "grade";
                break;
            case enumTopListType.enumTaskType_cost_gold:
                m_RankIcon.spriteName = "magnate";
                break;
            case enumTopListType.enumTaskType_score:
                m_RankIcon.spriteName = "score";
                break;
            case enumTopListType.enumTaskType_win:
                m_RankIcon.spriteName = "matchwon";
                break;
            case enumTopListType.enumTaskType_fans:
                m_RankIcon.spriteName = "fans";
                break;
            case enumTopListType.enumTaskType_guild:
                m_RankIcon.spriteName = "dance";
                break;
        }

        CTopListItemManager.GetInstance().TopListType = this.m_activePage;

        m_BtnFashionActive.SetActive(this.m_activePage == enumTopListType.enumTaskType_Fashion);
        m_BtnFashionDisActive.SetActive(this.m_activePage != enumTopListType.enumTaskType_Fashion);

        m_BtnCharmActive.SetActive(this.m_activePage == enumTopListType.enumTaskType_Charm);
        m_BtnCharmDisActive.SetActive(this.m_activePage != enumTopListType.enumTaskType_Charm);

        m_BtnLevelActive.SetActive(this.m_activePage == enumTopListType.enumTaskType_Level);
        m_BtnLevelDisActive.SetActive(this.m_activePage != enumTopListType.enumTaskType_Level);

		m_moneyActive.gameObject.SetActive(this.m_activePage == enumTopListType.enumTaskType_cost_gold);
        m_moneyDisactive.gameObject.SetActive(this.m_activePage != enumTopListType.enumTaskType_cost_gold);

        m_winActive.gameObject.SetActive(this.m_activePage == enumTopListType.enumTaskType_win);
        m_winDisActive.gameObject.SetActive(this.m_activePage != enumTopListType.enumTaskType_win);

        m_scoreActive.gameObject.SetActive(this.m_activePage == enumTopListType.enumTaskType_score);
        m_scoreDisactive.gameObject.SetActive(this.m_activePage != enumTopListType.enumTaskType_score);

        m_fansActive.gameObject.SetActive(this.m_activePage == enumTopListType.enumTaskType_fans);
        m_fansDisActive.gameObject.SetActive(this.m_activePage != enumTopListType.enumTaskType_fans);

        m_GuildActive.gameObject.SetActive(this.m_activePage == enumTopListType.enumTaskType_guild);
        m_GuildDisactive.gameObject.SetActive(this.m_activePage != enumTopListType.enumTaskType_guild);

        // There is no view to hide when coming from the enumTaskType_Max sentinel set by
        // InitPageData.
        if (OldTypePage != enumTopListType.enumTaskType_Max)
        {
            m_RankListViews[(int)OldTypePage].gameObject.SetActive(false);
        }
        m_RankListViews[(int)this.m_activePage].gameObject.SetActive(true);

        this.SetTopListInfo();

        // Only the button handlers pass true; when ReadyToUpdateRankData also returns true, Update
        // runs now, so the change flag and the list pages are handled this frame rather than the
        // next.
        if (is_send_to_server == true &&
            CTopListManager.GetInstance().ReadyToUpdateRankData((int)this.m_activePage) == true)
        {
            this.Update();  // 这里主要是立即联动时钟排行
        }
    }

    /// <summary>
    /// Each OnClkShow handler selects one ranking type and allows the server path in
    /// OnClkRankButton.
    /// </summary>
    private void OnClkShowFashion()
    {
        OnClkRankButton(enumTopListType.enumTaskType_Fashion, true);
    }

    private void OnClkShowLevel()
    {
        OnClkRankButton(enumTopListType.enumTaskType_Level, true);
    }

    private void OnClkShowCharm()
    {
        OnClkRankButton(enumTopListType.enumTaskType_Charm, true);
    }

    private void OnClkShowFans()
    {
        OnClkRankButton(enumTopListType.enumTaskType_fans, true);
    }

    private void OnClkShowMoney()
    {
        OnClkRankButton(enumTopListType.enumTaskType_cost_gold, true);
    }

    private void OnClkShowScore()
    {
        OnClkRankButton(enumTopListType.enumTaskType_score, true);
    }

    private void OnClkShowWin()
    {
        OnClkRankButton(enumTopListType.enumTaskType_win, true);
    }

    private void OnClkShowGuild()
    {
        OnClkRankButton(enumTopListType.enumTaskType_guild, true);
    }

    /// <summary>
    /// Each group button shows only its own button row and opens its first ranking: interactivity
    /// opens fans, power opens score and growth opens fashion.
    /// </summary>
    private void OnClickInteractivity()
    {
        m_GrowthButtonGroup.gameObject.SetActive(false);
        m_PowerButtonGroup.gameObject.SetActive(false);
        m_InterActivityButtonGroup.gameObject.SetActive(true);
        OnClkShowFans();
    }

    private void OnClickPower()
    {
        m_GrowthButtonGroup.gameObject.SetActive(false);
        m_PowerButtonGroup.gameObject.SetActive(true);
        m_InterActivityButtonGroup.gameObject.SetActive(false);
        OnClkShowScore();
    }

    private void OnClickGrowth()
    {
        m_GrowthButtonGroup.gameObject.SetActive(true);
        m_PowerButtonGroup.gameObject.SetActive(false);
        m_InterActivityButtonGroup.gameObject.SetActive(false);
        OnClkShowFashion();
    }

    // 显示公会详细信息
    private void OnShowGuildInfo(int guild_id)
    {
        // 是否已经绑定UI了 
        CTopListGuildInfoManager.GetInstance().InitUI();
        // InitUI is always called first; the main window parts and the avatar are hidden, and
        // guild_id is passed on, only when GetUI then returns an object.
        GameObject obj =  CTopListGuildInfoManager.GetInstance().GetUI();
        if (obj != null)
        {
            // 隐藏当前UI
            for (int j = 0; j < m_MainWndArray.Length; j++)
            {
                m_MainWndArray[j].gameObject.SetActive(false);
            }
            CMiscHelp.SetAvatarVisible(false);

            // 更新数据
            CTopListGuildInfoManager.GetInstance().OnShowGuildInfo(guild_id);
        }	
    }

    // 隐藏公会详细信息
    private void OnHideGuildInfo()
    {
        // Destroys the guild info UI and shows again what OnShowGuildInfo hid.
        CTopListGuildInfoManager.GetInstance().DestroyUI();
        // 显示当前UI
        CMiscHelp.SetAvatarVisible(true);
        for (int j = 0; j < m_MainWndArray.Length; j++)
        {
            m_MainWndArray[j].gameObject.SetActive(true);
        }
    }
    
    // 显示奖励
    private void OnClickTips()
    {
        // Hides the main window parts and the avatar, then opens the no-reward panel for the
        // level, fashion, gold-spending, fans and guild rankings and the reward panel for the
        // rest; OnFadeOutEnd shows again what is hidden here.
        for (int j = 0; j < m_MainWndArray.Length; j++)
        {
            m_MainWndArray[j].gameObject.SetActive(false);
        }
        CMiscHelp.SetAvatarVisible(false);

        if (m_activePage == enumTopListType.enumTaskType_Level ||
            m_activePage == enumTopListType.enumTaskType_Fashion ||
            m_activePage == enumTopListType.enumTaskType_cost_gold ||
            m_activePage == enumTopListType.enumTaskType_fans ||
            m_activePage == enumTopListType.enumTaskType_guild)
        { // 没有奖励
            m_RankNoRewardInfo.gameObject.SetActive(true);
            // Scale is set back to one each time a panel opens.
            m_RankNoRewardInfo.localScale = Vector3.one;
            m_RankRewardInfo.gameObject.SetActive(false);
        }
        else
        { // 显示奖励
            m_RankRewardInfo.gameObject.SetActive(true);
            m_RankRewardInfo.localScale = Vector3.one;
            m_RankNoRewardInfo.gameObject.SetActive(false);
        }
    }

    // 关闭奖励
    private void OnClickCloseRewardBtn()
    {
        // Fades out whichever panel is open; each fade ends in OnFadeOutEnd, which hides both
        // panels and shows the main window parts again.
        if (m_RankRewardInfo.gameObject.activeSelf)
        {
            CMiscHelp.PlayUIFadeOutAnim(m_RankRewardInfo.gameObject, OnFadeOutEnd);
        }
        if (m_RankNoRewardInfo.gameObject.activeSelf)
        {
            CMiscHelp.PlayUIFadeOutAnim(m_RankNoRewardInfo.gameObject, OnFadeOutEnd);
        }
    }

    /// <summary>
    /// Static so that it can be passed as the fade callback. Its parameters are not used, and it
    /// reaches the window through s_instance. The avatar is shown again even when s_instance is
    /// null.
    /// </summary>
    static private void OnFadeOutEnd(bool firstCall, float fTimeDelta, int userData)
    {
        if (s_instance != null)
        {
            s_instance.m_RankRewardInfo.gameObject.SetActive(false);
            s_instance.m_RankNoRewardInfo.gameObject.SetActive(false);
            for (int j = 0; j < s_instance.m_MainWndArray.Length; j++)
            {
                s_instance.m_MainWndArray[j].gameObject.SetActive(true);
            }
        }
        CMiscHelp.SetAvatarVisible(true);
    }

    // 根据UI层次，调整整体UI界面的alpha值
    public void AdjustWndAlphaVal(float destVal, float fontVal)
    {
        // An empty m_MainWndArray skips the call; destVal and fontVal go straight to
        // CMiscHelp.SetAlphaValueOfAllChild.
        int iCount = m_MainWndArray.Length;
        if (iCount <= 0)
        {
            return;
        }
        CMiscHelp.SetAlphaValueOfAllChild(m_MainWndArray, destVal, fontVal);
    }

    void OnClearListItemActive()
    {
        // Hides only the list view of the active type, indexed by (int)m_activePage.
        m_RankListViews[(int)this.m_activePage].gameObject.SetActive(false);
    }
}
