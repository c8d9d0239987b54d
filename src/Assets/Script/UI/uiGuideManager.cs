/*
 * Shows the static tutorial panels for one guide module at a time, driven by the module and step
 * stored in CGuideManager. While this window is enabled, page changes in CDelayBindWndCtrl are
 * switched off, and OnDisable switches them back on. On the first Update after each show, the
 * stored module's panel is activated and its step child is shown. Story steps then advance on
 * timed events, except step 1, which waits for the open-box button; other modules show each step
 * with its dialogue text and a fade-in.
 */
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;
using UnityEngine;

// 注意：由于引导窗口受CDelayBindWndCtrl管理，故OnEnable/OnDisable会被调用
public class uiGuideManager : MonoBehaviour
{
    public Transform m_GuideModulePVE;
    public Transform m_GuideModulePVP;
    public Transform m_GuideModuleShop;
    public Transform m_GuideModuleTask;
    public Transform m_GuideModuleInteract;
    public Transform m_GuideModuleStory;
    public Transform m_GuideModuleCreateRole;

    /// <summary>
    /// Level time at which story step 1 was shown; OnGuideProc uses it to ignore the open-box
    /// button for the first 9 seconds.
    /// </summary>
    private float m_StoryFirstStepStartTime;

    void Awake()
    {
        CDelayBindWndCtrl.GetInstance().IsEnableChangePage = false;

        m_StoryFirstStepStartTime = 0.0f;
    }

    void Update()
    {
        // 每次show引导窗口后的第1次Update根据引导管理器记录设置正确的引导流程
        if (CGuideManager.GetInstance().IsInGuideState && CGuideManager.GetInstance().IsFirstTime)
        {
            // The flag is cleared first so the setup runs once per show, not every frame.
            CGuideManager.GetInstance().IsFirstTime = false;
            _SwitchGuideModule((enumGuideModule)CGuideManager.GetInstance().CurrentModule);
            _SwitchGuideStep(CGuideManager.GetInstance().NextStep);
        }
    }

    void OnEnable()
    {
        CDelayBindWndCtrl.GetInstance().IsEnableChangePage = false;
    }

    void OnDisable()
    {
        CDelayBindWndCtrl.GetInstance().IsEnableChangePage = true;
    }

    void OnGuideProc(GameObject destObj)
    {
        if (null == destObj)
        {
            return;
        }

        string strObjName = destObj.name;

        if (enumGuideModule.enumGuideModule_Story == (enumGuideModule)CGuideManager.GetInstance().CurrentModule)
        {
            // Only step 1 reacts to the open-box button, and only once 9 seconds have passed since
            // that step was shown, matching the 9-second wait scheduled for it; earlier clicks are
            // ignored.
            if ("btnOpenBox" == strObjName && 1 == CGuideManager.GetInstance().NextStep)
            {
                float fTimeDelta = Time.timeSinceLevelLoad - m_StoryFirstStepStartTime;

                if (fTimeDelta >= 9.0f)
                {
                    // 播放开箱音效
                    Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
                    AudioSource ambentAS = (null != uiCamera) ? uiCamera.GetComponent<AudioSource>() : null;

                    if (null != ambentAS)
                    {
                        AudioClip oPlayAudioClip = IResourceManager.GetInstance().GetAudioClip("Midi/LoveGuild/openbox");

                        if (null != oPlayAudioClip)
                        {
                            ambentAS.PlayOneShot(oPlayAudioClip);
                        }
                    }

                    // NextStep is advanced before switching so the stored step and the shown child
                    // agree.
                    ++CGuideManager.GetInstance().NextStep;
                    _SwitchGuideStep(CGuideManager.GetInstance().NextStep);
                }
            }

            if ("btnSkipStory" == strObjName)
            {
                // Skipping moves NextStep one past the story's last step without calling
                // _SwitchGuideStep. A later switch to that step falls outside the valid range and
                // changes nothing.
                CGuideManager.GetInstance().NextStep = (1 + CGuideConfig.GetStepCount((int)enumGuideModule.enumGuideModule_Story));
            }

            return;
        }
    }

    private void _SwitchGuideModule(enumGuideModule module)
    {
        // Each container is shown only for its own module, and the PVE container is shared by win
        // and lose. Modules without a case here, such as Dancekey, leave all of them hidden.
        m_GuideModuleTask.gameObject.SetActive(module == enumGuideModule.enumGuideModule_Task);
        m_GuideModulePVE.gameObject.SetActive((module == enumGuideModule.enumGuideModule_PVELose) || (module == enumGuideModule.enumGuideModule_PVEWin));
        m_GuideModuleShop.gameObject.SetActive(module == enumGuideModule.enumGuideModule_Shop);
        m_GuideModulePVP.gameObject.SetActive(module == enumGuideModule.enumGuideModule_PVP);
        m_GuideModuleInteract.gameObject.SetActive(module == enumGuideModule.enumGuideModule_Interactive);
        m_GuideModuleStory.gameObject.SetActive(module == enumGuideModule.enumGuideModule_Story);
        m_GuideModuleCreateRole.gameObject.SetActive(module == enumGuideModule.enumGuideModule_CreateRole);
    }

