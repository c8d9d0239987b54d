/*
 * Runs a loading flow as per-frame state machines, with a download stage in front of it.
 * CLoadingPersonal waits for server data on the main role, reloads the role and shop model, then
 * walks thirteen config sub-steps, at most one per frame. It then waits on a timer, starts voice
 * and chat, picks music and loads the next scene asynchronously. CLoadingPersonalDownLoad shows
 * byte progress while full-download mode is on. Once that mode is off, it replaces itself with
 * CLoadingCreateRole or CLoadingPersonal.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ZaldaDor;
using ZaldaDor.Net;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Version;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Misc;
using ZaldaDor.DanceMode;

// 个人主页(欢迎界面)的一些初始事宜
public class CLoadingPersonal : MonoBehaviour
{
	// Use this for initialization
	void Awake()
	{
		async = null;
	}
	
	// Use this for initialization
	void Start()
	{
		IResourceManager.GetInstance().CreateResource("ui/anim/appeared", true);
		IResourceManager.GetInstance().CreateResource("ui/anim/disappear", true);
		m_loadCfgStep = 0;		
		// m_lastStep starts at a value this flow never assigns to m_loadingStep, so the first
		// Update with a CLoadingWatch always shows a step tip.
		m_lastStep = enumLoadingStep.enumLoadingStep_WaitUnKnow;
		m_loadingStep = enumLoadingStep.enumLoadingStep_WaitServer;
		IHelp.GetMainRole().SetEnable( true );
	}

	void Update()
	{
		CRoot.GetInstance().OnTick(Time.deltaTime);
		
		string resName = IResourceManager.GetInstance().PopAsyncTask();
		if (resName != null)
		{
			StartCoroutine("LoadResource", resName);
		}
		
		float progress = 0;
		
		// Advances only once the main role's net property holds "Sex". The block runs once because
		// it moves the step past WaitServer.
		if( (m_loadingStep == enumLoadingStep.enumLoadingStep_WaitServer) && IHelp.GetMainRole().GetNetProperty().Check("Sex") )
		{
            if (null != CPriroNorApi.GetInstance())
            {
                CPriroNorApi.GetInstance().UpdateUserInfo();
            }
            m_loadingStep = enumLoadingStep.enumLoadingStep_WaitRoles;
			IHelp.GetSceneManager().GetMainRole().Reload( );
			shopModel.GetInstance().Destroy();              
			shopModel.GetInstance().SetShowAvatarTarget( IHelp.GetSceneManager().GetMainRole().GetUserId() ); 
		}
        
		if (m_loadingStep == enumLoadingStep.enumLoadingStep_WaitRoles)
		{ 
			if (IHelp.GetMainRole().IsReady())
			{
				enumPersonPage eCurPage = CRoot.GetInstance().GetOpenPage();
				// If the description for the page being opened says no 3D model is shown, the
				// avatar and main role are disabled. A null description leaves them enabled.
				CDelayWndDescription dec = CDelayBindWndCtrl.GetInstance().GetDescription(eCurPage);
				if(dec!=null && dec.m_bShow3DModel==false)
				{
					shopModel.GetInstance().SetAvatarEnable(false);
					IHelp.GetMainRole().SetEnable( false );
				}				
				m_loadingStep = enumLoadingStep.enumLoadingStep_WaitGameConfig;				
			}
			progress = 0.2f;
		}

		if (m_loadingStep == enumLoadingStep.enumLoadingStep_WaitGameConfig)
		{           
            // Each case advances m_loadCfgStep by at most one, so the thirteen sub-steps take at
            // least thirteen frames. Case 2 advances unconditionally; the others wait on an
            // IsReady check or the timer flag.
            switch (m_loadCfgStep)
            {
			case 0:
			    if(CTextHelp.GetInstance().IsReady())
				{
					m_loadCfgStep++;
                }
			break;
			case 1:
				if(CSensitiveWordManager.GetInstance().IsReady())
				{
                    CFriendManager.GetInstance().SendServerListRequest(enumFriendType.enumFriendType_Friend);
					CFriendManager.GetInstance().SendServerListRequest(enumFriendType.enumFriendType_Focused);
					m_loadCfgStep++;
				}
			break;
			case 2:
				logicActivityPic.GetInstance();					
				CMessageManager.GetInstance();
                ++m_loadCfgStep;
                CMusicManager.GetInstance();
			break;
			case 3:
                if (CMusicManager.GetInstance().IsReady()
                    && logicActivityPic.GetInstance().IsReady())
                {
                    ++m_loadCfgStep;
                    shopRecommend.GetInstance();
                }
			break;
            case 4:
                if (shopRecommend.GetInstance().IsReady())
                {
                    ++m_loadCfgStep;
                    // The flag is cleared just before the timer is created, so case 12 waits for
                    // this timer's callback.
                    m_is_out_of_time = false;

                    CTimerManager.GetInstance().CreateTimer(5.0f, TimerCallbackProc, 1);

                    if (!CActivityManager.GetInstance().IsGiftConfigReady())
                    {
                        CPropManager.GetInstance().RequestGiftConfig();
                    }
                    CPveManager.GetInstance().LoadBaseConfig();
                    CPveAwardManager.GetInstance().RequestConfigDataFromServer();
                }
                break;
            case 5:
                if (CAchievementCfg.GetInstance().IsReady())
                    m_loadCfgStep++;
                break;
            case 6:
                if (CDanceScoreRatio.GetInstance().IsReady())
                    m_loadCfgStep++;
                break;
            case 7:
                if (CFullDownGifts.GetInstance().IsReady())
                    m_loadCfgStep++;
                break;
            case 8:
                if (LevelConfig.GetInstance().IsReady())
                    m_loadCfgStep++;
                break;
            case 9:
                if (CShopConfig.GetInstance().IsReady())
                {
                    m_loadCfgStep++;
                }
                break;
            case 10:
				if (CTaskConfig.GetInstance().IsReady())
				{
					m_loadCfgStep++;
				}
				break;
			case 11:
                if (CPropLocalConfig.GetInstance().IsReady())
                    m_loadCfgStep++;
				break;
			case 12:
                // Case 12 waits on the timer created in case 4, so the config phase cannot end
                // before that timer fires, even when every config is ready.
                if (m_is_out_of_time)
                {
                    m_loadCfgStep++;

                    m_loadingStep = enumLoadingStep.enumLoadingStep_AllDone;

                    CYunvaApi.StartYunvaService(IHelp.GetMainRole().GetUserId(), IHelp.GetMainRole().GetName());
                    CChatManager.GetInstance().joinChannel();

                    // -1 means no pick yet. With the package system, a random ID from the locally
                    // present music IDs is mapped to an index. If that path is skipped, the list
                    // is empty, or the mapped index is negative, a random index over all music is
                    // used.
                    int iRand = -1;
                    if (CResourceAdapter.GetInstance().IfUsePkgSystem())
                    {
                        List<int> idList = CVersionDB.GetInstance().GetExistMusicIDList();
                        if ((null != idList) && (0 < idList.Count))
                        {
                            int listIndex = UnityEngine.Random.Range(0, idList.Count - 1);
                            iRand = CMusicManager.GetInstance().GetIndexByMusicID(idList[listIndex]);
                        }
                    }
                    if (0 > iRand)
                    {
                        iRand = UnityEngine.Random.Range(0, CMusicManager.GetInstance().GetMusicCount() - 1);
                    }

                    CMusicManager.GetInstance().SetActiveMusicIndex(iRand);

                    CChatManager.GetInstance().SetOpenChatBtnVisible(true);
					StartCoroutine(LoadScene());
				}
				break;
            }// end switch

            // Progress runs from 0.2 to 0.7 across the sub-steps. At m_loadCfgStep 6 it is 0.2 +
            // 3/13 ≈ 0.43, and after case 12 sets it to 13 it reaches 0.7, where AllDone begins.
            progress = 0.2f + (0.5f * m_loadCfgStep / 13);
		} // end  if (m_loadingStep == enumLoadingStep.enumLoadingStep_WaitGameConfig)
		
		if (m_loadingStep == enumLoadingStep.enumLoadingStep_AllDone)
		{
			// This stays 0.7 until LoadScene assigns async. With async.progress at 0.5 it reports
			// 0.7 + 0.15 = 0.85.
			progress = 0.7f + ((async != null)?(0.3f*async.progress):0);        
		}
		
		CLoadingWatch loadingWatch = GetComponent<CLoadingWatch>();
		if (null != loadingWatch)
		{
			loadingWatch.SetStep(progress);
            if (m_lastStep != m_loadingStep)
            {
                m_lastStep = m_loadingStep;
                // The step's integer value is clamped to 0–10 to build a text key, so a value of
                // 12 would read "loadingStep10".
                int textId = Mathf.Clamp((int)(m_loadingStep), 0, 10);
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

	public void TimerCallbackProc()
	{
		m_is_out_of_time = true;
	}

	enumLoadingStep		m_lastStep;
	enumLoadingStep		m_loadingStep;
	int					m_loadCfgStep;
    AsyncOperation async = null; // When assigned! loading job will begin.
    bool m_is_out_of_time;
};

// 卡个人主页(欢迎界面):  在显示下载进度
public class CLoadingPersonalDownLoad : MonoBehaviour
{
    void Awake()
    {
        // Both cached values start at 0, so the first frame with a positive full-download total
        // always refreshes the display.
        m_lastCurFullDownMode       = 0;
        m_lastFullBytesFullDownMode = 0;
	}
	
	// Update is called once per frame
	void Update()
    {
        CLoadingWatch loadingWatch = GetComponent<CLoadingWatch>();
        CPkgResService service = (CPkgResService)IResourceManager.GetInstance();
		if (null != loadingWatch)
        {
			if (service.IfFullDownMode())
            {
				int iCurFullDownMode = 0, iFullBytesFullDownMode = 0, iAllBytes = 0;
				service.GetFullDownInfo( ref iCurFullDownMode, ref iFullBytesFullDownMode );
				iAllBytes = (service.GetCurTask() != null)? service.GetCurTask().GetResAllBytes() : 0;
				iAllBytes = Mathf.Max(iAllBytes, iFullBytesFullDownMode);
				// With no full-download bytes the progress bar is hidden. In the else branch
				// iAllBytes is at least iFullBytesFullDownMode, so the division below never uses
				// zero.
				if (0 >= iFullBytesFullDownMode)
				{
					loadingWatch.EnableTotalProcess( false );
				}
				else
				{
					loadingWatch.EnableTotalProcess( true );
					if ( (m_lastCurFullDownMode != iCurFullDownMode) ||
						 (m_lastFullBytesFullDownMode != iFullBytesFullDownMode) )
					{
						m_lastCurFullDownMode = iCurFullDownMode;
						m_lastFullBytesFullDownMode = iFullBytesFullDownMode;
						// Current bytes are shifted by the gap between the two totals. With
						// iAllBytes 100, full-download bytes 80 and current 40, it shows 60/100
						// and a step of 0.6.
						int iDeltaBytesFullDownMode = iAllBytes - iFullBytesFullDownMode;
						iCurFullDownMode += iDeltaBytesFullDownMode;
						string strProgress = CMiscHelp.ToBytesFormat(iCurFullDownMode) + "/" + CMiscHelp.ToBytesFormat(iAllBytes);
						double dProgress = (double)iCurFullDownMode / (double)(iAllBytes);
						loadingWatch.SetStep((float)dProgress );
						loadingWatch.ShowTotalProcessTips(strProgress);
					}
				}
			} 
			else 
			{
				loadingWatch.EnableTotalProcess( false );
			}
        }

        if (!service.IfFullDownMode())
        {
            int downloadAward0 = IHelp.GetMainRole().GetNetProperty().GetInt("DownloadAward", 0);
            int localDBVersion = CVersionDB.GetInstance().GetLocalDBVersion();          
            // When the main role's DownloadAward value is below the local DB version, an array
            // holding 1074 and that version is pushed and flushed.
            if (downloadAward0 < localDBVersion)
            {                   
                CDataArray dataArray = new CDataArray();
                dataArray.Push(1074);
                dataArray.Push(localDBVersion);
                dataArray.Flush();
            }

            // Leaving full-download mode ends the resource task and calls CancelFullDownMode on
            // any component of this object that has it. It then sets the main page as the one to
            // open and adds the next loader before disabling this component.
            CResourceWWW.DestroyResTask();
            SendMessage("CancelFullDownMode", SendMessageOptions.DontRequireReceiver);

            string loadingName = CRoot.GetInstance().GetLoadingSceneName();
            CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_Main);
            
            // Only a loading scene named exactly "createRole" gets CLoadingCreateRole; any other
            // name gets CLoadingPersonal.
            if (loadingName.CompareTo("createRole") == 0)
            {
                gameObject.AddComponent<CLoadingCreateRole>();
            }
            else
            {
                gameObject.AddComponent<CLoadingPersonal>();
            }
            this.enabled = false;
        }
    }

	int	m_lastCurFullDownMode;
	int m_lastFullBytesFullDownMode;
};
