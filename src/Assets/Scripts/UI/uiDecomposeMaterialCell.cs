/*
 * Shows one fragment with a plain count, such as the amount a decompose yields, or hides the row
 * when the fragment is null. Awake keeps the icon's starting scale as its display size, and Update
 * retries the icon load each frame until it succeeds.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiDecomposeMaterialCell : MonoBehaviour
{
    public UITexture m_uiMaterialIcon;
    public UILabel m_uiMaterialName;
    public UILabel m_uiMaterialCount;

    private CFragment m_Data = null;
    Vector3 m_PhotoSize;
    private bool m_IsIconReady = false;

    public void SetData(CFragment info, int count)
    {
        m_Data = info;

        if (m_Data != null)
        {
            gameObject.SetActive(true);
            m_uiMaterialName.text = m_Data.Name;
            // The count is shown as given and in white, with no needed amount to compare against.
            m_uiMaterialCount.text = count.ToString();
            m_uiMaterialCount.color = Color.white;
            CMiscHelp.SetActive(m_uiMaterialIcon.gameObject, true);
            m_IsIconReady = CMiscHelp.SetTextureIcon(m_uiMaterialIcon, m_Data.IconPath, m_PhotoSize);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void Awake()
    {
        m_PhotoSize = m_uiMaterialIcon.transform.localScale;
        m_IsIconReady = false;
    }

    // Update is called once per frame
    void Update()
    {
        // This keeps retrying only while data is set, so a hidden or empty row does no loading.
        if (m_Data != null && !m_IsIconReady)
        {
            m_IsIconReady = CMiscHelp.SetTextureIcon(m_uiMaterialIcon, m_Data.IconPath, m_PhotoSize);
        }
    }
}
