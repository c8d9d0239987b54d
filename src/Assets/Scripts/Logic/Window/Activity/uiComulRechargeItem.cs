/*
 * One tier of a cumulative recharge reward list. Init stores the tier's state, threshold and
 * reward strings, writes a numbered condition label, picks which of three buttons is visible, and
 * fills up to three reward slots from "id;count" strings. Icons that do not load during Init are
 * retried every frame in Update until each load call reports success. Claiming is allowed only in
 * state 0 and is throttled to one request per five seconds, sending the tier's threshold to the
 * activity manager.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiComulRechargeItem : MonoBehaviour
{
    /// <summary>
    /// Tier state as given to Init: 0 shows the get button and allows claiming, 1 shows the claimed
    /// button, any other value shows the not-reached button.
    /// </summary>
    int mState;
    /// <summary>
    /// Recharge threshold; it also identifies the tier when claiming.
    /// </summary>
    float mCond;
    /// <summary>
    /// Reward entries, each "configId;count"; null until Init runs, which Update relies on.
    /// </summary>
    List<string> mItems;

    public UILabel mLabelRecharge;
    public GameObject mBtnGet;
    public GameObject mBtnGeted;
    public GameObject mBtnNotArrive;

    public GameObject mItem1;
    string mPath1;
    public UITexture mTexture1;
    public UILabel mNum1;

    /// <summary>
    /// True once the slot's texture has been set; false makes Update retry the load.
    /// </summary>
    bool mLoaded1;

    public GameObject mItem2;
    string mPath2;
    public UITexture mTexture2;
    public UILabel mNum2;

    bool mLoaded2;

    public GameObject mItem3;
    string mPath3;
    public UITexture mTexture3;
    public UILabel mNum3;
    bool mLoaded3;

    /// <summary>
    /// Real time of the last claim request sent; starts at 0.
    /// </summary>
    private float mClickTime;

    public void Init(int index, float recharge, float cond, int state, List<string> items)
    {
        mItems = items;
        mState = state;
        mCond = cond;
        // Index is zero-based, so tier 0 is labelled "1." ahead of the localized condition text,
        // which receives the money-formatted threshold.
        string cstr = (index+1) + "." + CTextHelp.GetInstance().GetText("activity_comul_cond");
        mLabelRecharge.text = string.Format(cstr, CMiscHelp.ToMoneyFormat(cond.ToString()));
        if (mState == 0)
        {
            mBtnGet.SetActive(true);
            mBtnGeted.SetActive(false);
            mBtnNotArrive.SetActive(false);
        }
        else if (mState == 1)
        {
            mBtnGet.SetActive(false);
            mBtnGeted.SetActive(true);
            mBtnNotArrive.SetActive(false);
        }
        else
        {
            mBtnGet.SetActive(false);
            mBtnGeted.SetActive(false);
            mBtnNotArrive.SetActive(true);
        }
        SetItemsInfo();
    }

    void SetItemsInfo()
    {
        // One entry fills only slot 1, two fill slots 1 and 2, and the final branch reads the
        // first three entries into all three slots, so entries past the third are never shown.
        if (mItems.Count == 1)
        {
            mItem1.SetActive(true);
            // An entry such as "1001;5" parses to id 1001 and count 5; int.Parse throws if either
            // part is not an integer, and a string without ';' leaves info[1] out of range.
            string[] info = mItems[0].Split(';');
            int id = int.Parse(info[0]);
            int num = int.Parse(info[1]);
            mNum1.text = num.ToString();
            // Ids at or above 10000000 take their icon from the shop manager and also set the
            // slot's "iconbg" sprite to "wp" plus the numeric quality level; lower ids use the
            // prop manager's icon path and leave the background unchanged.
            if (id >= 10000000)
            {
                mPath1 = CShopManager.GetIconPath(id);
                UISprite sprite = mTexture1.transform.parent.FindChild("iconbg").GetComponent<UISprite>();
                ItemQuality qua = CShopConfig.GetInstance().GetQualityLevel(id);
                sprite.spriteName = "wp" + (int)qua;
            }
            else
            {
                mPath1 = CPropManager.GetIconPath(id);
            }
            // The result is kept so Update can retry a load that has not succeeded yet.
            mLoaded1 = CMiscHelp.SetTextureIcon(mTexture1, mPath1, new Vector3(120, 120, 1));
        }
        else if(mItems.Count == 2)
        {
            mItem1.SetActive(true);
            string[] info = mItems[0].Split(';');
            int id = int.Parse(info[0]);
            int num = int.Parse(info[1]);
            mNum1.text = num.ToString();
            if (id >= 10000000)
            {
                mPath1 = CShopManager.GetIconPath(id);
                UISprite sprite = mTexture1.transform.parent.FindChild("iconbg").GetComponent<UISprite>();
                ItemQuality qua = CShopConfig.GetInstance().GetQualityLevel(id);
                sprite.spriteName = "wp" + (int)qua;
            }
            else
            {
                mPath1 = CPropManager.GetIconPath(id);
            }
            mLoaded1 = CMiscHelp.SetTextureIcon(mTexture1, mPath1, new Vector3(120, 120, 1));
            mItem2.SetActive(true);

            string[] info2 = mItems[1].Split(';');
            int id2 = int.Parse(info2[0]);
            int num2 = int.Parse(info2[1]);
            mNum2.text = num2.ToString();
            if (id2 >= 10000000)
            {
                mPath2 = CShopManager.GetIconPath(id2);
                UISprite sprite = mTexture2.transform.parent.FindChild("iconbg").GetComponent<UISprite>();
                ItemQuality qua = CShopConfig.GetInstance().GetQualityLevel(id2);
                sprite.spriteName = "wp" + (int)qua;
            }
            else
            {
                mPath2 = CPropManager.GetIconPath(id2);
            }
            mLoaded2 = CMiscHelp.SetTextureIcon(mTexture2, mPath2, new Vector3(120, 120, 1));
        }
        else
        {
            mItem1.SetActive(true);
            string[] info1 = mItems[0].Split(';');
            int id1 = int.Parse(info1[0]);
            int num1 = int.Parse(info1[1]);
            mNum1.text = num1.ToString();
            if (id1 >= 10000000)
            {
                mPath1 = CShopManager.GetIconPath(id1);
                UISprite sprite = mTexture1.transform.parent.FindChild("iconbg").GetComponent<UISprite>();
                ItemQuality qua = CShopConfig.GetInstance().GetQualityLevel(id1);
                sprite.spriteName = "wp" + (int)qua;
            }
            else
            {
                mPath1 = CPropManager.GetIconPath(id1);
            }
            mLoaded1 = CMiscHelp.SetTextureIcon(mTexture1, mPath1, new Vector3(120, 120, 1));
            mItem2.SetActive(true);

            string[] info2 = mItems[1].Split(';');
            int id2 = int.Parse(info2[0]);
            int num2 = int.Parse(info2[1]);
            mNum2.text = num2.ToString();
            if (id2 >= 10000000)
            {
                mPath2 = CShopManager.GetIconPath(id2);
                UISprite sprite = mTexture2.transform.parent.FindChild("iconbg").GetComponent<UISprite>();
                ItemQuality qua = CShopConfig.GetInstance().GetQualityLevel(id2);
                sprite.spriteName = "wp" + (int)qua;
            }
            else
            {
                mPath2 = CPropManager.GetIconPath(id2);
            }
            mLoaded2 = CMiscHelp.SetTextureIcon(mTexture2, mPath2, new Vector3(120, 120, 1));
            mItem3.SetActive(true);

            string[] info3 = mItems[2].Split(';');
            int id3 = int.Parse(info3[0]);
            int num3 = int.Parse(info3[1]);
            mNum3.text = num3.ToString();
            if (id3 >= 10000000)
            {
                mPath3 = CShopManager.GetIconPath(id3);
                UISprite sprite = mTexture3.transform.parent.FindChild("iconbg").GetComponent<UISprite>();
                ItemQuality qua = CShopConfig.GetInstance().GetQualityLevel(id3);
                sprite.spriteName = "wp" + (int)qua;
            }
            else
            {
                mPath3 = CPropManager.GetIconPath(id3);
            }
            mLoaded3 = CMiscHelp.SetTextureIcon(mTexture3, mPath3, new Vector3(120, 120, 1));
        }
    }

    private void OnAcceptAward()
    {
        // Only state 0 can claim; every other state ignores the click.
        if (mState != 0)
        {
            return;
        }
        float curTime = Time.realtimeSinceStartup;
        // A click within 5 seconds of the last request shows a hint and sends nothing; for
        // example, clicks at 12.0 s and 15.5 s are 3.5 s apart, so the second is refused. Because
        // mClickTime starts at 0, a click in the first 5 seconds after startup is refused too.
        if (curTime - mClickTime < 5f)
        {
            string curHint = CTextHelp.GetInstance().GetText("activity_comul_current");
            CMsgManager.GetInstance().PushHint(curHint, false);
            return;
        }
        // Recorded before the request is sent, so the throttle applies whatever the claim's
        // outcome.
        mClickTime = curTime;
        CActivityManager.GetInstance().AcceptAward(enumActivity.Activity_ComulRecharge, mCond);

    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // There is nothing to retry until Init has supplied the entries.
        if (mItems == null)
        {
            return;
        }
        // Follows the same slot-count branches as SetItemsInfo, retrying only slots not yet loaded
        // with the same path and 120x120 scale.
        if (mItems.Count == 1)
        {
            if (!mLoaded1)
            {
                mLoaded1 = CMiscHelp.SetTextureIcon(mTexture1, mPath1, new Vector3(120, 120, 1));
            }
        }
        else if (mItems.Count == 2)
        {
            if (!mLoaded1)
            {
                mLoaded1 = CMiscHelp.SetTextureIcon(mTexture1, mPath1, new Vector3(120, 120, 1));
            }
            if (!mLoaded2)
            {
                mLoaded2 = CMiscHelp.SetTextureIcon(mTexture2, mPath2, new Vector3(120, 120, 1));
            }
        }
        else
        {
            if (!mLoaded1)
            {
                mLoaded1 = CMiscHelp.SetTextureIcon(mTexture1, mPath1, new Vector3(120, 120, 1));
            }
            if (!mLoaded2)
            {
                mLoaded2 = CMiscHelp.SetTextureIcon(mTexture2, mPath2, new Vector3(120, 120, 1));
            }
            if (!mLoaded3)
            {
                mLoaded3 = CMiscHelp.SetTextureIcon(mTexture3, mPath3, new Vector3(120, 120, 1));
            }
        }
    }
}
