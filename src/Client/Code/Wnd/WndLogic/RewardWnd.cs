/*
 * Shows the result of a wish fountain draw. OnOpenWnd reads the draw type and rewarded items from
 * a CDataArray message, fills either the single reward slot or the list of slots, and sets price
 * text, currency icon and buttons for that type. For ten-draw types the list slots start hidden,
 * and Update reveals them one at a time through onPlayAnim, enabling the ten and share buttons
 * only at the end. The "again" buttons build a two-int request and route it through a confirm box
 * to CWishFountainMgr.OnGetDrawAward, the same handler the fountain window uses.
 */
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Plugin;
using ZaldaDor.Logic;
using UnityEngine;

public class RewardWnd : MonoBehaviour
{
	public Transform m_uiRoot;

	public uiRewardItem m_rewardItem;

	public uiRewardItem[] m_rewardItemList;

	public Transform m_uiOneRoot;

	public Transform m_uiTenRoot;

	public UISprite m_CashIcon;

	public UILabel m_price;

	public GameObject m_oneBtn;

	public GameObject m_tenBtn;

	public GameObject m_shareBtn;

	public UISprite m_MarkCorner;

	/// <summary>
	/// Set by OnOpenWnd from message slot 2, and every other method branches on it. For types
	/// outside the four handled ones, OnOpenWnd leaves the buttons and price as they were.
	/// </summary>
	private LotteryType m_RewardType;

	private bool m_bIsAnim;

	/// <summary>
	/// Milliseconds accumulated since the reveal animation started, seeded with one frame's
	/// deltaTime.
	/// </summary>
	private float m_bChangeTimeLabor;

	/// <summary>
	/// Index of the next list slot to reveal; it equals m_rewardItemList.Length once all slots are
	/// shown.
	/// </summary>
	private int m_animIndex;

	private void Awake()
	{
		this.m_bIsAnim = false;
		this.m_animIndex = 0;
	}

	private void Start()
	{
	}

	private void Update()
	{
		this.onPlayAnim();
		// Re-read every frame so the corner follows the manager's current diamondDiscount. A value
		// of 10 or more hides the corner; for example, 8 shows the sprite discount8.
		if (LotteryType.LOTTERY_TYPE_TEN_DCASH == this.m_RewardType)
		{
			CDrawItemData drawData = CWishFountainMgr.GetInstance().GetDrawData();
			if (drawData != null)
			{
				if (drawData.diamondDiscount >= 10)
				{
					this.m_MarkCorner.gameObject.SetActive(false);
				}
				else
				{
					this.m_MarkCorner.gameObject.SetActive(true);
					this.m_MarkCorner.spriteName = "discount" + drawData.diamondDiscount;
				}
			}
		}
	}

