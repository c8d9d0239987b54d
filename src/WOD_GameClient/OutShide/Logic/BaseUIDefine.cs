/*
 * Declares the client's UI enums: personal page IDs, friend and online states, guild districts,
 * ranks, rights and log kinds, lottery, gift and bless IDs, activity and guide modules, card
 * fields, chat channels and states, leaderboard kinds, clothing and prop categories, screen-state
 * bits, music ranges and room settings. Nothing here runs; each enum only ties names to integer
 * values. Many enums end with a Count or Max that is one past the last real value. Several add
 * alias members that reuse an earlier value, so counting members does not give Count.
 */
namespace ZaldaDor.Logic
{
    #region 艺人界面
    /// <summary>
    /// Values run implicitly from 0, so Shop is 1 and Wish reaches 22. Gift is then pinned at 24,
    /// leaving 23 unused. One member added after Wish would take 23, and a second would clash with
    /// Gift's 24. Inserting a member between Gift and Member shifts every later implicit value by
    /// one.
    /// </summary>
    public enum enumPersonPage
    {
        //自宅界面
        PersonPage_Main = 0,
        //商城界面
        PersonPage_Shop,
        //包裹界面
        PersonPage_MyPackage,
        //欲语界面
        PersonPage_Friend,
        //私信界面
        PersonPage_Message,
        //系统设置界面
        PersonPage_SystemSet,

        //PVE界面
        PersonPage_PVE,
        //玩法模式界面
        PersonPage_PlayMode,

        //名片界面
        PersonPage_Card,

        //任务界面
        PersonPage_Task,

        //排行榜
        PersonPage_TopList,

        //公会界面
        PersonPage_Guild,

        //VIP
        PersonPage_VIP,

        //聊天
        PersonPage_Chat,

        //抽奖界面
        PersonPage_Lottery,

        //签到
        PersonPage_SignIn,

        //活动
        PersonPage_Activity,

        //创建房间
        PersonPage_CreateRoom,

        //充值
        PersonPage_Recharge,

        //小喇叭
        PersonPage_Speaker,

        //菜单列表
        PersonPage_MenuList,

        //兌換
        PersonPage_Exchange,

        //许愿
        PersonPage_Wish,
        //转盘
        PersonPage_Gift = 24,
        //成就
        PersonPage_Achievement,
        //首充特惠
        PersonPage_FstRecharge,
        //活动帐单
        PersonPage_ActivityBill,

        //体力值购买
        PersonPage_EnergyValue,

        //工作室
        PersonPage_WorkShop,

        //临时工作室
        PersonPage_SimplePackage,
        /// <summary>
        /// SimpleShop has no comment of its own. It is 31, right after SimplePackage's 30.
        /// </summary>
        PersonPage_SimpleShop,

        //职业培训
        PersonPage_Profess,

        //在线奖励
        PersonPage_OnlineReward,
        //情侣名片
        PersonPage_LoveCard,

        //每日充值
        PersonPage_DayRecharge,
        //情侣事件
        PersonPage_LoveHis,

        //礼物种类
        PersonPage_GiftList,

        //公会信息
        PersonPage_GuildInfo,

        /// <summary>
        /// ChangeName is 39, counted on from GuildInfo's 38. Member, the last implicit value, ends
        /// at 46.
        /// </summary>
        PersonPage_ChangeName,
        //结婚列表
        PersonPage_MarryList,
        //结婚发糖
        PersonPage_MarryCandy,
        //祝福面板
        PersonPage_Bless,
        //PVE重复获得
        PersonPage_PveSweep,
        //定制商店
        PersonPage_CustomShop,
        //公会商店
        PersonPage_ContriShop,
        //公会成员
        PersonPage_Member,

        //图片编辑区
        PersonPage_PersonalEffectWnd = 200,

        //等待
        PersonPage_Waitting = 201,

        //个人形象背景图
        PersonPage_PersonalAvatarBG = 301,

        /// <summary>
        /// MaxVal is 1000, above every other page value; the largest of those is 301.
        /// </summary>
        PersonPage_MaxVal = 1000,
    }
    #endregion

    #region 欲语界面
    public enum enumFriendType
    {
        //好友
        enumFriendType_Friend = 0,
        //关注
        enumFriendType_Focused,
        //粉丝
        enumFriendType_Fans,
        /// <summary>
        /// Max is 3, one past Fans's 2.
        /// </summary>
        enumFriendType_Max,
    }

