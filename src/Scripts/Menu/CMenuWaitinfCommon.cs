/*
 * Menu filled from the "waiting_room_common" section of the menu config.
 */
using UnityEngine;

namespace ZaldaDor.Logic
{
	public class CMenuWaitingCommon : CMenuBase
	{
		public CMenuWaitingCommon()
		{
			LoadMenuConfig("waiting_room_common");
		}
	}
}
