/*
 * Holds the game's central services in one lazily created singleton and sequences what happens
 * around a scene change. GetInstance builds every service on first use, and other code reaches
 * them through the getters. SetLoadingSceneName tears down per-scene state before a new scene
 * loads, and OnSceneLoadedEnd sets up state chosen by scene name once that scene has loaded. Each
 * frame OnTick drives input, timers, animation and network work, and OnPaintEnd flushes image and
 * font helpers after painting.
 */
using UnityEngine;
using ZaldaDor.Net;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Logic;


namespace ZaldaDor
{
    public class CRoot : ILogicBase
    {
        private ZaldaDor.Net.CNetService                   s_NetService;
        private ZaldaDor.Camera.ICameraBase                s_CameraIns;
        private ZaldaDor.Framework.Movie.CAnimSystem       s_MovieService;
        private ZaldaDor.Framework.CTimerCtrl              s_TimerService;
        private ZaldaDor.Framework.Scene.CSceneService     s_SceneService;
        private ZaldaDor.Framework.Misc.CLogHelp           s_LogHelp;
        private string                                   s_LoadingSceneName;
        private ZaldaDor.Net.CNetMainLogic                 s_NetControl;
        private CAccManager                              s_AccManager;
        private ISoundManager                            s_SoundManager;
        /// <summary>
        /// Null outside the stage and Introduction scenes: created in OnSceneLoadedEnd for those
        /// and dropped in SetLoadingSceneName, so callers of GetDanceManager must check for null.
        /// </summary>
        private ZaldaDor.DanceMode.CDanceManager           s_DanceManager; 
        private CEventManager                            s_EventManager;
        private ZaldaDor.Framework.Location.CLocationManager s_LocationManager;

        /// <summary>
        /// Which personal page to open; starts at PersonPage_Main and keeps the last value given to
        /// SetOpenPage.
        /// </summary>
        private ZaldaDor.Logic.enumPersonPage m_CmdOpenPage;

        /// <summary>
        /// Cleared on every call to SetLoadingSceneName, so a lock set with LockPosition lasts only
        /// until the next scene change starts.
        /// </summary>
        private bool m_bLockPosition;
        
        private CRoot() 
        {
        }

        private static CRoot s_CRootInstance = null;
        /// <summary>
        /// Creates each service; the dance manager is left null because it exists only in
        /// particular scenes.
        /// </summary>
        private void OnInit()
        {
            s_NetService      = new ZaldaDor.Net.CNetService();
            s_CameraIns       = new ZaldaDor.Camera.ICameraBase();
            s_MovieService    = new ZaldaDor.Framework.Movie.CAnimSystem();
            s_TimerService    = new ZaldaDor.Framework.CTimerCtrl();
            s_SceneService    = new ZaldaDor.Framework.Scene.CSceneService();
            s_LogHelp         = new ZaldaDor.Framework.Misc.CLogHelp();
            s_LoadingSceneName = string.Empty;
            s_NetControl       = new ZaldaDor.Net.CNetMainLogic();
            s_SoundManager     = new ISoundManager();
            s_AccManager       = new CAccManager();
            s_EventManager     = new CEventManager();
            s_DanceManager     = null;
            s_LocationManager  = new ZaldaDor.Framework.Location.CLocationManager();
            m_CmdOpenPage      = ZaldaDor.Logic.enumPersonPage.PersonPage_Main;
            m_bLockPosition    = false;
        }

        //此方式为异步的的参数，Game-》Root
        //所有系统需要这些接口
        public static CRoot GetInstance()
        {
            if (s_CRootInstance != null)
            {
                return s_CRootInstance;
            }
            
            // The instance is stored before OnInit runs, so a GetInstance call made while the
            // services are being built returns this same object instead of constructing another,
            // although fields not yet assigned are still null at that point.
            s_CRootInstance = new CRoot();
            s_CRootInstance.OnInit();

            // Runs once, on the first GetInstance, after every service exists.
            ZaldaDor.Framework.Misc.CMiscHelp.OnInitGameRun();

            return s_CRootInstance;
        }

        public ZaldaDor.Camera.ICameraBase GetCamera()
        {
            return s_CameraIns;
        }

        public ZaldaDor.Framework.Movie.CAnimSystem GetMovieSystem()
        {
            return s_MovieService;
        }

        public ZaldaDor.Framework.CTimerCtrl GetTimerCtrl()
        {
            return s_TimerService;
        }

        public ZaldaDor.Framework.Scene.CSceneService GetSceneService()
        {
            return s_SceneService;
        }

        public ZaldaDor.Framework.Misc.CLogHelp GetLogService()
        {
            return s_LogHelp;
        }

        public ZaldaDor.Net.CNetMainLogic GetNetControl()
        {
            return s_NetControl;
        }

        public ZaldaDor.Net.CNetService GetNetService()
        {
            return s_NetService;
        }

        public CAccManager GetAccManager()
        {
            return s_AccManager;
        }

        public ISoundManager GetSoundManager()
        {
            return s_SoundManager;
        }

        public ZaldaDor.DanceMode.CDanceManager GetDanceManager()
        {
            return s_DanceManager;
        }

        public CEventManager GetEventManager()
        {
            return s_EventManager;
        }

        public ZaldaDor.Framework.Location.CLocationManager GetLocationManager()
        {
            return s_LocationManager;
        }
        //----------------------global method---------------------

