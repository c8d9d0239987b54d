namespace ZaldaDor.Framework.Thread
{
    // 线程消息: OnBackGroundExcute/OnBackGroundExcuteEnd 在工作线程执行, OnEndExcute 回到主线程执行
    public class IThreadMsg
    {
        // 后台工作
        public virtual void OnBackGroundExcute()
        {
        }

        // 后台工作结束后, 仍在工作线程 (可存文件等)
        public virtual void OnBackGroundExcuteEnd()
        {
        }

        // 主线程 (CTimerCtrl.OnTick -> CThreadManager.OnUpdate)
        public virtual void OnEndExcute()
        {
        }
    }
}
