/*
 * Runs the quick-buy window. OnInit shows the player's GCash and DCash balances and puts "???" in
 * the not-enough totals. Update redraws those balances when they change. When shopQuickBuyManager
 * reports a change, Update clears the flag, computes both totals, picks the enough or not-enough
 * label for each, resizes the list and fills every row; an empty cart shows a hint and closes
 * instead. Buying asks for confirmation first. On confirm, a CDataArray with every item is built
 * and flushed, then the window closes, clears its list and tells the shop root.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;


public class ScenePersonalShopQuickBuy : MonoBehaviour
{

    public DMListView   m_uiListView;
    public UILabel      m_labelMyGold;
    public UILabel      m_labelMyDiamond;
    public UILabel      m_labelGoldTotalEnough;
    public UILabel      m_labelGoldTotalNotEnough;
    public UILabel      m_labelDiamondTotalEnough;
    public UILabel      m_labelDiamondTotalNotEnough;
    public GameObject   m_buyBtn; 
    public GameObject   m_ShopRoot;

    /// <summary>
    /// Cached balances, so labels redraw only when the property differs. Awake sets only gold to
    /// -1, forcing the first gold redraw; the diamond cache starts at the field default of 0.
    /// </summary>
    private int m_myGoldOld; 
    private int m_myDiamondOld;

    void Awake()
    {
        m_myGoldOld = -1;
    }

    void OnInit()
    {
        m_myGoldOld = ZaldaDor.IHelp.GetMainRole().GetNetProperty().GetInt("GCash", 0);
        m_labelMyGold.text = CMiscHelp.ToCacheFormat(m_myGoldOld);
        m_myDiamondOld = ZaldaDor.IHelp.GetMainRole().GetNetProperty().GetInt("DCash", 0);
        m_labelMyDiamond.text = CMiscHelp.ToCacheFormat(m_myDiamondOld);

        m_labelGoldTotalNotEnough.gameObject.SetActive(true);
        // Placeholders shown in the not-enough style until the first cart change.
        m_labelGoldTotalNotEnough.text = "???";
        m_labelDiamondTotalNotEnough.gameObject.SetActive(true);
        m_labelDiamondTotalNotEnough.text = "???";
        m_labelGoldTotalEnough.gameObject.SetActive(false);
        m_labelDiamondTotalEnough.gameObject.SetActive(false);
        m_buyBtn.SetActive(true);
    }
	

	void Update () 
    {
	    int curCash = ZaldaDor.IHelp.GetMainRole().GetNetProperty().GetInt("GCash", 0);
        if(curCash != m_myGoldOld)
        {
            m_myGoldOld = curCash;
            m_labelMyGold.text = CMiscHelp.ToCacheFormat(m_myGoldOld);
        }
        int curDiamond = ZaldaDor.IHelp.GetMainRole().GetNetProperty().GetInt("DCash", 0);
        if (curDiamond != m_myDiamondOld)
        {
            m_myDiamondOld = curDiamond;
            m_labelMyDiamond.text = CMiscHelp.ToCacheFormat(m_myDiamondOld);
        }
	
        //检查数据是否有变化
        if(shopQuickBuyManager.GetInstance().IfChanged())
        {
            // Cleared first so the rebuild below happens once per change.
            shopQuickBuyManager.GetInstance().SetChanged(false);
            int totalPrice = shopQuickBuyManager.GetInstance().GetTotalPrice();
            int totalDiamond = shopQuickBuyManager.GetInstance().GetTotalDiamond();
            // Both totals non-positive and no items means the cart is empty. The return skips the
            // label and list updates.
            if (totalPrice <= 0 && totalDiamond <= 0 && shopQuickBuyManager.GetInstance().GetBuyItemCount() == 0)
            {
                CMsgManager.GetInstance().PushHintUseTextHelp("ShopQuickBuyNone",true);
                OnClkClose();
                return;
            }
            // Compared with the balance read this frame: a total of 500 against 400 gold shows 500
            // in the not-enough label. This runs only on cart changes, so a balance change alone
            // does not flip these labels.
            if (totalPrice <= curCash)
            {
                m_labelGoldTotalEnough.gameObject.SetActive(true);
                m_labelGoldTotalEnough.text = totalPrice.ToString();
                m_labelGoldTotalNotEnough.gameObject.SetActive(false);
            }
            else
            {
                m_labelGoldTotalNotEnough.gameObject.SetActive(true);
                m_labelGoldTotalNotEnough.text = totalPrice.ToString();
                m_labelGoldTotalEnough.gameObject.SetActive(false);
            }
            if (totalDiamond <= curDiamond)
            {
                m_labelDiamondTotalEnough.gameObject.SetActive(true);
                m_labelDiamondTotalEnough.text = totalDiamond.ToString();
                m_labelDiamondTotalNotEnough.gameObject.SetActive(false);
            }
            else
            {
                m_labelDiamondTotalNotEnough.gameObject.SetActive(true);
                m_labelDiamondTotalNotEnough.text = totalDiamond.ToString();
                m_labelDiamondTotalEnough.gameObject.SetActive(false);
            }
            int count = shopQuickBuyManager.GetInstance().GetBuyItemCount();

            // The count is set before filling so child i exists; children without the row
            // component are skipped.
            m_uiListView.SetCount(count);
            for (int i = 0; i < count; ++i )
            {
                stBuyItemData data = shopQuickBuyManager.GetInstance().GetBuyItemPtr(i);
                ScenePersonalShopQuickBuyItem item = m_uiListView.GetChild(i).GetComponent<ScenePersonalShopQuickBuyItem>();
                if(null != item)
                {
                    item.SetItemInfo(data.m_modelID, data.m_nGcash, data.m_nDiamond);
                }
            }
           
        }

	}
    public void OnMsgClkResult(bool bConfirmed, CDataArray userData)
    {
        // Two header values, 927 then 1, are pushed, then three values per item in list order:
        // model ID, 1, 999. Flush is called only after every item is pushed. A cancel does
        // nothing.
        if (bConfirmed)
        {
            CDataArray data = new CDataArray();
            data.Push(927);
            data.Push (1);
            int count = shopQuickBuyManager.GetInstance().GetBuyItemCount();
            for(int i = 0;i < count;i++)
            {
                stBuyItemData itemData = shopQuickBuyManager.GetInstance().GetBuyItemPtr(i);
                data.Push(itemData.m_modelID);
                data.Push(1);
                data.Push(999);
            }
            data.Flush();
            // Hidden after a confirmed buy; OnInit shows it again.
            m_buyBtn.SetActive(false);

            OnClkClose();
        }
    }

    public void OnClkBuy()
    {
        string textMessage = CTextHelp.GetInstance().GetText("ShopQuickBuy");
        // The gold total fills {0} and the diamond total fills {1} of the confirmation text.
        textMessage = string.Format(textMessage, shopQuickBuyManager.GetInstance().GetTotalPrice().ToString(), shopQuickBuyManager.GetInstance().GetTotalDiamond().ToString());
        CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_ConfirmCancel, textMessage, OnMsgClkResult, null); 
    }





    void OnClkClose()
    {
        m_uiListView.SetCount(0);
        // DontRequireReceiver keeps this from failing when the shop root has no handler for this
        // message.
        m_ShopRoot.SendMessage("OnCallCloseQuickBuyWnd", SendMessageOptions.DontRequireReceiver);
        gameObject.SetActive(false);
    }
}
