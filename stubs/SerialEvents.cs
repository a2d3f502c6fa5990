// Stand-in for Windows' serial event thread, which Mono lacks: Mono's SerialPort never raises
// DataReceived. This thread raises it for each open port in DeviceSendThread's job table (where the
// libraries push every port they open) that has bytes to read, one port at a time.
using System;
using System.Collections;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using lanviNia;

namespace stubs
{
	public static class SerialEvents
	{
		private static Thread thread;
		private static MethodInfo onDataReceived = typeof( SerialPort ).GetMethod( "OnDataReceived", BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[]{ typeof( SerialDataReceivedEventArgs ) }, null );
		private static ConstructorInfo eventArgs = typeof( SerialDataReceivedEventArgs ).GetConstructor( BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[]{ typeof( SerialData ) }, null );

		public static void Start()
		{
			lock( eventArgs )
			{
				if( thread != null ) { return; }
				thread = new Thread( Run );
				thread.IsBackground = true;
				thread.Start();
			}
		}

		private static void Run()
		{
			Hashtable jobs = new DeviceSendThread().get();
			while( true )
			{
				ArrayList ports;
				lock( jobs ) { ports = new ArrayList( jobs.Keys ); }
				foreach( SerialPort port in ports )
				{
					try
					{
						if( port.IsOpen && port.BytesToRead > 0 )
							{ onDataReceived.Invoke( port, new object[]{ eventArgs.Invoke( new object[]{ SerialData.Chars } ) } ); }
					}
					catch( Exception ) {}
				}
				Thread.Sleep( 10 );
			}
		}
	}
}
