/*
 * Checks the network state each frame until it reaches enumNetStateLogonLobby. Then it tears down
 * the marriage scene: it hides the UI camera's Panel, destroys scene objects, movie sequences and
 * resources, stops PVE mode, resets CRoot and loads the loading scene with Personal as the target.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Net;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;


public class uiMarryRoomReturn : MonoBehaviour 
{
    void Update()
    {
        if (CRoot.GetInstance().GetNetControl().GetNetState() == enumNetState.enumNetStateLogonLobby)
        {
            Camera uiCamera = IHelp.GetUICamera();
            Transform tran = (null != uiCamera) ? uiCamera.transform.Find("Panel") : null;
            CMiscHelp.SetActive(tran, false);

            IHelp.GetSceneManager().DestroyAll(true);
            CRoot.GetInstance().GetMovieSystem().DelSequenceAll();

            IResourceManager.ForceClearAll();

			CPveManager.GetInstance().StopPveMode();
			CRoot.GetInstance().Reset();
			CRoot.GetInstance().SetLoadingSceneName("Personal");
            Application.LoadLevel("loading");
        }
    }
}
