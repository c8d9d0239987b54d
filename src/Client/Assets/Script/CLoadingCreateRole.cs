/*
 * Runs the role-creation loading screen by waiting on a fixed chain of readiness checks and then
 * loading the target scene in the background. Start asks the two preset roles, found by user IDs 0
 * and 1, to load their sub-models. Each Update ticks the root, hands at most one pending async
 * resource name to the LoadResource coroutine, and advances m_loadingStep through male role,
 * female role, text helper and sensitive-word manager readiness. Once all four are ready it starts
 * LoadScene, and from then on the reported progress follows the scene load. The current progress
 * is passed to CLoadingWatch on the same object.
 */
using UnityEngine;
using System.Collections;

public class CLoadingCreateRole : MonoBehaviour
{
    /// <summary>
    /// Stage index from 0 to 5; stage 5 is terminal and only tracks the scene load.
    /// </summary>
    private int m_loadingStep = 0;
    private AsyncOperation async = null;
    void Awake()
    {
        async = null;
    }
    void Start()
    {
        ZaldaDor.Framework.Scene.ISceneRole maleobj = ZaldaDor.IHelp.GetSceneManager().FindRoleByUserID(0L);
        ZaldaDor.Framework.Scene.ISceneRole femaleobj = ZaldaDor.IHelp.GetSceneManager().FindRoleByUserID(1L);
        maleobj.LoadSubModels();
        femaleobj.LoadSubModels();
        m_loadingStep = 0;
    }
    void Update()
    {
        ZaldaDor.CRoot.GetInstance().OnTick(Time.deltaTime);

        string resName = ZaldaDor.Framework.Resource.IResourceManager.GetInstance().PopAsyncTask();
        if (null != resName)
        {
            StartCoroutine("LoadResource", resName);
        }

        float progress = 0f;
        // The stages are separate ifs, not else-ifs, so a stage that completes lets the following
        // stages run in the same frame.
        if (m_loadingStep == 0)
        {
            //基本准备
            ZaldaDor.Framework.Scene.ISceneRole role = ZaldaDor.IHelp.GetSceneManager().FindRoleByUserID(0L);
            if (role.IsReady())
            {
                m_loadingStep = 1;
            }
        }

        if (m_loadingStep == 1)
        {
            ZaldaDor.Framework.Scene.ISceneRole femalerole = ZaldaDor.IHelp.GetSceneManager().FindRoleByUserID(1L);
            if (femalerole.IsReady())
            {
                m_loadingStep = 2;
            }
            progress = 0.2f;
        }

        if (m_loadingStep == 2)
        {
            if (ZaldaDor.Framework.Misc.CTextHelp.GetInstance().IsReady())
            {
                m_loadingStep = 3;
            }
            progress = 0.4f;
        }

        if (m_loadingStep == 3)
        {
            if (ZaldaDor.Framework.Misc.CSensitiveWordManager.GetInstance().IsReady())
			{
                m_loadingStep = 4;
			}
            progress = 0.5f;
        }

        if (m_loadingStep == 4)
        {
            // Called only for the singleton's creation side effects; the instance is not kept.
            ZaldaDor.Logic.CRandomRoleName.GetInstance();

            StartCoroutine(LoadScene());
            // Moving to stage 5 in the same frame keeps the scene load coroutine from being
            // started twice.
            m_loadingStep = 5;
            progress = 0.6f;
        }

        if (m_loadingStep == 5)
        {
            progress = 0.6f;
            // async stays null if no loading scene name was set, and progress then holds at 0.6.
            // Example: async.progress 0.5 gives 0.6 + 0.4 * 0.5 = 0.8.
            if (null != async)
            {
                progress += 0.4f * async.progress;
            }
        }

        CLoadingWatch loading = GetComponent<CLoadingWatch>();
        if (null!=loading)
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
