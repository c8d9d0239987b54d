/*
 * Backs a room-creation panel: each time it is enabled, the name field is reset to the localized
 * default and the password is cleared. On confirm, the name, the password and the top-card
 * marker's active state go to the room manager.
 */
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using UnityEngine;

public class uiCreateRoom : MonoBehaviour
{
	public UILabel m_uiName;

	public UILabel m_uiPassword;

	public Transform m_useTopCard;

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnEnable()
	{
		this.m_uiName.text = CTextHelp.GetInstance().GetText("Room_Default_Name");
		this.m_uiPassword.text = string.Empty;
	}

	private void OnConfirm()
	{
		CRoomMananger.GetInstance().CreateRoom(this.GetRoomName(), this.m_uiPassword.text, this.m_useTopCard.gameObject.activeSelf);
	}

	private void OnClose()
	{
		base.gameObject.SetActive(false);
	}

	private void OnUseTopCard()
	{
		// The marker can be switched on only while the player holds at least one of prop 10006;
		// otherwise it is forced off with a hint.
		if (CPropManager.GetInstance().GetPropAmount(10006) <= 0)
		{
			CMiscHelp.ShowMessageHint("NoUseTopCardToUse", true);
			this.m_useTopCard.gameObject.SetActive(false);
		}
		else
		{
			this.m_useTopCard.gameObject.SetActive(!this.m_useTopCard.gameObject.activeSelf);
		}
	}

	private string GetRoomName()
	{
		if (string.IsNullOrEmpty(this.m_uiName.text))
		{
			return CTextHelp.GetInstance().GetText("Room_Default_Name");
		}
		return this.m_uiName.text;
	}
}
