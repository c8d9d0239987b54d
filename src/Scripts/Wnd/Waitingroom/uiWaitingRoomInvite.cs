/*
 * Drives the waiting-room invite panel with two tabs: suggested players from CPlayerInviteTable
 * and the player's friends from CFriendManager. Every 30 seconds, and at once on enable, it
 * requests both lists and marks them changed. Update then rebuilds the list for the active tab
 * only when that tab's changed flag is set. Selection lives on the shared CFriendInfo objects, so
 * the remaining-invites label and the send packet both read the combined selected total from the
 * two sources.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;
using ZaldaDor;

public class uiWaitingRoomInvite : MonoBehaviour 
{
	public DMListView m_uiListFriends;
	public GameObject m_SysActive;
	public GameObject m_SysDisactive;
	public GameObject m_FriActive;
	public GameObject m_FriDisactive;
	public UILabel m_RemainCount;

	/// <summary>
	/// Used only for the remaining-count label; the row items check the limit with their own five.
	/// </summary>
	readonly int MAX_INVITE_COUNT = 5;
	/// <summary>
	/// Seconds between list requests, compared against m_TimeSinceLastRefreshed.
	/// </summary>
	readonly float REFRESH_RATE = 30.0f;


	List<CFriendInfo>	m_listTemp;
	enumLabelType		m_Activelabel;
	int                 m_lastSelectedCount;
	bool				m_bAutoState;
	float               m_TimeSinceLastRefreshed;

	string RemainInviteDesc;

	enum enumLabelType
	{
		enumLabelType_System	= 0,
		enumLabelType_Friend,
		enumLabelType_Count
	}
	
	void Awake()
	{
		m_listTemp = new List<CFriendInfo>();
		// _Count stands for no tab. It keeps the first _SwitchLabel call from being skipped by its
		// equality check, and _UpdateListContent does nothing until a tab is chosen.
		m_Activelabel = enumLabelType.enumLabelType_Count;
		// -1 never equals a real count, so the first Update always writes the remaining label.
		m_lastSelectedCount = -1;
		m_bAutoState = false;
		RemainInviteDesc = CTextHelp.GetInstance().GetText("lastInviteFriend");
	}

	void OnEnable()
	{
		m_uiListFriends.gameObject.SetActive(true);
		_SwitchLabel(enumLabelType.enumLabelType_System);

        CPlayerInviteTable.GetInstance().ClearAll();
        // Setting the timer to REFRESH_RATE makes _RefreshInviteData request fresh lists now. Its
        // changed flags also rebuild the list on re-enable, when _SwitchLabel returns early
        // because the System tab is still active.
        m_TimeSinceLastRefreshed = REFRESH_RATE;
        _RefreshInviteData();
	}
	
	void OnDisable()
	{
		m_uiListFriends.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
        m_TimeSinceLastRefreshed += Time.deltaTime;
        _RefreshInviteData();

		// Each changed flag is cleared before the rebuild, and only the active tab's flag is
		// consumed.
		if(m_Activelabel == enumLabelType.enumLabelType_Friend &&
			CFriendManager.GetInstance().IfChanged())
		{
			CFriendManager.GetInstance().SetChanged(false);
			_UpdateListContent();
		}
		
		if(m_Activelabel == enumLabelType.enumLabelType_System &&
			CPlayerInviteTable.GetInstance().IfChanged())
		{
			CPlayerInviteTable.GetInstance().SetChanged(false);
			_UpdateListContent();
		}

		// Remaining is five minus the combined selection. For example, 2 system picks and 1 friend
		// leave 3.
		int curSelectedCount = CPlayerInviteTable.GetInstance().GetSelectedCount() + CFriendManager.GetInstance().GetSelectedCount(enumFriendType.enumFriendType_Friend);
		if (curSelectedCount != m_lastSelectedCount)
        {
            m_lastSelectedCount = curSelectedCount;
            m_RemainCount.text = string.Format(RemainInviteDesc, MAX_INVITE_COUNT - m_lastSelectedCount);
        }
	}
	
	void OnClkInviteLabel(GameObject destObj)
	{
		if (null == destObj) return;

		switch(destObj.name)
		{
		case "lblSystem":
			_SwitchLabel(enumLabelType.enumLabelType_System);
			break;
		case "lblFriend":
			_SwitchLabel(enumLabelType.enumLabelType_Friend);
			break;
		default:
			break;
		}
	}

	void OnClkInvite()
	{
		int selectSystemCount = CPlayerInviteTable.GetInstance().GetSelectedCount();
		int selectFriendCount = CFriendManager.GetInstance().GetSelectedCount(enumFriendType.enumFriendType_Friend);
		int totalSelectedCount = selectSystemCount + selectFriendCount;
		if (0 >= totalSelectedCount)
		{
			CMiscHelp.ShowMessageHint("invite_selection_empty_tip", false);
			return;
		}

		// Packet layout: 1005 first, then a user id and name pair per selected player (system
		// players before friends), then 0 for waitingRoom or 1 for marriage. Any other scene adds
		// no trailing value.
		CDataArray stData = new CDataArray();
		stData.Push(1005);

		int iCount = CPlayerInviteTable.GetInstance().GetCount();
		for(int iCtr = 0; iCtr < iCount; ++iCtr)
		{
			CFriendInfo info = CPlayerInviteTable.GetInstance().GetPlayer(iCtr);
			if (null == info || !info._IsSelected) continue;

			// Only system players have their sends counted; _CheckState hides them once they reach
			// Common.MAX_SEND_INVITED_TIMES.
			info._SendInviteTimes ++;
			stData.Push(info._userID);
			stData.Push(info._name);
		}
		
		iCount = CFriendManager.GetInstance().GetFriendCount(enumFriendType.enumFriendType_Friend);
		for(int iCtr = 0; iCtr < iCount; ++iCtr)
		{
			CFriendInfo info = CFriendManager.GetInstance().GetFriend(enumFriendType.enumFriendType_Friend, iCtr);
			if (null == info || !info._IsSelected) continue;
			stData.Push(info._userID);
			stData.Push(info._name);
		}

		if (Application.loadedLevelName == "waitingRoom")
			stData.Push(0);
		else if (Application.loadedLevelName == "marriage")
			stData.Push(1);
		
		stData.Flush();

		// Everything is deselected after sending and the list is rebuilt, which also drops players
		// who just hit the send cap.
		CPlayerInviteTable.GetInstance().SetInviteUnSelectedAll();
		CFriendManager.GetInstance().SetInviteUnSelectedAll(enumFriendType.enumFriendType_Friend);
        _UpdateListContent();
	}

	void OnClkSelectAll()
	{
		int iCount = (null != m_uiListFriends) ? m_uiListFriends.GetCount() : 0;
		if (0 >= iCount) return;

		// The toggle flips on every click, whatever rows are actually selected. Each row's
		// OnClkSelect still enforces the five-invite limit, so select-all stops selecting once
		// that is reached.
		m_bAutoState = !m_bAutoState;
		string notifyMsgID = (true == m_bAutoState) ? "OnClkSelect" : "OnClkUnSelect";

		for (int iCtr = 0; iCtr < iCount; ++ iCtr)
		{
			m_uiListFriends.GetChild(iCtr).SendMessage(notifyMsgID, SendMessageOptions.DontRequireReceiver);
		}
	
	}
	
	void _SwitchLabel(enumLabelType destType)
	{
		if (destType == m_Activelabel)
			return;
		
		m_Activelabel = destType;
		
		switch (destType)
		{
		case enumLabelType.enumLabelType_System:
			m_SysActive.SetActive(true);
			m_SysDisactive.SetActive(false);
			m_FriActive.SetActive(false);
			m_FriDisactive.SetActive(true);
			break;
		case enumLabelType.enumLabelType_Friend:
			m_SysActive.SetActive(false);
			m_SysDisactive.SetActive(true);
			m_FriActive.SetActive(true);
			m_FriDisactive.SetActive(false);
			break;
		}

		_UpdateListContent();

	}

    void _UpdateListContent()
	{
		if(m_Activelabel == enumLabelType.enumLabelType_Count) return;

		m_listTemp.Clear();
		m_uiListFriends.DeleteAll();

		CFriendInfo selectedInfo = null;
		switch (m_Activelabel)
		{
			case enumLabelType.enumLabelType_Friend:
				{
					int iFriendCount = CFriendManager.GetInstance().GetFriendCount(enumFriendType.enumFriendType_Friend);
					for (int iCtr = 0; iCtr < iFriendCount; iCtr ++)
					{
						CFriendInfo info = CFriendManager.GetInstance().GetFriend(enumFriendType.enumFriendType_Friend, iCtr);
						if (null == info) continue;
						// In the marriage scene, friends with _isLover 2 are left out entirely.
						if (Application.loadedLevelName == "marriage")
						{
							if (info._isLover == 2) continue;
						}
						// A qualifying friend with _isLover 1 or 2 is held back and inserted at
						// the top afterwards. If several qualify, only the last one found is kept.
						if (info._isLover == 1 || info._isLover == 2)
						{
							if (_CheckState(info))
							{
								selectedInfo = info;
								continue;
							}
						}

						if (_CheckState(info))
						{
							m_listTemp.Add(info);
						}
					}
				}
				break;
			case enumLabelType.enumLabelType_System:
				{
					int iFriendCount = CPlayerInviteTable.GetInstance().GetCount();
					for (int iCtr = 0; iCtr < iFriendCount; iCtr++)
					{
						CFriendInfo info = CPlayerInviteTable.GetInstance().GetPlayer(iCtr);
						if (null == info) continue;
						if (_CheckState(info))
						{
							m_listTemp.Add(info);
						}
					}
				}
				break;
		}

		if (null != selectedInfo)
		{
			m_listTemp.Insert(0, selectedInfo);
		}

		int iCount = m_listTemp.Count;
		m_uiListFriends.SetCount(iCount);
		for (int iCtr = 0; iCtr < iCount; iCtr ++)
		{
			m_uiListFriends.GetChild(iCtr).GetComponent<uiWaitingRoomInviteItem>().SetRoleInfo(m_listTemp[iCtr]);
		}
	}
	
	bool _CheckState(CFriendInfo destInfo)
	{
		// Only players in the lobby qualify. A cap of zero or less means unlimited; otherwise,
		// with a cap of 3, a player already sent 3 invites is hidden.
		if (enumOnlineState.enumOnlineState_InLobby == destInfo._OnlineState)
		{
			if (Common.MAX_SEND_INVITED_TIMES <= 0)
				return true;
			return (destInfo._SendInviteTimes < Common.MAX_SEND_INVITED_TIMES) ? true : false;
		}

		return false;
	}

    void _RefreshInviteData()
    {
        if (m_TimeSinceLastRefreshed >= REFRESH_RATE)
        {
            // Both lists are requested and flagged changed so Update rebuilds whichever tab is
            // active.
            m_TimeSinceLastRefreshed = 0.0f;
            CFriendManager.GetInstance().SendServerListRequest(enumFriendType.enumFriendType_Friend);
            CFriendManager.GetInstance().SetChanged(true);

            CPlayerInviteTable.GetInstance().RequestInviteList();
            CPlayerInviteTable.GetInstance().SetChanged(true);
        }
    }
}
