using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Diagnostics;
using UnityEngine;

using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Logic;

namespace ZaldaDor.Framework.Misc
{
	/// <summary>
	/// Every member is static, so callers reach the helpers through the class name and no instance
	/// holds state.
	/// </summary>
	public static class CMiscHelp 
	{
		/// <summary>
		/// Starts true and is cleared by the first OnInitGameRun call, which makes that method's
		/// recording run at most once per process.
		/// </summary>
		private static bool s_firstInit = true;
		
		/// <summary>
		/// Get hash key from string
		/// </summary>
		public static int GetHash(string strVal)
		{
			// An empty or null string hashes to 0, which is also what the byte overload returns
			// for an empty array.
			if (string.IsNullOrEmpty(strVal))
			{
				return 0;
			}
			
			// ASCII encoding turns each character outside 0–127 into the byte for '?', so
			// different non-ASCII strings of the same length can hash alike.
			byte[] bytesVal = Encoding.ASCII.GetBytes(strVal);
			int hashVal = GetHash(bytesVal);
			bytesVal = null;

			return hashVal;
		}
		
		/// <summary>
		/// Get hash key from byte array
		/// </summary>
		public static int GetHash(byte[] bytesVal)
		{
			if (null == bytesVal || bytesVal.Length == 0)
			{
				return 0;
			}
			
			int hash_val = 0;
			for (int i = 0; i < bytesVal.Length; ++i)
			{
				// Each step is hash*33 + byte, and int arithmetic wraps on overflow. Example: "ab"
				// gives 97, then 97*33 + 98 = 3299.
				hash_val = ((hash_val << 5) + hash_val) + bytesVal[i];
			}
			
			return hash_val;
		}
		
		/// <summary>
		/// Get md5 information from byte array
		/// </summary>
		public static string GetMD5(byte[] data, int offset, int count)
		{
			// An empty or null array gives an empty string, and so does any exception from a bad
			// offset or count, because the catch below swallows it.
			if (null == data || data.Length == 0)
			{
				return string.Empty;
			}
			
			string strVal = string.Empty;
			try
			{
				MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
				byte[] md5Output = md5.ComputeHash(data, offset, count);
				md5 = null;
				
				// The 16-byte digest becomes 32 lowercase hex characters.
				strVal = GetHexString(md5Output);
				md5Output = null;
			}
			catch 
			{
				strVal = string.Empty;
			}
			
			return strVal;
		}
		
		/// <summary>
		/// Get md5 information from stream
		/// </summary>
		public static string GetMD5(Stream streamVal)
		{
			string strVal = string.Empty;
			// Reads the stream from its current position to the end; a null stream or a read error
			// yields an empty string.
			try 
			{
				MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
				byte[] md5Output = md5.ComputeHash(streamVal);
				md5 = null;
				
				strVal = GetHexString(md5Output);
				md5Output = null;
			} 
			catch 
			{
				strVal = string.Empty;
			}
			
			return strVal;
		}
		
		/// <summary>
		/// Get full string of md5 information
		/// </summary>
		public static string GetMD5_File(string filePath)
		{
			string strVal = string.Empty;
			FileStream fs = null;
			try
			{
				// A missing or locked file throws here and ends up as an empty result. The finally
				// block closes the stream on both paths.
				fs = File.OpenRead(filePath);
				strVal = GetMD5(fs);
			}
			catch 
			{
				strVal = string.Empty;
			}
			finally
			{
				if (null != fs)
				{
					fs.Close();
					fs = null;
				}
			}
			
			return strVal;
		}
		
		/// <summary>
		/// Get full string information from byte array
		/// </summary>
		public static string GetHexString(byte[] strArray)
		{
			if (null == strArray || strArray.Length == 0)
			{
				return string.Empty;
			}
			
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < strArray.Length; ++i)
			{
				// "x2" writes each byte as two lowercase hex digits, so a byte of 10 becomes "0a".
				sb.Append(strArray[i].ToString("x2"));
			}
			
			return sb.ToString();
		}
		
		/// <summary>
		/// Get string value of from Xml File
		/// </summary>
		public static string GetXmlElemString(XmlElement elemNode, string key)
		{
			return GetXmlElemString(elemNode, key, string.Empty);
		}
		
		/// <summary>
		/// Get string value of from Xml File
		/// </summary>
		public static string GetXmlElemString(XmlElement elemNode, string key, string defaultVal)
		{
			if (null == elemNode || string.IsNullOrEmpty(key))
			{
				return defaultVal;
			}
			
			// HasAttribute is checked because GetAttribute returns an empty string for a missing
			// attribute. Without the check, an absent key would give "" instead of defaultVal.
			return elemNode.HasAttribute(key) ? elemNode.GetAttribute(key) : defaultVal;
		}
		
		/// <summary>
		/// Get float value of from Xml File
		/// </summary>
		public static float GetXmlElemFloat(XmlElement elemNode, string key, float fDefault = 0.0f)
		{
			if (null == elemNode || null == key)
			{
				return fDefault;
			}
			
			// A missing attribute comes back as an empty string, which fails to parse in ToFloat
			// and so yields fDefault.
			string strVal = elemNode.GetAttribute(key);
			float fVal = 0.0f;
			if (ToFloat(strVal, ref fVal))
			{
				return fVal;
			}
			
			return fDefault;
		}
		
		/// <summary>
		/// Get int value of from Xml File
		/// </summary>
		public static int GetXmlElemInt(XmlElement elemNode, string key, int nDefault = 0)
		{
			if (null == elemNode)
			{
				return nDefault;
			}
			
			// Unlike the string and float readers, a null key is not checked here. An absent
			// attribute gives "", which ToInt rejects, so nDefault is returned.
			string strVal = elemNode.GetAttribute(key);
			int nVal = 0;
			if (ToInt(strVal, ref nVal))
			{
				return nVal;
			}
			
			return nDefault;
		}
		
		/// <summary>
		/// Get long value of from Xml File
		/// </summary>
		public static long GetXmlElemLong(XmlElement elemNode, string key, long lDefault = 0)
		{
			if (null == elemNode)
			{
				return lDefault;
			}
			
			string strVal = elemNode.GetAttribute(key);
			long lVal = 0;
			// Parsing uses the current culture through Convert.ToInt64. A value outside the long
			// range fails and falls back to lDefault.
			if (ToLong(strVal, ref lVal))
			{
				return lVal;
			}
			
			return lDefault;
		}
		
		/// <summary>
		/// Get double value of from Xml File
		/// </summary>
		public static double GetXmlElemDouble(XmlElement elemNode, string key, double dDefault)
		{
			if (null == elemNode)
			{
				return dDefault;
			}
			
			string strVal = elemNode.GetAttribute(key);
			double dVal = 0.0f;
			if (ToDouble(strVal, ref dVal))
			{
				return dVal;
			}
			
			return dDefault;
		}
		
		/// <summary>
		/// Converure Color32 to Color
		/// </summary>
		public static Color Color32ToColor(Color32 color32Val)
		{
			return Color32ToColor(color32Val.r, color32Val.g, color32Val.b, color32Val.a);
		}
		
