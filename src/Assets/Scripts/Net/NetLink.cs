/*
 * Defines an abstract network link plus a TcpClient implementation that connects asynchronously
 * and reports through an ILinkListener. Init begins a connect whose callback stores the client,
 * notifies the listener and starts a read loop. Each read hands the received bytes to CNetReceiver
 * and re-arms itself. Sends go out as asynchronous writes whose MemoryStream is disposed on
 * completion. Callbacks run off the caller's thread. Shutdown from any path goes through Close
 * under m_Lock. CloseIfCurrent keeps a callback belonging to an older client from tearing down a
 * newer one.
 */
using System;
using System.Net;
using System.Net.Sockets;
using ZaldaDor.Framework;

namespace ZaldaDor.Net
{
    /// <summary>
    /// Receives connect outcomes and every later link loss. The link calls these from socket
    /// callback threads.
    /// </summary>
    public abstract class ILinkListener
    {
        public abstract void OnLinkSuccess();
        public abstract void OnLinkFailed();
    }
    public abstract class INetLink
    {
        /// <summary>
        /// Every link owns its own receiver, created in the constructor, which gets each chunk of
        /// incoming bytes.
        /// </summary>
        protected CNetReceiver m_Receiver;
        private ILinkListener m_Listener;

        protected INetLink()
        {

			m_Receiver = new CNetReceiver();
            m_Listener = null;
        }
        
        public abstract bool IsValid();

        /// <summary>
        /// 初始化网络
        /// </summary>
        public abstract bool Init(string serverIP, int port);

        public void SetListener(ILinkListener pListener)
        {
            m_Listener = pListener;
        }

        protected ILinkListener GetListener()
        {
            return m_Listener;
        }

        public abstract void Close();

		/// <summary>
		/// Copies the requested slice into a new stream starting at position 0, so the stream
		/// overload is always called with start index 0. A null buffer or non-positive length
		/// returns false without sending.
		/// </summary>
		public bool Send(BetterList<byte>buffer, int nStartIndex, int nSendLen)
		{
			if(buffer == null || 0 >= nSendLen)
			{
				return false;
			}

			System.IO.MemoryStream pStream = new System.IO.MemoryStream();

			pStream.Write(buffer.ToArray(),nStartIndex,nSendLen);

			return Send(pStream,0,nSendLen);
		}

        //send data to net
        public abstract bool Send(System.IO.MemoryStream buffer, int nStartIndex, int nSendLen);

