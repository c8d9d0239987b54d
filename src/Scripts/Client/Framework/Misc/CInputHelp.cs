/*
 * Samples mouse button 0 and the pointer on each Detect call and answers queries from that
 * snapshot, so every query between two Detect calls sees the same state. "Pressed on this sample"
 * is derived by comparing with the previous sample, and the position is updated even while the
 * button is up. Every hit reports the same finger id, 0.
 */
using UnityEngine;

namespace ZaldaDor.Framework.Misc
{
    // 输入检测: 每个逻辑帧(CRoot.OnTick)采样一次, 坐标为屏幕坐标(左上为原点, y向下)
    public static class CInputHelp
    {
        private const int FINGER_ID = 0;

        private static bool s_bPressed = false;
        private static bool s_bFirstPressed = false;    // 本帧刚按下
        private static Vector2 s_vPos = Vector2.zero;

        public static void Detect()
        {
            bool bPressed = Input.GetMouseButton(0);
            // True only on the sample where the button goes from up to down; a second Detect in
            // the same frame would clear it.
            s_bFirstPressed = bPressed && !s_bPressed;
            s_bPressed = bPressed;

            Vector3 vMouse = Input.mousePosition;
            // Unity's mouse y grows upward from the bottom, so it is flipped to match the top-left
            // origin.
            s_vPos = new Vector2(vMouse.x, Screen.height - vMouse.y);
        }

        // 按下时返回手指ID并给出位置, 否则返回-1; bFirst: 只认刚按下的那一帧
        public static int GetMousePosition(bool bFirst, ref Vector2 vPos)
        {
            if (!s_bPressed || (bFirst && !s_bFirstPressed))
            {
                return -1;
            }
            vPos = s_vPos;
            return FINGER_ID;
        }

        // 按在区域内时返回手指ID, 否则-1
        public static int CheckMouseContains(Rect rt)
        {
            return (s_bPressed && CMathHelp.PtInRect(s_vPos, rt)) ? FINGER_ID : -1;
        }

        // eventID: 刚按下为1, 持续按住为0
        public static bool CheckMouseContains(Rect rt, ref Vector2 vPos, ref int eventID)
        {
            if (-1 == CheckMouseContains(rt))
            {
                return false;
            }
            vPos = s_vPos;
            eventID = s_bFirstPressed ? 1 : 0;
            return true;
        }

        public static bool IsRectAreaFirstClicked(Rect rt)
        {
            return s_bFirstPressed && CMathHelp.PtInRect(s_vPos, rt);
        }

        public static bool IsRectAreaLogicFirstClicked(Rect rt, ref Vector2 vPos)
        {
            if (!IsRectAreaFirstClicked(rt))
            {
                return false;
            }
            vPos = s_vPos;
            return true;
        }

        // 屏幕坐标转为NGUI界面坐标(960x640, 中心为原点, y向上)
        public static Vector2 ToNGUIPosition(Vector2 vScreenPos)
        {
            // Divides by the real scale to get design units, then moves the origin to the centre
            // and flips y; the screen's top-left corner becomes (-DESIGN_WIDTH / 2, DESIGN_HEIGHT
            // / 2).
            return new Vector2(vScreenPos.x / CAppOSHelp.GetRealScaleX() - 0.5f * CAppOSHelp.DESIGN_WIDTH,
                0.5f * CAppOSHelp.DESIGN_HEIGHT - vScreenPos.y / CAppOSHelp.GetRealScaleY());
        }
    }
}
