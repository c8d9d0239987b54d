/*
 * Defines client-to-server messages that serialise into a byte list through Help.Push: a 2-byte
 * message ID first, then each field in declaration order. It also defines CPropDictionary, a
 * static table of named unit types addressed both by insertion index and by name. The table is
 * filled with Push and emptied with ClearAll. Its lookups return sentinels instead of throwing.
 */
using System;
using System.Collections.Generic;
using ZaldaDor.Net;
using ZaldaDor;

namespace ZaldaDor.Net.Protocol
{
    #region 系统陪伴信息与自定义陪伴信息

	/***************************************************************************
	注  	        释：与陪伴服务器的网络消息的基类
	* *************************************************************************/
	public abstract class INetMsgBaseC2S
	{
		/// <summary>
		/// Each subclass maps itself to one enumC2S value, which is written as a short at the start
		/// of the message.
		/// </summary>
		public abstract enumC2S GetC2SMsgID();

		public short GetMsgID()
		{
			return (short)GetC2SMsgID();
		}

		/// <summary>
		/// Subclasses call this first so the ID always leads the payload, then append their own
		/// fields.
		/// </summary>
		public virtual void Serial(ref BetterList<byte> buffer)
		{
			Help.Push(ref buffer,GetMsgID());
		}
	}


	/***************************************************************************
	类名	：CMsgAccRegister
	* ***************************************************************************/
	public class CMsgAccRegister:INetMsgBaseC2S
	{
		public string account;
		public string secrte;
		
		public override enumC2S GetC2SMsgID()
		{ 
			return enumC2S.CLIENT_REGISTER;
		}
		
		public override void Serial(ref BetterList<byte> buffer)
		{
			base.Serial(ref buffer);
			
			// Account is capped at 128 chars and secrte at 32, each written as a length-prefixed,
			// zero-terminated string.
			Help.Push(ref buffer,account,128);
			
			Help.Push(ref buffer,secrte,32);
		}
	}
	
	/***************************************************************************
	类名	：CMsgActivationCode
	* ***************************************************************************/
	public class CMsgActivationCode:INetMsgBaseC2S
	{
		public string activationCode;
		
		public override enumC2S GetC2SMsgID()
		{ 
			return enumC2S.CLIENT_ACTIVATION_CODE;
		}
		
		public override void Serial(ref BetterList<byte> buffer)
		{
			base.Serial(ref buffer);
			
			// The activation code is capped at 32 chars.
			Help.Push(ref buffer,activationCode,32);
		}
	}

	/***************************************************************************
	类名	：CMsgCustom
	* ***************************************************************************/
	public class CMsgCustom:INetMsgBaseC2S
	{
		public CDataArray dataArray;
		
		public override enumC2S GetC2SMsgID()
		{ 
			return enumC2S.CLIENT_CUSTOM;
		}
		
		public override void Serial(ref BetterList<byte> buffer)
		{
			base.Serial(ref buffer);
			
			// With a null dataArray the message carries only its ID.
			if (dataArray != null)
				dataArray.ToStream(ref buffer);
		}
	}

    /***************************************************************************
	类名	：CMsgAcc
	* ***************************************************************************/
	public class CMsgAcc:INetMsgBaseC2S
	{
		public int version;

		public string account;
		public string secrte;
		
		public override enumC2S GetC2SMsgID()
		{ 		
			return enumC2S.CLIENT_VALID_ACC;
		}
		
		public override void Serial(ref BetterList<byte> buffer)
		{
			base.Serial(ref buffer);

			// The version goes out as a 4-byte int between the ID and the strings. For example,
			// with account "ab" and an empty secrte the layout is 2 + 4 + (2+4+2) + (2+0+2) = 18
			// bytes.
			Help.Push(ref buffer,version);
			
			Help.Push(ref buffer,account,128);
			
			Help.Push(ref buffer,secrte,32);
		}
	}
    #endregion
}

namespace ZaldaDor.Net
{
	#region 静态数据与加载模块
	/***************************************************************************
	 * 类名	：CPropDictionary
	* ***************************************************************************/
	public static class CPropDictionary
	{

		
		private class PropInfo
		{
			public emUnitType type;
			
			public string propName;
			
			public PropInfo()
			{
				
				// UNIT_TYPE_MAX doubles as the "unknown" value that GetType returns for a bad
				// index.
				type = emUnitType.UNIT_TYPE_MAX;
				
				propName = string.Empty;
			}
		}
		
		
		/// <summary>
		/// Entries in insertion order; the position in this list is the index used by GetType and
		/// GetName.
		/// </summary>
		private static List<PropInfo> propAll = new List<PropInfo>();
		
		/// <summary>
		/// Maps name to list index. Pushing a duplicate name points it at the newest entry, while
		/// the older one stays reachable by index.
		/// </summary>
		private static Dictionary<string,int> propDic = new Dictionary<string, int>();
		
		
		/// <summary>
		/// 添加数据
		/// </summary>
		public static void Push(emUnitType unitType,string name)
		{
			PropInfo pProp =new PropInfo();
			
			pProp.type = unitType;
			
			pProp.propName = name;
			
			propAll.Add(pProp);
			
			// A null name is stored in the list but can't be looked up by name.
			if(name != null)
			
				propDic[name] = propAll.Count - 1;
		}
		
		
		/// <summary>
		/// 清除所有数据
		/// </summary>
		public static void ClearAll()
		{
			propAll.Clear();
			
			propDic.Clear();
		}
		
		/// <summary>
		/// 根据索引得到类型
		/// </summary>
		public static emUnitType GetType(int nIndex)
		{
			// Negative or too-large indices return UNIT_TYPE_MAX instead of throwing.
			if(propAll.Count <= nIndex ||0 > nIndex)
			{
				return emUnitType.UNIT_TYPE_MAX;
			}
			
			return propAll[nIndex].type;		
		}
		
		/// <summary>
		/// 根据索引得到字符串
		/// </summary>
		/// <returns>The name.</returns>
		/// <param name="nIndex">N index.</param>
		public static string GetName(int nIndex)
		{
			// An out-of-range index returns null.
			if(propAll.Count <= nIndex ||0 > nIndex)
			{
				return null;
			}
			
			return propAll[nIndex].propName;
		}
		
		/// <summary>
		/// 获取数量
		/// </summary>
		public static int GetCount()
		{
			return propAll.Count;
		}
		
		
		/// <summary>
		/// 根据字符串得到索引
		/// </summary>
		public static int FindIndex(string name)
		{
			if(name == null)
			{
				return -1;
			}
			
			int nIndex = -1;
			
			// An unknown name returns -1, the same value as a null name.
			if(!propDic.TryGetValue(name,out nIndex))
			{
				return -1;
			}
			
			return nIndex;
		}
		
		/// <summary>
		/// 根据名字寻找一个索引
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="nIndex">N index.</param>
		public static bool FindIndex(string name,ref int nIndex)
		{
			// On a miss nIndex is left untouched and false is returned.
			int _tIndex = FindIndex(name);
			if(-1 == _tIndex)
			{
				return false;
			}
			
			nIndex = _tIndex;
			
			return true;
			
		}
	}
	#endregion
}
