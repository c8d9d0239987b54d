/*
 * Acts as the single shared coordinator for PVE mode. It turns chapter and sub-level pairs into
 * stage IDs, builds one CPveStage per ID on first use and caches it, and forwards beat-key,
 * section and commit events to the stage chosen by the current level. Pass results come either
 * from a finished run or from the server's list reply. They feed the stars, best scores and
 * highest passed stage that, together with the chapter sizes from the base config, decide which
 * stages are unlocked. StartPveMode and StopPveMode bracket a run: StartPveMode creates or resets
 * a server simulator that AsSimulatorMsg can route outgoing messages through. A story index stored
 * on the server selects entries from a sorted story config, and requests go out as CDataArray
 * payloads that are flushed.
 */
using System.Xml;
using UnityEngine;
using ZaldaDor.Logic;
using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Net.Protocol;
using ZaldaDor.DanceMode;
using ZaldaDor.Framework.Resource;
using System;
using System.Collections.Generic;
using ZaldaDor.Framework.Scene;

namespace ZaldaDor.Logic
{
    public class CPveManager
    {
        #region PveManager Member
        /// <summary>
        /// Set by RequestCheckEnergyState and invoked at most once, by a reply carrying 1, which
        /// then clears it.
        /// </summary>
        public delegate void CheckEnergyStateCallback();
        private CheckEnergyStateCallback    m_cbCheckEnergyState = null;

        /// <summary>
        /// Exists only between StartPveMode and StopPveMode, and ClearAll also drops it;
        /// AsSimulatorMsg routes through it while it is set.
        /// </summary>
        private CServerSimulator            m_pSimulator = null;
        private bool                        m_bPveMode = false;

        /// <summary>
        /// Current chapter and sub-level, which GetCurStage combines into a stage ID. StopPveMode
        /// sets both to -1, so no stage resolves until SetCurLevel is called again.
        /// </summary>
        private int                         m_nLevel = 0;
        private int                         m_nSubLevel = 0;

        /// <summary>
        /// Stays -1 until OnFreshStoryIndex reads the server value; it is used as a position in the
        /// sorted m_StoryConfig.
        /// </summary>
        private int                         m_pveStoryIdx = -1;

        // 完成关卡星级
        private class stPassedInfo
        {
            public int _PassedStar = 0;
            public int _PassedScore = 0;
        }

        /// <summary>
        /// Highest stage ID seen in any pass result; this is a stage ID, not a chapter, and -1
        /// means nothing is recorded yet.
        /// </summary>
        private int                             m_PassedMaxLevel = -1;
        /// <summary>
        /// True while a pass-list request is outstanding, so QueryPVEServerList does not send a
        /// duplicate.
        /// </summary>
        private bool                            m_QueryServerPVEList = false;
        /// <summary>
        /// Stars and best score per passed stage ID; its Count is what GetPassedLevel reports.
        /// </summary>
        private Dictionary<int, stPassedInfo>   m_DictionPassedStar = new Dictionary<int, stPassedInfo>();
        /// <summary>
        /// Cache of stage objects by ID, filled by GetStage and kept across ClearAll.
        /// </summary>
        private Dictionary<int, CPveStage>      m_dictionStages = new Dictionary<int, CPveStage>();

        #region PVE剧情控制
        /// <summary>
        /// Null until first needed; GetCurStoryConfig and FreshStoryIndexByMaxPassedStageID create
        /// it and fill it once.
        /// </summary>
        private List<stStoryConfig> m_StoryConfig = null;
        public class stStoryConfig
        {
            public int _stageIdx = 0;

            public int _pageIdx = 0;

            public string _showHead = string.Empty;

            public string _dialog = string.Empty;

