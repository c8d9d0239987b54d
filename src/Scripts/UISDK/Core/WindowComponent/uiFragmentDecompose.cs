/*
 * Drives the decompose page: a list of owned equipment on the left and, on the right, the selected
 * item's icon, name, quality and star value with the one or two materials that decomposing it
 * yields. The selection is held in CFragmentManager as two values. SelectedEquipID drives the item
 * display. SelectedEquipBarID is used to look up the formula and to send the decompose request.
 * Each frame Update compares SelectedEquipID with LastSelectedEquipID, consumes the
 * decompose-received and refresh-all flags, and retries an icon load that has not yet succeeded.
 * The decompose button asks for confirmation before the request is sent.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Network;
using ZaldaDor.Framework.Misc;

/// <summary>
/// 碎片系统的拆解页（pageManager->tab->下标为1的天空之城子节点）
/// </summary>
public class uiFragmentDecompose : MonoBehaviour
{
	public UITexture 					m_uiItemIcon;				// 图标
	public UILabel						m_uiItemName;				// 名称
	public UISprite						m_uiItemQuality;			// 质量
	public uiStarCount					m_uiItemStar;				// 时尚星级

	public uiDecomposeMaterialCell 		m_uiMaterial_0;				// 完备后的碎片1 或者 蓝图碎片
	public uiDecomposeMaterialCell 		m_uiMaterial_1;				// 完备后的碎片2

	public DMListView					m_uiDecomposeItemList;		// 可供拆解的时装装备列表

	/// <summary>
	/// Decompose formula for SelectedEquipBarID; Update's icon retry depends only on whether it is
	/// null.
	/// </summary>
	private CFormula					m_Data;						// 当前选中询问的数据

	private Vector3 					m_PhotoSize;				// 图标原始大小
	/// <summary>
	/// False while the item icon still needs loading; true when nothing is selected.
	/// </summary>
	private bool 						m_IsIconReady 		= false;// 图标加载成功

	#region 基类
	/// <summary>
	/// 当页面被显示时
	/// </summary>
	public void OnPageShow()
	{
		// 需要重置标志位
		CFragmentManager.GetInstance ().SelectedEquipID 		= 0;
		// Setting Last to -1 makes the next Update rebuild the right side for the cleared
		// selection.
		CFragmentManager.GetInstance ().LastSelectedEquipID 	= -1;
		CFragmentManager.GetInstance ().SelectedEquipBarID		= 0;

		// 设置列表的数据
		SetEquipListData ();
	}

	/// <summary>
	/// 当页面被隐藏时
	/// </summary>
	public void OnPageHide() {}
	#endregion

	#region 设置装备列表数据
	/// <summary>
	/// 设置材料数据
	/// </summary>
	private void SetMaterialData()
	{
		// 获取当前的装备ID
		int iItemID = CFragmentManager.GetInstance().SelectedEquipID;
		// Only item ids above 0 count as a selection. Zero or below shows the default name and
		// quality with no icon and zero stars.
		if (iItemID > 0)
		{
			// 是否加载出默认图标
			this.m_IsIconReady = false;
			
			// 显示服装图片
			CMiscHelp.SetActive (this.m_uiItemIcon, true);
			
			// 加载服装图标
			this.m_IsIconReady = CMiscHelp.SetTextureIcon (this.m_uiItemIcon, 
			                    CShopManager.GetIconPath(iItemID), this.m_PhotoSize);
			
			// 设置名称
			this.m_uiItemName.text = CShopConfig.GetInstance ().GetName (iItemID);

			// 设置品质
			CItemData item	= CItemManager.GetInstance().GetItemByID (iItemID);
			// Quality and star value come from the owned item record. If the id is not found, the
			// default quality and 0 stars are used.
			this.m_uiItemQuality.spriteName = CFragmentManager.GetInstance().SafeGetQualityResName
				(null != item ? item.quality : ItemQuality.DEFAULT);

			// 设置时尚星级
			this.m_uiItemStar.SetData (null != item ? item.fashionStarValue : 0);
		}
		else
		{
			// 是否加载出默认图标
			this.m_IsIconReady = true;

			// 隐藏服装图片
			CMiscHelp.SetActive (this.m_uiItemIcon, false);

			// 设置名称
			this.m_uiItemName.text = CFragmentManager.DefaultName;
			
			// 设置品质
			this.m_uiItemQuality.spriteName = CFragmentManager.GetInstance().SafeGetQualityResName
				(ItemQuality.DEFAULT);

			// 隐藏时尚星级
			this.m_uiItemStar.SetData (0);
		}

		// 查询原料列表
		this.m_Data = CFragmentManager.GetInstance ().GetFormula
			(CFragmentManager.GetInstance().SelectedEquipBarID, true);

		// 如果没有数据，则需要设置默认值
		if (null == m_Data)
		{
			// 设置材料和蓝图
			this.m_uiMaterial_0.SetData (null, 0);
			this.m_uiMaterial_1.SetData (null, 0);
		}
		// 如果有公式数据，就需要设计数据
		else
		{
			// 获取物品数量
			int iItemCount = this.m_Data.FragmentCount;
			
			// 合成材料
			if (iItemCount <= 0)
			{
				// 设置材料和蓝图
				this.m_uiMaterial_0.SetData (null, 0);
				this.m_uiMaterial_1.SetData (null, 0);
			}
			else if (iItemCount == 1)
			{
				// 设置材料和蓝图
				this.m_uiMaterial_0.SetData (m_Data.GetFragmentByIndex (0), m_Data.GetNeedCountByIndex(0));
				this.m_uiMaterial_1.SetData (null, 0);
			}
			else if (iItemCount >= 2)
			{
				// 设置材料和蓝图
				this.m_uiMaterial_0.SetData (m_Data.GetFragmentByIndex (0), m_Data.GetNeedCountByIndex(0));
				// Each cell receives a fragment with its need count; fragments past index 1 get no
				// cell.
				this.m_uiMaterial_1.SetData (m_Data.GetFragmentByIndex (1), m_Data.GetNeedCountByIndex(1));
			}
		}
	}

	/// <summary>
	/// 设置可拆解的装备列表数据
	/// </summary>
	private void SetEquipListData()
	{
		// 获取所有的装备
		List<CItemData> allItems = CItemManager.GetInstance ().GetItems (enumShopClothingType.EquipAll);
		// With no item list the displayed list is left unchanged.
		if (null == allItems)
		{
			return;
		}

		// 筛选装备状态不为1的物品
		List<CItemData> itemList = new List<CItemData> ();
		for (int i = 0, n = allItems.Count; i < n; i++)
		{
			// Items whose equipState equals 1 are left out. For example, 10 items with 3 at state
			// 1 give 7 cells.
			if (allItems[i].equipState != 1)
			{
				itemList.Add (allItems[i]);
			}
		}

		// 清空选中状态 所有的子项都不选中
		this.m_uiDecomposeItemList.SetActive (-1);
		// The list is resized to the filtered count, and every cell is refilled from index 0.
		int iCount = itemList.Count;
		int iCurCount = this.m_uiDecomposeItemList.GetCount ();

		// 当前的子项数量比目标值小
		if (iCurCount < iCount)
		{
			// 增加子列表
			this.m_uiDecomposeItemList.Increase (iCount - iCurCount);

			// 依次给子列表赋值
			for (int i = 0; i < iCount; i++)
			{
				this.m_uiDecomposeItemList.GetChild (i).GetComponent<uiEquipListCell> ().SetData (itemList[i]);
			}
		}
		// 当前的子项数量不小于目标值
		else
		{
			// 减少子列表
			if (iCurCount > iCount)
				this.m_uiDecomposeItemList.Remove (iCurCount - iCount);

			// 依次给子列表赋值
			for (int i = 0; i < iCount; i++)
			{
				this.m_uiDecomposeItemList.GetChild (i).GetComponent<uiEquipListCell> ().SetData (itemList[i]);
			}
		}
	}
	#endregion
	#region 事件分发
	/// <summary>
	/// 所有的按钮点击，都经由此处分发
	/// </summary>
	/// <param name="destObj"></param>
	private void OnButtonClickProc(GameObject destObj)
	{
		if (null == destObj || string.IsNullOrEmpty(destObj.name))
			return;
		
		switch (destObj.name)
		{
			case "btnDecompose":
				{
					// Decomposing needs a selected item id above 0; otherwise a hint is shown and
					// no dialog opens.
					if (CFragmentManager.GetInstance().SelectedEquipID <= 0)
					{
						CMiscHelp.ShowMessageHint("workshop_select_equip_first", true);
						return;
					}

					CItemData item = CItemManager.GetInstance().GetItemByID 
						(CFragmentManager.GetInstance().SelectedEquipID);

					// The confirmation text takes the item's star value as its first format
					// argument, or an empty string when the item is not found.
					string tipContent = string.Format
						(CTextHelp.GetInstance().GetText("workshop_decompose_confirm_tip"), 
						                                 null != item ? item.fashionStarValue.ToString() : string.Empty);

					// 确定拆解吗
					CMiscHelp.ShowMessageBox (enumMsgBoxType.enumMsgBox_ConfirmCancel, tipContent, OnDecomposeComfirmCallback);
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// 确认拆解
	/// </summary>
	/// <param name="bConfirmed"></param>
	/// <param name="userData"></param>
	private void OnDecomposeComfirmCallback(bool bConfirmed, CDataArray userData)
	{
		// Only a confirmed dialog sends the request, and it uses the list-bar id rather than the
		// item id.
		if (bConfirmed)
		{
			// 请求拆解
			CFragmentManager.GetInstance().RequestDecompose (CFragmentManager.GetInstance().SelectedEquipBarID);
		}
	}
	#endregion
	#region Unity
	void Awake()
	{
		// Original icon scale, reused as the target size for every icon load.
		this.m_PhotoSize = this.m_uiItemIcon.transform.localScale;
	}
	
	void Update()
	{
		// 检测是否需要刷新左右侧的区域了
		if (CFragmentManager.GetInstance ().LastSelectedEquipID != CFragmentManager.GetInstance ().SelectedEquipID)
		{
			CFragmentManager.GetInstance ().LastSelectedEquipID = CFragmentManager.GetInstance ().SelectedEquipID;
			this.SetMaterialData ();
		}
		
		// The flag is cleared only while an item is selected. With no selection it stays set and
		// is handled once SelectedEquipID rises above 0.
		if (CFragmentManager.GetInstance ().IsDecomposeFormulaReceived)
		{
			// 只有当选择物品是大于0的时候，才会刷新区域
			if (CFragmentManager.GetInstance ().SelectedEquipID > 0)
			{
				CFragmentManager.GetInstance ().IsDecomposeFormulaReceived = false;

				// 刷新左右区域
				this.SetMaterialData ();
			}
		}
		
		if (CFragmentManager.GetInstance ().IsNeedRefreshAll)
		{
			// Whichever page's Update sees IsNeedRefreshAll first clears it. The reset leaves Last
			// at -1, so the selection check in the next frame rebuilds the right side once more.
			CFragmentManager.GetInstance ().IsNeedRefreshAll = false;
			CFragmentManager.GetInstance ().SelectedEquipID = 0;
			CFragmentManager.GetInstance ().LastSelectedEquipID = -1;
			CFragmentManager.GetInstance ().SelectedEquipBarID = 0;
			
			// 刷新装备列表
			this.SetEquipListData ();
			
			// 刷新右侧区域
			this.SetMaterialData ();
		}
		
		// 加载图片
		if (null != m_Data)
		{
			// The retry runs only while a formula is loaded, and it loads the icon of
			// SelectedEquipID.
			if (!m_IsIconReady)
			{
				this.m_IsIconReady = CMiscHelp.SetTextureIcon (this.m_uiItemIcon,
				                                               CShopManager.GetIconPath (CFragmentManager.GetInstance().SelectedEquipID), this.m_PhotoSize);
			}
		}
	}
	#endregion
}
