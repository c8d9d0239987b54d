/*
 * Handles leaving the dance score screen. A click asks for confirmation, or skips it while the
 * user guide is unfinished. The confirm callback either closes an open view-card window or
 * switches the net state to waiting for lobby login and flushes an exit request. Update watches
 * for the lobby-logon state and then tears the scene down and loads the "loading" level toward the
 * personal create-room page.
 */
using UnityEngine;

using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;
using ZaldaDor.DanceMode;
using ZaldaDor.Net;

public class uiDanceScoreReturn : MonoBehaviour
{	
	// Update is called once per frame
	private void Update () 
	{
        // The teardown clears the scene roles, movie sequences and resources before resetting
        // CRoot and loading the transition level.
        if (CRoot.GetInstance().GetNetControl().GetNetState() == enumNetState.enumNetStateLogonLobby)
        {
            Camera uicamera = IHelp.GetUICamera();
            Transform panelTransform = (null != uicamera) ? uicamera.transform.Find("Panel") : null;
            CMiscHelp.SetActive(panelTransform, false);

            IHelp.GetSceneManager().DestroyAll(true);
			CRoot.GetInstance().GetMovieSystem().DelSequenceAll();
			IResourceManager.ForceClearAll();

            // 停止 PVE 管理器
            CPveManager.GetInstance().StopPveMode();

            CRoot.GetInstance().Reset();
            CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_CreateRoom);
            CRoot.GetInstance().SetLoadingSceneName("Personal");
            Application.LoadLevel("loading");
        }
	}

    private void OnClick()
    {
        if (UserGuideManager.Instance.CheckOver())
        {
            CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_ConfirmCancel, "waitingRoom_quit_confirm_tips", OnQuitConfirmCallBack);
        }
        else
        {//userguide 退出
          OnQuitConfirmCallBack(true, null);
        }
    }

    private void OnQuitConfirmCallBack(bool bConfirmed, CDataArray userData)
    {
        if (false == bConfirmed) return;

        Camera uicamera = CRoot.GetInstance().GetCamera().GetUICamera();
        Transform viewcardTransform = (null != uicamera) ? uicamera.transform.Find("SubWnd_ViewCard") : null;
        // An open view-card window absorbs the confirm: it is destroyed and nothing else happens,
        // so leaving needs another click.
        if (null != viewcardTransform)
        {
            Object.Destroy(viewcardTransform.gameObject);
            return;
        }

        // The state guard means repeated confirms while already waiting do not flush the exit
        // request again.
        if (CRoot.GetInstance().GetNetControl().GetNetState() != enumNetState.enumNetStateWaittingLoginLobby)
        {
            CRoot.GetInstance().GetNetControl().SetNetState(enumNetState.enumNetStateWaittingLoginLobby);

            CDataArray GM_CS_Exit_gamehallReq = new CDataArray();
            GM_CS_Exit_gamehallReq.Push(100);
            GM_CS_Exit_gamehallReq.Flush();
        }
    }
}
