/*
 * Switches the fragment panel between its compose and decompose pages. OnSwitchTab hides all four
 * tab button states and shows the common area. It then shows the active button of the chosen tab
 * with the inactive button of the other, shows one page and hides the other. Each page's
 * OnPageShow runs on every switch and resets that page's selection. While the panel is shown, the
 * avatar and the chat button are hidden.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Network;
using ZaldaDor.Framework.Misc;

/// <summary>
/// 碎片系统的管理面板
/// </summary>
public class uiFragmentManager : MonoBehaviour {

	public Transform m_TabCompose;
	public Transform m_TabDecompose;
	public Transform m_WndCommon;
	public uiFragmentCompose m_WndCompose;
	public uiFragmentDecompose m_WndDecompose;

	private GameObject m_BtnComposeActive;
	private GameObject m_BtnComposeDisactive;
	private GameObject m_BtnDecomposeActive;
	private GameObject m_BtnDecomposeDisactive;

    #region 页面显示与事件分发
    /// <summary>
    /// 当页面被显示时
    /// </summary>
    private void OnPageShow()
    {
		// 隐藏头像图片
		CMiscHelp.SetAvatarVisible (false);
		CChatManager.GetInstance ().SetOpenChatBtnVisible (false);

		// 初始为合成界面
		OnSwitchTab (TabType.Compose);
    }
    

    /// <summary>
    /// 当页面被隐藏时
    /// </summary>
    private void OnPageHide()
    {
		// 恢复头像图片
		CMiscHelp.SetAvatarVisible (true);
		// Restores what OnPageShow hid.
		CChatManager.GetInstance ().SetOpenChatBtnVisible (true);
    }
    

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
			// Tab buttons are matched by object name.
			case "btnTabCompose":
				{
					// 显示合成面板，隐藏拆解面板
					OnSwitchTab(TabType.Compose);
				}
				break;

			case "btnTabDecompose":
				{
					// 显示拆解面板，隐藏合成面板
					OnSwitchTab(TabType.Decompose);
				}
				break;

			default:
				break;
		}
	}
	#endregion

	#region 切换窗体可见性
	/// <summary>
	/// 切换行页面
	/// </summary>
	/// <param name="tabType"></param>
	public void OnSwitchTab(TabType tabType)
	{
		// 刷新页签按钮状态
		CMiscHelp.SetActive (this.m_BtnComposeActive, false);
		CMiscHelp.SetActive (this.m_BtnComposeDisactive, false);
		CMiscHelp.SetActive (this.m_BtnDecomposeActive, false);
		// All four states are hidden first, so each case turns on only the two it needs. A TabType
		// not handled below leaves them all hidden and the pages unchanged.
		CMiscHelp.SetActive (this.m_BtnDecomposeDisactive, false);

		// 公共区域始终显示
		CMiscHelp.SetActive (this.m_WndCommon, true);

		// 显示各自的页签区域
		switch (tabType)
		{
			// 当需要显示合成页签
			case TabType.Compose:
				{
					// 页签按钮
					CMiscHelp.SetActive (this.m_BtnComposeActive, true);
					CMiscHelp.SetActive (this.m_BtnDecomposeDisactive, true);
					
					// 窗体
					_SetComposeVisible (true);
					_SetDecomposeVisible (false);
				}
				break;

			// 当需要显示拆解页签
			case TabType.Decompose:
				{
					// 页签按钮
					CMiscHelp.SetActive (this.m_BtnComposeDisactive, true);
					CMiscHelp.SetActive (this.m_BtnDecomposeActive, true);
					
					// 窗体
					_SetComposeVisible (false);
					_SetDecomposeVisible (true);
				}
				break;
		}
	}

	/// <summary>
	/// 设置合成区域可见性
	/// </summary>
	private void _SetComposeVisible(bool visible)
	{
		// A page that is not assigned is skipped.
		if (null == this.m_WndCompose)
		{
			return;
		}

		if (visible)
		{
			// 显示
			CMiscHelp.SetActive(this.m_WndCompose, true);
			// The page is activated before OnPageShow runs, and when hiding it gets OnPageHide
			// before it is deactivated.
			this.m_WndCompose.OnPageShow();
		}
		else
		{
			// 隐藏
			this.m_WndCompose.OnPageHide();
			CMiscHelp.SetActive(this.m_WndCompose, false);
		}
	}

	/// <summary>
	/// 设置拆解区域可见性
	/// </summary>
	private void _SetDecomposeVisible(bool visible)
	{
		if (null == this.m_WndDecompose)
		{
			return;
		}
		
		if (visible)
		{
			// 显示
			CMiscHelp.SetActive(this.m_WndDecompose, true);
			this.m_WndDecompose.OnPageShow();
		}
		else
		{
			// 隐藏
			this.m_WndDecompose.OnPageHide();
			CMiscHelp.SetActive(this.m_WndDecompose, false);
		}
	}
	#endregion

	#region Unity
	void Awake()
	{
		// Each tab must contain root/active and root/disactive. FindChild returns null for a
		// missing path, and .gameObject then throws.
		this.m_BtnComposeActive = this.m_TabCompose.FindChild ("root/active").gameObject;
		this.m_BtnComposeDisactive = this.m_TabCompose.FindChild ("root/disactive").gameObject;
		this.m_BtnDecomposeActive = this.m_TabDecompose.FindChild ("root/active").gameObject;
		this.m_BtnDecomposeDisactive = this.m_TabDecompose.FindChild ("root/disactive").gameObject;
	}
	#endregion
}