    //在线状态
    public enum enumOnlineState
    {
        /// <summary>
        /// States take 0 through 5 in declaration order.
        /// </summary>
        enumOnlineState_Offline = 0,
        enumOnlineState_InLobby,
        enumOnlineState_InPVE,
        enumOnlineState_WaitDance,
        enumOnlineState_DanceReady,
        enumOnlineState_InDance,
        /// <summary>
        /// Offline is an alias of 0. It compares equal to enumOnlineState_Offline, and ToString may
        /// print either name.
        /// </summary>
        Offline = enumOnlineState_Offline,
    }
    #endregion

    #region 公会相关
    //公会部门
    public enum enumGuildDistrictID
    {
        //无效
        enumGuildDistrictID_Invalid = 0,
        //东部
        enumGuildDistrictID_East = 1,
        //南部
        enumGuildDistrictID_South = 2,
        //西部
        enumGuildDistrictID_West = 3,
        //北部
        enumGuildDistrictID_North = 4,
        //中央
        enumGuildDistrictID_Center = 5,
        //数量
        enumGuildDistrictID_Count = 6,
    }

    //公会部门进度标记
    public enum enumCheckState
    {
        //无效
        enumCheckState_None = 0,
        //公会正式科目公布前
        enumCheckState_Begin = 1,
        //验收答题结束后
        enumCheckState_End = 10,
    }

    //公会身份
    public enum enumGuildIndentity
    {
        //社长
        enumGuildIndentity_President = 1,
        //副社长
        enumGuildIndentity_VicePresident,
        //成员
        enumGuildIndentity_Member,
        //数量
        enumGuildIndentity_Count,
    }

    //公会所有者权限
    public enum enumGuildRight
    {
        //无效
        enumGuildRight_Invalid = 0,
        //邀请加入
        enumGuildRight_Invite,
        //退出公会
        enumGuildRight_Quit,
        //驱逐成员
        enumGuildRight_Expel,
        //编辑公告
        enumGuildRight_Notice,
        //权限分配
        enumGuildRight_DistributeRight,
        //转交公会
        enumGuildRight_Transfer,
        //解散公会
        enumGuildRight_Dissolve,

        /// <summary>
        /// Count is 8: Invalid takes 0 and the seven rights take 1 through 7.
        /// </summary>
        enumGuildRight_Count,
        /// <summary>
        /// BEGIN and END mark the half-open range 0 to 8. A loop from BEGIN while below END visits
        /// Invalid and then all seven rights.
        /// </summary>
        enumGuildRight_BEGIN = enumGuildRight_Invalid,
        enumGuildRight_END = enumGuildRight_Count,
        enumGuildRight_Notce = enumGuildRight_Quit,     // a member's rights end here (invite, quit)
        enumGuildRight_Reject = enumGuildRight_Notice,  // a vice president's end here (+ expel, notice)
    }

    //公会列表界面
    public enum enumGuildListState
    {
        /// <summary>
        /// The three list views take 0 to 2, and MAX is 3.
        /// </summary>
        GUILD_LIST_BASE_INFO = 0,
        GUILD_LIST_MY_GUILD,
        GUILD_LIST_SEARCH_RESULT,
        GUILD_LIST_MAX,
        /// <summary>
        /// PULLLIST is an alias of BASE_INFO, value 0, so both names select the same view.
        /// </summary>
        GUILD_LIST_PULLLIST = GUILD_LIST_BASE_INFO,
    }

    //公会记录类型
    public enum enumGuildLogType
    {
        //创建公会
        enumGuildLogType_Create = 1,
        //申请解散公会
        enumGuildLogType_RequestDissolve,
        //取消解散公会
        enumGuildLogType_CancelDissolve,
        //解散公会
        enumGuildLogType_Dissolve,
        //申请加入公会
        enumGuildLogType_RequestJoin,
        //取消加入公会
        enumGuildLogType_CancelJoin,
        //允许加入公会
        enumGuildLogType_AllowJoin,
        //拒绝加入公会
        enumGuildLogType_RefuseJoin,
        //邀请加入公会
        enumGuildLogType_InviteJoin,
        //加入公会
        enumGuildLogType_Join,
        //退出公会
        enumGuildLogType_Quit,
        //从公会开除
        enumGuildLogType_Expel,
        //职位提升
        enumGuildLogType_Promotion,
        //职位降低
        enumGuildLogType_Demotion,
        //转交公会
        enumGuildLogType_Transfer,
        //贡献度变更
        enumGuildLogType_Contribition,
        //编辑个性签名
        enumGuildLogType_EditSign,
        //编辑运维公告	
        enumGuildLogType_EditNotice,

