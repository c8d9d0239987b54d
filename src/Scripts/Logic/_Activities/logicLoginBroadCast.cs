/*
 * Fetches the login-screen broadcast text, using a local file cache keyed by the broadcast's file
 * name. The constructor sends the first request, whose answer is the name of the current broadcast
 * file. If that file is already cached it is read from disk; otherwise the cache folder is emptied
 * and the text is downloaded, saved and kept. Every path ends in the end state, which IsReady
 * reports together with the text, and the text is empty on any failure. The single instance is
 * created on first use and fetches only once.
 */
using System;

using ZaldaDor.Framework.IO;
using ZaldaDor.Framework.Thread;
using ZaldaDor.Net;
using UnityEngine;

namespace ZaldaDor.Logic
{
    //登陆界面广播处理
    public class logicLoginBroadCast
    {
        //检查状态
        private const int CHECK_STATE_REALURL = 1;
        private const int CHECK_STATE_END = 10;

        /// <summary>
        /// The broadcast text handed out by IsReady. It stays empty until a fetch succeeds and is
        /// set back to empty on any failure.
        /// </summary>
        private string      m_lastBroadCast;
        private int         m_checkState;
        //只需要实例化一次
        //根url -> 广播url -> 结果集
        private static logicLoginBroadCast s_Instance;

        //------------------------------------------------------------------
        // 构造方法
        //------------------------------------------------------------------        
        private logicLoginBroadCast()
        {
            m_lastBroadCast = string.Empty;
            string realUrl = CNetServerConfig.GetInstance().GetConfigString("webLoginBroadCast", string.Empty);
            // Without a configured URL there is nothing to fetch, and the instance is ready at
            // once with empty text.
            if (string.IsNullOrEmpty(realUrl))
            {
                m_checkState = CHECK_STATE_END;
            }
            else
            {
                m_checkState = CHECK_STATE_REALURL;
                //url需要小写
                realUrl = realUrl.ToLower();
                CBroadCastRealURLMsg msg = new CBroadCastRealURLMsg();
                msg.SetUrl(realUrl);
                CThreadManager.GetInstance().PushMsg(enumThreadID.enumThread_Web, msg);
            }
        }

        //------------------------------------------------------------------
        // 返回实类单例
        //------------------------------------------------------------------		
        public static logicLoginBroadCast GetInstance() 
        {
            if (s_Instance != null)
                return s_Instance;

            s_Instance = new logicLoginBroadCast();        
            return s_Instance;       
        }

        //------------------------------------------------------------------
        // 检查进程是否完成
        //------------------------------------------------------------------		
        public bool IsReady(ref string result)         
        {
            // result is written only once ready. While the request is still running, it is left as
            // passed in and false is returned.
            if (m_checkState == CHECK_STATE_END)
            {
                result = m_lastBroadCast;
                return true;
            }
            return false;
        }

        //文件名只能是broadcast目录下的单个文件名
        private static bool IsPlainFileName(string name)
        {
            // Accepts only a bare file name, so the cache path stays inside the broadcast folder.
            // Empty, ".", ".." and names containing '/', '\' or ':' are refused.
            if (string.IsNullOrEmpty(name) || name == "." || name == "..")
                return false;
            return name.IndexOfAny(new char[] { '/', '\\', ':' }) < 0;
        }

        //这是状态机中的一个状态，可以直接声明于此处
        //------------------------------------------------------------------
        // CBroadCastRealURLMsg
        //------------------------------------------------------------------		
        private class CBroadCastRealURLMsg : CThreadMsgWebGet
        {
            public override void OnEndExcute()
            {
                if (!IsSuccess())
                {
                    logicLoginBroadCast.GetInstance().m_lastBroadCast = string.Empty;
                    logicLoginBroadCast.GetInstance().m_checkState = CHECK_STATE_END;
                    base.OnEndExcute();
                    return;
                }
                string data = 0 < GetSize() ? System.Text.Encoding.UTF8.GetString(GetBuffer(), 0, GetSize()) : string.Empty;
                // The whole response body is taken as the file name, so any other content fails
                // this check and ends with empty text.
                if (IsPlainFileName(data))
                {                    
                    // Lower-cased so the cache lookup and the later download use the same name.
                    data = data.ToLower();
                    string fileName = "broadcast/" + data;
                    //检查数据是否是最新的广播
                    if (CIOVar.IsFileExist(fileName))
                    {
                        //如果文件存在则直接读取本地的广播
                        byte[] fileData = CReadVar.ReadFile(fileName);
                        logicLoginBroadCast.GetInstance().m_checkState = CHECK_STATE_END;
                        logicLoginBroadCast.GetInstance().m_lastBroadCast = fileData != null && 0 < fileData.Length ? System.Text.Encoding.UTF8.GetString(fileData) : string.Empty;
                    }
                    else
                    {
                        //先删除目录中所有的文件
                        CIOVar.RemoveDirectory("broadcast");
                        //如果此目录不存在需要创建此目录
                        CWriteVar.CreateDirectory("broadcast");
                        //取得url
                        string realUrl = CNetServerConfig.GetInstance().GetConfigString("webLoginBroadCastRealUrl", string.Empty);
                        if (string.IsNullOrEmpty(realUrl))
                        {
                            logicLoginBroadCast.GetInstance().m_checkState = CHECK_STATE_END;
                            logicLoginBroadCast.GetInstance().m_lastBroadCast = string.Empty;
                        }
                        else
                        {
                            // The file name is appended directly to the lower-cased base from
                            // config, with no separator added.
                            realUrl = realUrl.ToLower() + data;
                            CBroadCastTextMsg msg = new CBroadCastTextMsg();
                            msg.m_fileName = data;
                            msg.SetUrl(realUrl);
                            CThreadManager.GetInstance().PushMsg(enumThreadID.enumThread_Web, msg);
                        }
                    }
                }
                else
                {
                    logicLoginBroadCast.GetInstance().m_lastBroadCast = string.Empty;
                    logicLoginBroadCast.GetInstance().m_checkState = CHECK_STATE_END;
                }
                base.OnEndExcute();
            }
        }

        //------------------------------------------------------------------
        // CBroadCastTextMsg
        //------------------------------------------------------------------		
        private class CBroadCastTextMsg : CThreadMsgWebGet
        {
            public string m_fileName;
            //--------------------------------------------------------------
            // 后台
            //--------------------------------------------------------------
            public override void OnBackGroundExcuteEnd()
            {
                // The body is saved under the name the first request returned, so a later start
                // finds it in the cache.
                if (IsSuccess() && 0 < GetSize() )
                {
                    //写入目的地
                    CWriteVar.WriteFile("broadcast/" + m_fileName, GetBuffer(), 0, GetSize(), true);
                }
            }
            //------------------------------------------------------------------
            // 挂接方法
            //------------------------------------------------------------------
            public override void OnEndExcute()
            {
                // Set before the checks so that success and failure both finish the process.
                logicLoginBroadCast.GetInstance().m_checkState = CHECK_STATE_END;
                if (!IsSuccess())
                {
                    logicLoginBroadCast.GetInstance().m_lastBroadCast = string.Empty;
                    base.OnEndExcute();
                    return;
                }

                if (0 < GetSize())
                {
                    logicLoginBroadCast.GetInstance().m_lastBroadCast = System.Text.Encoding.UTF8.GetString(GetBuffer(), 0, GetSize());
                }
                else
                {
                    logicLoginBroadCast.GetInstance().m_lastBroadCast = string.Empty;
                }
                base.OnEndExcute();
            }
        }
    }
}
