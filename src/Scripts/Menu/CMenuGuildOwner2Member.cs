/*
 * Menu filled from the "guild_owner_2_member" section of the menu config.
 */
using UnityEngine;

namespace ZaldaDor.Logic
{
	public class CMenuGuildOwner2Member : CMenuBase
	{
		public CMenuGuildOwner2Member()
		{
			LoadMenuConfig("guild_owner_2_member");
		}
	}
}
