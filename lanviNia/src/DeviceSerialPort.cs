/*
 * Wraps a SerialPort with guarded open, close and dispose steps.
 */
using System.IO.Ports;

namespace lanviNia
{
	/// <summary>
	/// Description of DeviceSerialPort.
	/// </summary>
	public class DeviceSerialPort
	{
		private SerialPort _port;
		
		// ***************************************** 
		// Serial port properties
		// *****************************************		
		public SerialPort Port
		{
			get{ return _port; }
			set{ _port = value; }
		}
		
		// ***************************************** 
		// Constructor
		// *****************************************
		public DeviceSerialPort(SerialPort port)
		{
			_port = port;
		}		
		
		// ***************************************** 
		// Serial port functions
		// *****************************************
		public string PortName
		{
			get{ return _port.PortName; }
		}

		public bool IsOpen
		{
			// Reports open only while carrier detect is also held; reading CDHolding on a closed
			// port throws, and the catch turns that into false.
			get{ try{ return (_port.CDHolding && _port.IsOpen); } catch{ return false; } }
		}

		// ***************************************** 
		public void Open()
		{
			if(_port.IsOpen == false)
			{
					_port.Open();		
			}
		}
		
		// ***************************************** 
		public void Close()
		{
			_port.BaseStream.Close();		
			_port.Close();
		}
		
		// ***************************************** 
		public void Dispose()
		{
			// Discarding buffers throws InvalidOperationException on a closed port, so Dispose
			// expects the port to be open.
			_port.DiscardInBuffer();
			_port.DiscardOutBuffer();
			_port.Dispose();	
		}
	}
}
