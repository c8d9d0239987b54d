/*
 * Shows a scrolling history list. Awake sets the localized title, falling back to the given
 * English text; SetDMListInfo builds one uiLoveHisItem row per LoveHisData entry; and the close
 * callback hands teardown to CLoveHisManager.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiLoveHis : MonoBehaviour
{
    public DMListView mDMListView;

    public UILabel mTitle;

	void Awake ()
    {
        mTitle = transform.FindChild("GameObject/Pannel/title").GetComponent<UILabel>();
        if (null != mTitle)
        {
            mTitle.text = CTextHelp.GetInstance().GetText("couples_foot_prints_title", "The footprints of love");
        }
	}

    //** 更新数据:
    public void SetDMListInfo(List<LoveHisData> list)
    {
        // Clearing first keeps rows from an earlier call from surviving, and the loop below needs
        // a child at every index up to list.Count - 1.
        mDMListView.DeleteAll();
        mDMListView.SetCount(list.Count);

        for (int ii = 0; ii < list.Count; ++ii)
        {
            mDMListView.GetChild(ii).GetComponent<uiLoveHisItem>().Init(list[ii]);
        }

        mDMListView.MoveToEnd();
    }

    #region Callback

    ///<summary>
    ///<para>* void OnClickClose()</para>
    ///<para>返回</para>
    ///</summary>
    void OnClickClose()
    {
        CLoveHisManager.GetInstance().DestroyUI();
    }
    #endregion
}

public class LoveHisData
{
    public int type;
    public string time;
    public string p1;
    public string p2;
    public string p3;
    public long timestamp;
}
