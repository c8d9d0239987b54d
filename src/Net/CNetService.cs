/*
 * Connects the game to a server, turns link events into listener callbacks and hands incoming
 * messages to registered listeners, one per update. The link callbacks and DispatchMessage only
 * write a pair of link-state values or a message queue, each guarded by its own lock. OnUpdate,
 * called once per tick, reads them and calls the listeners. A changed link state is reported
 * before any message, and a lost link empties the queue. Outgoing messages are serialized, framed
 * and sent straight away on the caller's thread.
 */
using System.Collections.Generic;
using System.Net.Sockets;
using UnityEngine;
using ZaldaDor.Framework.Thread;
using ZaldaDor.Net.Protocol;

namespace ZaldaDor.Net
{
    /// <summary>
    /// Base for receivers of network events; the link callbacks default to doing nothing, while
    /// message handling must be provided.
    /// </summary>
    public abstract class INetListener
    {
        public virtual void OnLinkSuccess() 
        {
        }

        public virtual void OnLinkUnConnected()
        {
        }

        public abstract void OnReceiverMsg(INetMsgBaseS2C msgFromS);
    }

    //网络连接具体化，主要翻译接收包过程，将网络数据包分配到具体处理类
    public class CNetService : ILinkListener
    {
        private INetLink m_pNetLink;
        private List<INetListener> m_listeners;
        private BetterList<byte> m_varOutBuffer;
        private BetterList<byte> m_varStructBuffer;
        private LinkedList<INetMsgBaseS2C> m_msgFromServer;
        private CThreadLock m_MsgListLock;

        /// <summary>
        /// Link state codes: -1 none or closed, 0 failed, 1 connected. OnUpdate compares Now with
        /// Old to detect a change it has not yet reported.
        /// </summary>
        private int m_LinkStateOld;
        private int m_LinkStateNow;
        private CThreadLock m_Lock;

        public CNetService() {
            m_Lock             = new CThreadLock();
            m_MsgListLock      = new CThreadLock();
            m_LinkStateOld     = -1;
            m_LinkStateNow     = -1;
            m_varOutBuffer     = new BetterList<byte>();
            m_varStructBuffer  = new BetterList<byte>();
            m_msgFromServer    = new LinkedList<INetMsgBaseS2C>();

            m_pNetLink = new CNetLink();
            m_listeners        = new List<INetListener>();
        }

        public static enumNetWorkMode GetNetWorkMode()
        {
            // Carrier data maps to Other and local area network to Wifi; unreachable and any other
            // value count as no network.
            switch(Application.internetReachability)
            {
                case NetworkReachability.NotReachable:
                    return enumNetWorkMode.enumNetWork_None;

                case NetworkReachability.ReachableViaLocalAreaNetwork:
                    return enumNetWorkMode.enumNetWork_Wifi;

                case NetworkReachability.ReachableViaCarrierDataNetwork:
                    return enumNetWorkMode.enumNetWork_Other;

                default:
                    return enumNetWorkMode.enumNetWork_None;
            }
        }
        
        public void Close()
        {
            m_Lock.Lock();

            // Both set to -1 so no state change is pending and OnUpdate reports nothing until the
            // link calls back again.
            m_LinkStateOld = -1;
            m_LinkStateNow = -1;

            m_Lock.UnLock();

            if (m_pNetLink != null)
            {
                m_pNetLink.SetListener(null);
                m_pNetLink.Close();
            }
        }

