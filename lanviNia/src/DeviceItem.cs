using System;
using System.Collections;
using System.IO.Ports;
using System.Threading;
using lordaTia;
using lanviNia.Properties;
using System.Collections.Generic;

namespace lanviNia
{
    #region Public EventHandlers and Classes

    public delegate void DiscoverEventHandler(object sender, DiscoverEventArgs e);
    public delegate void MonitorEventHandler(object sender, MonitorEventArgs e);
    public delegate void MessageEventHandler(object sender, MessageEventArgs e);
    public delegate void DataEventHandler(object sender, DataEventArgs e);
    public delegate void DoubleDataEventHandler(object sender, DoubleDataEventArgs e);
    public delegate void KeyPressedEventHandler(object sender, KeyPressedEventArgs e);

    public class ConnectionStateArgs : EventArgs
    {
        private bool _connected = true;
        public bool Connected { get { return _connected; } set { _connected = value; } }
        public ConnectionStateArgs() : base() { }
    }

    public class FIFOItemEventArgs : EventArgs
    {
        private FIFOItem _item;
        public FIFOItem Item { get { return _item; } set { _item = value; } }
        public FIFOItemEventArgs(FIFOItem item)
        {
            _item = item;
        }
    }

    public class KeySendItemEventArgs : EventArgs
    {
        private KeySendItem _item;
        public KeySendItem Item { get { return _item; } set { _item = value; } }
        public KeySendItemEventArgs(KeySendItem item)
        {
            _item = item;
        }
    }

    public class PortCommandEventArgs : EventArgs
    {
        private PortCommand _cmd;
        public PortCommand Cmd { get { return _cmd; } set { _cmd = value; } }
        public PortCommandEventArgs()
        {
            _cmd = null;
        }
        public PortCommandEventArgs(PortCommand cmd)
        {
            _cmd = cmd;
        }
        public PortCommandEventArgs(string cmd)
        {
            _cmd = new PortCommand(cmd);
        }
    }

    public class DiscoverEventArgs : EventArgs
    {
        private string _port;
        private string _name;
        private string _type;
        public string Port { get { return _port; } set { _port = value; } }
        public string Name { get { return _name; } set { _name = value; } }
        public string Type { get { return _type; } set { _type = value; } }

        public DiscoverEventArgs(string port, string name, string type)
            : base()
        {
            _port = port;
            _name = name;
            _type = type;
        }
    }
    public class MonitorEventArgs : EventArgs
    {
        private string _port;
        public string Port { get { return _port; } set { _port = value; } }

        public MonitorEventArgs(string port)
            : base()
        {
            _port = port;
        }
    }

    public class KeyPressedEventArgs : EventArgs
    {
        private int _id;
        private string _portName; // serial port name

        private int key_code;
        public int ID { get { return _id; } set { _id = value; } }
        public int KeyCode { get { return key_code; } set { key_code = value; } }
        public string PortName { get { return _portName; } set { _portName = value; } }
        public KeyPressedEventArgs() : base() { }
    }

    public class DataEventArgs : EventArgs
    {
        private int _id;
        protected object _value;
        protected string _unit;
        private Dictionary<string, string> _param = new Dictionary<string, string>();
        public object Value { get { return _value; } set { _value = value; } }
        public string Unit { get { return _unit; } set { _unit = value; } }
        public Dictionary<string, string> Param { get { return _param; } set { _param = value; } }
        public string Port { get { return _param["device_port"]; } set { _param["device_port"] = value; } }
        public int Id { get { return _id; } set { _id = value; } }

        public DataEventArgs(int id, object value, string unit, Dictionary<string, string> param)
            : base()
        {
            _id = id;
            _value = value;
            _unit = unit;
            _param = param;
        }
        public DataEventArgs(int id, Dictionary<string, string> param)
            : base()
        {
            _id = id;
            _value = null;
            _param = param;
        }
        public DataEventArgs(Dictionary<string, string> param)
            : base()
        {
            _param = param;
            _value = null;
            _id = -1;
        }
        public DataEventArgs(DataEventArgs e)
            : base()
        {
            _id = e.Id;
            _value = e.Value;
            _unit = e.Unit;
            _param = e.Param;
        }
    }

    public class StringDataEventArgs : DataEventArgs
    {
        public string Value { get { return (string)_value; } }

        public StringDataEventArgs(int id, string value, Dictionary<string, string> param)
            : base(id, param)
        {
            _value = value;
        }
        public StringDataEventArgs(Dictionary<string, string> param)
            : base(param)
        {
            _value = null;
        }
    }

