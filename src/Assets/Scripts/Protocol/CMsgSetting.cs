/*
 * Client request that sends a candidate role name under CLIENT_Check_Name, pushed with a constant
 * length argument of 32 after the base fields.
 */
using System.Xml.Serialization;


namespace ZaldaDor.Net.Protocol
{
    public class CMsgCheckName : INetMsgBaseC2S
    {
        public string _newName;

        public CMsgCheckName()
        {
        }

        public override enumC2S GetC2SMsgID()
        {
            return enumC2S.CLIENT_Check_Name;
        }

        public override void Serial(ref BetterList<byte> buffer)
        {
            base.Serial(ref buffer);
            Help.Push(ref buffer, _newName, 32);
        }
    }
}