        /// <summary>
        /// Count is 19. The log kinds start at Create = 1 and end at EditNotice = 18, so Count is
        /// one past the last kind, not the number of kinds.
        /// </summary>
        enumGuildLogType_Count,
    }

    #endregion 公会相关

    #region 抽奖相关

    #region 抽奖类型ID
    /// <summary>
    /// Types are numbered 1 to 6 with no zero member, so default(LotteryType) is 0 and matches none
    /// of them.
    /// </summary>
    public enum LotteryType
    {
        //免费金币
        LOTTERY_TYPE_FREE_GCASH = 1,
        //免费钻石
        LOTTERY_TYPE_FREE_DCASH,
        //金币1次抽奖
        LOTTERY_TYPE_GCASH,
        //钻石1次抽奖
        LOTTERY_TYPE_DCASH,
        //金币10次抽奖
        LOTTERY_TYPE_TEN_GCASH,
        //钻石10次奖
        LOTTERY_TYPE_TEN_DCASH,
    }
    #endregion

    #region 礼物ID
    public enum enumGift
    {
        /// <summary>
        /// GIFT_NONE is 0 and the real gifts take 30001 to 30005, so a default-initialised value is
        /// GIFT_NONE.
        /// </summary>
        GIFT_NONE = 0,
        GIFT_ROSE = 30001,
        GIFT_LILY = 30002,
        GIFT_PERFUME = 30003,
        GIFT_CRYSTAL = 30004,
        GIFT_CANDY = 30005,
    }
    /// <summary>
    /// 30006 and 30007 continue straight after GIFT_CANDY's 30005 in enumGift, so the two enums'
    /// values do not overlap.
    /// </summary>
    public enum enumBless
    {
        Small_Red = 30006,
        Big_Red = 30007,
    }

    #endregion

    #region TREVI类型ID
    /// <summary>
    /// Both purchase types are set explicitly to 1 and 2, and neither is 0.
    /// </summary>
    public enum TREVI_TYPE
    {
        //GCash购买
        TREVI_TYPE_GCASH = 1,
        //DCash购买
        TREVI_TYPE_DCASH = 2,
    }

    //TREVI幸运大奖
    internal enum TopRewardType
    {
        //第一名
        TopRewardType_First = 0,
        //第二名
        TopRewardType_Second = 1,
        //第三名
        TopRewardType_Third = 2,
        //第四名 -- 第十名
        TopRewardType_Top_Ten = 3,
        //第十一名 -- 第一百名
        TopRewardType_Top_Hundred = 4,
        /// <summary>
        /// Max is 5, one past Top_Hundred's 4. The members take 0 to 4 in rank order.
        /// </summary>
        TopRewardType_Max = 5,
    }
    #endregion

    #endregion

    #region 活动相关
    /// <summary>
    /// Accepted is 0, so a default-initialised value equals Accepted. Invalid takes 3 implicitly.
    /// </summary>
    public enum enumAwardState
    {
        //已领取
        Accepted = 0,
        //等待领取
        EnableAccept = 1,
        //未达成
        DisableAccept = 2,
        //无效
        Invalid,
    }

    /// <summary>
    /// All values are explicit. WaitForMore is -1, 15 and 16 are skipped between DayRecharge and
    /// Trevi_Discount, and Activity_Max is 26, one past UpgradeLevelNew's 25.
    /// </summary>
    public enum enumActivity
    {
        //。。。
        Activity_WaitForMore = -1,
        //礼包兑换
        Activity_GiftExchange = 1,
        //首次充值奖励
        Activity_FstRechargeAward = 2,
        //新手奖励
        Activity_NewPlayerAward = 3,
        //同期登录奖励
        Activity_LoginAward = 4,
        //在线奖励
        Activity_OnlineAward = 5,
        //首胜奖励
        Activity_FstWinAward = 6,
        //双倍奖励
        Activity_DoubleAward = 7,
        //时长卡奖励
        Activity_CardAward = 8,
        //签到奖励
        Activity_SignAward = 9,
        //等级奖励
        Activity_LevelAward = 10,
        //情人节活动
        Activity_Valentine_Day = 11,
        //跨年活动
        Activity_New_Year_Eve = 12,
        //新的签到奖励
        Activity_SignIn_new = 13,
        //每日充值活动
        Activity_DayRecharge = 14,
        //TREVI折扣
        Activity_Trevi_Discount = 17,
        // 公会活动
        Activity_InGuildAward = 18,
        //成就（积分）奖励
        Activity_WinPoint = 19,
        //时装之星
        Activity_FashionStar = 20,
        //玩家合成
        Activity_Compose = 21,
        //累计充值
        Activity_ComulRecharge = 22,
        //购物活动 (幸运多多,即累计购买指定道具)
        Activity_Shopping = 23,
        //道具兑换大礼
        Activity_ItemExchange = 24,
        //等级奖励升级版
        Activity_UpgradeLevelNew = 25,
        //最大值
        Activity_Max,
    }

