/*
 * Moves roles between section positions. Callers fill m_listRoles with a start and end pose per
 * user id, then call OnStep with rising progress. Each call interpolates every listed role found
 * in the scene, and progress 1 empties the list.
 */
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor.Framework.Scene;

namespace ZaldaDor.DanceMode
{
    // 段落切换时一个角色的走位: 从起点移到目标锚点
    public struct stRoleMoveInfo
    {
        public long _userID;
        public Vector3 _postionStart;
        public Quaternion _RotationStart;
        public Vector3 _postionEnd;
        public Quaternion _RotationEnd;
    }

    // 段落切换时角色的走位任务
    public class CSectionRoleTask
    {
        public List<stRoleMoveInfo> m_listRoles = new List<stRoleMoveInfo>();

        public void Clear()
        {
            m_listRoles.Clear();
        }

        // fStep: 走位进度 [0,1], 到1时任务完成
        public void OnStep(float fStep)
        {
            // Values above 1 are clamped, so they also finish the task.
            fStep = Mathf.Clamp01(fStep);
            for (int i = 0; i < m_listRoles.Count; ++i)
            {
                stRoleMoveInfo info = m_listRoles[i];
                ISceneRole pRole = IHelp.GetSceneManager().FindRoleByUserID(info._userID);
                Transform trans = (null != pRole) ? pRole.GetTransform() : null;
                // 没有目标锚点(旋转未赋值)时不动
                bool bHasEnd = 0f != info._RotationEnd.x || 0f != info._RotationEnd.y || 0f != info._RotationEnd.z || 0f != info._RotationEnd.w;
                if (null != trans && bHasEnd)
                {
                    // For example, at fStep 0.5 a role moving from (0,0,0) to (2,0,4) stands at
                    // (1,0,2).
                    trans.position = Vector3.Lerp(info._postionStart, info._postionEnd, fStep);
                    trans.rotation = Quaternion.Lerp(info._RotationStart, info._RotationEnd, fStep);
                }
            }

            // After the list is cleared, further OnStep calls move nothing until it is refilled.
            if (1.0f <= fStep)
            {
                Clear();
            }
        }
    }
}
