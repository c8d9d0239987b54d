/*
 * Play-mode page of the personal window: showing it hides the shared top UI through the UI camera
 * and hides the avatar; clicking PVE start records an input count, then switches to the PVE page.
 */
using UnityEngine; 
using ZaldaDor; 
using ZaldaDor.Logic; 
using ZaldaDor.Framework; 
using ZaldaDor.Framework.Misc; 


public class ScenePersonalWndPlayMode : MonoBehaviour
{ 
    public void OnPageShow()
    {
		Camera cameraui =  IHelp.GetUICamera();
		if(null != cameraui)
		{
			cameraui.gameObject.SendMessage("ShowUITopShared", false, SendMessageOptions.DontRequireReceiver);
		}
		CMiscHelp.SetAvatarVisible(false);
    }

    public void OnPageHide()
    {
    }

    public void OnClkStartPVE()
    {
		CInputStatistics.Increase(SIT.PVE);//输入统计
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_PVE);
    }
}
