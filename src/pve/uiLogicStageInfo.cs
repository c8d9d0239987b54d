/*
 * Fills the detail panel for one PVE stage, given its main and sub level: stage number sprites,
 * start or locked buttons with the energy cost, the stage song's details and difficulty stars,
 * best stars and score, gameplay factor rows, reward icons and possible material drops. OnInit
 * does the layout once and resets the three loaded flags. LateUpdate then retries the music,
 * reward and material icons every frame until each reports that all its textures loaded. The start
 * click checks energy locally, asks the PVE manager to check again and enters the stage from the
 * callback; the sweep click checks VIP and stars before handing off to the sweep manager.
 */
using System.Collections.Generic;
using ZaldaDor;
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

public class uiLogicStageInfo : MonoBehaviour
{
	#region The PUBLIC Member Variable Of This Class

	//关卡名字和图标控件
	public UISprite m_StageMainLevel;
	public UISprite m_StageSubLevel;

	//音乐信息控件
	public UILabel  m_MusicName;
	public UILabel  m_SingerName;
	public UILabel  m_LabelBpm;
	public UILabel m_MaxScore;
	public UILabel m_Difficute;
	public UITexture m_MusicIcon;
	public UISprite[] m_StartIcons;	//已通过 获取折星数显示

	public Transform[] m_DifficultStars;

	//玩法
	public Transform[] m_Factors;

	//奖励
	public Transform[] m_Awards;

	//合成材料
	public Transform[] m_Materials;

	//已领取
	public Transform  m_AlreadyGet;

	//按钮
	public Transform m_BtnRootCanRun;
	public Transform m_BtnRootCanNotRun;

	public ScenePersonalWndPVE m_PveUIRoot;

	#endregion
	#region The PROTECT Member Variable Of This Class

	//当前要显示的数据
	private int m_MainLevel;			//显示用的主关卡
	private int m_SubLevel;				//显示用的子关卡

	//当前音乐信息
	private int m_curMusicID;
	//是否已经加载音乐图标
	private bool m_bLoadMusicIcon;
	//是否已经加载Stage奖励
	private bool m_bLoadGiftsIcon;
	//是否已经加载所有材料

	private bool m_bLoadMaterialIcon;
	#endregion

	void Awake()
	{
		// A music id of -1 keeps OnUpdateMusicIcon from loading anything until OnInit sets a real
		// one.
		m_curMusicID = -1;
		m_bLoadMusicIcon = false;
		m_bLoadGiftsIcon = false;
		m_bLoadMaterialIcon = false;

		// -1 marks that no stage has been chosen yet.
		m_MainLevel = -1;
		m_SubLevel = -1;
	}



