// Plain stand-in for ZaldaDor's game server: the answers to CUSTOM messages (CMsgCustom), by the
// CustomClient id in the array's first item. Each job's issue adds its handlers here; a handler
// answers with session.SendCustom(array whose first item is the CustomServer id).
namespace ZaldaDor.GameServer
{
    using System.Collections.Generic;
    using ZaldaDor;

    public static class CCustomHandlers
    {
        public delegate void Handler(CGameSession session, CDataArray msg);

        public static readonly Dictionary<int, Handler> s_Table = new Dictionary<int, Handler>();
    }
}
