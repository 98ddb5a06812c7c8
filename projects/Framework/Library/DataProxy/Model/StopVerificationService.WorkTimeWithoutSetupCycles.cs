using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.DataProxy.Model
{
    public partial class StopVerificationService
    {
        /// <summary>
        /// Work time has been started, but no setup cycles has been registered on the workunit within the time interval.
        /// The workunit thus must have been departed to the simulation site before work time could be registered.
        /// </summary>
        /// <returns>True if the prodcution event is verified according to the criterion described in the summary </returns>
        private static bool WorkTimeIsOngoingAndNoSetupCycles(ProductionEvent ev, dynamic unit)
        {
            // An interval matches when it starts at or before the event start and is still open or
            // ends strictly after it; with overlapping intervals only the first is used.
            dynamic workTime = ((RSReferenceCollectionBase)unit.ProducingUnitWorkTime).FirstOrDefault<dynamic>(x => x.IntervalStart <= ev.StartTime && (x.IntervalEnd == null || x.IntervalEnd > ev.StartTime));
            // Missing work time or production data gives false, not verified.
            return workTime != null && workTime.ProductionData != null && workTime.ProductionData.SetupCycles == 0;
        }
    }
}
