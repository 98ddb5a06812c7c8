/*
 * Copies the OEE calculation options from the current environment's settings into static members
 * of RSOEEDataItem. After one successful copy, later calls skip it unless Force is true. The
 * settings are read as dynamic, so TypeHelper.PropertyExist checks come before reading optional
 * members.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;
using System;
using System.ComponentModel;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSOEEDataItem : IRSProxyItem, INotifyPropertyChanged
    {
        public static void ApplySettings(bool Force = false)
        {
            // With no current environment nothing is applied and SettingsIsSet stays false, so a
            // later call tries again.
            if ((!SettingsIsSet || Force) && Environment.Current != null)
            {
                dynamic settings = Environment.Current.Settings;

                // If OEECalculationSettings is absent or null, earlier values stay and
                // SettingsIsSet is not set.
                if (settings != null && TypeHelper.PropertyExist(settings, "OEECalculationSettings") && settings.OEECalculationSettings != null)
                {
                    calculatePerformanceFromWeightedProducedUnits = settings.OEECalculationSettings.CalculatePerformanceFromWeightedProducedUnits;

                    calculateStopFromOptimalCycleTime = settings.OEECalculationSettings.CalculateStopFromOptimalCycleTime;
                    disableForcedStoppageWhenNoOrder = settings.OEECalculationSettings.DisableForcedStoppageWhenNoOrder;

                    microstopAsPerformanceLoss = settings.OEECalculationSettings.MicrostopAsPerformanceLoss;

                    reworkAsQualityLoss = settings.OEECalculationSettings.ReworkAsQualityLoss;

                    // This option is checked on its own, so settings without it leave
                    // CalculateManualScrapInTime unchanged while the five options above are still
                    // copied.
                    if (TypeHelper.PropertyExist(settings.OEECalculationSettings, "CalculateManualScrapInTime"))
                        CalculateManualScrapInTime = settings.OEECalculationSettings.CalculateManualScrapInTime;

                    SettingsIsSet = true;
                }
            }
        }
    }
}
