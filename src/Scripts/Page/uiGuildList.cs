/*
 * Drives the guild list sub-window. Each frame it grows or shrinks the DMListView to match the
 * manager's guild count, adding at most PAGE_SIZE cells per frame, and rebinds cells by index. It
 * opens the detail overlay for the active guild and runs searches. It handles the create-guild
 * flow: the name and district are validated, the create condition is requested, the confirm box
 * answers, the create request is sent, and then a timed success animation plays. Opening an
 * overlay dims the list and disables dragging, and closing one restores both. GetAnimReduceTime
 * tells ScenePersonalWndGuild how much of the success animation is left.
 */
using UnityEngine;
using System;
using ZaldaDor.Logic;
using ZaldaDor;
using ZaldaDor.Framework.Misc;

public class uiGuildList : MonoBehaviour
{
    public UILabel m_SearchKey;
    public DMListView m_GuildList;
    // 创建公会部分
    public GameObject m_CreateWindow;
    public GameObject m_CreateSuccessAni;
    public UILabel m_CreateGuildName;
    public UILabel m_CreateInputInvalidTip;
    // 省份选择
    public UISprite[] m_CreateDisactiveState;
    public UISprite[] m_CreateActiveState;

    // 详情界面
    public GameObject m_DetailWindowNoBtn;
    public GameObject m_DetailWindow;
    /// <summary>
    /// The detail label arrays share one layout: index 0 fills the detail window without buttons,
    /// and index 1 fills the one with buttons.
    /// </summary>
    public UILabel[] m_DetailGuildName;
    public UILabel[] m_DetailGuildID;
    public UILabel[] m_DetailOwnerName;
    public UILabel[] m_DetailCreateDate;
    public UILabel[] m_DetailDistrict;
    public UILabel[] m_DetailLevel;
    public UILabel[] m_DetailMemberCount;
    public UILabel[] m_DetailSignature;
    // list window alpha val adjust
    public GameObject[] m_WndMainArray;

    private enumGuildDistrictID m_DistrictID;
    /// <summary>
    /// Length of the success animation. It is set to 3 when creation is submitted and reset to 0 by
    /// OnEventCall, and 0 makes GetAnimReduceTime report no wait.
    /// </summary>
    private float m_AnimationTime;
    private DateTime m_SuccessTime;

    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        m_DetailWindow.gameObject.SetActive( false );
        m_CreateWindow.gameObject.SetActive( false );
        m_CreateSuccessAni.gameObject.SetActive( false );
        m_CreateInputInvalidTip.gameObject.SetActive( false );
        m_DistrictID = enumGuildDistrictID.enumGuildDistrictID_Invalid;
        // Clears the ready flag so the list is only rebuilt after fresh data.
        CGuildManager.GetInstance().IsGuildListChangedReady = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Base-info lists wait for the ready flag, and search results wait for the changed flag.
        // Both flags are cleared only once the cell count matches the guild count.
        if ( (CGuildManager.GetInstance().IsGuildListChangedReady &&
            CGuildManager.GetInstance().GuildListState == enumGuildListState.GUILD_LIST_BASE_INFO) ||
            (CGuildManager.GetInstance().IsGuildListChanged &&
            CGuildManager.GetInstance().GuildListState == enumGuildListState.GUILD_LIST_SEARCH_RESULT) )
        {
            int guildCount = CGuildManager.GetInstance().GetGuildCount();
            int listCount = m_GuildList.GetCount();
            if ( guildCount == listCount )
            {
                // good，guild list reset finish
                CGuildManager.GetInstance().IsGuildListChangedReady = false;
                CGuildManager.GetInstance().IsGuildListChanged = false;
            }
            else if ( listCount < guildCount )
            {
                // list needs to add, so there are two change need to do: 
                // 1. the number of gameobject needs change
                // 2. assigned data needs change
                int allCount = Mathf.Min( guildCount, listCount + CGuildManager.PAGE_SIZE );

                // For example, with 45 guilds, 20 cells and a PAGE_SIZE of 20, allCount = min(45,
                // 40) = 40. The first frame adds 20 cells and binds indexes 20–39, the next frame
                // adds 5, and the frame after finds the counts equal and clears the flags.
                int delta = allCount - listCount;
                m_GuildList.Increase( delta );
                for ( int i = listCount; i < allCount; ++i )
                {
                    m_GuildList.GetChild( i ).GetComponent<uiGuildListCell>().SetData( i );
                }
            }
            else if ( listCount > guildCount )
            {
                // After shrinking, every remaining cell is rebound, because the same index may now
                // point to a different guild.
                int delta = listCount - guildCount;
                m_GuildList.Remove( delta );

                for ( int i = 0; i < guildCount; ++i )
                {
                    m_GuildList.GetChild( i ).GetComponent<uiGuildListCell>().SetData( i );
                }
            }
        }

