// Stand-in for NGUI's UIStretch and UIAnchor: each frame (and when the game asks) a stretch scales its object
// to a share (relativeSize) of the screen or of its panel's clip rect, and an anchor puts its object at the
// centre of the screen as its UI camera sees it.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
    public enum Style { None, Both, FillKeepingRatio }

    public Camera uiCamera;
    public UIPanel panelContainer;
    public Style style = Style.None;
    public Vector2 relativeSize = Vector2.one;

    void Update() { CheckStretch(); }

    public void CheckStretch()
    {
        if (style == Style.None) return;
        Vector2 size = new Vector2(Screen.width, Screen.height);
        if (panelContainer != null && panelContainer.clipping != UIDrawCall.Clipping.None)
            size = new Vector2(panelContainer.clipRange.z, panelContainer.clipRange.w);
        float x = size.x * relativeSize.x, y = size.y * relativeSize.y;
        // Keeping the ratio, the larger of the two shares fills the area.
        if (style == Style.FillKeepingRatio) x = y = Mathf.Max(x, y);
        transform.localScale = new Vector3(x, y, transform.localScale.z);
    }
}

public class UIAnchor : MonoBehaviour
{
    public Camera uiCamera;

    void Update() { CheckAnchor(); }

    public void CheckAnchor()
    {
        if (uiCamera == null) return;
        float depth = uiCamera.WorldToScreenPoint(transform.position).z;
        transform.position = uiCamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, depth));
    }
}
