/*
 * Fetches a list of activity image names from a web server, keeps a local cache folder in step
 * with that list, and loads each image into a texture. The constructor derives the list URL from
 * the login-broadcast config and queues the first request on the web thread. That request's
 * completion handler deletes cached files no longer listed, then queues one load message per name,
 * which either reads the local file or downloads it. Every such message ends by calling PushImage
 * exactly once, passing null on failure, and the object reports ready once the number of calls
 * reaches the number of names. Textures accumulate in one list owned by the single instance until
 * DestroyAll releases them.
 */
using System;
using System.Collections.Generic;

using ZaldaDor.Framework.IO;
using ZaldaDor.Framework.Thread;
using ZaldaDor.Net;
using UnityEngine;

namespace ZaldaDor.Logic
{
    //大厅拉取activity
    public class logicActivityPic
    {
        private enum enumCheckState
        {
            enumCheckState_Url = 1,    // 检查广播Url服务器的返回状态
            enumCheckState_Image = 2,  // 检查广播Img的返回状态
            enumCheckState_End = 10,   // 检查结束
        }

        //检查相关
        private enumCheckState m_checkState;
        //图片相关
        private BetterList<Texture2D> m_listTextures;

        /// <summary>
        /// Number of image names returned by the server. It is set before any image message is
        /// queued so that PushImage compares against the right total.
        /// </summary>
        private int m_serverCount;
        /// <summary>
        /// Number of PushImage calls so far, counting failed loads as well as successful ones.
        /// </summary>
        private int m_localCount;
        //
        private static logicActivityPic s_Instance;

        //------------------------------------------------------------------
        // 构造方法
        //------------------------------------------------------------------
        private logicActivityPic()
        {
            //最初检查检查状态
            m_checkState = enumCheckState.enumCheckState_Url;
            m_serverCount = 0;
            m_localCount = 0;
            m_listTextures = new BetterList<Texture2D>();

            string realUrl = CNetServerConfig.GetInstance().GetConfigString("webLoginBroadCast", string.Empty);
            //说明没有url,根本没有登陆界面
            //广播界面只有一次机会构建
            if (!string.IsNullOrEmpty(realUrl))
            {
                // Lower-casing first lets the markers match regardless of case. The notice page
                // name is turned into the matching activity page, so
                // ".../s/notice/notice_abc.html" becomes ".../s/activity/activity_abc.html".
                realUrl = realUrl.ToLower();
                string notice = "/s/notice/notice_";
                int index = realUrl.LastIndexOf(notice);
                // An index of zero also counts as a miss, so a URL that starts with the marker is
                // rejected just like one that lacks it.
                if (0 < index)
                {
                    int index2 = realUrl.LastIndexOf(".html");
                    if (0 < index2)
                    {
                        // If ".html" lies before the end of the marker, the computed length is
                        // negative and Substring throws. The catch turns that into an empty URL.
                        try
                        {
                            string name = realUrl.Substring(index + notice.Length, index2 - index - notice.Length);
                            realUrl = realUrl.Substring(0, index) + "/s/activity/activity_" + name + ".html";
                        }
                        catch
                        {
                            realUrl = string.Empty;
                        }
                    }
                    else
                    {
                        realUrl = string.Empty;
                    }
                }
                else
                {
                    realUrl = string.Empty;
                }
            }

            // With no usable URL no request is sent, and the object is ready at once with zero
            // textures.
            if (string.IsNullOrEmpty(realUrl))
            {
                m_checkState = enumCheckState.enumCheckState_End;
            }
            else
            {
                m_checkState = enumCheckState.enumCheckState_Url;
                //则需要启动一个请求
                CActivityPicRealURLMsg msg = new CActivityPicRealURLMsg();
                //url需要小写
                msg.SetUrl(realUrl);
                CThreadManager.GetInstance().PushMsg(enumThreadID.enumThread_Web, msg);
            }
        }

