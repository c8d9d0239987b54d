/*
 * Shows a popup for one profess event between two players and runs its countdown. Awake and Update
 * load four gift icons, and Update retries any icon that is not yet ready. SetProfessNames picks
 * the layout from whether the local player is the sender, the receiver or an onlooker, then starts
 * the Timer coroutine. Timer updates the label and progress bar once a second and closes the UI
 * through CProfessManager at zero. SetTxtInfo appends chat lines, and button clicks are routed by
 * GameObject name to CProfessManager calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiProfess : MonoBehaviour
{
    public UILabel mLabelTo;
    public UILabel mLabelFrom;
    public GameObject mLeftContainer;
    public GameObject mRightContainer;
    public GameObject mBtnAccept;
    public GameObject mBtnRefuse;
    public GameObject mBtnClose;
    public DMListView mDMListView;
    private List<string> mContents;

    /// <summary>
    /// Seconds left on the countdown; SetProfessNames resets it to 30 before Timer starts reading
    /// it.
    /// </summary>
    private int mWaitTime = 31;
    private string mToName;
    private string mFromName;
    private long mToId;
    private long mFromId;

    public UILabel mLabelProfessInfo;
    public UILabel mLabelTimer;

    public GameObject mProgress;

    public UITexture mTexture1;
	private bool mLoaded1;
    public UITexture mTexture2;
	private bool mLoaded2;
	public UITexture mTexture3;
	private bool mLoaded3;
	public UITexture mTexture4;
	private bool mLoaded4;

	private string path1;
	private string path2;
	private string path3;
	private string path4;

	/// <summary>
	/// Icon loads can fail at first, so each flag records success and Update keeps retrying while
	/// it is false.
	/// </summary>
	static Dictionary<string, int> dj = null;

    void Awake()
    {
        mContents = new List<string>();

		path1 = CShopManager.GetIconPath(30001);
		path2 = CShopManager.GetIconPath(30002);
		path3 = CShopManager.GetIconPath(30003);
		path4 = CShopManager.GetIconPath(30004);

		mLoaded1 = CMiscHelp.SetTextureIcon(mTexture1,path1,new Vector3(75,75,1));
		mLoaded2 = CMiscHelp.SetTextureIcon(mTexture2,path2,new Vector3(75,75,1));
		mLoaded3 = CMiscHelp.SetTextureIcon(mTexture3,path3,new Vector3(75,75,1));
		mLoaded4 = CMiscHelp.SetTextureIcon(mTexture4,path4,new Vector3(75,75,1));

        // The list starts with a whitespace-only entry, so the first row shown is blank.
        mContents.Add("   ");
    }

	void Update(){
		if (!mLoaded1) {
			mLoaded1 = CMiscHelp.SetTextureIcon(mTexture1,path1,new Vector3(75,75,1));
		}
		if (!mLoaded2) {
			mLoaded2 = CMiscHelp.SetTextureIcon(mTexture2,path2,new Vector3(75,75,1));
		}
		if (!mLoaded3) {
			mLoaded3 = CMiscHelp.SetTextureIcon(mTexture3,path3,new Vector3(75,75,1));
		}
		if (!mLoaded4) {
			mLoaded4 = CMiscHelp.SetTextureIcon(mTexture4,path4,new Vector3(75,75,1));
		}
	}

    /// <summary>
    /// Adds a line, then rebuilds every row from mContents; each row's text goes into the UILabel
    /// on its first child, and the view then scrolls to the newest line.
    /// </summary>
    public void SetTxtInfo(string txt)
    {
        mContents.Add(txt);
        mDMListView.DeleteAll();
        mDMListView.SetCount(mContents.Count);
        for (int i=0;i<mContents.Count;i++)
        {
            mDMListView.GetChild(i).GetChild(0).GetComponent<UILabel>().text = mContents[i];
        }
        mDMListView.MoveToEnd();
    }

    public void SetProfessNames(long toId, string to, long fromId, string from)
    {
        mToId = toId;
        mFromId = fromId;
        mToName = to;
        mFromName = from;
        mLabelTo.text = "[ff00ae]" + mToName + "[-]";
        mLabelFrom.text = "[ff00ae]" + mFromName + "[-]";

        mWaitTime = 30;
        long uid = CRoot.GetInstance().GetSceneService().GetMainRole().GetUserId();
        // The sender sees only the left panel, the receiver gets Accept/Refuse, and anyone else
        // gets the right panel and a close button.
        if(fromId == uid)
        {
			mLeftContainer.SetActive(true);
			mRightContainer.SetActive(false);
			mBtnAccept.SetActive(false);
			mBtnRefuse.SetActive(false);
			mBtnClose.SetActive(false);
			string txt = CTextHelp.GetInstance().GetText("prodess_info1");
            string content = String.Format(txt,mToName);
            mLabelProfessInfo.text = content;
        }
        else if(toId == uid)
        {
			mLeftContainer.SetActive(false);
			mRightContainer.SetActive(false);
			mBtnAccept.SetActive(true);
			mBtnRefuse.SetActive(true);
			mBtnClose.SetActive(false);
			string txt = CTextHelp.GetInstance().GetText("prodess_info2");
			string content = String.Format(txt, mFromName);
			mLabelProfessInfo.text = content;
        }
        else
        {
			mLeftContainer.SetActive(false);
			mRightContainer.SetActive(true);
			mBtnAccept.SetActive(false);
			mBtnRefuse.SetActive(false);
			mBtnClose.SetActive(true);
			string txt = CTextHelp.GetInstance().GetText("prodess_info3");
			string content = String.Format(txt, mToName,mFromName);
			mLabelProfessInfo.text = content;
        }
        StartCoroutine(Timer());
    }

    /// <summary>
    /// Each run waits one second, shows mWaitTime, then starts itself again with one less; starting
    /// from 30 it shows 30 down to 0 over about 31 seconds.
    /// </summary>
    IEnumerator Timer()
    {
        yield return new WaitForSeconds(1f);
        string txt = CTextHelp.GetInstance().GetText("prodess_info4");
        string content = String.Format(txt,mWaitTime.ToString());
        mLabelTimer.text = content;
        
        // Bar width is mWaitTime/30 of 500: 30 gives 500 and 15 gives 250, while 0 is raised to
        // one step (about 16.7) so the bar never vanishes.
        float step = 500f/30;
        float xScale = step * mWaitTime;
        if (xScale <= 0)
            xScale = step;
        if (xScale >= 500)
            xScale = 500;
        mProgress.transform.localScale = new Vector3(xScale,6,1);

        if(mWaitTime > 0)
        {
            mWaitTime--;
            StartCoroutine(Timer());
         }
        else
        {
            // At zero the popup is closed through the manager and sound playback is resumed.
            StopCoroutine("Timer");
            CProfessManager.GetInstance().DestroyUI();
            IHelp.GetSoundManager().AutoPlayPause(true);
        }
    }

    void OnClickBtn(GameObject go)
	{
		switch(go.name)
		{
		case "btn_close":
			CProfessManager.GetInstance().QuiteRoom();
			break;
        // Gift buttons are named 1001 to 1004 and map to gift indexes 1 to 4.
        case "1001":
            CProfessManager.GetInstance().Gift(1);
			break;
        case "1002":
            CProfessManager.GetInstance().Gift(2);
			break;
        case "1003":
            CProfessManager.GetInstance().Gift(3);
			break;
        case "1004":
            CProfessManager.GetInstance().Gift(4);
			break;
		case "Btn_Accept":
            // Accept and Refuse answer the request from the sender id saved in SetProfessNames.
            CProfessManager.GetInstance().ProfessRequest(mFromId, true);
			break;
		case "Btn_Refuse":
            CProfessManager.GetInstance().ProfessRequest(mFromId, false);
			break;
        // After an onlooker votes, the right panel is hidden so the vote buttons go away.
        case "2001":
			CProfessManager.GetInstance().Boo(1);
			mRightContainer.SetActive(false);
			break;
        case "2002":
			CProfessManager.GetInstance().Boo(0);
			mRightContainer.SetActive(false);
			break;
		}
	}

    void OnDestroy()
    {
        mLabelTo = null;
        mLabelFrom = null;
        mWaitTime = 0;
        mLeftContainer = null;
        mRightContainer = null;
        mBtnAccept = null;
        mBtnRefuse = null;
    }
}
