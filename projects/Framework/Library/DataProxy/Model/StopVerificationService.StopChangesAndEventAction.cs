using System;
using System.Linq;
using ALNEVIO.RSProduction.Data.Client.Model;
using Microsoft.CSharp.RuntimeBinder;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.UI.Model;

namespace Library.DataProxy.Model
{
    /// <summary>
    /// This service will watch for stops that have unreasonable
    /// end times (more than one day after their start)
    /// and correct their stop time to Now.
    /// </summary>
    public partial class StopVerificationService
    {
        /// <summary>
        /// Delete / disable the stop. Disabled stops are able to be filtered
        /// out through the appropriate Extension methods.
        /// </summary>
        private void DeleteStop(dynamic stop)
        {
            Log(string.Format("Deleting stop - {0}", ReportStopModificationData(stop)));
            // The stop is flagged rather than removed; callers must save it for the change to
            // persist.
            stop.Disabled = true;
        }

        /// <summary>
        /// Set the end time of the stop to the new time.
        /// </summary>
        private void ChangeEndTime(dynamic stop, DateTime? newEndTime)
        {
            // The old end time is logged before it is overwritten, so the log keeps both values.
            Log(string.Format("Changing end time from {0} to {1} - {2}", stop.IntervalEnd, newEndTime, ReportStopModificationData(stop)));
            stop.IntervalEnd = newEndTime;
        }


        /// <summary>
        /// Set the start time of the stop to the new time.
        /// </summary>
        private void ChangeStartTime(dynamic stop, DateTime newStartTime)
        {
            Log(string.Format("Changing start time from {0} to {1} - {2}", stop.IntervalStart, newStartTime, ReportStopModificationData(stop)));
            stop.IntervalStart = newStartTime;
        }

        private void HandleEventAction(object obj)
        {
            try
            {
                // Events are ignored unless verification settings exist and the listener is
                // switched on, and only categorized stop items are handled.
                if (obj is ModelEvent && environment.Settings.StopVerificationSettings != null &&
                    environment.Settings.StopVerificationSettings.StopVerificationEventListenerActive &&
                    ((ModelEvent)obj).Item != null &&
                    ((ModelEvent)obj).Item.EntityTypeID == RSEntityTypes.RSCategorizedStop)
                {
                    // The item is handled dynamically; member access is resolved at run time, so a
                    // missing member throws and lands in the catch below.
                    dynamic categorizedStop = ((ModelEvent)obj).Item;

                    // The invalid-stop check runs first; only a stop it leaves enabled is tested
                    // for a far-future end, so a stop is never both disabled and re-timed by one
                    // event.
                    if (TryDisableInvalidStopFromEvent((ModelEvent)obj, categorizedStop, obj))
                    {
                        dataModel.Save(categorizedStop);
                    }
                    else if (ShouldCorrectIntervalEndToNow(categorizedStop))
                    {
                        Log(string.Format("Stop has IntervalEnd unreasonably in the future, correcting to RSDateTime.Now {0}", categorizedStop.ID));
                        ChangeEndTime(categorizedStop, RSDateTime.Now);
                        dataModel.Save(categorizedStop);
                    }


                }
            }
            catch (Exception e)
            {
                // Any exception is logged and swallowed so one bad event does not stop handling of
                // later events.
                log.Error("Error in HandleEventAction", e, "StopVerificationService");
            }
        }
    }
}
