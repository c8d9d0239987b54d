/*
 * Copies the vip membership reply into MemberManager: left time, price text, update time and get
 * state are read in that order from index 1, then Changed is set after all four are stored.
 */
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;

namespace ZaldaDor.Net
{
	public static  class cbMember
	{
		#region vip message call back
		public static void OnResponseMember(CDataArray msg)
		{
			int i = 0;
			int leftTime = msg.GetInt(++i,0);
			string itemPrice = msg.GetWideStr(++i,string.Empty);
			int updateTime = msg.GetInt(++i,0);
			int getState = msg.GetInt(++i,0);
			MemberManager.GetInstance().LeftTime = leftTime;
			MemberManager.GetInstance().Price = itemPrice;
			MemberManager.GetInstance().UpdateTime = updateTime;
			MemberManager.GetInstance().GetState = getState;
			MemberManager.GetInstance().Changed = true;
		}
		#endregion
	}
}
