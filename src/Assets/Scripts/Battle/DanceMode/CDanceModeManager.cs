namespace ZaldaDor.DanceMode
{
    /// <summary>
    /// Dance mode of the match: the room's key and play mode, the mode chosen locally in
    /// the waiting room, and the CDanceMode that runs the current play mode.
    /// </summary>
    public static class CDanceModeManager
    {
        public static ENUM_KEY_MODE KeyMode = ENUM_KEY_MODE.KEY_MODE_PAOPAO;
        public static ENUM_PLAY_MODE PlayMode = ENUM_PLAY_MODE.PLAY_MODE_NORMAL;
        public static ENUM_MAIN_TYPE s_main_Type = ENUM_MAIN_TYPE.MAIN_TYPE_NORMAL;

        // true while the local choice differs from the room's mode
        public static bool IsNeedChangeDanceMode = false;

        private static ENUM_KEY_MODE s_LocalKeyMode = ENUM_KEY_MODE.KEY_MODE_PAOPAO;
        private static ENUM_PLAY_MODE s_LocalPlayMode = ENUM_PLAY_MODE.PLAY_MODE_NORMAL;
        private static CDanceMode s_ModeNormal = null;
        private static CDanceMode s_ModeScore = null;

        public static ENUM_KEY_MODE LocalKeyMode
        {
            get { return s_LocalKeyMode; }
            set
            {
                s_LocalKeyMode = value;
                _CheckLocalMode();
            }
        }

        public static ENUM_PLAY_MODE LocalPlayMode
        {
            get { return s_LocalPlayMode; }
            set
            {
                s_LocalPlayMode = value;
                _CheckLocalMode();
            }
        }

        private static void _CheckLocalMode()
        {
            IsNeedChangeDanceMode = (s_LocalKeyMode != KeyMode || s_LocalPlayMode != PlayMode);
        }

        /// <summary>
        /// The CDanceMode of the current play mode: score mode has its own, every other mode
        /// is played as normal (section) mode. Made and cleared on first use.
        /// </summary>
        public static CDanceMode GetDanceModeIns()
        {
            if (ENUM_PLAY_MODE.PLAY_MODE_SCORE == PlayMode)
            {
                if (null == s_ModeScore)
                {
                    s_ModeScore = new CDanceMode_Score();
                    s_ModeScore.Clear();
                }
                return s_ModeScore;
            }

            if (null == s_ModeNormal)
            {
                s_ModeNormal = new CDanceMode_Normal();
                s_ModeNormal.Clear();
            }
            return s_ModeNormal;
        }

        /// <summary>
        /// Clears the data of every dance mode made so far
        /// </summary>
        public static void ClearAll()
        {
            if (null != s_ModeNormal)
            {
                s_ModeNormal.Clear();
            }
            if (null != s_ModeScore)
            {
                s_ModeScore.Clear();
            }
        }

        /// <summary>
        /// Id of a key mode and play mode pair (texts "Room_Dance_Mode_" + id)
        /// </summary>
        public static int MakeDanceMode(int keyMode, int playMode)
        {
            return keyMode * 10 + playMode;
        }
    }
}
