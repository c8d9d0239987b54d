/*
 * Defines typed value holders that share one abstract contract. Each holder can append itself to a
 * byte list and read itself back at a moving index, save to and load from an XML element's
 * attributes, blend with another holder of the same type, and format itself as text. Callers pick
 * a concrete class, set Data, then use ToStream to append bytes or FromStream to read them back.
 * GetBytesSize equals what ToStream appends in every class here, so sizes can be computed ahead.
 * GetUnitType returns an enumDataUnitType value that Lerp compares before casting the other
 * operand, while UNIQUE_ID is a separate pair of ints with a fixed 8-byte size.
 */
using System;
using ZaldaDor.Framework.Misc;
using System.Xml;
using System.Text;
using UnityEngine;

namespace ZaldaDor
{
    // 唯一ID
    public class UNIQUE_ID
    {
        public int nMain = 0;    // 服务器ID
        public int nSerial = 0;          //序列号
        /// <summary>
        /// Shared static instance, so a write to its public fields is seen by every user of
        /// EMPTY_ID. It holds (0,0), while the parameterless constructor gives (-1,-1), so a
        /// default-built ID does not match it field by field.
        /// </summary>
        public static UNIQUE_ID EMPTY_ID = new UNIQUE_ID(0, 0);

        public UNIQUE_ID(int foo, int bar)
        {
            nMain = foo;
            nSerial = bar;
        }


        public UNIQUE_ID()
        {
            nMain = -1;
            nSerial = -1;
        }

        /// <summary>
        /// 8 bytes: the two 4-byte int fields.
        /// </summary>
        public static int GetBytesSize()
        {
            const int size = 8;
            return size;
        }
    }

    /// <summary>
    /// 数据类型枚举
    /// 仅用于编辑器,和svn含配置数据,其他情况，禁止使用
    /// </summary>
    public enum enumDataUnitType
    {
        DataUnitType_Byte       = 0,
        DataUnitType_Short      = 1,
        DataUnitType_Int        = 2,
        DataUnitType_Float      = 3,
        DataUnitType_CharString = 4,
        DataUnitType_WideString = 5,
        DataUnitType_Long       = 6,
        /// <summary>
        /// No member has value 7. GetUnitType returns these numbers and Lerp compares them, so
        /// changing a value changes which units count as the same type.
        /// </summary>
        DataUnitType_Vector     = 8,
        DataUnitType_Quaternion = 9,
    }

    /// <summary>
    /// Each subclass follows the same rules: FromStream reads at nStartIndex and moves it past the
    /// bytes it consumed, ToStream appends exactly GetBytesSize bytes, and Lerp returns a new
    /// holder or null without changing either operand.
    /// </summary>
    public abstract class IDataUnit
    {
		/// <summary>
		/// Fallback text only; every class in this document overrides it.
		/// </summary>
		public virtual string GetStringData() { return string.Empty; }

		// method
		public abstract int GetUnitType();
        public abstract int GetBytesSize();
        public abstract bool FromStream(byte[] buffer, ref int nStartIndex);
        public abstract bool ToStream(ref BetterList<byte> buffer);
        /// <summary>
        /// fOtherRate is the weight kept by this instance. The numeric overrides interpolate with t
        /// = 1 - fOtherRate, so 0 returns the other value and 1 returns this one.
        /// </summary>
        public abstract IDataUnit Lerp(IDataUnit other, float fOtherRate);
        public abstract void SerialToXml(ref XmlElement element);
        public abstract void DeserialFromXml(XmlElement element);

        public abstract string ToWString();
    }

    // byte
    public class CDataByte : IDataUnit
    {
        public CDataByte() { }

        public byte Data { get; set; }

        /// <summary>
        /// Mathf.Lerp clamps t to 0..1 and the byte cast truncates the result. Example: Data 10,
        /// other 20, fOtherRate 0.25 gives t 0.75, then 10 + 10 * 0.75 = 17.5, stored as 17.
        /// </summary>
        public override IDataUnit Lerp(IDataUnit other, float fOtherRate)
        {
            // A null argument or a unit of another type gives null, which also guards the cast
            // below.
            if (null == other || other.GetUnitType() != GetUnitType())
                return null;
            CDataByte res = new CDataByte() { Data = (byte)Mathf.Lerp((float)Data, (float)((CDataByte)other).Data, 1.0f - fOtherRate) };
            return res;
        }