        if ( CGuildManager.GetInstance().IsGuildDataUpdate )
        {
            CGuildManager.GetInstance().IsGuildDataUpdate = false;

            // Rebinds only cells that have both a guild and an existing cell, taking the smaller
            // of the two counts.
            int cellCount = Mathf.Min( CGuildManager.GetInstance().GetGuildCount(), m_GuildList.GetCount() );
            for ( int i = 0; i < cellCount; ++i )
            {
                m_GuildList.GetChild( i ).GetComponent<uiGuildListCell>().SetData( i );
            }
        }

        if ( m_GuildList.gameObject.activeSelf && CGuildManager.GetInstance().IsOtherGuildInfoChanged )
        {
            CGuild guild = CGuildManager.GetInstance().GetGuildByID( CGuildManager.GetInstance().ActiveGuildID );
            // The detail overlay waits until the active guild's base info is ready. Until then the
            // flag stays set and this check repeats each frame.
            if ( guild != null && guild.IsBaseInfoReady)
            {
                CGuildManager.GetInstance().IsOtherGuildInfoChanged = false;
                ShowDetailWindow();
            }
        }

        if ( CGuildManager.GetInstance().IsCreateConditonChanged )
        {
            CGuildManager.GetInstance().IsCreateConditonChanged = false;

            string format = CTextHelp.GetInstance().GetText("guild_create_guild_condition");
            string condition = string.Format( format,
                CGuildManager.GetInstance().GetCreateCondtion.NeedGold,
                CGuildManager.GetInstance().GetCreateCondtion.NeedLevel );

            // OnCreateConfirmResult receives the player's answer to the gold and level condition.
            CMsgBoxControl.GetInstance().PushUseTextHelp(enumMsgBoxType.enumMsgBox_ConfirmCancel, condition, OnCreateConfirmResult, null );
        }

