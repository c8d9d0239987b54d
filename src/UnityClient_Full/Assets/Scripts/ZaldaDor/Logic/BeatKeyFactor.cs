/*
 * Defines the song goal conditions for the dance beat-key mode. Each condition is read from and
 * written to XML attributes and checked against live hit data. Each one reads a current value from
 * the beat key manager (hit grade counts, win count, score or combo), returns -1 while that
 * manager is absent, and compares the value with a configured target. Pass checks the target now,
 * IsAlreadyPass reports whether it is already met during play, and IsFailed reports whether it can
 * no longer be met given the judgments still to come. GetFactorString and GetFactorStringShort put
 * the target into localized text.
 */
using System.Xml;
using ZaldaDor;
using ZaldaDor.DanceMode;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Movie;
using UnityEngine;

namespace ZaldaDor.Logic
{
    public abstract class IBeatKeyFactor
    {
        /// <summary>
        /// The only member maps to the result-grade factor type; each subclass's GetFactorType
        /// returns an int from enumBeatKeyFactorType directly rather than this enum.
        /// </summary>
        public enum eFactorType { FactorType_BeatKeyResult = enumBeatKeyFactorType.TYPE_RESULT }
        /// <summary>
        /// Implementations return false when GetCurValue reports no data, so a missing beat key
        /// manager never counts as passing.
        /// </summary>
        public abstract bool Pass();
        //目前是否已经达到了
        public abstract bool IsAlreadyPass();
        /// <summary>
        /// True only when the remaining judgments can no longer change the outcome; it returns
        /// false while data is missing, so "not failed" does not imply progress.
        /// </summary>
        public abstract bool IsFailed();

        /// <summary>
        /// Every subclass returns -1 when the beat key manager is null, and callers test 0 &gt;
        /// value as the no-data sentinel.
        /// </summary>
        public abstract int GetCurValue();
        public abstract int GetFactorType();
        /// <summary>
        /// Each subclass writes its target as attributes on the given element under its own
        /// attribute names, and DeserialFromXml reads the same names back.
        /// </summary>
        public abstract void SerialToXml(XmlDocument document, ref XmlElement element);
        public abstract void DeserialFromXml(XmlElement element);
        public abstract string GetFactorString();
        public abstract string GetFactorStringShort();
    }

    //击打等级条件
    public class CFactorBeatKeyResult : IBeatKeyFactor
    {
        public CFactorBeatKeyResult()
		{
		}

        /// <summary>
        /// Counts are cumulative from the chosen grade upward: with 3 nice, 2 cool and 4 perfect,
        /// KEY_HIT gives 9, KEY_COOL gives 6 and KEY_PERFECT gives 4, while KEY_MISS returns the
        /// miss count alone.
        /// </summary>
        public override int GetCurValue()
		{
            //舞棍模式击棍的实体还没产生
            if (IHelp.GetBeatKeyManager() == null) { return -1; }
            BeatKeyResult t_result = IHelp.GetBeatKeyManager().GetCtrlNode().GetBeatkeyTotalResult();
            // A missing total result is treated like a missing manager and reported as -1.
            if (t_result == null) { return -1; }
            if (this.m_Result == enumJudgeResult.KEY_MISS) { return t_result.m_MissCnt; }
            int t_successCnt = 0;
            if (this.m_Result == enumJudgeResult.KEY_HIT)
            {
                t_successCnt += t_result.m_NiceCnt;
                t_successCnt += t_result.m_CoolCnt;
                t_successCnt += t_result.m_PerfectCnt;
            }
            else if (this.m_Result == enumJudgeResult.KEY_COOL)
            {
                t_successCnt += t_result.m_CoolCnt;
                t_successCnt += t_result.m_PerfectCnt;
            }
            else
            {
                // Any grade other than miss, hit or cool, including KEY_PERFECT, counts perfects
                // only.
                t_successCnt += t_result.m_PerfectCnt;
            }
            return t_successCnt;
		}

