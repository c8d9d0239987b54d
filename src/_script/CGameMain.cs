/*
 * Runs the dance-stage scene. Start takes the key and play modes from the current PVE stage or
 * from the scene's network properties, preloads animations, audio and the music info window, and
 * submits the main role to the scene. Update waits two frames before reporting the stage ready,
 * then starts at most one async resource load per frame. Before dancing, it loads other players'
 * roles and sends the ready message once enough roles are ready or 30 seconds pass.
 * OnBeforeMusicShowRoles saves the camera and starts the role animation. Its end callback,
 * OnRoleAnimEnd, queues the countdown sounds and the game start, and once OnStartDanceGame sets
 * dancing, Update ticks the framework against the music clock.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using Microsoft.Win32.SafeHandles;
using Microsoft.Win32;
using System.Security.Cryptography.X509Certificates;
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Movie;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Net;
using ZaldaDor.Logic;
using ZaldaDor.DanceMode;

public class CGameMain : MonoBehaviour
{
    public GameObject   m_GameStage;        // 舞台对象

    public int[]        m_MaleItems;        // 男装物品
    public int[]        m_FemaleItems;      // 女装物品

    private GameObject  m_MusicInfo;
    /// <summary>
    /// Start sets this to -2 and Update adds one per frame while it is negative, sending the
    /// stage-ready message when it reaches 0, so the message goes out on the second Update;
    /// OnStartDanceGame sets it to 0 directly, which ends any countdown still running.
    /// </summary>
    private int         m_bFirst;           // 是否已经完成进入游戏的处理流程
    /// <summary>
    /// Selects Update's branch: false runs role loading and the ready handshake, true ticks the
    /// framework by music time; only OnStartDanceGame sets it true.
    /// </summary>
    private bool        m_bDancing;         // 正在跳舞

    //---------------------------------------
    private int         m_PlayerCountOfReadyState = 0;   // remote role is ready state.

    //---------------------------------------
    private GameObject  m_uiEquipProp;      // 跳舞状态下的道具装备界面

    //---------------------------------------
    private Vector3 m_OldCameraPos;

    /// <summary>
    /// Together with m_OldCameraPos, filled in OnBeforeMusicShowRoles from the active camera and
    /// written back to the active camera at the end of OnRoleAnimEnd.
    /// </summary>
    private Quaternion m_OldCameraRotation;

    /// <summary>
    /// Level time taken at the end of Start; Update measures the 30-second automatic start from
    /// this point.
    /// </summary>
    private float m_fTimeOverTimeLabor;

    //------------------------------------------
    private void Awake() 
    {
        // clear resource cached data
        Resources.UnloadUnusedAssets();

        // reset variable
        m_PlayerCountOfReadyState = 0;
    }
    /// <summary>
    /// The modes are assigned first, so every later GetDanceModeIns call here (Clear, OnRoleReady,
    /// PrepareResources) runs after KeyMode and PlayMode are set.
    /// </summary>
    private void Start()
    {
        // Init random seed
        UnityEngine.Random.seed = (Int32)(DateTime.Now.Ticks & 0xFFFFFFFF);

        // 进入舞台之前设置模式
        if (CPveManager.GetInstance().IsPveMode())
        {
            CPveStage Stage = CPveManager.GetInstance().GetCurStage();
            if (null != Stage)
            {
                CDanceModeManager.KeyMode = Stage.GetKeyMode();
                CDanceModeManager.PlayMode = Stage.GetPlayMode();
            }
            else
            {
                // A PVE session with no current stage falls back to these fixed key and play
                // modes.
                CDanceModeManager.KeyMode = ENUM_KEY_MODE.KEY_MODE_PAOPAO;
                CDanceModeManager.PlayMode = ENUM_PLAY_MODE.PLAY_MODE_SCORE;
            }
        }
        else
        {
            // 设置舞台模式
            CProperty prop = IHelp.GetSceneManager().GetSceneNetProperty();

            // A missing property set gives 0 for both modes, which is then cast straight to the
            // enums.
            int keyMode     = (null != prop) ? prop.GetInt("KeyMode", 0) : 0;
            int playMode    = (null != prop) ? prop.GetInt("PlayMode", 0) : 0;

            CDanceModeManager.KeyMode = (ENUM_KEY_MODE)keyMode;
            CDanceModeManager.PlayMode = (ENUM_PLAY_MODE)playMode;
        }

        // 先清空逻辑游戏状态机
        CDanceModeManager.GetDanceModeIns().Clear();
       
         // 舞台默认是关闭
		 
        CMiscHelp.SetActive(m_GameStage, false);

        if (CRoot.GetInstance().GetDanceManager() != null)
        {
            CRoot.GetInstance().GetDanceManager().SetDancing(false);
        }


        // -2 starts the two-frame countdown that Update runs before sending the stage-ready
        // message.
        m_bFirst            = -2;
        m_bDancing          = false;

        //-------------------------------------
        // prepare resource
        CImageHelp.Init();

        // test load effect
        IResourceManager.GetInstance().CreateResource("Effect/Combine/206/206", true);

        //  Load Idle animation,  this is for first player display after song play end.
        CAnimManager.GetAnimClipCache("misc/boy/B_Standby01");
        CAnimManager.GetAnimClipCache("misc/girl/G_Standby01");

        // load miss animation, this is for start first player swing left and right after song. 
        CAnimManager.GetAnimClipCache("misc/boy/B_Miss");
        CAnimManager.GetAnimClipCache("misc/girl/G_Miss");

        // 初始化媒体系统
        CRoot.GetInstance().OnSceneLoadedEnd();

        // 设置自身角色
        IHelp.GetSceneManager().GetSceneObj().SubmitToScene();

        ISceneRole Main = IHelp.GetMainRole();
        Main.SubmitToScene();
        CDanceModeManager.GetDanceModeIns().OnRoleReady(Main);

        // 设置记谱状态
        IHelp.GetMovieSystem().SetIntroduceMode(false);
        
        //----------------------------------
        // set current not editor mode, other wise it will errer
        CRoot.GetInstance().GetMovieSystem().SetEditMode(false);

        // load all resource

        // 加载背景音频
        AudioSource music = GameObject.Find("MainCamera/Audio").GetComponent<AudioSource>();
        // The music setup runs only when the audio object has a clip; the clip's name supplies
        // both the music id and the music info text.
        if (null != music && null != music.clip)
        {
            // Passed by ref, so it stays 0 unless ToInt writes a parsed value.
            Int32 musicId = 0;
            CMiscHelp.ToInt(music.clip.name, ref musicId);

             // get music level
             int level = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("MusicLevel", 1);
             //第一次把Clip赋值给音乐管理器
             CRoot.GetInstance().GetDanceManager().SetCurMusicID(musicId);
             CRoot.GetInstance().GetDanceManager().SetCurMusicLevel(level);

            // 启动omt动画播放计时
            CRoot.GetInstance().GetMovieSystem().Pause();

            // 尝试预读取记谱配置
            IHelp.GetBeatKeyManager().OnPreImplementMusicCfg();

            // The music info window is parented to the UI camera with an identity local transform,
            // and OnMusicInfoEnd destroys it later.
            UnityEngine.Object so = IResourceManager.GetInstance().CreateResource("Prefab/WndMusicInfo", false);

            m_MusicInfo = CMiscHelp.Instantiate(so) as GameObject;
            m_MusicInfo.transform.parent            = IHelp.GetUICamera().transform;
            m_MusicInfo.transform.localPosition     = Vector3.zero;
            m_MusicInfo.transform.localRotation     = Quaternion.identity;
            m_MusicInfo.transform.localScale        = Vector3.one;
            m_MusicInfo.name                        = "WndMusicInfo";

            uiMusicInfo          uiInfo             = m_MusicInfo.GetComponent<uiMusicInfo>();
            uiInfo.OnInitMusicInfo(music.clip.name);

             //得到歌曲的长度
            if (CRoot.GetInstance().GetDanceManager() != null)
            {
                // The clip length is rounded to whole seconds, for example 183.6 becomes 184.
                CRoot.GetInstance().GetDanceManager().SetCurMusicLength(Mathf.RoundToInt(music.clip.length));
            }
        }

         // 加载音频
         if (IHelp.GetSoundManager().IsBeatKeyMidiEnable())
         {
            IResourceManager.GetInstance().GetAudioClip("Midi/BeatKey/perfect");
            IResourceManager.GetInstance().GetAudioClip("Midi/BeatKey/miss");
         }

         // prepare resources
         CDanceModeManager.GetDanceModeIns().PrepareResources();

         // 强制设置模型动画为 Standby01
         String idle = IHelp.GetMainRole().GetIdleAnimName();
         // The idle clip is set and the role is advanced by a tiny step so the idle pose shows at
         // once instead of waiting for the next regular role update.
         AnimationClip clip = CAnimManager.GetAnimClip(idle);
         if (null != clip)
         {
             IHelp.GetMainRole().SetIdleAnim(clip);
             // 强制 更新一帧
             IHelp.GetMainRole().Update(0.001f);
         }

         // 场景加载完毕
         CRoot.GetInstance().GetSceneService().OnAllReady();

         Transform SceneObj = IHelp.GetSceneManager().GetSceneObj().GetTransform();
         if (null != SceneObj)
         {
             // DontRequireReceiver means no error is raised when no component on the scene object
             // handles this message.
             SceneObj.SendMessage("_OnSceneLoaded", SendMessageOptions.DontRequireReceiver);
         }

         // Starts the 30-second clock used by Update's automatic start.
         m_fTimeOverTimeLabor = Time.timeSinceLevelLoad;
    }

    //---------------------------------------------------------------
    // notify the scene obj
    public void OnBeforeMusicShowRoles()
    {
        // Saves the active camera's pose before the role show moves it; OnRoleAnimEnd restores
        // these values.
        Camera currentOldCamera = CRoot.GetInstance().GetCamera().GetActiveCamera();
        if (null != currentOldCamera)
        {
            m_OldCameraPos = new Vector3(currentOldCamera.transform.position.x, currentOldCamera.transform.position.y, currentOldCamera.transform.position.z);
            m_OldCameraRotation = new Quaternion(currentOldCamera.transform.rotation.x, currentOldCamera.transform.rotation.y, currentOldCamera.transform.rotation.z, currentOldCamera.transform.rotation.w);
        }

        // OnRoleAnimEnd is handed over as the callback for the role animation started here.
        CDanceModeManager.GetDanceModeIns().OnStartRoleAnim(OnRoleAnimEnd);

        Transform SceneObj = IHelp.GetSceneManager().GetSceneObj().GetTransform();
        if (null != SceneObj)
        {
            SceneObj.SendMessage("OnShowRoles", SendMessageOptions.DontRequireReceiver);
        }
    }

    //---------------------------------------------------------------
    // 遍历角色, 启动游戏, 注册OMT动画播放时间的管理  
    public void OnStartDanceGame()
    {
        // Switching this on moves Update to the music-synced tick branch.
        m_bDancing  = true;
        CPropEquipManager.GetInstance().FreshEnableUsedItemCount();

        // 初始化道具界面
        Camera CameraUI     = CRoot.GetInstance().GetCamera().GetUICamera();
        GameObject GameObjectEquipUIPrefab = IResourceManager.GetInstance().GetGameObj(@"ui/props/UIprops");
        // The props UI is placed under the UI camera at local z of -1, and receives the stage
        // transform through OnInit when a stage exists.
        m_uiEquipProp       = (GameObject)CMiscHelp.Instantiate(GameObjectEquipUIPrefab);
        m_uiEquipProp.transform.parent              = CameraUI.transform;
        m_uiEquipProp.transform.localPosition       = new Vector3(0.0f, 0.0f, -1.0f);
        m_uiEquipProp.transform.localRotation       = Quaternion.identity;
        m_uiEquipProp.transform.localScale          = Vector3.one;
        m_uiEquipProp.name                          = "uiEquipProp";

        if (null != m_GameStage)
        {
            m_uiEquipProp.SendMessage("OnInit", m_GameStage.transform, SendMessageOptions.DontRequireReceiver);
        }

        // 清空动画和idle状态 
        ISceneRole role = null;
        int index = 0;
        // Walks role indices from 0 until GetRoleObj returns null; the as cast also yields null
        // for an object that is not an ISceneRole, which ends the loop there.
        while (null != (role = IHelp.GetSceneManager().GetRoleObj(index++) as ISceneRole))
        {
            role.SetIdleAnim(null);
            role.StopAnim();
        }

        // The root and movie system are reset and then resumed, so the movie clock restarts
        // together with the music, which is rewound to 0 below.
        CRoot.GetInstance().Reset();
        CRoot.GetInstance().GetMovieSystem().Reset();
        CRoot.GetInstance().GetMovieSystem().Resume();
        CRoot.GetInstance().GetDanceManager().SetDancing(true);
        AudioSource music = GameObject.Find("MainCamera/Audio").GetComponent<AudioSource>();
        if (null != music)
        {
            music.time = 0.0f;
            music.Play();
        }

        // first loaded finished
        m_bFirst            = 0;

        Int32 _tickcount = 0; 
        ISceneBaseObj baseObj = null; 

        // Each scene role is marked as dancing, and its current, old and original position keys
        // all start at its network PosPoint, or 0 when none is set.
        while( null != (baseObj = CRoot.GetInstance().GetSceneService().GetRoleObj(_tickcount++)) )
        { 
            // 设置组队中 
            baseObj.GetUserProperty().Add("IsDancing", (int)(1)); 

            // 场景角色的默认站位 
            int posPoint = baseObj.GetNetProperty().GetInt("PosPoint", 0); 
            baseObj.GetUserProperty().Add("CurPosPoint", posPoint); 
            baseObj.GetUserProperty().Add("OldPosPoint", posPoint); 
            baseObj.GetUserProperty().Add("OrgPosPoint", posPoint); 
        } 

        // 重设
        CRoot.GetInstance().GetCamera().SetWatchTarget(IHelp.GetMainRole().GetTransform());

        // 初始化镜头动画
        int sceneId = IHelp.GetSceneManager().GetSceneObj().GetUserProperty().GetInt("SceneID", 0);
        //--------------------------------------------------

        CAnimSequence sequence = CRoot.GetInstance().GetMovieSystem().GetSequence("camera");
        if (null != sequence)
        {
            CCameraUnityAnim anim = new CCameraUnityAnim() ;
            anim.SetTimeRange(0.0f, 1.0f);

            // The path is built from the scene id, for example scene 12 gives "Scene/12/S12_1",
            // played over the 0 to 1 time range set above.
            anim.LoadCameraAnim("Scene/" + sceneId + "/S" + sceneId + "_" + 1);

            // The return value of IsReady is discarded here.
            anim.IsReady();
            sequence.AddNode(anim);
        }

        // close ui
        DestroyWaittingRoomUI();

        // 动画播放完毕, 加载游戏舞台, 并, 开始下落
        if (null != m_GameStage)
        {
            // The stage is activated first, then sent Update and OnInit in that order.
            m_GameStage.SetActive(true);
            m_GameStage.SendMessage("Update", SendMessageOptions.DontRequireReceiver);
            m_GameStage.SendMessage("OnInit", SendMessageOptions.DontRequireReceiver);
        }

        // 完美gam的初始化
        if (CDanceModeManager.PlayMode == ENUM_PLAY_MODE.PLAY_MODE_SCORE)
        {
            // Classical key logic is initialised only for the score play mode.
            ClassicalKeyLogic.GetInstance().Init();            
        }  
    }
    /// <summary>
    /// Closes the waiting-room UI by disabling the message box registered under the guild key.
    /// </summary>
    public void DestroyWaittingRoomUI()
    {
        // close waitting room ui.
        CMsgBoxControl.GetInstance().Disable(enumMsgBoxCustomKey.MsgBoxKey_Guild, false);
    }
	//-------------------------------------------------------
	void Update()
	{	
        // 设置由于上层事件而导致的第一次更新
        if (0 > m_bFirst)
        {
            // During the countdown frames, this block returns before anything else in Update runs,
            // including the framework tick.
            m_bFirst += 1;

            // 向服务器报告已经可以开始游戏
            if (0 == m_bFirst)
            {
                CRoot.GetInstance().GetNetControl().SendStageReady();                
            }
            return;
        }


        // try async load
        string resourceName = IResourceManager.GetInstance().PopAsyncTask();
        // Only one queued async resource is popped per frame; it is started as the LoadResource
        // coroutine by name.
        if (null != resourceName)
        {
            StartCoroutine("LoadResource", resourceName);
        }

        // may be go back login page ?
        if (!CPveManager.GetInstance().IsPveMode() && enumNetState.enumNetStateLogonLobby == CRoot.GetInstance().GetNetControl().GetNetState())
        {
            // Outside PVE, reaching the lobby state tears down scene objects, movie sequences and
            // resources, then routes through the loading level to the Personal scene.
            IHelp.GetSceneManager().DestroyAll(true);
            CRoot.GetInstance().GetMovieSystem().DelSequenceAll();
            IResourceManager.ForceClearAll();
            CRoot.GetInstance().Reset();
            CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_CreateRoom);
            CRoot.GetInstance().SetLoadingSceneName(@"Personal");
            Application.LoadLevel(@"loading");
            return;
        }

        if (m_bDancing)
        {
            // 如果是pve模式， 并且动画还没播放完毕， 直接tick0
            if (CPveManager.GetInstance().IsPveMode() && !CRoot.GetInstance().GetMovieSystem().IsPlaying())
            {
                // In PVE, while the movie is not playing, the framework is ticked with zero time
                // so it does not advance.
                CRoot.GetInstance().OnTick(0.0f);
                return;
            }

            GameObject obj          = GameObject.Find("MainCamera/Audio");
            AudioSource music       = (null != obj) ? obj.GetComponent<AudioSource>(): null;
            if (null != music && music.isPlaying)
            {
                // Ticks by the gap between audio position and movie position so the movie catches
                // up to the music, for example music at 10.50 and movie at 10.48 gives a tick of
                // 0.02.
                float tell = CRoot.GetInstance().GetMovieSystem().Tell();
                CRoot.GetInstance().OnTick(music.time - tell);
            }
            else
            {
                // Without a playing audio source, frame time is used instead.
                CRoot.GetInstance().OnTick(Time.deltaTime);
            }
        }
        else
        {
            CRoot.GetInstance().OnTick(Time.deltaTime);

            // 得到主角龙套的Idle动作片段
            long currentPlayerID = CRoot.GetInstance().GetSceneService().GetMainRole().GetUserId();

            // Scans all roles every frame until GetRoleObj returns null.
            Int32 _tickcount = 0; ISceneBaseObj baseObj = null; 
            while (null != (baseObj = CRoot.GetInstance().GetSceneService().GetRoleObj(_tickcount++)))
            {
                ISceneRole role = baseObj as ISceneRole;
                // Only other players' roles that are not yet valid are handled; a role that is not
                // ready gets LoadRoleModel called again on each frame until it is.
                if (null != role && currentPlayerID != role.GetUserId() && !role.IsValid())
                {
                    if (role.IsReady())
                    {
                        role.SubmitToScene();

                        string idle = role.GetIdleAnimName();
                        AnimationClip clip = CAnimManager.GetAnimClip(idle);
                        if (null != clip)
                        {
                            role.SetIdleAnim(clip);
                            // 强制 更新一帧
                            role.Update(0.001f);
                        }


                        CDanceModeManager.GetDanceModeIns().OnRoleReady(role);
                        role.OnReady();

                        if (!CPveManager.GetInstance().IsPveMode())
                        {
                            // Send all player ready command.
                            // 通知客户端和服务器， 所有人已经准备好了
                            m_PlayerCountOfReadyState++;

                            // The added one counts the main role, so with 4 roles in the scene the
                            // message goes out once 3 other roles have become ready.
                            if (m_PlayerCountOfReadyState + 1 >= IHelp.GetSceneManager().GetRoleNum())
                            {
                                // main role send ready commond
                                {
                                    // The main role sends the ready message with the code 103 and
                                    // its own user id.
                                    CDataArray dataArray = new CDataArray();
                                    dataArray.Push(103);
                                    dataArray.Push(IHelp.GetMainRole().GetUserId());
                                    dataArray.Flush();
                                }

                                // jump out, wait for another scene 
                                m_PlayerCountOfReadyState = -6;
                                // After sending, the counter is set to -6, which also blocks the
                                // 30-second fallback below since that needs a non-negative
                                // counter, and the scan stops for this frame.
                                break;
                            }
                        }
                        else
                        {
                            // 如果是pve 模式，每个人自己设置自己准备好了也没关系
                            // 通知客户端和服务器， 所有人已经准备好了
                            if (0 == role.GetUserProperty().GetInt("SendReady", 0))
                            {
                                {
                                    // In PVE, each role sends its own ready message once; the
                                    // SendReady user property stops repeats on later frames.
                                    CDataArray dataArray = new CDataArray();
                                    dataArray.Push(103);
                                    dataArray.Push(role.GetUserId());
                                    dataArray.Flush();
                                }

                                role.GetUserProperty().Add("SendReady", 1);                                
                            }
                        }
                    }
                    else
                    {
                        role.LoadRoleModel();
                    }
                }
            }
            

            // 30秒钟没有其他玩家进入， 自动开始游戏
            if (0 <= m_PlayerCountOfReadyState && !CPveManager.GetInstance().IsPveMode() && (Time.timeSinceLevelLoad - m_fTimeOverTimeLabor) > 30.0f)
            {
                // After 30 seconds without the full set of roles, the main role sends the ready
                // message itself; -6 keeps this from firing again.
                m_PlayerCountOfReadyState = -6;
                CDataArray dataArray = new CDataArray();
                dataArray.Push(103);
                dataArray.Push(IHelp.GetMainRole().GetUserId());
                dataArray.Flush(); 
            }
        }
	}

    //-------------------------------------------------------
    // Extern Resource Load
    IEnumerator LoadResource(string resName)
    {
        // Waits one frame before running the resource load.
        yield return 1;
        IResourceManager.GetInstance().DoResourceCoroutine(resName);
    }

	//-------------------------------------------------------
    void LateUpdate()
    {
        // Runs the framework's post-animation step after every Update.
        CRoot.GetInstance().OnAfterAnim();
    }

    //----------------------------------------------
    private void OnPlayReady(bool firstCall, float fTimeDelta, int userData)
    {
        // Timed event callback that plays the ready voice clip; its parameters are not used.
        AudioClip clip = IResourceManager.GetInstance().GetAudioClip("Midi/v_ready");
        CRoot.GetInstance().GetSoundManager().PlayOnce(clip);
    }

    //----------------------------------------------
    private void OnPlayGo(bool firstCall, float fTimeDelta, int userData)
    {
        // Timed event callback that plays the go voice clip; its parameters are not used.
        AudioClip clip = IResourceManager.GetInstance().GetAudioClip("Midi/v_go");
        CRoot.GetInstance().GetSoundManager().PlayOnce(clip);
    }

    //---------------------------------------------------
    private void OnMusicInfoEnd(bool firstCall, float fTimeDelta, int userData)
    {
        // The null check makes repeat calls do nothing; the material and its texture are unloaded
        // before the window is destroyed.
        if (null != m_MusicInfo)
        {
            // 释放资源
            Material mat =  Resources.Load(@"ui/muiscInfo/mat/musicInfo", typeof(Material))as Material ;
            if (null != mat)
            {
                if (null != mat.mainTexture)
                {
                    Resources.UnloadAsset(mat.mainTexture);
                }
                Resources.UnloadAsset(mat);
                mat = null;
            }
            Destroy(m_MusicInfo);
            m_MusicInfo = null;
        }
    }

    //--------------------------------------------------
    // 角色动画播放结束
    private void OnRoleAnimEnd()
    {
        // notify scene obj
        Transform SceneObj = IHelp.GetSceneManager().GetSceneObj().GetTransform();
        if (null != SceneObj)
        {
            SceneObj.SendMessage("OnEndShowRoles", SendMessageOptions.DontRequireReceiver);
        }

        // 开始播放准备声音
        ISceneBaseObj Obj = null;
        Int32 _tickcount = 0; 
        // Re-enables every role and resets it to its idle clip with a tiny forced update.
        while (null != (Obj = IHelp.GetSceneManager().GetRoleObj(_tickcount++)))
        {
            Obj.SetEnable(true);

            // 强制设置模型动画
            String idle = (Obj as ISceneRole).GetIdleAnimName();
            // The current animation is stopped even when no idle clip is found for the role.
            Obj.StopAnim();

            AnimationClip clip = CAnimManager.GetAnimClip(idle);
            if (null != clip)
            {
                Obj.SetIdleAnim(clip);

                // 强制 更新一帧
                Obj.Update(0.001f);
            }
        }

        // start 
        if (null != m_MusicInfo)
        {
            m_MusicInfo.SetActive(true);
            // The music info window is shown and sent OnInit to start its display.
            m_MusicInfo.SendMessage("OnInit", SendMessageOptions.DontRequireReceiver);
        }


        // 开始倒数文字
        IHelp.GetEventManager().PushOnce(0.2f, OnPlayReady);
        // The delays run from the end of the role animation: ready voice at 0.2, go voice at 3.32,
        // music info removed at 4.6, and _StartGame at 5.0.
        IHelp.GetEventManager().PushOnce(3.32f, OnPlayGo);

        // 开始音乐表演文字消失
        IHelp.GetEventManager().PushOnce(4.6f, OnMusicInfoEnd);

        IHelp.GetEventManager().PushOnce(5.0f, CCustomMsgProc._StartGame);

        // 恢复摄像机的位置
        Camera currentCamera = CRoot.GetInstance().GetCamera().GetActiveCamera();
        if (null != currentCamera)
        {
            // Puts the camera back to the pose saved in OnBeforeMusicShowRoles.
            currentCamera.transform.position = m_OldCameraPos;
            currentCamera.transform.rotation = m_OldCameraRotation;
        }
    }
}
