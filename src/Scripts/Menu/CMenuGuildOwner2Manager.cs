/*
 * Menu filled from the "guild_owner_2_manager" section of the menu config.
 */
using UnityEngine;

namespace ZaldaDor.Logic
{
	public class CMenuGuildOwner2Manager : CMenuBase
	{
		public CMenuGuildOwner2Manager()
		{
			LoadMenuConfig("guild_owner_2_manager");
		}
	}
}
