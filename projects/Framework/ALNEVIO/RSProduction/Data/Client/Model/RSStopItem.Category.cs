/*
 * Works out which category a stop shows, trying in order the unit's no-schedule stop reason, the
 * reason of the stop this one was categorized from, and a misc fallback. Setting the property
 * passes the value to CategorizeStop. The getter reads ProducingUnit and its configuration,
 * _CategorizedStop, shiftInstances and the report model's prepared shifts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Runtime.CompilerServices;
using Library.DataProxy.Model;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSStopItem : IRSProxyItem, INotifyPropertyChanged, IComparable<RSStopItem>
    {
		[Display(AutoGenerateField = false)]
        public dynamic Category
        {
            get
            {
                // The no-schedule reason wins when there is no raw schedule or the stop has a
                // break, but only if the unit has that field and it is set.
                if (GetNoScheduleStopReasonFieldExists(ProducingUnit) && ProducingUnit.NoScheduleStopReason != null && (!HasScheduleRaw || HasBreak))
                    return ProducingUnit.NoScheduleStopReason;
                // The stored reason applies directly unless the interval-break setting is on; then
                // it applies only to the stop starting the categorized interval.
                if (ProducingUnit.ProducingUnitConfiguration != null && _CategorizedStop != null && _CategorizedStop.StopReason != null
                    && (!ProducingUnit.ProducingUnitConfiguration.SetNoCategoryOnStopsAfterIntervalBreaks || IntervalStart == _CategorizedStop.IntervalStart))
                    return _CategorizedStop.StopReason;
                if (ProducingUnit.ProducingUnitConfiguration != null && _CategorizedStop != null && ProducingUnit.ProducingUnitConfiguration.SetNoCategoryOnStopsAfterIntervalBreaks)
                {
                    // A stop that begins exactly on a shift instance's start or end does not
                    // inherit the stored reason.
                    if (shiftInstances.Any(_ => _.IntervalStart == IntervalStart || _.IntervalEnd == IntervalStart))
                        return _MiscCategory;
                    // Any prepared shift boundary after the categorized stop's start and at or
                    // before this stop's start also blocks inheriting. The search window starts
                    // one minute early and uses now for an open stop.
                    if (((List<dynamic>)Model.ReportModel.PreparedShifts.GetIntersectingIntervals(
                            _CategorizedStop.IntervalStart.AddMinutes(-1), _CategorizedStop.IntervalEnd ?? RSDateTime.Now, ProducingUnit.ID))
                        .Any(_ => _.IntervalStart > _CategorizedStop.IntervalStart && _.IntervalStart <= IntervalStart
                            || _.IntervalEnd > _CategorizedStop.IntervalStart && _.IntervalEnd <= IntervalStart))
                        return _MiscCategory;
                    if (_CategorizedStop.StopReason == null)
                        return _MiscCategory;
                    return _CategorizedStop.StopReason;
                }
                // Reached when the configuration or the categorized stop is missing.
                return _MiscCategory;
            }

            set
            {
                CategorizeStop(value);
            }
        }
    }
}
