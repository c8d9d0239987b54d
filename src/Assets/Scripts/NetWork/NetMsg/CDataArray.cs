/*
 * Holds an ordered list of typed data units that messages are built from and read back. Push
 * appends a unit matching the argument type. Each getter reads by index and returns the caller's
 * default when the index is out of range or the type differs. ToStream writes a short count, then
 * a type byte plus the unit's bytes for each item, and ParseFromStream reads that layout back.
 * Flush hands the array to the PVE manager or sends it over the network.
 */
namespace ZaldaDor
{
	using ZaldaDor.Logic;
	using ZaldaDor.Net;
	using System.Collections;
	using UnityEngine;
	
	public class CDataArray
	{
		private ArrayList m_dataList = new ArrayList();
		
		public CDataArray()
		{
		}

		public int GetCount()
		{
			return m_dataList.Count;
		}
		
		public void Clear()
		{
			for( int i=0; i<m_dataList.Count; i++ ) {
				m_dataList[ i ] = null;
			}
			m_dataList.Clear();
		}
		
		public int GetUnitType( int nIndex )
		{
			if( 0 > nIndex || GetCount() <= nIndex ) return ( int )emUnitType.UNIT_TYPE_INVALID;
			return ( ( IDataUnit )m_dataList[ nIndex ] ).GetUnitType();
		}

		public IDataUnit GetItem( int nIndex )
		{
			if( 0 > nIndex || GetCount() <= nIndex ) return null;
			return ( IDataUnit )m_dataList[ nIndex ];
		}
		
		/// <summary>
		/// Maps a type code to a new empty unit of that class. Any unlisted code returns null:
		/// ParseFromStream then fails, and XML loading skips the node.
		/// </summary>
		static public IDataUnit CreateUnitByType( int unitType )
		{
			IDataUnit newUnit = null;
			if( ( int )emUnitType.UNIT_TYPE_BYTE == unitType ) {
				newUnit = new CDataByte();
			} else if( ( int )emUnitType.UNIT_TYPE_WORD == unitType ) {
				newUnit = new CDataShort();
			} else if( ( int )emUnitType.UNIT_TYPE_DWORD == unitType ) {
				newUnit = new CDataInt();
			} else if( ( int )emUnitType.UNIT_TYPE_FLOAT == unitType ) {
				newUnit = new CDataFloat();
			} else if( ( int )emUnitType.UNIT_TYPE_WIDESTR == unitType ) {
				newUnit = new CDataWideStr();
			} else if( ( int )emUnitType.UNIT_TYPE_LONG == unitType ) {
				newUnit = new CDataLong();
			} else if( ( int )emUnitType.UNIT_TYPE_DOUBLE == unitType ) {
				newUnit = new CDataDouble();
			} else if( ( int )emUnitType.UNIT_TYPE_STRING == unitType ) {
                newUnit = new CDataString();
			} else if( ( int )emUnitType.UNIT_TYPE_VECTOR == unitType ) {
				newUnit = new CDataVector();
			} else if( ( int )emUnitType.UNIT_TYPE_QUATERNION == unitType ) {
				newUnit = new CDataQuaternion();
			}
			return newUnit;
		}

		// 从byte数组解析数据，用于网络传输
		public bool ParseFromStream( byte[] bytesIn , int nStartIndex , int nParseLen )
		{
			if( null == bytesIn ) return false;
			// At least two bytes must follow nStartIndex for the leading short. With a 10-byte
			// buffer the last accepted start is 8.
			if( 0 > nStartIndex || bytesIn.Length - 2 < nStartIndex ) return false;
			// nParseLen is an absolute end offset into bytesIn, not a length counted from
			// nStartIndex. It is capped at the buffer length.
			int nEnd = nParseLen < bytesIn.Length ? nParseLen : bytesIn.Length;
			int nPos = nStartIndex;
			short nType = 0;
			Help.Pop( bytesIn, ref nPos, ref nType );
			while( nPos < nEnd )
			{
				// Each item is one type byte followed by that unit's own bytes, so a double item
				// takes 1 + 8 = 9 bytes. An unknown type or a short read returns false and leaves
				// the items already parsed in the list.
				int t = (int)bytesIn[ nPos++ ]; // 类型
				IDataUnit newCellData = CreateUnitByType( t );
				if( null == newCellData ) return false;
				
				if( !newCellData.FromStream( bytesIn, ref nPos ) ) return false;
				m_dataList.Add( newCellData );
			}
			return true;
		}
		
		// 转换为byte方式，用于传输
		public bool ToStream( ref BetterList<byte> buffOut )
		{
			// The count is cast to short, so more than 32767 items would wrap negative.
			Help.Push( ref buffOut, ( short )GetCount() );
			foreach( IDataUnit cell in m_dataList ) {
				byte b = ( byte )cell.GetUnitType();
				Help.Push( ref buffOut, b );
				// This method returns true whatever each unit's ToStream reports.
				cell.ToStream( ref buffOut );
			}
			return true;
		}
		
		public void Push( byte val )
		{
			CDataByte ub = new CDataByte();
			ub.Data = val;
			m_dataList.Add( ub );
		}
		
		public void Push( short val )
		{
			CDataShort sh = new CDataShort();
			sh.Data = val;
			m_dataList.Add( sh );
		}
		
		public void Push( int val )
		{
			CDataInt dw = new CDataInt();
			dw.Data = val;
			m_dataList.Add( dw );
		}
		
		public void Push( float val )
		{
			CDataFloat fl = new CDataFloat();
			fl.Data = val;
			m_dataList.Add( fl );
		}
		
