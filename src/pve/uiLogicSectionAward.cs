/*
 * Shows a PVE section's reward panel: the stars earned across its stages against the maximum, a
 * progress bar, the section reward icons, and either a claim button or a status line. InitSection
 * is the entry point; it stores the section and stage count, fills the bar and status, then starts
 * icon loading. Update keeps retrying icon loading until every texture resolves. It also polls the
 * player's per-section award property and reruns InitSection with the stored values whenever that
 * property changes.
 */
using ZaldaDor;
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;

public class uiLogicSectionAward : MonoBehaviour
{
	#region The PUBLIC Member Variable Of This Class

	public GameObject m_uiRoot;

	//Section奖励相关变量
	public Transform[] m_Awards;

	/// <summary>
	/// Status line, shown whenever the claim button is hidden; its text and colours depend on
	/// whether the section is complete.
	/// </summary>
	public UILabel m_descrip;
	public GameObject m_BtnGetAward;

	//星级获取情况
	public UILabel m_StarGet;
	public UILabel m_StarAll;

	public UISprite m_BarProgress;
	public UISprite m_BarStart;
	public UISprite m_BarEnd;

	private int     m_SectionVal;			//显示用的Section数值
	private int     m_StageVal;				//当前Section的Stage数量

	/// <summary>
	/// Set once every reward icon of the current section has loaded; InitSection clears it so the
	/// icons are laid out again.
	/// </summary>
	private bool    m_bLoadGiftsIcon;

	//上一次的Section奖励状态
	int m_lastSectionAwardState;

	#endregion
	/// <summary>
	/// Width in scale units of the middle bar piece at a full ratio; _SetProgressBar multiplies the
	/// ratio by it.
	/// </summary>
	static readonly float s_BarMiddleLength = 201f;

	void Awake()
	{
		// Starts at -1, which differs from the property default of 0 read in Update, so the first
		// Update sees a change and rebuilds the panel.
		m_lastSectionAwardState = -1;
	}

	/// <summary>
	/// Stage numbers run from 1 to subLevelCount, and each stage gives at most three stars, so a
	/// section of 5 stages has a maximum of 15.
	/// </summary>
	public void InitSection(int sectionVal, int subLevelCount)
	{
		m_bLoadGiftsIcon = false;

		m_SectionVal = sectionVal;
		m_StageVal = subLevelCount;
					
		//计算当前的Section进度
		int starNum = 0;
		int starCan = 0;
		for (int i = 1; i <= subLevelCount; ++i)
		{
			// Only the returned star count is summed; the value written into starCan is ignored
			// and overwritten on each pass.
			starNum += CPveManager.GetInstance().GetLevelResult(m_SectionVal,i,ref starCan);
		}
		_SetProgressBar(starNum, 3 * subLevelCount);

		//Section奖励获取状态
        int bCompleteSection = (starNum == 3 * subLevelCount) ? 1 : 0;
		int bAlreadyGetSectionAward = CPveAwardManager.GetInstance().IsSectionAwardGetAlready(m_SectionVal) ? 1 : 0;
		// The claim button appears only for a complete section whose reward has not been taken;
		// every other case shows the status line instead.
		if (bCompleteSection == 1 && bAlreadyGetSectionAward == 0)
		{
			CMiscHelp.SetActive(m_descrip.gameObject, false);
			CMiscHelp.SetActive(m_BtnGetAward,true);
		}
		else
		{
			CMiscHelp.SetActive(m_descrip.gameObject, true);
			CMiscHelp.SetActive(m_BtnGetAward,false);
			// Reaching here with a complete section means the reward was already taken, so the
			// claimed text and colours are used; otherwise the not-yet-earned text and colours are
			// used.
			m_descrip.color  = (bCompleteSection==1)? CMiscHelp.Color32ToColor((byte)255, (byte)177, (byte)0, (byte)255) : CMiscHelp.Color32ToColor((byte)252, (byte)226, (byte)255, (byte)255);
			m_descrip.effectColor = (bCompleteSection==1)? Color.white : CMiscHelp.Color32ToColor((byte)255, (byte)217, (byte)253, (byte)255);
			m_descrip.text =  (bCompleteSection==1)? CTextHelp.GetInstance().GetText("pveSectionAwardGot") : CTextHelp.GetInstance().GetText("pveSectionAwardNotGot");
		}

		//显示Section奖励内容
		OnUpdateGiftsIcon();

		CMiscHelp.PlayUIFadeInAnim(m_uiRoot);
	}

