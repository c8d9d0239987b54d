/*
 * Shows the gift list held by CGiftListWnd. OnPageShow builds one uiActivityGiftCelll per gift,
 * scrolls to the start and shows the accept button only in confirm mode. The buttons forward to
 * CGiftListWnd, and OnPageHide clears its data and hides the view.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiActivityGiftList : MonoBehaviour
{
    public UILabel          m_uiTitle;
    public GameObject       m_uiButton;
    public DMListView       m_uiGiftList;

	// Use this for initialization
	void Start()
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
	}

    public void  OnPageShow()
    {
        CMiscHelp.SetAvatarVisible(false);
        this.gameObject.SetActive(true);

        CAwardItem[] giftList = CGiftListWnd.GetInstance().GiftArray;
        // With no gift array the view is shown, but the list, title and button are left as they
        // were.
        if (null == giftList)
            return;

        // The list is reset and sized to the gift count, so child i is initialised from gift i.
        m_uiGiftList.Reset();
        m_uiGiftList.SetCount(giftList.Length);
        for (int i = 0; i < giftList.Length; i++)
        {
            uiActivityGiftCelll uiCell = m_uiGiftList.GetChild(i).GetComponent<uiActivityGiftCelll>();
            uiCell.Init(giftList[i].ConfigId, giftList[i].Amount, giftList[i].Valid);
        }

        m_uiGiftList.MoveToBegin();

        m_uiTitle.text = CGiftListWnd.GetInstance().GiftListDesc;
        m_uiButton.SetActive(CGiftListWnd.GetInstance().WndMode == enumGiftListMode.enumGiftList_Confirm);
    }
    public void OnPageHide()
    {
        // Clears the stored gifts on hide, so the next show needs new data.
        CGiftListWnd.GetInstance().ClearData();
        this.gameObject.SetActive(false);
    }

    void OnAcceptGifts()
    {
        CGiftListWnd.GetInstance().OnAcceptAward();
    }

    void OnCloseWnd()
    {
        CGiftListWnd.GetInstance().CloseGiftListWnd();
    }
}
