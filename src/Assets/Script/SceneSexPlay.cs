/*
 * At Start, shows or hides SceneTarget based on the first role whose PosPoint matches
 * ScenePointIndex. If no role matches, SceneTarget is left as it was.
 */
using UnityEngine;
using ZaldaDor;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Framework.Misc;

public class SceneSexPlay : MonoBehaviour
{
    public Transform SceneTarget;
    public int ScenePointIndex;
    public bool AsMale;

    // Use this for initialization
    private void Start()
    {
        if (null == SceneTarget)
        {
            return;
        }

        int pointIndex = ScenePointIndex;
        ISceneRole role = null;
        int scenecount = 0;
        while (null != (role = (ISceneRole)IHelp.GetSceneManager().GetRoleObj(scenecount++)))
        {
            if (role.GetNetProperty().GetInt("PosPoint", -1) == pointIndex)
            {
                // Sex 0 counts as male. With AsMale false, any other value, including the -1
                // fallback, shows the target, and the role must also be valid and enabled.
                if (AsMale == (0 == role.GetNetProperty().GetInt("Sex", -1)) && role.IsValid() && role.IsEnable())
                {
                    CMiscHelp.SetActive(SceneTarget, true);
                }
                else
                {
                    CMiscHelp.SetActive(SceneTarget, false);
                }
                break;
            }
        }
    }

}