		public void Push( byte[] val )
		{
			// A byte array is stored as CDataString, while a C# string becomes CDataWideStr. They
			// are read back through separate getters, GetString and GetWideStr.
			CDataString str = new CDataString();
			str.Data = val;
			m_dataList.Add( str );
		}
		
		public void Push( string val )
		{
			CDataWideStr ws = new CDataWideStr();
			ws.Data = val;
			m_dataList.Add( ws );
		}
		
		public void Push( long val )
		{
			CDataLong lg = new CDataLong();
			lg.Data = val;
			m_dataList.Add( lg );
		}
		
		public void Push( double val )
		{
			CDataDouble db = new CDataDouble();
			db.Data = val;
			m_dataList.Add( db );
		}
		
		public void Push( Vector3 val )
		{
			CDataVector v = new CDataVector();
			v.Data = val;
			m_dataList.Add( v );
		}
		
		public void Push( Quaternion val )
		{
			CDataQuaternion qua = new CDataQuaternion();
			qua.Data = val;
			m_dataList.Add( qua );
		}
		
		public byte GetByte( int nIndex , byte defaultVal )
		{
			// The range check comes before the type check, so a bad index never touches the list.
			// A value pushed as byte is not returned by GetInt or any other getter.
			if( 0 > nIndex || GetCount() <= nIndex || ( ( IDataUnit )m_dataList[ nIndex ] ).GetUnitType() != ( int )emUnitType.UNIT_TYPE_BYTE ) return defaultVal;
			return ( (CDataByte) m_dataList[ nIndex ] ).Data;
		}

		public short GetShort( int nIndex , short defaultVal )
		{
			if( 0 > nIndex || GetCount() <= nIndex || ( ( IDataUnit )m_dataList[ nIndex ] ).GetUnitType() != ( int )emUnitType.UNIT_TYPE_WORD ) return defaultVal;
			return ( (CDataShort) m_dataList[ nIndex ] ).Data;
		}

		public int GetInt( int nIndex = 0 , int defaultVal = 0 )
		{
			// Both parameters are optional: GetInt() reads the first item and returns 0 if it is
			// missing or not an int.
			if( 0 > nIndex || GetCount() <= nIndex || ( ( IDataUnit )m_dataList[ nIndex ] ).GetUnitType() != ( int )emUnitType.UNIT_TYPE_DWORD ) return defaultVal;
			return ( (CDataInt) m_dataList[ nIndex ] ).Data;
		}

		public float GetFloat( int nIndex , float defaultVal )
		{
			if( 0 > nIndex || GetCount() <= nIndex || ( ( IDataUnit )m_dataList[ nIndex ] ).GetUnitType() != ( int )emUnitType.UNIT_TYPE_FLOAT ) return defaultVal;
			return ( (CDataFloat) m_dataList[ nIndex ] ).Data;
		}

		public long GetLong( int nIndex , long defaultVal = 0 )
		{
			if( 0 > nIndex || GetCount() <= nIndex || ( ( IDataUnit )m_dataList[ nIndex ] ).GetUnitType() != ( int )emUnitType.UNIT_TYPE_LONG ) return defaultVal;
			return ( (CDataLong) m_dataList[ nIndex ] ).Data;
		}

		public byte[] GetString( int nIndex , byte[] defaultVal )
		{
			if( 0 > nIndex || GetCount() <= nIndex || ( ( IDataUnit )m_dataList[ nIndex ] ).GetUnitType() != ( int )emUnitType.UNIT_TYPE_STRING ) return defaultVal;
			return ( (CDataString) m_dataList[ nIndex ] ).Data;
		}
		
		public string GetWideStr( int nIndex , string defaultVal = "" )
		{
			if( 0 > nIndex || GetCount() <= nIndex || ( ( IDataUnit )m_dataList[ nIndex ] ).GetUnitType() != ( int )emUnitType.UNIT_TYPE_WIDESTR ) return defaultVal;
			return ( (CDataWideStr) m_dataList[ nIndex ] ).Data;
		}
		
		public double GetDouble( int nIndex , double dDefault )
		{
			if( 0 > nIndex || GetCount() <= nIndex || ( ( IDataUnit )m_dataList[ nIndex ] ).GetUnitType() != ( int )emUnitType.UNIT_TYPE_DOUBLE ) return dDefault;
			return ( (CDataDouble) m_dataList[ nIndex ] ).Data;
		}
		
		public Vector3 GetVector( int nIndex , Vector3 defaultVal )
		{
			if( 0 > nIndex || GetCount() <= nIndex || ( ( IDataUnit )m_dataList[ nIndex ] ).GetUnitType() != ( int )emUnitType.UNIT_TYPE_VECTOR ) return defaultVal;
			return ( ( CDataVector ) m_dataList[ nIndex ] ).Data;	
		}
		
		public Quaternion GetQuaternion( int nIndex , Quaternion defaultVal )
		{
			if( 0 > nIndex || GetCount() <= nIndex || ( ( IDataUnit )m_dataList[ nIndex ] ).GetUnitType() != ( int )emUnitType.UNIT_TYPE_QUATERNION ) return defaultVal;
			return ( ( CDataQuaternion ) m_dataList[ nIndex ] ).Data;	
		}

		// 把数据发送给服务器
		public void Flush()
		{
			CPveManager mgrPve = CPveManager.GetInstance();
			// AsSimulatorMsg is only called in PVE mode. If PVE is off, or that call returns
			// false, the array goes to SendCustomMsg.
			if( mgrPve.IsPveMode() == false || mgrPve.AsSimulatorMsg( this ) == false ) {
				CRoot.GetInstance().GetNetControl().SendCustomMsg( this );
			}
		}
	}
}