		/// <summary>
		/// Converure Color32 to Color
		/// </summary>
		public static Color Color32ToColor(byte r, byte g, byte b, byte a)
		{
			// Scales each 0–255 channel by this constant, so 255 maps to 0.9996 rather than
			// exactly 1.0.
			float coeff = 0.00392f;
			return new Color(coeff * r, coeff * g, coeff * b, coeff * a);
		}
		
		/// <summary>
		/// Converure Color to Color32
		/// </summary>
		public static Color32 ColorToColor32(Color colorVal)
		{
			return ColorToColor32(colorVal.r, colorVal.g, colorVal.b, colorVal.a);
		}
		
		/// <summary>
		/// Converure Color to Color32
		/// </summary>
		public static Color32 ColorToColor32(float r, float g, float b, float a)
		{
			Color32 color = new Color32();
			// Each channel is multiplied by 255 and rounded, so 1.0 becomes 255 and 0.0 becomes 0.
			// Inputs outside 0–1 are not clamped before the byte cast.
			color.r = (byte)Mathf.RoundToInt(r * 255);
			color.g = (byte)Mathf.RoundToInt(g * 255);
			color.b = (byte)Mathf.RoundToInt(b * 255);
			color.a = (byte)Mathf.RoundToInt(a * 255);
			return color;
		}
		
		/// <summary>
		/// Instantiate a gameobject
		/// </summary>
		public static UnityEngine.Object Instantiate(UnityEngine.Object obj)
		{
			// Only GameObject clones get their page scripts initialised. Other object types, such
			// as materials, are returned as they are.
			UnityEngine.Object pObject = null != obj ? UnityEngine.Object.Instantiate(obj) : null;
			if (null != pObject && null != pObject as UnityEngine.GameObject)
			{
				BindPageVariable((pObject as UnityEngine.GameObject).transform);
			}
			
			return pObject;
		}
		
		/// <summary>
		/// Invok a script of gameobject
		/// </summary>
		public static bool InvokMonoScript(UnityEngine.Transform trsf, string scripName)
		{
			if (null == trsf || string.IsNullOrEmpty(scripName))
			{
				return false;
			}
			
			try
			{
				// Type.GetType with a bare type name only finds types in the calling assembly or
				// the core library. An unknown name gives null and the method returns false.
				System.Type instType = System.Type.GetType(scripName);
				if (null != instType)
				{
					// AddComponent throws for types that are not components. The catch turns that
					// into a false result.
					return null != trsf.gameObject.AddComponent(instType) ? true : false;
				}
			}
			catch
			{
			}
			
			return false;
		}
		
		/// <summary>
		/// Bind script page variable
		/// </summary>
		public static void BindPageVariable(UnityEngine.Transform destObj)
		{
			if (null == destObj)
			{
				return;
			}
			
			// Children are visited before this node's own scripts, so in any subtree OnPageInit
			// runs bottom-up and parents can rely on initialised children.
			int childCount = destObj.childCount;
			for (int i = 0; i < childCount; ++i)
			{
				BindPageVariable(destObj.GetChild(i));
			}
			
			UnityEngine.MonoBehaviour[] scriptArray = destObj.GetComponents<UnityEngine.MonoBehaviour>();
			if (null == scriptArray)
			{
				return;
			}
			
			for (int i = 0; i < scriptArray.Length; ++i)
			{
				try 
				{
					UnityEngine.MonoBehaviour script = scriptArray[i];
					
					System.Type scriptType = script.GetType();
					if (null != scriptType)
					{
						// GetMethod with no binding flags only finds a public OnPageInit. An
						// overloaded name, or a version that takes parameters, throws; the
						// per-script catch absorbs that.
						MethodInfo initFunc = scriptType.GetMethod("OnPageInit");
						if (null != initFunc)
						{
							// The try/catch around each script means one failing OnPageInit does
							// not stop the rest of the scripts on this node.
							initFunc.Invoke(script, null);
						}
					}
				}
				catch
				{
				}
			}
		}
		
		/// <summary>
		/// Get draw role name color
		/// </summary>
		public static Color GetRoleNameColor(ISceneRole role)
		{
			if (null == role)
			{
				return Color.white;
			}
			
			// A null role gets white. Otherwise the main-role test is done by comparing user ids
			// with IHelp's main role.
			return GetRoleNameColor(role.GetRoleMemberLevel(), role.GetUserId(), role.GetSex());
		}

		/// <summary>
		/// Get role namep color
		/// </summary>
		public static Color GetRoleNameColor(int memberLevel, long userID, int sex)
		{
			// Needs IHelp.GetMainRole() to return a role, because its user id is read without a
			// null check.
			return GetRoleNameColor(memberLevel, (userID == IHelp.GetMainRole().GetUserId()), sex);
		}
		
		/// <summary>
		/// Get role namep color
		/// </summary>
		public static Color GetRoleNameColor(int memberLevel, bool isMainRole, int sex)
		{
			if (memberLevel > 0)
			{
				// The colour key is built from the level, so level 3 looks up "member3". An empty
				// lookup falls through to the sex-based colours.
				string strColor = ColorMap.GetColorValue("member" + memberLevel);
				if (!string.IsNullOrEmpty(strColor))
				{
					return NGUITools.ParseColor(strColor, 0);
				}
			}
			
			// The main role always gets the male-player colour, whatever its sex value.
			if (isMainRole)
			{
				return Common.COLOR_MALE_PLAYER;
			}
			else
			{
				// Sex 0 maps to the male colour and every other value maps to the female colour.
				return 0 == sex ? Common.COLOR_MALE_PLAYER : Common.COLOR_FEMALE_PLAYER;
			}
		}

		/// <summary>
		/// Process online state
		/// </summary>
		public static Color ProcessOnlineState(enumOnlineState onlineState, UITexture photoHost, int memberLevel, long userID, int sex)
		{
			return ProcessOnlineState(onlineState, photoHost, memberLevel, (userID == IHelp.GetMainRole().GetUserId()), sex);
		}
		
		/// <summary>
		/// Process online state
		/// </summary>
		public static Color ProcessOnlineState(enumOnlineState onlineState, UITexture photoHost, int memberLevel, bool isMainRole, int sex)
		{
			// Every state except Offline counts as online.
			bool bOnline = enumOnlineState.Offline != onlineState ? true : false;
			if (null != photoHost)
			{
				// Offline photos switch to a black-and-white shader so the avatar shows grey. If
				// the shader is not found, the photo's material is left unchanged.
				string shader = bOnline ? "Unlit/Transparent Colored" : "Unlit/TransparentBlackAndWhite";
				Shader pShader = Shader.Find(shader);
				if (null != pShader)
				{
					// A new Material is created on each call and keeps the photo's current
					// texture, so the shader swap does not lose the picture.
					Material mat = new Material(pShader);
					mat.mainTexture = photoHost.mainTexture;
					photoHost.material = mat;
				}
			}
			
			if (bOnline)
			{
				return GetRoleNameColor(memberLevel, isMainRole, sex);
			}
			else
			{
				// Offline roles always get grey, whatever their member level or sex.
				return Common.COLOR_GRAY;
			}
		}
		
