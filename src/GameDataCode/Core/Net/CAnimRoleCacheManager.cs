/*
 * Counts how many users each dance skeleton name has, ignoring letter case, through a lazily
 * created single instance. Push adds one use, and Pop removes one; when the last use is popped,
 * the entry is dropped and the resource manager's cache under "Model/skeleton/dance/" plus the
 * name is cleared. Clear empties all counts without clearing any resource cache.
 */
using ZaldaDor.Framework.Resource;

namespace ZaldaDor.Framework.Movie
{
    public class CAnimRoleCacheManager
    {
        private System.Collections.Generic.Dictionary<string, int> m_listCache;
        private static CAnimRoleCacheManager s_Instance;

        private CAnimRoleCacheManager()
        {
            m_listCache = new System.Collections.Generic.Dictionary<string,int>();
        }

        public static CAnimRoleCacheManager GetInstance()
        {
            if (null != s_Instance)
                return s_Instance;
            s_Instance = new CAnimRoleCacheManager();
            return s_Instance;
        }

        public void Push(string name)
        {
            if(string.IsNullOrEmpty(name))
                return;
            // Names are lower-cased in both Push and Pop, so "Idle" and "idle" share one count.
            name = name.ToLower();
            if(m_listCache.ContainsKey(name))
            {
                 m_listCache[name] ++;
            }
            else
            {
                m_listCache[name] = 1;
            }    
        }

        public void Pop(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;
            name = name.ToLower();
            int nTmp = 0;
            // Popping a name that was never pushed, or has already been released, does nothing.
            if (m_listCache.TryGetValue(name, out nTmp))
            {
                if (1 == nTmp)
                {
                    // The entry is removed before the cache is cleared, so a later Push of the
                    // same name starts again at 1.
                    m_listCache.Remove(name);

                    // 移除模型资源? 感觉不是很合适.
                    IResourceManager.GetInstance().ClearCache("Model/skeleton/dance/" + name);
                }
                else
                {
                    m_listCache[name]--;
                }
            }
        }

        public void Clear()
        {
            // Entries removed here never reach the cache-clearing branch in Pop.
            m_listCache.Clear();
        }
    }
    
}
