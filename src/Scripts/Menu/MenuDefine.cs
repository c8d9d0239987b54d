// The player menu (CMenuManager): which menu, which list level, which item.

public enum MainMenuType
{
    MAIN_MENU_TYPE_FRIEND = 0,
    MAIN_MENU_TYPE_FOCUS,
    MAIN_MENU_TYPE_FANS,
    MAIN_MENU_TYPE_MAIL,
    MAIN_MENU_TYPE_GUILD_COMMON,
    MAIN_MENU_TYPE_GUILD_OWNER_TO_MANAGER,
    MAIN_MENU_TYPE_GUILD_OWNER_TO_MEMEBER,
    MAIN_MENU_TYPE_GUILD_MANAGER,
    MAIN_MENU_TYPE_TOP_COMMON,
    MAIN_MENU_TYPE_TOP_GUILD,
    MAIN_MENU_TYPE_WAITING_COMMON,
    MAIN_MENU_TYPE_WAITING_GUILD,
    MAIN_MENU_TYPE_WAITING_OWNER,
    MAIN_MENU_TYPE_WAITING_GUILD_ROOM_OWNER,
    MAIN_MENU_TYPE_INTERACTION,
    MAIN_MENU_TYPE_MAX,
}

// Index of the menu list (and of its background) in uiMonoMenu.
public enum MenuListType
{
    Menu_List_First = 0,
    Menu_List_F = Menu_List_First,
    Menu_List_Second,
    Menu_List_Max,
}

// Item ids of Config/NewMenuConfig ("id"); the actions are the ids of the paired animations.
public enum ItemMenuType
{
    MENU_ITEM_TYPE_CARD_INFO = 1001,
    MENU_ITEM_TYPE_CHAT = 1002,
    MENU_ITEM_TYPE_ATTENTION = 1003,        //uiMonoMenuItem greys 1003 for a friend or one already followed
    MENU_ITEM_TYPE_GIFT = 1004,
    MENU_ITEM_TYPE_UNATTENTION = 1005,
    MENU_ITEM_TYPE_INTERACTION = 1006,      //opens the second list: CMenuManager keeps the menu up
    MENU_ITEM_TYPE_KICK_OUT = 1007,
    MENU_ITEM_TYPE_DELETE_FRIEND = 1008,
    MENU_ITEM_TYPE_PROMOTION = 1009,
    MENU_ITEM_TYPE_DEGRADE = 1010,
    MENU_ITEM_TYPE_TRANSFER = 1011,
    MENU_ITEM_TYPE_EXPEL = 1012,
    MENU_ITEM_TYPE_GUILD_INFO = 1013,
    MENU_ITEM_TYPE_SAY_LOVE = 1014,
    MENU_ITEM_TYPE_INVITE_JOIN_GUILD = 1015,
    MENU_ITEM_TYPE_CHANGE_ROOM_OWNER = 1016,
    MENU_ITEM_TYPE_SHAKE = 10001,           // uiWaitingRoomBtnGroup: 10001 shake hands, 10002 hug, 10003 kiss
    MENU_ITEM_TYPE_HUG = 10002,
    MENU_ITEM_TYPE_KISS = 10003,
    MENU_ITEM_TYPE_DANCE = 10004,
    MENU_ITEM_TYPE_TEASE = 10005,
}