        //此方式为异步的的参数，Game 向 Root
        public void SetLoadingSceneName(string name)
        {
            LockPosition(false);

            // The previous name is kept so BeforeChangeScene can be told both the scene being left
            // and the one being entered.
            string oldScene = s_LoadingSceneName;
            s_LoadingSceneName = name;

            CMsgManager.GetInstance().SetHintItemEnd();

            //离开场景时删除DanceManger
            if (s_DanceManager != null)
            {
                // Its children are removed before it is detached from the root and the reference
                // is dropped, so GetDanceManager returns null until OnSceneLoadedEnd creates a new
                // one.
                s_DanceManager.RemoveChildren();
                RemoveChild(s_DanceManager);
                s_DanceManager = null;
            }

            ZaldaDor.Logic.CAniTipManager.DestroyAll();

            //清空所有场景中的特效
            ZaldaDor.Framework.CSceneEffectManager.GetInstance().UnRegisterAll();

            //场景切换之前，释放EventMgr的所有等待回调的等待者
            GetEventManager().Reset();
            //离开场景时，播放中的UI动画（特效）全部删除
            ZaldaDor.Logic.CEffectWndManager.GetInstance().ClearAll();

            GetSceneService().BeforeChangeScene(oldScene, name);

            ZaldaDor.Logic.CDelayBindWndCtrl.GetInstance().ClearAutoDestroyBuffer();
            ZaldaDor.Logic.CDelayBindWndCtrl.GetInstance().Clear();

            //通知场景切换场景

            GameObject obj = GameObject.Find("GameController");
            if (null != obj)
            {
                // DontRequireReceiver keeps SendMessage from logging an error when nothing on the
                // GameController object handles OnChangeScene; with no object of that name, no
                // notification is sent.
                obj.SendMessage("OnChangeScene", SendMessageOptions.DontRequireReceiver);
            }

            // Needs the scene service to have a main role, since its user id is read here without
            // a null check.
            ZaldaDor.Logic.shopModel.GetInstance().SetShowAvatarTarget(IHelp.GetMainRole().GetUserId());
        }

        public void OnSceneLoadedEnd()
        {
            // Application.loadedLevelName is the name of the scene that last finished loading, so
            // the switch acts on the new scene, not on s_LoadingSceneName.
            string scene = Application.loadedLevelName;

            switch (scene)
            {
                case "stage":
                    // A dance manager left from an earlier load is reused; either way it is Reset
                    // before use.
                    if (s_DanceManager == null)
                    {
                        s_DanceManager = new ZaldaDor.DanceMode.CDanceManager();
                    }

                    s_DanceManager.Reset();
                    break;
                case "Introduction":
                    if (s_DanceManager == null)
                    {
                        s_DanceManager = new ZaldaDor.DanceMode.CDanceManager();
                    }

                    s_DanceManager.Reset();

                    CreateTouchEffect();

                    break;
                // Character creation and any scene not listed get no setup and no touch effect;
                // stage also gets no touch effect.
                case "createRole":
                    break;
                case "Personal":
                    ZaldaDor.Logic.CSongManager.GetInstance().ResetRandomVar();

                    ZaldaDor.Logic.DanceSceneManager.IsRandomLocal = true;

                    CreateTouchEffect();
                    break;
                case "waitingRoom":
                    ZaldaDor.Logic.CFriendManager.GetInstance().ResetSendInviteTimesAll(ZaldaDor.Logic.enumFriendType.enumFriendType_Friend);
                    ZaldaDor.Logic.CPlayerInviteTable.GetInstance().ResetSendInviteTimesAll();

                    CreateTouchEffect();

                    break;
                case "marriage":
                    ZaldaDor.Logic.CCandyManager.GetInstance().IsMarriySceneReady = true;

                    CreateTouchEffect();
                    break;
                case "Login":
                    CreateTouchEffect();
                    break;
                default:
                    break;
            }
        }
        //------------导入范例，为了引导界面--------------
        private void CreateTouchEffect()
        {
            // Instantiates the prefab at ui/particle/1014/touchEffect; if the result is not a
            // GameObject, the as cast yields null and the effect is skipped.
            GameObject result = Framework.Misc.CMiscHelp.Instantiate(Resources.Load("ui/particle/1014/touchEffect")) as GameObject;

            if (null != result)
            {
                // Parenting to the UI camera requires SetUICamera to have been called first; the
                // local scale is then set to one so the effect is not resized relative to the
                // camera.
                result.transform.SetParent(GetInstance().GetCamera().GetUICamera().transform);
                result.transform.localScale = new Vector3(1,1,1);
            }
        }

        public string GetLoadingSceneName()
        {
            return s_LoadingSceneName;
        }

        public void OnTick(float fDeltaTime)
        {
            // Input detection runs before the timers, animation, network dispatch and base Update
            // of the same tick.
            ZaldaDor.Framework.Misc.CInputHelp.Detect();

            GetTimerCtrl().OnTick(fDeltaTime);                      
            GetMovieSystem().Update(fDeltaTime);
            // Delivers either one link-state change or at most one queued server message to the
            // network listeners per tick.
            GetNetService().OnUpdate();//处理网络收发包
            Update(fDeltaTime);
        }

        public void OnAfterAnim()
        {
            GetMovieSystem().OnAfterUpdate();
            GetSceneService().OnAfterUpdate();
        }

        public void SetOpenPage(ZaldaDor.Logic.enumPersonPage pageIndex)
        {
            m_CmdOpenPage = pageIndex;
        }
        //返回1701功能码打开的子功能选项
        public ZaldaDor.Logic.enumPersonPage GetOpenPage()
        {
            return m_CmdOpenPage;
        }

        public bool IfLockPosition()
        {
            return m_bLockPosition;
        }

        public void LockPosition(bool bLock)
        {
            m_bLockPosition = bLock;
        }

        protected override void OnPaint()
        {
            
        }

        protected override void OnPaintEnd()
        {
            ZaldaDor.Framework.Misc.CImageHelp.Flush();
            ZaldaDor.Framework.Misc.CFontHelp.Flush();
        }
    }
}
