/*
 * Runs the guild page by switching between two sub-windows: the guild list, shown while the player
 * has no guild, and the own-guild main window, shown once they are in one. Update polls
 * CGuildManager change flags every frame and picks the window. OnPageShow sets GuildListState and
 * requests the matching data, and these flags are later set from that data. Before switching to
 * the own guild, it waits out the time left on the list's create-success animation, which it reads
 * once from uiGuildList. OnShowMenu picks a member context menu from the player's duty and the
 * chosen member's duty.
 */
using UnityEngine;
using System;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class ScenePersonalWndGuild : MonoBehaviour
{
    public Transform m_WndGuildList;
    public Transform m_WndSelfGuildMain;
    public Transform m_WndSelfGuildSub;

    /// <summary>
    /// Set true whenever the list window is shown. It is consumed on the first frame the switch to
    /// the own guild applies, so the animation delay is read only once.
    /// </summary>
    private bool m_IsFirstTime;
    /// <summary>
    /// Seconds still to wait before showing the own-guild window, counted down by frame time. Its
    /// default of 0 means the switch is immediate when the list was never shown.
    /// </summary>
    private float m_DelayTime;

    private enum enumGuildSubPage : byte
    {
        enumGuildSubPage_GuildList,
        enumGuildSubPage_SelfGuild,
    }

    private void Start()
    {

    }

    private void Update()
    {
        // guild list is changed, show guild list page
        if ( CGuildManager.GetInstance().IsGuildListChanged &&
             !m_WndGuildList.gameObject.activeSelf &&
             !CGuildManager.GetInstance().IsAlreayInGuild() )
        {
            // Only switches while the list window is inactive, so the change does not repeat every
            // frame.
            ChageSubPage( enumGuildSubPage.enumGuildSubPage_GuildList );
        }
        else if ( CGuildManager.GetInstance().IsSelfGuildBaseChanged &&
                  CGuildManager.GetInstance().IsSelfGuildMemberChanged &&
                  !m_WndSelfGuildMain.gameObject.activeSelf &&
                  CGuildManager.GetInstance().IsAlreayInGuild() )
        {
            if ( m_IsFirstTime )
            {
                m_IsFirstTime = false;
                uiGuildList script = m_WndGuildList.GetComponent<uiGuildList>();
                if ( null == script )
                {
                    m_DelayTime = 0;
                }
                else
                {
                    // For example, a 3 s success animation with 1 s already elapsed gives 2, so
                    // the switch happens about 2 s of frames later.
                    m_DelayTime = script.GetAnimReduceTime();
                }
            }

            // Once the own-guild main window is active, the activeSelf check above stops this
            // branch from running again.
            if ( m_DelayTime <= 0 )
            {
                ChageSubPage( enumGuildSubPage.enumGuildSubPage_SelfGuild );
            }
            else
            {
                m_DelayTime -= Time.deltaTime;
            }
        }

        // The guild ID changed while the player is no longer in a guild, so the page returns to
        // the personal main page. The flag is cleared first so this happens once.
        if ( CGuildManager.GetInstance().IsGuildIDChanged && !CGuildManager.GetInstance().IsAlreayInGuild() )
        {
            CGuildManager.GetInstance().IsGuildIDChanged = false;
            CDelayBindWndCtrl.GetInstance().ChangePage( enumPersonPage.PersonPage_Main );
        }
    }

    private void OnPageShow()
    {
        CMiscHelp.SetAvatarVisible( false );

        if ( CGuildManager.GetInstance().IsAlreayInGuild() )
        {
            // GuildListState is set before the request so that uiGuildList.Update's state checks
            // match the response that arrives.
            CGuildManager.GetInstance().GuildListState = enumGuildListState.GUILD_LIST_MY_GUILD;
            CGuildManager.GetInstance().RequestGuildBaseInfo();
        }
        else
        {
            CGuildManager.GetInstance().GuildListState = enumGuildListState.GUILD_LIST_BASE_INFO;
            CGuildManager.GetInstance().RequestGuildListData();
        }
        CSignsManager.GetInstance().SetCurrentPageType(enumPersonPage.PersonPage_Guild);
        // Clears any guild ID change from before the page was shown, so Update does not bounce
        // straight back to the main page.
        CGuildManager.GetInstance().IsGuildIDChanged = false;
    }

    private void ChageSubPage( enumGuildSubPage page )
    {
        if ( page == enumGuildSubPage.enumGuildSubPage_GuildList )
        {
            m_WndGuildList.gameObject.SetActive( true );
            uiMyGuildSubWndMgr script = m_WndSelfGuildSub.GetComponent<uiMyGuildSubWndMgr>();
            if ( null != script )
            {
                // Restores full alpha on the own-guild sub window before the list takes over.
                script.AdjustWndAlphaVal( 1, 1 );
            }
            m_WndSelfGuildMain.gameObject.SetActive( false );

            // Re-arms the one-time delay read for the next switch to the own guild.
            m_IsFirstTime = true;
        }
        else
        {
            uiGuildList script = m_WndGuildList.GetComponent<uiGuildList>();
            if ( null != script )
            {
                // Restores full alpha on the list, which its create and detail overlays dim to 0.1
                // / 0.01, before hiding it.
                script.AdjustWndAlphaVal( 1, 1 );
            }
            m_WndGuildList.gameObject.SetActive( false );
            m_WndSelfGuildMain.gameObject.SetActive( true );
        }
    }

    private void OnShowMenu( Vector3 posAndIndex )
    {
        // The member index travels in z. A zero vector or a z of -1 means there is no selection.
        if ( posAndIndex == Vector3.zero ||
             ( int )posAndIndex.z == -1 )
        {
            return;
        }

        CGuild guild = CGuildManager.GetInstance().GetSelfGuild();
        if ( guild == null )
        {
            return;
        }

        int index = Convert.ToInt32( posAndIndex.z );
        CGuildRole role = guild.GetGuildMemberByIndex( index );
        CGuildRole selfInfo = CGuildManager.GetInstance().GetSelfInfo();

        if ( role == null || selfInfo == null )
        {
            return;
        }

        Int64 userID = IHelp.GetMainRole().GetUserId();
        // No menu is shown for the player's own entry.
        if ( role.Data.UserID == userID )
        {
            return;
        }

        // Ranks are compared as numbers: the player may act on a member only if the member's duty
        // value is strictly greater than their own. An equal or smaller value shows the no-right
        // hint.
        enumGuildIndentity selfIden = ( enumGuildIndentity )selfInfo.Data.Duty;
        enumGuildIndentity roleIden = ( enumGuildIndentity )role.Data.Duty;

        // action type
        MainMenuType type = MainMenuType.MAIN_MENU_TYPE_MAX;
        if ( CGuildManager.GetInstance().IsInEditState() )
        {
            // can't do operation on him
            if ( roleIden <= selfIden )
            {
                string noRightHint = CTextHelp.GetInstance().GetText( "guild_manage_no_right" );
                CMsgManager.GetInstance().PushHint( noRightHint, false );
            }
            else
            {
                // Only president→vice-president, president→member and vice-president→member get a
                // menu. Any other allowed pair leaves the type at MAX and returns silently.
                if ( ( selfIden == enumGuildIndentity.enumGuildIndentity_President ) &&
                     ( roleIden == enumGuildIndentity.enumGuildIndentity_VicePresident ) )
                {
                    type = MainMenuType.MAIN_MENU_TYPE_GUILD_OWNER_TO_MANAGER;
                }
                else if ( ( selfIden == enumGuildIndentity.enumGuildIndentity_President ) &&
                         ( roleIden == enumGuildIndentity.enumGuildIndentity_Member ) )
                {
                    type = MainMenuType.MAIN_MENU_TYPE_GUILD_OWNER_TO_MEMEBER;
                }
                else if ( ( selfIden == enumGuildIndentity.enumGuildIndentity_VicePresident ) &&
                         ( roleIden == enumGuildIndentity.enumGuildIndentity_Member ) )
                {
                    type = MainMenuType.MAIN_MENU_TYPE_GUILD_MANAGER;
                }
            }
        }
        else
        {
            // Outside edit state, any other member gets the fans menu, whatever the duties are.
            type = MainMenuType.MAIN_MENU_TYPE_FANS;
        }

        // MAX serves as the "no menu" marker.
        if ( type == MainMenuType.MAIN_MENU_TYPE_MAX )
        {
            return;
        }

        CMenuManager.GetInstance().OnShowMenu( type, role.Data.UserID, role.Data.Name );
    }

    private void OnScrollPosChanged( float fValue )
    {

    }
}
