/*
 * Plain holder pairing a float condition and an int state with a list of strings.
 */
using System.Collections.Generic;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

namespace ZaldaDor.Logic
{
	public class ComulInfo
	{
		public float		cond;
		public int			state;
		public List<string>	items;
	};
}
