/*
 * Controls a simple shop page that hides other UI while it is shown and can switch to the package
 * page. OnPageShow and OnPageHide set WaitingRoomHelper.IsShowCurrentUI to opposite values.
 * OnOpenPackage opens the package page and keeps the main role where it stood.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Scene;
using ZaldaDor;

public class SimpleShop : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{	
	}

    // 显示
    public void OnPageShow()
    {
        WaitingRoomHelper.IsShowCurrentUI = false;
    }

    // 隐藏
    public void OnPageHide()
    {
        gameObject.SetActive(false);

        WaitingRoomHelper.IsShowCurrentUI = true;
    }

	//打开打开包裹界面
	private void OnOpenPackage()
	{
        CMainRole mainRole = IHelp.GetMainRole();

        if (mainRole != null)
        {
            // Position and facing are captured before the page switch and restored after it.
            // Nothing happens when there is no main role.
            Vector3 oldLocation = mainRole.GetTransform().position;
            Vector3 oldForward = mainRole.GetTransform().forward;

            CMyPackageManager.GetInstance().MainType = 0;
            CMyPackageManager.GetInstance().SubType = 0;
            CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(enumPersonPage.PersonPage_SimplePackage, true);

            mainRole.SetLocation(oldLocation);
            mainRole.SetForward(oldForward);
            ///设置角色称号
            mainRole.SetTitleVisible(false);

            gameObject.SetActive(false);
        }
	}
}
