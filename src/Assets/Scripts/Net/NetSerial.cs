/*
 * Frames and unframes byte streams for the socket protocol and provides the Push/Pop primitives
 * that message classes write and read fields with. Values go out in BitConverter's machine byte
 * order. A frame is a 4-byte header encoding the key length, then an optional encrypted key, then
 * the payload. Any 0xEE byte inside it is followed by a stuffed 0x00, and the frame ends with two
 * 0xEE bytes. A received frame that carries a key replaces the shared current key, so later sends
 * are encrypted with it. The static send and receive buffers are shared, so calls of one kind must
 * not overlap.
 */
using System.IO;
using UnityEngine;
using ZaldaDor.Framework;
using System;
using ZaldaDor.Framework.Thread;

namespace ZaldaDor.Net
{
	public class SerialDef
	{
		//zero
		public static byte SOCKET_ZERO = 0x00;

		/// <summary>
		/// Marks the end of a frame. Inside a frame each occurrence is followed by SOCKET_ZERO so
		/// it can't be read as the terminator.
		/// </summary>
		public static byte SOCKED_END_MARK = 0xee;
	}

	public class Help
	{

		/// <summary>
		/// The current session key, read and written only under s_LockKey. Null means frames are
		/// sent unencrypted.
		/// </summary>
		private static byte[] s_curEncryptKey = null;

		private static BetterList<byte> s_sendBuffer = new BetterList<byte>();
		private static BetterList<byte> s_receiveBuffer = new BetterList<byte>();

		/// <summary>
		/// XORed with the complemented key length to form each frame header, and also used (as its
		/// 4 bytes) as the key that encrypts the session key itself.
		/// </summary>
		private static uint s_staticEncrptLabor = 0xEEBCEEBC;

		private static CThreadLock s_LockKey = new CThreadLock();

		public static void Push(ref BetterList<byte>buffer,byte value)
		{
			buffer.Add (value);
		}

		public static void Push(ref BetterList<byte>buffer,short value)
		{
			byte[] addDatas = BitConverter.GetBytes(value);
			foreach (byte val in addDatas)
			{
				buffer.Add(val);
			}
		}

		public static void Push(ref BetterList<byte>buffer,int value)
		{
			byte[] addDatas = BitConverter.GetBytes(value);
			foreach (byte val in addDatas)
			{
				buffer.Add(val);
			}
		}

		public static void Push(ref BetterList<byte>buffer,long value)
		{
			byte[] addDatas = BitConverter.GetBytes(value);
			foreach (byte val in addDatas)
			{
				buffer.Add(val);
			}
		}

		public static void Push(ref BetterList<byte>buffer,char value)
		{
			byte[] addDatas = BitConverter.GetBytes(value);
			foreach (byte val in addDatas)
			{
				buffer.Add(val);
			}
		}

		/// <summary>
		/// Writes a short byte count of chars*2 + 2, the chars at 2 bytes each, then a zero short.
		/// Example: "abc" writes 8, then 6 bytes of chars, then 00 00, which is 10 bytes in all.
		/// Characters beyond maxChar are dropped.
		/// </summary>
		public static void Push(ref BetterList<byte>buffer,string value,int maxChar)
		{
			char[] tmpchararr = value.ToCharArray();
			//字符
			int iTmpMaxLength = Mathf.Min(maxChar, tmpchararr.Length);
			//字符数量写入
			Push(ref buffer,(short)(iTmpMaxLength * 2 + 2));

			//写入字符(2个字节)
			for (int i = 0; i < iTmpMaxLength; ++i)
			{
				char tex =tmpchararr[i];
				Push(ref buffer,tex);
			}

			//结束标志
			short Blank =0;
			Push(ref buffer,Blank);
		}

		public static bool Pop(byte[] buffer, ref int nIndex, ref byte val)
		{
			// An out-of-range index still advances by one, so callers must check the return value
			// rather than the index.
			if (buffer.Length <= nIndex || 0 > nIndex) 
			{
				nIndex += 1;
				return false;
			}
			
			val = buffer[nIndex];
			nIndex += 1;
			return true;
		}

		public static bool Pop(byte[] buffer, ref int nIndex,ref short val)
		{
			bool bSuccess =true;
			try
			{			
				val= BitConverter.ToInt16(buffer, nIndex);
			}
			catch
			{
				bSuccess = false;	
			}

			// The index advances by the value size even when the read failed, in which case val
			// keeps its old value. Callers can keep fixed offsets but must check the bool.
			nIndex += 2;

			return bSuccess;
		}

		public static bool Pop(byte[] buffer, ref int nIndex,ref int val)
		{			
			bool bSuccess =true;
			try
			{			
				val= BitConverter.ToInt32(buffer, nIndex);
			}
			catch
			{
				bSuccess = false;	
			}

			nIndex += 4;
			
			return bSuccess;
		}

		public static bool Pop(byte[] buffer, ref int nIndex,ref float val)
		{			
			bool bSuccess =true;
			try
			{			
				val= BitConverter.ToSingle(buffer, nIndex);
			}
			catch
			{
				bSuccess = false;	
			}
			
			nIndex += 4;
			
			return bSuccess;
		}

