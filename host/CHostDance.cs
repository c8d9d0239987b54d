// The dance on a screen that is not drawn: the host prints each beat key as it comes (its kind, where to touch,
// when it is judged on the dance's clock) and each judgement with the combo and the score, and presses a finger
// where a typed line says: "Touch X Y [FRAMES]" (pixels from the top-left of the 960x640 screen, as the keys'
// centres are printed; held FRAMES frames, 1 if not given).
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using ZaldaDor.DanceMode;
using ZaldaDor.Framework.Movie;

namespace ZaldaDor.Host
{
    /// <summary>
    /// Logs what a drawn dance screen would show, once per new item each frame, and turns typed
    /// Touch lines into input presses.
    /// </summary>
    public static class CHostDance
    {
        /// <summary>
        /// Remembers which beat key nodes were already printed without keeping them alive. Each
        /// node is also stored as its own value.
        /// </summary>
        private static ConditionalWeakTable<CAnimNode, object> s_Shown = new ConditionalWeakTable<CAnimNode, object>();
        /// <summary>
        /// Judgement counts already printed, in the order PERFECT, COOL, HIT, MISS, matching the
        /// arrays built in Print.
        /// </summary>
        private static int[] s_Counts = new int[4];
        private static GameObject s_Results;
        /// <summary>
        /// The classical key list seen on the previous frame, or null if none was active.
        /// </summary>
        private static List<ClassicalKeyUnit> s_ClassicalSet;
        /// <summary>
        /// Number of consecutive frames the current, not yet printed results root has existed.
        /// </summary>
        private static int s_ResultsFrames;

        // 成绩界面出现后的第二帧 (各脚本的 Start 已填好): 名次、分数、评价与收入
        private static void PrintResults()
        {
            GameObject root = GameObject.Find("DanceScoreRoot");
            // A missing root, or one already printed, resets the wait, so a later results screen
            // again waits its two frames.
            if (null == root || root == s_Results)
            {
                s_ResultsFrames = 0;
                return;
            }
            // On the first frame with the root the counter becomes 1 and nothing prints. On the
            // second frame it reaches 2 and the results print.
            if (2 > ++s_ResultsFrames)
            {
                return;
            }
            s_Results = root;
            for (int i = 0; i < 4; ++i)
            {
                // Role0 to Role3 print as places 1 to 4; a missing role is skipped.
                GameObject role = GameObject.Find("DanceScoreRoot/UIRoot/Camera/Role" + i);
                uiDanceScorePlayerScore player = null != role ? role.GetComponent<uiDanceScorePlayerScore>() : null;
                if (null != player)
                {
                    Debug.Log("screen: result " + (i + 1) + ". " + player.m_LabelName.text + " score " + player.m_LabelScore.text + " rate " + player.m_SpriteRate.spriteName);
                }
            }
            uiDanceScoreMyScore my = root.GetComponentInChildren<uiDanceScoreMyScore>();
            Debug.Log("screen: result mine " + my.m_MyLevel.spriteName + ", " + my.m_RevenueDetail.m_ExpValue.text + ", " + my.m_RevenueDetail.m_GoldValue.text
                + " (BtnReturn OnClick: the lobby; in 10 s: again, back to the room)");
        }

        // "Touch X Y [FRAMES]"
        public static bool Touch(string[] parts)
        {
            float x, y;
            int frames = 1;
            // A failed parse of FRAMES sets frames to 0, but the call then returns false, so that
            // value is never used.
            if (parts.Length < 3 || !float.TryParse(parts[1], out x) || !float.TryParse(parts[2], out y) || (parts.Length > 3 && !int.TryParse(parts[3], out frames)))
            {
                Debug.LogWarning("host: Touch X Y [FRAMES]");
                return false;
            }
            // Flips y from a top-left origin to Unity's bottom-left one: on a 640-pixel-high
            // screen, "Touch 480 100" presses at (480, 540).
            Input.Touch(new Vector3(x, Screen.height - y, 0f), frames);
            return true;
        }