    public class DoubleDataEventArgs : DataEventArgs
    {
        public double Value { get { return (double)_value; } set { _value = value; } }

        public DoubleDataEventArgs(DataEventArgs e)
            : base(e.Id, e.Param)
        {
            _value = double.Parse((string)e.Value, System.Globalization.CultureInfo.InvariantCulture);
            _unit = e.Unit;
        }
        public DoubleDataEventArgs(int id, double value, Dictionary<string, string> param)
            : base(id, param)
        {
            _value = value;
        }
        public DoubleDataEventArgs(Dictionary<string, string> param)
            : base(param)
        {
            _value = 0.0;
        }
    }

    public class MessageEventArgs : EventArgs
    {
        private string _port;
        public string Port { get { return _port; } set { _port = value; } }

        public enum MessageEventType { ERROR = 1, MESSAGE = 2, SUCCESS = 3, COMMAND = 4, STATUS = 5 }
        private MessageEventType _type;
        public MessageEventType Type { get { return _type; } set { _type = value; } }
        private string _value;
        public string Value { get { return _value; } set { _value = value; } }

        public MessageEventArgs(MessageEventType type, string value)
            : base()
        {
            _port = "NONE";
            _type = type;
            _value = value;
        }
        public MessageEventArgs(string port, MessageEventType type, string value)
            : base()
        {
            _port = port;
            _type = type;
            _value = value;
        }
    }

    #endregion



    public class DeviceItem
    {
        #region Public Eventhandler

        public DiscoverEventHandler onVerification;
        public DataEventHandler onData;
        public KeyPressedEventHandler onKeyPressed;
        public MessageEventHandler onMessage;

        #endregion

        #region Private Attributes
        private Hashtable _values;
        StringResources resources;
        private DeviceSerialPort _port;


        #endregion

        #region Get/Set Methods

        private bool _enabled = true;
        private bool _autoconnect = true;
        private bool _isopen = true;

        private bool skipMonitor = false;

        private Thread monitorThread;

        private DateTime _lastMonitoring = DateTime.Now;
        private DeviceSendThread sendThread;

        public MonitorEventHandler onMonitor;
        public MonitorEventHandler onBeginMonitor;
        public MonitorEventHandler onEndMonitor;

        public DeviceSerialPort Port
        {
            get
            {
                return _port;
            }
            set
            {
                _port = value;
            }
        }

        public Hashtable Values
        {
            get { return _values; }
            set { _values = value; }
        }

        public bool ConfirmData
        {
            get
            {
                return ( null != this.KeyboardLayout && this.KeyboardLayout.Confirm_values );
            }
        }
        public bool ConfirmKey
        {
            get
            {
                return ( null != this.KeyboardLayout && this.KeyboardLayout.Confirm_keys );
            }
        }
        #endregion

        #region Public Methods

        public bool Add(WIItem wii)
        {
            if (Values.ContainsKey(wii.Id))
            {
                Values.Remove(wii.Id);
            }
            Values.Add(wii.Id, wii.Value);
            if (wii.IsDeviceIdentification)
            {
                _lastMonitoring = DateTime.Now;
            }
            return true;
        }

        public bool HasIdentification
        {
            get
            {
                return Values.ContainsKey(13);
            }
        }

        public bool Enabled
        {
            get
            {
                return this._enabled;
            }
            set
            {
                this._enabled = value;
            }
        }

        public bool AutoConnect
        {
            get
            {
                return this._autoconnect;
            }
            set
            {
                this._autoconnect = value;
            }
        }

        public DeviceItem( SerialPort port, StringResources resources )
        {
            this.resources = resources;
            this._port = new DeviceSerialPort(port);
            _values = new Hashtable();
        }

        public void Start()
        {
            // register device
            _port.Port.DataReceived += new SerialDataReceivedEventHandler(OnSerialDataReceived);
            _port.Port.ErrorReceived += new SerialErrorReceivedEventHandler(OnSerialErrorReceived);
            _port.Port.PinChanged += new SerialPinChangedEventHandler(OnSerialPinChanged);
            Config();
            Monitor();
        }

        public void Stop()
        {
            _port.Port.DataReceived -= new SerialDataReceivedEventHandler(OnSerialDataReceived);
            _port.Port.ErrorReceived -= new SerialErrorReceivedEventHandler(OnSerialErrorReceived);
            _port.Port.PinChanged -= new SerialPinChangedEventHandler(OnSerialPinChanged);
        }

        public bool IsOpen
        {
            get
            {
                return this.Port.IsOpen;
            }
        }

        public void Open()
        {
            try
            {
                this.Port.Open();
            }
            catch (Exception e)
            {
                if (Logger.IsErrorEnabled)
                {
                    Logger.L.Error("Opening port at device.", e);
                }
            }
        }

