/*
 * Loads text assets by path and hands each non-empty one to the subclass's OnLoad, together with
 * an integer the caller supplies. PushTask loads from Resources immediately in both modes. When
 * the package system is in use, PushTask also records a task, one per distinct path, that IsReady
 * advances by polling the resource manager. A task is done once its asset is found in memory, is
 * reported as not existing, or arrives through the asynchronous callback. In package mode OnLoad
 * can therefore run for the same path once from Resources and again from the package.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Framework
{
    public abstract class ITextBase
    {
        private class CTextTask
        {
            public string m_path;
            public int    m_userData;
            public bool   m_done;

            public CTextTask()
            {
                m_userData  = 0;
                m_path      = string.Empty;
                m_done      = false;
            }
        }

        protected ITextBase()
        {
            m_listTextTask      = new List<CTextTask>();
        }

        /// <summary>
        /// Returns false on any call where some task was still pending, even if that task finishes
        /// during the call. For example, a single task found InMemory is marked done here, this
        /// call returns false, and the next call returns true.
        /// </summary>
        public bool IsReady()
        {
            // 非ab资源情况下直接返回正常
            if (CResourceAdapter.GetInstance().IfUsePkgSystem())
            {
                bool bReady = true;
                for (int i = 0; i < m_listTextTask.Count; ++i)
                {
                    if (!m_listTextTask[i].m_done)
                    {
                        bReady = false;

                        enumResState eResState = (enumResState)IResourceManager.GetInstance().GetResState(m_listTextTask[i].m_path);
                        switch (eResState)
                        {
                            case enumResState.enumResState_InMemory:
                                {
                                    m_listTextTask[i].m_done = true;
                                    TextAsset texAsset = IResourceManager.GetInstance().CreateResource(m_listTextTask[i].m_path, true) as TextAsset;
                                    if (null != texAsset)
                                    {
                                        if (null != texAsset.text
                                            && 0 < texAsset.text.Length)
                                        {
                                            OnLoad(texAsset, m_listTextTask[i].m_userData);
                                        }
                                    }
                                }
                                break;
                            case enumResState.enumResState_UnKnow:
                                {
                                    // Passes the task index as user data so that _OnResLoadEnd can
                                    // find the task. The index stays valid because tasks are only
                                    // ever appended.
                                    IResourceManager.GetInstance().CreateResource(m_listTextTask[i].m_path, true, _OnResLoadEnd, i);
                                }
                                break;
                            case enumResState.enumResState_NotExist:
                                m_listTextTask[i].m_done = true;
                                break;
                        }

                        
                    }
                }

                return bReady;
            }

            // 非ab的情况
            return true;
        }

        protected void PushTask(string configPath, int userData = 0)
        {
            if (CResourceAdapter.GetInstance().IfUsePkgSystem())
            {
                for (int i = 0; i < m_listTextTask.Count; ++i)
                {
                    // A repeated path returns here, before any loading happens.
                    if (0 == string.Compare(m_listTextTask[i].m_path, configPath))
                    {
                        return;
                    }
                }

                
                LoadFromLocal(configPath, userData);
                
                CTextTask textTask = new CTextTask();
                textTask.m_path = configPath;
                textTask.m_done = false;
                textTask.m_userData = userData;
                m_listTextTask.Add(textTask);

            }
            else
            {
                LoadFromLocal(configPath, userData);
            }
        }

#region Pacakge stuff
        // ab加载的结束回调
        private void _OnResLoadEnd(string resName, UnityEngine.Object obj, int userData)
        {
            int nConfigUserData = 0;
            // userData is a task index. An out-of-range value logs an error, and OnLoad then
            // receives 0 as its user data.
            if (0 <= userData && m_listTextTask.Count > userData)
            {
                nConfigUserData = m_listTextTask[userData].m_userData;
                m_listTextTask[userData].m_done = true;
            }
            else
            {
                IHelp.GetLogManager().LogError("ITextBase._OnResLoadEnd ERROR => " + resName);
            }

            // This is a direct cast: a null obj stays null and is ignored, while a non-text object
            // throws InvalidCastException.
            TextAsset texAsset = (TextAsset)obj;
            if (null != texAsset)
            {
                // 资源加载完成
                if (null != texAsset.text
                    && 0 < texAsset.text.Length)
                {
                    OnLoad(texAsset, nConfigUserData);
                }

                // 检查引用
                IResourceManager.GetInstance().ClearCache(resName);
            }
        }
#endregion

#region Resources stuff
        // 从本地加载
        protected void LoadFromLocal(string configPath, int userData)
        {
            // Resources.Load takes a path relative to a Resources folder, without the file
            // extension. The asset is unloaded right after OnLoad returns.
            TextAsset texAsset = Resources.Load(configPath) as TextAsset;
            if (null != texAsset)
            {
                // 资源加载完成
                if (null != texAsset.text
                    && 0 < texAsset.text.Length)
                {
                    OnLoad(texAsset, userData);
                }

                // 清除数据
                Resources.UnloadAsset(texAsset);
            }
            else
            {
                IHelp.GetLogManager().LogError("ITextBase Not Exist =>" + configPath);
            }
        }
#endregion
        /// <summary>
        /// Every caller shown here ignores the return value.
        /// </summary>
        protected abstract bool OnLoad(TextAsset texAsset, int userData);

        

        /// <summary>
        /// One entry per distinct path; an entry's index is the user data for the load callback.
        /// </summary>
        List<CTextTask> m_listTextTask;
    }
}
