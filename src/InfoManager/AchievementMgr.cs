/*
 * Tracks which achievement the player has selected, as a group plus an index within that group, in
 * the main role's achievement list. Data is pulled from `CAchievementDataMgr`. Selecting an item
 * requests its detail from the server, and `GetActiveDetail` returns null until that detail has
 * been stored. `OnDrawAward` sends a claim message for the selected achievement.
 */
namespace ZaldaDor.Logic
{
    // accomplishment manager
    public class CAchievementMgr : CSimpleDelayBindWndBase
    {
        /// <summary>
        /// Created lazily on the first `GetInstance` call; every later call returns the same
        /// object.
        /// </summary>
        static CAchievementMgr s_Instance = null;

        private int m_nActiveIndex = 0;     // active title type in the title list
        private int m_curGroup = 0;         // current select group

        private CAchievementMgr()
        {
            m_nActiveIndex = 0;
            m_curGroup = 0;
            PushAtlasMat("ui/accomplishment/mat/accomplishmentall");
        }

        public static CAchievementMgr GetInstance()
        {
            if (s_Instance != null)
                return s_Instance;
            s_Instance = new CAchievementMgr();
            return s_Instance;
        }

        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_Achievement;
        }

        // get active index
        public int GetActiveIndex()
        {
            return m_nActiveIndex;
        }

        //set active index by small index. first get active achID from achItemList, then request detail information
        public void SetActiveItem(int index)
        {
            // The index is stored even if no item exists at that position. The detail request is
            // skipped when the lookup fails, and the data manager also skips it if that detail is
            // already cached.
            m_nActiveIndex = index;
            CAchItem item = GetActiveData();

            if (item == null)
                return;

            CAchievementDataMgr.GetInstance().RequestAchDetail(item.AchID);
        }
        
        // set current title group
        public void SetCurGroup(int group)
        {
            // Selecting the group that is already current keeps the selected index unchanged.
            if (m_curGroup == group)
                return;
            m_curGroup = group;
            m_nActiveIndex = 0;     // reset index when changing group
        }

        // get current title group
        public int GetCurGroup()
        {
            return m_curGroup;
        }

        // get active accomplishment data
        public CAchItem GetActiveData()
        {
            // Returns null until the main role's list has been received via
            // `CAchievementDataMgr.FreshAchItemList`.
            CAchItemList achList = CAchievementDataMgr.GetInstance().GetMainRoleList();
            if (achList != null)
            {
                return achList.FindItemByIndex(m_curGroup, m_nActiveIndex);
            }
            return null;
        }

        public CAchItem GetItemData(int index)
        {
            CAchItemList achList = CAchievementDataMgr.GetInstance().GetMainRoleList();
            if (achList != null)
            {
                return achList.FindItemByIndex(m_curGroup, index);
            }
            return null;
        }

        public CAchDetail GetActiveDetail()
        {
            // Null when nothing is selected or when the detail response has not arrived yet.
            if (GetActiveData() != null)
                return CAchievementDataMgr.GetInstance().GetAchDetail(GetActiveData().AchID);

            return null;
        }

        public void OnDrawAward()
        {
            CAchItem  item = GetActiveData();
            
            if (item != null)
            {
                CDataArray msg = new CDataArray();
                // The message carries the message type followed by the achievement id, and `Flush`
                // sends it. Nothing is sent if no item is selected.
                msg.Push((int)GameClientMsgType.MSG_DRAW_ACH_AWARD);
                msg.Push(item.AchID);
                msg.Flush();
            }
        }
    }
}
