/*
 * Gives each guild request its message id by taking the value of a CustomClient member. A guild id
 * is therefore always the same number as its CustomClient member, and it changes whenever
 * CustomClient is renumbered.
 */
namespace ZaldaDor.Logic
{
    // Custom message ids of the guild requests
    public enum NetCommand
    {
        /// <summary>
        /// Casting a member back to int yields the CustomClient value unchanged, so a member can be
        /// pushed as the message id of a request.
        /// </summary>
        enGNC_Guild_Create = (int)ZaldaDor.Net.CustomClient.CustomClient_Request_Create_Guild,
        enGNC_Guild_GetAllList = (int)ZaldaDor.Net.CustomClient.CustomClient_Request_Guild_List_Data,
        enGNC_Guild_InviteJoinIn = (int)ZaldaDor.Net.CustomClient.CustomClient_Invite_JoinIn_Guild,
        enGNC_Guild_ConfirmJoinIn = (int)ZaldaDor.Net.CustomClient.CustomClient_Ack_Invite_JoinIn_Guild,
        enGNC_Guild_ApplyJoinIn = (int)ZaldaDor.Net.CustomClient.CustomClient_Request_JoinIn_Guild,
        enGNC_Guild_JoinIn = (int)ZaldaDor.Net.CustomClient.CustomClient_Cancel_JoinIn_Guild,     // RequestJoinInGuild(id, false): the list cell's cancel
        enGNC_Guild_Right = (int)ZaldaDor.Net.CustomClient.CustomClient_Distribute_Guild_Right,
        /// <summary>
        /// From here on several names differ from their targets: Reject is the expel of a member,
        /// All asks for the member info, GetJoinIn opens the join-in request list, ConfirmJoinok
        /// processes a join-in request and SingIn is the member sign-in. Go by the CustomClient
        /// member when choosing which to send.
        /// </summary>
        enGNC_Guild_Reject = (int)ZaldaDor.Net.CustomClient.CustomClient_Expel_Guild_Member,
        enGNC_Guild_Transfer = (int)ZaldaDor.Net.CustomClient.CustomClient_Transfer_Guild_Owner,
        enGNC_Guild_Dissolve = (int)ZaldaDor.Net.CustomClient.CustomClient_Dissolve_Self_Guild,
        enGNC_Guild_Quit = (int)ZaldaDor.Net.CustomClient.CustomClient_Quit_Self_Guild,
        enGNC_Guild_Notice = (int)ZaldaDor.Net.CustomClient.CustomClient_Guild_Notice_Manage,
        enGNC_Guild_Search = (int)ZaldaDor.Net.CustomClient.CustomClient_Search_Target_Guild,
        enGNC_Guild_Overview = (int)ZaldaDor.Net.CustomClient.CustomClient_Request_Guild_Base_Info,
        enGNC_Guild_All = (int)ZaldaDor.Net.CustomClient.CustomClient_Request_Guild_Member_Info,
        enGNC_Guild_GetNotice = (int)ZaldaDor.Net.CustomClient.CustomClient_Request_Guild_Notice_Info,
        enGNC_Guild_Log = (int)ZaldaDor.Net.CustomClient.CustomClient_Request_Guild_Log_Info,
        enGNC_GuidSignature_Set = (int)ZaldaDor.Net.CustomClient.CustomClient_Guild_Signature_Manage,
        enGNC_Guild_CancelDissolve = (int)ZaldaDor.Net.CustomClient.CustomClient_Cancel_Dissolve_Self_Guild,
        enGNC_Guild_GetJoinIn = (int)ZaldaDor.Net.CustomClient.CustomClient_Open_Requst_JoninIn_List,
        enGNC_Guild_ConfirmJoinok = (int)ZaldaDor.Net.CustomClient.CustomClient_Process_JoinIn_Request,
        enGNC_Guild_SingIn = (int)ZaldaDor.Net.CustomClient.CustomClient_Guild_Member_SignIn,
        /// <summary>
        /// Asking for the creation condition is a request of its own, apart from the create
        /// request.
        /// </summary>
        enGNC_Guild_Create_Condition = (int)ZaldaDor.Net.CustomClient.CustomClient_Get_Create_Guild_Condition,
    }
}
