/*
 * Drives the waiting room scene each frame while it is loaded. Start registers the object as
 * s_Instance, submits the scene and main role, and signals the scene service as ready. Update then
 * tracks an idle-player busy flag reported in a packet, starts one-frame coroutines for queued
 * resource tasks and delayed pages, ticks CRoot, and either submits scene roles or updates the
 * shop show model. In the "waitingRoom" level it also watches the scene's MusicId, StageModel and
 * PlayMode network properties: it loads music and stage, swaps team effects, and adds music,
 * download, role and scene shares into a 0 to 100 loading total reported in a packet. Static entry
 * points move the main role between the normal camera and a show camera for the bag or shop,
 * saving and restoring its transform.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Scene;
using System.Collections;
using System;
using ZaldaDor.Logic;
using ZaldaDor.DanceMode;
using ZaldaDor.Framework.Movie;

using System.Collections.Generic;
public class CWaitingRoomCtrl : MonoBehaviour 
{
    /// <summary>
    /// Compared with m_waiting_time, which is accumulated in milliseconds, so this is 60 seconds.
    /// </summary>
    const float MAX_OFFLINE_TIME = 60000f;

    #region InEditor
    public Camera m_MainCamera;
    public Camera m_ShowCamera;
    public Transform m_ShowPos;
    #endregion

    Vector3 m_defaultPos;
    Quaternion m_defaultRot;

    #region Busy
    /// <summary>
    /// True while the player is treated as unresponsive: set after MAX_OFFLINE_TIME of accumulated
    /// time or when the app pauses, and cleared by focus or a press.
    /// </summary>
    bool m_is_busy;
    long m_waiting_time;
    #endregion

    GameObject m_LoadingEff;
    bool m_isNeedFreshModel;

    #region Prepare Music
    /// <summary>
    /// Last MusicId acted on; 0 means none, so the first positive id triggers a load.
    /// </summary>
    int m_curPVPMusicID;
    #endregion

    #region Prepare Scene
    /// <summary>
    /// Zero-based scene index last requested; starting at -1 lets scene 0 trigger a load.
    /// </summary>
    int m_curPVPSceneID;
    #endregion

    /// <summary>
    /// Last loading total reported, from 0 to 100.
    /// </summary>
    int m_loadingStep;
    /// <summary>
    /// Role share of loading progress, 0 to 20, set by OnUpdateRoles.
    /// </summary>
    int m_loadingRoleStep;
    /// <summary>
    /// Scene share of loading progress: 0 until the scene is prepared, then 10.
    /// </summary>
    int m_loadingScene;

    /// <summary>
    /// Maps a user ID to the team whose effect that role currently shows; it is only filled while
    /// PlayMode is 2.
    /// </summary>
    Dictionary<long, int> m_roleWatch;
    /// <summary>
    /// Last PlayMode seen, so a change can be detected on the next frame.
    /// </summary>
    int m_danceMode;

    void Awake()
    {
        this.ResetBusyState();
    }
    void Start()
    {
        m_LoadingEff = null;

        // The static callbacks and the shop and bag entry points reach this object through
        // s_Instance; until Start runs they do nothing.
        s_Instance = this;

        CMainRole mainRole = IHelp.GetMainRole();
        if (mainRole != null)
        {
            mainRole.SetTitleVisible(true);
        }

        m_danceMode = 0;
        m_roleWatch = new Dictionary<long, int>();

        int waitingRoom = IHelp.GetSceneManager().GetSceneID();
        // Records the current scene ID under "WaittingRoomModel" in the scene user properties.
        IHelp.GetSceneManager().GetSceneUserProperty().Add("WaittingRoomModel", waitingRoom);
        // Scene-loaded handling runs first; the scene and main role are then submitted and given
        // their idle animation, and only after that is OnAllReady signalled.
        CRoot.GetInstance().OnSceneLoadedEnd();
        IHelp.GetSceneManager().GetSceneObj().SubmitToScene();
        IHelp.GetMainRole().SubmitToScene();

        string idle = IHelp.GetMainRole().GetIdleAnimName();
        AnimationClip clip = CAnimManager.GetAnimClip(idle);
        if (null != clip)
        {
            IHelp.GetMainRole().SetIdleAnim(clip);
            IHelp.GetMainRole().Update(0.001f);
        }

        CRoot.GetInstance().GetSceneService().OnAllReady();

        m_curPVPMusicID = 0;
        m_curPVPSceneID = -1;

        m_loadingStep = 0;
        m_loadingRoleStep = 0;
        m_loadingScene = 0;

        // The title animation list is rebuilt from the main role's "Title" network property, 0
        // when absent.
        CTitleManager.GetInstance().ClearAnimList();
        int curTitle = IHelp.GetMainRole().GetNetProperty().GetInt("Title", 0);
        CTitleManager.GetInstance().AddTitleAnim(curTitle);
    }

    void ResetBusyState()
    {
        m_is_busy = false;
        m_waiting_time = 0;
    }

    void BraodcastBusyState(bool is_busy)
    {
        // The busy flag travels as the string "1" or "0" after the flag name, not as a number.
        CDataArray pkg = new CDataArray();
        pkg.Push(942);
        pkg.Push("NoResponseFlag");
        pkg.Push(is_busy ? "1" : "0");
        pkg.Flush();
    }

    void OnApplicationFocus()// when entering the game
    {
        this.ResetBusyState();
        this.BraodcastBusyState(false);
    }

    void OnApplicationPause()// when entering the backgoud
    {
        m_is_busy = true;
        this.BraodcastBusyState(m_is_busy);
    }

    void Update()
    {   
        Vector2 mouse_pos = Vector2.zero;
        // A press while busy (GetMousePosition returning 0 or more) clears the busy state at once.
        if (m_is_busy && CInputHelp.GetMousePosition(false, ref mouse_pos) >= 0)// is mouse pressed
        {
            this.ResetBusyState();
            this.BraodcastBusyState(false);
        }

        if (!m_is_busy)
        {
            // The frame time is truncated to whole milliseconds. At 60 fps each frame adds 16, so
            // the 60000 limit is passed after 3751 frames, about 62.5 seconds. Input does not
            // reset this timer while the player is not busy.
            m_waiting_time += (long)(Time.deltaTime * 1000);
            if (m_waiting_time > MAX_OFFLINE_TIME)
            {
                m_is_busy = true;
                this.BraodcastBusyState(true);
            }
        }

        // Only one queued async resource task and one delayed page are started per frame; the rest
        // wait for later frames.
        string task = IResourceManager.GetInstance().PopAsyncTask();
        if (task != null)
        {
            // The named form of StartCoroutine passes the task as the single argument to
            // LoadResource.
            StartCoroutine("LoadResource", task);
        }

        enumPersonPage coroutinePage = CDelayBindWndCtrl.GetInstance().PopCoroutinePage();
        if (enumPersonPage.PersonPage_MaxVal != coroutinePage)
        {
            StartCoroutine("LoadPage", coroutinePage);
        }

        CRoot.GetInstance().OnTick(Time.deltaTime);

        // While the show camera is active (m_isNeedFreshModel set by ChangeMainCamera), scene
        // roles are neither loaded nor submitted; only the shop model is updated.
        if (!m_isNeedFreshModel)
        {
            OnUpdateRoles();
        }
        else
        {
            OnUpdateShowModel();
        }

        // Music, stage, progress and team effects are only driven in the "waitingRoom" level.
        if (Application.loadedLevelName == "waitingRoom")
        {
            OnUpdateMusic();

            OnUpdateMusicStep();

            OnUpdateScene();

            OnUpdateDanceMode();
        }

        CEffectWndManager.GetInstance().OnUpdate();
    }

    void LateUpdate()
    {
        // Runs after Unity has applied the frame's animations.
        CRoot.GetInstance().OnAfterAnim();
    }

    void OnUpdateShowModel()
    {
        ISceneRole shopRole = shopModel.GetInstance().GetCurShopModel();
        if (shopRole == null || !shopRole.IsEnable())
        {
            CMiscHelp.SetActive(m_LoadingEff, false);
            return;
        }

        // Validity is sampled before SubmitToScene, so the first frame the role turns valid can be
        // detected and the role is placed and posed once.
        bool wasValid = shopRole.IsValid();
        if (shopRole.IsReady())
        {
            shopRole.SetVisible(true);
            CMiscHelp.SetActive(m_LoadingEff, false);
            shopRole.SubmitToScene();

            bool isValid = shopRole.IsValid();
            if (!wasValid && isValid)
            {
                shopRole.SetLocation(s_Instance.m_ShowPos.position);
                shopRole.SetForward(s_Instance.m_ShowPos.forward);
                shopRole.SetTitleVisible(false);

                string idle = shopRole.GetIdleAnimName();
                AnimationClip clip = CAnimManager.GetAnimClip(idle);
                shopRole.SetIdleAnim(clip);
                shopRole.Update(0f);
            }
        }
        else
        {
            // The loading effect is created once and parented to this object with a fixed local
            // offset, rotation and a scale of 1.6; later frames only reactivate it.
            if (null == m_LoadingEff)
            {
                UnityEngine.Object resLoading = IResourceManager.GetInstance().CreateResource("Effect/Combine/202/202", false);
                if (null != resLoading)
                {
                    m_LoadingEff = (GameObject)CMiscHelp.Instantiate(resLoading);
                    m_LoadingEff.transform.parent = transform;
                    m_LoadingEff.name = "LoadingEff";
                    m_LoadingEff.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
                    m_LoadingEff.transform.localPosition = new Vector3(0.04f, 0.3f, 0.67f);
                    m_LoadingEff.transform.localScale = Vector3.one * 1.6f;
                    m_LoadingEff.SetActive(true);
                }
            }
            else if (!m_LoadingEff.activeSelf)
            {
                m_LoadingEff.SetActive(true);
            }
        }
    }

    void OnUpdateDanceMode()
    {
        // PlayMode 2 is the only mode with team effects.
        int danceMode = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("PlayMode", 0);

        if (m_danceMode != danceMode)
        {
            m_danceMode = danceMode;
            if (m_danceMode == 2)
            {
                // Entering mode 2 starts from an empty map and adds every role with its team
                // effect.
                m_roleWatch.Clear();

                int id = 0;
                ISceneRole role = null;
                while ((role = (ISceneRole)IHelp.GetSceneManager().GetRoleObj(id++)) != null)
                {
                    this.CheckRoleTeam(role);
                }
            }
            else
            {
                // Leaving mode 2 stops both team effects on each watched role still in the scene,
                // then forgets all of them.
                Dictionary<long, int>.Enumerator it = m_roleWatch.GetEnumerator();
                while (it.MoveNext())
                {
                    ISceneRole role = IHelp.GetSceneManager().FindRoleByUserID(it.Current.Key);
                    if (role != null)
                    {
                        role.StopEffect("216", enumEffectType.enumEffect_Combine);
                        role.StopEffect("217", enumEffectType.enumEffect_Combine);
                    }
                }
                m_roleWatch.Clear();
            }
        }
        else if (m_danceMode == 2)
        {
            // While mode 2 stays on, roles are rechecked every frame so that a team change swaps
            // the effect.
            int id = 0;
            ISceneRole role = null;
            while ((role = (ISceneRole)IHelp.GetSceneManager().GetRoleObj(id++)) != null)
            {
                this.CheckRoleTeam(role);
            }

            Dictionary<long, int>.Enumerator it = m_roleWatch.GetEnumerator();
            while (it.MoveNext())
            {
                role = IHelp.GetSceneManager().FindRoleByUserID(it.Current.Key);
                if (null == role)
                {
                    m_roleWatch.Remove(it.Current.Key);
                    // Calling MoveNext after Remove on the same dictionary would throw, so at most
                    // one departed role is dropped per frame; others are removed on later frames.
                    break;
                }
            }

        }
    }

    void OnUpdateRoles()
    {
        int total = 0;
        int total_ok = 0;

        int id = 0;
        ISceneBaseObj roleObj = null;
        // Roles come from the CRoot scene service, scanning IDs from 0 until the first null.
        while ((roleObj = CRoot.GetInstance().GetSceneService().GetRoleObj(id++)) != null)
        {
            ISceneRole role = roleObj as ISceneRole;
            if (role == null || !role.IsEnable())
            {
                continue;
            }
            
            // Only enabled roles count toward progress.
            total++;

            if (role.IsReady())
            {
                total_ok++;
            }

            if (role != null && role.IsNeedSubmit())
            {
                if (role.IsReady())
                {
                    role.SubmitToScene();
                    string idle = role.GetIdleAnimName();
                    AnimationClip clip = CAnimManager.GetAnimClip(idle);
                    if (null != clip)
                    {
                        role.SetIdleAnim(clip);
                        role.Update(0.001f);
                    }

                    role.OnReady();

                    Camera camera = IHelp.GetUICamera();
                    Transform trans = (null != camera) ? camera.transform.FindChild("Wnd_Chat") : null;
                    GameObject wndChat = (null != trans) ? trans.gameObject : null;
                    if (null != wndChat)
                    {
                        // A role readied while the chat window is open is disabled; if the window
                        // is not found, its enabled state is left as is.
                        role.SetEnable(!wndChat.activeInHierarchy);
                    }
                }
                else
                {
                    // Roles that are not ready are asked to load their model again on every frame
                    // until they are ready.
                    role.LoadRoleModel();
                }
            }
        }

        // Worked example: 3 of 4 enabled roles ready gives round(20 * 3 / 4) = 15; no roles gives
        // 0, and all ready gives 20.
        if (total == 0)
        {
            m_loadingRoleStep = 0;
        }
        else if (total == total_ok)
        {
            m_loadingRoleStep = 20;
        }
        else
        {
            m_loadingRoleStep = Mathf.RoundToInt(20f * total_ok / total);
        }
        m_loadingRoleStep = Mathf.Clamp(m_loadingRoleStep, 0, 20);
    }

    void OnUpdateMusic()
    {
        int musicID = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("MusicId", 0);
        // Zero, negative values and a repeat of the current id are ignored, so each new music id
        // loads once.
        if (0 < musicID && musicID != m_curPVPMusicID)
        {
            m_curPVPMusicID = musicID;
            // The sound and its SoundInfo config are requested together, both carrying the music
            // id as user data, and progress restarts at 0.
            IResourceManager.GetInstance().CreateResource(string.Format("Sound/{0:D}", m_curPVPMusicID), true, OnMusicResourceResult, m_curPVPMusicID);
            string cfgName = string.Format("SoundInfo/{0:D}", m_curPVPMusicID);
            m_loadingStep = 0;
            IResourceManager.GetInstance().CreateResource(cfgName, true, OnMusicCfgDone, m_curPVPMusicID);
        }
    }

    void OnUpdateScene()
    {
        // StageModel is one-based: 1 maps to scene 0, and the default -1 becomes -2, which loads
        // nothing.
        int sceneID = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("StageModel", -1) - 1;
        if (sceneID >= 0 && m_curPVPSceneID != sceneID)
        {
            m_curPVPSceneID = sceneID;
            m_loadingStep = 0;
            m_loadingScene = 0;
            IResourceManager.GetInstance().PrepareResource(CSceneModelObj.GetSceneModelPath(sceneID), OnPrepareSceneResult, sceneID);
        }
    }

    public static void OnPrepareSceneResult(string resName, UnityEngine.Object obj, int userData)
    {
        // Drops results for a scene that is no longer current, for example when StageModel changed
        // again before loading finished, or after this object was destroyed.
        if (s_Instance == null || s_Instance.m_curPVPSceneID != userData)
        {
            return;
        }

        s_Instance.m_loadingScene = 10;

        // Without the package system OnUpdateMusicStep returns early, so progress jumps straight
        // to 100 here.
        if (!CResourceAdapter.GetInstance().IfUsePkgSystem())
        {
            s_Instance.m_loadingStep = 100;
            SendLoadingStep(100);
        }
    }

    static void OnMusicResourceResult(string resName, UnityEngine.Object obj, int userData)
    {
        // The clip is fetched again by the music id in the user data and is played only if the
        // waiting room is still loaded.
        if (Application.loadedLevelName.CompareTo("waitingRoom") == 0)
        {
            AudioClip clip = IResourceManager.GetInstance().CreateResource(string.Format("Sound/{0:D}", userData), true) as AudioClip;
            IHelp.GetSoundManager().PlayAsRoot(clip, true);
        }
    }

    public static void OnMusicCfgDone(string resName, UnityEngine.Object obj, int userData)
    {
        // With the package system the config path becomes a CAnimSystem download task and progress
        // is recomputed at once; otherwise loading counts as complete.
        if (CResourceAdapter.GetInstance().IfUsePkgSystem())
        {
            string path = string.Format("SoundInfo/{0:D}", userData);
            CAnimSystem.InvokDownLoadTask(path);

            if (null != s_Instance)
            {
                s_Instance.OnUpdateMusicStep();
            }
        }
        else
        {
            if (null != s_Instance)
            {
                s_Instance.m_loadingStep = 100;
            }
            SendLoadingStep(100);
        }
    }

    void CheckRoleTeam(ISceneRole role)
    {
        if (role == null || !role.IsValid())
        {
            return;
        }

        int team = role.GetNetProperty().GetInt("TeamId", 0);
        int curTeam = 0;
        if (m_roleWatch.TryGetValue(role.GetUserId(), out curTeam))
        {
            if (team == curTeam)
            {
                return;
            }

            if (curTeam == 1)
            {
                role.StopEffect("216", enumEffectType.enumEffect_Combine);
            }
            else if (curTeam == 2)
            {
                role.StopEffect("217", enumEffectType.enumEffect_Combine);
            }

            if (team == 1)
            {
                role.PlayEffect("216", enumEffectType.enumEffect_Combine, -1f);
            }
            else if (team == 2)
            {
                role.PlayEffect("217", enumEffectType.enumEffect_Combine, -1f);
            }

            m_roleWatch[role.GetUserId()] = team;
        }
        else
        {
            if (team == 1)
            {
                role.PlayEffect("216", enumEffectType.enumEffect_Combine, -1f);
            }
            else if (team == 2)
            {
                role.PlayEffect("217", enumEffectType.enumEffect_Combine, -1f);
            }
            m_roleWatch.Add(role.GetUserId(), team);
        }
    }

    void OnUpdateMusicStep()
    {
        // Only used with the package system, since the resource manager is cast to CPkgResService
        // below.
        if (!CResourceAdapter.GetInstance().IfUsePkgSystem())
        {
            return;
        }

        // Progress shares: music in memory 10, package tasks up to 60, roles up to 20 and scene
        // 10, for at most 100.
        int total = 0;
        if (0 < m_curPVPMusicID)
        {
            enumResState state = IResourceManager.GetInstance().GetResState(string.Format("Sound/{0:D}", m_curPVPMusicID));
            if (state == enumResState.enumResState_InMemory)
            {
                total += 10;
            }
        }

        CPkgResService service = (CPkgResService)IResourceManager.GetInstance();
        int task_done = service.GetCurTask().GetDoneCount();
        int task_total = service.GetCurTask().GetTotalCount();
        if (task_total != 0)
        {
            if (task_total <= task_done)
            {
                total += 60;
            }
            else
            {
                // Partial progress is clamped to 1..59: 1 of 200 tasks gives floor(0.3) = 0, shown
                // as 1, and 199 of 200 gives 59. Example total: music 10 + 30 of 60 tasks (30) +
                // roles 20 + scene 10 = 70.
                int step = Mathf.FloorToInt((float)task_done / task_total * 60);
                step = Mathf.Clamp(step, 1, 59);
                total += step;
            }
        }

        total += m_loadingRoleStep;
        total += m_loadingScene;

        // A packet is sent only when the total changes.
        if (total != m_loadingStep)
        {
            m_loadingStep = total;
            SendLoadingStep(total);
        }
    }

    static void SendLoadingStep(int step)
    {
        // Totals below 1 are not sent, so the reset to 0 after a new music or scene is not
        // reported.
        if (step >= 1)
        {
            CDataArray pkg = new CDataArray();
            pkg.Push(1092);
            pkg.Push(step);
            pkg.Flush();
        }
    }

    // 页面未创建时 ChangePage 等一帧再创建 (CDelayBindWndCtrl 的协程分支)
    IEnumerator LoadPage(enumPersonPage page)
    {
        // Yielding once defers the page handling to the next frame.
        yield return 1;
        CDelayBindWndCtrl.GetInstance().OnPageCoroutineEnd(page);
    }

    IEnumerator LoadResource(string resName)
    {
        yield return 1;
        IResourceManager.GetInstance().DoResourceCoroutine(resName);
    }

    void ChangeMainCamera(int type)
    {
        // The show model is refreshed before the cameras switch.
        OnUpdateShowModel();

        // Type 0 selects the main camera; any other value selects the show camera and makes Update
        // call OnUpdateShowModel instead of OnUpdateRoles.
        bool bMainCam = (type == 0) ? true : false;
        m_MainCamera.gameObject.SetActive(bMainCam);
        m_ShowCamera.gameObject.SetActive(!bMainCam);
        m_isNeedFreshModel = !bMainCam;

        CAppOSHelp.SetMiscSetting();

        CRoot.GetInstance().GetCamera().SetActiveCamera((bMainCam) ? m_MainCamera : m_ShowCamera);

        CAppOSHelp.SetDefaultQuality();

        Camera ui_camera = IHelp.GetUICamera();
        ISceneRole shop_role = shopModel.GetInstance().GetCurShopModel();
        if (bMainCam)
        {
            shopModel.GetInstance().ResumeMainRole();
            if (null != ui_camera)
            {
                ui_camera.clearFlags = CameraClearFlags.Depth;
            }
            if (shop_role != null)
            {
                shop_role.EnableResetLocation = true;
            }
        }
        else
        {
            shopModel.GetInstance().SwitchMainRoleModel();

            if (null != ui_camera)
            {
                // In show mode the UI camera clears to transparent black instead of clearing depth
                // only.
                ui_camera.clearFlags = CameraClearFlags.Skybox;
                ui_camera.backgroundColor = new Color(0, 0, 0, 0);
            }

            if (shop_role != null)
            {
                shop_role.EnableResetLocation = false;
            }
        }
    }

    public static void CloseShopOrBag()
    {
        // Both pages are hidden and destroyed, whichever one was open.
        CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(enumPersonPage.PersonPage_SimpleShop, false);
        CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(enumPersonPage.PersonPage_SimplePackage, false);
        CDelayBindWndCtrl.GetInstance().DestroyDelayWnd(enumPersonPage.PersonPage_SimpleShop);
        CDelayBindWndCtrl.GetInstance().DestroyDelayWnd(enumPersonPage.PersonPage_SimplePackage);

        CMainRole mainRole = IHelp.GetMainRole();
        if (null != s_Instance && mainRole != null)
        {
            s_Instance.ChangeMainCamera(0);   // restore
            // Restores the local position and world rotation saved by Change2BagShow or
            // Change2ShopShow.
            mainRole.GetTransform().localPosition = s_Instance.m_defaultPos;
            mainRole.GetTransform().rotation =s_Instance.m_defaultRot;

            mainRole.SetTitleVisible(true);
        }
    }

    public static void Change2BagShow()
    {
        CMainRole mainRole = IHelp.GetMainRole();
        if (null != s_Instance && mainRole != null)
        {
            Transform trans = mainRole.GetTransform();
            // The transform is saved before ChangeMainCamera swaps the role model, so
            // CloseShopOrBag can put it back.
            s_Instance.m_defaultPos = null != trans ? trans.localPosition : Vector3.zero;
            s_Instance.m_defaultRot = null != trans ? trans.rotation : Quaternion.identity;

            // The bag's main and sub type are reset to 0 before the page is shown.
            CMyPackageManager.GetInstance().MainType = 0;
            CMyPackageManager.GetInstance().SubType = 0;
            CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(enumPersonPage.PersonPage_SimplePackage, true);
            s_Instance.ChangeMainCamera(1);

            mainRole.SetLocation(s_Instance.m_ShowPos.position);
            mainRole.SetForward(s_Instance.m_ShowPos.forward);

            mainRole.SetTitleVisible(false);
        }
    }

    public static void Change2ShopShow()
    {
        CMainRole mainRole = IHelp.GetMainRole();
        if (null != s_Instance && mainRole != null)
        {
            Transform trans = mainRole.GetTransform();
            s_Instance.m_defaultPos = null != trans ? trans.localPosition : Vector3.zero;
            s_Instance.m_defaultRot = null != trans ? trans.rotation : Quaternion.identity;

            CShopManager.GetInstance().SetActivePage(0);
            CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(enumPersonPage.PersonPage_SimpleShop, true);
            s_Instance.ChangeMainCamera(1);

            mainRole.SetLocation(s_Instance.m_ShowPos.position);
            mainRole.SetForward(s_Instance.m_ShowPos.forward);

            mainRole.SetTitleVisible(false);
        }
    }

    /// <summary>
    /// Set in Start and cleared in OnDestroy; the static callbacks and entry points that use it
    /// check it for null first.
    /// </summary>
    static CWaitingRoomCtrl s_Instance = null;

    void OnDestroy()
    {
        // Once cleared, scene results and shop or bag calls return early; the main role's title is
        // then made visible again.
        s_Instance = null;
        CMainRole mainRole = IHelp.GetMainRole();
        if (mainRole != null)
        {
            mainRole.SetTitleVisible(true);
        }
    }
}
