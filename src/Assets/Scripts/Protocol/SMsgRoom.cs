
/*
 * Server replies for room handling: paged room and marriage lists, plus int result codes for
 * creating a room and for entering a normal or marriage room. The list messages pop three or four
 * int headers and then one fixed sequence of fields per entry, writing by ref straight into the
 * struct array elements. The per-entry pop order is the wire layout. The two list parsers handle
 * an empty page differently: SMsgRoomList leaves arrRoomInfo unassigned, while SMsgMarryList
 * allocates a zero-length array.
 */
namespace ZaldaDor.Net.Protocol
{
    public class SMsgRoomList : INetMsgBaseS2C
    {
        public struct RoomInfo
        {
            public int _nRoomId;
            public string _strRoomName;
            public int _nRoomState;
            public int _nMaleNum;
            public int _nFemaleNum;
            public int _nIsLocked;
            public int _nSongLv;
            public int _nPlayMode;
            public int _nKeyMode;
            public int _topLeftTime;
        }
        public int nTotalPage;
        public int nCurPage;
        public int nRoomNum;
        public RoomInfo[] arrRoomInfo;

        public SMsgRoomList()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_ROOM_LIST;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            Help.Pop(buffer, ref nStart, ref nTotalPage);
            Help.Pop(buffer, ref nStart, ref nCurPage);
            // nRoomNum is the number of entries on this page and sets both the array size and the
            // loop count.
            Help.Pop(buffer, ref nStart, ref nRoomNum);

            // Returning before allocation means arrRoomInfo stays null on a newly created message
            // when the page is empty, so readers should check nRoomNum before indexing. A negative
            // count passes this check and makes the allocation below throw OverflowException.
            if (nRoomNum == 0)
            {
                return;
            }

            arrRoomInfo = new RoomInfo[nRoomNum];
            for (int i = 0; i < nRoomNum; ++i)
            {
                // Popping by ref into arrRoomInfo[i] writes directly into the array element. The
                // room name is the only string in each entry. Example: with nRoomNum 3 the loop
                // pops ten values per entry, thirty in all.
                Help.Pop(buffer, ref nStart, ref arrRoomInfo[i]._nRoomId);
                Help.Pop(buffer, ref nStart, ref arrRoomInfo[i]._strRoomName);
                Help.Pop(buffer, ref nStart, ref arrRoomInfo[i]._nRoomState);
                Help.Pop(buffer, ref nStart, ref arrRoomInfo[i]._nMaleNum);
                Help.Pop(buffer, ref nStart, ref arrRoomInfo[i]._nFemaleNum);
                Help.Pop(buffer, ref nStart, ref arrRoomInfo[i]._nIsLocked);
                Help.Pop(buffer, ref nStart, ref arrRoomInfo[i]._nSongLv);
                Help.Pop(buffer, ref nStart, ref arrRoomInfo[i]._nPlayMode);
                Help.Pop(buffer, ref nStart, ref arrRoomInfo[i]._nKeyMode);
                Help.Pop(buffer, ref nStart, ref arrRoomInfo[i]._topLeftTime);
            }
        }
    }

    public class SMsgMarryList : INetMsgBaseS2C
    {
        /// <summary>
        /// Room data comes first, followed by two participant blocks of id, name, sex, photo and
        /// vip, all popped in exactly this declaration order.
        /// </summary>
        public struct MarryInfo
        {
            public int roomId;
            public string roomName;
            public int roomState;
            public int pwd;
            public int createTime;
            public int leftTime;
            public int lookCur;
            public int lookMax;

            public long userId1;
            public string userName1;
            public int sex1;
            public long userPhoto1;
            public int vip1;

            public long userId2;
            public string userName2;
            public int sex2;
            public long userPhoto2;
            public int vip2;
        }
        public int nTotalPage;
        public int nCurPage;
        public int nRoomNum;
        public int nParamNum;
        public MarryInfo[] arrMarryInfo;

        public SMsgMarryList()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_MARRYLIST;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            Help.Pop(buffer, ref nStart, ref nTotalPage);
            Help.Pop(buffer, ref nStart, ref nCurPage);
            Help.Pop(buffer, ref nStart, ref nRoomNum);
            Help.Pop(buffer, ref nStart, ref nParamNum);
            // The array is allocated before the zero check, so an empty page yields a zero-length
            // array rather than null. A negative count throws OverflowException here.
            arrMarryInfo = new MarryInfo[nRoomNum];
            if (nRoomNum == 0)
            {
                return;
            }

            for (int i = 0; i < nRoomNum; ++i)
            {
                Help.Pop(buffer, ref nStart, ref arrMarryInfo[i].roomId);
                Help.Pop(buffer, ref nStart, ref arrMarryInfo[i].roomName);
                Help.Pop(buffer, ref nStart, ref arrMarryInfo[i].roomState);
                Help.Pop(buffer, ref nStart, ref arrMarryInfo[i].pwd);
                Help.Pop(buffer, ref nStart, ref arrMarryInfo[i].createTime);
                Help.Pop(buffer, ref nStart, ref arrMarryInfo[i].leftTime);
                Help.Pop(buffer, ref nStart, ref arrMarryInfo[i].lookCur);
                Help.Pop(buffer, ref nStart, ref arrMarryInfo[i].lookMax);
                // The userId and userPhoto fields are longs, so those pops read long values while
                // the other fields are ints or strings.
                Help.Pop(buffer, ref nStart, ref arrMarryInfo[i].userId1);
                Help.Pop(buffer, ref nStart, ref arrMarryInfo[i].userName1);
                Help.Pop(buffer, ref nStart, ref arrMarryInfo[i].sex1);
                Help.Pop(buffer, ref nStart, ref arrMarryInfo[i].userPhoto1);
                Help.Pop(buffer, ref nStart, ref arrMarryInfo[i].vip1);
                Help.Pop(buffer, ref nStart, ref arrMarryInfo[i].userId2);
                Help.Pop(buffer, ref nStart, ref arrMarryInfo[i].userName2);
                Help.Pop(buffer, ref nStart, ref arrMarryInfo[i].sex2);
                Help.Pop(buffer, ref nStart, ref arrMarryInfo[i].userPhoto2);
                Help.Pop(buffer, ref nStart, ref arrMarryInfo[i].vip2);
            }
        }
    }
    /// <summary>
    /// SMsgCreateRoom, SMsgEntryRoom and SMsgEntryMARRYRoom each carry one int result and differ
    /// only in message id.
    /// </summary>
    public class SMsgCreateRoom : INetMsgBaseS2C
    {
        public int nResult;

        public SMsgCreateRoom()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_CREATE_ROOM;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            Help.Pop(buffer, ref nStart, ref nResult);
        }
    }

    public class SMsgEntryRoom : INetMsgBaseS2C
    {
        public int nResult;

        public SMsgEntryRoom()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_ENTRY_ROOM;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            Help.Pop(buffer, ref nStart, ref nResult);
        }
    }

    public class SMsgEntryMARRYRoom : INetMsgBaseS2C
    {
        public int nResult;

        public SMsgEntryMARRYRoom()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_ENTRY_MARRYROOM;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            Help.Pop(buffer, ref nStart, ref nResult);
        }
    }
}