        public void OnUpdate()
        {
            bool bTrue = true;
            bool bLink = false;

            // 处理linkstate变化
            m_Lock.Lock();
            if (m_LinkStateNow != m_LinkStateOld)// different
            {
                m_LinkStateOld = m_LinkStateNow;

                // After OnLinkFailed sets Now to 0 and Old to -1, this tick copies 0 into Old,
                // picks the unconnected callback and returns; the next tick sees Now equal to Old
                // and moves on to messages. Any state other than 0 counts as connected.
                bTrue = (m_LinkStateOld == 0) ? false : true;
                bLink = true;
            }
            m_Lock.UnLock();

            if (bLink)
            {
                //listener isn't null
                for (int i = 0; i < m_listeners.Count; i++)
                {
                    if (m_listeners[i] != null)
                    {
                        if (bTrue)
                        {
                            m_listeners[i].OnLinkSuccess();
                        }
                        else
                        {
                            m_listeners[i].OnLinkUnConnected();
                        }
                    }
                }

                // Messages queued before the link dropped are discarded so they are not delivered
                // after the disconnect callback.
                if (!bTrue)
                {
                    m_MsgListLock.Lock();
                    m_msgFromServer.Clear();
                    m_MsgListLock.UnLock();
                }

                return;
            }

            // 处理报文分发给逻辑系统
            INetMsgBaseS2C msg = null;
            m_MsgListLock.Lock();
            if (m_msgFromServer.Count != 0)
            {
                // Takes the oldest message only; the rest wait for later ticks, so a burst of N
                // messages needs N updates.
                msg = m_msgFromServer.First.Value;
                m_msgFromServer.RemoveFirst();
            }
            m_MsgListLock.UnLock();

            if (msg != null)
            {
                for (int i = 0; i < m_listeners.Count; i++)
                {
                    if (m_listeners[i] != null)
                    {
                        m_listeners[i].OnReceiverMsg(msg);
                    }
                }
            }
        }                                  

        public void Link(string serverIP, int port)
        {
            // This service must be the link's listener before Init so the outcome arrives through
            // OnLinkSuccess or OnLinkFailed.
            m_pNetLink.SetListener(this);

            m_pNetLink.Init(serverIP, port);
        }

        /*
         * 发送接口定义为：
         * - SendMsgStruct：发送数据结构体
         * */

        public bool IsValid()
        {
            return m_pNetLink.IsValid();
        }

        public void SendCustomMsg(CDataArray dr)
        {
            CMsgCustom msg = new CMsgCustom();
            msg.dataArray = dr;

            SendMsgStruct(msg);
            return;
        }

        public void DispatchMessage(INetMsgBaseS2C msgFromS)
        {
            if (msgFromS != null)
            {
                m_MsgListLock.Lock();

                m_msgFromServer.AddLast(msgFromS);

                m_MsgListLock.UnLock();
            }
        }

        public void RegisterListener(INetListener listener)
        {
            if (listener == null)
            {
                return;
            }

            // A listener already present is not added again, so each one receives a message once
            // per dispatch.
            foreach (INetListener l in m_listeners)
            {
                if (l == listener)
                {
                    return;
                }
            }

            m_listeners.Add(listener);
        }

        public void UnregisterListener(INetListener listener)
        {
            m_listeners.Remove(listener);
        }

        public void UnRegisterAll()
        {
            m_listeners.Clear();
        }

        //-----------Listen-----------
        //----------------------------
        //make pin status connectting
        public override void OnLinkSuccess()
        {
            m_Lock.Lock();

            m_LinkStateNow = 1;
            // Old is reset to -1 so OnUpdate sees a change and fires the callback even if the
            // previous state was also 1.
            m_LinkStateOld = -1;

            m_Lock.UnLock();
        }

        public override void OnLinkFailed()
        {
            m_Lock.Lock();
            m_LinkStateNow = 0;
            m_LinkStateOld = -1;
            m_Lock.UnLock(); 
        }
        
        public bool SendMsgStruct(INetMsgBaseC2S msg)
        {
            // With no network the listeners are told at once, without going through the link
            // state, and nothing is sent.
            if (GetNetWorkMode() == enumNetWorkMode.enumNetWork_None)
            {
                for (int i = 0; i < m_listeners.Count; i++)
                {
                    if (m_listeners[i] != null)
                    {
                        m_listeners[i].OnLinkUnConnected();
                    }
                }
                
                return false;
            }

            if (msg != null && IsValid())
            {
                m_varStructBuffer.Clear();
                m_varOutBuffer.Clear();

                // Both buffers are reused across sends and cleared first; the message is
                // serialized into one and framed into the other by Help.FormatSendNetStream before
                // the whole framed buffer is sent.
                msg.Serial(ref m_varStructBuffer);

                Help.FormatSendNetStream(ref m_varOutBuffer, m_varStructBuffer, 0, m_varStructBuffer.size);
                m_pNetLink.Send(m_varOutBuffer, 0, m_varOutBuffer.size);

                m_varOutBuffer.Clear();

                // True means the data was handed to the link, not that the server received it.
                return true;
            }

            return false;
        }
    }
}
