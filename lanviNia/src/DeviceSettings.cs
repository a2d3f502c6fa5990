/*
 * An empty settings holder: its handlers for a setting changing and for settings being saved do
 * nothing, and nothing here subscribes them.
 */
using System.IO.Ports;
using System.Configuration;

namespace lanviNia
{
    internal sealed class DeviceSettings
	{
        public DeviceSettings()
        {
        }
        private void SettingChangingEventHandler(object sender, System.Configuration.SettingChangingEventArgs e)
        {
        }
        private void SettingsSavingEventHandler(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
    }
}
