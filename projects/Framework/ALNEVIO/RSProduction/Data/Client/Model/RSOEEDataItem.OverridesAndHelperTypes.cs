/*
 * Gives a proxy item script-driven property overrides: a property's value comes from evaluating
 * its override script in the current environment's Python host, with the current item as context.
 * Results can be cached per property name. The file also declares static per-type storage and
 * small private holder types for production rates, stop totals and time intervals.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSOEEDataItem : IRSProxyItem, INotifyPropertyChanged
    {
        /// <summary>
        /// This overrides a proxy property by getting the result of an eval script
        /// </summary>
        private dynamic CalculateOverrideValue(string PropertyName)
        {
            object Result;
            try
            {
                dynamic Item = OverrideProperties[PropertyName];
                // The cache is consulted only when the override enables caching, so a cache hit
                // skips running the script.
                if (Item.UseCache && CachedResults.ContainsKey(PropertyName))
                {
                    Result = CachedResults[PropertyName];                      
                }
                else
                {
                    // The host is fetched lazily on the first uncached evaluation and reused
                    // afterwards.
                    if (Python == null) Python = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.PythonHost;
                    var Value = Python.ExecuteExpression(Item.Script.Value, this);
                    if (Item.UseCache)
                        CachedResults.Add(PropertyName, Value);
                    Result = Value;
                }              
            }
            catch (Exception Err)
            {
                // Any failure, such as a property with no override entry or a script error,
                // returns null instead of throwing.
                Result = null;
            }
            return Result;
        }

        /// <summary>
        /// Shared by every instance and keyed by Guid.
        /// </summary>
        private static Dictionary<Guid, RSOEEDataItem> items = new Dictionary<Guid, RSOEEDataItem>();
        private static readonly object _locker = new object();
        public static string LockString = "Lock";

        [Display(AutoGenerateField = false)]
        public List<string> PluginDefinedList
        {
            // Each read returns a new empty list, so changes a caller makes to it are not kept.
            get { return new List<string>(); }
        }

        private class WorkTimeManualProductionRate
        {
            public double ProducedUnitsPerSecond { get; set; }
            public double ScrappedUnitsPerSecond { get; set; }
            public double ReworkedUnitsPerSecond { get; set; }
        }

        private class StopInfo
        {
            public double StopDuration;
            public long NumberOfStops;
        }

        private class TimeInterval
        {
            public DateTime IntervalStart { get; set; }
            public DateTime IntervalEnd { get; set; }
        }
    }
}
