/*
 * Runs the startup screen: Awake preloads the user-guide object if none exists, CheckEnd picks a
 * low-memory mode and may request a version file on the web thread, and Update polls until the
 * broadcast and server list are ready before loading the Login scene. The static version flag is
 * shared with the nested web message, which sets it when its request completes. Update also ticks
 * CRoot every frame.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Net;
using ZaldaDor.Framework.Plugin;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Thread;


public class logoState : MonoBehaviour
{
    // 版本是否结束
    private static bool m_bVersionEnd = false;

    // 系统公告是否结束
    private bool m_bBroadCastEnd = false;

    // 获取服务器列表是否结束
    private bool m_bGetServerListEnd = false;
	
    void Awake()
    {
        m_bVersionEnd = false;
        m_bBroadCastEnd = false;
        m_bGetServerListEnd = false;
        // 预加载新手引导
        if (null == UserGuideManager.Instance)
        {
            Object objGuide = Resources.Load("ui/UserGuide/UserGuide");
            GameObject objInst = CMiscHelp.Instantiate(objGuide) as GameObject;
            objInst.name = "UserGuide";
        }
    }

    private void CheckEnd()
    {
        // 内存容量
        long nVir = CSystemTool.GetInstance().GetAvailMemory();
        nVir = CMathHelp.BytesToMillion(nVir);

        // For example, 100 MB free forces low mode, while 0 or less counts as unknown and 160 or
        // more as normal.
        bool bForceLowMode = (0 < nVir && 160 > nVir) ? true : false;
        CAppOSHelp.SetForceLowMode(bForceLowMode);
        string strVer = CSystemTool.GetInstance().GetAppVersion();

        IHelp.GetLogManager().LogAuto("Version Name :" + strVer);

        // The configured value is a format pattern that receives the app version as {0}; a pattern
        // that makes Format throw becomes empty, so the version step completes at once.
        string strURL = CNetServerConfig.GetInstance().GetConfigString("urlProxy", string.Empty);
        if (!string.IsNullOrEmpty(strURL))
        {
            try
            {
                strURL = string.Format(strURL, strVer);
            }
            catch (System.Exception ex)
            {
                strURL = string.Empty;
            }
        }

        if (string.IsNullOrEmpty(strURL))
        {
            // 直接完成
            m_bVersionEnd = true;
        }
        else
        {
            m_bVersionEnd = false;
            // 从服务器上获取资源版本
            CProxyMsg msg = new CProxyMsg();
            msg.SetUrl(strURL);
            // Only this message's completion sets m_bVersionEnd back to true.
            CThreadManager.GetInstance().PushMsg(enumThreadID.enumThread_Web, msg);
        }
    }

    private void OnMsgBoxComfirmBroadCast(bool bConfirmed, CDataArray userData)
    {
        // 下一界面
        Application.LoadLevel("Login");
    }
    
    void Update()
    {
        // 系统公告
        if (!m_bBroadCastEnd)
        {
            // 等待加载版本动态配置文件和版本信息
            if (m_bVersionEnd)
            {
                // Waits for the version step, then for both the broadcast text and the server
                // list; the two flags are set together, so the scene change happens once.
                if (!m_bGetServerListEnd)
                {
                    string str = string.Empty;
                    if (logicLoginBroadCast.GetInstance().IsReady(ref str))
                    {
                        // 确定已得到系统公告和服务器列表
                        if (logicServerList.GetInstance().IsReady())
						{
							m_bBroadCastEnd = true;
							m_bGetServerListEnd = true;

							if (!string.IsNullOrEmpty(str))
							{
								// The pivot is switched to Left for this broadcast box only and
								// restored afterwards, so later boxes keep their alignment.
								UIWidget.Pivot enBackup = CMsgBoxControl.GetInstance().GetPivot();
								CMsgBoxControl.GetInstance().SetPivot(UIWidget.Pivot.Left);
								CMsgBoxControl.GetInstance().Push(enumMsgBoxType.enumMsgBox_Confirm,
									 str, OnMsgBoxComfirmBroadCast, null, enumMsgBoxCustomKey.MsgBoxKey_Count, -1f, CTextHelp.GetInstance().GetText("msgbox_title_broadCast"));
								CMsgBoxControl.GetInstance().SetPivot(enBackup);
							}
							else
							{
								// With no broadcast text, Login loads straight away, as if
								// confirmed.
								OnMsgBoxComfirmBroadCast(true, null);
							}
						}
					}
				}
			}
		}

        CRoot.GetInstance().OnTick(Time.deltaTime);
    }

    // 版本文件
    class CProxyMsg : CThreadMsgWebGet
    {
        public override void OnEndExcute()
        {
            // Set before parsing so startup goes on even when the download fails.
            m_bVersionEnd = true;
            string[] strSpLit = null;
            if (IsSuccess() && 0 < GetSize())
            {
                try
                {
                    string strRes = System.Text.Encoding.UTF8.GetString(GetBuffer(), 0, GetSize());
                    strSpLit = strRes.Split(',');
                }
                catch (System.Exception ex)
                {
                    strSpLit = null;
                }
            }
            // Only a reply of exactly seven comma-separated fields is applied; a failed, empty or
            // malformed reply passes null instead.
            if (null != strSpLit && 7 == strSpLit.Length)
            {
                CNetServerConfig.GetInstance().SetURLProxy(strSpLit);
            }
            else
            {
                CNetServerConfig.GetInstance().SetURLProxy(null);
            }
            base.OnEndExcute();
        }
    };
}
