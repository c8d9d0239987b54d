/*
 * Server selection window: on enable it refreshes server states and flags the list as changed. The
 * next Update rebuilds one item per server. Ok confirms only when a server is selected, saves the
 * account data and returns the login screen to its main page.
 */
using UnityEngine;

using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;




public class uiServerChoice : MonoBehaviour
{
	public DMListView m_ServerList;


	void OnEnable()
	{
		logicServerList.GetInstance().RefreshServerState();
		CServerChoice.GetInstance().IsServerInfoChanged = true;
	}

	void Update()
	{
		if (CServerChoice.GetInstance().IsServerInfoChanged)
		{
			// The flag is cleared before rebuilding, so a change raised during _InitList causes
			// another rebuild on the next frame.
			CServerChoice.GetInstance().IsServerInfoChanged = false;
			_InitList();
		}
	}


	void OnClkOk()
	{
		// With nothing selected, Ok does nothing and the window stays open.
		if (string.IsNullOrEmpty(CServerChoice.GetInstance().selectedServerID))
			return;
		CServerChoice.GetInstance().IsSelectionChanged = true;		// 开启通知

		IHelp.GetAccManager().Save();

		OnClkClose();
	}

	void OnClkClose()
	{
		GameObject obj = GameObject.Find("UI Root (2D)/Camera/Panel");
		logicLogin_main_page com = (null != obj) ? obj.GetComponent<logicLogin_main_page>() : null;
		if (null != com)
		{
			// 回到主页.
			com.ChangePage(logicLogin_main_page.emPage.em_Page_Main);
		}
	}




	void _InitList()
	{
		int nCount = CServerChoice.GetInstance().GetServerCount();
		// Child i is filled with the server at index i, so every child of the list needs a
		// uiSreverChoiceItem.
		m_ServerList.SetCount(nCount);
		for (int i = 0; i < nCount; i++)
		{
			Component obj = m_ServerList.GetChild(i);
			obj.GetComponent<uiSreverChoiceItem>().SetData(CServerChoice.GetInstance().GetServerInfoByIndex(i));
		}
	}
}
