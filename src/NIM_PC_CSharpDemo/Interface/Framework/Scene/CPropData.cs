/*
 * Stores one network property value as a type code plus raw bytes. Each constructor takes a typed
 * value and fills the buffer with BitConverter. The typed getters read it back from offset 0, and
 * GetValue picks the getter by the stored type to give a display string. Each setter checks the
 * type code it expects before replacing the buffer, so a value keeps its type for life. Compare
 * and Copy work on type and bytes alone. Strings are stored as two bytes per char.
 */
using System;
using System.Text;

using UnityEngine;

namespace ZaldaDor.Framework.Scene
{
    public class CPropData
    {
        /// <summary>
        /// Raw bytes of the value; null for an empty or null string.
        /// </summary>
        protected byte[] m_buffer;
        /// <summary>
        /// Type code; the setters expect 0 byte, 1 short, 2 int, 3 float, 5 wide string, 6 long, 7
        /// double.
        /// </summary>
        protected int m_nType;
        
        public CPropData()
        {

        }
        public CPropData(int type, byte val)
        {
            m_buffer = new byte[1];
            m_nType = type;
            // The byte is widened to Int16, so the buffer ends up two bytes long; GetByte returns
            // element 0, the low-order byte on little-endian platforms.
            m_buffer = BitConverter.GetBytes((Int16)val);
        }
        public CPropData(int type, Int16 val)
        {
            m_buffer = new byte[2];
            m_nType = type;
            m_buffer = BitConverter.GetBytes(val);
        }
        public CPropData(int type, int val)
        {
            m_buffer = new byte[4];
            m_nType = type;
            m_buffer = BitConverter.GetBytes(val);
        }
        public CPropData(int type, float val)
        {
            m_buffer = new byte[4];
            m_nType = type;
            m_buffer = BitConverter.GetBytes(val);
        }
        public CPropData(int type, Int64 val)
        {
            m_buffer = new byte[8];
            m_nType = type;
            m_buffer = BitConverter.GetBytes(val);
        }
        public CPropData(int type, double val)
        {
            m_buffer = new byte[8];
            m_nType = type;
            m_buffer = BitConverter.GetBytes(val);
        }

        /// <summary>
        /// Each char becomes its two BitConverter bytes in order, so "ab" gives a 4-byte buffer; a
        /// null or empty string leaves the buffer null.
        /// </summary>
        public CPropData(int type, string  val)
        {
            if (null == val || val.Length == 0)
            {
                m_buffer = null;
            }
            else
            {
                m_buffer = new byte[val.Length*2];
                char[] buf = val.ToCharArray();
                for (int i = 0; i < buf.Length; i++)
                {
                    byte[] ch =  BitConverter.GetBytes(buf[i]);
                    m_buffer[2 * i] = ch[0];
                    m_buffer[2 * i + 1] = ch[1];
                }
            }
            m_nType = type;
        }

        public emUnitType GetUnitType()
        {
            return (emUnitType)m_nType;
        }
        /// <summary>
        /// Type codes not in the switch give an empty string.
        /// </summary>
        public string GetValue()
        {
            emUnitType emType = (emUnitType)m_nType;
            switch (emType)
            {
                case emUnitType.UNIT_TYPE_BYTE:
                    return GetByte().ToString();
                case emUnitType.UNIT_TYPE_WORD:
                    return GetShort().ToString();
                case emUnitType.UNIT_TYPE_DWORD:
                    return GetInt().ToString();
                case emUnitType.UNIT_TYPE_FLOAT:
                    return GetFloat().ToString();
                case emUnitType.UNIT_TYPE_DOUBLE:
                    return GetDouble().ToString();
                case emUnitType.UNIT_TYPE_LONG:
                    return GetLong().ToString();
                case emUnitType.UNIT_TYPE_WIDESTR:
                    return GetWideStr();
            }
            return string.Empty;
        }

