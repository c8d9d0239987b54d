/*
 * Tracks beat-key play for one song in dance mode: the maximum score of each music section, a
 * count of judged keys, the end grade, the tap areas already claimed in the current update, and a
 * per-layer queue of sprite draws. OnPreImplementMusicCfg sorts the section and key sequences and
 * fills the per-section maxima and the sequence summaries that CalcBeatKeyLevel reads. OnUpdate
 * clears the claimed tap areas, which keys then fill through PushClkAreaMark and check through
 * IsClkAreaMarked. OnPaint empties the layer queues and has the movie system paint, during which
 * keys queue draws with the PushDrawCommand methods. OnPaintEnd flushes text, replays and empties
 * every queue into CImageHelp, then flushes it. Score, combo and section results come from the
 * CBeatKeyCtrlNode child.
 */
using System;
using System.Collections.Generic;
using ZaldaDor.Framework;
using ZaldaDor.Logic;
using ZaldaDor.Framework.Misc; 
using ZaldaDor.Framework.Movie;

using UnityEngine;

namespace ZaldaDor.DanceMode
{
    public class CBeatKeyManager : ILogicBase
    {
        /// <summary>
        /// Lazy cache of help-image sizes indexed by beat-key type value, created with 7 slots; -1
        /// marks a slot not yet measured. Only GetHelpImageWidth reads or fills it.
        /// </summary>
        private static float[] s_HelpImageWidth = null;

        private const float CONST_READY_TIME = 4.0f;

        private CBeatKeyCtrlNode m_CtrlNode = null;


        /// <summary>
        /// Starts at 120 and is replaced in OnReset by the current music's BPM; GetJudgeAnimTime
        /// derives from it.
        /// </summary>
        private int m_nCurBpm = 120;

        private Texture2D m_beatkeyTexture = null;

        /// <summary>
        /// Draw records grouped by layer number. OnPaint clears the map each frame, keys add
        /// records while painting, and OnPaintEnd replays and empties each list.
        /// </summary>
        private Dictionary<int, BetterList<Framework.Misc.CImageHelp.DrawData>> m_DrawCall = new Dictionary<int, BetterList<Framework.Misc.CImageHelp.DrawData>>();

        /// <summary>
        /// One entry per music section holding the score of an all-perfect play of that section;
        /// rebuilt by OnPreImplementMusicCfg.
        /// </summary>
        private List<int> m_SectionMaxScore = new List<int>();

        /// <summary>
        /// Tap rectangles already taken by a key during the current update; cleared at the start of
        /// each OnUpdate.
        /// </summary>
        private BetterList<Rect> m_RtClkArea = new BetterList<Rect>();

        /// <summary>
        /// Cached result of GetJudgeAnimTime; -1 means not computed yet, and OnReset sets it back
        /// to -1.
        /// </summary>
        private float m_fTimeJudgeAnimTime = -1.0f;

        /// <summary>
        /// Set to 1 by TellExistBeatKeyColor and consumed by the next OnUpdate.
        /// </summary>
        private int m_BeatKeyColorState = 0;

        /// <summary>
        /// Key sequence kept in classic key mode; CalcBeatKeyLevel counts its scored keys.
        /// </summary>
        private CAnimSequence m_ptrClassicalKeyInfo = null;

        /// <summary>
        /// Summary of the key sequence in non-classic modes; its judgeCount is the grade target in
        /// CalcBeatKeyLevel.
        /// </summary>
        private CBeatKeySequenceInfo m_ptrCurBeatKeyInfo = null;


        /// <summary>
        /// Incremented by every PushJudgeResult and set to 0 in OnReset.
        /// </summary>
        private int m_nBeatKeyJudged = 0;

        private ZaldaDor.DanceMode.RevenueDetailData m_RevenueDetail = null;

        public CBeatKeyManager()
        { 
            // The control node is added as a child, and every score, combo and result query goes
            // through it.
            m_CtrlNode = new CBeatKeyCtrlNode();

            AddChild(m_CtrlNode);

            // This atlas texture is stored in every queued draw record.
            m_beatkeyTexture = ZaldaDor.Framework.CUIAtlasHelp.GetImageTexuture("ui/beatkey/beatkey_items");

            m_ptrCurBeatKeyInfo = null;
            m_nBeatKeyJudged = 0;

            m_RevenueDetail = new RevenueDetailData();


        }

