/*
 * Downloads resource packages one at a time and loads them into asset bundles on the main thread,
 * driven by the package service's two queues. Update pops local tasks into the LoadLocalPkgRes
 * coroutine and pops download tasks into a CResourceMsg, which is pushed to a worker thread. The
 * message saves the bytes, retries once, records the version and then starts the same coroutine. A
 * static instance pointer lets the message and the static failure handler reset the shared state.
 * While the failure flag is set, both queues pause until the user confirms the failure box.
 */
using UnityEngine;
using System.Collections;
using System;

using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Package;
using ZaldaDor.Framework.Version;
using ZaldaDor.Framework.Thread;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.IO;
using ZaldaDor;

public class CResourceWWW : MonoBehaviour
{
    /// <summary>
    /// True while a LoadLocalPkgRes coroutine runs; Update pops another local task only when this
    /// is false.
    /// </summary>
    private bool m_bInCoroutine = false;
    /// <summary>
    /// 0 means no download is in flight, and 1 means a CResourceMsg has been pushed and its end
    /// callback has not yet reset the state; a new download starts only from 0.
    /// </summary>
    private int m_LoadingWWWState = 0;
    private static CResourceWWW s_Instance = null;
    /// <summary>
    /// While set, Update does nothing and further failures raise no new message box; the confirm
    /// handler clears it.
    /// </summary>
    private static bool s_bFailedFlag = false;

    /// <summary>
    /// Shows the download-failed confirm box at most once until it is confirmed; a null or empty
    /// path returns without setting the flag.
    /// </summary>
    public static void SetFailedFlag(string resPath)
    {
        if (s_bFailedFlag)
        {
            return;
        }
        if (string.IsNullOrEmpty(resPath))
        {
            return;
        }
        s_bFailedFlag = true;
        // tell user failed
        string message = CTextHelp.GetInstance().GetText("downloadFailed");
        // The "downloadFailed" text is used as a format string, with the path as argument {0}.
        message = string.Format(message, resPath);
        ZaldaDor.CMsgBoxControl.GetInstance().Push(ZaldaDor.enumMsgBoxType.enumMsgBox_Confirm, message, OnMsgBoxClkFailedCallBack, null);
    }
    /// <summary>
    /// Confirm handler: closes the network, clears the server tables and the resource cache, and
    /// returns to the "start" scene unless already there. Only then does it clear the flag and set
    /// the state to 0, so the queues resume.
    /// </summary>
    public static void OnMsgBoxClkFailedCallBack(bool bConfirmed, ZaldaDor.CDataArray userData)
    {
        ZaldaDor.CRoot.GetInstance().GetNetControl().Close();

        // clear cached
        ZaldaDor.Net.CNetMainLogic.ClearAllCachedServerTable();
        // clear resource
        IResourceManager.GetInstance().ClearCache();
        if (Application.loadedLevelName.CompareTo("start") != 0)
        {
            Application.LoadLevel("start");
        }
        s_bFailedFlag = false;

        if (null != s_Instance)
        {
            s_Instance.m_LoadingWWWState = 0;
        }
    }

	void Awake() 
    {
        m_LoadingWWWState = 0;
        m_bInCoroutine = false;
        // Awake and Start both set the singleton so that static callbacks can reach this instance;
        // OnDestroy nulls it, and every user checks for null.
        s_Instance = this;
	}

    void Start()
    {
        s_Instance = this;
    }
    void OnDestroy()
    {
        s_Instance = null;
    }
    void OnApplicationQuit()
    {
        CVersionDB.GetInstance().StopDB();
    }

    public static void DestroyResTask()
    {
        if (null != s_Instance)
        {
            s_Instance._OnCallDestroyResTask();
        }
    }
    private void _OnCallDestroyResTask()
    {
    }

	void Update () 
    {
        if (s_bFailedFlag)
        {
            return;
        }
        // While a download is in flight (state 1), only local package tasks keep running, still
        // one coroutine at a time.
        if (1 == m_LoadingWWWState)
        {
            CPkgResService resService = (CPkgResService)IResourceManager.GetInstance();
            if (!m_bInCoroutine)
            {
                string localResName = resService.PopLocalPkgTask();
                if (!string.IsNullOrEmpty(localResName))
                {
                    m_bInCoroutine = true;
                    StartCoroutine("LoadLocalPkgRes", localResName);
                }
            }
        }
        else if (0 == m_LoadingWWWState)
        {
            CPkgResService resService = (CPkgResService)IResourceManager.GetInstance();
            // check local queue
            if (!m_bInCoroutine)
            {
                string localResName = resService.PopLocalPkgTask();
                if (!string.IsNullOrEmpty(localResName))
                {
                    m_bInCoroutine = true;
                    StartCoroutine("LoadLocalPkgRes", localResName);
                }
            }
            // check download queue
            stWWWInfo wwwInfo = resService.PopWWWTask();
            if (null != wwwInfo)
            {
                m_LoadingWWWState = 1; //only when wwwState is stoped, Load Next Object
                LoadWWWRes(wwwInfo);
            }
        }
	}

#region Inner
    /// <summary>
    /// Carries one download: the background end validates and saves the bytes, and the main end
    /// retries, records the version and hands the file on.
    /// </summary>
    class CResourceMsg : CThreadMsgWebGet
    {
        public stWWWInfo m_wwwInfo = null;
        private bool m_bCanRetry = false;
        public CResourceMsg()
        {
            m_bCanRetry = true;
        }

