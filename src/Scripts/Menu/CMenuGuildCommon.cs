/*
 * Menu filled from the "guild_common" section of the menu config.
 */
using UnityEngine;

namespace ZaldaDor.Logic
{
	public class CMenuGuildCommon : CMenuBase
	{
		public CMenuGuildCommon()
		{
			LoadMenuConfig("guild_common");
		}
	}
}
