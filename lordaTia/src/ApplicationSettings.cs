using System;
using System.Windows.Forms;
using System.IO;

namespace lordaTia
{
    /// <summary>
    /// Static class for all application wide settings.
    /// </summary>
    public class ApplicationSettings
    {
        /// <summary>
        /// If True then Stand Alone mode, else False Bluetooth socket and inoput buffer active
        /// </summary>
        public static bool Standalone
        {
            get
            {
                try
                {
                    // Convert.ToBoolean returns false for a missing key and throws on text other
                    // than "True" or "False" in any case, so a typo also ends up as false.
                    return Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["application_standalone"]);
                }
                catch
                {

                }
                // Reached only when the value could not be parsed; a bad setting never stops
                // startup.
                return false;
            }
        }

        /// <summary>
        /// If True then app listens to begin trigger and sets window handle to scanner 
        /// </summary>
        public static bool Trayicon
        {
            get
            {
                try
                {
                    // Same parsing rule as Standalone: missing or unparsable text gives false.
                    return Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["application_trayicon"]);
                }
                catch
                {

                }
                return false;
            }
        }

        public static bool Logging
        {
            get
            {
                try
                {
                    return Convert.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["application_logging"]);
                }
                catch
                {

                }
                return false;
            }
        }

        public static string LoggingFilename
        {
            get
            {
                try
                {
                    // As in ConfigFilename, an empty or missing value falls back to the default name.
                    string s = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["logging_filename"]);
                    if (!string.IsNullOrEmpty(s)) return s;
                }
                catch
                {

                }
                return "sytetoBTA.log";
            }
        }

        public static string ConfigFilename
        {
            get
            {
                try
                {
                    string s = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["config_filename"]);
                    // An empty or missing value falls back to the default name.
                    if (string.IsNullOrEmpty(s)) return "sytetoBTA.config";
                    else return s;
                }
                catch
                {

                }
                return "sytetoBTA.config";
            }
        }

        public static string RoamingUserConfigPath
        {
            get
            {
                string path="\\syteto\\sytetoBTA\\2011";
                // An optional file beside the executable can replace the data folder; only its
                // first line is read, and an empty file leaves the default.
                string inifile = Application.StartupPath + "\\appdata_path.ini";
                if (File.Exists(inifile))
                {
                    string[] lines = File.ReadAllLines(inifile);
                    if (lines.Length > 0) path=lines[0]; 
                }
                    
                // The path is appended as text, so it must start with a backslash, e.g.
                // "\syteto\sytetoBTA\2011".
                return System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + path;
            }
        }

        #region Helper Funcs
        public static string Subversion(int places)
        {
            return Subversion(Application.ProductVersion, places);
        }

        public static string Subversion(string version_str, int places)
        {
            if (places < 1 || places > 3) return version_str;
            string[] version = version_str.Split('.');
            // Split never returns null, so this check is never true.
            if (version == null) return version_str;
            string ver = "";
            for (int i = 0; i < places; i++)
            {
                // Shorter versions give fewer parts, e.g. ("5", 3) gives "5".
                if (i < version.Length)
                {
                    if (i > 0) ver += ".";
                    ver += version[i];
                }
            }
            return ver;
        }
        #endregion
    }
}
