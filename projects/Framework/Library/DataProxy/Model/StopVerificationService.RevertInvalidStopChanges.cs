/*
 * Undoes a field change that left a stop invalid. If the change recorded an old value, the code
 * restores the old interval start or end. If it did not, the item is disabled instead. The boolean
 * result tells the caller whether a revert was applied.
 */
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using System;

namespace Library.DataProxy.Model
{
    public partial class StopVerificationService
    {
        #region Constants

        private static readonly TimeSpan FutureDataThreshold = TimeSpan.FromDays(1);

        #endregion

        #region Members


        #endregion

        /// <summary>
        /// Reverts the invalid change caused.
        /// </summary>
        /// <param name="modelEvent">The model event.</param>
        /// <param name="stop">The stop.</param>
        /// <returns>Whether or not the event has been reverted.</returns>
        private bool RevertInvalidStopChanges(ModelEvent modelEvent, dynamic stop)
        {
            if (modelEvent.Change.OldValueSet)
            {
                if (modelEvent.Change.FieldID == RSEntityTypes.RSCategorizedStop_IntervalStart)
                {
                    Log(string.Format("Stop is invalid, reverting IntervalStart to value before change {0}", stop.ID));
                    // A missing old start cannot be restored, so the method returns false and
                    // leaves the stop unchanged.
                    if (modelEvent.Change.OldValue != null)
                    {
                        this.ChangeStartTime(stop, (DateTime)modelEvent.Change.OldValue);
                        // This branch saves the stop explicitly after restoring its start.
                        this.dataModel.Save(stop);
                    }
                    else
                    {
                        return false;
                    }

                    return true;
                }

                if (modelEvent.Change.FieldID == RSEntityTypes.RSCategorizedStop_IntervalEnd)
                {
                    Log(string.Format("Stop is invalid, reverting IntervalEnd to value before change {0}", stop.ID));
                    // The "as" cast yields null when the old value is null or not a DateTime, so
                    // the end may be cleared.
                    this.ChangeEndTime(stop, modelEvent.Change.OldValue as DateTime?);
                    return true;
                }

                // Changes to any other field are not reverted.
                return false;
            }
            else
            {
                Log(string.Format("Stop is invalid, removing it {0}", stop.ID));
                // The item is flagged as disabled rather than removed.
                modelEvent.Item.Disabled = true;
            }

            return true;
        }
    }
}
