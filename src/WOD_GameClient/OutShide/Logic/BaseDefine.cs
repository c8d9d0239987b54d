/*
 * Declares small client logic enums and two delegate types: SIT codes, currency kinds, guide task
 * IDs, rank photo sizes, item quality and tags, and server state and labels. Several enums end
 * with a Count or alias member, and their values show that Count is often one past the last value
 * rather than a member count.
 */
namespace ZaldaDor.Logic
{
    public enum SIT
    {
        /// <summary>
        /// PVE starts at 1, and the next six members take 2 through 7 in order.
        /// </summary>
        PVE = 0X0001,
        PVP,
        VIP,
        RequestRecharge,
        ConfirmRecharge,
        AddGold,
        AddDiamond,

        /// <summary>
        /// Setting 0x000B (11) skips 8, 9 and 10, so Count becomes 12. That is one past Exchange,
        /// not the number of members, which is eight.
        /// </summary>
        Exchange = 0X000B,  //兑换礼品码
        Count
    }

    public enum SDT
    {
        //无
        Count
    }

    public enum enumCurrencyType
    {
        GOLD = 0,
        DIAMOND,
        ENERGY,
        COUNT,
        /// <summary>
        /// GCash and DCash are aliases holding 0 and 1, the same as GOLD and DIAMOND. They compare
        /// equal, and a switch cannot list both names of a pair.
        /// </summary>
        GCash = GOLD,
        DCash = DIAMOND,
    }

    public delegate void TimerCallbackProc();

    //教学任务
    public enum GuideTaskID
    {
        PVE = 101,
        TASK = 103,
        PVP = 104,
        PROPS = 105,
        COMBO = 106,
        ATTENTION = 111,
        WINPOINT = 113,
        GIFT = 115,
        /// <summary>
        /// Count is 116, one past GIFT's 115, not the number of tasks. The IDs leave gaps such as
        /// 102 and 112.
        /// </summary>
        Count = 116,
    }

    //排行榜头像尺寸
    public enum RankPhotoSize
    {
        PHOTO_SIZE_MAXIMUM = 0,
        PHOTO_SIZE_NORMAL,
        PHOTO_SIZE_MINIMUM,
        PHOTO_SIZE_TYPE_MAX,
        /// <summary>
        /// PHOTO_SIZE_MAX is an alias of PHOTO_SIZE_TYPE_MAX, both 3.
        /// </summary>
        PHOTO_SIZE_MAX = PHOTO_SIZE_TYPE_MAX,
    }

    public delegate void privateMsgArriva(CChatInfo info, long conversationKey);

    //道具品质
    public enum ItemQuality
    {
        //超常
        DEFAULT = 1,
        //优秀
        USUAL = 2,
        //稀有
        RARE,
        //名人堂
        FAME,
        //珍宝
        SPECIAL,
        /// <summary>
        /// DEFAULT starts at 1, so COUNT is 6, one past SPECIAL's 5, and no member is 0.
        /// </summary>
        COUNT
    }

    //道具标签
    public enum ItemTag
    {
        //正常
        NORMAL = 2,
        //热卖
        HOT = 4,
        //优惠
        DISCOUNT = 6,
        //新品
        NEW = 8,
        //限时-价格
        LIMTP = 10,
        //限时-新品
        LIMTT = 11,
        //限时-数量
        LIMTN = 12,
        //组合
        GROUP = 13,
        /// <summary>
        /// COUNT takes 14, one past GROUP's 13. The tags before it use even steps, 2 to 10, then 11
        /// to 13.
        /// </summary>
        COUNT
    }

    //服务器状态
    public enum ServerState : byte
    {
        //火爆
        CROWD = 1,
        //繁忙
        BUSY,
        //通畅
        FREE,
        //维护
        MAINTAIN,
        //最大
        MAX
    }

    //服务器标签
    public enum ServerLabel : byte
    {
        //新服
        NEW = 1,
        //推荐
        RECOMMEND,
        //热门
        HOT,
        //常规
        NORMAL,
        //最大
        MAX
    }
}
