/*
 * Drives the single-player PVE chapter screen. Each frame it polls the PVE manager for the highest
 * passed stage, moves to that stage's chapter when the value changes, and shows a story popup when
 * the current story entry matches. Chapter pages are prefabs loaded on demand into m_ArraySection
 * and told to initialise through an OnInit message; each page then sends ShowPageStageInfo back
 * with the number of the clicked stage. m_CurSectionPage is the 0-based chapter index that every
 * method shares, while calls to the manager pass it plus one as a 1-based chapter id. Three pages
 * (main, stage info, chapter awards) switch the same child widgets on and off, and OnClkReturn
 * steps back from an inner page to main before it leaves the screen. OnPageShow resets
 * m_PassedLevel to -1 so that the next Update redraws the chapter even when it has not changed.
 */
using System;
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor;

public class ScenePersonalWndPVE : MonoBehaviour
{
    /// <summary>
    /// Records which of the three panels is in front; OnClkReturn reads it to decide whether Return
    /// goes back to the main panel or leaves the screen.
    /// </summary>
    enum enumPVEPage
    {
        enumPVEPage_Main = 0,     // 初始界面
        enumPVEPage_StageInfo = 1,     // 关卡信息界面
        enumPVEPage_Awards = 2,        // 副本成就
    };
    public GameObject m_TaskRoot = null;
    public Transform m_SectionRoot = null;
    public GameObject m_btnPreSection = null; // 前一章节按钮
    public GameObject m_btnNextSection = null;//后一章节按钮
    public GameObject m_btnSectionAward = null;//副本成就
    
    /// <summary>
    /// Stage-detail panel, shown only by ShowPageStageInfo and hidden by every other page switch.
    /// </summary>
    public uiLogicStageInfo m_musicInfo = null;

    public UILabel m_LabelStarGet = null;

    public UILabel m_LabelStarTotal = null;

    /// <summary>
    /// Chapter-awards panel, filled by ShowSectionAward with the clamped chapter's 1-based id and
    /// its sub-level count.
    /// </summary>
    public uiLogicSectionAward m_WndStageGetAllStar = null;

    public Transform m_EquipProp = null;

    /// <summary>
    /// Animated award button; _SetButtonState drives it together with uiscal and does nothing if
    /// either one is unassigned.
    /// </summary>
    public Animation m_Anim;
    public UIButtonScale uiscal;

    /// <summary>
    /// Marker shown in place of the award button once the chapter award has been collected.
    /// </summary>
    public Transform m_GotShow;

    private int m_PassedLevel = 0;  // 保存当前通关的最高关卡，只有这个关卡变化后，才进行刷新显示
   
    private int m_LastTaskCnt = 0;


    /// <summary>
    /// 0-based chapter index; it stays -1 until Update or a window message first sets it.
    /// </summary>
    private int m_CurSectionPage = -1;//当前的章节

    // 当前显示的界面页
    private enumPVEPage m_CurPVEPage = enumPVEPage.enumPVEPage_Main;
    // 处理按钮的state
    int m_lastStarCount     = 0;
    /// <summary>
    /// Last star count and award state seen by _SetButtonState, so the widgets change only when one
    /// of these values changes; m_lastState starts at -1 so that a first read of 0 stars with state
    /// 0 still counts as a change.
    /// </summary>
    int m_lastState         = -1;

    /// <summary>
    /// One slot per chapter, filled lazily by UpdateSectionUI with the instantiated chapter prefab;
    /// a null entry is a chapter not yet loaded.
    /// </summary>
    GameObject[] m_ArraySection = null;

    void Awake()
    {
        m_CurSectionPage = -1;
        m_LastTaskCnt = 0;
        m_PassedLevel = 0;
        this.m_CurPVEPage = enumPVEPage.enumPVEPage_Main;
        m_lastStarCount     = 0;
        m_lastState         = -1;
        
        // The section count is read once here and fixes how many chapter slots this screen holds.
        Int32 count = CPveManager.GetInstance().GetSectionCount();
        if (count == 0)
        {
            m_ArraySection = null;
        }
        else
        {
            m_ArraySection = new GameObject[count];
        }
    }

    void OnDestroy()
    {
        m_ArraySection = null;
    }

    /// <summary>
    /// 转到主界面
    /// </summary>
    public void ShowPageMain()
    {
        this.m_CurPVEPage = enumPVEPage.enumPVEPage_Main;
        m_musicInfo.gameObject.SetActive(false);
        CMiscHelp.SetActive(m_WndStageGetAllStar.gameObject, false);
        CMiscHelp.SetActive(m_EquipProp.gameObject, true);
        // Redrawing the last viewed chapter also turns back on the chapter arrows and award button
        // that ShowPageStageInfo hid.
        UpdateSectionUI(m_CurSectionPage);
    }

