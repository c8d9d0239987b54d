// Stand-in for UnityEngine's AndroidJavaClass: there is no Android device here. Only the system-tool plugin
// (com.plugin.systemtool.SystemTool) answers, with this machine's facts, since the login sends them, and the
// snapshot plugin clips a picture already on disk (the picture itself is handed back as the device does, by
// the typed line "uiCamera SnapDone PATH": there is no camera or album here), and Yunva's chat is its
// replacement in stubs/Yunva. Every other plugin (PriroNor SDK and billing, ShareSDK, auto-update) has nothing
// on the other side: a call does nothing and returns the type's default, an empty string for a Java string.
// A call that waits for an answer is logged ("device: ...") and answered as nobody there would: the camera
// and the album cancel (SnapCancel), the update check fails (UpdateError); the SDK signs nobody in and shares
// nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        static readonly Dictionary<string, Func<string, object[], object>> s_plugins = new Dictionary<string, Func<string, object[], object>>
        {
            { "com.plugin.systemtool.SystemTool", SystemTool },
            { "com.plugin.snapshot.Snapshot", Snapshot },
            { "com.yunva.sdk.core.YvChatManager", com.yunva.sdk.core.YvChatManager.Call },
            { "com.plugin.belterio.BelterioSDK", PriroNor },
            { "cn.sharesdk.onekeyshare.ShareMgr", (m, a) => Nobody("ShareSDK", m, a, "nobody to share with") },
            { "com.plugin.autoupdate.AutoUpdate", AutoUpdate },
        };

        static object Nobody(string plugin, string methodName, object[] args, string what)
        {
            Debug.Log("device: " + plugin + " " + methodName + "(" + string.Join(", ", args) + "): " + what);
            return null;
        }

        // the plugin's answer: UnitySendMessage(object, method, text)
        static void Answer(string objectName, string methodName, string text)
        {
            Debug.Log("device: answers " + objectName + " " + methodName + "(" + text + ")");
            GameObject target = GameObject.Find(objectName);
            if (target != null) target.SendMessage(methodName, text, SendMessageOptions.DontRequireReceiver);
        }

        // The PriroNor SDK (login, account switch, billing, its settings): nobody signs in or pays; the user facts
        // it is told and the channel asked are not logged
        static object PriroNor(string methodName, object[] args)
        {
            return methodName == "updateUserInfo" || methodName == "freshUserInfo" || methodName == "getCurChannelId" ? null : Nobody("PriroNor", methodName, args, "nobody signs in or pays");
        }

        // checkUpdate(request url, update url, version), downloadUpdate(url, version, file): no update service
        // here, so the check fails (CAutoUpdate.UpdateError on logoState) and the game goes on
        static object AutoUpdate(string methodName, object[] args)
        {
            Nobody("AutoUpdate", methodName, args, "no update service");
            Answer("logoState", "UpdateError", "1");
            return null;
        }

        readonly Func<string, object[], object> m_plugin;

        public AndroidJavaClass(string className) { s_plugins.TryGetValue(className, out m_plugin); }

        public void CallStatic(string methodName, params object[] args) { if (m_plugin != null) m_plugin(methodName, args); }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            object result = m_plugin != null ? m_plugin(methodName, args) : null;
            if (result is T value) return value;
            return typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T);
        }

        // ClipShot(src, dst, dst_s, x, y, w, h): the picture is kept whole as the clip and as its small copy (the
        // engine's textures hold no pixels to cut); false when there is no picture
        // SnapShotCamera / SnapShotLibrary(path, object, cancel method, done method, ...): no camera (the code's
        // "2": it could not be opened) and nobody to pick from the album ("0"): the object's cancel method
        static object Snapshot(string methodName, object[] args)
        {
            if ("SnapShotCamera" == methodName || "SnapShotLibrary" == methodName)
            {
                Nobody("Snapshot", methodName, args, "no camera or album here");
                Answer((string)args[1], (string)args[2], "SnapShotCamera" == methodName ? "2" : "0");
                return null;
            }
            if ("ClipShot" != methodName || !System.IO.File.Exists((string)args[0])) return null;
            if ((string)args[0] != (string)args[1]) System.IO.File.Copy((string)args[0], (string)args[1], true);
            System.IO.File.Copy((string)args[0], (string)args[2], true);
            return true;
        }

        static object SystemTool(string methodName, object[] args)
        {
            GCMemoryInfo mem = GC.GetGCMemoryInfo();
            switch (methodName)
            {
                case "getAppVersion": return "1.0.0";
                case "getProductId": return Environment.MachineName;
                case "getMobileModel": return "desktop";
                case "getNetType": return "wifi";
                case "getOSVersion": return Environment.OSVersion.VersionString;
                case "getAvailMemory": return mem.TotalAvailableMemoryBytes - mem.MemoryLoadBytes;
                case "getFreeMemOfApp": return mem.TotalAvailableMemoryBytes - GC.GetTotalMemory(false);
                case "getMaxMemOfApp": return mem.TotalAvailableMemoryBytes;
                case "getTotalMemOfApp": return GC.GetTotalMemory(false);
                default: return null;
            }
        }
    }
}
