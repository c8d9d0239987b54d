namespace ZaldaDor.Net
{
    /// <summary>
    /// The underlying type is int, so casting a member to int yields its code, and casting an int
    /// back yields a member only when that number is listed here. Other numbers still cast but have
    /// no name. Before adding a member, check the whole list for a free number; for example, 1003
    /// and 1010 have no member.
    /// </summary>
    public enum CustomClient
    {
        /// <summary>
        /// The 100 to 107 block is the only range below 900. The first three names use the
        /// CustomClient_ prefix and the next five use CLIENT_CUSTOMMSG_, but they share one
        /// numbering.
        /// </summary>
        CustomClient_ReturnLobby = 100,
        CustomClient_RestartGame = 101,
        CustomClient_MusicSectionResult = 102,
        CLIENT_CUSTOMMSG_LOAD_COMPLETE = 103,
        CLIENT_CUSTOMMSG_KEY_RESULT = 104,
        CLIENT_CUSTOMMSG_READY = 105,
        CLIENT_CUSTOMMSG_BROADCAST_MSG = 106,
        CLIENT_CUSTOMMSG_PLAY_RESULT = 107,
        /// <summary>
        /// From here to 923, the values run without a gap, one per member in source order.
        /// </summary>
        CustomClient_Request_Create_Guild = 900,
        CustomClient_Request_Guild_List_Data = 901,
        CustomClient_Invite_JoinIn_Guild = 902,
        CustomClient_Ack_Invite_JoinIn_Guild = 903,
        CustomClient_Request_JoinIn_Guild = 904,
        CustomClient_Distribute_Guild_Right = 905,
        CustomClient_Expel_Guild_Member = 906,
        CustomClient_Transfer_Guild_Owner = 907,
        CustomClient_Dissolve_Self_Guild = 908,
        CustomClient_Quit_Self_Guild = 909,
        CustomClient_Guild_Notice_Manage = 910,
        CustomClient_Search_Target_Guild = 911,
        CustomClient_Request_Guild_Base_Info = 912,
        CustomClient_Request_Guild_Member_Info = 913,
        CustomClient_Request_Guild_Notice_Info = 914,
        CustomClient_Request_Guild_Log_Info = 915,
        CustomClient_Cancel_JoinIn_Guild = 916,
        CustomClient_Guild_Signature_Manage = 917,
        CustomClient_Cancel_Dissolve_Self_Guild = 918,
        CustomClient_Open_Requst_JoninIn_List = 919,
        CustomClient_Process_JoinIn_Request = 920,
        CustomClient_Guild_Member_SignIn = 921,
        //发送公会消息
        CustomClient_CHAT_GUILD = 922,

        /// <summary>
        /// 923 closes the unbroken 900 to 923 run. 924 to 929 are declared much further down.
        /// </summary>
        CustomClient_Get_Create_Guild_Condition = 923,

        /// <summary>
        /// 930 and 931 come straight after 923 in the source, while 924 to 929 and 932 to 937 are
        /// scattered below. Numbers in this region are spread across the enum.
        /// </summary>
        CustomClient_CUSTOMMSG_USE_ITEM = 930,
        CustomClient_CUSTOMMSG_Equip_ITEM = 931,

        /// <summary>
        /// 938 has no member at 939 after it. The next codes in this region are 940 and 942, with
        /// 941 declared much later.
        /// </summary>
        CustomClient_REQUEST_NOTIFY_MESSAGE = 938,

        /// <summary>
        /// 940 sits between 938 above and 942 below; the missing 941 is declared further down.
        /// </summary>
        CustomClient_DELETE_NOTIFY_MESSAGE = 940,

        /// <summary>
        /// 942 ends this cluster of 900s codes before the list jumps to 1000.
        /// </summary>
        CustomClient_SET_PLAYER_PROPERTY = 942,

        //增加每日一皇的赞赏值
        CustomClient_Add_Player_Focus = 1000,
        //发送附近的人的请求
        CustomClient_Search_Near_Roles = 1001,

        //删除好友
        CustomClient_Delete_Friend = 1002,

        //请求好友列表
        CustomClient_Request_Friends_List = 929,

        //搜索目标
        CustomClient_Search_Target_Friend = 1004,

        //邀请玩游戏
        CustomClient_InviteRolePlayGame = 1005,
        /// <summary>
        /// 1006 directly follows the invite code 1005 and shares its comment.
        /// </summary>
        CustomClient_SetInvitePlayGameResult = 1006,

        //个人赞赏
        CustomClient_Prise_Player = 1007,

        //赠送礼物
        CustomClient_Give_Gift = 1008,

        //上传我的经纬度
        CustomClient_Submit_My_Global_Position = 1009,

        //请求用户名片
        CustomClient_Request_User_Card = 1011,
        /// <summary>
        /// 957 is declared among the 1000s codes but belongs numerically beside 955 and 956 further
        /// down. Lookup is by value, so placement does not matter.
        /// </summary>
        CustomClient_Request_User_Card_RoomInfo = 957,//同房间用户的名片

        //推荐我的名片
        CustomClient_Remend_My_Card = 1012,

        //请求排行列表
        CustomClient_REQUEST_TOPLIST_INFO = 1120,

        //请求用户简单信息
        CustomClient_GET_USERINFO_SIMPLE = 1017,
        //请求回赠好友列表
        CustomClient_REQUEST_INVITE_LIST = 1018,

        // 小喇叭聊天
        CustomClient_TRUMPET_CHAT = 1021,

        // 告诉服务器，客户端处于忙碌状态
        CustomClient_CUSTOMMSG_BUSY_CTRL = 932,

        // 请求道具配置表
        CustomClient_REQUEST_ITEM_EQUIP_DATA = 924,

        // 穿脱衣服
        CustomClient_WARE_ITEM_EQUIP = 925,

        // 请求用户的购物日志（请求购物商城数据）
        CustomClient_REQUEST_SHOP_DATA = 926,

        // 请求购买
        CustomClient_BUY_SHOP_ITEM = 927,

        // 限时抢购
        CustomClient_SPECIAL_STORE_ITEM = 933,

        // 组合商品
        CustomClient_GROUP_BUYING_DATA = 934,

        // 赠送道具
        CustomClient_GIVE_ITEM = 1023,

        // 发送邮件
        CustomClient_SEND_MAIL = 1029,

        // 请求邮件列表
        CustomClient_QUEST_MAIL_LIST = 1030,

        // 请求打开邮件
        CustomClient_OPEN_MAIL = 1031,

        // 请求删除邮件
        CustomClient_DELETE_MAIL = 1032,

        //请求领取邮件附件
        CustomClient_GET_MAIL_ATTACHMENT = 1033,

        //充值
        CustomClient_RECHARGE = 1035,

        //测试指令
        CustomClient_CUSTOMMSG_TEST_BUY_ITEM = 928,

        //汇报客户端输入信息
        CustomClient_REPORT_USER_INPUT_DATA = 1037,

        //一键已阅读
        CustomClient_CLEAR_ALL_READ_SIGNS = 1039,

        //发送私聊信息
        CustomClient_CHAT_PRIVATE = 1022,

        //发送场景聊天信息
        CustomClient_CHAT_SCENE = 1041,

        //发送公共频道聊天信息
        CustomClient_CHAT_PUBLIC = 1016,

        //请求每日任务奖励
        CustomClient_QUERY_TASK_AWARD = 1020,

        //请求vip礼包
        CustomClient_REQUEST_GET_VIP_GIFT = 1046,

        // 保存照片
        CustomClient_SAVE_PHOTO = 1050,

        // 删除照片
        CustomClient_DELETE_PHOTO = 1051,

        //PVE闯关模式
        CustomClient_PVE_SET_RESULT = 1052,

        //PVE获取规则列表
        CustomClient_PVE_GET_LIST = 1053,

        //排行榜使用名片
        CustomClient_Use_Top_Card = 1125,

        //打开抽奖界面
        CustomClient_OPEN_LOTTERY_UI = 1525,
        //开始抽奖-
        CustomClient_BEGEN_LOTTERY = 1526,
        //总共4分，重置次分数
        CustomClient_RESET_AWARD_LIST = 1527,
        //请求抽奖4分奖励
        CustomClient_REQUSET_LOTTERY_AWARD_GET_INFO = 1528,
        //领取抽奖4分奖励 
        CustomClient_GET_LOTTERY_PRIZE = 1529,

        //获取签到信息
        CustomClient_GET_SIGNIN_INFO = 1060,

        //进行签到
        CustomClient_SIGNIN = 1061,

        // 取得活动列表
        CLIENT_CUSTOMMSG_GET_ACTIVITY_LIST = 935,
        // 请求活动数据
        CLIENT_CUSTOMMSG_GET_ACTIVITY_DATA = 936,
        // 领取活动奖励
        CLIENT_CUSTOMMSG_RECEIVE_ACTIVITY_AWARD = 937,

        //保存新手引导的进度
        CustomClient_SAVE_GUIDE_STEP = 1071,

        //完成全部新手引导
        CustomClient_COMPLETE_ALL_GUIDE = 1073,
        /// <summary>
        /// 941 is declared between 1073 and 1074 but fills the gap between 940 and 942 above.
        /// </summary>
        CustomClient_REPORT_PVE_STATE = 941,	    //上报PVE状态

        //告诉服务器：前端的关键的教程结束..
        CustomClient_FullDown_Version = 1074, //通知服务器，包下载提示

        //主动发起互动..
        CustomClient_START_INTERACTIVE_ACTIONS = 1080, //互动请求
        //接受互动
        CustomClient_ACCEED_INTERACTIVE_ACTIONS = 1081,  //互动接受
        //结束互动..
        CustomClient_END_INTERACTIVE_ACTIONS = 1082,     //互动结束....

        /// <summary>
        /// 1072 is declared after 1082, yet numerically it falls between 1071 and 1073 above.
        /// </summary>
        CustomClient_COMPLETE_KEY_GUIDE = 1072, //'关键'教程结束

        //改变房间信息..
        CustomClient_CHANGE_ROOM_INFO = 1090, //改变房间信息...
        //踢出指定位置的玩家
        CustomClient_KICKOUT_PLAYER = 1091,
        //告诉房主，我加载进度
        CustomClient_PROGRESS_OF_LOADING = 1092,
        /// <summary>
        /// 1093 lies inside the 1090 to 1094 run and has no comment of its own.
        /// </summary>
        CustomClient_START_DANCE_MANUAL = 1093,
        //玩家选队伍..
        CustomClient_SELECT_TEAM = 1094,
        //取得源音乐5强玩家..
        CustomClient_GET_HOT_MUSIC_TOP_LIST = 1015,//获得音乐热度前5的玩家	
        //取得舞曲积分榜
        CustomClient_GET_DANCE_SCORE_LIST = 1500, //请求排行榜数据
        //取得玩家分数信息..
        CustomClient_GET_PLAYER_DANCE_MAX_SCORE = 1501, //请求个人最高纪录

        //领取新手礼包
        CustomClient_RECEIVE_NOVICEPACKAGE = 1068, //形象引导中收取新手礼包
        /// <summary>
        /// The name has a double underscore after CustomClient, so a search for the
        /// single-underscore form will miss it.
        /// </summary>
        CustomClient__RESPONSE_PLAYER_EQUIP_INFO = 1043, //响应查询其他玩家装备数据

        //延期物品
        CustomClient_RENEW_ITEM = 950,
        /// <summary>
        /// 951 follows the renew code 950 and shares its comment.
        /// </summary>
        CustomClient_GET_RENEW_ITEM_PRICE = 951,

        //PVE故事模式
        CustomClient_SET_PVE_STORY_INDEX = 1110,

        //请求兑换次数
        CustomClient_REQUEST_EXCHANGE_TIMES = 959,
        /// <summary>
        /// 960 follows 959 and shares its comment.
        /// </summary>
        CustomClient_SEND_EXCHANGE_REQUEST = 960,

        //TREVI
        CustomClient_SELECT_TITLE = 1150,

        //TREVI获取相关服务器数据
        CustomClient_GET_TREVI_DATA = 1140,

        //领取TREVI抽奖CASH奖励
        CustomClient_GET_TREVI_LOTTERY_AWARD = 1141,

        //领取TREVI幸运大奖
        CustomClient_GET_TREVI_LEGEND_AWARD = 1142,

        /////////////////////成就系统////////////////////////////
        CustomClient_GET_ACHIEVEMENT = 945,

        //领取成就奖励
        CustomClient_RECV_ACHIEVEMENT_AWARD = 946,

        // 获取成就数据
        CustomClient_GET_ACHIEVEMENT_DATA = 947,

        // 获取礼物数据
        CustomClient_GET_GIFT_BAG_INFO = 1200,

        //首充特惠 --从服务器领取奖励列表
        CustomClient_Get_Reward_List_From_Server = 1210,

        // 活力值
        CustomClient_REQUEST_BUY_ENERGY = 1502,
        /// <summary>
        /// 1503 sits in the 1502 to 1506 run that starts with the code above.
        /// </summary>
        CustomClient_REQUEST_ENERGY_CONFIG = 1503,

        //体力值
        CustomClient_GET_ENERGY_AWARD = 1504,	//领取活力值的宝箱

        //光波游戏
        CustomClient_BEGIN_PVE_GAME = 1505,

        //职业培训
        CustomClient_REQUEST_PROFESS = 1506,	//请求职业培训实时数据
        /// <summary>
        /// 1523 is declared before 1508 and 1507, so source order and numeric order differ
        /// throughout this group.
        /// </summary>
        CustomClient_REQUEST_IS_LOVERS = 1523,
        CustomClient_REQUEST_LOVERS_DATA = 1508,	//请求情侣详细数据
        CustomClient_REQUEST_WATER_LOVE_TREE = 1507,	//摇爱心宝箱
        CustomClient_REQUEST_COUPLE_GIFT = 1509,	//情侣赠送礼物
        CustomClient_REQUEST_RELIVE_LOVERS = 1511,	//申请恢复情侣
        CustomClient_REQUEST_LOVE_LOG = 1512,	//情侣记录
        CustomClient_REQUEST_APPLY_MARRY = 1513,	//情侣申请情侣
        CustomClient_REQUEST_ANSWER_MARRY = 1514,	//情侣回复结婚
        CustomClient_REQUEST_GIVE_CANDIES = 958,	//情侣赠送糖果
        CustomClient_REQUEST_GET_CANDIES = 1515,	//请求领取糖果
        CustomClient_REQUEST_BEGIN_MARRAY = 1517,	//举办婚礼
        CustomClient_REQUEST_BREAK_MARRAY = 1518,	//离婚
        CustomClient_REQUEST_MARRAY_BLESS = 961,	//对发起婚礼的祝福
        CustomClient_REQUEST_MARRAY_BLESSLIST = 1522,	//祝福列表

        /// <summary>
        /// 1524 fills the gap between 1523 above and the 1525 to 1529 lottery block.
        /// </summary>
        CustomClient_REQUEST_SWEEP = 1524,

        //请求公会商店信息
        CustomClient_REQUEST_CONTISHOP = 1155,
        //请求公会成员的信息
        CustomClient_REQUEST_MEMBER = 970,
        //请求赠送公会礼物
        CustomClient_REQUEST_MEMBER_GIFT = 971,
        //请求赠送公会成员钻石
        CustomClient_REQUEST_MEMBER_DAIMOND = 972,
        //请求公会商店的贡献信息
        CustomClient_REQUEST_CONTRIBUY = 1156,
        //请求情侣爱情宣言
        CustomClient_REQUEST_LOVERS_DECLARATION = 943,

        //请求PVE关卡奖励
        CustomClient_GET_PVE_AWARD = 1058,
        //获取PVE配置
        CustomClient_GET_PVE_CONFIG = 1059,

        // 合成界面请求合成公式
        CustomClient_REQUEST_COMPOSE_FORMULA = 1201,

        // 分解界面请求分解公式
        CustomClient_REQUEST_DECOMPOSE_FORMULA = 1202,

        // 请求合成
        CustomClient_REQUEST_COMPOSE = 1203,

        // 请求分解
        CustomClient_REQUEST_DECOMPOSE = 1204,
        //改名
        CustomClient_Change_Name = 944,

        //请求体力值活动数据
        CustomClient_GET_VITALITY_DATA = 955,
        //领取体力值活动奖励
        CustomClient_GET_VITALITY_AWARD = 956,

        /// <summary>
        /// 949 has no member at 948 before it; the nearest codes are 947 and 950.
        /// </summary>
        CustomClient_ENTRY_CHNL = 949,//发送加入频道

        //改名检测新名字
        CustomClient_Check_New_Name = 1520,

        //请求服装背包购买（定制）情况信息
        CustomClient_Request_Customization_Data = 965,
        //购买道具
        CustomClient_Request_Customization_Buy = 1220,
        //装备/卸载道具
        CustomClient_Request_Customization_Equip = 1221,
    }
}
