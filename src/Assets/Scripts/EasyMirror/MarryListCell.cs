/*
 * Lays out one row of up to three marriage-room entries, each a MarryListCellItem on its own child
 * object. Init hands each non-null record to its item and hides any slot whose record is null.
 * SetClicked shows the buttons of one item and hides those of the other two, and HideAll clears
 * all three.
 */
using ZaldaDor;
using UnityEngine;

/// <summary>
/// 一排三个的cell
/// </summary>
public class MarryListCell : MonoBehaviour {
    public GameObject mCell1;
    public GameObject mCell2;
    public GameObject mCell3;

    private MarryListItemData mData1;
    private MarryListItemData mData2;
    private MarryListItemData mData3;

    /// <summary>
    /// A null record deactivates its slot, and nothing here reactivates a slot hidden this way if a
    /// later Init passes a record.
    /// </summary>
    public void Init(MarryListItemData data1, MarryListItemData data2, MarryListItemData data3)
    {
        mData1 = data1;
        mData2 = data2;
        mData3 = data3;
        if (data1 != null)
        {
            mCell1.GetComponent<MarryListCellItem>().Init(data1);
        }
        else
        {
            mCell1.SetActive(false);
        }

        if (data2 != null)
        {
            mCell2.GetComponent<MarryListCellItem>().Init(data2);
        }
        else
        {
            mCell2.SetActive(false);
        }

        if (data3 != null)
        {
            mCell3.GetComponent<MarryListCellItem>().Init(data3);
        }
        else
        {
            mCell3.SetActive(false);
        }
    }

    // 当有相关信息改变时，检查状态
    public void UpdateCellData(){
        // Only hides slots whose stored record is null; it never shows or refreshes a filled slot.
        if( mData1 == null){
            mCell1.SetActive(false);
        }
        if( mData2 == null){
            mCell2.SetActive(false);
        }
        if( mData3 == null){
        mCell3.SetActive(false);
        }
    }

    /// <summary>
    /// num 0 selects the first item, 1 the second, and any other value, including negatives, the
    /// third. GetComponent is called on hidden slots too, so each slot object needs a
    /// MarryListCellItem.
    /// </summary>
    public void SetClicked(int num)
    {
        if( num == 0){
            mCell1.GetComponent<MarryListCellItem>().ShowBtn();
            mCell2.GetComponent<MarryListCellItem>().HideAllBtns();
            mCell3.GetComponent<MarryListCellItem>().HideAllBtns();
        }else if(num == 1){
            mCell1.GetComponent<MarryListCellItem>().HideAllBtns();
            mCell2.GetComponent<MarryListCellItem>().ShowBtn();
            mCell3.GetComponent<MarryListCellItem>().HideAllBtns();
        }else {
            mCell1.GetComponent<MarryListCellItem>().HideAllBtns();
            mCell2.GetComponent<MarryListCellItem>().HideAllBtns();
            mCell3.GetComponent<MarryListCellItem>().ShowBtn();
        }
    }

    public void HideAll()
    {
        mCell1.GetComponent<MarryListCellItem>().HideAllBtns();
        mCell2.GetComponent<MarryListCellItem>().HideAllBtns();
        mCell3.GetComponent<MarryListCellItem>().HideAllBtns();
    }

    void Start () {
	
	}
	
	void Update () {
	
	}
}
