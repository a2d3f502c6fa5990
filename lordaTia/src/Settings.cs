/*
 * Opens the application configuration from a mapped file name, preferring a roaming copy kept in
 * the data folder. On first use that copy is made from the file of the same name beside the
 * executable. If any step of preparing that copy fails, it falls back to reading the executable's
 * file alone. Each typed section accessor calls Config again, so every access opens a new
 * Configuration object. To keep edits, a caller has to hold one Config instance, take sections
 * from it and pass that same instance to Save.
 */
using System;
using System.Configuration;
using System.IO;
using System.Windows.Forms;

namespace lordaTia
{
    public class Settings
    {
        public static string[] Save(Configuration config)
        {
            try
            {
                // Modified mode writes only changed settings, and false means unchanged sections
                // are not forced into the file.
                config.Save(ConfigurationSaveMode.Modified,false);
                // The result is a status pair: "100" with an empty message on success, or "500"
                // with the exception message; exceptions never escape Save.
                return new string[] { "100", "" };
            }
            catch (Exception e)
            {
                return new string[] { "500", e.Message };
            }
        }

        public static Configuration Config
        {
            get
            {
                string local_config = ApplicationSettings.ConfigFilename;

                ExeConfigurationFileMap configMap = new ExeConfigurationFileMap();
                configMap.ExeConfigFilename = local_config;
                configMap.RoamingUserConfigFilename = ApplicationSettings.RoamingUserConfigPath + "\\" + local_config;
                bool hasRoaming = false;
                try
                {

                    if (!System.IO.Directory.Exists(ApplicationSettings.RoamingUserConfigPath))
                    {
                        System.IO.Directory.CreateDirectory(ApplicationSettings.RoamingUserConfigPath);
                    }
                    // An existing roaming copy is never overwritten, so edits saved there persist
                    // across runs.
                    if (!File.Exists(configMap.RoamingUserConfigFilename))
                    {
                        File.Copy(Path.GetDirectoryName(Application.ExecutablePath) + "\\" + configMap.ExeConfigFilename, configMap.RoamingUserConfigFilename);
                    }
                    hasRoaming = File.Exists(configMap.RoamingUserConfigFilename);
                }
                catch
                {
                    // A missing source file or a denied folder or copy lands here and selects the
                    // executable-only configuration.
                    hasRoaming = false;    
                }
                if (hasRoaming)
                {
                    // At PerUserRoaming the roaming file is layered over the executable's file,
                    // and saves go to the roaming file.
                    return ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.PerUserRoaming);
                }
                else
                {
                    return ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
                }
            }
        }

        public static KeyboardLayoutSection KeyboardLayout
        {
            get
            {
                // GetSection returns null for an undeclared section, and a declared section of
                // another type makes this cast throw InvalidCastException.
                return (KeyboardLayoutSection)Config.GetSection("keyboardLayoutSettings");
            }
        }

        public static SendKeySection SendKey
        {
            get
            {
                return (SendKeySection)Config.GetSection("sendKeySettings");
            }
        }

        public static DeviceSection Device
        {
            get
            {
                return (DeviceSection)Config.GetSection("deviceSettings");
            }
        }

        public static BaseSection Base
        {
            get
            {
                return (BaseSection)Config.GetSection("baseSettings");
            }
        }

        public static ProtocolSection Protocol
        {
            get
            {
                return (ProtocolSection)Config.GetSection("protocolSettings");
            }
        }


    }
}
