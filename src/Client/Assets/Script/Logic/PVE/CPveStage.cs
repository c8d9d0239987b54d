/*
 * Represents one PVE stage built from its own XML file. It holds the scene, music, key and play
 * modes, the NPC opponents, the pass conditions keyed by type, and three score-rate thresholds for
 * star grading. The constructor runs LoadFromXml, which splits the stage ID into chapter and
 * sub-level, reads the file through GetPVEConfig, fills in the settings and creates one NPC per
 * child element. During a run the manager forwards beat, section and commit events here, and each
 * one fans out to every NPC. CommitToStage dispatches property and scene-entry messages through
 * the net service, and IsPassed and GetPassStarCount judge the outcome afterwards.
 */
using System.Xml;
using UnityEngine;
using ZaldaDor.DanceMode;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Scene;
using ZaldaDor.Net.Protocol;
using ZaldaDor.Logic;
using System.Collections.Generic;

namespace ZaldaDor.Logic
{
    public class CPveStage
    {
        private int                 m_nSceneID = 0;
        private int                 m_nMusicID = 0;
        private int                 m_nMusicLevel = 0;
        private bool                m_IsBossLevel = false;              // 是否是BOSS关

        /// <summary>
        /// Overwritten by LoadFromXml; an absent KeyMode or PlayMode attribute becomes the enum
        /// value 0.
        /// </summary>
        private ENUM_KEY_MODE       m_KeyMode = ENUM_KEY_MODE.KEY_MODE_NULL;
        private ENUM_PLAY_MODE      m_PlayMode = ENUM_PLAY_MODE.MODE_SINGLE;

        /// <summary>
        /// Chapter times ten plus sub-level; this decides which PVE file LoadFromXml reads.
        /// </summary>
        private int                 m_stageID = 0;

        /// <summary>
        /// Holds a percentage of the maximum score. Three instances, at index 0 to 2, set the
        /// thresholds for one to three stars.
        /// </summary>
        private class stWinFactor
        {
            public float _fFactorScoreRate = 0.0f;
        }

        // 过关分值比例
        private stWinFactor[]       m_listWinFactor = null;

        // 过关条件
        private Dictionary<int, IBeatKeyFactor>    m_listFactor = null;
        // 过关对手
        private List<CDanceNpc>     m_listNpc = null;

        /// <summary>
        /// The lists and all three thresholds are allocated before loading, so they exist even when
        /// the file is missing; an early failed load leaves zero rates and no NPCs.
        /// </summary>
        public CPveStage(int stageID)
        {
            m_stageID = stageID;
            m_listNpc = new List<CDanceNpc>();
            m_listFactor = new Dictionary<int, IBeatKeyFactor>();
            m_listWinFactor = new stWinFactor[3];
            for (int i = 0; i < m_listWinFactor.Length; i++)
            {
                m_listWinFactor[i] = new stWinFactor();
            }
            LoadFromXml();
        }
        
        private CPveStage()
        {
        }
        
        #region NPC And BeatKey Helper
        /// <summary>
        /// Each of these fan-out calls visits the NPCs in list order.
        /// </summary>
        public void TriggerBeatKey()
        {
            for (int i = 0; i < m_listNpc.Count; i++)
            {
                m_listNpc[i].TriggerBeatKey2Judge();
            }
        }

        public void TriggerNextSection()
        {
            for (int i = 0; i < m_listNpc.Count; i++)
            {
                m_listNpc[i].TriggerNextSection();
            }
        }

        /// <summary>
        /// Ranks the main role and all NPCs by section score to find first and second place. Ties
        /// keep the earlier entrant, and the main role counts first. For example, with the main
        /// role on 50 and NPCs on 70 then 60, 70 takes first and pushes 50 to second, then 60 beats
        /// 50 for second. With no NPCs, both outputs are the main role.
        /// </summary>
        public void TriggerSectionResult(int mainRoleSectionScore, ref long winerUserID, ref long sliverWinerID)
        {
            long maxUserID = IHelp.GetMainRole().GetUserId();
            long sliverUserID = maxUserID;
            int maxScore = mainRoleSectionScore;
            int sliverScore = -1;

            for (int i = 0; i < GetNpcCount(); i++)
            {
                long curUserID = GetNpc(i).GetUserID();
                int curScore = GetNpc(i).GetSectionScore();

                // higher than Max
                if (maxScore < curScore )
                {
                    sliverScore = maxScore;
                    sliverUserID = maxUserID;

                    maxUserID = curUserID;
                    maxScore = curScore;
                }
                // higher than sliver
                else if (sliverScore < curScore)
                {
                    sliverScore = curScore;
                    sliverUserID = curUserID;
                }
            }

            winerUserID = maxUserID;
            sliverWinerID = sliverUserID;
        }

