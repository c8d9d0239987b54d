/*
 * Drives the contribution-shop page: a list of two-item rows, a buy confirmation panel, a detail
 * window and the player's contribution label. SetPreData sizes the list once, to half the item
 * total rounded up, and blanks every row. Refresh then fills row i with items 2i and 2i+1 from
 * ContriShopManager. Scrolling past 75% asks for the next 20 items while fewer than the total are
 * loaded. s_instance is set in Start and cleared in OnDestroy, so GetInstance returns null before
 * Start and after destruction. Update polls the main role's GuildContribute property.
 */
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using ZaldaDor;
using UnityEngine;

public class uiContriShop : MonoBehaviour
{
    public UILabel mMyContri;
    public GameObject mDetail;
    public GameObject mBuyConfim;
    public DMListView mDMListViewContri;
    private static uiContriShop s_instance = null;
    /// <summary>
    /// Set by the first SetPreData call, so later calls only update the total and the contribution
    /// without resizing the list.
    /// </summary>
    private bool mPredataSet;
    /// <summary>
    /// Index of the last loaded item, taken in Refresh; the next page request starts just after it.
    /// </summary>
    private int mRequestIndex;
    private int mTotalCount;
    public UITexture mBuyTexture;
    public int mBuyId;
    public int mBuyNum;
    public UILabel mLabelBuyNum;
    public UILabel mLabelBuyName;
    public UILabel mLabelContri;
    public UILabel mLabelPrice;
    private int mCon;

    public uiContriShop()
    {
    }

    public static uiContriShop GetInstance()
    {
        return s_instance;
    }

    public void OnPageHide()
    {
        CChatManager.GetInstance().SetOpenChatBtnVisible(true);
    }

    public void OnPageShow()
    {
        CChatManager.GetInstance().SetOpenChatBtnVisible(false);
    }

    private void OnClickBuy()
    {
        this.mBuyConfim.SetActive(false);
        ContriShopManager.GetInstance().RequestBuy(this.mBuyId);
    }

    private void OnClickCallBack(bool bConfirmed, CDataArray userData)
    {
        // Puts back the centre pivot that OnClickHelp switched to Left for the help text.
        CMsgBoxControl.GetInstance().SetPivot(UIWidget.Pivot.Center);
    }

    private void OnClickHelp()
    {
        CMsgBoxControl.GetInstance().SetPivot(UIWidget.Pivot.Left);
        string text = CTextHelp.GetInstance().GetText("contri_help_1");
        // The help text is four localized lines joined with CRLF.
        text = text + "\r\n";
        text = text + CTextHelp.GetInstance().GetText("contri_help_2");
        text = text + "\r\n";
        text = text + CTextHelp.GetInstance().GetText("contri_help_3");
        text = text + "\r\n";
        text = text + CTextHelp.GetInstance().GetText("contri_help_4");
        CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_Confirm, text, new OnMsgBoxClkCallBack(this.OnClickCallBack));
    }

    private void OnClkReturn()
    {
        Camera uICamera = IHelp.GetUICamera();
        if (null != uICamera)
        {
            // Undoes the SetWatchReturnObj registration made in SetPreData before leaving for the
            // guild page.
            uICamera.transform.SendMessage("ClearWatchReturnObj", SendMessageOptions.DontRequireReceiver);
        }
        CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_Guild);
    }

    private void OnCloseBuy()
    {
        this.mBuyConfim.SetActive(false);
    }

    private void OnDestroy()
    {
        s_instance = null;
    }

    private void OnScrollPosChanged(float fValue)
    {
        // Worked case: with 30 items loaded and 50 in total, mRequestIndex is 29, so items 30 to
        // 49 are requested.
        if (fValue > 0.75)
        {
            int count = ContriShopManager.GetInstance().GetCount();
            if (count < this.mTotalCount)
            {
                ContriShopManager.GetInstance().RequestNewData((this.mRequestIndex + 1), (this.mRequestIndex + 20));
            }
        }
    }

    public void Refresh()
    {
        int num = this.mDMListViewContri.GetCount();
        // Equals -1 when nothing has loaded yet, so the first scroll request would start at 0.
        this.mRequestIndex = ContriShopManager.GetInstance().GetCount() - 1;
        for (int i = 0; i < num; i++)
        {
            // Row i gets items 2i and 2i+1; for example, row 3 gets items 6 and 7. A null from
            // GetData hides that slot.
            int num3 = i * 2;
            int num4 = (i * 2) + 1;
            ContriShopItemData data = ContriShopManager.GetInstance().GetData(num3);
            ContriShopItemData data2 = ContriShopManager.GetInstance().GetData(num4);
            Transform child = this.mDMListViewContri.GetChild(i);
            child.GetComponent<ContriShopCell>().Init(data, data2);
        }
    }

    public void SetPreData(int totalCount, int con)
    {
        this.mCon = con;
        this.mMyContri.text = con.ToString();
        this.mTotalCount = totalCount;
        if (!this.mPredataSet)
        {
            int index = 0;
            // Rounds up: 7 items need 4 rows, the last one holding a single item; 8 items need 4
            // full rows.
            if ((totalCount % 2) == 0)
            {
                index = totalCount / 2;
            }
            else
            {
                index = (totalCount / 2) + 1;
            }
            this.mDMListViewContri.SetCount(index);
            for (int i = 0; i < index; i++)
            {
                Transform child = this.mDMListViewContri.GetChild(i);
                // Rows stay blank until Refresh fills them with loaded data.
                child.GetComponent<ContriShopCell>().Init(null, null);
            }
            this.mDMListViewContri.MoveToBegin();
            this.mPredataSet = true;
            Camera uICamera = IHelp.GetUICamera();
            if (null != uICamera)
            {
                // The UI camera is told about this page; OnClkReturn clears the registration
                // again.
                uICamera.transform.SendMessage("SetWatchReturnObj", base.gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void ShowBuy(int id, int num, Texture texture, string name, int contri)
    {
        this.mBuyConfim.SetActive(true);
        this.mBuyId = id;
        this.mBuyTexture.mainTexture = texture;
        this.mBuyNum = num;
        this.mLabelBuyNum.text = num.ToString();
        this.mLabelContri.text = contri.ToString();
        this.mLabelBuyName.text = string.Format(CTextHelp.GetInstance().GetText("contri_shop_buy"), name);
        this.mLabelPrice.text = CTextHelp.GetInstance().GetText("WndShop_dressOnePrice");
    }

    public void ShowDetail(int id)
    {
        this.mDetail.SetActive(true);
        this.mDetail.GetComponent<DetailWnd>().SetAboutAvatar(false);
        this.mDetail.GetComponent<DetailWnd>().SetDetail(id);
    }

    private void Start()
    {
        s_instance = this;
    }

    private void Update()
    {
        int num = IHelp.GetMainRole().GetNetProperty().GetInt("GuildContribute", 0);
        // -1 is shown as zero contribution.
        if (num == -1)
        {
            num = 0;
        }
        // The label and ContriShopManager.MyContri are written only when the value changes.
        // MyContri is what the cells compare prices against.
        if (this.mCon != num)
        {
            this.mCon = num;
            this.mMyContri.text = num.ToString();
            ContriShopManager.GetInstance().MyContri = this.mCon;
        }
    }
}
