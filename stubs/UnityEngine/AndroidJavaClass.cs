// Stand-in for UnityEngine's AndroidJavaClass: there is no Android device here. Only the system-tool plugin
// (com.plugin.systemtool.SystemTool) answers, with this machine's facts, since the login sends them; every
// other plugin (PriroNor SDK and billing, Yunva, ShareSDK, snapshot, auto-update) has nothing on the other
// side: a call does nothing and returns the type's default, an empty string for a Java string.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        static readonly Dictionary<string, Func<string, object>> s_plugins = new Dictionary<string, Func<string, object>>
        {
            { "com.plugin.systemtool.SystemTool", SystemTool },
        };

        readonly Func<string, object> m_plugin;

        public AndroidJavaClass(string className) { s_plugins.TryGetValue(className, out m_plugin); }

        public void CallStatic(string methodName, params object[] args) { }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            object result = m_plugin != null ? m_plugin(methodName) : null;
            if (result is T value) return value;
            return typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T);
        }

        static object SystemTool(string methodName)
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
