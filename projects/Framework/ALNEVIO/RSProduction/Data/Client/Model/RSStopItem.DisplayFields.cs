/*
 * Adds computed members to the stop item for display: whether the stop counts as a
 * no-active-work-time stop, start date and time strings, and a duration derived from IntervalStart
 * and IntervalEnd. _CategorizedStop and CategorizedStop share one backing field, and each raises
 * change notices under both names so that bindings to either name refresh together.
 */
using System;
using ALNEVIO.RSProduction.Utils.Time;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Utils;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSStopItem : IRSProxyItem, System.ComponentModel.INotifyPropertyChanged, IComparable<RSStopItem>
    { 
        #region Database fields

        public bool IsNoWorkTimeStop
        {
            get
            {
                // A non-null misc category decides the result by itself; the categorized stop is
                // only checked when _MiscCategory is null.
                if (_MiscCategory != null)
                {
                    return _MiscCategory == ProducingUnit.NoActiveWorkTimeStopReason;
                }
                // Category must also be set; otherwise a matching categorized stop reason still
                // gives false.
                if (Category != null && _CategorizedStop != null && _CategorizedStop.StopReason != null
                    && _CategorizedStop.StopReason == ProducingUnit.NoActiveWorkTimeStopReason)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion

        #region Display field values for GUI
        [Display(AutoGenerateField = false)]
        public string StartDate
        {
            get
            {
                try
                {
                    // For example, day 5 in a month named "March" gives "5 Mar". A month name
                    // shorter than three characters makes Substring throw, and the catch falls
                    // back to the culture's short date pattern.
                    return IntervalStart.Day + " " + IntervalStart.ToString("MMMM").Substring(0, 3);
                }
                catch
                {
                }
                return IntervalStart.ToString(DateTimeFormatInfo.CurrentInfo.ShortDatePattern);
            }
        }
        [Display(AutoGenerateField = false)]
        public string StartTime
        {
            get { return IntervalStart.ToString("HH:mm:ss"); }
        }
        public string StartDateTime { get { return IntervalStart.ToString(); } }
        public string EndDateTime { get { return IntervalEnd.ToString(); } }
        /// <summary>
        /// Ongoing exposes IsOngoing under a second name, since IsOngoing is excluded from
        /// generated fields.
        /// </summary>
        public bool Ongoing { get { return IsOngoing; } }

        [Display(AutoGenerateField = false)]
        public bool IsOngoing { get; set; }

        public string StopTime
        {
            get
            {
                return (IntervalEnd - IntervalStart).FormatTimeSpan();

            }
        }

        public double Duration
        {
            get
            {
                // Includes fractions: an interval of 1 minute 30.5 seconds gives 90.5. The value
                // is negative when IntervalEnd precedes IntervalStart.
                return (IntervalEnd - IntervalStart).TotalSeconds;
            }
        }

        [Display(AutoGenerateField = false)]
        public dynamic _MiscCategory { get; set; }

        public dynamic _CategorizedStop
        {
            get
            {
                return categorizedStop;
            }
            set
            {
                // Reassigning an equal value raises no notifications.
                if (categorizedStop != value)
                {
                    categorizedStop = value;
                    
                    RaisePropertyChanged("_CategorizedStop");
                    RaisePropertyChanged("CategorizedStop");
               }
            }
        }

        public dynamic CategorizedStop
        {
            get
            {
                return categorizedStop;
            }
            set
            {
                if (categorizedStop != value)
                {
                    // This writes the same field as _CategorizedStop, so both property names are
                    // notified.
                    categorizedStop = value;
                    RaisePropertyChanged("_CategorizedStop");
                    RaisePropertyChanged("CategorizedStop");
                }
            }
        }
               
        #endregion

    }
}
