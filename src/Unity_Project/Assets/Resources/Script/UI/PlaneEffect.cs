/*
 * Spins the object about its Y axis once every four beats of the current BPM, and keeps it under
 * the parent's spine bone in X and Z.
 */
using UnityEngine;

public class PlaneEffect : MonoBehaviour {

    float timeLabor;

	// Use this for initialization
    void Start()
    {
        timeLabor = 0;
    }

    // Update is called once per frame
    void Update()
    {
    }

    void LateUpdate()
    {
        if (null == ZaldaDor.IHelp.GetBeatKeyManager())
        {
            return;
        }

        int iBpm = ZaldaDor.IHelp.GetBeatKeyManager().GetBpm();

        //计算转圈的变化速度，就是玩家动作的切换速度
        float currentZeroAngle = 60f / iBpm * 4;
        if (currentZeroAngle >= 0.000001f)
        {
            timeLabor += Time.deltaTime;
            if (timeLabor > currentZeroAngle)
            {
                timeLabor = timeLabor % currentZeroAngle;
            }
            float angleBase = timeLabor / currentZeroAngle;
            gameObject.transform.localRotation = Quaternion.AngleAxis(angleBase * 360, Vector3.up);
        }


        // Height is kept and only X and Z follow the bone; nothing moves when the parent or the
        // bone is absent.
        Transform parentTrans = null != transform.parent ? transform.parent.Find("Bip01/Bip01 Pelvis/Bip01 Spine") : null;

        if (null != parentTrans)
        {
            Vector3 v3Pos = new Vector3(parentTrans.position.x, gameObject.transform.position.y, parentTrans.position.z);
            gameObject.transform.position = v3Pos;
        }
    }
}