        public override void SerialToXml(ref XmlElement element)
        {
            element.SetAttribute("value", Data.ToString());
        }

        public override void DeserialFromXml(XmlElement element)
        {
            // A missing value attribute loads as 0.
            Data = (byte)(CMiscHelp.GetXmlElemInt(element, "value", 0));
        }

        public override int GetUnitType()
        {
            return (int)enumDataUnitType.DataUnitType_Byte;
        }

		public override string GetStringData()
		{
			return Data.ToString();
		}

		public override int GetBytesSize()
        {
            const int size = 1;
            return size;
        }

        public override bool FromStream(byte[] buffer, ref int nStartIndex)
        {
            // Only a null buffer returns false, and nStartIndex is then left unmoved; reading past
            // the end throws instead of returning false.
            if (null == buffer)
            {
                return false;
            }
            // Post-increment reads the byte at nStartIndex and then moves the index on by one.
            Data = buffer[nStartIndex++];
            return true;
        }

        public override bool ToStream(ref BetterList<byte> buffer)
        {
            buffer.Add(Data);
            return true;
        }

        public override string ToWString()
        {
            return "[Byte]:" + Data.ToString();
        }
    }

    // Short
    public class CDataShort : IDataUnit
    {
        public CDataShort() { }

        public Int16 Data { get; set; }

        public override IDataUnit Lerp(IDataUnit other, float fOtherRate)
        {
            if (null == other || other.GetUnitType() != GetUnitType())
                return null;
            // Same blend and clamping as CDataByte, truncated to Int16.
            CDataShort res = new CDataShort() { Data = (Int16)Mathf.Lerp((float)Data, (float)((CDataShort)other).Data, 1.0f - fOtherRate) };
            return res;
        }

        public override void SerialToXml(ref XmlElement element)
        {
            element.SetAttribute("value", Data.ToString());
        }

        public override void DeserialFromXml(XmlElement element)
        {
            Data = (Int16)(CMiscHelp.GetXmlElemInt(element, "value", 0));
        }

        public override int GetUnitType()
        {
            return (int)enumDataUnitType.DataUnitType_Short;
        }

		public override string GetStringData()
		{
			return Data.ToString();
		}

		public override int GetBytesSize()
        {
            int size = 2;
            return size;
        }

        public override bool FromStream(byte[] buffer, ref int nStartIndex)
        {
            if (null == buffer)
            {
                return false;
            }

            // BitConverter reads in host byte order, matching ToStream on the same host, and
            // throws if fewer than 2 bytes remain.
            Data = BitConverter.ToInt16(buffer, nStartIndex);
            nStartIndex += 2;
            return true;
        }

        public override bool ToStream(ref BetterList<byte> buffer)
        {
            Int16 temp = Data;
            // Appends 2 bytes in host byte order, the count GetBytesSize reports and FromStream
            // consumes.
            byte[] buf = BitConverter.GetBytes(temp);
            foreach (var b in buf)
            {
                buffer.Add(b);
            }
            return true;
        }

        public override string ToWString()
        {
            return "[Short]:"+Data.ToString();
        }
    }

    // Int
    public class CDataInt : IDataUnit
    {
        public CDataInt() { }

        public int Data { get; set; }

        public override IDataUnit Lerp(IDataUnit other, float fOtherRate)
        {
            if (null == other || other.GetUnitType() != GetUnitType())
                return null;
            // The difference is taken in double so that extremes such as int.MinValue and
            // int.MaxValue do not overflow. Clamp01 keeps t in 0..1, and the int cast truncates
            // toward zero. Example: 0 to 7 with fOtherRate 0.5 gives 3.5, stored as 3.
            CDataInt res = new CDataInt() { Data = (int)(Data + (((CDataInt)other).Data - (double)Data) * Mathf.Clamp01(1.0f - fOtherRate)) };
            return res;
           
        }

        public override void SerialToXml(ref XmlElement element)
        {
            element.SetAttribute("value", Data.ToString());
        }

        public override void DeserialFromXml(XmlElement element)
        {
            Data = CMiscHelp.GetXmlElemInt(element, "value", 0);
        }

        public override int GetUnitType()
        {
            return (int)enumDataUnitType.DataUnitType_Int;
        }

