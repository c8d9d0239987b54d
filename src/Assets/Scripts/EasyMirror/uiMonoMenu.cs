/*
 * Drives a stack of popup menu lists indexed by MenuListType, with m_MenuBG and m_MenuList as
 * parallel arrays. OnShowMenu opens the list for the current type and fills one uiMonoMenuItem per
 * entry from CMenuManager. OnHideMenu closes the current list and sets the current type back one
 * level, destroying the menu UI when no list is left open. The step handlers toggle the up and
 * down arrows of the first and second lists.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

public class uiMonoMenu : MonoBehaviour 
{
    #region public

    public Transform []m_MenuBG;
    public DMListView []m_MenuList;
    public Transform m_BoxColider;
    public Transform m_SecondListPannel;

    public GameObject m_arrowTop;
    public GameObject m_arrowBottom;
    public GameObject m_arrowTop_se;
    public GameObject m_arrowBottom_se;
    #endregion

    #region  Unity function

    void Start()
    {
    }

    void Update()
    {
    }

    #endregion

    #region handle Message
    void OnShowMenu()
    {
        // The first-level type clears every list before opening; any other type opens on top and
        // shows the second-list panel.
        MenuListType type = CMenuManager.GetInstance().GetMenuListType();
        if ( type == MenuListType.Menu_List_F )
        {
            ResetMenuPage();
        }
        else
        {
            m_SecondListPannel.gameObject.SetActive(true);
        }

        int iCount = CMenuManager.GetInstance().GetMenuItemCount();
        // With no entries nothing is shown, although a first-level reset has already run.
        if ( iCount == 0 )
        {
            return;
        }

        m_MenuBG[(int)type].gameObject.SetActive(true);
        m_MenuList[(int)type].gameObject.SetActive(true);
        m_BoxColider.gameObject.SetActive(true);
        m_MenuList[(int)type].SetCount(iCount);
        
        for ( int i = 0; i < iCount; i++)
        {
            CMenuBase.MenuItem item = CMenuManager.GetInstance().GetMenuItemByIndex(i);
            // A null entry leaves its child's item unset.
            if ( item != null )
            {
                m_MenuList[(int)type].GetChild(i).GetComponent<uiMonoMenuItem>().SetItem(item);
            }
        }
    }

    void OnHideMenu()
    {
        MenuListType type = CMenuManager.GetInstance().GetMenuListType();
        m_MenuList[(int)type].DeleteAll();
        m_MenuList[(int)type].gameObject.SetActive(false);
        m_MenuBG[(int)type].gameObject.SetActive(false);
        m_SecondListPannel.gameObject.SetActive(false);

        // If any background is still active after the current one is hidden, the current type is
        // set one level lower. Closing type 1 while type 0 is open sets type 0, and closing type 0
        // sets Menu_List_Max.
        bool bHideAll = true;
        for ( int i = 0; i < m_MenuList.Length; i++ )
        {
            if (m_MenuBG[i].gameObject.activeSelf)
            {
                bHideAll = false;
                int index = (int)type-1;
                if ( index < 0 )
                {
                    CMenuManager.GetInstance().SetMenuListType(MenuListType.Menu_List_Max);
                }
                else
                {
                    CMenuManager.GetInstance().SetMenuListType((MenuListType)(index));
                }
                break;
            }
        }

        // When nothing remains open, the collider is hidden, the type is reset to Menu_List_Max
        // and the menu UI is destroyed.
        if ( bHideAll == true )
        {
            m_BoxColider.gameObject.SetActive(false);
            CMenuManager.GetInstance().SetMenuListType(MenuListType.Menu_List_Max);
            CMenuManager.GetInstance().DestroyUI();
        }
    }

    void OnHideAll()
    {
        ResetMenuPage();
        CMenuManager.GetInstance().DestroyUI();
    }

    void ResetMenuPage()
    {
        for ( int i = 0; i < m_MenuList.Length; i++ )
        {
            m_MenuList[i].DeleteAll();
            m_MenuList[i].gameObject.SetActive(false);
            m_MenuBG[i].gameObject.SetActive(false);
        }

        m_SecondListPannel.gameObject.SetActive(false);
        m_BoxColider.gameObject.SetActive(false);
    }

    
    /// <summary>
    /// step 0 shows only the bottom arrow, 1 only the top arrow, -1 neither, and any other value
    /// both; the float is compared exactly.
    /// </summary>
    void OnStepUpdata(float step)
    {
        if(step == 0)
        {
            m_arrowTop.SetActive(false);
            m_arrowBottom.SetActive(true);
        }
        else if(step == 1)
        {
            m_arrowTop.SetActive(true);
            m_arrowBottom.SetActive(false);
        }
        else if(step == -1)
        {
            m_arrowTop.SetActive(false);
            m_arrowBottom.SetActive(false);
        }
        else
        {
            m_arrowTop.SetActive(true);
            m_arrowBottom.SetActive(true);
        }
    }

    /// <summary>
    /// Same mapping as OnStepUpdata, applied to the second list's arrows.
    /// </summary>
    void OnSeStepUpdata(float step)
    {
        if(step == 0)
        {
            m_arrowTop_se.SetActive(false);
            m_arrowBottom_se.SetActive(true);
        }
        else if(step == 1)
        {
            m_arrowTop_se.SetActive(true);
            m_arrowBottom_se.SetActive(false);
        }
        else if(step == -1)
        {
            m_arrowTop_se.SetActive(false);
            m_arrowBottom_se.SetActive(false);
        }
        else
        {
            m_arrowTop_se.SetActive(true);
            m_arrowBottom_se.SetActive(true);
        }
    }
    #endregion
}
