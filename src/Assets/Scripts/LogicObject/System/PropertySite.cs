/*
 * Keeps the ordered history of one network property's values. A value equal to the last stored one
 * is dropped, and each accepted value raises a changed flag that callers read with IfChanged and
 * clear with SetChanged(false). IsIncrease compares the last two entries.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor.Framework.Scene;

namespace ZaldaDor.Logic
{		
	public class CPropertySite
	{
		public CPropertySite()
		{
			m_bChanged = false;

			m_list = new List<CPropData>();
		}

		public void Clear()
		{
			// Empties the history but leaves m_bChanged as it was.
			m_list.Clear();
		}

		public void Push(CPropData data)
		{
			if (null == data) {
				return;
			}
					
			// 如果新存入的值和当前队列中的最后一个值相同，则将其丢弃。
			if (0 < m_list.Count && data.Compare(m_list[m_list.Count - 1])) 
			{
				IHelp.GetLogManager().LogFile("Net property value repeated!!!");
				return;
			}

			m_list.Add(data);

			SetChanged(true);
		}

		public int GetPropHistoryCount()
		{
			return m_list.Count;
		}

		public CPropData GetPropData(int index)
		{
			if (0 > index || GetPropHistoryCount() <= index)
			{
				return null;
			}

			return m_list[index];
		}

		public bool IfChanged()
		{
			return m_bChanged;
		}

		public void SetChanged(bool changed)
		{
			m_bChanged = changed;
		}
        //是否是在增加
        public bool IsIncrease(emUnitType valueType)
        {
            int count = m_list.Count;
            if (count < 2)
            {
                return false;
            }
            // Only DWORD values are compared; any other type returns false. For DWORD, history [3,
            // 7] gives true and [7, 3] gives false.
            switch (valueType)
            {
                case emUnitType.UNIT_TYPE_DWORD:
                    {
                        CPropData p2 = m_list[count - 2];
                        CPropData p1 = m_list[count-1];
                        if (p1 != null && p2 != null)
                        {
                            return p2.GetInt() < p1.GetInt();
                        }
                    }
                    break;
            }
            return false;
        }
		bool m_bChanged;

		List<CPropData> m_list;
	} /* CPropertySite */

}/* ZaldaDor */