		/// <summary>
		/// Get online time desc
		/// </summary>
		public static string GetOnlineDesc(bool isOnline, int offlineTime)
		{
			// offlineTime is counted in hours, and the branches are checked from the longest span
			// down.
			string strVal = string.Empty;
			if (isOnline)
			{
				strVal = CTextHelp.GetInstance().GetText("player_online_desc");
			}
			else if (offlineTime >= 720 /*24 * 30*/)
			{
				// 720 hours (30 days) or more gives the month text, which is not formatted with a
				// number.
				strVal = CTextHelp.GetInstance().GetText("player_offline_time_month");
			}
			else if (offlineTime >= 24)
			{
				strVal = CTextHelp.GetInstance().GetText("player_offline_time_day");
				// Days are floored: 50 hours gives 2.
				strVal = string.Format(strVal, Mathf.FloorToInt(offlineTime / 24.0f));
			}
			else if (offlineTime <= 0)
			{
				// Zero or negative values reach this branch because every earlier test fails for
				// them.
				strVal = CTextHelp.GetInstance().GetText("player_offline_within_hour");
			}
			else
			{
				strVal = CTextHelp.GetInstance().GetText("player_offline_time_hour");
				// Between 1 and 23 hours the raw count is formatted into the text, for example 5.
				strVal = string.Format(strVal, offlineTime);
			}
			
			return strVal;
		}

		/// <summary>
		/// To string what we hope
		/// </summary>
		/// <param name="val">Integer value</param>
		public static string ToCacheFormat(int val)
		{
			// "N0" adds group separators from the current culture and no decimals, so 1234567
			// becomes "1,234,567" under an English locale.
			return string.Format("{0:N0}", val);
		}
		
		/// <summary>
		/// Convert byte size to string
		/// </summary>
		/// <param name="bytes">Integer value</param>
		public static string ToBytesFormat(int bytes)
		{
			// Integer division truncates at each step: 1536 gives "1KB" and 1048575 gives
			// "1023KB". Negative values fall into the first branch and print as bytes.
			if (1024 > bytes) return bytes.ToString() + "B";
			if (1048576 > bytes) return (bytes/1024).ToString() + "KB";
			if (1073741824 > bytes) return (bytes/1048576).ToString() + "MB";
			// An int tops out just under 2 GiB, so this branch can only print "1GB".
			return (bytes/1073741824).ToString() + "GB";
		}

		public static string ToBytesFormatMB(int bytes)
		{
			// Divides as a double before narrowing to float, so 1572864 prints "1.500MB".
			float mbBytes = (float)(bytes/1048576.0);
			return string.Format("{0:F3}MB", mbBytes);
		}
		/// <summary>
		/// Convert integer seconds to string
		/// </summary>
		/// <param name="seconds">Integer value, how long do you play the video</param>
		public static string ToTimeFormat(int seconds)
		{
			// Zero or negative seconds print "00:00".
			if (0 >= seconds)
			{
				return "00:00";
			}

			// Example: 3725 seconds gives hour 1, a remainder of 125, minute 2 and second 5, so
			// the result is "01:02:05". 125 seconds gives "02:05".
			int hour = seconds / 3600;
			int procond = seconds - hour*3600;

			int minute = procond/60;
			int second = procond - minute*60;

			if (0 >= hour)
			{
				return string.Format("{0:D2}:{1:D2}", minute, second);
			}
			else
			{
				return string.Format("{0:D2}:{1:D2}:{2:D2}", hour, minute, second);
			}
		}
		
		/// <summary>
		/// Convert money string format
		/// </summary>
		/// <param name="strValue">string value, how much be your property</param>
		public static string ToMoneyFormat(string strValue)
		{
			if (string.IsNullOrEmpty(strValue))
			{
				return "0";
			}
			
			// Only strings with a '.' after the first character are rounded. ".5" and "100" come
			// back unchanged.
			int nIndex = strValue.IndexOf('.');
			if (nIndex > 0)
			{
				return System.Math.Round(Convert.ToDouble(strValue), 2).ToString();
			}
			
			return strValue;
		}
		
		/// <summary>
		/// Get animation max length
		/// </summary>
		public static float GetAnimMaxLength(Transform gameObj)
		{
			if (null == gameObj)
			{
				return 0.0f;
			}
			
			float fTransLength = 0.0f;
			
			// GetComponentsInChildren includes the object itself but skips inactive children.
			Animation[] animArray = gameObj.GetComponentsInChildren<Animation>();
			for (int i = 0; i < animArray.Length; ++i)
			{
				AnimationClip animClip = animArray[i].clip;
				if (null == animClip)
				{
					continue;
				}
				
				// The state's speed is used when it exists, so a 2-second clip at speed 2 counts
				// as 1 second. Without a state, speed 1 is assumed.
				AnimationState animState = animArray[i][animClip.name];
				float speed = null != animState ? animState.speed : 1.0f;
				
				fTransLength = Mathf.Max(fTransLength, animClip.length / speed);
			}
			
			animArray = null;
			
			// A 0.01 s pad is added to any positive length, so callers that wait this long see the
			// clip finish. A zero result stays zero.
			return fTransLength > 0.0f ? (fTransLength + 0.01f) : fTransLength;
		}
		
		/// <summary>
		/// Reset animation
		/// </summary>
		public static void ResetAnim(GameObject gameObj)
		{
			if (null == gameObj)
			{
				return;
			}
			
			Animation[] animArray = gameObj.GetComponentsInChildren<Animation>();
			foreach (Animation anim in animArray)
			{
				foreach (AnimationState state in anim)
				{
					// Every state is rewound to just past the start, and then Play starts the
					// default clip again.
					state.time = 0.01f;
				}
				
				anim.Play();
			}
		}
		
		/// <summary>
		/// Clear all animation clip
		/// </summary>
		public static void RemoveAnimClipAll(Animation anim)
		{
			if (null == anim)
			{
				return;
			}
			
			List<string> animClipList = new List<string>();
			// Names are collected first because removing clips while enumerating the Animation
			// would change the collection being iterated.
			foreach (AnimationState state in anim)
			{
				animClipList.Add(state.name);
			}
			
			for (int i = 0; i < animClipList.Count; ++i)
			{
				anim.RemoveClip(animClipList[i]);
			}
			
			animClipList = null;
			// Clearing the default clip and stopping leaves the component with nothing left to
			// play.
			anim.clip = null;
			anim.Stop();
		}
		
		/// <summary>
		/// Play animation once
		/// </summary>
		public static bool PlayAnimOnce(GameObject target, AnimationClip animClip)
		{
			if (null == target || null == animClip)
			{
				return false;
			}
			
			// A missing Animation component is added with autoplay off, so only the explicit Play
			// below starts it.
			Animation anim = target.GetComponent<Animation>();
			if (null == anim)
			{
				anim = target.AddComponent<Animation>();
				anim.playAutomatically = false;
			}
			
			// The wrap mode is set on the clip asset, so every Animation that shares the clip
			// plays it once.
			animClip.wrapMode = WrapMode.Once;
			anim.clip = animClip;
			// The clip is registered under its own name only the first time, so repeat calls do
			// not add it twice.
			if (!anim.GetClip(animClip.name))
			{
				anim.AddClip(animClip, animClip.name);
			}
			
			anim.Play(animClip.name);
			return true;
		}
		
