/*
 * Server message for a property change on one item. Deserial pops the int item id, then copies the
 * bytes from nStart up to len into m_PropBuf, or sets m_PropBuf to null when none remain.
 */
using System.Security.Cryptography;


namespace ZaldaDor.Net.Protocol
{
    public class SMsgItemPropertyChange : INetMsgBaseS2C
    {
        public int m_nItemServerID;
        public byte[] m_PropBuf;

        public SMsgItemPropertyChange()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_ITEM_PROPERTY;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            int _oldNstart = nStart;

            Help.Pop(buffer, ref nStart, ref m_nItemServerID);

            // len is the end offset in buffer, so len - nStart is the count of property bytes
            // after the id.
            int nPropBufLen = len - nStart;
            if (0 < nPropBufLen)
            {
                m_PropBuf = new byte[nPropBufLen];
                for (int i = 0; i < nPropBufLen; ++i)
                    m_PropBuf[i] = buffer[i + nStart];
            }
            else
            {
                m_PropBuf = null;
            }
        }
    }
}
