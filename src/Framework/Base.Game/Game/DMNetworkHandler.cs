/*
 * Defines the names and values that scene and network code shares: server object type codes,
 * string keys for room, interface and role properties, client user state keys, model part
 * categories, morph play modes and scene object kinds. Nothing here runs; a value means only what
 * the code comparing against it makes of it. Two enums give server object types the same numbers
 * 1, 2, 4 and 8, and enumModelCategory carries many aliases that share numbers with its primary
 * members. The keys in NetPropKey and UserPropKey are const strings, which C# copies into each
 * calling assembly at compile time.
 */
using UnityEngine;
namespace ZaldaDor.Framework.Scene
{
    /// <summary>
    /// Stored as a 16-bit short; each member takes one bit, 1, 2, 4 and 8, though the enum has no
    /// Flags attribute.
    /// </summary>
    public enum enumServerObjType : short
    {
        TYPE_SCENE = 1,          // 场景
        TYPE_PLAYER = 2,         // 角色
        /// <summary>
        /// 2 &lt;&lt; 1 shifts binary 10 left once to 100, which is 4, the bit above TYPE_PLAYER.
        /// </summary>
        TYPE_NPC = 2 << 1,             // NPC
        /// <summary>
        /// 2 &lt;&lt; 2 gives 8; ServerSceneObjType uses the same numbers but is a separate type,
        /// so comparing the two needs a cast.
        /// </summary>
        TYPE_ITEM = 2 << 2,            // 物品
    };

    /// <summary>
    /// Code comparing keys sees only the string text, and that text can differ from the member
    /// name: DANCE_ROOM_TYPE holds "RoomLvType" and MODEL_ID holds "Model".
    /// </summary>
    public static class NetPropKey
    {
        // 房间相关属性值
        #region ROOM_PROPERTY_VAL
        public const string MUSIC_ID = "MusicId";                   // 音乐ID
        public const string MUSIC_LEVEL = "MusicLevel";             // 音乐等级
        public const string KEY_MODE = "KeyMode";                   // 按键模式
        public const string PLAY_MODE = "PlayMode";                 // 游戏模式

        public const string WAITING_ROOM_HOST_USER_ID = "RoomHost"; // 等待房间房主玩家ID
        public const string WAITING_ROOM_MUSIC_ID = "BGMusicId";    // 等待房间背景音乐ID
        public const string WAITING_ROOM_STAGE_MODEL = "StageModel";// 等待房间外景选择

        public const string DANCE_ROOM_NAME = "RoomName";           // 房间名称
        public const string DANCE_ROOM_PASSWORD = "RoomPwd";        // 房间密码
        public const string DANCE_ROOM_TOP_CARD = "TopCardTime";    // 置顶状态

        public const string RANDOM_MUSIC_ID = "RandomMusicId";      // 随机音乐ID
        public const string RANDOM_STAGE_MODEL = "RandomStageModel";// 随机外景

        /// <summary>
        /// The two sides of the proposal room share one key text ending in 1 or 2, and the name and
        /// sex keys below repeat that pattern.
        /// </summary>
        public const string MARRY_ROOM_HOSTID1 = "RoomHostId1";     // 求婚房间方1
        public const string MARRY_ROOM_HOSTID2 = "RoomHostId2";     // 求婚房间方2

        public const string MARRY_ROOM_NAME1 = "RoomHostName1";     // 求婚房间方1名字
        public const string MARRY_ROOM_NAME2 = "RoomHostName2";     // 求婚房间方2名字

        public const string MARRY_ROOM_SEX1 = "RoomHostSex1";       // 求婚房间方1sex
        public const string MARRY_ROOM_SEX2 = "RoomHostSex2";       // 求婚房间方2sex

        public const string MARRY_ROOM_WATCHNUM = "WatchNum";	    // 求婚观众数量
        public const string MARRY_ROOM_WATCHNUM_MAX = "WatchNumMax";// 求婚观众数量观众上限

        public const string DANCE_ROOM_TYPE = "RoomLvType";		    // 房间模式

