/*
 * Tracks one player's key judgments in dance mode and turns each one into score and combo.
 * PushResult adds the score to the running totals and to the current section's BeatKeyResult, and
 * in classic mode it sends the combo and result straight away. SetSectionCnt must run before
 * SetCurSectionIndex so that per-section results exist. Until a valid index is set, results change
 * only the global totals. OnUpdate sends the section score and combo through CDataArray at a
 * limited rate. PushBeatKeyInfo records key positions that OnPaintEnd draws as dotted guide lines
 * between consecutive keys.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using ZaldaDor.Framework;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Logic;



namespace ZaldaDor.DanceMode
{
    public class CBeatKeyCtrlNode : ILogicBase
    {
        /// <summary>
        /// These values are read and written only through the CEncrptHelp_Int objects created in
        /// the constructor. Because they are properties, they cannot be passed by ref, which is why
        /// PushResult copies the combo into a local first.
        /// </summary>
        int m_MaxCombo { get => _MaxCombo.Get(); set => _MaxCombo.Set(value); }
        int m_ComboCount { get => _ComboCount.Get(); set => _ComboCount.Set(value); }
        int m_CurScore { get => _CurScore.Get(); set => _CurScore.Set(value); }
        enumJudgeResult m_CurResult { get => (enumJudgeResult)_CurResult.Get(); set => _CurResult.Set((int)value); }
        private CEncrptHelp_Int _ComboCount, _MaxCombo, _CurScore, _CurResult;

        /// <summary>
        /// Index into m_ArrayBeatKeyResult. OnReset sets it to -1. It may also hold an out-of-range
        /// value, and then results count only toward the global totals.
        /// </summary>
        int m_CurIndex;
        private RoleSectionCalc m_roleSectionCalc;
        BeatKeyNumInfo m_keyNumInfo;
        LinkedList<BeatKeyInfo> m_keyInfo;
        List<BeatKeyResult> m_ArrayBeatKeyResult;

        int m_lastScore;

        /// <summary>
        /// Holds the section index, score and combo from the last send, plus the count of
        /// consecutive misses that PushResult uses in manual mode.
        /// </summary>
        class RoleSectionCalc
        {
            public int m_score { get => _score.Get(); set => _score.Set(value); }
            public int m_combo { get => _combo.Get(); set => _combo.Set(value); }
            public int m_sectionIndex;
            public float m_fLastSent;
            public int m_missCount;

            private CEncrptHelp_Int _score, _combo;

            public RoleSectionCalc()
            {
                _score = new CEncrptHelp_Int();
                _combo = new CEncrptHelp_Int();
                Reset();
            }

            public void Reset()
            {
                m_sectionIndex = 0;
                m_score = 0;
                m_combo = 0;
                m_fLastSent = 0.0f;
                m_missCount = 0;
            }
        }

        struct BeatKeyInfo
        {
            public Vector2 m_PosStart;
            public Vector2 m_PosEnd;
            /// <summary>
            /// Set to Tell() when the key is pushed. DrawHelpPtTrace measures the fade of each
            /// guide line from this time.
            /// </summary>
            public float m_Time;
            public float m_JudgeTime;
            /// <summary>
            /// Copied from fTimeMax in PushBeatKeyInfo and compared directly with Tell() in
            /// DrawHelpPtTrace.
            /// </summary>
            public float m_TimeMax;
        };

        struct BeatKeyNumInfo
        {
            public int m_LastIndex;         //最后一次
            public float m_Time;            //剩余显示时间
        };

        public CBeatKeyCtrlNode()
        {
            _ComboCount = new CEncrptHelp_Int();
            _MaxCombo = new CEncrptHelp_Int();
            _CurScore = new CEncrptHelp_Int();
            _CurResult = new CEncrptHelp_Int();


            m_roleSectionCalc = new RoleSectionCalc();

            m_ArrayBeatKeyResult = new List<BeatKeyResult>();
            m_keyInfo = new LinkedList<BeatKeyInfo>();

            m_keyNumInfo = new BeatKeyNumInfo();
            m_keyNumInfo.m_LastIndex = 0;
            m_keyNumInfo.m_Time = 0.0f;
            // At this point the result list is still empty, so OnReset only clears the totals and
            // the helper list.
            OnReset();
        }
        public void SetSectionCnt(int Cnt)
        {
            // Replaces every section with a fresh BeatKeyResult. A Cnt of zero or less leaves the
            // list empty, so every later lookup gets a throwaway result.
            m_ArrayBeatKeyResult.Clear();
            for(int i=0;i<Cnt;i++)
            {
                BeatKeyResult result = new BeatKeyResult();
                m_ArrayBeatKeyResult.Add(result);
            }
        }
        public void SetCurSectionIndex(int index)
        {
            m_CurIndex = index;

            // An out-of-range index is logged but still stored. PushResult and
            // GetBeatkeySectionResult then treat it as no section.
            if (0 > m_CurIndex || m_ArrayBeatKeyResult.Count <= m_CurIndex)
            {
                string sInfo = "[Error]: Invalid BeatKeyIndex :" + m_CurIndex.ToString() + ",Total:" + m_ArrayBeatKeyResult.Count.ToString();
                CRoot.GetInstance().GetLogService().LogConsole(sInfo);
                CRoot.GetInstance().GetLogService().LogFile(sInfo);
            }

            // Every new section restarts the key numbering, so the next PushBeatKeyInfo hands out
            // 1 again.
            ResetAllKeyNum();
        }
        public void ResetAllKeyNum()
        {
            m_keyNumInfo.m_LastIndex = 0;
            m_keyNumInfo.m_Time = 0.0f;
        }

        /// <summary>
        /// Sums all sections into a new object. With no sections, every field stays at its initial
        /// value.
        /// </summary>
        public BeatKeyResult GetBeatkeyTotalResult()
        {
            BeatKeyResult ret = new BeatKeyResult();
            for (int i = 0; i < m_ArrayBeatKeyResult.Count; i++)
            {
                BeatKeyResult unit = m_ArrayBeatKeyResult[i];
                ret.m_Score += unit.m_Score;
                ret.m_PerfectCnt += unit.m_PerfectCnt;
                ret.m_CoolCnt += unit.m_CoolCnt;
                ret.m_NiceCnt += unit.m_NiceCnt;
                ret.m_MissCnt += unit.m_MissCnt;
            }
            return ret;
        }
        public BeatKeyResult GetBeatkeySectionResult(int nIndex)
        {
            // An out-of-range index returns a new empty result, never null. An in-range index
            // returns the stored instance, so changes to it alter that section.
            if (0 > nIndex || m_ArrayBeatKeyResult.Count <= nIndex)
            {
                BeatKeyResult ret = new BeatKeyResult();
                return ret;
            }
            return m_ArrayBeatKeyResult[nIndex];
        }

        //获取分数,即时值
        public int GetScore()
        {
            return m_CurScore;
        }

        //获取Combo，即时值
        public int GetCombo()
        {
            return m_ComboCount;
        }
        public int GetComboMax()
        {
            return m_MaxCombo;
        }



        protected override void OnReset()
        {
            //全局Combo分数统计，SectionResult中有部分的数值
            m_MaxCombo = 0;
            m_ComboCount = 0;
            m_CurIndex = -1;
            m_CurScore = 0;
            m_lastScore = 0;

            m_roleSectionCalc.Reset();


            //总结算
            for (int i = 0; i < m_ArrayBeatKeyResult.Count; i++)
            {
                // Resets contents in place, so the section count from SetSectionCnt survives a
                // reset.
                m_ArrayBeatKeyResult[i].Reset();
            }

            //帮助线
            m_keyInfo.Clear();
        }

        protected override void OnUpdate()
        {
            // Passing true makes each send wait at least 0.5 s after the previous one.
            OnSendCurSectionResultTick(true);
        }

        protected override void OnPaintEnd()
        {
            //编辑模式下不显示
            if (CRoot.GetInstance().GetMovieSystem().IsEditMode())
            {
                return;
            }

            if (null == IHelp.GetBeatKeyManager() || 0 > CDanceModeManager.GetDanceModeIns().GetSectionIndex() || false == IHelp.GetMovieSystem().IsPlaying())
            {
                return;
            }

            DrawHelpPtTrace();


        }


        /// <summary>
        /// With bJudgeTime false the 0.5 s wait is skipped. Outside PVE mode, though, nothing is
        /// sent unless the section index, section score or combo has changed since the last send.
        /// m_fLastSent advances only when a message actually goes out.
        /// </summary>
        public void OnSendCurSectionResultTick(bool bJudgeTime)
        {
            float lfTell = Tell();
            if (0 <= m_CurIndex)
            {

                if (!bJudgeTime || lfTell - m_roleSectionCalc.m_fLastSent >= 0.5f)//只每0.5秒同步分数统计
                {
                    BeatKeyResult result = GetBeatkeySectionResult(m_CurIndex);
                    if (CPveManager.GetInstance().IsPveMode()
                        || m_roleSectionCalc.m_sectionIndex != m_CurIndex
                        || m_roleSectionCalc.m_score != result.m_Score
                        || m_roleSectionCalc.m_combo != GetCombo())
                    {
                        m_roleSectionCalc.m_sectionIndex = m_CurIndex;
                        m_roleSectionCalc.m_score = result.m_Score;
                        m_roleSectionCalc.m_combo = GetCombo();
                        m_roleSectionCalc.m_fLastSent = lfTell;
                        // The message holds the code 104, then the section score, then the combo.
                        CDataArray data = new CDataArray();
                        data.Push(104);
                        data.Push(m_roleSectionCalc.m_score);
                        data.Push(m_roleSectionCalc.m_combo);
                        data.Flush();
                    }
                }
            }
        }

        public void PushBeatKeyInfo(Vector2 beginCenter, Vector2 endCenter, float fTimeMax, float fJudgeTime, IBeatKeys beatKey)
        {
            BeatKeyInfo info = new BeatKeyInfo();

            info.m_PosStart = new Vector2(beginCenter.x, beginCenter.y);
            info.m_PosEnd = new Vector2(endCenter.x, endCenter.y);
            info.m_Time = Tell();
            info.m_JudgeTime = fJudgeTime;
            info.m_TimeMax = fTimeMax;


            m_keyInfo.AddLast(info);

            // Numbers run from 1 to 99 and wrap. For example, when the last number is 99 the next
            // call makes it 100, which resets it to 1. A value of 0 after a reset also yields 1.
            if (1 > m_keyNumInfo.m_LastIndex)
            {
                m_keyNumInfo.m_LastIndex = 1;
            }
            else
            {
                m_keyNumInfo.m_LastIndex++;
                if (100 <= m_keyNumInfo.m_LastIndex)//最大数达100即从1开始，自动循环换页
                {
                    m_keyNumInfo.m_LastIndex = 1;
                }
            }
            m_keyNumInfo.m_Time = fTimeMax;
            // The chosen number is pushed onto the key itself so that it can display it.
            beatKey.SetNumberIndex(m_keyNumInfo.m_LastIndex);
        }

        /// <summary>
        /// Returns the most score that count further keys can earn, starting from curCombo, using
        /// 100/120/150-point tiers. Example: curCombo 20, count 40. The first 9 keys reach combo 29
        /// for 900 points, the next 20 reach 49 for 2400, and the remaining 11 earn 1650, for 4950
        /// in total.
        /// </summary>
        public static int GetShouldGetMaxScore(int curCombo, int count)
        {
            if (0 >= count)
            {
                return 0;
            }
            curCombo = Mathf.Max(0, curCombo);
            int totalScore = 0;
            int leftCnt = count;

            // Keys up to combo 29 are worth 100 each, keys up to 49 are worth 120, and beyond that
            // each key is worth 150. A zero or negative count returns 0.
            if (curCombo < 30 - 1)
            {
                int cnt = 30 - 1 - curCombo;
                cnt = Mathf.Min(cnt, leftCnt);
                totalScore += 100 * cnt;
                leftCnt -= cnt;
                curCombo = 30 - 1;
            }

            if (0 >= leftCnt)
            {
                return totalScore;
            }

            if (curCombo < 50 - 1)
            {
                int cnt = 50 - 1 - curCombo;
                cnt = Mathf.Min(cnt, leftCnt);
                totalScore += 120 * cnt;
                leftCnt -= cnt;
                curCombo = 50 - 1;
            }

            totalScore += 150 * leftCnt;
            return totalScore;
        }

        /// <summary>
        /// Only a perfect keeps and raises the combo; cool, hit and miss all reset it to 0.
        /// Example: a perfect at keyLevel 3 with nCombo 4 makes nCombo 5. The score becomes
        /// round(50 × 1.2 × ratio) + 500, where the ratio comes from CDanceScoreRatio.
        /// </summary>
        public static int GetClassicalKeyResultScore(enumJudgeResult result, int keyLevel, bool bAsMaxFashion, ref int nCombo)
        {
            int score = 0;
            // With bAsMaxFashion the dancing value is fixed at 2000 instead of the main role's
            // Fashion property.
            int dancingValue = (bAsMaxFashion ? 2000 : IHelp.GetMainRole().GetNetProperty().GetInt("Fashion", 0));
            //计分
            switch (result)
            {
                case enumJudgeResult.KEY_PERFECT:
                    {
                        nCombo++;
                        score = 50;
                    }
                    break;
                case enumJudgeResult.KEY_COOL:
                    {
                        nCombo = 0;
                        score = 40;
                    }
                    break;
                case enumJudgeResult.KEY_HIT:
                    {
                        nCombo = 0;
                        score = 30;
                    }
                    break;
                default:
                    {
                        nCombo = 0;
                        break;
                    }
            }

            // Each level above 1 adds 10 percent: level 1 gives 1.0 and level 3 gives 1.2.
            float fKeyLevelRatio = 1.0f + (keyLevel - 1) / 10.0f;
            int cur_combo = CDanceScoreRatio.GetInstance().GetCurScoreRatio(nCombo, dancingValue);
            score = Mathf.RoundToInt(score * fKeyLevelRatio * cur_combo);
            //连击，每次额外加连击数*100分。
            if (nCombo > 1)
            {
                score += (nCombo * 100);
            }
            //全程只动鼠标
            if (ClassicalKeyLogic.GetInstance().IsFinishMoveKey && result != enumJudgeResult.KEY_MISS)
            {
                score += 1000;
            }
            return score;
        }

        /// <summary>
        /// Classic mode goes to GetClassicalKeyResultScore. In every other mode, perfect, cool and
        /// hit all raise the combo and score 10, 6 or 3 times the combo ratio.
        /// </summary>
        public static int GetBeatKeyResultScore(enumJudgeResult result, bool bAsMaxFashion, ref int nCombo)
        {
            if (CDanceModeManager.KeyMode == ENUM_KEY_MODE.KEY_MODE_CLASSICS)
            {
                return GetClassicalKeyResultScore(result, ClassicalKeyLogic.GetInstance().ActiveKeyLevel, bAsMaxFashion, ref nCombo);
            }
            int score = 0;
            //计分
            switch (result)
            {
                case enumJudgeResult.KEY_PERFECT:
                    {
                        nCombo++;
                        score = 10;
                    }
                    break;
                case enumJudgeResult.KEY_COOL:
                    {
                        nCombo++;
                        score = 6;
                    }
                    break;
                case enumJudgeResult.KEY_HIT:
                    {
                        nCombo++;
                        score = 3;
                    }
                    break;
                default:
                    {
                        nCombo = 0;
                        break;
                    }
            }

            //舞力值加成系数
            int dancingValue = (bAsMaxFashion ? 2000 : IHelp.GetMainRole().GetNetProperty().GetInt("Fashion", 0));
            int ratio = CDanceScoreRatio.GetInstance().GetCurScoreRatio(nCombo, dancingValue);
            // A miss leaves score at 0, so it adds nothing whatever the ratio.
            int addScore = ratio * score;
            return addScore;
        }

        public void PushResult(enumJudgeResult result, bool synchImediately)
        {
            // Miss penalties are skipped in edit and introduce modes, but scoring below still
            // runs. In manual mode the penalty fires on every 15th consecutive miss; in classic
            // mode it fires on each miss. Any non-miss resets the streak.
            if (!IHelp.GetMovieSystem().IsEditMode() && !IHelp.GetMovieSystem().IsIntroduceMode())
            {
                if (result == enumJudgeResult.KEY_MISS)
                {
                    if (CDanceModeManager.KeyMode == ENUM_KEY_MODE.KEY_MODE_MANUAL)
                    {
                        m_roleSectionCalc.m_missCount++;
                        if (15 <= m_roleSectionCalc.m_missCount)
                        {
                            m_roleSectionCalc.m_missCount = 0;
                            ProcessMissProc();
                        }
                    }
                    else if (CDanceModeManager.KeyMode == ENUM_KEY_MODE.KEY_MODE_CLASSICS)
                    {
                        ProcessMissProc();
                    }
                }
                else
                {
                    m_roleSectionCalc.m_missCount = 0;
                }
            }

            //所得分数
            int curComboCount = m_ComboCount;
            int score = GetBeatKeyResultScore(result, false, ref curComboCount);
            m_ComboCount = curComboCount;
            //成绩统计
            m_MaxCombo = Mathf.Max(m_MaxCombo, m_ComboCount);
            // Null when the index is out of range. The counts and section score are then skipped,
            // but the global score and combo still change.
            BeatKeyResult sectionResult = (0 <= m_CurIndex && (m_CurIndex < m_ArrayBeatKeyResult.Count)) ? m_ArrayBeatKeyResult[m_CurIndex] : null;//动作节组成绩统计
            switch (result)
            {
                case enumJudgeResult.KEY_PERFECT:
                    if (sectionResult != null)
                    {
                        sectionResult.m_PerfectCnt += 1;
                    }
                    break;
                case enumJudgeResult.KEY_COOL:
                    if (sectionResult != null)
                    {
                        sectionResult.m_CoolCnt += 1;
                    }
                    break;
                case enumJudgeResult.KEY_HIT:
                    if (sectionResult != null)
                    {
                        sectionResult.m_NiceCnt += 1;
                    }
                    break;
                default:
                    if (sectionResult != null)
                    {
                        sectionResult.m_MissCnt += 1;
                    }
                    break;
            }

            m_CurScore += score;

            m_CurResult = result;

            if (sectionResult != null)
            {
                sectionResult.m_Score += score;
            }

            if (CDanceModeManager.KeyMode == ENUM_KEY_MODE.KEY_MODE_CLASSICS)
            {
                // Classic mode sends the code 107, the combo and the result at once, without the
                // throttle in OnSendCurSectionResultTick.
                CDataArray data = new CDataArray();
                data.Push(107);
                data.Push(m_ComboCount);
                data.Push((int)m_CurResult);
                data.Flush();
            }
        }

        void ProcessMissProc()
        {
            // Broadcasts the code 1 with the main role's user id, then vibrates the device.
            CDataArray datas = CMiscHelp.CreateBroadCastMsg();
            datas.Push(1);
            datas.Push(IHelp.GetMainRole().GetUserId());
            datas.Flush();
            CAppOSHelp.Vibrator();
        }

        /// <summary>
        /// Walks consecutive pairs in m_keyInfo and draws a dotted line from each key's end
        /// position to the next key's start position. It needs at least two entries.
        /// </summary>
        void DrawHelpPtTrace()
        {
            if (1 >= m_keyInfo.Count)
            {
                return;
            }

            float scaleFactor = CAppOSHelp.GetScale();
            LinkedList<BeatKeyInfo> keyInfoList = m_keyInfo;
            var keyIter = keyInfoList.GetEnumerator();
            keyIter.MoveNext();
            BeatKeyInfo beginKeyInfo = keyIter.Current;
            while (keyIter.MoveNext())
            {
                BeatKeyInfo endKeyInfo = keyIter.Current;
                float t = Tell() - endKeyInfo.m_Time;//当前时间
                // A segment is drawn only while less than 1.6 s have passed since the later key
                // was pushed, the judge time of that key has not passed yet, and no more than 2 s
                // have passed beyond the earlier key's m_TimeMax.
                if (beginKeyInfo.m_TimeMax + 2.0f >= Tell() && 1.6f > t && 0 <= t && Tell() <= endKeyInfo.m_JudgeTime)  // 1.6->0.6* 4/3
                {
                    Vector2 pt0 = beginKeyInfo.m_PosEnd;
                    Vector2 pt3 = endKeyInfo.m_PosStart;
                    Vector2 pt1 = new Vector2();
                    float dist = Mathf.Sqrt((pt0.x - pt3.x) * (pt0.x - pt3.x) + (pt0.y - pt3.y) * (pt0.y - pt3.y));
                    //数达40开始绘制
                    if (40.0f < dist)
                    {
                        //得到40开始比例
                        int cnt = Mathf.FloorToInt(dist / 40.0f);
                        float fRatio = 40.0f / dist;
                        //依次绘制比例比0.4长的部分
                        for (int i = 0; i < cnt; i++)//去头去尾
                        {
                            float fRatiotmp = fRatio * i;
                            // In the first 0.6 s, dots appear from the start outward: at t = 0.3,
                            // only ratios below 0.5 are shown. After that they vanish from the
                            // start: at t = 1.0, only ratios of 0.4 and above remain.
                            if ((0.6f >= t && t > 0.6f * fRatiotmp) || (0.6f < t && (t - 0.6f) <= fRatiotmp))
                            {
                                pt1.x = Mathf.Lerp(pt0.x, pt3.x, fRatiotmp);
                                pt1.y = Mathf.Lerp(pt0.y, pt3.y, fRatiotmp);
                                // Positions are stored unscaled and multiplied by the app scale
                                // only when drawn.
                                IHelp.GetBeatKeyManager().FlushDrawCommand("point", scaleFactor * pt1, scaleFactor * Vector2.one, 0.0f, 1.0f);
                            }

                        }
                    }
                }
                beginKeyInfo = endKeyInfo;
            }
        }
    }
}
