/*
 * Wraps an Android Java snapshot class. SnapFromCamera and SnapFromPhotoLib ask it to take or pick
 * a picture saved under the user root path. The file name is built from the user id and the
 * current time, and fixed string arguments are passed alongside. ClipImage crops a saved image and
 * also writes a second file with an "_s" suffix. The instance is a lazily created singleton.
 */
namespace ZaldaDor.Framework.Plugin
{
    using System;
    using UnityEngine;

    public class CSnapshot
    {
        public const int SOURCE_IMAGE_MAX_HEIGHT = 640;
        public const int SOURCE_IMAGE_MAX_WIDTH = 640;
        public const int THUMBNAIL_IMAGE_MAX_HEIGHT = 128;
        public const int THUMBNAIL_IMAGE_MAX_WIDTH = 128;
        private AndroidJavaClass m_snapshot;
        private static CSnapshot s_instance = null;

        private CSnapshot()
        {
            this.m_snapshot = new AndroidJavaClass("com.plugin.snapshot.Snapshot");
        }

        public static CSnapshot GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new CSnapshot();
            }
            return s_instance;
        }

        public void SnapFromCamera(long userId)
        {
            if (this.m_snapshot != null)
            {
                // The name is the user id, an underscore and a 14-digit yyyyMMddHHmmss stamp, so a
                // second call within the same second produces the same name.
                string str = ZaldaDor.Framework.IO.CIOVar.GetUserRootPath() + "/" + userId + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                this.m_snapshot.CallStatic("SnapShotCamera", new object[] { str, "uiCamera", "SnapCancel", "SnapDone", "true" });
            }
        }

        public void SnapFromPhotoLib(long userId)
        {
            if (this.m_snapshot != null)
            {
                string str = ZaldaDor.Framework.IO.CIOVar.GetUserRootPath() + "/" + userId + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                this.m_snapshot.CallStatic("SnapShotLibrary", new object[] { str, "uiCamera", "SnapCancel", "SnapDone", "true" });
            }
        }

        public bool ClipImage(string srcPath, Rect rt)
        {
            if (this.m_snapshot != null)
            {
                string str = ZaldaDor.Framework.IO.CIOVar.GetUserRootPath() + "/" + srcPath;
                // Source and destination are the same path, so the crop overwrites the original.
                // The rect values are passed as strings. The method returns Java's boolean, or
                // false when there is no class reference.
                return this.m_snapshot.CallStatic<bool>("ClipShot", new object[] { str, str, str + "_s", rt.x.ToString(), rt.y.ToString(), rt.width.ToString(), rt.height.ToString() });
            }
            return false;
        }

        public delegate void OnCancelCallback(string msg);

        public delegate void OnDoneCallback(string msg);
    }
}
