/*
 * Sets up log4net once, in the static constructor, and exposes three switches telling whether
 * info, error and debug logging are on. When the Logging setting is off, configuration is skipped
 * and all three stay false. When it is on, the log path is built from the roaming config folder
 * and the filename setting. It is published as a process environment variable before log4net is
 * configured, so the XML setup can refer to it. The switches have setters, so other code can
 * change them afterwards.
 */
using System.Runtime.InteropServices;

namespace lordaTia
{
    public class Logger
    {
        [DllImport("kernel32.dll", SetLastError=true)]
        static extern bool SetEnvironmentVariable(string lpName, string lpValue);

        public static readonly log4net.ILog L = log4net.LogManager.GetLogger(typeof(Logger));

        static Logger()
        {
            _isInfoEnabled = false;
            _isErrorEnabled = false;
            _isDebugEnabled = false;
            if (ApplicationSettings.Logging == true)
            {

                string logfile = System.IO.Path.Combine(ApplicationSettings.RoamingUserConfigPath, ApplicationSettings.LoggingFilename);
                SetEnvironmentVariable("BJCBTA_LOGFILE", logfile);
                log4net.Config.XmlConfigurator.Configure();

                // Each switch takes the level log4net reports after Configure.
                _isInfoEnabled = (L.IsInfoEnabled && ApplicationSettings.Logging) ? true : false;
                _isErrorEnabled = (L.IsErrorEnabled && ApplicationSettings.Logging) ? true : false;
                _isDebugEnabled = (L.IsDebugEnabled && ApplicationSettings.Logging) ? true : false;
            }
        }

        private static bool _isInfoEnabled;
        public static bool IsInfoEnabled { 
            get { return _isInfoEnabled;  }
            set { _isInfoEnabled = value; }
        }

        private static bool _isErrorEnabled;
        public static bool IsErrorEnabled
        {
            get { return _isErrorEnabled; }
            set { _isErrorEnabled = value; }
        }

        private static bool _isDebugEnabled;
        public static bool IsDebugEnabled
        {
            get { return _isDebugEnabled; }
            set { _isDebugEnabled = value; }
        }
    }
}
