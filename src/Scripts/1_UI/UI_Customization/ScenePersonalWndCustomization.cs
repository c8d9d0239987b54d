/*
 * Every time the page is shown, it requests the dance show action list from CCustomizationManager.
 * Update polls the manager's changed flag, clears it, resizes the grid to the item count and
 * passes each item to its cell.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

// 形象定制页 (页面 44) 的窗口脚本: 打开时请求舞蹈展示动作 (限时商品, 每次都重新请求), 列表到了
// 就填进格子 (uiCustomizationActionCell), 格子的按钮买或穿脱
public class ScenePersonalWndCustomization : MonoBehaviour
{
    public DMListView m_ActionList;

    void OnPageShow()
    {
        CMiscHelp.SetAvatarVisible(false);
        CCustomizationManager.GetInstance().RequestCustomization(enumCustomizationType.DanceShowAction, true);
    }

    void Update()
    {
        if (!CCustomizationManager.GetInstance().IsCustomizationListChanged)
        {
            return;
        }
        // The flag is cleared before rebuilding, so one change leads to one rebuild.
        CCustomizationManager.GetInstance().IsCustomizationListChanged = false;
        CustomItemList itemList = CCustomizationManager.GetInstance().GetItemListPtr(enumCustomizationType.DanceShowAction);
        m_ActionList.SetCount(itemList.GetItemCount());
        for (int i = 0; i < itemList.GetItemCount(); i++)
        {
            m_ActionList.GetChild(i).GetComponent<uiCustomizationActionCell>().SetData(itemList.GetItemByIndex(i));
        }
    }
}
