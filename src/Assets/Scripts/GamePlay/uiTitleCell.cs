/*
 * Draws one row of the title list and forwards clicks on it to the title-selection panel through
 * shared static fields. SetItem styles the row by comparing its title id with the worn id
 * (SelectedTitleId) and the clicked id (CurrentTitleId), and checks whether the player owns the
 * title. A click unhighlights the previously clicked row, stores this row's id and index in the
 * statics, then messages the list object so it shows the title's details.
 */
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using ZaldaDor;
using UnityEngine;

internal class uiTitleCell : MonoBehaviour
{
	public UILabel m_uiTitleName;

	public UISprite m_uiBackgroud;

	public UISprite m_uiRight;

	public UISprite m_uiOutdate;

	public UISprite m_SelectBackground;

	/// <summary>
	/// InitItem resets the id to 0 and the index to -1, so a row without data reports no list
	/// position.
	/// </summary>
	private int m_title_id;

	private int m_title_index;

	private void Update()
	{
	}

	public void InitItem()
	{
		this.m_uiTitleName.text = string.Empty;
		this.m_uiRight.gameObject.SetActive(false);
		this.m_uiOutdate.gameObject.SetActive(false);
		this.m_SelectBackground.gameObject.SetActive(false);
		this.m_title_id = 0;
		this.m_title_index = -1;
	}

	public void OnChangeClickItem(bool is_show_high_light)
	{
		this.m_SelectBackground.gameObject.SetActive(is_show_high_light);
	}

	public void OnChangedWearItem(bool is_wear_new_title)
	{
		this.m_uiRight.gameObject.SetActive(is_wear_new_title);
	}

	/// <summary>
	/// The statics must be set before OnChangeTitle is sent, because uiTitleSeletect.OnChangeTitle
	/// reads CurrentTitleIndex. The method returns silently if the UI camera or the list object
	/// cannot be found.
	/// </summary>
	public void OnClickTitleItem()
	{
		Camera uICamera = CRoot.GetInstance().GetCamera().GetUICamera();
		if (uICamera == null)
		{
			return;
		}
		Transform transform = uICamera.transform.FindChild("Wnd_Card/SubWnd_Main/TileList");
		if (transform == null)
		{
			return;
		}
		if (uiTitleSeletect.last_title_item_obj != null)
		{
			uiTitleSeletect.last_title_item_obj.SendMessage("OnChangeClickItem", false, SendMessageOptions.DontRequireReceiver);
		}
		this.m_SelectBackground.gameObject.SetActive(true);
		uiTitleSeletect.CurrentTitleIndex = this.m_title_index;
		uiTitleSeletect.last_title_item_obj = base.gameObject;
		uiTitleSeletect.CurrentTitleId = this.m_title_id;
		transform.SendMessage("OnChangeTitle", SendMessageOptions.DontRequireReceiver);
	}

	private void HideHighLightBackground()
	{
		this.m_SelectBackground.gameObject.SetActive(false);
	}

	public void SetItem(int index)
	{
		// Clearing the row first keeps a reused row from showing a previous title's state.
		this.InitItem();
		CTitleManager.CTitleDesc titleDescByIndex = CTitleManager.GetInstance().GetTitleDescByIndex(index);
		if (titleDescByIndex == null)
		{
			if (null != this.m_uiTitleName)
			{
				this.m_uiTitleName.text = string.Empty;
			}
			if (null != this.m_uiRight)
			{
				this.m_uiRight.gameObject.SetActive(false);
			}
			if (null != this.m_uiOutdate)
			{
				this.m_uiOutdate.gameObject.SetActive(false);
			}
			return;
		}
		CUserCardParams userCardInfo = logicCardManager.GetInstance().GetUserCardInfo(IHelp.GetMainRole().GetUserId());
		if (null != this.m_uiBackgroud)
		{
			this.m_uiBackgroud.gameObject.SetActive(true);
			// Only an owned title that is not the clicked one gets a fully opaque background; the
			// clicked title and unowned titles are dimmed.
			if (titleDescByIndex.m_id == uiTitleSeletect.CurrentTitleId)
			{
				this.m_uiBackgroud.alpha = 0.32549f;
			}
			else if (userCardInfo.IsOwnTitle(titleDescByIndex.m_id))
			{
				this.m_uiBackgroud.alpha = 1f;
			}
			else
			{
				this.m_uiBackgroud.alpha = 0.32549f;
			}
		}
		this.m_title_id = titleDescByIndex.m_id;
		this.m_title_index = index;
		if (null != this.m_uiTitleName)
		{
			if (titleDescByIndex.m_id == uiTitleSeletect.CurrentTitleId)
			{
				this.m_uiTitleName.transform.localScale = new Vector3(22f, 22f, 1f);
			}
			else
			{
				this.m_uiTitleName.transform.localScale = new Vector3(20f, 20f, 1f);
			}
			// Colour priority is clicked, then worn, then owned, then unowned (dimmed). A title
			// that is both worn and clicked takes the clicked colour.
			if (titleDescByIndex.m_id == uiTitleSeletect.CurrentTitleId)
			{
				this.m_uiTitleName.color = new Color(1f, 0.729417f, 0.078431f);
				this.m_uiTitleName.alpha = 1f;
			}
			else if (titleDescByIndex.m_id == uiTitleSeletect.SelectedTitleId)
			{
				this.m_uiTitleName.color = new Color(1f, 0.85098f, 0.380392f);
				this.m_uiTitleName.alpha = 1f;
			}
			else if (userCardInfo.IsOwnTitle(titleDescByIndex.m_id))
			{
				this.m_uiTitleName.color = new Color(1f, 1f, 1f);
				this.m_uiTitleName.alpha = 1f;
			}
			else
			{
				this.m_uiTitleName.color = new Color(1f, 1f, 1f);
				this.m_uiTitleName.alpha = 0.317647f;
			}
			// Id 0 is the empty-title entry and has its own text; other ids use the key "title_" +
			// id, e.g. id 7 gives "title_7".
			if (titleDescByIndex.m_id == 0)
			{
				this.m_uiTitleName.text = CTextHelp.GetInstance().GetText("title_empty_show_in_card");
			}
			else
			{
				this.m_uiTitleName.text = CTextHelp.GetInstance().GetText("title_" + titleDescByIndex.m_id);
			}
		}
		if (null != this.m_uiRight)
		{
			// The worn row shows its mark and simulates a click, so a rebuild leaves the worn
			// title clicked and its details open.
			this.m_uiRight.gameObject.SetActive(uiTitleSeletect.SelectedTitleId == titleDescByIndex.m_id);
			if (uiTitleSeletect.SelectedTitleId == titleDescByIndex.m_id)
			{
				this.OnClickTitleItem();
			}
		}
	}
}