        /// <summary>
        /// Keeps key numbers for one update: OnUpdate skips ResetAllKeyNum when this flag is set,
        /// so it has to be called in every update that should keep them.
        /// </summary>
        public void TellExistBeatKeyColor()
        {
            m_BeatKeyColorState = 1;
        }


        protected  override void OnUpdate()
        {

            // Tap claims last one update, so a tap from the previous update cannot block keys now.
            m_RtClkArea.Clear();


            if (m_BeatKeyColorState == 0)
            {
                // With no call to TellExistBeatKeyColor since the last update, key numbers are
                // reset; otherwise the flag is cleared, and the next update resets unless it is
                // raised again.
                GetCtrlNode().ResetAllKeyNum();
            }
            else
            {
                m_BeatKeyColorState = 0;
            }
            
        }

        /// <summary>
        /// Stores a rectangle centred on the tap point. For example, centre (100, 50) with width 40
        /// and height 20 gives x 80, y 40.
        /// </summary>
        public void PushClkAreaMark(Vector2 center, float fWidth, float fHeight)
        {
            Rect rt = new Rect();

            rt.x = center.x - 0.5f * fWidth;
            rt.y = center.y - 0.5f * fHeight;
            rt.width = fWidth;
            rt.height = fHeight;

            m_RtClkArea.Add(rt);
        }

