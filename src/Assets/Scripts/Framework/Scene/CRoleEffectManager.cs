/*
 * Tracks effects attached to one role, keyed by effect type and name. PlayEffect creates a root
 * object holding an instance of the prefab, or reuses an existing one, and sets its remaining
 * time. OnUpdate counts timers down and destroys expired roots, and OnAfterAnimUpdate moves every
 * root to the role's position and rotation. SetRole must be called before roots follow anything;
 * StopEffect and Clear destroy roots directly.
 */
using System.Collections.Generic;
using UnityEngine;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Framework.Scene
{
    // 角色身上的特效: 每个特效挂在自己的根节点下, 根节点每帧动画后跟随角色, 到时自动删除
    public class CRoleEffectManager
    {
        private class stEffectInfo
        {
            public GameObject _Root;
            public float _fTimeLeft;        // 小于0为一直播放
        }

        private ISceneRole m_Role;
        private Dictionary<string, stEffectInfo> m_listEffects = new Dictionary<string, stEffectInfo>();

        public void SetRole(ISceneRole role)
        {
            m_Role = role;
        }

        private static string GetKey(string name, enumEffectType type)
        {
            // Prefixing the type number keeps effects of the same name but different types apart,
            // e.g. a type valued 1 with name "fire" gives "1/fire".
            return (int)type + "/" + name;
        }

        private static string GetResPath(string name, enumEffectType type)
        {
            // For example, particle "fire" loads "Effect/Particle/fire/fire", and every other type
            // uses the Effect/Combine folder.
            return (enumEffectType.enumEffect_Partical == type ? "Effect/Particle/" : "Effect/Combine/") + name + "/" + name;
        }

        // 播放特效(已在播放则重新计时), fTimeTotal 小于0为一直播放
        public void PlayEffect(string name, enumEffectType type, float fTimeTotal)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            stEffectInfo info = null;
            if (!m_listEffects.TryGetValue(GetKey(name, type), out info))
            {
                GameObject prefab = IResourceManager.GetInstance().GetGameObj(GetResPath(name, type));
                if (null == prefab)
                {
                    // A missing prefab adds no entry, so a later call tries loading it again.
                    return;
                }

                info = new stEffectInfo();
                // The root is created and stored even if instantiation returns null, so such an
                // entry still times out and is destroyed like the others.
                info._Root = new GameObject("effect_" + name);
                GameObject effect = CMiscHelp.Instantiate(prefab) as GameObject;
                if (null != effect)
                {
                    effect.name = prefab.name;
                    effect.transform.parent = info._Root.transform;
                    effect.transform.localPosition = Vector3.zero;
                    effect.transform.localRotation = Quaternion.identity;
                }
                m_listEffects.Add(GetKey(name, type), info);
            }

            // Replaying an existing effect keeps its instance and only resets its timer.
            info._fTimeLeft = fTimeTotal;
            // Moves the roots to the role at once, so a new root doesn't stay at the world origin
            // until the next after-animation update.
            OnAfterAnimUpdate();
        }

        public void StopEffect(string name, enumEffectType type)
        {
            stEffectInfo info = null;
            if (m_listEffects.TryGetValue(GetKey(name, type), out info))
            {
                Object.Destroy(info._Root);
                m_listEffects.Remove(GetKey(name, type));
            }
        }

        public Transform GetEffectRoot(string name, enumEffectType type)
        {
            stEffectInfo info = null;
            return (m_listEffects.TryGetValue(GetKey(name, type), out info) && null != info._Root) ? info._Root.transform : null;
        }

        public void Clear()
        {
            foreach (stEffectInfo info in m_listEffects.Values)
            {
                Object.Destroy(info._Root);
            }
            m_listEffects.Clear();
        }

        // 计时, 删除到时的特效
        public void OnUpdate()
        {
            List<string> listEnd = null;
            foreach (KeyValuePair<string, stEffectInfo> pair in m_listEffects)
            {
                // Negative time means endless play; a value of exactly 0 is still counted down and
                // expires on this update.
                if (0.0f > pair.Value._fTimeLeft)
                {
                    continue;
                }
                // For example, 0.05 s left with a 0.02 s frame leaves 0.03 s.
                pair.Value._fTimeLeft -= Time.deltaTime;
                if (0.0f >= pair.Value._fTimeLeft)
                {
                    (listEnd ?? (listEnd = new List<string>())).Add(pair.Key);
                }
            }

            // Expired keys are removed after the loop because a Dictionary can't be changed while
            // it is being enumerated.
            for (int i = 0; null != listEnd && i < listEnd.Count; ++i)
            {
                Object.Destroy(m_listEffects[listEnd[i]]._Root);
                m_listEffects.Remove(listEnd[i]);
            }
        }

        // 特效根节点跟随角色
        public void OnAfterAnimUpdate()
        {
            // Without a role or its transform, the roots stay where they are.
            Transform roleTrans = (null != m_Role) ? m_Role.GetTransform() : null;
            if (null == roleTrans)
            {
                return;
            }
            foreach (stEffectInfo info in m_listEffects.Values)
            {
                if (null != info._Root)
                {
                    info._Root.transform.position = roleTrans.position;
                    info._Root.transform.rotation = roleTrans.rotation;
                }
            }
        }
    }
}
