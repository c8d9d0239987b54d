using ZaldaDor.Logic;
namespace ZaldaDor.Net
{
	/// <summary>
	/// Define the message processor for Lottery system.
	/// </summary>
	public static class CCustomMsgProcLottery
	{
		/// <summary>
		/// Called when self's tickets are refreshed.
		/// </summary>
		public static void OnFreshLotteryTickets(CDataArray msg)
		{
			if (null == msg)
			{
				return;
			}

			CLottery.GetInstance().RefreshLotteryUI(msg);
		}

		/// <summary>
		/// Called when award's cost money are refreshed.
		/// </summary>
		public static void OnFreshAwardCostConfig(CDataArray msg)
		{
			if (null == msg)
			{
				return;
			}

			CLottery.GetInstance().RefreshLotteryConfig(msg);
		}

		/// <summary>
		/// Called when there's a lottery result arrived.
		/// </summary>
		public static void OnFreshLotteryResult(CDataArray msg)
		{
			if (null == msg)
			{
				return;
			}

			// A result of 0 means failure, and so does a missing field through the default, so the
			// UI is left unchanged.
			int result = msg.GetInt(1, 0);
			
			//! failed to get award.
			if (result == 0)
			{
				return;
			}

			int lastAwardLevel = msg.GetInt(2, -1);
			int currentAwardLevel = msg.GetInt(3, -1);
			int itemId = msg.GetInt(4, -1);
			// The count passed is one more than the current count, e.g. 4 becomes 5.
			CLottery.GetInstance().FreshLotteryResult(currentAwardLevel, itemId, CLottery.GetInstance().GetCurrentLotteryCount() + 1);
		}

		/// <summary>
		/// Called when the info of receiving award arrived.
		/// </summary>
		public static void OnFreshLotteryGetInfo(CDataArray msg)
		{
			if (null == msg)
			{
				return;
			}
			
			CLottery.GetInstance().RefreshAwardGetInfo(msg);
		}
	}
}
