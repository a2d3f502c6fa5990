/*
 * Checks the lordaTia settings read from the shipped config file, which Stage makes sure is used
 * by deleting any per-machine copy. It also checks saving through Settings.Save and its status
 * answers, the ApplicationSettings values and data folder, the XML save and load round trip, and
 * the log file. The tests that edit the shipped file restore its text in finally.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using lordaTia;
using Xunit;

public class SettingsTests
{
    public SettingsTests() { Stage.Ready(); }

    [Fact]
    public void Settings_ReadsTheFiveSectionsWithTheirCDataTexts()
    {
        Assert.Equal("2000", Settings.Base.Base["monitor_sleep"].Value);
        // A key that is not in the section gives null.
        Assert.Null(Settings.Base.Base["no_such_setting"]);
        Assert.Equal("Laser 1", Settings.Device.Devices["0815"].Name.Text);
        Assert.Equal("9600", Settings.Device.PortProperties["baudrate"].Value);
        Assert.Equal("/tmp/sytetoBTA_laser", Settings.Device.PortNamesPreferred[0].Name);

        KeyboardLayout layout = Settings.KeyboardLayout.Layouts["0815"];
        Assert.True(layout.Confirm_values && layout.Confirm_keys && layout.Enabled);
        Assert.Equal("13", layout.Keys["1"].Code);

        SendKeyLayout send = Settings.SendKey.Layout;
        Assert.Equal("Value, then \" cm\"", send.Description.Text);
        Assert.Equal("device_value", send.Keys[0].Value);
        // The protocol section has no layouts.
        Assert.Equal(0, Settings.Protocol.Layouts.Count);
    }

    [Fact]
    public void Save_WritesAddedAndRemovedLayoutsAndReportsFailure()
    {
        string file = Settings.Config.FilePath;
        string shipped = File.ReadAllText(file);
        try
        {
            Configuration config = Settings.Config;
            ((SendKeySection)config.GetSection("sendKeySettings")).Layouts.Add(new SendKeyLayout("added", "Added <layout>"));
            // On success Save answers "100" and an empty message, and the settings read afterwards
            // hold the added layout, with the angle brackets of its description intact.
            Assert.Equal(new[] { "100", "" }, Settings.Save(config));
            Assert.Equal("Added <layout>", Settings.SendKey.Layouts["added"].Description.Text);

            config = Settings.Config;
            SendKeyLayoutCollection layouts = ((SendKeySection)config.GetSection("sendKeySettings")).Layouts;
            // The added layout is the last one, so removing the last entry takes it out again.
            layouts.RemoveAt(layouts.Count - 1);
            Assert.Equal("100", Settings.Save(config)[0]);
            Assert.False(Settings.SendKey.Layouts.ContainsKey("added"));
        }
        finally
        {
            File.WriteAllText(file, shipped);
        }

        // Copies the config into a fresh folder and opens it there; replacing the file with a
        // folder of the same name then makes the write fail.
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(folder);
        File.Copy(file, Path.Combine(folder, "gone.config"));
        ExeConfigurationFileMap map = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(folder, "gone.config") };
        Configuration unwritable = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
        ((SendKeySection)unwritable.GetSection("sendKeySettings")).Active = "other";
        File.Delete(map.ExeConfigFilename);
        Directory.CreateDirectory(map.ExeConfigFilename);
        string[] answer = Settings.Save(unwritable);
        // On failure Save answers "500" together with a non-empty message.
        Assert.Equal("500", answer[0]);
        Assert.NotEqual("", answer[1]);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void ApplicationSettings_ReadTheAppSettingsAndTheDataFolder()
    {
        Assert.True(ApplicationSettings.Standalone);
        Assert.False(ApplicationSettings.Trayicon);
        Assert.True(ApplicationSettings.Logging);
        Assert.Equal("tests.log", ApplicationSettings.LoggingFilename);
        Assert.Equal("sytetoBTA.config", ApplicationSettings.ConfigFilename);

        string common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        // By default the data folder lies below the common application data folder; the first line
        // of appdata_path.ini replaces the part after it, and the second line is not used.
        Assert.Equal(common + "\\syteto\\sytetoBTA\\2011", ApplicationSettings.RoamingUserConfigPath);
        string ini = Path.Combine(Application.StartupPath, "appdata_path.ini");
        try
        {
            File.WriteAllText(ini, "\\elsewhere\n\\ignored\n");
            Assert.Equal(common + "\\elsewhere", ApplicationSettings.RoamingUserConfigPath);
        }
        finally
        {
            File.Delete(ini);
        }

        // Keeps the first n dot-separated parts, or all of them when there are fewer.
        Assert.Equal("1.2", ApplicationSettings.Subversion("1.2.3.4", 2));
        Assert.Equal("5", ApplicationSettings.Subversion("5", 3));
        Assert.Equal("1.2.3.4", ApplicationSettings.Subversion("1.2.3.4", 4));
    }

    [Fact]
    public void XmlSettingsLoader_LoadGivesBackWhatSaveWrote()
    {
        string file = Path.GetTempFileName();
        XmlSettingsLoader.Save(file, new[] { "Laser 1", "0815" }, typeof(string[]));
        Assert.Equal(new[] { "Laser 1", "0815" }, XmlSettingsLoader.Load(file, typeof(string[])));
        File.Delete(file);
        // Loading a deleted file throws FileNotFoundException; saving to a path below a file
        // throws an IOException.
        Assert.Throws<FileNotFoundException>(() => XmlSettingsLoader.Load(file, typeof(string[])));
        Assert.ThrowsAny<IOException>(() => XmlSettingsLoader.Save(Path.Combine(file, "settings.xml"), new[] { "x" }, typeof(string[])));
    }

    [Fact]
    public void Logger_WritesIntoTheLogFileOfTheDataFolder()
    {
        string marker = "marker " + Guid.NewGuid();
        Assert.True(Logger.IsInfoEnabled);
        Logger.L.Info(marker);

        string log = Path.Combine(ApplicationSettings.RoamingUserConfigPath, ApplicationSettings.LoggingFilename);
        // The log path, the data folder plus the logging file name, is also set in the environment
        // variable BJCBTA_LOGFILE.
        Assert.Equal(log, Environment.GetEnvironmentVariable("BJCBTA_LOGFILE"));
        // FileShare.ReadWrite lets the file open even while another stream still has it open for
        // writing.
        using (StreamReader reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
        {
            Assert.Contains(marker, reader.ReadToEnd());
        }
    }
}
