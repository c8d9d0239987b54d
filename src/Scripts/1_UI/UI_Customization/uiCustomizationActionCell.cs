/*
 * Shows one purchasable or owned dance-show action in the customization list and sends buy or
 * equip requests when its button is clicked. SetData lays out either the owned state (button by
 * equip state plus remaining time) or the shop state (VIP marker plus gold or diamond price).
 * Update retries loading the icon until it succeeds. It also re-reads this cell's item when the
 * customization manager flags a change for its ID.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;








/**********************************************************************************************************/
public class uiCustomizationActionCell : MonoBehaviour {

    public UITexture m_uiIcon;
    public UILabel m_uiName;
    public UISprite m_uiButtonIcon;
    public UISprite m_uiVipLevel;
    public UISprite m_uiCurrencyType;
    public UILabel m_uiPrice;
    public UILabel m_uiRemainderTime;



    /// <summary>
    /// Item currently shown; null means the cell is hidden and clicks are ignored.
    /// </summary>
    CustomItem m_Data = null;


    /*********************************************************************/
    public void SetData(CustomItem info) {
        m_Data = info;
        // Clearing the flag makes Update load the icon again for the new item.
        m_IsIconReady = false;

        if (null == m_Data) {
            gameObject.SetActive(false);
            return;
        }

        m_uiName.text = m_Data.Name;
        if (m_Data.IsOwned) {
            m_uiButtonIcon.spriteName = m_Data.IsEquiped ? "button2" : "button1";
            CMiscHelp.SetActive(m_uiVipLevel,false);
            CMiscHelp.SetActive(m_uiCurrencyType,false);
            CMiscHelp.SetActive(m_uiPrice,false);
            CMiscHelp.SetActive(m_uiRemainderTime,true);
            m_uiRemainderTime.text = m_Data.RemainderTime.ToString();
        } else {
            m_uiButtonIcon.spriteName = "button";
            // The VIP marker appears only when the item needs a VIP level above 0. The price uses
            // gold when Gold is positive and otherwise shows the diamond price, even if that is 0.
            CMiscHelp.SetActive(m_uiVipLevel,(0 < m_Data.VipLevel) ? true:false);
            CMiscHelp.SetActive(m_uiCurrencyType,true);
            CMiscHelp.SetActive(m_uiPrice,true);
            if (0 < m_Data.Gold) {
                m_uiCurrencyType.spriteName = "gold";
                m_uiPrice.text =  m_Data.Gold.ToString();
            } else {
                m_uiCurrencyType.spriteName = "diamond";
                m_uiPrice.text = m_Data.Diamond.ToString();
            }
            CMiscHelp.SetActive(m_uiRemainderTime,false);
        }
    }

    /*********************************************************************/
    string _GetIconFullName() {
        if(null != m_Data){
            return "test";
        }
        return "none";
    }

    private bool m_IsIconReady = false;
    private Vector3 m_IconSize;


    /*********************************************************************/
    void Awake() {
        // Captures the icon's scale as laid out in the prefab, so every icon load is sized to it.
        m_IconSize = m_uiIcon.transform.localScale;
    }

    /*********************************************************************/
    void Update() {

        if (!m_IsIconReady) {
            // SetTextureIcon is called again each frame until it returns true.
            m_IsIconReady = CMiscHelp.SetTextureIcon(m_uiIcon, _GetIconFullName(), m_IconSize);
        }

        // The change flag is shared by all cells; only the cell whose item ID matches clears it
        // and reloads its item. If the lookup yields null, SetData hides the cell.
        if (null != m_Data && CCustomizationManager.GetInstance().IsCustomizationCellChanged
            && (CCustomizationManager.GetInstance().ChangedCellID == m_Data.ID)) {
            CCustomizationManager.GetInstance().IsCustomizationCellChanged = false;
            CustomItemList ActionItemList = CCustomizationManager.GetInstance().GetItemListPtr(enumCustomizationType.DanceShowAction);
            if (null != ActionItemList) {
                SetData(ActionItemList.GetItemByID(m_Data.ID));
            }
        }

    }

    /*********************************************************************/
    void OnButtonClickProc(GameObject destObj) {
        if (null == destObj || null == m_Data) {
            return;
        }

        // Owned items send an equip request with the current equipped state; items not yet owned
        // send a buy request instead.
        if (m_Data.IsOwned) {
            CCustomizationManager.GetInstance().RequestEquip(enumCustomizationType.DanceShowAction, m_Data.ID, m_Data.IsEquiped);
        } else {
            CCustomizationManager.GetInstance().RequestBuy(enumCustomizationType.DanceShowAction, m_Data.ID);
        }
    }
}
