/*
 * Menu built from the "friend" section of the shared menu config.
 */
namespace ZaldaDor.Logic
{
	public class CMenuFriend : CMenuBase
	{
		public CMenuFriend()
		{
			LoadMenuConfig("friend");
		}
	}
}
