/*
 * Configures and starts a synchronization hub connection (the RSWCFHub base) from this component's
 * settings. GetDefaultComponentSettings supplies string-valued setting records keyed by fixed
 * Guids. InitializeComponent looks those same Guids up in the settings it is given, parses the
 * values onto hub properties, marks the client type and calls StartConnection with a JSON local
 * store.
 */
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using Library.Data;
using Library.Data.Interfaces;
using Library.DataRepositoryShared;
using Library.Syncronization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Component
{
    public class RSServerSyncClient : RSWCFHub, IComponent,IDataStore,ISyncClient
    {
        /// <summary>
        /// Clone depends on this parameterless constructor, and all configuration happens later in
        /// InitializeComponent.
        /// </summary>
        public RSServerSyncClient() : base(null)
        {

        }

        /// <summary>
        /// Stays null until InitializeComponent copies system.Log; it is also handed to the JSON
        /// local storage.
        /// </summary>
        private ALNEVIO.RSProduction.Framework.Infrastructure.ILog _log;

        /// <summary>
        /// Every default setting record carries this id as its ComponentID.
        /// </summary>
        Guid _ComponentId = new Guid("87ee8af8-522c-470b-a95e-325c7d5a4ef4");
        public Guid ComponentId
        {
            get
            {
                return _ComponentId;
            }
        }

        /// <summary>
        /// InitializeComponent finds settings by these ids, not by SettingName, so changing one of
        /// these Guids leaves any value stored under the old id unread.
        /// </summary>
        Guid _ServerURLSetting = new Guid("ecb76143-7035-4f59-9947-e1dd507c49f8");
        Guid _UpdateSleepTimeSetting = new Guid("a3d20bc2-ae1d-42a1-9924-ab0bbad126f3");
        Guid _IsMainHubSetting = new Guid("55d72aef-90ee-4504-affa-b002e19f7c61");
        Guid _UseTimeServerSetting = new Guid("7a137121-61ac-4e01-a97f-db3ece1e2cf1");
        Guid _ForceSetSystemTimeSetting = new Guid("df8c0a0e-fb0a-4ddc-b8d3-3c5c0334ad1b");
        Guid _TimeServerURLSetting = new Guid("e46913e1-bc57-4613-8de9-0390d5505b54");
        Guid _PortNumberSetting = new Guid("11e5d984-ee77-4802-ad48-0fab4f824086");
        Guid _DisableHttpPSetting = new Guid("2ebbe582-cbfd-4450-97c3-2eaacc0ae0c5");
        Guid _CertificateThumbprintSetting = new Guid("05161e21-077d-4ca1-ade8-fb03d0020421");
        Guid _DisableCertificateValidationSetting = new Guid("8bfe124b-3d62-4566-a371-bfe3654aa718");
        Guid _DisableCallAuthenticationSetting = new Guid("4ff9e5fb-835f-451e-b353-63ef331f150b");

        public string ComponentCaption
        {
            get
            {
                return "Syncronization Client/Hub";
            }
        }

        public string ComponentDescription
        {
            get
            {
                return "Syncronization Client/Hub";
            }
        }

        /// <summary>
        /// Values are text and are parsed on initialization; for example, "10000" for
        /// UpdateSleepTime becomes the int 10000.
        /// </summary>
        public List<ComponentSetting> GetDefaultComponentSettings()
        {
            return new List<ComponentSetting>()
            {
                new ComponentSetting(){ ComponentID = this.ComponentId, Id = _ServerURLSetting, SettingName="ServerURL",  Value = "" },
                new ComponentSetting(){ ComponentID = this.ComponentId, Id = _UpdateSleepTimeSetting, SettingName="UpdateSleepTime",  Value = "10000" },
                new ComponentSetting(){ ComponentID = this.ComponentId, Id = _IsMainHubSetting, SettingName="MainHub",  Value = "True" },
                new ComponentSetting(){ ComponentID = this.ComponentId, Id = _UseTimeServerSetting, SettingName="UseTimeServer",  Value = "False" },
                new ComponentSetting(){ ComponentID = this.ComponentId, Id = _ForceSetSystemTimeSetting, SettingName="ForceSetSystemTime",  Value = "False" },
                new ComponentSetting(){ ComponentID = this.ComponentId, Id = _TimeServerURLSetting, SettingName="TimeServerURL",  Value = "ntp1.mmo.netnod.se" },
                new ComponentSetting(){ ComponentID = this.ComponentId, Id = _PortNumberSetting, SettingName="PortNumber",  Value = "80" },
                new ComponentSetting(){ ComponentID = this.ComponentId, Id = _DisableHttpPSetting, SettingName="DisableHTTPFallback",  Value = "False" },
                new ComponentSetting(){ ComponentID = this.ComponentId, Id = _CertificateThumbprintSetting, SettingName="CertificateThumbprint",  Value = "" },
                new ComponentSetting(){ ComponentID = this.ComponentId, Id = _DisableCertificateValidationSetting, SettingName="DisableCertificateValidation",  Value = "False" },
                new ComponentSetting(){ ComponentID = this.ComponentId, Id = _DisableCallAuthenticationSetting, SettingName="DisableCallAuthentication",  Value = "False" },
            };
        }

        /// <summary>
        /// Each value is the first setting with a matching Id, or the literal after ?? when none
        /// matches. Port, sleep time, MainHub, UseTimeServer and ForceSetSystemTime go through
        /// int.Parse or bool.Parse, so a malformed value such as "ten" throws before
        /// StartConnection runs. The three Disable flags compare lowercased text to "true", so any
        /// other text, including empty, means false. Local storage is two directories above the
        /// application base directory, and CurrentSystem is assigned only after StartConnection
        /// returns.
        /// </summary>
        public void InitializeComponent(ISystemManager system, List<ComponentSetting> settings, long InstallationID)
        {
            _log = system.Log;

            var serverURL = settings.Where(x => x.Id == _ServerURLSetting).Select(x => x.Value).FirstOrDefault() ?? "";
            this.PortNumber = int.Parse(settings.Where(x => x.Id == _PortNumberSetting).Select(x => x.Value).FirstOrDefault() ?? "80");
            var updateSleepTime = int.Parse(settings.Where(x => x.Id == _UpdateSleepTimeSetting).Select(x => x.Value).FirstOrDefault() ?? "10000");
            var isMainHub = bool.Parse(settings.Where(x => x.Id == _IsMainHubSetting).Select(x => x.Value).FirstOrDefault() ?? "False");
            this.UseTimeServer = bool.Parse(settings.Where(x => x.Id == _UseTimeServerSetting).Select(x => x.Value).FirstOrDefault() ?? "False");
            this.ForceSetSystemClock = bool.Parse(settings.Where(x => x.Id == _ForceSetSystemTimeSetting).Select(x => x.Value).FirstOrDefault() ?? "False");
            this.TimeServerURL = settings.Where(x => x.Id == _TimeServerURLSetting).Select(x => x.Value).FirstOrDefault() ?? "ntp1.mmo.netnod.se";

            this.IsMainHub = isMainHub;
            this.SaveChangeData = true;
            this.DisableHTTPFallback = (settings.Where(x => x.Id == _DisableHttpPSetting).Select(x => x.Value).FirstOrDefault() ?? "").ToLower() == "true";
            this.CertificateThumbprint = settings.Where(x => x.Id == _CertificateThumbprintSetting).Select(x => x.Value).FirstOrDefault() ?? "";
            this.DisableCertificateValidation = (settings.Where(x => x.Id == _DisableCertificateValidationSetting).Select(x => x.Value).FirstOrDefault() ?? "").ToLower() == "true";
            WCFServiceInstance.DisableAuthentication = (settings.Where(x => x.Id == _DisableCallAuthenticationSetting).Select(x => x.Value).FirstOrDefault() ?? "").ToLower() == "true";
            
            RSClientInformation.SetClientType(RSEntityTypes.RSServerClient);

            var LocalStorge = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\..\\LocalStorage");
            this.StartConnection(ComponentId, InstallationID, serverURL, new Library.Data.Storage.Local.JSONLocalStorage(_log, LocalStorge, true), updateSleepTime, false);

            this.CurrentSystem = system;
        }

        /// <summary>
        /// The new instance copies no settings or connection, so it needs its own
        /// InitializeComponent call.
        /// </summary>
        public IComponent Clone()
        {
            return new RSServerSyncClient();
        }

        /// <summary>
        /// The explicit implementation forwards to the base property, so ISyncClient callers and
        /// the hub read and write one shared value.
        /// </summary>
        IUserManager ISyncClient.UserManager
        {
            get
            {
                return base.UserManager;
            }
            set
            {
                base.UserManager = value;
            }
        }
    }
}
