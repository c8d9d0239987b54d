/*
 * Drives the newbie guide through a lazily created singleton. StartGuide picks a module, shows the
 * guide window under the UI camera and assigns NextStep. The NextStep setter either saves progress
 * or, once the step number passes the module's configured step count, stops the guide and chains
 * into the next module through SwitchToNextModule. StopGuide and PauseGuide both fire the end
 * callback once and clear it; StopGuide destroys the window, while PauseGuide only hides it so
 * that ResumeGuide can show it again. CGuideVer2 is a separate singleton window that forwards a
 * task id to its UI, but only in two named scenes.
 */
using System;
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    public class CGuideManager
    {
        public delegate void OnGuideEndCallback();

        /// <summary>
        /// Setting 9 (the value for which 9 + 1 == 10) builds a CDataArray holding 1073 and flushes
        /// it; any other value is only stored. The None branch of SwitchToNextModule is one path
        /// that sets 9.
        /// </summary>
        public int CurrentModule
        {
            get { return m_CurrentModule; }

            set
            {
                m_CurrentModule = value;

                if (m_CurrentModule + 1 == 10)
                {
                    CDataArray packet = new CDataArray();
                    packet.Push(1073);
                    packet.Flush();
                }
            }
        }

        /// <summary>
        /// Assigning a step either saves it or finishes the module. Example: in a three-step
        /// module, NextStep = 3 saves only when that step's needSave flag is set, while NextStep =
        /// 4 gives 4 - 1 &gt;= 3 and finishes the module. An unknown module has a count of 0, so
        /// any step of 1 or more finishes it at once.
        /// </summary>
        public int NextStep
        {
            get { return m_NextStep; }

            set
            {
                m_NextStep = value;

                //After last step completed
                int stepCount = CGuideConfig.GetStepCount(m_CurrentModule);
                if (m_NextStep - 1 >= stepCount)
                {
                    // Captured before CurrentModule is overwritten with 10, so the chain continues
                    // from the module that just ended. The value 10 does not send the packet in
                    // the CurrentModule setter.
                    int finishedModule = m_CurrentModule;
                    StopGuide();
                    CurrentModule = 10;
                    SaveGuideModule();

                    //Switch Next Module
                    SwitchToNextModule(finishedModule);
                }
                else
                {
                    //Is need save step info
                    if (CGuideConfig.IsNeedSave(m_CurrentModule, m_NextStep))
                    {
                        // GetInstance returns this same object, because the constructor is private
                        // and GetInstance is the only place that creates one.
                        GetInstance().SaveGuideStep(m_NextStep);
                    }
                }
            }
        }

        public bool IsInGuideState
        {
            get { return m_IsInGuideState; }

            set { m_IsInGuideState = value; }
        }

        public bool IsFirstTime
        {
            get { return m_IsFirstTime; }

            set { m_IsFirstTime = value; }
        }

        public bool IsPause
        {
            get { return m_IsPause; }
        }

        public bool IsNeedRearrangeIcon { get; set; }

        #region Data members

        private int m_CurrentModule;                              //Current Module
        private int m_NextStep;                                   //Next Step

        private OnGuideEndCallback m_cbGuideEnd;                  //Guide End Callback
        private bool m_IsInGuideState;                            //Is in guide? true
        private bool m_IsFirstTime;                               //Is Guide First Time?
        private bool m_IsPause;                                   //Is Pause? Only for dancing game
        #endregion

        #region construction and destruction

        /// <summary>
        /// Private, so GetInstance is the only way to get the manager; -1 means no module and no
        /// step yet.
        /// </summary>
        CGuideManager()
        {
            m_CurrentModule = -1;
            m_NextStep = -1;
            m_cbGuideEnd = null;

            m_IsInGuideState = false;
            m_IsFirstTime = true;

            m_IsPause = false;
        }
        #endregion

        #region Instance

        private static CGuideManager s_Instance;

        /// <summary>
        /// Created on the first call and reused afterwards; nothing resets it, so its state carries
        /// over from one guide to the next.
        /// </summary>
        public static CGuideManager GetInstance()
        {
            if (null != s_Instance)
            {
                return s_Instance;
            }

            //construct instance if no instance can be returned
            s_Instance = new CGuideManager();

            return s_Instance;
        }
        #endregion

        /// <summary>
        /// The Count sentinel is ignored. The end callback and CurrentModule are set before InitUI
        /// and NextStep for two reasons: InitUI checks for module 1, and NextStep may finish the
        /// module at once, in which case StopGuide fires this callback.
        /// </summary>
        public void StartGuide(enumGuideModule module, int step, OnGuideEndCallback cbEnd)
        {
            if (enumGuideModule.enumGuideModule_Count == module)
            {
                return;
            }

            m_cbGuideEnd = cbEnd;

            //reset current module
            CurrentModule = (int)module;

            //Init UI
            InitUI();

            //begin guide
            NextStep = step;
            // These flags are written after NextStep returns, so they apply even when that setter
            // has already stopped this module and started the next one.
            IsInGuideState = true;
            IsFirstTime = true;
            m_IsPause = false;
        }

        public void StopGuide()
        {
            IsInGuideState = false;
            m_IsPause = false;

            // Invoked and then cleared, so each callback fires at most once, whether the guide
            // ends through StopGuide or PauseGuide.
            if (null != m_cbGuideEnd)
            {
                m_cbGuideEnd();
                m_cbGuideEnd = null;
            }

            //Destroy UI
            DestroyUI(true);
        }

        /// <summary>
        /// Unlike StopGuide, this only hides the window, keeping it under the UI camera for
        /// ResumeGuide, and leaves IsInGuideState unchanged.
        /// </summary>
        public void PauseGuide()
        {
            m_IsPause = true;
            IsFirstTime = false;

            if (null != m_cbGuideEnd)
            {
                m_cbGuideEnd();
                m_cbGuideEnd = null;
            }

            DestroyUI(false);
        }

        public void ResumeGuide()
        {
            // GetUI still finds the hidden window, because Transform.Find also returns inactive
            // children. InitUI therefore only reactivates it and does not start the module-1 intro
            // again.
            InitUI();

            m_IsPause = false;
            IsInGuideState = true;
            IsFirstTime = true;
        }

        public bool IsInOperationGuide()
        {
            // True while the server-side module value is at most 9, including the -1 default, and
            // the local guide flag is set.
            return GetGuideModuleFromSvr()+1 <= 10 && m_IsInGuideState;
        }

        /// <summary>
        /// Builds the window only when GetUI finds none. Returns false only when a window must be
        /// built and there is no UI camera.
        /// </summary>
        public bool InitUI()
        {
            GameObject guideDlgObj = GetUI();
            if (null == guideDlgObj)
            {
                UnityEngine.Camera uiCam = CRoot.GetInstance().GetCamera().GetUICamera();
                if (null == uiCam)
                {
                    return false;
                }

                GameObject srcObj = IResourceManager.GetInstance().GetGameObj("Prefab/Wnd_Guide");
                guideDlgObj = CMiscHelp.Instantiate(srcObj) as GameObject;
                guideDlgObj.transform.parent = uiCam.transform;
                // Puts the window 5 units past the camera's near clip plane along its local z
                // axis, with identity rotation and unit scale.
                guideDlgObj.transform.localPosition = new Vector3(0f, 0f, uiCam.nearClipPlane + 5f);
                guideDlgObj.transform.localRotation = Quaternion.identity;
                guideDlgObj.transform.localScale = Vector3.one;
                // GetUI and DestroyUI find the window by this exact name.
                guideDlgObj.name = "Wnd_Guide";

                // On first creation, module 1 gets an intro: the camera's Panel child and the
                // EffectRoot object are hidden, and the camera's AudioSource restarts from time 0
                // with the story clip. OnPlayKnockDoorMidi is then queued once to run after 3.1
                // seconds.
                if (m_CurrentModule == 1)
                {
                    //Hide UI
                    Transform panelTrans = uiCam.transform.Find("Panel");
                    if (null != panelTrans)
                    {
                        panelTrans.gameObject.SetActive(false);
                    }

                    //Hide EffectRoot GameObject 
                    GameObject effectRoot = GameObject.Find("EffectRoot");
                    CMiscHelp.SetActive(effectRoot, false);

                    //Start play love story midi
                    AudioSource source = uiCam.GetComponent<AudioSource>();
                    if (null != source)
                    {
                        AudioClip curClip = IResourceManager.GetInstance().GetAudioClip("Midi/LoveGuild/LOVEstory");
                        if (null != curClip)
                        {
                            source.Stop();
                            source.clip = curClip;
                            source.time = 0f;
                            source.Play();
                        }
                    }

                    //Knock door
                    IHelp.GetEventManager().PushOnce(3.1f, OnPlayKnockDoorMidi);
                }
            }
            guideDlgObj.SetActive(true);
            return true;
        }

        /// <summary>
        /// Static so it can be passed to PushOnce; none of its three parameters are used.
        /// PlayOneShot plays the knock over whatever the source is already playing instead of
        /// replacing it.
        /// </summary>
        public static void OnPlayKnockDoorMidi(bool firstCall, float fTimeDelta, int userData)
        {
            //Play only once
            UnityEngine.Camera uiCam = CRoot.GetInstance().GetCamera().GetUICamera();
            AudioSource source = null != uiCam ? uiCam.GetComponent<AudioSource>() : null;
            if (null != source)
            {
                AudioClip knockClip = IResourceManager.GetInstance().GetAudioClip("Midi/LoveGuild/Doorbell");
                if (null != knockClip )
                {
                    source.PlayOneShot(knockClip);
                }
            }
        }


        /// <summary>
        /// true destroys the window immediately, so a later GetUI returns null and InitUI builds a
        /// fresh one; false only deactivates it. Panel is reactivated only when a window was found.
        /// </summary>
        public void DestroyUI(bool isDestroy)
        {
            GameObject guideObj = GetUI();
            if (null != guideObj)
            {
                if (isDestroy)
                {
                    GameObject.DestroyImmediate(guideObj);
                }
                else
                {
                    guideObj.SetActive(false);
                }

                //reset visible
                UnityEngine.Camera uiCam = CRoot.GetInstance().GetCamera().GetUICamera();
                Transform panelTrans = null != uiCam ? uiCam.transform.Find("Panel") : null;
                if (null != panelTrans)
                {
                    panelTrans.gameObject.SetActive(true);
                }
            }
        }

        public GameObject GetUI()
        {
            UnityEngine.Camera uiCam = CRoot.GetInstance().GetCamera().GetUICamera();
            if (null == uiCam)
            {
                return null;
            }

            // Searches only the direct children of the UI camera for Wnd_Guide.
            Transform guideTrans = uiCam.transform.Find("Wnd_Guide");
            return null != guideTrans ? guideTrans.gameObject : null;
        }

        public int GetGuideModuleFromSvr()
        {
            // -1 is the default passed to GetInt for both the module and step properties.
            return IHelp.GetMainRole().GetNetProperty().GetInt("NewbieGuideType", -1);
        }

        public int GetGuideStepFromSvr()
        {
            return IHelp.GetMainRole().GetNetProperty().GetInt("NewbieGuideStep", -1);
        }

        public void SaveGuideModule()
        {
            // Passes step 0 to SaveGuideStep.
            SaveGuideStep(0);
        }

        public void SaveGuideStep(int destStep)
        {
        }

        public void SwitchToNextModule(int curModule)
        {
            // -1 makes the two-argument overload start the next module at step 1.
            SwitchToNextModule(curModule, -1);
        }

        /// <summary>
        /// Maps a finished module to the next one: Story and Dancekey lead to Task, then PVELose,
        /// then Shop, then Interactive. Interactive and any other value start nothing.
        /// </summary>
        public void SwitchToNextModule(int curModule, int destStep)
        {
            enumGuideModule nextModule = enumGuideModule.enumGuideModule_None;

            switch ((enumGuideModule)curModule)
            {
                // None ends the guide instead: the state flag is cleared, and CurrentModule
                // becomes 9, which sends the packet in its setter.
                case enumGuideModule.enumGuideModule_None:
                    GetInstance().IsInGuideState = false;
                    GetInstance().CurrentModule = 9;
                    SaveGuideModule();
                    break;
                case enumGuideModule.enumGuideModule_Story:
                case enumGuideModule.enumGuideModule_Dancekey:
                    nextModule = enumGuideModule.enumGuideModule_Task;
                    break;
                case enumGuideModule.enumGuideModule_Task:
                    nextModule = enumGuideModule.enumGuideModule_PVELose;
                    break;
                case enumGuideModule.enumGuideModule_PVELose:
                    nextModule = enumGuideModule.enumGuideModule_Shop;
                    break;
                case enumGuideModule.enumGuideModule_Shop:
                    nextModule = enumGuideModule.enumGuideModule_Interactive;
                    break;
                default:
                    break;
            }

            if (enumGuideModule.enumGuideModule_None != nextModule)
            {
                // A step of 0 or below starts the next module at step 1, and the new guide has no
                // end callback.
                StartGuide(nextModule, destStep <= 0 ? 1 : destStep, null);
            }
        }
    }

    /// <summary>
    /// A separate lazily created singleton window. TaskID is stored for callers and is not read by
    /// ShowGuideStep.
    /// </summary>
    public class CGuideVer2 : CSimpleDelayBindWndBase
    {
        public GuideTaskID TaskID
        {
            get { return m_TaskID; }
            set { m_TaskID = value; }
        }

        #region Custom Members
        private GuideTaskID m_TaskID;
        #endregion

        #region Instance

        private static CGuideVer2 s_Instance;

        public static CGuideVer2 GetInstance()
        {
            if (null != s_Instance)
            {
                return s_Instance;
            }

            //construct
            s_Instance = new CGuideVer2();

            return s_Instance;
        }
        #endregion

        private CGuideVer2()
        {
            // TaskID starts at GuideTaskID.Count until a caller assigns it.
            m_TaskID = GuideTaskID.Count;
        }

        public void ShowGuideStep(int taskID)
        {
            // Shows nothing unless CTaskConfig says the task needs a guide and the loaded scene
            // name compares equal to Personal or waitingRoom.
            if (!CTaskConfig.GetInstance().IsNeedGuide(taskID) ||
                (0 != Application.loadedLevelName.CompareTo("Personal") &&
                0 != Application.loadedLevelName.CompareTo("waitingRoom")))
            {
                return;
            }

            GameObject rootObj = InitUI();
            if (null != rootObj)
            {
                rootObj.gameObject.SetActive(true);
                // DontRequireReceiver means no error is raised when no component on the object
                // handles OnShowGuideStepProc.
                rootObj.SendMessage("OnShowGuideStepProc", taskID, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
