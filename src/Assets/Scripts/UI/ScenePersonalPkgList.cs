/*
 * Keeps the DMListView's row count matched to the number of items in CMyPackageManager's current
 * main and sub type, at three items per row. Growth is spread over frames, two rows at a time.
 * ChangeListType switches the sub type, clears the list and rebuilds it at once.
 */
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Scene;

public class ScenePersonalPkgList : MonoBehaviour {
	public DMListView m_ListView;

    void Update()
    {                
        // A negative SubType means no page is selected, so nothing is built.
        if(0> CMyPackageManager.GetInstance().SubType)
        {
            return;
        }

        int databaseCount = CMyPackageManager.GetInstance().GetTotalCount(CMyPackageManager.GetInstance().MainType, CMyPackageManager.GetInstance().SubType); //总数量
        if(0 >= databaseCount)
        {
            return;
        }

        int groupCount = m_ListView.GetCount(); //已经显示的ListView中的item数量; 由组Group生成
        // This rounds up to whole rows. For example, 7 items give (7-1)/3+1 = 3 rows, and 6 items
        // give 2 rows.
        int sizeShow = (databaseCount - 1) / 3 + 1; //需要显示的数量，由总数量修正，组合对称

        //需要的更多，而已有的不够，则增加空间且更新显示信息
        if (groupCount<sizeShow)
        {
            // At most two rows are added per frame. For example, with 0 rows and 5 needed, this
            // frame adds rows 0 and 1, and later frames add the rest.
            int max = Mathf.Min(sizeShow, groupCount + 2);
            m_ListView.Increase(max - groupCount);
            //更新显示
            for (int i = groupCount; i < max; i++)
            {
                Transform item = m_ListView.GetChild(i);
                ScenePersonalPkgItemGroup group = (null != item) ? item.GetComponent<ScenePersonalPkgItemGroup>() : null;
                if (null != group)
                {
                    group.SetIndex(CMyPackageManager.GetInstance().MainType, CMyPackageManager.GetInstance().SubType, i);
                }
            }
        }//已有的比实际显示的多，可以缩减空间 不够更新 当显示数值后置显示信息
        else if(groupCount>sizeShow)
        {
            // On shrinking, the surplus rows are removed and every remaining row is rebound,
            // because the items may have shifted.
            int nRemoveCount = groupCount - sizeShow;
            m_ListView.Remove(nRemoveCount);

            //显示已存在的数据
            for(int i=0;i<sizeShow; i++)
            {
                Transform item = m_ListView.GetChild(i);
                ScenePersonalPkgItemGroup group = (null != item) ? item.GetComponent<ScenePersonalPkgItemGroup>() : null;

                if (null != group)
                {                
                    group.SetIndex(CMyPackageManager.GetInstance().MainType, CMyPackageManager.GetInstance().SubType, i);
                }
            }
        }
    }

    /// <summary>
    /// The page index is clamped to 0 to 15 for main type 0 and to 0 to 9 otherwise. Picking the
    /// current page again is ignored unless bInit is set.
    /// </summary>
    public void ChangeListType(int nPageIndex, bool bInit)
    {
        if (CMyPackageManager.GetInstance().MainType == 0)
        {
            nPageIndex = Mathf.Clamp(nPageIndex, 0, 15);
        }
        else
        {
            nPageIndex = Mathf.Clamp(nPageIndex, 0, 9);
        }

        if (!bInit && nPageIndex == CMyPackageManager.GetInstance().SubType)
        {
            return;
        }

		CMyPackageManager.GetInstance().SubType = nPageIndex;	
		
        m_ListView.DeleteAll();
        //常规类型还原没有点击服装/道具
		CMyPackageManager.GetInstance().ActiveItem = -1;
        // Update is called right away, so the first rows are built in this call rather than on the
        // next frame.
        Update();
	}

    public void SetMainType(int type)
    {
        CMyPackageManager.GetInstance().MainType = type;
    }
}