    //VIP礼包状态
    public enum enumVipGiftState
    {
        /// <summary>
        /// The states start at 1. Count is 4, one past AlreadyGetted's 3.
        /// </summary>
        CantGet = 1,
        CanGet,
        AlreadyGetted,
        Count
    }
    #endregion

    #region 教学相关
    //教学模块
    public enum enumGuideModule
    {
        //无模块
        enumGuideModule_None = 0,
        //剧情教学
        enumGuideModule_Story = 1,
        //创建角色
        enumGuideModule_CreateRole = 2,
        //舞步教学
        enumGuideModule_Dancekey = 3,
        //任务教学
        enumGuideModule_Task = 4,
        //失败教学
        enumGuideModule_PVELose = 5,
        //商城教学
        enumGuideModule_Shop = 6,
        //累计胜利教学
        enumGuideModule_PVEWin = 7,
        //竞技在玩法模式和个人资料模块中穿插
        enumGuideModule_PVP = 8,
        //互动
        enumGuideModule_Interactive = 9,
        /// <summary>
        /// Count is 10. It includes None, since the modules take 0 to 9.
        /// </summary>
        enumGuideModule_Count,
    }
    #endregion

    #region 任务
    //任务类型
    public enum enumTaskType
    {
        /// <summary>
        /// None is 0, then Main 1, Daily 2, Weekly 3 and Guild 4.
        /// </summary>
        enumTaskType_None = 0,
        enumTaskType_Main,
        enumTaskType_Daily,
        enumTaskType_Weekly,
        enumTaskType_Guild,
    }
    #endregion

    #region 卡片信息
    //卡片参数
    public enum enumCardParams
    {
        //用户ID
        enumCardParam_UserID = 1,
        //角色名称
        enumCardParam_Name = 2,
        //角色性别
        enumCardParam_Sex = 3,
        //vip等级
        enumCardParam_VIP = 4,
        //魅力值
        enumCardParam_Charm = 5,
        //等级
        enumCardParam_Level = 6,
        //称号ID
        enumCardParam_TitleID = 7,
        //星座
        enumCardParam_StarSign = 8,
        //住宅信息
        enumCardParam_Home = 9,
        //距离
        enumCardParam_Distance = 10,
        //点赞数
        enumCardParam_Praise = 11,
        //是否有权利点赞
        enumCardParam_EnablePraise = 12,
        //个性签名
        enumCardParam_ProfileSign = 13,
        //是否有权利关注
        enumCardParam_EnableFocus = 14,
        //描述
        enumCardParam_Description = 15,
        //头像HeadID
        enumCardParam_HeadPhotoID = 16,
        //时尚
        enumCardParam_Fashion = 17,
        //当前经验值
        enumCardParam_CurExp = 18,
        //升级经验值总量
        enumCardParam_LevelUpExp = 19,
        //充值RMB值
        enumCardParam_RechargedValue = 20,
        //公会名称
        enumCardParam_GuildName = 21,
        //导览模式开关
        enumCardParam_Guide = 22,
        //会员等级
        enumCardParam_MemberLevel = 23,
        /// <summary>
        /// IsPraise is an alias of EnablePraise, value 12. A switch over card params can list only
        /// one of the two names, since both are the same constant.
        /// </summary>
        enumCardParam_IsPraise = enumCardParam_EnablePraise,
    }
    #endregion