		public override string GetStringData()
		{
			return Data.ToString();
		}

		public override int GetBytesSize()
        {
            int size = 4;
            return size;
        }

        public override bool FromStream(byte[] buffer, ref int nStartIndex)
        {
            if (null == buffer)
            {
                return false;
            }
            // Reads 4 bytes in host byte order and advances by the same 4 that GetBytesSize
            // reports.
            Data = BitConverter.ToInt32(buffer, nStartIndex);
            nStartIndex += 4;
            return true;
        }

        public override bool ToStream(ref BetterList<byte> buffer)
        {
            int temp = Data;
            byte[] buf = BitConverter.GetBytes(temp);
            foreach (var b in buf)
            {
                buffer.Add(b);
            }
            return true;
        }

        public override string ToWString()
        {
            return "[Int]:"+Data.ToString();
        }
    }

    // Float
    public class CDataFloat : IDataUnit
    {
        public CDataFloat() { }

        public float Data { get; set; }

        public override IDataUnit Lerp(IDataUnit other, float fOtherRate)
        {
            if (null == other || other.GetUnitType() != GetUnitType())
                return null;
            // Mathf.Lerp clamps t, so an fOtherRate outside 0..1 still gives a value between the
            // two.
            CDataFloat res = new CDataFloat() { Data = Mathf.Lerp(Data, ((CDataFloat)other).Data, 1.0f - fOtherRate) };
            return res;
        }

        public override int GetUnitType()
        {
            return (int)enumDataUnitType.DataUnitType_Float;
        }

		public override string GetStringData()
		{
			return Data.ToString();
		}

		public override int GetBytesSize()
        {
            int size = 4;
            return size;
        }

        public override void SerialToXml(ref XmlElement element)
        {
            element.SetAttribute("value", Data.ToString());
        }

        public override void DeserialFromXml(XmlElement element)
        {
            // A missing value attribute loads as 0.
            Data = CMiscHelp.GetXmlElemFloat(element, "value", 0);
        }

        public override bool FromStream(byte[] buffer, ref int nStartIndex)
        {
            if (null == buffer)
            {
                return false;
            }
            Data = BitConverter.ToSingle(buffer, nStartIndex);
            nStartIndex += 4;
            return true;
        }

        public override bool ToStream(ref BetterList<byte> buffer)
        {
            byte[] buf = BitConverter.GetBytes(Data);
            foreach (var b in buf)
            {
                buffer.Add(b);
            }
            return true;
        }

        public override string ToWString()
        {
            return "[Float]:"+Data.ToString();
        }
    }

    // String
    public class CDataString : IDataUnit
    {
        public CDataString()
        {
            // Null Data stands for an empty string: ToStream writes a zero length for it and
            // GetStringData returns an empty string.
            Data = null;
        }

        /// <summary>
        /// Text values are not blended; any call gives null.
        /// </summary>
        public override IDataUnit Lerp(IDataUnit other, float fOtherRate)
        {
            return null;
        }
        /// <summary>
        /// No XML form: SerialToXml writes nothing and DeserialFromXml leaves Data unchanged.
        /// </summary>
        public override void SerialToXml(ref XmlElement element)
        {
        }
        public override void DeserialFromXml(XmlElement element)
        {
        }

        /// <summary>
        /// Raw bytes that GetStringData decodes as UTF-8, so Data.Length counts bytes, not
        /// characters.
        /// </summary>
        public byte[] Data { get; set; }

        public override int GetUnitType()
        {
            return (int)enumDataUnitType.DataUnitType_CharString;
        }

		public override string GetStringData()
		{
			return null == Data ? string.Empty : Encoding.UTF8.GetString(Data);
		}

		public override int GetBytesSize()
        {
            // A 2-byte length prefix plus the payload, with no terminator; e.g. 3 bytes of Data
            // gives 5.
            int nLen = 2 + (null == Data ? 0 : Data.Length);
            return nLen;
        }

        public override bool FromStream(byte[] buffer, ref int nStartIndex)
        {
            Data = null;
            // Unlike the numeric types there is no null-buffer check. The 16-bit length is read in
            // host byte order, and a zero or negative length leaves Data null after only the 2
            // prefix bytes are consumed. Example on a little-endian host: 03 00 61 62 63 gives 3
            // bytes and moves the index by 5.
            Int16 byLen = BitConverter.ToInt16(buffer, nStartIndex);
            nStartIndex += 2;
            if (0 >= byLen)
                return true;
            Data = new byte[byLen];
            for (int j = 0; j < byLen; ++j)
            {
                byte temp = buffer[nStartIndex++];
                Data[j] = temp;
            }
            return true;
        }

