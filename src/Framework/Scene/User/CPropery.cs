/***************************************************
	文件名：CPropery.cs
	内容摘要：Property类,对象属性数据存储、管理
  其它说明：无
  日期：2014年6月4日
  修改记录：无
***************************************************/

using System;
using System.Collections.Generic;
using ZaldaDor.Framework.Resource;
using UnityEngine;
using ZaldaDor.Net;

namespace ZaldaDor.Framework.Scene
{
    /// <summary>
    /// 对象属性类
    /// </summary>
    public class CProperty
    {
        /// <summary>
        /// Called with the property name and the value about to be stored, before the cache entry
        /// is replaced. A handler can still read the old value through GetPropData or the typed
        /// getters.
        /// </summary>
        public delegate void OnPropChangedBefore(string key, CPropData newData);
        /// <summary>
        /// Called with the property name once the new value is in the cache. _OnPropChangeEnd calls
        /// it before any per-key watchers.
        /// </summary>
        public delegate void OnPropChangedEnd(string key);
        /// <summary>
        /// The per-key watcher gets only the name, so it must read the current value back through
        /// the getters.
        /// </summary>
        public delegate void OnPropValChangedEnd(string key);

        /// <summary>
        /// 属性缓存结构
        /// </summary>
        Dictionary<int, CPropData>  m_DicPropData = new Dictionary<int,CPropData>();
        /// <summary>
        /// Watchers are keyed by property name, while the value cache is keyed by the int index
        /// from CPropDictionary. Each store therefore turns the index into a name before notifying.
        /// A key whose watcher list has become empty stays in this map.
        /// </summary>
        Dictionary<string, List<OnPropValChangedEnd>> m_DicWatch = new Dictionary<string, List<OnPropValChangedEnd>>();

        /// <summary>
        /// These are single-slot listeners. OnRegisterListener overwrites both, so a second
        /// registration replaces the first, and passing null turns that notification off.
        /// </summary>
        OnPropChangedBefore   m_propChangeBefore = null;
        OnPropChangedEnd      m_propChangeEnd = null;

        public CProperty()
        {

        }

        /// <summary>
        /// 注册属性值更改监视监听器
        /// </summary>
        /// <param name="key">属性名</param>
        /// <param name="ptr">属性值更改触发后的回调</param>
        ///         
        public void RegisterWatchKey(string key, OnPropValChangedEnd ptr)
        {           
            List<OnPropValChangedEnd> listVal = null;
            // The first registration for a key creates its list. Later ones append to it, so
            // watchers run in registration order.
            if(!m_DicWatch.TryGetValue(key, out listVal))
            {
                //属性之前没有注册过监听端
                listVal = new List<OnPropValChangedEnd>();
                listVal.Add(ptr);
                m_DicWatch.Add(key, listVal);
            }
            else
            {
                // Delegate equality compares both target and method. The same method of the same
                // instance is ignored the second time for one key, but it is added separately
                // under another key.
                if(listVal.Contains(ptr))
                {
                    //该监听端已注册，不再重复注册
                    return;
                }
                else
                {
                    //属性指定的监听端集合中增加一个新监听端
                    listVal.Add(ptr);
                }
            }
        }

