/*
 * Caches achievement data that arrives from the server: a completion list per user id, and a
 * progress detail per achievement id. `Request` methods send a query only when the matching entry
 * is absent, and `Fresh` methods create or overwrite entries from incoming message payloads. Once
 * stored, a user's list is never requested again until it is removed, so `OnRemoveFriendData` is
 * what allows fresh lists for other users. The main role's list is kept through that removal and
 * is also the only list that progress updates touch.
 */
using System;
using System.Collections.Generic;
namespace ZaldaDor.Logic
{
    public class CAchievementDataMgr
    {
        Dictionary<long, CAchItemList> m_AchArray = null;   // array which each role's accomplishemnt item array list
        Dictionary<int, CAchDetail> m_AchDetailList = null; // detail information for one accomplishment item

        static CAchievementDataMgr s_Instance = null;

        CAchievementDataMgr()
        {
            m_AchArray = new Dictionary<long, CAchItemList>();
            m_AchDetailList = new Dictionary<int, CAchDetail>();
        }

        public static CAchievementDataMgr GetInstance()
        {
            if (s_Instance != null)
                return s_Instance;
            s_Instance = new CAchievementDataMgr();
            return s_Instance;
        }

        public CAchItemList GetAchItemList(Int64 userID)
        {
            CAchItemList achList = null;
            if (!m_AchArray.TryGetValue(userID, out achList))
                return null;
            return achList;
        }

        public CAchItem GetCompAchItem(Int64 userID, int group, int index)
        {
            CAchItemList achList = GetAchItemList(userID);
            if (achList != null)
                return achList.FindCompItemByIndex(group, index);
            return null;
        }

        public CAchDetail GetAchDetail(int achID)
        {
            CAchDetail detail = null;
            if (!m_AchDetailList.TryGetValue(achID, out detail))
                return null;
            return detail;
        }

        // send message to request accomplishment series data
        public void RequestAchItemList(Int64 userID)
        {
            // A cached list is never refreshed through this call, even if it is stale.
            if (m_AchArray.ContainsKey(userID))
                return;

            CDataArray msg = new CDataArray();
            msg.Push((int)GameClientMsgType.MSG_GET_ACH_ITEMS);
            msg.Push(userID);
            msg.Flush();
        }

        // send message to request accomplishment detail information
        public void RequestAchDetail(int achID)
        {
            if (m_AchDetailList.ContainsKey(achID))
                return;

            CDataArray msg = new CDataArray();
            msg.Push((int)GameClientMsgType.MSG_GET_ACH_DETAIL);
            msg.Push(achID);
            msg.Flush();
        }

        // update local data
        public void FreshAchItemList(CDataArray msg)
        {
            // The user id is read at index 1 and the item count at 2. Each item then takes three
            // slots, id, group and completion flag, so the first item uses indices 3 to 5.
            int nChoice = 0;
            Int64 userID = msg.GetLong(++nChoice, 0L);
            
            CAchItemList itemList = GetAchItemList(userID);
            // An existing list is cleared and refilled in place, so references held elsewhere see
            // the new contents.
            if (itemList == null)
            {
                itemList = new CAchItemList();
                m_AchArray.Add(userID, itemList);
            }
            else itemList.Clear();

            int nCount = msg.GetInt(++nChoice, 0);
            // A non-positive count still leaves an empty list registered for the user, which stops
            // `RequestAchItemList` from asking again.
            if (nCount <= 0)
                return;
            for (int i = 0; i < nCount; ++i)
            {
                CAchItem item = new CAchItem();
                item.AchID = msg.GetInt(++nChoice, 0);
                int nGroupID = msg.GetInt(++nChoice, 0);
                item.isComp = msg.GetInt(++nChoice, 0) != 0 ? true : false;

                // add item to item list
                itemList.AddItem(nGroupID, item);
            }
        }

        // fresh detail progress
        public void FreshAchDetailData(CDataArray msg)
        {
            // The achievement id is read at index 1, then current step, total step, drawn flag,
            // title id and award count at 2 to 6. Award triples start at index 7.
            int nChoice = 0;
            int achID = msg.GetInt(++nChoice, 0);

            CAchDetail detail = null;
            if (!m_AchDetailList.TryGetValue(achID, out detail))
            {
                detail = new CAchDetail();
                m_AchDetailList.Add(achID, detail);
            }

            detail.achID = achID;
            detail.curStep = msg.GetInt(++nChoice, 0);
            detail.totalStep = msg.GetInt(++nChoice, 0);
            detail.isDraw = msg.GetInt(++nChoice, 0) != 0 ? true : false;
            detail.titleID = msg.GetInt(++nChoice, 0);

            int awardCount = msg.GetInt(++nChoice, 0);
            // The award list is cleared before refilling, so awards from an earlier message are
            // replaced rather than appended.
            detail.awardList.Clear();
            for (int i = 0; i < awardCount; ++i)
            {
                AwardInfo info = new AwardInfo();
                info.configID = msg.GetInt(++nChoice, 0);
                info.num = msg.GetInt(++nChoice, 0);
                info.valid = msg.GetInt(++nChoice, 0);

                detail.awardList.Add(info);
            }
        }

        // fresh accomplishment state
        public void FreshAchProgress(CDataArray msg)
        {
            // Progress updates are dropped until the main role's list has been received.
            CAchItemList mainRoleList = GetMainRoleList();
            if (mainRoleList == null) return;

            int nChoice = 0;
            int achID = msg.GetInt(++nChoice, 0);
            int nCond = msg.GetInt(++nChoice, 0);
            int nCompNum = msg.GetInt(++nChoice, 0);
            int nDrawNum = msg.GetInt(++nChoice, 0);

            // Only the completion flag of a known item changes; an id that is not in the list
            // skips straight to the detail update.
            CAchItem item = mainRoleList.FindItemByID(achID);
            if (item != null)
                item.isComp = nCompNum != 0 ? true : false;

            FreshDetailProgress(achID, nCond, nCompNum, nDrawNum);
        }

        public void FreshDetailProgress(int achID, int nCond, int nComp, int nDraw)
        {
            CAchDetail detail = null;
            // Without a cached detail the update is discarded, and the detail will arrive later
            // through a request. Only the current step and the drawn flag change; the total step
            // stays as it was.
            if (!m_AchDetailList.TryGetValue(achID, out detail))
                return;

            detail.curStep = nCond;
            detail.isDraw = nDraw != 0 ? true : false;
        }

        // get achievement item list for main player
        public CAchItemList GetMainRoleList()
        {
            Int64 userID = IHelp.GetMainRole().GetUserId();
            CAchItemList achList = null;

            if (!m_AchArray.TryGetValue(userID, out achList))
                return null;
            return achList;
        }

        public void OnRemoveFriendData()
        {
            // The keys are copied first because removing entries from a Dictionary while
            // enumerating its Keys throws InvalidOperationException.
            List<Int64> userList = new List<Int64>();
            foreach (Int64 userID in m_AchArray.Keys)
            {
                userList.Add(userID);
            }

            for (int i = 0; i < userList.Count; ++i)
            {
                OnRemoveDataByUserID(userList[i]);
            }
        }

        public void OnRemoveDataByUserID(Int64 userID)
        {
            Int64 mainRoleID = IHelp.GetMainRole().GetUserId();
            // The main role's list is never removed, so progress updates and the achievement panel
            // keep working after a cleanup.
            if (mainRoleID == userID)
                return;

            m_AchArray.Remove(userID);
        }
    }
}
