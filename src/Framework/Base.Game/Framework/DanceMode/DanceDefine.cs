namespace ZaldaDor.DanceMode
{
    public enum enumBeatKeyIndex
    {
        BEATKEY_BACKGROUND = 0,     // 按键背景
        BEATKEY_NUMBER = 1,         // 数字
        BEATKEY_HELP = 2,           // 配合按键后面的BG
        BEATKEY_FOLLOW_HELP = 3,    // 跟随按键的辅助线
        BEATKEY_STAR = 4,           // 星星
        BEATKEY_RESULT = 5,         // 结果图
        BEATKEY_PARTICLE = 6,       // 粒子
        BEATKEY_TOP = 7             // 按键最顶层
    }

    public enum enumBeatKeyLevel
    {
        BEATKEY_LEVEL_SS = 0,
        BEATKEY_LEVEL_S = 1,
        BEATKEY_LEVEL_A = 2,
        BEATKEY_LEVEL_B = 3,
        BEATKEY_LEVEL_C = 4,
        BEATKEY_LEVEL_D = 5
    }

    /// <summary>
    /// 按键类型
    /// </summary>
    public enum enumBeatKeyType
    {
        BEAT_KEY_NONE = 0,
        BEAT_KEY_SIMPLE = 1,        // 普通按键
        BEAT_KEY_FOLLOW_SPHERE = 2, // 球体跟随
        BEAT_KEY_FOLLOW_DIRECT = 3, // 方向跟随
        BEAT_KEY_HOLD = 4,          // 长按
        BEAT_KEY_COUPLE = 5,        // 作用于双人
        BEAT_KEY_CLASSICAL = 6,     // 篮球按键
        /// <summary>
        /// BEAT_KEY_TYPE_MAX takes 7, one past the last key type.
        /// </summary>
        BEAT_KEY_TYPE_MAX,
    }

    /// <summary>
    /// 方向键 上 左 下
    /// </summary>
    public enum enumClassicalKeyValue
    {
        INITVAL = 0,
        UP = 1,
        LEFT = 2,
        DOWN = 3,
        /// <summary>
        /// COUNT is 4 because it counts INITVAL as well as the three directions.
        /// </summary>
        COUNT = 4,
    }

    /// <summary>
    /// 判定结果 5种
    /// </summary>
    public enum enumJudgeResult
    {
        KEY_INIT = 0,
        /// <summary>
        /// KEY_UNKOWN shares 0 with KEY_INIT, so KEY_MISS continues from 1.
        /// </summary>
        KEY_UNKOWN = KEY_INIT,
        KEY_MISS,
        KEY_HIT,
        KEY_COOL,
        KEY_PERFECT,
        /// <summary>
        /// USE_PROP_BACK equals KEY_HIT and USE_PROP_COOL equals KEY_PERFECT, so a switch can name
        /// only one of each pair as a case.
        /// </summary>
        USE_PROP_BACK = KEY_HIT,        // miss saved by prop 10001
        USE_PROP_COOL = KEY_PERFECT,    // cool raised by prop 10002

        /// <summary>
        /// KEY_MAX is 5, one past KEY_PERFECT; the aliases do not move it.
        /// </summary>
        KEY_MAX
    }

    // 类似队伍的游戏概念 隶属队伍ID
    public enum enumTEAM_ID
    {
        TEAM_ID_UNKNOWN = 0,
        TEAM_ID_RED = 1,
        TEAM_ID_BLUE = 2,
    }
}
