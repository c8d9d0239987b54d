/*
 * Shows two paged grids of achievement icons, growth and special, whose current pages are held by
 * the achievement museum manager. Swipes and arrow buttons both end in ChangePage, which asks the
 * manager to step the page chosen by m_pageType forward or back. Each Update compares the
 * manager's pages with the cached ones and refills a grid's items only when its page has changed.
 * It also enables or disables the arrows at the first and last page. A press handler must set
 * m_pageType before the release handler runs, or the swipe moves nothing.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;

public class uiAchievementMuseum : MonoBehaviour
{
    public uiAchievementMuseumItem[] m_GrowthList;
    public uiAchievementMuseumItem[] m_SpecialList;
    public UIButton m_btnGrowthLeft;
    public UIButton m_btnGrowthRight;
    public UIButton m_btnSpecialLeft;
    public UIButton m_btnSpecialRight;

    /// <summary>
    /// These start at -1, which is never a real page, so the first Update fills both grids.
    /// </summary>
    private int m_growthCurPage;
    private int m_specialCurPage;
    private Vector3 m_beginPos;
    private Vector3 m_endPos;
    private bool m_isSlideOK; 
    /// <summary>
    /// 0 means none, 1 means growth and 2 means special; this picks which list ChangePage moves.
    /// </summary>
    private int m_pageType;
    private void Awake()
    {
        m_growthCurPage = -1;
        m_specialCurPage = -1;
        m_beginPos = Vector3.zero;
        m_endPos = Vector3.zero;
        m_isSlideOK = false;
        m_pageType = 0;
    }
    private void Start()
    { 
    }
    private void Update()
    {
        if (m_isSlideOK)
        {
            // A leftward drag of more than a tenth of the screen width goes to the next page. On a
            // 1000 px wide screen, a begin x of 600 and an end x of 450 differ by 150, which is
            // more than 100. Shorter drags move nothing but still clear the gesture state.
            if (m_beginPos.x - m_endPos.x > 0.1f * Screen.width)
            {
                ChangePage(true);
            }
            else if (m_endPos.x - m_beginPos.x > 0.1f * Screen.width)
            {
                ChangePage(false);
            }
            m_beginPos = Vector3.zero;
            m_endPos = Vector3.zero;
            m_isSlideOK = false;
            m_pageType = 0;
        }
        int growCurPage = CAchievementMuseumMgr.GetInstance().GetCurGrowthPage();
        int specialCurPage = CAchievementMuseumMgr.GetInstance().GetCurSpecialPage();
        if (m_growthCurPage != growCurPage)
        {
            m_growthCurPage = growCurPage;
            for (int i = 0; i < m_GrowthList.Length; i++)
            {
                int id = CAchievementMuseumMgr.GetInstance().GetAchID(1, i);
                m_GrowthList[i].SetData(id);
            }
        }
        if (m_specialCurPage != specialCurPage)
        {
            m_specialCurPage = specialCurPage;
            for (int i = 0; i < m_SpecialList.Length; i++)
            {
                int id = CAchievementMuseumMgr.GetInstance().GetAchID(2, i);
                m_SpecialList[i].SetData(id);
            }
        }
        int growthMaxPage = CAchievementMuseumMgr.GetInstance().GetMaxPage(enumAchievementMuseum.enumAchievementMuseum_Growth) - 1;
        int specialMaxPage = CAchievementMuseumMgr.GetInstance().GetMaxPage(enumAchievementMuseum.enumAchievementMuseum_Special) - 1;
        m_btnGrowthLeft.isEnabled = growCurPage == 0 ? false : true;
        // The last page index is the manager's page count minus one.
        m_btnGrowthRight.isEnabled = growCurPage == growthMaxPage ? false : true;
        m_btnSpecialLeft.isEnabled = specialCurPage == 0 ? false : true;
        m_btnSpecialRight.isEnabled = specialCurPage == specialMaxPage ? false : true;
    }
    private void OnGrowthPressPage()
    {
        m_pageType = 1;
        m_beginPos = Input.mousePosition;
    }
    private void OnSpecialPressPage()
    {
        m_pageType = 2;
        m_beginPos = Input.mousePosition;
    }
    private void OnReleasePage()
    {
        m_isSlideOK = true;
        m_endPos = Input.mousePosition;
    }
    private void OnGrowBtnClick(GameObject obj)
    {
        m_pageType = 1;
        if (obj == m_btnGrowthLeft.gameObject)
        {
            ChangePage(false);
        }
        else
        {
            ChangePage(true);
        }
        // Reset so that a later release without a press does not move this list.
        m_pageType = 0;
    }
    private void OnSpecialBtnClick(GameObject obj)
    {
        m_pageType = 2;
        if (obj == m_btnSpecialLeft.gameObject)
        {
            ChangePage(false);
        }
        else
        {
            ChangePage(true);
        } 
        m_pageType = 0;
    }
    private void OnClose()
    {
        if(CDelayBindWndCtrl.GetInstance().GetActivePage() == enumPersonPage.PersonPage_Card)
        {
            CMiscHelp.SetAvatarVisible(true);
        }
        CAchievementMuseumMgr.GetInstance().OnDestroyUI();
    }
    private void ChangePage(bool b)
    {
        if (m_pageType == 1)
        {
            // True steps forward by one page and false steps back by one.
            CAchievementMuseumMgr.GetInstance().SetCurGrowthPage(b == true ? 1 : -1);
        }
        else if (m_pageType == 2)
        {
            CAchievementMuseumMgr.GetInstance().SetCurSpecialPage(b == true ? 1 : -1);
        }
    }
}
