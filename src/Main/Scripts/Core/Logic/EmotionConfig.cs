/*
 * Loads the emotion config XML once, on the first GetInstance, into a map from index to display
 * name. It answers lookups in both directions and can scan chat text for any configured name. If
 * the file is missing, the map stays empty; any parse exception is swallowed, and entries read
 * before it are kept.
 */
using System.Xml;
using System.Collections.Generic;

using UnityEngine;

using ZaldaDor.Framework.Resource;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.Logic
{
    public class CEmotionConfig
    {
        CEmotionConfig()
        {
            m_emotionConfig = new Dictionary<string, string>();

            TextAsset emotionFile = (TextAsset)IResourceManager.GetInstance().CreateResource("Config/emotionCfg", false);
            if (null == emotionFile)
            {
                IHelp.GetLogManager().LogConsole("[Error]:Can't Load Emotion Config File!");
                return;
            }

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // A null XmlResolver stops the parser from resolving external resources while the
                // document loads.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(emotionFile.text);

                // 缓存清理。
                IResourceManager.GetInstance().ClearCache("Config/emotionCfg");
                emotionFile = null;

                XmlElement element = xmlDoc != null ? xmlDoc.DocumentElement : null;
                XmlNodeList nodes = element.ChildNodes;
                if (null == nodes)
                {
                    return;
                }

                for (int i = 0; i < nodes.Count; ++i)
                {
                    XmlElement item = nodes.Item(i) as XmlElement;
                    string index = CMiscHelp.GetXmlElemString(item, "index");
                    string name = CMiscHelp.GetXmlElemString(item, "name");
                    // Elements missing either field are skipped; if an index repeats, the later
                    // element's name wins.
                    if (!string.IsNullOrEmpty(index) && !string.IsNullOrEmpty(name))
                    {
                        m_emotionConfig[index] = name;
                    }
                }// for configItem

            }
            catch
            {
            }

        } // end of CEmotionConfig

        // 根据表情的特殊ID获取客户端解析时的表情显示名
        // <param name="id">表情的ID</param>
        public string GetEmotionParseName(string id)
        {
            string item = string.Empty;
            if (m_emotionConfig.TryGetValue(id, out item))
            {
                return item;
            }
            return string.Empty;
        }

        // 根据表情的配置名获取表情的索引ID
        // <param name="emotion_name">表情的配置名称</param>
        public string GetEmotionIndexFromName(string emotion_name)
        {
            // This is a linear scan. If two indexes share a name, whichever the dictionary
            // enumerates first is returned, and that order is not defined.
            Dictionary<string, string>.Enumerator iter = m_emotionConfig.GetEnumerator();
            while (iter.MoveNext())
            {
                if (0 == iter.Current.Value.CompareTo(emotion_name))
                {
                    return iter.Current.Key;
                }
            }

            return string.Empty;
        }

        // 尝试获取输入内容中的表情
        // <param name="input_content">需要分析的文字消息</param>
        // <param name="emotion_name">输出表情字符串</param>
        // 如果存在表情，返回表情ID, 否则返回空字符串
        public string TryGetEmotionIndex(string inputContent, ref string emotion_name)
        {
            if (string.IsNullOrEmpty(inputContent))
            {
                return string.Empty;
            }

            Dictionary<string, string>.Enumerator iter = m_emotionConfig.GetEnumerator();
            while (iter.MoveNext())
            {
                // The first configured name found in enumeration order wins, not the one earliest
                // in the text. Empty names are never stored, so Contains always tests a real name.
                // emotion_name is left untouched when nothing matches.
                if (inputContent.Contains(iter.Current.Value))
                {
                    emotion_name = iter.Current.Value;
                    return iter.Current.Key;
                }

            }

            return string.Empty;
        }// TryGetEmotionIndex

        static CEmotionConfig s_Instance = null;
        public static CEmotionConfig GetInstance()
        {
            if (null != s_Instance) return s_Instance;

            s_Instance = new CEmotionConfig();

            return s_Instance;
        }
        Dictionary<string, string> m_emotionConfig;

    } // end of CEmotionConfig
}
