/*
 * Keeps the list's rows in step with the active shop page. ChangeList picks the page, clears the
 * list and the active slot, and requests data when none is present. Update compares CShopManager's
 * item count with the rows on screen each frame, then adds, removes and rebinds rows.
 * OnScrollPosChanged asks the server for the next page when scrolling nears the end of the items
 * already requested.
 */
using UnityEngine;

public class ScenePersonalShopList : MonoBehaviour
{
    public DMListView m_ListView;
    public GameObject m_kong;

    private int m_CurActivePage;
    private int m_mainType; // 0:商城  1:时装 2:热卖
    /// <summary>
    /// The item count from the last rebuild. A different count makes Update trim and rebind the
    /// list.
    /// </summary>
    private int m_serverCountVersion;

	void Start () 
    {
        m_CurActivePage = -1;
        m_mainType = 0;
        m_serverCountVersion = 0;
	}

    public int mainType
    {
        get { return m_mainType; }
        set { m_mainType = value; }
    }
  
    public void ChangeList(int nPageIndex, bool bInit)
    {
        if(m_mainType==1)
        {
            // Fashion pages are keyed from 30 upward; for example, page index 2 becomes page 32.
            m_CurActivePage = nPageIndex + 30;
        }
        else
        {
            m_CurActivePage = nPageIndex;
        }
        m_ListView.DeleteAll();

        ZaldaDor.Logic.CShopManager.GetInstance().SetActivePage(m_CurActivePage);
        ZaldaDor.Logic.CShopManager.GetInstance().SetActiveItem(-1);
        bool bIsMale = ZaldaDor.Logic.shopModel.GetInstance().IsActiveMale();
        // Mode 2 only requests activity items and returns, skipping the count reset and the
        // immediate Update call.
        if(m_mainType==2)
        {
            ZaldaDor.Logic.CShopManager.GetInstance().SendRequestActivityStoreItem(bIsMale);
            return;
        }
        m_serverCountVersion = 0;

        int itemCountVersion = 0;
        int itemCount = 0;
        ZaldaDor.Logic.CShopManager.GetInstance().GetItemGroupState(ref itemCountVersion, ref itemCount, m_CurActivePage, bIsMale);
        // Only a negative count triggers a request. A count of 0 falls through, and Update shows
        // the empty marker.
        if(0>itemCount)
        {
            ZaldaDor.Logic.CShopManager.GetInstance().SendRequestNextPageInfoToServer(m_CurActivePage, bIsMale);
        }
        Update();
    }

    void Update () {
        int itemCountVersion = 0;
        int itemCount = 0;
        ZaldaDor.Logic.CShopManager.GetInstance().GetItemGroupState(ref itemCountVersion, ref itemCount, m_CurActivePage, ZaldaDor.Logic.shopModel.GetInstance().IsActiveMale());
        if (0 >= itemCount)
        {
            m_kong.SetActive(true);
            return;
        }
        m_kong.SetActive(false);

        // While the count is unchanged, the list grows by at most two rows per frame, or shrinks
        // to fit.
        if (m_serverCountVersion == itemCount)
        {
            // add or remove item
            int localItemGroupCount = m_ListView.GetCount();
            // Rows are the count divided by three, rounded up. For example, 7 items need 3 rows
            // and 6 items need 2.
            int destItemGroupCount = (itemCount - 1) / 3 + 1;
            if (localItemGroupCount < destItemGroupCount)
            {
                // Example: with 0 rows and 5 needed, this adds 2, then 2, then 1 over three
                // frames.
                int maxCount = Mathf.Min(destItemGroupCount, localItemGroupCount + 2);
                m_ListView.Increase(maxCount - localItemGroupCount);
                for (int i = localItemGroupCount; i < maxCount; ++i)
                {
                    Transform item = m_ListView.GetChild(i);
                    ScenePersonalShopItemGroup shopItem = (null != item ? item.GetComponent<ScenePersonalShopItemGroup>() : null);
                    if (null != shopItem)
                    {
                        shopItem.SetIndex(m_CurActivePage, i);
                    }
                }
            }
            else if (localItemGroupCount > destItemGroupCount)
            {
                m_ListView.Remove(localItemGroupCount - destItemGroupCount);
                // Every remaining row is rebound after removal.
                for (int i = 0; i < destItemGroupCount; ++i)
                {
                    Transform item = m_ListView.GetChild(i);
                    ScenePersonalShopItemGroup shopItem = (null != item ? item.GetComponent<ScenePersonalShopItemGroup>() : null);
                    if (null != shopItem)
                    {
                        shopItem.SetIndex(m_CurActivePage, i);
                    }
                }
            }
        }
        else
        {
            // On a new count, the list is trimmed to the smaller of the current and needed rows,
            // and those rows are rebound. Later frames then reach the growing branch, since the
            // counts now match.
            m_serverCountVersion = itemCount;

            int localGroupCount = m_ListView.GetCount();
            int destGroupCount = (itemCount - 1) / 3 + 1;
            int dstCount = Mathf.Min(localGroupCount, destGroupCount);
            m_ListView.SetCount(dstCount);
            for (int i = 0; i < dstCount; ++i)
            {
                Transform item = m_ListView.GetChild(i);
                ScenePersonalShopItemGroup shopItem = (null != item ? item.GetComponent<ScenePersonalShopItemGroup>() : null);
                if (null != shopItem)
                {
                    shopItem.SetIndex(m_CurActivePage, i);
                }
            }
        }
	}
    
    void OnScrollPosChanged(float fValue)
    {
        bool bIsMale = ZaldaDor.Logic.shopModel.GetInstance().IsActiveMale();
        int itemCountVersion = 0;
        int itemCount = 0;
        ZaldaDor.Logic.CShopManager.GetInstance().GetItemGroupState(ref itemCountVersion, ref itemCount, m_CurActivePage, bIsMale);
        if(0 >= itemCount)
        {
            return;
        }
        // Example: at fValue 0.5 with 40 items, the threshold is 20 plus one page's count. If no
        // more items than that have been requested, the next page is asked for.
        int index = Mathf.CeilToInt(fValue * itemCount) + ZaldaDor.Logic.CShopManager.SHOP_ITEM_COUNT_ONE_PAGE;
        int sendCount = ZaldaDor.Logic.CShopManager.GetInstance().GetItemGroupSendCount(m_CurActivePage, bIsMale);
        if (sendCount <= index)
        {
            ZaldaDor.Logic.CShopManager.GetInstance().SendRequestNextPageInfoToServer(m_CurActivePage, bIsMale);
        }
    }
}
