/*
 * Stores one animation track as a list of keyframes, each a time paired with a CDataProperty
 * value, kept in ascending time order so lookups can scan for the first key at or after a given
 * time. Keys come from XML or CreateKey, and CalculateValue turns any time into a value by holding
 * the first or last key outside the keyed range and interpolating between the two surrounding keys
 * inside it.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

namespace ZaldaDor.Framework.Movie
{
	// 一条轨迹
	public class CAnimTrack
	{
		public class stData_t
		{
			public CDataProperty _Data;	// 数据
			public float 	_Time;	// 时间
			
			public stData_t()
			{
				
			}
		}
		
		/// <summary>
		/// Orders keyframes by ascending time; List.Sort is not stable, so keys with equal times
		/// may end up in either order.
		/// </summary>
		public class stDataCompare : IComparer<stData_t>
		{
			public stDataCompare()
			{
				
			}
			
			public int Compare(stData_t lhs, stData_t rhs)
			{
				return lhs._Time.CompareTo(rhs._Time);
			}
		}
		
		private List<stData_t> m_listDataPropertys;
		
		public CAnimTrack()
		{
			m_listDataPropertys = new List<stData_t>();
		}
	
		// 将自己序列化到XML元素中
		public void SerialToXml(XmlDocument document, ref XmlElement element)
		{
			if (null == document)
				return;
			
			// Each key becomes a keyTrack element with a time attribute and a single keyProperty
			// child, the shape DeserialFromXml reads back through FirstChild.
			for (int i = 0; i < m_listDataPropertys.Count; i++)
			{
				stData_t trackData = m_listDataPropertys[i];
				
				// key和track
				XmlElement trackNode = document.CreateElement("keyTrack");
				element.AppendChild(trackNode);
				trackNode.SetAttribute("time", trackData._Time.ToString());

				XmlElement keyNode = document.CreateElement("keyProperty");
				trackNode.AppendChild(keyNode);
				trackData._Data.SerialToXml(document, ref keyNode);
			}
		}
		
		// 从元素中反序列化
		public void DeserialFromXml(XmlElement element)
		{
			m_listDataPropertys.Clear();
			
			XmlNodeList found = element?.ChildNodes;
			if (null == found || found.Count == 0)
				return;
			
			for (int i = 0; i < found.Count; i++)
			{
				XmlElement keyTrackNode = (XmlElement)found[i];
				
				// 时间
				float fTime = Misc.CMiscHelp.GetXmlElemFloat(keyTrackNode, "time", -1);
				if (0.0f > fTime)
					continue;

				// keyProperty
				XmlElement keyPropertyNode = (XmlElement)(keyTrackNode.FirstChild);				
				if (null == keyPropertyNode)
					continue;
				stData_t trackData = new stData_t();
				trackData._Time = fTime;
				trackData._Data = new CDataProperty();
				trackData._Data.DeserialFromXml(keyPropertyNode);
				m_listDataPropertys.Add(trackData);
			}
			
			//按时间排序 由小到大
			m_listDataPropertys.Sort(new stDataCompare());
		}
		
		// get keys number
		public int GetNumKeys()
		{
			return m_listDataPropertys.Count;
		}

		// 插入一条轨迹		
		public int CreateKey(float fTime)
		{
			// A key is added only when the first key at or after fTime has a different time; past
			// the last key GetKey gives -1, so one is added too. After sorting the new key lands
			// at nIndex, which is returned either way. Example: keys 1 and 3, CreateKey(2) adds 2
			// and returns 1; CreateKey(3) adds nothing and returns 1.
			int nIndex = GetFixedIndex(fTime);
			float fKeyTime = GetKey(nIndex);
			if (fKeyTime != fTime)
			{
				stData_t data = new stData_t();
				data._Time = fTime;
				data._Data = new CDataProperty();
				m_listDataPropertys.Add(data);
				
				// 排序
				m_listDataPropertys.Sort(new stDataCompare());
			}
			
			return nIndex;
		}
		
		// 获取轨迹的key
		public float GetKey(int nIndex)
		{
			if (0 > nIndex || m_listDataPropertys.Count <= nIndex)
				return -1.0f;
				
			return m_listDataPropertys[nIndex]._Time;
		}
		
		// 计算某时间点的值
		public CDataProperty CalculateValue(float fTime)
		{
			if (GetNumKeys() == 0)
				return null;
			
			// Example: keys at 1 and 3, fTime 2 gives index 1 and ratio (2-1)/(3-1) = 0.5; fTime 5
			// gives index 2, the count, and returns the last value.
			int nIndex = GetFixedIndex(fTime);
			if (nIndex == GetNumKeys())	// 在之后
			{
				return GetValue(GetNumKeys() - 1);
			}
			else if (nIndex == 0 && fTime <= GetKey(0))	// 在之前
			{
				return GetValue(0);
			}
			
			// Because nIndex is the first key at or after fTime, the previous key is strictly
			// earlier, so the divisor below is positive.
			CDataProperty dataBegin 	= GetValue(nIndex - 1);
			CDataProperty dataEnd		= GetValue(nIndex);
			float fTimeBegin 	= GetKey(nIndex - 1);
			float fTimeEnd 		= GetKey(nIndex);
			float fRatio 		= (fTime - fTimeBegin)/(fTimeEnd - fTimeBegin);
			
			CDataProperty result = CDataProperty.Lerp(dataBegin, dataEnd, fRatio);
			return result;
		}
		
		// 获取某下标的值
		public CDataProperty GetValue(int nIndex)
		{
			if (0 > nIndex || m_listDataPropertys.Count <= nIndex)
				return null;
			
			return m_listDataPropertys[nIndex]._Data;
		}
		
		// 排序，更改轨迹后
		public void Sort()
		{
			// Needed after key times change, since every lookup assumes ascending order.
			m_listDataPropertys.Sort(new stDataCompare());
		}

		protected int GetFixedIndex(float fTime)
		{
			// Linear scan; when every key is earlier than fTime it returns the count, which
			// callers treat as after the last key.
			for (int i = 0; i < m_listDataPropertys.Count; i++)
			{
				if (m_listDataPropertys[i]._Time >= fTime)
				{
					return i;
				}
			}
			return m_listDataPropertys.Count;
		}
	}
}