        /// <summary>
        /// Dispatches, in this order, the main role's PosPoint reset, each NPC's submission, the
        /// scene music properties, and finally the scene entry, which counts the NPCs plus one for
        /// the main role.
        /// </summary>
        public void CommitToStage()
        {
            // Main Role
            SMsgChangeProperty msg = new SMsgChangeProperty();
            msg.ObjectId = IHelp.GetMainRole().GetUserId();
            msg.m_PropPtr = new CProperty();
            msg.m_PropPtr.SetInt("PosPoint", 0);
            CRoot.GetInstance().GetNetService().DispatchMessage(msg);

            // NPC
            for (int i = 0; i < GetNpcCount(); i++)
            {
                GetNpc(i).SubmitToStage();
            }

            // SceneProperty
            SMsgSceneProperty msgProperty = new SMsgSceneProperty();
            msgProperty.m_PropPtr = new CProperty();
            msgProperty.m_PropPtr.SetInt("MusicId", m_nMusicID);
            msgProperty.m_PropPtr.SetInt("MusicLevel", m_nMusicLevel);
            CRoot.GetInstance().GetNetService().DispatchMessage(msgProperty);

            // EntryScene
            SMsgEntryScene msgEntryScene = new SMsgEntryScene();
            msgEntryScene.userID = IHelp.GetMainRole().GetUserId();
            msgEntryScene.nSceneModel = m_nSceneID;
            msgEntryScene.nEntryPlayersNum = GetNpcCount() + 1;      // MainRole + Npc
            CRoot.GetInstance().GetNetService().DispatchMessage(msgEntryScene);
        }
        #endregion
        #region Stage Setting
        public void SetSceneID(int sceneID)
        {
            m_nSceneID = sceneID;
        }

        public int GetSceneID()
        {
            return m_nSceneID;
        }

        public void SetMusicInfo(int musicID, int musicLevel)
        {
            m_nMusicID = musicID;
            m_nMusicLevel = musicLevel;
        }

        public void GetMusicInfo(ref int musicID, ref int musicLevel)
        {
            musicID = m_nMusicID;
            musicLevel = m_nMusicLevel;
        }

        public bool IsBossLevel()
        {
            return m_IsBossLevel;
        }

        public ENUM_KEY_MODE GetKeyMode()
        {
            return m_KeyMode;
        }

        public ENUM_PLAY_MODE GetPlayMode()
        {
            return m_PlayMode;
        }
        #endregion

        #region NPC Opration
        /// <summary>
        /// Clears per-run NPC state but keeps the NPC objects.
        /// </summary>
        public void Reset()
        {
            for (int i = 0; i < m_listNpc.Count; i++)
                m_listNpc[i].Clear();
        }

        /// <summary>
        /// Grows or shrinks the list to the requested count, with negatives clamped to 0, keeping
        /// existing NPCs in place. It then reinitialises every NPC and numbers them -1, -2 and so
        /// on by position; these are the IDs that GetNpcByUserID and TriggerSectionResult work
        /// with.
        /// </summary>
        public void SetNpcCount(int count)
        {
            count = Mathf.Max(0, count);
            if (m_listNpc.Count < count)
            {
                int addCount = count - m_listNpc.Count;
                for (int i = 0; i < addCount; i++)
                {
                    m_listNpc.Add(new CDanceNpc());
                }
            }
            else if (m_listNpc.Count > count)
            {
                int removeCount = m_listNpc.Count - count;
                m_listNpc.RemoveRange(count, removeCount);
            }
            for (int i = 0; i < m_listNpc.Count; i++)
            {
                m_listNpc[i].InitParams();
                m_listNpc[i].SetUserID( -(i + 1L));
            }
        }

        public int GetNpcCount()
        {
            return m_listNpc.Count;
        }

        public CDanceNpc GetNpc(int index)
        {
            if (0 > index || GetNpcCount() <= index)
            {
                return null;
            }

            return m_listNpc[index];
        }

        /// <summary>
        /// Linear search that returns null when no NPC has the ID.
        /// </summary>
        public CDanceNpc GetNpcByUserID(long userID)
        {
            for (int i = 0; i < GetNpcCount(); i++)
            {
                if (m_listNpc[i].GetUserID() == userID)
                {
                    return m_listNpc[i];
                }
            }

            return null;
        }
        #endregion

