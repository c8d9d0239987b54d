/*
 * Shows one item's icon, amount and description. Init fills the labels and starts the icon load,
 * and Update keeps calling CMiscHelp.SetTextureIcon until it reports the icon ready.
 */
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Resource;

public class uiItemIcon : MonoBehaviour
{
    public UITexture m_uiIcon;
    public UILabel m_uiDesc;
    public UILabel m_uiAmount;

    private bool m_isIconReady;
    private int m_configId;
    private Vector3 m_iconScale;

    void Start()
    {

    }

    void Update()
    {
        if (null != m_uiIcon)
        {
            if(!m_isIconReady)
            {
                m_isIconReady = CMiscHelp.SetTextureIcon(m_uiIcon, CShopManager.GetIconPath(m_configId), m_iconScale);
            }
        }
    }

    public void Init(int configId)
    {
        // An amount of -1 and a null description hide both labels.
        Init(configId, -1, null);
    }

    public void Init(int configId, int amount, string desc)
    {
        m_configId = configId;
        if (null != m_uiAmount)
        {
            // init count
            if (amount < 0)
            {
                m_uiAmount.gameObject.SetActive(false);
            }
            else
            {
                m_uiAmount.gameObject.SetActive(true);
                m_uiAmount.text = amount.ToString();
            }
        }
        if(null != m_uiDesc)
        {
            if (!string.IsNullOrEmpty(desc))
            {
                m_uiDesc.gameObject.SetActive(true);
                m_uiDesc.text = desc;

            }
            else
            {
                m_uiDesc.gameObject.SetActive(false);
            }
        }
        if (null != m_uiIcon)
        {
            // The widget's scale is captured on the first Init only and reused for every later
            // icon.
            if (Vector3.zero == m_iconScale)
                m_iconScale = m_uiIcon.transform.localScale;
            m_isIconReady = CMiscHelp.SetTextureIcon(m_uiIcon, CShopManager.GetIconPath(m_configId), m_iconScale);
        }
            
        
    }
}
