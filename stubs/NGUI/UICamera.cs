// Stand-in for NGUI's UICamera: the event camera. Touches are delivered by the host with SendMessage, so
// nothing is ever hovered here.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static GameObject hoveredObject;

    public static bool IsHighlighted(GameObject go) { return go != null && hoveredObject == go; }
}
