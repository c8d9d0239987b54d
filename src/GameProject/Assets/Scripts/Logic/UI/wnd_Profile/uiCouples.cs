/*
 * Fills and runs a couple's profile page from a CoupleInfo. Init writes the names, VIP badges,
 * love level, intimacy bar and gift state, and shows remove or restore controls only when the
 * local player is one of the pair. Update does nothing until Init has stored mCoupleInfo, then
 * keeps retrying the two photos and three gift icons until each loads. RefreshInfo and
 * ReliveLovers apply later updates to the same mCoupleInfo. A removal countdown runs through
 * ShowTimer, which schedules itself with Invoke once a second. Click handlers send actions to
 * CoupleCardManager and confirmation replies back through message-box callbacks.
 */
using UnityEngine;
using System.Collections;
using ZaldaDor.Framework.Misc;
using ZaldaDor;
using System;
using ZaldaDor.Framework;
using ZaldaDor.Logic;

public class uiCouples :MonoBehaviour {
	
	public UITexture mTexture1;
	public UITexture mTexture2;
	public UILabel mLabel1Name;
	public UILabel mLabel2Name;
	public UISprite mSprite1Vip;
	public UISprite mSprite2Vip;
	public UILabel mLoveLevel;//等级
	public UILabel mLoveLevelDes;//等级描述
	public UILabel mLabelQinmidu;//亲密度
	public UILabel mLabelLoveDay;//相恋天数
	public UILabel mLabelPartnerDay;//结婚天数
	public GameObject mRemove;
	public GameObject mRestore;
	public GameObject mBRemoved;
	public UILabel mmLabelBTimer;

	public GameObject mShuihu;
    public GameObject mEffect;

	public UILabel mLabelTimer;
	public UILabel mLabelProgress;
	public GameObject mGift;
	public GameObject mGiftLabel;


	/// <summary>
	/// Seconds left before a pending removal takes effect; ShowTimer takes one off per call and
	/// shows it on both timer labels.
	/// </summary>
	int mTimer;
	/// <summary>
	/// Set in Init; Update and the handlers read it, so Init must run before they do anything
	/// useful.
	/// </summary>
	private CoupleInfo mCoupleInfo;

	/// <summary>
	/// True once the matching photo or icon has loaded; Update keeps retrying each load while its
	/// flag is false.
	/// </summary>
	private bool mPhotoReadyNan = false;
    private bool mPhotoReadyNv = false;

	public GameObject mGiftDetail;
	
	public GameObject mBar;
	public GameObject mBar1;

	public GameObject mDetailLabel;
	public GameObject mDetailBtn;

	public UITexture mTextureDetail1;
	public UILabel mNum1;
	public UILabel mNum2;
	public UILabel mNum3;
	private bool mLoaded1 = false;

	public UITexture mTextureDetail2;
	private bool mLoaded2 = false;

	public UITexture mTextureDetail3;
	private bool mLoaded3 = false;

	private string path1;
	private string path2;
	private string path3;
	public UILabel mDetailLabelProgress;
	void Update(){
		if (mCoupleInfo == null)
			return;
		if (!mPhotoReadyNan) {
			mPhotoReadyNan = CMiscHelp.GetCustomUserPhoto(mTexture1,mCoupleInfo.UserId1,mCoupleInfo.Photo1,mCoupleInfo.Sex1,new Vector3(128,128,1));
		}
		if (!mPhotoReadyNv) {
			mPhotoReadyNv = CMiscHelp.GetCustomUserPhoto(mTexture2,mCoupleInfo.UserId2,mCoupleInfo.Photo2,mCoupleInfo.Sex2,new Vector3(128,128,1));
		}
		if (!mLoaded1) {
			mLoaded1 = CMiscHelp.SetTextureIcon(mTextureDetail1,path1,new Vector3(110,110,1));
		}
		if (!mLoaded2) {
			mLoaded2 = CMiscHelp.SetTextureIcon(mTextureDetail2,path2,new Vector3(110,110,1));
		}
		if (!mLoaded3) {
			mLoaded3 = CMiscHelp.SetTextureIcon(mTextureDetail3,path3,new Vector3(110,110,1));
		}
	}
	
