/*
 * At Start, attaches to ScenePointTrans every valid, enabled scene role whose PosPoint equals
 * ScenePointIndex. Role slots are scanned from 0 until GetRoleObj returns null, and nothing
 * happens when ScenePointTrans is unset.
 */
using UnityEngine;

using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Scene;

public class ScenePosPlay : MonoBehaviour
{
    public Transform ScenePointTrans;
    public int ScenePointIndex;

    // Use this for initialization
    private void Start()
    {
        if (null != ScenePointTrans)
        {
            int pointIndex = ScenePointIndex;
            ISceneRole role = null;
            int scenecount = 0;
            while (null != (role = (ISceneRole)IHelp.GetSceneManager().GetRoleObj(scenecount++)))
            {
                int index = role.GetNetProperty().GetInt("PosPoint", -1);
                if (index == pointIndex && role.IsValid() && role.IsEnable())
                {
                    role.SetAttachTransform(ScenePointTrans);
                }
            }
        }
    }
}
