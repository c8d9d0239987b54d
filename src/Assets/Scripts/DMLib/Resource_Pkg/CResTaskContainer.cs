/*
 * Tracks a batch of resource downloads so progress can be reported as counts and bytes. Items are
 * kept in a dictionary keyed by lowercased path while they are pending. Push adds a new path to
 * the totals once. SetResult removes a pending item and adds it to the done counters, so done
 * values cannot exceed totals within one batch. Clear starts a new batch but keeps the separately
 * set all-packages size.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ZaldaDor.Framework.Resource
{
    /// <summary>
    /// 资源任务列表
    /// </summary>
    public class CResTaskItem
    {
        public int m_nFileSize;			//资源大小
        public string m_resPath;		//资源路径
    }

    /// <summary>
    /// 资源任务管理器
    /// </summary>
    public class CResTaskContainer
    {
        /// <summary>
        /// Holds only pending items, since SetResult removes each one as it completes.
        /// </summary>
        private Dictionary<string, CResTaskItem> m_array = null;	//资源任务缓存
        private int m_bytesDone;					//已下载大小
        private int m_bytesTotal;					//文件总大小
        /// <summary>
        /// Set only through SetResAllBytes; it is independent of the batch counters and survives
        /// Clear.
        /// </summary>
        private int m_bytesAll;						//所有资源包的大小
        private int m_nCountDone;					//已下载文件数
        private int m_nCountTotal;					//文件总个数
        
        public CResTaskContainer()
        {
            m_bytesDone = 0;
            m_bytesTotal = 0;
            m_nCountDone = 0;
            m_nCountTotal = 0;
            m_bytesAll = 0;
            m_array = new Dictionary<string, CResTaskItem>();
        }

        public void Push(string resPath)
        {
            // No size is set, so this item adds 1 to the count but 0 bytes.
            CResTaskItem DataInfo = new CResTaskItem();
            DataInfo.m_resPath = resPath;
            Push(DataInfo);
        }

        //计算需要下载的任务总个数 总大小
        public void Push(CResTaskItem taskItem)
        {
            if (null == taskItem || string.IsNullOrEmpty(taskItem.m_resPath))
            {
                return;
            }
            // The lowercased path is written back into the caller's item and used as the key.
            taskItem.m_resPath = taskItem.m_resPath.ToLower();
            // Duplicates are ignored. "A.pkg" followed by "a.pkg" counts once, with the first
            // item's size.
            if (!m_array.ContainsKey(taskItem.m_resPath))
            {
                m_array.Add(taskItem.m_resPath, taskItem);
                ++m_nCountTotal;
                m_bytesTotal += taskItem.m_nFileSize;
            }
        }

        /// <summary>设定所有资源包大小</summary>
        public void SetResAllBytes(int bytes)
        {
            m_bytesAll = bytes;
        }

        /// <summary>获取所有资源包字节数</summary>
        public int GetResAllBytes()
        {
            return m_bytesAll;
        }

        public void Clear()
        {
            m_bytesDone = 0;
            m_bytesTotal = 0;
            m_nCountDone = 0;
            m_nCountTotal = 0;
            m_array.Clear();
        }

        /// <summary> 获取总的任务数量</summary>
        public int GetTotalCount()
        {
            return m_nCountTotal;
        }

        /// <summary> 获取已经完成的任务数量</summary>
        public int GetDoneCount()
        {
            return m_nCountDone;
        }

        /// <summary> 获取已经完成任务的字节数</summary>
        public int GetBytesDone()
        {
            return m_bytesDone;
        }

        /// <summary> 获取任务总的字节数</summary>
        public int GetBytesTotal()
        {
            return m_bytesTotal;
        }

        // 完整包后置存储入口
        public void SetResult(string resPath, bool success)
        {
            CResTaskItem DataInfo = null;
            resPath = resPath.ToLower();
            // Unknown or already completed paths change nothing, so a repeated result is not
            // counted twice. An item counts as done whether success is true or false.
            if (m_array.TryGetValue(resPath, out DataInfo))
            {
                ++m_nCountDone;
                m_bytesDone += DataInfo.m_nFileSize;
                m_array.Remove(resPath);
            }
        }

        /// <summary> 获取未完成的任务</summary>
        public List<string> GetTaskNotDone()
        {
            // Returns null, not an empty list, when nothing is pending.
            if (0 == m_array.Count)
            {
                return null;
            }

            List<string> arrTask = new List<string>();
            foreach (var task in m_array)
            {
                arrTask.Add(task.Key);
            }
            return arrTask;
        }

    }
}
