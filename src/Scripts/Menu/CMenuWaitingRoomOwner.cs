/*
 * Menu filled from the "waiting_room_owner" section of the menu config.
 */
using UnityEngine;

namespace ZaldaDor.Logic
{
	public class CMenuWaitingOwner : CMenuBase
	{
		public CMenuWaitingOwner()
		{
			LoadMenuConfig("waiting_room_owner");
		}
	}
}
