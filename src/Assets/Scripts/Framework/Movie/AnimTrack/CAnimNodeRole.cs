/*
 * A movie track node that makes every scene role play one skeleton animation clip. DeserialFromXml
 * reads the clip name, which is resolved under "Model/skeleton/", and a speed. SerialToXml writes
 * both back. IsReady loads the clip and reports readiness, and OnAnimBegin starts the clip on
 * every role for the node's remaining time.
 */
using System.Xml;
using UnityEngine;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Scene;

namespace ZaldaDor.Framework.Movie
{
    // 角色动画节点("roleAnim"序列): 到时让场景中的角色播放骨骼动画 (对照 CCameraUnityAnim)
    public class CAnimNodeRole : CAnimNode
    {
        private const string RES_ROOT = "Model/skeleton/";

        private AnimationClip m_AnimClip;
        private string m_ResPath;
        private float m_fSpeed;
        private bool m_bReady;

        public CAnimNodeRole()
        {
            m_AnimClip = null;
            m_ResPath = string.Empty;
            m_fSpeed = 1.0f;
            m_bReady = false;
        }

        public override string GetUniqueName()
        {
            return "CAnimNodeRole";
        }

        // 需要下载的资源
        public static string DeserialDownLoadIssue(XmlElement element)
        {
            return RES_ROOT + CMiscHelp.GetXmlElemString(element, "resName");
        }

        public override bool IsReady()
        {
            // With no clip name there is nothing to load, so the node counts as ready; once ready,
            // the result is kept.
            if (m_bReady || string.IsNullOrEmpty(m_ResPath))
            {
                return true;
            }

            m_AnimClip = IResourceManager.GetInstance().CreateResource(RES_ROOT + m_ResPath) as AnimationClip;
            // The node is ready when the clip loaded or when the resource is reported as not
            // existing, so a missing clip doesn't hold the node back; OnAnimBegin then skips
            // playback because the clip is null.
            m_bReady = null != m_AnimClip
                || IResourceManager.GetInstance().GetResState(RES_ROOT + m_ResPath) == enumResState.enumResState_NotExist;
            return m_bReady;
        }

        public override void SerialToXml(XmlDocument document, ref XmlElement element)
        {
            base.SerialToXml(document, ref element);

            element.SetAttribute("resName", m_ResPath);
            element.SetAttribute("speed", m_fSpeed.ToString());
        }

        public override void DeserialFromXml(XmlElement element)
        {
            base.DeserialFromXml(element);

            m_ResPath = CMiscHelp.GetXmlElemString(element, "resName");
            // Speed defaults to 1 and is clamped to 0.01..200, so 500 becomes 200.
            m_fSpeed = Mathf.Clamp(CMiscHelp.GetXmlElemFloat(element, "speed", 1.0f), 0.01f, 200.0f);
            m_AnimClip = null;
            m_bReady = false;
            // Without the package system the clip is loaded right away; otherwise loading waits
            // until IsReady is called.
            if (!CResourceAdapter.GetInstance().IfUsePkgSystem())
            {
                IsReady();
            }
        }

        // 开始时所有角色播放本段动画, 播到节点结束
        public override void OnAnimBegin()
        {
            if (null == m_AnimClip)
            {
                return;
            }

            ISceneBaseObj role = null;
            // Walks role indices from 0 until GetRoleObj returns null.
            for (int i = 0; null != (role = IHelp.GetSceneManager().GetRoleObj(i)); ++i)
            {
                // Play length is the node's time length minus the elapsed time, e.g. a 5 s node
                // with 1.5 s elapsed plays for 3.5 s.
                role.PlayAnimClip(m_AnimClip, m_ResPath, m_fSpeed, GetTimeLength() - Elapsed(), 0.0f, true, GetFadeIn());
            }
        }
    }
}
