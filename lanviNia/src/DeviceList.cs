using System.Collections.Generic;

namespace lanviNia
{
	/// <summary>
	/// The devices found by a discovery, one per port.
	/// </summary>
	public class DeviceList
	{
		private List<DeviceItem> items = new List<DeviceItem>();

		// *****************************************
		// Device access functions
		// *****************************************
		public DeviceItem Device( string port )
		{
			lock( items ) { return items.Find( d => d.PortName == port ); }
		}

		public string[] PortNames
		{
			get{ lock( items ) { return items.ConvertAll( d => d.PortName ).ToArray(); } }
		}

		public void Add( DeviceItem device )
		{
			lock( items ) { items.Add( device ); }
		}

		// *****************************************
		// Dispose and abort all devices
		// *****************************************
		public void Dispose()
		{
			lock( items ) { items.ForEach( d => d.Dispose() ); }
		}

		public void Abort()
		{
			lock( items ) { items.ForEach( d => d.Abort() ); }
		}
	}
}