    private void _SwitchGuideStep(int step)
    {
        Transform oCurModule = _GetCurGuideModule();

        if (null == oCurModule)
        {
            return;
        }

        // Steps are 1-based child names running from 1 to the module's step count; a step outside
        // that range leaves every child as it was.
        int iStepCount = CGuideConfig.GetStepCount(CGuideManager.GetInstance().CurrentModule);

        if (step > 0 && step <= iStepCount)
        {
            // 先隐藏不用显示的引导步骤，再将需要显示的步骤显示
            for (int iIndex = 1; iIndex <= iStepCount; ++iIndex)
            {
                Transform trChildStep = oCurModule.FindChild(iIndex.ToString());

                if (null != trChildStep)
                {
                    if (iIndex == step)
                    {
                        // 显示需要显示的步骤
                        trChildStep.gameObject.SetActive(true);

                        if (enumGuideModule.enumGuideModule_Story == (enumGuideModule)CGuideManager.GetInstance().CurrentModule)
                        {
                            // 角色剧情
                            float fWaitSecs = 0.0f;

                            // The wait before _OnOneStepStoryAniPlayOver is 9 s for step 1, 0.7 s,
                            // 6 s and 16 s for steps 2 to 4, and 0 for any other step.
                            switch (step)
                            {
                                case 1:
                                    fWaitSecs = 9.0f;
                                    m_StoryFirstStepStartTime = Time.timeSinceLevelLoad;
                                    break;
                                case 2:
                                    fWaitSecs = 0.7f;
                                    break;
                                case 3:
                                    fWaitSecs = 6.0f;
                                    break;
                                case 4:
                                    fWaitSecs = 16.0f;
                                    break;
                            }

                            // One event is pushed for each story step shown. Its handler reads
                            // NextStep when it fires, not the step that scheduled it.
                            IHelp.GetEventManager().PushOnce(fWaitSecs, new OnEventCall(_OnOneStepStoryAniPlayOver));
                        }
                        else
                        {
                            // 非角色剧情则直接设置文本，因为文本内容与时序无关
                            string strLabelPath = iIndex + "/npc/Label";
                            // Only the child matching the step gets its text, taken from the
                            // dialogue configured for that module and step.
                            string strLabelContent = CGuideConfig.GetDialogueContent(CGuideManager.GetInstance().CurrentModule, iIndex);
                            oCurModule.FindChild(strLabelPath).GetComponent<UILabel>().text = strLabelContent;

                            // 非角色剧情的NPC和按钮都在同一布局，因为需要播放动画
                            Transform trAniTarget = oCurModule.FindChild(iIndex + "/npc");

                            if (null != trAniTarget)
                            {
                                CMiscHelp.PlayUIFadeInAnim(trAniTarget.gameObject);
                            }
                        }
                    }
                    else
                    {
                        // 隐藏不用显示的步骤
                        trChildStep.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    private bool _CallGuideMethod(int destModule, int destStep)
    {
        // Story steps are never routed here. For other modules, the host object, class and method
        // names come from CGuideConfig, and all three must be non-empty.
        if ((int)enumGuideModule.enumGuideModule_Story == destModule)
        {
            return false;
        }

        string strObjName = CGuideConfig.GetMethodHost(destModule, destStep);
        string strClassPath = CGuideConfig.GetMethodClass(destModule, destStep);
        string strMethodName = CGuideConfig.GetMethodName(destModule, destStep);

        if (string.IsNullOrEmpty(strObjName) || string.IsNullOrEmpty(strClassPath) || string.IsNullOrEmpty(strMethodName))
        {
            return false;
        }

        // The host is looked up by name in the scene. True is returned only when it is found and
        // the message is sent, whether or not anything handles it.
        GameObject oDestObj = GameObject.Find(strObjName);

        if (null != oDestObj)
        {
            oDestObj.SendMessage(strMethodName, SendMessageOptions.DontRequireReceiver);

            return true;
        }

        return false;
    }

    private Transform _GetCurGuideModule()
    {
        switch ((enumGuideModule)CGuideManager.GetInstance().CurrentModule)
        {
            case enumGuideModule.enumGuideModule_Story:
                return m_GuideModuleStory;
            case enumGuideModule.enumGuideModule_CreateRole:
                return m_GuideModuleCreateRole;
            case enumGuideModule.enumGuideModule_Dancekey:
                {
                    // 跳舞引导在整个跳舞界面中，不是静态引导界面，故跳过
                    return null;
                }
            case enumGuideModule.enumGuideModule_Interactive:
                return m_GuideModuleInteract;
            case enumGuideModule.enumGuideModule_Task:
                return m_GuideModuleTask;
            case enumGuideModule.enumGuideModule_PVELose:
            case enumGuideModule.enumGuideModule_PVEWin:
                return m_GuideModulePVE;
            case enumGuideModule.enumGuideModule_Shop:
                return m_GuideModuleShop;
            case enumGuideModule.enumGuideModule_PVP:
                return m_GuideModulePVP;
        }

        return null;
    }

    private void _OnOneStepStoryAniPlayOver(bool firstCall, float fTimeDelta, int userData)
    {
        // Step 1 is left to the open-box button, so its timed event does nothing. Example: 0.7 s
        // after step 2 shows, this moves NextStep to 3 and shows child 3.
        int iCurStep = CGuideManager.GetInstance().NextStep;

        if (1 == iCurStep)
        {
            // 第1步需点击按钮后才进入下一步
            return;
        }

        ++iCurStep;
        _SwitchGuideStep(iCurStep);
        CGuideManager.GetInstance().NextStep = iCurStep;
    }
}