		/// <summary>
		/// Play animation once with call back
		/// </summary>
		public static bool PlayAnimOnceWithCallBack(GameObject target, AnimationClip animClip, OnEventCall callBack, int userData)
		{
			// If playback cannot start, the callback still fires at once with (true, 0, userData)
			// so callers waiting for the end are not left hanging.
			if (!PlayAnimOnce(target, animClip))
			{
				if (null != callBack)
				{
					callBack(true, 0.0f, userData);
				}
				
				return false;
			}
			
			// The callback is scheduled for the clip's raw length plus 0.01 s, ignoring any
			// playback speed on the state.
			IHelp.GetEventManager().PushOnce(animClip.length + 0.01f, callBack, userData);
			return true;
		}
		
		/// <summary>
		/// Play animation once with call back
		/// </summary>
		public static bool PlayAnimOnceWithCallBack(GameObject target, AnimationClip animClip, OnEventCall callBack)
		{
			return PlayAnimOnceWithCallBack(target, animClip, callBack, 0);
		}
		
		/// <summary>
		/// Play ui fade in animation
		/// </summary>
		public static bool PlayUIFadeInAnim(GameObject target)
		{
			// A clip missing from resources casts to null, and PlayAnimOnce then returns false
			// without changing the target.
			AnimationClip animClip = IResourceManager.GetInstance().CreateResource("ui/anim/appeared", false) as AnimationClip;
			return PlayAnimOnce(target, animClip);
		}
		
		/// <summary>
		/// Play ui fade in animation with call back
		/// </summary>
		public static bool PlayUIFadeInAnim(GameObject target, OnEventCall callBack)
		{
			AnimationClip animClip = IResourceManager.GetInstance().CreateResource("ui/anim/appeared", false) as AnimationClip;
			return PlayAnimOnceWithCallBack(target, animClip, callBack);
		}
		
		/// <summary>
		/// Play ui fade out animation
		/// </summary>
		public static bool PlayUIFadeOutAnim(GameObject target)
		{
			AnimationClip animClip = IResourceManager.GetInstance().CreateResource("ui/anim/disappear", false) as AnimationClip;
			// The explicit null callback with 0 picks the four-argument overload, so a failed load
			// or play has no callback to fire.
			return PlayAnimOnceWithCallBack(target, animClip, (OnEventCall)null, 0);
		}
		
		/// <summary>
		/// Play ui fade out animation with call back
		/// </summary>
		public static bool PlayUIFadeOutAnim(GameObject target, OnEventCall callBack)
		{
			AnimationClip animClip = IResourceManager.GetInstance().CreateResource("ui/anim/disappear", false) as AnimationClip;
			return PlayAnimOnceWithCallBack(target, animClip, callBack);
		}
		
		/// <summary>
		/// Play ui fade out animation with call back
		/// </summary>
		public static bool PlayUIFadeOutAnim(GameObject target, enumPersonPage page)
		{
			AnimationClip animClip = IResourceManager.GetInstance().CreateResource("ui/anim/disappear", false) as AnimationClip;
			// The page enum travels as the int userData, so the close-window handler learns which
			// page finished fading out.
			return PlayAnimOnceWithCallBack(target, animClip, CDelayBindWndCtrl.GetInstance().OnCallCloseWndEnd, (int)page);
		}
		