	/// <summary>
	/// Fills the whole page; it also registers this object with the UI camera as the return target.
	/// </summary>
	public void Init(CoupleInfo coupleInfo)
	{
		m_FormGiftTileDesc.text = CTextHelp.GetInstance().GetText("Marriage_GiftTitle");
		if(mDetailLabel != null
		   && mDetailLabel.GetComponent<UILabel>() != null)
		{
			mDetailLabel.GetComponent<UILabel>().text =  CTextHelp.GetInstance().GetText("Marriage_GiftNotice");
		}
		// A value of 2 shows the partner title and marriage days and 1 shows the lover title and
		// hides the partner days; any other value leaves both titles as they are.
		int isLover = logicCardManager.GetInstance().Islover;
		if(isLover == 2)
		{
			mTitleLover.SetActive(false);
			mTitlePartner.SetActive(true);
			mLabelPartnerDay.text = coupleInfo.partnerDay;
		}
		else if(isLover == 1)
		{
			mTitleLover.SetActive(true);
			mTitlePartner.SetActive(false);
			mDayPartner.SetActive(false);
		}
		mCoupleInfo = coupleInfo;
		
		mPhotoReadyNan = CMiscHelp.GetCustomUserPhoto(mTexture1,coupleInfo.UserId1,coupleInfo.Photo1,coupleInfo.Sex1,new Vector3(128,128,1));
		mPhotoReadyNv = CMiscHelp.GetCustomUserPhoto(mTexture2,coupleInfo.UserId2,coupleInfo.Photo2,coupleInfo.Sex2,new Vector3(128,128,1));
		
		// Name widths are measured before the new text is set, so the VIP badges below can be
		// shifted by half the change in width.
		float width1 = CFontHelp.GetDrawPixelWidth(mLabel1Name);
		float width2 = CFontHelp.GetDrawPixelWidth(mLabel2Name);
		mLabel1Name.text = coupleInfo.Name1;
		mLabel2Name.text = coupleInfo.Name2;
		
		// Member level 0 colours the name by sex (0 uses the male colour, any other the female
		// colour); otherwise the colour key is "member" plus the level.
		if(coupleInfo.MemeberLevel_1 == 0)
		{
			if(coupleInfo.Sex1 == 0)
			{
				mLabel1Name.color = NGUITools.ParseColor(ColorMap.GetColorValue("male"),0);
			}
			else
			{
				mLabel1Name.color = NGUITools.ParseColor(ColorMap.GetColorValue("female"),0);
			}
		}
		else
		{
			mLabel1Name.color = NGUITools.ParseColor(ColorMap.GetColorValue("member"+coupleInfo.MemeberLevel_1),0);
		}
		
		if(coupleInfo.MemeberLevel_2 == 0)
		{
			if(coupleInfo.Sex2 == 0)
			{
				mLabel2Name.color = NGUITools.ParseColor(ColorMap.GetColorValue("male"),0);
			}
			else
			{
				mLabel2Name.color = NGUITools.ParseColor(ColorMap.GetColorValue("female"),0);
			}
		}
		else
		{
			mLabel2Name.color = NGUITools.ParseColor(ColorMap.GetColorValue("member"+coupleInfo.MemeberLevel_2),0);
		}
		
		if(coupleInfo.Vip1 > 0)
		{
			mSprite1Vip.spriteName = "V"+coupleInfo.Vip1;
			float width = CFontHelp.GetDrawPixelWidth(mLabel1Name);
			// Example: a name growing from 40 to 100 pixels moves the badge 30 pixels right,
			// keeping it beside the centred name.
			mSprite1Vip.transform.localPosition = mSprite1Vip.transform.localPosition + new Vector3((width - width1)/2.0f,0,0);
		}
		else
		{
			// With no VIP badge, the name moves 16 pixels right and the badge is hidden.
			mLabel1Name.transform.localPosition = mLabel1Name.transform.localPosition+new Vector3(16,0,0);
			mSprite1Vip.gameObject.SetActive(false);
		}
		
		if(coupleInfo.Vip2 > 0)
		{
			mSprite2Vip.spriteName = "V"+coupleInfo.Vip2;
			float width = CFontHelp.GetDrawPixelWidth(mLabel2Name);
			mSprite2Vip.transform.localPosition = mSprite2Vip.transform.localPosition + new Vector3((width - width2)/2.0f,0,0);
		}
		else
		{
			mLabel2Name.transform.localPosition = mLabel2Name.transform.localPosition+new Vector3(16,0,0);
			mSprite2Vip.gameObject.SetActive(false);
		}
		mLoveLevel.text = coupleInfo.LoverLevel.ToString();
		mLoveLevelDes.text = CTextHelp.GetInstance().GetText("love_lv_"+coupleInfo.LoverLevel);
		string des = CTextHelp.GetInstance().GetText("love_qinmi_des");
		string content = String.Format(des,coupleInfo.Qinmidu,coupleInfo.QinmiduDay+"/"+coupleInfo.QinmiDayMax);
		mLabelQinmidu.text = content;
		mLabelLoveDay.text = coupleInfo.LoveDay;
		long uid = IHelp.GetMainRole().GetUserId();
		if(coupleInfo.UserId1 == uid
		   || coupleInfo.UserId2 == uid)
		{
			// LoveTag 1 or 2 means no removal is pending, so only Remove is shown; any other value
			// starts the removal countdown from RemoveTime.
			if(coupleInfo.LoveTag == 1
			   || coupleInfo.LoveTag == 2)
			{
				mRemove.SetActive(true);
				mRestore.SetActive(false);
			}
			else
			{
				mTimer = coupleInfo.RemoveTime;
				mRemove.SetActive(false);
				mRestore.SetActive(true);

				// Only the player who started the removal sees Restore; the other sees the removed
				// banner instead.
				if(coupleInfo.FirstRemoveUserId == uid)
				{
					mBRemoved.SetActive(false);
				}
				else
				{
					mBRemoved.SetActive(true);
					mRestore.SetActive(false);
				}

				this.Invoke("ShowTimer",1);
			}
			// The kettle is shown when TreeTag is at least 1, and the effect object takes its
			// place otherwise.
			if(mCoupleInfo.TreeTag >= 1)
			{
				mShuihu.SetActive(true);
                mEffect.SetActive(false);
			}
			else
			{
				mShuihu.SetActive(false);
                mEffect.SetActive(true);
			}
		}
		else
		{
			mRemove.SetActive(false);
			mRestore.SetActive(false);
			mShuihu.SetActive(false);
            mLoveHis.SetActive(false);
		}
		
		if(coupleInfo.mGiftTag == 1)
		{
			mGift.SetActive(false);
			mGiftLabel.SetActive(false);
		}
		
		// The labels show the raw intimacy before clamping, so they can read above gitfMax while
		// the bar cannot.
		mLabelProgress.text = mCoupleInfo.Qinmidu+"/"+mCoupleInfo.gitfMax;
		mDetailLabelProgress.text = mCoupleInfo.Qinmidu+"/"+mCoupleInfo.gitfMax;
		coupleInfo.Qinmidu = Mathf.Clamp(mCoupleInfo.Qinmidu,0,mCoupleInfo.gitfMax);
		
		// The bar width is intimacy as a share of 255: 50 out of 200 gives 63.75, and a result of
		// 0 or less becomes 1.
		float x = (255f*coupleInfo.Qinmidu)/coupleInfo.gitfMax;
		
		if(x <= 0)
			x = 1;
		if(mCoupleInfo.Qinmidu <= 0)
		{
			mBar.gameObject.SetActive(false);
			mBar1.gameObject.SetActive(false);
		}
		else
		{
			mBar.gameObject.SetActive(true);
			mBar1.gameObject.SetActive(true);
		}
		
		mBar.transform.localScale = new Vector3(x,8,1);


		
		// Only a member of the couple gets the gift-detail button and the gift animation, and only
		// once intimacy reaches gitfMax.
		if(coupleInfo.UserId1 == uid
		   || coupleInfo.UserId2 == uid)
		{
			if(coupleInfo.Qinmidu < coupleInfo.gitfMax)
			{
				
				mDetailBtn.SetActive(false);
				mDetailLabel.SetActive(true);
			}
			else
			{
				mDetailBtn.SetActive(true);
				mDetailLabel.SetActive(false);
			}
			
			if(coupleInfo.Qinmidu >= coupleInfo.gitfMax)
			{
				mGift.GetComponent<Animation>().enabled = true;
			}
			else
			{
				mGift.GetComponent<Animation>().enabled = false;
			}
		}
		else
		{
			mDetailBtn.SetActive(false);
			mDetailLabel.SetActive(true);
			mGift.GetComponent<Animation>().enabled = false;
		}
		
		// Gift icon paths come from the three GiftDetail ids; any icon that fails to load here is
		// retried in Update.
		path1 = CShopManager.GetIconPath(coupleInfo.GiftDetail1);
		path2 = CShopManager.GetIconPath(coupleInfo.GiftDetail2);
		path3 = CShopManager.GetIconPath(coupleInfo.GiftDetail3);
		mLoaded1 = CMiscHelp.SetTextureIcon(mTextureDetail1,path1,new Vector3(110,110,1));
		mLoaded2 = CMiscHelp.SetTextureIcon(mTextureDetail2,path2,new Vector3(110,110,1));
		mLoaded3 = CMiscHelp.SetTextureIcon(mTextureDetail3,path3,new Vector3(110,110,1));
		mNum1.text = "X "+coupleInfo.num1;
		mNum2.text = "X "+coupleInfo.num2;
		mNum3.text = "X "+coupleInfo.num3;

		// Passes both ids and sexes to the shop model, requests both avatars and shows the couple
		// models.
		shopModel.GetInstance().SetCoupleIds(coupleInfo.UserId1,coupleInfo.Sex1,coupleInfo.UserId2,coupleInfo.Sex2);
	    CAvatarEquipManager.GetInstance().GetAvatarInfo(coupleInfo.UserId1);
		CAvatarEquipManager.GetInstance().GetAvatarInfo(coupleInfo.UserId2);
		shopModel.GetInstance().SwitchCoupleModel(true, true);

		Camera uiCam = IHelp.GetUICamera();
		if (null != uiCam)
			uiCam.transform.SendMessage("SetWatchReturnObj", this.gameObject,SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Goes back to the card page and tells the UI camera to clear its stored return target.
	/// </summary>
	void OnClkReturn()
	{
		CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_Card);
		Camera uiCam = IHelp.GetUICamera();
		if (null != uiCam)
		{
			uiCam.transform.SendMessage("ClearWatchReturnObj",SendMessageOptions.DontRequireReceiver);
			uiCam.transform.SendMessage("OnClkReturn2MainPage",SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Adds add to the daily intimacy and replaces the total with qinmidu, then redraws the level,
	/// labels and bar the same way Init does.
	/// </summary>
	public void RefreshInfo(int add,int qinmidu,int times,int loveLevel)
	{
		mLoveLevel.text = loveLevel.ToString();
		mLoveLevelDes.text = CTextHelp.GetInstance().GetText("love_lv_"+loveLevel);
		mCoupleInfo.QinmiduDay = mCoupleInfo.QinmiduDay + add;
		mCoupleInfo.Qinmidu = qinmidu;
		string des = CTextHelp.GetInstance().GetText("love_qinmi_des");
		string content = String.Format(des,mCoupleInfo.Qinmidu,mCoupleInfo.QinmiduDay+"/"+mCoupleInfo.QinmiDayMax);
		mLabelQinmidu.text = content;

		mLabelProgress.text = mCoupleInfo.Qinmidu+"/"+mCoupleInfo.gitfMax;
		mDetailLabelProgress.text = mCoupleInfo.Qinmidu+"/"+mCoupleInfo.gitfMax;
		mCoupleInfo.Qinmidu = Mathf.Clamp(mCoupleInfo.Qinmidu,0,mCoupleInfo.gitfMax);
		
		float x = (255f*mCoupleInfo.Qinmidu)/mCoupleInfo.gitfMax;
		
		if(x <= 0)
			x = 1;
		if(mCoupleInfo.Qinmidu <= 0)
		{
			mBar.gameObject.SetActive(false);
			mBar1.gameObject.SetActive(false);
		}
		else
		{
			mBar.gameObject.SetActive(true);
			mBar1.gameObject.SetActive(true);
		}
		
		mBar.transform.localScale = new Vector3(x,8,1);
		if(mCoupleInfo.Qinmidu < mCoupleInfo.gitfMax)
		{	
			mDetailBtn.SetActive(false);
			mDetailLabel.SetActive(true);
			
			if(mCoupleInfo.Qinmidu >= mCoupleInfo.gitfMax)
			{
				mGift.GetComponent<Animation>().enabled = true;
			}
			else
			{
				mGift.GetComponent<Animation>().enabled = false;
			}
		}
		else
		{
			mDetailBtn.SetActive(true);
			mDetailLabel.SetActive(false);
			mGift.GetComponent<Animation>().enabled = false;
		}
		
		// times of 0 or less hides the kettle and shows the effect; otherwise the kettle plays its
		// "kettle1" animation.
		if(times <= 0)
		{
			mShuihu.SetActive(false);
            mEffect.SetActive(true);
		}
		else
		{
			mShuihu.GetComponent<Animation>().CrossFade("kettle1");
 
		}
	}

	/// <summary>
	/// type 3 finishes a removal and leaves the page, type 1 starts the countdown, and type 2
	/// cancels it after a restore.
	/// </summary>
	public void ReliveLovers(int type,int time,long firstUserId)
	{
		if (type == 3)
		{
			int state = IHelp.GetMainRole().GetNetProperty().GetInt("LoveState");
			// LoveState 2 is reset to 0 once the removal is done.
			if (state == 2)
				IHelp.GetMainRole().GetNetProperty().SetInt("LoveState",0);
			shopModel.GetInstance().DestroyCoupleModels();
			string msg = CTextHelp.GetInstance().GetText("remove_partner_success");
			CMsgManager.GetInstance().PushHint(msg,true);
			CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_Card);
		}
		else if(type == 1)
		{
			mRemove.SetActive(false);
			mRestore.SetActive(true);
			mTimer = time;
			// The countdown length comes from the "couple_remove_time" text entry; int.Parse
			// throws if that text is not a whole number.
			mTimer = int.Parse(CTextHelp.GetInstance().GetText("couple_remove_time"));
			long uid = IHelp.GetMainRole().GetUserId();
			mCoupleInfo.FirstRemoveUserId = firstUserId;
			if(mCoupleInfo.FirstRemoveUserId == uid)
			{
				mBRemoved.SetActive(false);
				mRestore.SetActive(true);
				mRemove.SetActive(false);
			}
			else
			{
				mBRemoved.SetActive(true);
				mRestore.SetActive(false);
				mRemove.SetActive(false);
			}
			// The first tick is scheduled only when the countdown is above zero.
			if (mTimer > 0)
				this.Invoke("ShowTimer",1);
		}
		else if(type == 2)
		{
			mRemove.SetActive(true);
			mRestore.SetActive(false);
			mBRemoved.SetActive(false);
			this.CancelInvoke("ShowTimer");
		}
	}
	
	/// <summary>
	/// Example: starting at 3 it shows 2, 1 and 0, then removes the couple models and goes to the
	/// card page.
	/// </summary>
	void ShowTimer()
	{
		mTimer --;
		string str = CMiscHelp.ToTimeFormat(mTimer);
		mLabelTimer.text = str;
		mmLabelBTimer.text = str;
		if(mTimer <= 0)
		{
			this.CancelInvoke("ShowTimer");
			shopModel.GetInstance().DestroyCoupleModels();
			CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_Card);
		}
		else{
			this.Invoke("ShowTimer",1);
		}
	}
	
	void OnClickHelp()
	{
		// The help box is left-aligned; OnClickCallBack puts the alignment back to centre when it
		// closes.
		CMsgBoxControl.GetInstance().SetPivot(UIWidget.Pivot.Left);
		string txt = CTextHelp.GetInstance().GetText("couple_help_2");
		txt += "\r\n";
		txt += CTextHelp.GetInstance().GetText("couple_help_3");
		txt += "\r\n";
		txt += CTextHelp.GetInstance().GetText("couple_help_4");
		txt += "\r\n";
		txt += CTextHelp.GetInstance().GetText("couple_help_5");
		CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_Confirm,txt,OnClickCallBack);
	}
	
	/// <summary>
	/// The prompt names the other person; LoveState 2 switches the text from ending the
	/// relationship to ending the marriage.
	/// </summary>
	void OnClickRemove()
	{
		string name = string.Empty;
		if(IHelp.GetMainRole().GetUserId() == mCoupleInfo.UserId1)
		{
			name = mCoupleInfo.Name2;
		}
		else
		{
			name = mCoupleInfo.Name1;
		}
		int state = IHelp.GetMainRole().GetNetProperty().GetInt("LoveState");
		string content = CTextHelp.GetInstance().GetText("remove_love");
		if (state == 2)
		{
			content = CTextHelp.GetInstance().GetText("remove_partner");
		}
		string msg = String.Format(content,name);
		CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_ConfirmCancel,msg,OnRemoveCallBack);

	}
	