        public override bool Pass()
        {
            // For a miss target the check is an upper bound (misses must stay below m_Count), and
            // for every other grade it is a lower bound (the count must reach m_Count); with
            // m_Count 5, 4 misses pass and 5 do not.
            int value = this.GetCurValue();
            // 还没有击棍数据
            if (0 > value) { return false; }
            // miss的个数需要少于m_Count才算通过
            if (enumJudgeResult.KEY_MISS == this.m_Result && this.m_Count <= value) { return false; }
            // 其他击打等级的个数需要达到m_Count才算通过
            else if (enumJudgeResult.KEY_MISS != this.m_Result && this.m_Count > value) { return false; }
            return true;
        }

        public override bool IsAlreadyPass()
        {
            // miss条件：剩余击棍全部miss也达不到m_Count时，才算已经通过
            if (enumJudgeResult.KEY_MISS == this.m_Result)
            {
                int value = this.GetCurValue();
                // 还没有击棍数据
                if (0 > value) { return false; }
                // Without sequence info the remaining judgment count defaults to 1000, so a miss
                // target is settled early only if m_Count exceeds current misses plus 1000.
                int futureJudgeCnt = 1000;
                CBeatKeySequenceInfo sequenceInfo = IHelp.GetBeatKeyManager().GetCurBeatKeyTotalInfo();
                if (null != sequenceInfo)
                {
                    // Remaining judgments are the sequence total minus those already judged,
                    // clamped at zero.
                    futureJudgeCnt = sequenceInfo.judgeCount - IHelp.GetBeatKeyManager().GetJudgedBeatKeyCnt();
                    futureJudgeCnt = Mathf.Max(0, futureJudgeCnt);
                }
                // Example: m_Count 5, 2 misses so far and 2 judgments left allow at most 4 misses,
                // below 5, so the condition is already met.
                if (this.m_Count > value + futureJudgeCnt) { return true; }
                return false;
            }
            else
            {
                // Hit-grade counts only grow, so reaching the target now is already final.
                return this.Pass();
            } 
        }

        public override bool IsFailed()
        {
            int value = this.GetCurValue();
            if (0 > value) { return false; }   
            // The dance mode total result is only used as a gate here; the counts themselves come
            // from GetCurValue.
            BeatKeyResult t_result = CDanceModeManager.GetDanceModeIns().GetMyTotalBeatKeyResult();
            if (null == t_result) { return false; }
            if (enumJudgeResult.KEY_MISS == this.m_Result)
            {
                // Misses only grow, so once they reach m_Count the upper bound is broken for good.
                if (this.m_Count <= value) { return true; }
            }
            else
            {
                int futureJudgeCnt = 1000;
                CBeatKeySequenceInfo sequenceInfo = IHelp.GetBeatKeyManager().GetCurBeatKeyTotalInfo();
                if (null != sequenceInfo)
                {
                    futureJudgeCnt = sequenceInfo.judgeCount - IHelp.GetBeatKeyManager().GetJudgedBeatKeyCnt();
                    futureJudgeCnt = Mathf.Max(0, futureJudgeCnt);
                }
                // Example: need 10 perfects, have 6, 3 judgments left gives at most 9, so failed;
                // with the 1000 default, failure is reported only when m_Count exceeds value plus
                // 1000.
                if (this.m_Count > value + futureJudgeCnt) { return true; }
            }
            return false;
        }

        public override int GetFactorType()
		{
            return (int)enumBeatKeyFactorType.TYPE_RESULT;
		}

        public override void SerialToXml(XmlDocument document, ref XmlElement element)
        {
            // The grade is stored as its integer enum value and DeserialFromXml casts it back.
            element.SetAttribute("FactorBeatKeyResult", ((int)this.m_Result).ToString());
            element.SetAttribute("FactorBeatKeyResultCount", this.m_Count.ToString());
        }

