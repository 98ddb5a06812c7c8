/*
 * Gives every CO2e, electricity price and power source item in the model that has no energy type
 * the one energy-type item fetched by a fixed Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Deedle;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.Model;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
	public partial class PowerCalculator : IPowerCalculator
	{
		private void FillMissingEnergyType()
		{
			var guidEnergyType = environment.Model.GetItem(new Guid("c8752320-5917-4710-be3b-2f70b551e33c"));
			var tasks = new List<IRSProxyItem>();
			tasks.AddRange(environment.Model.GetItems(RSEntityTypes.CO2e, true).Where(x => ((dynamic)x).EnergyType == null));
			tasks.AddRange(environment.Model.GetItems(RSEntityTypes.ElectricityPrice, true).Where(x => ((dynamic)x).EnergyType == null));
			tasks.AddRange(environment.Model.GetItems(RSEntityTypes.PowerSource, true).Where(x => ((dynamic)x).EnergyType == null));
			// Candidates are fully gathered into the list before any EnergyType is set, so the
			// filters never run while items are being changed.
			foreach (dynamic x in tasks)
				x.EnergyType = guidEnergyType;
		}
	}
}
