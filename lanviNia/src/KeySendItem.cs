/*
 * Pairs a key-send configuration with one reading's parameters and types the rendered text into
 * the focused window through SendKeys.SendWait, which waits until the keys are processed.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows.Forms;

namespace lanviNia
{
	/// <summary>
	/// Description of KeySend.
	/// </summary>
	public class KeySendItem
	{
		private KeySendConfiguration _config;
		private Dictionary<string, string> _param;
		
		// *****************************************
		// KeySendItem Properties
		// *****************************************
		public KeySendConfiguration Config
		{
			get { return _config; }
		}
		
		public Dictionary<string, string> Param
		{
			get { return _param; }
		}

		// *****************************************
		// KeySendItem Constructor
		// *****************************************
		public KeySendItem( KeySendConfiguration config, Dictionary<string, string> param )
		{
			_config = config;
			_param = param;
		}
		
		// *****************************************
		// KeySendItem Send functions
		// *****************************************
		public void Send()
		{
			// Rendering sits outside the try, so a descriptor key missing from the parameters
			// throws to the caller instead of being logged.
			String send = _config.ToString( _param );
			try
			{
				// @see: http://www.codeproject.com/cs/miscctrl/CsSendKeys.asp
				// @see: http://www.microsoft.com/technet/community/en-us/scriptcenter/scripting_tips/default.aspx?scripttipid=tip74
				SendKeys.SendWait( send );
			}
			catch( Exception e ) 
			{
				// A failure to send is logged and not rethrown.
				if( lordaTia.Logger.IsErrorEnabled )
					{ lordaTia.Logger.L.Error( "Could not send key(s) with '" + send + "'!", e ); }
			}
		}
	}
}