	void Update()
	{
		OnUpdateGiftsIcon();

		//Section奖励状态有新的变化
		int uIsPVEAward = IHelp.GetMainRole().GetNetProperty().GetInt("IsPVEAward" + m_SectionVal, 0);
		// The award property for this section is read every frame; any change rebuilds the whole
		// panel with the stored section and stage count.
		if (uIsPVEAward != m_lastSectionAwardState)
		{
			m_lastSectionAwardState = uIsPVEAward;

			InitSection(m_SectionVal, m_StageVal);
		}
	}

	private void OnUpdateGiftsIcon()
	{
		// Once all icons have loaded this returns at once; until then Update runs it every frame,
		// redoing the whole layout.
		if (m_bLoadGiftsIcon)
			return;

		//获取该Section的奖励物品
		CPVEAward awardInfo = CPveAwardManager.GetInstance().GetSectionAward(m_SectionVal);

		// With no reward configured, all slots are hidden and the loaded flag stays false, so the
		// lookup repeats next frame.
		if (null == awardInfo)
		{
			for (int c = 0; c < m_Awards.Length; ++c)
				CMiscHelp.SetActive(m_Awards[c], false);
			return;
		}

		//遍历修改所有奖励的图标
		int iCount = 0;
		// iCount is the next free slot; iNeedCount counts the icons placed and iSucceedCount
		// counts those whose texture was set.
		int iSucceedCount = 0;
		int iNeedCount = 0;

		int numGold = awardInfo.GetGold();
		int numDiamond = awardInfo.GetDiamond();

		// Slots fill in a fixed order: diamond, gold, experience, then items, each taking the next
		// slot only while one is left. For example, 50 gold and two items on three slots put gold
		// in slot 0 and the items in slots 1 and 2.
		if (0 < numDiamond && iCount < m_Awards.Length)
		{
			iNeedCount++;

			m_Awards[iCount].gameObject.SetActive(true);

			Transform iTrans = m_Awards[iCount].Find("icon");
			UITexture iText = (null != iTrans) ? iTrans.GetComponent<UITexture>() : null;
			if (null != iText)
			{
				bool bGot = CMiscHelp.SetTextureIcon(iText, CPropManager.GetIconPath(5), new Vector3(100, 100, 1));
				if (bGot)
					iSucceedCount++;
				CMiscHelp.SetActive(iTrans, true);
			}

			Transform iTransLbl = m_Awards[iCount].Find("Label_Num");
			UILabel iLbl = (null != iTransLbl) ? iTransLbl.GetComponent<UILabel>() : null;
			if (null != iLbl)
			{
				// Shows the amount as x followed by the integer, e.g. x50.
				iLbl.text = string.Format("x{0:D}", numDiamond);
			}

			iCount++;
		}

		if (0 < numGold && iCount < m_Awards.Length)
		{
			iNeedCount++;

			m_Awards[iCount].gameObject.SetActive(true);

			Transform iTrans = m_Awards[iCount].Find("icon");
			UITexture iText = (null != iTrans) ? iTrans.GetComponent<UITexture>() : null;
			if (null != iText)
			{
				bool bGot = CMiscHelp.SetTextureIcon(iText, CPropManager.GetIconPath(1), new Vector3(100, 100, 1));
				if (bGot)
					iSucceedCount++;
				CMiscHelp.SetActive(iTrans, true);
			}

			Transform iTransLbl = m_Awards[iCount].Find("Label_Num");
			UILabel iLbl = (null != iTransLbl) ? iTransLbl.GetComponent<UILabel>() : null;
			if (null != iLbl)
			{
				iLbl.text = string.Format("x{0:D}", numGold);
			}

			iCount++;
		}

		//经验
		int numExp = awardInfo.GetExp();
		if (0 < numExp && iCount < m_Awards.Length)
		{
			iNeedCount++;

			m_Awards[iCount].gameObject.SetActive(true);

			Transform iTrans = m_Awards[iCount].Find("icon");
			UITexture iText = (null != iTrans) ? iTrans.GetComponent<UITexture>() : null;
			if (null != iText)
			{
				bool bGot = CMiscHelp.SetTextureIcon(iText, CPropManager.GetIconPath(4), new Vector3(100, 100, 1));
				if (bGot)
					iSucceedCount++;
				CMiscHelp.SetActive(iTrans, true);
			}

			Transform iTransLbl = m_Awards[iCount].Find("Label_Num");
			UILabel iLbl = (null != iTransLbl) ? iTransLbl.GetComponent<UILabel>() : null;
			if (null != iLbl)
			{
				iLbl.text = string.Format("x{0:D}", numExp);
			}

			iCount++;
		}

		//物品
		for (int i = 0; i < awardInfo.GetItemCount(); ++i)
		{
			if (m_Awards.Length <= iCount)
				break;

			iNeedCount++;

			m_Awards[iCount].gameObject.SetActive(true);

			Transform iTrans = m_Awards[iCount].Find("icon");
			UITexture iText = (null != iTrans) ? iTrans.GetComponent<UITexture>() : null;
			if (null != iText)
			{
				bool bGot = CMiscHelp.SetTextureIcon(iText, CPropManager.GetIconPath(awardInfo.GetItemID(i)), new Vector3(100, 100, 1));
				if (bGot)
					iSucceedCount++;
				CMiscHelp.SetActive(iTrans, true);
			}

			Transform iTransLbl = m_Awards[iCount].Find("Label_Num");
			UILabel iLbl = (null != iTransLbl) ? iTransLbl.GetComponent<UILabel>() : null;
			if (null != iLbl)
			{
				// Items always show a count of one.
				iLbl.text = "x1";
			}

			iCount++;
		}

		// Slots past the last reward used are hidden.
		for (int i = iCount; i < m_Awards.Length; ++i)
		{
			m_Awards[i].gameObject.SetActive(false);
		}

		//全部图片加载完毕
		if (iSucceedCount == iNeedCount)
		{
			// The layout is marked final only when every placed icon reported a successful texture
			// set.
			m_bLoadGiftsIcon = true;
		}
	}

