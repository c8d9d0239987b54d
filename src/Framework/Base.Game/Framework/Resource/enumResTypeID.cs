/*
 * Declares the resource result callback, which passes name, Unity object and int user data, and
 * the load states. UnKnow is -1, so an unset enumResState is WaitToLoad, its 0.
 */
using System;

namespace ZaldaDor.Framework.Resource
{
    public delegate void OnResourceResult(string resName, UnityEngine.Object obj, int userData);

    public enum enumResState
    {
        enumResState_UnKnow = -1,       // 未知状态
        enumResState_WaitToLoad = 0,    // 等待加载
        enumResState_Loading = 1,       // 正在加载中
        enumResState_InMemory = 2,      // 资源对象已经在内存中
        enumResState_NotExist = 3       // 资源不存在
    }
}