	void OnClickRestore()
	{
		CoupleCardManager.GetInstance().RemoveReliveLover(2);
	}
	
	void OnClickShowGift()
	{
		mGiftDetail.SetActive(true);
		mAnim.Play("appeared");
		
	}
	

	
	void OnCloseGiftDetail()
	{
		mGiftDetail.SetActive(false);
	}

	public Animation mAnim;

	/// <summary>
	/// A gift is claimed only when it is enabled and not yet taken, and only by a member of the
	/// couple; others get a hint.
	/// </summary>
	private void OnClickGift()
	{
		if(mCoupleInfo.mGiftEnable == true
		   && mCoupleInfo.mGiftTag == 0)
		{
			long uid = IHelp.GetMainRole().GetUserId();
			if(mCoupleInfo.UserId1 == uid
			   || mCoupleInfo.UserId2 == uid)
			{
				CoupleCardManager.GetInstance().GetGift();
			}
			else
			{
				string msg = CTextHelp.GetInstance().GetText("couple_gift_enable");
				CMsgManager.GetInstance().PushHint(msg,true);
			}
		}
	}
	
	/// <summary>
	/// Result 1 means the claim succeeded, so the gift, its label and the detail panel are hidden.
	/// </summary>
	public void OnFreshGift(int result)
	{
		if(result == 1)
		{
			mGift.SetActive(false);
			mGiftLabel.SetActive(false);
			string msg = CTextHelp.GetInstance().GetText("couple_gift");
			CMsgManager.GetInstance().PushHint(msg,true);
			
			mGiftDetail.SetActive(false);
		}
	}

