using System;
using System.Collections.Generic;
using System.Threading;
using System.IO.Ports;

namespace lanviNia
{
	/// <summary>
	/// Description of DeviceDiscover.
	/// </summary>
	public class DeviceDiscover
	{
		private DeviceList devices;
		private Thread discoverThread;
		private DeviceSendThread sendThread;
		private StringResources resources;
		private bool deviceFound;

		// Events for Discover
		public DiscoverEventHandler onIdentification = null;
		/// <summary>
		/// Raised from the thread of each device, not from the discover thread.
		/// </summary>
		public DiscoverEventHandler onVerification = null;		
		public DiscoverEventHandler onDiscover = null;
		/// <summary>
		/// The begin and end events are raised on the discover thread, not the UI thread.
		/// </summary>
		public EventHandler onBeginDiscover = null;
		public EventHandler onEndDiscover = null;
		public MonitorEventHandler onMonitor = null;
		public MessageEventHandler onMessage = null;
		public DataEventHandler onData = null;
		public KeyPressedEventHandler onKeyPressed = null;
		
		// *****************************************
		// Device Discover Constructor
		// *****************************************
		public DeviceDiscover( StringResources resources )
		{
			this.resources = resources;
			
			// Init Eventhandler
			onBeginDiscover += new EventHandler( OnBeginDiscover );
			onEndDiscover	+= new EventHandler( OnEndDiscover );
			onDiscover		+= new DiscoverEventHandler( OnDiscover );
			onMessage		+= new MessageEventHandler( OnMessage );
			onData			+= new DataEventHandler( OnData );
			onKeyPressed	+= new KeyPressedEventHandler( OnKeyPressed );
		}

		// *****************************************
		// Event: Using not overridden OnBeginDiscover function
		// *****************************************
		public void OnBeginDiscover( Object sender, EventArgs e )
		{
		}
		
		// *****************************************
		// Event: Using not overridden OnEndDiscover function
		// *****************************************
		public void OnEndDiscover( Object sender, EventArgs e )
		{
		}

		// *****************************************
		// Event: Using not overridden OnDiscover function
		// *****************************************
		public void OnDiscover( Object sender, EventArgs e )
		{
		}

		// *****************************************
		// Event: OnDeviceMonitor (from DeviceItem thread class)
		// *****************************************
		public void OnDeviceMonitor( Object sender, MonitorEventArgs e )
		{
			// Invoke monitor
			if( onMonitor != null ) 
				{ onMonitor( sender, e ); }
		}
		
		// *****************************************
		// Event: Using not overridden OnData function
		// *****************************************
		public void OnData( Object sender, DataEventArgs e )
		{
		}
		
		// *****************************************
		// Event: OnDeviceData (from DeviceItem thread class)
		// *****************************************
		public void OnDeviceData( Object sender, DataEventArgs e )
		{
			// Invoke data
			if( onData != null ) 
				{ onData( sender, e ); }
		}

		// *****************************************
		// Event: OnKeyPressed (from DeviceItem thread class)
		// *****************************************
		public void OnDeviceKeyPressed( Object sender, KeyPressedEventArgs e )
		{
			// Invoke KeyPressed
			if( onKeyPressed != null ) 
				{ onKeyPressed( sender, e ); }
		}		

		// *****************************************
		// Event: Using not overridden OnKeyPressed function
		// *****************************************
		public void OnKeyPressed( Object sender, KeyPressedEventArgs e )
		{
		}
		
		// *****************************************
		// Event: Using not overriden OnMessage function
		// *****************************************
		public void OnMessage( Object sender, MessageEventArgs e )
		{
			// SUCCESS and COMMAND messages are not logged.
			switch( e.Type )
			{
				case MessageEventArgs.MessageEventType.MESSAGE:
				case MessageEventArgs.MessageEventType.STATUS:
				{
					if( lordaTia.Logger.IsInfoEnabled )
						{ lordaTia.Logger.L.Info( e.Port + " " + e.Value ); }
					break;
				}
				case MessageEventArgs.MessageEventType.SUCCESS:
				case MessageEventArgs.MessageEventType.COMMAND: 
				{
					break;
				}
				case MessageEventArgs.MessageEventType.ERROR:
				{
					if( lordaTia.Logger.IsErrorEnabled )
						{ lordaTia.Logger.L.Error( e.Port + " " + e.Value ); }
					break;
				}
			}
		}

		// *****************************************
		// Event: OnMessage (from DeviceItem thread class)
		// *****************************************
		public void OnDeviceMessage( Object sender, MessageEventArgs e )
		{
			if( onMessage != null ) 
				{ onMessage( sender, e ); }
		}
		
		// *****************************************
		// Event: Using not overridden OnIdentification function
		// *****************************************
		public void OnIdentification( Object sender, DiscoverEventArgs e )
		{
		}
		
