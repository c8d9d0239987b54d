/*
 * Decodes two server-to-client replies from a byte buffer and declares a third reply that has no
 * payload. Each class reports its message ID through GetS2CMsgID. Deserial fills the public fields
 * by calling Help.Pop, and each Pop advances nStart, so the order of the Pop calls is the wire
 * layout. Both decoders read a leading result byte first and stop early on one result value, which
 * leaves the later fields at their defaults.
 */
using System;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Net.Protocol;

namespace ZaldaDor.Net.Protocol
{
    public class SMsgRoomInfo : INetMsgBaseS2C
    {
        public SMsgRoomInfo()
        {
        }

        /// <summary>
        /// One entry per room member, filled in field order by the member loop of Deserial; _nVipLv
        /// is never read from the stream.
        /// </summary>
        public struct MemberInfo
        {
            public Int64 _nUserId;
            public string _strNickName;
            public int _nSex;
            public int _nLv;
            public int _nVipLv;
            public int _nMemberLV;
        }

        public Byte nResult;
        public long nOwnerId;
        public int nRoomType;
        public int nRoomId;
        public string strRoomName;
        public int nRoomState;
        public int nMaleNum;
        public int nFemaleNum;
        public int nNeedPwd;
        public int nPlayMode;

        public int nMusicId;
        public int nMusicLevel;
        public int nRandomRange;
        public int nKeyMode;

        public MemberInfo[] arrInfo;

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_ROOM_INFO;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            Help.Pop(buffer, ref nStart, ref this.nResult);
            // A result of 1 ends decoding here, so every later field keeps its default and arrInfo
            // stays null.
            if (1 == this.nResult)
            {
                return;
            }

            Help.Pop(buffer, ref nStart, ref this.nOwnerId);
            Help.Pop(buffer, ref nStart, ref this.nRoomType);
            Help.Pop(buffer, ref nStart, ref this.nRoomId);
            Help.Pop(buffer, ref nStart, ref this.strRoomName, 32);
            Help.Pop(buffer, ref nStart, ref this.nRoomState);
            Help.Pop(buffer, ref nStart, ref this.nMaleNum);
            Help.Pop(buffer, ref nStart, ref this.nFemaleNum);
            Help.Pop(buffer, ref nStart, ref this.nNeedPwd);
            Help.Pop(buffer, ref nStart, ref this.nPlayMode);
            Help.Pop(buffer, ref nStart, ref this.nMusicId);
            Help.Pop(buffer, ref nStart, ref this.nMusicLevel);
            #region 削掉2个等级
            // A level from the server outside 0..2 is pinned to the nearest bound, e.g. 4 becomes
            // 2 and -1 becomes 0.
            nMusicLevel = UnityEngine.Mathf.Clamp(nMusicLevel, 0, 2);
            #endregion
            Help.Pop(buffer, ref nStart, ref this.nRandomRange);
            Help.Pop(buffer, ref nStart, ref this.nKeyMode);

            int nRemain = buffer.Length - nStart;
            // Summed as long so that two large int counts cannot overflow; the member count is
            // male plus female.
            long nMemberCount = (long)this.nMaleNum + this.nFemaleNum;
            // A negative count, or one larger than the bytes left after nStart, gives an empty
            // array instead of an allocation of that size. The remaining bytes are measured
            // against buffer.Length, not len. Example: 3 male and 2 female with 40 bytes left
            // passes; with 4 bytes left it fails.
            if (this.nMaleNum < 0 || this.nFemaleNum < 0 || nMemberCount > nRemain)
            {
                this.arrInfo = new MemberInfo[0];
                return;
            }

            this.arrInfo = new MemberInfo[nMemberCount];
            for (int i = 0; i < this.arrInfo.Length; ++i)
            {
                Help.Pop(buffer, ref nStart, ref this.arrInfo[i]._nUserId);
                Help.Pop(buffer, ref nStart, ref this.arrInfo[i]._strNickName);
                Help.Pop(buffer, ref nStart, ref this.arrInfo[i]._nSex);
                Help.Pop(buffer, ref nStart, ref this.arrInfo[i]._nLv);
                // VIP level is not on the wire for members, so it is set to 0 and the next Pop
                // reads the member level.
                this.arrInfo[i]._nVipLv = 0;
                Help.Pop(buffer, ref nStart, ref this.arrInfo[i]._nMemberLV);
            }
        }
    }

    public class SMsgActivationCode : INetMsgBaseS2C
    {
        public SMsgActivationCode()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_ACTIVATION_CODE;
        }
    }

    public class SMsgCheckNameResult : INetMsgBaseS2C
    {
        public SMsgCheckNameResult()
        {
        }

        public Byte result;
        public string new_name;

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_Check_Name;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            Help.Pop(buffer, ref nStart, ref result);
            // Unlike SMsgRoomInfo, here 0 means the name follows; any other result leaves new_name
            // null.
            if (0 != this.result)
            {
                return;
            }

            Help.Pop(buffer, ref nStart, ref new_name);
        }
    }
}
