/*
 * Holds the score multiplier tiers for each key mode, loaded from the XML asset
 * "text/danceScoreRatio" by a lazily created singleton. Each tier has a ratio, a fashion star
 * range and a combo threshold, and each mode's list is sorted by ratio from high to low.
 * GetCurScoreRatio takes the first tier whose combo threshold is met and clamps its ratio between
 * the default 10 and GetMaxScoreRatio. That maximum is the ratio of the first tier whose star
 * range contains the given fashion value. The shorter overloads fill in the current key mode and
 * the main role's Fashion net property.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using ZaldaDor.Framework;
using UnityEngine;
using ZaldaDor.Framework.Misc;

namespace ZaldaDor.DanceMode
{
    /// <summary>
    /// 各档次对应的得分比例
    /// </summary>
    public class CDanceScoreRatio : ITextBase
    {
        /// <summary>
        /// 3-TapKey Or 4-TapKey Or Classical
        /// 以及该模式下的分值比例详细列表
        /// </summary>
        private Dictionary<ENUM_KEY_MODE, List<ScoreRatioUnit>> m_ScoreRatioLib;

        private static CDanceScoreRatio s_Instance;
        /// <summary>
        /// Fallback ratio when a mode has no list or no tier matches, and the floor of every
        /// GetCurScoreRatio result.
        /// </summary>
        private static int              s_DefaultRatio = 10;
         
        /// <summary>
        /// 构造
        /// </summary>
        private CDanceScoreRatio()
        {
            m_ScoreRatioLib = new Dictionary<ENUM_KEY_MODE, List<ScoreRatioUnit>>();

            //task
            this.PushTask("text/danceScoreRatio", 0);
        }


        /// <summary>
        /// GetInstance
        /// </summary>
        /// <returns></returns>
        public static CDanceScoreRatio GetInstance()
        {
            if (null == s_Instance)
            {
                s_Instance = new CDanceScoreRatio();
            }
            return s_Instance;
        }

        /// <summary>
        /// 获取自己的当前分值比例，按照自己当前的Combo和舞者时装信息
        /// </summary>
        /// <param name="comboCount"></param>
        /// <returns></returns>
        public int GetSelfScoreRatio(int comboCount)
        {
            return GetCurScoreRatio(comboCount, IHelp.GetMainRole().GetNetProperty().GetInt("Fashion", 0));
        }

        /// <summary>
        /// 获取当前分值比例，按照指定的
        /// </summary>
        /// <param name="comboCount"></param>
        /// <param name="fashionStarCount"></param>
        /// <returns></returns>
        public int GetCurScoreRatio(int comboCount, int fashionStarCount)
        {
            return GetCurScoreRatio(CDanceModeManager.KeyMode, comboCount, fashionStarCount);
        }

        /// <summary>
        /// 获取当前分值比例
        /// </summary>
        /// <param name="keyMode"></param>
        /// <param name="comboCount"></param>
        /// <param name="fashionStarCount"></param>
        /// <returns></returns>
        public int GetCurScoreRatio(ENUM_KEY_MODE keyMode, int comboCount, int fashionStarCount)
        {
            List<ScoreRatioUnit> destScoreRatioLib = _GetDestScoreRatioLib(keyMode);
            if (null == destScoreRatioLib)
            {
                return s_DefaultRatio;
            }

            // Because the list is sorted by ratio from high to low, Find returns the highest-ratio
            // tier whose combo threshold is met.
            ScoreRatioUnit tempUnitRef = 
                destScoreRatioLib.Find(
                (ScoreRatioUnit curUnit) =>
            {
                return (comboCount >= curUnit.ComboCount);
            } );

            int purposeRatio = (null == tempUnitRef) ? s_DefaultRatio : tempUnitRef.RatioValue;
            //临时：有时候未取全服务器数据导致返回值比默认还低
            purposeRatio = Mathf.Clamp(purposeRatio, s_DefaultRatio, GetMaxScoreRatio(keyMode, fashionStarCount));

            // Example with tiers 30 (combo 100, stars 5 to 8) and 20 (combo 50, stars 0 to 4).
            // Combo 150 with fashion 3 finds 30, but the maximum for fashion 3 is 20, so 20 is
            // returned. Combo 60 with fashion 6 finds 20 under a maximum of 30, so 20 stays. Combo
            // 10 finds nothing and gives 10.
            return purposeRatio;
        }

        /// <summary>
        /// 获取对应时装级别的最大倍率
        /// </summary>
        /// <param name="keyMode"></param>
        /// <param name="fashionStarCount"></param>
        /// <returns></returns>
        public int GetMaxScoreRatio(ENUM_KEY_MODE keyMode, int fashionStarCount)
        {
            List<ScoreRatioUnit> destScoreRatioLib = _GetDestScoreRatioLib(keyMode);
            if (null == destScoreRatioLib)
            {
                return s_DefaultRatio;
            }

            ScoreRatioUnit tempUnitRef =
                destScoreRatioLib.Find(
                (ScoreRatioUnit curUnit) =>
                {
                    // Ranges are inclusive at both ends. When ranges overlap, the first matching
                    // tier in high-to-low ratio order wins.
                    return (fashionStarCount >= curUnit.MinFashionStar && fashionStarCount <= curUnit.MaxFashionStar);
                });

            return (null == tempUnitRef) ? s_DefaultRatio : tempUnitRef.RatioValue;
        }

        /// <summary>
        /// IPlugin: DoLoad
        /// </summary>
        /// <param name="loadedObj"></param>
        /// <returns></returns>
        protected override bool OnLoad(TextAsset loadedObj, int UnUsed)
        {
            try
            {
                // A missing asset returns false. Past this point the method returns true even when
                // parsing throws: the exception is only logged to file, and groups added before it
                // stay in the map.
                if(null == loadedObj) 
                {
                    return false;
                }

                XmlNodeList allGroupList = null;
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    if(null != xmlDoc)
                    {
                        xmlDoc.XmlResolver = null;
                        xmlDoc.LoadXml(loadedObj.text);
                        XmlElement rootElement = xmlDoc.DocumentElement;
                        if(null != rootElement)
                        {
                            allGroupList = rootElement.ChildNodes;
                        }
                    }
                }

                if(null == allGroupList) 
                {
                    return false;
                }

                m_ScoreRatioLib.Clear();
                for (int itr1 = 0, size1 = allGroupList.Count; itr1 < size1; ++itr1)
                {
                    XmlNodeList itpRatioList = allGroupList.Item(itr1).ChildNodes;

                    // Each child of the root is one key mode group, read from its value field with
                    // fallback 2, and KEY_MODE_MAX groups are skipped. Dictionary.Add throws on a
                    // repeated mode, which ends loading through the catch.
                    ENUM_KEY_MODE destKeyMode = (ENUM_KEY_MODE)CMiscHelp.GetXmlElemInt(allGroupList.Item(itr1) as XmlElement, 
                        "value", 2);
                    if (ENUM_KEY_MODE.KEY_MODE_MAX== destKeyMode)
                    {
                        continue;
                    }

                    List<ScoreRatioUnit> itrRatioList = new List<ScoreRatioUnit>();
                    for (int itr2 = 0, size2 = itpRatioList.Count; itr2 < size2; ++itr2)
                    {
                        XmlElement curRatioNode = itpRatioList.Item(itr2) as XmlElement;
                        // fashionStart holds min,max split at the first comma, so 3,6 gives stars
                        // 3 to 6. A missing value, no comma, or a comma in first place drops the
                        // tier.
                        string strFashionStart = CMiscHelp.GetXmlElemString(curRatioNode, "fashionStart", string.Empty);

                        if (string.IsNullOrEmpty(strFashionStart))
                        {
                            continue;
                        }
                        int iterPos = strFashionStart.IndexOf(',');
                        if (iterPos <= 0)
                        {
                            continue;
                        }
                        string headStr = strFashionStart.Substring(0, iterPos);
                        string tailStr = strFashionStart.Substring(iterPos + 1);

                        ScoreRatioUnit itrScoreRatioUnit = new ScoreRatioUnit();
                        itrScoreRatioUnit.RatioValue = CMiscHelp.GetXmlElemInt(curRatioNode, "ratio", 0);
                        // A non-numeric head becomes 0 and a non-numeric tail becomes
                        // int.MaxValue, so 5 followed by a comma and nothing else covers 5 and up.
                        itrScoreRatioUnit.MinFashionStar = CMiscHelp.IsNumberic( headStr ) ? Convert.ToInt32(headStr) : 0;
                        itrScoreRatioUnit.MaxFashionStar = CMiscHelp.IsNumberic( tailStr ) ? Convert.ToInt32(tailStr) : int.MaxValue;
                        itrScoreRatioUnit.ComboCount = CMiscHelp.GetXmlElemInt(curRatioNode, "combo", 0);
                        itrRatioList.Add(itrScoreRatioUnit);
                    }

                    //for Sort
                    itrRatioList.Sort(_SortFunctor);
                    // An ascending sort followed by Reverse gives high-to-low ratio order, which
                    // both Find lookups depend on. List.Sort is unstable, so tiers with equal
                    // ratio have no fixed order.
                    itrRatioList.Reverse();

                    m_ScoreRatioLib.Add(destKeyMode, itrRatioList);
                }
            }
            catch (Exception expVal)
            {
                IHelp.GetLogManager().LogFile(expVal.ToString());
            }

            return true;
        }

        /// <summary>
        /// _SortFunctor
        /// </summary>
        /// <param name="lth"></param>
        /// <param name="rth"></param>
        /// <returns></returns>
        private int _SortFunctor(ScoreRatioUnit lth, ScoreRatioUnit rth)
        {
            return lth.RatioValue.CompareTo(rth.RatioValue);
        }
        
        /// <summary>
        /// 获取某个模式下的具体比例拉线
        /// </summary>
        /// <param name="keyMode"></param>
        /// <returns></returns>
        private List<ScoreRatioUnit> _GetDestScoreRatioLib(ENUM_KEY_MODE keyMode)
        {
            List<ScoreRatioUnit> retVal = null;
            // Returns null for a mode with no group, and callers turn that into the default ratio.
            m_ScoreRatioLib.TryGetValue(keyMode, out retVal);
            return retVal;
        }

        /// <summary>
        /// ScoreRatioUnit
        /// </summary>
        internal class ScoreRatioUnit
        {
            public int RatioValue;      // 倍值
            public int MinFashionStar;  //  0 服装档次最低
            public int MaxFashionStar;  //将军 服装档次最高
            public int ComboCount;      //  多少Combo生效(只有这个值<=Combo才生效)

            /// <summary>
            /// 缺省配置
            /// </summary>
            public ScoreRatioUnit()
            {
                RatioValue = 0;
                MinFashionStar = int.MinValue;
                MaxFashionStar = int.MaxValue;
                // These defaults give an unbounded star range and a combo threshold that every
                // non-negative combo meets; OnLoad overwrites all four fields.
                ComboCount = -1;
            }
        }
    }
}
