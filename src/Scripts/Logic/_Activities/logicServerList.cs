/*
 * Fetches the server list and then the server status from configured URLs on the web thread, and
 * hands the lines to CServerChoice. The constructor skips all fetching when a proxy is configured;
 * otherwise it requests the list. A successful list triggers RefreshServerState, and the status
 * response sets the end state. IsReady reports that end state, which is also reached when a URL is
 * missing or a response fails or is empty.
 */
using System;

using ZaldaDor.Framework.Thread;
using ZaldaDor.Net;
using UnityEngine;

namespace ZaldaDor.Logic
{
    //从web上拉服务器列表
    public class logicServerList
    {
        private enumCheckState m_checkState;
        ///<summary>
        ///服务器信息构造函数
        ///</summary>
        private logicServerList()
        {
            m_checkState = enumCheckState.enumCheckState_None;

            //检查代理配置是否有效
            string proxyString = CNetServerConfig.GetInstance().GetConfigString("urlProxy", string.Empty);
            // A non-empty proxy setting makes the instance ready immediately without requesting
            // anything.
            if (!string.IsNullOrEmpty(proxyString))
            {
                m_checkState = enumCheckState.enumCheckState_End;
            }
            else
            {
                string realUrl = CNetServerConfig.GetInstance().GetConfigString("serverListURL", string.Empty);
                if (string.IsNullOrEmpty(realUrl))
                {
                    m_checkState = enumCheckState.enumCheckState_End;
                }
                else
                {
                    m_checkState = enumCheckState.enumCheckState_Begin;
                    CBroadcastServerListMsg msg = new CBroadcastServerListMsg();
                    msg.SetUrl(realUrl);
                    CThreadManager.GetInstance().PushMsg(enumThreadID.enumThread_Web, msg);
                }
            }
        }

        ///<summary>
        ///对象实例
        ///</summary>
        private static logicServerList s_Instance = null;

        ///<summary>
        ///返回信息实例
        ///</summary>
        public static logicServerList GetInstance()
        {
            if (s_Instance == null)
            {
                s_Instance = new logicServerList();
            }
            return s_Instance;
        }

        public bool IsReady()
        {
            // True only after the status stage, or an earlier failure, has set End; a successful
            // list alone does not make it ready.
            return enumCheckState.enumCheckState_End == m_checkState;
        }

        /// <summary>
        /// 刷新服务器状态
        /// </summary>
        public void RefreshServerState()
        {
            // This does not move the state back from End, so after the first completion IsReady
            // stays true while a later refresh is pending.
            string realUrl = CNetServerConfig.GetInstance().GetConfigString("serverStateURL", string.Empty);
            if (string.IsNullOrEmpty(realUrl))
            {
                // This is reached from the list handler as well, so a missing status URL still
                // finishes the process once the list is loaded.
                GetInstance().m_checkState = enumCheckState.enumCheckState_End;
            }
            else
            {
                CBroadcastServerStateMsg msg = new CBroadcastServerStateMsg();
                msg.SetUrl(realUrl);
                CThreadManager.GetInstance().PushMsg(enumThreadID.enumThread_Web, msg);
            }
        }

        //登录服务器
        //' / logs / SERVER_NAME / server_list.txt
        //' / logs / SERVER_NAME / server_status.txt
        //CBroadcastServerListMsg
        private class CBroadcastServerListMsg : CThreadMsgWebGet
        {
            public override void OnEndExcute()
            {
                if (!IsSuccess())
                {
                    // A failed list request finishes the process without requesting status.
                    logicServerList.GetInstance().m_checkState = enumCheckState.enumCheckState_End;
                    base.OnEndExcute();
                    return;
                }
                string data = 0 < GetSize() ? System.Text.Encoding.UTF8.GetString(GetBuffer(), 0, GetSize()) : string.Empty;
                if (string.IsNullOrEmpty(data))
                {
                    logicServerList.GetInstance().m_checkState = enumCheckState.enumCheckState_End;
                    base.OnEndExcute();
                    return;
                }
                //获得了字符串,没有区分平台
                //将字符串以/n分解到列表中
                string[] result = data.Split('\n');

                // Each line of the body becomes one entry, passed in order; a trailing newline
                // gives an empty last entry.
                CServerChoice.GetInstance().DeserialServerListInfo(result);

                //列表拉取完毕则刷新一次所有服务器状态
                logicServerList.GetInstance().RefreshServerState();
                base.OnEndExcute();
            }
        }

        //CBroadcastServerStateMsg
        private class CBroadcastServerStateMsg : CThreadMsgWebGet
        {
            public override void OnEndExcute()
            {
                // End is set before any check, so the status stage finishes the process whether or
                // not the response can be parsed.
                logicServerList.GetInstance().m_checkState = enumCheckState.enumCheckState_End;

                if (!IsSuccess())
                {
                    base.OnEndExcute();
                    return;
                }
                string data = 0 < GetSize() ? System.Text.Encoding.UTF8.GetString(GetBuffer(), 0, GetSize()) : string.Empty;
                if (string.IsNullOrEmpty(data))
                {
                    //如果没有状态文件则无法反序列化
                    base.OnEndExcute();
                    return;
                }

                //获得了字符串,没有区分平台
                //将字符串以/n分解到列表中
                string[] result = data.Split('\n');

                // The same line split as the list response is used here.
                CServerChoice.GetInstance().DeserialServerStateInfo(result);

                base.OnEndExcute();
            }
        }
    }
}
