/*
 * A password prompt for one room. Init clears the input, stores the room id and shows the window.
 * OnConfirm rejects passwords longer than four characters. Otherwise it writes the id and password
 * into the manager and then asks the manager to join.
 */
using ZaldaDor.Logic;
using ZaldaDor;
using UnityEngine;

public class uiPassWordCheck : MonoBehaviour
{
	public UIInput m_uiPassWord;

	public int m_roomId;

	private void OnConfirm()
	{
		if (this.m_uiPassWord.text.Length > 4)
		{
			CMsgManager.GetInstance().PushHintUseTextHelp("Room_Invalid_Pwd_Out_Of_Max_Len", true);
		}
		else
		{
			CRoomMananger.GetInstance().CurRoomID = this.m_roomId;
			CRoomMananger.GetInstance().CurPassword = this.m_uiPassWord.text;
			CRoomMananger.GetInstance().JoinRoomWithPassword();
		}
	}

	private void OnClose()
	{
		base.gameObject.SetActive(false);
	}

	public void Init(int roomId)
	{
		this.m_uiPassWord.text = string.Empty;
		this.m_roomId = roomId;
		base.gameObject.SetActive(true);
	}
}
