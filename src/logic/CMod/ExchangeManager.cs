/*
 * Sends diamond-exchange requests and records the server's replies: the exchange count, a second
 * daily count and the surprise type. Each reply raises IsTimesChanged for readers of the counts;
 * this class never clears the flag.
 */
using ZaldaDor.Framework.Misc;
using UnityEngine;

namespace ZaldaDor.Logic
{
	public class CExchangeManager:CSimpleDelayBindWndBase
	{
		private bool m_IsTimesChanged;
		/// <summary>
		/// x holds the exchange count reported by the server, and y the second count from the times
		/// reply.
		/// </summary>
		private Vector2 m_CurrentTimes;
		private int m_SurpriseType;

		private CExchangeManager()
		{
			IsTimesChanged = true;
		}
		//-------------------------------------------------------
		private static CExchangeManager s_Instance = null;
		public static CExchangeManager GetInstance()
		{
			if (s_Instance == null)
			{
				s_Instance = new CExchangeManager();
			}

			return s_Instance;
		}
		//---------------------------------------------------------
		public override enumPersonPage GetWndPageID()
		{
			return enumPersonPage.PersonPage_Exchange;
		}
		//向服务器发送兑换请求，exchangeType的类型为EGetWaysType
		public void SendExchangeRequest(int exchangeType)
		{
			// Only types 0 and 1 are sent, and the request carries the diamond cost from
			// GetDiamondCount rather than the type itself.
			if (exchangeType < 0 || exchangeType > 1)
				return;

			CDataArray array = new CDataArray();
			array.Push(960);
			array.Push(GetDiamondCount(exchangeType));
			array.Flush();

			IHelp.GetLogManager().LogConsole("send exchange");
		}
		//从服务器得到兑换结果
		public void GetExchangResultFromServer(CDataArray msg)
		{
			if (msg == null)
				return;
			
			int index				= 0;

			// Slot 1 is the result code; a missing value reads as -1 and is reported as a failure.
			int resultValue			= msg.GetInt(++index, -1);
			if (resultValue == 0)
			{
				//更改本地的金币数目，具体为:修改server端传过来的金币数目
				int diamondCount		= msg.GetInt(++index, 0);
				int goldCount			= msg.GetInt(++index, 0);
				SurpriseType			= msg.GetInt(++index, 0);

				//更改当前的兑换次数
				int timesCount			= msg.GetInt(++index, 0);
				// Only a changed count raises IsTimesChanged; the comparison is against the float
				// x.
				if (timesCount != m_CurrentTimes.x)
				{
					IsTimesChanged		= true;

					//如果服务器记录的次数发生变化，则这边跟进
					m_CurrentTimes.x	= timesCount;
				}
			}
			else
			{
				//兑换异常
				CMiscHelp.ShowMessageHint("Exchange_failed_errorCode_" + resultValue, true);
			}
		}
		//向服务器发送兑换请求次数
		public void SendExchangeTimesRequest()
		{
			CDataArray array = new CDataArray();
			array.Push(959);
			array.Flush();
		}
		//从服务器获取玩家钻石兑换百变魔券的次数
		public void GetExchangTimesFromServer(CDataArray msg)
		{
			// The flag is raised and both counts are zeroed before the null check, so a null reply
			// still resets them.
			IsTimesChanged		= true;
			m_CurrentTimes		= Vector2.zero;
			
			if (null == msg)
				return;

			//具体的结构为:MSG_EXCHANGE_TIMES times dailighTimes
			m_CurrentTimes.x	= msg.GetInt(1, 0);
			m_CurrentTimes.y	= msg.GetInt(2, 0);
		}
		//根据当前的兑换项的索引来获取兑换一项所需的钻石，exchangeType的类型为EExchangeType
		public int GetDiamondCount(int exchangeType)
		{
			// Any type other than the two enum values costs 0 diamonds.
			switch (exchangeType)
			{
				case (int)EExchangeType.EGEIN_LOW:	//10钻石兑换一百魔券
					return 10;
				case (int)EExchangeType.EGEIN_HIGH:	//100钻石兑换一千二百五魔券
					return 100;
				default:
					return 0;
			}
		}
		//根据当前兑换项的索引来获取兑换一项预计的魔券,与GetDiamondCount类似，exchangeType的类型为EExchangeType
		public int GetGoldCount(int exchangeType)
		{
			switch (exchangeType)
			{
				case (int)EExchangeType.EGEIN_LOW:
					return 100;
				case (int)EExchangeType.EGEIN_HIGH:
					return 1250;
				default:
					return 0;
			}
		}

		#region Java GS Member Properties And Functions

		public bool IsTimesChanged
		{
			get 
			{
				return m_IsTimesChanged;
			}

			set 
			{
				m_IsTimesChanged = value;
			}
		}

		public Vector2 CurrentTimes
		{
			get 
			{
				return m_CurrentTimes;
			}

			set 
			{
				m_CurrentTimes = value;
			}
		}

		public int SurpriseType
		{
			get 
			{
				return m_SurpriseType;
			}

			set 
			{
				m_SurpriseType = value;
			}
		}
		#endregion
	}
}
