/*
 * Makes a scene role blink on its own by swapping the material on the first SkinnedMeshRenderer
 * under the role's child transform "05". Call SetRoleInfo first, then OnInit to capture the
 * current material as the original face. OnUpdate, called each frame, counts a random wait down,
 * then loads a "closeEyes" material from the male or female folder through IResourceManager. It
 * holds that material for 0.24 seconds and then restores the original. EnableAutoCloseEyes, Reset
 * and Clear switch or restart this cycle, and SetActiveFace puts any given material on the face
 * directly.
 */
using System;
using UnityEngine;
using ZaldaDor.Framework.Resource;

namespace ZaldaDor.Framework.Scene
{
  /// <summary>
  /// 角色表情管理器
  /// </summary>
    public class CRoleModelFace
    {
        /// <summary>
        /// 角色引用信息
        /// </summary>
        private ISceneRole      m_role;

        /// <summary>
        /// 换表情有效时间（时限到恢复）
        /// </summary>
        float                   m_timeChangeValid;

        /// <summary>
        /// 换表情时间计数器
        /// </summary>
        float                   m_nextTime;

        /// <summary>
        /// 是否允许自动闭眼
        /// </summary>
        bool                    m_bEnableAutoCloseEyes;

        /// <summary>
        /// 是否男性角色
        /// </summary>
        bool                    m_bMale;

        /// <summary>
        /// 原始表情
        /// </summary>
        Material                m_matOrgFace;

        /// <summary>
        /// 是否更换了表情
        /// </summary>
        bool                    m_bFaceChanged;


        /// <summary>
        /// m_nextTime starts at 0. Unless EnableAutoCloseEyes or Reset runs first, the first
        /// OnUpdate with a positive deltaTime already triggers a blink.
        /// </summary>
        public CRoleModelFace()
        {
            m_role = null;
            m_timeChangeValid = 0;
            m_nextTime = 0;
            m_bEnableAutoCloseEyes = true;
            m_bFaceChanged = false;
            m_bMale = true;
            m_matOrgFace = null;
        }

