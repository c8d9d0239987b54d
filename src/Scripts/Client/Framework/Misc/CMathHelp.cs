/*
 * Small stateless maths helpers over ints, floats, rects and intervals, plus one shared
 * System.Random used by RandomRange.
 */
using UnityEngine;

namespace ZaldaDor.Framework.Misc
{
    // 数学辅助
    public static class CMathHelp
    {
        private static System.Random s_Random = new System.Random();

        // 字节数换算为兆
        public static long BytesToMillion(long nBytes)
        {
            // Integer division truncates: 1.5 MB worth of bytes gives 1.
            return nBytes / (1024 * 1024);
        }

        // 左移
        public static uint MoveLeftTick(uint val, ushort nBits)
        {
            // C# masks a uint shift count to its low 5 bits, so nBits 32 shifts by 0 and 33 shifts
            // by 1.
            return val << nBits;
        }

        public static int Sign(int val)
        {
            return (0 < val) ? 1 : ((0 > val) ? -1 : 0);
        }

        // [min, max] 闭区间随机整数
        public static int RandomRange(int min, int max)
        {
            if (max < min)
            {
                // A reversed range yields min instead of throwing; Next's upper bound is
                // exclusive, hence max + 1.
                return min;
            }
            return s_Random.Next(min, max + 1);
        }

        // t: 0->0.5->1 对应 a->b->a, 超出部分循环
        public static float GetPingPong(float a, float b, float t)
        {
            // Only the fraction is kept, so t 1.25 acts as 0.25 and -0.25 as 0.75; t 0.25 then
            // gives 1 - |0.5 - 1| = 0.5, halfway from a to b.
            t -= Mathf.Floor(t);
            return a + (b - a) * (1.0f - Mathf.Abs(2.0f * t - 1.0f));
        }

        // 中->高->中->低->中(中为1): [0, fTopPart]段弹到fTop, 其余段落到fBottom
        public static float GetPingPoingMTMBM(float t, float fTopPart, float fTop, float fBottom)
        {
            t = Mathf.Clamp01(t);
            // E.g. with fTopPart 0.4, t 0.2 maps to 0.5 in the first pass and returns fTop, while
            // t 0.7 maps to 0.3 / 0.6 = 0.5 and returns fBottom.
            if (t < fTopPart)
            {
                return GetPingPong(1.0f, fTop, t / fTopPart);
            }
            // The 0.0001 floor avoids dividing by zero when fTopPart is 1 or more.
            return GetPingPong(1.0f, fBottom, (t - fTopPart) / Mathf.Max(0.0001f, 1.0f - fTopPart));
        }

        public static bool PtInRect(Vector2 pt, Rect rt)
        {
            // Points on the edges count as inside.
            return rt.x <= pt.x && pt.x <= rt.x + rt.width && rt.y <= pt.y && pt.y <= rt.y + rt.height;
        }

        public static bool RectIntersect(Rect a, Rect b)
        {
            // The comparisons are strict, so rects that only touch at an edge do not intersect.
            return a.x < b.x + b.width && b.x < a.x + a.width && a.y < b.y + b.height && b.y < a.y + a.height;
        }

        // 矩形(屏幕坐标, y向下)周边8点, 从正上方开始顺时针, 每45度一个
        public static Vector2[] FormatRect(Rect rt)
        {
            float l = rt.x, r = rt.x + rt.width, t = rt.y, b = rt.y + rt.height;
            float cx = 0.5f * (l + r), cy = 0.5f * (t + b);
            return new Vector2[]
            {
                new Vector2(cx, t), new Vector2(r, t), new Vector2(r, cy), new Vector2(r, b),
                new Vector2(cx, b), new Vector2(l, b), new Vector2(l, cy), new Vector2(l, t),
            };
        }

        // 两个区间(x,y为两端)的交集, 保持a的方向; 无交集时长度为0
        public static Vector2 Intersection(Vector2 a, Vector2 b)
        {
            // E.g. a (5,1) and b (3,8) give lo 3 and hi 5, returned as (5,3) to follow a's
            // descending order; a (0,2) and b (4,6) give lo 4 > hi 2, collapsed to (4,4).
            float lo = Mathf.Max(Mathf.Min(a.x, a.y), Mathf.Min(b.x, b.y));
            float hi = Mathf.Min(Mathf.Max(a.x, a.y), Mathf.Max(b.x, b.y));
            if (hi < lo)
            {
                hi = lo;
            }
            return (a.x >= a.y) ? new Vector2(hi, lo) : new Vector2(lo, hi);
        }
    }
}
