/*
 * Builds a SQL Server time-series service from component settings and registers it in the system
 * container. GetDefaultComponentSettings supplies the setting entries with their defaults, and
 * InitializeComponent reads them back by Id. It then parses the numeric and boolean options,
 * constructs SQLServerTimeSeriesService and registers that instance. Construction failures are
 * logged rather than thrown, which leaves no service registered.
 */
using Library.Data;
using Library.DataProxy.Model;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using System.Linq;

namespace Component.SQLServerTimeSeriesService
{
    public class SQLServerTimeSeriesServiceComponent : IComponent
    {
        //Component Settings GUIDs

        private readonly Guid DATABASEURL_GUID = new Guid("b1825e84-1123-42ee-ba37-e4f724868370");
        private readonly Guid DATABASEUSER_GUID = new Guid("5d44ea8d-050e-4b4f-98b0-67954fe0733b");
        private readonly Guid DATABASEPASSWORD_GUID = new Guid("ecdc665f-d9b5-4e2c-a729-40b2bb9b5dff");
        private readonly Guid DATABASENAME_GUID = new Guid("c124446e-b760-4444-9a44-dcbc5a0f0e2b");
        private readonly Guid SEGMENTSIZE_GUID = new Guid("ae8e5cba-8882-4fed-9844-92686162db16");
        private readonly Guid BATCHSIZE_GUID = new Guid("1975faac-3f48-427a-93bb-39bde601c0fc");
        private readonly Guid INSERTINTERVAL_GUID = new Guid("1c87945d-f332-434f-aada-a6372b15f92e");
        /// <summary>
        /// Used when the matching setting is missing, so Encrypt and TrustServerCertificate end up
        /// false.
        /// </summary>
        private const bool ENCRYPT_DEFAULT_VALUE = false;
        private const bool TRUST_SERVER_CERTIFICATE_DEFAULT_VALUE = false;
        /// <summary>
        /// Kept as strings and turned into Guids at lookup. GetDefaultComponentSettings omits these
        /// two settings, so they take effect only if supplied elsewhere.
        /// </summary>
        private const string ENCRYPT_SETTING_ID = "c8f3a1b2-4d5e-6f70-8192-a3b4c5d6e7f8";
        private const string TRUST_SERVER_CERTIFICATE_SETTING_ID = "d9e4b2c3-5e6f-7081-92a3-b4c5d6e7f809";

        /// <summary>
        /// Stamped as ComponentID on every default setting.
        /// </summary>
        private readonly Guid componentId = new Guid("2b012c28-e599-4f28-8f8a-5755efbb96e6");
        private readonly string componentCaption = "SQL Server Time series service component";
        private readonly string componentDescription = "API for storing time data series in SQL Servystem.Container.RegisterInstanceer";

        public Guid ComponentId { get { return componentId; } }
        public string ComponentCaption { get { return componentCaption; } }
        public string ComponentDescription { get { return componentDescription; } }
        /// <summary>
        /// The URL of the database
        /// </summary>
        public string DatabaseURL { get; set; }
        /// <summary>
        /// The name of the database
        /// </summary>
        public string DatabaseName { get; set; }
        /// <summary>
        /// User authentication username for database
        /// </summary>
        public string DatabaseUserName { get; set; }
        /// <summary>
        /// User authentication password for database
        /// </summary>
        public string DatabasePassword { get; set; }
        /// <summary>
        ///The service address to use for web service calls
        /// </summary>
        public string ServiceAddress { get; set; }
        /// <summary>
        /// The default length of time series data frames
        /// </summary>
        public int SegmentSize { get; set; }
        public int BatchSize { get; set; }
        public int MillisecondsBetweenSQLInserts { get; set; }
        /// <summary>
        /// Whether to encrypt SQL Server connections (Encrypt=True)
        /// </summary>
        public bool Encrypt { get; set; }
        /// <summary>
        /// Whether to trust the server certificate without validation (TrustServerCertificate=True)
        /// </summary>
        public bool TrustServerCertificate { get; set; }

        /// <summary>
        /// Returns seven entries. The numeric values must stay integer strings, because
        /// InitializeComponent runs int.Parse on them.
        /// </summary>
        public List<ComponentSetting> GetDefaultComponentSettings()
        {
            List<ComponentSetting> settings = new List<ComponentSetting>
            {
                new ComponentSetting
                {
                    ComponentID = ComponentId, Id = DATABASEURL_GUID, SettingName = "DatabaseURL", Value = string.Empty
                },
                new ComponentSetting
                {
                    ComponentID = ComponentId, Id = DATABASENAME_GUID, SettingName = "DatabaseName", Value = string.Empty
                },
                new ComponentSetting
                {
                    ComponentID = ComponentId, Id = DATABASEUSER_GUID, SettingName = "DatabaseUser", Value = string.Empty
                },
                new ComponentSetting
                {
                    ComponentID = ComponentId, Id = DATABASEPASSWORD_GUID, SettingName = "DatabasePassword", Value = string.Empty
                },
                new ComponentSetting
                {
                    ComponentID = ComponentId, Id = SEGMENTSIZE_GUID, SettingName = "SegmentSize", Value = "4096"
                },
                new ComponentSetting
                {
                    ComponentID = ComponentId, Id = BATCHSIZE_GUID, SettingName = "BatchSize", Value = "2048"
                },
                new ComponentSetting
                {
                    ComponentID = ComponentId, Id = INSERTINTERVAL_GUID, SettingName = "MillisecondsBetweenSQLInserts", Value = "1000"
                }
            };

            return settings;
        }

