/*
 * Holds the contribution shop's item list, plus the user's count and contribution values, for a
 * window-based shop as a single shared instance. Server data arrives through SetData and
 * SetPreData. InitUI passes the stored values into uiContriShop, and RequestNewData and RequestBuy
 * send range and purchase requests. ShowDetail, ShowBuy and Refresh forward to the component
 * captured in InitUI, so InitUI has to run before they are used.
 */
using System.Collections.Generic;

using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;


public class ContriShopManager : CSimpleDelayBindWndBase
{
    private bool mDataChanged = false;

    // datas
    private List<ContriShopItemData> mList;

    // user data
    private int mCon = 0;
    private int mCount = 0;

    private uiContriShop mUIContriShop = null;

    private static ContriShopManager    s_Instance = null;
    ContriShopManager()
    {
        PushAtlasMat("ui/personal/Guild/mat/ALLGuildShop");
        mList = new List<ContriShopItemData>();
    }

    public static ContriShopManager GetInstance()
    {
        if (null != s_Instance) return s_Instance;

        s_Instance = new ContriShopManager();

        return s_Instance;
    }

    public override enumPersonPage GetWndPageID()
    {
        return enumPersonPage.PersonPage_ContriShop;
    }

    public bool IfActive()
    {
        // True only when the window object exists and is active itself.
        return (null != GetUI() && GetUI().activeSelf);
    }

    public override GameObject InitUI()
    {
        GameObject saview = base.InitUI();
        if (null == saview)
        {
            return null;
        }

        mUIContriShop = saview.GetComponent<uiContriShop>();

        // The window receives the values stored at open time; a later SetPreData does not reach an
        // already open window.
        mUIContriShop.SetPreData(mCount, mCon);

        return saview;
    }

    public override void DestroyUI()
    {
        base.DestroyUI();
    }

    public void ShowDetail(int id)
    {
        mUIContriShop.ShowDetail(id);
    }

    public void ShowBuy(int id, int num, Texture texture, string name, int contri)
    {
        mUIContriShop.ShowBuy(id, num, texture, name, contri);
    }

    public bool Changed
    {
        set
        {
            mDataChanged = true;
        }
        get
        {
            return mDataChanged;
        }
    }

    public void SetData(ContriShopItemData data)
    {
        bool bIsExist = false;
        for (int index = 0; index < mList.Count; ++index)
        {
            // Items are merged by id; for an existing id only leftNum is updated, and the other
            // fields of the stored entry stay as they were.
            if ( mList[index].id == data.id)
            {
                bIsExist = true;
                mList[index].leftNum = data.leftNum;
                break;
            }
        }

        if ( false == bIsExist )
        {
            mList.Add(data);
        }
    }

    public void SetPreData(int count, int con)
    {
        mCon = con;
        mCount = count;
    }

    public ContriShopItemData GetData(int index)
    {
        // Any index at or beyond Count returns null.
        if (mList.Count > index)
        {
            return mList[index];
        }
        else
        {
            return null;
        }
    }

    public int GetCount()
    {
        return mList.Count;
    }

    public void Refresh()
    {
        mUIContriShop.Refresh();
    }

    // public interface
    public void RequestNewData( int beginIndex, int endIndex )
    {
        CDataArray data = new CDataArray();

        // 消息id
        data.Push(1155);
        // The begin and end indexes are sent exactly as given, after the leading message id.
        data.Push(beginIndex);
        data.Push(endIndex);

        data.Flush();
    }

    public void RequestBuy(int id)
    {
        CDataArray data = new CDataArray();
        // 消息id
        data.Push(1156);
        data.Push(id);

        data.Flush();
    }


    public int MyContri
    {
        set
        {
            mCon = value;
        }
        get
        {
            return mCon;
        }

    }

    public int Count
    {
        get
        {
            return mCount;
        }
    }

}
