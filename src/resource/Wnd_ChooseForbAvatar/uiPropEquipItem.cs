/*
 * Shows one prop-equip slot, chosen by index from CPropEquipManager. Init stores the index, fills
 * the name and two description lines from the prop's local config, and tries to load the icon.
 * Update then re-reads the slot every frame and redraws it through FreshUI, which keeps retrying
 * the icon until SetTextureIcon reports success. OnEquipOrNo toggles the slot between equipped and
 * unequipped, or pushes a shop hint when the prop isn't owned.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor;

public class uiPropEquipItem : MonoBehaviour
{
    [SerializeField] public UILabel m_uiName = null;
    [SerializeField] public UILabel m_uiDesc_1 = null;
    [SerializeField] public UILabel m_uiDesc_2 = null;
    [SerializeField] public UILabel m_uiAmount = null;
    [SerializeField] public UISprite m_uiEquipState = null;   
    [SerializeField] public UITexture m_uiIcon = null;

    // to read once
    bool m_loadedIcon = false;
    /// <summary>
    /// Slot index into CPropEquipManager. It stays -1 until Init, so Update and OnEquipOrNo look up
    /// index -1 before then and return whenever that lookup yields null.
    /// </summary>
    int m_index = -1;

	void Awake () 
    {
	}

    void Start()
    {
    }

    /// <summary>
	/// 更新PROP 图标
	/// </summary>
    void Update()
    {
        // Runs every frame, so the amount, the equip background and the name colour follow changes
        // made elsewhere without an explicit refresh.
        CPropEquipManager.EquipPropInfo equipInfo = CPropEquipManager.GetInstance().GetEquipPropInfoByIndex(m_index);
        if (null == equipInfo)
        {
            return;
        }
        FreshUI(equipInfo);
    }

    /// <summary>
    /// 卸装或者装载
    /// </summary>
    void OnEquipOrNo()
    {
        CPropEquipManager.EquipPropInfo equipInfo = CPropEquipManager.GetInstance().GetEquipPropInfoByIndex(m_index);
        if (null == equipInfo)
        {
            return;
        }
        // An unowned prop can't be equipped or removed; only the hint is shown and the slot is
        // left unchanged.
        if (!equipInfo.IsHasProp())
        {
            CMsgManager.GetInstance().PushHint(CTextHelp.GetInstance().GetText("Please_To_Shop_Buy_Prop"), false);
            return;
        }

        // 装备装备
        if (equipInfo.IsHasProp() && !equipInfo.IsEquip())
        {
            equipInfo.EquipProp();
        }
        else if (equipInfo.IsEquip())  // 卸载装备
        {
            equipInfo.RemoveProp();
        }
    }

    public void Init(int index)
    {
        m_index = index;
        CPropEquipManager.EquipPropInfo equipInfo = CPropEquipManager.GetInstance().GetEquipPropInfoByIndex(index);
        if (null == equipInfo)
        {
            return;
        }
        CDataProperty propProperty = CPropManager.GetLocalProperty(equipInfo.ConfigId);
        if (null == propProperty)
        {
            return;
        }

        //set text
        m_uiName.text = propProperty.GetWideStr("name", string.Empty);
        m_uiDesc_1.text = propProperty.GetWideStr("desc_1", string.Empty);
        m_uiDesc_2.text = propProperty.GetWideStr("desc_2", string.Empty);
        // The result records whether the icon texture was set; FreshUI retries the load on every
        // call while it is false.
        m_loadedIcon = CMiscHelp.SetTextureIcon(m_uiIcon, CPropManager.GetIconPath(equipInfo.ConfigId), new Vector3(70, 70, 1));
        FreshUI(equipInfo);
    }

    private void FreshUI(CPropEquipManager.EquipPropInfo equipInfo)
    {
        if (null == equipInfo)
        {
            return;
        }

        // 检查icon的状态
        if (!m_loadedIcon)
        {
            m_loadedIcon = CMiscHelp.SetTextureIcon(m_uiIcon, CPropManager.GetIconPath(equipInfo.ConfigId), new Vector3(70, 70, 1));
        }

        // 检查道具是否购买，是否装备
        m_uiEquipState.spriteName = equipInfo.IsEquip() ? "propsBG3" : "propsBG2";
        // Equipped slots get a dark brown name and the others a bright yellow one, matching the
        // propsBG3 or propsBG2 background chosen just above.
        if(equipInfo.IsEquip())
        {
            m_uiName.color = new Color(107.0f/255.0f, 40.0f/255.0f, 0.0f, 1.0f);
        }
        else
        {
            m_uiName.color = new Color(255.0f/255.0f, 233.0f/255.0f, 51.0f/255.0f, 1.0f);
        }

        // The amount is clamped for display: 0 or below shows x0, 1 to 99 shows the count itself,
        // and e.g. 150 shows x99+.
        int count = equipInfo.TotalCount();
        if (count <= 0)
        {
            m_uiAmount.text = "x" + 0;
        }
        else if (count > 99)
        {
            m_uiAmount.text = "x" + 99 + "+";
        }
        else
        {
            m_uiAmount.text = "x" + count;
        }
    }
}