        #endregion

        // ui 相关的
        #region 相关ui改变属性值
        public const string GOLD_CACHE_STRING = "GCash";        // 金币改变
        /// <summary>
        /// "DCash" is also the start of TimesToFameItem's "DCashTreviCurIndex", so a prefix match,
        /// unlike equality, would catch both.
        /// </summary>
        public const string DIAMOND_CACHE_STRING = "DCash";     // 钻石改变
        public const string ENERGY_CACHE_STRING = "Tili";       // 种子改变
        /// <summary>
        /// The energy limit has its own key, separate from ENERGY_CACHE_STRING, so the current
        /// value and the maximum can change separately.
        /// </summary>
        public const string MAX_ENERGY_VALUE = "MaxTili";       // 种子上限发生改变
        public const string LOVE_STATE = "LoveState";           // 恋爱状态改变
        public const string ELAPSED_TIMES_BUY_ENERGY = "BuyTiliCount";// 今天种子购买次数改变
        public const string GET_ENERGY_TIME_SPAN = "TiliActSDTime";     // 离下次得到种子的剩余时间改变
        #endregion

        // 角色属性相关
        //{Begin
        public const string POS_POINT = "PosPoint";             // 位置has modified.
        public const string MODEL_ID = "Model";                 // 模型ID
        public const string SEX = "Sex";                        // 性别
        public const string ROLE_NAME = "Name";                 // 角色名
        public const string IS_CLK_READY = "ReadyState";        // 是否已准备
        public const string FASHION = "Fashion";                // 穿着
        /// <summary>
        /// Player level, VIP level and membership level use three separate keys: "Level", "Vip" and
        /// "mbship_lv".
        /// </summary>
        public const string ROLE_LEVEL = "Level";               // 玩家等级
        /// <summary>
        /// Guide state spans this key plus GUIDE_MODULE and GUIDE_STEP below; all three texts start
        /// with "NewbieGuide" but differ after it.
        /// </summary>
        public const string ROLE_GUIDE = "NewbieGuideFlag";     // 引导状态

        public const string ROSE_COUNT = "RoseCount";           // 玫瑰数量
        public const string LILY_COUNT = "LilyCount";           // 百合数量
        public const string PERFUME_COUNT = "PerfumeCount";     // 香水数量
        public const string CRYSTAL_COUNT = "CrystalCount";     // 水晶数量
        public const string USER_CONTRI = "GuildContribute";    // 公会贡献

        //}end

        public const string HEAD_PHOTO = "HeadPhoto";           // 是否有头像
        public const string DANCE_ROOM_ID = "RoomId";           // 跳舞房间ID
        public const string TEAM_ID = "TeamId";                 // 队伍ID
        public const string IS_ROOM_HOST = "IsRoomHost";        // 是否为房主

        public const string ROOM_LOAD_STEP = "LoadState";       // 房间准备过程步骤

        public const string VIP_LEVEL = "Vip";                  // vip等级
        public const string VIP_RECHARGED = "GrowValue";        // vip成长值

        public const string VIP_GIFT_STATE = "VipGiftFlag";     // vip礼包领取标识

		public const string GUILD_ID = "GuildId";				// guild

        /// <summary>
        /// These four members are named exactly as their text, unlike most of the upper-case
        /// members above.
        /// </summary>
        public const string LotteryMultiple = "LotteryMultiple";// 得到的倍数
        public const string RemainHitCount = "RemainHitCount";  // 剩余命中随机
        public const string RemainPerfCount = "RemainPerfCount";// 剩余完美随机
        public const string RemainExpCount = "RemainExpCount";  // 剩余经验随机

        public const string InteractiveState = "ActionState";   // 互动状态

