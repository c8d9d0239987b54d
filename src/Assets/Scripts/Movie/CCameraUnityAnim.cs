/*
 * Plays an AnimationClip from the camera/ resource folder on the active camera's Animation
 * component, as one node of a movie timeline. DeserialFromXml reads the clip name, role and speed.
 * In package mode the clip arrives later through IsReady polling; otherwise LoadCameraAnim loads
 * it at once. FillTimeParams sets the node's time range to the clip length divided by speed, and
 * OnAnimBegin or Seek start the clip at the node's elapsed time scaled by that speed. The static
 * s_pActiveNode marks the node that last started playing, and only that node adjusts the camera in
 * OnAfterAnim, by adding the watch target and blending from the pose saved at begin.
 */
using UnityEngine;
using System;
using System.Xml;
using ZaldaDor;
using ZaldaDor.Camera;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Framework.Movie
{
    public class CCameraUnityAnim : ICameraAnimNode
    {
        public CCameraUnityAnim()
        {
            m_bReady = false;
            m_ResPath = string.Empty;
            m_AnimClip = null;
            m_RoleObject = string.Empty;
            m_fSpeed = 1.0f;
            m_LastPosition = Vector3.zero;
            m_LastRotation = Quaternion.identity;
        }
        /// <summary>
        /// Shared by every instance. It is set by OnAnimBegin and by Seek at a valid time, and
        /// checked by OnAfterAnim so that only the most recently started node applies its
        /// adjustments.
        /// </summary>
        static CCameraUnityAnim s_pActiveNode = null;
        
        public override string GetUniqueName()
        {
            return "CameraUnityAnim";
        }

        /// <summary>
        /// Gives the resource name a node element needs, with the same camera/ prefix
        /// LoadCameraAnim uses, without creating a node.
        /// </summary>
        public static string DeserialDownLoadIssue(XmlElement element)
        {
            string resName = "camera/" + CMiscHelp.GetXmlElemString(element, "resName");
            return resName;
        }

        /// <summary>
        /// Outside package mode the clip was loaded synchronously, so the node is always ready. In
        /// package mode each call retries CreateResource until the clip arrives or the resource
        /// manager reports that it does not exist. That second case still counts as ready and
        /// leaves an empty node, which OnAnimBegin and Seek skip.
        /// </summary>
        public override bool IsReady()
        {
            if (CResourceAdapter.GetInstance().IfUsePkgSystem())
            {
                if (m_bReady)
                {
                    return true;
                }

                bool empty = null == m_AnimClip ? true : false;

                string resPath = "camera/" + m_ResPath;
                m_AnimClip = IResourceManager.GetInstance().CreateResource(resPath) as AnimationClip;
                if (null != m_AnimClip)
                {
                    // The time range can only be computed once the clip length is known; any speed
                    // already set by DeserialFromXml is applied here.
                    if (empty)
                    {
                        FillTimeParams();
                    }

                    m_bReady = true;

                    return true;
                }
                else
                {
                    if (IResourceManager.GetInstance().GetResState(resPath) == enumResState.enumResState_NotExist)
                    {
                        m_bReady = true;
                        m_AnimClip = null;
                        return true;
                    }
                }
                return false;
            }

            return true;
        }

        public override enumCameraType GetCameraType()
        {
            return enumCameraType.CAMERA_TYPE_UNITY_ANIM;
        }

        public string GetAnimPath() { return m_ResPath; }
        public bool IsEmpty() { return null == m_AnimClip ? true : false; }

        public float GetSpeed() { return m_fSpeed; }

        // fSpeed取值范围[0.01f,200f]
        // 设置速度修改m_timeEnd时间
        public void SetSpeed(float fSpeed)
        {
            // Out-of-range values are clamped, so 0 becomes 0.01 and 500 becomes 200, and then the
            // end time is recomputed. With no clip loaded yet, that recomputation does nothing.
            m_fSpeed = Mathf.Clamp(fSpeed, 0.01f, 200.0f);

            FillTimeParams();
        }

        public override void SerialToXml(XmlDocument document, ref XmlElement element)
        {
            base.SerialToXml(document, ref element);

            element.SetAttribute("resName", m_ResPath);
            element.SetAttribute("speed", m_fSpeed.ToString());

            // roleObject is written only when set; DeserialFromXml reads it back with no default.
            if (m_RoleObject != null && m_RoleObject.Length > 0)
            {
                element.SetAttribute("roleObject", m_RoleObject);
            }
        }

        public override void DeserialFromXml(XmlElement element)
        {
            base.DeserialFromXml(element);

            // The clip is loaded before SetSpeed so that, outside package mode, the FillTimeParams
            // call inside SetSpeed already sees the clip length.
            string resName = CMiscHelp.GetXmlElemString(element, "resName");
            LoadCameraAnim(resName);
            string role = CMiscHelp.GetXmlElemString(element, "roleObject");
            SetRoleObject(role);
            float speed = CMiscHelp.GetXmlElemFloat(element, "speed", 1.0f);
            SetSpeed(speed);
        }

        public void SetRoleObject(string name)
        {
            m_RoleObject = name;
        }

        // 播放本锚点影片动画
        // 只支持播放AnimName动画
        // only play AnimName
        public override void OnAnimBegin()
        {
            // Replaces the base behaviour entirely, so no camera state is pushed. With no active
            // camera or no clip, for example after the resource was reported missing, nothing
            // plays.
            UnityEngine.Camera cameraActive = CRoot.GetInstance().GetCamera().GetActiveCamera();
            if (null == cameraActive || null == m_AnimClip)
            {
                return;
            }
            // The starting pose is copied so that OnAfterAnim can blend from it during fade-in.
            m_LastPosition = new Vector3(cameraActive.transform.position.x, cameraActive.transform.position.y, cameraActive.transform.position.z);
            m_LastRotation = new Quaternion(cameraActive.transform.rotation.x, cameraActive.transform.rotation.y, cameraActive.transform.rotation.z, cameraActive.transform.rotation.w);

            Animation pAnimation = cameraActive.gameObject.GetComponent(typeof(Animation)) as Animation;
            if (null == pAnimation)
            {
                pAnimation = CRoot.GetInstance().GetCamera().GetActiveCamera().gameObject.AddComponent(typeof(Animation)) as Animation;
                pAnimation.playAutomatically = false;
                pAnimation.wrapMode = WrapMode.ClampForever;
            }
            pAnimation.wrapMode = WrapMode.ClampForever;

            // Every other clip is removed from the component, leaving this clip as the only one it
            // holds.
            foreach (AnimationState st in pAnimation)
            {
                if (m_AnimClip.name.CompareTo(st.name) != 0)
                {
                    pAnimation.RemoveClip(st.name);
                }
            }

            if (null == pAnimation.GetClip(m_AnimClip.name))
            {
                pAnimation.AddClip(m_AnimClip, m_AnimClip.name);
            }
            s_pActiveNode = this;
                pAnimation.Stop();
                pAnimation.Play(m_AnimClip.name);
                AnimationState pAnimState = pAnimation[m_AnimClip.name];
                // The clip starts at the node's elapsed time scaled by speed. At 1.5 s into the
                // node with speed 2, the clip starts at 3 s, which matches the shortened range
                // FillTimeParams set.
                pAnimState.time = Elapsed() * GetSpeed();
                pAnimState.speed = GetSpeed();
                pAnimation.clip = m_AnimClip;
        }

        // override this to process something at the end of animation
        public override void OnAnimEnd()
        {
        }

        // override this to let the animation node follow the timeline
        // 在跳转时间轴后会立刻生效
        // 设置本节点影片动画关键帧
        public override void Seek(float fTime)
        {
            base.Seek(fTime);

            // Outside the node's time range the clip is neither added nor played, though an
            // Animation component is still attached if missing.
            if (null != m_AnimClip)
            {
                // 假如在时间轴上
                bool valid = base.IsValide(fTime);

                Animation pAnimation = CRoot.GetInstance().GetCamera().GetActiveCamera().gameObject.GetComponent(typeof(Animation)) as Animation;
                if (null == pAnimation)
                {
                    pAnimation = CRoot.GetInstance().GetCamera().GetActiveCamera().gameObject.AddComponent(typeof(Animation)) as Animation;
                    pAnimation.playAutomatically = false;
                    pAnimation.wrapMode = WrapMode.ClampForever;
                }
                bool exist = pAnimation.GetClip(m_AnimClip.name) ? true : false;
                if (valid)
                {
                    if (!exist)
                    {
                        pAnimation.AddClip(m_AnimClip, m_AnimClip.name);
                    }

                    // 兼容目前camera.xml的数据,暂时不采用speed统一,导致动画中transform不正常,所以在Seek中归零
                    CRoot.GetInstance().GetCamera().GetActiveCamera().transform.position = Vector3.zero;
                    CRoot.GetInstance().GetCamera().GetActiveCamera().transform.forward = Vector3.forward;
                    CRoot.GetInstance().GetCamera().GetActiveCamera().transform.localScale = Vector3.one;

                        // Unlike OnAnimBegin, other clips are not removed here and the pose used
                        // for fade-in is not captured.
                        pAnimation.Play(m_AnimClip.name);
                        AnimationState pAnimState = pAnimation[m_AnimClip.name];
                        pAnimState.time = Elapsed() * GetSpeed();
                        pAnimState.speed = GetSpeed();
                        pAnimation.wrapMode = WrapMode.ClampForever;
                        s_pActiveNode = this;
                }
            }
        }

        // 加入这个接口的目的是为了兼容原来camera.xml的数值
        public override void OnAfterAnim()
        {
            if (s_pActiveNode != this)
            {
                return;
            }

            if (null == m_AnimClip || m_AnimClip.name.Length == 0)
            {
                return;
            }

            UnityEngine.Camera cameraActive = CRoot.GetInstance().GetCamera().GetActiveCamera();
            if (null == cameraActive)
            {
                return;
            }

            Transform tsfimCamera = cameraActive.transform;
            // While the clip plays, the camera's watch target is added to its position, so the
            // clip's translation acts as an offset from that point.
            if (cameraActive.GetComponent<Animation>().isPlaying)
            {
                // refresh camera pivot position
                tsfimCamera.transform.position += CRoot.GetInstance().GetCamera().GetWatchTarget();
            }
            float fFadeIn = GetFadeIn();
            float elapsed = Elapsed();
            // Blends only during a fade-in longer than 0.001 s. With a 0.5 s fade-in and 0.25 s
            // elapsed, position and rotation sit halfway between the saved pose and the animated
            // one.
            if (0.001f < fFadeIn && fFadeIn > elapsed)
            {
                float pos = elapsed / fFadeIn;
                tsfimCamera.transform.position = Vector3.Lerp(m_LastPosition, tsfimCamera.transform.position, pos);
                tsfimCamera.transform.rotation = Quaternion.Lerp(m_LastRotation, tsfimCamera.transform.rotation, pos);
            }
        }

        public override void OnAnim()
        {
        }

        public void LoadCameraAnim(string resName)
        {
            // A null or empty name, or the name already loaded, is ignored, so repeating a name
            // neither reloads nor resets the clip.
            if (null == resName || resName.Length == 0 || string.Compare(m_ResPath, resName) == 0)
            {
                return;
            }
            m_ResPath = resName;
            
            if (CResourceAdapter.GetInstance().IfUsePkgSystem())
            {
                // In package mode the clip is requested but not kept; IsReady fetches it once it
                // is available and fills the time range then.
                m_AnimClip = null;
                IResourceManager.GetInstance().CreateResource("camera/" + m_ResPath);
            }
            else
            {
                m_AnimClip = IResourceManager.GetInstance().CreateResource("camera/" + m_ResPath, false) as AnimationClip;
                FillTimeParams();
            }
        }

        /// <summary>
        /// Keeps the start and sets end = start + length / speed, so a 4 s clip at speed 2 gives a
        /// 2 s range. Does nothing without a clip.
        /// </summary>
        void FillTimeParams()
        {
            if (null != m_AnimClip)
            {
                float fStart = 0f;
                float fEnd = 0f;
                GetTimeRange(ref fStart, ref fEnd);
                // 播放速度不为1时，需要改变结束帧
                SetTimeRange(fStart, fStart + m_AnimClip.length / GetSpeed());
            }
        }

        AnimationClip m_AnimClip;
        string m_ResPath;
        string m_RoleObject;
        float m_fSpeed;
        bool m_bReady = false;
        Vector3 m_LastPosition;
        Quaternion m_LastRotation;
    }
}
