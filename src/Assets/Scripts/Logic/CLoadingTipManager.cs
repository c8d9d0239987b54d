/*
 * A single shared instance meant to supply loading tips, but GetTip returns an empty string on
 * every call, so callers always receive no tip text.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    /// <summary>
    /// 读条提示管理器
    /// </summary>
    public class CLoadingTipManager
    {
        private static CLoadingTipManager s_Instance;

        private CLoadingTipManager()
        { }

        /// <summary>
        /// Creates the instance on the first call and returns it on every later call.
        /// </summary>
        public static CLoadingTipManager GetInstance()
        {
            if (null != s_Instance)
            {
                return s_Instance;
            }

            s_Instance = new CLoadingTipManager();

            return s_Instance;
        }
        /// <summary>
        /// 获取一条提示
        /// </summary>
        /// <returns>当前总是返回空</returns>
        public string GetTip()
        {
            return string.Empty;
        }

    }
}
