/*
 * Loads a stage as a per-frame state machine. It waits for the in-game network state, the main
 * role, the scene object and its music. Then it loads the movie system's music section and beat
 * key data plus a camera and a music image resource, and finally loads the next scene
 * asynchronously. Start opens CPackageManager's auto resource record, which Update closes on
 * completion, and that manager's task counts drive most of the progress bar. m_fLoadingStep is a
 * field, so each step's value persists across frames.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZaldaDor;
using ZaldaDor.Net;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Version;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Package;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Misc;

public class CLoadingStage : MonoBehaviour
{
    void Awake()
    {      
        m_lastShowStep  = enumLoadingStep.enumLoadingStep_WaitUnKnow;
        m_Step          = enumLoadingStep.enumLoadingStep_WaitServer;
        m_fLoadingStep  = 0;
    	async           = null;		
        m_ListTasks     = new List<string>();
    }

    void Start()
    {       
        CPhotoManager.GetInstance().ClearExceptSceneRoles();  
        GetComponent<CLoadingWatch>().EnableTotalProcess( true );         
        shopModel.GetInstance().SetAvatarEnable(false);
		CPackageManager.GetInstance().ResetAutoResRecord();
		CPackageManager.GetInstance().BeginAutoResRecord();
		CTitleManager.GetInstance().ClearAnimList();
        int iIndex = 0;
        ISceneBaseObj pkRoleObj = null;
        while ((pkRoleObj = IHelp.GetSceneManager().GetRoleObj(iIndex++)) != null)
        {
            pkRoleObj.Reload();
        }

        if (CPveManager.GetInstance().IsPveMode())
        {
            IHelp.GetSceneManager().GetSceneObj().Reload();            
        }else
        {
            // Outside PVE mode the scene ID is the StageModel property minus one, so the default
            // of 1 gives scene ID 0.
            int iPlay = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("StageModel", 1);
            IHelp.GetSceneManager().SetSceneID(iPlay-1);
        }

    }   

    void Update()
    {       
        CRoot.GetInstance().OnTick(Time.deltaTime);
		
		string resName = IResourceManager.GetInstance().PopAsyncTask();
		if (resName != null)
		{
			StartCoroutine("LoadResource", resName);
		}
        
        if( (m_Step == enumLoadingStep.enumLoadingStep_WaitServer) && CRoot.GetInstance().GetNetControl().GetNetState() == enumNetState.enumNetStateInGame)
		{           
			m_Step = enumLoadingStep.enumLoadingStep_WaitRoles;            
		}

        if (m_Step == enumLoadingStep.enumLoadingStep_WaitRoles)
		{
			if (CRoot.GetInstance().GetSceneService().GetMainRole().IsReady())
			{
				m_Step = enumLoadingStep.enumLoadingStep_WaitScene;               
			}
			m_fLoadingStep = 0.05f;
		}

		if (m_Step == enumLoadingStep.enumLoadingStep_WaitScene )
		{
            if (CRoot.GetInstance().GetSceneService().GetSceneObj().IsReady())
            {
                m_Step = enumLoadingStep.enumLoadingStep_WaitMusic;
                // Music preloading starts here and is polled with IsMusicReady in the next step.
                IHelp.GetSceneManager().GetSceneObj().PreLoadMusic();
            }
			m_fLoadingStep = 0.1f;
		} 
		
		if (m_Step == enumLoadingStep.enumLoadingStep_WaitMusic)
		{
            if (IHelp.GetSceneManager().GetSceneObj().IsMusicReady())
            {            
                int iMusicLevel = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("MusicLevel", 1);
				int iMusicId = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("MusicId", 0);
				string xmlName = "SoundInfo/" + iMusicId;

				CRoot.GetInstance().GetMovieSystem().Pause();
                CRoot.GetInstance().GetMovieSystem().LoadFromXml(xmlName);
                CRoot.GetInstance().GetMovieSystem().ChooseMusicSection();
                CRoot.GetInstance().GetMovieSystem().ChooseBeatKeyData(iMusicLevel);                               

                int iSceneID = IHelp.GetSceneManager().GetSceneObj().GetUserProperty().GetInt("SceneID");                    
                
                // For SceneID 12 this path is "camera/Scene/12/S12_1".
                string loadCamera = "camera/Scene/" + iSceneID.ToString()+"/S" + iSceneID.ToString()+ "_1";
				IResourceManager.GetInstance().CreateResource(loadCamera, true);
				// Both names go into m_ListTasks so that WaitDanceConfig can wait until they are
				// loaded.
				m_ListTasks.Add(loadCamera);
                
                string loadMusicImage = "SoundInfo/image/" + iMusicId;
				IResourceManager.GetInstance().CreateResource(loadMusicImage, true);
				m_ListTasks.Add(loadMusicImage);
				
				m_Step = enumLoadingStep.enumLoadingStep_WaitDanceConfig;
            }
			m_fLoadingStep = 0.15f;
		}
		
		if (m_Step == enumLoadingStep.enumLoadingStep_WaitDanceConfig)
		{
			m_fLoadingStep = 0.2f;
			// Progress is 0.2 until the movie system has sequences, then 0.2 plus 0.7 times the
			// share of package tasks done. For example, 3 of 4 done gives 0.2 + 0.525 = 0.725;
			// with no tasks counted it stays 0.2.
			if(IHelp.GetMovieSystem().GetSequenceCount() != 0)
		    {   
				int iTotalCount = CPackageManager.GetInstance().GetTotalResTaskCount();
				int iDoneCount = CPackageManager.GetInstance().GetDoneResTaskRef();
				float fProportion = 0;
				if(iTotalCount != 0)
				{
					fProportion = ((float)iDoneCount / (float)iTotalCount);
				}
				
				m_fLoadingStep += 0.7f * fProportion;
			}
			
			if(IHelp.GetMovieSystem().IsReady())
			{
				bool bAllDone = true;
				for(int i = 0; i < m_ListTasks.Count; i++)
				{
					enumResState state = IResourceManager.GetInstance().GetResState(m_ListTasks[i]);
					// A resource counts as finished when it is in memory or does not exist, so a
					// missing camera or image does not block loading.
					if( (state != enumResState.enumResState_InMemory) && (state != enumResState.enumResState_NotExist))
					{
						bAllDone = false;
						break;
					}
				}
                
				if(bAllDone)
				{
					m_ListTasks.Clear();
					
					// The section and beat key data are chosen again now that IsReady holds, with
					// the same MusicLevel default of 1.
					CRoot.GetInstance().GetMovieSystem().ChooseMusicSection();
                	CRoot.GetInstance().GetMovieSystem().ChooseBeatKeyData(IHelp.GetSceneManager().GetSceneNetProperty().GetInt("MusicLevel", 1));
                
				    m_Step = enumLoadingStep.enumLoadingStep_AllDone;
					m_fLoadingStep = 0.9f;
					// Recording ends here, pairing with BeginAutoResRecord in Start.
					CPackageManager.GetInstance().EndAutoResRecord();
					StartCoroutine(LoadScene());
				}
			}else if(IHelp.GetMovieSystem().IfCfgNotExist())
			{
                // 加载出问题, 失败处理
                int iMusicID = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("MusicId", 0);
                // On a missing config the failed flag is set with the music ID and Update returns
                // early, skipping the progress update. The step stays WaitDanceConfig, so this
                // repeats every frame.
                CResourceWWW.SetFailedFlag("MusicCfg : "+iMusicID);
                return;
            }
            
		}
		
		if (m_Step == enumLoadingStep.enumLoadingStep_AllDone)
		{
			// Once async exists, progress runs from 0.9 to 1.0; for example, 0.9 + 0.1 × 0.5 =
			// 0.95. Until then the 0.9 set at completion stays.
			m_fLoadingStep = (async != null)? (0.9f+0.1f*async.progress):m_fLoadingStep;     
		}
		
		CLoadingWatch loadingWatch = GetComponent<CLoadingWatch>();
		if (null != loadingWatch)
		{
			loadingWatch.SetStep( m_fLoadingStep );
            if (m_lastShowStep != m_Step)
            {
                m_lastShowStep = m_Step;
                // The integer value of m_Step is clamped to 0–10 to build the text key for the
                // tip.
                int textId = Mathf.Clamp((int)(m_Step), 0, 10);
                loadingWatch.ShowTotalProcessTips(CTextHelp.GetInstance().GetText("loadingStep" + textId));
            } // 显示对应的Text
		}
    }

    IEnumerator LoadResource(string resName)
    {
        yield return 1;
        IResourceManager.GetInstance().DoResourceCoroutine(resName);
    }

    IEnumerator LoadScene()
    {
		string loadingName = CRoot.GetInstance().GetLoadingSceneName();
		if(loadingName!=null)
			async = Application.LoadLevelAsync(loadingName);		
        yield return async;
    }   

    enumLoadingStep m_Step;
    enumLoadingStep m_lastShowStep;
    float           m_fLoadingStep;
    AsyncOperation  async = null; 
    List<string>    m_ListTasks;
};
