using UnityEngine;

namespace ZaldaDor.Logic
{
	/// <summary>
	/// Menu filled from the "top_common" section of the menu config.
	/// </summary>
	public class CMenuTopCommon : CMenuBase
	{
		public CMenuTopCommon()
		{
			LoadMenuConfig("top_common");
		}
	}
}