        #region Win Condition
        /// <summary>
        /// Builds a new list on each call, so adding or removing entries does not affect the stage,
        /// though the factor objects themselves are shared references.
        /// </summary>
        public List<IBeatKeyFactor> GetFactorListPtr()
        {
            List<IBeatKeyFactor> tmpList = new List<IBeatKeyFactor>();

            var fe = m_listFactor.GetEnumerator();
            while (fe.MoveNext())
            {
                tmpList.Add(fe.Current.Value);
            }
            return tmpList;
        }

        /// <summary>
        /// Valid levels are 0 to 2; any other level returns false and changes nothing.
        /// </summary>
        public bool SetWinFactor(float scoreRate, int FactorLevel)
        {
            if (0 > FactorLevel || m_listWinFactor.Length <= FactorLevel)
            {
                return false;
            }

            m_listWinFactor[FactorLevel]._fFactorScoreRate = scoreRate;
            return true;
        }

        public bool GetWinFactor(ref float scoreRate, int FactorLevel)
        {
            if (0 > FactorLevel || m_listWinFactor.Length <= FactorLevel)
            {
                return false;
            }

            scoreRate = m_listWinFactor[FactorLevel]._fFactorScoreRate;
            return true;
        }

        /// <summary>
        /// Keyed by factor type, so a second factor of the same type replaces the first; null is
        /// ignored.
        /// </summary>
        public void SetFactor(IBeatKeyFactor factor)
        {
            if (null == factor)
            {
                return;
            }
            m_listFactor[factor.GetFactorType()] = factor;
        }

        public void RemoveFactor(int type)
        {
            if (m_listFactor.ContainsKey(type))
            {
                m_listFactor.Remove(type);
            }
        }

