/*
 * Declares the URL get task completion callback, which passes path and long user data, and task
 * states from None 0 to Failed 4.
 */
namespace ZaldaDor.Framework.URL
{
    public delegate void OnUrlGetTaskDown(string path, long userData);

    public enum enumUrlState
    {
        enumUrlState_None       = 0,    // 无状态
        enumUrlState_Waitting   = 1,    // 等待状态
        enumUrlState_Running    = 2,    // 运行状态
        enumUrlState_Success    = 3,    // 加载成功
        enumUrlState_Failed     = 4     // 加载失败
    }
}
