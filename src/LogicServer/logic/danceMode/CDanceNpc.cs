/*
 * Models a computer-controlled dancer whose beat judgements are drawn at random from configured
 * percentages for perfect, cool, nice and miss, limited by a minimum and a maximum combo. Its
 * configuration round-trips through XML attributes: SerialToXml writes them, and DeserialFromXml
 * reads the same keys back with defaults. SubmitToStage announces the dancer as a sync-player
 * entity carrying its model, name, position and sub-models. During play, each TriggerBeatKey2Judge
 * call picks a result, scores it through CBeatKeyCtrlNode, and updates the combo, the running and
 * per-section scores and the per-section judge counts. TriggerNextSection and ResetSectionJudge
 * restart the section state, Clear resets progress, and InitParams resets everything.
 */
using System;
using System.Collections.Generic;
using ZaldaDor.Framework.Misc;
using System.Xml;
using ZaldaDor.DanceMode;
using ZaldaDor.Net.Protocol;
using ZaldaDor.Framework.Scene;
namespace ZaldaDor.Logic
{
    public class CDanceNpc
    {
        private int m_nMinCombo;
        private int m_nMaxCombo;
        private int m_nSex;
        //[ perfect, cool, nice, miss]
        private float[] m_fArrayJudges;
        private int m_nModelID;
        private List<int> m_listSubModelItems;
        /// <summary>
        /// Counts of each judge result in the current section; only TriggerBeatKey2Judge raises
        /// them, and ResetSectionJudge, Clear and InitParams zero them.
        /// </summary>
        private int m_curSectionPerfect;
        private int m_curSectionCool;
        private int m_curSectionHit;
        private int m_curSectionMiss;
        /// <summary>
        /// Current combo; it is handed by reference to the score lookup, and it is forced back to
        /// zero once it passes the maximum combo.
        /// </summary>
        private int m_nComboLabor;
        /// <summary>
        /// Running score across all sections; m_nSectionScoreLabor receives the same points but is
        /// zeroed by TriggerNextSection.
        /// </summary>
        private int m_nScoreLabor;
        private int m_nSectionScoreLabor;
        /// <summary>
        /// Stays -1 until SetUserID is called; it is sent as the object ID in SubmitToStage and is
        /// not part of the XML data.
        /// </summary>
        private Int64 m_UserID;
        private int m_PosIndex;
        private string m_NpcName;

        public CDanceNpc()
        {
            m_curSectionPerfect = 0;
            m_curSectionCool = 0;
            m_curSectionHit = 0;
            m_curSectionMiss = 0;
            // One slot for each judge value from 0 through KEY_PERFECT, so KEY_PERFECT has to be
            // the largest judge value for every index used below to fit.
            m_fArrayJudges = new float[(int)enumJudgeResult.KEY_PERFECT + 1];
            m_listSubModelItems = new List<int>();
            InitParams();
        }

        public void SerialToXml(XmlDocument document, ref XmlElement element)
        {
            // Rates are written with two decimals; miss is not written because DeserialFromXml
            // passes the three rates to SetNpcJudgeRate, which recomputes miss as what is left of
            // 100.
            element.SetAttribute("perfect", string.Format("{0:f2}", GetJudgeRate(enumJudgeResult.KEY_PERFECT)));
            element.SetAttribute("cool", string.Format("{0:f2}", GetJudgeRate(enumJudgeResult.KEY_COOL)));
            element.SetAttribute("nice", string.Format("{0:f2}", GetJudgeRate(enumJudgeResult.KEY_HIT)));
            element.SetAttribute("maxCombo", m_nMaxCombo.ToString());
            element.SetAttribute("minCombo", m_nMinCombo.ToString());
            element.SetAttribute("sex", m_nSex.ToString());
            element.SetAttribute("modelID", m_nModelID.ToString());
            element.SetAttribute("name", GetNpcName());
            element.SetAttribute("posIndex", GetPosIndex().ToString());
            // Sub-models are flattened into a count plus numbered attributes subID0, subID1 and so
            // on, the same keys DeserialFromXml reads back.
            element.SetAttribute("subModelCnt", m_listSubModelItems.Count.ToString());
            for (int i = 0; i < m_listSubModelItems.Count; i++)
            {
                element.SetAttribute("subID" + i.ToString(), m_listSubModelItems[i].ToString());
            }
        }

