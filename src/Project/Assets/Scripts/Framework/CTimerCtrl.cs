/*
 * Counts frames over windows of at least 0.5 seconds to estimate the frame rate, then has
 * CThreadManager dispatch finished messages on every tick.
 */
namespace ZaldaDor.Framework
{
    using ZaldaDor.Framework.Thread;

    // 帧计时: 统计帧率, 并在主线程分发后台线程已完成的消息 (CRoot.OnTick 每帧调用)
    public class CTimerCtrl
    {
        private float m_fFps = 0.0f;
        private float m_fTimeCount = 0.0f;
        private int m_nFrameCount = 0;

        public void OnTick(float fDeltaTime)
        {
            m_nFrameCount++;
            m_fTimeCount += fDeltaTime;
            if (0.5f <= m_fTimeCount)
            {
                // For example, 16 frames in 0.52 s gives about 30.8 fps.
                m_fFps = m_nFrameCount / m_fTimeCount;
                m_nFrameCount = 0;
                m_fTimeCount = 0.0f;
            }
            else if (0.0f == m_fFps && 0.0f < fDeltaTime)
            {
                // Until the first window completes, the value is estimated from a single frame, so
                // a 0.033 s delta shows about 30. A zero delta is skipped.
                m_fFps = 1.0f / fDeltaTime;
            }

            CThreadManager.GetInstance().OnUpdate();
        }

        public float Fps()
        {
            return m_fFps;
        }
    }
}
