// Stand-in for the laser distance meter: a pseudo-terminal whose slave side is linked at the given
// path, for the libraries to open as the device's serial port. It keeps every command line it gets,
// answers the identification command with a 13 line of its type code and software version, and
// writes to the port each line it is handed, as the meter sends what it measures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using lanviNia;

namespace stubs
{
	public class LaserMeter
	{
		[DllImport( "libc" )] private static extern int openpty( out int master, out int slave, IntPtr name, IntPtr termios, IntPtr winsize );
		[DllImport( "libc" )] private static extern IntPtr ttyname( int fd );
		[DllImport( "libc" )] private static extern int tcgetattr( int fd, byte[] termios );
		[DllImport( "libc" )] private static extern int tcsetattr( int fd, int action, byte[] termios );
		[DllImport( "libc" )] private static extern void cfmakeraw( byte[] termios );
		[DllImport( "libc" )] private static extern int symlink( string target, string path );
		[DllImport( "libc" )] private static extern IntPtr read( int fd, byte[] buffer, IntPtr count );
		[DllImport( "libc" )] private static extern IntPtr write( int fd, byte[] buffer, IntPtr count );

		private int master, slave;
		private string identification;
		private List<string> received = new List<string>();

		public LaserMeter( string path, string type, string version )
		{
			// The slave stays open here too, so the port keeps its input while the libraries
			// close and reopen it.
			if( openpty( out master, out slave, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero ) != 0 )
				{ throw new IOException( "openpty failed" ); }
			byte[] termios = new byte[ 256 ];
			tcgetattr( slave, termios );
			cfmakeraw( termios );
			tcsetattr( slave, 0, termios );
			File.Delete( path );
			symlink( Marshal.PtrToStringAnsi( ttyname( slave ) ), path );

			identification = "13....+" + type + version;
			Thread reader = new Thread( Run );
			reader.IsBackground = true;
			reader.Start();
		}

		// *****************************************
		// Lines received from the libraries
		// *****************************************
		public string[] Received
		{
			get{ lock( received ) { return received.ToArray(); } }
		}

		public void Clear()
		{
			lock( received ) { received.Clear(); }
		}

		// *****************************************
		// Send a line to the port
		// *****************************************
		public void Write( string line )
		{
			byte[] data = Encoding.ASCII.GetBytes( line + Commands.returnanser );
			write( master, data, (IntPtr)data.Length );
		}

		private void Run()
		{
			byte[] buffer = new byte[ 256 ];
			string line = "";
			int n;
			while( ( n = (int)read( master, buffer, (IntPtr)buffer.Length ) ) > 0 )
			{
				line += Encoding.ASCII.GetString( buffer, 0, n );
				int end;
				while( ( end = line.IndexOf( '\n' ) ) >= 0 )
				{
					string command = line.Substring( 0, end ).Trim();
					line = line.Substring( end + 1 );
					lock( received ) { received.Add( command ); }
					if( command == Commands.cmdIdentification ) { Write( identification ); }
				}
			}
		}
	}
}
