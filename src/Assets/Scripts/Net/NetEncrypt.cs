/*
 * Converts byte lists into little 32-bit word arrays and runs an XXTEA-style block cipher over
 * them, keyed by the golden-ratio DELTA. Encrypt packs the plaintext with its byte count appended
 * as an extra last word and emits every word as ciphertext bytes. Decrypt packs the ciphertext
 * without a length word and trusts the last decrypted word as the plaintext byte count. Keys
 * shorter than 16 bytes are zero-padded to four words. Failures are logged through IHelp rather
 * than thrown from the conversion and decrypt steps.
 */
using System;
using ZaldaDor.Framework.Misc;
using UnityEngine;

namespace ZaldaDor.Net
{
	public static class NetEncrypt
	{
        /// <summary>
        /// Returns false and leaves outVal untouched for null or empty data. Example: 10 bytes
        /// become 3 words plus a length word (value 10), so the ciphertext is 4 words, which is 16
        /// bytes.
        /// </summary>
        public static bool Encrypt(ref BetterList<byte> outVal, BetterList<byte> Data, byte[] Key)
        {
			if(Data == null	|| Data.size == 0)
			{
				return false;
			}

			
			ToByteArray(ref outVal, Encrypt(ToUInt32Array(Data, true), ToUInt32Array(Key, false)), false);

			return true;
        }

        public static bool Decrypt(ref BetterList<byte> outVal, BetterList<byte> Data, byte[] Key)
        {
			return Decrypt(ref outVal,Data,Data.size,Key);
        }

		/// <summary>
		/// Only the first min(DataLen, Data.size) bytes are decrypted, which lets a caller decrypt
		/// a prefix of a larger buffer.
		/// </summary>
		public static bool Decrypt(ref BetterList<byte> outVal,BetterList<byte>Data,int DataLen,byte[] Key)
		{
			if(Data == null	|| Data.size == 0 || 0 >= DataLen)
			{
				return false;
			}

			ToByteArray(ref outVal, Decrypt(ToUInt32Array(Data,DataLen,false), ToUInt32Array(Key, false)), true);

			return true;
		}
        /// <summary>
        /// TEA加密
        /// </summary>
        /// <param name="v">指 byte[] 转换的 uint 数组,最后一位是数据长度</param>
        /// <param name="k">指 key 加密用的密钥</param>
        /// <returns>指 加密好的数组 </returns>
        public static uint[] Encrypt(uint[] v, uint[] k)
        {
            // n is the index of the last word. Fewer than two words can't be mixed, so they are
            // returned unchanged; a packed length word keeps any non-empty Encrypt input at two
            // words or more.
            int n = v.Length - 1;
            if (n < 1)
            {
                return v;
            }
            // Short keys are zero-padded to four words. Longer keys work too, but only words 0 to
            // 3 are ever indexed, since (p & 3) ^ e never exceeds 3.
            if (k.Length < 4)
            {
                uint[] key = new uint[4];
                k.CopyTo(key, 0);
                k = key;
            }
            uint z = v[n], y = v[0], DELTA = 0x9e3779b9, sum = 0, e;
            int p;
            // The round count shrinks as the block grows. With 3 words (n = 2), q = 6 + 52/3 = 23
            // rounds.
            int q = 6 + 52 / (n + 1);

            while (q-- > 0)
            {
                sum += DELTA;
                e = (sum >> 2) & 3;
                for (p = 0; p < n; p++)
                {
                    y = v[p + 1];

					uint _y1 =CMathHelp.MoveLeftTick((uint)y,(ushort)2);
					uint _z1 =CMathHelp.MoveLeftTick((uint)z,(ushort)4);

					// The key word is chosen from the word position and from bits 2 to 3 of the
					// running sum.
					uint xval = k[(p & 3) ^ e];

					xval = (sum ^ y) + (xval ^ z);
					uint zval = ((z >> 5) ^ _y1) + ((y >> 3) ^ _z1);

					uint signZ = zval ^ xval;

					z = (v[p] += signZ);


                }
                y = v[0];


				uint _y2 =CMathHelp.MoveLeftTick((uint)y,(ushort)2);
				uint _z2 =CMathHelp.MoveLeftTick((uint)z,(ushort)4);

				// After the inner loop p equals n, so the wrap-around step for the last word uses
				// key index (n & 3) ^ e and mixes v[n] with v[0] as its neighbour.
				uint xval2 = k[(p & 3) ^ e];

				xval2 = (sum ^ y) + (xval2 ^ z);
				uint zval2 = ((z >> 5) ^ _y2) + ((y >> 3) ^ _z2);

				uint signZ2 = zval2 ^ xval2;

				z = (v[n] += signZ2);
            }

            return v;
        }

