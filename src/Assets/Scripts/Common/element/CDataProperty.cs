/*
 * Keeps a string-keyed map of typed data units, with optional listeners that are called before and
 * after each write through Add or AddOrg. The typed getters return the caller's default when a key
 * is missing or holds a unit of another type. Lerp blends two maps key by key. The XML pair writes
 * each entry as a "node" child with name and type attributes, and rebuilds the map from those
 * children.
 */
namespace ZaldaDor
{
	using ZaldaDor.Framework.Misc;
	using ZaldaDor.Logic;
	using System.Collections.Generic;
	using System.Xml;
	using UnityEngine;

	public class CDataProperty
	{
		public delegate void BeforePropChanged( string strName, IDataUnit newData );
		public delegate void EndChanged( string strName );
		
		private Dictionary<string,IDataUnit> m_mapData;
		
		// 该属性发生变动时投递消息
		// 与网络属性不同，该类属性大部分只用于数据存储，无法直接控制表现，可用于过度数值插值等
		private BeforePropChanged m_delegateBefore = null;
		private EndChanged m_delegateEnd = null;
		
		public CDataProperty()
		{
			m_mapData = new Dictionary<string,IDataUnit>();
			m_delegateBefore = null;
			m_delegateEnd = null;
		}
		
		public void RegisterListener( BeforePropChanged before, EndChanged end )
		{
			// Replaces any earlier pair, so only one before listener and one end listener are held
			// at a time.
			m_delegateBefore = new BeforePropChanged( before );
			m_delegateEnd = new EndChanged( end );
		}

		public int GetCount()
		{
			return m_mapData.Count;
		}
		
		public void Clear()
		{
			m_mapData.Clear();
		}

		public void Append( CDataProperty other )
		{
			if( null == other || 0 >= other.GetCount() ) return;
			// Each entry goes through AddOrg. Listeners fire per key, existing keys are
			// overwritten, and the units are shared by reference rather than cloned.
			foreach( KeyValuePair<string,IDataUnit> kv in other.m_mapData ) {
				AddOrg( kv.Key, kv.Value );
			}
		}
		
		// 按顺序遍历
		public string GetItemKey( int nIndex )
		{
			// Calls MoveNext nIndex+1 times: index 0 takes one step and lands on the first entry.
			// The cost grows with the index, and Dictionary does not guarantee an order, so an
			// index is only meaningful while the map is unchanged.
			if( 0 > nIndex || GetCount() <= nIndex ) return null;
			
			Dictionary< string, IDataUnit >.Enumerator it = m_mapData.GetEnumerator();
			while( 0 <= nIndex-- ) {
				it.MoveNext();
			}
			return it.Current.Key;
		}

		public bool Exist( string key )
		{
			return  m_mapData.ContainsKey( key );
		}
	
		public IDataUnit GetItem( string key )
		{
			if( !m_mapData.ContainsKey( key ) ) return null;
			return m_mapData[ key ];
		}

		public int GetInt( string key , int nDefault = 0 )
		{
			IDataUnit data = GetItem( key );
			// Only a unit of exactly UNIT_TYPE_DWORD counts. A key stored as any other unit type
			// returns nDefault rather than a converted value.
			if( null == data || data.GetUnitType() != (int)emUnitType.UNIT_TYPE_DWORD ) return nDefault;
			return ( (CDataInt)data ).Data;
		}
		
		public long GetLong( string key , long lDefault )
		{
			IDataUnit data = GetItem( key );
			if( null == data || data.GetUnitType() != (int)emUnitType.UNIT_TYPE_LONG ) return lDefault;
			return ( (CDataLong)data ).Data;
		}

		public double GetDouble( string key , double dDefault )
		{
			IDataUnit data = GetItem( key );
			if( null == data || data.GetUnitType() != (int)emUnitType.UNIT_TYPE_DOUBLE ) return dDefault;
			return ( (CDataDouble)data ).Data;
		}
		
		public float GetFloat( string key , float fDefault )
		{
			IDataUnit data = GetItem( key );
			if( null == data || data.GetUnitType() != (int)emUnitType.UNIT_TYPE_FLOAT ) return fDefault;
			return ( (CDataFloat)data ).Data;
		}

		public string GetWideStr( string key , string strDefault )
		{
			IDataUnit data = GetItem( key );
			if( null == data || data.GetUnitType() != (int)emUnitType.UNIT_TYPE_WIDESTR ) return strDefault;
			return ( (CDataWideStr)data ).Data;
		}

		public Vector3 GetVector( string key , Vector3 v3Default )
		{
			IDataUnit data = GetItem( key );
			if( null == data || data.GetUnitType() != (int)emUnitType.UNIT_TYPE_VECTOR ) return v3Default;
			return ((CDataVector)data).Data;
		}

		public Quaternion GetQuaternion( string key , Quaternion qtDefault )
		{
			IDataUnit data = GetItem( key );
			if( null == data || data.GetUnitType() != (int)emUnitType.UNIT_TYPE_QUATERNION ) return qtDefault;
			return ((CDataQuaternion)data).Data;
		}
		