            /// <summary>
            /// Null entries sort first. Other entries are ordered by stage ID and then by page
            /// within a stage, so all pages of one stage sit together in page order.
            /// </summary>
            public static int Sortfunctor(stStoryConfig lth, stStoryConfig rth)
            {
                if (null == lth)
                {
                    return (null == rth) ? 0 : -1;
                }
                if (null == rth)
                {
                    return 1;
                }
                if (lth._stageIdx == rth._stageIdx)
                {
                    return lth._pageIdx.CompareTo(rth._pageIdx);
                }
                return lth._stageIdx.CompareTo(rth._stageIdx);
            }
        }
        #endregion
        #endregion

        #region singleton
        private static CPveManager    s_instance = null;
        private CPveManager()
        {
            m_pSimulator = null;
            m_bPveMode = false;
            m_QueryServerPVEList = false;
            m_pveStoryIdx = -1;
            m_PassedMaxLevel = -1;
            m_DictionPassedStar = new Dictionary<int, stPassedInfo>();
            m_dictionStages = new Dictionary<int, CPveStage>();
            m_StoryConfig = null;
            m_SectionStageCount = new Dictionary<int, int>();
            m_cbCheckEnergyState = null;

            IsBaseConfigReady = false;
        }
        /// <summary>
        /// Created lazily on the first call and shared by every later caller.
        /// </summary>
        public static CPveManager GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new CPveManager();
                return s_instance;
            }

