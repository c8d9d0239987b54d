/*
 * Maps property keys to CPropertySite histories for the main role. RecordProperty registers
 * OnPropValChangedEnd as the watch callback, and each callback creates the key's site on first
 * change, then pushes the current value. FindSite returns null for a registered key that has not
 * changed yet.
 */
using UnityEngine;
using System.Collections.Generic;
using ZaldaDor.Framework.Scene;

namespace ZaldaDor.Logic
{
	public class CPropertySiteManager
	{
		CPropertySiteManager()
		{
			m_dictionary = new Dictionary<string, CPropertySite>();

		}

		public static CPropertySiteManager GetInstance()
		{
			if (null != s_Instance) return s_Instance;

			s_Instance = new CPropertySiteManager();

			return s_Instance;
		}

		// 清除所有的数据记录
		public void ClearAll()
		{
			Dictionary<string, CPropertySite>.Enumerator iter = m_dictionary.GetEnumerator();
			while(iter.MoveNext())
			{
				// The histories are emptied, but the keys and their site objects stay in the
				// dictionary.
				iter.Current.Value.Clear();
			}// while
		}

		// 记录特定的属性值的变化
		public void RecordProperty(string key)
		{
			IHelp.GetMainRole().GetNetProperty().RegisterWatchKey(key, OnPropValChangedEnd); // 每一次属性改变均需要通知。
		}

		// 根据索引找到属性记录数据
		public CPropertySite FindSite(string key)
		{
			CPropertySite item;
			if (m_dictionary.TryGetValue(key, out item))
			{
				return item;
			}// if

			return null;
		}
		
		public static void OnPropValChangedEnd(string key)
		{
			CPropertySite site;
			CPropertySiteManager instance = GetInstance();
			// The callback is static, so it reaches the dictionary through GetInstance.
			if (!instance.m_dictionary.TryGetValue(key, out site))
			{
				site = new CPropertySite();
				instance.m_dictionary.Add(key, site);
			}

			CPropData data = IHelp.GetMainRole().GetNetProperty().GetPropData(key); // 有变动数据的保存。
			if (null != data)
			{
				site.Push(data);
			}
            else
            {
                IHelp.GetLogManager().LogFile("[Warning]:Can't Find PropKeyData=>"+key);
            }

		}// OnPropValChangedEnd

		Dictionary<string, CPropertySite> m_dictionary;
		static CPropertySiteManager	s_Instance = null;
	}
}
