/*
 * Shows one guild row, bound only by its index in the manager's guild list. Each frame it re-reads
 * that guild and refreshes the labels, so the row follows data changes without another SetData
 * call. A click stores the guild as ActiveGuildID and sends the row's list index upward to
 * uiGuildList.OnActiveStateChangedProc.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using ZaldaDor;

public class uiGuildListCell : MonoBehaviour
{
    public UITexture m_GuildPic;
    public UILabel m_GuildName;
    public UILabel m_GuildLevel;
    public UILabel m_GuildOwnerName;
    public UILabel m_GuildDistrict;
    public UILabel m_MemberCount;
    public GameObject m_BtnCancelApply;

    // state ani
    public GameObject m_ActiveRoot;
    public GameObject m_DisActiveRoot;

    private CGuildData m_Data;

    private int m_index;

    // Use this for initialization
    public void Awake()
    {
        m_Data = null;
        // An index of -1 marks the row as not yet bound.
        m_index = -1;
    }

    // Update is called once per frame
    void Update()
    {
        CGuild guild = CGuildManager.GetInstance().GetGuildByIndex(m_index);
        if ( guild != null )
        {
            // m_Data holds the guild data from the last frame a guild was found, and the cancel
            // and click handlers use it.
            m_Data = guild.Data;
            m_GuildName.text = m_Data.GuildName;
            m_GuildLevel.text = m_Data.GuildLevel.ToString();
            m_GuildOwnerName.text = m_Data.OwnerName;
            m_GuildDistrict.text = CGuildManager.GetInstance().GetDistrictName( ( enumGuildDistrictID )m_Data.DistrictID );
            m_MemberCount.text = m_Data.CurMemberCount + "/" + m_Data.MaxMemberCount;
            // The cancel-application button is shown only while an application to this guild is
            // pending.
            m_BtnCancelApply.gameObject.SetActive(m_Data.IsBeApplying);
        }
    }

    public void SetData( int index )
    {
        m_index = index;
    }


    public void OnActive()
    {
        m_ActiveRoot.SetActive(true);
        m_DisActiveRoot.SetActive( false );
    }

    public void OnDisactive()
    {
        m_ActiveRoot.SetActive(false);
        m_DisActiveRoot.SetActive(true);
    }

    private void OnCancelJoinInProc()
    {
        CGuildManager.GetInstance().RequestJoinInGuild( m_Data.GuildID, false );
    }

    private void OnCellClickProc()
    {
        CGuildManager.GetInstance().ActiveGuildID = m_Data.GuildID;
        Vector3 v3Data = Vector3.zero;
        // The list item index travels in z, matching the format OnActiveStateChangedProc expects.
        v3Data.z = gameObject.GetComponent<DMListViewItem>().GetIndex();
        gameObject.SendMessageUpwards( "OnActiveStateChangedProc", v3Data, SendMessageOptions.DontRequireReceiver );
    }
}