        //------------------------------------------------------------------
        // 返回实类单例
        //------------------------------------------------------------------		
        public static logicActivityPic GetInstance()
        {
            // The constructor sends the request, so the first GetInstance call starts the whole
            // process and later calls only return the same object.
            if (s_Instance != null)
                return s_Instance;

            s_Instance = new logicActivityPic();
            return s_Instance;
        }

        //------------------------------------------------------------------
        // 检查进程是否完成
        //------------------------------------------------------------------		
        public bool IsReady()
        {
            // True once the list request has failed or returned nothing, or once every image
            // message has reported back through PushImage.
            return enumCheckState.enumCheckState_End == m_checkState ? true : false;
        }

        //安全销毁所有纹理
        public void DestroyAll()
        {
            // Each texture is destroyed through Unity and its slot cleared before the list storage
            // is released. The counters and check state are not reset, so IsReady keeps its value.
            for (int i = 0; i < m_listTextures.size; i++)
            {
                if (null != m_listTextures[i])
                {
                    UnityEngine.Object.Destroy(m_listTextures[i]);
                    m_listTextures[i] = null;
                }
            }
            m_listTextures.Release();
        }
        //得到纹理数量
        public int GetCount()
        {
            return m_listTextures.size;
        }
        //得到纹理
        public Texture2D GetTexture(int index)
        {
            // Out-of-range indexes give null instead of throwing. Failed loads are never stored,
            // so valid indexes run from 0 to GetCount() - 1, which can be fewer than the server's
            // name count.
            if (0 > index || m_listTextures.size <= index)
                return null;
            return m_listTextures[index];
        }
        //------------------------------------------------------------------
        // 入列图片
        //------------------------------------------------------------------
        private void PushImage(Texture2D texPtr)          
        {
            //计数自增
            m_localCount++;
            // Using <= means ready as soon as the total is reached. Example: with three names
            // where one fails, the third call sets End and GetCount returns 2.
            if (m_serverCount <= m_localCount)
                m_checkState = enumCheckState.enumCheckState_End;

            // A null result only advances the count; it is not stored.
            if (null != texPtr)
                m_listTextures.Add(texPtr);
        }

