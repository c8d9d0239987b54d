/*
 * Reacts to the simple package page. It clears WaitingRoomHelper.IsShowCurrentUI while the page is
 * shown and sets it back when the page is hidden. OnOpenShop switches to the simple shop page and
 * puts the main role back to its saved position and facing.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Scene;

public class SimplePackage : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    public void OnPageShow()
    {
        WaitingRoomHelper.IsShowCurrentUI = false;
    }
    public void OnPageHide()
    {  
        //与事件绑定的GameObject自身onPress = false一直为true，就导致衣服一直显示在mainrole上
        //此处手动去激活，丢弃事件
        gameObject.SetActive(false);
        WaitingRoomHelper.IsShowCurrentUI = true;
    }
    void OnOpenShop()
    {
        CMainRole role = IHelp.GetMainRole();
        if (null != role)
        {
            //保存当前的位置和朝向，切换官家时再次设置回来
            Vector3 pos = role.GetTransform().position;
            Vector3 dir = role.GetTransform().forward;

            // The shop opens on page 0. The saved pose is applied after the shop page is made
            // visible, so the role ends at its earlier position and facing.
            CShopManager.GetInstance().SetActivePage(0);
            CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(enumPersonPage.PersonPage_SimpleShop, true);
            
            //遮罩了背景，在为了让脸再位置上看起来漂亮些，所以调整如下
            role.SetLocation(pos);
            role.SetForward(dir);
            role.SetTitleVisible(false);
            // The package object is deactivated only when a main role exists. Without one, nothing
            // at all happens.
            gameObject.SetActive(false);
        }

    }
}
