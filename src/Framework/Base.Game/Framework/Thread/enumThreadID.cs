/*
 * Thread IDs: web 0 and resource 1, then network receive 10 and send 11.
 */
namespace ZaldaDor.Framework.Thread
{
    public enum enumThreadID
    {
        enumThread_Web = 0,     // web线程
        enumThread_Res = 1,     // 加载线程
        enumThread_Receive = 10,// 网络接收线程
        enumThread_Send = 11,   // 网络发送线程
    }

}