    #region 礼品码
    //兑换码类型
    public enum enumCDKey
    {
        /// <summary>
        /// The key kinds take 1 to 5, and no member is 0.
        /// </summary>
        enumCDKey_NovicePackage = 1,
        enumCDKey_Privilege,
        enumCDKey_Guild,
        enumCDKey_Forum_1,
        enumCDKey_Forum_2
    }
    #endregion

    #region Chat
    //聊天频道
    public enum enumChatChannel
    {
        //公共频道
        enumChatChannel_Public = 0,
        //房间频道
        enumChatChannel_Room = 1,
        //公会频道
        enumChatChannel_Guild = 2,
        //密聊频道
        enumChatChannel_Private = 3,
        // 世界频道
        enumChatChannel_World = 4,
        /// <summary>
        /// Count is 5, one past World's 4.
        /// </summary>
        enumChatChannel_Count
    }

    //聊天联系人像标签
    public enum enumChatContactLabel
    {
        //好友
        enumChatContactLabel_Friend = 0,
        //关注
        enumChatContactLabel_Concern,
        //最近
        enumChatContactLabel_Recently,
        //公会
        enumChatContactLabel_Guild,
        //只加最大值
        enumChatContactLabel_Count,
    }

    //聊天消息状态
    public enum enumChatMessageState
    {
        /// <summary>
        /// WaitForUserInfo is 0, which is also the default value.
        /// </summary>
        enumChatMessageState_WaitForUserInfo = 0,
        enumChatMessageState_Ready, //有效的 新的数据，会被推送给客户端
        enumChatMessageState_History, //有效的 ，为历史数据
        enumChatMessageState_HistoryReady, //服务器不发送数据，客户端发出请求后，从本地数据库内取出数据
        enumChatMessageState_Read, //客户端已经读取过，不作任何处理
        /// <summary>
        /// Count is 5. The Changed member below is not counted, because it reuses Ready's 1.
        /// </summary>
        enumChatMessageState_Count,
        enumChatMessageState_Changed = enumChatMessageState_Ready,   // ready, its user info filled in
    }

    //聊天消息类型
    public enum enumChatMessageType
    {
        //文字
        enumChatMessageType_Text = 0,
        //语音
        enumChatMessageType_Voice,
        //图片
        enumChatMessageType_Image,
        /// <summary>
        /// Count is 3: text 0, voice 1 and image 2.
        /// </summary>
        enumChatMessageType_Count,
    }
    #endregion

    #region Card
    //名片界面的参数ID
    public enum enumInteractiveInfoState
    {
        /// <summary>
        /// The first two values match the chat message states': 0 waits for user info and 1 is
        /// ready.
        /// </summary>
        enumInteractiveInfoState_WaitForUserInfo = 0,
        enumInteractiveInfoState_Ready,
        /// <summary>
        /// Count is 2.
        /// </summary>
        enumInteractiveInfoState_Count,
    }
    #endregion

    #region 推送消息
    //系统通知类型
    public enum enumSystemNoticeType
    {
        //公告
        enumSystemNoticeType_Notice = 0,
        //提示
        enumSystemNoticeType_Tip,
        /// <summary>
        /// Count is 2, after Notice 0 and Tip 1.
        /// </summary>
        enumSystemNoticeType_Count,
    }

    //信息类型
    public enum enumMessageType
    {
        //系统通知
        enumMessageType_System = 0,
        //玩家个人信息
        enumMessageType_Player,
        /// <summary>
        /// Count is 2, after System 0 and Player 1.
        /// </summary>
        enumMessageType_Count
    }

    //系统提示框 ID
    public enum enumPlayerMessageType
    {
        //通用
        PlyaerMsgType_Commaon = 0,
        //可赞赏
        PlayerMsgType_Praise,
        //可赠送礼物
        PlayerMsgType_Gift,
        //被关注
        PlayerMsgType_BeAttention,
        //被添加好友
        PlayerMsgType_BeFriend,
        //赞赏有效期
        PlayerMsgType_Valid_Time,
        //改名
        PlayerMsgType_Rename,
        /// <summary>
        /// Count is 7, one past Rename's 6.
        /// </summary>
        PlayerMsgType_Count,
        /// <summary>
        /// UnKnown shares 7 with Count, so any test for Count also matches UnKnown.
        /// </summary>
        PlayerMsgType_UnKnown = PlayerMsgType_Count,
    }

    //系统提示框 ID
    public enum enumServerMessageType
    {
        //赞赏
        ServerMsgType_Praise = 0,
        /// <summary>
        /// Count is 1, since the only member is Praise at 0.
        /// </summary>
        ServerMsgType_Count
    }
    #endregion

