/*
 * Tracks keys of pending tasks in a set. AddTask marks a key, IsProcessing tests it and RemoveTask
 * clears it. Adding a key twice keeps one entry, and removing an absent key does nothing.
 */
using System.Collections.Generic;

namespace ZaldaDor.Framework.Task
{
    // 任务控制器: 记录已发出请求、等待结果的任务(按键区分), 避免重复请求
    public class ITaskBase<T>
    {
        private HashSet<T> m_setProcessing = new HashSet<T>();

        public bool IsProcessing(T key)
        {
            return m_setProcessing.Contains(key);
        }

        public void AddTask(T key)
        {
            m_setProcessing.Add(key);
        }

        public void RemoveTask(T key)
        {
            m_setProcessing.Remove(key);
        }
    }
}
