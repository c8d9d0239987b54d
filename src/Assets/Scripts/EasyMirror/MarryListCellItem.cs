/*
 * Shows one marriage-room entry: a four-digit room number, either an in-progress marker or a start
 * time, both partners' names coloured by sex, their VIP badges and photos, and the viewer count.
 * Init must run first, because Update loads the two photos from the stored record each frame until
 * each load reports success. A click selects the entry through CMarryListManager, or enters the
 * room at once when the main role is one of the pair. The owning row then calls ShowBtn or
 * HideAllBtns to show or clear the bless and look buttons.
 */
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;
using UnityEngine;

public class MarryListCellItem : MonoBehaviour
{
    public UISprite mNo1;
    public UISprite mNo2;
    public UISprite mNo3;
    public UISprite mNo4;
    public UILabel mLabelTime;
    public GameObject mLabelING;
    public UITexture mTexture1;
    public UITexture mTexture2;
    public UILabel mLabelName1;
    public UILabel mLabelName2;
    public UILabel mLabelLookNum;
    public GameObject mBtnBless;
    public GameObject mBtnLook;
    public GameObject mBG;
    public GameObject mBGMine;  // for showing mine
    public UISprite mVip1;
    public UISprite mVip2;
    
    /// <summary>
    /// Set true once CMiscHelp.GetCustomUserPhoto reports that the photo is applied; Update keeps
    /// retrying until then.
    /// </summary>
    private bool mPhotoReadyMale = false;
    private bool mPhotoReadyFemale = false;

    private MarryListItemData mItem;
    /// <summary>
    /// Seconds counter, set from time and then replaced by createTime when the room is not in
    /// progress; ShowTimer counts it down.
    /// </summary>
    private int mTime;

    /// <summary>
    /// Makes OnClickThis ignore repeat clicks; only HideAllBtns clears it.
    /// </summary>
    private bool mClickedThis = false;

    public void Init(MarryListItemData item)
    {
        mItem = item;
        mTime = mItem.time;
        NumToString(mItem.roomNo);
        // roomState 1 shows the in-progress marker, and any other state shows createTime formatted
        // through the marry_time text.
        if (mItem.roomState == 1)
        {
            mLabelING.SetActive(true);
            mLabelTime.gameObject.SetActive(false);
        }
        else
        {
            mLabelING.SetActive(false);
            mLabelTime.gameObject.SetActive(true);
            mTime = mItem.createTime;
            string s = CTextHelp.GetInstance().GetText("marry_time");
            mLabelTime.text = string.Format(s, mTime.ToString());
        }

        mLabelName1.text = mItem.userName1;
        mLabelName2.text = mItem.userName2;
        // Any sex value other than the boy enum gets the female colour, for both names.
        if (mItem.sex1 == (int)enumRoleSex.RoleSex_Boy)
        {
            mLabelName1.color = NGUITools.ParseColor(ColorMap.GetColorValue("male"), 0);
        }
        else
        {
            mLabelName1.color = NGUITools.ParseColor(ColorMap.GetColorValue("female"), 0);
        }
        if (mItem.sex2 == (int)enumRoleSex.RoleSex_Boy)
        {
            mLabelName2.color = NGUITools.ParseColor(ColorMap.GetColorValue("male"), 0);
        }
        else
        {
            mLabelName2.color = NGUITools.ParseColor(ColorMap.GetColorValue("female"), 0);
        }
        mLabelLookNum.text = string.Format(CTextHelp.GetInstance().GetText("Wnd_WaittingMarriage_LookNum"), mItem.lookNumCur.ToString() + "/" + mItem.lookNumMax.ToString());

        // Mine
        if( item.userId1 == IHelp.GetMainRole().GetUserId() || item.userId2 == IHelp.GetMainRole().GetUserId() )
            mBGMine.SetActive(true);
        else
            mBGMine.SetActive(false);

        // A VIP level of 0 or less hides the badge, and a later Init with a positive level sets
        // the sprite but does not reactivate it.
        if (item.userVip1 > 0)
            mVip1.spriteName = "V"+ item.userVip1;
        else
            mVip1.gameObject.SetActive(false);

        if( item.userVip2 > 0)
            mVip2.spriteName = "V" + item.userVip2;
        else
            mVip2.gameObject.SetActive(false);
    }