        //文件名只能是activityPic目录下的单个文件名
        private static bool IsPlainFileName(string name)
        {
            // Rejects names that could reach outside the cache folder: empty, "." or "..", or any
            // name containing a slash, backslash or colon.
            if (string.IsNullOrEmpty(name) || name == "." || name == "..")
                return false;
            return name.IndexOfAny(new char[] { '/', '\\', ':' }) < 0;
        }
        //------------------------------------------------------------------
        // CActivityPicRealURLMsg
        //------------------------------------------------------------------		
        private class CActivityPicRealURLMsg : CThreadMsgWebGet
        {
            public override void OnEndExcute()
            {
                // A failed list request ends the process with no textures.
                if (!IsSuccess())
                {
                    logicActivityPic.GetInstance().m_checkState = enumCheckState.enumCheckState_End;
                    base.OnEndExcute();
                    return;
                }
                // The body is decoded as UTF-8. An empty body becomes an empty string and ends the
                // process below.
                string data = 0 < GetSize() ? System.Text.Encoding.UTF8.GetString(GetBuffer(), 0, GetSize()) : string.Empty;
                base.OnEndExcute();

                string[] split = null;
                
                if (!string.IsNullOrEmpty(data))
                {
                    //此数据的最后还有个\n作为换行符，需要去掉
                    int index = data.IndexOf('\n');
                    // Only the text before the first newline is kept, and only when that newline
                    // is not the very first character.
                    if (0 < index)
                        data = data.Remove(index);
                    //以逗号分割数据
                    split = data.Split(',');
                }

                // Split yields at least one element for non-empty text, so this branch runs
                // whenever the body had content.
                if (null != split && 0 < split.Length)
                {
                    //如果此目录不存在需要创建此目录
                    CWriteVar.CreateDirectory("activityPic");
                    // This must be set before the loop below, because invalid names call PushImage
                    // synchronously and would otherwise compare against a stale total.
                    logicActivityPic.GetInstance().m_serverCount = split.Length;
                    //读取路径name即可
                    try
                    {
                        // Every file in the cache folder whose bare name matches none of the
                        // server's names is deleted, so images dropped from the list do not stay
                        // on disk. Errors while listing the folder or deleting a file are
                        // swallowed, and loading continues.
                        string folder = CIOVar.GetUserRootPath() + "/activityPic";
                        string[] paths = System.IO.Directory.GetFiles(folder);
                        if (null != paths)
                        {
                            for (int index = 0; index < paths.Length; index++)
                            {
                                bool bOK = false;
                                if (!bOK)
                                {
                                    //当服务器上删除了指定的图片,本地不会知道
                                    //所以每次查看是否已经删除了,如果删除了就自动清除
                                    //获得当前文件名
                                    string name = paths[index];
                                    // The full path is normalized to forward slashes and cut after
                                    // the last one, giving the bare file name that is compared
                                    // with the list entries.
                                    name = name.Replace('\\', '/');
                                    int find = name.LastIndexOf('/');
                                    if (0 < find)
                                        name = name.Substring(find + 1, name.Length - 1 - find);

                                    //检查这个文件是否被移出广播
                                    for (int j = 0; j < split.Length; j++)
                                    {
                                        if (split[j].CompareTo(name) == 0)
                                        {
                                            bOK = true;
                                            break;
                                        }
                                    }
                                }
                                if (!bOK)
                                {
                                    try
                                    {
                                        System.IO.File.Delete(paths[index]);
                                    }
                                    catch
                                    { }
                                }
                            }
                            paths = null;
                        }
                    }
                    catch
                    { }


                    //取得url
                    string realUrl = CNetServerConfig.GetInstance().GetConfigString("webLoginBroadCastRealUrl", string.Empty);
                    // The download base comes from a second config key: everything before the last
                    // "/notice/", plus "/activity/", so ".../notice/..." becomes ".../activity/".
                    // If the marker is missing or at index zero, the base is empty and uncached
                    // images are counted as failures.
                    if (!string.IsNullOrEmpty(realUrl))
                    {
                        realUrl = realUrl.ToLower();
                        int index = realUrl.LastIndexOf("/notice/");
                        if (0 < index)
                        {
                            realUrl = realUrl.Substring(0, index) + "/activity/";
                        }
                        else
                        {
                            realUrl = string.Empty;
                        }
                    }


                    // Each name produces exactly one PushImage call. The call happens directly for
                    // an invalid name or when no download base exists, and otherwise when the
                    // queued message completes.
                    for (int i = 0; i < split.Length; i++)
                    {
                        if (!IsPlainFileName(split[i]))
                        {
                            logicActivityPic.GetInstance().PushImage(null);
                            continue;
                        }
                        string path = "activityPic/" + split[i];
                        // A file already in the cache is loaded from disk instead of downloaded.
                        if (CIOVar.IsFileExist(path))
                        {
                            //如果在本地读取，则需要启动一个请求
                            CActivityPicLocalLoadImageMsg msg = new CActivityPicLocalLoadImageMsg();
                            msg.SetUrl(string.Empty);
                            msg.m_target = null;
                            msg.m_fileName = path;
                            CThreadManager.GetInstance().PushMsg(enumThreadID.enumThread_Web, msg);
                        }
                        else
                        {
                            //下载
                            //如果此文件在本地不存在，则创建个请求在服务器上下载图片
                            if (string.IsNullOrEmpty(realUrl))
                            {
                                logicActivityPic.GetInstance().PushImage(null);
                            }
                            else
                            {
                                //则需要启动一个请求
                                CActivityPicDownImageMsg msg = new CActivityPicDownImageMsg();
                                // The bare name is kept so the background stage saves the download
                                // under the same name that the pruning step compares against.
                                msg.m_fileName = split[i];
                                msg.SetUrl(realUrl + split[i]);
                                msg.m_target = null;
                                CThreadManager.GetInstance().PushMsg(enumThreadID.enumThread_Web, msg);
                            }
                        }
                    }
                    split = null;
                }
                else
                {
                    logicActivityPic.GetInstance().m_checkState = enumCheckState.enumCheckState_End;
                }
            }
        }

