/*
 * Registers this object's Camera as the framework UI camera, and in Start adds the DMUIContainer
 * component. Its Update drives the per-frame logic tick. Message-box and message queues run every
 * frame. Timers, input statistics, renew boxes and the speaker UI wait until CVersionWWW reports
 * ready. Nothing runs once the app is about to exit.
 */
using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Logic;
using UnityEngine;

// 摄像机（UI摄像机）
public class logicRegisterUICamera:MonoBehaviour
{
	void Awake()
	{
		ZaldaDor.CRoot.GetInstance().GetCamera().SetUICamera(gameObject.GetComponent<Camera>());
	}
	// Use this for initialization
	void Start()
	{
		ZaldaDor.CRoot.GetInstance().GetCamera().SetUICamera(gameObject.GetComponent<Camera>());

		gameObject.AddComponent<DMUIContainer>();
	}

	//逻辑心跳
	void Update()
	{
		if(ZaldaDor.Framework.Misc.CAppOSHelp.IsReadyToExit())
		{
			return;
		}

		// every frame logic tick
		ZaldaDor.CMsgBoxControl.GetInstance().OnTryExecuteHead();

		ZaldaDor.CMsgManager.GetInstance().OnTryExecuteHead();

		// Work below this gate (timers, statistics, renew boxes, speaker UI) is held back until
		// the version check is ready, while the two queues above keep running.
		if(!CVersionWWW.IfReady())
		{
			return;
		}

		ZaldaDor.Logic.CRenewMsgBoxControl.GetIntance().OnTryExecuteRenewBox();
		
		ZaldaDor.Logic.CTimerManager.GetInstance().RefreshTimer(Time.deltaTime);
		
		ZaldaDor.Logic.CInputStatistics.Report(Time.deltaTime);
		
		// The speaker UI exists only in the Personal, waitingRoom and marriage scenes: it is
		// created on entering one and destroyed in any other scene, checked each frame.
		if(Application.loadedLevelName == "Personal" || Application.loadedLevelName == "waitingRoom" || Application.loadedLevelName == "marriage")
		{
			if(ZaldaDor.Logic.CSpeaker.GetInstance().GetUI() == null)
			{
				ZaldaDor.Logic.CSpeaker.GetInstance().InitUI();
			}
		}	
		else
		{
			if(ZaldaDor.Logic.CSpeaker.GetInstance().GetUI() != null)
			{
				ZaldaDor.Logic.CSpeaker.GetInstance().DestroyUI();				
			}
		}		
	}
}
