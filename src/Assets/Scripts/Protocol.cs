namespace ZaldaDor
{
    // Custom message ids of the waiting room
    public enum Protocol
    {
        CG_UPDATE_READY_STATE = (int)ZaldaDor.Net.CustomClient.CLIENT_CUSTOMMSG_READY,
        CG_MODE_HEART_BAT_CHOOSE = (int)ZaldaDor.Net.CustomClient.CustomClient_SELECT_TEAM,
    }
}
