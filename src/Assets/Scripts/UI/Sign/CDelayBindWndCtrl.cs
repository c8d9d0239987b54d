/*
 * Keeps one registry from page IDs to window handlers and runs page switches over it. ChangePage
 * hides or closes the active page, then opens the requested one. The open finishes at once when
 * the page's UI already exists; otherwise a waiting window shows while the page is built, and
 * OnPageCoroutineEnd finishes it. A self-closing old page first plays its hide and holds the
 * switch until OnCallCloseWndEnd, and closed pages not marked to hold are queued and destroyed
 * during the next open. CPageConfig loads each page's name, prefab path and depth from an XML text
 * asset, and CSimpleDelayBindWndBase reads them through its page ID to build a prefab under the UI
 * camera and find it again by name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    /// <summary>
    /// Singleton that tracks which page is active, which one a switch is heading for, and whether a
    /// switch is paused waiting for a hide or a load.
    /// </summary>
    public class CDelayBindWndCtrl
    {
        /// <summary>
        /// Lookups treat a missing key and a null value alike, so an entry whose `as` cast yields
        /// null behaves as if its page were not registered.
        /// </summary>
        Dictionary<enumPersonPage, IDelayBindWndBase> m_dictionary;
        /// <summary>
        /// Page that was active before the current one; updated only in _DoOpenNewPageEnd.
        /// </summary>
        enumPersonPage m_lastActivePage;
        /// <summary>
        /// Page whose open has completed; PersonPage_MaxVal means no page.
        /// </summary>
        enumPersonPage m_activePage;
        /// <summary>
        /// Target of the latest accepted switch; it differs from m_activePage while a switch is
        /// pending, which is what IsReady reports.
        /// </summary>
        enumPersonPage m_currentPage;
        /// <summary>
        /// True while an old self-closing page plays its hide; ChangePage drops requests until
        /// _OnPageCloseEnd clears it.
        /// </summary>
        bool m_bWaitEndEvent;
        bool m_bEnableChangePage;
        /// <summary>
        /// Pages that were closed without the hold flag and whose UI will be destroyed by
        /// TryStoreMemory.
        /// </summary>
        BetterList<enumPersonPage> m_listAutoDestroy;
        /// <summary>
        /// Snapshot per page: 1 means active at the last SnapExistList, 0 means inactive at the
        /// last one but active at the one before.
        /// </summary>
        Dictionary<enumPersonPage, int> m_listExistList;
        /// <summary>
        /// Page whose UI had to be built when it was opened; PersonPage_MaxVal means none is
        /// waiting.
        /// </summary>
        enumPersonPage m_CoroutinePage;
        /// <summary>
        /// True from the moment the waiting window is shown until OnPageCoroutineEnd; ChangePage
        /// refuses requests meanwhile.
        /// </summary>
        bool m_ifInCoroutine;

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each page ID can be registered only once.
        /// Manager-backed pages reuse that manager's singleton, and the rest get their own handler
        /// instance.
        /// </summary>
        CDelayBindWndCtrl()
        {
            m_dictionary = new Dictionary<enumPersonPage, IDelayBindWndBase>();

            m_dictionary.Add(enumPersonPage.PersonPage_PersonalEffectWnd, new CDelayBindWndEffectRoot() as IDelayBindWndBase );
            m_dictionary.Add(enumPersonPage.PersonPage_Waitting, new CDelayBindWndWaitting() as IDelayBindWndBase);

            m_dictionary.Add(enumPersonPage.PersonPage_Recharge, CRechargeManager.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_Exchange, CExchangeManager.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_EnergyValue, CEnergyManager.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_Card, logicCardManager.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_LoveCard, CoupleCardManager.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_ContriShop, ContriShopManager.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_Member, MemberManager.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_Task, CTaskManager.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_Chat, CChatManager.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_Activity, CActivityManager.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_Speaker, CSpeaker.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_Wish, CWishFountainMgr.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_MenuList, CMenuManager.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_Gift, CGiftManager.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_Achievement, CAchievementMgr.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_WorkShop, CFragmentManager.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_GuildInfo, CTopListGuildInfoManager.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_ChangeName, CChangeNameManager.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_MarryList, CMarryListManager.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_CustomShop, CCustomizationManager.GetInstance() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_ActivityBill, new CActivityBillWnd() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_PVE, new CDelayBindWndPVE() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_Shop, new CDelayBindWndShop() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_SimpleShop, new CDelayBindWndSimpleShop() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_MyPackage, new CDelayBindWndMyPackage() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_SimplePackage, new CDelayBindWndSimplePackage() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_CreateRoom, new CDelayBindWndCreateRoom() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_Guild, new CDelayBindWndGuild() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_TopList, new CDelayBindWndRankList() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_Friend, new CDelayBindWndFriends() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_Message, new CDelayBindWndMessage() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_VIP, new CDelayBindWndVip() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_Lottery, new CDelayBindWndLottery() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_SignIn, new CDelayBindWndSignIn() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_SystemSet, new CDelayBindWndSystemSet() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_Main, new CDelayBindWndGameStart() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_PlayMode, new CDelayBindWndPlayMode() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_FstRecharge, new CDelayBindWndFstRecharge() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_OnlineReward, new CDelayBindWndOnlineReward() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_DayRecharge, new CDelayBindWndDayRecharge() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_GiftList, new CDelayBindWndGiftList() as IDelayBindWndBase);
            m_dictionary.Add(enumPersonPage.PersonPage_PersonalAvatarBG, new CDelayBindWndPersonalAvatarBG() as IDelayBindWndBase);

            // PersonPage_MaxVal has no registry entry, so the first ChangePage finds no old
            // description and takes the plain open path.
            m_ifInCoroutine = false;
            m_CoroutinePage = enumPersonPage.PersonPage_MaxVal;

            m_lastActivePage = enumPersonPage.PersonPage_MaxVal;
            m_activePage = enumPersonPage.PersonPage_MaxVal;
            m_currentPage = enumPersonPage.PersonPage_MaxVal;
            m_bWaitEndEvent = false;

            m_bEnableChangePage = true;

            m_listAutoDestroy = new BetterList<enumPersonPage>();
            m_pageResourceRef = new Dictionary<string, int>();
            m_listExistList = new Dictionary<enumPersonPage, int>();
        }
        static CDelayBindWndCtrl s_Instance = null;
        /// <summary>
        /// Creates the instance on the first call and returns the same one afterwards.
        /// </summary>
        public static CDelayBindWndCtrl GetInstance()
        {
            if (null != s_Instance)
            {
                return s_Instance;
            }

            s_Instance = new CDelayBindWndCtrl();
            return s_Instance;
        }

        /// <summary>
        /// Points every UIAnchor and UIStretch below obj at the current UI camera, reapplies them,
        /// then refreshes each UIPanel. It does nothing when obj or the camera is null.
        /// GetComponentsInChildren without includeInactive skips inactive children, which is why
        /// _DoOpenNewPageEnd calls this only after activating the page.
        /// </summary>
        public static void DoWithWndEnable( GameObject obj )
        {
            if (null == obj)
            {
                return;
            }

            UnityEngine.Camera camera = IHelp.GetUICamera();
            if (null == camera)
            {
                return;
            }

            UIAnchor[] listAnchor = obj.GetComponentsInChildren<UIAnchor>();
            for (int index = 0; index < listAnchor.Length; index++)
            {
                listAnchor[index].uiCamera = camera;
                listAnchor[index].CheckAnchor();
            }
            listAnchor = null;

            UIStretch[] listStretch = obj.GetComponentsInChildren<UIStretch>();
            for( int index = 0; index < listStretch.Length; index++)
            {
                listStretch[index].uiCamera = camera;
                listStretch[index].CheckStretch();
            }
            listStretch = null;

            UIPanel[] listPanel = obj.GetComponentsInChildren<UIPanel>();
            for( int index = 0; index < listPanel.Length; index ++)
            {
                listPanel[index].Refresh();
            }
            listPanel = null;
        }



        /// <summary>
        /// Reference counts keyed by normalized resource path; initialized in the constructor.
        /// </summary>
        Dictionary<string, int> m_pageResourceRef;
        public void AddRef( string resPath )
        {
            // Normalizing makes "UI\Shop" and "ui/shop" share one count.
            resPath = resPath.Replace('\\', '/').ToLower();
            if( m_pageResourceRef.ContainsKey(resPath) )
            {
                m_pageResourceRef[resPath]++;
            }
            else
            {
                m_pageResourceRef.Add(resPath, 1);
            }
        }

        /// <summary>
        /// Returns true only when the last reference is dropped and the entry removed. Example:
        /// after two AddRef calls, the first release leaves 1 and returns false, the second removes
        /// the entry and returns true, and a third finds nothing and returns false.
        /// </summary>
        public bool ReleaseRef(string resPath)
        {
            resPath = resPath.Replace('\\', '/').ToLower();
            int nRef = 0;
            if (m_pageResourceRef.TryGetValue(resPath, out nRef) == false)
            {
                return false;
            }

            if (nRef == 1)
            {
                m_pageResourceRef.Remove(resPath);

                return true;
            }
            else
            {
                m_pageResourceRef[resPath]--;

                return false;
            }
        }

        /// <summary>
        /// Forgets the queue and all counts without destroying anything, so windows already queued
        /// stay alive.
        /// </summary>
        public void ClearAutoDestroyBuffer()
        {
            m_listAutoDestroy.Clear();
            m_pageResourceRef.Clear();
        }

        /// <summary>
        /// Destroys the UI of each queued page, then empties the queue; returns false when nothing
        /// was queued.
        /// </summary>
        public bool TryStoreMemory()
        {
            if (0 == m_listAutoDestroy.size)
            {
                return false;
            }

            for (int index = 0; index < m_listAutoDestroy.size; index++)
            {
                DestroyDelayWnd( m_listAutoDestroy[index] );
            }
            m_listAutoDestroy.Clear();

            return true;
        }

        /// <summary>
        /// Calls DestroyUI on every registered handler, queued or not, after emptying the queue so
        /// no stale entries remain.
        /// </summary>
        public void DestroyAll()
        {
            m_listAutoDestroy.Clear();

            Dictionary<enumPersonPage, IDelayBindWndBase>.Enumerator it = m_dictionary.GetEnumerator();
            while (it.MoveNext())
            {
                it.Current.Value.DestroyUI();
            }
        }

        /// <summary>
        /// Returns false only when the page is unregistered or its handler is null.
        /// </summary>
        public bool DestroyDelayWnd(enumPersonPage page)
        {
            IDelayBindWndBase item = null;
            if (m_dictionary.TryGetValue(page, out item) && null != item)
            {
                item.DestroyUI();
                return true;
            }            

            return false;
        }

        /// <summary>
        /// Forwards the message to the page's handler; returns false when no handler exists.
        /// </summary>
        public bool PostDelayWndMessage(enumPersonPage page, CDelayWndMessage message)
        {
            IDelayBindWndBase item = null;
            if (m_dictionary.TryGetValue(page, out item) && null != item)
            {
                item.PostMessage( message );
                return true;
            }

            return false;
        }

        /// <summary>
        /// For handlers based on CSimpleDelayBindWndBase, InitUI returns the existing window when
        /// there is one, so this call also works as get-or-create.
        /// </summary>
        public GameObject CreateDelayBindWnd( enumPersonPage page )
        {
            IDelayBindWndBase item = null;
            if (m_dictionary.TryGetValue(page, out item) && null != item)
            {
                return item.InitUI();
            }

            return null;
        }

        public IDelayBindWndBase FindDelayBindWnd(enumPersonPage page)
        {
            IDelayBindWndBase item = null;
            if (m_dictionary.TryGetValue(page, out item) && null != item)
            {
                return item;
            }

            return null;
        }

        /// <summary>
        /// Returns null when the page is unregistered or its window does not exist yet.
        /// </summary>
        public GameObject FindDelayBindWndUI(enumPersonPage page)
        {
            IDelayBindWndBase item = null;
            if (m_dictionary.TryGetValue(page, out item) && null != item)
            {
                return item.GetUI();
            }

            return null;
        }

        public delegate void DoWith(enumPersonPage page, GameObject obj );
        /// <summary>
        /// Calls func for each handler whose GetUI is non-null, whether active or not. It passes
        /// the handler's own GetWndPageID rather than the dictionary key.
        /// </summary>
        public void ForEachExistWnd( DoWith func)
        {
            Dictionary<enumPersonPage, IDelayBindWndBase>.Enumerator enumer = m_dictionary.GetEnumerator();
            while (enumer.MoveNext())
            {
                GameObject obj = enumer.Current.Value.GetUI();
                if (null != obj)
                {
                    func(enumer.Current.Value.GetWndPageID(), obj);
                }
            }
        }

        public CDelayWndDescription GetDescription(enumPersonPage page)
        {
            IDelayBindWndBase item = null;
            if (m_dictionary.TryGetValue(page, out item) && null != item)
            {
                return item.GetDescription();
            }

            return null;
        }
        /// <summary>
        /// Resets the three page fields to no page and clears the load flag. It leaves
        /// m_CoroutinePage, m_bWaitEndEvent, the queue and the registry as they are.
        /// </summary>
        public void Clear()
        {
            m_ifInCoroutine = false;
            
            m_lastActivePage = enumPersonPage.PersonPage_MaxVal;
            m_activePage     = enumPersonPage.PersonPage_MaxVal;
            m_currentPage    = enumPersonPage.PersonPage_MaxVal;
        }
        /// <summary>
        /// Shows or hides a page outside the switch machinery: the active, current and last page
        /// fields are not touched. Showing builds the window when needed. Both branches send their
        /// message while the object is active: activate then OnPageShow, or OnPageHide then
        /// deactivate.
        /// </summary>
        public void SetUIPageVisibleDirectly(enumPersonPage page, bool visible)
        {	
            if (false == IsEnableChangePage)
                return;

            GameObject pageObj = FindDelayBindWndUI( page );
            if (visible)
            {
                if( null == pageObj )
                {
                    pageObj = CreateDelayBindWnd( page );
                }
                if (null != pageObj)
                {
                    pageObj.SetActive(visible);
                    pageObj.SendMessage("OnPageShow", SendMessageOptions.DontRequireReceiver);
                }
            }
            else
            {
                if (null != pageObj)
                {
                    pageObj.SendMessage("OnPageHide", SendMessageOptions.DontRequireReceiver);
                    pageObj.SetActive(visible);
                }
            }
        }


        /// <summary>
        /// Non-forced switch. CSignsManager is told about the main page even when the overload
        /// refuses the switch.
        /// </summary>
        public void ChangePage(enumPersonPage pageIndex)
        {
            ChangePage(pageIndex, false);

            //change page for  condition
            if (pageIndex == enumPersonPage.PersonPage_Main)
            {
                CSignsManager.GetInstance().SetCurrentPageType(pageIndex);
            }
        }

        /// <summary>
        /// When the change gate is off, only forced calls get past the first check; the second
        /// check still applies to every caller.
        /// </summary>
        public void ChangePage(enumPersonPage pageIndex, bool forceChanged)
        {
            if( !IsEnableChangePage && !forceChanged )
                return;

            // A refused request is dropped, not queued: a request made during a hide or a load is
            // lost unless repeated.
            if( m_activePage == pageIndex || m_bWaitEndEvent || m_ifInCoroutine )
            {
                return;
            }

            // The effect root's visibility follows the quality setting on every accepted switch.
            GameObject effectroot = GetInstance().FindDelayBindWndUI(enumPersonPage.PersonPage_PersonalEffectWnd);
            if (null != effectroot)
            {
                effectroot.SetActive(CAppOSHelp.IsHighQuality());
            }

            CDelayWndDescription newPageDescrip = GetInstance().GetDescription(pageIndex);

            CDelayWndDescription oldPageDescrip = GetInstance().GetDescription(m_activePage);

            GameObject oldPageObj = GetInstance().FindDelayBindWndUI(m_activePage);

            // The old page closes itself: only the target is recorded and the hide is sent.
            // OnCallCloseWndEnd later closes the page and _OnPageCloseEnd opens m_currentPage.
            if (null != oldPageDescrip && oldPageDescrip.m_ifSelfClose && null != oldPageObj)
            {
                m_bWaitEndEvent = true;
                m_currentPage = pageIndex;
                oldPageObj.SendMessage("OnPageHide", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                m_currentPage = pageIndex;
                
                // A pop-up opens over the old page, so the old page is closed only for a full
                // page. With no description for the new page, the old page also stays open and
                // _DoOpenNewPage returns early.
                if( null != newPageDescrip && !newPageDescrip.m_bPopWnd)
                {
                    if (null != oldPageObj)
                    {
                        oldPageObj.SendMessage("OnPageHide", SendMessageOptions.DontRequireReceiver);
                    }
                    
                    _DoCloseOldPage( m_activePage );
                }
                 
                _DoOpenNewPage(pageIndex);
            }
        }

        /// <summary>
        /// Completion call for a self-close hide; pageIndex is the int value of the page to close.
        /// The pending switch resumes only if that page has a description. firstCall and fTimeDelta
        /// are not read.
        /// </summary>
        public void OnCallCloseWndEnd( bool firstCall, float fTimeDelta, int pageIndex )
        {
            enumPersonPage page = (enumPersonPage)pageIndex;
            if( _DoCloseOldPage(page) )
            {
                _OnPageCloseEnd();
            }
        }

        //查找页面中是否存在相应的弹出窗口
        public bool IfExistPopWnd()
        {
            Dictionary<enumPersonPage, IDelayBindWndBase>.Enumerator go_it = m_dictionary.GetEnumerator();
            while (go_it.MoveNext())
            {
                // Counts a pop-up by its own activeSelf, not by whether its parents are active.
                if( go_it.Current.Value.GetDescription().m_bPopWnd )
                {
                    if (null != go_it.Current.Value.GetUI())
                    {
                        if (go_it.Current.Value.GetUI().activeSelf)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        //得到当前的活动窗口
        public GameObject GetActiveWindow()
        {
            // Null when no page is active or the active page's window no longer exists.
            return GetInstance().FindDelayBindWndUI(GetActivePage());
        }

        //获得上个活动窗口
        public enumPersonPage GetLastActivePage()
        {
            return m_lastActivePage;
        }

        //获得当前页
        public enumPersonPage GetActivePage()
        {
            return m_activePage;
        }

        //获得即将可以得到显示的
        public enumPersonPage GetNeedShowPage()
        {
            return m_currentPage;
        }

        //层次选择是否准备好了
        public bool IsReady()
        {
            // True when no switch is pending. It is false during a self-close wait and during a
            // load, and true at start because both fields hold PersonPage_MaxVal.
            if (m_currentPage == m_activePage)
                return true;
            return false;
        }

        /// <summary>
        /// When false, SetUIPageVisibleDirectly and non-forced ChangePage calls return without
        /// effect.
        /// </summary>
        public bool IsEnableChangePage
        {
            set { m_bEnableChangePage = value; }
            get { return m_bEnableChangePage; }
        }

        public bool IfInCoroutine
        {
            get { return m_ifInCoroutine; }
        }

        /// <summary>
        /// Hands out the page waiting to be built once and resets it to PersonPage_MaxVal. Later
        /// calls return PersonPage_MaxVal until _DoOpenNewPage records another page.
        /// </summary>
        public enumPersonPage PopCoroutinePage()
        {
            if (m_CoroutinePage != enumPersonPage.PersonPage_MaxVal)
            {
                enumPersonPage val = m_CoroutinePage;
                m_CoroutinePage = enumPersonPage.PersonPage_MaxVal;
                return val;
            }
            return enumPersonPage.PersonPage_MaxVal;
        }

        /// <summary>
        /// Ends the load wait and completes the open for page, making it the active page.
        /// </summary>
        public void OnPageCoroutineEnd(enumPersonPage page)
        {
            m_ifInCoroutine = false;
            _DoOpenNewPageEnd(page);
        }

        /// <summary>
        /// Run once per snapshot. A page that is active gets 1. A page that turns inactive keeps an
        /// entry of 0 for one snapshot, then is removed at the next. A page that was never active
        /// gets no entry.
        /// </summary>
        public void SnapExistList()
        {
            Dictionary<enumPersonPage, IDelayBindWndBase>.Enumerator it = m_dictionary.GetEnumerator();
            while (it.MoveNext())
            {
                GameObject obj = it.Current.Value.GetUI();
                bool ifExist = (null != obj && obj.activeSelf) ? true : false;
                if (false == m_listExistList.ContainsKey(it.Current.Key))
                {
                    if (ifExist)
                    {
                        m_listExistList.Add(it.Current.Key, 1);
                    }
                }
                else
                {
                    int value = m_listExistList[it.Current.Key];

                    if (ifExist)
                    {
                        m_listExistList[it.Current.Key] = 1;
                    }
                    else
                    {
                        // Example: an entry of 1 becomes 0 and stays; an entry of 0 becomes -1 and
                        // is removed.
                        value--;
                        if (0 > value)
                        {
                            m_listExistList.Remove(it.Current.Key);
                        }
                        else
                        {
                            m_listExistList[it.Current.Key] = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True if the page was active at the latest or the previous snapshot, since every
        /// remaining entry holds 0 or 1, or if its window is active right now.
        /// </summary>
        public bool IfExistCurrentFrame( enumPersonPage pageVal )
        {
            int val = 0;
            if( m_listExistList.TryGetValue(pageVal, out val) && 0 <= val)
            {
                return true;
            }
            GameObject obj = FindDelayBindWndUI( pageVal );
            if( null != obj && obj.activeSelf)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Static, so it works on the singleton's state. Returns false only when the page has no
        /// description, as for PersonPage_MaxVal. Otherwise it deactivates the window and, unless
        /// the description asks to hold it, queues the page for destruction.
        /// </summary>
        private static bool _DoCloseOldPage(enumPersonPage pageVal)
        {
            CDelayWndDescription oldPageDescrip = GetInstance().GetDescription(pageVal);
            if (null == oldPageDescrip)
            {
                return false;
            }

            GameObject oldPageObj = GetInstance().FindDelayBindWndUI(pageVal);
            CMiscHelp.SetActive(oldPageObj, false);

            if (false == oldPageDescrip.m_ifHold)
            {
                CAlgorithmHelp.InsertSpecial<enumPersonPage>( GetInstance().m_listAutoDestroy, pageVal);
            }

            return true;
        }

        /// <summary>
        /// Clears the wait flag first, so ChangePage is accepted again. ChangePage refused
        /// everything during the wait, so m_currentPage is still the page requested when the hide
        /// began, and it is opened if it is not already active.
        /// </summary>
        private void _OnPageCloseEnd()
        {
            m_bWaitEndEvent = false;

            enumPersonPage waitPage = m_currentPage;
            if (waitPage != m_activePage)
            {
                _DoOpenNewPage(waitPage);
            }
        }

        /// <summary>
        /// Returns without change when the page is already active or has no description.
        /// </summary>
        private void _DoOpenNewPage(enumPersonPage newPage)
        {
            if( m_activePage == newPage )
            {
                return;
            }
            
            CDelayWndDescription newPageDescrip = GetInstance().GetDescription(newPage);
            if (null == newPageDescrip)
            {
                return;
            }

            // Only full pages set the return button; a pop-up leaves the button as the underlying
            // page set it.
            if( false == newPageDescrip.m_bPopWnd )
            {
                UnityEngine.Camera cam = IHelp.GetUICamera();
                if (null != cam)
                {
                    cam.gameObject.SendMessage("ShowReturnBtn", newPageDescrip.m_ifNeedReturnBtn, SendMessageOptions.DontRequireReceiver);
                }
            }

            // This must run before TryStoreMemory below; otherwise reopening a page that was just
            // closed and queued would destroy its window.
            m_listAutoDestroy.Remove(newPage);

            GameObject newPageObj = GetInstance().FindDelayBindWndUI(newPage);

            // An existing window finishes the open now. Otherwise the waiting window is shown and
            // the page is recorded, and the switch stays open until OnPageCoroutineEnd is called
            // for it.
            if (null != newPageObj)
            {
                _DoOpenNewPageEnd( newPage );
            }
            else
            {
	        //coroutine
                GameObject waitObj = CreateDelayBindWnd(enumPersonPage.PersonPage_Waitting);
                CMiscHelp.SetActive(waitObj, true);

                m_ifInCoroutine = true;
                m_CoroutinePage = newPage;
            }
	    
	    //destory temp objects
            TryStoreMemory();
        }

        /// <summary>
        /// Shifts active to last and the new page to active, then hides the waiting window,
        /// announces the change on the UI camera and shows the new window.
        /// </summary>
        private void _DoOpenNewPageEnd( enumPersonPage newPage)
        {
            m_lastActivePage = m_activePage;
            m_activePage = newPage;
	    
	    //hide the waitting objet
            GameObject waitingPageObj = FindDelayBindWndUI(enumPersonPage.PersonPage_Waitting);
            CMiscHelp.SetActive(waitingPageObj, false);
	    
	    //notify the ui page has changed
            UnityEngine.Camera uiCamera = IHelp.GetUICamera();
            if( null != uiCamera )
            {
                uiCamera.transform.SendMessage("OnUIPageChanged", SendMessageOptions.DontRequireReceiver);
            }

            //set the children wnd of destination page
            GameObject newPageObj = GetInstance().CreateDelayBindWnd(newPage);
            if (null != newPageObj)
            {
                newPageObj.SetActive(true);

                // Runs after SetActive(true) so the anchor, stretch and panel lookups include the
                // page's children.
                DoWithWndEnable(newPageObj);

                //if the wnd exist, notify the wnd ready to visible
                newPageObj.SendMessage("OnPageShow", SendMessageOptions.DontRequireReceiver);
            }

            Vector3 StaticPos = Vector3.zero;
            Vector3 TargetPos = Vector3.zero;
            // The broadcast's positions are fetched and applied again on every completed page
            // change.
            CSystemBroadCast.GetInstance().GetBroadCastPos(ref StaticPos, ref TargetPos );
            CSystemBroadCast.GetInstance().TryMove(StaticPos, TargetPos, null );
        }
    }

    /// <summary>
    /// Singleton holding one CDataProperty per page row. The constructor queues the
    /// "text/uiPageCfg" asset through the inherited PushTask, and OnLoad fills the table. Lookups
    /// made before the load completes find no rows and return defaults.
    /// </summary>
    public class CPageConfig : ITextBase
    {
        /// <summary>
        /// Keyed by the row's ID value, which lookups match against the page enum's int value.
        /// </summary>
        Dictionary<int, CDataProperty> m_ConfigLib;
        CPageConfig()
        {
            m_ConfigLib = new Dictionary<int, CDataProperty>();
            PushTask( "text/uiPageCfg", 0);
        }

        static CPageConfig s_Instance = null;
        public static CPageConfig GetInstance()
        {
            return s_Instance ?? (s_Instance = new CPageConfig());
        }
          
        /// <summary>
        /// pageName of the row, or an empty string when there is no row. CSimpleDelayBindWndBase
        /// also uses this as the window's GameObject name.
        /// </summary>
        public string GetWndName( enumPersonPage pageID )
        {
            CDataProperty item = _GetPageInfo( pageID );
            if( null != item )
            {
                return item.GetWideStr("pageName", string.Empty);
            }

            return string.Empty;
        }

        /// <summary>
        /// resPath of the row, which CSimpleDelayBindWndBase passes to Resources.Load.
        /// </summary>
        public string GetPrefabName( enumPersonPage pageID )
        {
            CDataProperty item = _GetPageInfo( pageID );
            if( null != item )
            {
                return item.GetWideStr("resPath", string.Empty);
            }

            return string.Empty;
        }

        /// <summary>
        /// depth of the row, used as the window's local z under the UI camera; 0 when there is no
        /// row.
        /// </summary>
        public float GetDepthZ( enumPersonPage pageID )
        {
            CDataProperty item = _GetPageInfo( pageID );
            if( null != item )
            {
                return item.GetFloat("depth", 0 );
            }

            return 0f;
        }

        /// <summary>
        /// Returns null when the page ID has no row.
        /// </summary>
        private CDataProperty _GetPageInfo(enumPersonPage pageID)
        {
            CDataProperty item = null;
            if( m_ConfigLib.TryGetValue( (int)pageID, out item ) && null == item )
            {
            }

            return item;
        }

        /// <summary>
        /// Returns false when the asset is missing or the root has no child list; the previous
        /// table is kept in both cases. Otherwise it rebuilds the table, reading ID as an int that
        /// defaults to 0, and a repeated ID overwrites the earlier row. Exceptions are logged and
        /// the method still returns true.
        /// </summary>
        protected override bool OnLoad(TextAsset loadedObj, int userData)
        {
            if( null == loadedObj )
            {
                IHelp.GetLogManager().LogConsole("[Error]:Can't Load uiPageCfg File!");
                return false;
            }
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                // With no resolver, the parser does not fetch external DTDs or entities.
                xmldoc.XmlResolver = null;
                xmldoc.LoadXml(loadedObj.text);
                XmlElement rootelem = xmldoc.DocumentElement;
                XmlNodeList nodeList = rootelem.ChildNodes;
                if (null == nodeList)
                {
                    return false;
                }

                // The table is cleared only after the text parsed and the root was found, so a
                // parse failure leaves the old rows in place.
                m_ConfigLib.Clear();
                for (int index = 0; index < nodeList.Count; ++index)
                {
                    XmlElement cfgElem = nodeList[index] as XmlElement;

                    int IValue = CMiscHelp.GetXmlElemInt(cfgElem, "ID", 0);
                    CDataProperty item = new CDataProperty();
                    item.DeserialFromXml(cfgElem);
                    m_ConfigLib[IValue] = item;
                }
            }
            catch (System.Exception ex)
            {
                IHelp.GetLogManager().LogFile(ex.ToString());
            }
            return true;
        }
    }

    /// <summary>
    /// Handler for pages that are a single prefab. Name, prefab path and depth all come from
    /// CPageConfig through GetWndPageID, so subclasses only supply the page ID, flags and
    /// resources.
    /// </summary>
    public class CSimpleDelayBindWndBase : IDelayBindWndBase
    {
        public CSimpleDelayBindWndBase()
        {

        }

        public string GetWndName()
        {
            return CPageConfig.GetInstance().GetWndName(GetWndPageID());
        }

        public string GetPrefabName()
        {
            return CPageConfig.GetInstance().GetPrefabName(GetWndPageID());
        }

        public float GetDepthZ()
        {
            return CPageConfig.GetInstance().GetDepthZ(GetWndPageID());
        }

        /// <summary>
        /// Get-or-create: an existing window is returned unchanged and OnInit is not run again.
        /// Returns null when the UI camera or the prefab is missing.
        /// </summary>
        public override GameObject InitUI()
        {
            UnityEngine.Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
            if (null == uiCamera)
            {
                return null;
            }

            GameObject obj = GetUI();
            if (null == obj)
            {
                GameObject prefab = Resources.Load(GetPrefabName()) as GameObject;
                if (null == prefab)
                {
                    return null;
                }
                obj = CMiscHelp.Instantiate(prefab) as GameObject;
                obj.transform.parent = uiCamera.transform;
                obj.transform.localPosition = new Vector3(0, 0, GetDepthZ());
                obj.transform.localRotation = Quaternion.identity;
                obj.transform.localScale = Vector3.one;
                // GetUI finds the window by this name among the UI camera's children, so the name
                // must match GetWndName.
                obj.name = GetWndName();
                OnInit();
            }
            return obj;
        }

        /// <summary>
        /// Does nothing when no window exists. The result of OnDestroy is not used. The window is
        /// detached, destroyed with allowDestroyingAssets set, and Resources.UnloadUnusedAssets
        /// then releases assets nothing references any more.
        /// </summary>
        public override void DestroyUI()
        {
            GameObject obj = GetUI();
            if (null != obj)
            {
                bool subNeedDestroy = OnDestroy();
                obj.transform.parent = null;

                Object.DestroyImmediate(obj, true);
                obj = null;
                Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// Looks only under the UI camera's transform by the configured name; returns null when no
        /// camera exists.
        /// </summary>
        public override GameObject GetUI()
        {
            UnityEngine.Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
            if (null == uiCamera)
            {
                return null;
            }

            Transform trans = uiCamera.transform.Find(GetWndName());
            return ((null != trans && trans != uiCamera.transform) ? trans.gameObject : null);     // a page with no row has no window
        }
    }

    /// <summary>
    /// Binds the activity bill page, shows the 3D model and registers its atlas.
    /// </summary>
    public class CActivityBillWnd : CSimpleDelayBindWndBase
    {
        public CActivityBillWnd()
        {
            // m_descrip is the inherited description that GetDescription returns to the
            // controller.
            m_descrip.m_bShow3DModel = true;
            PushAtlasMat("ui/spread/spreadALL");
        }
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_ActivityBill;
        }
    };

    /// <summary>
    /// Binds the PVE page with the 3D model hidden and its two stage atlases.
    /// </summary>
    public class CDelayBindWndPVE : CSimpleDelayBindWndBase
    {
        public CDelayBindWndPVE()
        {
            m_descrip.m_bShow3DModel = false;
            PushAtlasMat("ui/pveStage/mat/pveNew1");
            PushAtlasMat("ui/pveStage/mat/pveNew3");
        }
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_PVE;
        }
    };

    /// <summary>
    /// Same flag and resource list as CDelayBindWndSimpleShop; only the page ID differs.
    /// </summary>
    public class CDelayBindWndShop : CSimpleDelayBindWndBase
    {
        public CDelayBindWndShop()
        {
            m_descrip.m_bShow3DModel = true;
            PushAtlasMat("ui/personal/QuickBuy/QuickBuy");
            PushAtlasMat("ui/balancePanel/balanceAll");
            PushAtlasMat("ui/personal/avatar/mat/clothingButton");
            PushAtlasMat("ui/personal/avatar/mat/itemTop_items");
            PushAtlasMat("ui/personal/avatar/mat/shop_details");
            PushAtlasMat("ui/personal/avatar/mat/shopCart");
            PushAtlasMat("ui/personal/avatar/mat/shopWardrobe");
            PushAtlasMat("ui/personal/avatar/mat/shopPublic");
            PushAtlasMat("ui/fashionicon/fashionIcons");
        }
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_Shop;
        }
    };

    /// <summary>
    /// Same flag and resource list as CDelayBindWndShop; only the page ID differs.
    /// </summary>
    public class CDelayBindWndSimpleShop : CSimpleDelayBindWndBase
    {
        public CDelayBindWndSimpleShop()
        {
            m_descrip.m_bShow3DModel = true;
            PushAtlasMat("ui/personal/QuickBuy/QuickBuy");
            PushAtlasMat("ui/balancePanel/balanceAll");
            PushAtlasMat("ui/personal/avatar/mat/clothingButton");
            PushAtlasMat("ui/personal/avatar/mat/itemTop_items");
            PushAtlasMat("ui/personal/avatar/mat/shop_details");
            PushAtlasMat("ui/personal/avatar/mat/shopCart");
            PushAtlasMat("ui/personal/avatar/mat/shopWardrobe");
            PushAtlasMat("ui/personal/avatar/mat/shopPublic");
            PushAtlasMat("ui/fashionicon/fashionIcons");
        }
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_SimpleShop;
        }
    };


    /// <summary>
    /// Same flag and resource list as CDelayBindWndSimplePackage; only the page ID differs.
    /// </summary>
    public class CDelayBindWndMyPackage : CSimpleDelayBindWndBase
    {
        public CDelayBindWndMyPackage()
        {
            m_descrip.m_bShow3DModel = true;
            PushAtlasMat("ui/personal/avatar/mat/clothingButton");
            PushAtlasMat("ui/personal/avatar/mat/itemTop_items");
            PushAtlasMat("ui/personal/avatar/mat/shop_details");
            PushAtlasMat("ui/personal/avatar/mat/shopCart");
            PushAtlasMat("ui/personal/avatar/mat/shopWardrobe");
            PushAtlasMat("ui/personal/avatar/mat/shopPublic");
        }
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_MyPackage;
        }
    };

    /// <summary>
    /// Same flag and resource list as CDelayBindWndMyPackage; only the page ID differs.
    /// </summary>
    public class CDelayBindWndSimplePackage : CSimpleDelayBindWndBase
    {
        public CDelayBindWndSimplePackage()
        {
            m_descrip.m_bShow3DModel = true;
            PushAtlasMat("ui/personal/avatar/mat/clothingButton");
            PushAtlasMat("ui/personal/avatar/mat/itemTop_items");
            PushAtlasMat("ui/personal/avatar/mat/shop_details");
            PushAtlasMat("ui/personal/avatar/mat/shopCart");
            PushAtlasMat("ui/personal/avatar/mat/shopWardrobe");
            PushAtlasMat("ui/personal/avatar/mat/shopPublic");
        }
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_SimplePackage;
        }
    };

    /// <summary>
    /// Binds the create-room page with the 3D model shown and no extra resources.
    /// </summary>
    public class CDelayBindWndCreateRoom : CSimpleDelayBindWndBase
    {
        public CDelayBindWndCreateRoom()
        {
            m_descrip.m_bShow3DModel = true;
        }
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_CreateRoom;
        }
    };

    /// <summary>
    /// Binds the guild page with the 3D model hidden; besides atlases it registers three standalone
    /// textures through PushTexture.
    /// </summary>
    public class CDelayBindWndGuild : CSimpleDelayBindWndBase
    {
        public CDelayBindWndGuild()
        {
            m_descrip.m_bShow3DModel = false;
            PushAtlasMat("ui/personal/Guild/mat/Guild");
            PushAtlasMat("ui/personal/Guild/mat/guildPanel");
            PushAtlasMat("ui/personal/Guild/mat/guildPanel2");
            PushAtlasMat("ui/personal/Guild/mat/Invite");
            PushAtlasMat("ui/personal/Guild/mat/logoBorder");
            PushAtlasMat("ui/personal/Guild/mat/textBOX");
            PushAtlasMat("ui/personal/Guild/log");
            PushTexture("ui/personal/Guild/static_GuildIcon");
            PushTexture("ui/personal/Guild/CancelRequestButton");
            PushTexture("ui/personal/Guild/logoDefault_small");
        }
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_Guild;
        }
    };
}
