/*
 * Names each server message id for the network logic by narrowing an enumS2C value to short, the
 * underlying type here. A received short id can therefore be compared with these members after a
 * cast.
 */
namespace ZaldaDor.Net.Protocol
{
    // Server message ids as CNetMainLogic names them: the values of enumS2C
    public enum S2CEventID : short
    {
        enumS2CEventID_ErrorCode = (short)enumS2C.SERVER_ERROR_CODE,
        enumS2CEventID_Register = (short)enumS2C.SERVER_REGISTER,
        enumS2CEventID_ACC = (short)enumS2C.SERVER_VALID_ACC,
        enumS2CEventID_Login = (short)enumS2C.SERVER_LOGIN,
        enumS2CEventID_LoginLobby = (short)enumS2C.SERVER_LOGIN_LOBBY,
        enumS2CEventID_EnterScene = (short)enumS2C.SERVER_ENTRY_SCENE,
        /// <summary>
        /// Three property messages stay apart. RoomPropRefrsh is the property table, UpateProperty
        /// the scene property and ChangeProperty the object property, so pick by the enumS2C
        /// member, not by the name.
        /// </summary>
        enumS2CEventID_RoomPropRefrsh = (short)enumS2C.SERVER_PROPERTY_TABLE,
        enumS2CEventID_UpateProperty = (short)enumS2C.SERVER_SCENE_PROPERTY,
        enumS2CEventID_AddObj = (short)enumS2C.SERVER_ADD_OBJECT,
        enumS2CEventID_RemoveObj = (short)enumS2C.SERVER_REMOVE_OBJECT,
        enumS2CEventID_CustomMsg = (short)enumS2C.SERVER_CUSTOM,
        enumS2CEventID_ChangeProperty = (short)enumS2C.SERVER_OBJECT_PROPERTY,
        enumS2CEventID_FirstLogin = (short)enumS2C.SERVER_FIRST_ENTRY,
        enumS2CEventID_MsgCreateRoleResult = (short)enumS2C.SERVER_CREATE_ROLE,
        enumS2CEventID_ItemPropertyResponse = (short)enumS2C.SERVER_ITEM_PROPERTY,
        /// <summary>
        /// Relink takes its value from the item relink id, and ActivateionCodeFaile takes the
        /// activation code id with no failure value of its own.
        /// </summary>
        enumS2CEventID_Relink = (short)enumS2C.SERVER_ITEM_RELINK,
        enumS2CEventID_SystemInfo = (short)enumS2C.SERVER_SYSTEM_INFO,
        enumS2CEventID_ActivateionCodeFaile = (short)enumS2C.SERVER_ACTIVATION_CODE,
        enumS2CEventID_RoomList = (short)enumS2C.SERVER_ROOM_LIST,
        enumS2CEventID_CreateRoom = (short)enumS2C.SERVER_CREATE_ROOM,
        enumS2CEventID_EntryRoom = (short)enumS2C.SERVER_ENTRY_ROOM,
        enumS2CEventID_RoomInfo = (short)enumS2C.SERVER_ROOM_INFO,
        enumS2CEventID_MarryList = (short)enumS2C.SERVER_MARRYLIST,
        enumS2CEventID_MarryRoom = (short)enumS2C.SERVER_ENTRY_MARRYROOM,
        enumS2CEventID_RecCheckName = (short)enumS2C.SERVER_Check_Name,
    }
}
