/*
 * Runs the title list panel: it lets the player inspect titles and wear or unwear one. Init sets
 * the worn id, clears the clicked state and the detail window, then lets each uiTitleCell style
 * itself. Rows report clicks through the static fields and the OnChangeTitle message, which fills
 * the detail window. The wear button flips the worn id and redraws every row.
 */
using ZaldaDor;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using UnityEngine;

public class uiTitleSeletect : MonoBehaviour
{
	public DMListView m_TitleList;

	public Transform m_InformationWnd;

	public UILabel m_HowGetTitleLabel;

	public UILabel m_TitleInformationLabel;

	public UISprite m_uiBtnState;

	public UILabel m_uiTitleName;

	public UISprite m_TitleIconBG;

	public UITexture m_TitleIcon;

	public GameObject m_uiSelectBtn;

	/// <summary>
	/// This is the row currently highlighted, shared so that the next click can unhighlight it;
	/// Init clears it.
	/// </summary>
	public static GameObject last_title_item_obj;

	/// <summary>
	/// This is the worn title id; unwearing sets it to 0.
	/// </summary>
	public static int SelectedTitleId
	{
		get;
		set;
	}

	/// <summary>
	/// This is the id of the most recently clicked row; Init resets it to 0.
	/// </summary>
	public static int CurrentTitleId
	{
		get;
		set;
	}