		public static bool Pop(byte[] buffer, ref int nIndex,ref long val)
		{			
			bool bSuccess =true;
			try
			{			
				val= BitConverter.ToInt64(buffer, nIndex);
			}
			catch
			{
				bSuccess = false;	
			}
			
			nIndex += 8;
			
			return bSuccess;
		}


		/// <summary>
		/// Reads up to FixedCharLen 2-byte chars and stops at a zero pair. The chars are appended
		/// to val's existing contents, and only a null val is replaced by empty first.
		/// </summary>
		public static bool Pop(byte[] buffer, ref int nIndex,ref string val,int FixedCharLen)
		{
			if (val == null)
			{
				val = string.Empty;
			}
			bool bSuccess =true;
			int iTempIndex = nIndex;
			for(int i = 0;i < FixedCharLen;++i)
			{
				try
				{
					if (buffer[iTempIndex] == 0 && buffer[iTempIndex + 1] == 0) break;

					char _tmptochar = BitConverter.ToChar(buffer,iTempIndex);
					iTempIndex += 2;
					val += _tmptochar;
				}
				catch
				{
					bSuccess = false;	
					break;
				}
			}

			// The field always consumes 2 * FixedCharLen bytes, however many chars were read.
			nIndex += 2 * FixedCharLen;

			return bSuccess;
		}

		public static bool Pop(byte[] buffer, ref int nIndex,ref string val)
		{
			val = string.Empty;

			bool bSuccess =true;
			short iCharStreamLen =0;
			if (!Pop(buffer, ref nIndex,ref iCharStreamLen))
			{
				return false;
			}

			//转换字节数 到数组长度			
			int iTempIndex = nIndex;
			// The prefix counts bytes including the terminator, so Push's "abc" (prefix 8) allows
			// up to 4 chars, stops at the zero pair, and advances the index 8 bytes past the
			// prefix.
			int iTmpMax = iCharStreamLen / 2;
			for(int i = 0;i < iTmpMax;++i)
			{
				try
				{
					if (buffer[iTempIndex] == 0 && buffer[iTempIndex + 1] == 0) break;
					
					char _tmptochar = BitConverter.ToChar(buffer,iTempIndex);
					iTempIndex += 2;
					val += _tmptochar;
				}
				catch
				{
					bSuccess = false;	
					break;
				}
			}
			
			
			nIndex += iCharStreamLen;
			
			return bSuccess;
		}

		public static bool IsEndFlag(byte cValue)
		{
			return (SerialDef.SOCKED_END_MARK == cValue) ? true : false;
		}

		public static void FormatSendNetStream(ref BetterList<byte>outVar, BetterList<byte>inVar, int nStartIndex, int nLen)
		{
			if(inVar == null || outVar == null || 0 >= nLen)
			{
				return;
			}

			outVar.Clear();

			// GetCurEncryptKey returns a copy, so the key can't change underneath this call while
			// a receive updates it.
			byte[] encryptKay = GetCurEncryptKey();

			if(encryptKay == null ||encryptKay.Length == 0)
			{
				// Without a key the header encodes length 0: ~0 XOR the static value. The payload
				// follows unencrypted.
				uint iKeyLabor = 0; 
				iKeyLabor = ~iKeyLabor;
				//默认加密八位
				iKeyLabor ^=s_staticEncrptLabor;

				//设置加密key
				byte[] pByte = BitConverter.GetBytes(iKeyLabor);

				s_sendBuffer.Resize(4 + nLen);

				System.Array.Copy(pByte,s_sendBuffer.buffer,4);
				System.Array.Copy(inVar.buffer,nStartIndex,
				                  s_sendBuffer.buffer,4,
				                  nLen);

				// Byte stuffing: every 0xEE in the body gets a 0x00 after it.
				// FormatReceiveNetStream drops that byte.
				for(int i =0;i < s_sendBuffer.size;++i)
				{
					byte d = s_sendBuffer[i];
					outVar.Add (d);
					if(IsEndFlag(d))
					{
						outVar.Add(SerialDef.SOCKET_ZERO);
					}
				}
				
			}
			else
			{
				// With a key, the payload is encrypted with the session key, and the key itself is
				// encrypted with the static 4-byte value.
				s_sendBuffer.Clear();
				byte[] rangeData = new byte[nLen];
				System.Array.Copy(inVar.buffer, nStartIndex, rangeData, 0, nLen);
				NetEncrypt.Encrypt(ref s_sendBuffer, BetterList<byte>.Create(rangeData),encryptKay);

				BetterList<byte>KeyBuffer=new BetterList<byte>();

				NetEncrypt.Encrypt(ref KeyBuffer, BetterList<byte>.Create(encryptKay), BitConverter.GetBytes(s_staticEncrptLabor));
			
				//得到每个字节
				uint iKeyLabor = (uint)KeyBuffer.size;

				// The header encodes the encrypted key's byte count as ~size XOR static value. For
				// a 16-byte key, size is 20 (5 words including the length word).
				iKeyLabor = ~iKeyLabor;
				//默认加密八位
				iKeyLabor ^=s_staticEncrptLabor;

				//设置加密key
				byte[] pByte = BitConverter.GetBytes(iKeyLabor);		

				// The two inserts at index 0 leave the layout as header, then encrypted key, then
				// encrypted payload.
				s_sendBuffer.Insert(KeyBuffer,0);
				s_sendBuffer.Insert(BetterList<byte>.Create(pByte),0);

				for(int i =0;i < s_sendBuffer.size;++i)
				{
					byte d = s_sendBuffer[i];
					outVar.Add (d);
					if(IsEndFlag(d))
					{
						outVar.Add(SerialDef.SOCKET_ZERO);
					}
				}
			}

			// Two end marks close the frame; stuffing guarantees no unstuffed 0xEE precedes them.
			outVar.Add(SerialDef.SOCKED_END_MARK);
			outVar.Add(SerialDef.SOCKED_END_MARK);
		}

