/*
 * Keeps the server list, the selected server and a config bag of connection values for that
 * selection. DeserialServerListInfo rebuilds the list from packed lines, and
 * DeserialServerStateInfo then fills in states. Both sort the list by label and then by state,
 * refresh the config bag and raise IsServerInfoChanged. A refresh with no valid selection falls
 * back to the first NEW-labelled server, or else the first server. GetConfigInfo reads values
 * back, except the logic port, which comes straight from the selected ServerInfo.
 */
using System;
//for List<T>;
using System.Collections.Generic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Net;
namespace ZaldaDor.Logic
{
	//这样划分单个服务器信息其实没有意义，直接可以存放在一个hashtable里面
	//但是为了让新来的程序员一目了然，还是额外的分了一个类出来，这样的话书写的特征和格式也方便他们理解
	public class ServerInfo
	{
		/// <summary>
		/// Lookups compare this ID with CompareTo, and an empty requested ID never matches.
		/// </summary>
		public string ID;
		public string Name;
		public string GameServerIP;
		public int GameServerPort;
		public string WebServerIPAndPort;
		public string ServerEnviroment;
		public ServerState State;
		public ServerLabel Label;

        public ServerInfo()
        {
            ID = string.Empty;
            Name = string.Empty;
            GameServerIP = string.Empty;
            GameServerPort = 2001;
            WebServerIPAndPort = string.Empty;
            ServerEnviroment = string.Empty;
            // MAX is the starting value for both state and label; the sort compares them as byte
            // values.
            State = ServerState.MAX;
            Label = ServerLabel.MAX;
        }
    }

	/// <summary>
	/// 用于包装服务器信息类
	/// </summary>
	public class CServerChoice
	{
		private string m_selectedServerID;
        private List<ServerInfo> m_ListOfServerInfo;
        /// <summary>
        /// Holds logicServerIP, logicServerPort, serverEnviroment and the two web URLs for the
        /// selected server; it is cleared when the list is empty.
        /// </summary>
        private CDataProperty m_PublicConfig;

		//类成员函数，提供服务器变动刷新
		private CServerChoice() 
            :base()
        {
			m_selectedServerID = string.Empty;
            m_ListOfServerInfo = new List<ServerInfo>();
            m_PublicConfig = new CDataProperty();
            
			// Starts true; this class never sets it again, so clearing it is up to callers.
			IsSelectionChanged = true;
		} 

		private static CServerChoice s_Instance = null;
		public static CServerChoice GetInstance()
		{
			if(s_Instance != null)
			{
				return s_Instance;
			}
			s_Instance = new CServerChoice();
			return s_Instance;
		}
		public string selectedServerID
		{
			get{return m_selectedServerID;}
			set
			{
				// The equality guard also ends the recursion when _RefreshServerCacheAll assigns a
				// fallback ID back through this setter. The second pass finds that server and does
				// not assign again.
				if (m_selectedServerID != value)
				{
					m_selectedServerID = value;
					_RefreshServerCacheAll();
				}
			}	
		}
		public string selectedServerName
		{
			get
			{
				// No selection gives "unknow", while a selected ID that is missing from the list
				// gives an empty string.
				if (string.IsNullOrEmpty(selectedServerID))
				{
					return defaultServerName;
				}
				ServerInfo info = _GetServerInfoByID(selectedServerID);
				return (info != null ? info.Name : string.Empty);
			}
		}

		/// <summary>
		/// 返回服务器数量
		/// </summary>
		/// <returns></returns>
		public int GetServerCount()
		{
			return m_ListOfServerInfo.Count;
		}
		/// <summary>
		/// 安置序号读出相应的服务器数据
		/// </summary>
		/// <param name="index"></param>
		public ServerInfo GetServerInfoByIndex(int index)
		{
			int nTotalCount = GetServerCount();
			if (index < 0 || index >= nTotalCount)
			{
				return null;
			}
			return m_ListOfServerInfo[index];
		}

		public bool IsSelectionChanged{get; set;}

        public bool IsServerInfoChanged{get; set;}

        public bool IsFirstTimeLinked { get; set; }

        public bool IsWaitForRegisterAccount { get; set; }

