/*
 * Declares client enums for package kinds, compose and decompose tabs, gift list modes and item
 * types, plus two delegate types that take a CDataArray. The item type values split into an
 * equipment block from 0 and a tool block from 30.
 */
namespace ZaldaDor.Logic
{
    //材料集合
    public enum PackageItemType
    {
        //服装
        Clothing,
        //道具
        Props,

        //数量
        Count,
        /// <summary>
        /// These aliases take the values 0 and 1 of Clothing and Props; they are not new entries
        /// after Count's 2.
        /// </summary>
        eCLOTH_PACKAGE = Clothing,
        ePROP_PACKAGE = Props,
    }

    //标签分类
    public enum TabType
    {
        //合成
        Compose,
        //分解
        Decompose,

        //数量
        Count
    }

    //查看礼品来源的UI模式
    public enum enumGiftListMode
    {
        enumGiftList_NoConfirm = 0, //没有确定按钮
        enumGiftList_Confirm, //有确定按钮
        /// <summary>
        /// Max is 2, one past the confirm mode.
        /// </summary>
        enumGiftList_Max
    };

    public delegate void ItemClickCallBack(CDataArray data);

    public delegate void OnAccetpGiftsCallback(CDataArray data);

    //道具类型
    internal enum ITEM_TYPE
    {
        /// <summary>
        /// Equipment types run 0 to 15 and tool types start at 30, so 16 to 29 are unused.
        /// ITEMTYPE_MAX is 41, one past ITEMTYPE_ACTIVITY's 40.
        /// </summary>
        ITEMTYPE_EQUIP_ALL = 0,
        ITEMTYPE_EQUIP_HEAD = 1,
        ITEMTYPE_EQUIP_FROCK = 2,
        ITEMTYPE_EQUIP_UNDERDRESS = 3,
        ITEMTYPE_EQUIP_SHOES = 4,
        ITEMTYPE_EQUIP_OTHERERS = 5,
        ITEMTYPE_EQUIP_ORNAMENTS = 6,
        ITEMTYPE_EQUIP_BACK = 7,
        ITEMTYPE_EQUIP_INHAND = 8,
        ITEMTYPE_EQUIP_GLOVE = 9,
        ITEMTYPE_EQUIP_SOCKS = 10,
        ITEMTYPE_EQUIP_SHOULDER = 11,
        ITEMTYPE_EQUIP_LEGLET = 12,
        ITEMTYPE_EQUIP_SUIT = 13,
        ITEMTYPE_EQUIP_DRESS = 14,
        ITEMTYPE_EQUIP_FACE = 15,
        /// <summary>
        /// Subtracting 30 from each tool value gives the matching enumPropType value. For example,
        /// ITEMTYPE_TOOL_DANCE 31 gives enumPropType_Dance 1.
        /// </summary>
        ITEMTYPE_TOOL_ALL = 30,
        ITEMTYPE_TOOL_DANCE = 31,
        ITEMTYPE_TOOL_INTERACT = 32,
        ITEMTYPE_TOOL_PRESENT = 33,
        ITEMTYPE_TOOL_ACTIVITY = 34,
        ITEMTYPE_TOOL_OTHER = 35,
        ITEMTYPE_TOOL_GIFTBAG = 36,
        ITEMTYPE_GIFT_BAG = 37,
        ITEMTYPE_TOOL_PIECE = 38,
        ITEMTYPE_TOOL_DRAWING = 39,
        ITEMTYPE_ACTIVITY = 40,
        ITEMTYPE_MAX = 41,
    }
}
