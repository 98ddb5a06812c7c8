/*
 * Holds the Butler's configuration with built-in defaults and persists it as XML through
 * XmlSerializer. Load reads a settings file, restores it from a backup copy when deserialization
 * fails, and returns defaults when the file is absent. It then records the path it was given in
 * Settingspath. Save writes to that path and then copies the result over the backup. The two delay
 * getters never return less than the minimum connect delay.
 */
using PriroRia.Data;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Net.NetworkInformation;
using System.Xml.Serialization;

namespace Component.ButlerService
{
    /// <summary>
    /// A class that holds settings for the Butler.
    /// </summary>
    [Serializable]
    public class ServerButlerSettings : IButlerSettings
    {
        bool _proxyEnabled = false;
        string _proxyAddress = "";
        int _proxyPort = 8080;
        int _checkForJobDelay = 15 * 1000;
        int _tryConnectButlerDelay = 30 * 1000;
        /// <summary>
        /// Evaluated per instance at construction, so both directories default to the current
        /// user's temp path.
        /// </summary>
        string _workingDirectory = System.IO.Path.GetTempPath();
        string _tempDirectory = System.IO.Path.GetTempPath();
        /// <summary>
        /// Relative paths resolve against the process's current directory.
        /// </summary>
        string _settingspath = "LocalStorage\\ButlerSettings.xml";
        string _backupsettingspath = "LocalStorage\\ButlerSettings_backup.xml";
        string _butlerName = "";
        int _timeBetweenAliveMessages = 60 * 1 * 1000;//  One minute
        string _version = "N/A";
        /// <summary>
        /// No property exposes this field and nothing in the class assigns it, so the 5-second
        /// floor on CheckForJobDelay and TryConnectButlerDelay is fixed.
        /// </summary>
        int _minConnectDelay = 5 * 1 * 1000;//  5 seconds
        string _jobServerUrl = "";
        string _installation = "";
        string _terminalType = "Standalone installation";
        Guid? _instanceID = null;


        /// <summary>
        /// XmlSerializer ignores DataMember and serializes every public read/write property,
        /// including those without the attribute such as JobServerUrl and Settingspath.
        /// </summary>
        [DataMember()]
        public int CheckForJobDelay
        {
            // The value is clamped on read, not on write, so storing 2000 still returns 5000.
            // Because XmlSerializer reads through this getter, a saved file holds the clamped
            // value.
            get { return Math.Max(this._checkForJobDelay, this._minConnectDelay); }
            set { this._checkForJobDelay = value; }
        }

        [DataMember()]
        public int TryConnectButlerDelay
        {
            get { return Math.Max(this._tryConnectButlerDelay, this._minConnectDelay); }
            set { this._tryConnectButlerDelay = value; }
        }

        [DataMember()]
        public Guid? InstanceID
        {
            get { return _instanceID; }
            set { _instanceID = value; }
        }
        
        public string JobServerUrl
        {
            get { return this._jobServerUrl; }
            set { this._jobServerUrl = value; }
        }

        [DataMember()]
        public string WorkingDirectory
        {
            get { return _workingDirectory; }
            set { _workingDirectory = value; }
        }

        [DataMember()]
        public string TempDirectory
        {
            get { return _tempDirectory; }
            set { _tempDirectory = value; }
        }

        public string Settingspath
        {
            get { return _settingspath; }
            set { _settingspath = value; }
        }

        public string BackupSettingspath
        {
            get { return _backupsettingspath; }
            set { _backupsettingspath = value; }
        }

        public string ButlerName
        {
            get { return _butlerName; }
            set { _butlerName = value; }
        }

        [DataMember()]
        public int TimeBetweenAliveMessages
        {
            get { return _timeBetweenAliveMessages; }
            set { _timeBetweenAliveMessages = value; }
        }

        public string Installation
        {
            get
            {
                return _installation;
            }
            set
            {
                _installation = value;
            }
        }

        [DataMember()]
        public string TerminalType
        {
            get { return this._terminalType; }
            set { this._terminalType = value; }
        }

        [DataMember()]
        public bool ForwardProxyCredentials
        {
            get;
            set;
        }

        public string Version
        {
            get { return this._version; }
            set { this._version = value; }
        }

        bool _watchdogIsActive = false;
        public bool WatchdogIsActive
        {
            get { return _watchdogIsActive; }
            set { _watchdogIsActive = value; }
        }

        public bool ProxyEnabled
        {
            get { return _proxyEnabled; }
            set { _proxyEnabled = value; }
        }

        /// <summary>
        /// An empty or whitespace proxy address falls back to JobServerUrl, so the proxy address
        /// defaults to the job server URL.
        /// </summary>
        public string ProxyAddress
        {
            get
            {
                if (String.IsNullOrWhiteSpace(_proxyAddress))
                    return JobServerUrl;
                else
                    return _proxyAddress;
            }
            set { _proxyAddress = value; }
        }

        public int ProxyPort
        {
            get { return _proxyPort; }
            set { _proxyPort = value; }
        }


        /// <summary>
        /// File.Create truncates any existing file. The backup copy runs only after the using block
        /// has closed the stream, so it copies the complete file. An exception while serializing
        /// skips the copy and leaves the previous backup intact.
        /// </summary>
        public void Save()
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ServerButlerSettings));
            using (FileStream file = System.IO.File.Create(_settingspath))
            {
                serializer.Serialize(file, this);
            }
            File.Copy(_settingspath, _backupsettingspath, true);
        }

        /// <summary>
        /// If reading or deserializing fails, the primary file is overwritten from the fixed backup
        /// path and read again, and a second failure propagates. Setting Settingspath afterwards
        /// replaces whatever path was stored in the file, so a later Save writes back to the file
        /// that was loaded.
        /// </summary>
        public static IButlerSettings Load(string filename)
        {
            IButlerSettings retval;

            if (System.IO.File.Exists(filename))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ServerButlerSettings));
                try
                {
                    using (FileStream file = System.IO.File.OpenRead(filename))
                    {
                        retval = serializer.Deserialize(file) as ServerButlerSettings;
                    }
                }
                catch (Exception)
                {
                    File.Copy("LocalStorage\\ButlerSettings_backup.xml", filename, true);
                    using (FileStream file = System.IO.File.OpenRead(filename))
                    {
                        retval = serializer.Deserialize(file) as ServerButlerSettings;
                    }
                }

            }
            else
            {
                retval = new ServerButlerSettings();
            }

            retval.Settingspath = filename;
            return retval;
        }
    }
}
