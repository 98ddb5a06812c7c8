using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace Library.DataProxy.Model
{
    public partial class StopVerificationService 
    {

        /// <summary>
        /// Verifies if the stop should be corrected, and performs the correction, decrements the changes remaining counter and saves the datamodel 
        /// </summary>
        /// <param name="stop">Stop passed as dynamic because of compiler error while referencing Client Model Client project, GSABRSProd.Data.Model.Stop</param>
        /// <returns>True if the stop was disabled, otherwise false</returns>
        private bool TryCorrectInvalidStopDuringMaintenance(dynamic stop)
        {
            // The disable check runs first and returns early, so a stop that is disabled is never
            // also given a new end time.
            if (ShouldDisableStop(stop))
            {
                Log(GetStopDisableReason(stop, stop.ID));
                DeleteStop(stop);
                dataModel.Save(stop);
                // Each saved correction uses up one of the changes still allowed in this
                // maintenance run.
                changesRemaining--;
                return true;
            }
            // Reached only for stops that were not disabled; this correction still spends one
            // change but returns false, since the result reports disabling only.
            if (ShouldCorrectIntervalEndToNow(stop))
            {
                Log(string.Format("Stop has IntervalEnd unreasonably in the future, correcting to RSDateTime.Now {0}", stop.ID));
                ChangeEndTime(stop, ALNEVIO.RSProduction.Data.Client.Model.RSDateTime.Now);
                dataModel.Save(stop);
                changesRemaining--;
            }
            return false;
        }
    }
}
