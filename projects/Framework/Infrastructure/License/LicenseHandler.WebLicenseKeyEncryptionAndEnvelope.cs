namespace ALNEVIO.RSProduction.Framework.Infrastructure.License
{
    using System;
    using System.Collections.Generic;
    using Library.Logic;
    using Library.Utils;
    using Library.DataProxy;

    /// <summary>
    /// Class that handles loading and processing license file information for RapidSupport to determine which
    /// features are allowed/disallowed in the software and change the UI accordingly.
    /// </summary>
    public sealed partial class LicenseHandler : ILicenseHandler
    {
        /// <summary>
        /// Helper method to convert <paramref name="license"/> of type <seealso cref="dynamic"/> into an instance of
        /// <seealso cref="RSWebLicense"/>.
        /// </summary>
        /// <param name="license">Object containing Web license information that will be converted.</param>
        /// <returns>Converted <paramref name="license"/> object containing all neccesary properties.</returns>
        private RSWebLicense BuildRSWebLicense(dynamic license)
        {
            // Every member is bound at run time because license is dynamic, so a renamed or
            // missing property throws only when this runs, not at compile time. A null
            // Installation fails here before any constructor runs. The arguments are positional,
            // so their order must match the RSWebLicense constructor's parameter order. Features
            // come from the same object, so a partly filled license yields a partly filled feature
            // list rather than none.
            return new RSWebLicense(
                license.Installation.InstallationID,
                license.CreateDate,
                license.ExpireDate,
                license.AgreementNumber,
                license.Name,
                license.Description,
                license.Summary,
                GetFeatures(license));
        }

        /// <summary>
        /// Decrypts an encrypted license string into its original human-readable form.
        /// </summary>
        /// <param name="encryptedLicenseString">Encrypted license data.</param>
        /// <returns>Human-readable string of the original decrypted <paramref name="encryptedLicenseString"/></returns>
        private string DecryptLicenseKey(string encryptedLicenseString)
        {
            // This must stay the exact inverse of EncryptLicenseKey: Base64 is undone first, and
            // only then are the bytes decrypted. Text that is not valid Base64 throws a
            // FormatException before decryption is tried, and a null string throws an
            // ArgumentNullException, so a damaged stored value surfaces as an exception, not as an
            // empty license.
            return LicenseEncryptionHelpers.Decrypt(Convert.FromBase64String(encryptedLicenseString));
        }

        /// <summary>
        /// Encrypts a human-readable license string into its encrypted form.
        /// </summary>
        /// <param name="licenseString">Human-readable string of license data.</param>
        /// <returns>Encrypted form of <paramref name="licenseString"/></returns>
        private string EncryptLicenseKey(string licenseString)
        {
            // Base64 turns the binary ciphertext into plain text so it can be stored as a string.
            // It grows the size by a third, rounded up to whole four-character groups, so 16
            // encrypted bytes become 24 characters. Any change to this encoding must be made in
            // DecryptLicenseKey too, or licenses already stored can no longer be read.
            return Convert.ToBase64String(LicenseEncryptionHelpers.Encrypt(licenseString));
        }

        /// <summary>
        /// Class containg information about a new set of license information that will be stored on the customers
        /// computer.
        /// </summary>
        private class LicenseEnvelope
        {
            /// <summary>
            /// Gets or sets the ID of the <seealso cref="Shared.Installation"/> this license data belongs to.
            /// </summary>
            public long Installation { get; set; }

            /// <summary>
            /// Gets or sets all the RSAct license information for this license file.
            /// </summary>
            public RSActLicense RSActLicense { get; set; }

            /// <summary>
            /// Gets or sets all the RSAndon license information for this license file.
            /// </summary>
            public RSAndonLicense RSAndonLicense { get; set; }

            /// <summary>
            /// Gets or sets all the RSCMMS license information for this license file.
            /// </summary>
            public RSCMMSLicense RSCMMSLicense { get; set; }

            /// <summary>
            /// Gets or sets all the Standard Support license information for this license file.
            /// </summary>
            public RSStandardSupportLicense StandardSupportLicense { get; set; }

            /// <summary>
            /// Gets or sets all the RSEnergy license informtion for this license file.
            /// </summary>
            public RSEnergyLicense RSEnergyLicense { get; set; }

            /// <summary>
            /// Gets or sets all the RSOEETrack license information for this license file.
            /// </summary>
            public RSOEETrackLicense RSOEETrackLicense { get; set; }

            /// <summary>
            /// Gets or sets all the RSOEEPulse license information for this license file.
            /// </summary>
            public RSOEEPulseLicense RSOEEPulseLicense { get; set; }

            /// <summary>
            /// Gets or sets all the RSOEETeam license information for this license file.
            /// </summary>
            public RSOEETeamLicense RSOEETeamLicense { get; set; }

            /// <summary>
            /// Gets or sets all the RSOEE license information for this license file.
            /// </summary>
            public RSOEETeamLicense RSOEELicense { get; set; }

            /// <summary>
            /// Gets or sets all the RSWood license information for this license file.
            /// </summary>
            public RSWoodEditionLicense RSWoodEditionLicense { get; set; }

            /// <summary>
            /// Gets or sets all the RSMonitorIntegration license information for this license file.
            /// </summary>
            public RSMonitorIntegrationLicense RSMonitorIntegrationLicense { get; set; }

            /// <summary>
            /// Gets or sets all the RSWeb license information for this license file.
            /// </summary>
            public RSWebLicense RSWebLicense { get; set; }

            /// <summary>
            /// Gets or sets all of the custom license information for this license file.
            /// </summary>
            public List<RSCustomLicense> CustomLicenses { get; set; } = new List<RSCustomLicense>();
        }
    }
}
