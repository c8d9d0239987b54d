/*
 * Runs the startup sequence as a state machine that is advanced once per frame from Update,
 * beginning 1.1 seconds after the level loads. OnInit picks the first state from test mode, the
 * package-system flag and whether the version DB file exists. Update then moves through DB update
 * downloads, an optional first-run unpack by CStreamMono, and finally the auto-update check.
 * CVersionUpdateMsg downloads each DB patch on the web thread and sets the static state back so
 * that the next patch is popped. The state is static and so survives scene reloads; once the
 * unpack stage has ended, later inits skip straight to the end.
 */
using UnityEngine;
using System;

using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Package;
using ZaldaDor.Framework.Version;
using ZaldaDor.Framework.Thread;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.IO;
using ZaldaDor;

public class CVersionWWW : MonoBehaviour
{
    #region Variables
    public CAutoUpdate m_AutoUpdate = null;
    public bool m_testMode = false;

    public UIPanel m_panelClipStep = null;
    public UITexture m_spriteBg = null;
    public UITexture m_spriteStep = null;
    public UITexture m_effOverAll = null;
    public UILabel m_labelFirstTips = null;

    public UILabel m_labelDBDescrip = null;// For Server

    /// <summary>
    /// Only the numeric order matters to IfReady; DBUpdate_Loading is a wait state that no Update
    /// branch handles, so frames idle until the download message sets DBUpdate_Done.
    /// </summary>
    enum enumVersionState
    {
        enumVersionState_None = 0,
        enumVersionState_FirstDB_Start = 1,
        enumVersionState_FirstDB_End = 2,
        enumVersionState_DBUpdate_Loading = 4,
        enumVersionState_DBUpdate_Done = 5,
        enumVersionState_DBUpdate_End = 6,
        enumVersionState_Unpress_Start = 10,
        enumVersionState_Unpress_End = 11,
        enumVersionState_AllDone = 100,
    }

