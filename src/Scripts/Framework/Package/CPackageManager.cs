/*
 * Singleton that loads and caches one main asset per bundle path, using lower-cased paths as keys.
 * GetAssets returns a cached object, or records the callback and queues the path. Paths go at the
 * front of the queue in high mode and at the back otherwise. A loader takes paths through PopTask
 * and reports each result through OnTaskEnd, which stores the main asset and fires the queued
 * callbacks. While auto-recording is on, newly queued paths are counted so callers can show
 * progress from GetTotalResTaskCount and GetDoneResTaskRef.
 */
namespace ZaldaDor.Framework.Package
{
    using ZaldaDor.Framework.Misc;
    using ZaldaDor.Framework.Resource;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class CPackageManager
    {
        /// <summary>
        /// Recorded paths that have ended, or were dropped from the queue by ClearAll; reset by
        /// ResetAutoResRecord.
        /// </summary>
        private int m_nTaskEnd;
        /// <summary>
        /// Number of distinct paths first requested while m_bAutoTaskFlag was set.
        /// </summary>
        private int m_nTaskCnt;
        private bool m_bAutoTaskFlag;
        /// <summary>
        /// Pending paths; GetAssets inserts them and PopTask takes them from the front.
        /// </summary>
        private LinkedList<string> m_taskList;
        private Dictionary<string, stPackageInfo> m_dictionary;
        /// <summary>
        /// Paths counted in m_nTaskCnt that have not yet ended; only the keys matter, so each path
        /// is counted at most once.
        /// </summary>
        private Dictionary<string, int> m_DicAutoTask;
        private static CPackageManager s_Instance;

        private CPackageManager()
        {
            this.m_taskList = new LinkedList<string>();
            this.m_dictionary = new Dictionary<string, stPackageInfo>();
            this.m_bAutoTaskFlag = false;
            this.m_nTaskEnd = 0;
            this.m_nTaskCnt = 0;
            this.m_DicAutoTask = new Dictionary<string, int>();
        }

        /// <summary>
        /// Drops every pending task, counting each as ended for progress. It then destroys and
        /// forgets each cached entry that is neither protected nor running. Running entries are
        /// kept so OnTaskEnd still finds their record. Keys are gathered in a separate list because
        /// removing from the dictionary while enumerating it would invalidate the enumerator.
        /// </summary>
        public void ClearAll()
        {
            LinkedList<string>.Enumerator enumerator = this.m_taskList.GetEnumerator();
            while (enumerator.MoveNext())
            {
                this.SetResTaskEndRef(enumerator.Current);
            }
            this.m_taskList.Clear();
            LinkedList<string> list = new LinkedList<string>();
            Dictionary<string, stPackageInfo>.Enumerator enumerator2 = this.m_dictionary.GetEnumerator();
            while (enumerator2.MoveNext())
            {
                if (!IResourceManager.GetInstance().IfProtectedRes(enumerator2.Current.Key))
                {
                    if (enumPackageState.enumPackageState_Running != enumerator2.Current.Value.state)
                    {
                        if (null != enumerator2.Current.Value.result)
                        {
                            UnityEngine.Object.DestroyImmediate(enumerator2.Current.Value.result, true);
                            // Writing through Current.Value changes the stored entry because
                            // stPackageInfo is a class.
                            enumerator2.Current.Value.result = null;
                        }
                        list.AddLast(enumerator2.Current.Key);
                    }
                }
            }
            LinkedList<string>.Enumerator enumerator3 = list.GetEnumerator();
            while (enumerator3.MoveNext())
            {
                this.m_dictionary.Remove(enumerator3.Current);
            }
            list.Clear();
            list = null;
        }

        /// <summary>
        /// Returns true only if the path was cached. It then destroys that asset and removes the
        /// path from both the dictionary and the queue, ignoring protection and running state.
        /// </summary>
        public bool Clear(string path)
        {
            bool flag = false;
            path = path.ToLower();
            stPackageInfo info = null;
            if (this.m_dictionary.TryGetValue(path, out info))
            {
                flag = true;
                if (null != info.result)
                {
                    UnityEngine.Object.DestroyImmediate(info.result, true);
                    info.result = null;
                }
                this.m_dictionary.Remove(path);
                this.m_taskList.Remove(path);
            }
            return flag;
        }

        /// <summary>
        /// Removes queued paths and cached entries that func matches, skipping protected resources.
        /// Unlike ClearAll, running entries are not spared and removed queue entries are not
        /// counted as ended.
        /// </summary>
        public void ClearSpecial(Predicate<string> func)
        {
            CAlgorithmHelp.RemoveSpecial<string>(this.m_taskList, delegate (string pathQuote) {
                return func(pathQuote) && !IResourceManager.GetInstance().IfProtectedRes(pathQuote);
            });
            List<string> list = new List<string>();
            Dictionary<string, stPackageInfo>.Enumerator enumerator = this.m_dictionary.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (!IResourceManager.GetInstance().IfProtectedRes(enumerator.Current.Key) && func(enumerator.Current.Key))
                {
                    if (null != enumerator.Current.Value.result)
                    {
                        UnityEngine.Object.DestroyImmediate(enumerator.Current.Value.result, true);
                        enumerator.Current.Value.result = null;
                    }
                    list.Add(enumerator.Current.Key);
                }
            }
            for (int i = 0; i < list.Count; i++)
            {
                this.m_dictionary.Remove(list[i]);
            }
            list.Clear();
            list = null;
        }

