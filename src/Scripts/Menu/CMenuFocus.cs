/*
 * Menu built from the "focus" section of the shared menu config.
 */
namespace ZaldaDor.Logic
{
	public class CMenuFocus : CMenuBase
	{
		public CMenuFocus()
		{
			LoadMenuConfig("focus");
		}
	}
}
