/*
 * Each request id is the integer of a CustomClient member, so the two always stay equal.
 */
namespace ZaldaDor.Logic
{
    // Custom messages of the waiting room and the wish fountain
    public enum enumC2SProtocol
    {
        /// <summary>
        /// DRAMA_READY starts the dance by hand and DRAMA_CONFSET changes the room info.
        /// </summary>
        ENUM_C2S_PROTOCOL_DRAMA_READY = (int)ZaldaDor.Net.CustomClient.CustomClient_START_DANCE_MANUAL,
        ENUM_C2S_PROTOCOL_DRAMA_CONFSET = (int)ZaldaDor.Net.CustomClient.CustomClient_CHANGE_ROOM_INFO,
        ENUM_C2S_PROTOCOL_GETDRAWINFO = (int)ZaldaDor.Net.CustomClient.CustomClient_GET_TREVI_DATA,
        ENUM_C2S_PROTOCOL_OPENDRAWBOX = (int)ZaldaDor.Net.CustomClient.CustomClient_GET_TREVI_LOTTERY_AWARD,
        /// <summary>
        /// The top-list query is sent as the fountain's legend-award request.
        /// </summary>
        ENUM_C2S_PROTOCOL_QUERY_TOP_LIST = (int)ZaldaDor.Net.CustomClient.CustomClient_GET_TREVI_LEGEND_AWARD,
    }
}
