/*
 * Answers device questions through the DeviceInfo plugin and supplies the database file path. The
 * path is either the configured one or DriverApp.db3 in the Personal folder.
 */
using System;
using System.IO;
using Plugin.DeviceInfo;

namespace DriverApp.Providers
{
    public class PlatformProvider : IPlatformProvider
    {
        private readonly string _dbPath;

        public PlatformProvider(string dbPath)
        {
            // A null path, meaning no setting was given, falls back to the app's Personal folder.
            _dbPath = dbPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DriverApp.db3");
        }

        public bool Simulator()
        {
            return false;
        }

        public string AppVersion()
        {
            return CrossDeviceInfo.Current.AppVersion;
        }

        public string AppBuild()
        {
            return CrossDeviceInfo.Current.AppBuild;
        }

        public string DBPath()
        {
            return _dbPath;
        }
    }
}
