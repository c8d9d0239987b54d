/*
 * Drives the room-list screen for the dance hall by reading and writing shared state on the
 * CRoomMananger singleton. OnPageShow picks the room type from the player's level, wires the page
 * tabs, requests page 0 and binds four reused row objects. Update runs every frame: it re-enables
 * dragging once the manager reports data ready, redraws the rows when the manager flags a refresh,
 * and opens the detail window when a search result exists. The button, tab and scroll callbacks
 * change the filter, room type or page on the manager and leave the redraw to that per-frame
 * polling.
 */
using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using UnityEngine;

public class ScenePersonalDanceHall : MonoBehaviour
{
	public Transform m_uiRoomListWnd;

	public uiRoomDetail m_uiDetailWnd;

	public Transform m_uiSearchWnd;

	public Transform m_uiCreateWnd;

	public Transform m_uiCheckWnd;

	public ItemPageGroup m_uiPageGroup;

	public DMListView m_uiRoomListView;

	public Transform m_uiSearchCond;

	private void Awake()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
		// OnScrollPosChanged turns dragging off when it requests a page, and this line turns it
		// back on once the manager reports the data ready.
		this.m_uiRoomListView.EnableDrag(CRoomMananger.GetInstance().IsDataReady);
		if (CRoomMananger.GetInstance().IsNeedRefreshRoomList)
		{
			CRoomMananger.GetInstance().IsNeedRefreshRoomList = false;
			// The list always holds four row objects, the same count that OnPageShow sets, so only
			// those four are redrawn.
			for (int i = 0; i < 4; i++)
			{
				Transform child = this.m_uiRoomListView.GetChild(i);
				uiRoomRow uiRoomRow = (!(null != child)) ? null : child.GetComponent<uiRoomRow>();
				if (null != uiRoomRow)
				{
					uiRoomRow.UpdateRoomCell();
				}
			}
			this.m_uiRoomListView.Reset();
			// Resetting the view and moving to index 1 puts it back at its starting position, so
			// the next scroll past either threshold can request another page.
			this.m_uiRoomListView.MoveToIndex(1);
		}
		CRoomMananger.RoomDetail searchResult = CRoomMananger.GetInstance().GetSearchResult();
		// The detail window is shown and re-initialised on every frame in which the manager
		// returns a non-null result, and the avatar is hidden behind it.
		if (searchResult != null)
		{
			CMiscHelp.SetAvatarVisible(false);
			this.m_uiDetailWnd.gameObject.SetActive(true);
			this.m_uiDetailWnd.Init(searchResult);
		}
	}

	private void OnCreateRoom()
	{
		// Players above level 10 may not create a new-player room, so they get a hint instead of
		// the create window.
		if (CRoomMananger.GetInstance().CurRoomType == CRoomMananger.RoomType.RoomType_NewPlayer && IHelp.GetMainRole().GetNetProperty().GetInt("Level", 0) > 10)
		{
			string text = CTextHelp.GetInstance().GetText("cant_create_or_join_new_player_room");
			CMsgManager.GetInstance().PushHint(text, false);
		}
		else
		{
			this.m_uiCreateWnd.gameObject.SetActive(true);
		}
	}

	private void OnShowFree()
	{
		// While the manager says it is not ready for a new request, the toggle is refused and a
		// hint is shown.
		if (!CRoomMananger.GetInstance().IsInFreshAwake())
		{
			string text = CTextHelp.GetInstance().GetText("click_too_fast_to_response");
			CMsgManager.GetInstance().PushHint(text, false);
		}
		else
		{
			// Changing the filter clears the list and starts again at page 0, and the
			// search-condition marker follows the new filter state.
			CRoomMananger.GetInstance().OnlyShowFree = !CRoomMananger.GetInstance().OnlyShowFree;
			CRoomMananger.GetInstance().ClearRoomList();
			CRoomMananger.GetInstance().RequestRoomPage(0);
			this.m_uiSearchCond.gameObject.SetActive(CRoomMananger.GetInstance().OnlyShowFree);
		}
	}

	private void OnQuickJoin()
	{
		CRoomMananger.GetInstance().QuickJoin();
	}

	private void OnSearchRoom()
	{
		this.m_uiSearchWnd.gameObject.SetActive(true);
	}

	private void OnScrollPosChanged(float fValue)
	{
		// Near the top (below 0.03) the previous page is requested and near the bottom (above
		// 0.75) the next one. Dragging stops until Update sees the data ready.
		if ((double)fValue < 0.03)
		{
			CRoomMananger.GetInstance().RequestRoomPage(CRoomMananger.GetInstance().CurRoomPageIdx - 1);
			this.m_uiRoomListView.EnableDrag(false);
		}
		else if ((double)fValue > 0.75)
		{
			CRoomMananger.GetInstance().RequestRoomPage(CRoomMananger.GetInstance().CurRoomPageIdx + 1);
			this.m_uiRoomListView.EnableDrag(false);
		}
	}

	private void PageChangedHandler(int nPageIndex)
	{
		Debug.Log("PageChangedHandler:" + nPageIndex);
		// Tab indices are zero-based and room types start at 1, so tab 0 maps to type 1. Selecting
		// the tab that is already current does nothing.
		if (nPageIndex + 1 == (int)CRoomMananger.GetInstance().CurRoomType)
		{
			return;
		}
		if (!CRoomMananger.GetInstance().IsInFreshAwake())
		{
			// If the request is refused, the tab selection goes back to the current type. For
			// example, with current type 2 a tap on tab 0 calls InitPageIndex(1).
			int num = (int)CRoomMananger.GetInstance().CurRoomType;
			num--;
			this.m_uiPageGroup.InitPageIndex(num);
			string text = CTextHelp.GetInstance().GetText("click_too_fast_to_response");
			CMsgManager.GetInstance().PushHint(text, false);
		}
		else
		{
			CRoomMananger.GetInstance().CurRoomType = (CRoomMananger.RoomType)(nPageIndex + 1);
			CRoomMananger.GetInstance().ClearRoomList();
			CRoomMananger.GetInstance().RequestRoomPage(0);
		}
	}

	public void OnPageShow()
	{
		CRoomMananger.GetInstance().OnlyShowFree = false;
		this.m_uiSearchCond.gameObject.SetActive(CRoomMananger.GetInstance().OnlyShowFree);
		CMiscHelp.SetAvatarVisible(true);
		CMiscHelp.InitAvatarLocation(null);
		CMiscHelp.PlayUIFadeInAnim(base.gameObject);
		// Players above level 10 start on common rooms and all others on new-player rooms.
		// OnCreateRoom uses the same threshold.
		if (IHelp.GetMainRole().GetNetProperty().GetInt("Level", 0) > 10)
		{
			CRoomMananger.GetInstance().CurRoomType = CRoomMananger.RoomType.RoomType_Common;
		}
		else
		{
			CRoomMananger.GetInstance().CurRoomType = CRoomMananger.RoomType.RoomType_NewPlayer;
		}
		// CurRoomType is set before the tab index, so a change event fired by InitPageIndex would
		// hit the early return in PageChangedHandler.
		this.m_uiPageGroup.SetChangedHandler(new ItemPageGroup.PageChangedHandler(this.PageChangedHandler));
		int num = (int)CRoomMananger.GetInstance().CurRoomType;
		this.m_uiPageGroup.InitPageIndex(num - 1);
		CRoomMananger.GetInstance().ClearRoomList();
		CRoomMananger.GetInstance().RequestRoomPage(0);
		CRoomMananger.GetInstance().Reset();
		this.m_uiRoomListView.Reset();
		this.m_uiRoomListView.SetCount(4);
		for (int i = 0; i < 4; i++)
		{
			Transform child = this.m_uiRoomListView.GetChild(i);
			uiRoomRow uiRoomRow = (!(null != child)) ? null : child.GetComponent<uiRoomRow>();
			if (null != uiRoomRow)
			{
				uiRoomRow.Init(i);
			}
		}
		this.m_uiRoomListView.MoveToIndex(1);
	}

	public void OnPageHide()
	{
		CMiscHelp.SetAvatarVisible(true);
		CMiscHelp.PlayUIFadeOutAnim(base.gameObject, null);
		this.m_uiRoomListView.Reset();
		// Setting the count to zero and clearing the manager's list leaves no rows from the old
		// visit when the page is next shown.
		this.m_uiRoomListView.SetCount(0);
		CRoomMananger.GetInstance().ClearRoomList();
	}
}
