/*
 * Runs the personal main scene each frame and hands off to the loading scene. Start shows the page
 * saved in CRoot and resets the saved page to Main. On the first entry since the last relink, it
 * also sends the location and shows the avatar. Each Update starts at most one coroutine, either
 * for a queued async resource (which also ends that frame) or for a queued page, then ticks
 * effects. Once the network reports in-game, it hides every page window, frees the role and
 * resources, and loads the loading scene; otherwise it opens the activity bill or sign-in page,
 * shows broadcasts, ticks CRoot and syncs the chat button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Net;

public class ScenePersonalMainPage : MonoBehaviour
{
    public GameObject m_WndUIScene;
    public GameObject m_WndTopShared;
    public GameObject m_WndReturnObj;
    /// <summary>
    /// Must be assigned, since Update reads it every frame without a null check.
    /// </summary>
    public GameObject m_BtnOpenChat;

    IEnumerator LoadResource(string resName)
    {
        // Waits one frame before running the resource step.
        yield return 1;
        IResourceManager.GetInstance().DoResourceCoroutine(resName);
    }

    // 页面未创建时 ChangePage 等一帧再创建 (CDelayBindWndCtrl 的协程分支)
    IEnumerator LoadPage(enumPersonPage page)
    {
        yield return 1;
        CDelayBindWndCtrl.GetInstance().OnPageCoroutineEnd(page);
    }

    void Awake()
    {
        Resources.UnloadUnusedAssets();
        // Page changes stay locked while the operation guide runs, which blocks the return,
        // recharge, exchange, energy and top bar handlers.
        CDelayBindWndCtrl.GetInstance().IsEnableChangePage = !CGuideManager.GetInstance().IsInOperationGuide();
    }

    void Start()
    {
        CRoot.GetInstance().OnSceneLoadedEnd();
        CAppOSHelp.SetDefaultQuality();

        // The waiting page window is created up front and kept hidden.
        GameObject preparation = CDelayBindWndCtrl.GetInstance().CreateDelayBindWnd(enumPersonPage.PersonPage_Waitting);
        CMiscHelp.SetActive(preparation, false);
        if (s_First)
        {
            s_First = false;
            IHelp.GetLocationManager().TrySendMyLocation();
            CMiscHelp.SetAvatarVisible(true);
        }

        if (!cbPackage.IsInRequest())
        {
            cbPackage.RequestPackageItems();
        }        
        
        enumPersonPage resetPage = CRoot.GetInstance().GetOpenPage();
        CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_Main);
        CDelayBindWndCtrl.GetInstance().ChangePage(resetPage, resetPage == enumPersonPage.PersonPage_Main ? true: false);
        if (resetPage == enumPersonPage.PersonPage_Main)
        {
            CSignsManager.GetInstance().SetCurrentPageType(resetPage);  // the two-argument ChangePage leaves the reminders' page as it was (the waiting room's)
        }

    }
    
    void Update()
    {

        // Returning here skips the rest of Update, including the network check and CRoot.OnTick,
        // on any frame that starts a resource load.
        string strNewPath = IResourceManager.GetInstance().PopAsyncTask();
        if (null != strNewPath)
        {
            // Coroutines are started by name, so these strings must match the method names.
            StartCoroutine("LoadResource", strNewPath);
            return;
        }

        enumPersonPage coroutinePage = CDelayBindWndCtrl.GetInstance().PopCoroutinePage();
        if (enumPersonPage.PersonPage_MaxVal != coroutinePage)
        {
            StartCoroutine("LoadPage", coroutinePage);
        }

        CEffectWndManager.GetInstance().OnUpdate();

        // In-game switch: only the active page gets OnPageHide before every window is deactivated,
        // and the target scene name is chosen before the loading scene is loaded.
        if (enumNetState.enumNetStateInGame == CRoot.GetInstance().GetNetControl().GetNetState())
        {
            CDelayBindWndCtrl.GetInstance().ForEachExistWnd(
            (enumPersonPage page, GameObject obj) =>
            {
                if (CDelayBindWndCtrl.GetInstance().GetActivePage() == page)
                {
                    obj.SendMessage("OnPageHide", SendMessageOptions.DontRequireReceiver);
                }
                obj.SetActive(false);
            });

            shopModel.GetInstance().ResumeMainRole();
            IHelp.GetMainRole().Destroy();
            IResourceManager.ForceClearAll();
            
            //clear avatar equip resource
            CAvatarEquipManager.GetInstance().ClearAll();
            CAchievementDataMgr.GetInstance().OnRemoveFriendData();
            CPhotoManager.GetInstance().ClearExceptSceneRoles();

            if (CPveManager.GetInstance().IsPveMode())
            {
                CRoot.GetInstance().SetLoadingSceneName("stage");
            }
            else if (IHelp.GetSceneManager().GetSceneID() == 2001)
            {
                CRoot.GetInstance().SetLoadingSceneName("marriage");
            }
            else
            {
                CRoot.GetInstance().SetLoadingSceneName("waitingRoom");
            }

            Application.LoadLevel("loading");
            return;
        }


        // Pop-ups wait until no page coroutine is pending. The activity bill comes first. Its flag
        // is set without showing it when there are no pictures or the user guide is not over, and
        // the bill is not reopened while it is the active page.
        if (!CDelayBindWndCtrl.GetInstance().IfInCoroutine)
        {
            if (!CActivityManager.HasActivityBillShowOver)
            {
                if (logicActivityPic.GetInstance().GetCount() != 0)
                {
                    if (CDelayBindWndCtrl.GetInstance().GetActivePage() != enumPersonPage.PersonPage_ActivityBill)
                    {
                        Debug.Log("Open Activity Bill");
                        
                        if(!UserGuideManager.Instance.CheckOver())
                        {
                            CActivityManager.HasActivityBillShowOver = true;
                        }
                        else
                        {
                            CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_ActivityBill);
                        }
                    }
                }
                else
                {
                    CActivityManager.HasActivityBillShowOver = true;
                }
            }

            if (CActivityManager.HasActivityBillShowOver)
            {
                CSignInNewActivity signActivity = CActivityManager.GetInstance().GetActivityDetail(enumActivity.Activity_SignIn_new) as CSignInNewActivity;
                if (null != signActivity && signActivity.IsNewUpdate() && signActivity.bIsSignIn)
                {
                    Debug.Log("Open Sign Wnd");
                    signActivity.SetNewTag(false);
                    CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_SignIn);
                }
            }
        }

        if(CSystemBroadCast.GetInstance().IfShowValid())
        {
            Vector3 posStart = Vector3.zero;
            Vector3 posEnd = Vector3.zero;
            CSystemBroadCast.GetInstance().GetBroadCastPos(ref posStart, ref posEnd);
            CSystemBroadCast.GetInstance().Invok(posStart, posEnd, false, null);
        }
        
        CRoot.GetInstance().OnTick(Time.deltaTime);

        // These two checks keep the chat button's active state matched to IsShowOpenChatBtn.
        if (m_BtnOpenChat.activeInHierarchy && false == CChatManager.GetInstance().IsShowOpenChatBtn())
        {
            m_BtnOpenChat.SetActive(false);
        }

        if (false == m_BtnOpenChat.activeInHierarchy && CChatManager.GetInstance().IsShowOpenChatBtn())
        {
            m_BtnOpenChat.SetActive(true);
        }
    }

    void LateUpdate()
    {
        CRoot.GetInstance().OnAfterAnim();
    }


    void ShowReturnBtn(bool bShow)
    {
        CMiscHelp.SetActive(m_WndReturnObj, bShow);
    }

    void ShowUIScene(bool bShow)
    {
        ShowUITopShared(bShow);
        ShowUIBackGround(bShow);
    }

    void ShowUITopShared(bool bShow)
    {
        // Only the top bar is gated by IsEnableChangePage; ShowUIBackGround toggles the background
        // regardless.
        if(false == CDelayBindWndCtrl.GetInstance().IsEnableChangePage)
        {
            return;
        }

        CMiscHelp.SetActive(m_WndTopShared, bShow);
    }

    void ShowUIBackGround(bool bShow)
    {
        CMiscHelp.SetActive(m_WndUIScene, bShow);
    }
    
    void OnUIPageChanged()
    {
        ShowUIScene(true);
    }
    /// <summary>
    /// Static, so it survives scene reloads. The first-entry work in Start runs again only after
    /// OnBeforeRelink resets it and clears the window controller.
    /// </summary>
    static bool s_First = true;
    void OnBeforeRelink()
    {
        CDelayBindWndCtrl.GetInstance().Clear();
        s_First = true;
    }
}
