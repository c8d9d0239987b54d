/*
 * Shows a guild activity page: when enabled it reveals the award panel and requests the current
 * activity's detail, then each frame polls the activity manager until that detail is ready and
 * flagged as newly updated. The refresh casts the detail to the guild activity type, fills the
 * date and description label, turns the award package into award-panel entries with an accept
 * state, and clears the detail's new tag. Accepting an award is passed to the activity manager
 * under the current activity id.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;


public class uiActivityInGuild : uiActivityPage
{
    public uiActivityAward m_uiAward;
	public UILabel m_ShowDateAndDeclare;

	public uiActivityInGuild()
	{
	}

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
        if (null != m_uiAward) {
            m_uiAward.gameObject.SetActive(true);
        }

		CActivityManager.GetInstance().RequestActivityDetail( CActivityManager.CurrentActivityID );
	}

    protected override void OnReleasePage()
	{
        if (null != m_uiAward) {
            m_uiAward.gameObject.SetActive(false);
        }
	}
	
	//-----------------------
	//刷新信息
	//-----------------------
	protected void OnFreshPage(IActivityDetail activityInfo) 
	{
		// The cast throws if the current detail belongs to some other activity type.
		CActivityINGuild newActivityInfo = (CActivityINGuild)activityInfo;
		
		CAwardInfo awardPack = newActivityInfo.AwardPackage;
		m_ShowDateAndDeclare.text = string.Format( 
			CTextHelp.GetInstance().GetText("InGuild_Activety_ShowAndDaclare"),
		    CActivityManager.GetInstance().GetCommonActivityTime(activityInfo.startTime,activityInfo.endTime),
			CActivityManager.GetInstance().GetCommonDescText(CActivityManager.CurrentActivityID));
			
		
        if (null != m_uiAward && null != awardPack) {
            // Copies each award item's amount and config id into a new array sized by the package
            // count; an empty package gives an empty array.
            uiActivityAward.AwardInfo[] awardArr = new uiActivityAward.AwardInfo[awardPack.AwardCount];
            for(int index = 0; index<awardPack.AwardCount; ++index) {
                awardArr[index] = new uiActivityAward.AwardInfo();
                awardArr[index].Amount = awardPack.GetAwardItem(index).Amount;
                awardArr[index].ConfigId = awardPack.GetAwardItem(index).ConfigId;
            }

            enumAwardState acceptState = enumAwardState.DisableAccept;
            // Finish flag 0 keeps accepting disabled, 1 enables it, and any other value, for
            // example 2, shows the award as already accepted.
            if(newActivityInfo.GetIsFinish() == 0)
            {
                  acceptState = enumAwardState.DisableAccept;
            }
            else if(newActivityInfo.GetIsFinish() == 1)
            {
                acceptState = enumAwardState.EnableAccept;
            }
            else
            {
                acceptState = enumAwardState.Accepted;
            }
            m_uiAward.InitAward(acceptState, awardArr, new uiActivityAward.OnAcceptAward(OnAcceptAward));
            m_uiAward.gameObject.SetActive(true);
        }
		
		newActivityInfo.SetNewTag(false);
	}
	
	//-----------------------
	//领取
	//-----------------------
	private void OnAcceptAward(uiActivityAward.AwardInfo[] awardArr) 
	{
		CActivityManager.GetInstance().AcceptAward( CActivityManager.CurrentActivityID );
	}
}
