namespace ZaldaDor.Logic
{
    // Custom message ids of the player reports
    public enum SPlayer
    {
        SPlayer_Client_InputAction = (int)ZaldaDor.Net.CustomClient.CustomClient_REPORT_USER_INPUT_DATA,
        SPlayer_Client_FullDownloadAward = (int)ZaldaDor.Net.CustomClient.CustomClient_FullDown_Version,
    }
}