		// *****************************************
		// Event: OnDeviceVerification (from DeviceItem thread class)
		// *****************************************
		public void OnDeviceVerification( Object sender, DiscoverEventArgs e )
		{
			if( onVerification != null ) 
				{ onVerification( sender, e ); }
		}

		// *****************************************
		// Device management functions
		// *****************************************
		public DeviceItem Device( string port )
		{
			// This throws a NullReferenceException before the first Discover, because the device
			// list is only created there.
			return devices.Device( port );
		}
		
		public void EnableDevice( string port, bool enabled )
		{
			DeviceItem item = Device( port );
			if( item != null ) { item.Enabled = enabled; }
		}		
		
		public void ConfigDevice( string port )
		{
			DeviceItem item = Device( port );
			if( item != null ) { item.Config(); }
		}

		public void AutoConnectDevice( string port, bool enabled )
		{
			DeviceItem item = Device( port );
			if( item != null ) { item.AutoConnect = enabled; }
		}
		
		public string[] PortNames
		{
			// Returns an empty array until a discovery has run.
			get{ return ( devices != null ? devices.PortNames : new string[]{} ); } 
		}

		// *****************************************
		// Serial port discover events
		// *****************************************
		private void OnSerialDataReceived( Object sender, SerialDataReceivedEventArgs e )
		{
			// Runs on a serial port thread, so exceptions are caught here and reported as
			// messages.
			try
			{
				// Initial setup of sender and portname
				SerialPort p = (SerialPort)sender;
				// Blocks until a newline arrives or the read timeout elapses; a timeout ends in
				// the catch below.
				String data = p.ReadLine();

				// Split incomeing data
				WIItem[] items = DeviceParse.ParseData( data );
				foreach( WIItem item in items )
				{
					// Check for device identification
					if( item.Id != -1 )
					{
						// Get device for current port
						DeviceItem device = devices.Device( p.PortName );
						// The first valid item from a port creates the device; later items only
						// add to it when they identify it.
						if( device == null )
						{
							// Add device at port
							device = new DeviceItem( p, resources );
							device.onMonitor += new MonitorEventHandler( OnDeviceMonitor );
							device.onData += new DataEventHandler( OnDeviceData );
							device.onKeyPressed += new KeyPressedEventHandler( OnDeviceKeyPressed );
							device.onMessage += new MessageEventHandler( OnDeviceMessage );
							device.onVerification += new DiscoverEventHandler( OnDeviceVerification );
							devices.Add( device );

							// Add current data item
							if( item.IsDeviceType ) { device.Add( item ); }
						}
						
						// Find device id of known devices
						if( item.IsDeviceIdentification )
						{
							// Remove event handler
							p.DataReceived -= new System.IO.Ports.SerialDataReceivedEventHandler( OnSerialDataReceived );
							// Unhooked so that, once identified, discovery no longer reads this
							// port; the device handles it after Start.
							p.ErrorReceived -= new System.IO.Ports.SerialErrorReceivedEventHandler( OnSerialErrorReceived );
							p.PinChanged -= new System.IO.Ports.SerialPinChangedEventHandler( OnSerialPinChanged );

							// With stop_search_after_first_laser set, this stops the port loop
							// before the next port.
							deviceFound = true;

							// Invoke DiscoverEvent
							if( onIdentification != null )
								{ onIdentification( sender, new DiscoverEventArgs( p.PortName, (String)item.Value[0], (String)item.Value[1] ) ); }

							if( onMessage != null )
								{ onMessage( this, new MessageEventArgs( p.PortName, MessageEventArgs.MessageEventType.SUCCESS, "Device at port '" + p.PortName + "' identified." ) ); }

							// Start device
							device.Start();
						}
					}
				}
			}
			catch( Exception ex )
			{
				if( onMessage != null )
					{ onMessage( this, new MessageEventArgs( ( sender != null ? ((SerialPort)sender).PortName : "NONE" ), MessageEventArgs.MessageEventType.ERROR, ex.Message ) ); }

				if( lordaTia.Logger.IsErrorEnabled )
					{ lordaTia.Logger.L.Error( "", ex ); }
			}
		}

		private void OnSerialErrorReceived( Object sender, SerialErrorReceivedEventArgs e )
		{
		}
		
		private void OnSerialPinChanged( Object sender, SerialPinChangedEventArgs e )
		{
		}

