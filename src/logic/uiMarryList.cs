/*
 * Two-tab screen listing rooms and bless entries. The room tab has three row cells of three items
 * each. Init only stores the list, and Update fills the cells when CMarryListManager raises
 * MarryChanged. Scrolling near either end asks the manager for the previous or next page and
 * disables dragging, which Update turns back on once IsDataReady is true. InitBless fills the
 * bless tab directly, and BlessChanged triggers a refresh while that tab is shown.
 */
using UnityEngine;
using System.Collections;
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using System.Collections.Generic;
using ZaldaDor.Logic;

public class uiMarryList : MonoBehaviour
{
    public GameObject mBtnList;
    public GameObject mBtnBless;

    public GameObject mBtnApply;

    public GameObject mContainerMarryList;
    public GameObject mContainerBlessList;

    /// <summary>
    /// Current tab: 0 for the room list, 1 for the bless list; it starts on the room list.
    /// </summary>
    int page = 0;

    public DMListView mDMListViewMarry;

    public DMListView mDMListViewBless;
    List<MarryListItemData> dataList;

    public void Init(List<MarryListItemData> dataList)
    {
        mDMListViewMarry.DeleteAll();
        // Always three rows; SetMarryListInfo places at most nine items into them.
        mDMListViewMarry.SetCount(3);
        this.dataList = dataList;
    }

    public void InitBless(List<BlessListData> data)
    {
        mDMListViewBless.DeleteAll();
        mDMListViewBless.SetCount(data.Count);
        for (int i = 0; i < data.Count; i++)
        {
            mDMListViewBless.GetChild(i).GetComponent<BlessListCell>().Init(data[i]);
        }
        mDMListViewBless.MoveToBegin();
    }

    void OnScrollPosChanged(float fValue)
    {
        // Below 0.03 counts as the start of the scroll range and above 0.75 as the end; drag stays
        // off until Update sees IsDataReady, so further drags send no extra page requests
        // meanwhile.
        if (fValue < 0.03)
        {
            CMarryListManager.GetInstance().RequestRoomPage(CMarryListManager.GetInstance().CurPage - 1);
            mDMListViewMarry.EnableDrag(false);
        }
        else if (fValue > 0.75)
        {
            CMarryListManager.GetInstance().RequestRoomPage(CMarryListManager.GetInstance().CurPage + 1);
            mDMListViewMarry.EnableDrag(false);
        }
    }

    void SetMarryListInfo(List<MarryListItemData> dataList)
    {
        int row = 0;
        if (dataList.Count % 3 == 0)
        {
            row = dataList.Count / 3;
        }
        else
        {
            row = dataList.Count / 3 + 1;
        }
        for (int i = 0; i < 3; i++)
        {
            MarryListItemData data1 = null;
            MarryListItemData data2 = null;
            MarryListItemData data3 = null;

            // Item j goes to row j / 3 and column j % 3. With seven items, row 0 gets items 0 to
            // 2, row 1 gets 3 to 5, and row 2 gets item 6 plus two nulls. Items from index 9 on
            // are numbered but shown in no cell, and each pass renumbers every item from 1.
            for (int j = 0; j < dataList.Count; j++)
            {
                //** 生成行号
                dataList[j].roomNo = j + 1;

                if (j / 3 == i)
                {
                    if (j % 3 == 0)
                    {
                        data1 = dataList[j];
                    }
                    else if (j % 3 == 1)
                    {
                        data2 = dataList[j];
                    }
                    else if (j % 3 == 2)
                    {
                        data3 = dataList[j];
                    }
                }
            }
            // A missing child gives null, and that row is skipped.
            MarryListCell cell = mDMListViewMarry.GetChild(i) != null ? mDMListViewMarry.GetChild(i).GetComponent<MarryListCell>() : null;
            if (cell != null)
            {
                cell.Init(data1, data2, data3);
                cell.UpdateCellData();
            }
        }
    }

