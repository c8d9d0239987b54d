/*
 * Menu filled from the "mail" section of the menu config.
 */
using UnityEngine;

namespace ZaldaDor.Logic
{
	public class CMenuMail : CMenuBase
	{
		public CMenuMail()
		{
			LoadMenuConfig("mail");
		}
	}
}
