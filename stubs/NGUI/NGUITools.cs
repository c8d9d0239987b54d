// Stand-in for NGUI's NGUITools: the helper calls the game makes.
using UnityEngine;

public static class NGUITools
{
    // Reads a colour written as six hex digits (RRGGBB) starting at offset.
    public static Color ParseColor(string text, int offset)
    {
        int rgb = System.Convert.ToInt32(text.Substring(offset, 6), 16);
        return new Color(((rgb >> 16) & 255) / 255f, ((rgb >> 8) & 255) / 255f, (rgb & 255) / 255f, 1f);
    }

    public static void DestroyImmediate(Object obj)
    {
        if (obj != null) Object.DestroyImmediate(obj);
    }
}
