/*
 * Builds and extends System.Xml documents: it creates one with a declaration and root, finds an
 * element by XPath, and appends a child element under it.
 */
using System.Collections.Generic;
using System.Xml;

namespace ZaldaDor.Framework.Misc
{
    // XML 辅助
    public static class CXMLHelper
    {
        // 新建带声明和根节点的文档
        public static XmlDocument CreateXmlDocument(string rootName, string version, string encoding, string standalone)
        {
            if (string.IsNullOrEmpty(rootName))
            {
                return null;
            }
            XmlDocument doc = new XmlDocument();
            // An empty standalone is passed as null, so the declaration carries no standalone
            // attribute.
            doc.AppendChild(doc.CreateXmlDeclaration(version, encoding, string.IsNullOrEmpty(standalone) ? null : standalone));
            doc.AppendChild(doc.CreateElement(rootName));
            return doc;
        }

        public static XmlElement GetXmlNodeByXpath(XmlDocument doc, string xpath)
        {
            // A null doc, no match, or a match that is not an element (such as an attribute or
            // text node) all give null.
            return (null != doc) ? doc.SelectSingleNode(xpath) as XmlElement : null;
        }

        // 在 xpath 所指节点下建子节点, 带文本和属性
        public static XmlElement CreateXmlNodeByXPath(XmlDocument doc, string xpath, string nodeName, string innerText, KeyValuePair<string, string>[] attributes)
        {
            XmlElement parent = GetXmlNodeByXpath(doc, xpath);
            if (null == parent)
            {
                // Returns null before touching doc, which also covers a null doc.
                return null;
            }
            XmlElement node = doc.CreateElement(nodeName);
            if (!string.IsNullOrEmpty(innerText))
            {
                node.InnerText = innerText;
            }
            for (int i = 0; null != attributes && i < attributes.Length; ++i)
            {
                // A null value is written as an empty attribute, and a repeated key overwrites the
                // earlier one.
                node.SetAttribute(attributes[i].Key, attributes[i].Value ?? string.Empty);
            }
            parent.AppendChild(node);
            return node;
        }
    }
}
