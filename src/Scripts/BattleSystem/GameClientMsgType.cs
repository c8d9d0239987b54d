/*
 * Gives the achievement requests IDs equal to the matching CustomClient values, so either can be
 * cast to the other.
 */
namespace ZaldaDor.Logic
{
    // Custom message ids of the achievement requests
    public enum GameClientMsgType
    {
        MSG_GET_ACH_ITEMS = (int)ZaldaDor.Net.CustomClient.CustomClient_GET_ACHIEVEMENT,
        MSG_DRAW_ACH_AWARD = (int)ZaldaDor.Net.CustomClient.CustomClient_RECV_ACHIEVEMENT_AWARD,
        MSG_GET_ACH_DETAIL = (int)ZaldaDor.Net.CustomClient.CustomClient_GET_ACHIEVEMENT_DATA,
    }
}
