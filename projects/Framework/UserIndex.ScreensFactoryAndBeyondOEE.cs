/*
 * Turns model, installation and license data into usage percentages and license names. Screen and
 * producing-unit counts are divided by a stored maximum or installation limit through
 * DivisionToPercent; BeyondOEE returns the first license name matching each of three keywords.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework
{
    public partial class UserIndex
	{
		public double ActiveScreens_OfLicenseMax()
		{
			// The maximum is parsed from a fixed model item's Value; non-integer text throws.
			var val = int.Parse(((dynamic)this.environment.Model.GetItem(Guid.Parse("8a84de9d-9cd7-4279-b3f4-318ca8a4dd91"))).Value);
			int num = this.environment.Model.GetItems(DataRepositoryShared.RSEntityTypes.RSScreen, true).Cast<dynamic>().Where((dynamic x) => {
				// Only screens without Parts and with at least one view set are counted.
				return x.Parts.Count == 0 && (x.OfficeToolsView != null || x.BigScreenView != null || x.OperatorToolsView != null);
			}).Count<object>();
			return this.DivisionToPercent(num, val);
		}

		public double PotentialOfFullFactory()
		{
			double result;
			try
			{
				int units = this.environment.Model.GetItems(DataRepositoryShared.RSEntityTypes.RSProducingUnit, true).Cast<object>().Count<object>();
				result = this.DivisionToPercent(units, this.environment.Installation.PotentialMeasurePoints);
			}
			catch (System.Exception)
			{
				// Any exception while counting or dividing reports 0.
				result = 0.0;
			}
			return result;
		}

		public Dictionary<string, string> BeyondOEE()
		{
			List<string> list = this.environment.LicenseHandler.AllLicenses.Select((ALNEVIO.RSProduction.Framework.Infrastructure.License.ILicenseBase x) => {
				return x.Name;
			}).ToList<string>();
			return new Dictionary<string, string>
			{
				{
					"ACT",
					list.Where((string x) => {
						// Matching ignores case; a keyword with no matching license maps to null.
						return x.ToLower().Contains("act");
					}).FirstOrDefault<string>()
				},
				{
					"Energy",
					list.Where((string x) => {
						return x.ToLower().Contains("energy");
					}).FirstOrDefault<string>()
				},
				{
					"Andon",
					list.Where((string x) => {
						return x.ToLower().Contains("andon");
					}).FirstOrDefault<string>()
				}
			};
		}

		public double DivisionToPercent(int subtotal, int total)
		{
			// A zero total gives 100, even for 0 of 0; 3 of 8 gives 37.5.
			if (total == 0) {
				return 100.0;
			}
			if (subtotal == 0) {
				return 0.0;
			}
			return System.Math.Round(100.0 * (System.Convert.ToDouble(subtotal) / System.Convert.ToDouble(total)), 1);
		}
	}
}
