/*
 * Wraps Monitor on a private object. Each Lock needs a matching UnLock on the same thread;
 * Monitor.Exit throws on a thread that does not hold the lock.
 */
namespace ZaldaDor.Framework.Thread
{
    // 线程锁 (可重入)
    public class CThreadLock
    {
        private readonly object m_Obj = new object();

        public void Lock()
        {
            System.Threading.Monitor.Enter(m_Obj);
        }

        public void UnLock()
        {
            System.Threading.Monitor.Exit(m_Obj);
        }
    }
}