		/// <summary>
		/// Updates the entry in place when the ID is already listed, keeping its position and ID;
		/// otherwise it appends. A null or empty ID never matches, so each such call appends a new
		/// entry.
		/// </summary>
		public void AddServerInfo(string serverID, string name, string gameServerIP, int gameServerPort, 
			                        string webServerIPAndPort, string enviromentSign, ServerState state, ServerLabel label)
		{
			ServerInfo serverInfo = _GetServerInfoByID(serverID);
			if (serverInfo == null)
			{
				serverInfo = new ServerInfo();
				serverInfo.ID = serverID;
				serverInfo.Name = name;
				serverInfo.GameServerIP = gameServerIP;
				serverInfo.GameServerPort = gameServerPort;
				serverInfo.WebServerIPAndPort = webServerIPAndPort;
				serverInfo.ServerEnviroment = enviromentSign;
				serverInfo.State = state;
				serverInfo.Label = label;
				m_ListOfServerInfo.Add(serverInfo);
			}
			else
			{
				serverInfo.Name = name;
				serverInfo.GameServerIP = gameServerIP;
				serverInfo.GameServerPort = gameServerPort;
				serverInfo.WebServerIPAndPort = webServerIPAndPort;
				serverInfo.ServerEnviroment = enviromentSign;
				serverInfo.State = state;
				serverInfo.Label = label;
			}
		}
		/// <summary>
		/// 按网下协议反序列化服务器列表
		/// </summary>
		/// <param name="packedServerList"></param>
		public void DeserialServerListInfo(string[] packedServerList)
		{
			// Element 0 is never read, so at least two elements are needed; a shorter array leaves
			// the current list untouched.
			if (packedServerList == null || packedServerList.Length < 2)
			{
				return;
			}

			// The list is cleared first, so servers missing from the new data disappear and every
			// state goes back to MAX until DeserialServerStateInfo runs.
			m_ListOfServerInfo.Clear();
			for (int i = 1, nTotal = packedServerList.Length;i < nTotal; i++)
			{
				string itemStr = packedServerList[i];
				if (string.IsNullOrEmpty(itemStr))
				{
					continue;
				}
				itemStr = CNetServerConfig.RemoveSpeicalChar(itemStr, '\r');
				string[] itemArray = itemStr.Split(';');
				if (itemArray.Length < 6)
				{
					continue;
				}

				// Example: "7;Main;1;host:2001;web:80;prod" gives ID "7", name "Main", label 1, IP
				// "host", port 2001, web host "web:80" and environment "prod". Lines with fewer
				// than six fields are skipped, and extra fields are ignored.
				string serverID = itemArray[0];
				//服务器ID
				string name = itemArray[1];
				//服务器名称
				ServerLabel label = (ServerLabel)Convert.ToInt32(itemArray[2]);
				//服务器推荐等级

				string ip = _GetIP(itemArray[3]);
				//服务器游戏逻辑IP
				int port = _GetPort(itemArray[3]);
				//服务器游戏逻辑端口
				string webServerIPAndPort = itemArray[4];
				string enviromentSign = itemArray[5];

				// Every server enters with state MAX, so real states only appear after
				// DeserialServerStateInfo.
				AddServerInfo(serverID, name, ip, port, webServerIPAndPort, enviromentSign,
					                ServerState.MAX,//DEFAULT
									label);
			}

			// Sorting happens before the refresh so that the first-server fallback picks from the
			// sorted order.
			m_ListOfServerInfo.Sort(_SortFunctor);
			_RefreshServerCacheAll();
			IsServerInfoChanged = true;
		}

		/// <summary>
		/// 按网下协议反序列化服务器状态
		/// </summary>
		public void DeserialServerStateInfo(string[] packedServerState)
		{
			if (packedServerState == null || packedServerState.Length < 2)
			{
				return;
			}

			// Same layout as the list data: element 0 is skipped, and each line is "ID;state" with
			// any extra fields ignored.
			for (int i = 1, nTotal = packedServerState.Length; i < nTotal; i++)
			{
				string itemStr = packedServerState[i];
				if (string.IsNullOrEmpty(itemStr))
				{
					continue;
				}
				itemStr = CNetServerConfig.RemoveSpeicalChar(itemStr, '\r');
				var itemArray = itemStr.Split(';');
				if (itemArray.Length < 2)
				{
					continue;
				}
				// States for IDs not already in the list are dropped, so this must follow
				// DeserialServerListInfo.
				var info = _GetServerInfoByID(itemArray[0]);
				if (info == null)
				{
					continue;
				}
				info.State = (ServerState)Convert.ToInt32(itemArray[1]);
			}

			m_ListOfServerInfo.Sort(_SortFunctor);
			_RefreshServerCacheAll();
			IsServerInfoChanged = true;
		}

		//类私有方法，用于及时刷新全局可见数据
		//将选中的服务器对应的IP和端口信息数据刷新到网络模块
		private void _RefreshServerCacheAll()
		{
			if (GetServerCount() <= 0)
			{
				m_PublicConfig.Clear();
				return;
			}
			
			// When the selection is empty or not in the list, the first server labelled NEW is
			// chosen, else the first server in sorted order. Its ID is then written back as the
			// selection.
			var info = _GetServerInfoByID(selectedServerID);
			if (info == null)
			{
				info = _GetServerInfoByLabel(ServerLabel.NEW);
				if (info == null)
				{
					//全部都未找到
					info = _GetServerInfoByLabel(ServerLabel.MAX);
				}
				selectedServerID = (info != null ? info.ID : string.Empty);
			}
			
			if (info != null)
			{
				_RefreshServerCache("logicServerIP", info.GameServerIP);
				_RefreshServerCache("logicServerPort", info.GameServerPort.ToString());
				_RefreshServerCache("webServerPost", info.WebServerIPAndPort);
				_RefreshServerCache("webServerGet", info.WebServerIPAndPort);
				_RefreshServerCache("serverEnviroment", info.ServerEnviroment);
			}
		}

