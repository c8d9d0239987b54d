/*
 * Bridges the voice chat SDK to the game's chat helpers. StartYunvaService creates one persistent
 * "YunvaApi" object, binds five handler delegates to CChatHelper, and then starts the SDK service.
 * Each private callback takes one string, splits it into pipe-separated fields and forwards them
 * through its delegate, dropping the event when that delegate is null. GetChatType maps a
 * message's type text to the game's chat enum.
 */
using UnityEngine;
using System;
using ZaldaDor;
using ZaldaDor.Net;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Plugin;

public class CYunvaApi : MonoBehaviour 
{
	public delegate void OnStopRecordCompleteCallback(string recordTime, string recordFilePath);
	public delegate void OnCompletedCallback(string type, bool bResult, string fileName);
	public delegate void OnUpLoadCompleteCallback(int channelType, string msgType, string userid, int voiceLen, string fileUrl);
	public delegate void OnDownLoadCompleteCallback(string resType, bool result, string msg);
	public delegate void OnMsgReceiveCallback(CYunvaSDK.ChatContent content);

	private OnUpLoadCompleteCallback m_UnLoadResult;
	private OnDownLoadCompleteCallback m_DownLoadResult;
	private OnStopRecordCompleteCallback m_StopRecordResult;
	private OnCompletedCallback m_playCompleted;
	private OnMsgReceiveCallback m_channelChatCallback;

	/// <summary>
	/// The Find guard makes repeat calls do nothing while the object exists. Debug mode is on only
	/// when the environment setting equals "debug" exactly.
	/// </summary>
	public static void StartYunvaService(long userId, string nicknames)
	{
		if (null == GameObject.Find("YunvaApi"))
		{
			GameObject yunvaApi = new GameObject("YunvaApi");
			CYunvaApi yunvaServer = yunvaApi.AddComponent<CYunvaApi>();
            string environment = CNetServerConfig.GetInstance().GetConfigString("serverEnviroment", "debug");
			yunvaServer.InitYunvaService(userId, nicknames, (environment == "debug"));
			DontDestroyOnLoad(yunvaApi);
		}
	}

	void InitYunvaService(long userId, string nickname, bool bDebug)
	{
		Debug.Log("CYunvaApi start : " + DateTime.Now.ToString ("yyyy-MM-dd HH:mm::ss"));
		IHelp.GetLogManager().LogFile("CYunvaApi start : " + DateTime.Now.ToString ("yyyy-MM-dd HH:mm::ss"));

		// The handlers are bound before the SDK starts, so any callback that follows finds its
		// delegate set rather than null.
		m_UnLoadResult = new OnUpLoadCompleteCallback(CChatHelper.OnUpLoadCompleteCallback);
		m_DownLoadResult = new OnDownLoadCompleteCallback(CChatHelper.OnFileCompleteCallback);
		m_StopRecordResult = new OnStopRecordCompleteCallback(CChatHelper.OnStopRecordCallback);
		m_playCompleted = new OnCompletedCallback(CChatHelper.OnVoicePlayOver);
		m_channelChatCallback = new OnMsgReceiveCallback(CChatHelper.OnReceiveChannel);
		CYunvaSDK.GetInstance().InitService(userId.ToString(),  nickname, bDebug);
	}

	public static enumChatMessageType GetChatType(CYunvaSDK.ChatContent content)
	{
		// Null content, and any type other than TEXT, IMAGE or VOICE, maps to the _Count value.
		if (null == content) return enumChatMessageType.enumChatMessageType_Count;
		switch(content.GetMsgType())
		{
		case "TEXT": return enumChatMessageType.enumChatMessageType_Text;
		case "IMAGE": return enumChatMessageType.enumChatMessageType_Image;
		case "VOICE": return enumChatMessageType.enumChatMessageType_Voice;
		default:	return enumChatMessageType.enumChatMessageType_Count;
		}
	}
		
  #region callback
    //  下载时候的回调函数
	void DownLoadCallback(string msg)
	{
		if (msg == null)
			return;
		
		string[] msgs = msg.Split('|');

		// At least two fields are required, but only the first, the file name, is passed on,
		// always reported as an IMAGE success. For "a.png|x" the handler gets ("IMAGE", true,
		// "a.png").
		if (msgs.Length < 2)
			return;
		
		//  继续下载另外一个文件
		CYunvaSDK.GetInstance().NextDownload();

        if (m_DownLoadResult != null)
        {
            m_DownLoadResult("IMAGE", true, msgs[0]);
        }
	}
	
	//上传时的回调函数
	void UpLoadCallback(string msg)
	{
		if (msg == null)
			return;
		
		string filename = string.Empty;
		int voiceLen = 0;
		int channelType = 0;
		long userId = 0;
		string voiceType = "VOICE";

		// Fields are positional: file|type|length|channel|user id. Missing trailing fields keep
		// the defaults above, and a non-numeric number field makes Convert throw. For example,
		// "f.amr|VOICE|3|1|42" gives channel 1, type VOICE, user "42", length 3 and file "f.amr".
		string[] msgs = msg.Split('|');
		if (msgs.Length > 0)
			filename = msgs[0];

		if (msgs.Length > 1)
			voiceType = msgs[1];
		
		if (msgs.Length > 2)
			voiceLen = Convert.ToInt32(msgs[2]);
		
		if (msgs.Length > 3)
			channelType = Convert.ToInt32(msgs[3]);
		
		if (msgs.Length > 4)
			userId = Convert.ToInt64(msgs[4]);
		
		if (m_UnLoadResult != null)
		{
			m_UnLoadResult(channelType, voiceType, userId.ToString(), voiceLen, filename);
		}
	}
	
	void StopRecordCallback(string msg)
	{
		if (msg == null)
			return;
		
		string[] msgs = msg.Split('|');
		// Field 0 is passed as the record time and field 1 as the file path. A message with fewer
		// than two fields is ignored.
		if (msgs.Length < 2)
			return;

		if (m_StopRecordResult != null)
		{
			m_StopRecordResult(msgs[0], msgs[1]);
		}
	}

	//  播放语音结束回调
	void PlayAudioCallback()
	{
		// Background music is restored and the current voice cleared before the handler hears that
		// playback finished.
		CYunvaSDK.GetInstance().ShowBackMusic();
		CYunvaSDK.GetInstance().ClearCurVoice();
		if (m_playCompleted != null)
		{
			m_playCompleted("VOICE", true, string.Empty);
		}
	}

	void OnChannelChatListen(string msg)
	{
		if (m_channelChatCallback != null)
		{
			// The raw string is wrapped unparsed, and GetChatType can classify it later.
			m_channelChatCallback (new CYunvaSDK.ChatContent(msg));
		}
	}
#endregion callback
}
