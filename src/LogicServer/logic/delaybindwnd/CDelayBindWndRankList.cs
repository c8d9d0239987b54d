/*
 * Holds descriptors for the main-interface pages that are bound on demand. Each class only sets
 * flags on the inherited m_descrip, registers atlas materials and textures by path through
 * PushAtlasMat and PushTexture, and returns the enumPersonPage value that identifies it. Flags a
 * constructor leaves alone keep whatever m_descrip already holds. Adding a page therefore means
 * choosing its flags, listing its resources and returning its page ID.
 */
namespace ZaldaDor.Logic
{
    /// <summary>
    /// 延迟绑定主界面排行榜界面绑定closs
    /// </summary>
    public class CDelayBindWndRankList : CSimpleDelayBindWndBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CDelayBindWndRankList()
        {
            // Ranking page: shows the 3D model, sets m_ifHold, and registers three ranking atlases
            // plus the avatar box texture.
            m_descrip.m_bShow3DModel = true;
            m_descrip.m_ifHold = true;
            PushAtlasMat("ui/Ranking/mat/RankingAll");
            PushAtlasMat("ui/Ranking/mat/FirstThreeTabAll");
            PushAtlasMat("ui/Ranking/mat/NewRightTab");
            PushTexture("ui/Ranking/avatarBox");
         
        }
        /// <summary>
        /// 获取界面ID(必须的)
        /// </summary>
        /// <returns>界面ID(必须的)</returns>
        public override enumPersonPage GetWndPageID()
        {
            // The ranking page is identified by PersonPage_TopList, not by a name that matches the
            // class.
            return enumPersonPage.PersonPage_TopList;
        }
    }

    /// <summary>
    /// 延迟绑定主界面朋友列表界面绑定closs
    /// </summary>
    public class CDelayBindWndFriends : CSimpleDelayBindWndBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CDelayBindWndFriends()
        {
            // Friends page: only the 3D model flag is set, so m_ifHold and m_ifSelfClose keep
            // their existing values; it registers the friend list and friend search atlases and
            // one text texture.
            m_descrip.m_bShow3DModel = true;
            PushAtlasMat("ui/personal/UIFriends/mat/friends");
            PushAtlasMat("ui/personal/UIFriendSearch/mat/add atention");
            PushTexture("ui/personal/UIFriends/FriendTXT");
        }
        /// <summary>
        /// 获取界面ID(必须的)
        /// </summary>
        /// <returns>界面ID(必须的)</returns>
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_Friend;
        }
    }

    /// <summary>
    /// 延迟绑定主界面信息界面绑定closs
    /// </summary>
    public class CDelayBindWndMessage : CSimpleDelayBindWndBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CDelayBindWndMessage()
        {
            // Message page: sets the same single flag as the friends page, with atlases for the
            // message list and the message details.
            m_descrip.m_bShow3DModel = true;
            PushAtlasMat("ui/personal/message/Message");
            PushAtlasMat("ui/personal/message/Message_details");
        }
        /// <summary>
        /// 获取界面ID(必须的)
        /// </summary>
        /// <returns>界面ID(必须的)</returns>
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_Message;
        }
    }

    /// <summary>
    /// 延迟绑定主界面vip界面绑定closs
    /// </summary>
    public class CDelayBindWndVip : CSimpleDelayBindWndBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CDelayBindWndVip()
        {
            // VIP page: turns the 3D model off and registers a single atlas; no other flag is
            // touched.
            m_descrip.m_bShow3DModel = false;
            PushAtlasMat("ui/personal/vip/mat/vip");
        }
        /// <summary>
        /// 获取界面ID(必须的)
        /// </summary>
        /// <returns>界面ID(必须的)</returns>
        public override enumPersonPage GetWndPageID()
        {

            return enumPersonPage.PersonPage_VIP;
        }
    }

    /// <summary>
    /// 延迟绑定主界面Lottery界面绑定closs
    /// </summary>
    public class CDelayBindWndLottery : CSimpleDelayBindWndBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CDelayBindWndLottery()
        {
            // Lottery page: no 3D model, closes itself, and registers one atlas.
            m_descrip.m_bShow3DModel = false;
            m_descrip.m_ifSelfClose = true;
            PushAtlasMat("ui/personal/Lottery/mat/lottery");
        }
        /// <summary>
        /// 获取界面ID(必须的)
        /// </summary>
        /// <returns>界面ID(必须的)</returns>
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_Lottery;
        }
    }

    /// <summary>
    /// 延迟绑定签到界面绑定closs
    /// </summary>
    public class CDelayBindWndSignIn : CSimpleDelayBindWndBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CDelayBindWndSignIn()
        {
            // Sign-in page: no 3D model and self-closing, with five atlases from the attendance
            // folder, the most resources of any page in this group.
            m_descrip.m_bShow3DModel = false;
            m_descrip.m_ifSelfClose = true;
            PushAtlasMat("ui/AttendanceSystem/AttendanceAll");
            PushAtlasMat("ui/AttendanceSystem/AttendanceBox");
            PushAtlasMat("ui/AttendanceSystem/AwardDescriptionALL");
            PushAtlasMat("ui/AttendanceSystem/InnerkuangAll");
            PushAtlasMat("ui/AttendanceSystem/PropNameALL");
        }
        /// <summary>
        /// 获取界面ID(必须的)
        /// </summary>
        /// <returns>界面ID(必须的)</returns>
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_SignIn;
        }
    }
        
    /// <summary>
    /// 延迟绑定main界面系统设置界面绑定closs
    /// </summary>
    public class CDelayBindWndSystemSet : CSimpleDelayBindWndBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CDelayBindWndSystemSet()
        {
            // System settings page: no 3D model and one atlas; the hold and self-close flags are
            // left alone.
            m_descrip.m_bShow3DModel = false;
            PushAtlasMat("ui/personal/systemSet/mat/systemSet");
        }
        /// <summary>
        /// 获取界面ID(必须的)
        /// </summary>
        /// <returns>界面ID(必须的)</returns>
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_SystemSet;
        }
    }

    /// <summary>
    /// 延迟绑定角色界面绑定closs
    /// </summary>
    public class CDelayBindWndGameStart : CSimpleDelayBindWndBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CDelayBindWndGameStart()
        {
            // This class answers to PersonPage_Main: it shows the 3D model, sets m_ifHold, turns
            // off the return button and registers no resources.
            m_descrip.m_bShow3DModel = true;
            m_descrip.m_ifHold = true;
            m_descrip.m_ifNeedReturnBtn = false;
        }
        /// <summary>
        /// 获取界面ID(必须的)
        /// </summary>
        /// <returns>界面ID(必须的)</returns>
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_Main;
        }
    }

    /// <summary>
    /// 选择玩法界面绑定closs
    /// </summary>
    public class CDelayBindWndPlayMode : CSimpleDelayBindWndBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CDelayBindWndPlayMode()
        {
            // Play mode page: every flag it touches is set to false, and it registers three
            // textures, the background and the multiplayer and singleplayer images, instead of
            // atlases.
            m_descrip.m_bShow3DModel = false;
            m_descrip.m_ifHold = false;
            m_descrip.m_ifNeedReturnBtn = false;
            PushTexture("ui/personal/playMode/BG");
            PushTexture("ui/personal/playMode/MULTIPLAYER");
            PushTexture("ui/personal/playMode/SINGLEPLAYER");
        }
        /// <summary>
        /// 获取界面ID(必须的)
        /// </summary>
        /// <returns>界面ID(必须的)</returns>
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_PlayMode;
        }
    }

    /// <summary>
    /// 个人特效界面绑定closs
    /// </summary>
    public class CDelayBindWndEffectRoot : CSimpleDelayBindWndBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CDelayBindWndEffectRoot()
        {
            // Personal effect page: no 3D model, m_ifHold set, and no resources registered.
            m_descrip.m_bShow3DModel = false;
            m_descrip.m_ifHold = true;
        }
        /// <summary>
        /// 获取界面ID(必须的)
        /// </summary>
        /// <returns>界面ID(必须的)</returns>
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_PersonalEffectWnd;
        }
    }

    /// <summary>
    /// 等待界面绑定closs
    /// </summary>
    public class CDelayBindWndWaitting : CSimpleDelayBindWndBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CDelayBindWndWaitting()
        {
            // Waiting page: same flags as the effect page and no resources.
            m_descrip.m_bShow3DModel = false;
            m_descrip.m_ifHold = true;
        }
        /// <summary>
        /// 获取界面ID(必须的)
        /// </summary>
        /// <returns>界面ID(必须的)</returns>
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_Waitting;
        }
    }


    //玩家体型背景
    /// <summary>
    /// 玩家体型背景界面绑定closs
    /// </summary>
    public class CDelayBindWndPersonalAvatarBG : CSimpleDelayBindWndBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public CDelayBindWndPersonalAvatarBG()
        {

            // Avatar background page: sets only m_ifHold to false, leaves m_bShow3DModel as it is,
            // and registers the shop background texture.
            m_descrip.m_ifHold = false;
            PushTexture("ui/personal/avatar/bg/shopBG");

        }
        /// <summary>
        /// 获取界面ID(必须的)
        /// </summary>
        /// <returns>界面ID(必须的)</returns>
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_PersonalAvatarBG;
        }
    }
	
}
