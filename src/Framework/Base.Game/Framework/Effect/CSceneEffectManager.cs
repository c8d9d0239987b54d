/*
 * Holds one shared manager that switches the scene between its default effect and show time. A
 * call to either effect sets the show-time flag first and then runs every callback registered for
 * that effect, passing the duration. Registering removes a callback before adding it, so the same
 * delegate registered twice stays in once. UnRegisterAll clears both callback chains and the flag,
 * so scene code must register again after it.
 */
namespace ZaldaDor.Framework
{
    // 场景效果回调: fTimeDuration 为效果持续时间
    public delegate void OnSceneEffectCall(float fTimeDuration);

    // 场景效果管理: 在默认效果与表演时刻(ShowTime)之间切换, 通知注册者
    public class CSceneEffectManager
    {
        private static CSceneEffectManager s_Instance = null;

        private OnSceneEffectCall m_DefaultTimeCallback;
        private OnSceneEffectCall m_ShowTimeCallback;
        private bool m_bInShowTime;

        private CSceneEffectManager()
        {
            m_bInShowTime = false;
        }

        public static CSceneEffectManager GetInstance()
        {
            if (null == s_Instance)
            {
                s_Instance = new CSceneEffectManager();
            }
            return s_Instance;
        }

        public void RegisterDefaultTimeCallback(OnSceneEffectCall callback)
        {
            // Removing first keeps a single copy; removing a delegate that is not in the chain
            // does nothing.
            m_DefaultTimeCallback -= callback;
            m_DefaultTimeCallback += callback;
        }

        public void RegisterShowTimeCallback(OnSceneEffectCall callback)
        {
            m_ShowTimeCallback -= callback;
            m_ShowTimeCallback += callback;
        }

        // 切换场景时清空
        public void UnRegisterAll()
        {
            m_DefaultTimeCallback = null;
            m_ShowTimeCallback = null;
            m_bInShowTime = false;
        }

        public bool IsInShowTime()
        {
            return m_bInShowTime;
        }

        public void CallDefaultEffect(float fTimeDuration)
        {
            // The flag changes before the callbacks run, so a callback that calls IsInShowTime
            // already sees the new state.
            m_bInShowTime = false;
            if (null != m_DefaultTimeCallback)
            {
                m_DefaultTimeCallback(fTimeDuration);
            }
        }

        public void CallShowTimeEffect(float fTimeDuration)
        {
            m_bInShowTime = true;
            if (null != m_ShowTimeCallback)
            {
                m_ShowTimeCallback(fTimeDuration);
            }
        }
    }
}
