/*
 * Shows one award item. SetData fills in the name, amount, validity and fashion star, or hides the
 * unit when the data is null. Update then tries to set the icon every frame until SetTextureIcon
 * reports success.
 */
#region 引用命名空间
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
#endregion


/// <summary>
/// 窗口类：<类功能描述>
/// </summary>
public class uiAwardUnit : MonoBehaviour
{
    #region 成员变量
    public UITexture m_resIcon;
    public UILabel m_resName;
    public UILabel m_resCount;
    public UILabel m_resValidation;
    public GameObject m_resFashionStar;
    public UILabel m_resFashionValue;

    //data
    private CAwardItem m_Data;
    #endregion

    #region 帧逻辑
    //public/interface
    public void SetData(CAwardItem info)
    {
        m_Data = info;
        //show/hide this unit
        if (info == null)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        bool bClothing = CShopManager.IsClothing(m_Data.ConfigId);

        // Clearing the flag makes Update load the icon for the new item.
        m_isIconReady = false;

        //set item name
        if (null != m_resName)
        {
            // Clothing names come from the shop config; other items are named by the prop manager.
            m_resName.text = bClothing ? CShopConfig.GetInstance().GetName(m_Data.ConfigId) : CPropManager.GetName(m_Data.ConfigId);
        }

        //set item count
        if (null != m_resCount)
        {
            m_resCount.text = "" + m_Data.Amount;
        }
        //set validation
        if (null != m_resValidation)
        {
            // Validity below 999 uses the "valid_day" format with the day count; 999 or more uses
            // "valid_day_999". For example, 7 days formats 7 into "valid_day".
            m_resValidation.text = string.Format(CTextHelp.GetInstance().GetText(m_Data.Valid < 999 ? "valid_day" : "valid_day_999"), m_Data.Valid);
        }
        //set fashion star
        if (null != m_resFashionStar && null != m_resFashionValue && bClothing)
        {
            CMiscHelp.SetActive(m_resFashionStar, true);
            CMiscHelp.SetActive(m_resFashionValue, true);
            m_resFashionValue.text = CShopConfig.GetInstance().GetFashionStarValue(m_Data.ConfigId).ToString();
        }
        else
        {
            CMiscHelp.SetActive(m_resFashionStar, false);
            CMiscHelp.SetActive(m_resFashionValue, false);
        }
    }

    void Awake()
    {
        // The original icon scale is kept so every icon load is given the same base size.
        m_orignalSize = m_resIcon.transform.localScale;
    }

    //update per frame.
    void Update()
    {
        if (m_isIconReady)//if already loaded, immediately return.
        {
            return;
        }
        // With no data, an empty path is passed in.
        m_isIconReady = CMiscHelp.SetTextureIcon(m_resIcon, null == m_Data ? string.Empty : CShopManager.GetIconPath(m_Data.ConfigId), m_orignalSize);
    }

    //data
    private bool m_isIconReady = false;
    private Vector3 m_orignalSize;
    #endregion
}