        public override bool ToStream(ref BetterList<byte> buffer)
        {
            // Null Data writes length 0 and no payload, which FromStream reads back as null.
            byte[] blen = BitConverter.GetBytes((short)(null == Data ? 0 : Data.Length));
            foreach (var b in blen)
            {
                buffer.Add(b);
            }

            if (null != Data)
            {
                foreach (var c in Data)
                {
                    buffer.Add(c);
                }
            }
            return true;
        }

        public override string ToWString()
        {
            return "[CharString]:"+GetStringData();
        }
    }
    // String
    public class CDataWideStr : IDataUnit
    {
        public CDataWideStr() { }

        public string Data { get; set; }

        public override IDataUnit Lerp(IDataUnit other, float fOtherRate)
        {
            return null;
        }
        public override void SerialToXml(ref XmlElement element)
        {
            if (null != Data)
                element.SetAttribute("value", Data);
        }

        public override void DeserialFromXml(XmlElement element)
        {
            // XmlElement.GetAttribute returns an empty string when the attribute is missing, so
            // Data becomes empty rather than null.
            Data = element.GetAttribute("value");
        }
        public override int GetUnitType()
        {
            return (int)enumDataUnitType.DataUnitType_WideString;
        }

		public override string GetStringData()
		{
			return Data.ToString();
		}

		public override int GetBytesSize()
        {
            // Length prefix (2), two bytes per UTF-16 char, and a 2-byte zero terminator; e.g.
            // "ab" gives 2 + 4 + 2 = 8.
            int nLen = (null == Data ? 0 : Data.Length) * 2 + 2 + 2;
            return nLen;
        }

        public override bool FromStream(byte[] buffer, ref int nStartIndex)
        {
            Data = string.Empty;
            // The prefix counts the character bytes plus the terminator, so 2 is subtracted to
            // leave the character bytes alone. Example: prefix 6 for "ab" leaves 4, read as two
            // chars of 2 bytes each.
            Int16 byLen = BitConverter.ToInt16(buffer, nStartIndex);
            nStartIndex += 2;
            byLen -= 2;
            // Empty text still carries its terminator, so the index moves past it before
            // returning, and Data stays empty.
            if (0 >= byLen)
            {
                nStartIndex += 2;
                return true;
            }

            // Each char is one UTF-16 code unit read by BitConverter.ToChar and appended to Data.
            for (int j = 0; j < byLen; j += 2)
            {
                char temp = BitConverter.ToChar(buffer, nStartIndex);
                nStartIndex += 2;
                Data += temp;
            }
            // Skips the 2-byte terminator so that the index ends where GetBytesSize predicts.
            nStartIndex += 2;
            return true;
        }

        public override bool ToStream(ref BetterList<byte> buffer)
        {
            // The written length counts the character bytes plus the 2 terminator bytes but not
            // the prefix itself, which is the inverse of the subtraction in FromStream.
            Int16 byLen = (Int16)((null == Data ? 0 : Data.Length) * 2 + 2);
            byte[] blen = BitConverter.GetBytes(byLen);
            buffer.Add(blen[0]);
            buffer.Add(blen[1]);
            if (null != Data && 0 < Data.Length)
            {
                foreach (var c in Data.ToCharArray())
                {
                    byte[] buf = BitConverter.GetBytes(c);
                    buffer.Add(buf[0]);
                    buffer.Add(buf[1]);
                }
            }
            // Zero terminator, counted both in the prefix and in GetBytesSize.
            buffer.Add(0);
            buffer.Add(0);

            return true;
        }

        public override string ToWString()
        {
            return "[WideStr]:" + Data;
        }
    }

    // Long
    public class CDataLong : IDataUnit
    {
        public CDataLong() { }

        public Int64 Data { get; set; }

