/*
 * Turns one guild log record into display text. The time is shown as stored. The description comes
 * from a localized format chosen by the record's operation type, filled with the operator, the
 * operatee or the extra parameters as that format needs.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiLogListCell : MonoBehaviour
{
    public UILabel m_OperationTime;
    public UILabel m_OperationDesc;

    private CLogData m_Data;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetData( CLogData _data )
    {
        m_Data = _data;
        m_OperationTime.text = m_Data.OpTime;
        // OP的枚举会变的
        string desc = string.Empty;
        // An operation type not listed here leaves the description empty.
        switch ( ( enumGuildLogType )m_Data.OpType )
        {
            case enumGuildLogType.enumGuildLogType_Create:
                desc = string.Format( CTextHelp.GetInstance().GetText("guild_log_create_guild"), m_Data.Operator );
                break;
            case enumGuildLogType.enumGuildLogType_RequestDissolve:
                desc = string.Format( CTextHelp.GetInstance().GetText("guild_log_request_dissolve"), m_Data.Operator );
                break;
            case enumGuildLogType.enumGuildLogType_CancelDissolve:
                desc = string.Format( CTextHelp.GetInstance().GetText("guild_log_cancel_dissolve"), m_Data.Operator );
                break;
            case enumGuildLogType.enumGuildLogType_Dissolve:
                desc = string.Format( CTextHelp.GetInstance().GetText("guild_log_dissolve"), m_Data.Operator );
                break;
            case enumGuildLogType.enumGuildLogType_RequestJoin:
                desc = string.Format( CTextHelp.GetInstance().GetText("guild_log_request_joinin"), m_Data.Operator );
                break;
            case enumGuildLogType.enumGuildLogType_CancelJoin:
                desc = string.Format( CTextHelp.GetInstance().GetText("guild_log_cancel_joinin"), m_Data.Operator );
                break;
            case enumGuildLogType.enumGuildLogType_AllowJoin:
                // Allow, refuse, invite and transfer pass the operator first and the operatee
                // second.
                desc = string.Format( CTextHelp.GetInstance().GetText("guild_log_allow_joinin"), m_Data.Operator, m_Data.Operatee );
                break;
            case enumGuildLogType.enumGuildLogType_RefuseJoin:
                desc = string.Format( CTextHelp.GetInstance().GetText("guild_log_refuse_joinin"), m_Data.Operator, m_Data.Operatee );
                break;
            case enumGuildLogType.enumGuildLogType_InviteJoin:
                desc = string.Format( CTextHelp.GetInstance().GetText("guild_log_invite_joinin"), m_Data.Operator, m_Data.Operatee);
                break;
            case enumGuildLogType.enumGuildLogType_Join:
                // Join formats only the operatee.
                desc = string.Format( CTextHelp.GetInstance().GetText("guild_log_joinin"), m_Data.Operatee );
                break;
            case enumGuildLogType.enumGuildLogType_Quit:
                desc = string.Format( CTextHelp.GetInstance().GetText("guild_log_quit"), m_Data.Operator );
                break;
            case enumGuildLogType.enumGuildLogType_Expel:
                // Expel, promotion and demotion reverse the order: the operatee comes first and
                // the operator second.
                desc = string.Format( CTextHelp.GetInstance().GetText("guild_log_expel_nr"), m_Data.Operatee, m_Data.Operator );
                break;
            case enumGuildLogType.enumGuildLogType_Promotion:
                desc = string.Format( CTextHelp.GetInstance().GetText("guild_log_promotion_nr"), m_Data.Operatee, m_Data.Operator );
                break;
            case enumGuildLogType.enumGuildLogType_Demotion:
                desc = string.Format( CTextHelp.GetInstance().GetText("guild_log_demotion_nr"), m_Data.Operatee, m_Data.Operator );
                break;
            case enumGuildLogType.enumGuildLogType_Transfer:
                desc = string.Format( CTextHelp.GetInstance().GetText("guild_log_transfer"), m_Data.Operator, m_Data.Operatee );
                break;
            case enumGuildLogType.enumGuildLogType_Contribition:
                // Contribution passes the record's Params as the second argument, after the
                // operator.
                desc = string.Format( CTextHelp.GetInstance().GetText("guild_log_contribution"), m_Data.Operator, m_Data.Params );
                break;
            case enumGuildLogType.enumGuildLogType_EditSign:
                desc = string.Format( CTextHelp.GetInstance().GetText("guild_log_edit_sign"), m_Data.Operator );
                break;
            case enumGuildLogType.enumGuildLogType_EditNotice:
                desc = string.Format( CTextHelp.GetInstance().GetText("guild_log_edit_notice"), m_Data.Operator );
                break;
        }
        // The text is assigned even when empty, so a reused cell never keeps an old description.
        m_OperationDesc.text = desc;
    }
}