		/// <summary>
		/// Keys that are only in lhs, and pairs whose unit Lerp returns null, are dropped. The rate
		/// passed is 1 - fStep, so fStep weights lhs: doubles 10 in lhs and 20 in rhs at fStep 0.25
		/// give 10*0.25 + 20*0.75 = 17.5.
		/// </summary>
		public static CDataProperty Lerp( CDataProperty lhs , CDataProperty rhs , float fStep )
		{//线性插值
			CDataProperty result = new CDataProperty();
			
			foreach( KeyValuePair<string, IDataUnit> kv in lhs.m_mapData ) {
				string key = kv.Key;
				IDataUnit val = kv.Value;
				IDataUnit otherVal = rhs.GetItem( key );
				IDataUnit realVal = otherVal == null ? null : val.Lerp( otherVal, 1.0f - fStep ) ;
				if( realVal == null ) continue;
				
				result.m_mapData[ key ] = realVal;
			}
			return result;
		}
		
		public void SerialToXml( XmlDocument document , ref XmlElement element )
		{
			Dictionary< string, IDataUnit >.Enumerator it = m_mapData.GetEnumerator();
			while( it.MoveNext() ) {
				string key = it.Current.Key;
				IDataUnit val = it.Current.Value;
				
				// Nodes follow dictionary enumeration order. Each unit adds its own value
				// attributes after name and type are set.
				XmlElement subElement = document.CreateElement( "node" );
				element.AppendChild( subElement );
				subElement.SetAttribute( "name", key );
				subElement.SetAttribute( "type", val.GetUnitType().ToString() );
				
				val.SerialToXml( ref subElement );
			}
		}
		
		public void DeserialFromXml( XmlElement element )
		{
			// Clears first, so a null or childless element leaves the map empty. Entries loaded
			// here bypass the listeners.
			Clear();
			XmlNodeList childNodes = element != null ? element.ChildNodes : null;
			if( childNodes == null || childNodes.Count == 0 ) return;

			for( int i=0; i<childNodes.Count; i++ ) {
				// Every child must be an element node; otherwise the direct cast throws
				// InvalidCastException.
				XmlElement node = ( XmlElement )childNodes[ i ];
				int unitType = CMiscHelp.GetXmlElemInt( node, "type", -1 );
				string strNodeKey = node.GetAttribute( "name" );
				// A type of -1, the default passed to the reader, skips the node. An unknown type
				// code is skipped below when CreateUnitByType returns null.
				if( unitType == -1 || strNodeKey == null ) continue;
				
				IDataUnit newData = CDataArray.CreateUnitByType( unitType );
				if( newData == null ) continue;
				
				newData.DeserialFromXml( node );
				m_mapData[ strNodeKey ] = newData;
			}
		}
		
		public void AddOrg( string key, IDataUnit var )
		{
			// The before listener sees the new unit while the old value is still in the map. The
			// end listener runs after the write.
			BeforeChange( key, var );
			m_mapData[ key ] = var;
			EndChange( key );
		}
		
		// 添加一个属性
		public void Add( string key, int value )
		{
			// This and every Add overload below wrap the value in the matching unit type and
			// follow AddOrg's before, write, end sequence. An existing key of any type is
			// replaced.
			CDataInt var = new CDataInt();
			var.Data = value;

			BeforeChange( key, var );
			m_mapData[ key ] = var;
			EndChange( key );
		}
		
		public void Add( string key, float value )
		{
			CDataFloat var = new CDataFloat();
			var.Data = value;
			
			BeforeChange( key, var );
			m_mapData[ key ] = var;
			EndChange( key );
		}
		
		public void Add( string key, string value )
		{
			CDataWideStr var = new CDataWideStr();
			var.Data = value;
			
			BeforeChange( key, var );
			m_mapData[ key ] = var;
			EndChange( key );
		}
		
		public void Add( string key, short value )
		{
			CDataShort var = new CDataShort();
			var.Data = value;
			
			BeforeChange( key, var );
			m_mapData[ key ] = var;
			EndChange( key );
		}
		
		public void Add( string key, Vector3 value )
		{
			CDataVector var = new CDataVector();
			var.Data = value;
			
			BeforeChange( key, var );
			m_mapData[ key ] = var;
			EndChange( key );
		}
		
		public void Add( string key, Quaternion value )
		{
			CDataQuaternion var = new CDataQuaternion();
			var.Data = value;
			
			BeforeChange( key, var );
			m_mapData[ key ] = var;
			EndChange( key );
		}
		
		
		public void Add( string key, long value )
		{
			CDataLong var = new CDataLong();
			var.Data = value;
			
			BeforeChange( key, var );
			m_mapData[ key ] = var;
			EndChange( key );
		}
		
		public void Add( string key, double value )
		{
			CDataDouble var = new CDataDouble();
			var.Data = value;
			
			BeforeChange( key, var );
			m_mapData[ key ] = var;
			EndChange( key );
		}

		private void BeforeChange( string key, IDataUnit newData )
		{
			if( m_delegateBefore != null ) m_delegateBefore( key, newData );
		}
		
		private void EndChange( string key )
		{
			if( m_delegateEnd != null ) m_delegateEnd( key );
		}
	}
}