            return s_instance;
        }
        #endregion

        #region PVEConfig
        /// <summary>
        /// Packs a chapter and sub-level into one ID; for example, chapter 3 with sub-level 2 gives
        /// 32. The round trip through StageIDToLevel only holds for sub-levels 0 to 9.
        /// </summary>
        public static int LevelToStageID(int mainLevel, int subLevel)
        {
            return mainLevel * 10 + subLevel;
        }

        /// <summary>
        /// Inverse of LevelToStageID: 32 gives chapter 3 and sub-level 2. Integer division
        /// truncates toward zero, so -1 gives chapter 0 and sub-level -1.
        /// </summary>
        public static int StageIDToLevel(int stageID, ref int subLevel)
        {
            int mainLevel = stageID / 10;
            subLevel = stageID % 10;

            return mainLevel;
        }

        // 关卡挑战
        public void SwitchToSpecifiedStage(int mainLevel, int subLevel)
        {
            // The PVE page receives a zero-based chapter, so chapter 2 is pushed as 1, while the
            // sub-level is pushed unchanged.
            CDataArray data = new CDataArray();
            data.Push(mainLevel - 1);
            data.Push(subLevel);
            CDelayWndMessage msg = new CDelayWndMessage(0, data);

            // The message is posted only if the page window is already bound; the page switch
            // happens either way.
            IDelayBindWndBase wnd = CDelayBindWndCtrl.GetInstance().FindDelayBindWnd(enumPersonPage.PersonPage_PVE);
            if (null != wnd)
            {
                wnd.PostMessage(msg);
            }

            CDelayBindWndCtrl.GetInstance().ChangePage(enumPersonPage.PersonPage_PVE);
        }

        /// <summary>
        /// A second call before the reply replaces the earlier callback, so only the latest caller
        /// is notified.
        /// </summary>
        public void RequestCheckEnergyState(int stageID, CheckEnergyStateCallback cbCheckEnergyState)
        {
            m_cbCheckEnergyState = cbCheckEnergyState;

            CDataArray data = new CDataArray();
            data.Push(1505);
            data.Push(stageID);
            data.Flush();
        }

        /// <summary>
        /// Only a value of 1 at index 1 runs the stored callback. It is cleared afterwards so a
        /// repeated reply cannot run it twice, and any other value leaves the callback in place.
        /// </summary>
        public void ResponseCheckEnergyState(CDataArray info)
        {
            if (null == info)
            {
                return;
            }
            bool result = (1 == info.GetInt(1)) ? true : false;
           
            if (result)
            {
                if(null != m_cbCheckEnergyState)
                {
                    m_cbCheckEnergyState();
                    m_cbCheckEnergyState = null;
                }
            }
            else
            {
            }
        }

        public CPveStage GetStage(int mainLevel, int subLevel)
        {
            int stageID = LevelToStageID(mainLevel, subLevel);
            return GetStage(stageID);
        }

        /// <summary>
        /// IDs of zero or below yield null. Any other ID, configured or not, gets a stage built on
        /// its first request, whose constructor reads that stage's XML; later calls return the
        /// cached object.
        /// </summary>
        public CPveStage GetStage(int stageID)
        {
            CPveStage pStage = null;
            if (0 >= stageID)
            {
                return null;
            }

            if (m_dictionStages.TryGetValue(stageID, out pStage))
            {
                return pStage;
            }

            pStage = new CPveStage(stageID);
            m_dictionStages.Add(stageID, pStage);
            return pStage;
        }

        /// <summary>
        /// Resolves to null before any level is set (0,0 gives ID 0) and after StopPveMode (-1,-1
        /// gives ID -11).
        /// </summary>
        public CPveStage GetCurStage()
        {
            int stageID = LevelToStageID(m_nLevel, m_nSubLevel);
            return GetStage(stageID);
        }

        /// <summary>
        /// These NPC helpers fall back to 0 or null when no current stage resolves.
        /// </summary>
        public int GetNpcCount()
        {
            CPveStage pStage = GetCurStage();
            return (null != pStage) ? pStage.GetNpcCount() : 0;
        }

        public CDanceNpc GetNpc(int index)
        {
            CPveStage pStage = GetCurStage();
            return (null != pStage) ? pStage.GetNpc(index) : null;
        }

        public CDanceNpc GetNpcByUserID(long userID)
        {
            CPveStage pStage = GetCurStage();
            return (null != pStage) ? pStage.GetNpcByUserID(userID) : null;
        }
        #endregion

        #region Runtime
        /// <summary>
        /// Resets the mode, the simulator and the pass data, but keeps the stage cache, the current
        /// level and the story data.
        /// </summary>
        public void ClearAll()
        {
            m_pSimulator = null;
            m_bPveMode = false;
            m_QueryServerPVEList = false;
            m_PassedMaxLevel = -1;
            m_DictionPassedStar.Clear();
        }

		public bool IsPveMode()
        {
            return m_bPveMode;
        }

        /// <summary>
        /// An existing simulator is reset and reused instead of being recreated.
        /// </summary>
        public void StartPveMode()
        {
            if (null == m_pSimulator)
            {
                m_pSimulator = new CServerSimulator();
            }
            else
            {
                m_pSimulator.Reset();
            }

            CPveStage pStage = null;
            pStage = GetCurStage();
            // Clears the current stage's NPC state and takes its key mode. When no stage resolves,
            // for example right after StopPveMode, the key mode falls back to KEY_MODE_PAOPAO.
            if (null != pStage)
            {
                pStage.Reset();
                CDanceModeManager.KeyMode = pStage.GetKeyMode();
            }
            else
            {
                CDanceModeManager.KeyMode = ENUM_KEY_MODE.KEY_MODE_PAOPAO;
            }

            // The flag must be set first, because SynchPVEState sends nothing unless IsPveMode
            // returns true.
            m_bPveMode = true;
            SynchPVEState(true);
        }

        public void StopPveMode()
        {
            if (null != m_pSimulator)
            {
                m_pSimulator = null;
            }

            // Called before the flag is cleared for the same reason; swapping these two lines
            // would suppress the message sent with false.
            SynchPVEState(false);
            m_bPveMode = false;
            m_nLevel = -1;
            m_nSubLevel = -1;
        }

        public void SetCurLevel(int level, int subLevel)
        {
            m_nLevel = level;
            m_nSubLevel = subLevel;
        }

        public void GetCurLevel(ref int Level, ref int SubLevel)
        {
            Level = m_nLevel;
            SubLevel = m_nSubLevel;
        }

        /// <summary>
        /// Returns true only while a simulator exists and it claims the message; without a
        /// simulator every message yields false.
        /// </summary>
        public bool AsSimulatorMsg(CDataArray msg)
        {
            if(null != m_pSimulator && m_pSimulator.Intercept2ServerMsg(msg))
            {
                return true;
            }
            return false;
        }
        #endregion

        #region BeatKeyLogic
        /// <summary>
        /// This method and the next three forward to the current stage and do nothing when no stage
        /// resolves.
        /// </summary>
        public void TriggerBeatKey()
        {
            CPveStage pStage = GetCurStage();
            if(null != pStage)
            {
                pStage.TriggerBeatKey();
            }
        }

        public void TriggerNextSection()
        {
            CPveStage pStage = GetCurStage();
            if(null != pStage)
            {
                pStage.TriggerNextSection();
            }
        }

        public void TriggerSectionResult(int mainRoleSectionScore, ref long winerUserID, ref long sliverWinerID)
        {
            CPveStage pStage = GetCurStage();
            if(null != pStage)
            {
                pStage.TriggerSectionResult(mainRoleSectionScore, ref winerUserID, ref sliverWinerID);
            }
        }

        public void CommitToStage()
        {
            CPveStage pStage = GetCurStage();
            if(null != pStage)
            {
                pStage.CommitToStage();
            }
        }
        #endregion

        #region LevelPass
        /// <summary>
        /// Splits the highest passed stage ID back into chapter and sub-level; with nothing
        /// recorded, -1 becomes chapter 0 and sub-level -1.
        /// </summary>
        public int GetMaxPassedLevel(ref int subLevel)
        {
            return StageIDToLevel(m_PassedMaxLevel, ref subLevel);
        }

        public int GetMaxPassedStageID()
        {
            return m_PassedMaxLevel;
        }

        /// <summary>
        /// Results with no stars are ignored. Stars and score are each kept at their best
        /// independently, so the stored score may come from a different run than the stored stars.
        /// </summary>
        public void SetLevelResultPassedStar(int mainLevel, int subLevel, int star, int score)
        {
            if (0 < star)
            {
                int stageID = LevelToStageID(mainLevel, subLevel);
                m_PassedMaxLevel = Mathf.Max(m_PassedMaxLevel, stageID);
                if (m_DictionPassedStar.ContainsKey(stageID))
                {
                    m_DictionPassedStar[stageID]._PassedStar = Mathf.Max(star, m_DictionPassedStar[stageID]._PassedStar);
                    m_DictionPassedStar[stageID]._PassedScore = Mathf.Max(score, m_DictionPassedStar[stageID]._PassedScore);
                }
                else
                {
                    stPassedInfo info = new stPassedInfo();
                    info._PassedStar = star;
                    info._PassedScore = score;
                    m_DictionPassedStar[stageID] = info;
                }
            }
        }

        /// <summary>
        /// Index 0 is skipped and index 1 holds the entry count, followed by a stage ID, stars and
        /// score for each entry; for example, count 2, then 11,3,900, then 12,1,400. Unlike
        /// SetLevelResultPassedStar, entries replace existing ones instead of keeping the best
        /// values.
        /// </summary>
        public void SetLevelResultByServer(CDataArray msg)
        {
            int pos = 0;
            int iPassedLevelCount = msg.GetInt(++pos);
            int stageID = 0;
            for (int i = 0; i < iPassedLevelCount; i++)
            {
                stageID = msg.GetInt(++pos);
                m_PassedMaxLevel = Mathf.Max(m_PassedMaxLevel, stageID);
                stPassedInfo info = new stPassedInfo();
                info._PassedStar = msg.GetInt(++pos);
                info._PassedScore = msg.GetInt(++pos);
                m_DictionPassedStar[stageID] = info;
            }

            m_PassedMaxLevel = Mathf.Max(m_PassedMaxLevel, stageID);

            // Lets QueryPVEServerList send again.
            m_QueryServerPVEList = false;
        }

        public int GetPassedLevel()
        {
            return m_DictionPassedStar.Count;
        }

        /// <summary>
        /// Stages with no record report 0 stars and a score of 0.
        /// </summary>
        public int GetLevelResult(int mainLevel, int subLevel, ref int maxScore)
        {
            int stageID = LevelToStageID(mainLevel, subLevel);
            maxScore = 0;
            stPassedInfo passedInfo = null;
            if (m_DictionPassedStar.TryGetValue(stageID, out passedInfo))
            {
                maxScore = passedInfo._PassedScore;
                return passedInfo._PassedStar;
            }
            return 0;
        }

        /// <summary>
        /// Sums stars over sub-levels 1 up to the chapter's configured count; for example, records
        /// of 3 and 2 stars plus one unplayed stage give 5.
        /// </summary>
        public int GetStagePassStarCount(int mainLevel)
        {
            int stagePassCount = 0;
            int subLevelCount = GetSubLevelCount(mainLevel);
            int stageID = 0;
            for (int i = 1; i <= subLevelCount; i++)
            {
                stageID = LevelToStageID(mainLevel, i);
                stPassedInfo passedInfo = null;
                if(m_DictionPassedStar.TryGetValue(stageID, out passedInfo))
                {
                    if (null == passedInfo)
                        continue;
                    stagePassCount += passedInfo._PassedStar;
                }
            }
            return stagePassCount;
        }

        /// <summary>
        /// Returns false without sending while an earlier request is still pending.
        /// </summary>
        public bool QueryPVEServerList()
        {
            if (m_QueryServerPVEList)
            {
                return false;
            }

            m_QueryServerPVEList = true;

            CDataArray data = new CDataArray();
            data.Push(1053);

            data.Flush();
            return true;
        }
        
        /// <summary>
        /// Sends nothing outside PVE mode, which fixes the call order in StartPveMode and
        /// StopPveMode.
        /// </summary>
        public void SynchPVEState(bool intoPVE)
        {
            if (!IsPveMode())
            {
                return;
            }

            CDataArray data = new CDataArray();
            data.Push(941);
            data.Push(intoPVE ? 2 : 1);
            data.Flush();
        }
        #endregion

        #region PVEBaseConfig

        /// <summary>
        /// Loads only once: after a success, IsBaseConfigReady blocks reloads, while a failure
        /// leaves it false so a later call tries again.
        /// </summary>
        public void LoadBaseConfig()
        {
            if (IsBaseConfigReady)
            {
                return;
            }

            TextAsset xmlAsset = (TextAsset)IResourceManager.GetInstance().CreateResource("Config/pveCfg", false);
            if (null == xmlAsset)
            {
                IHelp.GetLogManager().LogConsole("[Error]:Can't Load pveCfg File!");
                return;
            }

            try 
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xmlAsset.text);

                XmlElement rootElement = xmlDoc != null ? xmlDoc.DocumentElement : null;
                XmlNodeList nodeList = rootElement.ChildNodes;
                if (null == nodeList)
                {
                    return;
                }

                // Cleared before refilling, so a retry after a partial failure starts empty.
                m_SectionStageCount.Clear();

                for (int index = 0; index < nodeList.Count; ++index)
                {
                    XmlElement node = nodeList.Item(index) as XmlElement;
                    // Missing attributes read as -1. A repeated id makes Add throw; the catch logs
                    // it and the ready flag stays false.
                    int section = CMiscHelp.GetXmlElemInt(node, "id", -1);
                    int subLevelCount = CMiscHelp.GetXmlElemInt(node, "stage_count", -1);

                    m_SectionStageCount.Add(section, subLevelCount);
                }

                IsBaseConfigReady = true;
            }
            catch (Exception e)
            {
                IHelp.GetLogManager().LogFile(e.Message);
            }
            finally
            {
                // The cached asset is released whether parsing succeeded or not.
                IResourceManager.GetInstance().ClearCache("Config/pveCfg");
                xmlAsset = null;
            }
        }

        public bool IsBaseConfigReady { get; set; }

        public int GetSectionCount()
        {
            return m_SectionStageCount.Count;
        }

        /// <summary>
        /// Clamps the chapter into 1 to the section count and looks it up by key; with 4 chapters,
        /// a request for chapter 9 reads chapter 4. This relies on config ids running from 1 to N,
        /// because a missing key makes the indexer throw.
        /// </summary>
        public int GetSubLevelCount(int mainLevel)
        {
            int cOffSet = 1;
            int mainLv = Mathf.Clamp(mainLevel, cOffSet, m_SectionStageCount.Count);
            return m_SectionStageCount[mainLv];
        }

        /// <summary>
        /// Steps to the next sub-level, or else to the first sub-level of the next chapter, and
        /// stays on the last stage at the very end. With 3 chapters of 5 sub-levels each, (2,3)
        /// gives 24, (2,5) gives 31 and (3,5) gives 35.
        /// </summary>
        public int GetNextPveStageID(int mainLevel, int subLevel)
        {
            // 本关卡总子关数
            int maxSubLevel = GetSubLevelCount(mainLevel);
            // PVE总关卡数
            int maxMainLevel = GetSectionCount();

            int curMainLevel = Mathf.Clamp(mainLevel, 1, maxMainLevel);

            if (maxSubLevel > subLevel)
            {
                return LevelToStageID(curMainLevel, subLevel + 1);
            }
            else if (maxMainLevel > curMainLevel)
            {
                return LevelToStageID(curMainLevel + 1, 1);
            }

            return LevelToStageID(curMainLevel, maxSubLevel);
        }

        #region 当前pve关卡解锁状态
        /// <summary>
        /// 关卡解锁情况
        /// </summary>
        /// <param name="mainLevel">mainLevel == 章节数</param>
        /// <param name="subLevel">subLevel == 该章下的关卡</param>
        /// <returns>返回该关卡是否是已解锁</returns>
        public bool IsUnlockedAlready(int mainLevel, int subLevel)
        {
            return IsUnlockedAlready(LevelToStageID(mainLevel, subLevel));
        }

        /// <summary>
        /// A stage is unlocked when its ID is at most the one after the highest passed stage; for
        /// example, a highest pass of 23 in a 5-stage chapter 2 unlocks everything up to 24. The
        /// comparison uses raw IDs, so every stage of an earlier chapter counts as unlocked.
        /// </summary>
        public bool IsUnlockedAlready(int stageID)
        {
            int nMaxPassedLevel = 0;
            int nMaxPassedSubLevel = 0;

            nMaxPassedLevel = GetMaxPassedLevel(ref nMaxPassedSubLevel);
            int nNextLevel = GetNextPveStageID(nMaxPassedLevel, nMaxPassedSubLevel);

            return (stageID <= nNextLevel) ? true : false;
        }
        #endregion
        #endregion

        #region PVE剧情控制
        public int GetCurStoryIndex()
        {
            return m_pveStoryIdx;
        }

        /// <summary>
        /// Reads the index the server stores on the main role, defaulting to 0 when it is absent.
        /// </summary>
        public void OnFreshStoryIndex()
        {
            CProperty netProperty = IHelp.GetMainRole().GetNetProperty();
            m_pveStoryIdx = netProperty.GetInt("PVEStoryIndex", 0);
        }

        /// <summary>
        /// Only sends the index and leaves the local value unchanged; OnFreshStoryIndex or
        /// NextPveStory keep the local copy in step.
        /// </summary>
        public void SetCurStoryIndex(int storyIdx)
        {
            CDataArray data = new CDataArray();
            data.Push(1110);
            data.Push(storyIdx);
            data.Flush();
        }

        /// <summary>
        /// Advances the local index first and then reports the new value.
        /// </summary>
        public void NextPveStory()
        {
            m_pveStoryIdx++;
            SetCurStoryIndex(m_pveStoryIdx);
        }

        /// <summary>
        /// Expects m_StoryConfig to exist already; both callers create it before calling. Any
        /// exception is swallowed, keeping whatever entries were added before it.
        /// </summary>
        public void LoadStoryConfig()
        {
            TextAsset xmlAsset = (TextAsset)IResourceManager.GetInstance().CreateResource("Config/pveStoryConfig", false);
            if (null == xmlAsset)
            {
                IHelp.GetLogManager().LogConsole("[Error]:Can't Load pveStoryCfg File!");
                return ;
            }

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xmlAsset.text);
                IResourceManager.GetInstance().ClearCache("Config/pveStoryConfig");
                xmlAsset = null;

                XmlElement rootElement = xmlDoc != null ? xmlDoc.DocumentElement : null;
                XmlNodeList nodeList = rootElement.ChildNodes;
                if (null == nodeList)
                {
                    return ;
                }

                for (int index = 0; index < nodeList.Count; ++index)
                {
                    XmlElement node = nodeList.Item(index) as XmlElement;
                    stStoryConfig storyConfig = new stStoryConfig();
                    // Missing level and subLv attributes both read as -1, which gives stage ID -11
                    // and sorts ahead of real stages.
                    storyConfig._stageIdx = LevelToStageID(CMiscHelp.GetXmlElemInt(node, "level", -1), CMiscHelp.GetXmlElemInt(node, "subLv", -1));
                    storyConfig._pageIdx = CMiscHelp.GetXmlElemInt(node, "pageIdx", -1);
                    storyConfig._showHead = CMiscHelp.GetXmlElemString(node, "showHead", string.Empty);
                    storyConfig._dialog = CMiscHelp.GetXmlElemString(node, "dialog", string.Empty);
                    m_StoryConfig.Add(storyConfig);
                }

                // After sorting, the story index is a position in stage-then-page order rather
                // than file order.
                m_StoryConfig.Sort(stStoryConfig.Sortfunctor);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads the story config on the first call only; an index below 0 or past the end yields
        /// null.
        /// </summary>
        public stStoryConfig GetCurStoryConfig()
        {
            if (null == m_StoryConfig)
            {
                m_StoryConfig = new List<stStoryConfig>();
                LoadStoryConfig();
            }

            int storyIdx = GetCurStoryIndex();
            if (0 > storyIdx || storyIdx >= m_StoryConfig.Count)
            {
                return null;
            }

            return m_StoryConfig[storyIdx];
        }
        #endregion

        #region 兼容老用户处理
        /// <summary>
        /// Derives a story position from pass progress: the first sorted entry whose stage is at or
        /// beyond the highest passed stage. For example, entries for stages 11, 11, 12 and 21 with
        /// 12 passed give index 2.
        /// </summary>
        public void FreshStoryIndexByMaxPassedStageID()
        {
            // 未满足条件
            int maxPassStageID = GetInstance().GetMaxPassedStageID();
            if (0 == maxPassStageID)
            {
                return;
            }

            // 未加载Config
            if (null == m_StoryConfig)
            {
                m_StoryConfig = new List<stStoryConfig>();
                LoadStoryConfig();
            }

            int curStoryIndex = GetCurStoryIndex();
            // 最后一关
            if (curStoryIndex >= m_StoryConfig.Count)
            {
                GetInstance().SetCurStoryIndex(m_StoryConfig.Count);
                return;
            }

            // 遍历Config 设法查找匹配项
            for (int i = 0; i < m_StoryConfig.Count; i++)
            {
                // 找到第一个匹配度高的
                if (m_StoryConfig[i]._stageIdx >= maxPassStageID)
                {
                    GetInstance().SetCurStoryIndex(i);
                    return;
                }
            }

            // Defalut：某些关卡未配置
            GetInstance().SetCurStoryIndex(m_StoryConfig.Count);
        }
        #endregion

        #region Inner Property
        private CServerSimulator GetServerSimulator() { return m_pSimulator; }
        #endregion
        
        /// <summary>
        /// Maps each chapter id to its number of sub-levels; filled by LoadBaseConfig, and its
        /// Count is the chapter total.
        /// </summary>
        private Dictionary<int, int> m_SectionStageCount = new Dictionary<int, int>();  // <章数, 子关数>
    }
}