        public void DeserialFromXml(XmlElement element)
        {
            // Missing attributes fall back to 90 percent perfect and 0 for cool and nice, which
            // leaves a 10 percent miss rate.
            float fPerfect = CMiscHelp.GetXmlElemFloat(element, "perfect", 90.0f);
            float fCool = CMiscHelp.GetXmlElemFloat(element, "cool", 0.0f);
            float fCoole = CMiscHelp.GetXmlElemFloat(element, "nice", 0.0f);

            //set the rate
            SetNpcJudgeRate(fPerfect, fCool, fCoole);

            // If the three rates read above sum to more than 100, SetNpcJudgeRate logs, returns
            // false and keeps the rates already held; the remaining fields load regardless.
            SetMinComboVal(CMiscHelp.GetXmlElemInt(element, "minCombo", 10));
            SetMaxComboVal(CMiscHelp.GetXmlElemInt(element, "maxCombo", 40));
            SetSex(CMiscHelp.GetXmlElemInt(element, "sex", 0));
            SetModelID( CMiscHelp.GetXmlElemInt(element, "modelID", 0));
            SetNpcName(CMiscHelp.GetXmlElemString(element, "name", "Npc"));
            SetPosIndex(CMiscHelp.GetXmlElemInt(element, "posIndex", 1));

            int subModelCount = CMiscHelp.GetXmlElemInt(element, "subModelCnt", 0);
            // The list is replaced, not merged; a missing count reads as zero and leaves it empty,
            // and a missing subID attribute adds 0.
            m_listSubModelItems.Clear();
            for (int i = 0; i < subModelCount; i++)
            {
                m_listSubModelItems.Add(CMiscHelp.GetXmlElemInt(element, "subID" + i.ToString(), 0));
            }
        }

        public void SubmitToStage()
        {
            SMsgAddObj bufMsg = new SMsgAddObj();
            bufMsg.ObjectId = GetUserID();
            bufMsg.nModelId = GetModelID();
            bufMsg.nType = (int)ENTITY_TYPE.ENTITY_TYPE_SYNC_PLAYER;
            bufMsg._attachedProp = new CProperty();
            bufMsg._attachedProp.SetInt("PosPoint", GetPosIndex());
            bufMsg._attachedProp.SetInt("Sex", GetSex());
            bufMsg._attachedProp.SetInt("Model", GetModelID());
            bufMsg._attachedProp.SetString("Name", GetNpcName());
            for(int i = 0; i < m_listSubModelItems.Count; i++)
            {
                int modelID = m_listSubModelItems[i];
                // The part number is the two digits just above the lowest five: for modelID
                // 1203001, 1203001 / 100000 = 12 and 12 % 100 = 12, so the ID is stored under the
                // equip key ending in 12.
                int partID = (modelID / 100000) % 100;
                string aCtrlWord = ISceneRole.s_EuqipWords + partID.ToString();
                bufMsg._attachedProp.SetInt(aCtrlWord, modelID);
            }
            CRoot.GetInstance().GetNetService().DispatchMessage(bufMsg);            
        }

        public void Clear()
        {
            // Resets play progress only; judge rates, combo limits, appearance and identity are
            // kept, unlike InitParams.
            m_nComboLabor = 0;
            m_nScoreLabor = 0;
            m_nSectionScoreLabor = 0;
            ResetSectionJudge();
        }