	public void OnInit(int mainLevel,int subLevel)
	{
		m_MainLevel = mainLevel;
		m_SubLevel = subLevel;

		m_curMusicID = -1;

		//Src-Info
		int stageid = CPveManager.LevelToStageID(mainLevel, subLevel);
		CPveStage pStage = CPveManager.GetInstance().GetStage(stageid);

		// A missing stage config shows only the locked button root, logs an error and returns,
		// leaving the rest of the panel as it was.
		if (null == pStage)
		{
			CMiscHelp.SetActive(m_BtnRootCanRun, false);
			CMiscHelp.SetActive(m_BtnRootCanNotRun, true);

			IHelp.GetLogManager().LogAuto(string.Format("[Error] : Error Miss Stage Config{0:D}-{1:D}", mainLevel,subLevel));
			return ;
		}

		// Both numbers use sprites named section plus the number, e.g. section3.
		m_StageMainLevel.spriteName = "section" + mainLevel.ToString();
		m_StageSubLevel.spriteName = "section" + subLevel.ToString();

		int maxPassedSectionValue = 0;
		int maxPassedStageValue = 0;
		maxPassedSectionValue = CPveManager.GetInstance().GetMaxPassedLevel(ref maxPassedStageValue);

		int maxPassedStageId = CPveManager.LevelToStageID(maxPassedSectionValue, maxPassedStageValue);
		// A stage counts as passed when its id is not above the id of the furthest passed stage;
		// this flag only picks the factor row icons below.
		bool stageIsPassed = maxPassedStageId >= stageid;

		bool unlocked = CPveManager.GetInstance().IsUnlockedAlready(mainLevel, subLevel);
		CMiscHelp.SetActive(m_BtnRootCanRun, unlocked);
		CMiscHelp.SetActive(m_BtnRootCanNotRun, !unlocked);

		// The energy cost label is only written when the start button root is actually active in
		// the hierarchy, not merely set active itself.
		if (m_BtnRootCanRun.gameObject.activeInHierarchy)
		{
			//Button - Can  Start
			Transform tEnergy = m_BtnRootCanRun.FindChild("root/Label_title");
			UILabel lEnergy = (null != tEnergy) ? tEnergy.GetComponent<UILabel>() : null;
			if (null != lEnergy)
			{
				lEnergy.text = "" + CPveAwardManager.GetInstance().GetStageEnergy(m_MainLevel, m_SubLevel);
			}
		}

		//演示的音乐信息

		int music_id = 0;
		int difficute = 0;
		int starScore = 0;

		pStage.GetMusicInfo(ref music_id, ref difficute);
		m_curMusicID = music_id;

		CMusicDescription pMusicDesc = CMusicManager.GetInstance().GetMusicDescription(music_id);
		m_MusicName.text = pMusicDesc._MusicName;
		m_SingerName.text = pMusicDesc._Singer;
		m_LabelBpm.text = pMusicDesc._Bpm.ToString();

		// Difficulty 0 is easy and 2 is hard; any other value falls back to normal. The chosen
		// star rating lights that many difficulty stars below.
		if (difficute == 0)
		{
			starScore = pMusicDesc._StarEasy;
			m_Difficute.text = CTextHelp.GetInstance().GetText("easy");
		}
		else if (difficute == 2)
		{
			starScore = pMusicDesc._StarHard;
			m_Difficute.text = CTextHelp.GetInstance().GetText("hard");
		}
		else
		{
			starScore = pMusicDesc._StarNormal;
			m_Difficute.text = CTextHelp.GetInstance().GetText("normal");
		}
		
		int maxStars = 0;
		int maxScore = 0;
		// Returns the best star count and writes the best score into maxScore.
		maxStars = CPveManager.GetInstance().GetLevelResult(mainLevel, subLevel, ref maxScore);
		m_MaxScore.text = maxScore.ToString();

		CMiscHelp.SetActive(m_AlreadyGet, false);

		// Shows the first maxStars icons, e.g. 2 stars lights slots 0 and 1 of three.
		for (int i = 0; i < m_StartIcons.Length; ++i)
		{
			m_StartIcons[i].gameObject.SetActive(maxStars > i ? true : false);
		}

		for (int i = 0; i < m_DifficultStars.Length; ++i)
		{
			m_DifficultStars[i].gameObject.SetActive(starScore > i ? true : false);
		}

		//玩法
		m_bLoadGiftsIcon = false;
		OnUpdateGiftsIcon();

		//可能合成的材料物品
		m_bLoadMaterialIcon = false;
		OnUpdateMaterialIcon();

		Color desColor = new Color(1f, 0.953f, 0.753f, 1f);
		Color effColor = Color.white;

		List<IBeatKeyFactor> pGameFactors = pStage.GetFactorListPtr();
		for (int i = 0; i < m_Factors.Length; ++i)
		{
			Transform t = m_Factors[i];
			// Row i is shown only when the factor list has at least i + 1 entries; a null list
			// hides every row.
			if (null == pGameFactors || pGameFactors.Count < i + 1)
			{
				t.gameObject.SetActive(false);
				continue;
			}

			t.gameObject.SetActive(true);
			Transform tName = t.Find("Label_Descrip");
			UILabel  lName  = (null != tName) ? tName.GetComponent<UILabel>() : null;
			if (null != lName)
			{
				lName.text = pGameFactors[i].GetFactorString();
				lName.color = desColor;
				lName.effectColor = effColor;
			}

			Transform tIcon = t.Find("icon");
			UISprite  sIcon = (null != tIcon) ? tIcon.GetComponent<UISprite>() : null;
			if (null != sIcon)
			{
				// Factor rows of passed stages use the icon2 sprite, others icon1.
				sIcon.spriteName = stageIsPassed ? "icon2" : "icon1";
			}

		}

		m_bLoadMusicIcon = false;
		OnUpdateMusicIcon();
	}

	/// <summary>
	/// Each update method returns at once when its flag is set, so after everything loads this
	/// costs three checks per frame.
	/// </summary>
	void LateUpdate()
	{
		OnUpdateMusicIcon();
		OnUpdateGiftsIcon();
		OnUpdateMaterialIcon();
	}