        /// <summary>
        /// 反注册属性值变更的监视监听器
        /// </summary>
        /// <param name="key"></param>
        /// <param name="ptr"></param>
        public void UnRegisterWatchKey(string key, OnPropValChangedEnd ptr)
        {
            List<OnPropValChangedEnd> listVal = null;
            // Unknown keys and delegates are ignored. Because RegisterWatchKey rejects duplicates,
            // a key has at most one matching entry, and only that entry is removed.
            if(m_DicWatch.TryGetValue(key, out listVal))
            {
                //找到对应的监听列表
                for(int n = 0; n < listVal.Count; n++)
                {
                    if(ptr == listVal[n])
                    {
                        //从队列中移除监听ptr
                        listVal.RemoveAt(n);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 注册属性值更改监听器
        /// </summary>
        /// <param name="before">属性值更改之前调用的回调函数</param>
        /// <param name="end">属性值更改之后调用的回调函数</param>
        public void OnRegisterListener(OnPropChangedBefore before,OnPropChangedEnd end)
        {
            // Both slots are replaced together. Registering only a before-callback also clears any
            // end-callback set earlier.
            m_propChangeBefore = before;
            m_propChangeEnd = end;
        }

        /// <summary>
        /// 通知方法，当属性值发生变动时，通知相应的回调函数
        /// </summary>
        /// <param name="key">属性名称</param>
        /// <param name="newData">属性新值</param>
        void _OnPropChangeBefore(string key, CPropData newData)
        {
            if(m_propChangeBefore != null)
            {
                m_propChangeBefore(key, newData);
            }
        }

        /// <summary>
        /// 通知方法，当属性值发生变动时，通知相应的回调函数
        /// </summary>
        /// <param name="key">属性名称</param>
        void _OnPropChangeEnd(string key)
        {
            // The global end listener runs first, then the watchers for this name. A key with no
            // watchers is just skipped.
            if(m_propChangeEnd != null)
            {
                m_propChangeEnd(key);
            }
            //通知添加了的具体属性的监听器
            List<OnPropValChangedEnd> chgEndVals = null;
            if(m_DicWatch.TryGetValue(key, out chgEndVals))
            {
                // Count is read again on each pass, so a watcher added during notification is also
                // called in the same pass.
                for(int n = 0; n < chgEndVals.Count; n++)
                {
                    chgEndVals[n](key);
                }
            }
        }

        /// <summary>
        /// 属性值流反序列化方法
        /// </summary>
        /// <param name="buffer">属性值流</param>
        /// <param name="nIndex">当前序列化下标结果</param>
        public void DeserialStream(byte[] buffer, ref int nIndex)
        {
            // Stream layout: a short entry count, then for each entry a short property index
            // followed by a value. The value's width and encoding depend on the type
            // CPropDictionary declares for that index. nIndex is advanced in place so the caller
            // can keep reading after this block.
            short sGroupCount = 0;
            Help.Pop(buffer, ref nIndex, ref sGroupCount);
            //循环反序列化所有组
            for(short sCount = 0; sCount < sGroupCount; sCount++)
            {//循环反序列化所有组数据
                short sUnitIndex = 0;
                CPropData data = null;              

                // The index read here is both the cache key and the lookup key into
                // CPropDictionary for the type. Sender and receiver must therefore share the same
                // dictionary table.
                Help.Pop(buffer, ref nIndex, ref sUnitIndex);
                emUnitType eUnitType = CPropDictionary.GetType(sUnitIndex);
                //根据单位类型解析序列化值
                switch (eUnitType)
                {
                    // Each case reads one value of the declared type. When Help.Pop returns false,
                    // data stays null, nothing is stored for this entry, and the loop moves on to
                    // the next one.
                    case emUnitType.UNIT_TYPE_BYTE:
                        {
                            byte byVal = 0;
                            if(Help.Pop(buffer,ref nIndex,ref byVal))
                            {
                                // The type tag stored with the value is the enum cast to int, the
                                // same tag the setters use.
                                data = new CPropData(((int)eUnitType), byVal);
                            }
                        }
                        break;
                    case emUnitType.UNIT_TYPE_WORD:
                        {
                            Int16 sVal = 0;
                            if(Help.Pop(buffer, ref nIndex, ref sVal))
                            {
                                data = new CPropData(((int)eUnitType), sVal);
                            }
                        }
                        break;
                    case emUnitType.UNIT_TYPE_DWORD:
                        {
                            int nVal = 0;
                            if(Help.Pop(buffer,ref nIndex,ref nVal))
                            {
                                data = new CPropData(((int)eUnitType), nVal);
                            }
                        }
                        break;
                    case emUnitType.UNIT_TYPE_FLOAT:
                        {
                            float fVal = 0;
                            if(Help.Pop(buffer,ref nIndex,ref fVal))
                            {
                                data = new CPropData(((int)eUnitType), fVal);
                            }
                        }
                        break;
                    case emUnitType.UNIT_TYPE_LONG:
                        {
                            Int64 nVal = 0;
                            if(Help.Pop(buffer,ref nIndex,ref nVal))
                            {
                                data = new CPropData(((int)eUnitType), nVal);
                            }
                        }
                        break;
                    case emUnitType.UNIT_TYPE_WIDESTR:
                        {
                            string strVal = string.Empty;
                            if(Help.Pop(buffer,ref nIndex,ref strVal))
                            {
                                data = new CPropData(((int)eUnitType), strVal);
                            }
                        }
                        break;
                    // An index whose type none of the cases handle leaves data null, so nothing is
                    // stored or notified for it.
                    default:
                        {
                            data = null;
                        }
                        break;
                }
                // Decoded entries go through the same before/store/end sequence as the setters, so
                // listeners see network updates and local sets alike. An existing value for the
                // same index is replaced.
                if(data != null)
                {
                    //缓存反序列化的属性
                    string key = GetKeyName(sUnitIndex);
                    _OnPropChangeBefore(key, data);
                    m_DicPropData[sUnitIndex] = data;
                    _OnPropChangeEnd(key);
                }
            }
        }


        /// <summary>
        /// 清楚所有属性
        /// </summary>
        public void Clear()
        {
            // Only the values are dropped. No change notifications are raised, and listeners and
            // watchers stay attached for the next fill.
            m_DicPropData.Clear();
        }

        /// <summary>
        /// Builds a name-keyed CDataProperty by looking up each cached index's name and type.
        /// Entries whose type is outside the six cases are left out, and the order follows
        /// Dictionary enumeration.
        /// </summary>
        public CDataProperty ToUserProperty()
        {
            CDataProperty prop = new CDataProperty();
            //通过枚举将我们的属性添加到返回值列表中
            Dictionary<int, CPropData>.Enumerator itr = m_DicPropData.GetEnumerator();
            while(itr.MoveNext())
            {
                emUnitType eType = CPropDictionary.GetType(itr.Current.Key);
                string strName = CPropDictionary.GetName(itr.Current.Key);
                switch (eType)
                {
                    case emUnitType.UNIT_TYPE_BYTE:
                        {                            
                            // The byte is widened to short before Add, so consumers read
                            // UNIT_TYPE_BYTE values as shorts; a stored 200 arrives as (short)200.
                            prop.Add(strName, (short)itr.Current.Value.GetByte());
                        }
                        break;
                    case emUnitType.UNIT_TYPE_WORD:
                        {
                            prop.Add(strName, itr.Current.Value.GetShort());                            
                        }
                        break;
                    case emUnitType.UNIT_TYPE_DWORD:
                        {
                            prop.Add(strName, itr.Current.Value.GetInt());
                        }
                        break;
                    case emUnitType.UNIT_TYPE_FLOAT:
                        {
                            prop.Add(strName, itr.Current.Value.GetFloat());
                        }
                        break;
                    case emUnitType.UNIT_TYPE_LONG:
                        {
                            prop.Add(strName, itr.Current.Value.GetLong());
                        }
                        break;
                    case emUnitType.UNIT_TYPE_WIDESTR:
                        {
                            prop.Add(strName, itr.Current.Value.GetWideStr());
                        }
                        break;
                    default:
                        break;
                }
            }
            return prop;
        }

        /// <summary>
        /// 从目标追加到当前
        /// </summary>
        /// <param name="other"></param>
        public void Append(CProperty other)
        {
            // A null or empty source has nothing to merge, so no notifications are sent.
            if (other == null || other.GetCount() <= 0)
            {
                return;
            }

            // Reads the source's private cache directly. Indices present in both objects take the
            // source's value; indices only in this object are kept.
            Dictionary<int, CPropData>.Enumerator itr = other.m_DicPropData.GetEnumerator();
            while (itr.MoveNext())
            {
                int index = itr.Current.Key;
                string key = GetKeyName(index);
                //交换引用，这里必须深复制拷贝
                CPropData newVal = new CPropData();  //不要考虑创建开销，因为很少发生
                // A fresh CPropData is filled by Copy so the two objects never hold the same
                // instance, and a later change to one does not show in the other.
                itr.Current.Value.Copy(ref newVal);
                // Each merged entry raises its own before/end pair. Appending three entries fires
                // six global callbacks, plus any watchers.
                _OnPropChangeBefore(key, newVal);
                m_DicPropData[index] = newVal;
                _OnPropChangeEnd(key);
            }
        }

        /// <summary>
        /// 检查指定属性名的数据是否存在
        /// </summary>
        /// <param name="propname"></param>
        /// <returns></returns>
        public bool Check(string propname)
        {
            int nPropIdx = 0;
            // True only when the name is known to CPropDictionary and a value for its index is
            // cached. The declared type is not checked here.
            if (!CPropDictionary.FindIndex(propname, ref nPropIdx))
            {//没有属性
                return false;
            }

            if (!m_DicPropData.ContainsKey(nPropIdx))
            {//值是否存在
                return false;
            }

            return true;
        }

        /// <summary>
        /// 获取所有属性名
        /// </summary>
        /// <returns></returns>
        public List<string> GetKeys()
        {
            // Returns null rather than an empty list when nothing is cached, so callers must test
            // for null before iterating.
            if (m_DicPropData.Count == 0)
            {
                return null;
            }
            List<string> lsKeys = new List<string>();
            Dictionary<int, CPropData>.Enumerator iter = m_DicPropData.GetEnumerator();
            while (iter.MoveNext())
            {
                // Names come from CPropDictionary in Dictionary enumeration order, not in index
                // order.
                lsKeys.Add(GetKeyName(iter.Current.Key));
            }
            return lsKeys;
        }

        /// <summary>
        /// 获取总数
        /// </summary>
        /// <returns></returns>
        public int GetCount()
        {
            return m_DicPropData.Count;
        }

        public void SetByte(int index, byte value)
        {
            // The index's declared type must match the setter. On a mismatch the call returns
            // silently with no store and no notification; for example, SetByte(i, 3) on an index
            // declared DWORD changes nothing.
            if ((int)CPropDictionary.GetType(index) != (int)emUnitType.UNIT_TYPE_BYTE)
            {//index 不对应byte
                return;
            }
            string propname = GetKeyName(index);
            CPropData newData = new CPropData((int)emUnitType.UNIT_TYPE_BYTE, value);
            // The before-callback runs ahead of the store and the end-callback after it. This
            // order is what lets the before-callback still see the old value.
            _OnPropChangeBefore(propname, newData);
            m_DicPropData[index] = newData;  //存储新属性
            _OnPropChangeEnd(propname);
        }

        public void SetShort(int index, short value)
        {
            if (CPropDictionary.GetType(index) != emUnitType.UNIT_TYPE_WORD)
            {//index 对应不是 short
                return;
            }

            CPropData newData = new CPropData((int)emUnitType.UNIT_TYPE_WORD, value);
            string keyName = GetKeyName(index);
            _OnPropChangeBefore(keyName, newData);
            m_DicPropData[index] = newData;
            _OnPropChangeEnd(keyName);
        }

        public void SetInt(int index, int value)
        {
            if (CPropDictionary.GetType(index) != emUnitType.UNIT_TYPE_DWORD)
            {
                return;
            }
            string propname = GetKeyName(index);
            CPropData newData = new CPropData((int)emUnitType.UNIT_TYPE_DWORD, value);
            _OnPropChangeBefore(propname, newData);
            m_DicPropData[index] = newData;
            _OnPropChangeEnd(propname);
        }

        public void SetFloat(int index, float value)
        {
            if (CPropDictionary.GetType(index) != emUnitType.UNIT_TYPE_FLOAT)
            {
                return;
            }

            string keyName = GetKeyName(index);
            CPropData newData = new CPropData((int)emUnitType.UNIT_TYPE_FLOAT, value);
            _OnPropChangeBefore(keyName, newData);
            m_DicPropData[index] = newData;
            _OnPropChangeEnd(keyName);
        }

        /// <summary>
        /// Stores an Int64 under UNIT_TYPE_LONG by index. It is the index-based counterpart of
        /// SetLong.
        /// </summary>
        public void SetObject(int index, Int64 value)
        {
            if (CPropDictionary.GetType(index) != emUnitType.UNIT_TYPE_LONG)
            {
                return;
            }

            string keyName = GetKeyName(index);
            CPropData newData = new CPropData((int)emUnitType.UNIT_TYPE_LONG, value);
            _OnPropChangeBefore(keyName, newData);
            m_DicPropData[index] = newData;
            _OnPropChangeEnd(keyName);
        }

        public void SetString(int index, string value)
        {
            if (CPropDictionary.GetType(index) != emUnitType.UNIT_TYPE_WIDESTR)
            {
                return;
            }

            string keyName = GetKeyName(index);
            CPropData newData = new CPropData((int)emUnitType.UNIT_TYPE_WIDESTR, value);
            _OnPropChangeBefore(keyName, newData);
            m_DicPropData[index] = newData;
            _OnPropChangeEnd(keyName);
        }

        public void SetByte(string propname, byte value)
        {
            int nPropIdx = 0;
            // Name-based setters first resolve the name to an index. An unknown name returns
            // silently, as does a declared type that differs from the setter; neither stores or
            // notifies.
            if (!CPropDictionary.FindIndex(propname, ref nPropIdx))
            {//没有属性
                return;
            }

            if ((int)CPropDictionary.GetType(nPropIdx) != (int)emUnitType.UNIT_TYPE_BYTE)
            {//类型不匹配
                return;
            }

            CPropData newData = new CPropData((int)emUnitType.UNIT_TYPE_BYTE, value);
            // Notifications carry the name as the caller passed it. The index-based setters use
            // the name returned by CPropDictionary instead.
            _OnPropChangeBefore(propname, newData);
            m_DicPropData[nPropIdx] = newData;
            _OnPropChangeEnd(propname);
        }

        public void SetShort(string propname, Int16 value)
        {
            int nPropIdx = 0;
            if (!CPropDictionary.FindIndex(propname, ref nPropIdx))
            {//没有属性
                return;
            }

            if (CPropDictionary.GetType(nPropIdx) != emUnitType.UNIT_TYPE_WORD)
            {//类型不匹配
                return;
            }

            CPropData newData = new CPropData((int)emUnitType.UNIT_TYPE_WORD, value);
            _OnPropChangeBefore(propname, newData);
            m_DicPropData[nPropIdx] = newData;
            _OnPropChangeEnd(propname);
        }

        public void SetInt(string propname, int value)
        {
            int nPropIdx = 0;
            if (!CPropDictionary.FindIndex(propname, ref nPropIdx))
            {//没有属性
                return;
            }

            if (CPropDictionary.GetType(nPropIdx) != emUnitType.UNIT_TYPE_DWORD)
            {//类型不匹配
                return;
            }

            CPropData newData = new CPropData((int)emUnitType.UNIT_TYPE_DWORD, value);
            _OnPropChangeBefore(propname, newData);
            m_DicPropData[nPropIdx] = newData;
            _OnPropChangeEnd(propname);
        }

        public void SetFloat(string propname, float value)
        {
            int nPropIdx = 0;
            if (!CPropDictionary.FindIndex(propname, ref nPropIdx))
            {//没有属性
                return;
            }

            if (CPropDictionary.GetType(nPropIdx) != emUnitType.UNIT_TYPE_FLOAT)
            {//类型不匹配
                return;
            }

            CPropData newData = new CPropData((int)emUnitType.UNIT_TYPE_FLOAT, value);
            _OnPropChangeBefore(propname, newData);
            m_DicPropData[nPropIdx] = newData;
            _OnPropChangeEnd(propname);
        }

        public void SetString(string propname, string value)
        {
            int nPropIdx = 0;
            if (!CPropDictionary.FindIndex(propname, ref nPropIdx))
            {//没有属性
                return;
            }

            if (CPropDictionary.GetType(nPropIdx) != emUnitType.UNIT_TYPE_WIDESTR)
            {//类型不匹配
                return;
            }

            CPropData newData = new CPropData((int)emUnitType.UNIT_TYPE_WIDESTR, value);
            _OnPropChangeBefore(propname, newData);
            m_DicPropData[nPropIdx] = newData;
            _OnPropChangeEnd(propname);
        }

        public void SetDouble(string propname, double value)
        {
            int nPropIdx = 0;
            if (!CPropDictionary.FindIndex(propname, ref nPropIdx))
            {//没有属性
                return;
            }

            if (CPropDictionary.GetType(nPropIdx) != emUnitType.UNIT_TYPE_DOUBLE)
            {//类型不匹配
                return;
            }

            // Succeeds only for names declared as UNIT_TYPE_DOUBLE. There is no index-based or
            // typed-getter counterpart, so the value is read back through GetPropData.
            CPropData newData = new CPropData((int)emUnitType.UNIT_TYPE_DOUBLE, value);
            _OnPropChangeBefore(propname, newData);
            m_DicPropData[nPropIdx] = newData;
            _OnPropChangeEnd(propname);
        }

        public void SetLong(string propname, Int64 value)
        {
            int nPropIdx = 0;
            if (!CPropDictionary.FindIndex(propname, ref nPropIdx))
            {//没有属性
                return;
            }

            if (CPropDictionary.GetType(nPropIdx) != emUnitType.UNIT_TYPE_LONG)
            {//类型不匹配
                return;
            }

            CPropData newData = new CPropData((int)emUnitType.UNIT_TYPE_LONG, value);
            _OnPropChangeBefore(propname, newData);
            m_DicPropData[nPropIdx] = newData;
            _OnPropChangeEnd(propname);
        }

        /// <summary>
        /// Returns the cached instance itself, so changing it alters stored state without any
        /// notification. Returns null for an unknown name or an uncached value; the type is not
        /// checked.
        /// </summary>
        public CPropData GetPropData(string propname)
        {
            int nPropIdx = 0;
            if (!CPropDictionary.FindIndex(propname, ref nPropIdx))
            {
                return null;
            }
            if (!m_DicPropData.ContainsKey(nPropIdx))
            {
                return null;
            }
            return m_DicPropData[nPropIdx];
        }

        /// <summary>
        /// Each typed getter falls back to the default in three cases: unknown name, declared type
        /// differing from the getter, or no cached value. For example, GetInt("x", 5) on a name
        /// declared FLOAT returns 5 whether or not a value is stored.
        /// </summary>
        public byte GetByte(string propname, byte defaultVal)
        {
            int nPropIdx = 0;
            if (!CPropDictionary.FindIndex(propname, ref nPropIdx))
            {
                return defaultVal;
            }
            if ((int)CPropDictionary.GetType(nPropIdx) != (int)emUnitType.UNIT_TYPE_BYTE)
            {
                return defaultVal;
            }

            if (!m_DicPropData.ContainsKey(nPropIdx))
            {
                return defaultVal;
            }

            return m_DicPropData[nPropIdx].GetByte();
        }

        public short GetShort(string propname, short sDefault)
        {
            int nPropIdx = 0;
            if (!CPropDictionary.FindIndex(propname, ref nPropIdx))
            {
                return sDefault;
            }
            if (CPropDictionary.GetType(nPropIdx) != emUnitType.UNIT_TYPE_WORD)
            {
                return sDefault;
            }

            if (!m_DicPropData.ContainsKey(nPropIdx))
            {
                return sDefault;
            }

            return m_DicPropData[nPropIdx].GetShort();
        }

        /// <summary>
        /// nDefault is optional, so GetInt(name) yields 0 when nothing is available, which cannot
        /// be told apart from a stored 0.
        /// </summary>
        public int GetInt(string propname, int nDefault = 0)
        {
            int nPropIdx = 0;
            if (!CPropDictionary.FindIndex(propname, ref nPropIdx))
            {
                return nDefault;
            }

            if (CPropDictionary.GetType(nPropIdx) != emUnitType.UNIT_TYPE_DWORD)
            {
                return nDefault;
            }

            if (!m_DicPropData.ContainsKey(nPropIdx))
            {
                return nDefault;
            }

            return m_DicPropData[nPropIdx].GetInt();
        }

        public Int64 GetLong(string propname, Int64 lDefault)
        {
            int nPropIdx = 0;
            if (!CPropDictionary.FindIndex(propname, ref nPropIdx))
            {
                return lDefault;
            }

            if (CPropDictionary.GetType(nPropIdx) != emUnitType.UNIT_TYPE_LONG)
            {
                return lDefault;
            }

            if (!m_DicPropData.ContainsKey(nPropIdx))
            {
                return lDefault;
            }

            return m_DicPropData[nPropIdx].GetLong();
        }

        public float GetFloat(string propname, float fDefault)
        {
            int nPropIdx = 0;
            if (!CPropDictionary.FindIndex(propname, ref nPropIdx))
            {
                return fDefault;
            }

            if (CPropDictionary.GetType(nPropIdx) != emUnitType.UNIT_TYPE_FLOAT)
            {
                return fDefault;
            }

            if (!m_DicPropData.ContainsKey(nPropIdx))
            {
                return fDefault;
            }

            return m_DicPropData[nPropIdx].GetFloat();
        }

        public string GetWideStr(string propname, string strDefault)
        {
            int nPropIdx = 0;
            if (!CPropDictionary.FindIndex(propname, ref nPropIdx))
            {
                return strDefault;
            }

            if (CPropDictionary.GetType(nPropIdx) != emUnitType.UNIT_TYPE_WIDESTR)
            {
                return strDefault;
            }

            if (!m_DicPropData.ContainsKey(nPropIdx))
            {
                return strDefault;
            }

            return m_DicPropData[nPropIdx].GetWideStr();
        }

        /// <summary>
        /// 通过属性索引得到属性名字
        /// </summary>
        /// <param name="nIndex">索引</param>
        /// <returns>属性名</returns>
        string GetKeyName(int nIndex)
        {
            // Resolves names for notifications, GetKeys and Append, so they all use the same table
            // as the type lookups.
            return CPropDictionary.GetName(nIndex);
        }
    }
}
