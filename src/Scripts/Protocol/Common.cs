/*
 * Holds shared constants as static readonly fields. They cover the invalid-id marker, player and
 * broadcast colours, VIP and level ranges, chat and message limits, network and invite timing,
 * config-id starting numbers and music-game parameters. The colours are resolved during static
 * initialization, by looking up a string in ColorMap and parsing it with NGUITools.ParseColor.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor
{
    public class Common
    {

        /// <summary>
        /// Used as the default value for missing fields in message handlers, for example the item
        /// and property reads in cbPackage.
        /// </summary>
        static public readonly int INVALID_ID = -1;

        /// <summary>
        /// Parsing starts at offset 0 of the looked-up string. Because these run when the class is
        /// first initialized, ColorMap has to be able to answer at that point.
        /// </summary>
        public static readonly Color COLOR_MALE_PLAYER = NGUITools.ParseColor(ColorMap.GetColorValue("male"), 0);
        public static readonly Color COLOR_FEMALE_PLAYER = NGUITools.ParseColor(ColorMap.GetColorValue("female"), 0);
        public static readonly Color COLOR_MAIN_PLAYER = NGUITools.ParseColor(ColorMap.GetColorValue("me"), 0);
        public static readonly Color COLOR_GRAY = NGUITools.ParseColor(ColorMap.GetColorValue("grey"), 0);
        public static readonly Color COLOR_SYSTEM_BROADCAST = NGUITools.ParseColor(ColorMap.GetColorValue("broadcast_system"), 0);
        public static readonly Color COLOR_PLAYER_BROADCAST = NGUITools.ParseColor(ColorMap.GetColorValue("broadcast_player"), 0);
        

		/// <summary>
		/// Paired bounds: VIP levels run from 1 to 8 and player levels from 1 to 999.
		/// </summary>
		public static readonly int MIN_VIP_LEVEL = 1;
        public static readonly int MAX_VIP_LEVEL = 8;
        public static readonly int MIN_LEVEL_NUMBER = 1;
        public static readonly int MAX_LEVEL_NUMBER = 999;
        //最大录制聊天记录数目
        public static readonly int CHAT_SAVE_MAX_COUNT = 50;
        //最长保存聊天记录时长
        public static readonly int CHAT_SAVE_TIME_SPAN = 168;
        //聊天框最大显示条目数
        public static readonly int CHAT_CONTENT_COUNT_CACHE = 60;
        //最大录制大量留言条目（次数
        public static readonly int MESSAGE_SAVE_MAX_COUNT = 50;
        //最长保存留言记录时长
        public static readonly int MESSAGE_SAVE_TIME_SPAN = -1;
        //系统广播滚动速度
        public static readonly float SYSTEMBROAD_ROLL_SPEED = 80f;

        public static readonly int SHOPPING_CART_MAX_CAPACITY = 20;


        /// <summary>
        /// 目前通信协议版本.
        /// </summary>
        public static readonly int CURRENT_PROTOCOL_VERSION = 261;


        /// <summary>
        /// 网络消息超时时长.
        /// </summary>
        public static readonly float NET_MESSAGE_OVER_TIME = 10f;

        /// <summary>
        /// 每次游戏中，每个玩家最大发送邀请次数.
        /// </summary>
        public static readonly int MAX_SEND_INVITED_TIMES = 1;
        /// <summary>
        /// 每次游戏中，玩家最大邀请接收次数.
        /// </summary>
        public static readonly int MAX_RECV_INVITED_TIMES = 5;

        /// <summary>
        /// 重置玩家被邀中次数所需最大时间间隔.
        /// </summary>
        public static readonly float TIME_SPAN_TO_RESET_RECV_CNT = 300;

        
        /// <summary>
        /// 大喇叭最大持续时长.
        /// </summary>
        public static readonly float MAX_SPEAKER_LIFE_TIME = 3f;

        /// <summary>
        /// 聊天窗口最大频率刷新人数
        /// </summary>
        public static readonly float CHAT_REFRESH_ONLINESTATE = 30;

        /// <summary>
        /// 衣服、道具CONFIG ID各自独立的起始数.
        /// </summary>
        public static readonly int MIN_CLOTH_CONFIG_ID = 10000000;
        /// <summary>
        /// Clothing ids start at 10000000 and prop ids at 10000.
        /// </summary>
        public static readonly int MIN_PROPS_CONFIG_ID = 10000;


        /// <summary>
        /// 充值回调检查频率.
        /// </summary>
        public static readonly float FULL_DOWN_CHECK_FREQUENCY = 300;




        //Gamble 音乐游戏 音符节拍数.
        public static readonly int CLASSICAL_QUEUE_BEAT_COUNT = 8;

        public static readonly int CLASSICAL_JUDGE_BEAT_COUNT = 6;
        //开一局的最小音符个数
        public static readonly int CLASSICAL_MIN_KEY_LEVEL = 5;

        public static readonly int CLASSICAL_MAX_KEY_LEVEL = 7;

        //VIP开启用户控制音乐的无规则键（但此键不影响AI对战时，双方用同一个随机数种子生成）
        public static readonly int CLASSICAL_USER_RANDOM_KEY = 0;
    }
}
