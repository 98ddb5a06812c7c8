/*
 * Exposes a WCF sync client as a pluggable component. GetDefaultComponentSettings supplies
 * settings keyed by fixed Guids, and InitializeComponent reads them back by the same Guids.
 * InitializeComponent then sets TLS 1.2 process-wide, optionally gives the default proxy the
 * current user's network credentials, and calls StartConnection with a new Guid, the installation
 * id, the URL, optional JSON local storage and the sleep time. The time-server settings are
 * offered as defaults but not read in this class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Library.DataRepositoryShared;
using Library.Syncronization.WCF;
using DataRepositoryShared;
using System.Net;

namespace Component
{


    public class RSServerSyncClient : WCFClient, Library.Data.IComponent, DataRepositoryShared.Syncronization.IDataStore, Library.Data.Interfaces.ISyncClient
    {
        /// <summary>
        /// Shared by the defaults and InitializeComponent, so both refer to the same setting entry.
        /// </summary>
        private readonly Guid FORWARDPROXYCREDENTIALS_GUID = new Guid("6d106ba4-8596-483e-aeb8-3a44d784e652");

        public RSServerSyncClient() : base(null, null, true)
        {


        }
        public Guid ComponentId
        {
            get
            {
                return new Guid("87ee8af8-522c-470b-a95e-325c7d5a4ef4");

            }
        }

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

        public List<Library.Data.ComponentSetting> GetDefaultComponentSettings()
        {
            List<Library.Data.ComponentSetting> lResult = new List<Library.Data.ComponentSetting>();
            // Each Id must equal the Guid InitializeComponent matches on. Values are strings
            // parsed there, so "10000" becomes a sleep time of 10000, and non-numeric text would
            // make int.Parse throw.
            lResult.Add(new Library.Data.ComponentSetting() { ComponentID = this.ComponentId, Id = new Guid("ecb76143-7035-4f59-9947-e1dd507c49f8"), SettingName = "ServerURL", Value = "" });
            lResult.Add(new Library.Data.ComponentSetting() { ComponentID = this.ComponentId, Id = new Guid("a3d20bc2-ae1d-42a1-9924-ab0bbad126f3"), SettingName = "UpdateSleepTime", Value = "10000" });
            lResult.Add(new Library.Data.ComponentSetting() { ComponentID = this.ComponentId, Id = new Guid("55d72aef-90ee-4504-affa-b002e19f7c61"), SettingName = "MainHub", Value = "False" });
            lResult.Add(new Library.Data.ComponentSetting() { ComponentID = this.ComponentId, Id = new Guid("7a137121-61ac-4e01-a97f-db3ece1e2cf1"), SettingName = "UseTimeServer", Value = "False" });
            lResult.Add(new Library.Data.ComponentSetting() { ComponentID = this.ComponentId, Id = new Guid("df8c0a0e-fb0a-4ddc-b8d3-3c5c0334ad1b"), SettingName = "ForceSetSystemTime", Value = "False" });
            lResult.Add(new Library.Data.ComponentSetting() { ComponentID = this.ComponentId, Id = new Guid("e46913e1-bc57-4613-8de9-0390d5505b54"), SettingName = "TimeServerURL", Value = "ntp1.mmo.netnod.se" });
            lResult.Add(new Library.Data.ComponentSetting() { ComponentID = this.ComponentId, Id = new Guid("0c83333f-4d43-4f4d-85b5-32547de70974"), SettingName = "UseLocalStorage", Value = "True" });
            lResult.Add(new Library.Data.ComponentSetting() { ComponentID = this.ComponentId, Id = FORWARDPROXYCREDENTIALS_GUID, SettingName = "ForwardProxyCredentials", Value = "false" });


            return lResult;
        }

        /// <summary>
        /// A missing setting falls back through ?? to its default, but a present value that cannot
        /// be parsed throws. bool.Parse ignores case, so "false" and "False" both parse. Local
        /// storage lives two directories above the application base directory.
        /// </summary>
        public void InitializeComponent(Library.Data.ISystemManager system, List<Library.Data.ComponentSetting> settings, long InstallationID)
        {
            string url = settings.Where(x => x.Id == new Guid("ecb76143-7035-4f59-9947-e1dd507c49f8")).Select(x => x.Value).FirstOrDefault() ?? "";
            int sleepTime = int.Parse(settings.Where(x => x.Id == new Guid("a3d20bc2-ae1d-42a1-9924-ab0bbad126f3")).Select(x => x.Value).FirstOrDefault() ?? "10000");
            bool mainhub = bool.Parse(settings.Where(x => x.Id == new Guid("55d72aef-90ee-4504-affa-b002e19f7c61")).Select(x => x.Value).FirstOrDefault() ?? "False");
            bool UseLocalStorage = bool.Parse(settings.Where(x => x.Id == new Guid("0c83333f-4d43-4f4d-85b5-32547de70974")).Select(x => x.Value).FirstOrDefault() ?? "True");
            bool LogInAsUserForProxy = bool.Parse(settings.Where(x => x.Id == FORWARDPROXYCREDENTIALS_GUID).Select(x => x.Value).FirstOrDefault() ?? "false");



            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

            if (LogInAsUserForProxy) System.Net.WebRequest.DefaultWebProxy.Credentials = CredentialCache.DefaultNetworkCredentials;

            IsMainHub = false;

            this._log = system.Log;

            RSClientInformation.SetClientType(RSEntityTypes.RSIntegrationServerClient);

            var localstoragepath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "..\\..\\LocalStorage");

            StartConnection(Guid.NewGuid(), InstallationID, url, UseLocalStorage ? new Library.Data.Storage.Local.JSONLocalStorage(_log, localstoragepath) : null, sleepTime);


        }

        public Library.Data.IComponent Clone()
        {
            // The copy carries no settings and has to be initialized separately.
            return new RSServerSyncClient();
        }

        /// <summary>
        /// The getter always returns null and the setter discards its value.
        /// </summary>
        public Library.Data.IUserManager UserManager
        {
            get
            {
                return null;
            }
            set
            {
            }
        }
    }
}