	private void OnUpdateMusicIcon()
	{
		if (m_bLoadMusicIcon) //音乐图标已加载成功
			return;

		bool bShowTexture = false;

		// Only a positive music id is loaded; otherwise the icon stays hidden.
		if (0 < m_curMusicID)
		{
			//加载成功
			Object objTexture = IResourceManager.GetInstance().CreateResource("SoundInfo/image/"+ m_curMusicID.ToString(), true);
			Texture2D pTexture = objTexture as Texture2D;
			if (null != pTexture)
			{
				bShowTexture = true;
				// Success is final: the flag stops further loads, and the icon is shown at a fixed
				// 258 by 258.
				m_bLoadMusicIcon = true;

				m_MusicIcon.mainTexture = pTexture;
				m_MusicIcon.transform.localScale = new Vector3(258f, 258f, 1);				
			}
			else //音乐图标缺失，显示等待图片
			{
				// While the song image is missing, a wait image is shown and the flag stays false,
				// so this branch repeats every frame and spins the image.
				Texture2D pTexWait = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
				if (null != pTexWait)
				{
					bShowTexture = true;

					m_MusicIcon.mainTexture = pTexWait;
					//加载UI图片
					float fCurTime = Time.timeSinceLevelLoad;
					// The angle falls from 360 to 0 over each second of level time; e.g. at 12.25
					// s the fraction 0.25 gives 270 degrees, so the wait image turns once per
					// second.
					fCurTime = 360.0f - 360f * (fCurTime - Mathf.Floor(fCurTime));
					m_MusicIcon.transform.localEulerAngles = new Vector3(0, 0, fCurTime);
					m_MusicIcon.transform.localScale = new Vector3(pTexWait.width, pTexWait.height, 1.0f);															
				}
			}
		}
		// Hidden when there is no id or when neither texture could be had.
		m_MusicIcon.gameObject.SetActive(bShowTexture);
	}
	/// <summary>
	/// Same slot scheme as uiLogicSectionAward: gold, then experience, then items, each in the next
	/// free slot. It uses the iconTexture child at 70 by 70 and has no diamond entry.
	/// </summary>
	private void OnUpdateGiftsIcon()
	{
		if (m_bLoadGiftsIcon)
			return;

		//获取该关卡的奖励物品
		CPVEAward awardInfo = CPveAwardManager.GetInstance().GetStageAward(m_MainLevel, m_SubLevel);
		
		// With no reward for this stage, all slots are hidden and the flag stays false, so the
		// lookup repeats next frame.
		if(null == awardInfo)
		{
			for(int i =0 ;i < m_Awards.Length ; ++ i)
				CMiscHelp.SetActive(m_Awards[i],false);
			return;
		}

		//遍历修改所有奖励的图标
		int iCount = 0;
		int iSucceedCount = 0;
		int iNeedCount = 0;

		//金币
		int numGold = awardInfo.GetGold();
		if (0 < numGold && iCount < m_Awards.Length)
		{
			iNeedCount++;

			m_Awards[iCount].gameObject.SetActive(true);

			Transform iTrans = m_Awards[iCount].Find("iconTexture");
			UITexture iText = (null != iTrans) ? iTrans.GetComponent<UITexture>() : null;
			if (null != iText)
			{
				bool bGot = CMiscHelp.SetTextureIcon(iText, CPropManager.GetIconPath(1), new Vector3(70, 70, 1));
				if (bGot)
					iSucceedCount++;
				CMiscHelp.SetActive(iTrans, true);
			}

			Transform iTransLbl = m_Awards[iCount].Find("Label_Num");
			UILabel iLbl = (null != iTransLbl) ? iTransLbl.GetComponent<UILabel>() : null;
			if (null != iLbl)
			{
				// Shows the amount as x followed by the integer, e.g. x120.
				iLbl.text = string.Format("x{0:D}",numGold);
			}

			iCount++;
		}

		//经验
		int numExp = awardInfo.GetExp();
		if (0 < numExp && iCount < m_Awards.Length)
		{
			iNeedCount++;

			m_Awards[iCount].gameObject.SetActive(true);

			Transform iTrans = m_Awards[iCount].Find("iconTexture");
			UITexture iText = (null != iTrans) ? iTrans.GetComponent<UITexture>() : null;
			if (null != iText)
			{
				bool bGot =CMiscHelp.SetTextureIcon(iText, CPropManager.GetIconPath(4), new Vector3(70, 70, 1));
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
			if(m_Awards.Length <= iCount)
				break;

			iNeedCount++;

			m_Awards[iCount].gameObject.SetActive(true);

			Transform iTrans = m_Awards[iCount].Find("iconTexture");
			UITexture iText = (null != iTrans) ? iTrans.GetComponent<UITexture>() : null;
			if (null != iText)
			{
				bool bGot = CMiscHelp.SetTextureIcon(iText, CPropManager.GetIconPath(awardInfo.GetItemID(i)), new Vector3(70, 70, 1));
				if (bGot)
					iSucceedCount++;
				CMiscHelp.SetActive(iTrans, true);
			}

			Transform iTransLbl = m_Awards[iCount].Find("Label_Num");
			UILabel iLbl = (null != iTransLbl) ? iTransLbl.GetComponent<UILabel>() : null;
			if (null != iLbl)
			{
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
			// Marked final only when every placed icon reported a successful texture set.
			m_bLoadGiftsIcon = true;
		}
	}
	/// <summary>
	/// All material slots are hidden first; then one slot is shown per material in list order, up
	/// to the slot count, with its count label always hidden.
	/// </summary>
	private void OnUpdateMaterialIcon()
	{
		if (m_bLoadMaterialIcon)
			return;

		for (int i = 0, imax = m_Materials.Length; i < imax; ++i)
			CMiscHelp.SetActive(m_Materials[i].gameObject, false);

		List<KeyValuePair<CFragment, int>> mtl = CPveAwardManager.GetInstance().GetStageMaterial(m_MainLevel, m_SubLevel);
		// A null list leaves all slots hidden and the flag unset, so the lookup repeats next
		// frame.
		if (null == mtl)
		{
			return;
		}

		int load = 0;

		for (int i = 0, imax = mtl.Count; i < imax; ++i)
		{
			if (i >= m_Materials.Length)
				break;

			CMiscHelp.SetActive(m_Materials[i].gameObject, true);

			Transform tr = m_Materials[i].Find("iconTexture");
			UITexture tx = (null != tr) ? tr.GetComponent<UITexture>() : null;
			if (null != tx)
			{
				// The icon comes from the fragment's ConfigID; the paired int value in the list is
				// not used here.
				int ConfigID = mtl[i].Key.ConfigID;
                bool bgot = CMiscHelp.SetTextureIcon(tx, CPropManager.GetIconPath(ConfigID), new Vector3(70, 70, 1));
				if (bgot)
					load++;
				CMiscHelp.SetActive(tr, true);
			}

			Transform iTransLbl = m_Materials[i].Find("Label_Num");
			CMiscHelp.SetActive(iTransLbl, false);
		}

		//全部图片加载完毕
		if (load == mtl.Count)
		{
			m_bLoadMaterialIcon = true;
		}
	}

	/// <summary>
	/// Two steps: a local energy check against the stage's cost, then a request to the PVE manager
	/// whose callback enters the stage.
	/// </summary>
	void OnClkStart()
	{
		if (!CurrencyGetManager.CheckCurrencyState(enumCurrencyType.ENERGY, CPveAwardManager.GetInstance().GetStageEnergy(m_MainLevel, m_SubLevel)))
		{
			return;
		}

		int stageid = CPveManager.LevelToStageID(m_MainLevel, m_SubLevel);

		CPveManager.GetInstance().RequestCheckEnergyState(stageid, new CPveManager.CheckEnergyStateCallback(CheckEnergyStateCallback));
	}

	void OnClkSweep()
	{
		// Sweeping needs a Vip property above 0 and at least the star count named by the
		// pve_sweep_star text entry; each failure pushes a hint and stops.
		int vip = IHelp.GetMainRole().GetNetProperty().GetInt("Vip",0);
		if (vip <= 0) {
			string str = CTextHelp.GetInstance().GetText("pve_sweep_vip");
			CMsgManager.GetInstance().PushHint(str, true);
			return;
		}

		int maxStars = 0;
		int maxScore = 0;
		maxStars = CPveManager.GetInstance().GetLevelResult(m_MainLevel, m_SubLevel, ref maxScore);
		// int.Parse throws if that text entry is not a plain integer.
		int nStars = int.Parse(CTextHelp.GetInstance().GetText("pve_sweep_star"));
		if (maxStars < nStars) {
			string str = CTextHelp.GetInstance().GetText("pve_sweep_starerror");
			CMsgManager.GetInstance().PushHint(str, true);
			return;
		} 

		int eangey = CPveAwardManager.GetInstance().GetStageEnergy(m_MainLevel, m_SubLevel);
		// The energy cost and stage id are handed to the sweep manager before its UI is
		// initialised.
		PveSweepManager.GetInstance().SetSweepEnergy(eangey);

		PveSweepManager.GetInstance().SetStageId(CPveManager.LevelToStageID(m_MainLevel, m_SubLevel));

		PveSweepManager.GetInstance().InitUI();

	}

	private void CheckEnergyStateCallback()
	{
		// Unlock is checked again when the callback arrives; if the stage is locked, nothing
		// happens.
		bool bOpened = CPveManager.GetInstance().IsUnlockedAlready(m_MainLevel, m_SubLevel);
		if (false == bOpened)
		{
			return;
		}

		// The current level is set before the PVE mode starts and the stage is committed, in that
		// order.
		CPveManager.GetInstance().SetCurLevel(m_MainLevel, m_SubLevel);
		CPveManager.GetInstance().StartPveMode();
		CPveManager.GetInstance().CommitToStage();
	}
}