        /// <summary>
        /// Takes the front path and marks it Waiting, creating an entry if the dictionary has none;
        /// returns null when the queue is empty.
        /// </summary>
        public string PopTask()
        {
            string key = null;
            if (this.m_taskList.Count != 0)
            {
                key = this.m_taskList.First.Value;
                this.m_taskList.RemoveFirst();
                stPackageInfo info = null;
                if (this.m_dictionary.TryGetValue(key, out info))
                {
                    info.state = enumPackageState.enumPackageState_Waitting;
                }
                else
                {
                    info = new stPackageInfo {
                        result = null,
                        state = enumPackageState.enumPackageState_Waitting
                    };
                    this.m_dictionary.Add(key, info);
                }
            }
            return key;
        }

        /// <summary>
        /// Returns null for an empty path. For a known path it returns the current result, which is
        /// null while loading. The callback runs at once if the asset is loaded; otherwise it is
        /// chained for OnTaskEnd.
        /// </summary>
        public UnityEngine.Object GetAssets(string path, OnResourceResult callBack, int userData)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            path = path.ToLower();
            UnityEngine.Object result = null;
            stPackageInfo info = null;
            if (this.m_dictionary.TryGetValue(path, out info) && (info != null))
            {
                result = info.result;
                if (null != info.result)
                {
                    if (callBack != null)
                    {
                        callBack(path, info.result, userData);
                    }
                }
                else if (callBack != null)
                {
                    // The lambda swaps in this caller's userData, because OnTaskEnd passes the
                    // entry's own m_userData to the whole chain.
                    info.m_callBackPtr += (resName, resObj, resUser) => callBack(resName, resObj, userData);
                }
                return result;
            }
            // First request for this path: create a Waiting entry with the caller's callback,
            // queue the path and return null.
            info = new stPackageInfo {
                result = null,
                state = enumPackageState.enumPackageState_Waitting,
                m_callBackPtr = callBack,
                m_userData = userData
            };
            this.m_dictionary.Add(path, info);
            // In high mode the path goes to the front, so PopTask hands it out next.
            if (IResourceManager.GetInstance().IfHighMode())
            {
                this.m_taskList.AddFirst(path);
            }
            else
            {
                this.m_taskList.AddLast(path);
            }
            this.AddResTaskRef(path);
            return result;
        }

        public static CPackageManager GetInstance()
        {
            if (s_Instance != null)
            {
                return s_Instance;
            }
            s_Instance = new CPackageManager();
            return s_Instance;
        }

        /// <summary>
        /// Paths not in the dictionary are ignored.
        /// </summary>
        public void SetAssetsState(string path, enumPackageState state)
        {
            stPackageInfo info = null;
            path = path.ToLower();
            if (this.m_dictionary.TryGetValue(path, out info))
            {
                info.state = state;
            }
        }

        /// <summary>
        /// Returns None for an empty or unknown path.
        /// </summary>
        public enumPackageState GetAssetsState(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return enumPackageState.enumPackageState_None;
            }
            path = path.ToLower();
            enumPackageState state = enumPackageState.enumPackageState_None;
            stPackageInfo info = null;
            if (this.m_dictionary.TryGetValue(path, out info))
            {
                state = info.state;
            }
            return state;
        }

        /// <summary>
        /// Counts the path as ended for progress, then creates an entry if it is missing. On
        /// success it loads every asset, keeps mainAsset and calls Unload(false), which frees the
        /// bundle but leaves the loaded objects alive. On failure the state becomes Failed with a
        /// null result. Either way the chained callbacks run with the entry's result.
        /// </summary>
        public void OnTaskEnd(string path, AssetBundleCreateRequest abResult)
        {
            this.SetResTaskEndRef(path);
            stPackageInfo info = null;
            if (!this.m_dictionary.TryGetValue(path, out info))
            {
                info = new stPackageInfo();
                this.m_dictionary.Add(path, info);
            }
            if ((abResult != null) && abResult.isDone && (abResult.assetBundle != null))
            {
                info.state = enumPackageState.enumPackageState_Success;
                abResult.assetBundle.LoadAllAssets();
                info.result = abResult.assetBundle.mainAsset;
                abResult.assetBundle.Unload(false);
            }
            else
            {
                info.state = enumPackageState.enumPackageState_Failed;
                info.result = null;
            }
            if (info.m_callBackPtr != null)
            {
                info.m_callBackPtr(path, info.result, info.m_userData);
            }
        }

        public void ResetAutoResRecord()
        {
            this.m_nTaskEnd = 0;
            this.m_nTaskCnt = 0;
        }

        public void BeginAutoResRecord()
        {
            this.m_bAutoTaskFlag = true;
        }

        public void EndAutoResRecord()
        {
            this.m_bAutoTaskFlag = false;
        }

        public int GetTotalResTaskCount()
        {
            return this.m_nTaskCnt;
        }

        public int GetDoneResTaskRef()
        {
            return this.m_nTaskEnd;
        }

        /// <summary>
        /// Example: after BeginAutoResRecord, new requests for "a" and "b" give m_nTaskCnt 2;
        /// OnTaskEnd for "a" then gives m_nTaskEnd 1.
        /// </summary>
        private void AddResTaskRef(string path)
        {
            if (this.m_bAutoTaskFlag && !this.m_DicAutoTask.ContainsKey(path))
            {
                this.m_nTaskCnt++;
                this.m_DicAutoTask.Add(path, 0);
            }
        }

        /// <summary>
        /// Only recorded paths are counted, and the key is removed so a second end for the same
        /// path is not counted again.
        /// </summary>
        private void SetResTaskEndRef(string path)
        {
            if (this.m_DicAutoTask.ContainsKey(path))
            {
                this.m_nTaskEnd++;
                this.m_DicAutoTask.Remove(path);
            }
        }

        /// <summary>
        /// Per-path record of the load state, the loaded object and the callback chain with its
        /// user value.
        /// </summary>
        private class stPackageInfo
        {
            public int m_userData;
            public UnityEngine.Object result;
            public enumPackageState state;
            public OnResourceResult m_callBackPtr;

            public stPackageInfo()
            {
                this.m_userData = 0;
                this.m_callBackPtr = null;
                this.result = null;
            }
        }
    }
}