        public static void Print()
        {
            PrintResults();
            CAnimSystem movie = IHelp.GetMovieSystem();
            // Only enabled sequences are walked. Nodes that are not beat keys, or not yet valid,
            // are skipped and can still print on a later frame once valid.
            for (int i = 0; null != movie && i < movie.GetSequenceCount(); ++i)
            {
                CAnimSequence seq = movie.GetSequence(i);
                for (int j = 0; null != seq && seq.IsEnable() && j < seq.GetNodeCount(); ++j)
                {
                    IBeatKeys key = seq.GetNode(j) as IBeatKeys;
                    object shown;
                    if (null != key && key.IsValide() && !s_Shown.TryGetValue(key, out shown))
                    {
                        s_Shown.Add(key, key);
                        Vector2 at = key.GetFistJudgeCenter();
                        CBeatKeyHold hold = key as CBeatKeyHold;
                        string more = null != hold ? string.Format(", hold {0:0.0} s", hold.GetHoldTime()) : string.Empty;
                        // For a key that is both hold and couple, the couple text replaces the
                        // hold text.
                        if (key is CBeatKeyCouple)
                        {
                            // 双键的另一半 (GetCenterOther 是 protected)
                            Vector2 other = (Vector2)typeof(CBeatKeyCouple).GetMethod("GetCenterOther", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(key, null);
                            more = string.Format(" and {0:0} {1:0}", other.x, other.y);
                        }
                        // The "in" time is GetJudgeTime minus Tell, both read on the frame the key
                        // is first printed.
                        Debug.Log(string.Format("screen: key {0} at {1:0} {2:0}{3}, judged at {4:0.00} s (in {5:0.00} s)", key.GetUniqueName(), at.x, at.y,
                            more, key.GetJudgeTime(), key.GetJudgeTime() - key.Tell()));
                    }
                }
            }

            // 经典键: 新的一组方向键, 按完后在判定时刻按判定键
            List<ClassicalKeyUnit> set = CDanceModeManager.KeyMode == ENUM_KEY_MODE.KEY_MODE_CLASSICS && null != GameObject.Find("triggerJudgement") ? ClassicalKeyLogic.GetInstance().ActiveKeySet : null;
            // Lists are compared by instance, and s_ClassicalSet is updated every frame, even to
            // null. So the same list shown again after a frame without one prints again.
            if (null != set && set != s_ClassicalSet && 0 < set.Count)
            {
                string[] keyNames = { "", "Up", "Left", "Down" };
                string line = "screen: classical keys";
                // KeyValue is taken modulo 4: 6 gives index 2, "triggerKeyLeft", while 4 gives
                // index 0 and plain "triggerKey".
                set.ForEach(k => line += " triggerKey" + keyNames[(int)k.KeyValue % 4]);
                Debug.Log(string.Format(CultureInfo.InvariantCulture, "{0}, then triggerJudgement in {1:0.00} s", line, ClassicalKeyLogic.GetInstance().JudgeTime - ClassicalKeyLogic.GetInstance().TimeToStart));
            }
            s_ClassicalSet = set;

            CBeatKeyManager keys = IHelp.GetBeatKeyManager();
            CBeatKeyCtrlNode ctrl = null != keys ? keys.GetCtrlNode() : null;
            if (null == ctrl)
            {
                return;
            }
            BeatKeyResult total = ctrl.GetBeatkeyTotalResult();
            int[] counts = { total.m_PerfectCnt, total.m_CoolCnt, total.m_NiceCnt, total.m_MissCnt };
            string[] names = { "PERFECT", "COOL", "HIT", "MISS" };
            for (int i = 0; i < 4; ++i)
            {
                // If any count falls below what was already printed, the totals have restarted, so
                // all four counts start again from zero.
                if (counts[i] < s_Counts[i])
                {
                    s_Counts = new int[4];  // 重新计数 (新的一段或一首)
                }
            }
            for (int i = 0; i < 4; ++i)
            {
                // Prints one line per new judgement; several judgements in one frame share the
                // combo and score read now. For example, printed {3,1,0,0} and current {4,1,0,1}
                // give one PERFECT line and one MISS line.
                for (; s_Counts[i] < counts[i]; ++s_Counts[i])
                {
                    Debug.Log("screen: judged " + names[i] + ", combo " + ctrl.GetCombo() + ", score " + ctrl.GetScore());
                }
            }
        }
    }
}
