/*
 * Parses the user-guide XML resource text/userguide, loaded through the ITextBase task queue, and
 * hands the result to UserGuideManager. Each root/open element maps a level to the path attributes
 * of its fun children. Each root/step element maps an id to an ordered list of UserGuideStepData
 * built from its index children. The level table is delivered before the steps are parsed, so a
 * later parse error still leaves it in place, while step data is handed over only after every step
 * has parsed.
 */
namespace ZaldaDor.Framework.Misc
{
    using ZaldaDor.Framework;
    using ZaldaDor.Framework.Resource;
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using UnityEngine;

    public class CUserGuideHelp : ITextBase
    {
        /// <summary>
        /// Step lists by step id; the field is kept across loads and not cleared in OnLoad.
        /// </summary>
        private Dictionary<int, List<UserGuideStepData>> mStepDataDic;
        private Dictionary<int, List<int>> mStepDic;
        private static CUserGuideHelp s_Instance;
        private CUserGuideHelp()
        {
            this.mStepDic = new Dictionary<int, List<int>>();
            this.mStepDataDic = new Dictionary<int, List<UserGuideStepData>>();
            string item = "text/userguide";
            base.PushTask(item, 0);
            if (CResourceAdapter.GetInstance().IfUsePkgSystem())
            {
                // Registered with PushProtecedRes when the package system is in use, like the text
                // tables in CTextHelp.
                IResourceManager.GetInstance().PushProtecedRes(item);
            }
        }

        public static CUserGuideHelp GetInstance()
        {
            if (s_Instance == null)
            {
                s_Instance = new CUserGuideHelp();
            }
            return s_Instance;
        }

        protected override bool OnLoad( TextAsset texAsset,  int userData)
        {
            if (null == texAsset)
            {
                return false;
            }
            try
            {
                string option = null;
                 XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(texAsset.text);
                XmlNodeList list = doc.SelectNodes("root/open");
                Dictionary<int, List<string>> levelOpenData = new Dictionary<int, List<string>>();
                foreach (XmlNode node2 in list)
                {
                     // A missing attribute makes GetNamedItem return null, so the .Value access
                     // throws, and a non-numeric value makes int.Parse throw; either aborts the
                     // whole load through the catch below.
                     int result = int.Parse(node2.Attributes.GetNamedItem("level").Value);
                    List<string> data = new List<string>();
                    foreach (XmlNode current in node2.SelectNodes("fun"))
                    {
                        option = current.Attributes.GetNamedItem("path").Value;
                        data.Add(option);
                    }
                    // Add throws on a repeated level, which also aborts the load.
                    levelOpenData.Add(result, data);
                }
                // Delivered before the steps are parsed, so it stays set even if step parsing
                // fails.
                UserGuideManager.Instance.SetLevelOpenData(levelOpenData);
                XmlNodeList list2 = doc.SelectNodes("root/step");
                foreach (XmlNode node3 in list2)
                {
                     int num7 = int.Parse(node3.Attributes.GetNamedItem("id").Value);
                    List<UserGuideStepData> list4 = new List<UserGuideStepData>();
                    // Steps keep document order; stepindex is stored as read and is not used for
                    // sorting.
                    foreach (XmlNode node4 in node3.SelectNodes("index"))
                    {
                        XmlAttributeCollection attributes = node4.Attributes;
                        UserGuideStepData item = new UserGuideStepData();
                        int num2 = int.Parse(attributes.GetNamedItem("stepindex").Value);
                        item.index = num2;
                        string str4 = attributes.GetNamedItem("arrowrotation").Value;
                        char[] separator = new char[] { ',' };
                        // Vectors are written as "x,y,z" whole numbers, so "0,0,90" gives (0, 0,
                        // 90); a decimal component or fewer than three parts throws.
                        string[] strArray = str4.Split(separator);
                        item.arrowRotation = new Vector3((float) int.Parse(strArray[0]), (float) int.Parse(strArray[1]), (float) int.Parse(strArray[2]));
                        str4 = attributes.GetNamedItem("arrowpos").Value;
                        char[] chArray2 = new char[] { ',' };
                        strArray = str4.Split(chArray2);
                        item.arrowPos = new Vector3((float) int.Parse(strArray[0]), (float) int.Parse(strArray[1]), (float) int.Parse(strArray[2]));
                        str4 = attributes.GetNamedItem("textpos").Value;
                        char[] chArray3 = new char[] { ',' };
                        strArray = str4.Split(chArray3);
                        item.textPos = new Vector3((float) int.Parse(strArray[0]), (float) int.Parse(strArray[1]), (float) int.Parse(strArray[2]));
                        str4 = attributes.GetNamedItem("textpos2").Value;
                        char[] chArray4 = new char[] { ',' };
                        strArray = str4.Split(chArray4);
                        item.textPos2 = new Vector3((float) int.Parse(strArray[0]), (float) int.Parse(strArray[1]), (float) int.Parse(strArray[2]));
                        str4 = attributes.GetNamedItem("textanchor").Value;
                        item.textAnchor = str4;
                        str4 = attributes.GetNamedItem("clickOffset").Value;
                        char[] chArray5 = new char[] { ',' };
                        strArray = str4.Split(chArray5);
                        item.clickOffset = new Vector3((float) int.Parse(strArray[0]), (float) int.Parse(strArray[1]), (float) int.Parse(strArray[2]));
                        str4 = attributes.GetNamedItem("text").Value;
                        item.text = str4;
                        str4 = attributes.GetNamedItem("clickpath").Value;
                        item.clickPath = str4;
                        str4 = attributes.GetNamedItem("lightPath").Value;
                        item.lightPath = str4;
                        // Parsed with the invariant culture, so the decimal separator is "."
                        // whatever the device locale; the attribute is spelled clickdaley in the
                        // file.
                        float num3 = float.Parse(attributes.GetNamedItem("clickdaley").Value, System.Globalization.CultureInfo.InvariantCulture);
                        item.clickDelay = num3;
                         int num4 = int.Parse(attributes.GetNamedItem("sendover").Value);
                         int num5 = int.Parse(attributes.GetNamedItem("findNext").Value);
                         int num6 = int.Parse(attributes.GetNamedItem("indexadd").Value);
                        // Only the value 1 sets these flags; indexadd is kept as a number.
                        item.sendOver = num4 == 1;
                        item.findNext = num5 == 1;
                        item.indexadd = num6;
                        list4.Add(item);
                    }
                    // Add throws on a step id already present, whether it repeats in this file or
                    // is left from an earlier load.
                    this.mStepDataDic.Add(num7, list4);
                }
                // Reached only after every step has parsed.
                UserGuideManager.Instance.SetData(this.mStepDic, this.mStepDataDic);
                return true;
            }
            catch (Exception exception)
            {
                // Logged to both the Unity console and the log file, after which the method
                // reports failure.
                Debug.LogError(exception.ToString());
                IHelp.GetLogManager().LogFile(exception.ToString());
            }
            return false;
        }
    }

    /// <summary>
    /// One step of a guide sequence, filled from one index element; every Vector3 field comes from
    /// an "x,y,z" attribute of whole numbers.
    /// </summary>
    public class UserGuideStepData
    {
        public Vector3 arrowPos;
        public Vector3 arrowRotation;
        public Vector3 clickOffset;
        public string clickPath;
        public float clickDelay;
        public bool findNext;
        public int indexadd;
        public int index;
        public string lightPath;
        public bool sendOver;
        public string text;
        public Vector3 textPos;
        public Vector3 textPos2;
        public string textAnchor;
    }
}
