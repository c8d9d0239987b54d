using UnityEngine;

namespace ZaldaDor.Logic
{
	/// <summary>
	/// Menu filled from the "top_guild" section of the menu config.
	/// </summary>
	public class CMenuTopGuild : CMenuBase
	{
		public CMenuTopGuild()
		{
			LoadMenuConfig("top_guild");
		}
	}
}
