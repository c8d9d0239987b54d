/*
 * Holds the gift window's state and a queue of gift animations waiting to play. The constructor
 * reads an XML table that maps, for each of four gifts, a minimum count to a play time and an
 * animation path. GiftResultAdd uses that table to pick the entry for a received count, formats a
 * label and appends the result to m_AnimateList. OnTryExecuteHead then starts playback of the
 * queue head under the UI camera, and the static isShow flag stops a second start while one is
 * showing. Prices read the static s_SendCount, so SetSendCount changes every later price.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using ZaldaDor.Logic;
using UnityEngine;

namespace ZaldaDor.Logic
{
	/// <summary>
	/// 送礼界面
	/// </summary>
	public class CGiftManager : CSimpleDelayBindWndBase
	{
		// 显示名称
		string m_strUserName;
		// 用户ID
		long m_userID;
		/// <summary>
		/// Gift picked in the window; it starts as GIFT_NONE and changes only through
		/// SetActiveGift.
		/// </summary>
		private enumGift m_ActiveGift;

        private static CGiftManager s_Instance;
        /// <summary>
        /// OnTryExecuteHead sets this to true when playback starts, and nothing in this class sets
        /// it back; while it is true, no further playback is started.
        /// </summary>
        public static bool isShow = false;

        // 动画参数列表
        public Dictionary<int, string> m_AnimateDirRose = new Dictionary<int, string>();

        /// <summary>
        /// The lily, perfume and crystal tables have the same shape as the rose table: the key is
        /// the minimum gift count and the value is the text "Time%AniPath" built by InitDictionary.
        /// </summary>
        public Dictionary<int, string> m_AnimateDirLily = new Dictionary<int, string>();

        public Dictionary<int, string> m_AnimateDirPerfume = new Dictionary<int, string>();

        public Dictionary<int, string> m_AnimateDirCrystal = new Dictionary<int, string>();

        /// <summary>
        /// Pending gift results in arrival order; OnTryExecuteHead reads index 0, and finished
        /// entries are dropped through RemoveAnimateList.
        /// </summary>
        List<CGiftResultInfo> m_AnimateList = new List<CGiftResultInfo>();

        /// <summary>
        /// 构造函数
        /// </summary>
        CGiftManager()
        {
            m_strUserName = string.Empty;
            m_userID = 0;
            m_ActiveGift = enumGift.GIFT_NONE;

            //初始化动画表
            InitDictionary("Config/GiftAniCfg");
            PushAtlasMat("ui/Gift/Gift_items");
        }

        /// <summary>
        /// Static, so the count is shared by every caller, including the static price lookup; a
        /// rose with count 3 costs 20 * 3 = 60.
        /// </summary>
        static int s_SendCount = 1;

        /// <summary>
        /// Returns the total cost for the current send count; an unknown gift gives -1 whatever the
        /// count is.
        /// </summary>
        public static int GetGiftPrice(enumGift gift)
        {
            switch (gift)
            {
                case enumGift.GIFT_ROSE:
                    return 20 * s_SendCount;
                case enumGift.GIFT_LILY:
                    return 5 * s_SendCount;
                case enumGift.GIFT_PERFUME:
                    return 8 * s_SendCount;
                case enumGift.GIFT_CRYSTAL:
                    return 18 * s_SendCount;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Rose is paid in GOLD and the other three in DIAMOND; any other value also falls back to
        /// GOLD, so use GetGiftPrice's -1 to spot an unknown gift.
        /// </summary>
        public static enumCurrencyType GetCurrencyType(enumGift gift)
        {
            switch (gift)
            {
                case enumGift.GIFT_LILY:
                case enumGift.GIFT_PERFUME:
                case enumGift.GIFT_CRYSTAL:
                    return enumCurrencyType.DIAMOND;
                case enumGift.GIFT_ROSE:
                    return enumCurrencyType.GOLD;
                default:
                    return enumCurrencyType.GOLD;
            }
        }

        public static string GetGiftTextName(enumGift gift)
        {
            return CTextHelp.GetInstance().GetText(GetGiftPropName(gift));
        }

        /// <summary>
        /// Returns the text key used both for the gift's name and for its count label; GIFT_NONE or
        /// any other value gives an empty string, which GetGiftTextName still passes to CTextHelp.
        /// </summary>
        public static string GetGiftPropName(enumGift gift)
        {
            switch (gift)
            {
                case enumGift.GIFT_ROSE:
                    return "RoseCount";
                case enumGift.GIFT_LILY:
                    return "LilyCount";
                case enumGift.GIFT_PERFUME:
                    return "PerfumeCount";
                case enumGift.GIFT_CRYSTAL:
                    return "CrystalCount";
            }

            return string.Empty;
        }

        #region EventListener
        /// <summary>
        /// Creates the single instance on first call, which also loads the animation table and the
        /// atlas in the constructor.
        /// </summary>
        public static CGiftManager GetInstance()
        {
            if (s_Instance != null)
                return s_Instance;

            s_Instance = new CGiftManager();
            return s_Instance;
        }

        /// <summary>
        /// 实现父类CBaseBindWndBase的方法，返回个人界面的界面ID
        /// </summary>
        /// <returns></returns>
        public override enumPersonPage GetWndPageID()
        {
            return enumPersonPage.PersonPage_Gift;
        }
		
		public bool IfActive()
		{
			if( null == GetUI() )
				return false;
			return GetUI().activeSelf;
		}

		/// <summary>
		/// Shows the base window at once; in the waitingRoom scene it also turns on the child named
		/// "clider" when that child exists.
		/// </summary>
		public override GameObject InitUI()
		{
			GameObject obj = base.InitUI();
			if(null == obj)
				return null;
			obj.SetActive( true );
			if(Application.loadedLevelName == "waitingRoom")
			{
				Transform transUseless = obj.transform.FindChild("clider");
				if(null != transUseless)
				{
					transUseless.gameObject.SetActive(true);
				}
			}
			return obj;
		}

		/// <summary>
		/// 设置赠送礼物对象
		/// </summary>
		/// <param name="userID"></param>
		/// <param name="userName"></param>
		public void SetTarget(string userName, long userID)
		{
			m_strUserName = userName;
			m_userID = userID;
		}

		/// <summary>
		/// 获取赠送对象
		/// </summary>
		/// <returns></returns>
		public string GetTargetName()
		{
			return m_strUserName;
		}
		/// <summary>
		/// 设置礼物类型
		/// </summary>
		/// <param name="gift"></param>
		public void SetActiveGift(enumGift gift)
		{
			m_ActiveGift = gift;
		}

		public enumGift GetActiveGift()
		{
			return m_ActiveGift;
		}

        public void SetSendCount(int newCount)
        {
            s_SendCount = newCount;
        }

        public int GetSendCount()
        {
            return s_SendCount;
        }

        #endregion EventListener

        /// <summary>
        /// 获取目标UserID
        /// </summary>
        /// <returns></returns>
        public long GetTargetUserID()
        {
            return m_userID;
        }

        #region roll
        /// <summary>
        /// 添加一个结果
        /// </summary>
        public void GiftResultAdd(int type, long userid, string userName, int giftid, int num)
        {
            // The server gift id picks the table: each of the four ids maps to one table and one
            // name key, and any other id leaves both strings empty so the result is dropped below.
            // With rose keys 1 and 99, num 50 selects key 1, num 120 selects key 99 and num 0
            // selects nothing.
            string aniPath = string.Empty;
            string giftName = string.Empty;
            switch (giftid)
            {
                case 30001:
                    aniPath= CheckAnimateUse(m_AnimateDirRose,num);
                    giftName = CTextHelp.GetInstance().GetText("RoseCount");
                    break;
                case 30002:
                    aniPath= CheckAnimateUse(m_AnimateDirLily, num);
                    giftName = CTextHelp.GetInstance().GetText("LilyCount");
                    break;
                case 30003:
                    aniPath= CheckAnimateUse(m_AnimateDirPerfume, num);
                    giftName = CTextHelp.GetInstance().GetText("PerfumeCount");
                    break;
                case 30004:
                    aniPath= CheckAnimateUse(m_AnimateDirCrystal, num);
                    giftName = CTextHelp.GetInstance().GetText("CrystalCount");
                    break;
                default: break;
            }
            if (aniPath == string.Empty || giftName == string.Empty)
            {
                return;
            }
            CGiftResultInfo tmpInfo = new CGiftResultInfo();
            // The stored value must split on '%' into exactly two parts, time then path; a path
            // that itself contains '%' gives more parts, and the result is dropped.
            string[] temp = aniPath.Split('%');
            if (temp.Length != 2)
            {
                return;
            }
            tmpInfo.Animate = temp[1];
            // A Time attribute that does not parse as a float falls back to 3.
            bool check = float.TryParse(temp[0], out tmpInfo.aniTime);
            if (!check)
            {
                tmpInfo.aniTime = 3f;
            }
            tmpInfo.ShowLabel = GetShowLabelByInfo(type, userid, userName, giftName, num);
            m_AnimateList.Add(tmpInfo);
        }

        /// <summary>
        /// 获取展示字段根据数据
        /// </summary>
        /// <param name="type"></param>
        /// <param name="userid"></param>
        /// <param name="userName"></param>
        /// <param name="giftName"></param>
        /// <param name="num"></param>
        /// <returns></returns>
        string GetShowLabelByInfo(int type, long userid, string userName, string giftName, int num)
        {
            // Type 1 puts the playerCall text in the first format slot and the sender name in the
            // second; any other type swaps those two, and the gift name and count always fill
            // slots three and four.
            string Rstr = string.Empty;
            if (type == 1)
            {
                Rstr = string.Format(CTextHelp.GetInstance().GetText("gift_showLabel"), CTextHelp.GetInstance().GetText("playerCall"), userName, giftName, num);
            }
            else
            {
                Rstr = string.Format(CTextHelp.GetInstance().GetText("gift_showLabel"), userName, CTextHelp.GetInstance().GetText("playerCall"), giftName, num);
            }
            return Rstr;
        }

        /// <summary>
        /// 得到礼物的最少数量的动作
        /// </summary>
        /// <param name="gifttype"></param>
        /// <returns></returns>
        public int GetMinGiftNum(enumGift gifttype)
        {
            // Returns the smallest count that has an animation for the gift, or -1 for GIFT_NONE,
            // any other value or an empty table.
            int result = -1;
            switch (gifttype)
            {
                case enumGift.GIFT_CRYSTAL:
                    result=GetDictionaryMinNum(m_AnimateDirCrystal);
                    break;
                case enumGift.GIFT_LILY:
                    result = GetDictionaryMinNum(m_AnimateDirLily);
                    break;
                case enumGift.GIFT_PERFUME:
                    result = GetDictionaryMinNum(m_AnimateDirPerfume);
                    break;
                case enumGift.GIFT_ROSE:
                    result = GetDictionaryMinNum(m_AnimateDirRose);
                    break;
            }
            return result;
        }

        /// <summary>
        /// 得到字典里的Key的最小值
        /// </summary>
        /// <param name="animateDir"></param>
        /// <returns></returns>
        int GetDictionaryMinNum(Dictionary<int, string> animateDir)
        {
            // Scans every key because dictionary order is not sorted; keys {10, 1, 99} give 1, and
            // an empty dictionary leaves -1.
            int result = -1;
            bool first = true;
            foreach (int i in animateDir.Keys)
            {
                if (first)
                {
                    result = i;
                    first = false;
                    continue;
                }
                if(result>=i)
                {
                    result=i;
                }
            }
            return result;
        }

        /// <summary>
        /// 检查礼物动作
        /// </summary>
        public string CheckAnimateUse(Dictionary<int, string> animateDir, int num)
        {
            // Keeps the largest key that is not above num, scanning all keys because dictionary
            // order is undefined. Keys {1, 9, 99} with num 50 give 9; num 0 matches none, so max
            // stays -1 and the empty string is returned.
            string result = string.Empty;
            int max = -1;
            foreach (int i in animateDir.Keys)
            {
                if (num >= i && max <= i)
                {
                    max = i;
                }
            }
            if (max != -1)
            {
                result = animateDir[max].ToString();
            }
            return result;
        }

        public void RemoveAnimateList(CGiftResultInfo cgremove)
        {
            m_AnimateList.Remove(cgremove);
        }

        public List<CGiftResultInfo> GetAnimateList()
        {
            return m_AnimateList;
        }

        public CGiftResultInfo GetAnimateFirst()
        {
            if (m_AnimateList.Count != 0)
            {
                return m_AnimateList[0];
            }
            return new CGiftResultInfo();
        }

        /// <summary>
        /// 初始化动画表
        /// </summary>
        private void InitDictionary(string path)
        {
            // Loads the config as a TextAsset; when it is missing, the error is logged and all
            // four tables stay empty.
            TextAsset textasset = (TextAsset)IResourceManager.GetInstance().CreateResource(path, false);
            if (null == textasset)
            {
                IHelp.GetLogManager().LogConsole("[Error]:Can't Load GuildeConfig File!");
                return;
            }
            XmlDocument doc = new XmlDocument();
            if (null != doc)
            {
                // A null resolver keeps XmlDocument from fetching external DTDs or entities while
                // it parses.
                doc.XmlResolver = null;
                doc.LoadXml(textasset.text);
            }
            // Expected layout: a root element whose children carry an id of rose, lily, perfume or
            // crystal, each holding elements with num, Time and AniPath attributes. The casts
            // below need every child node at both levels to be an element.
            XmlNode root = doc.SelectSingleNode("root");
            XmlNodeList xnl = root.ChildNodes;
            foreach (XmlNode xn in xnl)
            {
                XmlElement xe = (XmlElement)xn;
                string attridb = xe.GetAttribute("id").ToString();
                XmlNodeList xnl2 = xe.ChildNodes;
                for (int i = 0; i < xnl2.Count;i++ )
                {
                    string attrinum = ((XmlElement)xnl2[i]).GetAttribute("num").ToString();
                    string attritime = ((XmlElement)xnl2[i]).GetAttribute("Time").ToString();
                    string attripath = ((XmlElement)xnl2[i]).GetAttribute("AniPath").ToString();
                    // int.Parse throws on a non-numeric num, and Dictionary.Add throws on a num
                    // repeated under the same id; ids other than the four names are skipped.
                    switch (attridb)
                    {
                        case "rose":
                            m_AnimateDirRose.Add(int.Parse(attrinum), attritime+"%"+attripath);
                            break;
                        case "lily":
                            m_AnimateDirLily.Add(int.Parse(attrinum), attritime + "%" + attripath);
                            break;
                        case "perfume":
                            m_AnimateDirPerfume.Add(int.Parse(attrinum), attritime + "%" + attripath);
                            break;
                        case "crystal":
                            m_AnimateDirCrystal.Add(int.Parse(attrinum), attritime + "%" + attripath);
                            break;
                        default:break;
                    }
                }
            }
        }


        /// <summary>
        /// Starts playing the head of the queue and returns true. It returns false when playback is
        /// already showing, the queue is empty, the scene is neither waitingRoom nor Personal, no
        /// UI camera exists, or the effect object has no uiGiftCheck.
        /// </summary>
        public bool OnTryExecuteHead()
        {
            if (isShow)
            {
                return false;
            }
            if (m_AnimateList.Count == 0)
            {
                return false;
            }
            if (Application.loadedLevelName.CompareTo("waitingRoom") != 0 && Application.loadedLevelName.CompareTo("Personal") != 0)
            {
                return false;
            }
            UnityEngine.Camera camera = IHelp.GetUICamera();
            if (camera == null)
            {
                return false;
            }

            // The effect object is looked up by name under the camera and reused if present, so
            // only a start with no such object instantiates the prefab for
            // m_AnimateList[0].Animate; a reused object keeps the prefab it was made from.
            Transform charmObjs = camera.transform.Find("Charm props");
            if (charmObjs == null)
            {
                GameObject monster = IResourceManager.GetInstance().GetGameObj("ui/giftFX/Charm props/" + m_AnimateList[0].Animate);
                GameObject charmObj = (GameObject)CMiscHelp.Instantiate(monster);
                charmObj.transform.parent = camera.transform;
                // Placed on the camera's axis at local z -15, with unit scale and no rotation
                // relative to the camera.
                charmObj.transform.localPosition = new Vector3(0, 0, -15f);
                charmObj.transform.localScale = Vector3.one;
                charmObj.transform.localRotation = Quaternion.identity;
                // The name must match the Find above so that later calls reuse this object.
                charmObj.name = "Charm props";
                charmObjs = charmObj.transform;
            }
            uiGiftCheck check = charmObjs.GetComponent<uiGiftCheck>();
            if (check == null)
            {
                return false;
            }
            // isShow is set only after the uiGiftCheck component is found, so a prefab without it
            // returns false and leaves the flag clear.
            isShow = true;
            check.Init();
            return true;

        }

        #endregion roll
    }
}
