/*
 * Runs the wish fountain page. Each frame it polls the CWishFountainMgr and CActivityManager
 * change flags to refresh the gold and diamond draw panels and the discount badge. The four draw
 * callbacks become draw requests, sent directly when a free draw is available and otherwise
 * through a confirm box. Draw results are forwarded to RewardWnd, and the item detail and legend
 * display windows are opened by activating them and sending OnInit.
 */
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using UnityEngine;

public class WishFountainWnd : MonoBehaviour
{
	public uiDrawItem m_uiDiamondDraw;

	public uiDrawItem m_uiGoldDraw;

	public RewardWnd m_uiReward;

	public uiItemDisplay m_uiDisplay;

	public Transform m_DetailWnd;

	public GameObject m_DiscountImage;

	private void Update()
	{
		// The change flag is cleared only when draw data exists, so a change without data is
		// retried next frame. Gold gets -1 for price and discount, which uiDrawItem reads as
		// having no ten-draw price.
		if (CWishFountainMgr.GetInstance().IfChangedData())
		{
			CDrawItemData drawData = CWishFountainMgr.GetInstance().GetDrawData();
			if (drawData != null)
			{
				this.m_uiGoldDraw.OnFreshData(drawData.goldTotal, drawData.freeGoldNum, drawData.goldCDTime, -1, -1);
				this.m_uiDiamondDraw.OnFreshData(drawData.diamondTotal, drawData.freeDiamondNum, drawData.diamondCDTime, drawData.diamondTotalPrice, drawData.diamondDiscount);
				CWishFountainMgr.GetInstance().SetChanged(false);
			}
		}
		if (CActivityManager.IsActivityListChanged)
		{
			// Clearing the static flag here consumes the change, so the badge updates once per
			// list change.
			CActivityManager.IsActivityListChanged = false;
			CMiscHelp.SetActive(this.m_DiscountImage, CActivityManager.GetInstance().GetActivityDetail(enumActivity.Activity_Trevi_Discount) != null);
		}
	}

	/// <summary>
	/// Hides the avatar, requests fresh draw data, legend data and the activity list, starts both
	/// panels' slide-in, and hides any previous reward result.
	/// </summary>
	public void OnPageShow()
	{
		CMiscHelp.SetAvatarVisible(false);
		CWishFountainMgr.GetInstance().OnRequestDrawInitData();
		this.m_uiDiamondDraw.OnPageShow();
		this.m_uiGoldDraw.OnPageShow();
		this.m_uiReward.gameObject.SetActive(false);
		CWishFountainMgr.GetInstance().RequestLegendItemData();
		CSignsManager.GetInstance().SetCurrentPageType(enumPersonPage.PersonPage_Wish);
		CActivityManager.GetInstance().RequestActivityList();
	}

	public void OnPageHide()
	{
		base.gameObject.SetActive(false);
	}

	public void OnFreshRewardData(CDataArray msg)
	{
		this.m_uiReward.OnOpenWnd(msg);
	}

	private void OnGoldDrawOnceCallBack()
	{
		CDataArray cDataArray = new CDataArray();
		cDataArray.Push(1);
		cDataArray.Push(3);
		if (this.m_uiGoldDraw.IsFree())
		{
			// Free draws skip the confirm box and call the same handler directly, passing true.
			CWishFountainMgr.GetInstance().OnGetDrawAward(true, cDataArray);
		}
		else
		{
			CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel, CTextHelp.GetInstance().GetText("WishFountain_one_gold_buy"), new OnMsgBoxClkCallBack(CWishFountainMgr.GetInstance().OnGetDrawAward), cDataArray);
		}
	}

	private void OnGoldDrawTenCallBack()
	{
		CDataArray cDataArray = new CDataArray();
		cDataArray.Push(1);
		cDataArray.Push(5);
		CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel, CTextHelp.GetInstance().GetText("WishFountain_ten_gold_buy"), new OnMsgBoxClkCallBack(CWishFountainMgr.GetInstance().OnGetDrawAward), cDataArray);
	}

	private void OnDiamondDrawOnceCallBack()
	{
		CDataArray cDataArray = new CDataArray();
		cDataArray.Push(2);
		cDataArray.Push(4);
		if (this.m_uiDiamondDraw.IsFree())
		{
			CWishFountainMgr.GetInstance().OnGetDrawAward(true, cDataArray);
		}
		else
		{
			CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel, CTextHelp.GetInstance().GetText("WishFountain_one_diamond_buy"), new OnMsgBoxClkCallBack(CWishFountainMgr.GetInstance().OnGetDrawAward), cDataArray);
		}
	}

	private void OnDiamondDrawTenCallBack()
	{
		string message = string.Empty;
		CDrawItemData drawData = CWishFountainMgr.GetInstance().GetDrawData();
		if (drawData != null)
		{
			// Same discounted price as RewardWnd: diamondTotalPrice × diamondDiscount / 10 in
			// integer arithmetic.
			message = string.Format(CTextHelp.GetInstance().GetText("WishFountain_ten_diamond_buy"), drawData.diamondTotalPrice * drawData.diamondDiscount / 10);
		}
		CDataArray cDataArray = new CDataArray();
		cDataArray.Push(2);
		cDataArray.Push(6);
		CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel, message, new OnMsgBoxClkCallBack(CWishFountainMgr.GetInstance().OnGetDrawAward), cDataArray);
	}

	/// <summary>
	/// uiLendgeItem.OnClickItem calls this by name. The window is activated before SendMessage
	/// because Unity does not deliver messages to inactive objects.
	/// </summary>
	private void OnOpenItemDetailWnd(int config_id)
	{
		this.m_DetailWnd.gameObject.SetActive(true);
		this.m_DetailWnd.SendMessage("OnInit", config_id, SendMessageOptions.DontRequireReceiver);
	}

	private void OpenDisplay()
	{
		this.m_uiDisplay.gameObject.SetActive(true);
		// Reaches uiItemDisplay.OnInit, which builds the legend list or requests its data.
		this.m_uiDisplay.SendMessage("OnInit", SendMessageOptions.DontRequireReceiver);
	}
}