	public void OnOpenWnd(CDataArray msg)
	{
		// Hidden first, so only OnFreshWnd's single-item path turns it back on.
		this.m_uiOneRoot.gameObject.SetActive(false);
		// Slot 2 holds the draw type; slots 4 onward are read by OnFreshWnd.
		this.m_RewardType = (LotteryType)msg.GetInt(2, 0);
		this.OnFreshWnd(msg);
		this.m_uiRoot.gameObject.SetActive(true);
		if (LotteryType.LOTTERY_TYPE_GCASH == this.m_RewardType)
		{
			this.m_CashIcon.spriteName = "Gold";
			this.m_price.text = CTextHelp.GetInstance().GetText("WishFountain_gold_onePrice");
			this.m_oneBtn.SetActive(true);
			this.m_tenBtn.SetActive(false);
		}
		else if (LotteryType.LOTTERY_TYPE_DCASH == this.m_RewardType)
		{
			this.m_CashIcon.spriteName = "icon_diamond";
			this.m_price.text = CTextHelp.GetInstance().GetText("WishFountain_diamond_onePrice");
			this.m_oneBtn.SetActive(true);
			this.m_tenBtn.SetActive(false);
		}
		else if (LotteryType.LOTTERY_TYPE_TEN_GCASH == this.m_RewardType)
		{
			this.m_CashIcon.spriteName = "Gold";
			this.m_price.text = CTextHelp.GetInstance().GetText("WishFountain_gold_tenPrice");
			this.m_oneBtn.SetActive(false);
			this.m_tenBtn.SetActive(false);
			this.m_shareBtn.SetActive(false);
			// All slots are hidden and the animation restarts from index 0, so items pop in one by
			// one; the buttons appear only when onPlayAnim finishes.
			this.onHideListWnd();
			this.m_bIsAnim = true;
			this.m_animIndex = 0;
			this.m_bChangeTimeLabor = Time.deltaTime * 1000f;
			this.m_MarkCorner.gameObject.SetActive(true);
			// The gold ten-draw corner always shows the fixed discount9 sprite, unlike the diamond
			// case below, which follows the draw data.
			this.m_MarkCorner.spriteName = "discount9";
		}
		else if (LotteryType.LOTTERY_TYPE_TEN_DCASH == this.m_RewardType)
		{
			this.m_CashIcon.spriteName = "icon_diamond";
			this.m_price.text = CTextHelp.GetInstance().GetText("WishFountain_diamond_tenPrice");
			this.m_oneBtn.SetActive(false);
			this.m_tenBtn.SetActive(false);
			this.m_shareBtn.SetActive(false);
			this.onHideListWnd();
			this.m_bIsAnim = true;
			this.m_animIndex = 0;
			this.m_bChangeTimeLabor = Time.deltaTime * 1000f;
			CDrawItemData drawData = CWishFountainMgr.GetInstance().GetDrawData();
			if (drawData != null)
			{
				if (drawData.diamondDiscount >= 10)
				{
					this.m_MarkCorner.gameObject.SetActive(false);
				}
				else
				{
					this.m_MarkCorner.gameObject.SetActive(true);
					this.m_MarkCorner.spriteName = "discount" + drawData.diamondDiscount;
				}
			}
		}
	}

	/// <summary>
	/// Reveals at most one slot per frame, each once the elapsed time reaches 50 ms times its
	/// index. At about 16.7 ms per frame, slot 3 appears once roughly 150 ms have accumulated.
	/// After the last slot, the next frame stops the animation and shows the ten and share buttons.
	/// </summary>
	private void onPlayAnim()
	{
		if (!this.m_bIsAnim)
		{
			return;
		}
		this.m_bChangeTimeLabor += Time.deltaTime * 1000f;
		int step = (int)(this.m_bChangeTimeLabor / 50f);
		if (step >= this.m_animIndex)
		{
			if (this.m_animIndex >= this.m_rewardItemList.Length)
			{
				this.m_bIsAnim = false;
				this.m_tenBtn.SetActive(true);
				this.m_shareBtn.SetActive(true);
				return;
			}
			this.m_rewardItemList[this.m_animIndex].gameObject.SetActive(true);
			this.m_animIndex++;
		}
	}