        /// <summary>
        /// TEA解密，加密的逆过程
        /// </summary>
        /// <param name="v">指 加的数据数组</param>
        /// <param name="k">指 解密用的密钥</param>
        /// <returns>指 解密的数据块</returns>
        public static uint[] Decrypt(uint[] v, uint[] k)
        {
			try
			{
	            int n = v.Length - 1;
	            if (n < 1)
	            {
	                return v;
	            }
	            if (k.Length < 4)
	            {
	                uint[] key = new uint[4];
	                k.CopyTo(key, 0);
	                k = key;
	            }
	            // Decryption runs the rounds backwards, updating words from last to first.
	            uint z = v[n], y = v[0], DELTA = 0x9e3779b9, p, q, e;
	
				q = (uint)(6 + 52 / (n + 1)); int i;

				// The sum starts at q * DELTA, wrapping in uint arithmetic, and DELTA is
				// subtracted each round. It reaches 0 after exactly q rounds, which ends the loop.
				p = (uint)(q * DELTA);

	            while (p != 0)
	            {
	                e = (p >> 2) & 3;
					for (i = n; i > 0; i--)
					{
						z = v[i - 1];

						uint _y1 =CMathHelp.MoveLeftTick((uint)y,(ushort)2);
						uint _z1 =CMathHelp.MoveLeftTick((uint)z,(ushort)4);
						uint yval = ((z >> 5) ^ _y1) + ((y >> 3) ^ _z1);
						
						uint xval = (p ^ y) + (k[(i & 3) ^ e] ^ z);
						yval ^= xval;
						y = v[i] -= yval;
					}

					z =v[n];

					uint _y2 =CMathHelp.MoveLeftTick((uint)y,(ushort)2);
					uint _z2 =CMathHelp.MoveLeftTick((uint)z,(ushort)4);
					uint yval2 = ((z >> 5) ^ _y2) + ((y >> 3) ^ _z2);
					// After the loop i is 0, so the step for v[0] uses key index e and v[n] as its
					// left neighbour.
					uint xval2 = (p ^ y) + (k[(i & 3) ^ e] ^ z);
					yval2 ^= xval2;
					y = v[0] -= yval2;

	                p -= DELTA;
	
	            }
			}
			catch(Exception pVal)
			{
				IHelp.GetLogManager()
					.LogError("[Error NetEncrypt.Decrypt]:" + pVal.Message);
			}

            // If an exception was logged, v is returned as it stood at that point.
            return v;
        }

		private static uint[] ToUInt32Array(byte[] Data, bool IncludeLength)
		{
			// Word count is the byte count rounded up to a multiple of 4. For example, 5 bytes
			// give 2 words, and with IncludeLength a third word holding 5.
			uint iSize = (uint)(((Data.Length & 3) == 0) ? Data.Length / 4 : Data.Length / 4 + 1);
			
			uint[] val;
			if (IncludeLength)
			{
				val = new uint[iSize + 1];
				val[iSize] = (uint)Data.Length;
			}
			else
			{
				val = new uint[iSize];
			}

			iSize = (uint)Data.Length;

			for (uint i = 0; i < iSize; i++)
			{
				uint iIndex = i >> 2;
				ushort offset = (ushort)CMathHelp.MoveLeftTick((i&3),3);
		
				// Each byte is ORed into word i >> 2 at an offset derived from i & 3, so byte 0
				// lands in the lowest position of word 0.
				val[iIndex] |= CMathHelp.MoveLeftTick(Data[i],offset);
			}
			return val;
		}

		private static uint[] ToUInt32Array(BetterList<byte> Data, int Len,bool IncludeLength)
		{
			uint[] val = null;

			try{

				// The effective length is capped at the list's size, so an oversized Len never
				// reads past the data. On exception the method logs and returns val as it is,
				// possibly null.
				int iDataLen = Mathf.Min(Len,Data.size);
				uint iSize = (uint)(((iDataLen & 3) == 0) ? iDataLen >> 2 : (iDataLen >> 2) + 1);
					
				if (IncludeLength)
				{
					val = new uint[iSize + 1];
					val[iSize] = (uint)iDataLen;
				}
				else
				{
					val = new uint[iSize];
				}

				iSize = (uint)iDataLen;

				for (uint i = 0; i < iSize; i++)
				{
					uint iIndex = i >> 2;
					uint v = val[iIndex];
					ushort offset = (ushort)CMathHelp.MoveLeftTick((i&3),3);
					uint _val = CMathHelp.MoveLeftTick(Data[(int)i],offset);
					v |= _val;
					val[iIndex] = v;
				}
			}
			catch(Exception pVal)
			{
				IHelp.GetLogManager()
					.LogError("[Error NetEncrypt.ToUInt32Array]:" + pVal.Message);
			}

			return val;
		}

		private static uint[] ToUInt32Array(BetterList<byte> Data, bool IncludeLength)
		{
			return ToUInt32Array(Data, Data.size, IncludeLength);
		}

        private static void ToByteArray(ref BetterList<byte> outVal, uint[] Data, bool IncludeLength)
        {
			try
			{
            	// With IncludeLength the byte count comes from the trailing word, as Encrypt wrote
            	// it. Otherwise every word is emitted, 4 bytes each.
            	int iLen = (int)(IncludeLength ? Data[Data.Length - 1] : (uint)(Data.Length << 2));

				// A trailing word above int.MaxValue turns negative when cast and is rejected
				// here, leaving outVal unchanged.
				if(0 > iLen)
				{
					IHelp.GetLogManager()
						.LogError("[Error NetEncrypt.ToByteArray Len Error ]:" + iLen.ToString());
						
					return;
				}
				else if(2097152 < iLen)
				{
					IHelp.GetLogManager()
						.LogError("[Error NetEncrypt.ToByteArray Too Big Size]:" + iLen.ToString());
					return;
				}

				outVal.Resize(iLen);

				for (int i = 0; i < iLen; i++)
				{
					ushort offset = (ushort)CMathHelp.MoveLeftTick((uint)(i&3),3);
					int iIndex = i >> 2;
					
					// Reading past the word array throws; the exception is logged and outVal stays
					// partly filled at its new size.
					uint value = Data[iIndex] >> offset;
		
					outVal[i] = (byte)value;
				}
			}
			catch(Exception pVal)
			{
				IHelp.GetLogManager()
					.LogError("[Error NetEncrypt.ToByteArray]:" + pVal.Message);
			}
        }
	}
}
