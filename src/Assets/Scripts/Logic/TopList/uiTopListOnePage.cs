/*
 * Shows one page of a leaderboard and manages which row is selected. Page 0 shows up to three top
 * entries, with a larger photo for the first; every later page shows four entries, continuing from
 * index 3 of the data in CTopListManager. While filling rows it records in CTopListItemManager the
 * page and slot that hold LastUserID. Press and release messages are turned into clicks only when
 * the touch was short and barely moved vertically; a click opens a user menu and moves the
 * selection highlight to that row.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiTopListOnePage : MonoBehaviour 
{
    public Transform first_page;  // ÅÅÐÐ°ñµÚÒ»Ò³
    public Transform other_page;  // ÅÅÐÐ°ñµÚ¶þÒ³

    public Transform[] first_page_items;    // µÚÒ»Ò³£¬Ç°3Ãû
    public Transform[] other_page_items;

    private const int MAX_FIRST_PAGE_ITEMS = 3;
    private const int MAX_OTHER_PAGE_ITEMS = 4;
    /// <summary>
    /// Currently highlighted row; every path that highlights a row first unhighlights this one.
    /// </summary>
    private GameObject _previous_item;

    private Vector3 m_vPressPos= new Vector3(0, 0, 0);      
    /// <summary>
    /// Largest vertical pointer drift since the last press, updated each frame in Update.
    /// </summary>
    private float m_fMaxOffsetY;      
    private float m_dPressTime;       
    private bool m_bPressed;          


	void Awake()
    {
        _previous_item = null;

        m_fMaxOffsetY = 0f;
        m_bPressed = false;
        
        m_vPressPos = Vector3.zero;
        m_dPressTime = 0f;
    }

	void Update() 
    {
        if (m_bPressed)
        {
            m_fMaxOffsetY = Mathf.Max(m_fMaxOffsetY, Mathf.Abs(Input.mousePosition.y-m_vPressPos.y));    
        }

    }

    /// <summary>
    /// Removes the highlight and forgets the selection, so the next click on any row highlights it
    /// again.
    /// </summary>
    void OnDisactive()
    {
        if (_previous_item != null)
        {
            SetItemDisable(_previous_item, false);
        }
        _previous_item = null;
    }

    private void OnClickItem(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        uiTopListItem comp = obj.GetComponent<uiTopListItem>();
        if (comp == null)
        {
            return;
        }

        string user_name = comp.GetItemUserName();
        long user_id = comp.GetItemUserID();
        // Relies on the row getters returning empty or -1 when the row has no entry.
        if (user_name == string.Empty || user_id == -1)
        {
            return;
        }

		MainMenuType menuType = MainMenuType.MAIN_MENU_TYPE_MAX;
		if (CTopListItemManager.GetInstance().TopListType == enumTopListType.enumTaskType_guild)
		{
			menuType = MainMenuType.MAIN_MENU_TYPE_TOP_GUILD;
		}
		else
		{
			menuType = MainMenuType.MAIN_MENU_TYPE_TOP_COMMON;
		}
        // Both menu types get only the id and name, even for guilds.
        CMenuManager.GetInstance().OnShowMenu(menuType, user_id, user_name);
        
        // Clicking the already selected row reopens the menu but leaves the highlight alone.
        if (obj == _previous_item)
        {
            return;
        }

        if (_previous_item != null)
        {
            SetItemDisable(_previous_item, false);
        }
        SetItemDisable(obj, true);
        _previous_item = obj;
    }

    /// <summary>
    /// Entry point for the row's SendMessage call; same selection switch as a click, without
    /// opening a menu.
    /// </summary>
    public void SetItemDisable(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        if (obj == _previous_item)
        {
            return;
        }

        if (_previous_item != null)
        {
            SetItemDisable(_previous_item, false);
        }
        SetItemDisable(obj, true);
        _previous_item = obj;
    }

    void SetItemDisable(GameObject obj, bool is_show)
    {
        if (obj == null)
        {
            return;
        }

        uiTopListItem comp = obj.GetComponent<uiTopListItem>();
        if (comp != null)
        {
            comp.SetSelectedBG(is_show);
        }
    }

    /// <summary>
    /// Ã¿Ò³9¸ö£¡
    /// </summary>
    public void SetItem(enumTopListType page_type, int page_index)
    {
        // Nothing on the page is touched when the list is empty, so the previous contents stay
        // visible.
        int count = CTopListManager.GetInstance().GetCount(page_type);

        if (count <= 0)
        {
            return;
        }
        
        // the first page
        if (page_index == 0)
        {
            first_page.gameObject.SetActive(true);
            other_page.gameObject.SetActive(false);

            // clear
            for (int i = 0; i < first_page_items.Length; i++)
            {
                first_page_items[i].gameObject.SetActive(false);
            }
            
            // upate display
            int len = Mathf.Clamp(count, 1, MAX_FIRST_PAGE_ITEMS);
            for (int i = 0; i < len; i++)
            {
                ITopListItem item = CTopListManager.GetInstance().GetItem(page_type, i);
                RankPhotoSize photo_type = RankPhotoSize.PHOTO_SIZE_NORMAL;
                if (i == 0)
                {
                    photo_type = RankPhotoSize.PHOTO_SIZE_MAXIMUM;
                }
                first_page_items[i].gameObject.GetComponent<uiTopListItem>().SetItem(item, photo_type);
                first_page_items[i].gameObject.SetActive(true);

                // -1 means no user is being tracked; a match stores page and slot so the caller
                // can find that user's row again.
                if (CTopListItemManager.GetInstance().LastUserID != -1)
                {
                    if (CTopListItemManager.GetInstance().LastUserID == item._userID)
                    {
                        CTopListItemManager.GetInstance().LastPageIndex = page_index;
                        CTopListItemManager.GetInstance().LastItemIndex = i;
                    }
                }
            }
        }
        else
        {
            first_page.gameObject.SetActive(false);
            other_page.gameObject.SetActive(true);

            // clear
            for (int i = 0; i < other_page_items.Length; i++)
            {
                other_page_items[i].gameObject.SetActive(false);
            }
 
            // upate display
            for (int i = 0; i < other_page_items.Length; i++)
            {
                // Page 1 starts right after the three top entries: page 2, slot 1 gives (2-1)*4 +
                // 3 + 1 = 8.
                int item_id = (page_index - 1) * MAX_OTHER_PAGE_ITEMS + MAX_FIRST_PAGE_ITEMS + i;
                if (item_id >= count)
                {
                    // Stopping at the end of the data leaves the remaining slots hidden by the
                    // clearing loop above.
                    return;
                }

                ITopListItem item = CTopListManager.GetInstance().GetItem(page_type, item_id);
                
                other_page_items[i].gameObject.GetComponent<uiTopListItem>().SetItem(item, RankPhotoSize.PHOTO_SIZE_MINIMUM);
                other_page_items[i].gameObject.SetActive(true);

                if (CTopListItemManager.GetInstance().LastUserID != -1)
                {
                    if (CTopListItemManager.GetInstance().LastUserID == item._userID)
                    {
                        CTopListItemManager.GetInstance().LastPageIndex = page_index;
                        // On these pages the stored index is the slot on the page, not the
                        // position in the whole list.
                        CTopListItemManager.GetInstance().LastItemIndex = i;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts a new gesture: resets the drift and records where and when the press began.
    /// </summary>
    private void OnPressButton()
    {
        m_bPressed = true;
        m_fMaxOffsetY = 0.0f;
        m_vPressPos = Input.mousePosition;
        m_dPressTime = Time.timeSinceLevelLoad;
    }

    private void OnReleaseButton(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

          m_bPressed = false;

          float dReleaseTime = Time.timeSinceLevelLoad;
          // A hold longer than one second is not a click.
          if ((dReleaseTime - m_dPressTime) > 1.0f)
          {
              return;
          }
          // The drift limit grows with the screen scale but never drops below 0.1; with a scale of
          // 2 a click must stay within 0.2 units vertically.
          float realScale = Mathf.Max(1f, CAppOSHelp.GetRealScaleY());
          if (m_fMaxOffsetY < 0.1f*realScale)
          {
              OnClickItem(obj);
          }
    }
}
