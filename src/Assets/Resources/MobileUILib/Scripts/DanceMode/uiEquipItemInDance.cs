/*
 * Shows one equipped dance prop. Init stores the slot index and calls FreshCount, which looks up
 * that slot's info and fills the icon and the "x" count label.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;

// One equipped dance prop on the dance screen: its icon and how many may still be used.
public class uiEquipItemInDance : MonoBehaviour
{
    public UITexture m_uiIcon;
    public UILabel m_uiCount;

    private int m_index = -1;
    private bool m_IconReady = false;

    public void Init(int index)
    {
        m_index = index;
        m_IconReady = false;
        FreshCount();
    }

    public void FreshCount()
    {
        CPropEquipManager.EquipPropInfo info = CPropEquipManager.GetInstance().GetEquipPropInfoByIndex(m_index);
        // If no info is found for the index, both widgets are left as they are.
        if (null == info)
        {
            return;
        }
        // The icon is retried until one set succeeds, and Init resets the flag so a new slot loads
        // its own icon.
        if (!m_IconReady && null != m_uiIcon)
        {
            m_IconReady = CMiscHelp.SetTextureIcon(m_uiIcon, CPropManager.GetIconPath(info.ConfigId), m_uiIcon.transform.localScale);
        }
        if (null != m_uiCount)
        {
            m_uiCount.text = "x" + info.EquipCount();
        }
    }
}
