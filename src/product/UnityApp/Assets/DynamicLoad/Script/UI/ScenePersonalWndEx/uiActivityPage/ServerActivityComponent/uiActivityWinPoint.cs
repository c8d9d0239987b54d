#region 引用命名空间
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
#endregion


/// <summary>
/// 窗口类：<类功能描述>
/// </summary>
public class uiActivityWinPoint : uiMultiLevelTemplete
{
    #region 帧逻辑
    #endregion
}