        public override void OnBackGroundExcuteEnd()
        {
            bool bSave = false;
            // Saves only when the byte count equals m_orgSize exactly; for example, expecting 1000
            // bytes and receiving 998 writes nothing and marks the message failed.
            if (IsSuccess() && 0 < GetSize() && GetSize() == m_wwwInfo.m_orgSize)
            {
                // 保存资源
                if (CWriteVar.WriteFile("fitfundata/" + m_wwwInfo.m_resName, GetBuffer(), 0, GetSize(), true))
                {
                    bSave = true;
                }
            }
            if (!bSave)
            {// 失败
                SetFailded();
            }
        }
        public override void OnEndExcute()
        {
            // On the first failure it clears the failure, runs the base end handling, logs, and
            // requeues the same message on the web thread. Returning here keeps the state at 1, so
            // no other download starts. A second failure falls through because m_bCanRetry is now
            // false.
            if (!IsSuccess() && m_bCanRetry)
            {// try again
                m_bCanRetry = false;
                ResetFaildFlag();
                base.OnEndExcute();
                IHelp.GetLogManager().LogAuto("[Warning]:Try Resource Again:" + m_wwwInfo.m_resName);

                CThreadManager.GetInstance().PushMsg(enumThreadID.enumThread_Web, this);
                return;
            }
            // Load next obj
            if (null != s_Instance)
            {
                // Reset before the callbacks so that the next Update can pop the next download.
                s_Instance.m_LoadingWWWState = 0;
            }
            // Do Stuff
            if (IsSuccess())
            {// Apply Data
                // The remote version is stored only if the transaction begins; otherwise the file
                // is on disk but its version is not recorded.
                if (CVersionDB.GetInstance().BeginTransaction())
                {
                    CVersionDB.GetInstance().SetResInfo(m_wwwInfo.m_resName, m_wwwInfo.m_remoteVer);
                    CVersionDB.GetInstance().EndTransaction();
                }
                // For download-only tasks the callback gets the name and a null second argument in
                // both the success and the failure branch.
                if (m_wwwInfo.m_bOnlyDownload)
                {
                    if (null != m_wwwInfo.m_PtrCallBack)
                    {
                        m_wwwInfo.m_PtrCallBack(m_wwwInfo.m_resName, null, m_wwwInfo.m_UserDataCallBack);
                    }
                }
                else
                {
                    if (null != s_Instance)
                    {
                        s_Instance.m_bInCoroutine = true;
                        // The new file is loaded through the same coroutine that local tasks use.
                        s_Instance.StartCoroutine("LoadLocalPkgRes", m_wwwInfo.m_resName);
                    }
                }
            }
            else
            {
                IHelp.GetLogManager().LogAuto("[Warning]:Resource Download Failed:" + m_wwwInfo.m_resName);
                if (m_wwwInfo.m_bOnlyDownload)
                {
                    if (null != m_wwwInfo.m_PtrCallBack)
                    {
                        m_wwwInfo.m_PtrCallBack(m_wwwInfo.m_resName, null, m_wwwInfo.m_UserDataCallBack);
                    }
                }
                else
                {
                    string message = CTextHelp.GetInstance().GetText("downloadFailed");
                    message = string.Format(message, m_wwwInfo.m_resName);
                    ZaldaDor.CMsgManager.GetInstance().PushHint(message, false);// 静默能力
                    // Ends the package task with a null request so that the package manager can
                    // finish it.
                    CPackageManager.GetInstance().OnTaskEnd(m_wwwInfo.m_resName, null);
                }
            }
            base.OnEndExcute();
        }
    }
#endregion

#region Corotinue
    IEnumerator LoadLocalPkgRes(string resName)
    {
        byte[] bytesVal = CReadVar.ReadFile("fitfundata/" + resName);
        // A missing or empty file ends the task with a null request instead of building a bundle.
        if (null == bytesVal || 0 == bytesVal.Length)
        {
            CPackageManager.GetInstance().OnTaskEnd(resName, null);
        }
        else
        {
            AssetBundleCreateRequest result = AssetBundle.CreateFromMemory(bytesVal);
            // Yielding the create request suspends the coroutine until the bundle is built;
            // OnTaskEnd then receives the finished request.
            yield return result;
            CPackageManager.GetInstance().OnTaskEnd(resName, result);
            result = null;
        }

        bytesVal = null;
        // Clearing this lets Update start the next local load.
        m_bInCoroutine = false;

        // Forces a collection after the byte array reference is dropped.
        System.GC.Collect();
    }
#endregion

#region APIS
    private void LoadWWWRes(stWWWInfo wwwInfo)
    {
        string url = wwwInfo.m_resName;
        // The name is encoded and then prefixed with the base URL and the version folder; for
        // example, version 7 and "a b.pkg" give base + "7/a%20b.pkg".
        url = url.Replace(" ", "%20");// fix bugs for online load
        url = CResourceAdapter.GetInstance().GetBaseWWWUrl() + wwwInfo.m_remoteVer.ToString() + "/" + url;

        CResourceMsg msg = new CResourceMsg();
        msg.SetUrl(url);
        msg.m_wwwInfo = wwwInfo;
        CThreadManager.GetInstance().PushMsg(enumThreadID.enumThread_Res, msg);
    }
#endregion
}