        /// <summary>
        /// Linear scan over this update's claims; true if the rectangle intersects any of them,
        /// false when none are stored.
        /// </summary>
        public bool IsClkAreaMarked(Rect rt)
        {
            for (int i = 0; i < m_RtClkArea.size; ++i)
            {
                if (CMathHelp.RectIntersect(rt, m_RtClkArea[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// An out-of-range index, including any index when no sections are set up, returns 0
        /// instead of throwing.
        /// </summary>
        public int GetSetionMaxScore(int sectionIndex)
        {
            if (0 > sectionIndex || m_SectionMaxScore.Count <= sectionIndex)
            {
                return 0;
            }

            return m_SectionMaxScore[sectionIndex];
        }

        /// <summary>
        /// Sum of all per-section maxima; 0 when there are no sections.
        /// </summary>
        public int GetTotalMaxScore()
        {
            int total = 0;
            for (int i = 0; i < m_SectionMaxScore.Count; ++i)
            {
                total += m_SectionMaxScore[i];
            }
            return total;
        }

        public int GetBpm()
        {
            return m_nCurBpm;
        }

        /// <summary>
        /// Half a beat in seconds: 60 / BPM is one beat, so 30 / BPM is half. At 120 BPM that is
        /// 0.25 s. Only a positive value counts as cached.
        /// </summary>
        public float GetJudgeAnimTime()
        {
            if (0 < m_fTimeJudgeAnimTime)
                return m_fTimeJudgeAnimTime;

            m_fTimeJudgeAnimTime = 30.0f / GetBpm();
            return m_fTimeJudgeAnimTime;
        }

        public void PushNextBeatKey(Vector2 beginCenter, Vector2 endCenter, float fTimeMax, float fJudgeTime, IBeatKeys beatKey)
        {
            // The push is dropped when the control node is null.
            CBeatKeyCtrlNode CtrlNode = GetCtrlNode();
            if (CtrlNode != null)
            {
                CtrlNode.PushBeatKeyInfo(beginCenter, endCenter, fTimeMax, fJudgeTime, beatKey);
            }
        }

        /// <summary>
        /// The counter rises before the node lookup, so a judgement is counted even if no node
        /// receives it. The node is fetched through the root's dance manager, not from m_CtrlNode.
        /// </summary>
        public void PushJudgeResult(enumJudgeResult result, bool synchImediately)
        {
            ++m_nBeatKeyJudged;
            CBeatKeyCtrlNode CtrlNode = CRoot.GetInstance().GetDanceManager().GetBeatkeyManager().GetCtrlNode();
            if (CtrlNode != null)
            {
                CtrlNode.PushResult(result, synchImediately);
            }
        }

        /// <summary>
        /// Grades a play by dividing hits and perfects by a target count. In classic mode the
        /// target is the number of ClassicalKeyQueue nodes with KeyLevel above 0 over the whole
        /// sequence. In other modes it is the summary's judgeCount. With no sequence, 9999 stays as
        /// the target, so ratios are near zero.
        /// </summary>
        public enumBeatKeyLevel CalcBeatKeyLevel(int hitCount, int perfectCount)
        {
            int hitTarget = 9999;



            if (CDanceModeManager.KeyMode == ENUM_KEY_MODE.KEY_MODE_CLASSICS)
            {
                if (null != m_ptrClassicalKeyInfo)
                {
                    //这个段落可以打的个数
                    int totalCnt = 0;
                    for (int i = 0, nTotalCnt = m_ptrClassicalKeyInfo.GetNodeCount(); i < nTotalCnt; ++i)
                    {
                        ClassicalKeyQueue ckq = m_ptrClassicalKeyInfo.GetNode(i) as ClassicalKeyQueue;
                        if (null == ckq)
                            continue;

                        if (ckq.KeyLevel > 0)
                        {
                            totalCnt++;
                        }
                    }
                    hitTarget = totalCnt;
                }

            }
            else
            {
                hitTarget = m_ptrCurBeatKeyInfo != null ? m_ptrCurBeatKeyInfo.judgeCount : 9999;
            }
          



            // The divisions are double, so a target of 0 gives infinity, or NaN when the count is
            // also 0. NaN fails every test below and grades D. missPercent holds the hit ratio.
            double missPercent = (double)hitCount / hitTarget;
            double perfectPercent = (double)perfectCount / hitTarget;

            // Tests run from best to worst grade. With a target of 100: 100 perfects is SS; 97
            // hits and 60 perfects is S; 97 hits and 59 perfects is A; 70 hits is B; 20 hits is C;
            // 10 hits is D.
            if (perfectPercent >= 1)
            {
                return enumBeatKeyLevel.BEATKEY_LEVEL_SS;
            }
            else if (missPercent >= 0.96f && perfectPercent >= 0.6f)
            {
                return enumBeatKeyLevel.BEATKEY_LEVEL_S;
            }
            else if (missPercent >= 0.81f)
            {
                return enumBeatKeyLevel.BEATKEY_LEVEL_A;
            }
            else if (missPercent >= 0.6f)
            {
                return enumBeatKeyLevel.BEATKEY_LEVEL_B;
            }
            else if (missPercent >= 0.15f)
            {
                return enumBeatKeyLevel.BEATKEY_LEVEL_C;
            }

            return enumBeatKeyLevel.BEATKEY_LEVEL_D;
        }

        /// <summary>
        /// Returns false, leaving both outputs untouched, when the musicSection sequence is
        /// missing, the index is out of range or the node is not a CAnimMusicSection. Example: a
        /// section from 10 to 40 with movie time 25 gives total 30 and elapsed 15. Elapsed is
        /// negative before the section starts and larger than total after it ends.
        /// </summary>
        public static bool GetSectionTime(int nSectionIndex, ref float fCurSectionElapsed, ref float fTotal)
        {
            CAnimSequence pMusicSectionAnim = CRoot.GetInstance().GetMovieSystem().GetSequence("musicSection");
            if (null == pMusicSectionAnim)
                return false;
            if (0 > nSectionIndex || pMusicSectionAnim.GetNodeCount() <= nSectionIndex)
                return false;

            CAnimMusicSection musicSection = null;
            musicSection = pMusicSectionAnim.GetNode(nSectionIndex) as CAnimMusicSection;
            if (null == musicSection)
                return false;

            float fTimeWhenBegin = 0;
            float fTimeWhenEnd = 0;

            musicSection.GetTimeRange(ref fTimeWhenBegin, ref fTimeWhenEnd);

            fTotal = fTimeWhenEnd - fTimeWhenBegin;

            fCurSectionElapsed = CRoot.GetInstance().GetMovieSystem().Tell() - fTimeWhenBegin;

            return true;
        }

        public int GetCombo()
        {
            return GetCtrlNode().GetCombo();
        }

        /// <summary>
        /// Combo below 50 gives 0, 50 to 99 gives 1, and 100 or more gives 2.
        /// </summary>
        public int GetComboStep()
        {
            int nCombo = GetCombo();
            if (100 <= nCombo)
                return 2;
            if (50 <= nCombo)
                return 1;
            return 0;
        }

        public int GetScore()
        {
            return GetCtrlNode().GetScore();
        }

        public void SubmitCurScoreToServer(int nIndex)
        {
            // Nothing is sent in edit mode.
            if (CRoot.GetInstance().GetMovieSystem().IsEditMode())
                return;

            // Runs before the section result is read, so the read sees whatever this call updates.
            GetCtrlNode().OnSendCurSectionResultTick(false);


            BeatKeyResult result = GetCtrlNode().GetBeatkeySectionResult(nIndex);

            // Fields are pushed by position after the command id, so changing their order changes
            // the layout of the message that Flush sends.
            CDataArray da = new CDataArray();

            da.Push((int)enumDMCommand.BeatKeySubmitCurSection);
            da.Push(nIndex);
            da.Push(result.m_Score);
            da.Push(result.m_PerfectCnt);
            da.Push(result.m_CoolCnt);
            da.Push(result.m_NiceCnt);
            da.Push(result.m_MissCnt);
            da.Push(GetCtrlNode().GetCombo());
            da.Push(GetCtrlNode().GetComboMax());

            da.Flush();
        }

        public CBeatKeySequenceInfo GetCurBeatKeyTotalInfo()
        {
            return m_ptrCurBeatKeyInfo;
        }

        public int GetJudgedBeatKeyCnt()
        {
            return this.m_nBeatKeyJudged;
        }

        /// <summary>
        /// Builds a summary from one pass over the sequence: node count, total judge points, the
        /// all-perfect score (one perfect per judge point) and a count per key type. Types not
        /// listed add only to beatKeyCount. A null sequence returns null. Every node must implement
        /// IBeatKeys, because the cast result is used without a null check.
        /// </summary>
        public static CBeatKeySequenceInfo GetBeatKeyInfo(CAnimSequence beatKeySeq)
        {
            if (null == beatKeySeq)
            {
                return null;
            }

            CBeatKeySequenceInfo info = new CBeatKeySequenceInfo();

            // Receives the ref output of the score call, which is never read.
            int nUselessVar = 0;

            info.beatKeyCount = beatKeySeq.GetNodeCount();

            for (int i = 0; i < beatKeySeq.GetNodeCount(); ++i)
            {
                IBeatKeys beatKeyPtr = beatKeySeq.GetNode(i) as IBeatKeys;

                int nJudgeCount = beatKeyPtr.GetBeatKeyNodeJudgeCount();

                info.judgeCount += nJudgeCount;

                for (int judgeIndex = 0; judgeIndex < nJudgeCount; ++judgeIndex)
                {
                    // The third argument is always true here, while the per-section sums in
                    // OnPreImplementMusicCfg pass !isPveMode.
                    info.maxScore += CBeatKeyCtrlNode.GetBeatKeyResultScore(enumJudgeResult.KEY_PERFECT, true, ref nUselessVar);
                }

                switch (beatKeyPtr.GetBeatKeyType())
                {
                    case enumBeatKeyType.BEAT_KEY_SIMPLE:
                        ++info.simpleCount;
                        break;
                    case enumBeatKeyType.BEAT_KEY_HOLD:
                        ++info.holdCount;
                        break;
                    case enumBeatKeyType.BEAT_KEY_COUPLE:
                        ++info.coupleCount;
                        break;
                    case enumBeatKeyType.BEAT_KEY_FOLLOW_SPHERE:
                        ++info.followSphereCount;
                        break;
                    case enumBeatKeyType.BEAT_KEY_FOLLOW_DIRECT:
                        ++info.followDirectCount;
                        break;
                    default:
                        break;
                }

            }




            return info;
        }

        /// <summary>
        /// Prepares scoring for the loaded song. It sorts the section sequence by time and reports
        /// the section count to the dance-mode manager and the control node. It zero-fills one
        /// maximum per section, then sums all-perfect scores into them in one of two ways,
        /// depending on the key mode.
        /// </summary>
        public void OnPreImplementMusicCfg()
        {


            CAnimSequence pMusicSectionAnim = null;
            int nSectionCount = 0;
            if (CRoot.GetInstance().GetMovieSystem().IsSequenceExist("musicSection"))
            {
                pMusicSectionAnim = CRoot.GetInstance().GetMovieSystem().GetSequence("musicSection");
                pMusicSectionAnim.SortByTime();
                nSectionCount = pMusicSectionAnim.GetNodeCount();
            }
            else
            {
                nSectionCount = 0;
            }

            CDanceModeManager.GetDanceModeIns().SetSectionCount(nSectionCount);
            GetCtrlNode().SetSectionCnt(nSectionCount);

            m_SectionMaxScore.Clear();
            for (int i = 0; i < nSectionCount; ++i)
            {
                m_SectionMaxScore.Add(0);
            }

            // With no sections, both sequence references are cleared, so CalcBeatKeyLevel falls
            // back to its 9999 target.
            if (0 == m_SectionMaxScore.Count || null == pMusicSectionAnim)
            {
                m_ptrClassicalKeyInfo = null;
                m_ptrCurBeatKeyInfo = null;
                return;
            }

            // Level 1 is used when there is no dance manager. The sequence for that level is taken
            // as non-null.
            int curMusicLevel = CRoot.GetInstance().GetDanceManager() != null ? CRoot.GetInstance().GetDanceManager().GetCurMusicLevel() : 1;
            CAnimSequence pBeatKeySeq = IHelp.GetMovieSystem().GetBeatKeySequenceByLevel(curMusicLevel);
            // Sorting keys by time lets the code below rely on time order.
            pBeatKeySeq.SortByTime();

            bool isPveMode = CPveManager.GetInstance().IsPveMode();

            int nUselessVar = 0;
            // Classic mode: a key belongs to a section only when its time range lies strictly
            // inside the section's range. For section 10–40, a key spanning 12–15 counts, but one
            // spanning 10–15 or 35–40 counts in no section. A node that is not a CAnimMusicSection
            // gets a zero range and so scores nothing.
            if (CDanceModeManager.KeyMode == ENUM_KEY_MODE.KEY_MODE_CLASSICS)
            {
                m_ptrClassicalKeyInfo = pBeatKeySeq;
                for (int i = 0; i < pMusicSectionAnim.GetNodeCount(); ++i)
                {
                    // Always equals kvect.Count; each kept key adds its KeyLevel, which sets its
                    // perfect score.
                    int nInJudgeNodeCount = 0;
                    List<int> kvect = new List<int>();
                    CAnimMusicSection animMusicSection = pMusicSectionAnim.GetNode(i) as CAnimMusicSection;
                    Vector2 vTimeRange = animMusicSection != null ? animMusicSection.GetTimeRange() : Vector2.zero;
                    for (int j = 0; j < pBeatKeySeq.GetNodeCount(); ++j)
                    {
                        ClassicalKeyQueue ckq = pBeatKeySeq.GetNode(j) as ClassicalKeyQueue;
                        if (null == ckq)
                            continue;

                        Vector2 vInnerTimeRange = ckq.GetTimeRange();
                        if (vInnerTimeRange.x > vTimeRange.x && vInnerTimeRange.y < vTimeRange.y)
                        {
                            ++nInJudgeNodeCount;
                            kvect.Add(ckq.KeyLevel);
                        }
                    }

                    int sectionScoreMax = 0;
                    for (int j = 0; j < nInJudgeNodeCount; j++)
                    {
                        sectionScoreMax += CBeatKeyCtrlNode.GetClassicalKeyResultScore(enumJudgeResult.KEY_PERFECT, kvect[j], !isPveMode, ref nUselessVar);
                    }

                    m_SectionMaxScore[i] = sectionScoreMax;
                }
            }
            else
            {
                // Non-classic modes: each key goes to the first section whose closed range holds
                // its judge time. Sections are sorted, so a key exactly on a shared boundary (30
                // for sections 0–30 and 30–60) goes to the earlier one.
                m_ptrCurBeatKeyInfo = GetBeatKeyInfo(pBeatKeySeq);

                for (int i = 0; i < pBeatKeySeq.GetNodeCount(); ++i)
                {
                    // The cast result is used without a null check, so every node here must
                    // implement IBeatKeys.
                    IBeatKeys beatKeyPtr = pBeatKeySeq.GetNode(i) as IBeatKeys;
                    float beatKeyJudgeTime = beatKeyPtr.GetJudgeTime();
                    int nJudgeCountInBeatKey = beatKeyPtr.GetBeatKeyNodeJudgeCount();



                    //find which section owner
                    int nSectionIndex = -1;
                    for (int j = 0; j < pMusicSectionAnim.GetNodeCount(); ++j)
                    {
                        float fNodeBegin = 0;
                        float fNodeEnd = 0;
                        pMusicSectionAnim.GetNode(j).GetTimeRange(ref fNodeBegin, ref fNodeEnd);
                        if (fNodeBegin <= beatKeyJudgeTime && fNodeEnd >= beatKeyJudgeTime)
                        {
                            nSectionIndex = j;
                            break;
                        }
                    }

                    // A key in no section adds nothing to any maximum and is only logged.
                    if (0 <= nSectionIndex)
                    {
                        int judgeMax = 0;
                        for (int judgeIndex = 0; judgeIndex < nJudgeCountInBeatKey; ++judgeIndex)
                        {
                            judgeMax += CBeatKeyCtrlNode.GetBeatKeyResultScore(enumJudgeResult.KEY_PERFECT, !isPveMode, ref nUselessVar);
                        }

                        m_SectionMaxScore[nSectionIndex] += judgeMax;
                    }
                    else
                    {
                        IHelp.GetLogManager().LogConsole("[Error] : Unkown beatKey, JudgeTime " + beatKeyJudgeTime.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Called between songs. It clears the judged count, drops the cached half-beat time so
        /// GetJudgeAnimTime recomputes it from the new BPM, and reads the BPM from the current
        /// music description.
        /// </summary>
        protected override void OnReset()
        {
            m_nBeatKeyJudged = 0;
            m_fTimeJudgeAnimTime = -1.0f;
            
            ZaldaDor.Framework.CMusicDescription the_MusicInfo = ZaldaDor.Framework.CMusicManager.GetInstance().GetCurMusicDescription();
            m_nCurBpm = the_MusicInfo._Bpm;
        }

        public CBeatKeyCtrlNode GetCtrlNode()
        {
            return m_CtrlNode;
        }

        public ZaldaDor.DanceMode.RevenueDetailData RevenueDetail
        {

            get { return m_RevenueDetail; }
            set { m_RevenueDetail = value; }

        }

        /// <summary>
        /// Queues the shrinking guide ring around a key. The clamped step goes from 0 to 1; the
        /// radius factor is sqrt(lerp(12.25, 1, step)), which is 3.5 at step 0, about 2.57 at step
        /// 0.5 and 1 at step 1. The ring is queued on layer 2 with a 360-degree angle range.
        /// </summary>
        public void PushHelpDrawCommand(enumBeatKeyType beatKeyType, Vector2 center, float radius, float step)
        {
            step = Mathf.Clamp(step, 0, 1);
            float radiusScale = Mathf.Sqrt(Mathf.Lerp(12.25f, 1, step));
            float pixScale = CAppOSHelp.GetScale();
            string name = String.Empty;
            if (IBeatKeys.IsHighCombo())
            {
                // In high combo, the fractional second times 12, mod 3, picks crit1, crit2 or
                // crit3. Each image lasts 1/12 s, so the cycle repeats four times per second. The
                // clamp keeps the index within 0 to 2.
                float t = Time.timeSinceLevelLoad - Mathf.Floor(Time.timeSinceLevelLoad);
                int index = Mathf.FloorToInt(t * 12 % 3);
                index = Mathf.Clamp(index, 0, 2);
                name = "crit" + (index + 1).ToString();
                radius -= 6.0f;
            }
            else
            {
                name = GetHelpImageName(beatKeyType, false);
            }
            PushDrawCommandRing(GetImageRect(name), new Vector2(center.x, center.y), radiusScale * radius, pixScale * Vector2.one, 1.0f, 2, 180.0f, 360.0f);
        }

        /// <summary>
        /// Looks up the item in the beat-key atlas; a missing item is logged and nothing is queued.
        /// </summary>
        public void PushDrawCommand(string itemName, Vector2 center, Vector2 v2Scale, float rotateAngle, float alpha, int nLayer = 0)
        {
            Rect drawRect = new Rect();
            if (!CUIAtlasHelp.GetImageRect(ref drawRect, "ui/beatkey/beatkey_items", itemName))
            {
                CRoot.GetInstance().GetLogService().LogConsole("Can't Find Item =>" + itemName);
                return;
            }

            PushDrawCommand(drawRect, center, v2Scale, rotateAngle, alpha, nLayer);
        }

        /// <summary>
        /// Queues a plain sprite; it sets neither the clip-angle flag nor the ring flag that
        /// OnPaintEnd checks.
        /// </summary>
        public void PushDrawCommand(Rect drawRect, Vector2 center, Vector2 v2Scale, float rotateAngle, float alpha, int nLayer)
        {
            CImageHelp.DrawData drawData = new CImageHelp.DrawData();

            drawData._Center = new Vector2(center.x, center.y);
            drawData._Alpha = alpha;
            drawData._Rotate = rotateAngle;
            drawData._Texture = m_beatkeyTexture;
            drawData._ScaleX = v2Scale.x;
            drawData._ScaleY = v2Scale.y;
            drawData._RtImageArea = drawRect;

            BetterList<CImageHelp.DrawData> pDrawBuffer = GetDrawBufferByLayer(nLayer);
            pDrawBuffer.Add(drawData);
        }

        /// <summary>
        /// Queues a sprite clipped to an angular sector. OnPaintEnd checks _bClipAngle before
        /// _bRing, so this path wins if both are set.
        /// </summary>
        public void PushDrawCommandRound(Rect drawRect, Vector2 center, Vector2 v2Scale, float rotateAngle, float alpha, int nLayer, float angleCenter, float angleRange)
        {
            CImageHelp.DrawData drawData = new CImageHelp.DrawData();

            drawData._Center = new Vector2(center.x, center.y);
            drawData._Alpha = alpha;
            drawData._Rotate = rotateAngle;
            drawData._Texture = m_beatkeyTexture;
            drawData._ScaleX = v2Scale.x;
            drawData._ScaleY = v2Scale.y;
            drawData._RtImageArea = drawRect;
            drawData._bClipAngle = true;
            drawData._AngleCenter = angleCenter;
            drawData._AngleRange = angleRange;


            BetterList<CImageHelp.DrawData> pDrawBuffer = GetDrawBufferByLayer(nLayer);
            pDrawBuffer.Add(drawData);

        }

        /// <summary>
        /// Queues a ring with rotation forced to 0. OnPaintEnd passes only _ScaleX to PushRing, so
        /// the y part of v2Scale has no effect for rings.
        /// </summary>
        public void PushDrawCommandRing(Rect drawRect, Vector2 center, float radius, Vector2 v2Scale, float alpha, int nLayer, float angleCenter, float angleRange)
        {
            CImageHelp.DrawData drawData = new CImageHelp.DrawData();

            drawData._Center = new Vector2(center.x, center.y);
            drawData._Alpha = alpha;
            drawData._Rotate = 0.0f;
            drawData._Texture = m_beatkeyTexture;
            drawData._ScaleX = v2Scale.x;
            drawData._ScaleY = v2Scale.y;
            drawData._RtImageArea = drawRect;
            drawData._bRing = true;
            drawData._AngleCenter = angleCenter;
            drawData._AngleRange = angleRange;
            drawData._fRingRadius = radius;

            BetterList<CImageHelp.DrawData> pDrawBuffer = GetDrawBufferByLayer(nLayer);
            pDrawBuffer.Add(drawData);
        }

        /// <summary>
        /// Unlike the PushDrawCommand methods, this sends the sprite to CImageHelp at call time
        /// instead of adding it to a layer queue.
        /// </summary>
        public void FlushDrawCommand(string itemName, Vector2 center, Vector2 v2Scale, float rotateAngle, float alpha)
        {
            Rect drawRect = new Rect();
            if ( !CUIAtlasHelp.GetImageRect(ref drawRect, "ui/beatkey/beatkey_items", itemName))
            {
                CRoot.GetInstance().GetLogService().LogConsole("Can't Find Item =>" + itemName);
                return;
            }

            CImageHelp.Push(center, m_beatkeyTexture, drawRect, v2Scale, rotateAngle, alpha);

        }

        /// <summary>
        /// The lookup's success flag is ignored, so an unknown item returns a default Rect.
        /// </summary>
        public static Rect GetImageRect(string itemName)
        {
            Rect rt = new Rect();
            CUIAtlasHelp.GetImageRect(ref rt, "ui/beatkey/beatkey_items", itemName);
            return rt;
        }


        protected override void OnPaint()
        {
            // Clearing the map drops the lists themselves, so GetDrawBufferByLayer creates fresh
            // ones as keys queue draws during the movie paint below.
            m_DrawCall.Clear();

            CRoot.GetInstance().GetMovieSystem().OnPaint();

        }

        protected override void OnPaintEnd()
        {
            //先刷文字
            ZaldaDor.Framework.Misc.CFontHelp.Flush();

            // Each queued record is routed by its flags to PushRound, PushRing or Push, and each
            // list is emptied after replay. CImageHelp.Flush then runs once after every layer.
            var iter = m_DrawCall.GetEnumerator();
            while (iter.MoveNext())
            {
                BetterList<CImageHelp.DrawData> pDrawBuffer = iter.Current.Value;
                if (null != pDrawBuffer)
                {
                    for (int i = 0; i < pDrawBuffer.size; ++i)
                    {
                        CImageHelp.DrawData pDrawData = pDrawBuffer[i];
                        if (pDrawData._bClipAngle)
                        {
                            CImageHelp.PushRound(pDrawData._Center, pDrawData._Texture, pDrawData._RtImageArea, new Vector2(pDrawData._ScaleX, pDrawData._ScaleY),
                                pDrawData._Rotate, pDrawData._Alpha, pDrawData._AngleCenter, pDrawData._AngleRange);
                        }
                        else if (pDrawData._bRing)
                        {
                            CImageHelp.PushRing(pDrawData._Center, pDrawData._Texture, pDrawData._RtImageArea, pDrawData._Alpha, pDrawData._ScaleX, pDrawData._fRingRadius, pDrawData._AngleCenter, pDrawData._AngleRange);
                        }
                        else
                        {
                            CImageHelp.Push(pDrawData._Center, pDrawData._Texture, pDrawData._RtImageArea, new Vector2(pDrawData._ScaleX, pDrawData._ScaleY), pDrawData._Rotate, pDrawData._Alpha);
                        }
                    }
                    pDrawBuffer.Clear();
                }
            }


            CImageHelp.Flush();

        }

        /// <summary>
        /// Returns the list for a layer, creating and storing an empty one the first time that
        /// layer is used in a frame.
        /// </summary>
        private BetterList<CImageHelp.DrawData> GetDrawBufferByLayer(int layer)
        {
            BetterList<CImageHelp.DrawData> drawBuffer = null;
            if (m_DrawCall.TryGetValue(layer, out drawBuffer))
            {
                return drawBuffer;
            }
            drawBuffer = new BetterList<Framework.Misc.CImageHelp.DrawData>();
            m_DrawCall.Add(layer, drawBuffer);
            return drawBuffer;
        }

        /// <summary>
        /// Both follow types share one image. Any other type leaves the name empty, and with
        /// bFullName only the folder prefix is returned.
        /// </summary>
        public static string GetHelpImageName(enumBeatKeyType beatKeyType, bool bFullName)
        {
            string helpImageName = string.Empty;
            switch (beatKeyType)
            {
                case enumBeatKeyType.BEAT_KEY_SIMPLE:
                    helpImageName = "help_G0";
                    break;
                case enumBeatKeyType.BEAT_KEY_COUPLE:
                    helpImageName = "help_P0";
                    break;
                case enumBeatKeyType.BEAT_KEY_FOLLOW_SPHERE:
                case enumBeatKeyType.BEAT_KEY_FOLLOW_DIRECT:
                    helpImageName = "help_B0";
                    break;
                case enumBeatKeyType.BEAT_KEY_HOLD:
                    helpImageName = "help_H0";
                    break;
                default:
                    break;
            }

            if (bFullName)
            {
                helpImageName = "ui/beatkey/beatKeyItems/" + helpImageName;
            }
            return helpImageName;
        }

        /// <summary>
        /// Returns the help image's rect height for a type and caches it per type. Types outside 0
        /// to 6 return 1.0 without caching. A height of 0 (for example, an image not found) is
        /// stored, but it fails the positive check, so it is looked up again on every call.
        /// </summary>
        public static float GetHelpImageWidth(enumBeatKeyType beatKeyType)
        {
            int nCount = 7;
            if (null == s_HelpImageWidth)
            {
                s_HelpImageWidth = new float[nCount];
                for (int i = 0; i < nCount; ++i)
                {
                    s_HelpImageWidth[i] = -1.0f;
                }
            }

            int nBeatKeyType = (int)beatKeyType;
            if (0 > nBeatKeyType || nCount <= nBeatKeyType)
            {
                return 1.0f;
            }

            if (0 < s_HelpImageWidth[nBeatKeyType])
            {
                return s_HelpImageWidth[nBeatKeyType];
            }

            Rect rt = GetImageRect(GetHelpImageName(beatKeyType, false));
            s_HelpImageWidth[nBeatKeyType] = rt.height;
            return rt.height;
        }
    }
}
