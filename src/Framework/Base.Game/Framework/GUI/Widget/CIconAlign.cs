/*
 * Lays out a group of icons in fixed slots. AddObject records each non-null icon together with its
 * current local position as a slot, then sorts all slots in the align direction. Rearrange puts
 * the shown icons, in the order they were added, into the slots from the first one, so a hidden
 * icon leaves no gap.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZaldaDor.Framework.Misc
{
    // 图标排列: 加入时记下各图标的位置作为槽位, 重排时把显示中的图标按顺序依次排进槽位(隐藏的不占位)
    public class CIconAlign
    {
        private enumAlignType m_AlignType;
        private List<Transform> m_listObjects = new List<Transform>();
        private List<Vector3> m_listSlots = new List<Vector3>();

        public CIconAlign(enumAlignType alignType)
        {
            m_AlignType = alignType;
        }

        public void AddObject(Transform[] objects)
        {
            for (int i = 0; null != objects && i < objects.Length; ++i)
            {
                if (null != objects[i])
                {
                    m_listObjects.Add(objects[i]);
                    m_listSlots.Add(objects[i].localPosition);
                }
            }
            m_listSlots.Sort(CompareSlot);
        }

        public void Rearrange()
        {
            int slot = 0;
            for (int i = 0; i < m_listObjects.Count; ++i)
            {
                Transform trans = m_listObjects[i];
                if (null != trans && trans.gameObject.activeSelf)
                {
                    // Slots and icons are added in pairs, so the shown icons never outnumber the
                    // slots. Example: with A, B and C added and B hidden, A takes the first slot
                    // and C the second.
                    trans.localPosition = m_listSlots[slot++];
                }
            }
        }

        // 槽位顺序: 按对齐方向排在前面的先用
        private int CompareSlot(Vector3 a, Vector3 b)
        {
            switch (m_AlignType)
            {
                // Right to left sorts x descending, so the rightmost position is used first.
                case enumAlignType.R2L: return b.x.CompareTo(a.x);
                case enumAlignType.T2B: return b.y.CompareTo(a.y);
                case enumAlignType.B2T: return a.y.CompareTo(b.y);
                // Any other type, left to right included, sorts by ascending x.
                default: return a.x.CompareTo(b.x);
            }
        }
    }
}