        public void Close()
        {
            try
            {
                if (Logger.IsDebugEnabled)
                {
                    Logger.L.Debug("Close device at port " + this.PortName + ".");
                }

                this.Port.Close();
                this._isopen = false;
            }
            catch (Exception e)
            {
                if (Logger.IsErrorEnabled)
                {
                    Logger.L.Error("Closing port at device.", e);
                }
            }
        }

        public void Dispose()
        {
            try
            {
                this.Stop();
                this.Abort();
                this.Port.Close();
                this.Port.Dispose();
                this._isopen = false;
            }
            catch (Exception e)
            {
#if DEBUG
                Console.WriteLine(e);
#endif
                if (Logger.IsErrorEnabled)
                {
                    Logger.L.Error("disposing device item", e);
                }
            }
        }

        public void Toggle()
        {
            try
            {
                if (this.IsOpen)
                {
                    this.Close();
                }
                else
                {
                    this.Open();
                    this.Config();
                }
            }
            catch (Exception e)
            {
#if DEBUG
                Console.WriteLine(e);
#endif
                if (Logger.IsErrorEnabled)
                {
                    Logger.L.Error("toggle device item opening state", e);
                }
            }
        }

        public string PortName
        {
            get
            {
                return this.Port.PortName;
            }
        }

        public string Time
        {
            get
            {
                return lastMonitoring.ToString();
            }
        }
        public string DeviceNumber
        {
            get
            {
                if (false == Values.ContainsKey(12))
                    return resources.NN;
                return (string)((object[])Values[12])[0];
            }
        }
        public string DeviceName
        {
            get
            {
                if (false == Values.ContainsKey(13))
                    return resources.NN;
                return (string)((object[])Values[13])[0];
            }
        }
        public string DeviceType
        {
            get
            {
                if (false == Values.ContainsKey(13))
                    return resources.NN;
                return (string)((object[])Values[13])[1];
            }
        }
        public string SoftwareVersion
        {
            get
            {
                if (false == Values.ContainsKey(13))
                    return resources.NN;
                return (string)((object[])Values[13])[2];
            }
        }
        public string DateOfProduction
        {
            get
            {
                if (false == Values.ContainsKey(15))
                    return resources.NN;
                return (string)((object[])Values[15])[0];
            }
        }
        public KeyboardLayout KeyboardLayout
        {
            get
            {
                try
                {
                    return Settings.KeyboardLayout.Layouts[this.DeviceType];
                }
                catch
                {
                }
                return null;
            }
        }
        public string Tooltip
        {
            get
            {
                string s = "";
                s += this.DeviceName + "\n\n";
                s += resources.DEVICE_PORT + ": " + this.PortName + "\n";
                s += resources.DEVICE_NUMBER + ": " + this.DeviceNumber + "\n";
                s += resources.DEVICE_TYPE + ": " + this.DeviceType + "\n";
                s += resources.DEVICE_CONNECTION + ": " + ( this.IsOpen ? resources.YES : resources.NO ) + "\n\n";
                s += resources.DEVICE_SOFTWARE_VERSION + ": " + this.SoftwareVersion + "\n";
                s += resources.DEVICE_DATE_OF_PRODUCTION + ": " + this.DateOfProduction + "\n";
                return s;
            }
        }

        public void Config()
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.L.Debug("Configure device at port " + this.PortName + ".");
            }

            List<PortCommand> cmdlist = new List<PortCommand>();

            cmdlist.Add( new PortCommand( Commands.cmdN01N ) );
            cmdlist.Add( new PortCommand( Commands.cmdN02N ) );
            cmdlist.Add( new PortCommand( Commands.cmdN03N ) );