    /// <summary>
    /// Highlights column index2 in row index1 and clears every other row.
    /// </summary>
    public void OnClickCellItem(int index1, int index2)
    {
        int count = mDMListViewMarry.GetCount();
        for (int i = 0; i < count; i++)
        {
            if (i == index1)
            {
                mDMListViewMarry.GetChild(i).GetComponent<MarryListCell>().SetClicked(index2);
            }
            else
            {
                mDMListViewMarry.GetChild(i).GetComponent<MarryListCell>().HideAll();
            }
        }
    }

    void OnClickApply()
    {
        string str = CTextHelp.GetInstance().GetText("marry_apply_success");
        CMsgManager.GetInstance().PushHint(str, false);
        // The hint shows at once and the request goes two seconds later; if this object is
        // disabled or destroyed first, the coroutine stops and no request is sent.
        StartCoroutine(DelayRequest());
    }

    IEnumerator DelayRequest()
    {
        yield return new WaitForSeconds(2f);
        CMarryListManager.GetInstance().RequestApplyMarry();
    }
    void OnClickMarryList()
    {
        // Clicking the active tab does nothing. Switching swaps which of the children "a" and "b"
        // is active on both buttons.
        if (page == 0)
        {
            return;
        }
        page = 0;
        mContainerMarryList.SetActive(true);
        mContainerBlessList.SetActive(false);

        mBtnList.transform.FindChild("b").gameObject.SetActive(false);
        mBtnList.transform.FindChild("a").gameObject.SetActive(true);
        mBtnBless.transform.FindChild("b").gameObject.SetActive(true);
        mBtnBless.transform.FindChild("a").gameObject.SetActive(false);
    }

    void OnClickBlessList()
    {
        if (page == 1)
        {
            return;
        }
        page = 1;
        mContainerMarryList.SetActive(false);
        mContainerBlessList.SetActive(true);

        mBtnBless.transform.FindChild("b").gameObject.SetActive(false);
        mBtnBless.transform.FindChild("a").gameObject.SetActive(true);
        mBtnList.transform.FindChild("b").gameObject.SetActive(true);
        mBtnList.transform.FindChild("a").gameObject.SetActive(false);

        // The bless list is requested on every switch to this tab.
        CMarryListManager.GetInstance().RequestBlessList();
    }

    void OnClickHelp()
    {
        // Left pivot for the three-line help text; OnClickCallBack sets it back to center once the
        // box reports back.
        CMsgBoxControl.GetInstance().SetPivot(UIWidget.Pivot.Left);
        string str = CTextHelp.GetInstance().GetText("marry_help_1");
        str += "\r\n";
        str += CTextHelp.GetInstance().GetText("marry_help_2");
        str += "\r\n";
        str += CTextHelp.GetInstance().GetText("marry_help_3");
        CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_Confirm, str, OnClickCallBack);
    }

    void OnClickCallBack(bool bConfirmed, CDataArray userData)
    {
        CMsgBoxControl.GetInstance().SetPivot(UIWidget.Pivot.Center);
    }

    void OnClickClose()
    {
        
    }

	void Awake ()
    {
	    
	}
	
	// Update is called once per frame
	void Update ()
    {
        // The data refresh runs before MarryChanged is cleared below, and the rebuild further down
        // runs on either tab.
        if (CMarryListManager.GetInstance().MarryChanged && page == 0)
        {
            CMarryListManager.GetInstance().RefreshMarryListData();
        }

        if (CMarryListManager.GetInstance().BlessChanged && page == 1)
        {
            CMarryListManager.GetInstance().RefreshBlessListData();
            // BlessChanged is cleared only on the bless tab, so a change seen on the room tab
            // waits until the user switches tabs.
            CMarryListManager.GetInstance().BlessChanged = false;
        }

        mDMListViewMarry.EnableDrag(CMarryListManager.GetInstance().IsDataReady);

        if(CMarryListManager.GetInstance().MarryChanged)
        {
            CMarryListManager.GetInstance().MarryChanged = false;
            SetMarryListInfo(dataList);
            mDMListViewMarry.Reset();
            mDMListViewMarry.MoveToIndex(0);
        }        
    }
}
