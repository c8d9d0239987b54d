/*
 * Places this effect at the linked root plus BindPosOffset turned by the root's rotation, so the
 * offset stays in the root's local axes.
 */
using UnityEngine;

// 模型自带(本地)的挂接特效: 特效本身就在模型里, 每帧动画后跟随角色的骨骼 (对照 LinkedEffect)
public class LocalLinkedEffect : MonoBehaviour
{
    public string BoneName;
    public Vector3 BindPosOffset;
    public Vector3 BindRotation;

    public void OnAfterAnim(Transform linkedRoot)
    {
        if (null == linkedRoot) return;

        Matrix4x4 rotmat = Matrix4x4.TRS(Vector3.zero, linkedRoot.rotation, Vector3.one);
        transform.position = linkedRoot.position + rotmat.MultiplyPoint3x4(BindPosOffset);
        // Rotation is BindRotation in world space and is not combined with the root's rotation.
        transform.rotation = Quaternion.Euler(BindRotation);
    }
}
