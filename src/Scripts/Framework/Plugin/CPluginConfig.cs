/*
 * Loads key=value pairs once from a text resource into a dictionary and serves them as strings or
 * ints, with caller-given defaults.
 */
namespace ZaldaDor.Framework.Plugin
{
    using System.Collections.Generic;
    using UnityEngine;

    // 渠道插件配置: 打包时放入的 Config/PluginConfig (每行 key=value), 其值优先于 serverIP 中的配置; 无此文件则用默认值
    public class CPluginConfig
    {
        private static CPluginConfig s_Instance = null;
        private Dictionary<string, string> m_Config = new Dictionary<string, string>();

        private CPluginConfig()
        {
            TextAsset asset = Resources.Load("Config/PluginConfig") as TextAsset;
            if (null == asset)
            {
                return;
            }
            // Trimming both sides also strips the '\r' of Windows line ends.
            string[] lines = asset.text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                int n = lines[i].IndexOf('=');
                // Lines without '=' or starting with it are skipped. A value keeps any later '='
                // characters, and a repeated key keeps its last value.
                if (0 < n)
                {
                    m_Config[lines[i].Substring(0, n).Trim()] = lines[i].Substring(n + 1).Trim();
                }
            }
        }

        public static CPluginConfig getInstance()
        {
            if (null == s_Instance)
            {
                // Created on the first call; the resource is read only then.
                s_Instance = new CPluginConfig();
            }
            return s_Instance;
        }

        public string GetConfigString(string key, string defaultVal)
        {
            string val;
            return m_Config.TryGetValue(key, out val) ? val : defaultVal;
        }

        public int GetConfigInt(string key, int defaultVal)
        {
            string val;
            int result;
            // A present but non-numeric value also falls back to defaultVal.
            return (m_Config.TryGetValue(key, out val) && int.TryParse(val, out result)) ? result : defaultVal;
        }
    }
}
