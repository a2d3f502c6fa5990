/*
 * Carries one parsed item: a numeric id, its values and a unit, with properties that test the id
 * against fixed sets. Id 13 counts as both identification and device type.
 */
using System;

namespace lanviNia
{
	/// <summary>
	/// Description of WIItem.
	/// </summary>
	public class WIItem
	{
		private Object[] _value;
		private int _id;
		private string _unit;
		
		// *****************************************
		// WIItem properties
		// *****************************************
		public int Id
		{
			get{ return _id; }
			set{ _id = value; }
		}
		
		public Object[] Value
		{
			get{ return _value; }
			set{ _value = value; }
		}
		
		public string Unit
		{
			get{ return _unit; }
			set{ _unit = value; }
		}
		
		public bool IsDeviceIdentification
		{
			get{ return (_id == 13); }
		}

		public bool IsDeviceType
		{
			get{ return (Array.IndexOf(new int[]{ 12, 13, 14, 15 }, _id) != -1); }
		}
		
		public bool IsData
		{
			get{ return (Array.IndexOf(new int[]{ 31, 40 }, _id) != -1); }
		}

		public bool IsKeyCode
		{
			get{ return (Array.IndexOf(new int[]{ 5000, 5001 }, _id) != -1); }
		}
		
		// *****************************************
		// WIItem constructors
		// *****************************************
		public WIItem()
		{
			// -1 marks an item that the discovery code skips.
			Id = -1;
			Value = null;
		}
		
		public WIItem( int id )
		{
			Id = id;
			Value = null;
		}
		
		public WIItem( int id, Object[] value )
		{
			Id = id;
			Value = value;
		}		
	}
}
