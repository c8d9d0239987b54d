namespace ZaldaDor.Net
{
    /// <summary>
    /// Values are sent from the server to the client as int numbers, so existing numbers must not
    /// change.
    /// </summary>
    public enum CCustomMsgBroadCastID //必须是int 型, 服务器到客户端的广播.
    {
        BroadCastID_TenMiss = 1, //十全十美广播消息
        BroadCastID_UseDanceFace = 2, //更换舞面公告
    };
}
