/*
 * Runs the accumulated-recharge activity page. OnInitialPage shows the list and requests the
 * current activity's detail. Update waits until that detail is flagged new and ready, then InitUI
 * rebuilds everything once. InitUI fills the description, the recharged amount and one
 * uiComulRechargeItem per condition entry. It then clears the new flag so the page is not rebuilt
 * every frame.
 */
using UnityEngine;
using System;
using ZaldaDor;
using ZaldaDor.Logic;
using System.Collections.Generic;
using ZaldaDor.Framework.Misc;

public class uiActivityComulRecharge :uiActivityPage
{
    public DMListView       mDMList;
    public UILabel          mLabelCurrent;
    public UILabel mLabelDes;
    void Awake()
    {
        GameObject labelobj = m_uiRoot.transform.FindChild("GameObject/part1/LabelDescription").gameObject;
        if (labelobj != null)
        {
            mLabelDes = labelobj.GetComponent<UILabel>();
        }
    }

    void Update()
    { 
        IActivityDetail info = CActivityManager.CurrentActivityDetail;
        if (info == null)
            return;
        if (info.IsNewUpdate() && info.IsDataReady())
        {
            CActivityComulRechargeAward activityComulRechargeAward = info as CActivityComulRechargeAward;
            InitUI(activityComulRechargeAward ,activityComulRechargeAward.Rmb , activityComulRechargeAward.Detail);
            
        }
    }

    private void InitUI(CActivityComulRechargeAward activityComulRechargeAward,float rmb, List<ComulInfo> list)
    {
        if (mLabelDes != null)
        {
            mLabelDes.text = CTextHelp.GetInstance().GetText("activity_comul_des");
        }
        mDMList.DeleteAll();
        // The list is emptied, then sized to the entry count, so child i matches list entry i.
        mDMList.SetCount(list.Count);
        string str = CTextHelp.GetInstance().GetText("activity_comul_current");
        // The amount goes through the money format before it is inserted into the current-amount
        // text.
        mLabelCurrent.text = string.Format(str, CMiscHelp.ToMoneyFormat(rmb.ToString()));
        for (int i = 0; i < list.Count; ++i)
        {
            mDMList.GetChild(i).GetComponent<uiComulRechargeItem>().Init(i, rmb, list[i].cond, list[i].state, list[i].items);
        }
        // Clearing the tag stops Update from rebuilding on the next frame.
        activityComulRechargeAward.SetNewTag(false);
    }
    void OnClickRecharge()
    {
        Camera uiCamera = IHelp.GetUICamera();
        // Opens the recharge window through the UI camera; a missing receiver is ignored.
        if (null != uiCamera)
            uiCamera.gameObject.transform.SendMessage("ShowRechargeWnd", SendMessageOptions.DontRequireReceiver);
    }

    protected override void OnInitialPage() 
    {
        CMiscHelp.SetActive(mDMList, true);
        CActivityManager.GetInstance().RequestActivityDetail(CActivityManager.CurrentActivityID);
    
    }
    protected override void OnReleasePage()
    {
        CMiscHelp.SetActive(mDMList, false);
    }
}
