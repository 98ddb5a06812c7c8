/*
 * Exposes the data model over HTTP and, when a certificate thumbprint is configured, over HTTPS as
 * a pluggable component. The host gets the setting records, keyed by fixed GUIDs, from
 * GetDefaultComponentSettings and passes them back to InitializeComponent. That method builds
 * per-installation addresses and starts one HttpApiService per scheme, each with a Unity resolver
 * over the system container. Clone yields an uninitialized instance, so InitializeComponent must
 * run before it serves anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Library.Data;
using System.Web.Http;
using Library.Data.Api.Http;

namespace Component.HTTPJsonAPI
{
    public class HTTPAPIComponent : IComponent
    {
		#region Private fields and props

        private readonly Guid _componentId = new Guid("22f96847-e204-4c65-ac7a-f753cc90f7be");
        private readonly string _componentCaption = "HTTP API";
        private readonly string _componentDescription = "API for fetching data from the datamodel over HTTP.";

        /// <summary>
        /// InitializeComponent reads only the address, timeout and logging ids; the influx,
        /// auth-mode and token ids appear only in the defaults.
        /// </summary>
        private readonly Guid SERVICE_ADDRESS_GUID = new Guid("c082da5f-e323-4c76-9a0c-8a496157d53d");
        private readonly Guid SERVICE_ADDRESS_HTTPS_GUID = new Guid("c082da5f-e323-4c76-9a0c-8a496157d53e");
        private readonly Guid PUSH_TO_INFLUX_GUID = new Guid("ce9bc9c3-eeb6-4dec-9e67-101eb7f77fa3");
        private readonly Guid HTTP_API_AUTH_SETTING_GUID = new Guid("e6ac71b0-76e7-4a5d-8077-ecc8e329b8ce");
        private readonly Guid SEND_TIMEOUT_GUID = new Guid("02d72e76-7df2-46d7-8760-57c9e7586add");
        private readonly Guid RECIEVE_TIMEOUT_GUID = new Guid("8e1c7f1b-423a-4404-9a75-94d337d8f7fa");
        private readonly Guid ENABLE_REQUEST_LOGGING = new Guid("8702e5a3-3c42-4e93-9635-b92871a6f33d");

        private readonly Guid TOKEN_ISSUER_GUID = new Guid("8d941569-af3f-43b2-bcb8-b3896e4ccdb1");
        private readonly Guid TOKEN_AUDIENCE_GUID = new Guid("de1e12c1-fdc3-4283-bf03-8a3c1805fd73");
        private readonly Guid TOKEN_SIGNING_KEY_GUID = new Guid("85cf6383-09d3-485f-8896-f2da41eb5af1");

		/// <summary>
		/// Both are null until InitializeComponent runs, and _httpsService stays null when no
		/// thumbprint is configured.
		/// </summary>
		HttpApiService _httpService;
        HttpApiService _httpsService;

        private long _installationId;

		#endregion

		#region IComponent Members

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
        /// Every value is a string, and timeouts and flags are later parsed with int.Parse and
        /// bool.Parse, so edited values must stay parseable.
        /// </summary>
        public List<ComponentSetting> GetDefaultComponentSettings()
        {
            return new List<ComponentSetting>()
            {
                new ComponentSetting
                {
                    ComponentID = this.ComponentId,
                    Id = SERVICE_ADDRESS_GUID,
                    SettingName = "ServiceAddress",
                    Value = "http://localhost"
                },
                new ComponentSetting
                {
                    ComponentID = this.ComponentId,
                    Id = SERVICE_ADDRESS_HTTPS_GUID,
                    SettingName = "ServiceAddressHttps",
                    Value = "https://localhost"
                },
                new ComponentSetting
                {
                    ComponentID = this.ComponentId,
                    Id = PUSH_TO_INFLUX_GUID,
                    SettingName = "InfluxLogEnabled",
                    Value = "false"
                },
                new ComponentSetting
                {
                    ComponentID = this.ComponentId,
                    Id = HTTP_API_AUTH_SETTING_GUID,
                    SettingName = "HTTPApiAuthMode",
                    Value = "2"
                },
                new ComponentSetting
                {
                    ComponentID = this.ComponentId,
                    Id = SEND_TIMEOUT_GUID,
                    SettingName = "HTTPApiSendTimeout",
                    Value = "900"
                },
                new ComponentSetting
                {
                    ComponentID = this.ComponentId,
                    Id = RECIEVE_TIMEOUT_GUID,
                    SettingName = "HTTPApiRecieveTimeout",
                    Value = "900"
                },
                new ComponentSetting
                {
                    ComponentID = this.ComponentId,
                    Id = ENABLE_REQUEST_LOGGING,
                    SettingName = "EnableRequestLogging",
                    Value = "false"
                },
                new ComponentSetting
                {
                    ComponentID = this.ComponentId,
                    Id = TOKEN_ISSUER_GUID,
                    SettingName = "TokenIssuerPassword",
                    Value = ""
                },
                new ComponentSetting
                {
                    ComponentID = this.ComponentId,
                    Id = TOKEN_AUDIENCE_GUID,
                    SettingName = "TokenAudiencePassword",
                    Value = ""
                },
                new ComponentSetting
                {
                    ComponentID = this.ComponentId,
                    Id = TOKEN_SIGNING_KEY_GUID,
                    SettingName = "TokenSigningKeyPassword",
                    Value = ""
                }
            };
        }

        public void InitializeComponent(ISystemManager system, List<ComponentSetting> settings, long InstallationID)
        {
            _installationId = InstallationID;

			ServiceAddress = settings.Where(x => x.Id == SERVICE_ADDRESS_GUID).Select(x => x.Value).FirstOrDefault() ?? "";
            ServiceAddressHttps = settings.Where(x => x.Id == SERVICE_ADDRESS_HTTPS_GUID).Select(x => x.Value).FirstOrDefault() ?? "";
			int connectiontimeout = settings.Where(x => x.Id == SEND_TIMEOUT_GUID).Select(x => int.Parse(x.Value)).FirstOrDefault();
			int requesttimeout = settings.Where(x => x.Id == RECIEVE_TIMEOUT_GUID).Select(x => int.Parse(x.Value)).FirstOrDefault();
			bool requestlogging = settings.Where(x => x.Id == ENABLE_REQUEST_LOGGING).Select(x => bool.Parse(x.Value)).FirstOrDefault();

            if (!ServiceAddress.EndsWith(@"/" + InstallationID.ToString() + @"/"))
            {
                ServiceAddress = (ServiceAddress == "" ? @"http://localhost" : ServiceAddress.TrimEnd('/')) + @"/" + InstallationID.ToString() + @"/";
            }
            if (!ServiceAddressHttps.EndsWith(@"/" + InstallationID.ToString() + @"/"))
            {
                ServiceAddressHttps = (ServiceAddressHttps == "" ? @"https://localhost" : ServiceAddressHttps.TrimEnd('/')) + @"/" + InstallationID.ToString() + @"/";
            }

            UnityResolver depResolve = new UnityResolver(system.Container);

            bool httpServiceStarted = true;
            bool httpsServiceStarted = true;

            try
            {
                CertificateThumbprint = "";

                _httpService = new HttpApiService(ServiceAddress, depResolve, requesttimeout, connectiontimeout, InstallationID, CertificateThumbprint, requestlogging);
                _httpService.Start();
            }
            catch (Exception)
            {
                httpServiceStarted = false;
            }

            try
            {
                CertificateThumbprint = settings.Where(x => x.Id == new Guid("05161e21-077d-4ca1-ade8-fb03d0020421")).Select(x => x.Value).FirstOrDefault() ?? "";

                if (CertificateThumbprint != "")
                {
                    _httpsService = new HttpApiService(ServiceAddressHttps, depResolve, requesttimeout, connectiontimeout, InstallationID, CertificateThumbprint, requestlogging);
                    if (!_httpsService.certNotFound)
                    {
                        _httpsService.Start();
                    }
                    else
                    {
                        httpsServiceStarted = false;
                    }
                }
                else
                {
                    httpsServiceStarted = false;
                }
            }
            catch (Exception)
            {
                httpsServiceStarted = false;
            }

            if (!httpServiceStarted && !httpsServiceStarted)
            {
                throw new Exception("Unable to start API. Confirm that user has rights to open server (try run as Admin) or check port 443 or 80. Confirm that a valid SSL certificate is installed if port 443 is supposed to be open");
            }
        }

        public IComponent Clone()
        {
            // The new instance has no settings or services until InitializeComponent is called on
            // it.
            return new HTTPAPIComponent();
        }
        public string ServiceAddress { get; set; }
        public string ServiceAddressHttps { get; set; }
        /// <summary>
        /// Empty while the HTTP service is built, then set from a setting whose id is written
        /// inline and is not in the defaults list.
        /// </summary>
        public string CertificateThumbprint { get; set; }
       
		#endregion
    }
}
