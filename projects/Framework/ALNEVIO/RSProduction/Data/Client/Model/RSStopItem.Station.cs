/*
 * Works out the station a stop reports, inheriting it from its categorizing stop unless a schedule
 * gap or shift boundary separates them.
 */
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.DataProxy.Model;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSStopItem : IRSProxyItem, INotifyPropertyChanged, IComparable<RSStopItem>
    {
        #region Independent Properties
        #region Other
        public object Station
        {
            get
            {
                // A no-schedule stop reason blanks the station when the stop lacks a raw schedule
                // or has a break.
                if (GetNoScheduleStopReasonFieldExists(ProducingUnit) && ProducingUnit.NoScheduleStopReason != null && (!HasScheduleRaw || HasBreak))
                    return null;
                if (this.CategorizedStop != null)
                {
                    // A matching start means this is the categorizing stop's own interval, so its
                    // station passes through.
                    if (this.IntervalStart == this._CategorizedStop.IntervalStart)
                        return this.CategorizedStop.Station;
                    if (ProducingUnit?.ProducingUnitConfiguration?.SetNoCategoryOnStopsAfterIntervalBreaks && shiftInstances.Any(x => x.IntervalStart == IntervalStart))
                        return null;
                    // Scans shift intervals from one minute before the categorizing stop to its
                    // end, or now if it is still open; any that starts or ends after that stop
                    // began and by this stop's start splits them, so no station is inherited.
                    if (((List<dynamic>)this.Model.ReportModel.PreparedShifts.GetIntersectingIntervals(this._CategorizedStop.IntervalStart.AddMinutes(-1), this._CategorizedStop.IntervalEnd ?? RSDateTime.Now, ProducingUnit.ID))
                        .Any(
                            x =>
                            (x.IntervalStart > this._CategorizedStop.IntervalStart && x.IntervalStart <= this.IntervalStart)
                            || (x.IntervalEnd > this._CategorizedStop.IntervalStart && x.IntervalEnd <= this.IntervalStart)
                            )
                       )
                        return null;
                    return this._CategorizedStop.Station;
                }
                return null;
            }
            set
            {
                // Setting categorizes the stop with a null first argument, then notifies bindings.
                CategorizeStop(null, value);
                RaisePropertyChanged("Station");
            }
        }
        #endregion
        #endregion
    }
}