	/// <summary>
	/// Builds a data array with the fixed leading value 1058 followed by this section's number,
	/// then flushes it; the section comes from the last InitSection call.
	/// </summary>
	void OnGetAwardProc()
	{
		CDataArray dArray = new CDataArray();
		dArray.Push(1058);
		dArray.Push(m_SectionVal);
		dArray.Flush();
	}
	
	/// <summary>
	/// The ratio starGet / starAll decides which of the three bar pieces show: none at 0, only the
	/// start cap below 0.1, the start cap plus a scaled middle below 0.95, and all three at 0.95 or
	/// above.
	/// </summary>
	void _SetProgressBar(int starGet, int starAll)
	{
		m_StarGet.text = string.Empty + starGet;
		m_StarAll.text = "/ " + starAll;

		float scale = (float)starGet / (float)starAll;

		if (scale <= 0f)
		{
			CMiscHelp.SetActive(m_BarStart.gameObject, false);
			CMiscHelp.SetActive(m_BarProgress.gameObject, false);
			CMiscHelp.SetActive(m_BarEnd.gameObject, false);
		}
		else if (scale < 0.1f)
		{
			CMiscHelp.SetActive(m_BarStart.gameObject, true);
			CMiscHelp.SetActive(m_BarProgress.gameObject, false);
			CMiscHelp.SetActive(m_BarEnd.gameObject, false);
		}
		else if (scale >= 0.1f && scale < 0.95f)
		{
			CMiscHelp.SetActive(m_BarStart.gameObject, true);
			CMiscHelp.SetActive(m_BarProgress.gameObject, true);
			CMiscHelp.SetActive(m_BarEnd.gameObject, false);

			// For example, 6 of 15 stars gives 0.4, scaled to 80.4 of the 201 width; the clamp
			// keeps the width above zero and no larger than the full middle length.
			scale *= s_BarMiddleLength;
			scale = Mathf.Clamp(scale, 0.0001f, s_BarMiddleLength);
			CMiscHelp.SetObjectScaleX(m_BarProgress.gameObject, scale);
		}
		else
		{
			CMiscHelp.SetActive(m_BarStart.gameObject, true);
			CMiscHelp.SetActive(m_BarProgress.gameObject, true);
			CMiscHelp.SetActive(m_BarEnd.gameObject, true);
		}
	}
}