        /// <summary>
        /// Every condition must pass, so a stage with no conditions counts as passed.
        /// </summary>
        public bool IsPassed()
        {
            var fe = m_listFactor.GetEnumerator();
            while (fe.MoveNext())
            {
                if (!fe.Current.Value.Pass())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The beat-key-result condition comes first, then each other condition after a newline;
        /// without that condition, the text starts with a newline.
        /// </summary>
        public string GetFactorString()
        {
            string factor = string.Empty;
                        
            CTextHelp text = CTextHelp.GetInstance();
            text.GetText("txt/* 过关条件：{0}");
			
            if (m_listFactor.ContainsKey((int)IBeatKeyFactor.eFactorType.FactorType_BeatKeyResult))
            {
                factor = m_listFactor[(int)IBeatKeyFactor.eFactorType.FactorType_BeatKeyResult].GetFactorString();
            }

            var fe = m_listFactor.GetEnumerator();
            while (fe.MoveNext())
            {
                if (!(fe.Current.Key == (int)IBeatKeyFactor.eFactorType.FactorType_BeatKeyResult))
                {
                    factor += "\n";
                    factor += fe.Current.Value.GetFactorString();
                }
            }
            return factor;
        }

        /// <summary>
        /// Checks the highest threshold first, each being floor(total × rate / 100). For example, a
        /// maximum of 2000 with rates 60, 75 and 90 gives about 1200, 1500 and 1800, so a score of
        /// 1600 earns 2 stars. Without a beat-key manager the result is 0.
        /// </summary>
        public int GetPassStarCount()
        {
            if (null == IHelp.GetBeatKeyManager())
            {
                return 0;
            }

            BeatKeyResult result = CDanceModeManager.GetDanceModeIns().GetMyTotalBeatKeyResult();
            int score = result.m_Score;
            int total = IHelp.GetBeatKeyManager().GetTotalMaxScore();

            if (Mathf.FloorToInt(total * 0.01f * m_listWinFactor[2]._fFactorScoreRate) <= score)
            {
                return 3;
            }
            else if (Mathf.FloorToInt(total * 0.01f * m_listWinFactor[1]._fFactorScoreRate) <= score)
            {
                return 2;
            }
            else if (Mathf.FloorToInt(total * 0.01f * m_listWinFactor[0]._fFactorScoreRate) <= score)
            {
                return 1;
            }
            return 0;
        }
        #endregion

        #region
        /// <summary>
        /// Returns false without reading any file when the chapter or sub-level is not positive (30
        /// gives sub-level 0), and also returns false when the file is missing or not valid XML.
        /// </summary>
        private bool LoadFromXml()
        {
            int level = 0;
            int subLevel = 0;
            level = CPveManager.StageIDToLevel(m_stageID, ref subLevel);
            if (0 >= level || 0 >= subLevel)
            {
                return false;
            }

            try
            {
                XmlDocument xmlDoc = GetPVEConfig(level, subLevel);
                XmlElement rootElement = xmlDoc != null ? xmlDoc.DocumentElement : null;
                XmlNodeList nodeList = rootElement != null ? rootElement.ChildNodes : null;
                if (null == nodeList)
                {
                    return false;
                }

                m_nSceneID = CMiscHelp.GetXmlElemInt(rootElement, "SceneID", 0);
                m_nMusicID = CMiscHelp.GetXmlElemInt(rootElement, "MusicID", 0);
                // Missing values default to 0, except the music level, which defaults to 1;
                // IsBossLevel is true only when the attribute is present and equals 1.
                m_nMusicLevel = CMiscHelp.GetXmlElemInt(rootElement, "MusicLevel", 1);
                m_IsBossLevel = (rootElement.HasAttribute("IsBossLevel") && 1 == CMiscHelp.GetXmlElemInt(rootElement, "IsBossLevel", 0)) ? true : false;
                m_KeyMode = (ENUM_KEY_MODE)((rootElement.HasAttribute("KeyMode")) ? CMiscHelp.GetXmlElemInt(rootElement, "KeyMode", 0) : 0);
                m_PlayMode = (ENUM_PLAY_MODE)((rootElement.HasAttribute("PlayMode")) ? CMiscHelp.GetXmlElemInt(rootElement, "PlayMode", 0) : 0);
                
                //BeatKey Result
                m_listFactor.Clear();
                // Each condition is created only when its attribute is present on the root, and it
                // reads its own settings from that same element.
                if (rootElement.HasAttribute("FactorBeatKeyResult"))
                {
                    CFactorBeatKeyResult result = new CFactorBeatKeyResult();
                    result.DeserialFromXml(rootElement);
                    this.SetFactor(result);
                }

                if (rootElement.HasAttribute("FactorWinCount"))
                {
                    CFactorBeatKeyWinPoint winPoint = new CFactorBeatKeyWinPoint();
                    winPoint.DeserialFromXml(rootElement);
                    this.SetFactor(winPoint);
                }

                if (rootElement.HasAttribute("FactorScore"))
                {
                    CFactorBeatKeyScore score = new CFactorBeatKeyScore();
                    score.DeserialFromXml(rootElement);
                    this.SetFactor(score);
                }
				
                if (rootElement.HasAttribute("FactorCombo"))
                {
                    CFactorBeatKeyCombo kCombo = new CFactorBeatKeyCombo();
                    kCombo.DeserialFromXml(rootElement);
                    this.SetFactor(kCombo);
                }
				

                // WincondtiionFateor
                float scoreRate = 80.0f;
                // ScoreRate0 to ScoreRate2 set the one- to three-star thresholds and default to 80
                // each when absent, so a file without them gives all three star levels the same
                // threshold.
                for (int i = 0; i < 3; ++i)
                {
                    scoreRate = CMiscHelp.GetXmlElemFloat(rootElement, "ScoreRate" + i, 80.0f);
                    SetWinFactor(scoreRate, i);
                }

                // npc
                m_listNpc.Clear();
                // Because the list is cleared first, SetNpcCount builds fresh NPCs, one per child
                // of the root, before each reads its element. A non-element child fails the cast,
                // and the catch turns that into a false return.
                SetNpcCount(nodeList.Count);
                for (int i = 0; i < nodeList.Count; ++i)
                {
                    XmlElement oneElement = (XmlElement)nodeList.Item(i);
                    GetNpc(i).DeserialFromXml(oneElement);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion 

        #region Inner Helper Function
        /// <summary>
        /// Reads PVE/&lt;chapter&gt;_&lt;sub&gt; (for example PVE/2_3) with external entity
        /// resolution turned off. It returns null when the asset is missing or is not valid XML,
        /// and releases the cached asset in every case.
        /// </summary>
        private XmlDocument GetPVEConfig(int mainLevel, int subLevel)
        {
            XmlDocument xmlDoc = null;
            string fileName = "PVE/" + mainLevel + "_" + subLevel;
            TextAsset xmlAsset = (TextAsset)IResourceManager.GetInstance().CreateResource(fileName, false);
            if (null != xmlAsset)
            {
                try
                {
                    xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(xmlAsset.text);
                }
                catch
                {
                    xmlDoc = null;
                }
            }
            IResourceManager.GetInstance().ClearCache(fileName);
            return xmlDoc;
        }

        #endregion
    }
}
