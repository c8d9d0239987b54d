namespace ZaldaDor.Net
{
    // Custom message ids of the package requests
    public enum enumC2L
    {
        C2L_Request_PlayerItems = (int)CustomClient.CustomClient_REQUEST_ITEM_EQUIP_DATA,
    }
}
