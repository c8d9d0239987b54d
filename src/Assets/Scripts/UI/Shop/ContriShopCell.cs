/*
 * One list row holding two shop slots. Init shows each slot and passes it its data, or hides the
 * slot when its data is null, so a row can hold one item at the end of an odd-length list.
 */
using UnityEngine;

public class ContriShopCell : MonoBehaviour
{
    public GameObject mCell1;
    public GameObject mCell2;

    public ContriShopCell()
    {
    }

    public void Init(ContriShopItemData data1, ContriShopItemData data2)
    {
        if (data1 != null)
        {
            this.mCell1.SetActive(true);
            this.mCell1.GetComponent<ContriShopCellItem>().Init(data1);
        }
        else
        {
            this.mCell1.SetActive(false);
        }
        if (data2 != null)
        {
            this.mCell2.SetActive(true);
            this.mCell2.GetComponent<ContriShopCellItem>().Init(data2);
        }
        else
        {
            this.mCell2.SetActive(false);
        }
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