        public override void DeserialFromXml(XmlElement element)
        {
            // Missing attributes fall back to KEY_MISS and a count of 0.
            this.m_Result = (enumJudgeResult)CMiscHelp.GetXmlElemInt(element, "FactorBeatKeyResult", (int)enumJudgeResult.KEY_MISS);
            this.m_Count = CMiscHelp.GetXmlElemInt(element, "FactorBeatKeyResultCount", 0);
        }

        public override string GetFactorString()
        {
            if (this.m_Result == enumJudgeResult.KEY_MISS)
            {
                // Text keys follow the grade; KEY_HIT uses the nice key because its count includes
                // nice and better.
                return string.Format(CTextHelp.GetInstance().GetText("MissCnt"), this.m_Count);
            }
            else if (this.m_Result == enumJudgeResult.KEY_HIT)
            {
                return string.Format(CTextHelp.GetInstance().GetText("NiceCnt"), this.m_Count);
            }
            else if (this.m_Result == enumJudgeResult.KEY_COOL)
            {
                return string.Format(CTextHelp.GetInstance().GetText("CoolCnt"), this.m_Count);
            }
            else if (this.m_Result == enumJudgeResult.KEY_PERFECT)
            {
                return string.Format(CTextHelp.GetInstance().GetText("PerfectCnt"), this.m_Count);
            }
            else
            {
                // Any other grade value has no text and yields null, so callers must handle a null
                // string.
                return null;
            }
        }

        public override string GetFactorStringShort()
        {
            if (this.m_Result == enumJudgeResult.KEY_MISS)
            {
                return string.Format(CTextHelp.GetInstance().GetText("MissCntShort"), this.m_Count);
            }
            else if (this.m_Result == enumJudgeResult.KEY_HIT)
            {
                return string.Format(CTextHelp.GetInstance().GetText("NiceCntShort"), this.m_Count);
            }
            else if (this.m_Result == enumJudgeResult.KEY_COOL)
            {
                return string.Format(CTextHelp.GetInstance().GetText("CoolCntShort"), this.m_Count);
            }
            else if (this.m_Result == enumJudgeResult.KEY_PERFECT)
            {
                return string.Format(CTextHelp.GetInstance().GetText("PerfectCntShort"), this.m_Count);
            }
            else
            {
                return null;
            }
        }

        public enumJudgeResult m_Result; //哪种击打等级
        public int m_Count; //歌曲的配置数据里配置的需要的数量
    }

    //获胜几把条件
    public class CFactorBeatKeyWinPoint : IBeatKeyFactor
    {
        public CFactorBeatKeyWinPoint()
		{
		}

        public override int GetCurValue()
		{
            if (IHelp.GetBeatKeyManager() == null) { return -1; }
			long myUserID = IHelp.GetMainRole().GetUserId();
            int curIndex = 0;
            // curIndex only satisfies the lookup's ref parameter; only winCount of the returned
            // record is used, and no record for the main role gives -1.
            CRoleBeatKeyData_Total databyid = CDanceModeManager.GetDanceModeIns().GetData_TotalByUserID(myUserID, ref curIndex);
            if (databyid != null)
            {
                return databyid.winCount;
            }
			return -1;
		}

        public override bool Pass()
        {
            int value = this.GetCurValue();
            if (0 > value) { return false; }
            // Passes once the main role's win count reaches m_WinCount; a target of 2 passes at 2
            // or 3 wins.
            if (this.m_WinCount > value) { return false; }
            return true;
        }

        public override bool IsAlreadyPass()
        {
            // Win counts only grow, so passing now is treated as final.
            return this.Pass();
        }

