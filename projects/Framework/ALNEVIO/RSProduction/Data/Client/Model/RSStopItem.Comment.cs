/*
 * Returns the comment of the categorized stop this stop belongs to, unless a no-schedule reason, a
 * shift-start interval or an intervening shift interval hides it; setting it re-categorizes the
 * stop with the new comment and notifies listeners.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.DataProxy.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using ALNEVIO.RSProduction.Framework.Data;
using System.Xml.Serialization;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSStopItem : IRSProxyItem, INotifyPropertyChanged, IComparable<RSStopItem>
    {

        public string Comment
        {
            get
            {
                dynamic pu = ProducingUnit;
                dynamic noScheduleStopReasonFieldExists = GetNoScheduleStopReasonFieldExists(pu);
                dynamic hasNoPlanComment = noScheduleStopReasonFieldExists && pu.NoScheduleStopReason != null;
                // A no-schedule reason hides the comment when the stop has no raw schedule or lies
                // in a break.
                if (hasNoPlanComment && (!HasScheduleRaw || HasBreak))
                {
                    return null;
                }

                if (_CategorizedStop != null)
                {
                    // The stop that began the categorization always shows its comment.
                    if (IntervalStart == _CategorizedStop.IntervalStart)
                    {
                        return _CategorizedStop.Comment;
                    }

                    dynamic producingUnit = ProducingUnit;
                    if (producingUnit?.ProducingUnitConfiguration?.SetNoCategoryOnStopsAfterIntervalBreaks && shiftInstances.Any(x => x.IntervalStart == IntervalStart))
                    {
                        return null;
                    }

                    // The range opens one minute early, and an open categorized stop is measured
                    // up to now.
                    var intersectingIntervals = (List<dynamic>)this.Model.ReportModel.PreparedShifts.GetIntersectingIntervals(_CategorizedStop.IntervalStart.AddMinutes(-1), _CategorizedStop.IntervalEnd ?? RSDateTime.Now, ProducingUnit.ID);
                    // An interval boundary between the categorized stop and this stop stops the
                    // comment carrying over.
                    if (intersectingIntervals.Any(x => (x.IntervalStart > _CategorizedStop.IntervalStart && x.IntervalStart <= IntervalStart) || (x.IntervalEnd > _CategorizedStop.IntervalStart && x.IntervalEnd <= IntervalStart)))
                    {
                        return null;
                    }
                    return _CategorizedStop.Comment;
                }
                return null;
            }
            set
            {
                // The station is kept from the existing categorization, or null without one.
                CategorizeStop(null, _CategorizedStop?.Station, value);
                RaisePropertyChanged("Comment");
            }
        }
    }
}
