/*
 * Drives a paged view of another user's completed achievements, in two groups: group 2 uses the
 * special page counter and any other group uses the growth counter. Opening the view resets both
 * pages, asks the data manager for that user's list and creates the window under the UI camera if
 * it is not already there. Page and index lookups combine a fixed page size of 6 with counts taken
 * from the cached list, so they return 0 or -1 until that list arrives.
 */
using System;

using UnityEngine;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;

/// <summary>
/// achievement museum
/// </summary>
namespace ZaldaDor.Logic
{
    public class CAchievementMuseumMgr
    {
        static CAchievementMuseumMgr s_Instance = null;
        private int m_curGrowthPage = 0;    // current page of growth title page
        private int m_curSpecialPage = 0;   // current page of special title page
        private int m_pageSize = 6;         // number per page
        /// <summary>
        /// Selects which user's cached list every count and lookup in this class reads.
        /// </summary>
        private Int64 m_userID = 0L;        // userID currently is showed

        CAchievementMuseumMgr()
        {
            m_curGrowthPage = 0;
            m_curSpecialPage = 0;
            m_pageSize = 6;
        }

        public static CAchievementMuseumMgr GetInstance()
        {
            if (s_Instance != null)
                return s_Instance;
            s_Instance = new CAchievementMuseumMgr();
            return s_Instance;
        }

        public void OpenAchMuseumFrame( Int64 userid )
        {
            // Both pages reset to 0 on every open, even when reopening for the same user.
            m_userID = userid;
            m_curGrowthPage = 0;
            m_curSpecialPage = 0;

            CAchievementDataMgr.GetInstance().RequestAchItemList(m_userID);

            // if the frame has been opened, set it visible
            UnityEngine.Camera curCam = CRoot.GetInstance().GetCamera().GetUICamera();
            if (null == curCam)
                return;
  
            // A window that already exists is left as it is; only a newly created one is named,
            // placed and activated.
            Transform windowObj = curCam.transform.Find("Wnd_AchievementMuseum");
            if (null == windowObj)
            {
                // Placed 10 units beyond the near clip plane along the camera's view axis so it
                // falls inside the camera's view.
                float NearClip = curCam.nearClipPlane + 10;
                GameObject uiPrefab = (GameObject)Resources.Load("ui/AchievementMuseum/AchievementMuseum");
                GameObject uiInst = (GameObject)CMiscHelp.Instantiate(uiPrefab);
                uiInst.transform.parent = curCam.transform;
                uiInst.transform.localPosition = new Vector3(0, 0, NearClip);
                uiInst.transform.localRotation = Quaternion.identity;
                uiInst.transform.localScale = Vector3.one;
                uiInst.name = "Wnd_AchievementMuseum";

                windowObj = uiInst.transform;
                windowObj.gameObject.SetActive(true);
            }
        }

        // get accomplishment id. index is the index in current page
        public int GetAchID(int group, int index)
        {
            // Converts the in-page index to a list position. On page 1 with index 2 the position
            // is 6*1+2=8, so -1 is returned when the group has 8 or fewer items.
            int page = (2 == group) ? m_curSpecialPage : m_curGrowthPage;
            if (m_pageSize * page + index >= GetCount(group))
                return -1;

            CAchItem item = CAchievementDataMgr.GetInstance().GetCompAchItem(m_userID, group, m_pageSize * page + index);
            if (item != null)
                return item.AchID;
            return -1;
        }

        // get max page of specific group
        public int GetMaxPage(int group)
        {
            // Uses integer division that rounds up. With 13 items, (13-1)/6+1 = 3 pages. With 0
            // items, -1/6 truncates to 0, giving 1 page.
            return (GetCount(group) - 1)/ m_pageSize + 1;
        }

        public int GetCurGrowthPage()
        {
            return m_curGrowthPage;
        }

        // set change current page
        public void SetCurGrowthPage(int page)
        {
            // `page` is an offset added to the current page, not a target. The change is ignored
            // if the result would fall below 0 or reach the maximum, so from page 0 an offset of
            // -1 does nothing.
            if (m_curGrowthPage + page < GetMaxPage(1) && (m_curGrowthPage + page) >= 0 )
                m_curGrowthPage += page;
        }

        public int GetCurSpecialPage()
        {
            return m_curSpecialPage;
        }

        public void SetCurSpecialPage(int page)
        {
            if (m_curSpecialPage + page < GetMaxPage(2) && (m_curSpecialPage + page) >= 0)
                m_curSpecialPage += page;
        }

        public void OnDestroyUI()
        {
            m_curGrowthPage = 0;
            m_curSpecialPage = 0;

            // destroy frame object & com effect
            UnityEngine.Camera curCam = CRoot.GetInstance().GetCamera().GetUICamera();
            // Handles a missing camera by skipping the destroy step instead of failing.
            Transform windobj = curCam != null ? curCam.transform.Find("Wnd_AchievementMuseum") : null;
            
            if (null != windobj)
                GameObject.Destroy(windobj.gameObject);

            // Sends a request only if that user's list is not already cached.
            CAchievementDataMgr.GetInstance().RequestAchItemList(m_userID);
        }

        // get count of group array
        public int GetCount(int group)
        {
            CAchItemList itemList = CAchievementDataMgr.GetInstance().GetAchItemList(m_userID);
            if (itemList != null)
                return itemList.GetCompCount(group);
            return 0;
        }

        // get count of special title array
        public int GetSpecialCount()
        {
            // Returns the same value as `GetCount(2)`.
            CAchItemList itemList = CAchievementDataMgr.GetInstance().GetAchItemList(m_userID);
            if (itemList != null)
                return itemList.GetCompCount(2);
            return 0;
        }
    }
}
