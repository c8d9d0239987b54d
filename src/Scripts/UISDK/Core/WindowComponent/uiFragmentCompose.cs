/*
 * Drives the compose page: a list of blueprints on the left and, on the right, the item the
 * selected blueprint produces, its one or two materials, and the fee. The selection is held in
 * CFragmentManager, not here. Each frame Update compares SelectedPrintID with LastSelectedPrintID
 * and rebuilds the right side when they differ. Update also consumes the manager's
 * compose-received and refresh-all flags. Material cells call back into OnGetMaterialProc, which
 * opens a list of stages for getting more, and OnButtonClickProc routes clicks to the upgrade
 * window or to compose requests. Icon loads that do not succeed at once are retried every frame
 * until they report success.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Network;
using ZaldaDor.Framework.Misc;

/// <summary>
/// 碎片系统的合成页（pageManager->tab->下标为0的天空之城子节点）
/// </summary>
public class uiFragmentCompose : MonoBehaviour {

	public UITexture	m_ClothingBeforeIcon;			// 被合成的服装图标 左侧
	public uiStarCount 	m_ClothingFashinStar;			// 被合成的服装时尚星级 左侧
	public uiComposeMaterialCell	m_MaterialLeft;		// 材料或蓝图 左
	public uiComposeMaterialCell	m_MaterialRight;	// 材料或蓝图 右
	public UILabel			m_ClothingAfterName;		// 合成后的名称 右侧
	public UITexture		m_ClothingAfterIcon;		// 合成后的服装图标 右侧
	public UISprite			m_ClothingQuality;			// 合成后的服装质量 右侧
	public UILabel			m_ComposeFee;				// 手续费
	public DMListView		m_BlueprintList;			// 蓝图题列表
	public Transform		m_WndGetMoreMaterial;		// 获取更多材料的窗体
	public DMListView		m_MaterialStageList;		// 获取更多材料的子列表
	public uiMaterialUpdate m_WndUpdateMaterial;		// 合成材料升级窗体
	public UILabel			m_NoticeOne;				// 显示文字1
	public UILabel			m_NoticeTwo;				// 显示文字2
	/// <summary>
	/// Formula for the selected blueprint, replaced on every SetMaterialData call; while it is
	/// null, Update skips the icon retries.
	/// </summary>
	private CFormula		m_Data;						// 当前选中询问的数据

	/// <summary>
	/// Scale read in Awake and passed as the target size to every load of the left icon.
	/// </summary>
	private Vector3			m_PhotoSizeCBefore;			// 左测原始图标大小
	/// <summary>
	/// False while the left icon still needs loading; Update keeps retrying until SetTextureIcon
	/// returns true. It is set true when there is nothing to load.
	/// </summary>
	private bool			m_IsIconReadyCBefore = false;	// 左侧图标加载成功

	private Vector3 		m_PhotoSizeCAfter;			// 右侧图标大小
	private bool 			m_IsIconReadyCAfter 	= false;// 右侧图标加载成功

	#region 基类
	/// <summary>
	/// 当页面被显示时
	/// </summary>
	public void OnPageShow()
	{
		// 需要重置标志位
		CFragmentManager.GetInstance ().SelectedPrintID 		= 0;
		// Last is set to -1 so that it differs from the selection, which makes the next Update
		// call SetMaterialData and rebuild the right side.
		CFragmentManager.GetInstance ().LastSelectedPrintID 	= -1;

		// GetMore的窗口应该是不可见的
		SetGetMaterialWndVisible (false);
		
		// 材料升级窗口应该是不可见的
		CMiscHelp.SetActive (m_WndUpdateMaterial, false);
		
		// 设置蓝图的列表数据
		SetPrintListData ();
	}

	/// <summary>
	/// 当页面被隐藏时
	/// </summary>
	public void OnPageHide() {}
	#endregion
	#region 合成右侧
	/// <summary>
	/// 设置材料数据
	/// </summary>
	private void SetMaterialData()
	{
		// 获取对应的合成数据
		m_Data = CFragmentManager.GetInstance ().GetFormula (
			CFragmentManager.GetInstance ().SelectedPrintID, false);

		// 如果没有数据，则需要设置默认值
		if (null == m_Data)
		{
			// 是否加载出默认图标
			this.m_IsIconReadyCAfter 	= true;
			// Both flags set true mean no icon load is pending for an empty selection.
			this.m_IsIconReadyCBefore 	= true;

			// 设置左侧的服装
			CMiscHelp.SetActive (this.m_ClothingBeforeIcon, false);

			// 设置时尚星级
			CMiscHelp.SetActive (this.m_ClothingFashinStar, false);

			// 设置材料和蓝图
			this.m_MaterialLeft.SetData (null, null);
			this.m_MaterialRight.SetData (null, null);

			// 设置右侧的
			CMiscHelp.SetActive (this.m_ClothingAfterIcon.gameObject, false);

			// 设置名称
			this.m_ClothingAfterName.text = CFragmentManager.DefaultName;

			// 设置品质
			this.m_ClothingQuality.spriteName = CFragmentManager.GetInstance ().
				SafeGetQualityResName (ItemQuality.DEFAULT);

			// 设置手续费
			this.m_ComposeFee.text 			= "0";
			// With no formula the fee shows zero in white, whatever the balance is.
			this.m_ComposeFee.color			= Color.white;
		}
		// 如果有公式数据，就需要设计数据
		else
		{
			// 是否加载出默认图标
			this.m_IsIconReadyCAfter 	= false;
			// Both flags are cleared first and then overwritten by each load's result, so a load
			// that fails now is picked up again by Update.
			this.m_IsIconReadyCBefore 	= false;
			
			// 显示左侧的服装图片
			CMiscHelp.SetActive (this.m_ClothingBeforeIcon.gameObject, true);

			// 加载左侧的服装图标
			this.m_IsIconReadyCBefore = CMiscHelp.SetTextureIcon (this.m_ClothingBeforeIcon,
				CShopManager.GetIconPath (this.m_Data.TargetItemID), this.m_PhotoSizeCBefore);

			// 设置时尚的星级
			CMiscHelp.SetActive (this.m_ClothingFashinStar, true);
			// The star value comes from shop config for the target item, not from the formula.
			this.m_ClothingFashinStar.SetData (CShopConfig.GetInstance ().
			                                   GetFashionStarValue (m_Data.TargetItemID));

			// 获取物品数量
			int iItemCount = this.m_Data.FragmentCount;

			// 合成材料
			if (iItemCount <= 0)
			{
				// 设置材料和蓝图
				this.m_MaterialLeft.SetData (null, null);
				this.m_MaterialRight.SetData (null, null);
			}
			else if (iItemCount == 1)
			{
				// 设置材料和蓝图
				this.m_MaterialLeft.SetData (m_Data.GetFragmentByIndex (0),
                    new uiComposeMaterialCell.GetMaterialCallback (this.OnGetMaterialProc));
				
				// With one fragment the right cell is cleared by passing null data and no
				// callback.
				this.m_MaterialRight.SetData (null, null);
			}
			else if (iItemCount >= 2)
			{
				// 设置材料和蓝图
				this.m_MaterialLeft.SetData (m_Data.GetFragmentByIndex (0),
				                             												 new uiComposeMaterialCell.GetMaterialCallback (this.OnGetMaterialProc));
				
				// Only the first two fragments are shown; with FragmentCount 3, index 2 gets no
				// cell. Each filled cell gets OnGetMaterialProc as its get-more callback.
				this.m_MaterialRight.SetData (m_Data.GetFragmentByIndex (1),
				                              												new uiComposeMaterialCell.GetMaterialCallback (this.OnGetMaterialProc));
			}

			// 显示右侧的服装图片
			CMiscHelp.SetActive (this.m_ClothingAfterIcon.gameObject, true);

			// 加载右侧的服装图标
			this.m_IsIconReadyCAfter = CMiscHelp.SetTextureIcon (this.m_ClothingAfterIcon, 
			                    CShopManager.GetIconPath(this.m_Data.TargetItemID), this.m_PhotoSizeCAfter);
			
			// 设置名称
			this.m_ClothingAfterName.text = CShopConfig.GetInstance ().GetName (m_Data.TargetItemID);

			// 设置品质
			this.m_ClothingQuality.spriteName = CFragmentManager.GetInstance ().SafeGetQualityResName 
				(CShopConfig.GetInstance ().GetQualityLevel(m_Data.TargetItemID));

			// 设置手续费
			this.m_ComposeFee.text 			= m_Data.FeeCount.ToString();

            // 货币颜色
            int iHalp = CurrencyGetManager.Gold.CurValue;
            // The fee is compared with the balance of its own currency: gold by default, diamonds
            // when FeeType is DIAMOND. For example, a fee of 300 diamonds is checked against the
            // diamond balance even if the player holds 10000 gold.
            if (m_Data.FeeType == enumCurrencyType.DIAMOND)
            {
                iHalp = CurrencyGetManager.Diamond.CurValue;
            }

			this.m_ComposeFee.color	= CMiscHelp.GetTextColor (m_Data.FeeCount, iHalp);
		}
	}
	#endregion

	#region 合成左侧
	/// <summary>
	/// 设置蓝图列表数据
	/// </summary>
	private void SetPrintListData()
	{
		// 获取蓝图组
		CPropGroup group = CPropManager.GetInstance().GetGroup (enumPropType.enumPropType_DRAWING);
        // Without a blueprint group the list is left as it was.
        if (null == group)
        {
            return;
        }

		// 清空选中状态 所有的子项都不选中
		this.m_BlueprintList.SetActive (-1);
		// The list view is resized to the group count, and then every cell is refilled from index
		// 0. For example, 5 cells and 3 blueprints remove 2 cells, 2 cells and 4 blueprints add 2,
		// and equal counts just refill.
		int iCount = group.GetCount ();
		int iCurCount = this.m_BlueprintList.GetCount ();

		// 当前的子项数量不大于目标值
		if (iCurCount <= iCount)
		{
			// 增加子列表
			if (iCurCount < iCount)
				this.m_BlueprintList.Increase (iCount - iCurCount);

			// 依次给子列表赋值
			for (int i = 0; i < iCount; i++)
			{
				// Each group entry is looked up through CPropManager to get the CPropItem shown in
				// the cell.
				CPropItem item = CPropManager.GetInstance ().GetPropItem (group.GetItemByIndex (i));

				// 设置UI组件的数值
				GameObject uiChild = this.m_BlueprintList.GetChild (i).gameObject;
				// Every list child is expected to carry a uiBlueprintCell component.
				uiBlueprintCell uiCell = uiChild.GetComponent<uiBlueprintCell> ();
				uiCell.SetData (item);
			}
		}
		// 当前的子项数量比目标值大
		else if (iCurCount > iCount)
		{
			// 减少子列表
			this.m_BlueprintList.Remove (iCurCount - iCount);
			
			// 依次给子列表赋值
			for (int i = 0; i < iCount; i++)
			{
				CPropItem item = CPropManager.GetInstance ().GetPropItem (group.GetItemByIndex (i));
				
				// 设置UI组件的数值
				GameObject uiChild = this.m_BlueprintList.GetChild (i).gameObject;
				uiBlueprintCell uiCell = uiChild.GetComponent<uiBlueprintCell> ();
				uiCell.SetData (item);
			}
		}
	}
	#endregion

    #region 材料获取系统
	/// <summary>
	/// 设置材料关卡数据
	/// </summary>
	private void SetMaterialStageData()
	{
		// The get-more list shows the stages that contain SelectedFragmentID, one cell per stage
		// id, and its count is set straight to the number of stages.
		List<int> idList = CPveAwardManager.GetInstance ().
			GetStageContainMaterial (CFragmentManager.GetInstance().SelectedFragmentID);
		if (null == idList)
		{
			// A null list leaves the stage list unchanged.
			return;
		}

		int iCount = idList.Count;
		this.m_MaterialStageList.SetCount (iCount);
		for(int i = 0; i < iCount; i++)
		{
			// Each cell receives a stage id and works out its own level label and button state.
			this.m_MaterialStageList.GetChild (i).GetComponent<uiMaterialStageCell> ().SetData (idList[i]);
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
		// Clicks are dispatched by the clicked object's name, so renaming a button in the scene
		// stops its case from matching.
		if (null == destObj || string.IsNullOrEmpty(destObj.name))
			return;

        switch (destObj.name)
        {
            // 购买更多
			case "btnBuyMore":
				{
					// Type需要是CEquipmentType的mall item的枚举
					Camera uiCamera = IHelp.GetUICamera ();
					// The message goes to the UI camera and is dropped without error if nothing
					// there handles OnClkToShopToSpecialType.
					if (null != uiCamera)
					{
                        // 39为155(所有的代币)
                        uiCamera.SendMessage("OnClkToShopToSpecialType", 39, SendMessageOptions.DontRequireReceiver);
                    }
				}
				break;

            // 合成
			case "btnCompose":
				{
					// Compose sends the selected blueprint. The page refreshes later, when the
					// manager raises IsComposeFormulaReceived and Update consumes it.
					CFragmentManager.GetInstance ().RequestCompose (CFragmentManager.GetInstance().SelectedPrintID);
				}
				break;

            // 关闭获取材料
			case "btnCloseGetMore":
				{
					this.SetGetMaterialWndVisible (false);
				}
				break;
			
            // 打开材料升级窗口
			case "btnGoUpdate":
				{
					// 检查等级是否大于1
					CDataProperty xProperty = CPropManager.GetLocalProperty (CFragmentManager.GetInstance ().SelectedFragmentID);
					// The level is read from the fragment's local property "level" and falls back
					// to DefaultMaterialLevel when there is no property. Convert.ToInt32 throws on
					// text that is not a number.
					string strLevel = null != xProperty ? 
						xProperty.GetWideStr("level", CFragmentManager.DefaultMaterialLevel) : CFragmentManager.DefaultMaterialLevel;
					int iLevel = Convert.ToInt32 (strLevel);
					// Level 1 or below shows a hint and returns. Otherwise the get-more window
					// closes, the upgrade window opens and list dragging is locked before
					// SetUpdateMaterialWndData runs, because that method returns early while the
					// window is inactive.
					if (iLevel <= 1)
					{
						CMiscHelp.ShowMessageHint("workshop_material_update_lower_level", true);
						return;
					}

					// 关闭获取更多材料的界面
					this.SetGetMaterialWndVisible (false);
                
					// 显示材料升级窗体
					CMiscHelp.SetActive (this.m_WndUpdateMaterial, true);

					// 禁止拖拽左侧的蓝图列表
					this.m_BlueprintList.EnableDrag (false);

					// 设置数据
					this.SetUpdateMaterialWndData ();
				}
				break;
			
            // 关闭升级
			case "btnCloseUpdate":
				{
					// 关闭窗体
					CMiscHelp.SetActive (this.m_WndUpdateMaterial, false);

					// 允许拖拽左侧的蓝图列表
					this.m_BlueprintList.EnableDrag (true);
				}
				break;
			
            // 合成材料升级
			case "btnUpdateConfirm":
				{
					// Upgrading reuses RequestCompose with the selected fragment and the count
					// held in FragmentUpdateCount.
					CFragmentManager.GetInstance ().RequestCompose (
						CFragmentManager.GetInstance ().SelectedFragmentID, 
						CFragmentManager.GetInstance ().FragmentUpdateCount);
				}
				break;
			
            // 增减材料数量
			case "btnDecreaseNewM":
				{
					// Decrease and increase differ only in the mode value they pass, 1 or 2. The
					// count itself is kept in CFragmentManager.
					CFragmentManager.GetInstance ().SetUpdateMaterialCount (
						CFragmentManager.GetInstance ().SelectedFragmentID, 1);
				}
				break;
			case "btnIncreaseNewM":
				{
					CFragmentManager.GetInstance ().SetUpdateMaterialCount (
						CFragmentManager.GetInstance ().SelectedFragmentID, 2);
				}
				break;
			
            // 前往拆解
			case "btnGoDecompose":
				{
					// Leaving for decompose closes the upgrade window and restores dragging before
					// the parent switches tabs.
					CMiscHelp.SetActive (this.m_WndUpdateMaterial, false);
					this.m_BlueprintList.EnableDrag (true);
					// The switch goes through uiFragmentManager on the direct parent; if the
					// parent lacks one, the click only closes the window.
					uiFragmentManager father = this.transform.parent.GetComponent<uiFragmentManager>();
					if (null != father)
					{
						father.OnSwitchTab(TabType.Decompose);
					}
				}
				break;

            default:
				break;
        }
    }

	/// <summary>
	/// 当获取更多材料的回调
	/// </summary>
	private void OnGetMaterialProc()
	{
		// 显示获取材料的窗体
		this.SetGetMaterialWndVisible (true);

		// 设置关卡数据
		this.SetMaterialStageData ();
	}
	#endregion

	#region 设置窗体显示
	// 设置获取材料的窗体是否可见
	private void SetGetMaterialWndVisible(bool visible)
	{
		// Showing the get-more window also hides the upgrade window. Hiding it leaves the upgrade
		// window as it is.
		if (visible)
		{
			// 获取更多材料的窗体应该显示，升级窗体不显示
			CMiscHelp.SetActive (this.m_WndGetMoreMaterial, true);
			CMiscHelp.SetActive (this.m_MaterialStageList, true);
			CMiscHelp.SetActive (this.m_WndUpdateMaterial, false);
		}
		else
		{
			// 获取更多材料的窗体应该不显示
			CMiscHelp.SetActive (this.m_WndGetMoreMaterial, false);
			CMiscHelp.SetActive (this.m_MaterialStageList, false);
		}

		// 窗体不显示的时候，允许拖拽列表
		this.m_BlueprintList.EnableDrag (!visible);
	}

	// 设置升级界面数据
	private void SetUpdateMaterialWndData()
	{
		// Filling is skipped while the upgrade window is inactive in the hierarchy, so callers
		// must activate it first.
		if (!this.m_WndUpdateMaterial.gameObject.activeInHierarchy)
		{
			return;
		}

		// 更新界面数据
		int iCurLevelCfgID 	= -1;
		int iCurId 			= CFragmentManager.GetInstance().SelectedFragmentID;
		int iNeedCount 		= 0;
		// The window shows the first fragment of the selected fragment's formula. With no formula
		// or no fragment it gets config id -1 and need count 0.
		CFormula formula 	= CFragmentManager.GetInstance().GetFormula(iCurId, false);
		CFragment curLv 	= null != formula ? formula.GetFragmentByIndex (0) : null;
		if (null != curLv)
		{
			iCurLevelCfgID	= curLv.ConfigID;
			iNeedCount 		= formula.GetNeedCountByIndex (0);
		}
		this.m_WndUpdateMaterial.SetData (iCurLevelCfgID, 
		                  						   iCurId, iNeedCount);
	}
	#endregion
	#region Unity
	void Awake()
	{
		// Both scales are captured before any load and reused as the target size for every icon
		// load.
		this.m_PhotoSizeCBefore 	= this.m_ClothingBeforeIcon.transform.localScale;
		this.m_PhotoSizeCAfter 		= this.m_ClothingAfterIcon.transform.localScale;

		this.m_NoticeOne.text		= CTextHelp.GetInstance ().GetText ("WorkShop_GetMaterialNoticeOne");
		this.m_NoticeTwo.text		= CTextHelp.GetInstance ().GetText ("WorkShop_GetMaterialNoticeSec");
	}

	/// <summary>
	/// Each frame runs these checks in order: selection change, compose result, full refresh, then
	/// pending icon loads.
	/// </summary>
	void Update()
	{
		// 检测是否需要刷新左右侧的区域了
		if (CFragmentManager.GetInstance ().LastSelectedPrintID != CFragmentManager.GetInstance ().SelectedPrintID)
		{
			CFragmentManager.GetInstance ().LastSelectedPrintID = CFragmentManager.GetInstance ().SelectedPrintID;
			this.SetMaterialData ();
		}

		// The flag is cleared before refreshing, so one result triggers one refresh, and the open
		// upgrade window is refreshed along with the right side.
		if (CFragmentManager.GetInstance ().IsComposeFormulaReceived)
		{
			CFragmentManager.GetInstance ().IsComposeFormulaReceived = false;

			// 刷新左右区域
			this.SetMaterialData ();

			// 刷新材料升级区域
			this.SetUpdateMaterialWndData ();
		}

		// IsNeedRefreshAll is shared with the decompose page, and whichever Update sees it first
		// clears it. The selection is reset and everything is rebuilt directly;
		// LastSelectedPrintID stays -1, so the selection check in the next frame calls
		// SetMaterialData once more.
		if (CFragmentManager.GetInstance ().IsNeedRefreshAll)
		{
			CFragmentManager.GetInstance ().IsNeedRefreshAll = false;
			CFragmentManager.GetInstance ().SelectedPrintID = 0;
			CFragmentManager.GetInstance ().LastSelectedPrintID = -1;

			// 刷新左侧区域
			this.SetPrintListData();
			
			// 刷新右侧区域
			this.SetMaterialData ();

			// 刷新材料升级区域
			this.SetUpdateMaterialWndData ();
		}

		// 加载左侧的服装图标
		if (null != m_Data)
		{
			// Icons are retried only while a formula is loaded, using the target item of m_Data.
			if (!m_IsIconReadyCBefore)
			{
				this.m_IsIconReadyCBefore = CMiscHelp.SetTextureIcon (this.m_ClothingBeforeIcon,
				                                                      CShopManager.GetIconPath (this.m_Data.TargetItemID), this.m_PhotoSizeCBefore);
			}

			// 加载右侧的图片
			if (!m_IsIconReadyCAfter)
			{
				this.m_IsIconReadyCAfter = CMiscHelp.SetTextureIcon (this.m_ClothingAfterIcon, 
				                                        CShopManager.GetIconPath(this.m_Data.TargetItemID), this.m_PhotoSizeCAfter);
			}
		}
	}
	#endregion
}