        public const string GUIDE_MODULE = "NewbieGuideType";   // 引导模块状态
        public const string GUIDE_STEP = "NewbieGuideStep";     // 引导状态
        public const string Silence = "Silence";                // 禁言
        public const string SilenceChannel = "SilenceChannel";  // 禁言时间
        public const string DownloadAward = "DownloadAward";    // 是否领取下载物品
        public const string PVEStoryIndex = "PVEStoryIndex";    // PVE模式玩到了第几关
        public const string MonthlyCard = "MonthlyCard";        // 月卡(为true则可领取30钻石)
        public const string TitleID = "Title";                  // 称号ID
        public const string SuitID = "SuitId";                  // 套装ID

        public const string FirstRechargeAddAward = "DoubleRecharge";   // 是否有首次充值加成
        public const string IsRecharge = "IsRecharge";                  // 在线宝箱--是否充值
        public const string TimesToFameItem = "DCashTreviCurIndex";     // 次排行道具和钻石兑换数值
        public const string NoResponseFlag = "NoResponseFlag";          // 免打扰设置
        public const string BusyState = "BusyState";                    // 忙碌状态设置
        public const string HideModel = "Hide";                         // 隐身设置
		public const string CustomAction_DanceShow = "DanceShowAction";  // 展示动作设置
		public const string GuestFlag = "GuestFlag";  // 游客设置

        /// <summary>
        /// C# string equality is case-sensitive by default, and only this text is lower case with
        /// an underscore, so it must be matched as "mbship_lv" exactly.
        /// </summary>
        public const string MBShip = "mbship_lv";                      // 会员等级
    }

    /// <summary>
    /// None of these texts appears in NetPropKey; CUR_POS holds "CurPosPoint", while
    /// NetPropKey.POS_POINT holds "PosPoint".
    /// </summary>
    public static class UserPropKey
    {
        // 相关用户状态属性
        #region USER_PROPERTY_VAL
        // 房间相关属性值
        public const string CUR_POS = "CurPosPoint";            // 玩家当前位置
        public const string OLD_POS = "OldPosPoint";            // 玩家上固定点的位置
        public const string ORG_POS = "OrgPosPoint";            // 玩家初始位置

        public const string IS_DANCING = "IsDancing";           // 是否在跳舞
        /// <summary>
        /// The two sides of a challenge box are marked by two separate flags, IS_MASTER and
        /// IS_CHALLENGER.
        /// </summary>
        public const string IS_MASTER = "IsMaster";             // 是否挑战框方
        public const string IS_CHALLENGER = "IsChallenger";     // 是否挑战框被挑战方
        public const string SEND_READY = "SendReady";           // 已发送准备
        #endregion

        public const string WEAR_SOCKS = "WearSocks";           // 是否穿袜子
        public const string IS_GUILD_EDIT = "IsGuildEdit";      // 是否公会管理

        public const string IS_IN_MUTUAL_ANIM = "IsPlayMutualAnim"; // 是否正在播放互动背影

        public const string IS_FOCUSED = "IsFocused";           // 是否在通信房间状态


        public const string REFUSE_INVITE_TIMES = "RefuseInviteTimes";	// 拒绝互动次数

        public const string SCENE_ID = "SceneID";               // 场景ID
        public const string IS_SIMULATOR_ROLE = "IsSimulatorRole";      // 是否是模拟角色

        /// <summary>
        /// This text, "WaittingRoomModel" with a doubled t, is a different key from
        /// NetPropKey.WAITING_ROOM_STAGE_MODEL, which holds "StageModel".
        /// </summary>
        public const string WAITTING_ROOM_MODEL = "WaittingRoomModel";  // 等待房间模式
    }
}

