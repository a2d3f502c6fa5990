/*
 * Starts the serial event thread and creates a LaserMeter at the first preferred port path, so
 * that the discovery run next can find it. It then prints one console line for each
 * DeviceInterface event and blocks until discovery ends. After that, each line read from standard
 * input is written to the meter as if the meter had measured it. At end of input it waits, prints
 * the tooltip of each found device and aborts them all.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using lanviNia;
using stubs;

namespace example
{
	/// <summary>
	/// Uses the libraries as their program would, with a laser meter stand-in on a pty: finds the
	/// meter, prints each event as a line, hands each line of standard input to the meter.
	/// </summary>
	class Program
	{
		static void Main()
		{
			// Started before any port is opened: under Mono, the ports the libraries open raise
			// DataReceived only through this thread.
			SerialEvents.Start();
			// The path is the first preferred port from the settings, which discovery tries;
			// "0815" and "V123" become part of the meter's identification answer.
			LaserMeter meter = new LaserMeter( lordaTia.Settings.Device.PortNamesPreferred[ 0 ].Name, "0815", "V123" );

			DeviceInterface device = new DeviceInterface( new StringResources() );
			// Set by the onEndDiscover handler below; WaitOne then holds Main until discovery has
			// finished.
			ManualResetEvent discovered = new ManualResetEvent( false );
			device.onMessage += ( s, e ) => Console.WriteLine( e.Type + " " + e.Port + ": " + e.Value );
			device.onIdentification += ( s, e ) => Console.WriteLine( "IDENTIFICATION " + e.Port + ": " + e.Name + " " + e.Type );
			device.onVerification += ( s, e ) => Console.WriteLine( "VERIFICATION " + e.Port + ": " + e.Name + " " + e.Type );
			device.onDistance += ( s, e ) => Console.WriteLine( "DISTANCE " + e.Value + " " + Text( e.Param ) );
			device.onTemperature += ( s, e ) => Console.WriteLine( "TEMPERATURE " + e.Value + " " + Text( e.Param ) );
			device.onKeyPressed += ( s, e ) => Console.WriteLine( "KEY " + e.ID + " " + e.KeyCode + " " + e.PortName );
			device.onEndDiscover += ( s, e ) => { Console.WriteLine( "END DISCOVER " + string.Join( ", ", device.PortNames ) ); discovered.Set(); };
			device.Discover();
			discovered.WaitOne();

			string line;
			while( ( line = Console.ReadLine() ) != null )
			{
				meter.Write( line );
				// Each written line gets 300 ms before the next one is written.
				Thread.Sleep( 300 );
			}
			Thread.Sleep( 1000 );

			foreach( string port in device.PortNames ) { Console.WriteLine( device.Device( port ).Tooltip ); }
			device.Abort();
		}

		/// <summary>
		/// Joins each pair as "key=value" with spaces between them; an empty dictionary gives "".
		/// </summary>
		static string Text( Dictionary<string, string> param )
		{
			List<string> pairs = new List<string>();
			foreach( KeyValuePair<string, string> p in param ) { pairs.Add( p.Key + "=" + p.Value ); }
			return string.Join( " ", pairs );
		}
	}
}