		// *****************************************
		// DoDiscover( parameter )
		// *****************************************
		private void DoDiscover()
		{
			if( onBeginDiscover != null ) { onBeginDiscover( this, EventArgs.Empty ); }

			// Setup devices ArrayList
			ResetDevices();
			
			// Get stop mode
			bool stopAfterFirstLaser = false;
			try
			{
				// A missing or invalid setting leaves the search running over all ports.
				if( lordaTia.Settings.Base.Base["stop_search_after_first_laser"] != null )
					{ stopAfterFirstLaser = System.Convert.ToBoolean( lordaTia.Settings.Base.Base["stop_search_after_first_laser"].Value ); }
			} catch {}

			try
			{
				// Init serial port properties (with device or default settings)
				try
				{
					// Settings of port
					lordaTia.DeviceSection settings = lordaTia.Settings.Device;
					int baudrate = System.Convert.ToInt32( settings.PortProperties["baudrate"].Value );
					// ToByte throws on values above 255; the result is later cast to the Parity,
					// StopBits and Handshake enums.
					Int16 parity = System.Convert.ToByte( settings.PortProperties["parity"].Value );
					int databits = System.Convert.ToInt16( settings.PortProperties["databits"].Value );
					Int16 stopbits = System.Convert.ToByte( settings.PortProperties["stopbits"].Value );
					Int16 handshake = System.Convert.ToByte( settings.PortProperties["handshake"].Value );
					bool rtsenable = System.Convert.ToBoolean( settings.PortProperties["rtsenable"].Value );
					bool dtrenable = System.Convert.ToBoolean( settings.PortProperties["dtrenable"].Value );
					// ToInt16 limits the timeouts to 32767 ms; a larger value throws and ends the
					// whole discovery.
					int readtimeout = System.Convert.ToInt16( settings.PortProperties["readtimeout"].Value );
					int writetimeout = System.Convert.ToInt16( settings.PortProperties["writetimeout"].Value );
					int waitToSendTimeout = System.Convert.ToInt16( settings.PortProperties["waittosendtimeout"].Value );

					// Ports to parse
					List<string> ports = new List<string>();

					// Preferred ports to discover
					for( int j = 0; j < settings.PortNamesPreferred.Count; j++ )
					{
						ports.Add( settings.PortNamesPreferred[ j ].Name );
					}

					// Available ports to discover (bluetooth fix)
					string[] portNames = lordaTia.SystemSettings.PortNames;
					
					// Check ports for bluetooth (has allready added port numbers)
					bool trailingCharacter = false;
					// Characters that count as digits when checking the last character of a port
					// name.
					List<char> digits = new List<char> { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
					
					for( int index = 0; index < portNames.Length; index++ )
					{
						int l = portNames[ index ].Length;
						// If any name longer than three characters ends in a non-digit, the names
						// that end in a non-digit are treated as having a trailing character.
						if( l > 3 && !digits.Contains( portNames[ index ][ l - 1 ] ) )
						{
							trailingCharacter = true;
							break;
						}
					}

					// Add available ports
					for( int index = ( portNames.Length - 1 ); index >= 0; index-- )
					{
						string name = portNames[ index ];
						// Example: with the flag set, "COM12x" becomes "COM12"; a name that ends
						// in a digit keeps it.
						if( trailingCharacter && !digits.Contains( name[ name.Length - 1 ] ) ) { name = name.Substring( 0, name.Length - 1 ); }
						if( !ports.Contains( name ) )
						{
							ports.Add( name );
						}
					}

					// Loop for each port
					foreach( String portName in ports )
					{
						// Invoke status message
						if( onMessage != null ) { onMessage( this, new MessageEventArgs( portName, MessageEventArgs.MessageEventType.STATUS, "Identify device at port '" + portName + "'." ) ); }
	
						// Stop discovering if a device was already found and the search stops after the first one
						if( deviceFound && stopAfterFirstLaser ) { break; }
						
						// Discover
						lock( doDiscover_lock )
						{
							// Declared outside the try so the catch blocks can close the port; a
							// failure in the constructor leaves it null, and the inner try absorbs
							// that.
							SerialPort p = null;
							try
							{
								// Setup serial port to specific port
								if( lordaTia.Logger.IsDebugEnabled )
									{ lordaTia.Logger.L.Debug( "Discover " + portName + "." ); }
								p = new SerialPort( portName );

								// Add event handler
								p.DataReceived += new SerialDataReceivedEventHandler( OnSerialDataReceived );
								p.ErrorReceived += new SerialErrorReceivedEventHandler( OnSerialErrorReceived );
								p.PinChanged += new SerialPinChangedEventHandler( OnSerialPinChanged );
								
								// Assign port settings
								p.BaudRate = baudrate;
								p.Parity = (Parity)parity;
								p.DataBits = databits;
								p.StopBits = (StopBits)stopbits;
								p.Handshake = (Handshake)handshake;
								p.RtsEnable = rtsenable;
								p.DtrEnable = dtrenable;
								p.ReadTimeout = readtimeout;
								p.WriteTimeout = writetimeout;
	
								// Opening port
								if( p.IsOpen == false ) { p.Open(); }
	
								// Waiting to timeout
								Thread.Sleep( waitToSendTimeout );
								
								// Send identification command
								Send( p, new PortCommand[]{ new PortCommand( Commands.cmdIdentification ) } );
								
								// Waiting to timeout
								Thread.Sleep( waitToSendTimeout );
								
								// Close port, while the send thread, which reopens the closed ports in its
								// table, holds no pass
								lock( sendThread.get() ) { p.Close(); }
							}
							// Correct exiting of discover.
							catch( ObjectDisposedException obex )
							{
								try
								{
									p.BaseStream.Close();		
									p.Close();
								} catch {}
	
								if( onMessage != null )
									{ onMessage( this, new MessageEventArgs( portName, MessageEventArgs.MessageEventType.ERROR, obex.Message ) ); }
								
								if( lordaTia.Logger.IsErrorEnabled )
									{ lordaTia.Logger.L.Error( "Disposed error at device identification!", obex ); }
							}
							// Exception catched
							catch( Exception ex )
							{
								try
								{
									p.BaseStream.Close();		
									p.Close();
								} catch {}
	
								if( onMessage != null )
									{ onMessage( this, new MessageEventArgs( portName, MessageEventArgs.MessageEventType.ERROR, ex.Message ) ); }
								
								if( lordaTia.Logger.IsErrorEnabled )
									{ lordaTia.Logger.L.Error( "Error at device identification!", ex ); }
							}
							finally
							{
								// Invoke message sweep
								if( onMessage != null ) { onMessage( this, new MessageEventArgs( portName, MessageEventArgs.MessageEventType.MESSAGE, "Discovering at port '" + portName + "' done." ) ); }
								if( lordaTia.Logger.IsDebugEnabled )
									{ lordaTia.Logger.L.Debug( "Discovering at " + portName + " DONE." ); }
							}
						}
					}
				}
				// Exception catched
				catch( Exception ex )
				{
					if( onMessage != null )
						{ onMessage( this, new MessageEventArgs( MessageEventArgs.MessageEventType.ERROR, ex.Message ) ); }
					
					if( lordaTia.Logger.IsErrorEnabled )
						{ lordaTia.Logger.L.Error( "", ex ); }
				}
			}
			// End discover operation
			finally
			{
				// Raised even after errors, so listeners always get begin and end in pairs.
				if( onEndDiscover != null ) { onEndDiscover( this, EventArgs.Empty ); }
			}
		}
		
		// *****************************************
		// Discover( parameter = 0 )
		// *****************************************
		public void Discover()
		{
			// A second call while a discovery runs aborts it instead of starting another.
			if( discoverThread == null || !discoverThread.IsAlive )
			{
				discoverThread = new Thread( new ThreadStart( DoDiscover ) );
				discoverThread.Start();
			}
			else
			{
				discoverThread.Abort();
			}
		}
		
		// *****************************************
		// Reset device informations
		// *****************************************
		private void ResetDevices()
		{
			// Disposes the devices from an earlier discovery, so items returned by Device before
			// this point belong to the old list.
			if( devices != null ) { devices.Dispose(); }
			devices = new DeviceList();
			deviceFound = false;
		}

		// *****************************************
		// Send commands to all devices
		// *****************************************
		public void Send( string port, PortCommand[] cmd )
		{
			DeviceItem device = Device( port );
			// Disabled or unknown ports drop the commands.
			if( device != null && device.Enabled ) { device.Send( cmd ); }
		}

		// *****************************************
		// Send functions
		// *****************************************
		public void Send( SerialPort p, PortCommand[] cmd )
		{
			// Locks on a string literal, which the runtime interns and shares with any other code
			// that locks on the same text.
			lock( "Send" ) 
			{
				if( sendThread == null ) { sendThread = new DeviceSendThread(); }
				sendThread.push( p, cmd );
			}
		}

		// *****************************************
		// Clear functions
		// *****************************************
		public void ClearSend( SerialPort p )
		{
			lock( "Send" ) 
			{
				// The first call only creates the thread; there is no queue to clear yet.
				if( sendThread == null ) { sendThread = new DeviceSendThread(); }
				else { sendThread.clear( p ); }
			}
		}

		// *****************************************
		// Abort running threads
		// *****************************************
		public void Abort()
		{
			if( discoverThread != null && discoverThread.IsAlive )
				{ discoverThread.Abort(); }

			// Stops sending; commands still queued stay in the static job list.
			if( sendThread != null && sendThread.IsAlive )
				{ sendThread.Abort(); }
				
			if( devices != null ) { devices.Abort(); }
		}
		
		private static string doDiscover_lock = "DoDiscover";
	}
}
