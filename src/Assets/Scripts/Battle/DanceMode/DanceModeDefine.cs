namespace ZaldaDor.DanceMode
{
    // Key mode of a match (room property "KeyMode"). Paopao (bubble keys) is the default mode;
    // QTE and MANUAL are its names in older code, CLASSICAL the older name of CLASSICS.
    public enum ENUM_KEY_MODE
    {
        KEY_MODE_NULL = -1,
        KEY_MODE_PAOPAO = 0,
        KEY_MODE_QTE = KEY_MODE_PAOPAO,
        KEY_MODE_MANUAL = KEY_MODE_PAOPAO,
        KEY_MODE_CLASSICS = 1,
        KEY_MODE_CLASSICAL = KEY_MODE_CLASSICS,
        KEY_MODE_MAX = 2,
    }

    // Play mode of a match (room property "PlayMode")
    public enum ENUM_PLAY_MODE
    {
        PLAY_MODE_NONE = -1,
        PLAY_MODE_NORMAL = 0,       // section mode
        MODE_SINGLE = PLAY_MODE_NORMAL,
        PLAY_MODE_HEART = 1,        // red and blue teams
        PLAY_MODE_SCORE = 2,        // crown mode
        PLAY_MODE_POINT = 3,
        PLAY_MODE_MAX = 4,
    }

    // Play mode values as bytes
    public static class PLAY_MODE
    {
        public const byte PLAY_MODE_SCORE = (byte)ENUM_PLAY_MODE.PLAY_MODE_SCORE;
    }

    public enum ENUM_MAIN_TYPE
    {
        MAIN_TYPE_NORMAL = 0,
    }

    // Dance commands sent to the server
    public enum enumDMCommand
    {
        BeatKeySubmitCurSection = (int)ZaldaDor.Net.CustomClient.CustomClient_MusicSectionResult,
    }

    // Types of the dance broadcast message (see CCustomMsgBroadCastProc)
    public enum enumHighLightType
    {
        HLT_BeatKeyMiss = 1,
    }

    // Draw layers of the beat keys
    public enum EDanceLayer
    {
        EDL_4_Misc = 4,
    }
}
