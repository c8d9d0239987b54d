/*
 * Each member takes its number from a CustomClient value, so casting a member to int gives the
 * same id that CustomClient assigns to that request.
 */
namespace ZaldaDor.Logic
{
    // Custom message ids of the marriage requests
    public enum MessageID
    {
        CGGetCandies = (int)ZaldaDor.Net.CustomClient.CustomClient_REQUEST_GET_CANDIES,
        CGSingleApplyMarry = (int)ZaldaDor.Net.CustomClient.CustomClient_REQUEST_APPLY_MARRY,
        CMarry_blessRequest = (int)ZaldaDor.Net.CustomClient.CustomClient_REQUEST_MARRAY_BLESS,
        CMarry_blessListRequest = (int)ZaldaDor.Net.CustomClient.CustomClient_REQUEST_MARRAY_BLESSLIST,
    }
}
