using ZaldaDor.Net;

namespace ZaldaDor.Logic
{
    #region 道具
    //Prop group: config id / 10000 (10001.. dance props, 20001.. speakers, 30001.. flowers and candies)
    public enum EnumPropGroup
    {
        ePROP_GROUP_ENABLE_USE = 1,
        ePROP_GROUP_INTERACTIVE,
        ePROP_GROUP_FLOWER,
        ePROP_GROUP_ACTIVE,
        ePROP_GROUP_MISC,
        ePROP_GROUP_HADA,
        ePROP_GROUP_PIECE = 8,
        ePROP_GROUP_DRAWING,
    }

    //Dance props, used by the key judging
    public enum enumPropConfigId
    {
        ePROP_CONFIG_ID_ENABLE_USE_HOP = 10001,             //a miss counts as a hit
        ePROP_CONFIG_ID_ENABLE_USE_PERFORMANCE = 10002,     //a cool counts as a perfect
        ePROP_CONFIG_ID_ENABLE_USE_DANCE_DOUBLE_SCORE = 10003,
    }

    public enum enumPropEvent
    {
        enumPropEvent_RequestUsePropItem = (int)CustomClient.CustomClient_CUSTOMMSG_USE_ITEM,
        enumPropEvent_RequestEquipPropItem = (int)CustomClient.CustomClient_CUSTOMMSG_Equip_ITEM,
    }

    //Item property "EquipState"
    public enum enumPropEquipState
    {
        eU_ITEM_EQUIPSTATE_DECREASATBLE = 0,
        eU_ITEM_EQUIPSTATE_WEARON = 1,
    }

    public enum enumEquipPropOptionType
    {
        enumOptionUnEquip = 0,
        enumOptionEquip = 1,
    }

    //Sub model category of a worn item (enumModelCategory)
    public enum enumPropItemType
    {
        enumPropItemType_Weapon = 10,   //CategoryHandGrasp
    }

    //Item property "UsePayType"
    public enum enumUserLimitTimeType
    {
        enumUserLimitType_Money = 1,
    }

    //Fields of a got-item notice (cbPackage: config id, count, valid)
    public enum enumGetItemConfigData
    {
        enumGetItemConfigData_ConfigID = 0,
        enumGetItemConfigData_ItemNumber,
    }
    #endregion

    #region 商城
    //Buying a commodity: limit of the server's "buyLimited"
    public enum enumCommodityBuyConstraint
    {
        ECBC_Infinite = 0,
        ECBC_BuyOne = 1,
    }

    public enum enumShopUIDef
    {
        MAX_ENTRY_TYPE = 41,            //item groups per sex
    }

    //Sub model categories of the suits (enumModelCategory)
    public enum enumEquipSubCategoryType
    {
        ESCT_TrousersSuit = 80,
        ESCT_SkirtSuit = 81,
    }

    //Page buttons of the clothes list (BtnList): the page is the clothing type where the names meet
    public enum EEquipPageType
    {
        Page_Body = 0,
        Page_Hair,
        Page_TopSleeve,
        Page_Trousers,
        Page_Shoe,
        Page_Trinket,
        Page_Underwear,
        Page_Mantle,
        Page_Toy,
        Page_Glove,
        Page_Scoket,
        Page_BottomSleeve,
        Page_Clothing = 13,
        Page_Face = 15,
    }

    //Fields of the balance window's data (id, count, valid, price, diamond)
    public enum EDataRow
    {
        ITEM_LIST_ID = 0,
        ITEM_LIST_COUNT = 1,
        ITEM_LIST_PRICE = 3,
        ITEM_LIST_DIAMOND = 4,
    }

    //Diamonds to gold: the index sent with the exchange request
    public enum EExchangeType
    {
        EGEIN_LOW = 0,
        EGEIN_HIGH = 1,
    }
    #endregion

    #region 其它
    public enum enumChangeNameReturnCode
    {
        Not_Match_Length = 4,
        Contain_Invalid_Symble = 5,
    }

    public enum enumCheckNameResult
    {
        NickName_Is_Valid = 0,
    }

    //Achievement groups of the museum (ints, as CAchievementMuseumMgr takes them)
    public static class enumAchievementMuseum
    {
        public const int enumAchievementMuseum_Growth = 1;
        public const int enumAchievementMuseum_Special = 2;
    }

    //CTaskItem.GetState()
    public enum enumTaskState
    {
        enumTaskState_Done = 2,
        enumTaskState_GetedAward = 3,
    }

    //Role property "BusyState"
    public enum EnumBusyState
    {
        BusyState_Free = 0,
    }
    #endregion
}
