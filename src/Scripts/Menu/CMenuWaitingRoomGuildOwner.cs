/*
 * Menu filled from the "waiting_room_guild_owner" section of the menu config.
 */
using UnityEngine;

namespace ZaldaDor.Logic
{
	public class CMenuGuildRoomOwner : CMenuBase
	{
		public CMenuGuildRoomOwner()
		{
			LoadMenuConfig("waiting_room_guild_owner");
		}
	}
}