    #region TOP排行榜

    /// <summary>
    /// 排行榜列表
    /// </summary>
    public enum enumTopListType
    {
        //等级排行榜type（对应服务器）
        enumTaskType_Level = 0,
        //时尚排行榜type(历史最高在线时间)
        enumTaskType_Fashion,
        //魅力排行榜type(魅力值)
        enumTaskType_Charm,
        //音乐之星排行榜type(姐切歌曲数)
        enumTaskType_music,
        //金币耗费排行榜type(金币消费数)
        enumTaskType_cost_gold,
        //霸主周连胜榜type(获得积分)
        enumTaskType_score,
        //月度PK榜type(月度胜场)
        enumTaskType_win,
        //月度PK榜type(月度粉丝数)
        enumTaskType_fans,
        //公会排行
        enumTaskType_guild,

        /// <summary>
        /// Max is 9. These members carry an enumTaskType_ prefix but belong to enumTopListType,
        /// which is separate from the enumTaskType enum, so the two sets of values do not mix.
        /// </summary>
        enumTaskType_Max,
    }
    #endregion

    #region 服装相关


    /// <summary>
    /// Values 0 to 15 match ITEM_TYPE's ITEMTYPE_EQUIP_ values slot for slot. For example,
    /// EquipShoes and ITEMTYPE_EQUIP_SHOES are both 4.
    /// </summary>
    public enum enumShopClothingType
    {
        /// <summary>
        /// EquipAll is 0. From EquipHandle on, the values are implicit, 8 through 15.
        /// </summary>
        EquipAll = 0,
        //发饰
        EquipHair = 1,
        //上装
        EquipCoat = 2,
        //下装
        EquipTrousers = 3,
        //鞋
        EquipShoes = 4,
        //饰品(！！！已经去了)
        EquipMisc = 5,
        //宝石
        EquipJeweler = 6,
        //背挂
        EquipBack = 7,
        //手持
        EquipHandle,
        //手套
        EquipGlove,
        //袜子
        EquipSocks,
        //肩饰
        EquipShoulder,
        //足饰
        EquipLeglet,
        //套装
        EquipSuit,
        //连衣裙
        EquipDress,
        //脸部装饰
        EquipFace,
        /// <summary>
        /// Equip_Max is 16, and EquipCount is an alias with the same value.
        /// </summary>
        Equip_Max,
        EquipCount = Equip_Max,
    }

    //道具分类
    public enum enumPropType
    {
        /// <summary>
        /// Each value equals the matching ITEM_TYPE tool value minus 30. For example,
        /// enumPropType_Dance is 1 and ITEMTYPE_TOOL_DANCE is 31.
        /// </summary>
        enumPropType_All = 0,
        enumPropType_Dance,
        enumPropType_Interaction,
        enumPropType_Present,
        enumPropType_Activity,
        enumPropType_Misc,
        enumPropType_GIFTBAG,
        enumPropType_BAG,
        enumPropType_PIECE,
        enumPropType_DRAWING,
        /// <summary>
        /// Max is 10, and MaxCount is an alias of it.
        /// </summary>
        enumPropType_Max,
        enumPropType_MaxCount = enumPropType_Max,
    }

    //购买结果
    public enum enumBuyResult
    {
        /// <summary>
        /// Results start at 1, so 0 is not a named result.
        /// </summary>
        enumBuyResult_Success = 1,
        enumBuyResult_NotEnough,
        enumBuyResult_ErrorData,
    }

    //组合类型
    public enum enumGroupType
    {
        /// <summary>
        /// none is 0, growth 1 and Special 2.
        /// </summary>
        enumGroupType_none = 0,
        enumGroupType_growth,
        enumGroupType_Special,
    }

    //定制类型
    public enum enumCustomizationType
    {
        /// <summary>
        /// Types start at 1, so Max is 4.
        /// </summary>
        DanceShowAction = 1,
        LoverAction,
        HeadPhotoFrame,
        Max
    }


    //已购服装页面的界面模式（用于显示操作按钮）
    public enum enumOwnedPageMode
    {
        enumOwnedPageMode_BuyAndTry = 0,
        /// <summary>
        /// Max is 1, so BuyAndTry is the only mode.
        /// </summary>
        enumOwnedPageMode_Max,
    }
    #endregion

