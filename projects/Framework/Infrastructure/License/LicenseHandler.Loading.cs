/*
 * Turns an encrypted license key into a LicenseEnvelope and installs its licenses into the
 * handler's properties and lists. LoadLicenseEnvelope decrypts the key, deserializes the JSON and
 * checks that the envelope belongs to this installation. ValidateLicenseKey only runs that check
 * and changes no state. Load runs it under updateLicenseLock, then clears the current licenses and
 * fills them from the envelope, in that order.
 */
using System;
using System.ComponentModel;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Newtonsoft.Json;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    /// <summary>
    ///     Implements the <see cref="ILicenseHandler" />.
    /// </summary>
    public sealed partial class LicenseHandler : ILicenseHandler
    {
        /// <summary>
        /// Returns true only when the key decrypts to an envelope for the current installation. An
        /// empty key gives false with a warning, while a mismatch or any exception from decryption
        /// or parsing is logged and also gives false.
        /// </summary>
        public bool ValidateLicenseKey(string licenseKey)
        {
            try
            {
                return LoadLicenseEnvelope(environment.Installation.InstallationID, licenseKey) != null;
            }
            catch (Exception ex)
            {
                log.UnhandledException(ex, nameof(ValidateLicenseKey));
            }
            return false;
        }

        /// <summary>
        ///     Loads the <see cref="LicenseHandler" />.
        /// </summary>
        /// <param name="installationNumber">The current installation number.</param>
        /// <param name="licenseKey">The current license key.</param>
        /// <returns>Returns a value indicating whether the license is loaded or not.</returns>
        private bool Load(long installationNumber, string licenseKey)
        {
            lock (this.updateLicenseLock)
            {
                // The flag is reset before any check, so a failed or thrown load leaves it false.
                ValidLicenseKeyIsInstalled = false;
                // A key equal to the stored one is not decrypted again.
                if (this.currentLicenseKey != licenseKey)
                {
                    // A LicenseException thrown here leaves Load, and the lock is released. The
                    // stored key and current licenses stay unchanged.
                    LicenseEnvelope license = LoadLicenseEnvelope(installationNumber, licenseKey);
                    if (license != null)
                    {
                        // The stored key changes only after the envelope has loaded without error.
                        this.currentLicenseKey = licenseKey;
                        // Clearing first keeps licenses from an earlier key out of the lists
                        // before the new ones are added.
                        ClearCurrentLicenses();
                        SetCurrentLicensesFromEnvelop(license);
                        ValidLicenseKeyIsInstalled = true;
                    }
                }
            }
            return ValidLicenseKeyIsInstalled;
        }

        private void ClearCurrentLicenses()
        {
            RSActLicense = null;
            StandardSupportLicense = null;
            RSAndonLicense = null;
            RSCMMSLicense = null;
            RSMonitorIntegrationLicense = null;
            RSOEEPulseLicense = null;
            RSOEETeamLicense = null;
            RSOEETrackLicense = null;
            RSWebLicense = null;

            this.licenses.Clear();
            this.customLicenses.Clear();
        }

        private void SetCurrentLicensesFromEnvelop(LicenseEnvelope licenseEnvelope)
        {
            StandardSupportLicense = licenseEnvelope.StandardSupportLicense;
            RSActLicense = licenseEnvelope.RSActLicense;
            RSAndonLicense = licenseEnvelope.RSAndonLicense;
            RSCMMSLicense = licenseEnvelope.RSCMMSLicense;
            RSWoodEditionLicense = licenseEnvelope.RSWoodEditionLicense;
            RSMonitorIntegrationLicense = licenseEnvelope.RSMonitorIntegrationLicense;
            RSEnergyLicense = licenseEnvelope.RSEnergyLicense;
            RSOEETrackLicense = licenseEnvelope.RSOEETrackLicense;
            RSOEEPulseLicense = licenseEnvelope.RSOEEPulseLicense;
            // If the envelope has no RSOEETeamLicense, RSOEELicense fills that slot instead.
            RSOEETeamLicense = licenseEnvelope.RSOEETeamLicense
                ?? licenseEnvelope.RSOEELicense; // Fallback on RSOEELicense for old licenses
            RSWebLicense = licenseEnvelope.RSWebLicense;

            // Only non-null licenses go into the combined list, in this fixed order. Custom
            // licenses are appended after them.
            if (RSOEETrackLicense != null) this.licenses.Add(RSOEETrackLicense);
            if (RSOEEPulseLicense != null) this.licenses.Add(RSOEEPulseLicense);
            if (RSOEETeamLicense != null) this.licenses.Add(RSOEETeamLicense);
            if (RSWebLicense != null) this.licenses.Add(RSWebLicense);
            if (RSActLicense != null) this.licenses.Add(RSActLicense);
            if (RSAndonLicense != null) this.licenses.Add(RSAndonLicense);
            if (RSCMMSLicense != null) this.licenses.Add(RSCMMSLicense);
            if (RSWoodEditionLicense != null) this.licenses.Add(RSWoodEditionLicense);
            if (RSMonitorIntegrationLicense != null) this.licenses.Add(RSMonitorIntegrationLicense);
            if (StandardSupportLicense != null) this.licenses.Add(StandardSupportLicense);
            if (RSEnergyLicense != null) this.licenses.Add(RSEnergyLicense);

            // Each custom license goes into both customLicenses and the combined licenses list.
            foreach (RSCustomLicense customLicense in licenseEnvelope.CustomLicenses)
            {
                this.customLicenses.Add(customLicense);
                this.licenses.Add(customLicense);
            }
        }

        private LicenseEnvelope LoadLicenseEnvelope(long installationNumber, string licenseKey)
        {
            // A missing key is not treated as an error: it gives null, not an exception.
            if (string.IsNullOrEmpty(licenseKey))
            {
                log.Warning("The installation has no license.", nameof(LoadLicenseEnvelope));
                return null;
            }

            log.Information("loading license", nameof(LoadLicenseEnvelope));
            LicenseEnvelope license = JsonConvert.DeserializeObject<LicenseEnvelope>(DecryptLicenseKey(licenseKey));
            // Null JSON and an envelope for another installation number are both rejected with the
            // same exception.
            if (license == null || license.Installation != installationNumber)
            {
                throw new LicenseException(GetType(), "The license is not valid for this installation.");
            }
            return license;
        }
    }
}
