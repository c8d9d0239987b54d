/*
 * One row of the server list. SetData stores a ServerInfo, resets the row to the unselected look,
 * and fills in the name, a label badge and a state light with text. OnSelectServer writes the
 * row's ID as the chosen server, and OnActive and OnDisactive switch only the selected overlay.
 */
using UnityEngine;

using ZaldaDor;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc;

public class uiSreverChoiceItem : MonoBehaviour
{
	public GameObject m_StateNormal;
	public GameObject m_StateSelected;

	public UILabel m_ServerName;
	public UISprite m_ServerLabel;

	public UISprite m_ServerStateSign;
	public UILabel m_ServerStateDesc;



	ServerInfo m_Data;

	public void SetData(ServerInfo info)
	{
		this.m_Data = info;
		CMiscHelp.SetActive(this.m_StateNormal, true);
		CMiscHelp.SetActive(this.m_StateSelected, false);
		// A null entry shows the text "error" and hides both the badge and the state parts.
		this.m_ServerName.text = (null != m_Data) ? info.Name : "error";
		_SetServerLabel();
		_SetServerState();
	}

	void OnSelectServer()
	{
		// A null entry stores an empty ID, which the window's Ok handler treats as no selection.
		CServerChoice.GetInstance().selectedServerID = (null != m_Data) ? m_Data.ID : string.Empty;
	}

	void OnActive()
	{
		CMiscHelp.SetActive(this.m_StateSelected, true);
	}

	void OnDisactive()
	{
		CMiscHelp.SetActive(this.m_StateSelected, false);
	}




	void _SetServerLabel()
	{
		// MAX means there is no badge; the sprite is hidden and no sprite name is set.
		if (null == m_Data || m_Data.Label == ServerLabel.MAX)
		{
			CMiscHelp.SetActive(this.m_ServerLabel, false);
			return;
		}

		CMiscHelp.SetActive(this.m_ServerLabel, true);
		switch (m_Data.Label)
		{
			case ServerLabel.NEW:
				m_ServerLabel.spriteName = "xinqu";
				break;
			case ServerLabel.RECOMMEND:
				m_ServerLabel.spriteName = "tuijian";
				break;
			case ServerLabel.HOT:
				m_ServerLabel.spriteName = "huobao";
				break;
			case ServerLabel.NORMAL:
				// NORMAL hides the badge again after it was shown above, so it looks the same as
				// MAX.
				m_ServerLabel.gameObject.SetActive(false);
				break;
		}
	}

	void _SetServerState()
	{
		// With no data or state MAX, both the light and the text are hidden. Each of the four
		// known states sets a sprite and looks up its text by a fixed key.
		if (null == m_Data || m_Data.State == ServerState.MAX)
		{
			CMiscHelp.SetActive(this.m_ServerStateSign, false);
			CMiscHelp.SetActive(this.m_ServerStateDesc, false);
			return;
		}

		CMiscHelp.SetActive(this.m_ServerStateSign, true);
		CMiscHelp.SetActive(this.m_ServerStateDesc, true);
		switch (m_Data.State)
		{
			case ServerState.CROWD:
				m_ServerStateSign.spriteName = "redlight";
				m_ServerStateDesc.text = CTextHelp.GetInstance().GetText("server_state_crowd");
				break;
			case ServerState.BUSY:
				m_ServerStateSign.spriteName = "yellowlight";
				m_ServerStateDesc.text = CTextHelp.GetInstance().GetText("server_state_busy");
				break;
			case ServerState.FREE:
				m_ServerStateSign.spriteName = "greenlight";
				m_ServerStateDesc.text = CTextHelp.GetInstance().GetText("server_state_free");
				break;
			case ServerState.MAINTAIN:
				m_ServerStateSign.spriteName = "graylight";
				m_ServerStateDesc.text = CTextHelp.GetInstance().GetText("server_state_maintain");
				break;
		}
		
	}
}