    private static enumVersionState s_LoadingWWWState = enumVersionState.enumVersionState_None;
    bool m_bFirstDb = false;
    public static bool IfReady()
    {
        // True for Unpress_End (11) and AllDone (100), the only states at or above 11.
        if ((int)enumVersionState.enumVersionState_Unpress_End <= (int)s_LoadingWWWState)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Makes sure only one no-network box is pushed at a time; its confirm callback clears it.
    /// </summary>
    private static bool s_bPrompUnLinkMsgBox = false;
    #endregion

    float m_fTimeLabor = 0.0f;
    bool m_Inited = false;

    #region Unity_CallBacks
    void Start()
    {
        m_Inited = false;
        // Marks the start time for the 1.1-second delay that Update waits before OnInit.
        m_fTimeLabor = Time.timeSinceLevelLoad;


        // Reset GameController
        GameObject resetObj = GameObject.Find("GameController");
        // The scene is reset through an existing GameController when present; on first launch it
        // does not exist yet, because InitAllMonoComponents creates it later.
        CGameController reset = null != resetObj ? resetObj.GetComponent<CGameController>() : null;
        if (null != reset)
        {
            reset.OnChangeScene();
        }

        if (null != m_panelClipStep)
        {
            m_panelClipStep.gameObject.SetActive(false);
        }
        if (null != m_labelFirstTips)
        {
            m_labelFirstTips.gameObject.SetActive(false);
        }
        if (null != m_spriteBg)
        {
            m_spriteBg.gameObject.SetActive(false);
        }
    }

    void OnInit()
    {
        m_bFirstDb = false;
        CResourceAdapter.GetInstance();
        // Seeds Unity's random generator from the low 32 bits of the current ticks.
        UnityEngine.Random.seed = (int)(DateTime.Now.Ticks & 0xFFFFFFFFL);

        if (!IfReady())
        {
            if (m_testMode)
            {
                SetCheckState(enumVersionState.enumVersionState_DBUpdate_End);
            }
            else if (CResourceAdapter.GetInstance().IfUsePkgSystem())
            {
                // First run with the package system: creating the DB and the components happens
                // synchronously, so the state ends at FirstDB_End; m_bFirstDb later selects the
                // unpack stage.
                if (!CVersionDB.IsExistDBFile())
                {// 第一次使用 创建资源数据库
                    m_bFirstDb = true;
                    SetCheckState(enumVersionState.enumVersionState_FirstDB_Start);
                    FirstCopyDB();
                }
                else
                {
                    m_bFirstDb = false;
                    SetCheckState(enumVersionState.enumVersionState_FirstDB_End);
                }
            }
            else
            {
                SetCheckState(enumVersionState.enumVersionState_Unpress_End);
            }

            // FirstCopyDB already created the components on the first-DB path.
            if (!m_bFirstDb)
            {
                InitAllMonoComponents();
            }
        }
        else
        {
            SetCheckState(enumVersionState.enumVersionState_Unpress_End);
        }
        s_bPrompUnLinkMsgBox = false;

        //	Set Game Setting
        System.Net.ServicePointManager.DefaultConnectionLimit = 50;
        CAppOSHelp.SetMiscSetting();
        Application.targetFrameRate = 30;

        if (m_testMode)
        {
            // In test mode the unpacker starts at once and Update only tracks its progress.
            gameObject.AddComponent<CStreamMono>();
        }
    }

    void OnSetStep(float fStep)
    {
        if (null == m_panelClipStep)
        {
            return;
        }
        m_panelClipStep.gameObject.SetActive(true);
        Vector3 scale = m_spriteStep.transform.localScale;

        fStep = Mathf.Clamp(fStep, 0.0f, 1.0f);
        float deltaX = fStep * scale.x;
        // Scales by the smaller of the two screen scale factors so that the bar keeps its
        // proportions.
        float max = Mathf.Min(CAppOSHelp.GetRealScaleX(), CAppOSHelp.GetRealScaleY());

        Vector4 range = Vector4.one;
        range.z = Mathf.Max(1.0f, deltaX * max);
        // The left edge stays fixed at -0.5 * scale.x while the width grows; for example, with
        // scale.x 800, max 1 and fStep 0.25, the width is 200 and the center is -300, clipping
        // -400 to -200.
        range.x = Mathf.Lerp(-0.5f * scale.x, 0.0f, fStep) * max;
        range.y = 0.0f; // 0 for All, 120 for None
        range.w = 960.0f * max;
        m_panelClipStep.clipRange = range;
    }

    void Update()
    {
        // OnInit runs once, on the first frame at least 1.1 seconds after level load, and that
        // frame does nothing else.
        if (!m_Inited && (Time.timeSinceLevelLoad - m_fTimeLabor) >= 1.1f)
        {
            m_Inited = true;
            OnInit();
            return;
        }

        if (m_testMode)
        {
            CStreamMono unpresser = gameObject.GetComponent<CStreamMono>();
            if (null != unpresser)
            {
                if (unpresser.IfDone())
                {
                    if (enumVersionState.enumVersionState_DBUpdate_End == s_LoadingWWWState)
                    {
                        SetCheckState(enumVersionState.enumVersionState_Unpress_End);
                        // Test mode completes the version manager's task with an empty result.
                        CVersionManager.GetInstance().PushTaskResult(string.Empty);

                        {
                            GameObject nUpressObj = GameObject.Find("testLocalModeObj");
                            if (null == nUpressObj)
                            {
                                // Created only when absent and hidden from the hierarchy; it
                                // persists across scene loads.
                                nUpressObj = new GameObject("testLocalModeObj");
                                nUpressObj.AddComponent<testLocalDemo>();
                                nUpressObj.hideFlags = HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable;
                                GameObject.DontDestroyOnLoad(nUpressObj);
                            }
                        }
                    }
                    OnSetStep(1.0f);
                }
                else
                {
                    int totalCount = unpresser.GetTotalCount();
                    int doneCount = unpresser.GetDoneCount();
                    if (0 == totalCount)
                    {
                        // With no file count yet, a small fixed step is shown instead of dividing
                        // by zero.
                        OnSetStep(0.01f);
                    }
                    else
                    {
                        OnSetStep((float)doneCount / (float)totalCount);
                    }
                }
            }
            return;
        }

        if (enumVersionState.enumVersionState_Unpress_End == s_LoadingWWWState)
        {
            // Moving to AllDone first means this branch and the auto-update check run once.
            SetCheckState(enumVersionState.enumVersionState_AllDone);
            OnVersionCheckEnd();
            return;
        }
        else if (enumVersionState.enumVersionState_FirstDB_Start == s_LoadingWWWState)
        {// Do Nothing because the thread is doing something.May cause crash.
            return;
        }

        // Net Env Check
        bool IfNetWorkRun = (ZaldaDor.Net.enumNetWorkMode.enumNetWork_None == ZaldaDor.Net.CNetService.GetNetWorkMode() ? false : true);
        if (!IfNetWorkRun)
        {
            if (!s_bPrompUnLinkMsgBox && !CMsgBoxControl.GetInstance().IsMsgBoxActive())
            {
                s_bPrompUnLinkMsgBox = true;
                CMsgBoxControl.GetInstance().PushUseTextHelp(enumMsgBoxType.enumMsgBox_Confirm, "NoNetEnviroment", OnMsgBoxClkCallBack_PrompUnLink, null);
            }
            return;
        }

        if (enumVersionState.enumVersionState_FirstDB_End == s_LoadingWWWState)
        {
            SetCheckState(enumVersionState.enumVersionState_DBUpdate_Done);
            // Called for its side effect of creating the version manager instance before tasks are
            // popped.
            CVersionManager.GetInstance();
            if (null != m_labelDBDescrip)
            {
                m_labelDBDescrip.text = CTextHelp.GetInstance().GetText("dbResDoing");
            }

            IHelp.GetLogManager().LogFile("[LOG]:Begin DB Task...");
        } 
        else if (enumVersionState.enumVersionState_Unpress_Start == s_LoadingWWWState)
        {
            CStreamMono unpresser = gameObject.GetComponent<CStreamMono>();
            if (unpresser.IfDone())
            {
                SetCheckState(enumVersionState.enumVersionState_Unpress_End);
                if (null != m_labelFirstTips)
                {
                    m_labelFirstTips.text = CTextHelp.GetInstance().GetText("dbResDone");
                }
                OnSetStep(1);
            }
            else
            {
                int totalCount = unpresser.GetTotalCount();
                int doneCount = unpresser.GetDoneCount();
                if (0 == totalCount)
                {
                    OnSetStep(0.01f);
                }
                else
                {
                    OnSetStep((float)doneCount / (float)totalCount);
                }
            }

            if (null != m_effOverAll)
            {
                Rect newRect = m_effOverAll.uvRect;
                // fY is 1 minus the fractional part of the time, repeated four times per second;
                // at time 10.3 it is 0.7, times 4 gives 2.8, and keeping the fraction gives 0.8.
                float fY = 1.0f + Mathf.Floor(Time.timeSinceLevelLoad) - Time.timeSinceLevelLoad;
                fY *= 4.0f;
                fY -= Mathf.Floor(fY);
                newRect.y = fY;
                m_effOverAll.uvRect = newRect;
            }
        }
        else if (enumVersionState.enumVersionState_DBUpdate_End == s_LoadingWWWState)
        {
            IHelp.GetLogManager().LogFile("[LOG]:End DB Task...");
            // Only a run that created the DB unpacks the streamed files; other runs finish
            // immediately.
            if (m_bFirstDb)
            {
                SetCheckState(enumVersionState.enumVersionState_Unpress_Start);
                IHelp.GetLogManager().LogFile("[LOG]:Begin UnCompress Streamed Files...");

                if (null != m_labelFirstTips)
                {
                    m_labelFirstTips.gameObject.SetActive(true);
                    m_labelFirstTips.text = CTextHelp.GetInstance().GetText("firstUncompress");
                }
                if (null != m_spriteBg)
                {
                    m_spriteBg.gameObject.SetActive(true);
                }
                if (null != m_panelClipStep)
                {
                    m_panelClipStep.gameObject.SetActive(true);
                    OnSetStep(0.01f);
                }

                // Adding CStreamMono starts the unpack, which the Unpress_Start branch then polls.
                gameObject.AddComponent<CStreamMono>();
            }
            else
            {
                SetCheckState(enumVersionState.enumVersionState_Unpress_End);
            }
        }
        else if (enumVersionState.enumVersionState_DBUpdate_Done == s_LoadingWWWState)
        {
            if (CVersionManager.GetInstance().IfDone())
            {
                SetCheckState(enumVersionState.enumVersionState_DBUpdate_End);
            }
            else
            {
                // An empty path when the manager is not done also ends the update stage.
                string taskUrl = CVersionManager.GetInstance().PopTaskPath();
                if (!string.IsNullOrEmpty(taskUrl))
                {
                    SetCheckState(enumVersionState.enumVersionState_DBUpdate_Loading);
                    LoadWWWRes(taskUrl, CVersionManager.GetInstance().GetCurTaskVersion());
                }
                else
                {
                    SetCheckState(enumVersionState.enumVersionState_DBUpdate_End);
                }
            }
        }
    }
    #endregion

    public static void OnMsgBoxClkCallBack_PrompUnLink(bool bConfirmed, CDataArray userData)
    {
        s_bPrompUnLinkMsgBox = false;
    }

    #region Inner
    /// <summary>
    /// Shows the first-tips label with the given text, when the label is assigned.
    /// </summary>
    private void SetDesc(string desc)
    {
        if ((UnityEngine.Object)m_labelFirstTips != (UnityEngine.Object)null)
        {
            m_labelFirstTips.text = desc;
            m_labelFirstTips.gameObject.SetActive(true);
        }
    }

    private void SetStep(string step)
    {
        try
        {
            float fStep = 0;
            // The text is a percentage, so "45" becomes a step of 0.45; text that fails to parse
            // is ignored and the bar is left unchanged.
            fStep = (float)Convert.ToDouble(step);
            OnSetStep(fStep / 100.0f);
        }
        catch
        {
        }
    }

    void OnVersionCheckEnd()
    {
        if (null != m_labelDBDescrip)
        {
            m_labelDBDescrip.text = CTextHelp.GetInstance().GetText("dbResDone");
        }

        // if test 
        if (m_testMode) return;

        if (null != m_AutoUpdate)
        {
            m_AutoUpdate.CheckUpdate();
        }
    }

    private void LoadWWWRes(string url, int version)
    {
        url = CResourceAdapter.GetInstance().GetBaseWWWUrl() + url;
        url = url.Replace(" ", "%20");// fix bugs for online load
        // The whole URL, base included, is lowercased after spaces are encoded.
        url = url.ToLower();

        CVersionUpdateMsg msg = new CVersionUpdateMsg();
        // Each patch goes to its own file named after the version; version 12 gives "DBTemp12.db".
        msg.m_targetFile = String.Format("DBTemp{0:D}.db", version);
        msg.SetUrl(url);
        CThreadManager.GetInstance().PushMsg(enumThreadID.enumThread_Web, msg);
    }
    private class CVersionUpdateMsg : CThreadMsgWebGet
    {
        public string m_targetFile = null;
        public CVersionUpdateMsg()
        {
        }

        public override void OnBackGroundExcuteEnd()
        {
            // The file is written only when bytes arrived; a failed or empty response leaves
            // nothing on disk.
            if (IsSuccess() && 0 < GetSize())
            {
                CWriteVar.WriteFile(m_targetFile, GetBuffer(), 0, GetSize(), true);
            }
        }
        public override void OnEndExcute()
        {
            if (IsSuccess())
            {
                // The version manager gets the file name on success and an empty string on
                // failure.
                CVersionManager.GetInstance().PushTaskResult(m_targetFile);
            }
            else
            {
                CVersionManager.GetInstance().PushTaskResult(string.Empty);
            }

            // Going back to DBUpdate_Done makes Update pop the next patch task or finish the
            // stage.
            CVersionWWW.SetCheckState(CVersionWWW.enumVersionState.enumVersionState_DBUpdate_Done);
            base.OnEndExcute();
        }
    }

    /// <summary>
    /// Each object is looked up by name and created only if absent, so repeated calls do not
    /// duplicate them; all are kept across scene loads.
    /// </summary>
    void InitAllMonoComponents()
    {
        // PriroNor SDK Controller
        if (null == GameObject.Find("prironorApi"))
        {
            GameObject SDKObj = new GameObject("prironorApi");
            SDKObj.AddComponent<CPriroNorApi>();
            GameObject.DontDestroyOnLoad(SDKObj);
            // The SDK stays enabled unless the "logicServerSDK" setting is 0; the default is 1.
            bool bEnvSDK =  ZaldaDor.Net.CNetServerConfig.GetInstance().GetConfigInt("logicServerSDK", 1) != 0 ? true : false;
            SDKObj.GetComponent<CPriroNorApi>().SetEnable(bEnvSDK);
        }

        if (null == GameObject.Find("GameController"))
        {
            GameObject goCtroller = new GameObject("GameController");
            goCtroller.AddComponent<CGameController>();
            GameObject.DontDestroyOnLoad(goCtroller);
        }

        if (null == GameObject.Find("uiCamera"))
        {
            GameObject uiCamera = new GameObject("uiCamera");
            uiCamera.AddComponent<CMonoWWW>();
            uiCamera.AddComponent<CMonoSnapLib>();
            GameObject.DontDestroyOnLoad(uiCamera);
        }

        // The resource loader object is needed only when the package system is in use.
        if (CResourceAdapter.GetInstance().IfUsePkgSystem())
        {
            if (null == GameObject.Find("resMonoObj"))
            {
                GameObject resMonoObj = new GameObject("resMonoObj");
                resMonoObj.AddComponent<CResourceWWW>();
                GameObject.DontDestroyOnLoad(resMonoObj);
            }
        }
    }
    #endregion

    #region APIs
    /// <summary>
    /// Creating the DB instance is the first-run DB setup; the state then moves on to FirstDB_End.
    /// </summary>
    private void FirstCopyDB()
    {
        CVersionDB db = CVersionDB.GetInstance();//创建数据库

        InitAllMonoComponents();

        SetCheckState(enumVersionState.enumVersionState_FirstDB_End);
    }

    private static void SetCheckState(enumVersionState state)
    {
        s_LoadingWWWState = state;
    }
    #endregion
}
