/*
 * Backs the personal card page: it caches one CUserCardParams per user id, tracks whose card is
 * shown and whether that user is the local player, and holds the page's edit, change and room-info
 * state. A user's card is created by the first AllocUserCard call and reused after that.
 * RequestCardInfo sends the card request and, for another user, the room-info request as well.
 */
using ZaldaDor.Framework;
using System.Collections.Generic;
using ZaldaDor.Framework.Network;

namespace ZaldaDor.Logic
{   
    public class logicCardManager : CSimpleDelayBindWndBase
    {
        private bool m_bMyself;
        public bool NeedFreshIsLover = false;

        private long m_UserID;
        private bool m_Changed;
        private bool m_bIsInEdit;
        /// <summary>
        /// Starts at -1, which is neither of the documented values 1 and 0, until a value is set.
        /// </summary>
        private int mIsLover = -1;
        /// <summary>
        /// Card parameters per user id; AllocUserCard creates the entries and nothing here removes
        /// them.
        /// </summary>
        private Dictionary<long, CUserCardParams> m_CardArray;

        public long RoomInfoHost
        {
            get;
            set;
        }
        public int RoomID
        {
            get;
            set;
        }
        
        public int RoomType
        {
            get;
            set;
        }
        
        public bool NeedPassword
        {
            get;
            set;
        }

        public int MainRoomType
        {
            get;
            set;
        }

        public bool IsCardRoomInfoChanged
        {
            get;
            set;
        }
		///<summary> 是否是情侣，1：是，0：否
		/// </summary>
		public int Islover 
		{
			get {
				return mIsLover;
			}
			set {
				mIsLover	=	value;
			}
		}

        private logicCardManager()
        {
            m_Changed   = false;
            m_bMyself   = true;
            m_bIsInEdit = false;
            m_UserID    = 0;            
            m_CardArray = new Dictionary<long, CUserCardParams>();

            // Inherited page-description flag, set so that the page shows a 3D model.
            m_descrip.m_bShow3DModel = true;

            // Registers the atlas materials for this page through the base class.
            PushAtlasMat("ui/personal/UICard/mat/card");
            PushAtlasMat("ui/personal/UICard/mat/card_report");
            PushAtlasMat("ui/personal/UICard/mat/cardTop");
            PushAtlasMat("ui/personal/UICard/mat/sign");
            PushAtlasMat("ui/personal/UICardPhoto/mat/EditAlbum");
            PushAtlasMat("ui/Common/ItemsLevel/ALLItemsLevel");
            PushAtlasMat("ui/Select the title/selectAll");
        }

        private static logicCardManager instance;
        public  static logicCardManager GetInstance()
        {
            if (null != instance)
            {
                return instance;
            }

            instance = new logicCardManager();

            return instance;
        }

        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_Card;
        }

        /// <summary>
        /// Get-or-create: returns the cached card for userID, or stores and returns a new empty
        /// one, so repeated calls share the same object.
        /// </summary>
        public CUserCardParams AllocUserCard(long userID)
        {
            CUserCardParams pRe = null;

            if( m_CardArray.TryGetValue(userID, out pRe) )
            {
                return pRe;
            }

            pRe = new CUserCardParams();
            m_CardArray[userID] = pRe;

            return pRe;
        }

        /// <summary>
        /// Unlike AllocUserCard, this returns null for an unknown user and adds nothing.
        /// </summary>
        public CUserCardParams GetUserCardInfo(long userID)
        {
            CUserCardParams pRe = null;
            m_CardArray.TryGetValue(userID,out pRe);
            return pRe;
        }

        public void BeginEdit()
        {
            m_bIsInEdit = true;
        }
        public void EndEdit()
        {
            m_bIsInEdit = false;
        }
        public bool IsInEdit()
        {
            return m_bIsInEdit;
        }
        public void SetChanged(bool bChanged)
        {
            m_Changed = bChanged;
        }
        public bool IfChanged()
        {
            return m_Changed;
        }
        public void SetTarget(long userID)
        {
            m_UserID = userID;
            // m_bMyself is worked out once here from the main role's id, so it does not follow
            // later changes to the main role.
            m_bMyself = userID == IHelp.GetMainRole().GetUserId() ? true : false;
        }
        public long GetTargetUserID()
        {
            return m_UserID;
        }
        public bool IfTargetMySelf()
        {
            return m_bMyself;
        }

        public void RequestCardInfo(long targetUserID, bool needRoomInfo)
        {
            CDataArray stream = new CDataArray();

            stream.Push(1011);
            stream.Push(targetUserID);

            stream.Flush();

            // Room info is requested only when asked for and only when the target is another user.
            if (needRoomInfo && targetUserID != IHelp.GetMainRole().GetUserId())
            {
                RequestCardRoomInfo(targetUserID);
            }
        }
        
        public void RequestCardRoomInfo(long targetUserID)
        {
            CDataArray stream = new CDataArray();

            stream.Push(957);
            stream.Push(targetUserID);

            stream.Flush();
        }

    }
}
