/*
 * Checks a supplied hash against this IO interface's energy-input settings by concatenating each
 * energy input's values in IdNumber order, logging the string, hashing it with CreateHash and
 * comparing case-insensitively.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Module.IOInterface.Code;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace ALNEVIO.RSProduction.Integration.IOInterface
{
	public partial class RSIoT : IIOUnit
	{
        private bool VerifyEnergyInputSettings(string hash)
        {
            string results = "";
            // Sorting by IdNumber keeps the string independent of collection order.
            foreach (dynamic energyInput in ((RSReferenceCollectionBase)IOInterfaceInstance.Inputs).Where(x => x.EntityTypeID == RSEntityTypes.RSIOInterfaceEnergyInput).OrderBy(x => ((dynamic)x).IdNumber).ToList())
            {
                results += energyInput.IdNumber.ToString();
                // Values are joined without separators, so IdNumber 1 followed by threshold 2.5
                // yields "12.50"; rounding to two decimals means 1.234 and 1.23 hash alike.
                results += energyInput.LowerThreshold.ToString("0.00");
                results += energyInput.UpperThreshold.ToString("0.00");
                results += energyInput.OnThresholdCount.ToString();
                results += energyInput.OffThresholdCount.ToString();
                results += energyInput.Multiplier.ToString();
                results += energyInput.PowerFactor.ToString("0.00");
                results += energyInput.ReferenceVoltage.ToString("0.00");
            }

            log.Information(results, "VerifyEnergyInputSettings");
            // Both hashes are upper-cased, so differences in letter case alone never cause a
            // mismatch.
            if (hash.ToUpper() == CreateHash(results).ToUpper())
                return true;
            return false;
        }
    }
}
