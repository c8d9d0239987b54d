namespace ZaldaDor.Net
{
    // Custom message ids of the shop requests
    public enum enumMsgPack
    {
        DataMsg_QueryItemList = (int)CustomClient.CustomClient_REQUEST_SHOP_DATA,
        DataMsg_BuyItemList = (int)CustomClient.CustomClient_BUY_SHOP_ITEM,
        DataMsg_ExhibitionItemList = (int)CustomClient.CustomClient_SPECIAL_STORE_ITEM,
    }
}
