/*
 * Singleton that owns one menu object per MainMenuType and remembers the user a menu is shown for.
 * The OnShowMenu overloads store the target id, name and menu types, open the window through
 * InitUI and send it an "OnShowMenu" message. Item queries and clicks are then forwarded to the
 * menu registered for the stored type. That menu's click handlers read the target back through
 * GetUserID, GetUserName and GetGuildID, so OnShowMenu must have stored them before any item is
 * clicked.
 */
using System.Collections.Generic;
using ZaldaDor.Framework.Scene;
using UnityEngine;

public class CMenuManager : ZaldaDor.Logic.CSimpleDelayBindWndBase
{
	/// <summary>
	/// One-shot skip flag: while it is true, the next OnShowMenu call that takes arguments clears
	/// it and returns without showing anything.
	/// </summary>
	public bool MenuStateValid
	{
		get;
		set;
	}

	private static CMenuManager s_instance = null;
	private long _user_id;
	private int _guild_id;
	private string _user_name;
	private MainMenuType _menu_type;
	private MenuListType _menu_list_type;
	/// <summary>
	/// Filled once by RegisterMenu in the constructor. A menu type missing here makes OnShowMenu,
	/// OnClickItem and the item queries do nothing.
	/// </summary>
	private Dictionary<MainMenuType, ZaldaDor.Logic.CMenuBase> _menu_observer_list;

	private CMenuManager()
	{
		// The MAX values mean "no menu yet": the parameterless OnShowMenu refuses to run while
		// either is set, and the item queries refuse while the menu type is.
		_menu_type = MainMenuType.MAIN_MENU_TYPE_MAX;
		_menu_list_type = MenuListType.Menu_List_Max;
		_menu_observer_list = new Dictionary<MainMenuType, ZaldaDor.Logic.CMenuBase>();
		_user_id = 0L;
		_guild_id = 0;
		_user_name = string.Empty;
		MenuStateValid = false;
		RegisterMenu();
	}

	public override ZaldaDor.Logic.enumPersonPage GetWndPageID()
	{
		return ZaldaDor.Logic.enumPersonPage.PersonPage_MenuList;
	}

	/// <summary>
	/// Returns null instead of creating the window while the gift page exists in the current frame;
	/// callers then skip the show message.
	/// </summary>
	public override GameObject InitUI()
	{
		if (ZaldaDor.Logic.CDelayBindWndCtrl.GetInstance().IfExistCurrentFrame(ZaldaDor.Logic.enumPersonPage.PersonPage_Gift))
		{
			return null;
		}
		return base.InitUI();
	}

	public static CMenuManager GetInstance()
	{
		if (s_instance != null)
		{
			return s_instance;
		}
		s_instance = new CMenuManager();
		return s_instance;
	}

