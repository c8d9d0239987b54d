/*
 * Maps colour names to six-digit hex strings held in a fixed table that is read through
 * GetColorValue.
 */
using System.Collections.Generic;

namespace ZaldaDor.Framework.Misc
{
    // 颜色表: 名字 -> 颜色(RRGGBB), 供 NGUITools.ParseColor 和文字颜色码使用
    public static class ColorMap
    {
        private static readonly Dictionary<string, string> s_Colors = new Dictionary<string, string>()
        {
            { "male", "3ca8ff" }, { "female", "ff6ec7" }, { "me", "ffd800" }, { "grey", "9a9a9a" },
            { "red", "ff2020" }, { "em", "ffea7f" },
            { "broadcast_system", "ffd800" }, { "broadcast_player", "7cff5a" },
            { "sweep_1", "ffffff" }, { "sweep_2", "ff2020" },           // 体力/次数 足够 / 不足
            { "member0", "ffffff" }, { "member1", "5aff5a" }, { "member2", "ffc000" }, { "member3", "ff5ae0" },
            { "VIP0", "ffffff" }, { "VIP1", "a0ff7a" }, { "VIP2", "5aff5a" }, { "VIP3", "5ad8ff" },
            { "VIP4", "3c8cff" }, { "VIP5", "c07aff" }, { "VIP6", "ff5ae0" }, { "VIP7", "ffa040" },
            { "VIP8", "ffd800" }, { "VIP9", "ff2020" },
        };

        // 未知的名字返回空串
        public static string GetColorValue(string name)
        {
            string value = null;
            // Lookups are case-sensitive, so "vip1" misses "VIP1". A null name returns the empty
            // string rather than reaching TryGetValue, which would throw on a null key.
            return (null != name && s_Colors.TryGetValue(name, out value)) ? value : string.Empty;
        }
    }
}
