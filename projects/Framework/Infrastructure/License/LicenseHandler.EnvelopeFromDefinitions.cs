/*
 * Builds a LicenseEnvelope for an installation that arrives as a dynamic object. A null
 * installation yields an envelope filled with fixed, hard-coded license objects. Otherwise the
 * installation ID is copied, and each license definition is routed by its EntityTypeID to the
 * matching per-type builder of this partial class, which sets the corresponding envelope property.
 * Custom definitions accumulate in a list, while every other known type fills a single slot.
 * Definitions of unrecognised types are logged and skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Net.Mail;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.License {
    public sealed partial class LicenseHandler : ILicenseHandler {

        /// <summary>
        /// Builds the license envelope from the license definitions of an installation.
        /// </summary>
        /// <param name="installation">The installation.</param>
        /// <returns></returns>
        private LicenseEnvelope BuildLicenseEnvelopeFromDefinitions(dynamic installation) {
            // Left unassigned here; both branches of the following if assign it before the return.
            LicenseEnvelope resultLicenseEnvelop;

            // Because installation is dynamic, this null comparison and every member access below
            // are bound at runtime rather than checked by the compiler.
            if (installation == null) {
                resultLicenseEnvelop = new LicenseEnvelope {
                    Installation = 123123
                };

                // Each fixed license dates from DateTime.Now.AddDays(-10), so the value moves with
                // the clock: on a run at noon on day D it is noon on day D-10. The third argument
                // is null and the Guid list is empty.
                resultLicenseEnvelop.RSOEETrackLicense = new RSOEETrackLicense(999999, DateTime.Now.AddDays(-10), null, "2132987-310", "RS OEE Track License", "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat.", "RS OEE Standard", new List<Guid> { }, -10, -30);
                // The trailing integer arguments differ by type: Track, Team and Pulse take two,
                // ACT takes none and standard support takes one.
                resultLicenseEnvelop.RSOEETeamLicense = new RSOEETeamLicense(999999, DateTime.Now.AddDays(-10), null, "2132987-310", "RS OEE Team License", "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat.", "RS OEE Standard", new List<Guid> { }, -10, -30);
                resultLicenseEnvelop.RSOEEPulseLicense = new RSOEEPulseLicense(999999, DateTime.Now.AddDays(-10), null, "2132987-310", "RS OEE Pulse License", "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat.", "RS OEE Standard", new List<Guid> { }, -10, -30);
                resultLicenseEnvelop.RSActLicense = new RSActLicense(999999, DateTime.Now.AddDays(-10), null, "2132987-311", "RS ACT License", "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat.", "RS OEE Standard", new List<Guid> { });
                // Andon, CMMS, Energy, Wood Edition, Monitor Integration and Web licenses are not
                // set in this branch, so they keep whatever defaults LicenseEnvelope gives them.
                resultLicenseEnvelop.StandardSupportLicense = new RSStandardSupportLicense(999999, DateTime.Now.AddDays(-10), null, "2132987-310", "Standard support", "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat.", "Standard support ", new List<Guid> { }, 5);

                //Custom Licenses
                resultLicenseEnvelop.CustomLicenses.Add(new RSCustomLicense(999999, DateTime.Now.AddDays(-10), null, "2132987-410", "Goal value report", "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat.", "RS OEE Standard", new List<Guid> { }));
                // Add is called directly on CustomLicenses, so the envelope must already hold a
                // list; the two entries end up in this order.
                resultLicenseEnvelop.CustomLicenses.Add(new RSCustomLicense(999999, DateTime.Now.AddDays(-10), null, "2132987-510", "SAP Integration", "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed do eiusmod tempor incididunt ut labore et dolore magna aliqua. Ut enim ad minim veniam, quis nostrud exercitation ullamco laboris nisi ut aliquip ex ea commodo consequat.", "SAP order integration", new List<Guid> { }));

            } else {

                // Properties with no matching definition keep the values LicenseEnvelope gives
                // them.
                resultLicenseEnvelop = new LicenseEnvelope();

                // The installation object must expose InstallationID and Licenses, because their
                // names are only resolved when this runs.
                resultLicenseEnvelop.Installation = installation.InstallationID;

                // Definitions are handled in the order given. A later definition of a single-slot
                // type replaces an earlier one: with two Track definitions, the envelope keeps the
                // second.
                foreach (dynamic licenseDefinition in installation.Licenses) {
                    // The comparison chain checks each GUID constant in turn and stops at the
                    // first match. Each branch passes the raw dynamic definition to its dedicated
                    // builder.
                    if (licenseDefinition.EntityTypeID == RSOEETRACKLICENSEGUID) {
                        resultLicenseEnvelop.RSOEETrackLicense = BuildRSOEETrackLicense(licenseDefinition);
                    } else if (licenseDefinition.EntityTypeID == RSOEEPULSELICENSEGUID) {
                        resultLicenseEnvelop.RSOEEPulseLicense = BuildRSOEEPulseLicense(licenseDefinition);
                    } else if (licenseDefinition.EntityTypeID == RSOEETEAMLICENSEGUID) {
                        resultLicenseEnvelop.RSOEETeamLicense = BuildRSOEETeamLicense(licenseDefinition);
                    } else if (licenseDefinition.EntityTypeID == RSACTLICENSEGUID) {
                        resultLicenseEnvelop.RSActLicense = BuildRSActLicense(licenseDefinition);
                    } else if (licenseDefinition.EntityTypeID == RSANDONLICENSEGUID) {
                        resultLicenseEnvelop.RSAndonLicense = BuildRSAndonLicense(licenseDefinition);
                    } else if (licenseDefinition.EntityTypeID == RSCMMSLICENSEGUID) {
                        resultLicenseEnvelop.RSCMMSLicense = BuildRSCMMSLicense(licenseDefinition);
                    } else if (licenseDefinition.EntityTypeID == STANDARDLICENSEGUID) {
                        resultLicenseEnvelop.StandardSupportLicense = BuildStandardLicense(licenseDefinition);
                    } else if (licenseDefinition.EntityTypeID == RSENERGYLICENSEGUID) {
                        resultLicenseEnvelop.RSEnergyLicense = BuildRSEnergyLicense(licenseDefinition);
                    } else if (licenseDefinition.EntityTypeID == RSWOODEDITIONLICENSEGUID) {
                        resultLicenseEnvelop.RSWoodEditionLicense = BuildRSWoodEditionLicense(licenseDefinition);
                    } else if (licenseDefinition.EntityTypeID == RSMONITORINTEGRATIONLICENSEGUID) {
                        resultLicenseEnvelop.RSMonitorIntegrationLicense = BuildRSMonitorIntegrationLicense(licenseDefinition);
                    } else if (licenseDefinition.EntityTypeID == RSWEBLICENSEGUID) {
                        resultLicenseEnvelop.RSWebLicense = BuildRSWebLicense(licenseDefinition);
                    } else if (licenseDefinition.EntityTypeID == CUSTOMLICENSEGUID) {
                        // Custom definitions are appended rather than assigned, so every custom
                        // license is kept and the list preserves their order.
                        resultLicenseEnvelop.CustomLicenses.Add(BuildCustomLicense(licenseDefinition));
                    } else {
                        // Only an error is logged and the loop moves on, so one unrecognised
                        // definition does not stop the remaining ones from being built.
                        log.Error("Unknown license", "BuildLicenseEnvelopeFromDefinitions");
                    }
                }
            }
            // The same envelope is returned from both branches, and its property set depends on
            // which definitions matched.
            return resultLicenseEnvelop;
        }

    }
}
