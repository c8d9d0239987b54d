/*
 * Runs the marriage room screen. Start clears the start and end flags in CMarryListManager and
 * fills in the candy give panel and the room id. Update then polls shared managers every frame: it
 * turns those flags into OnReceiveMarryStart or OnMarryEnd, refreshes the candy stock and watcher
 * count, and reads the host names until both arrive. Button handlers keep a give count within the
 * candy stock and send messages through CDataArray. The bag and shop open only after CStateManager
 * confirms a role-state change, and CloseBagOrShop restores the panels and state; a role whose
 * Hide property is 1 is refused both.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using ZaldaDor.Net;


public class uiMarryRoom : MonoBehaviour 
{
	public UILabel mLabelRoomId;
	public UILabel mLabelName1;
	public UILabel mLabelName2;
	public UILabel mLabelLookNum;

	public GameObject mCandy;
	public GameObject m_uiShortCut;
	public GameObject m_uiBagAndShop;
	public GameObject m_uiChatMessageList;
	public GameObject m_uiMainMarryRoom; 
	public GameObject m_WndInvite;		// 邀請對話框
	public GameObject mInvite; 	//邀请按钮
	public GameObject m_BGInvite;		// 点击空白处隐藏邀请对话框
	public GameObject mStart; 
	public GameObject mBless;
	public GameObject mGiveCandy;
	public AmountWnd mAmountWnd;

	/// <summary>
	/// Stock of prop 30005, re-read every Update; OnAdd uses it as the ceiling for mGiveNum.
	/// </summary>
	private int mNumCandy;
	
	public UITexture mTexture;
	
	/// <summary>
	/// Stays false until SetTextureIcon reports success, so Update keeps retrying the icon load
	/// each frame.
	/// </summary>
	bool mLoaded;

	public UILabel mLabelNum;
	
	public UILabel mLabelName;

	public UILabel mLabelDes;

	public UILabel mLabelGiveNum;

	/// <summary>
	/// Kept at least 1 by OnDel and at most mNumCandy by OnAdd, and reset to 1 whenever the give
	/// panel opens.
	/// </summary>
	private int mGiveNum = 1;
	
	/// <summary>
	/// An empty name means the host data has not been read yet; Update re-reads the scene
	/// properties until both names are non-empty.
	/// </summary>
	private string name1 = string.Empty;
	private string name2 = string.Empty;
	private long  userId1;
	private long userId2;

	public Transform mLogicRoot;
	public GameObject mBtnBagAndShop;

	public uiCandies m_Candy;			// 糖果

	/// <summary>
	/// Let OnMarryEnd reopen whichever panel was open; CloseBagOrShop clears both.
	/// </summary>
	private bool shopIsOpen;			// 商店打开状态
	private bool bagIsOpen;			// 背包打开状态
	/// <summary>
	/// Overwritten every Update from the scene's WatchNumMax and WatchNum, so 50 only lasts until
	/// the first frame.
	/// </summary>
	private int max = 50;
	private int num = 50;

	// Use this for initialization
	void Start ()
	{
        // Replaces any inspector value with a child found by path; if the path is absent, reading
        // .gameObject on the null result throws.
        mBtnBagAndShop = transform.FindChild("ShortcutMenu/anchorTR").gameObject;

		// Cleared here so Update does not act on a start or end flag raised before this screen
		// began.
		CMarryListManager.GetInstance().MarryStart = false;
		CMarryListManager.GetInstance().MarryEnd = false;

		mNumCandy = CPropManager.GetInstance().GetPropAmount(30005);
		mLabelNum.text = mNumCandy.ToString();
		mLabelGiveNum.text = "1";
		mGiveNum = 1;
		CDataProperty prop = CPropManager.GetLocalProperty(30005);
		// Missing prop data returns early, leaving the description, name, room id and avatar
		// visibility unset.
		if (prop == null)
		{
			return;
		}
		mLabelDes.text = prop.GetWideStr("desc","desc");
		mLabelName.text = CPropManager.GetName(30005);

		WaitingRoomHelper.IsNeedRefreshRoomID = true;
		// Pads to five digits, so room 42 shows "00042", and a missing id (-1) shows "-00001".
		mLabelRoomId.text = string.Format("{0:D5}", IHelp.GetMainRole().GetNetProperty().GetInt("RoomId", -1)); ;
		// Passes true exactly when the main role's Hide property is 1.
		CMiscHelp.SetAvatarVisible(1 == IHelp.GetMainRole().GetNetProperty().GetInt("Hide",0));
	}

	void OnMarryEnd()
	{
		mStart.SetActive(false);
		mBless.SetActive(false);

        // Besides the buttons, hides the candy UI; if the bag or shop is open, its open request is
        // issued again.
        if (this.m_Candy != null)
        {
            this.m_Candy.gameObject.SetActive(false);
        }
		if(bagIsOpen)
			OpenBag();
		else if(shopIsOpen)
			OpenShop();
	}

	void OnReceiveMarryStart()
	{
		 // LogicRoot is looked up by name only the first time and then cached.
		 if (mLogicRoot == null )
		 {
			mLogicRoot = GameObject.Find("LogicRoot").transform;
		 }

		//PV规定婚宴开始播放剧情时不弹出看广播	
		CChatManager.GetInstance().DestroyUI();
		CDelayBindWndCtrl.GetInstance().DestroyAll();
		// DontRequireReceiver keeps SendMessage from logging an error when no script on LogicRoot
		// handles OnStartStoryBoard.
		mLogicRoot.SendMessage("OnStartStoryBoard", SendMessageOptions.DontRequireReceiver); 
	}

	void OnStartMarry()
	{
		// Sends a message holding only 1517; no local state changes here.
		CDataArray msgData = new CDataArray();
		msgData.Push(1517);
		msgData.Flush();
	}

	void OnAdd()
	{
		// Stops at the stock, e.g. with 3 candies a count of 3 stays 3.
		if (mGiveNum >= mNumCandy)
			return;
		mGiveNum++;
		mLabelGiveNum.text = mGiveNum.ToString();
	}

	void OnDel()
	{
		// Decrements first and then clamps, so a count of 1 stays 1.
		mGiveNum--;
		if (mGiveNum <= 1)
		{
			mGiveNum = 1;
		}
		mLabelGiveNum.text = mGiveNum.ToString();
	}

	void OnMax()
	{
		// Takes the whole stock as read at the last Update.
		mGiveNum = mNumCandy;
		mLabelGiveNum.text = mGiveNum.ToString();
	}

	void OnCloseGive()
	{
		mGiveCandy.SetActive(false);
	}
	
	void OnClickShowCandy()
	{
		// The give panel opens only with stock on hand; otherwise only a hint is shown.
		if (mNumCandy > 0)
		{
			mGiveCandy.SetActive(true);
			mLabelNum.text = mNumCandy.ToString();
			mLabelGiveNum.text = "1";
			mGiveNum = 1;
		}
		else
		{
			string hint = CTextHelp.GetInstance().GetText("candy_not_enough");
			CMsgManager.GetInstance().PushHint(hint, false);
		}
	}
	
	void OnSureBuy()
	{

	}

	private void OnClickGiveCandy()
	{
        // Sends 958 followed by the count; the panel closes and the success hint appears right
        // after Flush without waiting for a reply.
        CDataArray msgData = new CDataArray();
        msgData.Push(958);
		msgData.Push(mGiveNum);
		msgData.Flush();
		
		mGiveCandy.SetActive(false);
		
		string hint = CTextHelp.GetInstance().GetText("candy_give_success");
		CMsgManager.GetInstance().PushHint(hint, false);
	}

	void OnBless()
	{
		Debug.Log("#####bless");
		// InitUI runs before Init, which gets the room id, or -1 when RoomId is missing.
		ZaldaDor.Logic.CBlessManager.GetInstance().InitUI();
		ZaldaDor.Logic.CBlessManager.GetInstance().Init(IHelp.GetMainRole().GetNetProperty().GetInt("RoomId",-1));
	}

	/// <summary>
	/// 显示对话框
	/// </summary>
	void OnClkShowInvite()
	{
		// Only m_WndInvite is null-checked; m_BGInvite is toggled with it so a click on the
		// background can hide the dialog.
		if(null!=m_WndInvite)
		{
			m_WndInvite.SetActive(true);
			m_BGInvite.SetActive(true);
		}
	}

	/// <summary>
	/// 隐藏对话框
	/// </summary>
	public void OnClkHideInvite()
	{
		if(null!=m_WndInvite)
		{
			m_WndInvite.SetActive(false);
			m_BGInvite.SetActive(false);
		}
	}

    void OpenBag()
    {

		// Watchers (Hide == 1) get a hint instead of the bag.
		if(IHelp.GetMainRole().GetNetProperty().GetInt("Hide", 0) == 1)
		{
			string hint = CTextHelp.GetInstance().GetText("marry_look_not_bag");
			CMsgManager.GetInstance().PushHint(hint, false);
			return;	
		}
        // The state change reports back through OpenBagResult, and only there do the panels
        // switch; a false result leaves the screen unchanged.
        CStateManager.GetInstance().ChangeMainRoleState(2, 1, OpenBagResult, null);
    }

    void OpenBagResult(bool result, int state, int op, CDataArray data)
    {
        if (result)
        {
            // Hides the candy manager UI, then swaps the room panels for the bag panel.
            SetCCandyManager(false);

            m_uiShortCut.SetActive(false);
            m_uiBagAndShop.SetActive(true);
            m_uiChatMessageList.SetActive(false);
            m_uiMainMarryRoom.SetActive(false);

            if (null != this.m_Candy)
            {
                this.m_Candy.gameObject.SetActive(false);
            }
            CWaitingRoomCtrl.Change2BagShow();
            bagIsOpen = true;
        }
    }

    void OpenShop()
    {
		if(IHelp.GetMainRole().GetNetProperty().GetInt("Hide", 0) == 1)
		{
			string hint = CTextHelp.GetInstance().GetText("marry_look_not_shop");
			CMsgManager.GetInstance().PushHint(hint, false);
			return;	
		}
        // Same flow as OpenBag, requesting state 1 and finishing in OpenShopResult.
        CStateManager.GetInstance().ChangeMainRoleState(1, 1, OpenShopResult, null);
    }

    void OpenShopResult(bool result, int state, int op, CDataArray data)
    {
        if (result)
        {
            SetCCandyManager(false);

            m_uiShortCut.SetActive(false);
            m_uiBagAndShop.SetActive(true);
            m_uiChatMessageList.SetActive(false);
            m_uiMainMarryRoom.SetActive(false);

            if (null != this.m_Candy)
            {
                this.m_Candy.gameObject.SetActive(false);
            }
            CWaitingRoomCtrl.Change2ShopShow();
            shopIsOpen = true;
        }
    }

	void OnClkToTask()
	{
		CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(enumPersonPage.PersonPage_Task, true);
	}

	void OnClkToActivity()
	{
		CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(enumPersonPage.PersonPage_Activity, true);
	}
    
    void CloseBagOrShop()
    {
		// Undoes what OpenBagResult or OpenShopResult did, restoring the candy UI and the room
		// panels.
		SetCCandyManager(true);
		
		m_uiBagAndShop.SetActive(false);
        m_uiShortCut.SetActive(true);
        m_uiChatMessageList.SetActive(true);
        m_uiMainMarryRoom.SetActive(true);

        if (null != this.m_Candy)
        {
            this.m_Candy.gameObject.SetActive(true);
        }

        CWaitingRoomCtrl.CloseShopOrBag();

		// Hides the loading effect under LogicRoot if it is still showing.
		GameObject obj = GameObject.Find("LogicRoot/LoadingEff");
		if (null != obj && obj.activeInHierarchy)
		{
			obj.SetActive(false);
		}
       
		long user = IHelp.GetMainRole().GetUserId();
		// Requests the role's current state again with op 0 and no callback, then clears both open
		// flags.
		CStateManager.GetInstance().ChangeMainRoleState(CStateManager.GetInstance().GetRoleState(user), 0, null, null);
		bagIsOpen = false;
		shopIsOpen = false;
    }

	private void SetCCandyManager(bool flag)
	{
		// Touches the candy UI only when it exists and the candy count is above zero.
		if (null != CCandyManager.GetInstance().GetUI() && CCandyManager.GetInstance().GetNum() > 0)
        {
			CMiscHelp.SetActive(CCandyManager.GetInstance().InitUI(), flag);
        }
	}

	void OnClick()
	{
		// Quitting happens only in OnQuitConfirmCallback after the player confirms.
		CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_ConfirmCancel, "marryRoom_quit_confirm_tips", OnQuitConfirmCallBack);
	}

	void OnQuitConfirmCallBack(bool bConfirmed, CDataArray userData)
	{
		if (!bConfirmed)
		{
			return;
		}
		
		//打断等待过程
		if ( CRoot.GetInstance().GetNetControl().GetNetState() != enumNetState.enumNetStateWaittingLoginLobby)
        {
			//发离开消息到服务器
            CRoot.GetInstance().GetNetControl().SetNetState(enumNetState.enumNetStateWaittingLoginLobby);

            //发确认离开
            CDataArray msgData = new CDataArray();
            msgData.Push(100);
            msgData.Flush();
        }

	}
	
	void Update()
    {
		// Checked every frame, so the bag and shop button is hidden whenever the role becomes a
		// watcher.
		if (null != mBtnBagAndShop && mBtnBagAndShop.activeSelf && 1 == IHelp.GetMainRole().GetNetProperty().GetInt("Hide", 0))
		{
			mBtnBagAndShop.SetActive(false);
		}

		// Changed is not cleared here, so the candy UI is re-fetched and m_Candy rebound every
		// frame while both flags hold.
		if (CCandyManager.GetInstance().Changed && CCandyManager.GetInstance().IsMarriySceneReady)
		{
			GameObject candy = CCandyManager.GetInstance().InitUI();
			CMiscHelp.SetActive(candy, true);
			m_Candy = (null != candy) ? candy.GetComponent<uiCandies>() : null;
		}

		// Each flag is cleared before its handler runs, so every raise is handled once.
		if (CMarryListManager.GetInstance().MarryStart)
		{
			CMarryListManager.GetInstance().MarryStart = false;
			OnReceiveMarryStart();
		}

		if (CMarryListManager.GetInstance().MarryEnd)
		{
			CMarryListManager.GetInstance().MarryEnd = false;
			OnMarryEnd();
		}
        // CRoot is ticked from this Update with the frame's delta time.
        CRoot.GetInstance().OnTick(Time.deltaTime);

		mNumCandy = CPropManager.GetInstance().GetPropAmount(30005);

		if (!mLoaded)
		{
			string iconpath = CShopManager.GetIconPath(30005);
			
			mLoaded = CMiscHelp.SetTextureIcon(mTexture, iconpath, new Vector3(66f, 66f, 1f));
		}	
		
		max = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("WatchNumMax", 0);
		num = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("WatchNum", 0);
		
		// With 12 watchers out of 50, "12/50" is placed into the localized format string.
		mLabelLookNum.text = string.Format(CTextHelp.GetInstance().GetText("Wnd_WaittingMarriage_LookNum") ,num + "/" + max);
		
		if (name1 == string.Empty || name2 == string.Empty)
		{
			userId1 = IHelp.GetSceneManager().GetSceneNetProperty().GetLong("RoomHostId1", 0L);
			userId2 = IHelp.GetSceneManager().GetSceneNetProperty().GetLong("RoomHostId2", 0L);
			
			int userSex1 = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("RoomHostSex1", 0);
			int userSex2 = IHelp.GetSceneManager().GetSceneNetProperty().GetInt("RoomHostSex2", 0);
			
			
			name1 = IHelp.GetSceneManager().GetSceneNetProperty().GetWideStr("RoomHostName1", string.Empty);
			name2 = IHelp.GetSceneManager().GetSceneNetProperty().GetWideStr("RoomHostName2", string.Empty);
			
			long selfId = IHelp.GetMainRole().GetUserId();
			// Either host gets the start, candy and invite buttons; any other viewer gets only
			// bless.
			if (userId1 == selfId || userId2 == selfId)
			{
				mStart.SetActive(true);
				mBless.SetActive(false);
				mCandy.SetActive(true);
				mInvite.SetActive(true);
			}
			else
			{
				mStart.SetActive(false);
				mBless.SetActive(true);
				mCandy.SetActive(false);
				mInvite.SetActive(false);
			}
			
			mLabelName1.text = name1;
			mLabelName2.text = name2;
			// Sex 0 selects the male colour, and any other value the female colour.
			if(userSex1 == 0)
			{
				mLabelName1.color = NGUITools.ParseColor(ColorMap.GetColorValue("male"),0);
			}
			else
			{
				mLabelName1.color = NGUITools.ParseColor(ColorMap.GetColorValue("female"),0);
			}
			
			if(userSex2 == 0)
			{
				mLabelName2.color = NGUITools.ParseColor(ColorMap.GetColorValue("male"),0);
			}
			else
			{
				mLabelName2.color = NGUITools.ParseColor(ColorMap.GetColorValue("female"),0);
			}
		}
	}
}
