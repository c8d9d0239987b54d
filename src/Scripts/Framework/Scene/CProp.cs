/*
 * Represents a scene prop whose model is chosen by a numeric prop ID. Setting the ID also names
 * the object and loads its model prefab from a path built from that ID. Each instance gets a
 * client index from a counter shared by all props. The object is submitted to the scene only while
 * it is enabled.
 */
using UnityEngine;
namespace ZaldaDor.Framework.Scene
{
    public class CScenePropModel : ISceneBaseObj
    {
        private static int s_nClientIndex = 0;

        public CScenePropModel()
        {
            m_propID = -1;
            // Pre-increment means the first instance gets index 1; the static counter is shared by
            // all props and nothing here resets it, so indexes differ between instances.
            m_clientIndex = ++s_nClientIndex;
        }

        public override enumSceneObjType GetObjType()
        {
            return enumSceneObjType.SCENE_OBJ_ITEM_MISC;
        }

        public override ServerSceneObjType GetServerType()
        {
            return ServerSceneObjType.Type_Item;
        }

        public int GetClientIndex()
        {
            return m_clientIndex;
        }

        public void SetPropID(int propID)
        {
            m_propID = propID;

            // For example, prop ID 42 on client index 7 is named Prop42_7.
            SetName(string.Format("Prop{0:D}_{1:D}", m_propID, m_clientIndex));
            
            // For the same ID 42, the prefab path is Model/props/00042/00042, with the ID
            // zero-padded to five digits in both places.
            LoadFromPrefab(string.Format("Model/props/{0:D5}/{1:D5}", m_propID, m_propID), true);
        }

        public int GetPropID()
        {
            return m_propID;
        }

        public bool Attach2DCoord(Vector3 position)
        {
            return true;
        }

        public override void SubmitToScene()
        {
            // A disabled prop returns early, so the base submission never runs for it.
            if (!IsEnable())
            {
                return;
            }

            base.SubmitToScene();
        }
        
        private int m_clientIndex;
        private int m_propID;
    }
}