        public void InitParams()
        {
            //Init params
            for (int i = 0; i < (int)enumJudgeResult.KEY_PERFECT + 1; i++)
            {
                m_fArrayJudges[i] = 0;
            }
            // Index 1 starts with the whole 100 and every other judge slot with 0 until
            // SetNpcJudgeRate is called.
            m_fArrayJudges[1] = 100;

            m_nMinCombo = 10;
            m_nMaxCombo = 40;

            m_nSex = 0;
            m_nModelID = 0;

            m_nComboLabor = 0;
            m_nScoreLabor = 0;
            m_nSectionScoreLabor = 0;

            m_UserID = -1;
            m_PosIndex = 1;
            m_NpcName = "Npc";
            ResetSectionJudge();
        }

        public Int64 GetUserID() { return m_UserID; }
        public void SetUserID(Int64 userID) { m_UserID = userID; }

        public string GetNpcName() { return m_NpcName; }
        public void SetNpcName(string name) { m_NpcName = name; }

        public int GetPosIndex() { return m_PosIndex; }
        public void SetPosIndex(int index) { m_PosIndex = index; }

        public int GetCurPerfect() { return m_curSectionPerfect; }
        public int GetCurCool() { return m_curSectionCool; }
        public int GetCurHit() { return m_curSectionHit; }
        public int GetCurMiss() { return m_curSectionMiss; }
        public void ResetSectionJudge() { m_curSectionPerfect = 0; m_curSectionCool = 0; m_curSectionHit = 0; m_curSectionMiss = 0; }
        public void SetMinComboVal( int nVal ) { m_nMinCombo = nVal;  }
        public void SetMaxComboVal(int nVal) { m_nMaxCombo = nVal; }
        public void SetSex(int nSex) { m_nSex = nSex; }
        public void SetModelID(int nModelID) { m_nModelID = nModelID; }
        /// <summary>
        /// An ID already present is not added again, so this method never creates duplicates;
        /// DeserialFromXml adds IDs without this check.
        /// </summary>
        public void AddSubModel(int nModelID) { if(!m_listSubModelItems.Contains(nModelID)) m_listSubModelItems.Add(nModelID); }
        public void RemoveSubModelID(int nModelID) { m_listSubModelItems.Remove(nModelID); }
        /// <summary>
        /// function to get npc's private parameter
        /// </summary>
        public int GetMinComboVal() { return m_nMinCombo; }
        public int GetMaxComboVal() { return m_nMaxCombo; }
        public int GetSex() { return m_nSex; }
        public int GetModelID() { return m_nModelID; }
        public int GetSubModelCount() { return m_listSubModelItems.Count; }
        public int GetSubModelID(int nIndex) 
        {
            // An out-of-range index returns 0 instead of throwing.
            if (0 > nIndex || GetSubModelCount() <= nIndex) return 0;
            return m_listSubModelItems[nIndex]; 
        }

        /// <summary>
        /// npc set proper, auto computer last judge gate
        /// </summary>
        public bool SetNpcJudgeRate(float fPerfect, float fCool, float fNice)
        {
            // Rates are percentages and miss gets whatever the other three leave, e.g. 70 + 15 +
            // 10 = 95 gives miss 5; a sum above 100 is rejected and nothing changes.
            float sumRate = fPerfect + fCool + fNice;
            if( 100 < sumRate ) 
            {
                IHelp.GetLogManager().LogConsole("[Error]: Rate Over 100!!");
                return false;
            }
            m_fArrayJudges[(int)enumJudgeResult.KEY_PERFECT] = fPerfect;
            m_fArrayJudges[(int)enumJudgeResult.KEY_COOL] = fCool;
            m_fArrayJudges[(int)enumJudgeResult.KEY_HIT] = fNice;
            m_fArrayJudges[(int)enumJudgeResult.KEY_MISS] = 100 - sumRate;
            return true;
        }

        public float GetJudgeRate(enumJudgeResult judgeValue)
        {
            int iNdex = (int)judgeValue;
            // Any value outside 0 through KEY_PERFECT is logged and reads as 0.
            if( 0 > iNdex || (int)enumJudgeResult.KEY_PERFECT + 1 <= iNdex )
            {
                IHelp.GetLogManager().LogConsole("[Error]: GetJudgeRate Over Index !!");
                return 0.0f;
            }
            return m_fArrayJudges[iNdex];
        }