		public static void FormatReceiveNetStream(ref BetterList<byte>outVar, BetterList<byte>inVar, int nStartIndex, int nLen)
		{
			if(outVar == null || inVar == null || 0 >= nLen)
			{
				return;
			}

			outVar.Clear();

			//排除最后两位

			s_receiveBuffer.Clear();

			// The last two bytes (the end marks) are excluded. After each 0xEE the following byte
			// is skipped as the stuffed 0x00, whatever its value.
			for(int i = 0;i < nLen - 2;++i)
			{
				byte d = inVar[nStartIndex + i];
				if(IsEndFlag(d))
				{
					++i;
				}

				s_receiveBuffer.Add(d);
			}


			// Frames of 4 bytes or fewer are passed through as they are, header bytes included.
			if(4 < s_receiveBuffer.size)
			{
				//得到密钥解析长度
				uint iKeyLabor = BitConverter.ToUInt32(s_receiveBuffer.buffer,0);
				
				//解密长度
				iKeyLabor ^=s_staticEncrptLabor;
				// This reverses the send-side encoding (XOR, then complement) to recover the
				// encrypted key length. 0 means the payload is plain.
				iKeyLabor = ~iKeyLabor;

				int iNewKeyLen =(int)iKeyLabor;
				s_receiveBuffer.RemoveRange(0,4);

				if(0 == iNewKeyLen)
				{
					//现在开始解析，密钥
					outVar.Append( s_receiveBuffer);
				}
				else
				{
					// If the declared key length exceeds the remaining bytes, the error is logged
					// and outVar is left empty.
					if(s_receiveBuffer.size < iNewKeyLen)
					{
						IHelp.GetLogManager().LogError("Encrypt Len Over Length!!!");
						return;
					}
					//得到密钥
					BetterList<byte>decKeyBuffer = new BetterList<byte>();
					// Only the first iNewKeyLen bytes are decrypted, using the static value as
					// key, to recover the session key.
					NetEncrypt.Decrypt(ref decKeyBuffer,s_receiveBuffer, iNewKeyLen,BitConverter.GetBytes(s_staticEncrptLabor));

					byte[] pByteArrayKey = decKeyBuffer.ToArray();

					// Receiving a keyed frame replaces the shared key, so every later
					// FormatSendNetStream encrypts with it.
					SetCurEncryptKey(pByteArrayKey);

					s_receiveBuffer.RemoveRange(0,iNewKeyLen);


					NetEncrypt.Decrypt(ref outVar, s_receiveBuffer,pByteArrayKey);
				}
			}
			else
			{
				//现在开始解析，密钥
				outVar.Append(s_receiveBuffer);
			}
		}
		
		/// <summary>
		/// Returns a copy taken under the lock, or null when no key is set.
		/// </summary>
		private static byte[] GetCurEncryptKey()
		{
			byte[] _tmpKey = null;
			
			s_LockKey.Lock();
			
			if(s_curEncryptKey != null &&s_curEncryptKey.Length != 0)
			{
				_tmpKey = new byte[s_curEncryptKey.Length];
				
				System.Array.Copy(s_curEncryptKey,_tmpKey,s_curEncryptKey.Length);
			}		
			
			s_LockKey.UnLock();
			
			return _tmpKey;
		}
		
		/// <summary>
		/// A null or empty buffer clears the key. Otherwise the stored array is reused when the
		/// length matches and reallocated when it doesn't, and the bytes are copied in under the
		/// lock.
		/// </summary>
		private static void SetCurEncryptKey(byte[] buffer)
		{
			s_LockKey.Lock();
			
			if(buffer == null ||buffer.Length == 0)
			{
				s_curEncryptKey = null;
			}
			else
			{
				if(s_curEncryptKey == null ||s_curEncryptKey.Length != buffer.Length)
				{
					s_curEncryptKey = new byte[buffer.Length];
				}
				
				System.Array.Copy(buffer,s_curEncryptKey,buffer.Length);
			}		
			
			s_LockKey.UnLock();
		}
	}
}
