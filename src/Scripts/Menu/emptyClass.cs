/*
 * Abstract base for the context menus: each subclass constructor names an XML section, and
 * LoadMenuConfig fills an ordered id list and an id-to-item map from it. The base constructor
 * first builds a table from ItemMenuType to handler, so every menu shares one set of click
 * handlers. A click arrives as a CDataArray whose element 0 is the item id; OnClickItem casts it
 * to ItemMenuType and calls the matching handler. Handlers take their target from the CMenuManager
 * singleton, then open UI, show confirmation boxes whose callbacks call the guild manager, or push
 * a message code and fields into a CDataArray and Flush it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor.Framework.Resource;
using System.Xml;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Scene;

namespace ZaldaDor.Logic
{
	public abstract class CMenuBase
	{
		/// <summary>
		/// One menu entry: id, icon name and description. The "???" defaults remain only on items
		/// built without the config; LoadMenuConfig overwrites all three, passing zero or an empty
		/// string as the fallback.
		/// </summary>
		public class MenuItem
		{
			public int item_id;
			public string item_icon_name;
			public string item_desc;

			public MenuItem()
			{
				item_id = 0;
				item_icon_name = "???";
				item_desc = "???";
			}
		}

		/// <summary>
		/// Item ids in config order; GetItemContent indexes into this list and then looks the id up
		/// in _menu_item_config.
		/// </summary>
		protected List<int> _menu_index;
		protected Dictionary<int, MenuItem> _menu_item_config;
		/// <summary>
		/// Filled by RegisterItemCallBack; several item types can map to the same handler.
		/// </summary>
		protected Dictionary<ItemMenuType, ItemClickCallBack> _item_call_back;

		public CMenuBase()
		{
			_menu_index = new List<int>();
			_menu_item_config = new Dictionary<int, MenuItem>();
			_item_call_back = new Dictionary<ItemMenuType, ItemClickCallBack>();
			// The base constructor runs before the subclass constructor body, so the handlers
			// exist before LoadMenuConfig adds items.
			RegisterItemCallBack();
		}

		public virtual int GetItemCount()
		{
			return _menu_index.Count;
		}

		/// <summary>
		/// Returns null for an index outside 0..Count-1 or for an id with no config entry.
		/// </summary>
		public virtual MenuItem GetItemContent(int index)
		{
			if (index < 0 || index >= _menu_index.Count)
			{
				return null;
			}
			int id = _menu_index[index];
			if (!_menu_item_config.ContainsKey(id))
			{
				return null;
			}
			return _menu_item_config[id];
		}

		public void OnClickItem(CDataArray data)
		{
			if (null == data)
			{
				return;
			}

			// Element 0 defaults to -1 when it is absent; that value, and any type without a
			// registered handler, is ignored silently.
			int item_type = data.GetInt(0, -1);
			if (!_item_call_back.ContainsKey((ItemMenuType)item_type))
			{
				return;
			}
			_item_call_back[(ItemMenuType)item_type].Invoke(data);
		}
		#region
		/// <summary>
		/// Shows the target's card. In the four waiting-room menu types the target must be in the
		/// scene, and a view-card window is cloned under the UI camera. Otherwise the active page
		/// is passed to SetOpenPage and the camera object is told to show the card.
		/// </summary>
		private void OnProcessCardCallBack(CDataArray data)
		{
			UnityEngine.Camera camera = CRoot.GetInstance().GetCamera().GetUICamera();
			if (null == camera)
			{
				return;
			}

			if (0 == CMenuManager.GetInstance().GetUserID() || string.IsNullOrEmpty(CMenuManager.GetInstance().GetUserName()))
			{
				return;
			}

			// These four menu types take the in-scene path; the chat and attention handlers repeat
			// the same check.
			if (CMenuManager.GetInstance().GetMenuType() == MainMenuType.MAIN_MENU_TYPE_WAITING_COMMON
				 || CMenuManager.GetInstance().GetMenuType() == MainMenuType.MAIN_MENU_TYPE_WAITING_GUILD
				 || CMenuManager.GetInstance().GetMenuType() == MainMenuType.MAIN_MENU_TYPE_WAITING_OWNER
				 || CMenuManager.GetInstance().GetMenuType() == MainMenuType.MAIN_MENU_TYPE_WAITING_GUILD_ROOM_OWNER)
			{
				var role = IHelp.GetSceneManager().FindRoleByUserID(CMenuManager.GetInstance().GetUserID());
				if (null == role)
				{
					return;
				}
				logicCardManager.GetInstance().RequestCardInfo(CMenuManager.GetInstance().GetUserID(), true);
				logicCardManager.GetInstance().SetTarget(CMenuManager.GetInstance().GetUserID());
				GameObject _view_card_obj = IResourceManager.GetInstance().GetGameObj("Prefab/SubWnd_ViewCard") as GameObject;
				GameObject _clone_obj = CMiscHelp.Instantiate(_view_card_obj) as GameObject;
				if (null == _clone_obj)
				{
					return;
				}
				// The clone is placed 9 units past the camera's near plane on its local z axis: a
				// near plane of 0.3 puts it at z 9.3, with no rotation and unit scale.
				float _near_clip = camera.nearClipPlane + 9;
				_clone_obj.transform.parent = camera.transform;
				_clone_obj.transform.localPosition = new Vector3(0, 0, _near_clip);
				_clone_obj.transform.localRotation = Quaternion.identity;
				_clone_obj.transform.localScale = Vector3.one;
				_clone_obj.name = "SubWnd_ViewCard";
				_clone_obj.SendMessage("OnOpen", SendMessageOptions.DontRequireReceiver);
				// Records the seconds since the current scene loaded as the card's open time.
				uiWaitingRoom.SetActiveCardTime(Time.timeSinceLevelLoad);
			}
			else
			{
				enumPersonPage _cur_active_page = CDelayBindWndCtrl.GetInstance().GetActivePage();
				CRoot.GetInstance().SetOpenPage(_cur_active_page);
				camera.gameObject.SendMessage("OnShowOtherCard", CMenuManager.GetInstance().GetUserID(), SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>
		/// Opens a private chat with the target. In waiting rooms it creates the chat window, hides
		/// the waiting-room UI and forces the private channel. Elsewhere it stores the active page
		/// and asks the camera object to open the private chat page.
		/// </summary>
		private void OnProcessChatCallBack(CDataArray data)
		{
			UnityEngine.Camera camera = CRoot.GetInstance().GetCamera().GetUICamera();
			if (null == camera)
			{
				return;
			}

			if (0 == CMenuManager.GetInstance().GetUserID() || string.IsNullOrEmpty(CMenuManager.GetInstance().GetUserName()))
			{
				return;
			}

			if (CMenuManager.GetInstance().GetMenuType() == MainMenuType.MAIN_MENU_TYPE_WAITING_COMMON
				 || CMenuManager.GetInstance().GetMenuType() == MainMenuType.MAIN_MENU_TYPE_WAITING_GUILD
				 || CMenuManager.GetInstance().GetMenuType() == MainMenuType.MAIN_MENU_TYPE_WAITING_OWNER
				 || CMenuManager.GetInstance().GetMenuType() == MainMenuType.MAIN_MENU_TYPE_WAITING_GUILD_ROOM_OWNER)
			{
				var role = IHelp.GetSceneManager().FindRoleByUserID(CMenuManager.GetInstance().GetUserID());
				if (null == role)
				{
					return;
				}

				GameObject _active_wnd = CDelayBindWndCtrl.GetInstance().CreateDelayBindWnd(enumPersonPage.PersonPage_Chat);
				WaitingRoomHelper.SetWaitingRoomUIVisible(false);
				CMiscHelp.SetActive(_active_wnd, true);
				CChatManager.GetInstance().PrivateTargetID = CMenuManager.GetInstance().GetUserID();
				CChatManager.GetInstance().SwitchChannelForced(enumChatChannel.enumChatChannel_Private);
			}
			else
			{
				enumPersonPage _cur_active_page = CDelayBindWndCtrl.GetInstance().GetActivePage();
				CRoot.GetInstance().SetOpenPage(_cur_active_page);
				camera.gameObject.SendMessage("OnOpenPrivateChatPage", CMenuManager.GetInstance().GetUserID(), SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>
		/// Needs both the target id and the name, because the gift target is set from both before
		/// the gift window opens.
		/// </summary>
		private void OnProcessGiftCallBack(CDataArray data)
		{
			if (0 == CMenuManager.GetInstance().GetUserID() || string.IsNullOrEmpty(CMenuManager.GetInstance().GetUserName()))
			{
				return;
			}
			CGiftManager.GetInstance().SetTarget(CMenuManager.GetInstance().GetUserName(), CMenuManager.GetInstance().GetUserID());
			CGiftManager.GetInstance().InitUI();
		}

		/// <summary>
		/// Only the user id is required here, not the name. Waiting-room menus also require the
		/// target to be in the scene; other menus send without that check.
		/// </summary>
		private void OnProcessAttentionCallBack(CDataArray data)
		{
			if (0 == CMenuManager.GetInstance().GetUserID())
			{
				return;
			}

			if (CMenuManager.GetInstance().GetMenuType() == MainMenuType.MAIN_MENU_TYPE_WAITING_COMMON
				 || CMenuManager.GetInstance().GetMenuType() == MainMenuType.MAIN_MENU_TYPE_WAITING_GUILD
				 || CMenuManager.GetInstance().GetMenuType() == MainMenuType.MAIN_MENU_TYPE_WAITING_OWNER
				 || CMenuManager.GetInstance().GetMenuType() == MainMenuType.MAIN_MENU_TYPE_WAITING_GUILD_ROOM_OWNER)
			{
				var role = IHelp.GetSceneManager().FindRoleByUserID(CMenuManager.GetInstance().GetUserID());
				if (null == role)
				{
					return;
				}
			}

			// Message: code 1000 followed by the target id.
			CDataArray data2 = new CDataArray();
			data2.Push(1000);
			// Target Userid
			data2.Push(CMenuManager.GetInstance().GetUserID());
			data2.Flush();
		}

		/// <summary>
		/// Sends code 1002 with the friends window's active list, converted by
		/// CFriendManager.ToServerType, and then the target id. It does nothing unless the active
		/// window has a ScenePersonalWndFriends component.
		/// </summary>
		private void OnProcessDisattentionCallBack(CDataArray data)
		{
			GameObject _active_wnd = CDelayBindWndCtrl.GetInstance().GetActiveWindow();
			ScenePersonalWndFriends _person_wnd = _active_wnd.gameObject.GetComponent<ScenePersonalWndFriends>();
			if (null == _person_wnd)
			{
				return;
			}
			if (0 == CMenuManager.GetInstance().GetUserID())
			{
				return;
			}
			CDataArray data2 = new CDataArray();
			data2.Push(1002);
			data2.Push(CFriendManager.ToServerType(_person_wnd.ActiveLabel));
			// Target Userid
			data2.Push(CMenuManager.GetInstance().GetUserID());
			data2.Flush();
		}

		/// <summary>
		/// Unlike attention, this requires the target to be in the scene in every menu type before
		/// code 1091 is sent.
		/// </summary>
		private void OnProcessKickOutCallBack(CDataArray data)
		{
			if (0 == CMenuManager.GetInstance().GetUserID())
			{
				return;
			}

			var role = IHelp.GetSceneManager().FindRoleByUserID(CMenuManager.GetInstance().GetUserID());
			if (null == role)
			{
				return;
			}

			CDataArray data2 = new CDataArray();
			data2.Push(1091);
			// Target Userid
			data2.Push(CMenuManager.GetInstance().GetUserID());
			data2.Flush();
		}

		/// <summary>
		/// Delete friend and unfollow send the identical message; only the friends window's active
		/// label varies it.
		/// </summary>
		private void OnProcessDeleteFriend(CDataArray data)
		{
			OnProcessDisattentionCallBack(data);
		}

		/// <summary>
		/// Flag 1 travels in the message box data and comes back to _OnChangeGuildPowerConfirmProc;
		/// demotion takes the same path with flag 2.
		/// </summary>
		private void OnProcessPromotion(CDataArray data)
		{
			if (0 == CMenuManager.GetInstance().GetUserID())
			{
				return;
			}
			CDataArray data2 = new CDataArray();
			if (null == data2)
			{
				return;
			}
			data2.Push(1);
			CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_ConfirmCancel, "guild_promotion_confirm_tip", _OnChangeGuildPowerConfirmProc, data2, enumMsgBoxCustomKey.MsgBoxKey_Count);
		}

		private void OnProcessDegrade(CDataArray data)
		{
			if (0 == CMenuManager.GetInstance().GetUserID())
			{
				return;
			}
			CDataArray data2 = new CDataArray();
			if (null == data2)
			{
				return;
			}
			data2.Push(2);
			CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_ConfirmCancel, "guild_demotion_confirm_tip", _OnChangeGuildPowerConfirmProc, data2, enumMsgBoxCustomKey.MsgBoxKey_Count);
		}

		/// <summary>
		/// No payload is needed; the confirm callback reads the target id when the user confirms.
		/// </summary>
		private void OnProcessTransfer(CDataArray data)
		{
			if (0 == CMenuManager.GetInstance().GetUserID())
			{
				return;
			}
			CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_ConfirmCancel, "guild_transfer_confirm_tip", _OnTransferConfirmProc);
		}

		private void OnProcessExpel(CDataArray data)
		{
			if (0 == CMenuManager.GetInstance().GetUserID())
			{
				return;
			}
			CMiscHelp.ShowMessageBox(enumMsgBoxType.enumMsgBox_ConfirmCancel, "guild_expel_confirm_tip", _OnExpelConfirmProc);
		}

		/// <summary>
		/// The guild id is non-zero only after the OnShowMenu overload that takes a guild id;
		/// otherwise nothing happens.
		/// </summary>
		private void OnProcessGuildInfo(CDataArray data)
		{
			if (0 == CMenuManager.GetInstance().GetGuildID())
			{
				return;
			}
			GameObject _active_wnd_obj = CDelayBindWndCtrl.GetInstance().GetActiveWindow();
			if (_active_wnd_obj != null)
			{
				_active_wnd_obj.SendMessage("OnShowGuildInfo", CMenuManager.GetInstance().GetGuildID(), SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>
		/// Unlike most handlers there is no zero-id check: the id is stored in CProfessManager and
		/// sent with code 1506 and sub-value 1 even when it is 0.
		/// </summary>
		private void OnProcessSayLove(CDataArray data)
		{
			CProfessManager.GetInstance().SetToUserId(CMenuManager.GetInstance().GetUserID());
			// send protocol
			var network = new CDataArray();
			network.Push(1506);
			network.Push(1);
			network.Push(CMenuManager.GetInstance().GetUserID());
			network.Flush();
		}

		private void OnProcessInviteJoinGuild(CDataArray data)
		{
			if (0 == CMenuManager.GetInstance().GetUserID())
			{
				return;
			}
			string text = CTextHelp.GetInstance().GetText("quick_join_guild_message");
			CGuildManager.GetInstance().InviteJoinInGuild(CMenuManager.GetInstance().GetUserID(), text);
		}

		/// <summary>
		/// Sends code 1090 with sub-value 7 and the target id; the target need not be in the scene.
		/// </summary>
		private void OnProcessChangeRoomOwner(CDataArray data)
		{
			if (0 == CMenuManager.GetInstance().GetUserID())
			{
				return;
			}

			CDataArray _data = new CDataArray();
			_data.Push(1090);
			_data.Push(7);
			_data.Push(CMenuManager.GetInstance().GetUserID());
			_data.Flush();
		}

		/// <summary>
		/// Switches the manager to the interaction menu at the second list level and redisplays it
		/// for the same stored target; the second level skips the avatar fetch.
		/// </summary>
		private void OnProcessDoInteraction(CDataArray data)
		{
			CMenuManager.GetInstance().SetMenuType(MainMenuType.MAIN_MENU_TYPE_INTERACTION);
			CMenuManager.GetInstance().SetMenuListType(MenuListType.Menu_List_Second);
			CMenuManager.GetInstance().OnShowMenu();
		}

		/// <summary>
		/// Element 0 is the clicked item id, so for the action item types that id doubles as the
		/// action id. Id X becomes the string "X", and OnSendInteractionMsg converts it back to X.
		/// is_single is always 0 from here.
		/// </summary>
		private void OnProcessAction(CDataArray data)
		{
			int act_id = data.GetInt(0, -1);
			if (act_id == -1)
			{
				return;
			}
			CMenuManager.GetInstance().OnSendInteractionMsg(act_id.ToString(), 0);
		}

		/// <summary>
		/// Reads the pushed flag (0 if it is missing) and reads the target id at confirm time, so
		/// the id used is whatever the manager holds when the box is answered. Cancel does nothing.
		/// </summary>
		private void _OnChangeGuildPowerConfirmProc(bool result, CDataArray data)
		{
			if (result)
			{
				int _distribute_flag = data.GetInt(0, 0);
				// sent protocol
				CGuildManager.GetInstance().DistributeGuildRight(CMenuManager.GetInstance().GetUserID(), _distribute_flag);
			}
		}

		/// <summary>
		/// Cancel does nothing; the target id is read when the user confirms.
		/// </summary>
		private void _OnTransferConfirmProc(bool result, CDataArray data)
		{
			if (result)
			{
				CGuildManager.GetInstance().TransferGuildOwner(CMenuManager.GetInstance().GetUserID());
			}
		}

		/// <summary>
		/// Cancel does nothing; the target id is read when the user confirms.
		/// </summary>
		private void _OnExpelConfirmProc(bool result, CDataArray data)
		{
			if (result)
			{
				CGuildManager.GetInstance().ExpelGuildMember(CMenuManager.GetInstance().GetUserID());
			}
		}
		#endregion

		#region  implement public function

		/// <summary>
		/// Reads the whole menu config, then adds each child of every root element named flag, in
		/// order. Any exception, including a missing root or malformed XML, is swallowed, and the
		/// items added so far are kept.
		/// </summary>
		protected virtual void LoadMenuConfig(string flag)
		{
			TextAsset _json_asset = IResourceManager.GetInstance().CreateResource("Config/NewMenuConfig", false) as TextAsset;
			if (null == _json_asset)
			{
				IHelp.GetLogManager().LogConsole("[Error]:Can't Load NewMenuConfig.txt Config File!");
				return;
			}
			try
			{
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(_json_asset.text);
				// The cache entry is dropped once the text is parsed; the loop uses only
				// xmlDocument.
				IResourceManager.GetInstance().ClearCache("Config/NewMenuConfig");
				_json_asset = null;
				var xmlRoot = xmlDocument?.DocumentElement;
				XmlNodeList xmlNodeList = xmlRoot.ChildNodes;
				if (null == xmlNodeList)
				{
					return;
				}
				for (int i = 0; i < xmlNodeList.Count; i++)
				{
					string name = xmlNodeList[i].Name;
					// Exact, case-sensitive match. If several sections share the name, their items
					// are appended in document order.
					if (name.CompareTo(flag) == 0)
					{
						XmlNodeList child_xml_Node_list = xmlNodeList[i].ChildNodes;
						for (int k = 0; k < child_xml_Node_list.Count; k++)
						{
							MenuItem item = new MenuItem();
							var child_xml = child_xml_Node_list.Item(k) as XmlElement;
							item.item_id = CMiscHelp.GetXmlElemInt(child_xml, "id", 0);
							item.item_icon_name = CMiscHelp.GetXmlElemString(child_xml, "icon", string.Empty);
							item.item_desc = CMiscHelp.GetXmlElemString(child_xml, "desc", string.Empty);
							// A repeated id makes the dictionary Add below throw after the id is
							// already in _menu_index. The catch ends loading there, and both index
							// entries resolve to the first item.
							_menu_index.Add(item.item_id);
							_menu_item_config.Add(item.item_id, item);
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Maps item types to handlers. The hug, shake, kiss, dance and tease types share
		/// OnProcessAction, which sends the item id itself as the action id. Adding a type twice
		/// throws.
		/// </summary>
		private void RegisterItemCallBack()
		{
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_CARD_INFO, OnProcessCardCallBack);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_CHAT, OnProcessChatCallBack);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_GIFT, OnProcessGiftCallBack);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_ATTENTION, OnProcessAttentionCallBack);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_UNATTENTION, OnProcessDisattentionCallBack);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_KICK_OUT, OnProcessKickOutCallBack);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_INTERACTION, OnProcessDoInteraction);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_DELETE_FRIEND, OnProcessDeleteFriend);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_PROMOTION, OnProcessPromotion);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_DEGRADE, OnProcessDegrade);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_TRANSFER, OnProcessTransfer);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_EXPEL, OnProcessExpel);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_GUILD_INFO, OnProcessGuildInfo);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_SAY_LOVE, OnProcessSayLove);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_INVITE_JOIN_GUILD, OnProcessInviteJoinGuild);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_CHANGE_ROOM_OWNER, OnProcessChangeRoomOwner);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_HUG, OnProcessAction);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_SHAKE, OnProcessAction);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_KISS, OnProcessAction);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_DANCE, OnProcessAction);
			_item_call_back.Add(ItemMenuType.MENU_ITEM_TYPE_TEASE, OnProcessAction);
		}
		#endregion
	}
}