    /// <summary>
    /// 显示副本成就界面
    /// </summary>
    void ShowSectionAward()
    {
        this.m_CurPVEPage = enumPVEPage.enumPVEPage_Awards;
        m_musicInfo.gameObject.SetActive(false);
        CMiscHelp.SetActive(m_WndStageGetAllStar.gameObject, true);
        // Clamping keeps the award panel on a valid chapter while m_CurSectionPage is still -1: -1
        // becomes 0, and the panel shows chapter id 1.
        int clampSectionIndex = Mathf.Clamp( m_CurSectionPage, 0, MaxSectionIndex );
        m_WndStageGetAllStar.InitSection(clampSectionIndex + 1, CPveManager.GetInstance().GetSubLevelCount(clampSectionIndex + 1));

        Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
        if (null != uiCamera)
        {
            // Asks any listener on the UI camera to show the shared top bar; no error is raised if
            // nothing handles it.
            uiCamera.transform.SendMessage ("ShowUITopShared", true, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// 显示指定关卡信息页
    /// </summary>
    /// <param name="subLevel"></param>
    void ShowPageStageInfo(int subLevel)
    {
        // The chapter id is the 0-based page plus one; subLevel arrives 1-based from the stage
        // names in the chapter prefab or from the guide button. A locked stage only shows the
        // "pveLocked" hint and leaves the page unchanged.
        if (!CPveManager.GetInstance().IsUnlockedAlready(m_CurSectionPage + 1, subLevel))
        {
            CMsgManager.GetInstance().PushHintUseTextHelp("pveLocked", true);
            return;
        }
        
        this.m_CurPVEPage = enumPVEPage.enumPVEPage_StageInfo;
        CMiscHelp.SetActive(this.m_btnSectionAward, false);
        CMiscHelp.SetActive(this.m_WndStageGetAllStar.gameObject, false);
        CMiscHelp.SetActive(this.m_EquipProp.gameObject, false);

        // Hides every chapter and both arrows so only the stage panel remains; UpdateSectionUI
        // brings them back.
        for (int i = 0; i < m_ArraySection.Length; i++)
        {
            CMiscHelp.SetActive(m_ArraySection[i], false);
        }
        CMiscHelp.SetActive(m_btnPreSection, false);
        CMiscHelp.SetActive(m_btnNextSection, false);
        m_musicInfo.gameObject.SetActive(true);
        m_musicInfo.OnInit(m_CurSectionPage + 1, subLevel);
    }

    /// <summary>
    /// Spawns the story NPC popup as a child of the UI camera, with at most one copy at a time.
    /// </summary>
    void CreateStoryGameobj(string dialog, string headUrl)
    {
        Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
        if (null == uiCamera)
        {
            return;
        }
        // 若剧情还存在则不创建
        Transform findChild = uiCamera.transform.Find("WndPveStory");
        if (null != findChild)
        {
            return;
        }
        // Placing it 1.2 units past the near clip plane keeps the popup just in front of the
        // camera.
        float destroy_z = uiCamera.nearClipPlane + 1.2f;
        UnityEngine.Object obj = Resources.Load("ui/pveStage/npc");
        if (null == obj)
        {
            return;
        }
        GameObject selfNPC = CMiscHelp.Instantiate(obj) as GameObject;
        selfNPC.transform.parent = uiCamera.transform;
        selfNPC.transform.localPosition = new Vector3(0, 0, destroy_z);
        selfNPC.transform.localRotation = Quaternion.identity;
        selfNPC.transform.localScale = Vector3.one;
        selfNPC.name = "WndPveStory";
        selfNPC.SetActive(true);
        uiPVEStory storyPve = selfNPC.transform.GetComponent<uiPVEStory>();
        if (null == storyPve)
        {
            return;
        }
        storyPve.Init(dialog, headUrl);
    }


	void Start () 
	{
        // Aligns the manager's story pointer with the player's progress before the first Update
        // reads GetCurStoryConfig.
        CPveManager.GetInstance().FreshStoryIndexByMaxPassedStageID();
	}

    void Update()
    {
        // 更新已完成关卡
        int maxPassedLevelId = CPveManager.GetInstance().GetMaxPassedStageID();

        // 用剧情死板的判定一下当前page和关卡id
        CPveManager.stStoryConfig tmpConfig = CPveManager.GetInstance().GetCurStoryConfig();
        // The story popup shows only while both the highest passed stage and the chapter on screen
        // match the current story entry.
        if (null != tmpConfig)
        {
            if (maxPassedLevelId == tmpConfig._stageIdx && m_CurSectionPage == tmpConfig._pageIdx)
            {
                CreateStoryGameobj(tmpConfig._dialog, tmpConfig._showHead);
            }
        }

        
        // The refresh runs only when the highest passed stage changes; OnPageShow sets
        // m_PassedLevel to -1 to force it.
        if (m_PassedLevel != maxPassedLevelId)
        {
            int oldLevelId = m_PassedLevel;
            m_PassedLevel = maxPassedLevelId;

            // 刷新界面，定位到最后一个无关卡信息的
            int maxPassedSectionId = 0;
            Int32 nextSubLevel = 0;
            maxPassedSectionId = CPveManager.GetInstance().GetMaxPassedLevel(ref nextSubLevel);
            // The manager returns a 1-based chapter; subtracting one and clamping gives the page
            // index, so chapter 3 becomes page 2.
            int tmpCurSectionPage = Mathf.Clamp(maxPassedSectionId - 1, 0, MaxSectionIndex);
            // Redraws when the chapter changed, or when oldLevelId is 0 or -1 (first run or page
            // just shown), so reopening the screen always redraws, even on the same chapter.
            if (m_CurSectionPage != tmpCurSectionPage || 0 >= oldLevelId)
            {
                m_CurSectionPage = tmpCurSectionPage;
                UpdateSectionUI(m_CurSectionPage);
            }
        }

        // 更新任务信息
        if (null != m_TaskRoot)
        {
            // The task badge is visible only while unread tasks exist.
            if (CTaskManager.GetInstance().GetTaskNotReadCnt() == 0)
            {
                m_TaskRoot.SetActive(false);
            }
            else
            {
                m_TaskRoot.SetActive(true);
            }
        }

        // Runs after the progress refresh, so a chapter chosen by a queued message is not
        // overridden in the same frame.
        HandleWindBaseMessage();
        _SetButtonState();
    }

    /// <summary>
    /// 处理窗口消息
    /// </summary>
    void HandleWindBaseMessage()
    {
        // After OnPageShow's Update, m_PassedLevel stays -1 only when the manager itself reports
        // -1 as the highest passed stage, so messages wait until progress is known.
        if (m_PassedLevel == -1)
        {
            return;
        }

        IDelayBindWndBase baseWnd = CDelayBindWndCtrl.GetInstance().FindDelayBindWnd(enumPersonPage.PersonPage_PVE);
        if (baseWnd == null || baseWnd.MessageList == null || baseWnd.MessageList.Count == 0)
        {
            return;
        }

        // Handles one queued message per call, oldest first; the message is removed before it is
        // handled, so an unknown Id is simply dropped.
        CDelayWndMessage wndMsg = baseWnd.MessageList[0];
        baseWnd.MessageList.RemoveAt(0);
        switch (wndMsg.Id)
        {
            // Message 0 opens a given stage: argument 0 is the 0-based chapter index and argument
            // 1 the 1-based stage within it, both defaulting to 0.
            case 0:
                {
                    m_CurSectionPage = wndMsg.Args.GetInt(0, 0);
                    UpdateSectionUI(m_CurSectionPage);
                    ShowPageStageInfo(wndMsg.Args.GetInt(1, 0));
                }
                break;
        }
    }

    /// <summary>
    /// Called when the PVE screen becomes active; it hides the shop and main avatars, requests the
    /// server list, and forces an immediate refresh.
    /// </summary>
    void OnPageShow()
    {
        m_CurPVEPage = enumPVEPage.enumPVEPage_Main;
        shopModel.GetInstance().SetAvatarEnable(false);
        IHelp.GetMainRole().SetEnable(false); // 隐藏主avatar
        m_musicInfo.gameObject.SetActive(false);
        CMiscHelp.SetActive(m_WndStageGetAllStar.gameObject, false);
        m_EquipProp.gameObject.SetActive(true);
        CPveManager.GetInstance().QueryPVEServerList();
        // Unless the manager also reports -1, the Update that follows treats progress as changed,
        // and because oldLevelId is then -1 it always redraws the chapter.
        m_PassedLevel = -1;
        Update();
        
        
        // 隐藏全局底图
        Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
        if (null != uiCamera)
        {
            uiCamera.transform.SendMessage ("ShowUIBackGround", false, SendMessageOptions.DontRequireReceiver);
            // Registers this object as the UI camera's return target, which OnPageHide and
            // OnClkReturn clear again.
            uiCamera.gameObject.SendMessage ("SetWatchReturnObj", this.gameObject, SendMessageOptions.DontRequireReceiver);            
        }
        CSignsManager.GetInstance().SetCurrentPageType(enumPersonPage.PersonPage_PVE);
    }

    /// <summary>
    /// Undoes the background hiding and the return-target registration done by OnPageShow.
    /// </summary>
    void OnPageHide()
    {
        // 显示全局底图
        Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
        if (null != uiCamera)
        {
            uiCamera.transform.SendMessage ("ShowUIBackGround", true, SendMessageOptions.DontRequireReceiver);
			uiCamera.gameObject.SendMessage ("ClearWatchReturnObj", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// 切换至前一主线章节
    /// </summary>
    void MovePreSection()
    {
        // Stops at page 0 with no wrap-around.
        if (m_CurSectionPage > 0)
        {
            m_CurSectionPage--;
            UpdateSectionUI(this.m_CurSectionPage);
        }
    }

    /// <summary>
    /// 切换至下一主线章节
    /// </summary>
    void MoveNextSection()
    {
        // The upper bound comes from MaxSectionIndex, which reads the manager on each call.
        if (m_CurSectionPage < MaxSectionIndex)
        {
            // Passes m_CurSectionPage + 1; if the award manager reports it locked, the player sees
            // the required level in the formatted "pve_unlock_need_level" text and the page stays
            // where it is.
            if (!CPveAwardManager.GetInstance().IsUnlockedAlready(m_CurSectionPage + 1))
            {
                Int32 unlockLevel = CPveAwardManager.GetInstance().GetUnlockLevel(m_CurSectionPage + 1);
                string strHint = string.Format(CTextHelp.GetInstance().GetText("pve_unlock_need_level"), unlockLevel);
                CMiscHelp.ShowMessageHint(strHint, true);
                return;
            }

            

            m_CurSectionPage++;
            UpdateSectionUI(this.m_CurSectionPage);
        }
    }

    /// <summary>
    /// Shows only the chapter at the clamped index, loading its prefab on first use, then updates
    /// the arrows and the star counter.
    /// </summary>
    void UpdateSectionUI(int sectionIndex)
    {
        int clampSectionIndex = Mathf.Clamp( sectionIndex, 0, MaxSectionIndex );
        
        for (int i = 0; i < m_ArraySection.Length; ++i)
        {
            if (clampSectionIndex == i)
            {
                // A chapter that already exists is reactivated and refreshed through OnInit, so
                // its stage icons reflect current progress.
                if (null != m_ArraySection[i])
                {
                    m_ArraySection[i].SetActive(true);
                    m_ArraySection[i].SendMessage("OnInit", this, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    // The prefab path uses the 1-based chapter number, so index 0 loads
                    // "Prefab/ui/pve/chapter1"; if the prefab is missing, the slot stays null and
                    // no chapter is shown.
                    UnityEngine.Object obj = Resources.Load("Prefab/ui/pve/chapter" + (i + 1).ToString());
                    if (null != obj)
                    {
                        GameObject ui = CMiscHelp.Instantiate(obj) as GameObject;
                        ui.transform.parent = this.m_SectionRoot;
                        ui.transform.localScale = Vector3.one;
                        ui.transform.localPosition = Vector3.one;
                        
                        ui.name = "chapter" + (i + 1).ToString();
                        m_ArraySection[i] = ui;
                        m_ArraySection[i].SetActive(true);
                        // OnInit hands this screen to the chapter, which later sends
                        // ShowPageStageInfo back to it.
                        m_ArraySection[i].SendMessage("OnInit", this, SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
            else
            {
                CMiscHelp.SetActive(m_ArraySection[i], false);
            }
        }
        //设置触发区是否被激活
        CMiscHelp.SetActive(m_btnPreSection, clampSectionIndex == 0 ? false : true);
        // The next arrow hides on the last array slot and the previous arrow on the first.
        CMiscHelp.SetActive(m_btnNextSection, (m_ArraySection.Length - 1) == clampSectionIndex ? false : true);
        CMiscHelp.SetActive(this.m_btnSectionAward, true);


        int sectionId = clampSectionIndex + 1;
        Int32 subLevelCount = CPveManager.GetInstance().GetSubLevelCount(sectionId);
        Int32 starCount = CPveManager.GetInstance().GetStagePassStarCount(sectionId);
        m_LabelStarGet.text = starCount.ToString();
        // Each stage is worth three stars, so 10 stages show "/30".
        m_LabelStarTotal.text = string.Format("/{0:D}", (subLevelCount * 3));
    }

    /// <summary>
    /// 点中任务按钮
    /// </summary>
    void OnClkToTask()
    {
        // 请求切换界面
        CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_PVE);

        Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
        if (null != uiCamera)
        {
            uiCamera.transform.SendMessage ("OnClkToTask", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// 当点击到活动按钮后
    /// </summary>
    void OnClkToActivity()
    {
        // 请求切换界面
        CRoot.GetInstance().SetOpenPage(enumPersonPage.PersonPage_PVE);

        Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
        if (null != uiCamera)
        {
            uiCamera.transform.SendMessage ("OnClkToActivity", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// 点击返回
    /// </summary>
    void OnClkReturn()
    {
        // On the main page, Return leaves the PVE screen, clears the return target and removes any
        // story popup; on the stage or award page it only goes back to the main page.
        switch (this.m_CurPVEPage)
        {
            case enumPVEPage.enumPVEPage_Main:
                {
                    Camera uiCamera = IHelp.GetUICamera();
                    if (null != uiCamera)
                    {
                        // 删除当前mono script消息转发的对象
                        uiCamera.gameObject.SendMessage("ClearWatchReturnObj", SendMessageOptions.DontRequireReceiver);
                       
                        uiCamera.gameObject.SendMessage("OnClkReturn2MainPage", SendMessageOptions.DontRequireReceiver);
                        Transform storyObject = uiCamera.transform.Find("WndPveStory");
                        if (null != storyObject)
                        {
                            UnityEngine.Object.Destroy(storyObject.gameObject);
                        }
                    }
                }
                break;

            default:
                {
                    ShowPageMain();
                }
                break;
        }
    }

    /// <summary>
    /// 点击新手模式
    /// </summary>
    void OnGuideStage()
    {
        // Guide mode opens stage 1 of the current chapter, still subject to the unlock check.
        ShowPageStageInfo(1);
    }
    
    #region other
    int MaxSectionIndex
    {
        get
        {
            // The last valid 0-based chapter index, recomputed from the manager on every read.
            return CPveManager.GetInstance().GetSectionCount() - 1;        
        }
        
    }
    #endregion
    
    /// <summary>
    /// Gives the chapter award button one of three looks, based on stars earned and the award state
    /// stored in the main role's net properties.
    /// </summary>
    void _SetButtonState()
    {
        if (null == m_Anim || uiscal == null)
            return ;

        int level = m_CurSectionPage + 1;
        int curStarCount = CPveManager.GetInstance().GetStagePassStarCount(level);
        int state = IHelp.GetMainRole().GetNetProperty().GetInt("IsPVEAward" + level, 0);
        // Skips all work while neither value has changed since the last call.
        if (m_lastStarCount == curStarCount && m_lastState == state)
        {
            return;
        }
        m_lastStarCount = curStarCount;
        m_lastState = state;
        int maxSubLevelCount = CPveManager.GetInstance().GetSubLevelCount(level);

        // Not all stars yet: 8 stages allow 24 stars, so with 20 stars the button stays still and
        // the collected marker stays hidden.
        if ( curStarCount < (maxSubLevelCount * 3) )
        {
            this.m_Anim.enabled = false;
            this.m_Anim.gameObject.SetActive(true);
            this.m_Anim.gameObject.transform.localScale = new Vector3(1, 1, 1);
            this.m_Anim.gameObject.transform.localEulerAngles = Vector3.zero;
            this.uiscal.enabled = true ;
            this.m_GotShow.gameObject.SetActive(false);
            return;
        }

        // All stars earned and the award already collected: the animated button hides and
        // m_GotShow appears.
        if (state == (int)GameDefine_Globals.PveAward_State.PVE_STATE_ALLREADY_GOT)
        {
            this.m_Anim.enabled = false;
            this.m_Anim.gameObject.transform.localScale = new Vector3(1, 1, 1);
            this.m_Anim.gameObject.transform.localEulerAngles = Vector3.zero;
            this.uiscal.enabled = false;
            this.m_Anim.gameObject.SetActive(false);
            this.m_GotShow.gameObject.SetActive(true);
            return;
        }

        // All stars earned but the award not yet collected: the button animates.
        this.m_Anim.enabled = true;
        this.uiscal.enabled = true ;
        this.m_Anim.gameObject.SetActive(true);
        this.m_GotShow.gameObject.SetActive(false);
    }
}
