/*
 * Defines the per-frame parameters passed to animation nodes, and an abstract listener that
 * receives animation events together with the sequence that raised them.
 */
using UnityEngine;

namespace ZaldaDor.Framework.Movie
{
    // 动作节点参数
    public struct stAnimParam
    {
        /// <summary>
        /// CAnimNode.OnUpdate reads only this field.
        /// </summary>
        public float m_fTimeElapsed;
        public float m_fTimeDelta;
        public float m_fFps;

        public void Reset()
        {
            m_fTimeElapsed = 0.0f;
            m_fTimeDelta = 0.0f;
            m_fFps = 0.0f;
        }
    }

    public abstract class IAnimListener
    {
        protected IAnimListener()
        { 
        }

        public abstract void OnAnimEvent(enumAnimEventType type, CAnimSequence sequence);
    }
}