        //------------------------------------------------------------------
        // CActivityPicLocalLoadImageMsg
        //------------------------------------------------------------------		
        private class CActivityPicLocalLoadImageMsg : CThreadMsgWebGet
        {
            public string m_fileName;
            public Texture2D m_target;
            //--------------------------------------------------------------
            // 后台临时执行
            //--------------------------------------------------------------
            private byte[] result;
            public override void OnBackGroundExcuteEnd()
            {
                //因为uitexture对象不能在多线程执行状态下生成
                //所以得替换为保存byte[],然后下个工作线程生成
                result = null;
                // A read failure leaves result null, which later turns into a null PushImage.
                try
                {
                    result = ZaldaDor.Framework.IO.CReadVar.ReadFile(m_fileName);
                }
                catch
                {
                    result = null;
                }
            }
            //------------------------------------------------------------------
            // 挂接方法
            //------------------------------------------------------------------
            public override void OnEndExcute()
            {
                //loadimage
                if (null != result && 0 < result.Length)
                {
                    try
                    {
                        //参数1，2 表示将生成分辨率为 1x1 的纹理。LoadImage 会重新分配
                        //参数3 指定纹理的像素格式，这里是RGB24
                        //参数4 指定是否要为纹理生成 mipmap 数据
                        m_target = new Texture2D(1, 1, TextureFormat.RGB24, false);
                        m_target.LoadImage(result);
                    }
                    catch
                    {
                        m_target = null;
                    }
                    finally
                    {
                        result = null;
                    }
                }
                // This runs once per message whatever happened, keeping the count in step.
                // m_target is cleared afterwards so the message holds no texture reference,
                // leaving m_listTextures as its only holder here.
                logicActivityPic.GetInstance().PushImage(m_target);
                m_target = null;
                base.OnEndExcute();
            }
        }

        //------------------------------------------------------------------
        // CActivityPicDownImageMsg
        //------------------------------------------------------------------		
        private class CActivityPicDownImageMsg : CThreadMsgWebGet
        {
            public string m_fileName;
            public Texture2D m_target;
            //--------------------------------------------------------------
            // 后台临时执行
            //--------------------------------------------------------------
            private byte[] result;
            public override void OnBackGroundExcuteEnd()
            {
                // The downloaded body is written to the cache here, in the background stage, and
                // only for a successful, non-empty response. The bytes are then copied into a
                // separate array, so OnEndExcute decodes its own copy.
                int size = GetSize();

                result = null;
                //稳健后保存文件
                if (IsSuccess() && 0 < size)
                {
                    //写入目的地
                    if (!string.IsNullOrEmpty(m_fileName))
                    {
                        // Writing is skipped when m_fileName is empty, but the bytes are still
                        // copied for decoding.
                        CWriteVar.WriteFile("activityPic/" + m_fileName, GetBuffer(), 0, size, true);
                    }
                    //因为uitexture对象不能在多线程执行状态下生成
                    //所以得替换为保存byte[],然后下个工作线程生成
                    try
                    {
                        int len = size;
                        result = new byte[len];
                        Array.Copy(GetBuffer(), result, len);
                    }
                    catch
                    {
                        result = null;
                    }
                }
            }
            //------------------------------------------------------------------
            // 挂接方法
            //------------------------------------------------------------------
            public override void OnEndExcute()
            {
                //loadimage
                if (IsSuccess() && null != result && 0 < result.Length)
                {
                    try
                    {
                        //参数1，2 表示将生成分辨率为 1x1 的纹理。LoadImage 会重新分配
                        //参数3 指定纹理的像素格式，这里是RGB24
                        //参数4 指定是否要为纹理生成 mipmap 数据
                        m_target = new Texture2D(1, 1, TextureFormat.RGB24, false);
                        m_target.LoadImage(result);
                    }
                    catch
                    {
                        m_target = null;
                    }
                    logicActivityPic.GetInstance().PushImage(m_target);
                }
                else
                {
                    logicActivityPic.GetInstance().PushImage(null);
                }
                result = null;
                m_target = null;
                base.OnEndExcute();
            }
        }
    }
}
