/*
 * Holds connection, proxy, identity and timing settings with built-in defaults, and persists them
 * as XML. Load reads a file through XmlSerializer or falls back to defaults when the file is
 * absent, then records the path so that a later Save rewrites that same file. Some getters return
 * derived values rather than what was stored, and XmlSerializer writes those derived values when
 * saving.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace PriroRia.Data
{
    [Serializable]
    public class ButlerSettings : IButlerSettings
    {
        private string _proxyAddress = "";

        [DataMember]
        public string JobServerUrl { get; set; } = "http://jobs.example/999999/api/data/";

        [DataMember]
        public string WorkingDirectory { get; set; } = Path.GetTempPath();

        [DataMember]
        public string TempDirectory { get; set; } = Path.GetTempPath();

        public string Settingspath { get; set; } = @".\settings.xml";

        [DataMember]
        public int TimeBetweenAliveMessages { get; set; } = 60000;

        private int _checkForJobDelay = 15000;

        [DataMember]
        public int CheckForJobDelay
        {
            // Never below _minConnectDelay: a stored 1000 reads back as 5000, while 20000 reads
            // back unchanged, and Save writes the clamped value.
            get { return Math.Max(_checkForJobDelay,_minConnectDelay); }
            set { _checkForJobDelay= value; }
        }

        private int _tryConnectButlerDelay = 30000;

        [DataMember]
        public int TryConnectButlerDelay
        {
            // Same floor as CheckForJobDelay, so the 30000 default passes through unchanged.
            get { return Math.Max(_tryConnectButlerDelay, _minConnectDelay); }
            set { _tryConnectButlerDelay = value; }
        }

        private int _minConnectDelay = 5000;

        private Guid? _instanceID;

        [DataMember]
        public Guid? InstanceID
        {
            get
            {
                return _instanceID;
            }
            set
            {
                _instanceID = value;
            }
        }

        private string _jobServerUrl = "";
        private string _installation = "";
        private string _terminalType = "Standalone installation";

        public string ButlerName
        {
            // Always the local machine name; assignments, including those from deserialization,
            // are discarded.
            get { return Environment.MachineName; }
            set { }
        }

        [DataMember]
        public bool WatchdogIsActive { get; set; }

        [DataMember]
        public string Installation { get; set; } = "999999";

        [DataMember]
        public string TerminalType { get; set; } = "OfficeToolsModule";

        [DataMember]
        public bool ProxyEnabled { get; set; }

        [DataMember]
        public string ProxyAddress
        {
            get
            {
                // A blank or whitespace address falls back to JobServerUrl; because Save
                // serializes this getter, the file then holds that URL explicitly, and after a
                // reload the address no longer follows later JobServerUrl changes.
                if (string.IsNullOrWhiteSpace(_proxyAddress))
                {
                    return JobServerUrl;
                }
                return _proxyAddress;
            }
            set
            {
                _proxyAddress = value;
            }
        }

        [DataMember]
        public int ProxyPort { get; set; } = 8080;

        [DataMember]
        public bool ForwardProxyCredentials { get; set; }

        public string Version { get; set; } = "N/A";

        public void Save()
        {
            var ser = new XmlSerializer(typeof(ButlerSettings));
            // File.Create replaces any existing file, and the default path is relative to the
            // process's current directory.
            using (var file = File.Create(Settingspath))
            {
                ser.Serialize(file, this);
            }
        }

        public static IButlerSettings Load(string filename)
        {
            ButlerSettings settings;
            if (File.Exists(filename))
            {
                var ser = new XmlSerializer(typeof(ButlerSettings));
                using (var file = File.OpenRead(filename))
                {
                    settings = ser.Deserialize(file) as ButlerSettings;
                }
            }
            else
            {
                settings = new ButlerSettings();
            }
            // Overrides any path stored inside the file, so Save writes back to the loaded file,
            // or creates it there if it was missing.
            settings.Settingspath = filename;
            return settings;
        }
    }
}
