
/*
 * Server reply to a relink, sent under SERVER_ITEM_RELINK; its body is a single int popped into
 * m_SceneType.
 */
namespace ZaldaDor.Net.Protocol
{
    public class SMsgRelink : INetMsgBaseS2C
    {
        public int m_SceneType;

        public SMsgRelink()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_ITEM_RELINK;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            Help.Pop(buffer, ref nStart, ref m_SceneType);
        }
    }
}