        /// <summary>
        /// 触发节拍关键 
        /// </summary>
        public enumJudgeResult TriggerBeatKey2Judge()
        {
            // Once the combo has passed the maximum, this beat is a forced miss: the combo returns
            // to zero and no score is looked up or added.
            if( m_nMaxCombo < m_nComboLabor)
            {
                m_nComboLabor = 0;
                m_curSectionMiss += 1;
                return enumJudgeResult.KEY_MISS;
            }

            enumJudgeResult retVal = enumJudgeResult.KEY_MISS;
            //combo < minCombo 无miss
            if (m_nMinCombo > m_nComboLabor)
            {
                // Below the minimum combo, the draw range shrinks to 100 minus the miss rate and
                // the miss slot is skipped, so miss is returned only if no band is reached, which
                // is logged; with perfect 60, cool 20, nice 10 and miss 10 the draw is in 0 to 90,
                // and a draw of 45 stops in the first band, perfect.
                float fMissRate = m_fArrayJudges[(int)enumJudgeResult.KEY_MISS];
                float fRamdNum = UnityEngine.Random.Range(0f, 100f - fMissRate);
                float rateSum = 0;
                // Bands are summed from KEY_PERFECT downward, so higher judges take the low end of
                // the draw range.
                for (int i = (int)enumJudgeResult.KEY_PERFECT; 0 <= i; --i)
                {
                    if (i == (int)enumJudgeResult.KEY_MISS) continue;

                    rateSum += m_fArrayJudges[i];
                    if (rateSum >= fRamdNum)
                    {
                        retVal = (enumJudgeResult)i;
                        break;
                    }
                }
                if(retVal == enumJudgeResult.KEY_MISS)
                {
                    IHelp.GetLogManager().LogConsole("[Warning]: CDanceNpc Over Value!! LINE:194");
                }
            }
            else
            {
                // From the minimum combo up to the maximum, all four rates take part and the draw
                // covers 0 to 100, so miss comes up at its configured rate.
                float fRamdNum = UnityEngine.Random.Range(0f, 100f);
                float rateSum = 0;
                for (int i = (int)enumJudgeResult.KEY_PERFECT; 0 <= i; --i)
                {
                    rateSum += m_fArrayJudges[i];
                    if (rateSum >= fRamdNum)
                    {
                        retVal = (enumJudgeResult)i;
                        break;
                    }
                }
            }

            // The combo is passed by reference so the score lookup can update it while returning
            // this beat's points; both score totals then get the same points.
            int curScore = CBeatKeyCtrlNode.GetBeatKeyResultScore(retVal, true, ref m_nComboLabor);
            m_nScoreLabor += curScore;
            m_nSectionScoreLabor += curScore;
            if(retVal == enumJudgeResult.KEY_MISS) m_curSectionMiss ++;
            else if( retVal == enumJudgeResult.KEY_HIT ) m_curSectionHit ++;
            else if( retVal == enumJudgeResult.KEY_COOL ) m_curSectionCool ++;
            else m_curSectionPerfect ++;
            return retVal;
        }

        public int GetCombo()
        {
            return m_nComboLabor;
        }

        public int GetSectionScore()
        {
            CPveStage curStage = CPveManager.GetInstance().GetCurStage();
            // A missing current stage is treated as no play mode.
            ENUM_PLAY_MODE curMode = curStage == null? ENUM_PLAY_MODE.PLAY_MODE_NONE : curStage.GetPlayMode();
            // In score mode the section score reports the running total instead of the per-section
            // score.
            if(ENUM_PLAY_MODE.PLAY_MODE_SCORE == curMode)
                return m_nScoreLabor;
            return m_nSectionScoreLabor;
        }

        public int GetTotalScore()
        {
            return m_nScoreLabor;
        }

        public void TriggerNextSection()
        {
            // Only the section score restarts; the per-section judge counts are reset separately
            // by ResetSectionJudge.
            m_nSectionScoreLabor = 0;
        }
    }
}
