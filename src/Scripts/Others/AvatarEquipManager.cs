/*
 * Caches each user's avatar sex and equipment item IDs by user ID. GetAvatarInfo answers from the
 * main role, the cache or a role in the scene; failing all three it sends request message 1043 and
 * returns an empty entry already placed in the cache. OnResponseEquipInfo later fills that same
 * entry in place, so callers holding it see the data, and IsAvatarDone turns true once it holds
 * equipment.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    /// <summary>
    /// Sex starts at -1; SetInfo copies the given list, so later changes to the caller's list do
    /// not reach it.
    /// </summary>
    public class CAvatarInfo
    {
        public CAvatarInfo()
        {
            m_SexVal = -1;
            m_EquipList = new List<int>();
        }

        public void SetInfo(int sex, List<int> listModelItems)
        {
            m_SexVal = sex;

            m_EquipList.Clear();

            if (null != listModelItems)
            {
                for (int i = 0; i < listModelItems.Count; i++)
                {
                    m_EquipList.Add(listModelItems[i]);
                }
            }

            listModelItems = null;
        }

        public int GetSex()
        {
            return m_SexVal;
        }

        /// <summary>
        /// Counts as done only when at least one equipment ID is held.
        /// </summary>
        public bool IfDone()
        {
            if (0 == m_EquipList.Count)
                return false;

            return true;
        }

        public int GetEquipCount()
        {
            return m_EquipList.Count;
        }

        /// <summary>
        /// Returns -1 for an index outside 0 to count-1.
        /// </summary>
        public int GetEquipByIndex(int index)
        {
            if (0 > index || m_EquipList.Count <= index)
                return -1;

            return m_EquipList[index];
        }

        /// <summary>
        /// Clears equipment only; the sex value stays.
        /// </summary>
        public void ClearAll()
        {
            m_EquipList.Clear();
        }

        int m_SexVal;
        List<int> m_EquipList;
    }

    public class CAvatarEquipManager
    {
        private CAvatarEquipManager()
        {
            m_activeRoleUserID = -1;
            m_RoleEquipCache = new Dictionary<long, CAvatarInfo>();
        }

        private static CAvatarEquipManager s_Instance = null;
        public static CAvatarEquipManager GetInstance()
        {
            if (null != s_Instance)
                return s_Instance;
            s_Instance = new CAvatarEquipManager();
            return s_Instance;
        }

        public long GetActiveRoleID()
        {
            return m_activeRoleUserID;
        }

        public bool IsAvatarDone(long userId)
        {
            bool ret = false;

            if (m_RoleEquipCache.ContainsKey(userId))
            {
                CAvatarInfo avatarInfo = m_RoleEquipCache[userId];
                if (avatarInfo.IfDone())
                {
                    ret = true;
                }
            }

            return ret;
        }

        public CAvatarInfo GetAvatarInfo(long destUserID)
        {
            // Records the requested user as active on every call, cache hits included.
            m_activeRoleUserID = destUserID;
            CAvatarInfo ret = null;

            if (destUserID == IHelp.GetMainRole().GetUserId())
            {
                // The main role is rebuilt from live data on each call; the cache keeps only the
                // first object stored for it, so later returned objects are not the cached one.
                ret = new CAvatarInfo();
                ret.SetInfo(IHelp.GetMainRole().GetSex(), IHelp.GetMainRole().GetModelItemsList());

                if (!m_RoleEquipCache.ContainsKey(destUserID))
                {
                    m_RoleEquipCache.Add(destUserID, ret);
                }

                return ret;
            }

            if (m_RoleEquipCache.ContainsKey(destUserID))
            {
                ret = m_RoleEquipCache[destUserID];
                return ret;
            }
            else
            {
                ret = new CAvatarInfo();
                // Cached before the lookup so calls made while a request is pending reuse this
                // object instead of sending again.
                m_RoleEquipCache.Add(destUserID, ret);

                ISceneRole role = IHelp.GetSceneManager().FindRoleByUserID(destUserID);
                if (null != role)
                {
                    ret.SetInfo(role.GetSex(),role.GetModelItemsList());
                }
                else
                {
                    CDataArray msg = new CDataArray();
                    msg.Push(1043);
                    msg.Push(destUserID);
                    msg.Flush();
                }

                return ret;
            }
        }

        public void OnResponseEquipInfo(CDataArray msg)
        {
            if (null == msg)
                return;

            int nPos = 0;
            // Fields start at index 1 because of pre-increment: user ID, equipment count, sex,
            // then that many item IDs. Example: 42, 3, 1, 101, 0, 205 gives user 42, sex 1,
            // equipment 101 and 205, since non-positive IDs are dropped.
            long destUserID = msg.GetLong(++nPos, -1);
            int count = msg.GetInt(++nPos, 0);
            int sex = msg.GetInt(++nPos, 0);

            CAvatarInfo avatarInfo = null;
            bool bGot = m_RoleEquipCache.TryGetValue(destUserID, out avatarInfo);

            // A response for a user never requested still creates a cache entry.
            if (!bGot)
            {
                avatarInfo = new CAvatarInfo();
                m_RoleEquipCache.Add(destUserID, avatarInfo);
            }

            List<int> listModelItems = new List<int>();

            for (int i = 0; i < count; i++)
            {
                int equip = msg.GetInt(++nPos, 0);
                if (0 < equip)
                {
                    listModelItems.Add(equip);
                }
            }

            avatarInfo.SetInfo(sex, listModelItems);
        }

        public void ClearAll()
        {
            m_activeRoleUserID = -1;
            m_RoleEquipCache.Clear();
        }

        private Dictionary<long, CAvatarInfo> m_RoleEquipCache;
        private long m_activeRoleUserID;
    }

}
