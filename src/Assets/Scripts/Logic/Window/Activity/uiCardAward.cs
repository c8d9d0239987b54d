/*
 * Shows a card award page that requests the current activity's detail when enabled and, each
 * frame, refreshes once that detail is ready and newly updated. A negative remaining-day count
 * switches to the recharge view; otherwise the award view shows the remaining days and the award
 * count, and the accept button is enabled only when the state is 0. Accepting hides the button at
 * once and asks the activity manager for the award, while the recharge button opens the recharge
 * page if page changes and diamond purchases are allowed.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;


public class uiCardAward : uiActivityPage 
{
	public Transform m_awardPage;
    public Transform m_rechargePage;
	public UILabel m_leftDay;
	public UILabel m_awardCount;

	public uiCardAward()
	{
	}

	void Awake() 
	{
		
	}

	// Use this for initialization
	void Start() 
	{

	}
	
	// Update is called once per frame
	void Update() 
	{
		IActivityDetail activityInfo = CActivityManager.CurrentActivityDetail;
		if (null == activityInfo) {
			return;
		}
        if (activityInfo.IsNewUpdate() && activityInfo.IsDataReady()) {
            OnFreshPage(activityInfo);
        }
	}
	
	/// <summary>
	/// 页面初始化
	/// </summary>
	protected override void OnInitialPage() 
	{
		CActivityManager.GetInstance().RequestActivityDetail( CActivityManager.CurrentActivityID );
	}

	protected override void OnReleasePage()
	{
	}
	
	//-----------------------
	//刷新信息
	//-----------------------
	protected void OnFreshPage(IActivityDetail activityInfo) 
	{
		CCardActivity newActivityInfo = (CCardActivity)activityInfo;
		
		
		// Zero remaining days still counts as active and shows the award view.
		if(newActivityInfo.getLeftDayNum() < 0)
		{
			m_awardPage.gameObject.SetActive(false);
            m_rechargePage.gameObject.SetActive(true);
		}
		else
		{
			m_awardCount.text = newActivityInfo.getAwardCount().ToString();
			m_leftDay.text = newActivityInfo.getLeftDayNum().ToString(); 
			
			m_awardPage.gameObject.SetActive(true);
            m_rechargePage.gameObject.SetActive(false);
			
			SetAcceptBtnEnale( (newActivityInfo.getState() == 0) );
		}
		
		newActivityInfo.SetNewTag(false);
	}
	
	private void SetAcceptBtnEnale(bool bEnable)
	{
		// Children are found by path, so a renamed or moved child makes FindChild return null and
		// the GetComponent call throw.
		UISprite sprite = m_awardPage.FindChild("Awards/bg3").GetComponent<UISprite>();
		sprite.spriteName = bEnable ? "GetButton" : "getMark";
		m_awardPage.FindChild("Awards/bg3/btn").gameObject.SetActive(bEnable);
	}
	
	//-----------------------
	//领取
	//-----------------------
	private void OnClickAccept() 
	{
		// Checks the component's own enabled flag, not the button's state.
		if(enabled)
		{
			SetAcceptBtnEnale(false);
			CActivityManager.GetInstance().AcceptAward( CActivityManager.CurrentActivityID );
		}		
	}

    //----------------------
    //充值
    //----------------------
    private void OnClickRecharge()
    {
        if(!CDelayBindWndCtrl.GetInstance().IsEnableChangePage)
        {
            return;
        }
        if(!CurrencyGetManager.CanDo(enumCurrencyType.DIAMOND)){
			return;
		}
        CInputStatistics.Increase(SIT.AddDiamond);		
        CDelayBindWndCtrl.GetInstance().SetUIPageVisibleDirectly(enumPersonPage.PersonPage_Recharge,true);
    }

}
