/*
 * A tree of logic nodes. Update adds the frame delta to the node's own elapsed time and runs
 * OnUpdate before recursing into the children. Paint wraps the children's painting between OnPaint
 * and OnPaintEnd. Reset zeroes the time before OnReset and then resets the children.
 */
using System.Collections.Generic;

namespace ZaldaDor
{
    // 逻辑树节点: Update/Paint/Reset 自上而下传递给所有子节点, Tell 返回本节点自 Reset 以来经过的时间
    public class ILogicBase
    {
        private List<ILogicBase> m_listChildren = new List<ILogicBase>();
        private float m_fTimeElapsed = 0.0f;

        public void AddChild(ILogicBase child)
        {
            // Null, the node itself and children already present are ignored.
            if (null != child && child != this && !m_listChildren.Contains(child))
            {
                m_listChildren.Add(child);
            }
        }

        public void RemoveChild(ILogicBase child)
        {
            m_listChildren.Remove(child);
        }

        public void RemoveChildren()
        {
            m_listChildren.Clear();
        }

        public float Tell()
        {
            return m_fTimeElapsed;
        }

        public void Update(float fTimeDelta)
        {
            m_fTimeElapsed += fTimeDelta;
            OnUpdate();
            // 快照: 更新中可能增删子节点
            ILogicBase[] children = m_listChildren.ToArray();
            // A child added during this pass is first updated on the next call. A child removed
            // during this pass still gets this call's update.
            for (int i = 0; i < children.Length; i++)
            {
                children[i].Update(fTimeDelta);
            }
        }

        public void Paint()
        {
            OnPaint();
            ILogicBase[] children = m_listChildren.ToArray();
            for (int i = 0; i < children.Length; i++)
            {
                children[i].Paint();
            }
            // Runs after every child has painted, so a node can close whatever OnPaint opened.
            OnPaintEnd();
        }

        public void Reset()
        {
            // The time is cleared before OnReset, so the hook sees Tell() return 0.
            m_fTimeElapsed = 0.0f;
            OnReset();
            ILogicBase[] children = m_listChildren.ToArray();
            for (int i = 0; i < children.Length; i++)
            {
                children[i].Reset();
            }
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnPaint()
        {
        }

        protected virtual void OnPaintEnd()
        {
        }

        protected virtual void OnReset()
        {
        }
    }
}