	public GameObject mLoveHis;

	private void OnClickLoveHis()
	{
		CoupleCardManager.GetInstance().RequestLoveLog();
	}

	/// <summary>
	/// Clicks do nothing while the kettle is hidden; when TreeTag is at least 1, the kettle
	/// animation starts and SendTree sends the watering request one second later.
	/// </summary>
	private void OnClickTree()
	{
		if (mShuihu.activeSelf == false)
		{
			return;
		}

		if(mCoupleInfo.TreeTag >= 1)
		{
			mShuihu.GetComponent<Animation>().CrossFade("kettle");
			StartCoroutine(SendTree());
		}
		else
		{
			string msg = CTextHelp.GetInstance().GetText("couple_tree_disable");
			CMsgManager.GetInstance().PushHint(msg,true);
		}
	}

	private void OnClickFruit()
	{

	}

	IEnumerator SendTree()
	{
		yield return new WaitForSeconds(1);
		CoupleCardManager.GetInstance().WaterTree();
	}


	
	/// <summary>
	/// If the player confirms, married couples (LoveState 2) get BreakMarry; all others get
	/// RemoveReliveLover(1), the same call that OnClickRestore makes with 2.
	/// </summary>
	void OnRemoveCallBack(bool bConfirmed, CDataArray userData)
	{
		if(bConfirmed)
		{
			int state = IHelp.GetMainRole().GetNetProperty().GetInt("LoveState");
			if (state == 2)
			{
				CoupleCardManager.GetInstance().BreakMarry();
			}
			else
			{
				CoupleCardManager.GetInstance().RemoveReliveLover(1);
			}
		}
	}
	
	void OnClickCallBack(bool bConfirmed,CDataArray userData)
	{
		CMsgBoxControl.GetInstance().SetPivot(UIWidget.Pivot.Center);
	}

	public UILabel m_FormGiftTileDesc;

	public GameObject mTitleLover;
	public GameObject mTitlePartner;

	public GameObject mDayLover;
	public GameObject mDayPartner;
}
