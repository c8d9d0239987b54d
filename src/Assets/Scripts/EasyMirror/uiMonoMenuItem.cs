/*
 * Displays one menu entry's icon and text from a CMenuBase.MenuItem and reports clicks on it to
 * CMenuManager by item id.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

public class uiMonoMenuItem : MonoBehaviour
{
    public UISprite m_ItemIcon;
    public UILabel  m_ItemDesc;

    private CMenuBase.MenuItem _item = null;

    void Start()
    {
    }

    void Update()
    {
    }

    /// <summary>
    /// A null item is ignored and the previous entry stays. Item id 1003 is greyed when the menu's
    /// target user is already in the focused or friend list and shown white otherwise; other ids
    /// keep their current colours.
    /// </summary>
    public void SetItem(CMenuBase.MenuItem item)
    {
        if (item == null)
        {
            return;
        }

        _item = item;
        m_ItemIcon.spriteName = item.item_icon_name;
        m_ItemDesc.text = item.item_desc;

        if (_item.item_id == 1003)
        {
            CFriendInfo focus = CFriendManager.GetInstance().GetFriend(enumFriendType.enumFriendType_Focused, CMenuManager.GetInstance().GetUserID());
            CFriendInfo friend = CFriendManager.GetInstance().GetFriend(enumFriendType.enumFriendType_Friend, CMenuManager.GetInstance().GetUserID());
            if (focus != null || friend != null)
            {
                m_ItemIcon.color = Color.grey;
                m_ItemDesc.color = Color.grey;
            }
            else
            {
                m_ItemIcon.color = Color.white;
                m_ItemDesc.color = Color.white;
            }
        }
    }

    void OnClickItem()
    {
        if(_item!=null)
        {
            CMenuManager.GetInstance().OnClickItem(_item.item_id);
        }
    }
}
