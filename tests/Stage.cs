using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using lanviNia;
using lordaTia;
using stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Brings every test to the same start: no per-machine copy of the settings file, the serial event
/// thread and the meter stand-in running, and one DeviceInterface, as the program has, whose
/// events are recorded by name.
/// </summary>
static class Stage
{
    public static readonly string Port;
    public static readonly LaserMeter Meter;
    static DeviceInterface device;
    static List<KeyValuePair<string, EventArgs>> events = new List<KeyValuePair<string, EventArgs>>();

    static Stage()
    {
        SerialEvents.Start();
        File.Delete(Path.Combine(ApplicationSettings.RoamingUserConfigPath, ApplicationSettings.ConfigFilename));
        Port = Settings.Device.PortNamesPreferred[0].Name;
        Meter = new LaserMeter(Port, "0815", "V123");
    }

    public static void Ready() { }

    /// <summary>The program's DeviceInterface, after a discovery that found the meter.</summary>
    public static DeviceInterface Device
    {
        get
        {
            if (device == null)
            {
                device = new DeviceInterface(new StringResources());
                device.onBeginDiscover += (s, e) => Record("begin", e);
                device.onEndDiscover += (s, e) => Record("end", e);
                device.onIdentification += (s, e) => Record("identification", e);
                device.onVerification += (s, e) => Record("verification", e);
                device.onMonitor += (s, e) => Record("monitor", e);
                device.onMessage += (s, e) => Record("message", e);
                device.onDistance += (s, e) => Record("distance", e);
                device.onTemperature += (s, e) => Record("temperature", e);
                device.onData += (s, e) => Record("data", e);
                device.onKeyPressed += (s, e) => Record("key", e);
                Discover();
            }
            return device;
        }
    }

    /// <summary>Runs a discovery and waits for its end, with the events recorded from its start.</summary>
    public static void Discover()
    {
        Clear();
        device.Discover();
        Assert.True(Until(() => Seen<EventArgs>("end").Length > 0));
    }

    static void Record(string name, EventArgs e)
    {
        lock (events) { events.Add(new KeyValuePair<string, EventArgs>(name, e)); }
    }

    public static void Clear()
    {
        lock (events) { events.Clear(); }
        Meter.Clear();
    }

    /// <summary>
    /// Waits for a monitor pass's verification, so that commands given next go out before the
    /// next pass clears the send queue. The empty line first ends the pause that a confirmed
    /// reading puts on the monitor.
    /// </summary>
    public static void AfterPass()
    {
        Meter.Write("");
        Clear();
        Assert.True(Until(() => Seen<DiscoverEventArgs>("verification").Length > 0));
    }

    public static T[] Seen<T>(string name) where T : EventArgs
    {
        lock (events) { return events.Where(e => e.Key == name).Select(e => (T)e.Value).ToArray(); }
    }

    public static bool Until(Func<bool> condition)
    {
        for (int i = 0; i < 100 && !condition(); i++) { Thread.Sleep(50); }
        return condition();
    }
}
