/*
 * Shows one item in a list cell: its quality frame, icon, name and owned amount, or placeholder
 * values when given null. Selecting the cell stores the item's config and server IDs in
 * CFragmentManager and shows the highlight. Deselecting hides the highlight. SetTextureIcon can
 * report the icon as not yet ready, so Update retries it every frame until it succeeds.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiBlueprintCell : MonoBehaviour
{
    public GameObject m_BGSelected;
    public UISprite m_QualityLevel;
    public UITexture m_BPIcon;
    public UILabel m_BPName;
    public UILabel m_OwnedCount;

    private CItemBase m_Data = null;
    Vector3 m_PhotoSize;
    private bool m_IsIconReady = false;

    public void SetData(CItemBase info)
    {
        m_Data = info;

        CMiscHelp.SetActive(m_BGSelected, false);
        if (m_Data != null)
        {
            m_QualityLevel.spriteName = CFragmentManager.GetInstance().SafeGetQualityResName(m_Data.quality);
            CMiscHelp.SetActive(m_BPIcon.gameObject, true);
            // The returned flag lets Update retry the load later. The scale cached in Awake is
            // passed as the icon size.
            m_IsIconReady = CMiscHelp.SetTextureIcon(m_BPIcon, CShopManager.GetIconPath(m_Data.configID), m_PhotoSize);
            m_BPName.text = CPropManager.GetName(m_Data.configID);
            m_OwnedCount.text = "X " + CPropManager.GetInstance().GetPropAmount(m_Data.configID);
        }
        else
        {
            m_QualityLevel.spriteName = CFragmentManager.GetInstance().SafeGetQualityResName(ItemQuality.DEFAULT);
            CMiscHelp.SetActive(m_BPIcon.gameObject, false);     
            m_BPName.text = CFragmentManager.DefaultName;
            m_OwnedCount.text = "X 0";
        }
    }

    void OnActive()
    {
        // An empty cell stores -1 for both IDs, so the manager sees no selection.
        CFragmentManager.GetInstance().SelectedPrintID = m_Data != null ? m_Data.configID : -1;
        CFragmentManager.GetInstance().SelectedPrintBarID = m_Data != null ? m_Data.serverID : -1;

        CMiscHelp.SetActive(m_BGSelected.gameObject, true);
    }

    void OnDisactive()
    {
        CMiscHelp.SetActive(m_BGSelected.gameObject, false);
    }

    void Awake()
    {
        // Read once here and reused as the size argument for every SetTextureIcon call.
        m_PhotoSize = m_BPIcon.transform.localScale;
        m_IsIconReady = false;
    }

    // Update is called once per frame
    void Update()
    {
        // A null item never triggers a retry, even while the flag is false.
        if (m_Data != null && !m_IsIconReady)
        {
            m_IsIconReady = CMiscHelp.SetTextureIcon(m_BPIcon, CShopManager.GetIconPath(m_Data.configID), m_PhotoSize); 
        }
    }
}
