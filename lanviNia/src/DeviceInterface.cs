/*
 * Turns the raw data events of discovered devices into typed measurement events. Base-class
 * forwarding raises onData, whose chain includes OnData here, and OnData sends id 31 to distance
 * handling and id 40 to temperature handling. Any other id goes back to the remaining onData
 * listeners with time and date added. Distance and temperature values are converted, given default
 * parameters and passed to onDistance or onTemperature. A distance is then also typed out as
 * keystrokes when both send-key flags are set.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Windows.Forms;

namespace lanviNia
{
	/// <summary>
	/// Description of Device.
	/// </summary>
	public class DeviceInterface : DeviceDiscover
	{
		/// <summary>
		/// When this is null, distance readings are dropped and no keys are sent for them.
		/// </summary>
		public DoubleDataEventHandler onDistance = null;
		public DoubleDataEventHandler onTemperature = null;

		private StringResources resources;
		
		/// <summary>
		/// Both flags must be true for a distance to be typed as keys; both start true.
		/// </summary>
		private bool _canSendKey = true;
		private bool _enableSendKey = true;

		public DeviceInterface( StringResources resources ) : base( resources )
		{
			this.resources = resources;
			
			// Init Eventhandler
			onData += new DataEventHandler( OnData );
		}

		// *****************************************
		// Abort running threads
		// *****************************************
		public void Abort()
		{
			base.Abort();
		}

		// *****************************************
		// Event: Using not overridden OnReceive function
		// *****************************************
		public void OnData( object sender, DataEventArgs e )
		{
			// Check for special event receive
			if( e.Id == 31 )		{ InvokeDistance( sender, e ); }
			else if( e.Id == 40 )	{ InvokeTemperature( sender, e ); }
			else						{ InvokeData( sender, e ); }
		}
		
		// *****************************************
		// Invoke distance event
		// *****************************************
		private void InvokeDistance( object sender, DataEventArgs e )
		{
			// The whole step, including the key send, is skipped when no one listens for
			// distances.
			if( onDistance != null ) 
			{
				DoubleDataEventArgs doubleArgs = new DoubleDataEventArgs( e );
				// Example: unit "00" with value 1234 gives 123.4, and unit "05" leaves the value
				// as it is; the "device_value" entry below is taken after this conversion.
				doubleArgs.Value = convertValueToCm( doubleArgs.Value, doubleArgs.Unit );
				if( !doubleArgs.Param.ContainsKey( "device_value" ) )	{ doubleArgs.Param.Add( "device_value", Convert.ToString( doubleArgs.Value ) ); }
				if( !doubleArgs.Param.ContainsKey( "time" ) )		{ doubleArgs.Param.Add( "time", lordaTia.SystemSettings.Time ); }
				if( !doubleArgs.Param.ContainsKey( "date" ) )		{ doubleArgs.Param.Add( "date", lordaTia.SystemSettings.Date); }
				if( !doubleArgs.Param.ContainsKey( "unit" ) )		{ doubleArgs.Param.Add( "unit", resources.UNIT_METER ); }
				
				onDistance( sender, doubleArgs );
				
				// Runs after the listeners return, with the same parameter dictionary they
				// received.
				InvokeKeySend( doubleArgs.Value, doubleArgs.Param );
			}
		}
		
		// *****************************************
		// Convert input value by device unit
		// *****************************************
		private double convertValueToCm( double value, string unit )
		{
			// Each unit code matches at most one test; a code with no test, such as "08", or a
			// null unit leaves the result at -1.
			double distance = -1;
			
			if( unit == "00" )	{ distance = value / 10; }
			if( unit == "01" )	{ distance = value / 3.2808; }
			if( unit == "02" )	{ distance = value * 0.254; }
			if( unit == "03" )	{ distance = value * 0.0254; }
			if( unit == "04" )	{ distance = value / 10; }
			if( unit == "05" )	{ distance = value; }
			if( unit == "06" )	{ distance = value / 100; }
			if( unit == "07" )	{ distance = value * 0.09144; }
			if( unit == "09" )	{ distance = value / 303.12; }
			
			return distance;
		}
		
		// *****************************************
		// Invoke temperature event
		// *****************************************
		private void InvokeTemperature( object sender, DataEventArgs e )
		{
			if( onTemperature != null ) 
			{
				DoubleDataEventArgs doubleArgs = new DoubleDataEventArgs( e );
				// Example: a raw 235 becomes 23.5; no keys are sent for temperatures.
				doubleArgs.Value = ( doubleArgs.Value / 10 );
				if( !doubleArgs.Param.ContainsKey( "device_value" ) )	{ doubleArgs.Param.Add( "device_value", Convert.ToString( doubleArgs.Value ) ); }
				if( !doubleArgs.Param.ContainsKey( "time" ) )		{ doubleArgs.Param.Add( "time", lordaTia.SystemSettings.Time ); }
				if( !doubleArgs.Param.ContainsKey( "date" ) )		{ doubleArgs.Param.Add( "date", lordaTia.SystemSettings.Date ); }
				if( !doubleArgs.Param.ContainsKey( "unit" ) )		{ doubleArgs.Param.Add( "unit", resources.UNIT_DEGREE ); }

				onTemperature( sender, doubleArgs );			
			}
		}		
		
		// *****************************************
		// Invoke data event
		// *****************************************
		private void InvokeData( object sender, DataEventArgs e )
		{
			if( onData != null ) 
			{
				DataEventArgs dataArgs = new DataEventArgs( e );
				if( !dataArgs.Param.ContainsKey( "time" ) ) { dataArgs.Param.Add( "time", lordaTia.SystemSettings.Time ); }
				if( !dataArgs.Param.ContainsKey( "date" ) ) { dataArgs.Param.Add( "date", lordaTia.SystemSettings.Date ); }
				// This calls the delegate chain that called OnData, without OnData itself, so any
				// other listener added to onData gets both the raw call and this copy.
				DataEventHandler listeners = onData - new DataEventHandler( OnData );
				// OnData has to be taken out because calling onData whole would reach OnData
				// again, which would route this copy back here without end.
				if( listeners != null ) { listeners( sender, dataArgs ); }
			}
		}

		// *****************************************
		// Invoke key send event
		// *****************************************
		private void InvokeKeySend( double value, Dictionary<string, string> param )
		{
			// The configuration is built from the send-key settings again on every distance
			// reading, so a changed layout applies from the next reading on.
			KeySendConfiguration config = new KeySendConfiguration();
			
			// Add default parameters, if not set
			// The caller's dictionary is filled in place, so the key is also visible to the event
			// listeners.
			if( !param.ContainsKey( "device_value" ) ) { param.Add( "device_value", Convert.ToString( value ) ); }
			if( CanSendKey && EnableSendKey ) { new KeySendItem( config, param ).Send(); }
		}
		
		public bool CanSendKey
		{
			get{ return _canSendKey; }
			set{ _canSendKey = value; }
		}
		
		public bool EnableSendKey
		{
			get{ return _enableSendKey; }
			set{ _enableSendKey = value; }
		}
	}
}
