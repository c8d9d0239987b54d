// Stand-in for UnityEngine's AndroidJavaClass: there is no Android device here. Only the system-tool plugin
// (com.plugin.systemtool.SystemTool) answers, with this machine's facts, since the login sends them, and the
// snapshot plugin clips a picture already on disk (the picture itself is handed back as the device does, by
// the typed line "uiCamera SnapDone PATH": there is no camera or album here); every other plugin (PriroNor SDK
// and billing, Yunva, ShareSDK, auto-update) has nothing on the other side: a call does nothing and returns the
// type's default, an empty string for a Java string.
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
            { "com.yunva.sdk.core.YvChatManager", Yunva },
        };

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
        static object Snapshot(string methodName, object[] args)
        {
            if ("ClipShot" != methodName || !System.IO.File.Exists((string)args[0])) return null;
            if ((string)args[0] != (string)args[1]) System.IO.File.Copy((string)args[0], (string)args[1], true);
            System.IO.File.Copy((string)args[0], (string)args[2], true);
            return true;
        }

        // The Yunva voice service (voice lines, recording, playing, the world channel's text): nobody is on the other
        // side; each call is logged and does nothing (no record, no upload, SendMessage gives false)
        static object Yunva(string methodName, object[] args)
        {
            Debug.Log("device: Yunva " + methodName + "(" + string.Join(", ", args) + "): no voice service here");
            return null;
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
