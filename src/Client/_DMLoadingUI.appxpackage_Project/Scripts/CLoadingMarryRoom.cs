/*
 * Runs a room loading screen as a per-frame state machine. It first waits for server data and a
 * scene ID, then for the main role, then the scene object, then music and shop-recommend data.
 * Finally it loads the scene named by the root asynchronously. Start clears room chat and reloads
 * every role object before stepping begins. Each Update also ticks the root, hands one queued
 * resource name to a coroutine, and reports a progress value to CLoadingWatch if one is present.
 */
using UnityEngine;
using System.Collections;
using ZaldaDor;
using ZaldaDor.Net;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Misc;

public class CLoadingMarryRoom : MonoBehaviour
{
    enum enumPersonalStep
    {
        enumPersonalStep_None,
        enumPersonalStep_ServerDone,
        enumPersonalStep_RoleDone,
        enumPersonalStep_WaitSceneDone,
        enumPersonalStep_ConfigDone,
        enumPersonalStep_End
    }
    // Use this for initialization
    void Awake()
    {
        async = null;
    }

    // Use this for initialization
    void Start()
    {
        CChatManager.GetInstance().DeleteChatData(enumChatChannel.enumChatChannel_Room);
		shopModel.GetInstance().SetAvatarEnable(false);

        IResourceManager.GetInstance().CreateResource("ui/anim/appeared", false);
        IResourceManager.GetInstance().CreateResource("ui/anim/disappear", false);

        int iIndex = 0;
        ISceneBaseObj pkRoleObj = null;
        // Reloads role objects at index 0, 1, 2 and onward until GetRoleObj returns null.
        while ((pkRoleObj = IHelp.GetSceneManager().GetRoleObj(iIndex++)) != null)
        {
            pkRoleObj.Reload();
        }

        m_loadingStep = enumPersonalStep.enumPersonalStep_None;
    }

    // Update is called once per frame
    void Update()
    {
        CRoot.GetInstance().OnTick(Time.deltaTime);

        string resName = IResourceManager.GetInstance().PopAsyncTask();
        if (resName != null)
        {
            StartCoroutine("LoadResource", resName);
        }

        float progress = 0;

        // The step blocks below are separate ifs checked in order, so a step reached in one block
        // is handled by the next block in the same frame, and the later progress value wins. For
        // example, if the role is already ready at ServerDone, that frame reports 0.3.
        if ( (m_loadingStep == enumPersonalStep.enumPersonalStep_None) && IHelp.GetMainRole().GetNetProperty().Check("Sex") && (2000 <= IHelp.GetSceneManager().GetSceneID()))
        {
            m_loadingStep = enumPersonalStep.enumPersonalStep_ServerDone;
        }

        if (m_loadingStep == enumPersonalStep.enumPersonalStep_ServerDone)
        {
            if (IHelp.GetMainRole().IsReady())
            {
                m_loadingStep = enumPersonalStep.enumPersonalStep_RoleDone;           
                IHelp.GetSceneManager().GetSceneObj().Reload();
            }
            progress = 0.1f;
        }

        if (m_loadingStep == enumPersonalStep.enumPersonalStep_RoleDone)
        {
            if (IHelp.GetSceneManager().GetSceneObj().IsReady())
            {
                m_loadingStep = enumPersonalStep.enumPersonalStep_WaitSceneDone; 
                          
                // The return values are discarded. These calls only obtain the instances that the
                // next step polls with IsReady.
                shopRecommend.GetInstance();       
                CMessageManager.GetInstance();            
                CMusicManager.GetInstance();
            }           
            progress = 0.3f;
        }

        if (m_loadingStep == enumPersonalStep.enumPersonalStep_WaitSceneDone)
        {
            if (CMusicManager.GetInstance().IsReady() && shopRecommend.GetInstance().IsReady())
            {
                m_loadingStep = enumPersonalStep.enumPersonalStep_ConfigDone;
                StartCoroutine(LoadScene());                
            }
            progress = 0.4f;
        }

        if (m_loadingStep == enumPersonalStep.enumPersonalStep_ConfigDone)
        {
            // This stays 0.5 until LoadScene assigns async. With async.progress at 0.4 it reports
            // 0.5 + 0.2 = 0.7.
            progress = 0.5f + ((async != null)?(0.5f*async.progress):0);        
        }

        CLoadingWatch loadingWatch = GetComponent<CLoadingWatch>();
        if (null != loadingWatch)
        {
            loadingWatch.SetStep(progress);
        }
    }

    IEnumerator LoadResource(string resName)
    {
        yield return 1;
        IResourceManager.GetInstance().DoResourceCoroutine(resName);
    }

    IEnumerator LoadScene()
    {
        // A random active music index is set before the scene load starts.
        int nGetVal = UnityEngine.Random.Range(0,CMusicManager.GetInstance().GetMusicCount()-1);
		CMusicManager.GetInstance().SetActiveMusicIndex(nGetVal);
        string loadingName = CRoot.GetInstance().GetLoadingSceneName();
        if (loadingName != null)
            async = Application.LoadLevelAsync(loadingName);

        yield return async;
    }   
    private enumPersonalStep m_loadingStep;
    private AsyncOperation async = null;
}
