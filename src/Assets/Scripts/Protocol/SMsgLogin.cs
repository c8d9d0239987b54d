/*
 * Server-to-client messages for login, role data and scene objects. Each class returns its enumS2C
 * id and fills its fields in Deserial by popping values with Help.Pop, which moves the local
 * nStart forward. Because of that, the pop order must match the order in which the server wrote
 * the fields. Messages with variable property data (scene, add object, change property) pop any
 * fixed header fields first. They then copy every byte from nStart up to len into m_PropBuf,
 * leaving that buffer for other code to interpret.
 */
using System.Collections.Generic;


namespace ZaldaDor.Net.Protocol
{
    public class SMsgRegister : INetMsgBaseS2C
    {
        public byte result;

        public SMsgRegister()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_REGISTER;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            Help.Pop(buffer, ref nStart, ref result);
        }
    }

    public class SMsgCustom : INetMsgBaseS2C
    {
        /// <summary>
        /// Created in the constructor and refilled on every Deserial.
        /// </summary>
        public CDataArray dataArray;

        public SMsgCustom()
        {
            dataArray = new CDataArray();
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_CUSTOM;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            // Clearing keeps the same CDataArray instance when a message object is deserialized
            // again; a null field is recreated first so ParseFromStream always has a target.
            if (dataArray == null)
                dataArray = new CDataArray();
            else
                dataArray.Clear();
            // Nothing is popped first: the whole region from nStart to len is handed to
            // CDataArray.ParseFromStream.
            dataArray.ParseFromStream(buffer, nStart, len);
        }
    }

    public class SMsgAcc : INetMsgBaseS2C
    {
        public byte result;

        public SMsgAcc()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_VALID_ACC;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            Help.Pop(buffer, ref nStart, ref result);
        }
    }

    public class SMsgLogin : INetMsgBaseS2C
    {
        public byte result;
        public long userID;


        public SMsgLogin()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_LOGIN;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            // The result byte comes first, then the long userID.
            Help.Pop(buffer, ref nStart, ref result);
            Help.Pop(buffer, ref nStart, ref userID);
        }
    }

    public class SMsgLoginLobby : INetMsgBaseS2C
    {
        public SMsgLoginLobby()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_LOGIN_LOBBY;
        }

        /// <summary>
        /// Reads nothing, so any bytes after the id are ignored and the message carries meaning
        /// only through its id.
        /// </summary>
        public override void Deserial(byte[] buffer, int nStart, int len)
        {
        }
    }

    public class SMsgErrorCode : INetMsgBaseS2C
    {
        public int errorcode;

        public SMsgErrorCode()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_ERROR_CODE;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            Help.Pop(buffer, ref nStart, ref errorcode);
        }
    }

    public class SMsgRoleAvatar : INetMsgBaseS2C
    {
        public struct avatarData
        {
            public int avatarIndex;
            public int avatarModel;
        }
        public long userID;
        public int equipPosNuml;
        public List<avatarData> avatarArray;

        public SMsgRoleAvatar()
        {
            avatarArray = new List<avatarData>();
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_ROLE_AVATAR;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            Help.Pop(buffer, ref nStart, ref userID);
            // equipPosNuml is the number of avatar pairs that follow, each an avatarIndex int
            // followed by an avatarModel int.
            Help.Pop(buffer, ref nStart, ref equipPosNuml);
            // Clearing first makes the list reflect only this message; a count of zero or less
            // leaves it empty. Example: a count of 2 pops four ints and adds two entries.
            avatarArray.Clear();
            for (int i = 0; i < equipPosNuml; ++i)
            {
                avatarData data = new avatarData();
                Help.Pop(buffer, ref nStart, ref data.avatarIndex);
                Help.Pop(buffer, ref nStart, ref data.avatarModel);
                avatarArray.Add(data);
            }
        }
    }

    public class SMsgPropertyTable : INetMsgBaseS2C
    {
        public struct PropData
        {
            public string propName;
            public int propType;
        }
        /// <summary>
        /// propArray stays null until the first Deserial creates it.
        /// </summary>
        public short nCount;
        public System.Collections.Generic.List<PropData> propArray;

        public SMsgPropertyTable()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_PROPERTY_TABLE;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            Help.Pop(buffer, ref nStart, ref nCount);
            if (propArray == null)
                propArray = new System.Collections.Generic.List<SMsgPropertyTable.PropData>();
            else
                propArray.Clear();

            // Each entry is a name string followed by a type, so a count of 3 pops three name and
            // type pairs.
            for (int i = 0; i < nCount; ++i)
            {
                PropData data = new PropData();
                byte propType = 0;
                Help.Pop(buffer, ref nStart, ref data.propName);
                // propType is popped into a byte local and then widened to int, so the wire field
                // is read as a single byte.
                Help.Pop(buffer, ref nStart, ref propType);
                data.propType = propType;
                propArray.Add(data);
            }
        }
    }

    public class SMsgEntryScene : INetMsgBaseS2C
    {
        public long userID;
        public int nSceneModel;
        public int nEntryPlayersNum;

        public SMsgEntryScene()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_ENTRY_SCENE;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            Help.Pop(buffer, ref nStart, ref userID);
            Help.Pop(buffer, ref nStart, ref nSceneModel);
            // userID, then scene model, then the number of entering players.
            Help.Pop(buffer, ref nStart, ref nEntryPlayersNum);
        }
    }

    public class SMsgSceneProperty : INetMsgBaseS2C
    {
        public byte[] m_PropBuf;
        public ZaldaDor.Framework.Scene.CProperty m_PropPtr;

        public SMsgSceneProperty()
        {
            m_PropBuf = null;
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_SCENE_PROPERTY;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            // len is the end offset, so len - nStart is the number of property bytes left after
            // the id. When nothing remains, m_PropBuf becomes null rather than an empty array.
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

    public class SMsgAddObj : INetMsgBaseS2C
    {
        public long ObjectId;
        public short nType;
        public int nModelId;

        public byte[] m_PropBuf;
        public ZaldaDor.Framework.Scene.CProperty _attachedProp;

        public SMsgAddObj()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_ADD_OBJECT;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            int _oldNstart = nStart;

            Help.Pop(buffer, ref nStart, ref ObjectId);
            Help.Pop(buffer, ref nStart, ref nType);
            Help.Pop(buffer, ref nStart, ref nModelId);

            // Example: if the three header pops leave nStart at 16 and len is 40, 24 bytes are
            // copied. If nStart has reached or passed len, m_PropBuf is set to null.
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

    public class SMsgRemoveObj : INetMsgBaseS2C
    {
        public long ObjectId;

        public SMsgRemoveObj()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_REMOVE_OBJECT;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            Help.Pop(buffer, ref nStart, ref ObjectId);
        }
    }

    public class SMsgChangeProperty : INetMsgBaseS2C
    {
        public long ObjectId;

        public byte[] m_PropBuf;
        public ZaldaDor.Framework.Scene.CProperty m_PropPtr;

        public SMsgChangeProperty()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_OBJECT_PROPERTY;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            int _oldNstart = nStart;
            Help.Pop(buffer, ref nStart, ref ObjectId);

            // Same tail copy as SMsgAddObj, but only the object id is popped before it.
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

    /// <summary>
    /// Has no Deserial override, so the base no-op runs and the id alone carries the message.
    /// </summary>
    public class SMsgFirstLogin : INetMsgBaseS2C
    {
        public SMsgFirstLogin()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_FIRST_ENTRY;
        }
    }

    public class SMsgCreateRoleResult : INetMsgBaseS2C
    {
        public byte result;

        public SMsgCreateRoleResult()
        {
        }

        public override enumS2C GetS2CMsgID()
        {
            return enumS2C.SERVER_CREATE_ROLE;
        }

        public override void Deserial(byte[] buffer, int nStart, int len)
        {
            // A single result byte is the whole body.
            Help.Pop(buffer, ref nStart, ref result);
        }
    }

}
