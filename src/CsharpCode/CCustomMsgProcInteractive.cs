using ZaldaDor.Logic;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Misc;
using UnityEngine;

namespace ZaldaDor.Net
{
	/// <summary>
	/// Define the message processor for interactive mutual action.
	/// </summary>
	public static class CCustomMsgProcInteractive
	{
		/// <summary>
		/// Processes the receive invite message from sender.
		/// </summary>
		/// <param name="msg">Message.</param>
		public static void OnReceiveInviteMsgFromSender(CDataArray msg)
		{
			int index = 0;
			// Missing fields default to 0.
			long senderID = msg.GetLong (++index, 0);
			int actionID = msg.GetInt (++index, 0);

			var sender = IHelp.GetSceneManager ().FindRoleByUserID (senderID);
			
			// The invite is dropped if the sender is not found, is invalid or disabled, or is
			// already playing a mutual animation.
			if (null == sender || !sender.IsValid () || !sender.IsEnable () || sender.GetUserProperty ().GetInt ("IsPlayMutualAnim",0) != 0)
			{
				return;
			}
			var receiver = IHelp.GetMainRole ();
			
			// The same checks apply to the local role as receiver.
			if (null == receiver || !receiver.IsValid () || !receiver.IsEnable () || receiver.GetUserProperty ().GetInt ("IsPlayMutualAnim",0) != 0)
			{
				return;
			}

			string title = sender.GetNetProperty().GetWideStr("Name", string.Empty);
			string actionName = CInteractiveConfig.GetInstance().GetActionName(actionID.ToString());
			
			// Without a sender name or an action name no confirmation box is shown.
			if (string.IsNullOrEmpty(title) || string.IsNullOrEmpty(actionName))
			{
				return;
			}
			
			string msgToBox = string.Format(CTextHelp.GetInstance().GetText("interactive_invite_confirm"), title, actionName);

			// Both answers go to OnMsgClkResult, which receives null user data.
			CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_AcceptCancel, msgToBox, OnMsgClkResult, null, 10.0f);
		}
		
		/// <summary>
		/// Processes the receive accept result from other.
		/// </summary>
		/// <param name="msg">Message.</param>
		public static void OnReceiveAcceedResultFromOther(CDataArray msg)
		{
			int index = 0;

			int result = msg.GetInt (++index, 0);
		}
		
		/// <summary>
		/// Processes the receive begin message.
		/// </summary>
		/// <param name="msg">Message.</param>
		public static void OnReceiveBeginInteractiveMsg(CDataArray msg)
		{
			// The animation starts only while the local role's state is 0.
			int state = CStateManager.GetInstance().GetRoleState(IHelp.GetMainRole().GetUserId());
			if (state != 0)
			{
				return;
			}
			
			// The menu is hidden before the mutual animation plays.
			CMenuManager.GetInstance().OnHideMenu();

			int index = 0;
			long senderId = msg.GetLong (++index, 0);
			long receiverId = msg.GetLong (++index, 0);
			int actionID = msg.GetInt (++index, 0);
			
			CRoot.GetInstance().GetSceneService().PlayMutualAnim(actionID.ToString(), senderId, receiverId);
		}
		
		/// <summary>
		/// Processes the on message result from menu buttons.
		/// </summary>
		/// <param name="bConfirmed">If set to <c>true</c> b confirmed.</param>
		/// <param name="userData">User data.</param>
		public static void OnMsgClkResult(bool bConfirmed, CDataArray userData)
		{
			// The reply is the message id followed by 1 for confirmed or 0 for declined.
			int state = bConfirmed ? 1 : 0;
			Debug.Log(state);

			CDataArray oArray = new CDataArray();
			oArray.Push(1081);
			oArray.Push(state);
			oArray.Flush();
		}
	}
}
