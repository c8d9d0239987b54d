/*
 * Runs the sign-in reward page: it lays out the day rewards in rows of five, shows the current
 * month and day with sprites, and plays the stamp animation on today's reward. Update polls the
 * sign-in activity and refreshes the page once per new data update. OnPageShow requests fresh
 * activity data and fades in the roots. When the first root finishes fading, OnFadeInEnd tries to
 * stamp today's item; if the list is not built yet, m_bIsRequestSignIn passes that job to a later
 * OnFreshPage. Item widgets reach back through the static instance for item data, the detail panel
 * and award acceptance.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework;


public class ScenePersonalWndSignIn : MonoBehaviour
{
    public uiItemDetail m_itemDetail;
    public UnityEngine.GameObject[] m_uiRoot;
    public DMListView m_Viewlist;
    public GameObject m_Description;

    public UISprite[] m_uiSignInDay;
    public UISprite[] m_uiSignInMonth;

    public UILabel m_AwardDescription;
    public UILabel m_AwardDescTitle;

    
    /// <summary>
    /// Entry 0 pads the array so that a month number indexes it directly; upataMonth reads only
    /// indexes 0 to 10.
    /// </summary>
    private string[] strMonth = new string[] { string.Empty, "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct" };
    /// <summary>
    /// Set when the page's first fade-in ends, and cleared only once that step has stamped today's
    /// item. While it is set, OnFreshPage performs the stamp instead.
    /// </summary>
    private bool m_bIsRequestSignIn = false;
    /// <summary>
    /// Holds the live window so item widgets can call back into it. Awake sets it and OnDestroy
    /// clears it, so GetInstance returns null once the window is destroyed.
    /// </summary>
    private static ScenePersonalWndSignIn s_instance = null;    
    public static ScenePersonalWndSignIn GetInstance()
    {
        return s_instance;
    }

    private void Awake()
    {
        s_instance = this;
    }
    
	void Start () 
	{
        m_AwardDescription.text = CTextHelp.GetInstance().GetText("signin_Award_Description");
        m_AwardDescTitle.text = CTextHelp.GetInstance().GetText("SignIn_AwardNotice");
	}

    private void OnDestroy()
    {
        s_instance = null;
    }
	
	void Update () 
	{
        CSignInNewActivity activityInfo = CActivityManager.GetInstance().GetActivityDetail(enumActivity.Activity_SignIn_new) as CSignInNewActivity;
        if (activityInfo == null)
        {
            return;
        }

        // The new tag is cleared before the refresh, so one data update produces a single refresh
        // rather than one per frame.
        if (activityInfo.IsNewUpdate() && activityInfo.IsDataReady())
        {
            activityInfo.SetNewTag(false);
            OnFreshPage(activityInfo);
        }
	}

    private void OnFreshPage(CSignInNewActivity activityInfo)
    {
        //设置列表
        int count = activityInfo.dataCount;
        if (count <= 0)
        {
            return;
        }

        // Five days share one list row, so this rounds up: 28 days give (27/5)+1 = 6 rows.
        count = (count - 1) / 5 + 1;

        int curCount = m_Viewlist.GetCount();
        // The list only grows or shrinks to the needed row count. In either case, each remaining
        // row whose child has a group component is re-told its index.
        if (curCount < count)
        {
            m_Viewlist.SetCount(count);

            for (int idx = 0; idx < count; ++idx)
            {
                Transform t = m_Viewlist.GetChild(idx);
                uiSignInGroup it = null != t ?
                    t.GetComponent<uiSignInGroup>() : null;
                if (null != it)
                {
                    it.SetIndex(idx);
                }
            }
        }
        else if (curCount > count)
        {
            m_Viewlist.Remove(curCount - count);

            for (int idx = 0; idx < count; ++idx)
            {
                Transform t = m_Viewlist.GetChild(idx);
                uiSignInGroup it = null != t ? t.GetComponent<uiSignInGroup>() : null;
                if (null != it)
                {
                    it.SetIndex(idx);
                }
            }
        }

        /// 设置月份
        upataMonth(activityInfo.nMonth);
        
        /// 设置天数
        m_uiSignInDay[0].spriteName = string.Empty + activityInfo.nSignInDay % 10;
        // The day number is split across two sprites, units in slot 0 and tens in slot 1, so day
        // 23 gives "3" and "2".
        m_uiSignInDay[1].spriteName = string.Empty + activityInfo.nSignInDay /10;
       
        if (activityInfo.bIsSignIn || activityInfo.bIsCompensate)
        {
            if (m_bIsRequestSignIn)
            {
                // If already signed in, this uses the item at nSignInDay; otherwise it uses
                // nSignInDay - 1, matching the index OnFadeInEnd picks.
                int index = activityInfo.bIsSignIn ? activityInfo.nSignInDay : (activityInfo.nSignInDay - 1);

                // Maps the day index to its row and slot. Index 7 gives row 1 and slot 7 - 5 = 2,
                // and the list moves to row 0 before the stamp plays.
                int gourpIndex = index / 5;
                Transform t = m_Viewlist.GetChild(gourpIndex);
                uiSignInGroup it = null != t ?
                    t.GetComponent<uiSignInGroup>() : null;
                if (it != null)
                {
                    uiSignInItem item = it.GetItem(index - gourpIndex * 5);
                    if (item != null)
                    {
                        m_Viewlist.MoveToIndex(gourpIndex - 1);
                        item.OnSignIn();
                    }
                }                 
            }
        }
    }

    private void OnPageShow()
    {
        CMiscHelp.SetAvatarVisible(false);
        // The requested data arrives later. Update refreshes the page only once the activity
        // reports a new update with ready data.
        CActivityManager.GetInstance().RequestIndependentActivityDetail( enumActivity.Activity_SignIn_new);

        if (m_uiRoot != null && m_uiRoot.Length > 0)
        {
            for (int i = 0; i < m_uiRoot.Length; ++i)
            {
                // Only the first root's fade-in is given the OnFadeInEnd callback.
                if (i == 0)
                {
                    CMiscHelp.PlayUIFadeInAnim(m_uiRoot[i], OnFadeInEnd);
                }
                else
                {
                    CMiscHelp.PlayUIFadeInAnim(m_uiRoot[i]);
                }                
            }
        }

        /// 设置当前所在的页面
        CSignsManager.GetInstance().SetCurrentPageType(enumPersonPage.PersonPage_SignIn);
        /// 向服务器请求删除广告
        CSignsManager.GetInstance().RequestForServerToDeleteSigns(7, 25);
    }

    /// <summary>
    /// Month 10 or below fills one sprite from strMonth and hides the second. Above 10, the first
    /// sprite takes strMonth[month % 10] and the second strMonth[10], so 12 uses indexes 2 and 10.
    /// </summary>
    private void upataMonth(int month)
    {
        ///小于11时直接设置
        if (month <= 10)
        {
            m_uiSignInMonth[0].spriteName = strMonth[month];
            m_uiSignInMonth[0].gameObject.SetActive(true);
            m_uiSignInMonth[1].gameObject.SetActive(false);
        }
        else
        {
            m_uiSignInMonth[0].spriteName = strMonth[month % 10];
            m_uiSignInMonth[1].spriteName = strMonth[10];
            m_uiSignInMonth[0].gameObject.SetActive(true);
            m_uiSignInMonth[1].gameObject.SetActive(true);
        }
    }

    private void OnFadeInEnd(bool firstCall, float fTimeDelta, int userData)
    {
        // Set first so that, if today's item cannot be found yet, OnFreshPage stamps it once the
        // list has been built.
        m_bIsRequestSignIn = true;
        CSignInNewActivity activityInfo = CActivityManager.GetInstance().GetActivityDetail(enumActivity.Activity_SignIn_new) as CSignInNewActivity;
        if (activityInfo == null)
        {
            return;
        }

        if (activityInfo.bIsSignIn || activityInfo.bIsCompensate)
        {
            int index = activityInfo.bIsSignIn ? activityInfo.nSignInDay : (activityInfo.nSignInDay - 1);

            int gourpIndex = index / 5;
            Transform t = m_Viewlist.GetChild(gourpIndex);
            uiSignInGroup it = null != t ?
                t.GetComponent<uiSignInGroup>() : null;

            if (it != null)
            {
                uiSignInItem item = it.GetItem(index - gourpIndex * 5);
                if (item != null)
                {
                    // Cleared before stamping so that OnFreshPage does not play the stamp again.
                    m_bIsRequestSignIn = false;
                    m_Viewlist.MoveToIndex(gourpIndex - 1);
                    item.OnSignIn();
                }
            }
        }    
    }

    private void OnPageHide()
    {
        // The first root is hidden at once, while the others fade out.
        for (int i = 0; i < m_uiRoot.Length; ++i)
        {
            if (i == 0)
            {
                m_uiRoot[i].SetActive(false);
            }
            else
            {
                CMiscHelp.PlayUIFadeOutAnim(m_uiRoot[i], enumPersonPage.PersonPage_SignIn);
            }
        }
    }

    public void OnAcceptAward()
    {
        // Reached from an item's stamp-animation callback once the stamp has finished playing.
        CActivityManager.GetInstance().AcceptAward(enumActivity.Activity_SignIn_new);
    }

    public void ShowItemDetail(int index)
    {
        m_itemDetail.gameObject.SetActive(true);
        m_itemDetail.SetDetail(index);
    }

    public CSignInNewActivity.DayData GetItemData(int index)
    {
        CSignInNewActivity activityInfo = CActivityManager.GetInstance().GetActivityDetail(enumActivity.Activity_SignIn_new) as CSignInNewActivity;
        if (activityInfo == null)
        {
            return null;
        }
        // Returns null when the activity detail is not a sign-in activity; otherwise returns
        // whatever GetSignInData gives for the index.
        CSignInNewActivity.DayData data = activityInfo.GetSignInData(index);
        return data;
    }

    private void OnCloseCallBack()
    {       
        Camera uiCam = IHelp.GetUICamera();
        if ( null != uiCam)
        {
            // DontRequireReceiver means nothing is raised if no script on the camera handles the
            // message.
            uiCam.transform.SendMessage( "OnClkReturn2MainPage", SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnOpenDescription()
    {
        m_Description.SetActive(true);
    }
    private void OnCloseDescription()
    {
        m_Description.SetActive(false);
    }
}