        public override IDataUnit Lerp(IDataUnit other, float fOtherRate)
        {
            if (null == other || other.GetUnitType() != GetUnitType())
                return null;
            Int64 nOther = ((CDataLong)other).Data;
            // decimal keeps the full 64-bit difference exact, where a long subtraction could
            // overflow and a double would lose precision above 2^53. Example: 0 to 10 with
            // fOtherRate 0.25 gives 7.5, truncated to 7.
            decimal t = (decimal)Mathf.Clamp01(1.0f - fOtherRate);
            CDataLong res = new CDataLong() { Data = (Int64)(Data + (nOther - (decimal)Data) * t) };
            return res;
            
        }
        public override void SerialToXml(ref XmlElement element)
        {
            element.SetAttribute("value", Data.ToString());
        }

        public override void DeserialFromXml(XmlElement element)
        {
            Data = CMiscHelp.GetXmlElemLong(element, "value", 0);
        }
        public override int GetUnitType()
        {
            return (int)enumDataUnitType.DataUnitType_Long;
        }

		public override string GetStringData()
		{
			return Data.ToString();
		}

		public override int GetBytesSize()
        {
            int size = 8;
            return size;
        }

        public override bool FromStream(byte[] buffer, ref int nStartIndex)
        {
            if (null == buffer)
            {
                return false;
            }
            // 8 bytes in host byte order, matching ToStream and GetBytesSize.
            Data = BitConverter.ToInt64(buffer, nStartIndex);
            nStartIndex += 8;
            return true;
        }

        public override bool ToStream(ref BetterList<byte> buffer)
        {
            Int64 temp = Data;
            byte[] buf = BitConverter.GetBytes(temp);
            foreach (var b in buf)
            {
                buffer.Add(b);
            }
            return true;
        }

        public override string ToWString()
        {
            return "[Long]:" + Data.ToString();
        }
    }

    // Vector3
    public class CDataVector : IDataUnit
    {
        /// <summary>
        /// Backing field, so that FromStream can set x, y and z one at a time; a member of a struct
        /// returned by the Data property cannot be assigned.
        /// </summary>
        private Vector3 _Value;

        public CDataVector()
        {
            _Value = new Vector3(0, 0, 0);
        }

        public override IDataUnit Lerp(IDataUnit other, float fOtherRate)
        {
            if (null == other || other.GetUnitType() != GetUnitType())
                return null;
            CDataVector res = new CDataVector();
            // Each axis is blended on its own with the same t = 1 - fOtherRate and the same
            // Mathf.Lerp clamping.
            res.Data = new Vector3()
            {
                x = Mathf.Lerp(Data.x, ((CDataVector)other).Data.x, 1.0f - fOtherRate),
                y = Mathf.Lerp(Data.y, ((CDataVector)other).Data.y, 1.0f - fOtherRate),
                z = Mathf.Lerp(Data.z, ((CDataVector)other).Data.z, 1.0f - fOtherRate)
            };
            return res;
        }

        public override void SerialToXml(ref XmlElement element)
        {
            element.SetAttribute("x", Data.x.ToString());
            element.SetAttribute("y", Data.y.ToString());
            element.SetAttribute("z", Data.z.ToString());
        }

        public override void DeserialFromXml(XmlElement element)
        {
            // Missing axes load as 0.
            Data = new Vector3()
            {
                x = CMiscHelp.GetXmlElemFloat(element, "x", 0),
                y = CMiscHelp.GetXmlElemFloat(element, "y", 0),
                z = CMiscHelp.GetXmlElemFloat(element, "z", 0)
            };
        }

        public Vector3 Data
        {
            get { return _Value; }
            set { _Value = value; }
        }
        public override int GetUnitType()
        {
            return (int)enumDataUnitType.DataUnitType_Vector;
        }

		public override string GetStringData()
		{
			return Data.ToString();
		}

		public override int GetBytesSize()
        {
            // Three 4-byte floats in x, y, z order.
            int size = 12;
            return size;
        }
        public override bool FromStream(byte[] buffer, ref int nStartIndex)
        {
            if (null == buffer)
            {
                return false;
            }

            _Value.x = BitConverter.ToSingle(buffer, nStartIndex);
            nStartIndex += 4;
            _Value.y = BitConverter.ToSingle(buffer, nStartIndex);
            nStartIndex += 4;
            _Value.z = BitConverter.ToSingle(buffer, nStartIndex);
            nStartIndex += 4;

            return true;
        }



