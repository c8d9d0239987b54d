/*
 * Shows one fragment as a material row with its name, icon and an owned/needed count for the
 * selected print. SetData fills the widgets or hides the row on null, Update retries the icon load
 * until it succeeds, and OnButtonClickProc records the fragment as selected and then runs the
 * caller's callback.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiComposeMaterialCell : MonoBehaviour
{
    public UILabel m_MaterialName;
    public UITexture m_MaterialIcon;
    public UILabel m_MaterialCount;
    public UIButton m_BtnGetMore;

    private CFragment m_Data = null;
    private GetMaterialCallback m_GetMaterialCallback = null;
    Vector3 m_PhotoSize;
    private bool m_IsIconReady = false;
    public delegate void GetMaterialCallback();

    public void SetData(CFragment info, GetMaterialCallback cbGetMore)
    {
        m_Data = info;
        m_GetMaterialCallback = cbGetMore;

        if (m_Data != null)
        {
            gameObject.SetActive(true);
            m_MaterialName.text = m_Data.Name;
            CMiscHelp.SetActive(m_MaterialIcon.gameObject,true);
            m_IsIconReady = CMiscHelp.SetTextureIcon(m_MaterialIcon, m_Data.IconPath, m_PhotoSize);

            // The needed count comes from the manager's current SelectedPrintID, so that ID must
            // be set before SetData runs; for example, 3 owned of 5 needed shows "3/5".
            int need_count = CFragmentManager.GetInstance().GetFragmentNeedCount(CFragmentManager.GetInstance().SelectedPrintID, m_Data.ConfigID);
            m_MaterialCount.text = m_Data.Count + "/" + need_count;
            m_MaterialCount.color = CMiscHelp.GetTextColor(need_count, m_Data.Count);

            m_BtnGetMore.isEnabled = true;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void OnButtonClickProc()
    {
        // With no data, -1 is stored as the selected fragment, and the bar selection is always
        // cleared before the callback runs.
        CFragmentManager.GetInstance().SelectedFragmentID = m_Data != null ? m_Data.ConfigID : -1;
        CFragmentManager.GetInstance().SelectedFragmentBarID = -1;

        if (m_GetMaterialCallback != null)
        {
            m_GetMaterialCallback();
        }
    }

    void Awake()
    {
        m_PhotoSize = m_MaterialIcon.transform.localScale;
        m_IsIconReady = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_Data != null && !m_IsIconReady)
        {
            m_IsIconReady = CMiscHelp.SetTextureIcon(m_MaterialIcon, m_Data.IconPath, m_PhotoSize);
        }
    }
}
