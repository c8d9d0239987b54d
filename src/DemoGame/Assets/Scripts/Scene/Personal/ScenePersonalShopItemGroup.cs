/*
 * Holds the three slots of one list row. SetIndex gives them flat indices 3 * row through 3 * row
 * + 2, and GetItem reverses this by locating the row in the DMListView two levels up.
 */
using UnityEngine;

public class ScenePersonalShopItemGroup : MonoBehaviour
{
    public ScenePersonalShopItem m_Obj0;
    public ScenePersonalShopItem m_Obj1;
    public ScenePersonalShopItem m_Obj2;

    public void SetIndex(int type, int index)
    {
        m_Obj0.SetShopItemIndex(type, 3 * index + 0);
        m_Obj1.SetShopItemIndex(type, 3 * index + 1);
        m_Obj2.SetShopItemIndex(type, 3 * index + 2);
    }

    public ScenePersonalShopItem GetItem(int index)
    {
        // Example: index 7 gives row 2 and column 1, so it returns that row's m_Obj1. It returns
        // null when that row is not in the list.
        int destGroup = index / 3;
        DMListView list = transform.parent.parent.GetComponent<DMListView>();
        Transform group = list.GetChild(destGroup);
        if (null == group)
        {
            return null;
        }
        DMListViewItem listView_Item = group.GetComponent<DMListViewItem>();
        int destIndex = index - destGroup * 3;
        ScenePersonalShopItemGroup shopGroup = listView_Item.transform.GetComponent<ScenePersonalShopItemGroup>();
        if (destIndex == 0)
        {
            return shopGroup.m_Obj0;
        }
        else if (destIndex == 1)
        {
            return shopGroup.m_Obj1;
        }
        else
        {
            return shopGroup.m_Obj2;
        }
    }
}