        if ( CGuildManager.GetInstance().IsCreateGuildSuccess )
        {
            CGuildManager.GetInstance().IsCreateGuildSuccess = false;
            OnCloseCreateWndProc();
            CMiscHelp.ResetAnim( m_CreateSuccessAni.gameObject );
            m_CreateSuccessAni.gameObject.SetActive( true );
            m_SuccessTime = DateTime.Now;
            // Any pending callback is stopped first so that exactly one OnEventCall fires,
            // m_AnimationTime seconds after this success.
            IHelp.GetEventManager().StopEvent( OnEventCall );
            IHelp.GetEventManager().PushOnce( m_AnimationTime, OnEventCall );
        }
    }

    void OnEnable()
    {
        m_GuildList.gameObject.SetActive(true);
        AdjustWndAlphaVal( 1, 1 );
        // Clearing the last key stops a first search for the same text from being skipped as a
        // repeat.
        CGuildManager.GetInstance().LastGuildSearchKey = string.Empty;
    }

    void OnDisable()
    {
        m_GuildList.gameObject.SetActive(false);
    }

    private void OnSearchGuildProc()
    {
        string searchKey = m_SearchKey.text;
        if ( string.IsNullOrEmpty( searchKey ) )
        {
            CMiscHelp.ShowMessageHint( "guild_search_key_invalid", true );
            // An empty key shows a hint. If a search was active, the full guild list is requested
            // again.
            if ( !string.IsNullOrEmpty( CGuildManager.GetInstance().LastGuildSearchKey ) )
            {
                // search all guild list
                CGuildManager.GetInstance().LastGuildSearchKey = string.Empty;
                CGuildManager.GetInstance().GuildListState = enumGuildListState.GUILD_LIST_BASE_INFO;
                CGuildManager.GetInstance().RequestGuildListData();
            }
            return;
        }

        // A key equal to the last search is not sent again.
        if ( searchKey.CompareTo( CGuildManager.GetInstance().LastGuildSearchKey ) == 0 )
        {
            return;
        }

        // do search guild
        CGuildManager.GetInstance().LastGuildSearchKey = searchKey;
        CGuildManager.GetInstance().GuildListState = enumGuildListState.GUILD_LIST_SEARCH_RESULT;
        CGuildManager.GetInstance().SearchTargetGuild( searchKey );
    }

    private void OnRequestCreateGuildProc()
    {
        m_CreateGuildName.text = string.Empty;
		m_CreateInputInvalidTip.gameObject.SetActive( false );
        m_GuildList.EnableDrag( false );
        // Dims the list behind the create overlay, and disables dragging above it.
        AdjustWndAlphaVal( 0.1f, 0.01f );
        m_CreateWindow.gameObject.SetActive( true );
    }

    private void OnCloseCreateWndProc()
    {
        m_CreateWindow.gameObject.SetActive( false );
        AdjustWndAlphaVal( 1, 1 );
        m_GuildList.EnableDrag( true );
    }

    private void OnCreateGuildProc()
    {
        // Checks run in order: an empty name, then sensitive words, then a missing district. The
        // first failure shows its tip and stops.
        if ( string.IsNullOrEmpty( m_CreateGuildName.text ) )
        {
            m_CreateInputInvalidTip.gameObject.SetActive( true );
            m_CreateInputInvalidTip.text = CTextHelp.GetInstance().GetText( "guild_create_name_is_invalid" );
            return;
        }

        if ( CSensitiveWordManager.GetInstance().IfExistSensitiveWord( m_CreateGuildName.text ) )
        {
			m_CreateInputInvalidTip.gameObject.SetActive( true );
            m_CreateInputInvalidTip.text = CTextHelp.GetInstance().GetText( "guild_name_invalid_client" );
            return;
        }

        if ( m_DistrictID == enumGuildDistrictID.enumGuildDistrictID_Invalid )
        {
            m_CreateInputInvalidTip.gameObject.SetActive( true );
            m_CreateInputInvalidTip.text = CTextHelp.GetInstance().GetText("guild_create_selected_district_at_first");
            return;
        }

        // Arms the animation length before the condition request. The value then stays non-zero
        // until OnEventCall resets it.
        m_AnimationTime = 3;
        CGuildManager.GetInstance().GetCreateGuildCondtion();
    }

    private void OnCreateConfirmResult( bool result, CDataArray userData )
    {
        if ( result == false )
        {
            OnCloseCreateWndProc();
            return;
        }

        // Uses the name and district still held by the open create window.
        CGuildManager.GetInstance().RequestCreateGuild( m_CreateGuildName.text, m_DistrictID );
    }

    public float GetAnimReduceTime()
    {
        if ( m_AnimationTime == 0 )
        {
            return 0;
        }

        // TimeSpan.Seconds is only the whole-seconds part. At 1.4 s it is 1, giving 3 − 1 = 2. At
        // 0.6 s it is 0, giving the full 3.
        TimeSpan span = DateTime.Now - m_SuccessTime;
        int seconds = span.Seconds;
        return seconds > 0 ? m_AnimationTime - seconds : m_AnimationTime;
    }

    private void OnEventCall( bool firstCall, float fTimeDelta, int userData )
    {
        // Runs once after the success animation, hiding it and zeroing the length so
        // GetAnimReduceTime returns 0.
        m_CreateSuccessAni.gameObject.SetActive( false );
        m_AnimationTime = 0;
    }

    private void OnSubmit()
    {
        if ( string.IsNullOrEmpty( m_CreateGuildName.text ) )
        {
            return;
        }

        // Hides the tip once a name has been entered.
        m_CreateInputInvalidTip.gameObject.SetActive( false );
    }

    private void OnDistrict1SelectedProc()
    {
        _DistrictSelectedHandler( enumGuildDistrictID.enumGuildDistrictID_East );
    }

    private void OnDistrict2SelectedProc()
    {
        _DistrictSelectedHandler( enumGuildDistrictID.enumGuildDistrictID_South );
    }

    private void OnDistrict3SelectedProc()
    {
        _DistrictSelectedHandler( enumGuildDistrictID.enumGuildDistrictID_West );
    }

    private void OnDistrict4SelectedProc()
    {
        _DistrictSelectedHandler( enumGuildDistrictID.enumGuildDistrictID_North );
    }

    private void OnDistrict5SelectedProc()
    {
        _DistrictSelectedHandler( enumGuildDistrictID.enumGuildDistrictID_Center );
    }

    private void _DistrictSelectedHandler(enumGuildDistrictID selectedIndex)
    {
        // The old highlight is switched off only for values 1–5, so the Invalid start value skips
        // it. For example, an old value of 2 resets slot 1.
        if ( ( int )m_DistrictID > 0 && ( int )m_DistrictID < 6 )
        {
            int toDisableIndex = Convert.ToInt32( m_DistrictID ) - 1;
            m_CreateDisactiveState[toDisableIndex].gameObject.SetActive( true );
            m_CreateActiveState[toDisableIndex].gameObject.SetActive( false );
        }
        m_DistrictID = selectedIndex;
        // The new district's slot is highlighted at index value − 1.
        int toActiveIndex = Convert.ToInt32( selectedIndex ) - 1;
        m_CreateDisactiveState[toActiveIndex].gameObject.SetActive( false );
        m_CreateActiveState[toActiveIndex].gameObject.SetActive( true );
    }

    private void OnActiveStateChangedProc( Vector3 v3Index )
    {
        // z holds the clicked cell's index. It is rounded, then checked against the guild count
        // before use.
        int activeIndex = Mathf.RoundToInt( v3Index.z );
        int count = CGuildManager.GetInstance().GetGuildCount();
        if ( activeIndex < 0 ||
             activeIndex >= count )
        {
            return;
        }

        Transform goItem = m_GuildList.GetChild( activeIndex );
        if ( null == goItem )
        {
            return;
        }

        // ShowDetailWindow reads ActiveGuildID, which the clicked cell set before sending this
        // message.
        ShowDetailWindow();
    }

    private void OnRequestJoinInProc()
    {
        CGuild guild = CGuildManager.GetInstance().GetGuildByID( CGuildManager.GetInstance().ActiveGuildID );
        if ( guild == null ||
             guild.Data == null )
        {
            return;
        }

        // true asks to join; uiGuildListCell sends false to cancel.
        CGuildManager.GetInstance().RequestJoinInGuild( guild.Data.GuildID, true );

        OnCloseDetailWndProc();
    }

    private void OnCloseDetailWndProc()
    {
        m_DetailWindowNoBtn.gameObject.SetActive(false);
        m_DetailWindow.gameObject.SetActive( false );
        AdjustWndAlphaVal( 1, 1 );
        m_GuildList.EnableDrag( true );
    }

    private void ShowDetailWindow()
    {
        CGuild guild = CGuildManager.GetInstance().GetGuildByID( CGuildManager.GetInstance().ActiveGuildID );
        if ( guild == null ||
             guild.Data == null )
        {
            return;
        }

        m_GuildList.EnableDrag( false );
        AdjustWndAlphaVal( 0.1f, 0.01f );

        CGuildData data = guild.Data;
        int index = 0;
        // A guild the player has already applied to uses the window without buttons (index 0). Any
        // other guild uses the one with buttons (index 1).
        if (data.IsBeApplying)
        {
            // hide title window
            m_DetailWindow.gameObject.SetActive(false);
            m_DetailWindowNoBtn.gameObject.SetActive(true);
            index = 0;
        }
        else
        {
            m_DetailWindow.gameObject.SetActive(true);
            m_DetailWindowNoBtn.gameObject.SetActive(false);
            index = 1;
        }

        // If base info is missing, the overlay opens empty and the info is requested. Update calls
        // this method again once IsOtherGuildInfoChanged is set and the info is ready.
        if ( !guild.IsBaseInfoReady )
        {
            CGuildManager.GetInstance().RequestGuildBaseInfo( guild.GuildID );
            return;
        }

        // After the labels are filled, the ID label is moved so it starts where the drawn guild
        // name ends.
        m_DetailGuildName[index].text = data.GuildName;
        m_DetailGuildID[index].text = " (ID: " + data.GuildID + ")";
        m_DetailOwnerName[index].text = data.OwnerName;
        m_DetailCreateDate[index].text = data.CreateDate;
        m_DetailDistrict[index].text = CGuildManager.GetInstance().GetDistrictName( ( enumGuildDistrictID )data.DistrictID );
        m_DetailLevel[index].text = data.GuildLevel.ToString();
        m_DetailMemberCount[index].text = data.CurMemberCount + "/" + data.MaxMemberCount;
        m_DetailSignature[index].text = data.Signature;

        // just move name
        CMiscHelp.SetObjectPositionX( m_DetailGuildID[index].gameObject,
            m_DetailGuildName[index].transform.localPosition.x +
            CFontHelp.GetDrawPixelWidth( m_DetailGuildName[index] ) );
    }

    public void AdjustWndAlphaVal( float destVal, float fontVal )
    {
        int wndCount = m_WndMainArray.Length;
        // With no windows configured, nothing is dimmed.
        if ( wndCount <= 0 )
        {
            return;
        }

        CMiscHelp.SetAlphaValueOfAllChild( m_WndMainArray, destVal, fontVal);
    }
}