    /// <summary>
    /// Decrements mTime by one and schedules itself again after one second. When mTime reaches 0 it
    /// swaps the time label for the in-progress marker instead.
    /// </summary>
    private void ShowTimer()
    {
        mTime--;
        string s = CMiscHelp.ToTimeFormat(mTime);
        mLabelTime.text = s;
        if (mTime <= 0)
        {
            CancelInvoke("ShowTimer");
            mLabelING.SetActive(true);
            mLabelTime.gameObject.SetActive(false);
        }
        else
        {
            Invoke("ShowTimer", 1);
        }
    }
    /// <summary>
    /// Left-pads num with room0 sprites to four digits, so 57 gives room0, room0, room5, room7.
    /// Numbers of five or more digits leave all four sprites unchanged.
    /// </summary>
    private void NumToString(int num)
    {
        string s = num.ToString();
        char[] c = s.ToCharArray();
        int digits = c.Length;
        switch (digits)
        {
            case 1:
                mNo1.spriteName = "room0";
                mNo2.spriteName = "room0";
                mNo3.spriteName = "room0";
                mNo4.spriteName = "room" + c[0];
                break;
            case 2:
                mNo1.spriteName = "room0";
                mNo2.spriteName = "room0";
                mNo3.spriteName = "room" + c[0];
                mNo4.spriteName = "room" + c[1];
                break;
            case 3:
                mNo1.spriteName = "room0";
                mNo2.spriteName = "room" + c[0];
                mNo3.spriteName = "room" + c[1];
                mNo4.spriteName = "room" + c[2];
                break;
            case 4:
                mNo1.spriteName = "room" + c[0];
                mNo2.spriteName = "room" + c[1];
                mNo3.spriteName = "room" + c[2];
                mNo4.spriteName = "room" + c[3];
                break;
            default:
                break;
        }
    }

    private void OnClickBless()
    {
        Debug.Log("#####bless");
        CBlessManager.GetInstance().InitUI();
        CBlessManager.GetInstance().Init(mItem.roomId);
    }
    

    private void OnClickGetIn()
    {
        CMarryListManager.GetInstance().RequestEntryMarryRoom(0,0,mItem.roomId);
    }

    /// <summary>
    /// For the main role's own room, selection is skipped and the entry request is sent directly.
    /// For other rooms, the manager is told the clicked roomNo, the highlight background is shown
    /// and further clicks are ignored.
    /// </summary>
    private void OnClickThis()
    {
        if (mClickedThis)
        {
            return;
        }
        if (mItem.userId1 == IHelp.GetMainRole().GetUserId() || mItem.userId2 == IHelp.GetMainRole().GetUserId())
        {
            CMarryListManager.GetInstance().RequestEntryMarryRoom(0, 0, mItem.roomId);
            return;
        }
        CMarryListManager.GetInstance().ChangeClicked(mItem.roomNo);
        mBG.SetActive(true);
        mClickedThis = true;
    }

    public void HideAllBtns()
    {
        mBtnBless.SetActive(false);
        mBtnLook.SetActive(false);
        mBG.SetActive(false);
        mClickedThis = false;
    }

    /// <summary>
    /// When the main role is one of the pair, only the look button is shown; anyone else gets both
    /// the bless and look buttons.
    /// </summary>
    public void ShowBtn()
    {
        if (IHelp.GetMainRole().GetUserId() == mItem.userId1 || IHelp.GetMainRole().GetUserId() == mItem.userId2)
        {
            mBtnBless.SetActive(false);
            mBtnLook.SetActive(true);
        }
        else
        {
            mBtnBless.SetActive(true);
            mBtnLook.SetActive(true);
        }
    }
    /// <summary>
    /// Each photo is requested every frame until its loader returns true, with the same 79 by 79
    /// scale passed for both.
    /// </summary>
    void Update()
    {
        if (mItem == null)
        {
            return;
        }
        if (!mPhotoReadyMale)
        {
            mPhotoReadyMale = CMiscHelp.GetCustomUserPhoto(mTexture1, mItem.userId1, mItem.userPhoto1, mItem.sex1, new Vector3(79,79, 1));
        }
        if (!mPhotoReadyFemale)
        {
            mPhotoReadyFemale = CMiscHelp.GetCustomUserPhoto(mTexture2, mItem.userId2, mItem.userPhoto2, mItem.sex2, new Vector3(79, 79, 1));
        }
    }

}
