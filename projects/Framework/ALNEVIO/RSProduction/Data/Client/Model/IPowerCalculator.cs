using System;
using System.Collections.Generic;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    /// <summary>
    /// Interface by which to talk to the power calculator
    /// </summary>
    public interface IPowerCalculator
    {  
        /// <summary>
        /// Set up the calculator thread and prepare the data
        /// </summary>
        void LoadData(DateTime startDate, DateTime endDate, TimeSpan groupByPeriod, bool calculateDetails, Action<IPowerCalculator> callback);

        /// <summary>
        /// Unlike LoadData this takes no callback, and the filter sets limit which producing units
        /// and power sources are included.
        /// </summary>
        void LoadEnergyData(DateTime startDate, DateTime endDate, TimeSpan groupByPeriod, bool calculateDetails, HashSet<Guid> producingUnitFilter, HashSet<Guid> powerSourceFilter);

        /// <summary>
        /// Get the data. Check the ready flag in the result.
        /// </summary>
        PowerResults Data { get; }
    }
}
