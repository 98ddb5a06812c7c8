/*
 * Assigns a stop reason, station and comment to the time interval this stop item covers, and
 * reconciles it with the categorized stops already recorded on the producing unit. CategorizeStop
 * first works out the new values, falling back to those of the previously categorized stop. It
 * then either edits a compressed stop or finds the first recorded stop that overlaps the interval.
 * Depending on how that stop lines up with the interval and on the producing-unit configuration
 * flags, it recategorizes the stop in place, moves its start or end, or splits it into pieces
 * created through CreateStop and persisted through Model.Save. Afterwards it raises change
 * notifications for the category properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSStopItem : IRSProxyItem
    {

        /// <summary>
        /// A null category keeps the current stop reason, and a null or empty comment keeps the
        /// current comment.
        /// </summary>
        public void CategorizeStop (Object category, Object station = null, String comment = "")
        {
            dynamic newCategory = category ?? this._CategorizedStop?.StopReason;
            dynamic newStation = station;
            // A null station is replaced by the previous one only when the configuration asks for
            // it; otherwise the station is cleared.
            if (this.ProducingUnit.ProducingUnitConfiguration.KeepStationWhenCategorizing && newStation == null)
            {
                newStation = this._CategorizedStop?.Station;
            }
            // The trailing fallback to an empty string means newComment is never null, even when
            // there is no previous categorized stop.
            dynamic newComment = (String.IsNullOrEmpty(comment) ? this._CategorizedStop?.Comment : comment) ?? "";

            // Compressed stops are handled by ChangeCompressedStop, which skips the overlap search
            // and the CategoryChanged call below.
            if (this._CategorizedStop is RSStopItem.CompressedStop)
            {
                ChangeCompressedStop(newCategory,
                    newStation,
                    newComment);
            }
            else
            {
                //Find stops within the interval of current stop
                dynamic overlappingProducingUnitStop =
                    ((IEnumerable<dynamic>)(RSReferenceCollectionBase)this.ProducingUnit.CategorizedStops)
                        .FirstOrDefault(
                            x =>
                                x.IntervalStart < this.IntervalEnd &&
                                (x.IntervalEnd == null || x.IntervalEnd > this.IntervalStart));

                // These two flags decide whether an ongoing item gets a closed end and whether a
                // recorded stop may be split.
                var endOngoingStopsOnCategorize = this.ProducingUnit.ProducingUnitConfiguration.EndOngoingStopsOnCategorize;
                var disableDivideStopOnCategorize = this.ProducingUnit.ProducingUnitConfiguration.DisableDivideStopOnCategorize;

                // When no recorded stop overlaps, a new stop is created, and an ongoing item stays
                // open-ended unless EndOngoingStopsOnCategorize is set.
                if (overlappingProducingUnitStop == null)
                {
                    this._CategorizedStop =
                        CreateStop(this.IntervalStart,
                            this.IsOngoing && !endOngoingStopsOnCategorize ? (DateTime?)null : this.IntervalEnd,
                            newCategory, newStation, newComment);
                }
                else if (overlappingProducingUnitStop.IntervalEnd == null)
                {
                    // The recorded stop is open-ended, and this branch handles the case where both
                    // start together while the item is still running.
                    if (overlappingProducingUnitStop.IntervalStart == this.IntervalStart && this.IsOngoing)
                    {
                        if (endOngoingStopsOnCategorize)
                        {
                            // Example: recorded stop open from 10:00 and item 10:00–10:15. The
                            // recorded stop moves to start at 10:15, and a new categorized stop
                            // covers 10:00–10:15.
                            SetIntervalStart(overlappingProducingUnitStop, this.IntervalEnd);
                            this.Model.Save(overlappingProducingUnitStop);
                            this._CategorizedStop =
                                CreateStop(this.IntervalStart, (DateTime?)this.IntervalEnd, newCategory, newStation, newComment);
                        }
                        else
                        {
                            SetCategory(overlappingProducingUnitStop, newCategory, newStation, newComment);
                            this.Model.Save(overlappingProducingUnitStop);
                        }
                    }
                    else if (disableDivideStopOnCategorize)
                    {
                        // With dividing disabled, the whole open stop takes the new category and
                        // its bounds stay as they are.
                        SetCategory(overlappingProducingUnitStop, newCategory, newStation, newComment);
                        this.Model.Save(overlappingProducingUnitStop);
                    }
                    else if (overlappingProducingUnitStop.IntervalStart == this.IntervalStart && !this.IsOngoing)
                    {
                        SetIntervalStart(overlappingProducingUnitStop, this.IntervalEnd);
                        this.Model.Save(overlappingProducingUnitStop);
                        this._CategorizedStop =
                            CreateStop(this.IntervalStart, (DateTime?)this.IntervalEnd, newCategory, newStation, newComment);
                    }
                    else if (overlappingProducingUnitStop.IntervalStart < this.IntervalStart && this.IsOngoing)
                    {
                        // The old start is captured before SetIntervalStart overwrites it. The
                        // earlier part keeps the old category as a new stop, and the open stop,
                        // now starting at IntervalStart, takes the new category and becomes the
                        // categorized stop.
                        DateTime startTime = overlappingProducingUnitStop.IntervalStart;
                        SetIntervalStart(overlappingProducingUnitStop, this.IntervalStart);
                        this.Model.Save(overlappingProducingUnitStop);
                        CreateStop(startTime, this.IntervalStart,
                            overlappingProducingUnitStop.StopReason,
                            overlappingProducingUnitStop.Station, overlappingProducingUnitStop.Comment);
                        SetCategory(overlappingProducingUnitStop, newCategory, newStation, newComment);
                        this.Model.Save(overlappingProducingUnitStop);
                        this._CategorizedStop = overlappingProducingUnitStop;
                    }
                    else
                    {
                        // Example: recorded stop open from 9:00 and item 9:30–9:45. The result is
                        // 9:00–9:30 with the old category, 9:30–9:45 with the new one, and the
                        // open stop continuing from 9:45.
                        DateTime startTime = overlappingProducingUnitStop.IntervalStart;
                        SetIntervalStart(overlappingProducingUnitStop, this.IntervalEnd);
                        this.Model.Save(overlappingProducingUnitStop);
                        CreateStop(startTime, this.IntervalStart,
                            overlappingProducingUnitStop.StopReason,
                            overlappingProducingUnitStop.Station, overlappingProducingUnitStop.Comment);
                        this._CategorizedStop =
                            CreateStop(this.IntervalStart, (DateTime?)this.IntervalEnd, newCategory, newStation, newComment);
                    }
                }
                else if ((overlappingProducingUnitStop.IntervalStart != this.IntervalStart ||
                          overlappingProducingUnitStop.IntervalEnd != this.IntervalEnd) && !disableDivideStopOnCategorize)
                {
                    // This branch covers a closed recorded stop whose bounds differ from the
                    // item's, when dividing is allowed.
                    var startTime = overlappingProducingUnitStop.IntervalStart;
                    var endTime = overlappingProducingUnitStop.IntervalEnd;

                    // Example: recorded 8:00–9:00 and item 8:20–8:40. The recorded stop becomes
                    // 8:00–8:20 and the new stop covers 8:20–8:40. The remainder, 8:40–9:00, keeps
                    // the old category unless SetNoCategoryOnStopsAfterIntervalBreaks is set, in
                    // which case its reason, station and comment are null.
                    if (startTime < this.IntervalStart && endTime > this.IntervalEnd)
                    {
                        SetIntervalEnd(overlappingProducingUnitStop, this.IntervalStart);
                        this.Model.Save(overlappingProducingUnitStop);
                        this._CategorizedStop =
                            CreateStop(this.IntervalStart, (DateTime?)this.IntervalEnd, newCategory, newStation, newComment);

                        var remainingStop = CreateStop(this.IntervalEnd, (DateTime?)endTime,
                            this.ProducingUnit.ProducingUnitConfiguration.SetNoCategoryOnStopsAfterIntervalBreaks ? null : overlappingProducingUnitStop.StopReason,
                            this.ProducingUnit.ProducingUnitConfiguration.SetNoCategoryOnStopsAfterIntervalBreaks ? null : overlappingProducingUnitStop.Station,
                            this.ProducingUnit.ProducingUnitConfiguration.SetNoCategoryOnStopsAfterIntervalBreaks ? null : overlappingProducingUnitStop.Comment);
                        this.Model.Save(remainingStop);
                    }
                    else if (startTime < this.IntervalStart)
                    {
                        // The recorded stop starts earlier but does not run past the item, so it
                        // is cut back to IntervalStart and the new stop covers the full item
                        // interval.
                        SetIntervalEnd(overlappingProducingUnitStop, this.IntervalStart);
                        overlappingProducingUnitStop.IntervalEnd = this.IntervalStart;
                        this.Model.Save(overlappingProducingUnitStop);
                        this._CategorizedStop =
                            CreateStop(this.IntervalStart, (DateTime?)this.IntervalEnd, newCategory, newStation, newComment);
                    }
                    else
                    {
                        // The recorded stop starts at or after this interval and is recategorized.
                        // If it ends after the interval, it is cut back to end with the interval
                        // and the remaining time up to its old end becomes a separate stop.
                        if (endTime > this.IntervalEnd)
                        {
                            SetIntervalEnd(overlappingProducingUnitStop, this.IntervalEnd);
                            this.Model.Save(overlappingProducingUnitStop);

                            // The remainder follows the same
                            // SetNoCategoryOnStopsAfterIntervalBreaks rule as the three-way split
                            // above.
                            CreateStop(this.IntervalEnd, (DateTime?)endTime,
                                this.ProducingUnit.ProducingUnitConfiguration.SetNoCategoryOnStopsAfterIntervalBreaks ? null : overlappingProducingUnitStop.StopReason,
                                this.ProducingUnit.ProducingUnitConfiguration.SetNoCategoryOnStopsAfterIntervalBreaks ? null : overlappingProducingUnitStop.Station,
                                this.ProducingUnit.ProducingUnitConfiguration.SetNoCategoryOnStopsAfterIntervalBreaks ? null : overlappingProducingUnitStop.Comment);
                        }

                        SetCategory(overlappingProducingUnitStop, newCategory, newStation, newComment);
                        this.Model.Save(overlappingProducingUnitStop);
                    }
                }
                else
                {
                    // The bounds match exactly, or dividing is disabled, so the recorded stop is
                    // only recategorized and its interval is left unchanged.
                    SetCategory(overlappingProducingUnitStop, newCategory, newStation, newComment);
                    this.Model.Save(overlappingProducingUnitStop);
                }

                try
                {
                    // CategoryChanged runs only when a categorized stop is set. Any exception it
                    // throws is swallowed, so the notifications below are still raised.
                    if (this._CategorizedStop != null)
                    {
                        this._CategorizedStop.CategoryChanged();
                    }
                }
                catch
                {
                    // ignored
                }
            }

            // Both notifications are raised on every path, including the compressed-stop path.
            this.RaisePropertyChanged("Category");
            this.RaisePropertyChanged("StopCategory");

        }
        
    }
}
