/*
 * Menu built from the "fans" section of the shared menu config.
 */
namespace ZaldaDor.Logic
{
	public class CMenuFans : CMenuBase
	{
		public CMenuFans()
		{
			LoadMenuConfig("fans");
		}
	}
}
