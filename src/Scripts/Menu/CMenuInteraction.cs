/*
 * Second-level menu filled from the "interaction" config section.
 */
using UnityEngine;

namespace ZaldaDor.Logic
{
	public class CMenuInteraction : CMenuBase
	{
		public CMenuInteraction()
		{
			LoadMenuConfig("interaction");
		}
	}
}
