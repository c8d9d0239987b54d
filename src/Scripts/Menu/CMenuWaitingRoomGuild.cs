/*
 * Menu filled from the "waiting_room_guild" section of the menu config.
 */
using UnityEngine;

namespace ZaldaDor.Logic
{
	public class CMenuWaitingGuild : CMenuBase
	{
		public CMenuWaitingGuild()
		{
			LoadMenuConfig("waiting_room_guild");
		}
	}
}
