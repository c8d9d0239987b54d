/*
 * Decides whether any listed resources still need downloading and drives the full-download flow.
 * ExistNeedLoadRes is meant to be polled; it scans the version database at most once per
 * Common.FULL_DOWN_CHECK_FREQUENCY seconds and keeps the answer in static flags.
 * RequestStartFullDownProc fills the static pending-task and icon lists, then either announces
 * completion or shows a confirm box. OnMsgBoxClkCallBack consumes those lists, tears down the
 * current role and scene, starts the package download and switches to the loading level, so the
 * request must run before the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Version;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Net;

namespace ZaldaDor.Logic
{
    public class CFullDownController
    {
        //cached
        static List<DBResInfoFull> s_cachedTask = null;
        /// <summary>
        /// Lower-case icon paths of gifts the player can still claim; they are kept out of the
        /// pending list and created separately before the download starts.
        /// </summary>
        static List<string> s_cachedICON = null;

        /// <summary>
        /// Starts at the full interval so the first non-forced call scans immediately.
        /// </summary>
        static float s_timeSinceLastChecked = Common.FULL_DOWN_CHECK_FREQUENCY;
        /// <summary>
        /// Set once a scan finds nothing left; while true the early return below skips every
        /// further database scan.
        /// </summary>
        static bool s_fullAll = false;
        /// <summary>
        /// True while the confirm box is open, so polling returns the last answer instead of
        /// rescanning.
        /// </summary>
        static bool s_InMsgBoxState = false;

        public static bool ExistNeedLoadRes(bool bForce)
        {
            //###Please Notice: only compare local database with solid file!!!
            //###Keep the CPU and resource IO as low as possible!!!
            if (s_InMsgBoxState)
            {
                return !s_fullAll;
            }
            if (s_fullAll)
            {
                return false;
            }

            // A forced call scans at once and, like a timed scan, restarts the interval from zero.
            s_timeSinceLastChecked += Time.deltaTime;
            if (bForce || s_timeSinceLastChecked >= Common.FULL_DOWN_CHECK_FREQUENCY)
            {
                s_timeSinceLastChecked = 0.0f;
                List<DBResInfoFull> needLoadWhole = CVersionDB.GetInstance().GetNeedLoadResourceArray();
                if (null != needLoadWhole
                    && 0 < needLoadWhole.Count)
                {
                    // The predicate is true when IfStringOnlyAlpha fails for the path, so only
                    // entries passing that test count as outstanding.
                    CAlgorithmHelp.RemoveSpecial(needLoadWhole, delegate(DBResInfoFull infoQuote)
                    {
                        return !CAlgorithmHelp.IfStringOnlyAlpha(infoQuote.m_strFilePath);
                    });
                }

                s_fullAll = (null == needLoadWhole || 0 == needLoadWhole.Count);
                needLoadWhole = null;

                GC.Collect();
            }

            return !s_fullAll;
        }

        public static void RequestStartFullDownProc()
        {
            // The callback casts the resource manager to CPkgResService, so nothing happens unless
            // the package system is in use.
            if (!CResourceAdapter.GetInstance().IfUsePkgSystem())
                return;

            //get last dataset version
            int escapeVer = IHelp.GetMainRole().GetNetProperty().GetInt("DownloadAward", 0);
            //get full Gifts need to cache
            List<CFullDownGifts.cFullDownGift> gifts = CFullDownGifts.GetInstance().GetCanGetGifts(escapeVer);

            // Rebuilt on every request; gifts come from versions newer than the player's
            // DownloadAward value.
            s_cachedICON = new List<string>();
            if (null != gifts)
            {
                for (int i = 0; i < gifts.Count; ++i)
                {
                    s_cachedICON.Add(CShopManager.GetIconPath(gifts[i]._itemID).ToLower());
                }
            }

            s_cachedTask = CVersionDB.GetInstance().GetNeedLoadResourceArray();
            if (null != s_cachedTask
                && 0 < s_cachedTask.Count)
            {
                // Gift icon paths are dropped along with entries failing IfStringOnlyAlpha,
                // because the callback creates those icons one by one.
                CAlgorithmHelp.RemoveSpecial(s_cachedTask, delegate(DBResInfoFull infoQuote)
                    {
                        return ( !CAlgorithmHelp.IfStringOnlyAlpha( infoQuote.m_strFilePath ) || 
                          s_cachedICON.Contains(infoQuote.m_strFilePath)
                          );
                    });
            }

            // Nothing remains: tell the player and, if the local database version is newer than
            // the last awarded one, send that version to the server.
            if (null == s_cachedTask || 0 == s_cachedTask.Count)
            {
                //提示终端用户无需继续了
                CMsgBoxControl.GetInstance().PushUseTextHelp(enumMsgBoxType.enumMsgBox_Confirm, "downloadFullWifiDone", null, null);

                //update escape version
                int localVer = CVersionDB.GetInstance().GetLocalDBVersion();

                if (escapeVer < localVer)
                {
                    CDataArray msg = new CDataArray();

                    msg.Push((int)SPlayer.SPlayer_Client_FullDownloadAward);
                    msg.Push(localVer);
                    msg.Flush();
                }

                return;
            }

            int resBytesToFull = 0;
            for (int i = 0; i < s_cachedTask.Count; ++i)
            {
                resBytesToFull += s_cachedTask[i].m_nFileSize;
            }

            // Bytes already downloaded, from the database's done list, so the box can show the
            // whole set size.
            int resBytesGot = 0;
            List<DBResInfo> needLoadDone = CVersionDB.GetInstance().GetDoneResourceArray();
            if (null != needLoadDone)
            {
                for (int j = 0; j < needLoadDone.Count; ++j)
                {
                    resBytesGot += needLoadDone[j].m_nFileSize;
                }
                needLoadDone = null;
            }

            string msgBoxFormat = ( CNetService.GetNetWorkMode() == enumNetWorkMode.enumNetWork_Wifi ) ? 
                CTextHelp.GetInstance().GetText("downloadFullWifi") : CTextHelp.GetInstance().GetText("downloadFullNotWifi");

            // The first placeholder gets pending plus done, the second the pending remainder; 500
            // pending and 1500 done show 2000 and 500.
            msgBoxFormat = string.Format(msgBoxFormat, CMiscHelp.ToBytesFormat(resBytesToFull + resBytesGot), CMiscHelp.ToBytesFormat(resBytesToFull));

            CDataArray userData = new CDataArray();
            // Done bytes travel at index 0 so the callback need not rescan the database.
            userData.Push(resBytesGot);
            CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel, msgBoxFormat, OnMsgBoxClkCallBack, userData);
            // Set after pushing the box so ExistNeedLoadRes returns its cached answer until the
            // player responds.
            s_InMsgBoxState = true;
        }

        public static void OnMsgBoxClkCallBack(bool bConfirmed, CDataArray userData)
        {
            // Cleared first so polling resumes whatever the answer.
            s_InMsgBoxState = false;

            if (!CResourceAdapter.GetInstance().IfUsePkgSystem() || !bConfirmed)
            {
                s_cachedTask = null;
                return;
            }

            int resBytesGot = 0;

            // Without user data the done bytes are summed from the database the same way the
            // request did.
            if (null == userData)
            {
                // calc got bytes by local database
                List<DBResInfo> needLoadDone = CVersionDB.GetInstance().GetDoneResourceArray();
                if (null != needLoadDone)
                {
                    for (int j = 0; j < needLoadDone.Count; ++j)
                    {
                        resBytesGot += needLoadDone[j].m_nFileSize;
                    }
                    needLoadDone = null;
                }
            }
            else
            {
                // use cached datas
                resBytesGot = userData.GetInt(0, 0);
            }

            // The main role and all scene objects are destroyed and every resource cleared before
            // the package download starts.
            shopModel.GetInstance().ResumeMainRole();
            IHelp.GetMainRole().Destroy();
            IHelp.GetSceneManager().DestroyAll(false);

            IResourceManager.ForceClearAll();
            CPkgResService resMgr = (CPkgResService)IResourceManager.GetInstance();

            // Puts files under "sound/" first; List.Sort is unstable, so order inside each group
            // is not kept.
            s_cachedTask.Sort(new CCompare_ResLower());

            // cached icons
            if (null != s_cachedICON && 0 < s_cachedICON.Count)
            {
                for (int i = 0; i < s_cachedICON.Count; ++i)
                {
                    IResourceManager.GetInstance().CreateResource(s_cachedICON[i], true);
                    IResourceManager.GetInstance().PopAsyncTask();
                }
            }

            resMgr.StartFullDownLoadTask(s_cachedTask);
            // Adds the done bytes to the task total so progress covers the whole set: 500 task
            // bytes plus 1500 done gives 2000.
            resMgr.GetCurTask().SetResAllBytes(resMgr.GetCurTask().GetBytesTotal() + resBytesGot);

            s_cachedTask = null;

            CDelayBindWndCtrl.GetInstance().DestroyDelayWnd(enumPersonPage.PersonPage_Main);

            CRoot.GetInstance().SetLoadingSceneName("Personal");
            Application.LoadLevel("loading");
        }

        /// <summary>
        /// Entries whose path starts with "sound/" sort before all others; two entries of the same
        /// group compare equal. Example: lhs "ui/a" (1) against rhs "sound/b" (2) returns 1,
        /// placing lhs after rhs.
        /// </summary>
        public class CCompare_ResLower : IComparer<DBResInfoFull>
        {
            public int Compare(DBResInfoFull lhs, DBResInfoFull rhs)
            {
                int first = (lhs.m_strFilePath.StartsWith("sound/")) ? 2 : 1;
                int sec = (rhs.m_strFilePath.StartsWith("sound/")) ? 2 : 1;
                if (first == sec)
                    return 0;
                return (first < sec) ? (1) : (-1);
            }
        }

    }
}
