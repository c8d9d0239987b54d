// Reminder (red dot) types. The server's notify message (cbReminder) carries a main type and a
// sub type; CSignsManager turns the server's "other" ones into client ones. The literals in the
// callers give: 4 friends (also shown in the waiting room and PVE), 6 package (21 new item),
// 7 sign-in (25), 8 lottery; the main page's own observers (CSignsAchievement, CSignsLogIn) take the page
// ids (25 achievement, 15 sign-in). Sub types are one numbering for all pages: 1..3 friends, 4 and 5 the
// system and player mails (CSignsMail), 14..39 activities; the others are chosen not to meet those.

public enum SignsServerMainType
{
    SERVER_TYPE_OTHER = 0,
}

public enum SignsMainType
{
    MAIN_TYPE_OTHER = 0,
    MAIN_TYPE_PACKAGE = 6,
    MAIN_TYPE_VIP = 9,
    MAIN_TYPE_WISH = 10,
    MAIN_TYPE_ACHIEVEMENT = (int)ZaldaDor.Logic.enumPersonPage.PersonPage_Achievement,
    MAIN_TYPE_MEMBER = 12,
    MAIN_TYPE_ONLINE = 13,
    MAIN_TYPE_DAY_RECHARGE = 14,
    MAIN_TYPE_RECHARGE = (int)ZaldaDor.Logic.enumPersonPage.PersonPage_Recharge,   // not 15, the sign-in's
}

public enum SignsSubType
{
    SUB_TYPE_OTHER = 0,
    SUB_TYPE_FRIEND_REQUEST = 1,
    SUB_TYPE_SYSTEM_MAIL = 4,
    SUB_TYPE_PLAYER_MAIL = 5,
    SUB_TYPE_VIP = 43,
    SUB_TYPE_VIP_GIFT,
    SUB_TYPE_LOTTERY,
    SUB_TYPE_ACHIVEMENT,
    SUB_TYPE_MEMBER,
    SUB_TYPE_MEMBER_INFO,
    SUB_TYPE_ONLINE,
    SUB_TYPE_ONLINE_EXPIRED,
    SUB_TYPE_DAY_RECHARGE,
    SUB_TYPE_DAY_RECHARGE_ENABLE,
    SUB_TYPE_QUIT_GUILD,
    SUB_TYPE_RECHARGE,
    SUB_TYPE_RECHARGE_REMIND,
}

// The name an older version gave the sign types.
public class CSignsConfig
{
    public enum enumSignType
    {
        SignType_VIPGift = (int)SignsSubType.SUB_TYPE_VIP_GIFT,
    }
}

namespace ZaldaDor.Logic
{
    // Server main types ("function resources") of the guild and lottery reminders.
    public enum enumFunResource
    {
        enumFunRes_UnionRes = 5,
        enumFunRes_Fun = 8,
    }

    // Sub types of the guild reminders.
    public enum enumGuildSubtype
    {
        enumGuildSubtype_JoinGuild = 60,
        enumGuildSubtype_QuitGuild,
        enumGuildSubtype_DestroyGuild,
        enumGuildSubtype_ClearGuild,
        enumGuildSubtype_ChangeLeader,
        enumGuildSubtype_FeastBegin,
        enumFunRes_GuildScienceAward,
    }

    // Sub type of the lottery reminder (keys to draw).
    public enum enumLotteryState
    {
        enumLotteryState_Chou_Jiang = (int)SignsSubType.SUB_TYPE_LOTTERY,
    }

    // Sub type the achievement page reminder is given.
    public enum enumOpenType
    {
        enumOpenType_Achieve = 70,
    }
}
