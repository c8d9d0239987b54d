/*
 * Runs IThreadMsg work off the main thread. PushMsg makes one background thread and blocking queue
 * per thread id on first use. That thread runs each message's background steps in push order and
 * puts the message on a shared done queue. OnUpdate then calls OnEndExcute for finished messages
 * on the calling thread. Exceptions in either step are logged without stopping the loops, and a
 * message whose background step threw still reaches OnEndExcute.
 */
namespace ZaldaDor.Framework.Thread
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    // 每个 enumThreadID 一个工作线程; 完成的消息排队, 由主线程 OnUpdate 调用其 OnEndExcute
    public class CThreadManager
    {
        private static CThreadManager s_Instance = null;
        private static readonly object s_InstanceLock = new object();

        private Dictionary<enumThreadID, BlockingCollection<IThreadMsg>> m_Workers;
        private ConcurrentQueue<IThreadMsg> m_DoneQueue;

        private CThreadManager()
        {
            m_Workers = new Dictionary<enumThreadID, BlockingCollection<IThreadMsg>>();
            m_DoneQueue = new ConcurrentQueue<IThreadMsg>();
        }

        public static CThreadManager GetInstance()
        {
            // The lock makes two first callers on different threads get the same instance.
            lock (s_InstanceLock)
            {
                if (null == s_Instance)
                {
                    s_Instance = new CThreadManager();
                }
                return s_Instance;
            }
        }

        public void PushMsg(enumThreadID id, IThreadMsg msg)
        {
            if (null == msg)
            {
                return;
            }
            BlockingCollection<IThreadMsg> queue;
            // Holding the lock keeps two threads from each starting a worker for the same id.
            lock (m_Workers)
            {
                if (!m_Workers.TryGetValue(id, out queue))
                {
                    queue = new BlockingCollection<IThreadMsg>();
                    m_Workers[id] = queue;
                    System.Threading.Thread worker = new System.Threading.Thread(() => WorkLoop(queue));
                    // A background thread does not keep the process running; it stays blocked in
                    // GetConsumingEnumerable waiting for more messages.
                    worker.IsBackground = true;
                    worker.Name = id.ToString();
                    worker.Start();
                }
            }
            // BlockingCollection accepts adds from any thread, so this needs no lock.
            queue.Add(msg);
        }

        // 主线程调用: 分发本帧之前已完成的消息
        public void OnUpdate()
        {
            // The count is read once, so messages enqueued during this dispatch wait for the next
            // call instead of lengthening this one.
            int count = m_DoneQueue.Count;
            IThreadMsg msg;
            while (0 < count-- && m_DoneQueue.TryDequeue(out msg))
            {
                try
                {
                    msg.OnEndExcute();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("[Thread] OnEndExcute: " + e);
                }
            }
        }

        private void WorkLoop(BlockingCollection<IThreadMsg> queue)
        {
            foreach (IThreadMsg msg in queue.GetConsumingEnumerable())
            {
                try
                {
                    msg.OnBackGroundExcute();
                    // The end step runs only when the background step did not throw.
                    msg.OnBackGroundExcuteEnd();
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("[Thread] OnBackGroundExcute: " + e);
                }
                // The message is queued even after an exception, so its end step still runs on the
                // main side.
                m_DoneQueue.Enqueue(msg);
            }
        }
    }
}