        public override bool IsFailed()
        {
            if (IHelp.GetBeatKeyManager() == null) { return false; }
            long myUserID = IHelp.GetMainRole().GetUserId();
            int myWinCount = 0;
            int opponentWinCount = 0;
            // Wins are split into the main role's total and the summed total of every other
            // record.
            for (int i = 0; i < (int)CDanceModeManager.GetDanceModeIns().GetData_TotalCount(); i++)
            {
                CRoleBeatKeyData_Total temp = CDanceModeManager.GetDanceModeIns().GetData_TotalByIndex(i);
                if (myUserID == temp.userId)
                {
                    myWinCount += temp.winCount;
                    continue;
                }
                opponentWinCount += temp.winCount;
            }
            //歌曲小节数
            CAnimSequence t_seq = IHelp.GetMovieSystem().GetSequence("musicSection");
            // When the sequence is missing, a node count of 7 is assumed.
            int t_nodeCnt = t_seq != null ? t_seq.GetNodeCount() : 7;
            // Integer division of (n - 1) by 2, so 7 nodes give 3 sections and 8 nodes also give
            // 3.
            int t_sectionCnt = (t_nodeCnt - 1) / 2;
            int opponentFuture = Mathf.Max(0, t_sectionCnt - opponentWinCount);
            // Example: 3 sections, opponents have 2 wins and the main role has 1, target 2:
            // opponentFuture is 1, and 2 is not greater than 1 + 1, so not failed; with target 3
            // it is failed.
            if (this.m_WinCount > opponentFuture + myWinCount) { return true; }
            return false;
        }

        public override int GetFactorType()
		{
            return (int)enumBeatKeyFactorType.TYPE_WIN_POINT;
		}

        public override void SerialToXml(XmlDocument document, ref XmlElement element)
        {
            element.SetAttribute("FactorWinCount", this.m_WinCount.ToString());
        }

        public override void DeserialFromXml(XmlElement element)
        {
            this.m_WinCount = CMiscHelp.GetXmlElemInt(element, "FactorWinCount", 0);
        }

        public override string GetFactorString()
        {
            return string.Format(CTextHelp.GetInstance().GetText("WinCnt"), this.m_WinCount);
        }

        public override string GetFactorStringShort()
        {
            return string.Format(CTextHelp.GetInstance().GetText("WinCntShort"), this.m_WinCount);
        }

        public int m_WinCount; //歌曲的配置数据里配置的需要的数量
    }

    //分数条件
    public class CFactorBeatKeyScore : IBeatKeyFactor
    {
        public CFactorBeatKeyScore()
		{
		}

        /// <summary>
        /// This is the control node's live score, while Pass reads the dance mode's per-user total,
        /// so the two can differ during play.
        /// </summary>
        public override int GetCurValue()
		{
            // 舞棍模式击棍的实体还没产生
            if (IHelp.GetBeatKeyManager() == null) { return -1; }
            int myScore = IHelp.GetBeatKeyManager().GetCtrlNode().GetScore();
            return myScore;
		}

        public override bool Pass()
        {
            // 舞棍模式击棍的实体还没产生
            if (IHelp.GetBeatKeyManager() == null) { return false; }
            long myUserID = IHelp.GetMainRole().GetUserId();
            int curIndex = 0;
            CRoleBeatKeyData_Total databyid = CDanceModeManager.GetDanceModeIns().GetData_TotalByUserID(myUserID, ref curIndex);
            // No total record for the main role means not passed.
            if (null == databyid) { return false; }
            if (this.m_Score <= databyid.score)
            {
                return true;
            }
            return false;
        }

        public override bool IsAlreadyPass()
        {
            int value = this.GetCurValue();
            if (0 > value) { return false; }
            // Passes as soon as the live score reaches m_Score, without waiting for the song to
            // end.
            return this.m_Score <= value ? true : false;
        }

        public override bool IsFailed()
        {
            int value = this.GetCurValue();
            if (0 > value) { return false; }
            // 当前分数加上剩余击棍按当前连击能拿到的最大分数仍不够设定的分数，就是失败
            CBeatKeySequenceInfo sequenceInfo = IHelp.GetBeatKeyManager().GetCurBeatKeyTotalInfo();
            if (null == sequenceInfo) { return false; }
            int futureJudgeCnt = Mathf.Max(0, sequenceInfo.judgeCount - IHelp.GetBeatKeyManager().GetJudgedBeatKeyCnt());
            // GetShouldGetMaxScore receives the current combo and the remaining judgment count,
            // and its result is used as the most score still obtainable.
            int maxFutureScore = CBeatKeyCtrlNode.GetShouldGetMaxScore(IHelp.GetBeatKeyManager().GetCombo(), futureJudgeCnt);
            // Example: target 5000, current 3200, best remaining 1500 gives 4700, so failed;
            // unlike the result factor, missing sequence info means not failed rather than a 1000
            // default.
            if (this.m_Score > value + maxFutureScore) { return true; }
            return false;
        }

