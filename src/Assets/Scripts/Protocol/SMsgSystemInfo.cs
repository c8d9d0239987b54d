
/*
 * Server system notice. Deserial pops a short info type, a content string and a byte parameter
 * count. Each parameter is then read as a one-byte type tag followed by a typed value, which
 * CDataArray builds and turns into a string.
 */
namespace ZaldaDor.Net.Protocol
{
    public class SMsgSystemInfo : INetMsgBaseS2C
    {
        public short m_InfoType;
        public string m_InfoContent;

        public byte m_ParamCount;
        public string[] m_Params;

        public SMsgSystemInfo()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_SYSTEM_INFO;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            Help.Pop(buffer, ref nStart, ref m_InfoType);
            Help.Pop(buffer, ref nStart, ref m_InfoContent);
            // The count is a byte, so a notice carries at most 255 parameters.
            Help.Pop(buffer, ref nStart, ref m_ParamCount);

            if (m_ParamCount > 0)
            {
                m_Params = new string[m_ParamCount];
                for (int i = 0; i < m_ParamCount; ++i)
                {
                    // The tag is read straight from buffer and nStart is advanced by hand rather
                    // than through Help.Pop.
                    int type = buffer[nStart++];	//param type

                    IDataUnit pParam = CDataArray.CreateUnitByType(type);
                    // An unknown type stops parsing and discards every parameter read so far,
                    // leaving m_ParamCount at 0 and m_Params null.
                    if (pParam == null)
                    {
                        m_ParamCount = 0;
                        m_Params = null;
                        return;
                    }

                    // nStart goes by ref, so the next tag is read from wherever FromStream leaves
                    // it.
                    pParam.FromStream(buffer, ref nStart);
                    m_Params[i] = pParam.GetStringData();
                }
            }
            else
            {
                m_Params = null;
            }
        }
    }
}
