/*
 * Snaps this object to the world position and rotation of the linked bone, falling back to the
 * role root; nothing moves when both are null.
 */
using UnityEngine;

// 模型自带骨骼挂接到角色骨骼: 每帧动画后与角色的同名骨骼重合; 找不到骨骼时跟随角色根节点
public class BoneLinkBone : MonoBehaviour
{
    public string BoneName;

    public void OnAfterAnim(Transform linkedBone, Transform roleRoot)
    {
        Transform target = (null != linkedBone) ? linkedBone : roleRoot;
        if (null == target) return;

        transform.position = target.position;
        transform.rotation = target.rotation;
    }
}
