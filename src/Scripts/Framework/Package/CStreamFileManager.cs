/*
 * Builds jar URLs into the APK's assets folder and parses the stream list XML into CStreamFileData
 * entries. CStreamMono fetches the list with WWW and hands the response here.
 */
namespace ZaldaDor.Framework.Package
{
    using ZaldaDor.Framework.IO;
    using ZaldaDor.Framework.Misc;
    using System.Collections.Generic;

    public class CStreamFileManager
    {
        public static string GetFileRealPath(string filePath)
        {
            return ("jar:file://" + UnityEngine.Application.dataPath + "!/assets/" + filePath);
        }

        public static string GetStreamFileCfg()
        {
            return GetFileRealPath("streamList.txt");
        }

        /// <summary>
        /// Returns null for a missing or failed request, a document with no root element, or any
        /// exception during parsing. Otherwise each child of the root becomes one entry.
        /// </summary>
        public static List<CStreamFileData> GetStreamFileList(UnityEngine.WWW wwwTarget)
        {
            if ((wwwTarget == null) || !string.IsNullOrEmpty(wwwTarget.error))
            {
                return null;
            }
            try
            {
                System.Xml.XmlDocument document = new System.Xml.XmlDocument();
                // With no resolver, external DTDs and entities are not fetched.
                document.XmlResolver = null;
                string xml = System.Text.Encoding.Default.GetString(wwwTarget.bytes);
                document.LoadXml(xml);
                System.Xml.XmlNode firstChild = document.DocumentElement;
                System.Xml.XmlNodeList childNodes = (firstChild != null) ? firstChild.ChildNodes : null;
                if (childNodes == null)
                {
                    return null;
                }
                List<CStreamFileData> list2 = new List<CStreamFileData>();
                for (int i = 0; i < childNodes.Count; i++)
                {
                    // A child that is not an element, such as a comment, makes this cast throw,
                    // and the catch then discards the whole list.
                    System.Xml.XmlElement xmlNode = (System.Xml.XmlElement) childNodes.Item(i);
                    CStreamFileData item = new CStreamFileData {
                        _filePath = CMiscHelp.GetXmlElemString(xmlNode, "name"),
                        _fileVersion = CMiscHelp.GetXmlElemInt(xmlNode, "version", 1)
                    };
                    list2.Add(item);
                }
                document = null;
                return list2;
            }
            catch
            {
                return null;
            }
        }
    }
}
