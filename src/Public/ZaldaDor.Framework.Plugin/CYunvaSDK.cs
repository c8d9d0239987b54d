/*
 * Wraps static calls into an Android-side Java chat class behind one lazily created instance: it
 * initializes and logs in, joins and leaves a channel, sends messages, and records, plays, uploads
 * and downloads voice files. The nested UserInfo and ChatContent classes turn sender profiles and
 * chat messages into delimited strings and parse them back. ChatContent embeds a serialized
 * UserInfo behind a length prefix, so the profile can itself contain the outer separator.
 * Recording and playback pause and resume background music through the root sound manager.
 * Downloads go through a first-in-first-out list: AddDownload starts the first one, and
 * NextDownload must be called after each finishes to start the next.
 */
using System;
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor.Framework.IO;

namespace ZaldaDor.Framework.Plugin
{
	public class CYunvaSDK
	{
		/// <summary>
		/// Handle to the Java class; every SDK method checks it for null and silently does nothing
		/// when it is missing.
		/// </summary>
		private AndroidJavaClass m_YunvaService = null;
		/// <summary>
		/// Entries are "url|fileName"; while the list is non-empty, its head is the download
		/// currently running.
		/// </summary>
		List<string> m_downloadList;
		
		private string GameAppid = "YOUR_YUNVA_APP_ID";
		/// <summary>
		/// Overwritten by InitService before it is sent to Init.
		/// </summary>
		private string environment = "debug" ;
		/// <summary>
		/// Url last passed to PlayAudio; StopPlay and ClearCurVoice reset it to empty.
		/// </summary>
		private string curVoice = string.Empty;
		
		/// <summary>
		/// Private, so the only way to get an instance is GetInstance.
		/// </summary>
		CYunvaSDK()
		{
			m_downloadList = new List<string>();
			if( null == m_YunvaService )
			{
				m_YunvaService = new AndroidJavaClass("com.yunva.sdk.core.YvChatManager");
			}
		}
		
		private static CYunvaSDK s_instance = null;
		public const string OBJECT_TAG  = "YunvaApi";
		
		public const string CHAT_MSG_TEXT		= "TEXT";
		public const string CHAT_MSG_IMAGE      = "IMAGE";
		public const string CHAT_MSG_VOICE      = "VOICE";
		
		/// <summary>
		/// joinChat and SendMessage both prepend this prefix, so channel "42" becomes "scene42" on
		/// the Java side.
		/// </summary>
		public const string CHAT_TYPE_ROOM		= "room";
		public const string CHAT_TYPE_SCENE		= "scene";
		public const string CHAT_TYPE_GUILD		= "guild";
		public const string CHAT_TYPE_PRIVATE	= "personal";
		
