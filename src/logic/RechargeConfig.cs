/*
 * Describes recharge offers and loads them from the Config/rechargeCfg XML into one static list.
 * The getters load the file on first use and again whenever the list is empty. They answer lookups
 * by position, by price, by ID, or by position among enabled recharge items. Enable and Disable
 * change a unit in place and raise IsRechargeUnitChange for readers; nothing here clears it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ZaldaDor.Framework.Misc;
using ZaldaDor.Framework.Resource;
using UnityEngine;
using ZaldaDor.Framework;

namespace ZaldaDor.Logic
{
	/// <summary>
	/// One offer. LoadConfig never reads IsEnable, so loaded units start enabled.
	/// </summary>
	public class CRechargeUnit
	{
		public int ID;
		public string IconPath;
		public string Description;
		public int DiamondCount;
		public float RmbCount;
		public string Title;
		public string ConfirmTip;	//软支付点击时提示玩家的消费提示
		public bool IsRecommend;	// is it a recommended unit
		public bool IsEnable;
		/// <summary>
		/// Defaults to true here, but LoadConfig sets it to false when the attribute is absent.
		/// </summary>
		public bool IsRechargeItem;

		public CRechargeUnit()
		{
			ID = -1;
			IconPath = string.Empty;
			Description = string.Empty;
			DiamondCount = -1;
			RmbCount = 0f;
			Title = string.Empty;
			ConfirmTip = string.Empty;
			IsRecommend = false;
			IsEnable = true;
			IsRechargeItem = true;
		}
	}

	public class CRechargeConfig
	{
		static bool s_IsRechargeUnitChange;
		static string CONFIG_PATH = "Config/rechargeCfg";
		static List<CRechargeUnit> m_RechargeUnitSet = new List<CRechargeUnit>();

		public static int GetUnitCount()
		{
			// An empty list triggers a reload on every call, so a config with no units is read
			// again each time.
			if (null == m_RechargeUnitSet || m_RechargeUnitSet.Count == 0)
			{
				LoadConfig();
			}

			return m_RechargeUnitSet.Count;
		}

		public static CRechargeUnit GetUnitByIndex(int index)
		{
			int count = GetUnitCount();

			if (count == 0 || index < 0 || index >= count)
			{
				return null;
			}

			return m_RechargeUnitSet[index];
		}

		public static CRechargeUnit GetUnitByPrise(int unitPrise)
		{
			int count = GetUnitCount();

			if (count == 0)
			{
				return null;
			}

			return m_RechargeUnitSet.Find((CRechargeUnit curUnitInfo) =>
			{
				// Compares the float price exactly with the int argument, so a price such as 6.5
				// never matches; returns the first match, or null.
				return curUnitInfo.RmbCount == unitPrise;
			});
		}

		public static string GetConfirmTipByID(int unitID)
		{
			int count = GetUnitCount();

			if (count == 0)
			{
				return string.Empty;
			}

			CRechargeUnit tempUnit = m_RechargeUnitSet.Find((CRechargeUnit curUnitInfo) =>
			{
				return curUnitInfo.ID == unitID;
			});

			if (null == tempUnit)
			{
				return string.Empty;
			}

			return tempUnit.ConfirmTip;
		}

		public static void Enable(int index)
		{
			// Out-of-range indexes are ignored without raising the change flag.
			CRechargeUnit temp = GetUnitByIndex(index);

			if (null == temp)
			{
				return;
			}

			temp.IsEnable = true;

			IsRechargeUnitChange = true;
		}

		public static void Disable(int index)
		{
			CRechargeUnit temp = GetUnitByIndex(index);

			if (null == temp)
			{
				return;
			}

			temp.IsEnable = false;

			IsRechargeUnitChange = true;
		}

		public static int GetEnabledUnitCount()
		{
			if (null == m_RechargeUnitSet || m_RechargeUnitSet.Count == 0)
			{
				LoadConfig();
			}

			int enabledUnitCount = 0;
			for (int index = 0, len = m_RechargeUnitSet.Count; index < len; index++)
			{
				if (m_RechargeUnitSet[index].IsEnable == true && m_RechargeUnitSet[index].IsRechargeItem == true)
					enabledUnitCount++;
			}

			return enabledUnitCount;
		}

		public static CRechargeUnit GetEnabledUnitByIndex(int index)
		{
			// index counts only units that are enabled and marked as recharge items. Example: with
			// [A enabled, B not a recharge item, C disabled, D enabled], index 1 returns D.
			int count = GetEnabledUnitCount();

			if (count == 0 || index < 0 || index >= count)
			{
				return null;
			}

			int index2 = -1;
			for (int index3 = 0, count2 = m_RechargeUnitSet.Count; index3 < count2; index3++)
			{
				CRechargeUnit temp = m_RechargeUnitSet[index3];

				if (null == temp || !temp.IsRechargeItem)
				{
					continue;
				}

				// A disabled unit never matches, because the enabled unit before it already
				// returned at that same position.
				if (temp.IsEnable == true)
					index2++;

				if (index == index2)
				{
					return temp;
				}
			}

			return null;
		}

		public static bool LoadConfig()
		{
			// Returns false when the file or its root's children are missing, and true otherwise,
			// even when parsing throws.
			TextAsset text = (TextAsset)IResourceManager.GetInstance().CreateResource(CONFIG_PATH, false);
			if (null == text)
			{
				IHelp.GetLogManager().LogConsole(
					string.Format("File [{0}] isn't exist!!!", CONFIG_PATH));

				return false;
			}

			try
			{
				XmlNodeList nodelist = null;
				XmlDocument xmldoc = new XmlDocument();
				if (null != xmldoc)
				{
					xmldoc.XmlResolver = null;
					xmldoc.LoadXml(text.text);
					XmlElement root = xmldoc.DocumentElement;
					nodelist = root != null ? root.ChildNodes : null;
				}

				if (null == nodelist)
				{
					return false;
				}

				// The old units are dropped before parsing, so an exception midway leaves only the
				// units read so far.
				if (null == m_RechargeUnitSet)
					m_RechargeUnitSet = new List<CRechargeUnit>();
				else
					m_RechargeUnitSet.Clear();

				// The GoldenDesc text, with {0} filled by the diamond count, becomes the title of
				// any unit without a title attribute.
				string translatedDesc = CTextHelp.GetInstance().GetText("GoldenDesc");
				for (int index = 0, len = nodelist.Count; index < len; index++)
				{
					XmlElement rewardElem = nodelist.Item(index) as XmlElement;

					CRechargeUnit newUnit = new CRechargeUnit();
					newUnit.ID = CMiscHelp.GetXmlElemInt(rewardElem, "ID", -1);
					newUnit.IconPath = CMiscHelp.GetXmlElemString(rewardElem, "IconPath", string.Empty);
					newUnit.Description = CMiscHelp.GetXmlElemString(rewardElem, "Desc", string.Empty);
					newUnit.DiamondCount = CMiscHelp.GetXmlElemInt(rewardElem, "DiamondCount", -1);
					newUnit.RmbCount = CMiscHelp.GetXmlElemFloat(rewardElem, "RmbCount", 0f);

					/* Exception Protection
					 * If version downgrading, title & tip string will be null.
					 */
					newUnit.Title = rewardElem.HasAttribute("title") ? CMiscHelp.GetXmlElemString(rewardElem, "title", string.Format(translatedDesc, newUnit.DiamondCount)) : string.Format(translatedDesc, newUnit.DiamondCount);
					// Attributes that may be absent fall back as follows: the tip becomes empty,
					// and Recommend and IsRechargeItem become false. Both flags are true only for
					// the value 1.
					newUnit.ConfirmTip = rewardElem.HasAttribute("tipContent") ? CMiscHelp.GetXmlElemString(rewardElem, "tipContent", string.Empty) : string.Empty;
					newUnit.IsRecommend = rewardElem.HasAttribute("Recommend") ? 1 == CMiscHelp.GetXmlElemInt(rewardElem, "Recommend", 0) : false;
					newUnit.IsRechargeItem = rewardElem.HasAttribute("IsRechargeItem") ? 1 == CMiscHelp.GetXmlElemInt(rewardElem, "IsRechargeItem", 0) : false;

					m_RechargeUnitSet.Add(newUnit);
				}
			}
			catch (Exception exc)
			{
				// Errors are logged and swallowed; the method still returns true.
				IHelp.GetLogManager().LogFile(exc.ToString());
			}
			finally
			{
				// Runs on every exit from the try, including the early false return, so the cached
				// text is released.
				IResourceManager.GetInstance().ClearCache(CONFIG_PATH);
			}

			return true;
		}

		public static bool IsRechargeUnitChange
		{
			get
			{
				return s_IsRechargeUnitChange;
			}

			set
			{
				s_IsRechargeUnitChange = value;
			}
		}
	}
}
