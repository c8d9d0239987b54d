/*
 * Lazily created singleton that forwards device and memory queries to a Java SystemTool class
 * through static calls. Each getter returns a fallback when the class reference is null: an
 * "unknown" string for text values, 0 for the app memory figures and the float query, and -1 for
 * available memory. GetMobilePlatform returns 1 without calling Java. SaveVirtulMemState writes
 * four memory readings to the log file.
 */
namespace ZaldaDor.Framework.Plugin
{
    using ZaldaDor;
    using UnityEngine;

    public class CSystemTool
    {
        private AndroidJavaClass m_systemTool;
        private static CSystemTool s_instance = null;

        private CSystemTool()
        {
            this.m_systemTool = new AndroidJavaClass("com.plugin.systemtool.SystemTool");
            if (this.m_systemTool == null)
            {
                Debug.Log("can't create instance of com.plugin.systemtool.SystemTool");
            }
        }

        /// <summary>
        /// Calls the Java clearMemory method with no arguments and does nothing when the class
        /// reference is null.
        /// </summary>
        public void ClearSystemMemory()
        {
            if (this.m_systemTool != null)
            {
                this.m_systemTool.CallStatic("clearMemory", new object[0]);
            }
        }

        /// <summary>
        /// Whatever its name suggests, it returns the Java getMaxVirtualMemOfApp value as a float,
        /// or 0 on fallback.
        /// </summary>
        public float GetFloatValueTest()
        {
            if (this.m_systemTool != null)
            {
                return this.m_systemTool.CallStatic<float>("getMaxVirtualMemOfApp", new object[0]);
            }
            return 0f;
        }

        /// <summary>
        /// Falls back to -1 rather than 0, unlike the three runtime memory getters below.
        /// </summary>
        public long GetAvailMemory()
        {
            if (this.m_systemTool != null)
            {
                return this.m_systemTool.CallStatic<long>("getAvailMemory", new object[0]);
            }
            return -1L;
        }

        public string GetAppVersion()
        {
            if (this.m_systemTool != null)
            {
                return this.m_systemTool.CallStatic<string>("getAppVersion", new object[0]);
            }
            return "unknown AppVersion";
        }

        /// <summary>
        /// Reads the Java getProductId method.
        /// </summary>
        public string GetDeviceId()
        {
            if (this.m_systemTool != null)
            {
                return this.m_systemTool.CallStatic<string>("getProductId", new object[0]);
            }
            return "unknown eviceId";
        }

        public static CSystemTool GetInstance()
        {
            if (s_instance == null)
            {
                s_instance = new CSystemTool();
            }
            return s_instance;
        }

        public string GetMobileModel()
        {
            if (this.m_systemTool != null)
            {
                return this.m_systemTool.CallStatic<string>("getMobileModel", new object[0]);
            }
            return "unknown MobileModel";
        }

        /// <summary>
        /// Constant 1; no Java call is made.
        /// </summary>
        public int GetMobilePlatform()
        {
            return 1;
        }

        public string GetNetType()
        {
            if (this.m_systemTool != null)
            {
                return this.m_systemTool.CallStatic<string>("getNetType", new object[0]);
            }
            return "unknown NetType";
        }

        public string GetOSVersion()
        {
            if (this.m_systemTool != null)
            {
                return this.m_systemTool.CallStatic<string>("getOSVersion", new object[0]);
            }
            return "unknown OSVersion";
        }

        public string GetProviderName()
        {
            if (this.m_systemTool != null)
            {
                // The Java method name is getProvidersName, with a plural.
                return this.m_systemTool.CallStatic<string>("getProvidersName", new object[0]);
            }
            return "unknown Provider";
        }

        public long GetRunTimeFreeMemory()
        {
            if (this.m_systemTool != null)
            {
                return this.m_systemTool.CallStatic<long>("getFreeMemOfApp", new object[0]);
            }
            return 0L;
        }

        public long GetRunTimeMaxMemory()
        {
            if (this.m_systemTool != null)
            {
                return this.m_systemTool.CallStatic<long>("getMaxMemOfApp", new object[0]);
            }
            return 0L;
        }

        public long GetRunTimeTotalMemory()
        {
            if (this.m_systemTool != null)
            {
                return this.m_systemTool.CallStatic<long>("getTotalMemOfApp", new object[0]);
            }
            return 0L;
        }

        /// <summary>
        /// Each line makes its own Java call, so the four readings are taken one after another
        /// rather than as one snapshot, in the order free, total, max and available. When the class
        /// reference is null they log 0, 0, 0 and -1.
        /// </summary>
        public void SaveVirtulMemState()
        {
            IHelp.GetLogManager().LogFile("FreeMem\t\t:" + this.GetRunTimeFreeMemory());
            IHelp.GetLogManager().LogFile("TotalMem\t:" + this.GetRunTimeTotalMemory());
            IHelp.GetLogManager().LogFile("MaxVirtulMem:" + this.GetRunTimeMaxMemory());
            IHelp.GetLogManager().LogFile("AvailMemory:" + this.GetAvailMemory());
        }
    }
}