	/// <summary>
	/// This is the list position of the clicked row, -1 until a row is clicked; OnClickWearButton
	/// and OnChangeTitle look titles up by it.
	/// </summary>
	public static int CurrentTitleIndex
	{
		get;
		set;
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// When the list is empty, the method returns before SetCount, leaving the list untouched.
	/// During the loop, the worn row's SetItem triggers a click, which sets the clicked state and
	/// opens the detail window.
	/// </summary>
	public void Init(int curTitleId)
	{
		uiTitleSeletect.SelectedTitleId = curTitleId;
		uiTitleSeletect.CurrentTitleId = 0;
		uiTitleSeletect.CurrentTitleIndex = -1;
		this.m_InformationWnd.gameObject.SetActive(false);
		this.m_HowGetTitleLabel.text = string.Empty;
		this.m_TitleInformationLabel.text = string.Empty;
		this.m_uiTitleName.text = string.Empty;
		uiTitleSeletect.last_title_item_obj = null;
		this.m_TitleIconBG.spriteName = "ch1";
		int titleCount = CTitleManager.GetInstance().GetTitleCount();
		if (titleCount == 0)
		{
			return;
		}
		this.m_TitleList.SetCount(titleCount);
		for (int i = 0; i < titleCount; i++)
		{
			this.m_TitleList.GetChild(i).GetComponent<uiTitleCell>().SetItem(i);
		}
	}

	public int GetTitleId()
	{
		return uiTitleSeletect.SelectedTitleId;
	}

	/// <summary>
	/// Closing takes two steps: if the detail window is open, only that window closes; otherwise
	/// editCard is asked to hide the list.
	/// </summary>
	private void OnCloseTitleList()
	{
		if (this.m_InformationWnd.gameObject.activeSelf)
		{
			this.m_InformationWnd.gameObject.SetActive(false);
		}
		else
		{
			Camera uICamera = CRoot.GetInstance().GetCamera().GetUICamera();
			if (uICamera == null)
			{
				return;
			}
			Transform transform = uICamera.transform.FindChild("Wnd_Card/SubWnd_Main/editCard");
			if (transform == null)
			{
				return;
			}
			transform.SendMessage("OnClkHideTitleList", SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnHideInformationWnd()
	{
		this.m_InformationWnd.gameObject.SetActive(!this.m_InformationWnd.gameObject.activeSelf);
	}

	private void OnClickWearButton()
	{
		// Pressing on the title already worn unwears it by setting the id to 0; any other clicked
		// title becomes the worn one. For example, worn 5 and clicked 5 gives 0, while worn 5 and
		// clicked 3 gives 3.
		CTitleManager.CTitleDesc titleDescByIndex = CTitleManager.GetInstance().GetTitleDescByIndex(uiTitleSeletect.CurrentTitleIndex);
		CUserCardParams userCardInfo = logicCardManager.GetInstance().GetUserCardInfo(IHelp.GetMainRole().GetUserId());
		if (titleDescByIndex == null || userCardInfo == null)
		{
			return;
		}
		if (uiTitleSeletect.SelectedTitleId == titleDescByIndex.m_id)
		{
			uiTitleSeletect.SelectedTitleId = 0;
		}
		else
		{
			uiTitleSeletect.SelectedTitleId = titleDescByIndex.m_id;
		}
		// Every row is redrawn so that the marks and colours follow the new worn id. The redraw
		// can reopen the detail window through the worn row's simulated click, so the window is
		// closed after the loop.
		int titleCount = CTitleManager.GetInstance().GetTitleCount();
		if (titleCount != 0)
		{
			for (int i = 0; i < titleCount; i++)
			{
				this.m_TitleList.GetChild(i).GetComponent<uiTitleCell>().SetItem(i);
			}
		}
		this.m_InformationWnd.gameObject.SetActive(false);
	}

	private void OnChangeTitle()
	{
		this.m_InformationWnd.gameObject.SetActive(true);
		CTitleManager.CTitleDesc titleDescByIndex = CTitleManager.GetInstance().GetTitleDescByIndex(uiTitleSeletect.CurrentTitleIndex);
		CUserCardParams userCardInfo = logicCardManager.GetInstance().GetUserCardInfo(IHelp.GetMainRole().GetUserId());
		// If the lookup fails, placeholder texts are shown and the button is hidden.
		if (titleDescByIndex == null || userCardInfo == null)
		{
			this.m_uiTitleName.text = CTextHelp.GetInstance().GetText("title_Not_Obtained");
			this.m_TitleInformationLabel.text = CTextHelp.GetInstance().GetText("title_desc_for_Not_Obtained");
			this.m_HowGetTitleLabel.text = CTextHelp.GetInstance().GetText("title_desc_for_Not_Obtained");
			this.m_uiSelectBtn.SetActive(false);
		}
		else
		{
			if (titleDescByIndex.m_id == 0)
			{
				this.m_uiTitleName.text = CTextHelp.GetInstance().GetText("title_empty_show_in_card");
			}
			else
			{
				this.m_uiTitleName.text = CTextHelp.GetInstance().GetText("title_" + titleDescByIndex.m_id);
			}
			this.m_TitleInformationLabel.text = CTextHelp.GetInstance().GetText("title_fst_desc_" + titleDescByIndex.m_id);
			this.m_HowGetTitleLabel.text = CTextHelp.GetInstance().GetText("title_snd_desc_" + titleDescByIndex.m_id);
			// An owned, non-empty title gets a usable button showing wear or unwear. Id 0 can
			// always be worn. An unowned title gets a grey button with its collider off, so it
			// cannot be pressed.
			if (userCardInfo.IsOwnTitle(titleDescByIndex.m_id) && titleDescByIndex.m_id != 0)
			{
				this.m_uiSelectBtn.SetActive(true);
				this.m_uiSelectBtn.gameObject.GetComponent<BoxCollider>().enabled = true;
				this.m_uiBtnState.color = Color.white;
				this.m_uiBtnState.spriteName = ((titleDescByIndex.m_id != uiTitleSeletect.SelectedTitleId) ? "adornBtn" : "debusBtn");
			}
			else if (titleDescByIndex.m_id == 0)
			{
				this.m_uiSelectBtn.SetActive(true);
				this.m_uiSelectBtn.gameObject.GetComponent<BoxCollider>().enabled = true;
				this.m_uiBtnState.color = Color.white;
				this.m_uiBtnState.spriteName = "adornBtn";
			}
			else
			{
				this.m_uiSelectBtn.SetActive(true);
				this.m_uiSelectBtn.gameObject.GetComponent<BoxCollider>().enabled = false;
				this.m_uiBtnState.color = Color.grey;
				this.m_uiBtnState.spriteName = "notobtainBtn";
			}
			// Levels 1 to 3 choose matching art, e.g. level 2 gives sprite "ch2" and texture
			// "cht02"; any other level uses level 1 art. If loading returns null, the previous
			// texture stays.
			if (titleDescByIndex.m_level >= 1 && titleDescByIndex.m_level <= 3)
			{
				this.m_TitleIconBG.spriteName = "ch" + titleDescByIndex.m_level;
				Texture2D texture = IResourceManager.GetInstance().GetTexture("Texture/chenghaoICON/cht0" + titleDescByIndex.m_level);
				if (texture != null)
				{
					this.m_TitleIcon.mainTexture = texture;
				}
			}
			else
			{
				this.m_TitleIconBG.spriteName = "ch1";
				Texture2D texture2 = IResourceManager.GetInstance().GetTexture("Texture/chenghaoICON/cht01");
				if (texture2 != null)
				{
					this.m_TitleIcon.mainTexture = texture2;
				}
			}
		}
	}
}
