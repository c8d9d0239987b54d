/*
 * Shared network constants: numeric ids for messages from the custom server, string keys for
 * server and feature settings, the steps of the connection and login sequence, the network mode,
 * and bit values for kinds of system information. None of these types has behavior; each member
 * carries an exact number or string. Changing a value therefore changes what any comparison
 * against it matches, while renaming a member alone does not.
 */
namespace ZaldaDor.Net
{
	/// <summary>
	/// Message ids, mostly given in hex. A member without a value takes the previous member's value
	/// plus one, so inserting or reordering members next to an explicit value shifts the ids that
	/// follow. Members are not in numeric order, and the C# compiler accepts two members with the
	/// same value, so a new id has to be checked against the whole list.
	/// </summary>
	public enum CustomServer
	{
		CustomServer_AllReady = 1,
		CustomServer_MusicSectionResult = 2,
		CustomServer_MusicEndResult = 3,
		CustomServer_CUSTOMMSG_KEY_RESULT = 4,
		CustomServer_CUSTOMMSG_RESTART_GAME = 6,
		/// <summary>
		/// 0x6A and 0x6B are 106 and 107, well below the 0x3E8 (1000) block that follows.
		/// </summary>
		CustomServer_CUSTOMMSG_BROADCAST_MSG = 0x6A,
		CustomServer_CUSTOMMSG_PLAY_RESULT = 0x6B,
		CustomServer_PUSH_ADD_FRIEND = 0x3E8,
		/// <summary>
		/// Implicit value: 0x3E8 + 1 = 0x3E9 (1001).
		/// </summary>
		CustomServer_PUSH_NEAR_PLAYERS,
		CustomServer_SHOP_PAGE_DATA_RESULT = 0x3EB,
		/// <summary>
		/// Counts on from 0x3EB: SHOP_BUY_RESULT = 0x3EC, RECHARGE_ACK = 0x3ED, GET_ITEM_NOTICE =
		/// 0x3EE; RESPONSE_CONTISHOP further down takes 0x3EF by explicit value.
		/// </summary>
		CustomServer_SHOP_BUY_RESULT,
		CustomServer_RECHARGE_ACK,
		CustomServer_GET_ITEM_NOTICE,
		CustomServer_GROUP_BUYING_DATA = 0x3F0,
		CustomServer_SPECIAL_STORE_ITEM,
		CustomServer_SEND_MAIL_RESULT = 0x3F2,
		/// <summary>
		/// MSG_HINT_HAS_NEW_MAIL through MAIL_DELETE_MAIL_RESULT run from 0x3F3 to 0x3F6.
		/// </summary>
		CustomServer_MSG_HINT_HAS_NEW_MAIL,
		CustomServer_MAIL_LIST_DATA,
		CustomServer_MAIL_INFO,
		CustomServer_MAIL_DELETE_MAIL_RESULT,
		CustomServer_FRIEND_CHANGE_STATE = 0x3FC,
		/// <summary>
		/// FRIEND_LIST through GetInvitePlayGame run from 0x3FD to 0x3FF.
		/// </summary>
		CustomServer_FRIEND_LIST,
		CustomServer_DELETE_FRIEND,
		CustomServer_GetInvitePlayGame,
		CustomServer_Card_Infomation = 0x401,
		CustomServer_Card_RoomInfo = 0x418,
		CustomServer_TOPLIST_INFORMATION = 0x49C,
		CustomServer_REQUEST_PLAYER_EQUIP_INFO = 0x403,
		CustomServer_CHAT_PRIVATE_ME = 0x406,
		CustomServer_CHAT_PRIVATE_CALL = 0x407,
		CustomServer_CHAT_SCENE = 0x408,
		CustomServer_CHAT_PUBLIC = 0x409,
		CustomServer_CHAT_PUBLIC_RESULT = 0x40D,
		CustomServer_TRUMPET_CHAT_RESULT = 0x40E,
		CustomServer_CHAT_GUILD = 0x43D,
		CustomServer_POHOT_LIST = 0x40A,
		CustomServer_TASK_LIST = 0x40B,
		CustomServer_TASK_ITEM_FRESH = 0x40C,
		CustomServer_PVE_LIST = 0x410,
		CustomServer_ITEM_EQUIP_RESULT = 0x411,
		CustomServer_ITEM_DELETE = 0x412,
		CustomServer_CUSTOMMSG_TEST_BUY_ITEM = 0x413,
		CustomServer_BEINVITED_JOININ_GUILD = 0x41A,
		CustomServer_REPONSE_GUILD_LIST = 0x41B,
		CustomServer_SELF_GUILD_BASE_INFO = 0x41C,
		CustomServer_SELF_GUILD_MEMBER_INFO = 0x41D,
		CustomServer_SELF_GUILD_NOTICE_INFO = 0x41E,
		CustomServer_SELF_GUILD_LOG_INFO = 0x41F,
		CustomServer_DISTRIBUTE_RIGHT_RESULT = 0x420,
		CustomServer_REQUEST_JOININ_RESULT = 0x421,
		CustomServer_CANCEL_JONININ_RESULT = 0x422,
		CustomServer_CREATE_GUILD_RESULT = 0x423,
		CustomServer_EXPEL_MEMBER_RESULT = 0x424,
		CustomServer_TRANSFER_MASTER_RESULT = 0x425,
		CustomServer_REQUEST_JOININ_LIST = 0x426,
		CustomServer_GUILD_LOG_LIST = 0x427,
		CustomServer_ADD_CONTRIBUTION_VALUE = 0x428,
		CustomServer_GUILD_SIGNIN_RESULT = 0x429,
		CustomServer_JOINREQUEST_PROCESS_RESULT = 0x42B,
		CustomServer_GUILD_LEVEL_UPGRADE = 0x42D,
		CustomServer_GET_VIP_GIFT_RESULT = 0x433,
		CustomServer_REQUEST_DISSOLVE_RESULT = 0x436,
		CustomServer_CANCEL_DISSOLVE_RESULT = 0x437,
		CustomServer_PRISE_PLAYER_RESULT = 0x42A,
		CustomServer_ADD_FOCUS_RESULT = 0x42C,
		CustomServer_GIVE_GIFT_RESULT = 0x434,
		CustomServer_OPEN_LOTTERY_UI = 0x5F5,
		CustomServer_Get_Cost_Config = 0x5F6,
		CustomServer_LOTTERY_RESULT = 0x5F7,
		CustomServer_LOTTERY_AWARD_GET_INFO = 0x5F8,
		CustomServer_LEVEL_UP = 0x43E,
		CustomServer_CREATE_GUILD_CONDITON = 0x44C,
		CustomServer_MSG_BOX_PRAISE = 0x451,
		CustomServer_MSG_BOX_GIVE_PRESENT = 0x452,
		CustomServer_MSG_GET_ACTIVITY_LIST_ACK = 0x460,
		CustomServer_MSG_GET_GIFT_BAG_ACK = 0x4CE,
		CustomServer_MSG_GET_ACTIVITY_DATA_ACK = 0x461,
		CustomServer_MSG_RECEIVE_ACTIVITY_AWARD_ACK = 0x462,
		CustomServer_MSG_EQUIP_ITEM_RESULT = 0x414,
		CustomServer_START_INTERACTIVE_ACTIONS = 0x47E,
		CustomServer_ACCEED_INTERACTIVE_ACTIONS = 0x47F,
		CustomServer_DO_INTERACTIVE_ACTIONS = 0x480,
		CustomServer_SWITCH_TO_DANCE_ROOM = 0x488,
		CustomServer_GET_NOTIFY_MESSAGE = 0x489,
		CustomServer_PRE_SWITCH_POS = 0x48A,
		CustomServer_TOP_LIST_HOT_MUSIC = 0x415,
		CustomServer_GET_DANCE_SCORE_LIST = 0x5DC,
		CustomServer_GET_PLAYER_MAX_SCORE = 0x5DD,
		CustomServer_GET_USERINFO_SIMPLE = 0x416,
		CustomServer_GET_INVITE_LIST = 0x417,
		CustomServer_SAVE_PVE_SCORE_RESULT = 0x40F,
		CustomServer_RESPONSE_EXCHANGE_TIMES = 0x4A6,
		CustomServer_RESPONSE_EXCHANGE_RESULT = 0x4A7,
		SERVER_CUSTOMMSG_RENEW_ITEM = 0x492,
		/// <summary>
		/// Takes 0x493 from the member above.
		/// </summary>
		SERVER_CUSTOMMSG_RENEW_ITEM_PRICE,
		CustomServer_GET_TREVI_DATA_ACK = 0x4B0,
		CustomServer_TREVI_LOTTERY_AWARD_ACK,
		CustomServer_GET_TREVI_LEGEND_AWARD_ACK,
		CustomServer_GET_ACHIEVEMENT_ACK = 0x4C4,
		CustomServer_UPDATE_COND_ACK,
		CustomServer_GET_ACHIEVEMENT_DATA_ACK,
		CustomServer_Get_Reward_List = 0x4D3,
		CustomServer_REQUEST_ENERGY_CONFIG_ACK = 0x5DE,
		/// <summary>
		/// Follows 0x5DE, so it is 0x5DF, directly below RESPONSE_PROFESS at 0x5E0.
		/// </summary>
		CustomServer_BEGIN_PVE_GAME,
		CustomServer_RESPONSE_COMPOSE_FORMULA = 0x4D8,
		/// <summary>
		/// The compose and decompose group runs from 0x4D8 to 0x4DB.
		/// </summary>
		CustomServer_RESPONSE_DECOMPOSE_FORMULA,
		CustomServer_RESPONSE_COMPOSE,
		CustomServer_RESPONSE_DECOMPOSE,
		CustomServer_GET_PVE_CONFIG = 0x4D4,
		CustomServer_RESPONSE_PROFESS = 0x5E0,
		CustomServer_RESPONSE_LOVERS_DATA = 0x5E4,
		CustomServer_RESPONSE_IS_LOVERS = 0x5F3,
		CustomServer_LOVERS_DECLARATION_ACK = 0x5E1,
		CustomServer_RESPONSE_WATER_LOVE_TREE = 0x5E3,
		CustomServer_RESPONSE_COUPLE_GIFT = 0x5E5,
		CustomServer_RESPONSE_RELIVE_LOVERS = 0x5E7,
		CustomServer_RESPONSE_LOVE_LOG = 0x5E8,
		CustomServer_RESPONSE_APPLY_MARRY = 0x5E9,
		CustomServer_RESPONSE_GIVE_CANDIES = 0x5EA,
		CustomServer_RESPONSE_REFRESH_CANDIES = 0x5EB,
		CustomServer_RESPONSE_GET_CANDIES = 0x5EC,
		CustomServer_RESPONSE_BEGIN_MARRAY = 0x5EE,
		CustomServer_RESPONSE_REFRESH_MARRAY_TAG = 0x5EF,
		CustomServer_RESPONSE_MARRAY_BLESS = 0x5F1,
		CustomServer_RESPONSE_MARRAY_BLESSLIST = 0x5F2,
		CustomServer_RESPONSE_SWEEP = 0x5F4,
		CustomServer_RESPONSE_CONTISHOP = 0x3EF,
		CustomServer_RESPONSE_MEMBER = 0x5FF,
		CustomServer_BUSY_STATEINFO = 0x5E6,
		CutomServer_ChangeName_Result = 0x4E2,
		CutomServer_GET_VITALITY_DATA_ACK = 0x4E7,
		/// <summary>
		/// Takes 0x4E8, one below PUMSGCHNL at 0x4E9.
		/// </summary>
		CutomServer_GET_VITALITY_AWARD_ACK,
		CustomServer_ENTRY_CHAT_CHNL = 0x442,
		CustomServer_Check_Name_result = 0x4E3,
		CustomServer_PUMSGCHNL = 0x4E9,
		CustomServer_GIVE_ITEM_GLAMOUR = 0x5F9,
		CustomServer_Response_Customization_Data = 0x3F8,
		CustomServer_Response_Customization_Buy = 0x46A,
		/// <summary>
		/// Takes 0x46B, one above Customization_Buy.
		/// </summary>
		CustomServer_Response_Customization_Equip
	}
	/// <summary>
	/// Setting names held as string constants. A lookup sees the string value, not the constant
	/// name, and several values differ from their names (RES_SERVER_CURL_IOS is "resServerIOS").
	/// Because they are const, the values are copied into each compiled assembly that uses them, so
	/// changing one requires rebuilding those assemblies.
	/// </summary>
	public static class NetServerKey
	{
		public const string LOGIC_SERVER_IP = "logicServerIP";
		public const string LOGIC_SERVER_PORT = "logicServerPort";
		public const string LOGIC_SERVER_DNS = "logicServerDNS";
		public const string LOGIC_SERVER_SDK = "logicServerSDK";
		public const string LOGIC_SERVER_ID = "logicServerID";
		public const string APP_VERSION_REQUEST = "appVersionRequest";
		public const string APP_VERSION_UPDATE = "appVersionUpdate";
		public const string WEB_SERVER_POST = "webServerPost";
		public const string WEB_SERVER_GET = "webServerGet";
		public const string WEB_LOGIN_BROADCAST = "webLoginBroadCast";
		public const string WEB_LOGIN_BROADCAST_REAL_URL = "webLoginBroadCastRealUrl";
		public const string RES_SERVER_CURL_IOS = "resServerIOS";
		public const string RES_SERVER_CURL_ANDROID = "resServerAndroid";
		public const string DIS_ENABLE_LOGIN_MANAGER = "disEnableLoginManager";
		public const string DIS_ENABLE_DIRECT_LINK = "disEnableDirectLink";
		public const string ENABLE_RECHARGE = "enableRecharge";
		public const string ENABLE_WORLD_CHAT = "enableWorldChat";
		public const string ENABLE_VOICE_CHAT_MSG = "enableVoiceChatMsg";
		public const string ENABLE_IMAGE_CHAT_MSG = "enableImageChatMsg";
		public const string SERVER_ENVIRONMENT = "serverEnviroment";
		public const string ENABLE_PLATFORM_MANAGER = "enablePlatformManager";
		public const string ENABLE_CHANGE_ACCOUT = "enableChangeAccoutInGame";
		public const string SHOW_EXIT_BOX = "isShowExitBox";
		public const string URL_PROXY = "urlProxy";
		public const string SERVER_LIST_URL = "serverListURL";
		public const string SERVER_STATE_URL = "serverStateURL";
		public const string ContactCoustomer_Add = "QuestionAdd";
		public const string ContactCoustomer_Reply = "QuestionReply";
		public const string ContactCoustomer_Delete = "QuestionDelete";
		public const string ContactCoustomer_DetailList = "QuestionDetailList";
		public const string ContactCoustomer_List = "QuestionList";
	}
	/// <summary>
	/// Connection and login states, counted up from Invalid at -1: WaittingLink is 0 and Linked is
	/// 1.
	/// </summary>
	public enum enumNetState
	{
		enumNetStateInvalid = -1,
		enumNetStateWaittingLink,
		enumNetStateLinked,
		/// <summary>
		/// Alias of Linked with the same value 1, so Enum.ToString on 1 may return either name. The
		/// next member counts on from this alias, so WaittingRegisterAcc is 2 and InGame ends at
		/// 14.
		/// </summary>
		enumNetStateLink = enumNetStateLinked,
		enumNetStateWaittingRegisterAcc,
		enumNetStateRegisterAccSuccess,
		enumNetStateWaittingAcc,
		enumNetStateAccSuccess,
		enumNetStateWaittingLoginServer,
		enumNetStateLogonServer,
		enumNetStateWaittingLoginLobby,
		enumNetStateFirstLogin,
		enumNetStateWaittingCreateRole,
		enumNetStateCreateRoleSuccess,
		enumNetStateLogonLobby,
		enumNetStateWaittingToPlayGame,
		enumNetStateInGame
	}
	/// <summary>
	/// None, Wifi and Other take 0, 1 and 2.
	/// </summary>
	public enum enumNetWorkMode
	{
		enumNetWork_None,
		enumNetWork_Wifi,
		enumNetWork_Other
	}
	public enum enumSystemInfoType
	{
		/// <summary>
		/// Each member except Count is a single bit, starting at bit 1 (value 2). Kinds can be
		/// combined and tested with bitwise operators: SystemInfo | RollInfo = 2 | 8 = 10, and (10
		/// &amp; 8) != 0 tests for RollInfo.
		/// </summary>
		enumSystemInfoType_SystemInfo = 1 << 1,
		enumSystemInfoType_SystemNo = 1 << 2,
		enumSystemInfoType_RollInfo = 1 << 3,
		enumSystemInfoType_MessageBox = 1 << 4,
		enumSystemInfoType_DebugInfo = 1 << 5,
		enumSystemInfoType_SysBoard = 1 << 6,
		enumSystemInfoType_Animation = 1 << 7,
		/// <summary>
		/// 129 is the top flag 128 plus one. It is not a single bit and does not equal the union of
		/// all flags, which is 254, so masking with it tests only bit 0 and Animation.
		/// </summary>
		enumSystemInfoType_Count = 129
	}
}
