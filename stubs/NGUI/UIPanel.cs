// Stand-in for NGUI's UIPanel and UIDrawCall: a panel keeps its clipping mode and clip rect (centre x, y and
// size z, w) for the scroll views that read them; no draw calls are made.
using UnityEngine;

public static class UIDrawCall
{
    public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}

public class UIPanel : MonoBehaviour
{
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    public Vector4 clipRange;
    public Vector2 clipSoftness = new Vector2(40f, 40f);

    // Rebuilds the panel's draw calls in NGUI; nothing is drawn here, so there is nothing to rebuild.
    public void Refresh() { }
}
