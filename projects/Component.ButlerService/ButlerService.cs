/*
 * Builds the Butler's settings from the framework's component settings and starts the Butler on a
 * background task once the framework reports that its own startup is done. InitializeComponent
 * loads the settings synchronously and resolves the logger from the container. It then hands off
 * to InitializeButler, which polls the framework environment and retries startup until
 * ButlerInitialized becomes true. When the job server URL is built, a host given without a scheme
 * is probed over HTTPS first, and HTTP is used if no response arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Library.Data;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Microsoft.Practices.Unity;
using PriroRia.Services;
using System.Threading;
using System.Diagnostics;

namespace Component.ButlerService
{
    public class ButlerService : IComponent
    {
        IUnityContainer _container;
        ILog _log;
        long _installationId;
        PriroRia.Services.RSButler _butler;
        readonly Guid _componentId = new Guid("9c9430d7-fa51-4126-b08e-2d6238e9c928");
        readonly string _componentCaption = "Butler service";
        readonly string _componentDescription = "Butler - a service for fetching and executing jobs";

        /// <summary>
        /// These ids key both the defaults in GetDefaultComponentSettings and the lookups in
        /// SetButlerSettings, so each pair must stay identical or the lookup finds nothing.
        /// </summary>
        readonly Guid SERVICE_ADDRESS_GUID = new Guid("93df163e-83e4-462c-ae08-e69c92284010");
        readonly Guid CHECKFORJOBDELAY_GUID = new Guid("859299ae-840a-460c-aa5d-6914909c6d01");
        readonly Guid TRYCONNECTBUTLERDELAY_GUID = new Guid("62d4cdb8-d592-408f-83bb-b0e62d027897");
        readonly Guid TIMEBETWEENALIVEMESSAGES_GUID = new Guid("f35df297-b61f-40da-91b2-9f4f6d1dbe75");
        readonly Guid MINCONNECTDELAY_GUID = new Guid("0c83191a-d436-4262-9456-20efece8f007");
        readonly Guid FORWARDPROXYCREDENTIALS_GUID = new Guid("7396eb8f-461e-4c3f-ab42-3c3b53d8dc21");

        public Guid ComponentId
        {
            get { return _componentId; }
        }

        public string ComponentCaption
        {
            get { return _componentCaption; }
        }

        public string ComponentDescription
        {
            get { return _componentDescription; }
        }

        /// <summary>
        /// Every value is a string. The delays are in milliseconds and are parsed with Int32.Parse
        /// in SetButlerSettings, and the flag is parsed with Boolean.Parse.
        /// </summary>
        public List<ComponentSetting> GetDefaultComponentSettings()
        {
            var ret = new List<ComponentSetting>();
            ret.Add(new ComponentSetting() { ComponentID = ComponentId, Id = SERVICE_ADDRESS_GUID, SettingName = "JobServerUrl", Value = "http://localhost" });
            ret.Add(new ComponentSetting() { ComponentID = ComponentId, Id = CHECKFORJOBDELAY_GUID, SettingName = "CheckForJobDelay", Value = "15000" });
            ret.Add(new ComponentSetting() { ComponentID = ComponentId, Id = TRYCONNECTBUTLERDELAY_GUID, SettingName = "TryConnectButlerDelay", Value = "30000" });
            ret.Add(new ComponentSetting() { ComponentID = ComponentId, Id = TIMEBETWEENALIVEMESSAGES_GUID, SettingName = "TimeBetweenAliveMessages", Value = "60000" });
            ret.Add(new ComponentSetting() { ComponentID = ComponentId, Id = MINCONNECTDELAY_GUID, SettingName = "MinConnectDelay", Value = "5000" });
            ret.Add(new ComponentSetting() { ComponentID = ComponentId, Id = FORWARDPROXYCREDENTIALS_GUID, SettingName = "ForwardProxyCredentials", Value = "false" });

            return ret;
        }

        /// <summary>
        /// Settings are loaded on the caller's thread before _container and _log are set, so the
        /// HTTPS probe in BuildJobServerUrlPreferHttps can delay this call by up to its two-second
        /// timeout. _log must be assigned before the background task starts because
        /// InitializeButler logs through it.
        /// </summary>
        public void InitializeComponent(ISystemManager system, List<ComponentSetting> settings, long InstallationID)
        {
            this._installationId = InstallationID;

            PriroRia.Data.IButlerSettings butlerSettings = LoadButlerSettings(settings, InstallationID);

            _container = system.Container;
            _log = _container.Resolve<ILog>();

            // Must run in the background to avoid blocking the Framework from completing its own startup.
            // Problem: At this moment in startup, Framework startup is not done.
            // but the Butler cannot do a call down to the Framework before the Framework startup is done.
            //
            // Solution: Function InitializeButler, when it is called:
            // 1) Loop waiting until the Framework has completed its own startup.
            // 2) Start the Butler
            Task.Run(() => InitializeButler(system, butlerSettings));
        }

        #region Control flag for the Butler initialization
        /// <summary>
        /// Ends the retry loop in InitializeButler once it is true. Setting it to true from outside
        /// before a successful start stops any further attempts.
        /// </summary>
        public bool ButlerInitialized
        {
            get;
            set;
        }

        /// <summary>
        /// Runs on a pool thread and blocks it with Thread.Sleep between attempts: 20 seconds while
        /// the environment is missing or not yet initialized, and 10 minutes after a failed start.
        /// Each retry builds a new RSButler from the same settings object.
        /// </summary>
        private void InitializeButler(ISystemManager system, PriroRia.Data.IButlerSettings butlerSettings)
        {
            while (!ButlerInitialized)
            {
                // Waiting until the framework has finished with its startup:
                if (ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current != null && ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.FrameworkInitialized)
                {
                    try
                    {
                        _log.Information("Starting RS Butler", ComponentCaption);
                        _butler = new PriroRia.Services.RSButler(_container, _log, butlerSettings);
                        _butler.Initialize(true);
                        _butler.Start();
                        _log.Information("RS Butler started", ComponentCaption);
                        // Set only after Initialize and Start have both returned, so an exception
                        // from either leaves the flag false and causes another attempt.
                        ButlerInitialized = true;
                    }
                    catch (Exception exc)
                    {
                        // Failures are logged at Debug level only, so a start that keeps failing
                        // shows up only in debug logs.
                        _log.Debug("Error while trying to start RS Butler " + exc.Message, ComponentCaption);
                        // No exception is thrown forward here because of deadlocks with UI.

                        Thread.Sleep(600000); // Try again in 10 minutes
                    }
                }
                else
                {
                    _log.Debug("Environment not initialized", ComponentCaption);
                    Thread.Sleep(20000);
                }
            }
        }

        #endregion

        /// <summary>
        /// Chooses between two modes using a boolean setting that defaults to false when absent. In
        /// local mode the URL and installation number come from two other framework settings, the
        /// Butler is named after the installation id, and the terminal type is
        /// "RSProductionServer". Otherwise the URL comes from JobServerUrl, the installation id
        /// also serves as the installation number, the machine name names the Butler, and the type
        /// is "RSIntegrationServer".
        /// </summary>
        PriroRia.Data.IButlerSettings LoadButlerSettings(List<ComponentSetting> settings, long InstallationID)
        {
            bool LocalMode = Boolean.Parse(settings.Where(x => x.Id == new Guid("55d72aef-90ee-4504-affa-b002e19f7c61")).Select(x => x.Value).FirstOrDefault() ?? "False");

            if (LocalMode)
            {
                // The Butler gets the URL of its server directly from the system configuration.

                string enteredUrl = settings.Where(x => x.Id == new Guid("df112001-cfef-4bab-84e6-9072b1320294")).Select(x => x.Value).FirstOrDefault();
                string enteredInstallationNumber = settings.Where(x => x.Id == new Guid("8e9ecf88-5fec-4b5a-bc2e-053ffa7c22dc")).Select(x => x.Value).FirstOrDefault();

                return SetButlerSettings(settings, InstallationID, enteredUrl, enteredInstallationNumber, InstallationID.ToString(), "RSProductionServer");
            }
            else // Post control scenario with online machines reporting to a cloud service or another URL
            {
                string enteredUrl = settings.Where(x => x.Id == SERVICE_ADDRESS_GUID).Select(x => x.Value).FirstOrDefault();

                return SetButlerSettings(settings, InstallationID, enteredUrl, InstallationID.ToString(), System.Environment.MachineName, "RSIntegrationServer");
            }


        }

        PriroRia.Data.IButlerSettings SetButlerSettings(List<ComponentSetting> settings, long InstallationID, string serverURL, string installationNumber, string butlerName, string terminalType)
        {
            // Starts from the previously saved settings file, or from defaults when none exists,
            // and overwrites only the fields below. Other stored values, such as the directories
            // and proxy settings, carry over unchanged.
            PriroRia.Data.IButlerSettings butlerSettings = ServerButlerSettings.Load("LocalStorage\\ButlerSettings.xml");
            butlerSettings.TerminalType = terminalType;
            butlerSettings.JobServerUrl = BuildJobServerUrlPreferHttps(serverURL, installationNumber);
            butlerSettings.Installation = installationNumber;
            butlerSettings.ButlerName = butlerName;

            // The setter stores the raw value, but the ServerButlerSettings getter never returns
            // less than its minimum connect delay.
            butlerSettings.CheckForJobDelay = Int32.Parse(settings.Where(x => x.Id == CHECKFORJOBDELAY_GUID).Select(x => x.Value).FirstOrDefault() ?? "");
            butlerSettings.TryConnectButlerDelay = Int32.Parse(settings.Where(x => x.Id == TRYCONNECTBUTLERDELAY_GUID).Select(x => x.Value).FirstOrDefault() ?? "");
            butlerSettings.TimeBetweenAliveMessages = Int32.Parse(settings.Where(x => x.Id == TIMEBETWEENALIVEMESSAGES_GUID).Select(x => x.Value).FirstOrDefault() ?? "");

            butlerSettings.ForwardProxyCredentials = Boolean.Parse(settings.Where(x => x.Id == FORWARDPROXYCREDENTIALS_GUID).Select(x => x.Value).FirstOrDefault() ?? "false");

            return butlerSettings;
        }

        private static string BuildJobServerUrlPreferHttps(string serverUrlSetting, string installationNumber)
        {
            return BuildJobServerUrlPreferHttps(serverUrlSetting, installationNumber, CanReachUrl);
        }

        private static string BuildJobServerUrlPreferHttps(string serverUrlSetting, string installationNumber, Func<string, bool> canReachUrl)
        {
            string normalized = (serverUrlSetting ?? string.Empty).Trim();
            // Any input that contains a scheme is used as given, with trailing slashes removed,
            // and is never probed.
            if (normalized.Contains("://"))
                return normalized.TrimEnd('/') + "/" + installationNumber + "/api/data/";

            // Keep previous behavior for empty input.
            if (string.IsNullOrWhiteSpace(normalized))
            {
                const string empty = "http://";
                return empty + "/" + installationNumber + "/api/data/";
            }

            // Trailing slashes are stripped so that the host joins the installation path with
            // exactly one slash.
            string host = normalized.TrimEnd('/');
            string httpsUrl = "https://" + host + "/" + installationNumber + "/api/data/";
            string httpUrl = "http://" + host + "/" + installationNumber + "/api/data/";

            // Prefer HTTPS for cloud endpoints. Fall back to HTTP for on-prem/local endpoints.
            if (!canReachUrl(httpsUrl))
                return httpUrl;

            return httpsUrl;
        }

        /// <summary>
        /// Sends one GET with a two-second timeout, without following redirects, and reads only the
        /// headers. Any HTTP response counts as reachable, including error statuses and redirects.
        /// A DNS, connection, TLS or timeout failure throws and yields false. The call blocks the
        /// calling thread until it completes.
        /// </summary>
        private static bool CanReachUrl(string url)
        {
            try
            {
                using (var handler = new System.Net.Http.HttpClientHandler { AllowAutoRedirect = false })
                using (var client = new System.Net.Http.HttpClient(handler) { Timeout = TimeSpan.FromSeconds(2) })
                using (var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, url))
                using (var response = client.SendAsync(request, System.Net.Http.HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult())
                {
                    // Any response proves DNS/TCP/TLS handshake to URL.
                    return response != null;
                }
            }
            catch (Exception ex)
            {
                // The failure goes to System.Diagnostics.Trace rather than the component's ILog,
                // because this static method has no access to _log.
                System.Diagnostics.Trace.TraceWarning("ButlerService https reachability check failed for '{0}': {1}", url, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns a fresh, uninitialized instance that carries over no settings, container or
        /// running Butler, so the clone needs its own InitializeComponent call.
        /// </summary>
        public IComponent Clone()
        {
            return new ButlerService();
        }

        public string ServiceAddress { get; set; }

    }
}
