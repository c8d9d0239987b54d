/*
 * Collects incoming socket bytes into one buffer until a frame is complete, then hands that frame
 * to the protocol layer for decoding and dispatch. A frame ends at two consecutive bytes for which
 * Help.IsEndFlag is true. The buffer persists between OnGetStream calls, so a frame can span
 * several of them. Once a frame is parsed the buffer is cleared, and any bytes left in the same
 * chunk are scanned again by a recursive call.
 */
#region snippet_Using
using System.Net.Sockets;
using ZaldaDor;
using ZaldaDor.Net.Protocol;
#endregion

namespace ZaldaDor.Net
{
    /// <summary>
    /// 消息接收模块
    /// </summary>
    public class CNetReceiver
    {
        private BetterList<byte> m_recivBuff;
        private BetterList<byte> m_TempBuf;
 
        public CNetReceiver()
        {
            m_recivBuff = new BetterList<byte>();
            m_TempBuf = new BetterList<byte>();            
        }

        // receive网络基础包，并Format成可识别的对象
        public void OnGetStream(byte[] buffer, int nStartIndex, int nLen)
        {
            if (0 >= nLen)
                return;
            // Carries the end-flag state of the last byte from the previous call, so a pair split
            // across two chunks is still detected.
            bool bEnd = m_recivBuff.size == 0 ? false : Help.IsEndFlag(m_recivBuff[m_recivBuff.size - 1]);
            bool bCompleteOne = false;
            int i = nStartIndex;
            // nLen acts as an exclusive end index, not a count, and the recursive call passes the
            // same nLen with a later start. Example: chunk [a, E, E, b] from 0 with nLen 4
            // completes a frame at index 2, and the recursion scans b from index 3.
            for (; i < nLen; ++i)
            {
                byte byVar = buffer[i];
                m_recivBuff.Add(byVar);
                bool bCurEnd = Help.IsEndFlag(byVar);
                if (bCurEnd && bEnd)
                {
                    bCompleteOne = true;
                    ++i;
                    break;
                }
                bEnd = bCurEnd;
            }
            if (bCompleteOne)
            {
                ParseMessage();
                if (i != nLen)
                {
                    OnGetStream(buffer, i, nLen);
                }
            }
        }

        // 接收到完整的网络包后，递交给逻辑层进行处理
        private void OnReceiveMsg(BetterList<byte> buffer, int nStartIndex, int nLen)
        {
            // m_TempBuf is reused for every frame, so it is emptied before formatting.
            m_TempBuf.Clear();
            Help.FormatReceiveNetStream(ref m_TempBuf, buffer,nStartIndex, nLen);
            if (null != m_TempBuf.buffer && 0 < m_TempBuf.size)
            {
                // A null result here is dropped without logging; only an empty format result logs
                // an error.
                INetMsgBaseS2C pMsg = INetMsgBaseS2C.DeserialFromServer(m_TempBuf.buffer, 0, m_TempBuf.size);
                if (null != pMsg)
                {
                    CRoot.GetInstance().GetNetService().DispatchMessage(pMsg);
                }
            }
            else
            {
                IHelp.GetLogManager().LogError("[Error]: OnReceiveMsg Parse Error!");
            }
        }

        // 解析接收到的包
        private void ParseMessage()
        {
            OnReceiveMsg(m_recivBuff, 0, m_recivBuff.size);
            // Cleared after handling so that the next frame starts from an empty buffer.
            m_recivBuff.Clear();
        }
    }
}
