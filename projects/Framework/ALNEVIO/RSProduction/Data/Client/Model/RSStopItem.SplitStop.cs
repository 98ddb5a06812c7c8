#pragma warning disable 1591

namespace ALNEVIO.RSProduction.Data.Client.Model
{

    public partial class RSStopItem : ALNEVIO.RSProduction.Framework.Data.Model.IRSProxyItem, System.ComponentModel.INotifyPropertyChanged, System.IComparable<RSStopItem>
    {
        /// <summary>
        /// Splits a stop operation in two.
        /// </summary>
        /// <param name="splitTime">The time when the splitting of the stop is to occur.</param>
        /// <param name="forceUncategorized">If set to <c>true</c> forces the ending stop item in the split operation to be uncategorized. (The won't have any category, station or comment). If set to <c>false</c>, the categorization of the ended stop will be copied from the starting stop operation.</param>
        /// <returns>True if the splitting operation was successful, otherwise false.</returns>
        /// <remarks>If <c>splitTime</c> is outside of the range of the stop start and end date, the method returns immediately.</remarks>
        public bool SplitStop(System.DateTime splitTime, bool forceUncategorized = false)
        {
            // Both bounds are inclusive, so a split exactly at the start or end passes this check.
            if (splitTime < IntervalStart || splitTime > IntervalEnd)
            {
                // Check if the stop time range encapsulates the desired splitting point and return if it not.
                return false;
            }
            // Picks the first categorized stop overlapping this stop's interval. A null end counts
            // as still open.
            dynamic Stop = System.Linq.Enumerable.FirstOrDefault<dynamic>((ALNEVIO.RSProduction.Framework.Data.Model.RSReferenceCollectionBase)ProducingUnit.CategorizedStops, x => x.IntervalStart < IntervalEnd && (x.IntervalEnd == null || x.IntervalEnd > IntervalStart));
            // True only when neither the unit setting nor the argument forces the end part to be
            // uncategorized. Only then are the category, station and comment copied.
            bool splittedStopUncategorized = !ProducingUnit.SetEndOfSplittedStopToUncategorized && !forceUncategorized;
            bool start = true;
            if (Stop == null)
            {
                // With no overlapping stop, two new records are made. An ongoing stop gives the
                // second one an open end.
                CreateStop(IntervalStart, splitTime, Category, Station, Comment, start);
                // Create the end item for the split stop operation.
                CreateStop(splitTime, IsOngoing ? (System.DateTime?)null : IntervalEnd, splittedStopUncategorized ? Category : null, splittedStopUncategorized ? Station : null, splittedStopUncategorized ? Comment : null, start);
                return true;
            }
            // The split must fall strictly inside the overlapping stop; otherwise nothing is
            // changed.
            if (Stop.IntervalStart >= splitTime || Stop.IntervalEnd != null && Stop.IntervalEnd <= splitTime)
            {
                return false;
            }
            if (Stop.IntervalEnd == null)
            {
                System.DateTime stopStart = Stop.IntervalStart;
                // The open-ended stop becomes the later part, starting at splitTime. Its original
                // start is captured first for the new earlier record.
                SetIntervalStart(Stop, splitTime);
                this.Model.Save(Stop);
                CreateStop(stopStart, splitTime, Category, Station, Comment, start);
                SetCategory(Stop, splittedStopUncategorized ? Category : null, splittedStopUncategorized ? Station : null, splittedStopUncategorized ? Comment : null);
                this.Model.Save(Stop);
                return true;
            }
            // A closed stop keeps the earlier part. For example, 10:00–11:00 split at 10:20
            // becomes 10:00–10:20, plus a new record for 10:20–11:00.
            System.DateTime split_Time_Stop_End = Stop.IntervalEnd;
            SetIntervalEnd(Stop, splitTime);
            this.Model.Save(Stop);
            CreateStop(splitTime, split_Time_Stop_End, splittedStopUncategorized ? Category : null, splittedStopUncategorized ? Station : null, splittedStopUncategorized ? Comment : null, start);
            return true;
        }
    }
}
