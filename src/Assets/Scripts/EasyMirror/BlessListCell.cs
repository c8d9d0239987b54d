/*
 * Fills one row of a ranked list from a BlessListData record. Ranks 1 to 3 get a medal sprite, and
 * other ranks are spelled out with up to three digit sprites. The two names, their VIP badges and
 * the bless count go into labels. Init is the only entry point, and NumToString is its helper for
 * ranks outside 1 to 3.
 */
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor;
using UnityEngine;

/// <summary>
/// Plain record for one row; no is the rank, which Init turns into either a medal sprite or digit
/// sprites.
/// </summary>
public class BlessListData
{
    public int no;
    public string name1;
    public int vip1;
    public int sex1;
    public string name2;
    public int vip2;
    public int sex2;
    public int bless;
}

public class BlessListCell : MonoBehaviour {
    public UISprite mSpriteNo123;
    public GameObject m4;
    public UISprite m4_1;
    public UISprite m4_2;
    public UISprite m4_3;
    public UILabel mLabel1;
    public UISprite mVip1;
    public UILabel mLabel2;
    public UISprite mVip2;
    public UILabel mLabelBless;

    public void Init(BlessListData data)
    {
        if (data.no >= 1 && data.no <= 3)
        {
            mSpriteNo123.gameObject.SetActive(true);
            m4.SetActive(false);

            if (data.no == 1)
            {
                mSpriteNo123.spriteName = "1st";
            }
            else if (data.no == 2)
            {
                mSpriteNo123.spriteName = "2nd";
            }
            else
            {
                mSpriteNo123.spriteName = "3rd";
            }
        }
        else
        {
            mSpriteNo123.gameObject.SetActive(false);
            m4.SetActive(true);

            // Any rank outside 1 to 3 comes here, including 0. A rank of four or more digits
            // leaves the digit sprites as they were, because NumToString has no case for it.
            NumToString(data.no);
        }
        mLabel1.text = data.name1;
        mLabel2.text = data.name2;
        mLabelBless.text = data.bless.ToString();
        CVipManager.SetVipLevel(mVip1,data.vip1);
        // When the first VIP level is not valid, the first name label is moved along x by the VIP
        // sprite's x scale; the second label is placed by AdjustVipPosition instead, whatever its
        // level.
        if (!CVipManager.GetInstance().IsValid(data.vip1))
        {
            CMiscHelp.AdjustObjectPositionX(mLabel1.gameObject, mVip1.transform.localScale.x);            
        }
        CVipManager.SetVipLevel(mVip2, data.vip2);
        CMiscHelp.AdjustVipPosition(mLabel2, mVip2.gameObject);
    }

    /// <summary>
    /// Right-aligns num in the three slots m4_1 to m4_3, hides the unused leading slots and shifts
    /// the visible ones left by 10 units per hidden slot. For example, 7 sets m4_3 to rank7 and
    /// moves it 20 left, while 42 sets m4_2 to rank4 and m4_3 to rank2 and moves each 10 left. The
    /// shift is added to the current localPosition rather than set.
    /// </summary>
    private void NumToString(int num)
    {
        string s = num.ToString();
        char[] c = s.ToCharArray();
        int digits = c.Length;
        switch (digits)
        {
            case 1:
                m4_1.spriteName = "rank0";
                m4_2.spriteName = "rank0";
                m4_3.spriteName = "rank"+c[0];
                m4_1.gameObject.SetActive(false);
                m4_2.gameObject.SetActive(false);
                m4_3.gameObject.transform.localPosition += new Vector3(-20,0,0);
                break;
            case 2:
                m4_1.spriteName = "rank0";
                m4_2.spriteName = "rank"+c[0];
                m4_3.spriteName = "rank"+c[1];
                m4_1.gameObject.SetActive(false);
                m4_2.gameObject.transform.localPosition += new Vector3(-10, 0, 0);
                m4_3.gameObject.transform.localPosition += new Vector3(-10, 0, 0);
                break;
            case 3:
                m4_1.spriteName = "rank"+c[0];
                m4_2.spriteName = "rank" + c[1];
                m4_3.spriteName = "rank" + c[2];
                break;
            default:
                break;
        }
    }
}
