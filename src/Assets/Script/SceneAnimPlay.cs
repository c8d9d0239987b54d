/*
 * At Start, plays SceneAnim on every valid, enabled scene role whose PosPoint equals
 * ScenePointIndex. It scans role slots from 0 until GetRoleObj returns null, and does nothing when
 * no clip is set.
 */
using UnityEngine;

using ZaldaDor;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Scene;

public class SceneAnimPlay : MonoBehaviour
{
    public AnimationClip SceneAnim;
    public string AnimName;
    public int ScenePointIndex;
    public bool Loop;

    // Use this for initialization
    private void Start()
    {
        if (null != SceneAnim)
        {
            int pointIndex = ScenePointIndex;
            ISceneRole role = null;
            int scenecount = 0;
            while (null != (role = (ISceneRole)IHelp.GetSceneManager().GetRoleObj(scenecount++)))
            {
                int index = role.GetNetProperty().GetInt("PosPoint", -1);
                if (index == pointIndex && role.IsValid() && role.IsEnable())
                {
                    // 停止其它动画
                    role.StopAnim();

                    if (Loop)
                    {
                        // A loop passes a duration of 6000 instead of the clip length, so playback
                        // runs far past one cycle.
                        role.PlayAnimClip(SceneAnim, AnimName, 1, 6000, 0, true, 0);
                    }
                    else
                    {
                        role.PlayAnimClip(SceneAnim, AnimName, 1, SceneAnim.length, 0, true, 0);
                    }

                    // Each matching role is stopped, started and then advanced by 0.001 right
                    // away.
                    role.Update(0.001f);
                }
            }
        }
    }
}
