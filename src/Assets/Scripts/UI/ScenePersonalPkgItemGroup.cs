/*
 * Holds three package cells that make up one list row. Row r shows the slots 3r, 3r+1 and 3r+2.
 * GetItem maps a global slot index back to its cell by finding the row inside the DMListView two
 * levels up.
 */
using UnityEngine;
using ZaldaDor.Logic;

public class ScenePersonalPkgItemGroup : MonoBehaviour {
	public ScenePersonalPkgItem m_Obj0;
    public ScenePersonalPkgItem m_Obj1;
    public ScenePersonalPkgItem m_Obj2;

    public void SetIndex( int mainType, int type, int index )
	{
        // For example, row 2 binds slots 6, 7 and 8.
        m_Obj0.SetPkgItemIndex(mainType, type, 3 * index);
        m_Obj1.SetPkgItemIndex(mainType, type, 3 * index + 1);
        m_Obj2.SetPkgItemIndex(mainType, type, 3 * index + 2);
    }

    /// <summary>
    /// For example, slot 7 gives row 7/3 = 2 and position 7 - 6 = 1, so m_Obj1 is returned. If that
    /// row is not in the list, null is returned.
    /// </summary>
    public ScenePersonalPkgItem GetItem(int index)
    {
        int listIndex = index / 3; //DMListView中item的下标
        DMListView listview = (transform.parent.parent as Transform).GetComponent<DMListView>();
        Transform tfItem = listview.GetChild(listIndex);
        if(null == tfItem)
        {
            return null;
        }

        DMListViewItem dmListItem = ((Component)tfItem).GetComponent<DMListViewItem>();
        int indexInGroup = index - 3 * listIndex; //DMListView中item中组合的三个分支下标
        ScenePersonalPkgItemGroup temp = ((Component)dmListItem.transform).GetComponent<ScenePersonalPkgItemGroup>();
        if (indexInGroup == 0)
        {            
            return temp.m_Obj0;
        }
        else if(indexInGroup == 1)
        {
            return temp.m_Obj1;
        }
        else
        {
            return temp.m_Obj2;
        }        
    }
}
