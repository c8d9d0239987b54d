// Stand-in for NGUI's UILabel: keeps its text, font, line limits and outline/shadow settings; nothing is drawn.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline }

    public UIFont font;
    public int lineWidth;
    public int maxLineCount;
    public bool supportEncoding = true;
    public bool isApplyAlignment = true;
    public Effect effectStyle = Effect.None;
    public Color effectColor = Color.black;
    public Vector2 effectDistance = Vector2.one;

    string mText = "";
    public string text { get { return mText; } set { mText = value ?? ""; } }
}
