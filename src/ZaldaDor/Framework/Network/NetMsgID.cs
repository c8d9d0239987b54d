namespace ZaldaDor.Framework.Network
{
    // Custom message ids of the waiting room player buttons
    public enum NetMsgID
    {
        ID_C2S_FOLLOW_BEGIN = (int)ZaldaDor.Net.CustomClient.CustomClient_Add_Player_Focus,
        ID_C2S_MUTUAL_ACTION_NOTIFY = (int)ZaldaDor.Net.CustomClient.CustomClient_START_INTERACTIVE_ACTIONS,
        ID_C2S_ROOM_CLT_KICK = (int)ZaldaDor.Net.CustomClient.CustomClient_KICKOUT_PLAYER,
    }
}
