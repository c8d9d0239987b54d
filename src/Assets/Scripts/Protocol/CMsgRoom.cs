/*
 * Client-to-server messages for the room flow: a heartbeat, paged room and marriage-list queries,
 * and creating, entering and searching rooms. Each class reports a fixed enumC2S id. Serial calls
 * base.Serial and then pushes its own fields with Help.Push in the order written, which is the
 * layout the server reads. String fields such as roomName and password are pushed with their own
 * Length, so they must hold non-null values before Serial is called.
 */
using System.Xml.Serialization;


namespace ZaldaDor.Net.Protocol
{
    /// <summary>
    /// Heartbeat with no body; Serial writes only what the base class writes.
    /// </summary>
    public class CMsgBeatHeart : INetMsgBaseC2S
    {
        public CMsgBeatHeart()
        {
        }

        public override enumC2S GetC2SMsgID()
        {
            return enumC2S.CLIENT_BEAT_HEART;
        }

        public override void Serial(ref BetterList<byte> buffer)
        {
            base.Serial(ref buffer);
        }
    }

    public class CMsgRequestRoomList : INetMsgBaseC2S
    {
        public int nSelectFlag;
        public int nRoomType;
        public int nPage;

        public CMsgRequestRoomList()
        {
        }

        public override enumC2S GetC2SMsgID()
        {
            return enumC2S.CLIENT_ROOM_LIST;
        }

        public override void Serial(ref BetterList<byte> buffer)
        {
            base.Serial(ref buffer);
            // Three ints in this order: select flag, room type, then page.
            Help.Push(ref buffer, nSelectFlag);
            Help.Push(ref buffer, nRoomType);
            Help.Push(ref buffer, nPage);
        }
    }

    public class CMsgRequestMarryList : INetMsgBaseC2S
    {
        public int nSelectType;
        public int nPage;

        public CMsgRequestMarryList()
        {
        }

        public override enumC2S GetC2SMsgID()
        {
            return enumC2S.CLIENT_QUERY_MARRYLIST;
        }

        public override void Serial(ref BetterList<byte> buffer)
        {
            base.Serial(ref buffer);
            // Selection type first, then page, both as ints.
            Help.Push(ref buffer, nSelectType);
            Help.Push(ref buffer, nPage);
        }
    }

    public class CMsgCreateRoom : INetMsgBaseC2S
    {
        public int nSceneModel;
        public int nRoomType;
        public string roomName;
        public string password;
        public int nItemID;

        public CMsgCreateRoom()
        {
        }

        public override enumC2S GetC2SMsgID()
        {
            return enumC2S.CLIENT_CREATE_ROOM;
        }

        public override void Serial(ref BetterList<byte> buffer)
        {
            base.Serial(ref buffer);
            Help.Push(ref buffer, nSceneModel);
            Help.Push(ref buffer, nRoomType);
            // nItemID is pushed before the two strings even though it is declared after them, so
            // the wire order is scene model, room type, item id, name, password.
            Help.Push(ref buffer, nItemID);
            // An empty name or password gives a length argument of zero, while a null one throws
            // NullReferenceException on .Length.
            Help.Push(ref buffer, roomName, roomName.Length);
            Help.Push(ref buffer, password, password.Length);
        }
    }

    public class CMsgEntryRoom : INetMsgBaseC2S
    {
        public int nEntryType;
        public int nRoomType;
        public int nRoomId;
        public string password;

        public CMsgEntryRoom()
        {
        }

        public override enumC2S GetC2SMsgID()
        {
            return enumC2S.CLIENT_ENTRY_ROOM;
        }

        public override void Serial(ref BetterList<byte> buffer)
        {
            base.Serial(ref buffer);
            Help.Push(ref buffer, nEntryType);
            Help.Push(ref buffer, nRoomType);
            Help.Push(ref buffer, nRoomId);
            // The password follows the three ints and uses its own Length, so it must be non-null
            // even when the room has no password.
            Help.Push(ref buffer, password, password.Length);

        }
    }

    /// <summary>
    /// Same three ints as CMsgEntryRoom but with no password, sent under CLIENT_ENTRY_MARRYROOM.
    /// </summary>
    public class CMsgEntryMarryRoom : INetMsgBaseC2S
    {
        public int nEntryType;
        public int nRoomType;
        public int nRoomId;

        public CMsgEntryMarryRoom()
        {
        }

        public override enumC2S GetC2SMsgID()
        {
            return enumC2S.CLIENT_ENTRY_MARRYROOM;
        }

        public override void Serial(ref BetterList<byte> buffer)
        {
            base.Serial(ref buffer);
            Help.Push(ref buffer, nEntryType);
            Help.Push(ref buffer, nRoomType);
            Help.Push(ref buffer, nRoomId);
        }
    }

    public class CMsgSearchRoom : INetMsgBaseC2S
    {
        public int nRoomId;
        public int nRoomType;

        public CMsgSearchRoom()
        {
        }

        public override enumC2S GetC2SMsgID()
        {
            return enumC2S.CLIENT_QUERY_ROOM_INFO;
        }

        public override void Serial(ref BetterList<byte> buffer)
        {
            base.Serial(ref buffer);
            // Room id is pushed before room type here, the reverse of their order in
            // CMsgEntryRoom.
            Help.Push(ref buffer, nRoomId);
            Help.Push(ref buffer, nRoomType);
        }
    }
}
