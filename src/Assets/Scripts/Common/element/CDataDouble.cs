/*
 * Wraps one double as a data unit. It can blend with another unit of the same type, write and read
 * itself as an XML "value" attribute, and move through a byte buffer as eight raw bytes.
 */
namespace ZaldaDor
{
	using ZaldaDor.Framework.Misc;
	using System;
	using System.Xml;
	
	public class CDataDouble : IDataUnit
	{
		public double Data { get; set;}
		public CDataDouble()
		{
		}
		
		public override IDataUnit Lerp( IDataUnit other , float fOtherRate )
		{
			if( other == null ) return null;
			if( other.GetUnitType() != GetUnitType() ) return null;
			
			CDataDouble otherData = ( CDataDouble )other;
			
			CDataDouble lhs = new CDataDouble();
			// The result is weighted toward other by fOtherRate: 10 and 20 at rate 0.25 give
			// 10*0.75 + 20*0.25 = 12.5.
			lhs.Data = this.Data * ( 1 - fOtherRate ) + otherData.Data * fOtherRate;
			return lhs;
		}
		
		public override void SerialToXml( ref XmlElement element )
		{
			element.SetAttribute("value", Data.ToString() );
		}

		public override void DeserialFromXml( XmlElement element )
		{
			Data = CMiscHelp.GetXmlElemDouble( element, "value", 0.0f );
		}
		
		public override int GetUnitType()
		{
			return ( int )emUnitType.UNIT_TYPE_DOUBLE;
		}

		public override int GetBytesSize()
		{
			int nSize = 8;
			return ( nSize );
		}

		public override bool FromStream( byte[] buffer , ref int nStartIndex )
		{
			if( buffer == null ) return false;
			// Rejects any start that leaves fewer than eight bytes. For a 10-byte buffer the last
			// accepted start is 2.
			if( nStartIndex < 0 || nStartIndex > buffer.Length - 8 ) return false;
			
			Data = BitConverter.ToDouble( buffer , nStartIndex );
			nStartIndex += 8;
			
			return true;
		}
		
		public override bool ToStream( ref BetterList<byte> buffer )
		{
			double v = Data;
			// BitConverter uses the machine's byte order, the same order FromStream reads back.
			byte[] arrayBytes = BitConverter.GetBytes( v );
			foreach( byte b in arrayBytes ) {
				buffer.Add ( b );
			}
			
			return true;
		}

		public override string ToWString()
		{
			return "[double]:" + Data;
		}

		public override string GetStringData()
		{
			return Data.ToString();
		}
	}
}
