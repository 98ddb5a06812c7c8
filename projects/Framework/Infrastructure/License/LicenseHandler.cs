/*
 * Keeps one reference per product license for the current installation, plus lists of all licenses
 * and custom licenses, and answers whether each kind is present and valid. Every license getter
 * reads its field under updateLicenseLock, so reads wait on any code that takes the same lock.
 * Load checks the installation, passes its ID and key to the two-argument Load overload, and sends
 * LicenseLoadedMessage only when that overload returns true. GenerateLicenseKeyFromDefinitions
 * runs the other way: it finds an installation definition in the model, builds an envelope from
 * it, serializes the envelope to JSON and returns the encrypted text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Newtonsoft.Json;
using ALNEVIO.RSProduction.Utils;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    public sealed partial class LicenseHandler : ILicenseHandler
    {
        private readonly ILog log;
        private readonly UI.Model.IEnvironment environment;
        private readonly IMessenger messenger;

        public LicenseHandler(UI.Model.IEnvironment environment, ILog log, IMessenger messenger)
        {
            this.log = log;
            this.environment = environment;
            this.messenger = messenger;
        }

        #region License definitions
        /// <summary>
        /// Fixed GUIDs, one per license kind plus one for installation definitions;
        /// INSTALLATIONGUID is the item type passed to environment.Model.GetItems in
        /// GenerateLicenseKeyFromDefinitions, so changing a value changes which model items are
        /// matched.
        /// </summary>
        private readonly Guid RSANDONLICENSEGUID = new Guid("b97fa84c-be21-4b39-b391-00d8e9305ba9");
        private readonly Guid RSCMMSLICENSEGUID = new Guid("45891a64-2347-4a21-8c76-7376e70ffe0a");
        private readonly Guid STANDARDLICENSEGUID = new Guid("3a98fabd-82c8-4443-9b3a-b1f053a4db31");
		private readonly Guid RSACTLICENSEGUID = new Guid("c3f9187f-172e-4e80-9fa6-61447715a729");
        private readonly Guid CUSTOMLICENSEGUID = new Guid("cc6c6853-1199-45bb-90dd-e85ab7dcf082");
        private readonly Guid INSTALLATIONGUID = new Guid("d5b1cad4-42b9-4e4a-8bf4-57a57cb601b3");
        private readonly Guid RSENERGYLICENSEGUID = new Guid("c008ab43-ee36-44e2-8495-cb2f8b04525e");
        private readonly Guid RSWOODEDITIONLICENSEGUID = new Guid("75284763-b208-4cdd-b2e0-24f79239c15e");
        private readonly Guid RSMONITORINTEGRATIONLICENSEGUID = new Guid("f992ca5d-12f8-489e-be1d-c440a9901ccd");
        private readonly Guid RSOEETRACKLICENSEGUID = new Guid("d3c2e7c8-676e-4478-9263-49b14c1f0e41");
        private readonly Guid RSOEEPULSELICENSEGUID = new Guid("9c9782b7-db84-48d5-8026-b4c8c3a0364d");
        private readonly Guid RSOEETEAMLICENSEGUID = new Guid("23eb873d-bca7-4e80-b696-2ed2c6126b44");
        private readonly Guid RSWEBLICENSEGUID = new Guid("9dbc61fa-02b6-49f0-81d0-430298874adc");
        #endregion

        /// <summary>
        /// Shared by every license getter below, so a read cannot interleave with another holder of
        /// this lock.
        /// </summary>
        private readonly object updateLicenseLock = new object();

        private string currentLicenseKey = null;

        /// <summary>
        /// Holds every loaded license; AllLicenses exposes it and OnlyWebEdition reads its count.
        /// </summary>
        private readonly List<ILicenseBase> licenses = new List<ILicenseBase>();
        private readonly List<IRSCustomLicense> customLicenses = new List<IRSCustomLicense>();

        /// <summary>
        /// Only this class can set this value; outside code can only read it.
        /// </summary>
        public bool ValidLicenseKeyIsInstalled { get; private set; }

        #region ILicenseHandler Members

        public IEnumerable<ILicenseBase> AllLicenses
        {
            get
            {
                lock (updateLicenseLock)
                {
                    return licenses;
                }
            }
        }

        /// <summary>
        /// True when at least one of the Track, Pulse or Team licenses exists and reports IsValid.
        /// </summary>
        public bool HasValidRSOEELicense { get { return HasValidRSOEETrackLicense || HasValidRSOEEPulseLicense || HasValidRSOEETeamLicense;} }

        /// <summary>
        /// The null check comes first, so IsValid is read only when a Track license is loaded.
        /// </summary>
        public bool HasValidRSOEETrackLicense { get { return RSOEETrackLicense != null && RSOEETrackLicense.IsValid; } }

        private IRSOEETrackLicense rsOEETrackLicense;
        public IRSOEETrackLicense RSOEETrackLicense
        {
            get
            {
                lock (updateLicenseLock)
                {
                    return this.rsOEETrackLicense;
                }
            }
            private set { this.rsOEETrackLicense = value; }
        }

        public bool HasValidRSOEEPulseLicense { get { return RSOEEPulseLicense != null && RSOEEPulseLicense.IsValid; } }

        private IRSOEEPulseLicense rsOEEPulseLicense;
        public IRSOEEPulseLicense RSOEEPulseLicense
        {
            get
            {
                lock (updateLicenseLock)
                {
                    return this.rsOEEPulseLicense;
                }
            }
            private set { this.rsOEEPulseLicense = value; }
        }

        public bool HasValidRSOEETeamLicense { get { return RSOEETeamLicense != null && RSOEETeamLicense.IsValid; } }

        private IRSOEETeamLicense rsOEETeamLicense;
        public IRSOEETeamLicense RSOEETeamLicense
        {
            get
            {
                lock (updateLicenseLock)
                {
                    return this.rsOEETeamLicense;
                }
            }
            private set { this.rsOEETeamLicense = value; }
        }

        /// <summary>
        /// Takes the lock and then calls the getter, which takes it again; C# Monitor locks are
        /// reentrant on the same thread, so this does not deadlock.
        /// </summary>
        public bool HasValidStandardSupportLicense { get { lock (updateLicenseLock) { return StandardSupportLicense != null && StandardSupportLicense.IsValid; } } }

        private IRSStandardSupportLicense standardSupportLicense;
        public IRSStandardSupportLicense StandardSupportLicense
        {
            get
            {
                lock (updateLicenseLock)
                {
                    return this.standardSupportLicense;
                }
            }
            private set { this.standardSupportLicense = value; }
        }

        public bool HasValidRSActLicense { get { return RSActLicense != null && RSActLicense.IsValid; } }

        private IRSActLicense rsActLicense;
        public IRSActLicense RSActLicense
		{
			get
			{
                lock (updateLicenseLock)
				{
				    return this.rsActLicense;
				}
			}
            private set { this.rsActLicense = value; }
        }

        private IRSAndonLicense rsAndonLicense;
        public IRSAndonLicense RSAndonLicense
        {
            get
            {
                lock (updateLicenseLock)
                {
                    return this.rsAndonLicense;
                }
            }
            private set { this.rsAndonLicense = value; }
        }

        private IRSCMMSLicense rsCMMSLicense;
        public IRSCMMSLicense RSCMMSLicense
        {
            get
            {
                lock (updateLicenseLock)
                {
                    return this.rsCMMSLicense;
                }
            }
            private set { this.rsCMMSLicense = value; }
        }

        private IRSWoodEditionLicense rsWoodEditionLicense;
        public IRSWoodEditionLicense RSWoodEditionLicense
        {
            get
            {
                lock (updateLicenseLock)
                {
                    return this.rsWoodEditionLicense;
                }
            }
            private set { this.rsWoodEditionLicense = value; }
        }

        private IRSMonitorIntegrationLicense rsMonitorIntegrationLicense;
        public IRSMonitorIntegrationLicense RSMonitorIntegrationLicense
        {
            get
            {
                lock (updateLicenseLock)
                {
                    return this.rsMonitorIntegrationLicense;
                }
            }
            private set { this.rsMonitorIntegrationLicense = value; }
        }

        public bool HasValidRSEnergyLicense { get { return RSEnergyLicense != null && RSEnergyLicense.IsValid; } }

        private IRSEnergyLicense rsEnergyLicense;
        public IRSEnergyLicense RSEnergyLicense
        {
            get
            {
                lock (updateLicenseLock)
                {
                    return rsEnergyLicense;
                }
            }
            private set { this.rsEnergyLicense = value; }
        }

        public IEnumerable<IRSCustomLicense> CustomLicenses
        {
            get
            {
                lock (updateLicenseLock)
                {
                    return customLicenses;
                }
            }
        }

        public bool HasValidRSCMMSLicense { get { return RSCMMSLicense != null && RSCMMSLicense.IsValid; } }
        public bool HasValidRSWoodEditionLicense { get { return RSWoodEditionLicense != null && RSWoodEditionLicense.IsValid; } }
        public bool HasValidRSMonitorIntegrationLicense { get { return RSMonitorIntegrationLicense != null && RSMonitorIntegrationLicense.IsValid; } }

        public bool HasValidRSWebLicense { get { return this.RSWebLicense != null && RSWebLicense.IsValid; } }

        private IRSWebLicense rsWebLicense;

        public IRSWebLicense RSWebLicense
        {
            get
            {
                lock (updateLicenseLock)
                {
                    return this.rsWebLicense;
                }
            }
            private set { this.rsWebLicense = value; }
        }
        
        /// <summary>
        /// True only when exactly one license is loaded, a valid web license exists, and the
        /// current user has no admin rights. For example, one valid web license for a non-admin
        /// user gives true, but adding any second license makes the count 2 and gives false.
        /// </summary>
        public bool OnlyWebEdition { get { return licenses.Count == 1 && HasValidRSWebLicense && !environment.CurrentUserHasAdminRights; } }
        #endregion

        public void Load()
        {
            // Load requires an installation; without one it throws before any license state is
            // touched.
            if(environment.Installation==null)
                throw new NotSupportedException("Installation cannot be null.");
            // Checks that the installation object has a LicenseKey property before that property
            // is read in the next step; if it has none, Load throws instead.
            if (!TypeHelper.PropertyExists(environment.Installation, "LicenseKey"))
                throw new NotSupportedException("License is not supported in this installation");
            // LicenseLoadedMessage goes out only when the overload returns true; when it returns
            // false, subscribers get no message.
            if (Load(environment.Installation.InstallationID, environment.Installation.LicenseKey))
            {
                messenger.Send(new LicenseLoadedMessage());
            }
        }

        public string GenerateLicenseKeyFromDefinitions(long installationNumber)
        {
            // Declared dynamic because the model items are cast to dynamic, and InstallationID is
            // read on them at run time.
            dynamic installDefinition = null;
            try
            {
                // Takes the first definition whose InstallationID equals installationNumber; when
                // nothing matches, FirstOrDefault leaves installDefinition null.
                installDefinition = environment.Model.GetItems(INSTALLATIONGUID, true).Cast<dynamic>()
                    .FirstOrDefault(x => x.InstallationID == installationNumber);
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so installDefinition stays null and
                // the method falls through to return an empty string.
                log.UnhandledException(ex, "GenerateLicenseKeyFromDefinitions");
            }

            if (installDefinition != null)
            {
                // The dynamic definition goes to BuildLicenseEnvelopeFromDefinitions, which
                // supplies the object that is serialized next.
                var envelope = BuildLicenseEnvelopeFromDefinitions(installDefinition);
                
                // Serialized with Newtonsoft's default settings, so the JSON has the envelope's
                // public members.
                string envelopeJson = JsonConvert.SerializeObject(envelope);

				// The JSON text is encrypted by EncryptLicenseKey, and that result is the key that
				// is returned.
				string encryptedLicense = EncryptLicenseKey(envelopeJson);
				return encryptedLicense;
		        }
            // Callers get an empty string when no definition matched or the lookup threw; for
            // example, installationNumber 42 with no item whose InstallationID is 42 returns "".
            return "";
	        }
    }
}
