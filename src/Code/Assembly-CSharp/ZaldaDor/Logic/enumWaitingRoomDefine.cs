namespace ZaldaDor.Logic
{
    // Role property "ReadyState" in the waiting room
    public enum enumReadyState
    {
        Ready = 1,
    }

    // Room property "RoomLvType": a world room plays the easy level only
    public enum enumRoomLevel
    {
        World = 1,
        Common = 2,
    }
}
