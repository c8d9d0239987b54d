/*
 * Runs the loading screen that comes before the introduction scene as a strict one-step-per-frame
 * state machine. It waits for the server "Sex" property, the reloaded main role, and scene 0. It
 * then loads the "Sound/00002" audio, which UIIntroduction later plays, and finally waits for the
 * "Config/00002" movie sequences. While the movie config loads, package resource-task counts drive
 * the progress. The target scene then loads asynchronously. Each frame also ticks the root, pumps
 * one pending async resource task, and reports progress to CLoadingWatch.
 */
using UnityEngine;
using System.Collections;

public class CLoadingIntroduction : MonoBehaviour
{
    /// <summary>
    /// Steps are reached strictly in declaration order; enumIntroStep_End is never assigned here.
    /// </summary>
    private enum enumIntroStep
    {
        enumIntroStep_None,
        enumIntroStep_ServerDone,
        enumIntroStep_RoleDone,
        enumIntroStep_SceneDone,
        enumIntroStep_SoundDone,
        enumIntroStep_DanceResDone,
        enumIntroStep_End
    }
    enumIntroStep m_IntroStep = enumIntroStep.enumIntroStep_None;

    private AsyncOperation async = null;
    // Use this for initialization
    void Awake()
    {
        async = null;
    }
    void Start()
    {
        m_IntroStep = enumIntroStep.enumIntroStep_None;
        // Clears and pauses the movie system so that only the sequences loaded from "Config/00002"
        // exist later.
        ZaldaDor.CRoot.GetInstance().GetMovieSystem().DelSequenceAll();
        ZaldaDor.CRoot.GetInstance().GetMovieSystem().Pause();
    }

    // Update is called once per frame
    void Update ()
    {
        ZaldaDor.CRoot.GetInstance().OnTick(Time.deltaTime);

        string resName = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().PopAsyncTask();
        if (null != resName)
        {
            StartCoroutine("LoadResource", resName);
        }

        float progress = 0f;
        // The else-if chain advances at most one step per frame, so each readiness change shows
        // for at least one frame.
        if (m_IntroStep == enumIntroStep.enumIntroStep_None)
        {
            //基本准备
            if (ZaldaDor.IHelp.GetMainRole().GetNetProperty().Check("Sex"))
            {
                m_IntroStep = enumIntroStep.enumIntroStep_ServerDone;
                // Reload is requested once, as the step leaves None; the next step polls IsReady
                // on the reloaded role.
                ZaldaDor.IHelp.GetSceneManager().GetMainRole().Reload();
            }
        }
        else if (m_IntroStep == enumIntroStep.enumIntroStep_ServerDone)
        {
            //模型网络准备实例化
            if (ZaldaDor.CRoot.GetInstance().GetSceneService().GetMainRole().IsReady())
            {
                m_IntroStep = enumIntroStep.enumIntroStep_RoleDone;
                ZaldaDor.IHelp.GetSceneManager().SetSceneID(0);
                ZaldaDor.IHelp.GetSceneManager().GetSceneObj().Reload();
            }
            progress = 0.1f;
        }
        else if (m_IntroStep == enumIntroStep.enumIntroStep_RoleDone)
        {
            //场景准备实例化
            if (ZaldaDor.IHelp.GetSceneManager().GetSceneObj().IsReady())
            {
                m_IntroStep = enumIntroStep.enumIntroStep_SceneDone;
                // The sound is created here and polled by state in the next step.
                ZaldaDor.Framework.Resource.IResourceManager.GetInstance().CreateResource("Sound/00002",true);
            }
            progress = 0.3f;
        }
        else if (m_IntroStep == enumIntroStep.enumIntroStep_SceneDone)  //音乐准备
        {
            if (ZaldaDor.Framework.Resource.IResourceManager.GetInstance().GetResState("Sound/00002") == ZaldaDor.Framework.Resource.enumResState.enumResState_InMemory)
            {
                m_IntroStep = enumIntroStep.enumIntroStep_SoundDone;
                // Package resource recording is reset and begun just before the movie config is
                // loaded. It is ended once the movie system is ready, and its total and done
                // counts feed the progress.
                ZaldaDor.Framework.Package.CPackageManager.GetInstance().ResetAutoResRecord();
                ZaldaDor.Framework.Package.CPackageManager.GetInstance().BeginAutoResRecord();
                ZaldaDor.CRoot.GetInstance().GetMovieSystem().LoadFromXml("Config/00002");
            }
            progress = 0.4f;
        }
        else if (m_IntroStep == enumIntroStep.enumIntroStep_SoundDone)  //动画准备
        {
            if (ZaldaDor.IHelp.GetMovieSystem().GetSequenceCount() != 0)
            {
                int total = ZaldaDor.Framework.Package.CPackageManager.GetInstance().GetTotalResTaskCount();
                int now = ZaldaDor.Framework.Package.CPackageManager.GetInstance().GetDoneResTaskRef();
                // A zero total gives 0 instead of dividing by zero. Example: 30 of 60 tasks done
                // gives 0.4 + 0.4 * 0.5 = 0.6.
                float percent = (total==0)?0f:((float)now) / ((float)total);
                progress = 0.4f + 0.4f * percent;
            }

            if (ZaldaDor.IHelp.GetMovieSystem().IsReady())
            {
                ZaldaDor.Framework.Package.CPackageManager.GetInstance().EndAutoResRecord();
				m_IntroStep = enumIntroStep.enumIntroStep_DanceResDone; 
                // The step changes in the same branch, so the scene load coroutine starts only
                // once.
                StartCoroutine(LoadScene());
            }
        }
        else if(m_IntroStep == enumIntroStep.enumIntroStep_DanceResDone)  //舞蹈准备
        {
            // Example: scene load progress 0.5 gives 0.8 + 0.1 = 0.9. With no loading scene name,
            // progress holds at 0.8.
            progress = 0.8f + ((null != async) ? 0.2f * async.progress : 0f);
        }

        CLoadingWatch loading = GetComponent<CLoadingWatch>();
        if (null != loading)
        {
            loading.SetStep(progress);
        }
    }
    IEnumerator LoadResource(string resName)
    {
        // Waits one frame before running the named resource task.
        yield return 1;
        ZaldaDor.Framework.Resource.IResourceManager.GetInstance().DoResourceCoroutine(resName);
    }

    IEnumerator LoadScene()
    {
        string loadingName = ZaldaDor.CRoot.GetInstance().GetLoadingSceneName();
        if (null != loadingName)
        {
            async = Application.LoadLevelAsync(loadingName);
        }
        yield return async;
    }
}