		private void _RefreshServerCache(string serverKey, string newVal)
		{
			// The three plain keys are stored as given. The web keys need a full URL template
			// under the same key in CNetServerConfig, with the host swapped in by
			// ReplaceServerURL; without a template the key is not written and any earlier value
			// stays.
			switch (serverKey)
			{
				case "logicServerIP":
				case "logicServerPort":
				case "serverEnviroment":
					m_PublicConfig.Add(serverKey, newVal);
					break;
				case "webServerPost":
				case "webServerGet":
				case "webLoginBroadCast":
					string fullServerURL = CNetServerConfig.GetInstance().GetConfigString(serverKey, string.Empty);
					if (!string.IsNullOrEmpty(fullServerURL)) 
					{
						//IP 待替换
						m_PublicConfig.Add(serverKey, CNetServerConfig.ReplaceServerURL(fullServerURL, newVal));
					}
					break;
			}
		}
		/// <summary>
		/// 用于链接id来查找友服务器ID
		/// </summary>
		/// <param name="serverID"></param>
		/// <returns></returns>
		private ServerInfo _GetServerInfoByID(string serverID)
		{
			if (string.IsNullOrEmpty(serverID))
			{
				return null;
			}

			for (int i = 0, count = GetServerCount(); i < count; i++)
			{
				ServerInfo info = GetServerInfoByIndex(i);
				if (info == null)
				{
					continue;
				}
				if (info.ID.CompareTo(serverID) == 0)
				{
					return info;
				}
			}
			return null;
		}

		private ServerInfo _GetServerInfoByLabel(ServerLabel label)
		{
			int unitCount = GetServerCount();
			if (unitCount <= 0)
			{
				return null;
			}
			// MAX means any label here and returns the first entry in the current order.
			if(label == ServerLabel.MAX)
			{
				return GetServerInfoByIndex(0);
			}

			for (int i = 0; i < unitCount; i++)
			{
				ServerInfo info = GetServerInfoByIndex(i);
				//严谨写法
				if (info == null)
				{
					continue;
				}
				if (info.Label == label)
				{
					return info;
				}
			}
			return null;
		}
		/// <summary>
		/// 排序方式
		/// </summary>
		/// <param name="lth"></param>
		/// <param name="rth"></param>
		/// <returns></returns>
		private int _SortFunctor(ServerInfo lth, ServerInfo rth)
		{
			if (lth == null)
			{
				return (rth == null ? 0 : -1);
			}
			if (rth == null)
			{
				return 1;
			}
			
			var lev = lth.Label;
			var rev = rth.Label;
			if(lev != rev)
			{
				return ((byte)lev < (byte)rev ? -1 : 1);
			}
			
			var leState = lth.State;
			var reState = rth.State;
			if(leState != reState)
			{
				return ((byte)leState < (byte)reState ? -1 : 1);
			}
			return 0;
		}

		private string _GetIP(string ipAndPort)
		{
			if (string.IsNullOrEmpty(ipAndPort))
			{
				return string.Empty;
			}
			// The last colon splits host from port, so "host:2001" gives "host"; with no colon the
			// whole string is the host and _GetPort returns -1.
			int i = ipAndPort.LastIndexOf(':');
			if (i < 0)
			{
				return ipAndPort;
			}
			return ipAndPort.Substring(0, i);
		}

		private int _GetPort(string ipAndPort)
		{
			if (string.IsNullOrEmpty(ipAndPort))
			{
				return -1;
			}
			int i = ipAndPort.LastIndexOf(':');
			if (i < 0)
			{
				return -1;
			}
			string port = ipAndPort.Substring(i + 1);
			if (string.IsNullOrEmpty(port))
			{
				return -1;
			}
			// A non-numeric port makes Convert.ToInt32 throw, and the exception propagates out of
			// DeserialServerListInfo.
			return Convert.ToInt32(port);
		}

		public static string defaultServerName
		{
			get{return "unknow";}
		}
		/// <summary>
		/// 服务器配置时间没有接触到的字段
		/// </summary>
		/// <param name="configKey"></param>
		public bool Exist(string configKey)
		{
			return m_PublicConfig.Exist(configKey);
		}
		/// <summary>
		/// 类型os配置key
		/// </summary>
		/// <param name="configKey"></param>
		/// <param name="defaultVal"></param>
		/// <returns></returns>
		public string GetConfigInfo(string configKey, string defaultVal)
		{
			return m_PublicConfig.GetWideStr(configKey, defaultVal);
		}
		/// <summary>
		/// 类型于int配置key
		/// </summary>
		/// <param name="configKey"></param>
		/// <param name="defaultVal"></param>
        /// <returns></returns> 
		public int GetConfigInfo(string configKey, int defaultVal)
		{
			// The logic port is read from the selected ServerInfo as an int rather than parsed
			// from the cached string; with no matching selection the default is returned.
			if ("logicServerPort" == configKey)
			{
				var info = _GetServerInfoByID(selectedServerID);
				return (info != null ? info.GameServerPort : defaultVal);
			}
			return m_PublicConfig.GetInt(configKey, defaultVal);
		}
	}
}
