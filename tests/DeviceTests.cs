/*
 * Drives the one DeviceInterface kept by Stage against the pty LaserMeter through discovery,
 * configuration, monitor passes, readings, keys and sending. Each test checks the lines the meter
 * received and the events Stage recorded by name. Both arrive from other threads, so the tests
 * poll them with Stage.Until. Since device and meter are shared, the constructor enables the port
 * again and most tests first call Stage.Clear or Stage.AfterPass.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using lanviNia;
using lordaTia;
using Xunit;

public class DeviceTests
{
    /// <summary>
    /// The six lines expected in this order after discovery or ConfigDevice; tests compare them
    /// with the six lines starting at the first N01N.
    /// </summary>
    static readonly string[] Configuration = { "N01N", "N02N", "N03N", "SM 2", "SK 1 13", "SK 2 9" };
    readonly DeviceInterface device;

    public DeviceTests()
    {
        Stage.Ready();
        device = Stage.Device;
        // Every test starts with the meter's port enabled, whatever an earlier test left.
        device.EnableDevice(Stage.Port, true);
    }

    static string Messages(MessageEventArgs.MessageEventType type, string port)
    {
        // Values are joined with "|", so Contains finds text in any matching message and "" means
        // there was none.
        return string.Join("|", Stage.Seen<MessageEventArgs>("message").Where(m => m.Type == type && m.Port == port).Select(m => m.Value));
    }

    [Fact]
    public void Discover_FindsTheMeterAgainAndConfiguresIt()
    {
        Stage.Discover();

        Assert.Single(Stage.Seen<EventArgs>("begin"));
        DiscoverEventArgs found = Assert.Single(Stage.Seen<DiscoverEventArgs>("identification"));
        // "Laser 1" is the name the settings give to type "0815".
        Assert.Equal(new[] { Stage.Port, "Laser 1", "0815" }, new[] { found.Port, found.Name, found.Type });
        Assert.Contains("Identify device", Messages(MessageEventArgs.MessageEventType.STATUS, Stage.Port));
        Assert.Contains("identified", Messages(MessageEventArgs.MessageEventType.SUCCESS, Stage.Port));
        // Exactly one MESSAGE event may occur during the discovery, and it must be for the meter's
        // port.
        Assert.Equal(new[] { Stage.Port }, Stage.Seen<MessageEventArgs>("message")
            .Where(m => m.Type == MessageEventArgs.MessageEventType.MESSAGE).Select(m => m.Port));
        Assert.Equal(new[] { Stage.Port }, device.PortNames);
        Assert.Null(device.Device("/tmp/no_such_meter"));

        // The configuration goes out after discovery ends, so the test waits for its last line
        // before comparing.
        Assert.True(Stage.Until(() => Stage.Meter.Received.Contains("SK 2 9")));
        Assert.Equal(Configuration, Stage.Meter.Received.SkipWhile(c => c != "N01N").Take(6));
    }

    [Fact]
    public void Discover_GoesOnAfterAPreferredPortThatCannotBeOpened()
    {
        // Puts a nonexistent port ahead of the meter in the shipped config file; finally writes
        // the shipped text back even if discovery fails.
        string file = Settings.Config.FilePath;
        string shipped = File.ReadAllText(file);
        try
        {
            string port = "<add name=\"" + Stage.Port + "\" />";
            File.WriteAllText(file, shipped.Replace(port, "<add name=\"/tmp/no_such_meter\" />" + port));
            Stage.Discover();
        }
        finally
        {
            File.WriteAllText(file, shipped);
        }
        // The bad port must give some ERROR message and a MESSAGE containing "done", and the meter
        // must still be identified exactly once.
        Assert.NotEqual("", Messages(MessageEventArgs.MessageEventType.ERROR, "/tmp/no_such_meter"));
        Assert.Contains("done", Messages(MessageEventArgs.MessageEventType.MESSAGE, "/tmp/no_such_meter"));
        Assert.Equal(Stage.Port, Assert.Single(Stage.Seen<DiscoverEventArgs>("identification")).Port);
    }

    [Fact]
    public void Monitor_AsksTheMeterAgainAndVerifiesIt()
    {
        Stage.Discover();
        Assert.True(Stage.Until(() => Stage.Seen<DiscoverEventArgs>("verification").Length > 0));
        Assert.Equal("Laser 1", Stage.Seen<DiscoverEventArgs>("verification")[0].Name);
        Assert.Equal(Stage.Port, Stage.Seen<MonitorEventArgs>("monitor")[0].Port);
        // One N00N comes from discovery and at least one from a monitor pass.
        Assert.True(Stage.Meter.Received.Count(c => c == "N00N") >= 2);

        DeviceItem item = device.Device(Stage.Port);
        // Number and production date are not in the meter's answer and stay "N.n.".
        Assert.Equal(new[] { "Laser 1", "0815", "V123", "N.n.", "N.n." },
            new[] { item.DeviceName, item.DeviceType, item.SoftwareVersion, item.DeviceNumber, item.DateOfProduction });
        Assert.True(item.IsOpen);
        Assert.Contains("Connection: yes", item.Tooltip);
        item.Toggle();
        Assert.False(item.IsOpen);
    }

    [Fact]
    public void Readings_RaiseDistanceAndTemperatureWithTheirParamAndAreConfirmed()
    {
        Stage.Clear();
        // The test expects 123.45 from this line, with the device details, the unit "cm", the time
        // and the date in Param.
        Stage.Meter.Write("31..06+00012345");
        Assert.True(Stage.Until(() => Stage.Seen<DoubleDataEventArgs>("distance").Length == 1));
        DoubleDataEventArgs distance = Stage.Seen<DoubleDataEventArgs>("distance")[0];
        Assert.Equal(123.45, distance.Value, 6);
        Assert.Equal(Stage.Port, distance.Param["device_port"]);
        Assert.Equal("Laser 1|0815|V123|N.n.|N.n.|cm", string.Join("|", new[] { "device_name", "device_type",
            "device_software_version", "device_number", "device_date_of_production", "unit" }.Select(k => distance.Param[k])));
        // The value text is built with Convert.ToString, so its decimal separator follows the
        // current culture.
        Assert.Equal(Convert.ToString(123.45), distance.Param["device_value"]);
        Assert.True(distance.Param.ContainsKey("time") && distance.Param.ContainsKey("date"));
        // A handled reading is confirmed by sending "cfm" to the meter.
        Assert.True(Stage.Until(() => Stage.Meter.Received.Contains("cfm")));

        Stage.Meter.Write("31..00+00001234");
        Stage.Meter.Write("31..08+00001234");
        Stage.Meter.Write("40....+00000215");
        Assert.True(Stage.Until(() => Stage.Seen<DoubleDataEventArgs>("temperature").Length == 1));
        // The events are expected to hold 123.45 from before, 123.4 from the unit-00 line and -1
        // from the unit-08 line; values are rounded to 6 places for the comparison.
        Assert.Equal(new[] { 123.45, 123.4, -1 }, Stage.Seen<DoubleDataEventArgs>("distance").Select(d => Math.Round(d.Value, 6)));
        DoubleDataEventArgs temperature = Stage.Seen<DoubleDataEventArgs>("temperature")[0];
        Assert.Equal(21.5, temperature.Value, 6);
        Assert.Equal("°", temperature.Param["unit"]);
    }

    [Fact]
    public void DeviceData_IsReadWithItsDotInAnyCultureAndOtherIdsReachTheDataListeners()
    {
        Stage.Clear();
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // de-DE uses a comma as decimal separator, yet "0012.345" must still give 12.345.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            device.OnDeviceData(device, new DataEventArgs(31, "0012.345", "05", new Dictionary<string, string>()));
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
        Assert.Equal(12.345, Assert.Single(Stage.Seen<DoubleDataEventArgs>("distance")).Value, 6);

        // Id 14 is neither a distance nor a temperature; two data events with id 14 are expected,
        // the second with time and date added.
        device.OnDeviceData(device, new DataEventArgs(14, "12345601", "00", new Dictionary<string, string>()));
        DataEventArgs[] data = Stage.Seen<DataEventArgs>("data").Where(d => d.Id == 14).ToArray();
        Assert.Equal(2, data.Length);
        Assert.True(data[1].Param.ContainsKey("time") && data[1].Param.ContainsKey("date"));
    }

    [Fact]
    public void Readings_OfADisabledDeviceAreDropped()
    {
        Stage.Clear();
        // While disabled, the reading, the key line and the sent command must all be dropped.
        device.EnableDevice(Stage.Port, false);
        try
        {
            Stage.Meter.Write("31..00+00000111");
            Stage.Meter.Write("5000..+00000001");
            device.Send(Stage.Port, new[] { new PortCommand("DROPPED") });
            // A disabled device still keeps the meter's details, and no monitor pass gives a 14
            // line: once it is kept, the lines before it have been handled.
            Stage.Meter.Write("14....+12345601");
            Assert.True(Stage.Until(() => device.Device(Stage.Port).Values.ContainsKey(14)));
        }
        finally
        {
            device.EnableDevice(Stage.Port, true);
        }
        // After the port is enabled again, 00000222 must be the only distance, 22.2.
        Stage.Meter.Write("31..00+00000222");
        Assert.True(Stage.Until(() => Stage.Seen<DoubleDataEventArgs>("distance").Length == 1));
        Assert.Equal(22.2, Stage.Seen<DoubleDataEventArgs>("distance")[0].Value, 6);
        Assert.Empty(Stage.Seen<KeyPressedEventArgs>("key"));
        Assert.DoesNotContain("DROPPED", Stage.Meter.Received);
    }

    [Fact]
    public void Keys_RaiseKeyPressedAndAreConfirmed()
    {
        Stage.Clear();
        // The key line is expected to give ID 5001, key code 3 and the port name, and is confirmed
        // with "cfm".
        Stage.Meter.Write("5001..+00000003");
        Assert.True(Stage.Until(() => Stage.Seen<KeyPressedEventArgs>("key").Length == 1));
        KeyPressedEventArgs key = Stage.Seen<KeyPressedEventArgs>("key")[0];
        Assert.Equal(new object[] { 5001, 3, Stage.Port }, new object[] { key.ID, key.KeyCode, key.PortName });
        Assert.True(Stage.Until(() => Stage.Meter.Received.Contains("cfm")));
    }

    [Fact]
    public void ConfigDevice_SendsTheConfigurationAgain()
    {
        Stage.AfterPass();
        device.ConfigDevice(Stage.Port);
        Assert.True(Stage.Until(() => Stage.Meter.Received.Contains("SK 2 9")));
        Assert.Equal(Configuration, Stage.Meter.Received.SkipWhile(c => c != "N01N").Take(6));
    }

    [Fact]
    public void Send_GoesOutInPriorityOrderWithItsState()
    {
        Stage.AfterPass();
        // Expected order C, B, A, ST7: ("C", 0, 1) before ("B", 0, 2), both before A, and the 7
        // given with ST is appended to it.
        device.Send(Stage.Port, new[] { new PortCommand("A"), new PortCommand("B", 0, 2), new PortCommand("C", 0, 1), new PortCommand("ST", 7) });
        Assert.True(Stage.Until(() => Stage.Meter.Received.Length >= 4));
        // N00N lines from monitor passes can come between them, so they are filtered out.
        Assert.Equal(new[] { "C", "B", "A", "ST7" }, Stage.Meter.Received.Where(c => c != "N00N"));

        // A port that can't be opened stops no pass.
        Stage.AfterPass();
        // Sending to a port that cannot be opened must not stop later sends to the meter.
        device.Device(Stage.Port).Send(new SerialPort("/tmp/unplugged_meter"), new[] { new PortCommand("KEPT") });
        device.Send(Stage.Port, new[] { new PortCommand("AFTER"), new PortCommand("AGAIN") });
        Assert.True(Stage.Until(() => Stage.Meter.Received.Contains("AGAIN")));
    }

    [Fact]
    public void SendThread_QueuesNothingForAClosedPortWithoutAutoConnect()
    {
        DeviceSendThread thread = new DeviceSendThread();
        SerialPort closed = new SerialPort("/tmp/no_such_meter");
        // A closed port pushed with false must not be added to the job table.
        thread.push(closed, new[] { new PortCommand("N00N") }, false);
        Assert.False(thread.get().Contains(closed));
    }
}