        public override bool ToStream(ref BetterList<byte> buffer)
        {
            byte[] buf = BitConverter.GetBytes(Data.x);
            for (int i = 0; i < buf.Length; ++i)
            {
                buffer.Add(buf[i]);
            }
            byte[] buf1 = BitConverter.GetBytes(Data.y);
            for (int i = 0; i < buf1.Length; ++i)
            {
                buffer.Add(buf1[i]);
            }
            byte[] buf2 = BitConverter.GetBytes(Data.z);
            for (int i = 0; i < buf2.Length; ++i)
            {
                buffer.Add(buf2[i]);
            }
            return true;
        }

        public override string ToWString()
        {
            return "[Vector]:"+"x:"+Data.x.ToString()+",y:"+Data.y.ToString()+",z:"+Data.z.ToString();
        }
    }

    // Quaternion
    public class CDataQuaternion : IDataUnit
    {
        private Quaternion _Value;

        public CDataQuaternion()
        {
            // Starts as identity, but DeserialFromXml sets every missing component, w included, to
            // 0.
            _Value = Quaternion.identity;
        }
        public override IDataUnit Lerp(IDataUnit other, float fOtherRate)
        {
            if (null == other || other.GetUnitType() != GetUnitType())
                return null;
            CDataQuaternion res = new CDataQuaternion();
            // Unity's Quaternion.Lerp clamps t and normalizes the result, so the blend is a unit
            // rotation rather than a raw mix of components.
            Quaternion tmpVal = Quaternion.Lerp(Data, ((CDataQuaternion)other).Data, 1.0f - fOtherRate);
            res.Data = tmpVal;
            return res;
        }

        public override void SerialToXml(ref XmlElement element)
        {
            element.SetAttribute("x", Data.x.ToString());
            element.SetAttribute("y", Data.y.ToString());
            element.SetAttribute("z", Data.z.ToString());
            element.SetAttribute("w", Data.w.ToString());
        }

        public override void DeserialFromXml(XmlElement element)
        {
            Data = new Quaternion()
            {
                x = CMiscHelp.GetXmlElemFloat(element, "x", 0),
                y = CMiscHelp.GetXmlElemFloat(element, "y", 0),
                z = CMiscHelp.GetXmlElemFloat(element, "z", 0),
                w = CMiscHelp.GetXmlElemFloat(element, "w", 0)
            };
        }


        public Quaternion Data
        {
            get { return _Value; }
            set { _Value = value; }
        }
        public override int GetUnitType()
        {
            return (int)enumDataUnitType.DataUnitType_Quaternion;
        }

		public override string GetStringData()
		{
			return Data.ToString();
		}

		public override int GetBytesSize()
        {
            // Four 4-byte floats in x, y, z, w order.
            int size = 16;
            return size;
        }

        public override bool FromStream(byte[] buffer, ref int nStartIndex)
        {
            if (null == buffer)
            {
                return false;
            }

            // Written through _Value for the same reason as in CDataVector.
            _Value.x = BitConverter.ToSingle(buffer, nStartIndex);
            nStartIndex += 4;
            _Value.y = BitConverter.ToSingle(buffer, nStartIndex);
            nStartIndex += 4;
            _Value.z = BitConverter.ToSingle(buffer, nStartIndex);
            nStartIndex += 4;
            _Value.w = BitConverter.ToSingle(buffer, nStartIndex);
            nStartIndex += 4;

            return true;
        }

        public override bool ToStream(ref BetterList<byte> buffer)
        {
            byte[] buf = BitConverter.GetBytes(Data.x);
            for (int i = 0; i < buf.Length; ++i)
            {
                buffer.Add(buf[i]);
            }

            byte[] buf1 = BitConverter.GetBytes(Data.y);
            for (int i = 0; i < buf1.Length; ++i)
            {
                buffer.Add(buf1[i]);
            }

            byte[] buf2 = BitConverter.GetBytes(Data.z);
            for (int i = 0; i < buf2.Length; ++i)
            {
                buffer.Add(buf2[i]);
            }

            byte[] buf3 = BitConverter.GetBytes(Data.w);
            for (int i = 0; i < buf3.Length; ++i)
            {
                buffer.Add(buf3[i]);
            }
            return true;
        }

        public override string ToWString()
        {
            return "Quaternion:" + Data.x + "," + Data.y + "," + Data.z + "," + Data.w;
        }
    }
}
