using System;
using System.Configuration;
using System.Globalization;
using System.IO;

namespace ALNEVIO.RSProduction.Data.Client.Model.Settings
{
    /// <summary>
    /// The client's own settings: the appSettings entries of the program's configuration file,
    /// numbers written in the invariant form ("0.85"). A key that is missing or can't be read gives
    /// 0 or false. When the file is edited, the entries are read anew and SettingsChanged is raised.
    /// </summary>
    public class ClientFrameworkConfiguration
    {
        private static readonly Lazy<ClientFrameworkConfiguration> instance = new Lazy<ClientFrameworkConfiguration>(() => new ClientFrameworkConfiguration());

        private readonly FileSystemWatcher watcher;

        public static ClientFrameworkConfiguration Instance
        {
            get { return instance.Value; }
        }

        public event Action SettingsChanged;

        private ClientFrameworkConfiguration()
        {
            var file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            var folder = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
            {
                watcher = new FileSystemWatcher(folder, Path.GetFileName(file));
                watcher.Changed += (s, e) => OnFileChanged();
                watcher.Created += (s, e) => OnFileChanged();
                watcher.EnableRaisingEvents = true;
            }
        }

        private void OnFileChanged()
        {
            ConfigurationManager.RefreshSection("appSettings");
            SettingsChanged?.Invoke();
        }

        public double Getfloat(string key)
        {
            double value;
            return double.TryParse(ConfigurationManager.AppSettings[key], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public bool Getbool(string key)
        {
            bool value;
            return bool.TryParse(ConfigurationManager.AppSettings[key], out value) && value;
        }
    }
}