        long installationId;
        /// <summary>
        /// Kept so the catch in InitializeComponent can log through it.
        /// </summary>
        ISystemManager systemManager;
        /// <summary>
        /// Stays null when the service constructor throws.
        /// </summary>
        ITimeSeriesService timeSeriesService;

        /// <summary>
        /// Each lookup takes the first setting with a matching Id, so duplicate Ids resolve to the
        /// earliest one. If DatabaseURL comes out empty, all four connection fields are reread from
        /// a second set of Ids. The int.Parse calls sit outside the try, so a value such as "abc"
        /// throws FormatException to the caller. A missing numeric setting uses its literal
        /// default, e.g. BatchSize becomes 2048. bool.TryParse sets its output to false on failure,
        /// so "yes" gives false, while "True" gives true.
        /// </summary>
        public void InitializeComponent(ISystemManager system, List<ComponentSetting> settings, long installationID)
        {
            installationId=installationID;
            systemManager = system;

            DatabaseURL = settings.Where(x => x.Id == DATABASEURL_GUID).Select(x => x.Value).FirstOrDefault() ?? string.Empty;
            DatabaseName = settings.Where(x => x.Id == DATABASENAME_GUID).Select(x => x.Value).FirstOrDefault() ?? string.Empty;
            DatabaseUserName = settings.Where(x => x.Id == DATABASEUSER_GUID).Select(x => x.Value).FirstOrDefault() ?? string.Empty;
            DatabasePassword = settings.Where(x => x.Id == DATABASEPASSWORD_GUID).Select(x => x.Value).FirstOrDefault() ?? string.Empty;

            if(DatabaseURL == "")
            {
                DatabaseURL = settings.Where(x => x.Id == new Guid("5a23d8ce-02aa-4840-b0e7-d91985f32394")).Select(x => x.Value).FirstOrDefault() ?? string.Empty;
                DatabaseName= settings.Where(x => x.Id == new Guid("2fbd6268-a787-423b-80bc-baa28d2d41a7")).Select(x => x.Value).FirstOrDefault() ?? string.Empty;
                DatabaseUserName = settings.Where(x => x.Id == new Guid("793af8e5-b816-4241-96d0-e696db6a2412")).Select(x => x.Value).FirstOrDefault() ?? string.Empty;
                DatabasePassword= settings.Where(x => x.Id == new Guid("8c9ac8cb-23dd-4355-be0f-a563716e6803")).Select(x => x.Value).FirstOrDefault() ?? string.Empty;
            }

            var segmentSize = settings.Where(x => x.Id == SEGMENTSIZE_GUID).Select(x => x.Value).FirstOrDefault() ?? "4096";
            SegmentSize= int.Parse(segmentSize);
            var batchSize = settings.Where(x => x.Id == BATCHSIZE_GUID).Select(x => x.Value).FirstOrDefault() ?? "2048";
            BatchSize = int.Parse(batchSize);
            var insertInterval = settings.Where(x => x.Id == INSERTINTERVAL_GUID).Select(x => x.Value).FirstOrDefault() ?? "1000";
            MillisecondsBetweenSQLInserts = int.Parse(insertInterval);

            // Read optional security settings — default to false for backward compatibility
            var encryptRaw = settings.Where(x => x.Id == new Guid(ENCRYPT_SETTING_ID)).Select(x => x.Value).FirstOrDefault() ?? string.Format("{0}", ENCRYPT_DEFAULT_VALUE);
            bool.TryParse(encryptRaw, out var encrypt);
            Encrypt = encrypt;
            var trustCertRaw = settings.Where(x => x.Id == new Guid(TRUST_SERVER_CERTIFICATE_SETTING_ID)).Select(x => x.Value).FirstOrDefault() ?? string.Format("{0}", TRUST_SERVER_CERTIFICATE_DEFAULT_VALUE);
            bool.TryParse(trustCertRaw, out var trustCert);
            TrustServerCertificate = trustCert;

            try
            {
                timeSeriesService = new SQLServerTimeSeriesService(DatabaseURL, DatabaseName, DatabaseUserName, DatabasePassword, SegmentSize, BatchSize,
                    MillisecondsBetweenSQLInserts, system.Log, Encrypt, TrustServerCertificate);
                system.Container.RegisterInstance(timeSeriesService);
            }
            catch (Exception)
            {
                systemManager.Log.Information("SQLTimeService component could not initialize", "SQLServerTimeSeriesServiceComponent");
            }
        }

        /// <summary>
        /// Returns a fresh instance with no settings or service. InitializeComponent must be called
        /// on it before use.
        /// </summary>
        public IComponent Clone()
        {
            return new SQLServerTimeSeriesServiceComponent();
        }
    }
}
