/*
 * Serves resources in asset-package mode. A name goes through the package manager and version
 * database when, lowercased, it starts with one of the web prefixes and with none of the exception
 * prefixes. Every other name is delegated to an embedded CEditorResService. Until CVersionManager
 * reports done, CreateResource parks requests in a cached task list. PopAsyncTask, which is
 * expected to be called repeatedly, replays one cached request per call. It then takes one task
 * from the package manager and puts it on the download queue if the remote version is newer or the
 * file is missing, otherwise on the local-package queue. PopWWWTask and PopLocalPkgTask hand those
 * queues to a consumer and mark each entry Running. A CResTaskContainer tracks batch downloads so
 * progress can be reported.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Version;
using ZaldaDor.Framework.Package;
using System;

namespace ZaldaDor.Framework.Resource
{
/// <summary>
/// AB包系统,资源管理器
/// </summary>
    public class CPkgResService : IResourceManager
    {
        /// <summary>
        /// Holds requests made before the version data was ready. A request counts as a duplicate
        /// only when name, callback and userData all match.
        /// </summary>
        private LinkedList<stBeforeDataBaseTask> m_taskListCached;
        /// <summary>
        /// FIFO download queue; it is appended to here and drained one entry at a time by
        /// PopWWWTask.
        /// </summary>
        private LinkedList<stWWWInfo> m_wwwTaskList;
        /// <summary>
        /// Holds lowercased names of packages already present on disk, drained by PopLocalPkgTask.
        /// </summary>
        private LinkedList<string> m_localPkgList;
        /// <summary>
        /// Set by StartFullDownLoadTask. It is cleared once every tracked task has a result, or
        /// when StopDownLoadTask runs.
        /// </summary>
        private bool m_bFullDownMode;
        private CEditorResService m_localSystem;
        private CResTaskContainer m_curResTask;

        public CPkgResService()
        {
            m_curResTask = new CResTaskContainer();
            m_bFullDownMode = false;
            // This is a private instance, separate from the IResourceManager singleton, and it
            // serves every name that IfWWWRes rejects.
            m_localSystem = new CEditorResService();
            m_taskListCached = new LinkedList<stBeforeDataBaseTask>();
            m_wwwTaskList = new LinkedList<stWWWInfo>();
            m_localPkgList = new LinkedList<string>();

            // The order does not matter, because IfWWWRes returns true on the first prefix that
            // matches.
            m_listWWWResPath = new List<string>();
            m_listWWWResPath.Add("sound/");
            m_listWWWResPath.Add("soundinfo/");
            m_listWWWResPath.Add("modelitems/");
            m_listWWWResPath.Add("model/skeleton/dance/");
            m_listWWWResPath.Add("camera/");
            m_listWWWResPath.Add("text/");
            m_listWWWResPath.Add("props/");
            m_listWWWResPath.Add("texture/achievement/");
            m_listWWWResPath.Add("texture/title/");
            m_listWWWResPath.Add("scene/");

            // Exception prefixes are checked before the web prefixes. For example,
            // "modelitems/1/02/00005" is served locally even though "modelitems/" is a web prefix.
            m_listWWWResPathExcept = new List<string>();
            // 默认值音效
            m_listWWWResPathExcept.Add("sound/00002");
            // 默认值裙子
            m_listWWWResPathExcept.Add("modelitems/1/02/00005");
            // 默认值T恤
            m_listWWWResPathExcept.Add("modelitems/1/07/00038");
            // 默认值男裤子
            m_listWWWResPathExcept.Add("modelitems/1/13/00002");
            // 默认值鞋子
            m_listWWWResPathExcept.Add("modelitems/1/15/00007");
            // 默认值裙子
            m_listWWWResPathExcept.Add("modelitems/2/02/00004");
            // 默认值T恤
            m_listWWWResPathExcept.Add("modelitems/2/07/00019");
            // 默认值女裤子
            m_listWWWResPathExcept.Add("modelitems/2/13/00029");
            // 默认值鞋子
            m_listWWWResPathExcept.Add("modelitems/2/15/00003");
        }

        public override void ClearSpecialCache(Predicate<string> func)
        {
            // A null predicate clears nothing anywhere.
            if (null == func)
            {
                return;
            }

            // Queued downloads and local-package tasks are dropped only if the predicate matches
            // and the name is not protected. The package manager and the local system receive the
            // raw predicate without the protection filter.
            ZaldaDor.Framework.Misc.CAlgorithmHelp.RemoveSpecial<stWWWInfo>(m_wwwTaskList, delegate(stWWWInfo pathQuote)
            {
                return func(pathQuote.m_resName) && !IResHelp.GetInstance().IfProtectedRes(pathQuote.m_resName);
            }
            );

            ZaldaDor.Framework.Misc.CAlgorithmHelp.RemoveSpecial<string>(m_localPkgList, delegate(string pathQuote)
            {
                return func(pathQuote) && !IResHelp.GetInstance().IfProtectedRes(pathQuote);
            }
            );

            CPackageManager.GetInstance().ClearSpecial(func);
            m_localSystem.ClearSpecialCache(func);
        }

        // 强制清除AB包资源
        public override void ClearCache()
        {
            // The package manager and local caches are cleared unconditionally, and only
            // pre-database tasks for protected names survive. Both work queues are emptied
            // afterwards, including entries for protected names.
            CPackageManager.GetInstance().ClearAll();
            m_localSystem.ClearCache();

            ZaldaDor.Framework.Misc.CAlgorithmHelp.RemoveSpecial<stBeforeDataBaseTask>(m_taskListCached, delegate(stBeforeDataBaseTask pathQuote)
            {
                return !IResHelp.GetInstance().IfProtectedRes(pathQuote.m_resName);
            }
            );

            m_wwwTaskList.Clear();
            m_localPkgList.Clear();

            CResourceWWW.DestroyResTask();

            // Runs a full managed collection after the references above are dropped.
            GC.Collect();
        }

        public override bool ClearCache(string path)
        {
            // Only the first 21 characters are compared with the exception list, so only
            // exceptions exactly 21 characters long can match. For example,
            // "ModelItems/1/02/00005_a" cuts down to "modelitems/1/02/00005" and returns true
            // without clearing anything. "sound/00002", at 11 characters, never matches here.
            string resPath = path.ToLower();
            if (21 <= resPath.Length)
            {
                resPath = resPath.Substring(0, 21);
                if (m_listWWWResPathExcept.Contains(resPath))
                {
                    return true;
                }
            }

            // Each of the four removals is assigned before the results are ORed, so all of them
            // run, and the method returns true if any of them removed something.
            bool bRtn1 = CPackageManager.GetInstance().Clear(path);
            bool bRtn2 = m_localSystem.ClearCache(path);

            // The queues hold lowercased names, so the path is lowercased only for those
            // comparisons. The package manager and local system above receive the original casing.
            path = path.ToLower();
            bool bRtn3 = ZaldaDor.Framework.Misc.CAlgorithmHelp.RemoveSpecial<string>(m_localPkgList, delegate(string pathQuote) 
            { 
                return 0 == path.CompareTo(pathQuote); 
            }
            );

            bool bRtn4 = ZaldaDor.Framework.Misc.CAlgorithmHelp.RemoveSpecial<stWWWInfo>(m_wwwTaskList, delegate(stWWWInfo wwwQuote)
            {
                return 0 == path.CompareTo(wwwQuote.m_resName);
            }
            );
            
            return bRtn1 || bRtn2 || bRtn3 || bRtn4;
        }

        // 资源管理器同步创建资源
        public override Texture2D GetTexture(string texPath)
        {
            return CreateResource(texPath, false) as Texture2D;
        }

        // 资源管理器同步创建资源
        public override AudioClip GetAudioClip(string soundPath)
        {
            return CreateResource(soundPath, false) as AudioClip;
        }

        // 资源管理器同步创建资源
        public override AnimationClip GetAnimationClip(string animPath)
        {
            // Loads the prefab and returns the default clip of its Animation component. The result
            // is null if the prefab is missing or has no Animation.
            GameObject prefab = GetGameObj(animPath);
            if ((null == prefab) || (null == prefab.GetComponent<Animation>()))
            {
                return null;
            }

            return prefab.GetComponent<Animation>().clip;
        }

        // 资源管理器同步创建资源
        public override GameObject GetGameObj(string prefabPath)
        {
            return CreateResource(prefabPath, false) as GameObject;
        }

        // 获取资源当前状态
        public override enumResState GetResState(string sourcePath)
        {
            // Uses the same prefix rule as CreateResource, so the state comes from whichever
            // system would actually load the name.
            if (IfWWWRes(sourcePath))
            {
                return (enumResState)CPackageManager.GetInstance().GetAssetsState(sourcePath);
            }
            else
            {
                return m_localSystem.GetResState(sourcePath);
            }
        }

        // 预下载资源
        // 仅在资源可供下载情况下，发出下载请求
        // 下载完成后并不会做资源加载的动作，遂在未来某时刻需要加载该资源时，将立即开始加载过程。
        public override void PrepareResource(string sourcePath, OnResourceResult callBack, int userData)
        {
            // With an empty path, or before the version data is ready, the callback fires at once
            // with a null object and nothing is queued.
            if (string.IsNullOrEmpty(sourcePath) || !CVersionManager.GetInstance().IfDone())
            {
                if (null != callBack)
                {
                    callBack(sourcePath, null, userData);
                }
                return;
            }

            string resPath = sourcePath.ToLower();
            if (IfWWWRes(sourcePath))
            {
                DBResInfo resInfo = CVersionDB.GetInstance().GetResInfo(resPath);
                // Nothing is queued when the database has no record, or when the local version is
                // at least the remote one and the file exists under "fitfundata/". For example,
                // local 3 and remote 3 with the file present gives an immediate callback, while
                // local 2 and remote 3 queues a download.
                if (null == resInfo || (resInfo.m_nLocalVersion >= resInfo.m_nRemoteVersion &&
                    ZaldaDor.Framework.IO.CIOVar.IsFileExist("fitfundata/" + resPath)))
                {//本地版本大于等于服务器且文件本地存在
                    if (null != callBack)
                    {
                        callBack(sourcePath, null, userData);
                    }
                    return;
                }

                //远程云端资源下载
                stWWWInfo data = new stWWWInfo();
                data.m_resName = resPath;
                data.m_remoteVer = resInfo.m_nRemoteVersion;
                data.m_orgSize = resInfo.m_nFileSize;
                data.m_bOnlyDownload = true;
                // The callback and userData ride along in the queue entry, so whoever pops it with
                // PopWWWTask is the one who invokes them.
                data.m_PtrCallBack = callBack;
                data.m_UserDataCallBack = userData;
                m_wwwTaskList.AddLast(data);
            }
            else
            {
                m_localSystem.PrepareResource(sourcePath, callBack, userData);
            }
        }

        // 资源管理器创建资源(包括同步方式和异步方式)
        public override UnityEngine.Object CreateResource(string sourcePath, bool bAsync, OnResourceResult callBack, int userData)
        {
            // The web/local split needs the version data, so until it is ready requests are either
            // satisfied locally or deferred.
            if (!CVersionManager.GetInstance().IfDone())
            {//数据库尚未准备完成 ，开始创建任务加载资源
                // A synchronous call first tries the local system and returns at once if that
                // finds the asset.
                if (!bAsync)
                {
                	//同步情况下先试着从编辑模式取出一次资源
                    UnityEngine.Object newObj1 = m_localSystem.CreateResource(sourcePath, bAsync, callBack, userData);
                    if (null != newObj1)
                    {
                        return newObj1;
                    }
                }

                //资源存在列表内，同样地址如果存在就不返回Object
                bool bAlreadyExist = false;
                string resPath = sourcePath.ToLower();
                // Names are compared lowercased, and the callback and userData must also match.
                // The same name with a different callback therefore gets its own entry.
                foreach (var task in m_taskListCached)
                {
                    if (task.m_resName.CompareTo(resPath) == 0 && task.m_callBack == callBack && task.m_userData == userData)
                    {
                        bAlreadyExist = true;
                        break;
                    }
                }

                if (!bAlreadyExist)
                {
                    //暂存到资源任务表
                    stBeforeDataBaseTask orginTask = new stBeforeDataBaseTask();
                    orginTask.m_resName = resPath;
                    orginTask.m_callBack = callBack;
                    orginTask.m_userData = userData;

                    m_taskListCached.AddLast(orginTask);
                }

                // Null comes back even for synchronous calls here. The caller gets the asset later
                // through its callback, when PopAsyncTask replays the request.
                return null;
            }

            if (IfWWWRes(sourcePath))
            {
                // The package manager takes the callback and may return null while the asset is
                // still loading.
                return CPackageManager.GetInstance().GetAssets(sourcePath, callBack, userData);
            }
            else
            {
                return m_localSystem.CreateResource(sourcePath, bAsync, callBack, userData);
            }
        }

        public override string PopAsyncTask()
        {
            // Nothing is dispatched until the version data is ready, so cached requests wait.
            if (!CVersionManager.GetInstance().IfDone())
            {
                return null;
            }

            // Replays one cached request per call, always as async. Because the version data is
            // ready by this point, CreateResource routes it instead of caching it again.
            if (m_taskListCached.Count != 0)
            {
                stBeforeDataBaseTask resTask = m_taskListCached.First.Value;
                CreateResource(resTask.m_resName, true, resTask.m_callBack, resTask.m_userData);
                m_taskListCached.RemoveFirst();
            }

            // Each call handles at most one package task. When there is one, the method returns
            // null without popping the local system's queue, which is reached only when the
            // package manager has nothing pending.
            string AsyncTask = CPackageManager.GetInstance().PopTask();
            if (AsyncTask != null)
            {
                AsyncTask = AsyncTask.ToLower();
                DBResInfo resInfo = CVersionDB.GetInstance().GetResInfo(AsyncTask);
                if (resInfo != null)
                {
                    // Needs a download if the remote version is newer or the file is missing
                    // locally. Otherwise the package can be loaded from disk.
                    if (resInfo.m_nLocalVersion < resInfo.m_nRemoteVersion ||
                        !ZaldaDor.Framework.IO.CIOVar.IsFileExist("fitfundata/" + AsyncTask))
                    {
                        //远程云端资源下载
                        stWWWInfo info = new stWWWInfo();
                        info.m_resName = AsyncTask;
                        info.m_remoteVer = resInfo.m_nRemoteVersion;
                        info.m_orgSize = resInfo.m_nFileSize;
                        m_wwwTaskList.AddLast(info);
                    }
                    else
                    {
                        m_localPkgList.AddLast(AsyncTask);
                    }
                }
                else
                {
                    // A package with no database record is treated as locally available.
                    m_localPkgList.AddLast(AsyncTask);
                }
                return null;
            }

            return m_localSystem.PopAsyncTask();
        }

        /// <summary> 完整下载相关</summary>
        public void SetFullDownResult(string resName, bool Success)
        {
            // Names not tracked by the container are ignored. When the done count reaches the
            // total (for example the third success out of 3), full-download mode ends.
            m_curResTask.SetResult(resName, Success);
            if (m_curResTask.GetDoneCount() == m_curResTask.GetTotalCount())
            {
                m_bFullDownMode = false;
            }
        }

        /// <summary> 获取下载的数量</summary>
        public void GetFullDownInfo(ref int curBytes, ref int totalBytes)
        {
            // Both values are sums of tracked file sizes. The done value grows only as results are
            // recorded.
            curBytes = m_curResTask.GetBytesDone();
            totalBytes = m_curResTask.GetBytesTotal();
        }

        /// <summary> 判断是否在完整下载模式</summary>
        public bool IfFullDownMode()
        {
            return m_bFullDownMode;
        }

        public CResTaskContainer GetCurTask()
        {
            return m_curResTask;
        }

        public void StopDownLoadTask()
        {
            // For each unfinished name, the first queued download with that name is removed.
            // Downloads already popped, and queued entries for other names, are left alone.
            List<string> NotDone = m_curResTask.GetTaskNotDone();
            if (null != NotDone && NotDone.Count > 0)
            {
                for (int i = 0; i < NotDone.Count; ++i)
                {
                    foreach (var itm in m_wwwTaskList)
                    {
                        if (itm.m_resName.CompareTo(NotDone[i]) == 0)
                        {//清理
                            // Breaking right after Remove is needed because the foreach enumerator
                            // becomes invalid once the list changes.
                            m_wwwTaskList.Remove(itm);
                            break;
                        }
                    }
                }
            }

            // Resets the counts and pending items. The all-packages byte total is not reset by
            // Clear.
            m_curResTask.Clear();
            m_bFullDownMode = false;
        }

        /// <summary>
        /// Records success regardless of the loaded object, and userData is ignored.
        /// </summary>
        private void _OnDownLoadTaskResult(string resName, UnityEngine.Object obj, int userData)
        {
            SetFullDownResult(resName, true);
        }

        /// <summary>开始任务列表的预下载</summary>
        public void StartDownLoadTask(List<string> listData)
        {
            // A null or empty list leaves the current batch running.
            if (null == listData || 0 == listData.Count)
            {
                return;
            }

            // Any previous batch is stopped first, and its unfinished downloads are taken off the
            // queue.
            StopDownLoadTask();
            for (int i = 0; i < listData.Count; ++i)
            {
                string resName = listData[i].ToLower();
                DBResInfo resInfo = CVersionDB.GetInstance().GetResInfo(resName);
                // Up-to-date or unknown resources are pushed by name only, with a size of 0, and
                // marked done. They raise both counts but neither byte total.
                if (null == resInfo || (resInfo.m_nLocalVersion >= resInfo.m_nRemoteVersion &&
                    ZaldaDor.Framework.IO.CIOVar.IsFileExist("fitfundata/" + resName)))
                {//本地版本大于等于服务器且文件本地存在
                    m_curResTask.Push(resName);
                    m_curResTask.SetResult(resName, true);
                    continue;
                }

                CResTaskItem DataInfo = new CResTaskItem();
                DataInfo.m_nFileSize = resInfo.m_nFileSize;
                DataInfo.m_resPath = resName;

                m_curResTask.Push(DataInfo);

                // A package that is already known (not None and not Failed) counts as done without
                // a second download. Its size still goes into both byte totals.
                enumPackageState state = CPackageManager.GetInstance().GetAssetsState(resName);
                if (enumPackageState.enumPackageState_None != state && 
                    enumPackageState.enumPackageState_Failed != state)
                {//pkg已经知道该文件，不用重复下载了
                    m_curResTask.SetResult(resName, true);
                    continue;
                }

                //远程云端资源下载
                stWWWInfo data = new stWWWInfo();
                data.m_resName = resName;
                data.m_remoteVer = resInfo.m_nRemoteVersion;
                data.m_orgSize = resInfo.m_nFileSize;
                data.m_bOnlyDownload = true;
                // Unlike the full download below, this batch does not set full-download mode.
                // Completions only update the container.
                data.m_PtrCallBack = _OnDownLoadTaskResult;
                m_wwwTaskList.AddLast(data);
            }
            
        }

        /// <summary>开始完整资源预下载任务</summary>
        public void StartFullDownLoadTask(List<DBResInfoFull> listData)
        {
            if (null == listData || 0 == listData.Count)
            {
                return;
            }

            // Only the tracking is reset; downloads already queued stay, and the new entries are
            // appended after them.
            m_curResTask.Clear();

            for (int i = 0; i < listData.Count; ++i)
            {
                DBResInfoFull resInfo = listData[i];
                //远程云端资源下载
                stWWWInfo data = new stWWWInfo();
                // Every entry is queued without checking local versions or package state.
                data.m_resName = resInfo.m_strFilePath;
                data.m_remoteVer = resInfo.m_nRemoteVersion;
                data.m_orgSize = resInfo.m_nFileSize;
                data.m_bOnlyDownload = true;
                data.m_PtrCallBack = _OnDownLoadTaskResult;
                m_wwwTaskList.AddLast(data);

                //任务列表
                CResTaskItem DataInfo = new CResTaskItem();
                DataInfo.m_nFileSize = resInfo.m_nFileSize;
                DataInfo.m_resPath = resInfo.m_strFilePath;

                m_curResTask.Push(DataInfo);

                resInfo = null;
            }
            // Assigning null to the parameter does not affect the caller's list.
            listData = null;

            m_bFullDownMode = true;
        }

        /// <summary>弹出web任务</summary>
        public stWWWInfo PopWWWTask()
        {
            if (0 == m_wwwTaskList.Count)
            {
                return null;
            }

            stWWWInfo info = m_wwwTaskList.First.Value;
            // The package is marked Running before it leaves the queue, so state queries stop
            // reporting it as not started.
            CPackageManager.GetInstance().SetAssetsState(info.m_resName, enumPackageState.enumPackageState_Running);
            m_wwwTaskList.RemoveFirst();
            return info;
        }

        /// <summary>弹出本地pkg任务</summary>
        public string PopLocalPkgTask()
        {
            if (0 == m_localPkgList.Count)
            {
                return null;
            }
            string resName = m_localPkgList.First.Value;
            // Same hand-off as PopWWWTask, for packages that are already on disk.
            CPackageManager.GetInstance().SetAssetsState(resName, enumPackageState.enumPackageState_Running);
            m_localPkgList.RemoveFirst();
            return resName;
        }

        public override void DoResourceCoroutine(string resName)
        {
            m_localSystem.DoResourceCoroutine(resName);
        }

        /// <summary>
        /// Holds a request captured before the version data was ready; m_resName is stored
        /// lowercased.
        /// </summary>
        private class stBeforeDataBaseTask
        {
            public string m_resName;
            public OnResourceResult m_callBack;
            public int m_userData;

            public stBeforeDataBaseTask()
            {
                m_callBack = null;
                m_userData = 0;
            }
        }
        
        /// <summary>
        /// For example, "Sound/00002x" lowercases to a name starting with the exception
        /// "sound/00002" and gives false. "sound/00003" matches "sound/" and gives true, and "ui/x"
        /// matches nothing and gives false.
        /// </summary>
        private bool IfWWWRes(string resName)
        {
            resName = resName.ToLower();
            for (int i = 0; i < m_listWWWResPathExcept.Count; ++i)
            {
                if (resName.StartsWith(m_listWWWResPathExcept[i]))
                {
                    return false;
                }
            }

            for (int i = 0; i < m_listWWWResPath.Count; ++i)
            {
                if (resName.StartsWith(m_listWWWResPath[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Both lists are filled once in the constructor and never changed afterwards.
        /// </summary>
        private List<string> m_listWWWResPath = null;
        private List<string> m_listWWWResPathExcept = null;
		
    }
}