        /// <summary>
        /// 设置保活选项
        /// </summary>
        /// <param name="socket">目标Socket</param>
        /// <param name="keepAliveTime">检查连接状态前需等待的不活动时间</param>
        /// <param name="intervalTime">两次检查间的时间间隔</param>
        protected static void SetKeepAlive(Socket socket, ulong keepAliveTime, ulong intervalTime)
        {
            // Packs three values (on flag 1, keep-alive time, interval) as 32-bit little-endian
            // words into 12 bytes. Each ulong is truncated to its low 32 bits. For example, 4000
            // is 0x00000FA0 and is written as A0 0F 00 00.
            int size = sizeof(uint);
            byte[] inOptionValue = new byte[3 * size];
            ulong[] inValue = new ulong[3];
            inValue[0] = 1;
            inValue[1] = keepAliveTime;
            inValue[2] = intervalTime;
            const int move = 8;
            for (int i = 0; i < inValue.Length; ++i)
            {
                inOptionValue[i * size + 3] = (byte)((inValue[i] >> (size - 1) * move) & 0xff);
                inOptionValue[i * size + 2] = (byte)((inValue[i] >> (size - 2) * move) & 0xff);
                inOptionValue[i * size + 1] = (byte)((inValue[i] >> (size - 3) * move) & 0xff);
                inOptionValue[i * size + 0] = (byte)((inValue[i] >> (size - 4) * move) & 0xff);
            }

            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, inOptionValue);
        }
    }


    public class CNetLink : INetLink
    {
        /// <summary>
        /// The single receive buffer: each read fills at most this many bytes.
        /// </summary>
        private const int BUFFER_LEN = 4096;
        private TcpClient m_TcpClient;
        private byte[] m_Buffer;
        /// <summary>
        /// True only while Close is tearing down a client, so a read completion caused by the close
        /// can be recognised and ignored.
        /// </summary>
        private Boolean m_beforeClose;
        /// <summary>
        /// Guards Close and CloseIfCurrent. Because C# lock is re-entrant, CloseIfCurrent can call
        /// Close while already holding it.
        /// </summary>
        private readonly object m_Lock = new object();
        public CNetLink()
            : base()
        {
            m_beforeClose = false;
            m_TcpClient = null;
            m_Buffer = new byte[BUFFER_LEN];
        }

        public override bool IsValid()
        {
            return (m_TcpClient == null) ? false : true;
        }

        /// <summary>
        /// Any existing connection is closed first. Returning true means only that the connect was
        /// started; the real outcome arrives later through the listener.
        /// </summary>
        public override bool Init(string serverIP, int port)
        {
            Close();

            TcpClient client = new TcpClient();
            // Keep-alive values of 4000 and 2000 are applied before connecting.
            SetKeepAlive(client.Client, 4000, 2000);
            
            try
            {
                // The client travels as the async state and is only stored in m_TcpClient once
                // OnEndConnect sees it connected. An unparsable IP string throws here and makes
                // Init return false.
                client.BeginConnect(IPAddress.Parse(serverIP), port, this.OnEndConnect, client);
            }
            catch
            {
                m_TcpClient = null;
                return false;
            }
            
            return true;
        }

        public override void Close()
        {
            lock (m_Lock)
            {
            TcpClient client = m_TcpClient;    // 读回调线程可能同时关闭
            if (client != null)
            {
                m_beforeClose = true;

                // The stream is disposed only when connected; GetStream would throw on an
                // unconnected client.
                if (client.Connected && client.GetStream() != null)
                {
                    client.GetStream().Dispose();
                }

                client.Close();

                m_TcpClient = null;

                m_beforeClose = false;

                GC.Collect();
            }
            }
        }

        /// <summary>
        /// Returns false without closing when client is no longer the current one. Callers then
        /// skip OnLinkFailed, so a stale callback neither closes nor reports a newer connection.
        /// </summary>
        private bool CloseIfCurrent(TcpClient client)
        {
            lock (m_Lock)
            {
                if (m_TcpClient != client)
                {
                    return false;
                }
                Close();
                return true;
            }
        }

        public override bool Send(System.IO.MemoryStream buffer, int nStartIndex, int nSendLen)
        {
            if (!IsValid())
            {
                return false;
            }

            try
            {
                // The MemoryStream is passed as async state so OnEndWriteBytes can dispose it.
                // ToArray copies the whole stream, and nStartIndex and nSendLen select from that
                // copy.
                m_TcpClient.GetStream().BeginWrite(buffer.ToArray(), nStartIndex, nSendLen, OnEndWriteBytes, buffer);
                m_TcpClient.GetStream().Flush();

                return true;
            }
            catch (SocketException e)
            {
                IHelp.GetLogManager().LogAuto(string.Format("[Net SocketException Send]:{0},ErrorCode:{1:D}", e.Message, e.ErrorCode));
            }
            catch (Exception e)
            {
                IHelp.GetLogManager().LogAuto("[Net Exception Send]:" + e.Message);
            }

            // A failed send closes the link and reports failure to the listener before returning
            // false.
            Close();

            if (GetListener() != null)
            {
                GetListener().OnLinkFailed();
            }

            return false;
        }

        private void OnEndConnect(IAsyncResult ar)
        {
            try
            {
                TcpClient client = ar.AsyncState as TcpClient;
                // Success is judged from Connected before EndConnect is called. A failed attempt
                // is never stored, and exceptions here are only logged.
                bool bSuccess = (client.Client != null && client.Connected) ? true : false;

                if (bSuccess)
                {
                    m_TcpClient = client;
                    client.EndConnect(ar);
                }

                if (GetListener() != null)
                {
                    if (bSuccess)
                    {
                        GetListener().OnLinkSuccess();
                    }
                    else
                    {
                        GetListener().OnLinkFailed();
                    }
                }

                if (bSuccess)
                {
                    // The read loop starts only after the listener has heard of the success. The
                    // async state is null because the read callback works from m_TcpClient
                    // instead.
                    client.GetStream().BeginRead(m_Buffer, 0, BUFFER_LEN, OnEndReadBytes, null);
                }
            }
            catch (Exception e)
            {
                IHelp.GetLogManager().LogAuto("[Net Exception Connect]:" + e.Message);
            }
        }

        private void OnEndReadBytes(IAsyncResult ar)
        {
            // Works on a snapshot of the current client. If it has already been cleared, the
            // completion is ignored.
            TcpClient client = m_TcpClient;
            if (client == null)
            {
                return;
            }

            int iReadLen = 0;

            try
            {
                //http://msdn.microsoft.com/zh-cn/library/fb5w42ez.aspx
                //close! http://msdn.microsoft.com/zh-cn/library/fb5w42ez.aspx last comments
                if(!client.GetStream().CanRead && m_beforeClose)
                {
                    return;
                }

                iReadLen = client.GetStream().EndRead(ar);

                // Zero bytes read means the remote side closed. The link is closed and a failure
                // reported, but only if this client is still current.
                if (iReadLen < 1)
                {
                    if (!CloseIfCurrent(client))
                    {
                        return;
                    }

                    if (GetListener() != null)
                    {
                        GetListener().OnLinkFailed();
                    }

                    return;
                }

                // The receiver consumes the chunk before the next read is started, so the shared
                // m_Buffer is not refilled while it is being handed over.
                m_Receiver.OnGetStream(m_Buffer, 0, iReadLen);
                client.GetStream().BeginRead(m_Buffer, 0, BUFFER_LEN, OnEndReadBytes, null);

                return;
            }
            catch (SocketException e)
            {
                IHelp.GetLogManager().LogAuto(string.Format("[Net SocketException End Read]:{0},ErrorCode:{1:D}", e.Message, e.ErrorCode));
            }
            catch (Exception e)
            {
                IHelp.GetLogManager().LogAuto("[Net Exception End Read]:" + e.Message);
            }

            // Any exception from reading ends the link the same way a remote close does.
            if (!CloseIfCurrent(client))
            {
                return;
            }

            if (GetListener() != null)
            {
                GetListener().OnLinkFailed();
            }

        }

        private void OnEndWriteBytes(IAsyncResult ar)
        {
            TcpClient client = m_TcpClient;
            if (client == null)
            {
                return;
            }

            try
            {
                client.GetStream().EndWrite(ar);

                //Dispose
                System.IO.MemoryStream pMemEnd = (System.IO.MemoryStream)ar.AsyncState;

                if (pMemEnd != null)
                {
                    pMemEnd.Dispose();

					pMemEnd = null;
                }
				
				return;
            }
            catch (SocketException e)
            {
                IHelp.GetLogManager().LogAuto(string.Format("[Net SocketException End Send]:{0},ErrorCode:{1:D}", e.Message, e.ErrorCode));
            }
            catch (Exception e)
            {
                IHelp.GetLogManager().LogAuto("[Net Exception End Send]:" + e.Message);
            }

            if (!CloseIfCurrent(client))
            {
                return;
            }

            if (GetListener() != null)
            {
                GetListener().OnLinkFailed();
            }
        }

        public bool IsOnline()
        {
            if (m_TcpClient == null)
                return false;

            if (m_TcpClient.Client == null)
                return false;

            // By && precedence this is !((readable && nothing available) || !Connected). A socket
            // that polls readable with 0 bytes available is treated as closed by the peer.
            return !(m_TcpClient.Client.Poll(10, SelectMode.SelectRead) && (m_TcpClient.Client.Available == 0) || !m_TcpClient.Client.Connected);
        }
    }

}