		/// <summary>
		/// Convert string to integer
		/// </summary>
		/// <param name="strValue">string value</param>
		/// <param name="nResult">integer value</param>
		public static bool ToInt(string strValue, ref int nResult)
		{
			// Null or empty strings fail early. Other text goes through Convert.ToInt32 with the
			// current culture, and any exception (format or overflow) becomes false.
			if (null == strValue || 0 == strValue.Length)
			{
				return false;
			}

			try
			{
				// nResult is only written on success, so on failure the caller's value is left as
				// it was.
				nResult = Convert.ToInt32(strValue);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Convert char to integer
		/// </summary>
		/// <param name="charValue">char value</param>
		/// <param name="nResult">integer value</param>
		public static bool ToInt(char charValue, ref int nResult)
		{
			// '7' gives 7. A letter fails to parse and returns false.
			string strValue = new string(charValue, 1);
			return ToInt(strValue, ref nResult);
		}
		
		/// <summary>
		/// Get float value by string
		/// </summary>
		/// <param name="strValue">float value string</param>
		/// <param name="fResult">float value</param>
		public static bool ToFloat(string strValue, ref float fResult)
		{
			// Unlike ToInt, an empty string is not rejected here; it fails inside Convert and
			// returns false.
			if (null == strValue)
			{
				return false;
			}
			
			try
			{
				// The invariant culture makes '.' the decimal separator whatever the device
				// locale.
				fResult = Convert.ToSingle(strValue, System.Globalization.CultureInfo.InvariantCulture);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Get long value by string
		/// </summary>
		/// <param name="strValue">long value string</param>
		/// <param name="lResult">long value</param>
		public static bool ToLong(string strValue, ref long lResult)
		{
			if (null == strValue)
			{
				return false;
			}
			
			try
			{
				// Uses the current culture, as ToInt does, not the invariant one used by the float
				// and double converters.
				lResult = Convert.ToInt64(strValue);
				return true;
			}
			catch
			{
				return false;
			}
		}
		
		/// <summary>
		/// Get double value by string
		/// </summary>
		/// <param name="strValue">double value string</param>
		/// <param name="dResult">double value</param>
		public static bool ToDouble(string strValue, ref double dResult)
		{
			if (null == strValue)
			{
				return false;
			}
			
			try
			{
				dResult = Convert.ToDouble(strValue, System.Globalization.CultureInfo.InvariantCulture);
				return true;
			}
			catch
			{
				return false;
			}
		}
		
		/// <summary>
		/// Get child gameobject's component
		/// </summary>
		/// <param name="local">gameobject</param>
		/// <param name="path">transform path</param>
		public static T GetChildComponent<T>(Transform local, string path) where T : Component
		{
			if (null == local || string.IsNullOrEmpty(path))
			{
				return (T)null;
			}
			
			// The path is relative to local and may contain '/' steps, such as "Panel/Button".
			Transform trans = local.Find(path);
			return null != trans ? trans.GetComponent<T>() : (T)null;
		}
		
		/// <summary>
		/// Get parent gameobject's component
		/// </summary>
		/// <param name="local">This is your first find gameobject</param>
		public static T GetParentComponent<T>(Transform local) where T : Component
		{
			// The search starts at local itself, so a component on the starting object wins over
			// one on a parent. A null start returns null.
			Transform parVal = local;
			while (null != parVal)
			{
				T com = parVal.GetComponent<T>();
				if (null != com)
				{
					return com;
				}
				
				parVal = parVal.parent;
			}
			
			return (T)null;
		}
		
		/// <summary>
		/// Get local position of transform
		/// </summary>
		public static Vector3 GetLocalPositionReal(Transform trans)
		{
			Vector3 localPos = Vector3.zero;
			
			Transform parValue = trans;
			// Adds up localPosition from trans upward and stops at the first object that has a
			// Camera, leaving that camera's own offset out. Parent rotation and scale are not
			// applied.
			while (null != parValue)
			{
				UnityEngine.Camera cam = parValue.GetComponent<UnityEngine.Camera>();
				if (null != cam)
				{
					break;
				}
				
				localPos += parValue.localPosition;
				parValue = parValue.parent;
			}
			
			return localPos;
		}
		
		/// <summary>
		/// Set active or not
		/// </summary>
		public static void SetActive(GameObject obj, bool bActive = true)
		{
			if (null != obj)
			{
				obj.SetActive(bActive);
			}
		}

		/// <summary>
		/// Set active or not
		/// </summary>
		public static void SetActive(Component trans, bool bActive)
		{
			// Component.gameObject is never null on a live component, so the first test is the one
			// that matters.
			if (null != trans && null != trans.gameObject)
			{
				trans.gameObject.SetActive(bActive);
			}
		}

		/// <summary>
		/// Find NGUI ling node path
		/// </summary>
		public static Transform FindTransFromUICamera(string name)
		{
			// Find takes a relative path under the UI camera's transform and returns null when
			// nothing matches.
			UnityEngine.Camera uiCam = CRoot.GetInstance().GetCamera().GetUICamera();
			if (null == uiCam)
			{
				return null;
			}
			
			return uiCam.transform.Find(name);
		}
		
		/// <summary>
		/// Find game object full name
		/// </summary>
		public static string GetFullGameObjName(Component u3dComponent)
		{
			if (null == u3dComponent)
			{
				return string.Empty;
			}
			
			string strResult = u3dComponent.gameObject.name;
			
			Transform parentTrans = u3dComponent.transform.parent;
			// Prepends each ancestor's name, so a button under Panel under Root gives
			// "Root/Panel/Button".
			while (null != parentTrans)
			{
				strResult = string.Format("{0}/{1}", parentTrans.gameObject.name, strResult);
				parentTrans = parentTrans.parent;
			}
			
			return strResult;
		}
		
		/// <summary>
		/// Find game object full name
		/// </summary>
		public static string FindTransNameParent(Transform trans, Transform parent)
		{
			if (null == trans || null == parent)
			{
				return null;
			}
			
			bool bFind = false;
			string strRes = trans.gameObject.name;
			
			Transform temParent = trans.parent;
			// Compares to parent starting from trans.parent, so passing trans as its own parent
			// gives null.
			if (temParent == parent)
			{
				bFind = true;
			}
			else
			{
				while (null != temParent)
				{
					// The result is relative to parent and leaves out parent's own name: Button
					// under Panel under UIRoot, with parent UIRoot, gives "Panel/Button".
					strRes = temParent.gameObject.name + "/" + strRes;
					temParent = temParent.parent;
					
					if (temParent == parent)
					{
						bFind = true;
						break;
					}
				}
			}
			
			// Null means parent is not an ancestor of trans.
			return bFind ? strRes : null;
		}
		
		/// <summary>
		/// Find game object full name
		/// </summary>
		public static string FindTransNameFromUICamera(Transform trans)
		{
			UnityEngine.Camera uiCam = CRoot.GetInstance().GetCamera().GetUICamera();
			if (null == uiCam)
			{
				return null;
			}
			
			return FindTransNameParent(trans, uiCam.transform);
		}
		
		/// <summary>
		/// Set alpha value of all chlidren node
		/// </summary>
		public static void SetAlphaValueOfAllChild(GameObject destObj, float destVal, float fontVal)
		{
			if (null == destObj)
			{
				return;
			}
			
			// GetComponentsInChildren includes destObj itself and skips inactive children. Sprites
			// and textures take destVal, while labels take fontVal separately.
			UISprite[] spriteArray = destObj.GetComponentsInChildren<UISprite>();
			for (int i = 0, count = spriteArray.Length; i < count; ++i)
			{
				spriteArray[i].alpha = destVal;
			}
			
			UITexture[] textureArray = destObj.GetComponentsInChildren<UITexture>();
			for (int i = 0, count = textureArray.Length; i < count; ++i)
			{
				textureArray[i].alpha = destVal;
			}
			
			UILabel[] labelArray = destObj.GetComponentsInChildren<UILabel>();
			for (int i = 0, count = labelArray.Length; i < count; ++i)
			{
				labelArray[i].alpha = fontVal;
			}
		}
		
		/// <summary>
		/// Set alpha value of all chlidren node
		/// </summary>
		public static void SetAlphaValueOfAllChild(GameObject[] destObjArr, float destVal, float fontVal)
		{
			if (null == destObjArr || 0 == destObjArr.Length)
			{
				return;
			}
			
			for (int i = 0, count = destObjArr.Length; i < count; ++i)
			{
				SetAlphaValueOfAllChild(destObjArr[i], destVal, fontVal);
			}
		}
		
		/// <summary>
		/// Remove input carat char
		/// </summary>
		public static string RemoveInputCaratChar(GameObject parentObject, UILabel inputLabel)
		{
			if (null == parentObject || null == inputLabel || string.IsNullOrEmpty(inputLabel.text))
			{
				return string.Empty;
			}
			
			string strText = inputLabel.text;
			
			// parentObject must carry a UIInput, because its caret text is read with no null
			// check.
			string strCarat = parentObject.GetComponent<UIInput>().caratChar;
			if (strText.EndsWith(strCarat))
			{
				// Only one trailing caret is removed, so "abc|" becomes "abc".
				strText = strText.Remove(strText.Length - strCarat.Length);
			}
			
			return strText;
		}
		
		/// <summary>
		/// Remove input carat char
		/// </summary>
		public static string RemoveInputCaratChar(UILabel inputLabel)
		{
			return RemoveInputCaratChar(inputLabel, "|");
		}
		
		/// <summary>
		/// Remove input carat char
		/// </summary>
		public static string RemoveInputCaratChar(UILabel inputLabel, string caratChar)
		{
			if (null == inputLabel || string.IsNullOrEmpty(inputLabel.text))
			{
				return string.Empty;
			}
			
			string strText = inputLabel.text;
			
			// A null or empty caret leaves the text unchanged.
			if (!string.IsNullOrEmpty(caratChar) && strText.EndsWith(caratChar))
			{
				strText = strText.Remove(strText.Length - caratChar.Length);
			}
			
			return strText;
		}
		
		/// <summary>
		/// Update object position
		/// </summary>
		public static bool AdjustObjectPosition(GameObject destObj, float offsetX, float offsetY)
		{
			// The && means a null object skips the Y call. Because both calls make the same null
			// check, either both axes move or neither does.
			return AdjustObjectPositionX(destObj, offsetX) && AdjustObjectPositionY(destObj, offsetY);
		}
		
		/// <summary>
		/// Update object position of x-axis
		/// </summary>
		public static bool AdjustObjectPositionX(GameObject destObj, float offsetX)
		{
			if (null == destObj)
			{
				return false;
			}
			
			// localPosition is a struct, so it is copied, changed and assigned back. Changing the
			// copy alone would not move the object.
			Vector3 vecResult = destObj.transform.localPosition;
			vecResult.x += offsetX;
			destObj.transform.localPosition = vecResult;
			
			return true;
		}
		
		/// <summary>
		/// Update object position of y-axis
		/// </summary>
		public static bool AdjustObjectPositionY(GameObject destObj, float offsetY)
		{
			if (null == destObj)
			{
				return false;
			}
			
			Vector3 vecResult = destObj.transform.localPosition;
			vecResult.y += offsetY;
			destObj.transform.localPosition = vecResult;
			
			return true;
		}
		
		/// <summary>
		/// Set object position
		/// </summary>
		public static bool SetObjectPosition(GameObject destObj, float newPosX, float newPosY)
		{
			// Sets local X and Y and keeps Z. The result is false only for a null object.
			return SetObjectPositionX(destObj, newPosX) && SetObjectPositionY(destObj, newPosY);
		}
		
		/// <summary>
		/// Set object position of x-axis
		/// </summary>
		public static bool SetObjectPositionX(GameObject destObj, float newPosX)
		{
			if (null == destObj)
			{
				return false;
			}

			Vector3 vecResult = destObj.transform.localPosition;
			vecResult.x = newPosX;
			destObj.transform.localPosition = vecResult;
			
			return true;
		}
		
		/// <summary>
		/// Set object position of y-axis
		/// </summary>
		public static bool SetObjectPositionY(GameObject destObj, float newPosY)
		{
			if (null == destObj)
			{
				return false;
			}
			
			Vector3 vecResult = destObj.transform.localPosition;
			vecResult.y = newPosY;
			destObj.transform.localPosition = vecResult;
			
			return true;
		}
		
		/// <summary>
		/// Set object scale
		/// </summary>
		public static bool SetObjectScale(GameObject destObj, float newScaleX, float newScaleY)
		{
			return SetObjectScaleX(destObj, newScaleX) && SetObjectScaleY(destObj, newScaleY);
		}
		
		/// <summary>
		/// Set object scale of x-axis
		/// </summary>
		public static bool SetObjectScaleX(GameObject destObj, float newScaleX)
		{
			if (null == destObj)
			{
				return false;
			}

			// The copy-and-assign pattern is the same one the position setters use, and it keeps Z
			// scale.
			Vector3 vecResult = destObj.transform.localScale;
			vecResult.x = newScaleX;
			destObj.transform.localScale = vecResult;
			
			return true;
		}
		
		/// <summary>
		/// Set object scale of y-axis
		/// </summary>
		public static bool SetObjectScaleY(GameObject destObj, float newScaleY)
		{
			if (null == destObj)
			{
				return false;
			}

			Vector3 vecResult = destObj.transform.localScale;
			vecResult.y = newScaleY;
			destObj.transform.localScale = vecResult;
			
			return true;
		}
		
		/// <summary>
		/// Get default user photo from resource
		/// </summary>
		public static Texture2D GetDefaultUserPhoto(int sex)
		{
			// Sex 0 picks the male icon and any other value picks the female icon.
			string strAddress = sex == 0 ? "ui/avatar/iconMale" : "ui/avatar/iconFemale";
			return IResourceManager.GetInstance().GetTexture(strAddress);
		}
		
		/// <summary>
		/// Set custom user photo
		/// </summary>
		public static bool GetCustomUserPhoto(UITexture photoHost, long userID, long photoID, int sex, Vector3 photoSize)
		{
			return GetCustomUserPhoto(photoHost, userID, photoID, sex, photoSize, false);
		}
		
		/// <summary>
		/// Set custom user photo
		/// </summary>
		public static bool GetCustomUserPhoto(UITexture photoHost, long userID, long photoID, int sex, Vector3 photoSize, bool is_big_photo)
		{
			bool bResult = false;
			if (null == photoHost)
			{
				return bResult;
			}
			
			/// 设置默认个人头像
			if (0 == photoID)
			{
				// The default photo is resized to photoSize and has its rotation cleared, because
				// an earlier spinner may have rotated and rescaled it.
				Texture defaultPhoto = GetDefaultUserPhoto(sex);
				if (null != defaultPhoto)
				{
					bResult = true;
					
					photoHost.mainTexture = defaultPhoto;
					
					photoHost.transform.localScale = photoSize;
					photoHost.transform.localRotation = Quaternion.identity;
				}
			}
			/// 设置个人头像
			else
			{
				// With no photo library for the user, the texture is left as it is, although the
				// object is still activated below.
				CPlayerPhotoLib photoLib = CPhotoManager.GetInstance().GetPlayerPhotoLib(userID);
				if(photoLib != null)
				{
					Texture2D userPhoto = null;
					if (is_big_photo)
					{
						// Passing true asks for the big version. If it is not ready, the head
						// photo is shown for now, a big-photo request is made, and the result
						// stays false even when the head photo shows.
						userPhoto = photoLib.GetTextureByPhotoID(photoID, true);
						bResult = null != userPhoto ? true : false;
						if (!bResult)
						{
							photoLib.SetHeadPhotoID(photoID, sex);
							userPhoto = photoLib.RequsetHeadPhoto();
							photoLib.RequestBigPhoto(photoID);
						}
					}
					else
					{
						photoLib.SetHeadPhotoID(photoID, sex);
						userPhoto = photoLib.RequsetHeadPhoto();
						bResult = null != userPhoto ? true : false;
					}
					
					/// 显示玩家头像成功
					if (null != userPhoto)
					{
						photoHost.mainTexture = userPhoto;
						photoHost.transform.localScale = photoSize;
						photoHost.transform.localRotation = Quaternion.identity;
					}
					/// 显示玩家头像失败
					else
					{
						Texture2D loadingPhoto = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
						if (null != loadingPhoto)
						{
							photoHost.mainTexture = loadingPhoto;
							float time = Time.timeSinceLevelLoad;
							// Uses only the fractional part of the seconds since level load, so at
							// 12.25 s the angle is 360 - 90 = 270. Calling this every frame spins
							// the icon one full turn per second.
							time = 360.0f - 360.0f * (time - Mathf.Floor(time));
							photoHost.transform.localEulerAngles = new Vector3(0.0f, 0.0f, time);
							// The spinner is scaled to its own pixel size, not photoSize.
							photoHost.transform.localScale = new Vector3(loadingPhoto.width, loadingPhoto.height, 1.0f);
						}
					}
				}
			}
			
			// The host is activated even when nothing was assigned, such as when the photo library
			// is missing.
			photoHost.gameObject.SetActive(true);
			return bResult;
		}
		
		/// <summary>
		/// Set loading animation
		/// </summary>
		public static void SetLoadingAnim(UITexture iconHost)
		{
			if (null == iconHost)
			{
				return;
			}
			
			Texture2D loadingIcon = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
			if (null != loadingIcon)
			{
				iconHost.mainTexture = loadingIcon;
				float time = Time.timeSinceLevelLoad;
				// Same one-turn-per-second angle as the photo spinner. A caller has to invoke this
				// every frame for it to animate.
				time = 360.0f - 360.0f * (time - Mathf.Floor(time));
				iconHost.transform.localEulerAngles = new Vector3(0.0f, 0.0f, time);
				iconHost.transform.localScale = new Vector3(loadingIcon.width, loadingIcon.height, 1.0f);
			}
		}

		/// <summary>
		/// Set texture icon
		/// </summary>
		public static bool SetTextureIcon(UITexture iconHost, string iconPath, Vector3 orignalSize)
		{
			if (null == iconHost)
			{
				return false;
			}
			
			bool bResult = false;
			
			// A failed load shows the spinner and returns false, so callers can try again later.
			Texture2D btnIcon = IResourceManager.GetInstance().CreateResource(iconPath, false) as Texture2D;
			if (null != btnIcon)
			{
				iconHost.mainTexture = btnIcon;
				
				iconHost.transform.localScale = orignalSize;
				iconHost.transform.localRotation = Quaternion.identity;
				
				bResult = true;
			}
			else
			{
				Texture2D loadingIcon = IResourceManager.GetInstance().GetTexture("ui/personal/wait");
				if (null != loadingIcon)
				{
					iconHost.mainTexture = loadingIcon;
					
					float time = Time.timeSinceLevelLoad;
					time = 360.0f - 360.0f * (time - Mathf.Floor(time));
					iconHost.transform.localEulerAngles = new Vector3(0.0f, 0.0f, time);
					iconHost.transform.localScale = new Vector3(loadingIcon.width, loadingIcon.height, 1.0f);
				}
				
				bResult = false;
			}
			
			return bResult;
		}
	
		/// <summary>
		/// Record stack trace information
		/// </summary>
		public static void RecordStackTraceInfo(int maxRecordCount)
		{
			StackTrace st = new StackTrace(true); 
			int frameCount = st.FrameCount;
			// A positive maxRecordCount caps the frames, and zero or less logs them all.
			int useCount = (maxRecordCount > 0 ? Mathf.Min(frameCount, maxRecordCount) : frameCount);
			
			string strInfo = string.Empty;
			// Starts at 1 to skip this method's own frame: with maxRecordCount 3, the caller and
			// the two frames above it are logged. Indices past the end give null frames, which are
			// skipped.
			for (int i = 1; i <= useCount; ++i)
			{
				StackFrame sf = st.GetFrame(i);  
				if (null == sf)
				{
					continue;
				}
				
				strInfo = strInfo + string.Format("\r\nFile: {0}, Method: {1}, Line: {2}, Colum: {3}", new object[] {  
					sf.GetFileName(),
					sf.GetMethod().Name,  
					sf.GetFileLineNumber(),
					sf.GetFileColumnNumber()}); 
			}
			
			if (!string.IsNullOrEmpty(strInfo))
			{
				// Nothing is logged if no frame produced text.
				IHelp.GetLogManager().LogFile(strInfo);
			}
		}
		
		/// <summary>
		/// Set vip object position by UILable object
		/// </summary>
		public static void AdjustVipPosition(UILabel uiName, GameObject vipObj)
		{
			if (null == uiName || null == vipObj)
			{
				return;
			}
			
			float originalX = uiName.transform.localPosition.x;
			// Puts the VIP icon at the label's right edge: a left pivot adds the full drawn width
			// and a centre pivot adds half of it.
			float offseX = GetVIPOffsetByUILabelPivot(CFontHelp.GetDrawPixelWidth(uiName), uiName.pivot);
			SetObjectPositionX(vipObj, originalX + offseX);
		}
		
		/// <summary>
		/// Set vip object position by UILable object
		/// </summary>
		public static void AdjustVipPosition(UILabel uiName, GameObject vipObj, float offseX)
		{
			if (null == uiName || null == vipObj)
			{
				return;
			}
			float originalX = uiName.transform.localPosition.x;
			// Adds a fixed 10-unit gap plus the caller's offset: a left-pivot label of width 120
			// with offseX 5 gives 135.
			float offset = GetVIPOffsetByUILabelPivot(CFontHelp.GetDrawPixelWidth(uiName), uiName.pivot) + 10 + offseX;
			SetObjectPositionX(vipObj, originalX + offset);
		}
		
		/// <summary>
		/// Get vip object with offset value
		/// </summary>
		public static float GetVIPOffsetByUILabelPivot(float labelWidth, UIWidget.Pivot pivot)
		{
			// The result is the distance from the label's pivot to its right edge: half the width
			// for centred pivots, the full width for left pivots, and 0 for right pivots.
			switch (pivot)
			{
			case UIWidget.Pivot.Top:
			case UIWidget.Pivot.Center:
			case UIWidget.Pivot.Bottom:
				return labelWidth * 0.5f;
			case UIWidget.Pivot.TopLeft:
			case UIWidget.Pivot.Left:
			case UIWidget.Pivot.BottomLeft:
				return labelWidth;
			case UIWidget.Pivot.TopRight:
			case UIWidget.Pivot.Right:
			case UIWidget.Pivot.BottomRight:
				return 0.0f;
			default:
				return 0.0f;
			}
		}
			
		/// <summary>
		/// Create a broadcast message
		/// </summary>
		public static CDataArray CreateBroadCastMsg()
		{
			CDataArray msgData = new CDataArray();
			// Returns a new array each call, seeded with this single value and nothing else.
			msgData.Push(106);
			
			return msgData;
		}
		
		/// <summary>
		/// Check user input string
		/// </summary>
		public static bool CheckUserInput(string inputContent, string invalidTips)
		{
			if (CSensitiveWordManager.GetInstance().IfExistSensitiveWord(inputContent))
			{
				// invalidTips is a text id, shown right away as a hint when the input contains a
				// sensitive word.
				ShowMessageHint(invalidTips, true);
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Init location - Please reset position if in sub page, you know ?
		/// </summary>
		public static void InitAvatarLocation(ISceneRole destRole = null)
		{
			if (null == destRole)
			{
				// With no argument, the main role is used, and it must exist because IsValid is
				// called on it directly.
				destRole = IHelp.GetMainRole();
			}
				
			if (destRole.IsValid() && null != destRole.GetTransform())
			{
				// Clears the avatar's local offset and rotation so it sits exactly at its parent's
				// origin.
				destRole.GetTransform().localPosition = Vector3.zero;
				destRole.GetTransform().localRotation = Quaternion.identity;
			}
		}

		/// <summary>
		/// Set avatar visible
		/// </summary>
		public static void SetAvatarVisible(bool bShow)
		{
			shopModel.GetInstance().SetAvatarEnable(bShow);
			
			UnityEngine.Camera uiCamera = IHelp.GetUICamera();
			// Looks for AvatarCenter under the UI camera. If either is missing, only the model
			// flag above changes.
			Transform uiCenter = null != uiCamera ? uiCamera.transform.FindChild("AvatarCenter") : null;
			if (null != uiCenter)
			{
				uiCenter.gameObject.SetActive(bShow);
			}
		}

		/// <summary>
		/// Show a message box
		/// </summary>
		public static void ShowMessageBox(enumMsgBoxType type, string appendDesc, OnMsgBoxClkCallBack callBack)
		{
			// MsgBoxKey_Count stands for "no custom key" in these overloads.
			ShowMessageBox(type, appendDesc, callBack, null, enumMsgBoxCustomKey.MsgBoxKey_Count);
		}
		
		/// <summary>
		/// Show a message box
		/// </summary>
		public static void ShowMessageBox(enumMsgBoxType type, string appendDesc, OnMsgBoxClkCallBack callBack, CDataArray userData, enumMsgBoxCustomKey customKey)
		{
			if (string.IsNullOrEmpty(appendDesc))
			{
				return;
			}
			
			// appendDesc is a text id that CTextHelp resolves. An empty id shows no box at all.
			string strHint = CTextHelp.GetInstance().GetText(appendDesc);
			CMsgBoxControl.GetInstance().Push(type, strHint, callBack, userData, customKey);
		}
		
		/// <summary>
		/// Show a message box
		/// </summary>
		public static void ShowMessageBox(enumMsgBoxType type, string appendDesc, OnMsgBoxClkCallBack callBack, CDataArray userData, float continueTime)
		{
			if (string.IsNullOrEmpty(appendDesc))
			{
				return;
			}
			
			string strHint = CTextHelp.GetInstance().GetText(appendDesc);
			// continueTime goes to the box control, and the custom key is fixed to the "no custom
			// key" value.
			CMsgBoxControl.GetInstance().Push(type, strHint, callBack, userData, enumMsgBoxCustomKey.MsgBoxKey_Count, continueTime);
		}

		/// <summary>
		/// Show hint
		/// </summary>
		public static void ShowMessageHint(string hintTextID, bool bShowAtOnce = true)
		{
			if (string.IsNullOrEmpty(hintTextID))
			{
				return;
			}
			
			// Like the message boxes, the id is turned into display text before it is queued;
			// bShowAtOnce is passed through unchanged.
			string strHint = CTextHelp.GetInstance().GetText(hintTextID);
			CMsgManager.GetInstance().PushHint(strHint, bShowAtOnce);
		}

		/// <summary>
		/// Is numeric string
		/// </summary>
		public static bool IsNumberic(string strVal)
		{
			// Requires one or more digits and nothing else, so "" is false. A null argument makes
			// IsMatch throw, and \d also matches non-ASCII Unicode digits.
			Regex reg = new Regex(@"^\d+$");
			return reg.IsMatch(strVal);
		}
		
		/// <summary>
		/// Enable UIInput default value
		/// </summary>
		public static void EnableDefaultValue(UILabel label)
		{
			if (null == label)
			{
				return;
			}
			
			Transform parent = label.transform.parent;
			// The UIInput is looked for on the label's parent only, not further up.
			UIInput input = null != parent ? parent.GetComponent<UIInput>() : null;
			if (null != input)
			{
				input.showDefaultValueWhenEmpty = true;
			}
		}

		/// <summary>
		/// Enable UIInput default value
		/// </summary>
		public static void EnableDefaultValue(UIInput input)
		{
			if (null == input)
			{
				return;
			}
			
			input.showDefaultValueWhenEmpty = true;
		}
		
		/// <summary>
		/// Determine if the source value include destination value
		/// </summary>
		public static bool IsContainBit(short srcType, short dstBitValue)
		{
			return IsContainBit((int)srcType, (int)dstBitValue);
		}
		
		/// <summary>
		/// Determine if the source value include destination value
		/// </summary>
		public static bool IsContainBit(int srcType, int dstBitValue)
		{
			// True if any bit is shared: 6 and 2 give true, 5 and 2 give false, and 6 and 3 give
			// true through bit 2.
			return 0 != (srcType & dstBitValue) ? true : false;
		}

		/// <summary>
		/// Get text color
		/// </summary>
		public static Color GetTextColor(int needCount, int ownedCount)
		{
			// Equal counts count as enough and are shown in white.
			return ownedCount >= needCount ? Color.white : Color.red;
		}
		
		/// <summary>
		/// Check whether exist non-english charactor
		/// </summary>
		public static bool ExistNonEnglishCharactor(string originalStr)
		{
			if (string.IsNullOrEmpty(originalStr))
			{
				return false;
			}
			
			bool bResult = false;
			// Encoding.Unicode is UTF-16 little-endian, so each odd index holds a character's high
			// byte.
			byte[] originalBytes = Encoding.Unicode.GetBytes(originalStr);
			for (int i = 1, destLength = originalBytes.Length; i < destLength; i+=2)
			{
				// Any character above U+00FF returns true. Latin-1 letters such as 'é' (U+00E9)
				// have a zero high byte and count as English here.
				if (0 != originalBytes[i])
				{
					bResult = true;
					break;
				}
			}
			
			return bResult;
		}
		
		/// <summary>
		/// Get string byte size
		/// </summary>
		public static int GetByteCount(string originalStr)
		{
			if (string.IsNullOrEmpty(originalStr))
			{
				return 0;
			}
			
			int strCount = 0;
			// Counts the non-zero bytes of the UTF-16 form: "ab" gives 2 and a typical CJK
			// character gives 2. A character whose low byte is zero, such as U+4E00, gives 1.
			byte[] originalBytes = Encoding.Unicode.GetBytes(originalStr);
			for (int i = 0, destLength = originalBytes.Length; i < destLength; ++i)
			{
				byte aByte = originalBytes[i];
				if (0 == aByte)
				{
					continue;
				}
				
				++ strCount;
			}
			
			return strCount;
		}
		
		/// <summary>
		/// Clamp string by byte count if the original string size over max byte count
		/// </summary>
		public static string ClampStringByteCount(string originalStr, int maxByteCount)
		{
			int curByteCount = GetByteCount(originalStr);
			// Strings already within the limit, or empty, come back unchanged.
			if (curByteCount > 0 && curByteCount > maxByteCount)
			{
				byte[] originalBytes = Encoding.Unicode.GetBytes(originalStr);
				int totalCount = 0;
				for (int i = 0, destLength = originalStr.Length; i < destLength; ++i)
				{
					// Reads each character's high byte: 0 costs 1 and anything else costs 2.
					// Example: "ab中" with max 3 totals 1, 2, then 4, which is over 3, so "ab" is
					// returned.
					byte aByte = originalBytes[(i << 1) + 1];
					totalCount += (0 == aByte ? 1 : 2);
					
					if (totalCount > maxByteCount)
					{
						// Substring(0, i) keeps only the characters before the one that crossed
						// the limit.
						return originalStr.Substring(0, i);
					}
				}
			}
			
			return originalStr;
		}

		public static void OnInitGameRun()
		{
			// Later calls return straight away; the flag is cleared before recording, so even a
			// failed recording is not retried.
			if (!CMiscHelp.s_firstInit)
			{
				return;
			}
			
			CMiscHelp.s_firstInit = false;
			// 记录角色等级属性数据的发生点
			CPropertySiteManager.GetInstance().RecordProperty("Level");
			// Registers the "Fashion" property next, in the same one-time pass as "Level".
			CPropertySiteManager.GetInstance().RecordProperty("Fashion");
		}
	}
}
