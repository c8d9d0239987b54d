/*
 * Container for the activity page of the personal window. OnPageShow hides the avatar, resets the
 * page group to page 0, enables the server activity component and fades in each root. OnPageHide
 * disables that component and fades the roots out, or destroys the page at once when there are no
 * roots. The return button either forwards to the UI camera in the "Personal" scene or hides and
 * destroys the page directly.
 */
#region 引用命名空间
using System;
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
#endregion


/// <summary>
/// 窗口类：<类功能描述>
/// </summary>
public class ScenePersonalWndActivity : MonoBehaviour
{
   #region 成员变量
    public ItemPageGroup m_uiPageGroup;
    public uiServerActivity m_uiServerActivity;

    public GameObject[] m_uiRoots;
    #endregion

    #region 帧逻辑
    private void OnClkReturn2MainPage()
    {
        // clk return to main page;
        if (Application.loadedLevelName == "Personal")
        {
            Camera uiCam = IHelp.GetUICamera();
            if (null != uiCam)
            {
                // DontRequireReceiver means that no error is raised when nothing on the camera
                // handles the message.
                uiCam.transform.SendMessage("OnClkReturn2MainPage", SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            // Hides the page first, then frees its window resources, then shows the avatar again.
            CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(enumPersonPage.PersonPage_Activity, false);// 先
            CDelayBindWndCtrl.GetInstance().DestroyDelayWnd(enumPersonPage.PersonPage_Activity);// 并删除窗口资源.
            CMiscHelp.SetAvatarVisible(true);
        }
    }

    private void Awake()
    {
        if (null != m_uiPageGroup)
        {
            // set pagechanged callback
            m_uiPageGroup.SetChangedHandler(OnChangedHandle);
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnChangedHandle(int pageIndex)
    {
        if (null != m_uiServerActivity)
        {
            m_uiServerActivity.enabled = true;
        }
    }

    public void OnPageShow()
    {
        CMiscHelp.SetAvatarVisible(false);
        if (null != m_uiPageGroup)
        {
            m_uiPageGroup.InitPageIndex(0);
        }
        OnChangedHandle(0);

        //play ui anim effect
        if (null != m_uiRoots && m_uiRoots.Length > 0)
        {
            for (int i = 0, iMax = m_uiRoots.Length; i < iMax; ++i)
            {
                CMiscHelp.PlayUIFadeInAnim(m_uiRoots[i]);
            }
        }
    }

    public void OnPageHide()
    {
        if (null != m_uiServerActivity)
        {
            m_uiServerActivity.enabled = false;
        }

        //play ui anim effect
        if (null != m_uiRoots && m_uiRoots.Length > 0)
        {
            for (int i = 0, iMax = m_uiRoots.Length; i < iMax; ++i)
            {
                if (i == 0)
                {//for the first delay component, give destroy callback for it.
                    // Only the first root receives the page id, so the fade-out runs the page's
                    // destroy handling once.
                    CMiscHelp.PlayUIFadeOutAnim(m_uiRoots[i], enumPersonPage.PersonPage_Activity);
                }
                else
                {
                    CMiscHelp.PlayUIFadeOutAnim(m_uiRoots[i], null);
                }
            }
        }
        else
        {
            CDelayBindWndCtrl.GetInstance().DestroyDelayWnd(enumPersonPage.PersonPage_Activity);// 并删除窗口资源.
        }

        // In the "waitingRoom" scene, closing the page asks the server for updated signs and
        // resets the current page type.
        if (Application.loadedLevelName.CompareTo("waitingRoom") == 0)
        {
            CSignsManager.GetInstance().RequestForServerToUpdateSigns();
            CSignsManager.GetInstance().SetCurrentPageType(enumPersonPage.PersonPage_MaxVal);
        }
    }

    #endregion
}
