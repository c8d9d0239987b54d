/*
 * Singleton that runs the client side of a recharge. SendQueryProduct sends a product query and
 * sets a waiting flag, and OnServerCallProductSign clears the flag and stores the returned sign.
 * ProcessRecharge passes a purchase to the payment plugin component when the server config allows
 * recharge. Watching the GrowValue net property raises IsNeedRefreshProgressbar, which stays
 * raised until a caller clears it through the setter.
 */
using ZaldaDor.Framework;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Net;

namespace ZaldaDor.Logic
{
    public class CRechargeManager : CSimpleDelayBindWndBase
    {
        public enum enumRequestFrom
        {
            VIP = 1,
            RechargeUI = 2,
            Other = 3,
        }

        //用于判断是当前是否需要强制刷新进度条（比如刚刚充值结束）
        private bool m_IsNeedRefreshProgressbar = false;

        /// <summary>
        /// True from a successful SendQueryProduct until OnServerCallProductSign or CancelProduct;
        /// while it is set, further queries are refused.
        /// </summary>
        private bool m_bWaitting = false;
        private string m_strProductSign = string.Empty;

        private CRechargeManager()
            : base()
        {
            m_strProductSign = string.Empty;
            m_bWaitting = false;
        }

        private static CRechargeManager s_Instance = null;
        public static CRechargeManager GetInstance()
        {
            if (s_Instance != null)
            {
                return s_Instance;
            }
            s_Instance = new CRechargeManager();
            return s_Instance;
        }

        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_Recharge;
        }

        //提交购买某件商品的代价
        public bool SendQueryProduct(int productID)
        {
            // Only one query may be outstanding; a second call returns false and sends nothing.
            if (m_bWaitting)
            {
                return false;
            }

            CDataArray args = new CDataArray();
            args.Push(1035);
            // Product indexes are offset by 10001 when sent, so index 0 goes out as 10001 and
            // index 5 as 10006.
            args.Push(productID + 10001);
            args.Flush();

            m_bWaitting = true;

            return true;
        }

        /// <summary>
        /// Fixed price table for indexes 0 to 5, e.g. index 3 gives 98; any other index returns -1.
        /// </summary>
        public float GetProductPrice(int productIndex)
        {
            switch (productIndex)
            {
                case 0:
                    return 0.01f;
                case 1:
                    return 18f;
				case 2:
					return 50f;
				case 3:
					return 98f;
				case 4:
					return 168f;
				case 5:
					return 348f;
            }
            return -1f;
        }

        /// <summary>
        /// 读取充值对应的成长值
        /// </summary>
        /// <param name="productIndex"></param>
        /// <returns></returns>
        public int GetProductGoleValue(int productIndex)
        {
            // Same index range as GetProductPrice; e.g. index 1 gives 1900, and anything outside 0
            // to 5 gives -1.
            switch (productIndex)
            {
                case 0:
                    return 600;
                case 1:
                    return 1900;
				case 2:
					return 5300;
				case 3:
					return 10900;
				case 4:
					return 18900;
				case 5:
                    return 40000;
            }
            return -1;
        }

        public void AfterCommitPluginRecharge()
        {
            // Only the sign is cleared; the waiting flag is left as it is.
            m_strProductSign = string.Empty;
        }

        //协议二进制返回	
        //服务器告知客户端签名
        public void OnServerCallProductSign(string productSign)
        {
            m_bWaitting = false;
            m_strProductSign = productSign;
        }

        public void CancelProduct()
        {
            m_bWaitting = false;
            m_strProductSign = string.Empty;
        }

        public string GetServerProductSign()
        {
            return m_strProductSign;
        }

        //是否正在购买中
        public bool IsWaitingServerSign()
        {
            return m_bWaitting;
        }

        /// <summary>
        /// Cast to int and recorded with the confirm-recharge statistic in ProcessRecharge.
        /// </summary>
        public enumRequestFrom RequestFrom
        {
            get;
            set;
        } 
        /// <summary>
        /// 用充值prop来驱动充值进度条和按纽的刷新
        /// </summary>
        public void StartWatchPropertyChange()
        {
            //注意生命周期，在脱离当前界面后要unregister
            IHelp.GetMainRole().GetNetProperty().RegisterWatchKey("GrowValue",OnPropertyChanged);
        }
 
		/// <summary>
		/// Passes the same OnPropertyChanged handler that StartWatchPropertyChange registered, so
		/// that registration is the one removed.
		/// </summary>
		public void StopWatchPropertyChange()
		{
			IHelp.GetMainRole().GetNetProperty().UnRegisterWatchKey("GrowValue",OnPropertyChanged);
		}

		//点击充值界面上某一个按钮
		public void ProcessRecharge(CRechargeUnit info)
        {
			// A null unit is ignored; otherwise its ID becomes the product index and its RmbCount
			// the money text.
			if (info == null)
			{
				return;
			}

            ProcessRecharge(info.ID, info.RmbCount.ToString(), info.Title, info.Description);
        }

		//提交请求到SDK中从而变相提交订单
		public void ProcessRecharge(int productIndex, string moneyCount,string title, string description)
        {
            //非法请求直接不弹出
            if (CNetServerConfig.GetInstance().GetConfigInt("enableRecharge", 0) == 0)
            {
                return;
            }

            // The statistic is recorded before the plugin lookup, so it is counted even when no
            // plugin takes the request.
            CInputStatistics.Increase(SIT.ConfirmRecharge, productIndex, (int)GetInstance().RequestFrom);

            // The plugin is looked up by object name on every call; if it is missing or not
            // enabled, the method ends without sending anything.
            UnityEngine.GameObject apiObject = UnityEngine.GameObject.Find("prironorApi");
            CPriroNorApi api = (apiObject != null ? apiObject.GetComponent<CPriroNorApi>() : null);
            if (api != null && api.IsEnable())
            {
                //同一个充值接口会被所有SDK模块调用，注意区分
                string environment = CNetServerConfig.GetInstance().GetConfigString("serverEnviroment", "debug");
                // Example: index 2 with the default environment gives "productId=2&userId=<user
                // id>&environment=debug", passed along with the index as text.
                string extraInfo = "productId=" + productIndex + "&userId=" + IHelp.GetMainRole().GetUserId() + "&environment=" + environment;
                api.ShowChargeWithPrice(moneyCount, title, extraInfo, productIndex.ToString());
                IHelp.GetLogManager().LogFile("extraInfo=" + extraInfo);
                return;
            }
        }

        /// <summary>
        /// Only a GrowValue change raises the flag; nothing here lowers it again.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            //成长值变化
            if (name.CompareTo("GrowValue") == 0)
            {
                IsNeedRefreshProgressbar = true;
            }
        }

		/// <summary>
		/// 表示半强制的刷新进度条，继续每一帧都去刷新的话会导致UI晃动
		/// </summary>
		public bool IsNeedRefreshProgressbar
		{
			get{return m_IsNeedRefreshProgressbar;}
			set{m_IsNeedRefreshProgressbar = value;}
		}
    }
}