        public override int GetFactorType()
		{
            return (int)enumBeatKeyFactorType.TYPE_SCORE;
		}

        public override void SerialToXml(XmlDocument document, ref XmlElement element)
        {
            element.SetAttribute("FactorScore", this.m_Score.ToString());
        }

        public override void DeserialFromXml(XmlElement element)
        {
            this.m_Score = CMiscHelp.GetXmlElemInt(element, "FactorScore", 0);
        }

        public override string GetFactorString()
        {
            return string.Format(CTextHelp.GetInstance().GetText("ScoreCnt"), this.m_Score);
        }

        public override string GetFactorStringShort()
        {
            return string.Format(CTextHelp.GetInstance().GetText("ScoreCntShort"), this.m_Score);
        }

        public int m_Score; //歌曲的配置数据里配置的需要的数量
    }

    //连击条件
    public class CFactorBeatKeyCombo : IBeatKeyFactor
    {
        public CFactorBeatKeyCombo()
		{
		}

        public override int GetCurValue()
		{
            // 舞棍模式击棍的实体还没产生
            if (IHelp.GetBeatKeyManager() == null) { return -1; }
            // The value is the highest combo reached so far, not the running combo.
            return IHelp.GetBeatKeyManager().GetCtrlNode().GetComboMax();
		}

        public override bool Pass()
        {
            int value = this.GetCurValue();
            if (0 > value) { return false; }
            if (this.m_Combo > value) { return false; }
            return true;
        }

        public override bool IsAlreadyPass()
        {
            // Max combo never drops, so passing now is final.
            return this.Pass();
        }

        public override bool IsFailed()
        {
            int value = this.GetCurValue();
            if (0 > value) { return false; }
            // Failure is only checked while the best combo is still below target.
            if (this.m_Combo > value)
            {
                // 当前连击数加上剩余击棍数仍不够设定的连击数，就是失败
                CBeatKeySequenceInfo sequenceInfo = IHelp.GetBeatKeyManager().GetCurBeatKeyTotalInfo();
                if (null == sequenceInfo) { return false; }
                int futureJudgeCnt = Mathf.Max(0, sequenceInfo.judgeCount - IHelp.GetBeatKeyManager().GetJudgedBeatKeyCnt());
                // The running combo, not the max, is extended by the remaining judgments: target
                // 50, current run 12 and 35 judgments left gives 47, so failed even if an earlier
                // run reached 30.
                if (this.m_Combo > IHelp.GetBeatKeyManager().GetCombo() + futureJudgeCnt) { return true; }
            }
            return false;
        }

        public override int GetFactorType()
		{
            return (int)enumBeatKeyFactorType.TYPE_COMBO;
		}

        public override void SerialToXml(XmlDocument document, ref XmlElement element)
        {
            element.SetAttribute("FactorCombo", this.m_Combo.ToString());
        }

        public override void DeserialFromXml(XmlElement element)
        {
            this.m_Combo = CMiscHelp.GetXmlElemInt(element, "FactorCombo", 0);
        }

        public override string GetFactorString()
        {
            return string.Format(CTextHelp.GetInstance().GetText("ComboCnt"), this.m_Combo);
        }

        public override string GetFactorStringShort()
        {
            return string.Format(CTextHelp.GetInstance().GetText("ComboCntShort"), this.m_Combo);
        }

        public int m_Combo; //歌曲的配置数据里配置的需要的数量
    }
}
