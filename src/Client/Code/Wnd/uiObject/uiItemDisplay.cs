/*
 * Lists legend items, five per row. OnInit builds rows from cached data or requests it, and Update
 * builds them when CWishFountainMgr signals the data is ready.
 */
using ZaldaDor;
using ZaldaDor.Logic;
using UnityEngine;

public class uiItemDisplay : MonoBehaviour
{
	public DMListView m_ListContent;

	private void Start()
	{
	}

	private void Update()
	{
		if (CWishFountainMgr.GetInstance().LegendItemDataReady)
		{
			CWishFountainMgr.GetInstance().LegendItemDataReady = false;
			this.InitPage();
		}
	}

	private void OnInit()
	{
		int legendItemCount = CWishFountainMgr.GetInstance().GetLegendItemCount();
		if (legendItemCount <= 0)
		{
			CWishFountainMgr.GetInstance().RequestLegendItemData();
			return;
		}
		this.InitPage();
	}

	private void InitPage()
	{
		int legendItemCount = CWishFountainMgr.GetInstance().GetLegendItemCount();
		if (legendItemCount <= 0)
		{
			return;
		}
		int count = this.m_ListContent.GetCount();
		// Number of rows needed, rounded up, so 12 items give 3 rows.
		legendItemCount = (legendItemCount - 1) / 5 + 1;
		if (count >= legendItemCount)
		{
			return;
		}
		// Adds at most two rows per call and never refills rows already present. For example, with
		// 0 rows and 3 needed it sets 2, and a later call adds the third.
		int endCount = Mathf.Min(legendItemCount, count + 2);
		this.m_ListContent.SetCount(endCount);
		for (int i = count; i < endCount; i++)
		{
			Transform child = this.m_ListContent.GetChild(i);
			int childCount = (!(null != child)) ? 0 : child.childCount;
			for (int j = 0; j < childCount; j++)
			{
				Transform transform = child.FindChild("box" + (j + 1));
				uiLendgeItem item = (!(null != transform)) ? null : transform.GetComponent<uiLendgeItem>();
				if (null != item)
				{
					// Row i, box j+1 shows item i*5+j; a missing item leaves its box as it was.
					ItemData legendItem = CWishFountainMgr.GetInstance().GetLegendItem(i * 5 + j);
					if (legendItem != null)
					{
						item.OnInitData(legendItem.nItemID, legendItem.nNum, legendItem.nLevel);
					}
				}
			}
		}
	}

	private void OnCloseCallBack()
	{
		base.gameObject.SetActive(false);
	}
}