	public void OnShowMenu(MainMenuType menu_type, long user_id, string user_name, MenuListType menu_list_type)
	{
		if (MenuStateValid)
		{
			MenuStateValid = false;
			return;
		}

		// An unregistered type returns before any field changes, so the previous target stays
		// stored.
		if (!_menu_observer_list.ContainsKey(menu_type))
		{
			return;
		}
		_user_id = user_id;
		_menu_type = menu_type;
		_user_name = user_name;
		_menu_list_type = menu_list_type;
		// The avatar calls below still run when InitUI returns null; only the message send checks
		// the object.
		GameObject _ui_obj = InitUI();
		// Only the first-level list fetches avatar data; the second level reached from the
		// interaction item skips it.
		if (MenuListType.Menu_List_First == menu_list_type)
		{
			// GetAvatarInfo
			ZaldaDor.Logic.CAvatarEquipManager.GetInstance().GetAvatarInfo(_user_id);
			// SetShowAvatarTarget
			ZaldaDor.Logic.shopModel.GetInstance().SetShowAvatarTarget(_user_id);
		}
		if (null != _ui_obj)
		{
			_ui_obj.SendMessage("OnShowMenu", SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnShowMenu(MainMenuType menu_type, long user_id, string user_name)
	{
		OnShowMenu(menu_type, user_id, user_name, MenuListType.Menu_List_First);
	}

	/// <summary>
	/// This is the only overload that sets _guild_id; the others leave the earlier guild id in
	/// place, and the guild-info item reads it.
	/// </summary>
	public void OnShowMenu(MainMenuType menu_type, long user_id, int guild_id, string user_name)
	{
		_guild_id = guild_id;
		OnShowMenu(menu_type, user_id, user_name, MenuListType.Menu_List_First);
	}

	/// <summary>
	/// Redisplays from the stored target and types, for example after the interaction item switches
	/// to the second-level list. Unlike the overloads with arguments, it ignores MenuStateValid and
	/// does not check that the type is registered.
	/// </summary>
	public void OnShowMenu()
	{
		if (0L == _user_id || string.IsNullOrEmpty(_user_name))
		{
			return;
		}

		if (MenuListType.Menu_List_Max == _menu_list_type || MainMenuType.MAIN_MENU_TYPE_MAX == _menu_type)
		{
			return;
		}
		GameObject _ui_obj = InitUI();
		if (MenuListType.Menu_List_First == _menu_list_type)
		{
			// GetAvatarInfo
			ZaldaDor.Logic.CAvatarEquipManager.GetInstance().GetAvatarInfo(_user_id);
			// SetShowAvatarTarget
			ZaldaDor.Logic.shopModel.GetInstance().SetShowAvatarTarget(_user_id);
		}
		if (null != _ui_obj)
		{
			_ui_obj.SendMessage("OnShowMenu", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Uses GetUI rather than InitUI, so hiding never creates the window; the named message goes
	/// only to an existing UI object.
	/// </summary>
	public void OnHideMenu(string function_name)
	{
		GameObject _ui_obj = GetUI();
		if (_ui_obj != null)
		{
			_ui_obj.SendMessage(function_name, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnHideMenu()
	{
		OnHideMenu("OnHideAll");
	}

	/// <summary>
	/// Picks paired animation clips for both roles from their "Sex" properties and sends the
	/// interaction with a duration in whole seconds. It returns quietly when the target role is not
	/// in the scene or either clip is missing.
	/// </summary>
	public void OnSendInteractionMsg(string action_id, int is_single)
	{
		var role = ZaldaDor.IHelp.GetSceneManager().FindRoleByUserID(_user_id);
		if (null == role)
		{
			return;
		}
		int other_sex = role.GetNetProperty().GetInt("Sex", 0);
		int my_sex = ZaldaDor.IHelp.GetMainRole().GetNetProperty().GetInt("Sex", 0);
		AnimationClip my_action = null;
		AnimationClip other_action = null;
		ZaldaDor.CAnimManager.GetMutualAnimClip(action_id, my_sex, other_sex, ref other_action, ref my_action);
		if (null == my_action || null == other_action)
		{
			return;
		}
		float action_len = (null != my_action) ? my_action.length : 0;
		// The duration is the longer clip plus one second: clips of 2.4 and 3.1 give 4.1, which
		// Convert.ToInt32 rounds to 4 when it is pushed.
		action_len = Mathf.Max(action_len, (null != other_action) ? other_action.length : 0) + 1;
		// action_id must be a decimal integer string; a non-numeric id throws here.
		int interaction_id = System.Convert.ToInt32(action_id);
		var network = new ZaldaDor.CDataArray();
		// The fields go out in this order: message code, target user, interaction id, single flag,
		// duration.
		network.Push(1080);
		network.Push(_user_id);
		network.Push(interaction_id);
		network.Push(is_single);
		network.Push(System.Convert.ToInt32(action_len));
		network.Flush();
	}

	/// <summary>
	/// The item id is pushed as element 0, which CMenuBase.OnClickItem casts to ItemMenuType, so
	/// config item ids must equal those enum values.
	/// </summary>
	public void OnClickItem(int item_id)
	{
		if (!_menu_observer_list.ContainsKey(_menu_type))
		{
			return;
		}
		// Every item except id 1006 hides the menu before its handler runs; 1006 leaves the menu
		// open.
		if (item_id != 1006)
		{
			OnHideMenu();
		}
		ZaldaDor.CDataArray data = new ZaldaDor.CDataArray();
		if (null == data)
		{
			return;
		}
		data.Push(item_id);
		_menu_observer_list[_menu_type].OnClickItem(data);
	}

	public MainMenuType GetMenuType()
	{
		return _menu_type;
	}

	public void SetMenuType(MainMenuType new_type)
	{
		_menu_type = new_type;
	}

	public MenuListType GetMenuListType()
	{
		return _menu_list_type;
	}

	public void SetMenuListType(MenuListType new_type)
	{
		_menu_list_type = new_type;
	}

	public int GetGuildID()
	{
		return _guild_id;
	}

	public long GetUserID()
	{
		return _user_id;
	}

	public string GetUserName()
	{
		return _user_name;
	}

	/// <summary>
	/// Returns 0 while no registered menu type is stored.
	/// </summary>
	public int GetMenuItemCount()
	{
		if (_menu_type == MainMenuType.MAIN_MENU_TYPE_MAX)
		{
			return 0;
		}
		if (!_menu_observer_list.ContainsKey(_menu_type))
		{
			return 0;
		}
		return _menu_observer_list[_menu_type].GetItemCount();
	}

	/// <summary>
	/// Returns null for the sentinel type, an unregistered type, or an index out of range in that
	/// menu.
	/// </summary>
	public ZaldaDor.Logic.CMenuBase.MenuItem GetMenuItemByIndex(int index)
	{
		if (_menu_type == MainMenuType.MAIN_MENU_TYPE_MAX)
		{
			return null;
		}
		if (!_menu_observer_list.ContainsKey(_menu_type))
		{
			return null;
		}
		return _menu_observer_list[_menu_type].GetItemContent(index);
	}

	/// <summary>
	/// Each constructor below parses the menu config for its own section, so building the singleton
	/// loads the config once per entry. Dictionary.Add throws on an existing key, so this must run
	/// only once per instance, as the constructor does.
	/// </summary>
	public void RegisterMenu()
	{
		_menu_observer_list.Add(MainMenuType.MAIN_MENU_TYPE_FRIEND, new ZaldaDor.Logic.CMenuFriend());
		_menu_observer_list.Add(MainMenuType.MAIN_MENU_TYPE_FOCUS, new ZaldaDor.Logic.CMenuFocus());
		_menu_observer_list.Add(MainMenuType.MAIN_MENU_TYPE_FANS, new ZaldaDor.Logic.CMenuFans());
		_menu_observer_list.Add(MainMenuType.MAIN_MENU_TYPE_MAIL, new ZaldaDor.Logic.CMenuMail());
		_menu_observer_list.Add(MainMenuType.MAIN_MENU_TYPE_GUILD_COMMON, new ZaldaDor.Logic.CMenuGuildCommon());
		_menu_observer_list.Add(MainMenuType.MAIN_MENU_TYPE_GUILD_OWNER_TO_MANAGER, new ZaldaDor.Logic.CMenuGuildOwner2Manager());
		_menu_observer_list.Add(MainMenuType.MAIN_MENU_TYPE_GUILD_OWNER_TO_MEMEBER, new ZaldaDor.Logic.CMenuGuildOwner2Member());
		_menu_observer_list.Add(MainMenuType.MAIN_MENU_TYPE_GUILD_MANAGER, new ZaldaDor.Logic.CMenuGuildManager());
		_menu_observer_list.Add(MainMenuType.MAIN_MENU_TYPE_TOP_COMMON, new ZaldaDor.Logic.CMenuTopCommon());
		_menu_observer_list.Add(MainMenuType.MAIN_MENU_TYPE_TOP_GUILD, new ZaldaDor.Logic.CMenuTopGuild());
		_menu_observer_list.Add(MainMenuType.MAIN_MENU_TYPE_WAITING_COMMON, new ZaldaDor.Logic.CMenuWaitingCommon());
		_menu_observer_list.Add(MainMenuType.MAIN_MENU_TYPE_WAITING_GUILD, new ZaldaDor.Logic.CMenuWaitingGuild());
		_menu_observer_list.Add(MainMenuType.MAIN_MENU_TYPE_WAITING_OWNER, new ZaldaDor.Logic.CMenuWaitingOwner());
		_menu_observer_list.Add(MainMenuType.MAIN_MENU_TYPE_WAITING_GUILD_ROOM_OWNER, new ZaldaDor.Logic.CMenuGuildRoomOwner());
		_menu_observer_list.Add(MainMenuType.MAIN_MENU_TYPE_INTERACTION, new ZaldaDor.Logic.CMenuInteraction());
	}
}
