using ZaldaDor.Framework.Scene;

namespace ZaldaDor.Logic
{
    // Object type of an SMsgAddObj (ServerSceneObjType): a dance NPC joins the stage as a player
    public enum ENTITY_TYPE
    {
        ENTITY_TYPE_SYNC_PLAYER = (int)ServerSceneObjType.Type_Player,
    }
}