            KeyboardLayout layout = this.KeyboardLayout;
            if (null != layout &&  layout.Enabled )
            {
                if (Logger.IsDebugEnabled)
                {
                    Logger.L.Debug("Configure device at port " + this.PortName + " with keyboard layout " + layout.Map + " enabled " + layout.Enabled + ".");
                }

                cmdlist.Add( new PortCommand( Commands.cmdSM + " " + layout.Map ) );
                foreach (KeyboardLayoutKey key in layout.Keys)
                {
                    cmdlist.Add( new PortCommand( Commands.cmdSK + " " + key.Number + " " + key.Code ) );
                }
            }
            Send(cmdlist);
        }

        #endregion



        #region Interface Implementation



        #region Channel Handling

        private void OnSerialDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            skipMonitor = true;

            bool needconfirm = false;
            try
            {
                SerialPort spo = (SerialPort)sender;
                string s = spo.ReadLine();
                WIItem[] wii = DeviceParse.ParseData(s);
                foreach (WIItem w in wii)
                {
                    if (w.Id != -1)
                    {
                        // at first: state of verification before set new values
                        bool verified = this.HasIdentification;

                        if (w.IsDeviceType)
                        {
                            this.Add(w);
                        }
                        // then: identification
                        if (w.IsDeviceIdentification)
                        {
                            if (verified && onVerification != null)
                            {
                                onVerification.Invoke(sender, new DiscoverEventArgs(spo.PortName, (string)w.Value[0], (string)w.Value[1]));
                            }
                        }
                        else if (w.IsData)
                        {
                            if (null != onData && this._enabled)
                            {
                                Dictionary<string, string> param = new Dictionary<string, string>();
                                param.Add("device_port", spo.PortName);
                                param.Add("device_name", this.DeviceName);
                                param.Add("device_number", this.DeviceNumber);
                                param.Add("device_type", this.DeviceType);
                                param.Add("device_date_of_production", this.DateOfProduction);
                                param.Add("device_software_version", this.SoftwareVersion);
                                DataEventArgs dea = new DataEventArgs(w.Id, w.Value[0], w.Unit, param);
                                if (this.ConfirmData)
                                {
                                    needconfirm = true;
                                    Send(new PortCommand[] { new PortCommand(Commands.cmdCFM) });
                                }
                                onData.Invoke(sender, dea);
                            }
                        } // end else if (w.IsData)
                        else if (w.IsKeyCode)
                        {
                            if (null != onKeyPressed && this._enabled)
                            {
                                KeyPressedEventArgs kpe = new KeyPressedEventArgs();
                                kpe.ID = w.Id;
                                kpe.PortName = spo.PortName;
                                if (null != w.Value && w.Value.Length > 0)
                                {
                                    int k;
                                    int.TryParse((string)w.Value[0], out k);
                                    kpe.KeyCode = k;
                                }
                                else
                                {
                                    kpe.KeyCode = 0;
                                }
                                if (this.ConfirmKey)
                                {
                                    needconfirm = true;
                                    Send(new PortCommand[] { new PortCommand(Commands.cmdCFM) });
                                }
                                onKeyPressed.Invoke(sender, kpe);
                            }
                        } // end else if (w.IsKeyCode)
                    }
                }
            }
            catch (Exception ex)
            {
                if ( null != this.onMessage)
                {
                    this.onMessage.Invoke(this, new MessageEventArgs(sender != null ? ((SerialPort)sender).PortName : "NONE", MessageEventArgs.MessageEventType.ERROR, ex.Message));
                }
                if (Logger.IsErrorEnabled)
                {
                    Logger.L.Error("Error in serial data processing!", ex);
                }
            }

            skipMonitor = needconfirm;
        }

        private void OnSerialErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
        }

        private void OnSerialPinChanged(object sender, SerialPinChangedEventArgs e)
        {
            SerialPort sp = (SerialPort)sender;
            string msg = "";
            switch (e.EventType)
            {
                case SerialPinChange.Break:
                    msg = resources.SERIALPINCHANGE_BREAK;
                    break;
                case SerialPinChange.CDChanged:
                    msg = string.Format( resources.SERIALPINCHANGE_CDCHANGED, (sp.CDHolding ? resources.ON : resources.OFF) );
                    break;
                case SerialPinChange.CtsChanged:
                    msg = string.Format( resources.SERIALPINCHANGE_CTSCHANGED, (sp.CtsHolding ? resources.ON : resources.OFF) );
                    break;
                case SerialPinChange.DsrChanged:
                    msg = string.Format( resources.SERIALPINCHANGE_DSRCHANGED, (sp.DsrHolding ? resources.ON : resources.OFF) );
                    break;
                case SerialPinChange.Ring:
                    msg = resources.SERIALPINCHANGE_RING;
                    break;
                default:
                    msg = "";
                    break;
            }

            if (Logger.IsDebugEnabled)
            {
                Logger.L.Debug("Serial pin changed received at port " + sp.PortName + " with message " + msg);
            }

            if (e.EventType == SerialPinChange.CDChanged && false == sp.CDHolding)
            {
                Close();
            }
        }

        #endregion

        #region Eventhandler



        public void OnBeginMonitor(object sender, MonitorEventArgs e)
        {
        }

        public void OnEndMonitor(object sender, MonitorEventArgs e)
        {
        }

        public void OnMonitor(object sender, MonitorEventArgs e)
        {
        }

        #endregion

        #region Monitor
        public DateTime lastMonitoring { get { return _lastMonitoring; } set { _lastMonitoring = value; } }
        public void Monitor()
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.L.Debug("Start device monitoring at port " + this.PortName + ".");
            }

            onBeginMonitor += new MonitorEventHandler(OnBeginMonitor);
            onEndMonitor += new MonitorEventHandler(OnEndMonitor);
            onMonitor += new MonitorEventHandler(OnMonitor);
            if (monitorThread == null || !monitorThread.IsAlive)
            {
                monitorThread = new Thread(new ThreadStart(DoMonitor));
                monitorThread.Start();
            }
        }

        private int _monitor_sleep_max = -1;

        private int getMonitorSleepMax()
        {
            if ( -1 == _monitor_sleep_max)
            {
                try
                {
                    _monitor_sleep_max = Convert.ToInt32(Settings.Base.Base["monitor_sleep_max"].Value);
                }
                catch
                {
                    _monitor_sleep_max = 6000;
                }
            }
            return _monitor_sleep_max;
        }

        private int _monitor_sleep = -1;

        private int getMonitorSleep()
        {
            if (-1 == _monitor_sleep)
            {
                try
                {
                    _monitor_sleep = Convert.ToInt32(Settings.Base.Base["monitor_sleep"].Value);
                }
                catch
                {
                    _monitor_sleep = 2000;
                }
            }
            return _monitor_sleep;
        }

        private void DoMonitor()
        {
            while (monitorThread.IsAlive)
            {
                Thread.Sleep(getMonitorSleep());
                if (!skipMonitor)
                {
                    TimeSpan ts = DateTime.Now - _lastMonitoring;
                    long tms = ((long)ts.Days * 24 + ts.Hours) * 60 * 60 * 1000 + (ts.Minutes) * 60 * 1000 + (ts.Seconds) * 1000 + ts.Milliseconds;
                    bool connected = tms <= getMonitorSleepMax();
                    if (connected != _isopen)
                    {
                        _isopen = tms <= getMonitorSleepMax();
                    }

                    if (onMonitor != null)
                    {
                        onMonitor.Invoke(this, new MonitorEventArgs(Port.Port.PortName));
                    }
                    if (Port.Port != null && Port.Port.IsOpen)
                    {
                        ClearSend(Port.Port);
                    }
                    if (Port.Port != null && Port.Port.IsOpen)
                    {
                        Send(Port.Port, new PortCommand[] { new PortCommand(Commands.cmdIdentification) });
                    }
                }
            }
        }

        #endregion

        #region Send
                
        public void Send(SerialPort p, PortCommand[] cmd)
        {
            lock (string.Intern("DeviceSend_" + p.PortName))
            {
                if (sendThread == null)
                {
                    sendThread = new DeviceSendThread();
                }
                sendThread.push(p, cmd, AutoConnect);
            }
        }
        public void Send(SerialPort p, List<PortCommand> cmd)
        {
            lock (string.Intern("DeviceSend_" + p.PortName))
            {
                if (sendThread == null)
                {
                    sendThread = new DeviceSendThread();
                }
                sendThread.push(p, cmd);
            }
        }
        public void Send(PortCommand[] cmd)
        {
            lock (string.Intern("DeviceSend_" + this.PortName))
            {
                if (Port.Port != null && Port.Port.IsOpen)
                {
                    if (sendThread == null)
                    {
                        sendThread = new DeviceSendThread();
                    }
                    sendThread.push(Port.Port, cmd, AutoConnect);
                }
            }
        }

        public void Send(List<PortCommand> cmd)
        {
            lock (string.Intern("DeviceSend_" + this.PortName))
            {
                if (Port.Port != null && Port.Port.IsOpen)
                {
                    if (sendThread == null)
                    {
                        sendThread = new DeviceSendThread();
                    }
                    sendThread.push(Port.Port, cmd, AutoConnect);
                }
            }
        }

        public void ClearSend(SerialPort p)
        {
            lock (string.Intern("DeviceSend_" + p.PortName))
            {
                if (sendThread == null)
                {
                    sendThread = new DeviceSendThread();
                }
                else
                {
                    sendThread.clear(p);
                }
            }
        }
        #endregion

        #region device abort
        public void Abort()
        {
            if (Logger.IsDebugEnabled)
            {
                Logger.L.Debug("Abort device (monitor and send) threads at port " + this.PortName + ".");
            }
            if (monitorThread != null && monitorThread.IsAlive)
            {
                monitorThread.Abort();
            }
            if (sendThread != null && sendThread.IsAlive)
            {
                sendThread.Abort();
            }
        }
        #endregion

        #endregion
    }
}