namespace ZaldaDor.Framework.Scene
{
    /// <summary>
    /// Single parts run 1 to 20 without gaps, suits sit at 80 and 81, and Category_Max is 99. Every
    /// member after Category_Max is an alias that reuses one of those numbers.
    /// </summary>
    public enum enumModelCategory
    {
        /// <summary>
        /// 0 is the value of an unset enumModelCategory, and enumMC_LightIndex and enumMC_MoonIndex
        /// share it.
        /// </summary>
        CategoryUnknow = 0,
        CategoryHeadwear = 1,
        CategoryHair = 2,
        CategoryEyes = 3,
        CategoryMouse = 4,
        CategoryFace = 5,
        CategoryGlasses = 6,
        CategoryCoat = 7,
        CategoryHands = 8,
        CategoryBag = 9,
        CategoryHandGrasp = 10,
        CategoryWrist = 11,
        CategoryBack = 12,
        CategoryUnderwear = 13,
        CategorySocks = 14,
        CategoryShoes = 15,
        CategoryEars = 16,
        CategoryRings = 17,
        CategoryTail = 18,
        CategoryShoulder = 19,
        CategoryLegs = 20,
        /// <summary>
        /// The suit values 80 and 81 lie outside any range bounded by Category_Max2, which stops at
        /// 21.
        /// </summary>
        CategorySuitDefault = 80,
        CategorySuitDress = 81,
        Category_Max = 99,
        // names of other versions (item ids 102.., 107.., 113.., 115.. give the CATEGORY_* ones)
        CATEGORY_FACE = CategoryHair,
        /// <summary>
        /// An alias equals its target constant, so a switch cannot list both as case labels, and
        /// Enum.ToString on a shared value may return either name.
        /// </summary>
        CATEGORY_JACKET = CategoryCoat,
        CATEGORY_UPPERS = CategoryUnderwear,
        CATEGORY_SHOES = CategoryShoes,
        /// <summary>
        /// Category_Head is 14, the same value as CategorySocks and enumMC_Socks.
        /// </summary>
        Category_Head = CategorySocks,              // its caller names it pItem14
        /// <summary>
        /// Evaluates to 21; because it follows CategoryLegs, a new part numbered 21 would equal it.
        /// </summary>
        Category_Max2 = CategoryLegs + 1,           // one past the last single part
        enumModelCategory_Back = CategoryBack,
        enumMC_HairIndex = CategoryHair,
        enumMC_HeadFacial = CategoryFace,
        enumMC_Underwear = CategoryUnderwear,       // 21300000
        enumMC_Pants = CategoryLegs,
        enumMC_Socks = CategorySocks,
        enumMC_Shoes = CategoryShoes,
        /// <summary>
        /// enumMC_MiscEquip and enumModelCategory_Back are both CategoryBack, 12.
        /// </summary>
        enumMC_MiscEquip = CategoryBack,            // wings: own skeleton, flying idle
        enumMC_LightIndex = CategoryUnknow,         // no such part in this numbering
        enumMC_MoonIndex = CategoryUnknow,          // no such part in this numbering
    }

    public enum enumMorphPlayMode
    {
        enumMorphPlayMode_Clamp = 0,        // 单次播放
        enumMorphPlayMode_Pingpong = 1,     // 来回播放
        enumMorphPlayMode_Loop = 2,         // 循环播放
    }

    /// <summary>
    /// Values run 0 to 4 in sequence rather than as bits like the server types; SCENE_OBJ is a
    /// second name for 0.
    /// </summary>
    public enum enumSceneObjType
    {
        SCENE_OBJ_BASE = 0,                 // 场景节点类型
        SCENE_OBJ = SCENE_OBJ_BASE,
        SCENE_OBJ_ROLE = 1,                 // 普通角色
        SCENE_OBJ_MAIN_ROLE = 2,            // 主角色物
        SCENE_OBJ_SCENE = 3,                // 场景
        SCENE_OBJ_ITEM_MISC = 4,            // 物品
    };

	/// <summary>
	/// The hex literals 0x01 to 0x10 are 1, 2, 4, 8 and 16, one bit each, and Type_Unknow, 0, holds
	/// no bit. The first four match enumServerObjType.
	/// </summary>
	public enum ServerSceneObjType : short
	{
		Type_Unknow = 0x00,
		Type_Scene = 0x01,  // 场景
		Type_Player = 0x02,  // 角色
		Type_Npc = 0x04,  // NPC
		Type_Item = 0x08,  // 物品
		/// <summary>
		/// 0x10 is 16, a bit that enumServerObjType has no member for.
		/// </summary>
		Type_OtherHelper = 0x10,
	};
}
