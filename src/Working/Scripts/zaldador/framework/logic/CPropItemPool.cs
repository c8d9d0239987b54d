/*
 * Stores prop items by server id in a singleton dictionary, refusing duplicate ids and returning
 * null for unknown ones. UpdateProperty merges new data into a stored item instead of replacing
 * the item.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZaldaDor.Logic
{
    public class CPropItemPool
    {
        private CPropItemPool()
        {
            m_propItemList = new Dictionary<int, CPropItem>();
        }

        private static CPropItemPool s_instance = null;
        public static CPropItemPool GetInstance()
        {
            if (null == s_instance)
            {
                s_instance = new CPropItemPool();
            }

            return s_instance;
        }

        public bool AddItem(int serverId, CPropItem propItem)
        {
            // Returns false and keeps the existing item when the server id is already present.
            if (m_propItemList.ContainsKey(serverId))
            {
                return false;
            }

            m_propItemList.Add(serverId, propItem);

            return true;
        }

        public void DelItem(int serverId)
        {
            // Removing an unknown id changes nothing.
            m_propItemList.Remove(serverId);
        }

        public bool UpdateProperty(int serverId, CDataProperty property)
        {
            if (!m_propItemList.ContainsKey(serverId))
            {
                return false;
            }
            // Calls Append on the stored item's property object rather than assigning a new one.
            m_propItemList[serverId].property.Append(property);

            return true;
        }

        public CPropItem GetItem(int serverId)
        {
            if (!m_propItemList.ContainsKey(serverId))
            {
                return null;
            }

            return m_propItemList[serverId];
        }

        public CDataProperty GetProperty(int serverId)
        {
            if (!m_propItemList.ContainsKey(serverId))
            {
                return null;
            }

            return m_propItemList[serverId].property;
        }

        private Dictionary<int, CPropItem> m_propItemList;
    }
}