        /// <summary>
        /// Values match only if type, length and every byte agree; two values whose buffers are
        /// both null or empty count as equal.
        /// </summary>
        public bool Compare(CPropData other)
        {
            if (null == other)
            {
                return false;
            }
            if (m_nType != other.m_nType)
            {
                return false;
            }
            int thisCount = (null != m_buffer) ? m_buffer.Length : 0;
            int otherCount = (null != other.m_buffer) ? other.m_buffer.Length : 0;
            if (thisCount != otherCount)
            {
                return false;
            }
            if (0 == thisCount)
            {
                return true;
            }
            for (int i = 0; i < thisCount; i++)
            {
                if (m_buffer[i] != other.m_buffer[i])
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Each setter logs and returns false on a type mismatch, leaving the buffer unchanged.
        /// </summary>
        public bool SetByte(byte val)
        {
            if (0 != m_nType)
            {
                Debug.Log("SetByte type error!");
                CRoot.GetInstance().GetLogService().LogFile("SetByte type error!");
                return false;
            }
            m_buffer = BitConverter.GetBytes((Int16)val);
            return true;
        }
        public bool SetShort(Int16 val)
        {
            if (1 != m_nType)
            {
                Debug.Log("SetShort type error!");
                CRoot.GetInstance().GetLogService().LogFile("SetShort type error!");
                return false;
            }
            m_buffer = BitConverter.GetBytes(val);
            return true;
        }
        public bool SetInt(int val)
        {
            if (2 != m_nType)
            {
                Debug.Log("SetInt type error!");
                CRoot.GetInstance().GetLogService().LogFile("SetInt type error!");
                return false;
            }
            m_buffer = BitConverter.GetBytes(val);
            return true;
        }
        public bool SetFloat(float val)
        {
            if (3 != m_nType)
            {
                Debug.Log("SetFloat type error!");
                CRoot.GetInstance().GetLogService().LogFile("SetFloat type error!");
                return false;
            }
            m_buffer = BitConverter.GetBytes(val);
            return true;
        }

        public bool SetLong(long val)
        {
            if (6 != m_nType)
            {
                CRoot.GetInstance().GetLogService().LogFile("SetLong type error!");
                return false;
            }
            m_buffer = BitConverter.GetBytes(val);
            return true;
        }

        /// <summary>
        /// val must not be null, since its Length is read; an empty string gives a zero-length
        /// buffer, which GetWideStr reads as empty.
        /// </summary>
        public bool SetWideStr(string val)
        {
            if (5 != m_nType)
            {
                Debug.Log("SetWideStr type error!");
                CRoot.GetInstance().GetLogService().LogFile("SetWideStr type error!");
                return false;
            }
            m_buffer = new byte[val.Length * 2];
            char[] buf = val.ToCharArray();
            for (int i = 0; i < buf.Length; i++)
            {
                byte[] ch = BitConverter.GetBytes(buf[i]);
                m_buffer[2 * i] = ch[0];
                m_buffer[2 * i + 1] = ch[1];
            }
            return true;
        }

        public bool SetDouble(double val)
        {
            if (7 != m_nType)
            {
                Debug.Log("SetDouble type error!");
                CRoot.GetInstance().GetLogService().LogFile("SetDouble type error!");
                return false;
            }
            m_buffer = BitConverter.GetBytes(val);
            return true;
        }

        /// <summary>
        /// The getters read from offset 0 and need a buffer long enough for their type;
        /// BitConverter throws otherwise.
        /// </summary>
        public byte GetByte()
        {
            return m_buffer[0];
        }
        public Int16 GetShort()
        {
            return BitConverter.ToInt16(m_buffer, 0);
        }
        public int GetInt()
        {
            return BitConverter.ToInt32(m_buffer, 0);
        }
        public float GetFloat()
        {
            return BitConverter.ToSingle(m_buffer, 0);
        }
        public Int64 GetLong()
        {
            return BitConverter.ToInt64(m_buffer, 0);
        }
        public double GetDouble()
        {
            return BitConverter.ToDouble(m_buffer, 0);
        }
        public string GetWideStr()
        {
            if (null == m_buffer || 0 == m_buffer.Length)
            {
                return string.Empty;
            }
            string str = string.Empty;
            // Reads the buffer two bytes at a time, the reverse of the string encoding, e.g. 4
            // bytes give two chars.
            for (int i = 0; i < m_buffer.Length; i = i + 2)
            {
                char ch = BitConverter.ToChar(m_buffer, i);
                str = str + ch;
            }
            return str;
        }

        /// <summary>
        /// Writes a separate copy of the buffer into the existing target, so later changes to one
        /// object's bytes do not affect the other; the type code is copied too.
        /// </summary>
        public void Copy(ref CPropData other)
        {
            other.m_nType = m_nType;
            if (null == m_buffer)
            {
                other.m_buffer = null;
            }
            else
            {
                other.m_buffer = new byte[m_buffer.Length];
                System.Buffer.BlockCopy(m_buffer, 0, other.m_buffer, 0, m_buffer.Length);
            }
        }

        /// <summary>
        /// Replaces the buffer with nLen bytes taken from buffer at nStart without touching the
        /// type code, so the caller must supply bytes that match it.
        /// </summary>
        public void ForceUgly(byte[] buffer, int nStart, int nLen)
        {
            m_buffer = new byte[nLen];
            System.Buffer.BlockCopy(buffer, nStart, m_buffer, 0, nLen);
        }
    }
}
