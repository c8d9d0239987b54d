/*
 * Loads title definitions from the text/titleCfg XML asset and shows each title's effect animation
 * on the UI camera, one at a time. The private constructor queues the asset load, and OnLoad then
 * fills m_titleList and reads layout and timing values from the root element. AddTitleAnim works
 * only in the waitingRoom scene: it plays a title at once, or queues its id in m_animList while
 * another effect is showing. PlayTitleAnim schedules RemoveTitleAnim after m_effectTime, which
 * destroys the current effect and plays the next queued id, so titles play in the order they were
 * added. The methods find the live effect by its fixed object name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;

namespace ZaldaDor.Logic
{
    /// <summary>
    /// There is one shared instance, reached through GetInstance; the text-loading base class calls
    /// OnLoad with the asset queued in the constructor.
    /// </summary>
    class CTitleManager : ITextBase
    {
        private static CTitleManager s_intance = null;

        /// <summary>
        /// This fixed name is given to the live effect object. Find on the UI camera's transform
        /// uses it to tell whether a title is showing, so the object is renamed before it is
        /// destroyed.
        /// </summary>
        private const string TITLE_ANIM_NAME = "TitleManager_Anim";

        /// <summary>
        /// Seconds an effect stays before RemoveTitleAnim runs; read from effectLeng, with a
        /// default of 2.5.
        /// </summary>
        private float m_effectTime;
        /// <summary>
        /// These layout values come from the config root (defaults 84, 22, 45, 30 and 0.1) and are
        /// only exposed through the getters below; this class does not read them itself.
        /// </summary>
        private float m_titleWidth;
        private float m_titleHeight;
        private float m_posInScreen;
        private float m_desToDanceTag;
        private float m_desToWaitTag;

        /// <summary>
        /// Title entries in config order; lookups by id take the first match.
        /// </summary>
        private List<CTitleDesc> m_titleList;
        /// <summary>
        /// FIFO queue of title ids waiting for the current effect to finish; index 0 plays next.
        /// </summary>
        private List<int> m_animList;

        /// <summary>
        /// One title entry from the config; a missing id reads as -1, a missing level as 0 and
        /// missing strings as empty.
        /// </summary>
        public class CTitleDesc
        {
            public CTitleDesc(int id, int level, string midi, string effect, string texture)
            {
                m_id = id;
                m_level = level;
                m_midi = midi;
                m_effect = effect;
                m_texture = texture;
                m_bEnable = false;
            }

            public string m_midi;
            public string m_effect;
            public string m_texture;

            public int m_id;
            public int m_level;
            public bool m_bEnable;
        }

      
        private CTitleManager()
        {
            m_animList = new List<int>();
            m_titleList = new List<CTitleDesc>();
            // Queues the config asset for loading; the title list stays empty until OnLoad runs,
            // so any lookup made earlier returns null.
            PushTask("text/titleCfg", 0);
        }

        public static CTitleManager GetInstance()
        {
            if (null == s_intance)
                s_intance = new CTitleManager();
            return s_intance;
        }

        public float GetTitleWidth()
        {
            return m_titleWidth;
        }

        public float GetTitleHeight()
        {
            return m_titleHeight;
        }

        public float GetTitlePosInScreen()
        {
            return m_posInScreen;
        }

        public float GetDesToDanceTag()
        {
            return m_desToDanceTag;
        }

        public float GetDesToWaitTag()
        {
            return m_desToWaitTag;
        }

        public CTitleDesc GetTitleDescByIndex( int idx )
        {
            // An out-of-range index, including a negative one, yields null instead of throwing.
            if (idx < 0 || idx >= m_titleList.Count)
                return null;
            return m_titleList[idx];
        }

        public int GetTitleCount()
        {
            return m_titleList.Count;
        }

        public CTitleDesc GetTitleDescById(int titleId)
        {
            // Linear scan; when ids repeat, the earliest entry wins, and a miss returns null.
            for( int i = 0; i < m_titleList.Count; i ++ )
            {
                if( null != m_titleList[i] && m_titleList[i].m_id == titleId )
                {
                    return m_titleList[i];
                }
            }

            return null;
        }

        public bool IsValidTitle(int titleId)
        {
            // Only positive ids count as titles; 0 and negative values mean no title.
            return titleId > 0;
        }

        /// <summary>
        /// Spawns the title's effect under the UI camera and schedules its removal. Returns false,
        /// with no side effects, when the camera, the entry or its effect name is missing.
        /// </summary>
        public bool PlayTitleAnim( int titleId )
        {
            UnityEngine.Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
            if (null == uiCamera)
                return false;

            CTitleDesc desc = GetTitleDescById(titleId);
            if (null == desc || string.IsNullOrEmpty(desc.m_effect))
                return false;

            GameObject resGameObj = IResourceManager.GetInstance().GetGameObj(desc.m_effect);
            // The instance is parented to the UI camera with local position (0, 0, -6), unit scale
            // and no rotation, so it stays fixed in front of the UI.
            GameObject curEffect = CMiscHelp.Instantiate(resGameObj) as GameObject;
            curEffect.transform.parent = uiCamera.transform;
            curEffect.transform.localPosition = new Vector3(0, 0, -6);
            curEffect.transform.localScale = Vector3.one;
            curEffect.transform.localRotation = Quaternion.identity;
            // The name lets AddTitleAnim and RemoveTitleAnim find this instance later.
            curEffect.name = TITLE_ANIM_NAME;
            curEffect.SetActive(true);

            // Sound is optional: an empty midi name plays the effect silently.
            if (!string.IsNullOrEmpty(desc.m_midi))
            {
                AudioClip curSound = IResourceManager.GetInstance().GetAudioClip(desc.m_midi);
                IHelp.GetSoundManager().PlayOnce(curSound);
            }

            // After m_effectTime seconds, RemoveTitleAnim runs with the title id as user data; it
            // both removes this effect and starts the next queued one.
            IHelp.GetEventManager().PushOnce(m_effectTime, RemoveTitleAnim, titleId);

            return true;
        }

        /// <summary>
        /// Plays or queues a title. Returns false outside the waitingRoom scene, for an unknown
        /// title, or for a title with no effect.
        /// </summary>
        public bool AddTitleAnim(int titleId)
        {
            bool isWaitRoom = string.Compare( "waitingRoom", Application.loadedLevelName) == 0 ? true : false;
            if (!isWaitRoom)
            {
                return false;
            }

            CTitleDesc desc = GetTitleDescById(titleId);
            if (null == desc || string.IsNullOrEmpty(desc.m_effect))
                return false;

            UnityEngine.Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
            if (null == uiCamera)
                return false;

            Transform existEffect = uiCamera.transform.Find(TITLE_ANIM_NAME);

            // The title plays at once only when nothing is queued and no effect is live; otherwise
            // the id waits. For example, adding 5 and then 7 while 5 is showing leaves m_animList
            // as [7] until 5 is removed.
            if (0 == m_animList.Count && null == existEffect)
            {
                return PlayTitleAnim(titleId);
            }

            // Queued ids are not de-duplicated, so the same title can play twice in a row.
            m_animList.Add(titleId);

            return true;
        }

        /// <summary>
        /// Timer callback scheduled by PlayTitleAnim; the parameters follow the event manager's
        /// callback shape.
        /// </summary>
        public void RemoveTitleAnim( bool firstCall, float fTimeDelta, int userData )
        {
            UnityEngine.Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
            if (null == uiCamera)
                return;

            Transform effect = uiCamera.transform.Find(TITLE_ANIM_NAME);

            if (null != effect)
            {
                // The rename comes first because Unity defers destruction to the end of the frame.
                // Without it, a Find in the same frame could still return this dying object
                // instead of a newly spawned effect.
                effect.gameObject.name = "TitleManager_Anim_waitDestroy";
                // Deactivating hides the object immediately while the destroy is pending.
                effect.gameObject.SetActive(false);
                GameObject.DestroyObject(effect.gameObject);
            }

            if (0 != m_animList.Count)
            {
                // Taking from the front keeps titles in the order they were added. Each play
                // schedules another removal, which keeps the chain going until the queue is empty.
                int nextTitleId = m_animList[0];

                m_animList.RemoveAt(0);

                PlayTitleAnim(nextTitleId);
            }
        }

        /// <summary>
        /// Empties the queue before removing the live effect, so no further title is chained after
        /// it.
        /// </summary>
        public void ClearAnimList()
        {
            m_animList.Clear();

            UnityEngine.Camera uiCamera = CRoot.GetInstance().GetCamera().GetUICamera();
            if (null == uiCamera)
                return;

            Transform effect = uiCamera.transform.Find(TITLE_ANIM_NAME);

            if (null != effect)
            {
                effect.gameObject.name = "TitleManager_Anim_waitDestroy";
                effect.gameObject.SetActive(false);
                GameObject.DestroyObject(effect.gameObject);
            }
        }

        /// <summary>
        /// Parses the config asset: each child of the root element becomes a CTitleDesc, and the
        /// timing and layout values come from the root with the defaults shown. Logs an error and
        /// returns false when the asset is missing or parsing throws.
        /// </summary>
        override protected bool OnLoad(TextAsset loadedObj, int UnUsed)
        {
            if (null == loadedObj)
            {
                IHelp.GetLogManager().LogConsole("[Error]:Can't Load titleCfg File!");
                return false;
            }
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver stops the parser from fetching external entities or DTDs.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(loadedObj.text);
                
                // The parsed document holds everything needed, so the cached asset is released
                // right after LoadXml.
                IResourceManager.GetInstance().ClearCache("text/titleCfg");
                loadedObj = null;

                XmlElement root = null != xmlDoc ? xmlDoc.DocumentElement : null;
           
                XmlNodeList nodelist = root.ChildNodes;
                if (null == nodelist)
                    return false;

                for (int i = 0; i < nodelist.Count; ++i)
                {
                    XmlElement subNode = nodelist.Item(i) as XmlElement;
                   
                    m_titleList.Add(new CTitleDesc(CMiscHelp.GetXmlElemInt(subNode, "id", -1),
                               CMiscHelp.GetXmlElemInt(subNode, "level", 0),
                               CMiscHelp.GetXmlElemString(subNode, "midi", string.Empty),
                               CMiscHelp.GetXmlElemString(subNode, "effect", string.Empty),
                               CMiscHelp.GetXmlElemString(subNode, "texture", string.Empty)
                               ));
                }

                m_effectTime = CMiscHelp.GetXmlElemFloat(root, "effectLeng", 2.5f);
                m_titleWidth = CMiscHelp.GetXmlElemFloat(root, "titleWidth", 84f);
                m_titleHeight = CMiscHelp.GetXmlElemFloat(root, "titleHeight", 22f);
                m_posInScreen = CMiscHelp.GetXmlElemFloat(root, "posInScreen", 45f);
                m_desToDanceTag = CMiscHelp.GetXmlElemFloat(root, "desToDanceTag", 30f);
                m_desToWaitTag = CMiscHelp.GetXmlElemFloat(root, "desToWaitTag", 0.1f);

                return true;
            }
            catch
            {
                IHelp.GetLogManager().LogConsole("[Error]:Can't Load titleCfg File!");
                // Any exception discards the entries added so far, so a failed load leaves an
                // empty title list rather than a partial one.
                m_titleList.Clear();
            }

            return false;
        }
    }
}
