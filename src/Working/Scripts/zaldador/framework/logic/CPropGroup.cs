/*
 * Holds an ordered list of server ids without duplicates, which callers can read or remove by
 * position or by id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZaldaDor.Logic
{
    public class CPropGroup
    {
        public CPropGroup()
        {
            m_itemList = new List<int>();
        }
        
        public void AddItem(int serverId)
        {
            // A server id already in the list is not added again.
            if (m_itemList.Contains(serverId))
            {
                return;
            }
            
            m_itemList.Add(serverId);
        }

        public void DelItem(int serverId)
        {
            m_itemList.Remove(serverId);
        }

        public void DelItemByIndex(int index)
        {
            // An index at or past the end is ignored.
            if (m_itemList.Count <= index)
            {
                return;
            }
            m_itemList.RemoveAt(index);
        }

        public int GetItemByIndex(int index)
        {
            // Returns -1 for an index at or past the end instead of throwing.
            if (index >= m_itemList.Count)
            {
                return -1;
            }

            return m_itemList[index];
        }

        public int GetCount()
        {
            return m_itemList.Count;
        }

        private List<int> m_itemList;
    }
}
