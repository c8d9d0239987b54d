/*
 * Version check states in order: Init 0, CheckRemote 1, Updating 2 and Success 3. An unset
 * enumCheckState starts as Init, its zero value.
 */
using System;
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.URL;

namespace ZaldaDor.Framework.Version
{
    #region 枚举定义
    /// <summary>
    /// 检查状态
    /// </summary>
    public enum enumCheckState
    {
        enumCheckState_Init = 0,            // 初始状态
        enumCheckState_CheckRemote = 1,     // 开始检查服务器版本
        enumCheckState_Updating = 2,        // 正在更新中
        enumCheckState_Success = 3,         // 更新成功
    }
    #endregion
}
