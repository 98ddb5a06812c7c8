/*
 * Partial model of one stop: it holds the stop's interval, its schedule and break flags, and its
 * thresholds, and derives a display caption, a color and a scheduled flag from these and the
 * optional Category. While the stop is ongoing, the end time is read from the current clock
 * instead of the stored value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Media;

using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI;
using ALNEVIO.RSProduction.Data.Client.Model;
using Environment = ALNEVIO.RSProduction.Framework.UI.Model.Environment;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    /// <summary>
    /// Represents a stop that occurred.
    /// </summary>
    public partial class RSStopItem : IRSProxyItem, INotifyPropertyChanged, IComparable<RSStopItem>
    {
        /// <summary>
        /// Backing value for IntervalEnd; it is stored by the setter but ignored while IsOngoing is
        /// true.
        /// </summary>
        private DateTime intervalEnd;

        private List<dynamic> shiftInstances;

        [Display(AutoGenerateField = false)]
        private Object categorizedStop;

        /// <summary>
        /// Static, so one value is shared by every RSStopItem instead of being kept per stop.
        /// </summary>
        private static Boolean noScheduleStopReasonExistsFieldIsCached;

        private static Boolean noScheduleStopReasonFieldExistsCache;

        /// <summary>
        /// The getter always yields Guid.Empty and the setter discards what it is given.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public Guid CreateScript { get => Guid.Empty; set {} }

        [Display(AutoGenerateField=false)]
        public IDataModel Model { get; set; }

        [Display(AutoGenerateField=false)]
        public IPythonHost Python { get; set; }

        [Display(AutoGenerateField=false)]
        public DateTime IntervalStart { get; set; }

        /// <summary>
        /// Category's caption wins; without a category the text comes from a language lookup,
        /// chosen by whether the stop is a micro stop.
        /// </summary>
        public String StopReasonCaption => Category != null ? Category.Caption : (IsMicroStop ? Environment.Current.GetLanguageString("GENERAL_MICROSTOP:sv-SE|Mikrostopp|en-EN|Micro stop", true)
                                                                                               : Environment.Current.GetLanguageString("GENERAL_UNCATEGORIZED:sv-SE|Kod saknas|en-EN|Reason code needed", true));

        /// <summary>
        /// Checks run in order, so the first match wins: a stop with no category that is both a
        /// setup stop and a micro stop gets the setup color.
        /// </summary>
        public Color StopReasonColor => Category != null ? Category.Color 
                                                          : IsSetupStop ? Color.FromRgb(0xfd, 0xfd, 0x16) 
                                                          : IsNoWorkTimeStop ? Color.FromRgb(0xf3, 0x8f, 0x00) 
                                                          : IsMicroStop ? Color.FromRgb(0xf9, 0xf9, 0xf9) 
                                                          : Category == null ? Color.FromRgb(0xbb, 0x10, 0x10) : Colors.White;

        /// <summary>
        /// An ongoing stop reports the current time, so its length keeps growing on each read.
        /// </summary>
        [Display(AutoGenerateField=false)]
        public DateTime IntervalEnd { get => IsOngoing ? RSDateTime.Now : intervalEnd; set => intervalEnd = value; }

        [Display(AutoGenerateField=false)]
        public Boolean HasSchedule { get; set; }

        [Display(AutoGenerateField=false)]
        public Boolean HasScheduleRaw { get; set;  }

        [Display(AutoGenerateField=false)]
        public Boolean HasBreak { get; set; }

        /// <summary>
        /// A null Category counts as not excluded, so HasSchedule true with no category gives true.
        /// </summary>
        public Boolean IsScheduled => HasSchedule && !(Category?.ExcludeFromSchedule ?? false);

        [Display(AutoGenerateField=false)]
        public Double LongestCycleTime {  get; set; }

        [Display(AutoGenerateField=false)]
        public Double ProductionStopThreshold { get; set;  }

        [Display(AutoGenerateField=false)]
        public Double ShortestStopToDisplay { get; set;  }

        public dynamic ProducingUnit { get; set; }
    }
}