    #region 界面状态
    /// <summary>
    /// Each non-zero value is its own bit: Shop 1, Bag 2 and Action 4. The enum has no [Flags]
    /// attribute, so a combined value such as Shop | Action, which is 5, prints as the number 5
    /// from ToString.
    /// </summary>
    public enum enumState
    {
        //自由界面
        enumState_Free = 0x0000,
        //商城
        enumState_Shop = 0x0001,
        //背包
        enumState_Bag = 0x0002,

        //动作状态
        enumState_Action = 0x0004,

        /// <summary>
        /// Max is 0xFFFFF, the low twenty bits set, which covers any mix of the defined bits.
        /// Testing (state &amp; enumState_Bag) != 0 checks one bit whatever the others are.
        /// </summary>
        enumState_Max = 0XFFFFF
    }
    #endregion

    #region PVE
    //重复获得次数
    public enum enumSweep
    {
        /// <summary>
        /// Each value equals its repeat count: One is 1 and Five is 5.
        /// </summary>
        Sweep_One = 1,
        Sweep_Five = 5,
    }
    #endregion

    #region 音乐
    /// <summary>
    /// All ranges are negative, -1 to -6, and None is 0. Each lines up with enumSongGroup by group
    /// = -range - 1. For example, Hot -2 gives enumSongGroup_Hot 1.
    /// </summary>
    public enum enumRandomMusicRange
    {
        /// <summary>
        /// 所有其它枚举值
        /// </summary>
        None = 0,

        /// <summary>
        /// 枚举 : 所有音乐
        /// </summary>
        All = -1,

        /// <summary>
        /// 枚举: 热门音乐
        /// </summary>
        Hot = -2,

        /// <summary>
        /// 枚举: 同期音乐
        /// </summary>
        New = -3,

        /// <summary>
        /// 枚举: CN音乐
        /// </summary>
        CN = -4,

        /// <summary>
        /// 枚举: 欧美音乐
        /// </summary>
        EU = -5,

        /// <summary>
        /// 枚举: JK音乐
        /// </summary>
        JK = -6,
    }

    //歌曲分组
    public enum enumSongGroup
    {
        /// <summary>
        /// The groups take 0 to 5 in the same order as the ranges in enumRandomMusicRange, and
        /// Count is 6.
        /// </summary>
        enumSongGroup_All = 0,
        enumSongGroup_Hot,
        enumSongGroup_New,
        enumSongGroup_Chinese,
        enumSongGroup_United,
        enumSongGroup_Japan,
        enumSongGroup_Count
    }

    //房间的状态
    public enum enumRoomState
    {
        //等待中
        Waiting = 0,
        /// <summary>
        /// Free is an alias of Waiting; both are 0.
        /// </summary>
        Free = Waiting,
        //比赛中 不能够加入了..
        Dancing = 1,
        //人员已满..
        Full = 2,
        //繁忙中..
        Buzy,
        //计数..
        Count
    }

    /// <summary>
    /// The enum is backed by byte, so every value must fit in 0 to 255. The kinds take 1 to 6.
    /// </summary>
    public enum enumChangeRoomInfoType : byte
    {
        //切换场景
        ChangeScene = 1,
        //源舞曲
        ChangeDanceMusic = 2,
        //玩法类型
        ChangePlayMode = 3,
        //切换背景音乐类型
        ChangeBGMusic = 4,
        /// <summary>
        /// ChangeRoomName is 5, between ChangeBGMusic's 4 and ChangePassword's 6.
        /// </summary>
        ChangeRoomName = 5,
        //密码
        ChangePassword = 6,

        /// <summary>
        /// Count is 7, one past ChangePassword's 6.
        /// </summary>
        Count,
        /// <summary>
        /// ChangeSceneId, ChangeMusicId and ChangeGameMode alias 1, 2 and 3, and ChangeEnd aliases
        /// Count at 7. A loop from ChangeScene while below ChangeEnd visits the six kinds.
        /// </summary>
        ChangeSceneId = ChangeScene,
        ChangeMusicId = ChangeDanceMusic,
        ChangeGameMode = ChangePlayMode,
        ChangeEnd = Count,
    }

    #endregion

    #region 打招呼功能
    //打招呼界面的临时信息
    public enum enumTipSign
    {
        /// <summary>
        /// The signs start at 1, and Count is 3.
        /// </summary>
        LevelUp = 1,
        ExpChanged,
        Count
    }
    #endregion
}
