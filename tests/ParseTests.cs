/*
 * Checks DeviceParse and StringResources against fixed inputs, with the settings the shared Stage
 * prepared.
 */
using System.IO;
using lanviNia;
using Xunit;

public class ParseTests
{
    public ParseTests() { Stage.Ready(); }

    [Fact]
    public void ParseWI_ReadsTheLongerIdsOnlyWhenNumeric()
    {
        // The id is two digits, or three or four when the following characters are digits too:
        // "314." gives 314, "40.." gives 40; a non-numeric start or a single character gives -1.
        Assert.Equal(31, DeviceParse.ParseWI("31..06+00012345"));
        Assert.Equal(314, DeviceParse.ParseWI("314.00+00012345"));
        Assert.Equal(4001, DeviceParse.ParseWI("4001.."));
        Assert.Equal(40, DeviceParse.ParseWI("40..+0"));
        Assert.Equal(5001, DeviceParse.ParseWI("5001.."));
        Assert.Equal(-1, DeviceParse.ParseWI("x1"));
        Assert.Equal(-1, DeviceParse.ParseWI("3"));
    }

    [Fact]
    public void ParseData_CutsValueUnitAndIdentification()
    {
        // A data line gives one WIItem with the unit cut out as "06" and the digits after the sign
        // as its value.
        WIItem distance = Assert.Single(DeviceParse.ParseData("31..06+00012345"));
        Assert.True(distance.IsData);
        Assert.Equal("06", distance.Unit);
        Assert.Equal("00012345", distance.Value[0]);

        WIItem id = Assert.Single(DeviceParse.ParseData("13....+0815V123"));
        Assert.True(id.IsDeviceIdentification);
        // The type code is looked up in the settings to give the name, followed by type and
        // version.
        Assert.Equal(new object[] { "Laser 1", "0815", "V123" }, id.Value);

        WIItem key = Assert.Single(DeviceParse.ParseData("5000..+00000003"));
        Assert.True(key.IsKeyCode);
        Assert.Equal("00000003", key.Value[0]);

        // A line that doesn't parse gives no items.
        Assert.Empty(DeviceParse.ParseData("  xx"));
    }

    [Fact]
    public void DeviceType_NamesKnownTypesFromTheSettings()
    {
        Assert.Equal("Laser 1", DeviceParse.DeviceType("0815"));
        // A type missing from the settings gets the name "Unknown".
        Assert.Equal("Unknown", DeviceParse.DeviceType("9999"));
    }

    [Fact]
    public void StringResources_DefaultsComeFromTheResourcesAndLoadReplacesThem()
    {
        StringResources texts = new StringResources();
        Assert.Equal("cm", texts.UNIT_METER);
        Assert.Equal("Serial port Carrier detect({0})", texts.SERIALPINCHANGE_CDCHANGED);

        // Loading a missing file keeps the defaults.
        texts.load("no such file");
        Assert.Equal("yes", texts.YES);

        string file = Path.GetTempFileName();
        string[] lines = { "Verbindung", "Herstellung", "Nummer", "Anschluss", "Software", "Typ", "Unbekannt",
            "k.A.", "nein", "aus", "an", "Pause", "Traeger({0})", "CTS({0})", "DSR({0})", "Ring", "Grad", "Meter", "ja" };
        // The file holds two header lines, then one text per line in a fixed order: the first line
        // becomes DEVICE_CONNECTION, the thirteenth SERIALPINCHANGE_CDCHANGED and the last YES.
        File.WriteAllText(file, "Texts of the meter\n\n" + string.Join("\n", lines) + "\n");
        texts.load(file);
        Assert.Equal("Verbindung", texts.DEVICE_CONNECTION);
        Assert.Equal("Traeger({0})", texts.SERIALPINCHANGE_CDCHANGED);
        Assert.Equal("ja", texts.YES);
        File.Delete(file);
    }
}
