/*
 * Static device helpers. They scale the screen against a 960x640 design, choose the quality level
 * from a forced-low switch and the account's low mode setting, cap the frame rate and vibrate when
 * the setting allows.
 */
using UnityEngine;

namespace ZaldaDor.Framework.Misc
{
    // 设备相关: 屏幕缩放(界面按 960x640 设计), 画质, 震动
    public static class CAppOSHelp
    {
        public const float DESIGN_WIDTH = 960.0f;
        public const float DESIGN_HEIGHT = 640.0f;

        private static bool s_bForceLowMode = false;    // 内存不足时强制低画质
        private static bool s_bHighQuality = true;
        private static bool s_bReadyToExit = false;

        public static float GetRealScaleX()
        {
            // On a 1920x1080 screen, X scale is 2.0 and Y scale is 1.6875.
            return Screen.width / DESIGN_WIDTH;
        }

        public static float GetRealScaleY()
        {
            return Screen.height / DESIGN_HEIGHT;
        }

        // 等比缩放
        public static float GetScale()
        {
            // The smaller axis wins, so at 1920x1080 the scale is 1.6875 and the 960x640 layout
            // fits inside the screen.
            return Mathf.Min(GetRealScaleX(), GetRealScaleY());
        }

        public static void SetForceLowMode(bool bForceLowMode)
        {
            s_bForceLowMode = bForceLowMode;
            // Quality is recomputed at once, so the switch takes effect immediately.
            SetDefaultQuality();
        }

        // 按系统设置(低画质模式)重新确定画质
        public static void SetDefaultQuality()
        {
            // A missing account manager counts as not in low mode, so quality stays high unless it
            // is forced low.
            bool bDownMode = null != IHelp.GetAccManager() && IHelp.GetAccManager().IfDownMode();
            s_bHighQuality = !s_bForceLowMode && !bDownMode;
        }

        public static bool IsHighQuality()
        {
            return s_bHighQuality;
        }

        // 游戏运行设置
        public static void SetMiscSetting()
        {
            // The frame rate is fixed at 30.
            Application.targetFrameRate = 30;
        }

        // 按设置震动
        public static void Vibrator()
        {
            // Vibration needs both an account manager and its vibration setting switched on.
            if (null != IHelp.GetAccManager() && IHelp.GetAccManager().IfVibrator())
            {
                Handheld.Vibrate();
            }
        }

        public static bool IsReadyToExit()
        {
            return s_bReadyToExit;
        }
    }
}
