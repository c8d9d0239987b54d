namespace ZaldaDor.Net
{
    // Custom message ids of the love confession and couple requests (values of CustomClient).
    public static class CMessageDefine
    {
        public const int GAME_PROP2_MNG_OP = (int)CustomClient.CustomClient_REQUEST_PROFESS;            //answer a confession
        public const int GAME_PROP2_MNG_OP_REJECT = 0;
        public const int GAME_PROP2_MNG_OP_AGREE = 1;
        public const int GAME_WOO_FLOWER_EGG = (int)CustomClient.CustomClient_REQUEST_LOVERS_DECLARATION; //flowers or eggs at a confession
        public const int GAME_WOO_WATER = (int)CustomClient.CustomClient_REQUEST_WATER_LOVE_TREE;
        public const int GAME_WOO_GIFT = (int)CustomClient.CustomClient_REQUEST_COUPLE_GIFT;
        public const int GAME_WOO_RESET = (int)CustomClient.CustomClient_REQUEST_RELIVE_LOVERS;
        public const int GAME_WOO_LIST = (int)CustomClient.CustomClient_REQUEST_LOVE_LOG;
        public const int GAME_PROP2_MARRY_PARTINER = (int)CustomClient.CustomClient_REQUEST_BREAK_MARRAY;
    }

    public enum enumLogicEvt
    {
        enumLogicEvt_QuitSingleGame = (int)CustomClient.CustomClient_ReturnLobby,   //leave the game for the lobby
    }
}
