using System;
using System.IO.Ports;

namespace lordaTia
{
    /// <summary>
    /// Values of the running system: its serial ports and the current time and date as text.
    /// </summary>
    public class SystemSettings
    {
        public static string[] PortNames
        {
            get { return SerialPort.GetPortNames(); }
        }

        public static string Time
        {
            get { return DateTime.Now.ToLongTimeString(); }
        }

        public static string Date
        {
            get { return DateTime.Now.ToShortDateString(); }
        }
    }
}
