namespace ZaldaDor.Framework.Movie
{
    /// <summary>
    /// 动画事件
    /// </summary>
    public enum enumAnimEventType
    {
        /// <summary>
        /// begin event
        /// </summary>
        ANIM_EVENT_BEGIN = 0,
        /// <summary>
        /// end event
        /// </summary>
        ANIM_EVENT_END = 1,
        /// <summary>
        /// abort event
        /// </summary>
        ANIM_EVENT_ABORT = 2
    }

    /// <summary>
    /// 镜头类型
    /// </summary>
    public enum enumCameraType
    {
        CAMERA_TYPE_FREE = 0,       // 自由镜头
        CAMERA_TYPE_PINGPONG,       // 来回播放(如阿里郎)
        CAMERA_TYPE_CYCLE,          // 循环播放
        CAMERA_TYPE_UNITY_ANIM,     // uniyt动画
        CAMERA_TYPE_UNKNOW,         // 未知类型
    }

    // 镜头触发状态
    public enum enumTriggerState
    {
        /// <summary>
        /// None is -1, so Prepare starts at 0.
        /// </summary>
        Trigger_None = -1,          // 没有触发
        Trigger_Prepare,            // 准备状态
        Trigger_BeatKey,            // 出数字状态
        /// <summary>
        /// Normal and Special both equal BeatKey (1), so Final stays 2 and End 3, and the three
        /// cannot be told apart by value.
        /// </summary>
        Trigger_Normal = Trigger_BeatKey,
        Trigger_Special = Trigger_BeatKey,
        Trigger_Final,              // 触发特写状态
        Trigger_End                 // 特写结束
    }
}