		/// <summary>
		/// Returns true only when the path is non-empty, the file exists, can be opened for reading
		/// and holds more than 10 bytes; the 10-byte test also covers empty files, and any I/O
		/// exception yields false.
		/// </summary>
		public static bool IsFileValid(string fileFullPath)
		{
			if (string.IsNullOrEmpty(fileFullPath)) return false;
			if (!System.IO.File.Exists(fileFullPath)) return false;
			try
			{
				System.IO.FileStream file = System.IO.File.OpenRead(fileFullPath);
				int byteLength = (int)file.Length;
				file.Close();
				file = null;
				if (0 >= byteLength) return false;
				if (byteLength <= 10) return false;
			}
			catch
			{
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Returns the whole file as bytes, or null for an empty path, a missing file, a
		/// zero-length file or any exception; each failure logs its own numbered message.
		/// </summary>
		public static byte[] ReadChatFile(string fileFullPath)
		{

			if (string.IsNullOrEmpty(fileFullPath))
			{
				Debug.Log("ReadChatFile 1") ;
				return null;
			}
			if (!System.IO.File.Exists(fileFullPath))
			{
				Debug.Log("ReadChatFile 2") ;
				return null;
			}
			try
			{
				System.IO.FileStream file = System.IO.File.OpenRead(fileFullPath);
				int byteLength = (int)file.Length;
				if (0 >= byteLength)
				{
					Debug.Log("ReadChatFile 3") ;
					file.Close();
					return null;
				}
				byte[] buff = new byte[byteLength];
				file.Read(buff, 0, byteLength);
				file.Close();
				file = null;
				return buff;
			}
			catch
			{
				Debug.Log("ReadChatFile 4") ;
				return null;
			}
		}

		public static CYunvaSDK GetInstance()
		{
			if(s_instance == null)
			{
				s_instance = new CYunvaSDK();	
			}
			
			return s_instance;
		}
		
		/// <summary>
		/// Init is issued before Login, and both are skipped when there is no Java handle.
		/// </summary>
		public void InitService(string userId, string nickname, bool bDebug)
		{
			environment = bDebug ? "debug" : "release";
			
			if(null != m_YunvaService)
			{
				m_YunvaService.CallStatic("Init", GameAppid, environment);
				m_YunvaService.CallStatic("Login", userId, nickname);
			}
		}

		/// <summary>
		/// Leaves the current channel first, so through this wrapper only one channel is joined at
		/// a time.
		/// </summary>
		public void joinChat(string channelId)
		{
			LeaveChat();
			if(null != m_YunvaService)
			{
				m_YunvaService.CallStatic("LoginChannel", CHAT_TYPE_SCENE+channelId);
			}
		}
		
		public void LeaveChat()
		{
			if(null != m_YunvaService)
			{
				m_YunvaService.CallStatic("LogoutChannel");
			}
		}
		
		public class UserInfo
		{
			private int m_sex;
			private int m_vip_level;
			private int m_member_level;
			private long m_photo_id;
			private string m_name;
		    private int m_status;
		    private long m_userid;
			
		    public UserInfo(long photo_id, int sex, int vip_level, int member_level, string name, int status, long userid)
			{
				m_sex = sex;
				m_vip_level = vip_level;
				m_member_level = member_level;
				m_photo_id = photo_id;
				m_name = name;
		        m_status = status;
		        m_userid = userid;
			}
			
			public UserInfo( string string_user_info )
			{
				Deserialize(string_user_info);
			}
			
			/// <summary>
			/// Field order is sex, vip, member, photo, status, userid, name, which differs from the
			/// parameter order; e.g. photo 9, sex 1, vip 2, member 3, name "A&amp;B", status 0,
			/// userid 77 gives "1&amp;2&amp;3&amp;9&amp;0&amp;77&amp;A&amp;B". Name goes last so it
			/// may contain '&amp;'.
			/// </summary>
			public static string SerialUserInfo(long photo_id, int sex, int vip_level, int member_level, string name, int status, long userid)
			{
				return sex.ToString() + "&" + vip_level.ToString() + "&" + 
					member_level.ToString() + "&" + 
						photo_id.ToString() + "&"  + status.ToString() + "&"  + userid.ToString()+ "&"   + name;
			}
			
			/// <summary>
			/// Reads the six numbers in serialization order, then takes the name as everything
			/// after the sixth '&amp;'. For "1&amp;2&amp;3&amp;9&amp;0&amp;77&amp;A&amp;B" the
			/// field lengths sum to 7; adding 6 separators gives 13, and Substring(13) is
			/// "A&amp;B". Fewer than seven fields, or a non-numeric field, throws.
			/// </summary>
			private void Deserialize(string serializedInfo)
			{
				try
				{
					string[] items = serializedInfo.Split('&');
					int index = -1;
					m_sex = Convert.ToInt32(items[++index]);
					m_vip_level = Convert.ToInt32(items[++index]);
					m_member_level = Convert.ToInt32(items[++index]);
					m_photo_id = Convert.ToInt64(items[++index]);
			        m_status = Convert.ToInt32(items[++index]);
			        m_userid = Convert.ToInt64(items[++index]);
					
					int nameStartIndex = items[0].Length
						+ items[1].Length
						+ items[2].Length
						+ items[3].Length
			            + items[4].Length
			            + items[5].Length
						+ (index+1);  // for every separator &

					m_name = serializedInfo.Substring(nameStartIndex);
				}
				catch(Exception exc)
				{
					throw (exc);
				}
			}
			
			public string Serialize()
			{
			    return SerialUserInfo(m_photo_id, m_sex, m_vip_level, m_member_level, m_name, m_status, m_userid);
			}
			
			public int Sex { get { return m_sex; } }
			public int VipLevel { get { return m_vip_level; } }
			public int MemberLevel { get { return m_member_level; } }
			public long PhotoId { get { return m_photo_id; } }
			public string Name { get { return m_name; } }
			public int status { get { return m_status;  } }
			public long UserID { get { return m_userid;  } }
		}
		
		public class ChatContent
		{
			private bool m_isHistory;
			private string m_receiver_id;
			private string m_type;
			private string m_sender_id;
			
			private UserInfo m_sender_info;
			
			private string m_message;
			private string m_smallPic;

		    private float m_voiceLen;
			private DateTime m_time;
			
			public ChatContent( string serializedInfo )
			{
				Deserialize(serializedInfo);
			}
			
			public ChatContent(bool isHistory, string receive_id, 
							   string type,
							   string time, string sender_id,
							   string extMsg, string sender_extra_info,
							   string msg)
			{
				Initialize( isHistory,  receive_id, 
							type, 
							time,  sender_id,
							extMsg,  sender_extra_info,
				            msg );
			}
			
			/// <summary>
			/// The meaning of extMsg depends on type: IMAGE keeps it as the small picture, VOICE
			/// parses it as the voice length, and any other type ignores it.
			/// </summary>
			void Initialize( bool isHistory, string receive_id, 
							   string type,
							   string time, string sender_id,
							   string extMsg, string sender_extra_info,
							   string msg)
		    {
			    m_isHistory = isHistory;
			    m_receiver_id = receive_id;
    		    m_type = type;
			    // Parsing the sender info here means a malformed profile string makes the whole
			    // ChatContent constructor throw.
			    m_sender_info = new UserInfo(sender_extra_info);
				try
				{
					// Time must match this exact pattern; a null or mismatched string falls back
					// to the current local time instead of failing.
					m_time = DateTime.ParseExact(time, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.CurrentCulture);
				}
				catch
				{
					m_time = DateTime.Now;
				}	    
			    m_sender_id = sender_id;
			    m_message = msg;
			
				if( CYunvaSDK.CHAT_MSG_IMAGE == type )
			    	m_smallPic = extMsg;
			    else
				    m_smallPic = string.Empty;
				
				// Voice length stays 0 when unparseable, and is set to -1 for every non-voice
				// type.
				if( CYunvaSDK.CHAT_MSG_VOICE == type )
				{
					Debug.Log( "ChatContent construct with 6 args. voiceLen :"+ extMsg + " ,msg :"+ msg);
					try
					{
						m_voiceLen = (float)Convert.ToDouble(extMsg);
					}
					catch
					{
						m_voiceLen = 0;
						Debug.Log( "ChatContent m_voiceLen = System.Convert.ToInt32( voiceLen ) exception");
					}
				}
			    else
				    m_voiceLen = -1;
		    }
			
			/// <summary>
			/// Produces nine '|'-joined fields in which field 6 is the character length of the
			/// serialized sender info, field 7 is that info and the message comes last. This lets
			/// Deserialize cut the info out by length even if it contains '|'.
			/// </summary>
			public string Serialize()
			{
				string extMsg = string.Empty;
				if( CYunvaSDK.CHAT_MSG_IMAGE == m_type )
				{
					extMsg = m_smallPic;
				}
				else if( CYunvaSDK.CHAT_MSG_VOICE == m_type )
				{
					extMsg = m_voiceLen.ToString();
				}
				
				string sender_info = m_sender_info.Serialize();
				
				return string.Format(MessageFromat, 
			 				m_isHistory ? "true": "false",
							m_receiver_id,
							m_type, 
							m_time.ToString("yyyy-MM-dd HH:mm:ss"), 
							m_sender_id,
							extMsg,
							sender_info.Length, sender_info,
							m_message);
			}
			
			private const string MessageFromat = "{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}|{8}";
			
			/// <summary>
			/// The first seven fields must be free of '|'; the sender info is cut by its declared
			/// length and the message is the remainder. For
			/// "false|r|TEXT|t|s||14|1&amp;2&amp;3&amp;9&amp;0&amp;77&amp;A|hi" the first seven
			/// lengths sum to 14, and adding 7 separators gives a start of 21. The message then
			/// starts at 21+14+1=36, giving "hi".
			/// </summary>
			private void Deserialize(string serializedInfo)
			{
				Debug.Log("ParseChatContent : " + serializedInfo);
				
				string[] items = serializedInfo.Split('|');
				try
				{
					Int32 senderInfoLength = Convert.ToInt32(items[6]);
					
					int senderInfoSubStart = items[0].Length
					    + items[1].Length
			            + items[2].Length
			            + items[3].Length
			            + items[4].Length
			            + items[5].Length
			            + items[6].Length
						+ 7;
					int msgSubStart = senderInfoSubStart + senderInfoLength + 1;
				    // History is true only when the first field equals "true" ignoring case.
				    Initialize(("true".CompareTo(items[0].ToLower())==0), 
								items[1], 
								items[2],  
								items[3], 
								items[4],
								items[5],
					            serializedInfo.Substring(senderInfoSubStart, senderInfoLength),
								serializedInfo.Substring(msgSubStart) );
				}
				catch(Exception exc)
				{
					throw exc;
				}
			}

			public UserInfo GetSenderInfo()	{ return m_sender_info;	}
			public bool     IsHistory()		{ return m_isHistory; }
			public string   GetReceiveId()	{ return m_receiver_id; }
			public string   GetMsgType()	{ return m_type;}
			public string   GetTime()		{ return m_time.ToString("yyyy-MM-dd HH:mm:ss"); }
			/// <summary>
			/// Taken from the parsed sender profile's UserID rather than from the separate sender
			/// id field.
			/// </summary>
			public string   GetSenderId()	{ return m_sender_info.UserID.ToString(); }
			public string   GetMessage()	{ return m_message; }
		    public float    GetVoiceLen()   { return m_voiceLen; }
			public string   GetSmallPic()	{ return m_smallPic; }
		}
		
		/// <summary>
		/// The chat id gets the scene prefix; the result is the Java call's bool, or false when
		/// there is no handle.
		/// </summary>
		public bool SendMessage(string chatId, string msgType, string msg, string expand )
		{
			if( null != m_YunvaService )
			{
				return m_YunvaService.CallStatic<bool>("SendMessage", msg, CHAT_TYPE_SCENE + chatId, expand );
			}
			
			return false;
		}
		
		public void StartRecord( string ext )
		{
			// Recording path is "<user root>/<userId>_<yyyyMMddHHmmss>.amr", so recordings by one
			// user differ only by second.
			string recFile = IHelp.GetMainRole().GetUserId( ).ToString( ) + "_" + System.DateTime.Now.ToString( "yyyyMMddHHmmss" );
			recFile = CIOVar.GetUserRootPath() + "/" + recFile + ".amr";
			
			if( null != m_YunvaService )
			{
				m_YunvaService.CallStatic( "StartRec" , recFile , ext );
				// Music is paused only when the record call was actually issued; StopRecord
				// resumes it under the same condition.
				HideBackMusic();
			}		
		}
		
		public void StopRecord()
		{
			if( null != m_YunvaService )
			{
				m_YunvaService.CallStatic("StopRec");
				ShowBackMusic();
			}
		}
		
		public void PlayAudio( string fileUrl )
		{
			// Music is paused before the handle check, so it is paused even when nothing will
			// play.
			HideBackMusic();
			if( null != m_YunvaService )
			{
				curVoice = fileUrl;
				m_YunvaService.CallStatic("Play", fileUrl );
			}
		}
		
		public void StopPlay()
		{
			ShowBackMusic();
			if( null != m_YunvaService )
			{
				curVoice = string.Empty;
				m_YunvaService.CallStatic("StopPlay" );
			}
		}

		public void UpLoad( string fileName , string fileId )
		{
			if( null != m_YunvaService )
			{
				m_YunvaService.CallStatic( "UpLoad" , fileName , fileId );	
			}
		}
		
		public void DownLoad( string fileUrl , string fileName , string fileId )
		{
			if( null != m_YunvaService )
			{
				m_YunvaService.CallStatic( "DownLoad" , fileUrl , fileName , fileId );	
			}
		}
		
		/// <summary>
		/// Static forwarder; the identity argument fills UserInfo's status slot.
		/// </summary>
		public static string SerialUserInfo(long photo_id, int sex, int vip_level, int member_level, string name, int identity, long userid)
		{
			return UserInfo.SerialUserInfo(photo_id, sex, vip_level, member_level, name, identity, userid );
		}
		
		public string getCurVoice()
		{
			return curVoice;
		}
		public void ClearCurVoice()
		{
			this.curVoice = string.Empty;
		}

		/// <summary>
		/// A trailing ".jpg" is removed before reading, so the file is looked up without that
		/// extension. Loading needs more than 10 bytes; the 1x1 texture is only a starting object
		/// whose size Unity's LoadImage replaces. A null name throws at EndsWith.
		/// </summary>
		public Texture2D LoadImage( string imageName )
		{
			if (imageName.EndsWith(".jpg"))
			{
				imageName = imageName.Substring(0, imageName.Length - 4);
			}
			string fullPath = imageName;
			Debug.Log("LoadImage fullPath: " + imageName);
			byte[] buff = ReadChatFile(fullPath);
			if( buff != null && buff.Length > 10)
			{
				Texture2D tex = new Texture2D(1,1, TextureFormat.ARGB32, false) ;
				tex.LoadImage( buff ) ;
				Debug.Log("LoadImage Success , fullPath: " + imageName);
				return tex;
			}
			Debug.Log("LoadImage Failed , fullPath: " + imageName);
			return null;
		}
		//-----------图库接口
		public static void OpenPhotoLib( CSnapshot.OnDoneCallback callback )
		{
			GameObject uiCamera = GameObject.Find( "uiCamera" ) ;
			CMonoSnapLib Lib = null != uiCamera ? uiCamera.GetComponent<CMonoSnapLib>() : null;
			if( null == Lib )
				return ;
			
			Lib.SnapFromPhotoLib( callback , null ) ;
		}
		
		//-----------------集中下载-------------------------
		public bool AddDownload( string fileUrl , string fileName )
		{
			if( string.IsNullOrEmpty( fileName ) || string.IsNullOrEmpty( fileUrl ) )
				return false;
			
			if( !m_downloadList.Exists( item => item.StartsWith( fileUrl + "|" ) ))
			{
				if( m_downloadList.Count == 0 )
				{
					DownLoad( fileUrl , fileName , string.Empty );
				}
				
				m_downloadList.Add( fileUrl + "|" + fileName );
			}
			
			return true;
		}
		
		/// <summary>
		/// Drops the finished head and starts the next entry; returns true only when a new download
		/// was started, and false when the list empties or the next entry lacks a '|'.
		/// </summary>
		public bool NextDownload()
		{
			if( m_downloadList.Count == 0)
				return false;
			
			m_downloadList.RemoveAt( 0 );
			if( m_downloadList.Count > 0 )
			{
				string[] arrString = m_downloadList[0].Split( '|' );
				if( arrString.Length < 2 )
					return false;
				
				DownLoad( arrString[0] , arrString[1] , string.Empty );
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// AutoPlayPause is used in both directions: here only while root sound is playing, and in
		/// ShowBackMusic only while it is not.
		/// </summary>
		public void HideBackMusic()
		{
			if( CRoot.GetInstance().GetSoundManager().IsRootPlaying() )
				CRoot.GetInstance().GetSoundManager().AutoPlayPause() ;
		}

		public void ShowBackMusic()
		{
			if( !CRoot.GetInstance().GetSoundManager().IsRootPlaying() )
				CRoot.GetInstance().GetSoundManager().AutoPlayPause() ;
		}
	}
}
