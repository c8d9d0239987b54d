/*
 * Places a small new-message texture next to a UI widget. The texture is loaded once and shared by
 * all signs. Each call creates a new GameObject as a sibling of the widget and positions it from
 * the widget's local position, scale and pivot, plus an optional offset.
 */
using UnityEngine;
using ZaldaDor.Framework.Resource;

namespace ZaldaDor.Logic
{
    public static class CMessageSignMgr
    {

        static Texture s_TexNewMessageSign = null;
        static string s_SignResPath = "icon/NewMessageSign";

        public static GameObject AddSign(GameObject destWidget, UIWidget.Pivot pivot)
        {
            return AddSign(destWidget, pivot, Vector3.zero);
        }

        public static GameObject AddSign(GameObject destWidget, UIWidget.Pivot pivot, Vector3 customOffset)
        {
            // Returns null without creating anything for a missing or inactive widget.
            if (null == destWidget || false == destWidget.activeSelf)
            {
                return null;
            }


            if (null == s_TexNewMessageSign)
            {
                _GetSign();
            }


            GameObject signObj = new GameObject("NewMessageSign");

            signObj.layer = LayerMask.NameToLayer("ui");
            signObj.AddComponent<UITexture>();

            // The sign is parented to the widget's parent, so its local position uses the same
            // space as the widget's localPosition.
            signObj.transform.parent = destWidget.transform.parent;
            UITexture newMessageTexSign = signObj.GetComponent<UITexture>();
            newMessageTexSign.shader = Shader.Find("Unlit/Transparent Colored");
            newMessageTexSign.mainTexture = s_TexNewMessageSign;
            // z ends up two units below the widget's z plus customOffset.z, one from _GetDestPos
            // and one here; e.g. widget z 0 with no offset gives -2.
            newMessageTexSign.transform.localPosition = _GetDestPos(destWidget, pivot, customOffset) + new Vector3(0f, 0f, -1f);
            // Fixed size of 20 by 20 local units, regardless of the widget's scale.
            newMessageTexSign.transform.localScale = new Vector3(20f, 20f, 0f);

            return signObj;
        }

        static Texture _GetSign()
        {
            if (null == s_TexNewMessageSign)
            {
                s_TexNewMessageSign = IResourceManager.GetInstance().GetTexture(s_SignResPath);
            }
            return s_TexNewMessageSign;
        }

        /// <summary>
        /// Treating localScale x and y as the widget's size, each pivot case moves from the pivot
        /// point to the widget's top-right corner. For example, a Center pivot at (0, 0) with scale
        /// (100, 40) gives (50, 20), and a TopRight pivot adds nothing.
        /// </summary>
        static Vector3 _GetDestPos(GameObject destWidget, UIWidget.Pivot pivot, Vector3 customOffset)
        {
            Vector3 widgetLocalPos = destWidget.transform.localPosition;
            Vector3 offset = Vector3.zero;
            Vector3 widgetScale = destWidget.transform.localScale;
            switch (pivot)
            {
                case UIWidget.Pivot.TopLeft:
                    offset.x = widgetScale.x;
                    break;
                case UIWidget.Pivot.Top:
                    offset.x = widgetScale.x * 0.5f;
                    break;
                case UIWidget.Pivot.TopRight:
                    break;
                case UIWidget.Pivot.Left:
                    offset.x = widgetScale.x;
                    offset.y = widgetScale.y * 0.5f;
                    break;
                case UIWidget.Pivot.Center:
                    offset.x = widgetScale.x * 0.5f;
                    offset.y = widgetScale.y * 0.5f;
                    break;
                case UIWidget.Pivot.Right:
                    offset.y = widgetScale.y * 0.5f;
                    break;
                case UIWidget.Pivot.BottomLeft:
                    offset.x = widgetScale.x;
                    offset.y = widgetScale.y;
                    break;
                case UIWidget.Pivot.Bottom:
                    offset.x = widgetScale.x * 0.5f;
                    offset.y = widgetScale.y;
                    break;
                case UIWidget.Pivot.BottomRight:
                    offset.y = widgetScale.y;
                    break;
            }

            offset.z = widgetLocalPos.z - 1;

            offset = offset + customOffset;

            return new Vector3(widgetLocalPos.x + offset.x, widgetLocalPos.y + offset.y, offset.z);
        }
    }
}
