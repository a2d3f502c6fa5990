/*
 * Describes the text typed for a reading as an ordered list of items. A descriptor item uses its
 * value as a key into the reading's parameter dictionary, and a button item adds its value as
 * literal text. Items of any other type add nothing. ToString joins the results in list order.
 */
using System;
using System.Collections.Generic;

namespace lanviNia
{
	/// <summary>
	/// Description of KeySendConfigurationItem.
	/// </summary>
	public class KeySendConfigurationItem
	{
		public const int KS_DESCRIPTOR = 1;
		public const int KS_BUTTON = 2;
		
		private int _type;
		private string _value;
		
		// *****************************************
		// KeySendConfigurationItem Properties
		// *****************************************
		public int Type
		{
			get { return _type; }
			set { _type = value; }
		}
		
		public string Value
		{
			get { return _value; }
			set { _value = value; }
		}
		
		// *****************************************
		// KeySendConfigurationItem Constructors
		// *****************************************
		public KeySendConfigurationItem( int type, string value )
		{
			_type = type;
			_value = value;
		}
	}

	/// <summary>
	/// Description of KeySendConfiguration.
	/// </summary>
	public class KeySendConfiguration
	{
		private List<KeySendConfigurationItem> _items;
		
		// *****************************************
		// Properties
		// *****************************************
		public List<KeySendConfigurationItem> Items
		{
			get { return _items; }
			set { _items = value; }
		}

		public KeySendConfiguration()
		{
			_items = new List<KeySendConfigurationItem>();
			// With no send-key section or no layout, the list stays empty and ToString returns an
			// empty string.
			lordaTia.SendKeySection sendKeySection = lordaTia.Settings.SendKey;
			lordaTia.SendKeyLayout layout = sendKeySection != null ? sendKeySection.Layout : null;
			if( layout != null )
			{
				for( int i = 0; i < layout.Keys.Count; i++ )
					{ _items.Add( new KeySendConfigurationItem( layout.Keys[ i ].Type, layout.Keys[ i ].Value ) ); }
			}
		}
		
		public KeySendConfiguration( List<KeySendConfigurationItem> items )
		{
			_items = items;
		}

		public String ToString( Dictionary<string, string> param )
		{
			String s = "";
			for( int i = 0; i < _items.Count; i++ )
			{
				switch( _items[ i ].Type )
				{
					// Throws KeyNotFoundException if the dictionary has no entry for this key; for
					// example, descriptor "device_value" then button "{ENTER}" with device_value
					// "123.4" give "123.4{ENTER}".
					case KeySendConfigurationItem.KS_DESCRIPTOR:	{ s += param[ _items[ i ].Value ]; break; }
					case KeySendConfigurationItem.KS_BUTTON:		{ s += _items[ i ].Value; break; }
					default: { break; }
				}
			}
			return s;
		}
	}
}
