/*
 * Shows the shopping cart's total price and a list of cart rows, and drives checkout through
 * confirm dialogs. Update polls the cart manager every frame and caches the gold total, diamond
 * total and item count, so the label and list are rebuilt only when a value changes. OnClkBuy
 * compares those cached totals with the role's balances. It then pushes either a recharge prompt
 * or a purchase confirmation. The static result handlers send the purchase request or open the
 * recharge page, and clear the cart.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;

public class ScenePersonalWndShopCart : MonoBehaviour
{
    public UILabel m_LabelTotalPrice = null;//总价	
    public DMListView m_ListView = null;//ListView

    private int m_MyGold;//用户金币
    private int m_NeedGold;//所需金额
    private int m_MyDiamond;//用户钻石
    private int m_NeedDiamond;//所需钻石
    private int m_LastCount;//最后的所购物品数量

    private void Awake()
    {
        // Starting at -1 means the first Update differs from any other total and writes the label.
        // A count of 0 means an empty cart triggers no list rebuild on the first frame.
        m_NeedGold = -1;
        m_LastCount = 0;
    }

    // 显示
    public void OnPageShow()
    {
       
    }

    // 隐藏
    public void OnPageHide()
    {
        
    }

    private void Update()
    {
        //总金额
        if (m_NeedGold != CShopCartManager.GetInstance().GetTotalPrice())
        {
            m_NeedGold = CShopCartManager.GetInstance().GetTotalPrice();
            m_LabelTotalPrice.GetComponent<UILabel>().text = CMiscHelp.ToCacheFormat(m_NeedGold);
        }

        //钻石
        if (m_NeedDiamond != CShopCartManager.GetInstance().GetTotalDiamond())
        {
            m_NeedDiamond = CShopCartManager.GetInstance().GetTotalDiamond();
        }

        //如果所购商品数量有变化，则需要刷新ListView
        int cnt = CShopCartManager.GetInstance().GetCount();
        if (m_LastCount != cnt)
        {
            m_LastCount = cnt;

            // Three cart items share one list row, so this is a rounded-up division: 7 items give
            // (6/3)+1 = 3 rows. When the count drops to 0, integer division truncates -1/3 to 0,
            // which leaves one row.
            int newCount = (cnt - 1) / 3 + 1;
            m_ListView.SetCount(newCount);

            // Each row whose child carries the group component is told its index, so it can pick
            // its own three cart items.
            for (int i = 0; i < newCount; ++i)
            {
                Transform t = m_ListView.GetChild(i);
                ScenePersonalShopCartItemGroup it = null != t ?
                    t.GetComponent<ScenePersonalShopCartItemGroup>() : null;
                if (null != it)
                {
                    it.SetIndexVal(i);
                }
            }
        }
    }

    //得到确认结果
    public static void OnMsgClkResult(bool bConfirmed, CDataArray userData)
    {
        if (bConfirmed == false) return;

        //发送- 购买商品（批量）
        CDataArray data = new CDataArray();
        // The payload is these two leading values followed by one triple per cart item, so two
        // items give 2 + 6 = 8 pushed values.
        data.Push(927);
        data.Push(0);//创建新的购物单
        for (int i = 0, count = CShopCartManager.GetInstance().GetCount(); i < count; ++i)
        {
            data.Push(CShopCartManager.GetInstance().GetItem(i).itemServerID);
            data.Push(CShopCartManager.GetInstance().GetItem(i).itemAmount);
            data.Push(CShopCartManager.GetInstance().GetItem(i).itemLife);
        }
        // The cart is cleared only after the payload is built, because the loop reads the items
        // straight from the cart.
        data.Flush();

        //清空购物车
        CShopCartManager.GetInstance().Clear();
    }

    public static void OnBuyDressResult(bool bConfirmed, CDataArray userData)
    {
        if (!bConfirmed) return;

        // Reads userData positions 0 to 2 and falls back to 0 when a value is absent. This handler
        // passes true as the first argument, where OnBuyToolResult passes false.
        CShopManager.GetInstance().SendBuyRequestToServer(true, userData.GetInt(0, 0), userData.GetInt(1, 0), userData.GetInt(2, 0));
        CShopCartManager.GetInstance().Clear();
    }
	
	public static void OnBuyToolResult(bool bConfirmed, CDataArray userData)
	{		
		if( bConfirmed)
		{
			CShopManager.GetInstance().SendBuyRequestToServer(false, userData.GetInt(0, 0), userData.GetInt(1, 0), userData.GetInt(2, 0));
			CShopCartManager.GetInstance().Clear();
		}
        else
        {
            // On cancel, the amount window is reopened unless userData holds a sixth entry equal
            // to 0. Six entries with [5] = 0 skip it, while five entries always reopen it.
            bool bShowAmountWnd = true;
            if (userData.GetCount() > 5 && userData.GetInt(5, 0) == 0)
            {
                bShowAmountWnd = false;
            }
            
            if (bShowAmountWnd)
            {
                ScenePersonalWndShop sceneShopWnd = ScenePersonalWndShop.GetInstance();
                if (null != sceneShopWnd)
                {
                    sceneShopWnd.OnOpenAmountWnd();
                }
            }
        }
	}
		
	public static void OnRechargeMsgClkResult( bool bConfirmed, CDataArray userData)
	{
		//对确认按钮的响应
		if ( !bConfirmed)
		{
			//对取消按钮的响应
			return;
		}

        // The recharge page opens only when the currency manager allows a diamond action;
        // otherwise the confirmation does nothing.
        if (!CurrencyGetManager.CanDo(enumCurrencyType.DIAMOND))
        {
            return;
        }

        //钻石不足跳转到充值       
        CInputStatistics.Increase( SIT.AddDiamond);
		CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_Recharge);
	}

    /// <summary>
    /// m_NeedGold and m_NeedDiamond are the values cached by the last Update, not a fresh read of
    /// the cart.
    /// </summary>
    private void OnClkBuy()
    {
        int count = CShopCartManager.GetInstance().GetCount();
        if (0 >= count)
            return;

        //金龙玉
        m_MyGold = IHelp.GetMainRole().GetNetProperty().GetInt("GCash", 0);
        //钻石
        m_MyDiamond =  IHelp.GetMainRole().GetNetProperty().GetInt("DCash", 0);

        //金币或钻石任一不足时提示充值
        if (m_NeedGold > m_MyGold || m_NeedDiamond > m_MyDiamond)
        {
            // A shortfall in either currency alone is enough to show the recharge prompt instead
            // of the purchase confirmation.
            CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel,
			CTextHelp.GetInstance().GetText("not_enough_money_please_recharge"),
            OnRechargeMsgClkResult, null);
			return;
        }

        //弹出MsgBox弹出窗口: “确认是否花费30元购买27件商品？”
        string msgBoxString = CTextHelp.GetInstance().GetText("ShopCartBuy_With_Gold_Diamond");
        // Fills the template's two placeholders, the gold total first and the diamond total
        // second.
        msgBoxString = string.Format(msgBoxString, m_NeedGold.ToString(), m_NeedDiamond.ToString());
        CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel,
        msgBoxString, OnMsgClkResult, null);
    }
}
