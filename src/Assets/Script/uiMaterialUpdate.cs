/*
 * Shows a material-upgrade panel: the old material's icon, name and required/owned count, and the
 * new item's icon and name. SetData fills the panel and zeroes the selected fragment's upgrade
 * count in CFragmentManager. Each frame, Update compares that manager's FragmentUpdateCount with
 * LastFragmentUpdateCount to refresh the labels and buttons, and keeps retrying icon loads until
 * they succeed.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiMaterialUpdate : MonoBehaviour
{
    public UITexture m_OldIcon;
    public UILabel m_OldName;
    public UILabel m_OldCount;
    public UITexture m_NewIcon;
    public UILabel m_NewName;
    public UILabel m_NewCount;
    public UIButton m_BtnDecrease;
    public UIButton m_BtnIncrease;
    public UIButton m_BtnUpdateConfirm;

    int m_OldConfigID = 0;
    int m_NewConfigID = 0;
    int m_UnitCount = 0;

    /// <summary>
    /// Local scales cached in Awake and passed as the size on every SetTextureIcon call, including
    /// the retries in Update.
    /// </summary>
    Vector3 m_OldIconSize;
    /// <summary>
    /// False until SetTextureIcon reports success; Update keeps retrying while it stays false.
    /// </summary>
    bool m_OldIconReady = false;
    Vector3 m_NewIconSize;
    bool m_NewIconReady = false;

    public void SetData(int oldConfigID, int newConfigID, int unitCount)
    {
        m_OldConfigID = oldConfigID;
        m_NewConfigID = newConfigID;
        m_UnitCount = unitCount;

        // Reset so that Update retries both icons for the new IDs if the calls below do not
        // succeed at once.
        m_OldIconReady = false;
        m_NewIconReady = false;

        _SetIconInfo(m_OldConfigID, false);
        // Shows the amount needed for one unit against the amount owned; Update later scales the
        // needed part by the chosen count.
        m_OldCount.text = unitCount + "/" + CPropManager.GetInstance().GetPropAmount(m_OldConfigID);
        m_OldCount.color = CMiscHelp.GetTextColor(unitCount, CPropManager.GetInstance().GetPropAmount(m_OldConfigID));

        _SetIconInfo(m_NewConfigID, true);

        // Zeroing the selected fragment's count lets Update pick up a count change and refresh the
        // buttons and labels.
        CFragmentManager.GetInstance().SetUpdateMaterialCount(CFragmentManager.GetInstance().SelectedFragmentID, 0);
    }

    /// <summary>
    /// A configID of zero or less hides the chosen texture and leaves its name and ready flag
    /// untouched.
    /// </summary>
    void _SetIconInfo(int configID, bool isNewIcon)
    {
        if (configID <= 0)
        {
            CMiscHelp.SetActive((isNewIcon ? m_NewIcon : m_OldIcon), false);
            return;
        }

        CMiscHelp.SetActive((isNewIcon ? m_NewIcon : m_OldIcon), true);

        if (isNewIcon)
        {
            m_NewIconReady = CMiscHelp.SetTextureIcon(m_NewIcon, CPropManager.GetIconPath(configID), m_NewIconSize);
            m_NewName.text = CPropManager.GetName(configID);
        }
        else
        {
            m_OldIconReady = CMiscHelp.SetTextureIcon(m_OldIcon, CPropManager.GetIconPath(configID), m_OldIconSize);
            m_OldName.text = CPropManager.GetName(configID);
        }
    }

    void Awake()
    {
        m_OldIconSize = m_OldIcon.transform.localScale;
        m_NewIconSize = m_NewIcon.transform.localScale;
    }

    void Update()
    {
        // Refreshes only when the count differs from the last one seen, then stores it so later
        // frames skip this block.
        if (CFragmentManager.GetInstance().LastFragmentUpdateCount != CFragmentManager.GetInstance().FragmentUpdateCount)
        {
            CFragmentManager.GetInstance().LastFragmentUpdateCount = CFragmentManager.GetInstance().FragmentUpdateCount;

            int updateNum = CFragmentManager.GetInstance().FragmentUpdateCount;

            // With unitCount 3 and updateNum 2, the needed part reads 6.
            m_OldCount.text = (m_UnitCount * updateNum) + "/" + CPropManager.GetInstance().GetPropAmount(m_OldConfigID);
            m_NewCount.text = updateNum.ToString();

            // The x and y of this vector decide whether the decrease and increase buttons are
            // enabled.
            Vector2 scope = CFragmentManager.GetInstance().GetUpdateMaterialState(CFragmentManager.GetInstance().SelectedFragmentID);
            m_BtnDecrease.isEnabled = scope.x > 0 ? true : false;
            m_BtnIncrease.isEnabled = scope.y > 0 ? true : false;

            m_BtnUpdateConfirm.isEnabled = CFragmentManager.GetInstance().FragmentUpdateCount > 0 ? true : false;
        }
        if (!m_OldIconReady)
        {
            m_OldIconReady = CMiscHelp.SetTextureIcon(m_OldIcon, CPropManager.GetIconPath(m_OldConfigID), m_OldIconSize);
        }
        if (!m_NewIconReady)
        {
            m_NewIconReady = CMiscHelp.SetTextureIcon(m_NewIcon, CPropManager.GetIconPath(m_NewConfigID), m_NewIconSize);
        }
    }
}
