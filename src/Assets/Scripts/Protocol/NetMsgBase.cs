/*
 * Base class and factory for server-to-client messages. DeserialFromServer reads a short message
 * id from the received buffer. Create_S2C maps that id to a new instance of the matching class,
 * and the instance's Deserial override parses the rest into its public fields. Subclasses supply
 * GetS2CMsgID and usually override Deserial; the default Deserial reads nothing.
 */
using System.Xml.Serialization;


namespace ZaldaDor.Net.Protocol
{
    public abstract class INetMsgBaseS2C
    {
        public abstract enumS2C GetS2CMsgID();

        #region structure
        protected INetMsgBaseS2C() { }
        #endregion

        #region create param

        /// <summary>
        /// Casts the raw id to enumS2C and returns a new message of the matching type. Ids without
        /// a case here, including values outside the enum, reach default and yield null. A new
        /// server message needs both a subclass and a case in this switch before it can be parsed.
        /// </summary>
        public static INetMsgBaseS2C Create_S2C(short msgID)
        {
            switch ((enumS2C)msgID)
            {
                case enumS2C.SERVER_CUSTOM:
                    return new SMsgCustom();
                case enumS2C.SERVER_VALID_ACC:
                    return new SMsgAcc();
                case enumS2C.SERVER_LOGIN:
                    return new SMsgLogin();
                case enumS2C.SERVER_LOGIN_LOBBY:
                    return new SMsgLoginLobby();
                case enumS2C.SERVER_ERROR_CODE:
                    return new SMsgErrorCode();
                case enumS2C.SERVER_ROLE_AVATAR:
                    return new SMsgRoleAvatar();
                case enumS2C.SERVER_PROPERTY_TABLE:
                    return new SMsgPropertyTable();
                case enumS2C.SERVER_ENTRY_SCENE:
                    return new SMsgEntryScene();
                case enumS2C.SERVER_SCENE_PROPERTY:
                    return new SMsgSceneProperty();
                case enumS2C.SERVER_ADD_OBJECT:
                    return new SMsgAddObj();
                case enumS2C.SERVER_REMOVE_OBJECT:
                    return new SMsgRemoveObj();
                case enumS2C.SERVER_OBJECT_PROPERTY:
                    return new SMsgChangeProperty();
                case enumS2C.SERVER_FIRST_ENTRY:
                    return new SMsgFirstLogin();
                case enumS2C.SERVER_CREATE_ROLE:
                    return new SMsgCreateRoleResult();

                case enumS2C.SERVER_REGISTER:
                    return new SMsgRegister();

                case enumS2C.SERVER_ITEM_PROPERTY:
                    return new SMsgItemPropertyChange();

                case enumS2C.SERVER_ITEM_RELINK:
                    return new SMsgRelink();
                case enumS2C.SERVER_SYSTEM_INFO:
                    return new SMsgSystemInfo();
                case enumS2C.SERVER_ROOM_LIST:
                    return new SMsgRoomList();
                case enumS2C.SERVER_MARRYLIST:
                    return new SMsgMarryList();
                case enumS2C.SERVER_CREATE_ROOM:
                    return new SMsgCreateRoom();
                case enumS2C.SERVER_ENTRY_ROOM:
                    return new SMsgEntryRoom();
                case enumS2C.SERVER_ENTRY_MARRYROOM:
                    return new SMsgEntryMARRYRoom();
                case enumS2C.SERVER_ROOM_INFO:
                    return new SMsgRoomInfo();
                case enumS2C.SERVER_ACTIVATION_CODE:
                    return new SMsgActivationCode();
                case enumS2C.SERVER_Check_Name:
                    return new SMsgCheckNameResult();
                default:
                    break;
            }
            return null;
        }

        public short GetMsgID()
        {
            return (short)GetS2CMsgID();
        }

        public static INetMsgBaseS2C DeserialFromServer(byte[] buffer, int nStart, int len)
        {
            short msgIDNum = 0;
            // nStart is passed by ref, so after this Pop it points just past the id and the body
            // is parsed from there.
            Help.Pop(buffer, ref nStart, ref msgIDNum);

            // For an unknown id, null is returned without reading the body, so callers must handle
            // a null result.
            INetMsgBaseS2C p = Create_S2C(msgIDNum);
            if (p != null)
            {
                // len is forwarded unchanged. Subclasses compute len - nStart as the bytes left,
                // so len acts as the end offset in buffer, not as the body length.
                p.Deserial(buffer, nStart, len);
            }
            return p;
        }

        #endregion

        #region virtual && override

        /// <summary>
        /// Default for messages with no body, such as SMsgFirstLogin; it consumes nothing.
        /// </summary>
        public virtual void Deserial(byte[] buffer, int nStart, int len)
        {
        }

        #endregion
    }
}