	private void onHideListWnd()
	{
		for (int i = 0; i < this.m_rewardItemList.Length; i++)
		{
			this.m_rewardItemList[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Slot 4 is the item count, followed by four ints per item (the id and three arguments). A
	/// count of 1 fills m_rewardItem, a count equal to the list length fills every slot, and any
	/// other count shows nothing. Each item shown is passed to CShopManager.UpdataShopItemState.
	/// </summary>
	private void OnFreshWnd(CDataArray msg)
	{
		int index = 4;
		int count = msg.GetInt(index++, 0);
		if (count < 1)
		{
			return;
		}
		bool isClothing = false;
		if (count == 1)
		{
			int itemId = msg.GetInt(index++, 0);
			int itemArg1 = msg.GetInt(index++, 0);
			int itemArg2 = msg.GetInt(index++, 0);
			int itemArg3 = msg.GetInt(index++, 0);
			this.m_rewardItem.OnInitData(itemId, itemArg1, itemArg2, itemArg3);
			this.m_uiOneRoot.gameObject.SetActive(true);
			CShopManager.GetInstance().UpdataShopItemState(itemId, true);
			isClothing = CShopManager.IsClothing(itemId);
		}
		else if (count == this.m_rewardItemList.Length)
		{
			for (int i = 0; i < count; i++)
			{
				if (this.m_rewardItemList[i] != null)
				{
					int itemId = msg.GetInt(index++, 0);
					int itemArg1 = msg.GetInt(index++, 0);
					int itemArg2 = msg.GetInt(index++, 0);
					int itemArg3 = msg.GetInt(index++, 0);
					this.m_rewardItemList[i].OnInitData(itemId, itemArg1, itemArg2, itemArg3);
					CShopManager.GetInstance().UpdataShopItemState(itemId, true);
					isClothing |= CShopManager.IsClothing(itemId);
				}
			}
			this.m_uiTenRoot.gameObject.SetActive(true);
		}
		if (isClothing)
		{
			// Pushed once per message, however many clothing items it held.
			CSignsManager.GetInstance().PushSigns(6, 21);
		}
	}

	/// <summary>
	/// Repeats a single draw of the current type behind a confirm box, using the same pushed pair
	/// that WishFountainWnd sends for that draw. Other types do nothing.
	/// </summary>
	public void OnOnceAgain()
	{
		CDataArray cDataArray = new CDataArray();
		if (LotteryType.LOTTERY_TYPE_GCASH == this.m_RewardType)
		{
			cDataArray.Push(1);
			cDataArray.Push(3);
			CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel, CTextHelp.GetInstance().GetText("WishFountain_one_gold_buy"), new OnMsgBoxClkCallBack(CWishFountainMgr.GetInstance().OnGetDrawAward), cDataArray);
		}
		else if (LotteryType.LOTTERY_TYPE_DCASH == this.m_RewardType)
		{
			cDataArray.Push(2);
			cDataArray.Push(4);
			CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel, CTextHelp.GetInstance().GetText("WishFountain_one_diamond_buy"), new OnMsgBoxClkCallBack(CWishFountainMgr.GetInstance().OnGetDrawAward), cDataArray);
		}
	}

	public void OnTenTimeAgain()
	{
		CDataArray cDataArray = new CDataArray();
		if (LotteryType.LOTTERY_TYPE_TEN_GCASH == this.m_RewardType)
		{
			cDataArray.Push(1);
			cDataArray.Push(5);
			CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel, CTextHelp.GetInstance().GetText("WishFountain_ten_gold_buy"), new OnMsgBoxClkCallBack(CWishFountainMgr.GetInstance().OnGetDrawAward), cDataArray);
		}
		else if (LotteryType.LOTTERY_TYPE_TEN_DCASH == this.m_RewardType)
		{
			// The prompt's price is the discounted total in integer arithmetic, e.g. 2800 × 8 / 10
			// = 2240. Without draw data, the box is still pushed but with no formatted price.
			string message = string.Empty;
			CDrawItemData drawData = CWishFountainMgr.GetInstance().GetDrawData();
			if (drawData != null)
			{
				message = string.Format(CTextHelp.GetInstance().GetText("WishFountain_ten_diamond_buy"), drawData.diamondTotalPrice * drawData.diamondDiscount / 10);
			}
			cDataArray.Push(2);
			cDataArray.Push(6);
			CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel, message, new OnMsgBoxClkCallBack(CWishFountainMgr.GetInstance().OnGetDrawAward), cDataArray);
		}
	}

	/// <summary>
	/// Hides both result roots and the outer root; OnOpenWnd re-shows only the roots its message
	/// needs.
	/// </summary>
	public void OnCloseCallBack()
	{
		this.m_uiOneRoot.gameObject.SetActive(false);
		this.m_uiTenRoot.gameObject.SetActive(false);
		this.m_uiRoot.gameObject.SetActive(false);
	}

	public void OnShareClick()
	{
		// Picks Share_3 when the one-draw button is not active in the hierarchy (after ten-draw
		// results, or when any parent is hidden), and Share_2 otherwise.
		string message = (!this.m_oneBtn.activeInHierarchy) ? CTextHelp.GetInstance().GetText("Share_3") : CTextHelp.GetInstance().GetText("Share_2");
		CShareApi.GetInstance().ScreenShotShare(message);
	}
}
