/*
 * Panel for sending two kinds of bless items, ids 30006 and 30007, in a room. Init stores the room
 * id and starts icon loading. OnClickSmall or OnClickBig picks an item, reads its per-unit bless
 * value and the owned amount, and opens the detail box. Add, Del and Max then move the count
 * between 1 and that amount, and OnClickBless sends the id, count and room id to CBlessManager.
 * Update polls owned amounts every frame and retries icons that failed to load.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiMarryBless : MonoBehaviour
{
    #region gameobject

    public UILabel mLabelName1;
    public UILabel mLabelNum1;
    public UILabel mLabelBless1;
    public UITexture mTexture1;
    /// <summary>
    /// Whether the icon was set; it stays false while SetTextureIcon fails, so Update keeps
    /// retrying.
    /// </summary>
    bool mLoaded1;
    /// <summary>
    /// Last count written to mLabelNum1, so the label text changes only when the owned amount does.
    /// </summary>
    int mOldNum1;

    public UILabel mLabelName2;
    public UILabel mLabelNum2;
    public UILabel mLabelBless2;
    public UITexture mTexture2;
    bool mLoaded2;
    int mOldNum2;

    public GameObject mDetail;

    public UITexture mTextureDetail;
    public UILabel mLabelNameDetail;
    public UILabel mLabelDes;

    public UILabel mLabelNum;
    public UILabel mLabelNumMax;
    public UILabel m_FormTitleDesc;

    #endregion

    /// <summary>
    /// Set by OnClickSmall or OnClickBig and read by ShowDetail, the count buttons and
    /// OnClickBless; they hold 0 until one of those clicks runs.
    /// </summary>
    int mCurrentBlessId;
    int mCurrentMaxNum;
    int mCurrentBless;
    int mRoomId;

    string path1 = string.Empty;
    string path2 = string.Empty;

    public GameObject mSmallBG;
    public GameObject mBigBG;

    public void Init(int roomId)
    {
        mRoomId = roomId;
        path1 = CShopManager.GetIconPath(30006);
        path2 = CShopManager.GetIconPath(30007);
        mLoaded1 = CMiscHelp.SetTextureIcon(mTexture1, path1, new Vector3(110, 110, 1));
        mLoaded2 = CMiscHelp.SetTextureIcon(mTexture2, path2, new Vector3(110, 110, 1));

        mLabelName1.text = CTextHelp.GetInstance().GetText("small_red");
        mLabelBless1.text = CTextHelp.GetInstance().GetText("small_bless_des");
        mLabelName2.text = CTextHelp.GetInstance().GetText("big_red");
        mLabelBless2.text = CTextHelp.GetInstance().GetText("big_bless_des");
        m_FormTitleDesc.text = CTextHelp.GetInstance().GetText("Marriage_Bless");
    }

    /// <summary>
    /// Number of items to send; ShowDetail and HideDetail reset it to 1.
    /// </summary>
    int mCurrentNum = 1;

    #region btn

    void OnClickCloseDetail()
    {
        mDetail.SetActive(false);
    }

    void OnClickCloseBless()
    {
        CBlessManager.GetInstance().DestroyUI();
    }

    void OnClickSmall()
    {
        mSmallBG.SetActive(true);
        mBigBG.SetActive(false);
        mCurrentBlessId = 30006;
        // The per-item bless value comes from localized text, so int.Parse throws if that entry is
        // not a whole number.
        mCurrentBless = int.Parse(CTextHelp.GetInstance().GetText("small_red_bless"));
        mCurrentMaxNum = CPropManager.GetInstance().GetPropAmount(30006);
        // With none owned, only a hint appears, although the highlight and selected id have
        // already switched.
        if (mCurrentMaxNum <= 0)
        {
            string strText = CTextHelp.GetInstance().GetText("small_red_error");
            CMsgManager.GetInstance().PushHint(strText, true);
        }
        else
        {
            mLabelNameDetail.text = mLabelName1.text;
            // The detail box reuses the list icon's texture instead of loading it again.
            mTextureDetail.mainTexture = mTexture1.mainTexture;
            ShowDetail();
        }
    }

    void OnClickBig()
    {
        mSmallBG.SetActive(false);
        mBigBG.SetActive(true);
        mCurrentBlessId = 30007;
        mCurrentBless = int.Parse(CTextHelp.GetInstance().GetText("big_red_bless"));
        mCurrentMaxNum = CPropManager.GetInstance().GetPropAmount(30007);
        if (mCurrentMaxNum <= 0)
        {
            string strText = CTextHelp.GetInstance().GetText("big_red_error");
            CMsgManager.GetInstance().PushHint(strText, true);
        }
        else
        {
            mLabelNameDetail.text = mLabelName2.text;
            mTextureDetail.mainTexture = mTexture2.mainTexture;
            ShowDetail();
        }
    }

    void ShowDetail()
    {
        mDetail.SetActive(true);
        mCurrentNum = 1;
        mLabelNum.text = mCurrentNum.ToString();
        mLabelNumMax.text = mCurrentMaxNum.ToString();

        string str = CTextHelp.GetInstance().GetText("Send_bless_des");
        // The description shows the total, count times per-item value; for example, 3 items at 10
        // each gives 30.
        string strText = string.Format(str, mCurrentNum * mCurrentBless);

        mLabelDes.text = strText;
    }

    public void HideDetail()
    {
        mDetail.SetActive(false);
        mCurrentNum = 1;
    }

    void Add()
    {
        // Increments, then clamps: with 3 owned, clicks go 1, 2, 3, 3.
        mCurrentNum++;
        if (mCurrentNum > mCurrentMaxNum)
        {
            mCurrentNum = mCurrentMaxNum;
        }

        mLabelNum.text = mCurrentNum.ToString();

        string str = CTextHelp.GetInstance().GetText("Send_bless_des");
        string strText = string.Format(str, mCurrentNum * mCurrentBless);
        mLabelDes.text = strText;
    }

    void Del()
    {
        mCurrentNum--;
        // Floors at 1, so from 1 a click leaves it at 1.
        if (mCurrentNum < 1)
        {
            mCurrentNum = 1;
        }

        mLabelNum.text = mCurrentNum.ToString();

        string str = CTextHelp.GetInstance().GetText("Send_bless_des");
        string strText = string.Format(str, mCurrentNum * mCurrentBless);
        mLabelDes.text = strText;
    }

    void Max()
    {
        // Uses the amount read when the item was picked, not the one Update polls later.
        mCurrentNum = mCurrentMaxNum;

        mLabelNum.text = mCurrentNum.ToString();

        string str = CTextHelp.GetInstance().GetText("Send_bless_des");
        string strText = string.Format(str, mCurrentNum * mCurrentBless);
        mLabelDes.text = strText;
    }

    void OnClickBless()
    {
        // Sends the selection as it stands; this method neither closes the detail box nor checks
        // the count again.
        CBlessManager.GetInstance().RequestBless(mCurrentBlessId, mCurrentNum, mRoomId);
    }

    #endregion

	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // Polled every frame, so the counts shown follow changes made anywhere else.
        int num1 = CPropManager.GetInstance().GetPropAmount(30006);
        int num2 = CPropManager.GetInstance().GetPropAmount(30007);
        if (num1 != mOldNum1)
        {
            mOldNum1 = num1;
            mLabelNum1.text = num1.ToString();
        }

        if (num2 != mOldNum2)
        {
            mOldNum2 = num2;
            mLabelNum2.text = num2.ToString();
        }

        if (!mLoaded1)
        {
            mLoaded1 = CMiscHelp.SetTextureIcon(mTexture1, path1, new Vector3(110, 110, 1));
        }

        if (!mLoaded2)
        {
            mLoaded2 = CMiscHelp.SetTextureIcon(mTexture2, path2, new Vector3(110, 110, 1));
        }
    }
}