        /// <summary>
        /// 设置角色信息
        /// </summary>
        /// <param name="role"></param>
        public void SetRoleInfo(ISceneRole role, bool male)
        {
            m_role = role;
            m_bMale = male;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void OnInit()
        {
            if(null == m_matOrgFace)
            {
                // Captured only once. Clear sets it back to null, so the next OnInit or ChangeFace
                // captures the face again.
                m_matOrgFace = GetMaterial();
            }
        }

        /// <summary>
        /// 开启/关闭允许自动闭眼功能
        /// </summary>
        /// <param name="bEnable"></param>
        public void EnableAutoCloseEyes(bool bEnable, bool autoResume)
        {
            m_bEnableAutoCloseEyes = bEnable;
            // Drops any remaining closed-eye time. When enabling, a fresh wait is drawn; when
            // disabling, RecalcNextChangeTime leaves m_nextTime as it was.
            m_timeChangeValid = 0;
            RecalcNextChangeTime();

            if(false == m_bEnableAutoCloseEyes && autoResume && null != m_matOrgFace)
            {//关闭了可自动闭眼，并自动恢复了原始状态
                SetActiveFace(m_matOrgFace);
                m_bFaceChanged = false;
            }
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            // Does nothing while auto-closing is off, so a face set through SetActiveFace is kept.
            if(m_bEnableAutoCloseEyes)
            {//允许自动闭眼，则可重置计数器回到初始状态
                m_timeChangeValid = 0;
                SetActiveFace(m_matOrgFace);
                m_bFaceChanged = false;
                RecalcNextChangeTime();
            }
        }

        /// <summary>
        /// 清除表情管理器的内容
        /// </summary>
        public void Clear()
        {
            m_matOrgFace = null;
            m_timeChangeValid = 0;
            m_bFaceChanged = false;
            // Also turns auto-closing off, so OnUpdate stays idle until EnableAutoCloseEyes(true,
            // ...) is called.
            m_bEnableAutoCloseEyes = false;
        }

        /// <summary>
        /// 循环更新函数
        /// </summary>
        public void OnUpdate()
        {
            if(null == m_role || (false == m_role.IsValid()))
            {
                return;
            }

            if(m_bEnableAutoCloseEyes)
            {//允许启用自动闭眼
                if(m_bFaceChanged)
                {//更换了眼睛...则逐步恢复眼睛
                    // While the closed face is shown this counts down. At 60 frames per second,
                    // 0.24 s lasts about 15 frames before the original face returns.
                    m_timeChangeValid -= Time.deltaTime;
                    if(0.0f > m_timeChangeValid)
                    {
                        SetActiveFace(m_matOrgFace);
                        m_bFaceChanged = false;
                        RecalcNextChangeTime();
                    }
                }
                else
                {
                    m_nextTime -= Time.deltaTime;
                    if(0.0f > m_nextTime)
                    {
                        // The flag is set even if ChangeFace fails. In that case m_timeChangeValid
                        // still holds 0 or a negative leftover, so the next frame restores the
                        // original and schedules another wait.
                        ChangeFace("closeEyes", 0.24f);
                        m_bFaceChanged = true;
                    }
                }
            }
        }

        /// <summary>
        /// 设置表情
        /// </summary>
        /// <param name="mat"></param>
        /// <returns></returns>
        public bool SetActiveFace(Material mat)
        {
            if (null == m_role || (!m_role.IsValid()) || null == mat)
            {
                return false;
            }

            int headerId = 5;   //索引为5的子模型是Header，该子模型存放人物的面部骨骼信息
            var trans = m_role.GetTransform();
            // string.Format("{0:D2}", 5) gives "05", so Find looks for a direct child named "05".
            var header = null != trans ? trans.Find(string.Format("{0:D2}", headerId)) : null;

            if (null == header)
            {
                return false;
            }

            var skinnedMeshes = header.GetComponentsInChildren<SkinnedMeshRenderer>();
            if (null == skinnedMeshes || skinnedMeshes.Length == 0)
            {
                return false;
            }

            // Only the first renderer found gets the material. Assigning sharedMaterial swaps the
            // renderer's material reference without making an instance copy.
            skinnedMeshes[0].sharedMaterial = mat;

            skinnedMeshes = null;

            return true;
        }

        /// <summary>
        /// 切换表情
        /// </summary>
        /// <param name="faceName">表情本地资源名:</param>
        /// <returns></returns>
        private bool ChangeFace(string faceName, float fTime)
        {
            if (null == m_role || (false == m_role.IsValid()) || string.IsNullOrEmpty(faceName))
            {
                return false;
            }

            if (null == m_matOrgFace)
            {//原始表情
                m_matOrgFace = GetMaterial();

                if (null == m_matOrgFace)
                {
                    return false;
                }
            }

            // For a male role and "closeEyes", this loads "Model/boy/Materials/closeEyes".
            string path = m_bMale ? "Model/boy/Materials/" : "Model/girl/Materials/";
            path += faceName;

            Material mat = IResourceManager.GetInstance().CreateResource(path, false) as Material;

            bool bRet = false;
            bRet = SetActiveFace(mat);
            if (bRet)
            {
                m_timeChangeValid = fTime;
                m_bFaceChanged = true;
            }

            return bRet;
        }

        /// <summary>
        /// 重新计算换眼睛的时间
        /// </summary>
        private void RecalcNextChangeTime()
        {
            if(m_bEnableAutoCloseEyes)
            {
                if(m_bMale)
                {
                    // Male roles wait 5 to 7 seconds between blinks, female roles 4 to 6.
                    m_nextTime = UnityEngine.Random.Range(5.0f, 7.0f); 
                }
                else
                {
                    m_nextTime = UnityEngine.Random.Range(4.0f, 6.0f);
                }
            }
        }

        /// <summary>
        /// 获取当前面部材质
        /// </summary>
        /// <returns></returns>
        private Material GetMaterial()
        {
            if (null == m_role || (false == m_role.IsValid()))
            {
                return null;
            }

            int headerId = 5;   //索引为5的子模型是Header，该子模型存放人物的面部骨骼信息
            var trans = m_role.GetTransform();
            var header = null != trans ? trans.Find(string.Format("{0:D2}", headerId)) : null;
            if (null == header)
            {
                return null;
            }

            var skinnedMeshes = header.GetComponentsInChildren<SkinnedMeshRenderer>();
            if (null == skinnedMeshes || skinnedMeshes.Length == 0)
            {
                return null;
            }

            // Returns the shared material itself, which OnInit or ChangeFace keep as m_matOrgFace
            // for later restores.
            Material mat = skinnedMeshes[0].sharedMaterial;

            skinnedMeshes = null;

            return mat;
        }
    }
}
