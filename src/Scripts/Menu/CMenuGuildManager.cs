/*
 * Menu filled from the "guild_manager" section of the menu config.
 */
using UnityEngine;

namespace ZaldaDor.Logic
{
	public class CMenuGuildManager : CMenuBase
	{
		public CMenuGuildManager()
		{
			LoadMenuConfig("guild_manager");
		}
	}
}
