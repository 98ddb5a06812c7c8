using System;
using System.Linq;

using ALNEVIO.RSProduction.Framework.UI.Model;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Infrastructure.License;

namespace ALNEVIO.RSProduction.Framework {
public partial class UserIndex {

	/// <summary>
	/// TotalScheduledTime
	/// Last week's scheduled production time.
	/// </summary>
	public double TotalScheduledTime()	{
		try	{
			var result = 0d;
			// Units hidden from reports add no scheduled time. Any failure for a single unit makes
			// the whole method return 0 rather than a partial sum.
			foreach (var puItem in environment.Model.GetItems(RSEntityTypes.RSProducingUnit, true).Cast<dynamic>().Where(x => !x.HideFromReports)) {
				result += (double)GetOEE(DateTime.Today.AddDays(-7), DateTime.Now, puItem).ScheduledDuration_data;
			}
			return result;
		}
		catch (Exception) {
			return 0;
		}
	}

	/// <summary>
	/// ActivatedFeatures
	/// Devide this into number of features available in the installation currently versus number of features out of the total number.
	/// </summary>
	public double ActivatedFeatures() {
		// Only features that are both licensed and toggleable count toward the share. Features
		// that are always on or unlicensed are left out of the share and its total.
		var allFeatures = environment.ProductFeatureHandler.GetAllFeatures().Where(x => x.IsLicensed && x.IsToggable);
		return DivisionToPercent(allFeatures.Where(x => x.IsActive).Count(), allFeatures.Count());
	}

	/// <summary>
	/// IOT devices collecting data
	/// Devide number of IO interfaces that have collected data within the last week by the total number of IO interfaces.
	/// </summary>
	public double IoTDevicesCollectingData() {
		// Only IO interfaces whose model name contains "rsiot" in any letter case are counted. The
		// cast to string is needed because the model is read through dynamic.
		var ioInterfaces = environment.Model.GetItems(RSEntityTypes.RSIOInterface, true).Cast<dynamic>().Where(x => ((string)x.IOInterfaceModel.ToLower()).Contains("rsiot"));
		// The window starts at midnight six days ago, so contact up to now counts, which is
		// slightly under seven full days.
		return DivisionToPercent(ioInterfaces.Where(x => x.LastContact >= DateTime.Today.AddDays(-6)).Count(), ioInterfaces.Count());
	}

	/// <summary>
	/// Has custom adaptation
	/// The site has a valid custom license programming license.
	/// </summary>
	public bool HasCustomAdaptation() => environment.LicenseHandler.CustomLicenses.Any(x => x.ExpireDate > DateTime.Now);

	/// <summary>
	/// Has custom integration
	/// </summary>
	public bool HasCustomIntegration() => environment.LicenseHandler.CustomLicenses.Any(x => x.ExpireDate > DateTime.Now && x.Summary.Contains("Integration"));

	/// <summary>
	/// Active measurepoints % of license max
	/// Divide number of possessed measurepoints by total number of license points.
	/// </summary>
	public double ActiveMeasurepoints__OfLicenseMax() {
		try {
			// Counts the same non-hidden producing units as TotalScheduledTime.
			var pusNumber = environment.Model.GetItems(RSEntityTypes.RSProducingUnit, true).Cast<dynamic>().Where(x => !x.HideFromReports).Count();

			// This stays 0 when no license is valid, and that 0 is passed on as the divisor.
			var licCount = 0;
			if (environment.LicenseHandler.HasValidRSOEETrackLicense) {
				licCount = (int)environment.LicenseHandler.RSOEETrackLicense.AvailableMeasurePoints;
			} else if (environment.LicenseHandler.HasValidRSOEETeamLicense) {
				licCount = (int)environment.LicenseHandler.RSOEETrackLicense.AvailableMeasurePoints;
			} else if (environment.LicenseHandler.HasValidRSOEEPulseLicense) {
				licCount = (int)environment.LicenseHandler.RSOEETrackLicense.AvailableMeasurePoints;
			}
			return DivisionToPercent(pusNumber, licCount);
		}
		catch (Exception) {
			return 0;
		}
	}
}
}
