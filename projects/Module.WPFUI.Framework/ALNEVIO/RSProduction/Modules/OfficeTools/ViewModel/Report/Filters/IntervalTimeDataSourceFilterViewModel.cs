/*
 * Turns a time range chosen in a TimeFilterViewModel into dimension intervals that the report uses
 * as its filtered source. Changes to the range, the Jump commands and the auto-execution toggle
 * all lead to ExecuteFilter, which then calls ApplyFilter. ApplyFilter compares the range with the
 * one it last recorded, clamps it to now when future time is excluded, and asks the report model
 * for intervals. It keeps only forward intervals and wraps them in a single ReportDataItem. The
 * selection, the visible relative types and the flags are saved as FilterSetting strings and
 * parsed back when an existing item is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Unity;
using System.ComponentModel;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Data.Client.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public class IntervalTimeDataSourceFilterViewModel : FilterViewModelBase
    {
        private TimeFilterViewModel timeFilter;
        /// <summary>
        /// Together with lastEndDate, this holds the range used by the previous ApplyFilter run, so
        /// that a repeated request for a past range can be skipped. Both start at
        /// DateTime.MinValue, so the first run is never treated as a repeat unless the range equals
        /// that value.
        /// </summary>
        private DateTime lastStartDate;
        private DateTime lastEndDate;
        private DateTime firstSetupTime = RSDateTime.Now;
        private IReportModel reportModel;
        private bool _hasInformationToForward = false;
        private bool _runningSinglePass = false;
        private bool showRelativeIntervals = true;
        private string visibleRelativeIntervalsSetting = "";

        public IntervalTimeDataSourceFilterViewModel(IUnityContainer container,
            IDispatcherHelper dispatcherHelper,
            IReportModel reportModel,
            IRSProxyItem item,
            RenderContext context)
            : base(container, dispatcherHelper, item, context, false)
        {
            // The time filter comes from the Unity container, not from new. The relative type
            // selection is only shown in design mode; OnContextSet reapplies this rule because
            // Context can be set after construction.
            timeFilter = container.Resolve<TimeFilterViewModel>();
            timeFilter.ShowRelativeTypeSelection = Context != null && Context.DesignTimeMode;
            this.reportModel = reportModel;
            if (HasBackend)
            {
                // A new backend instance gets a default size of 800 by 150; existing ones keep
                // their stored size.
                if (((dynamic)BackendInstance).IsNew)
                {
                    Width = 800;
                    Height = 150;
                }
            }

            // Saved settings are only parsed for an existing item with a real entity type, because
            // a new item has no DefaultSettings to restore yet.
            if (item != null && !item.IsNew && item.EntityTypeID != Guid.Empty)
            {
                dynamic dItem = item;
                ParseSettings(dItem.DefaultSettings);
            }

            timeFilter.TimeFilterChanged += TimeFilter_TimeFilterChanged;

            // Moves the window back by its own length while keeping its width. For example,
            // 08:00–12:00 gives a diff of 240 minutes and becomes 04:00–08:00. Clearing
            // CurrentType turns a relative choice into a plain absolute range.
            this.JumpBackward = new RelayCommand(() =>
            {
                dispatcherHelper.Invoke(() =>
                {
                    TimeSpan diff = timeFilter.SelectionEndDate - timeFilter.SelectionStartDate;
                    timeFilter.SetNewRange(timeFilter.SelectionStartDate.AddMinutes(-diff.TotalMinutes), 
                                           timeFilter.SelectionEndDate.AddMinutes(-diff.TotalMinutes));
                    timeFilter.CurrentType = null;
                });
            });

            this.JumpForward = new RelayCommand(() =>
            {
                dispatcherHelper.Invoke(() =>
                {
                    TimeSpan diff = timeFilter.SelectionEndDate - timeFilter.SelectionStartDate;
                    // When future time is excluded, the forward move only happens if the new start
                    // is still before now. For example, 08:00–12:00 becomes 12:00–16:00 only while
                    // now is later than 12:00; otherwise the command does nothing.
                    if ((!IncludeTimeInFuture && (timeFilter.SelectionStartDate.Add(diff) < RSDateTime.Now)) || IncludeTimeInFuture)
                    {
                        timeFilter.SetNewRange(timeFilter.SelectionStartDate.Add(diff), timeFilter.SelectionEndDate.Add(diff));
                        timeFilter.CurrentType = null;
                    }
                });
            });

            this.ToggleInformationForwarding = new RelayCommand(() =>
            {
                // Flips auto execution; the setter below may itself run the filter when
                // information is pending, and ExecuteFilter is then called again here.
                this.AllowAutoExecution = AllowAutoExecution ? false : true;
                //will trigger filtering if applicable
                ExecuteFilter();
            });

            // Reset after the settings parsing and the command setup, so that building the view
            // model does not leave it marked as changed.
            IsDirty = false;
        }

        internal override void OnReportLoaded()
        {
            base.OnReportLoaded();
            // The flag comes from the base class; when it is set, the first filtering waits until
            // the report is fully loaded.
            if (_executeOnReportLoaded)
            {
                ExecuteFilter();
            }
        }

        public RelayCommand ToggleInformationForwarding { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler is removed before the time filter is disposed, so that no late
                // change event reaches a disposed view model.
                timeFilter.TimeFilterChanged -= TimeFilter_TimeFilterChanged;
                timeFilter.Dispose();
                DisposeReportDataItems(true);
            }
            base.Dispose(disposing);
        }

        protected override void OnContextSet()
        {
            if (timeFilter != null)
            {
                timeFilter.ShowRelativeTypeSelection = Context != null && Context.DesignTimeMode;
            }
            base.OnContextSet();
        }

        void TimeFilter_TimeFilterChanged(object sender, EventArgs e)
        {
            // Any change to the range or type reruns the filter, and the selection string is then
            // announced so that its saved value and bound views follow.
            ExecuteFilter();
            NotifyPropertyChangedGUI(() => TimeFilterSelection);
        }

        #region PROPERTIES
        public bool HasInformationToForward
        {
            get
            {
                // Pending information is only shown while auto execution is off; once it is on,
                // the pending change is executed rather than shown.
                return _hasInformationToForward && !AllowAutoExecution;
            }
            set
            {
                // The previous value is read through the getter, so it already depends on
                // AllowAutoExecution. A notification is raised on the dispatcher only when that
                // visible value differs from the new raw flag.
                var previous = HasInformationToForward;

                _hasInformationToForward = value;

                if (previous != value)
                {
                    dispatcherHelper.Invoke(() =>
                    {
                        NotifyPropertyChangedGUI(() => HasInformationToForward);
                    });
                }
            }
        }

        public bool AllowAutoExecution
        {
            get
            {
                return allowExecution;
            }
            set
            {
                if (allowExecution != value)
                {
                    allowExecution = value;
                    // Turning auto execution on ends single-pass mode and immediately runs the
                    // filter if a change was pending. Turning it off puts the view model into
                    // single-pass mode.
                    if (value)
                    {
                        _runningSinglePass = false;
                        //if we have info to forward, execute it, making the "forwarded decision" void
                        if (_hasInformationToForward)
                        {
                            ExecuteFilter();
                        }
                    }
                    else
                    {
                        _runningSinglePass = true;
                    }

                    // Both properties are announced because the getter of HasInformationToForward
                    // reads AllowAutoExecution.
                    dispatcherHelper.Invoke(() =>
                    {
                        NotifyPropertyChangedGUI(() => HasInformationToForward);
                        NotifyPropertyChangedGUI(() => AllowAutoExecution);
                    });
                }
            }
        }

        public override string Name
        {
            get { return "Time interval filter with datasource"; }
        }

        public RelayCommand JumpForward { get; set; }
        public RelayCommand JumpBackward { get; set; }

        [FilterSetting(true)]
        [System.ComponentModel.Category("Visuals")]
        public bool ShowRelativeIntervals
        {
            get
            {
                return showRelativeIntervals;
            }
            set
            {
                // The value is only passed on to the time filter when it changes; the time filter
                // may still be null while settings are being parsed.
                if (showRelativeIntervals != value)
                {
                    showRelativeIntervals = value;
                    if (timeFilter != null)
                    {
                        timeFilter.ShowRelativeTypes = value;
                    }
                }
            }
        }

        [FilterSetting(true)]
        [System.ComponentModel.Browsable(false)]
        public string VisibleRelativeIntervalsSetting
        {
            get
            {
                // "*" means every available type is selected, and is also returned when there is no
                // selection. Otherwise the value is the selected
                // IDs, each followed by ";", for example "id1;id2;". Only the counts are compared.
                string setting = "*";
                if (timeFilter != null && timeFilter.SelectedTypes != null)
                {
                    // The available types are read from the model each time, so the count
                    // comparison below follows the current set of time filters.
                    List<IRSProxyItem> available = model.GetItems(DataRepositoryShared.RSEntityTypes.RSTimeFilters, true).OrderBy(x => x.Caption).ToList();

                    //return only the model types selected (if any types available)
                    if (timeFilter.SelectedTypes.Count < available.Count())
                    {
                        setting = "";
                        foreach (IRSProxyItem item in timeFilter.SelectedTypes)
                        {
                            setting += item.ID.ToString() + ";";
                        }
                    }
                }
                return setting;
            }
            set
            {

                // When the time filter has no selection list, the saved value is ignored entirely.
                if (timeFilter.SelectedTypes != null)
                {
                    if (string.IsNullOrEmpty(value) || value == "*") //Reset to default; select all
                    {
                        timeFilter.SelectedTypes = model.GetItems(DataRepositoryShared.RSEntityTypes.RSTimeFilters, true).ToList();
                        return;
                    }

                    // Each entry must be a GUID that resolves in the model. For example, in
                    // "abc;<guid>;" the "abc" part fails TryParse and is dropped, and so is a GUID
                    // that GetItem does not find.
                    string[] rawItems = value.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    List<IRSProxyItem> items = new List<IRSProxyItem>();

                    foreach (string rawItem in rawItems)
                    {
                        Guid modelGuid = Guid.Empty;
                        if (Guid.TryParse(rawItem, out modelGuid))
                        {
                            IRSProxyItem selected = model.GetItem(Guid.Empty, modelGuid, false);
                            if (selected != null)
                            {
                                items.Add(selected);
                            }
                        }
                    }

                    // A string with no usable IDs clears the selection instead of keeping the old
                    // one.
                    if (items.Count < 1) //no valid item => no selection
                    {
                        timeFilter.SelectedTypes = null;
                        return;
                    }
                    timeFilter.SelectedTypes = items;
                }
            }
        }


        [FilterSetting()]
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("If true the filter will also include selected time that is in the future")]
        public bool IncludeTimeInFuture
        {
            get;
            set;
        }

        [FilterSetting()]
        [System.ComponentModel.Category("Data")]
        [System.ComponentModel.Description("If true the filter will use Day offset on returned intervals")]
        public bool UseDayOffset
        {
            get;
            set;
        }

        [Browsable(false)]
        public TimeFilterViewModel TimeFilter
        {
            get { return timeFilter; }
            set
            {
                timeFilter = value;
            }
        }

        [FilterSetting()]
        [Browsable(false)]
        public object TimeFilterSelection
        {
            get
            {
                string stringValue = "";
                // A relative type is saved as its ID; an absolute range is saved as "start|end"
                // using DateTime.ToString, which follows the current culture.
                if (timeFilter.CurrentType == null)
                {
                    stringValue = timeFilter.SelectionStartDate.ToString() + "|" + timeFilter.SelectionEndDate.ToString();
                }
                else
                {
                    stringValue = timeFilter.CurrentType.ID.ToString();
                }
                return stringValue;
            }
            set
            {
                // A proxy item is taken as the relative type directly. A string is only understood
                // as a "start|end" pair; a single ID string has one part and is ignored here.
                if (value is IRSProxyItem)
                {
                    timeFilter.CurrentType = (IRSProxyItem)value;
                }
                else if (value is string && !String.IsNullOrEmpty(value as string))
                {
                    string[] rawSelections = ((string)value).Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                    if (rawSelections.Count() == 2)
                    {
                        DateTime start = timeFilter.SelectionStartDate,
                           end = timeFilter.SelectionEndDate;
                        try
                        {
                            // Each date is only applied if it parses, so a bad half leaves that
                            // end of the range unchanged. The end is set before the start, and the
                            // selection is then marked absolute.
                            if (DateTime.TryParse(rawSelections[1], out end))
                            {
                                timeFilter.SelectionEndDate = end;
                            }
                            if (DateTime.TryParse(rawSelections[0], out start))
                            {
                                timeFilter.SelectionStartDate = start;
                            }
                            timeFilter.IsAbsoluteTime = true;
                        }
                        catch (Exception e)
                        {
                            env?.Log?.UnhandledException(e, "TimeFilterSelection");
                        }
                    }
                }
            }
        }

        #endregion

        [System.ComponentModel.Browsable(false)]
        protected override void ApplyFilter()
        {
            // A past range that has already been filtered, with an unchanged source, cancels this
            // run. A range ending after now is always recomputed, because clamping it to now gives
            // new data.
            if (timeFilter.SelectionEndDate <= RSDateTime.Now && lastStartDate == timeFilter.SelectionStartDate && lastEndDate == timeFilter.SelectionEndDate && !sourceChangedSinceLastFiltering)
            {
                //same as last filtering => nothing to do
                cancelExecution = true;
                return;
            }
            else if (lastStartDate == timeFilter.SelectionStartDate && lastEndDate == timeFilter.SelectionEndDate && !(TimeFilter.IsAbsoluteTime))
            {
                // When the range is unchanged but relative, such as a current period, the time
                // filter is refreshed so that its dates follow the clock.
                TimeFilter.RefreshTimeFilter();
            }

            lastStartDate = timeFilter.SelectionStartDate;
            lastEndDate = timeFilter.SelectionEndDate;

            //end date should be the start of the date if the time is set to 00:00 and start date is before endDate
            DateTime constraintEndDate = timeFilter.SelectionEndDate;
            if (lastEndDate != lastStartDate)
            {
                if (lastEndDate.Hour == 0 && lastEndDate.Minute == 0 && lastEndDate > lastStartDate)
                {
                    constraintEndDate = lastEndDate; //this also cover alrelative time filters with periods, e.g. current week
                }
            }

            // Without future time, the start is clamped by writing back into the time filter, but
            // the end is only clamped in the local value passed to CreateDimensions.
            if (!IncludeTimeInFuture)
            {
                if (timeFilter.SelectionStartDate > RSDateTime.Now)
                {
                    timeFilter.SelectionStartDate = RSDateTime.Now;
                }
                if (constraintEndDate > RSDateTime.Now)
                {
                    constraintEndDate = RSDateTime.Now;
                }
            }

            // A new list is created on each run; if no interval survives, the report gets an empty
            // source instead of an item with no intervals.
            FilteredSource = new List<ReportDataItem>();

            List<DimensionInterval> dimIntervals = new List<DimensionInterval>();

            // The last production day is found per producing unit, so different units can use
            // different days. The units are grouped by their day, and the tuple key compares by
            // value, so CreateDimensions runs once for each distinct day.
            if (timeFilter.CurrentType != null && timeFilter.CurrentType.Caption == "SPAN_LAST_PRODUCTION_DAY")
            {
                List<IRSProxyItem> producingUnits = env.Model.GetItems(RSEntityTypes.RSProducingUnit, true).OrderBy(x => x.Caption).ToList();

                Dictionary<Tuple<DateTime, DateTime>, List<IRSProxyItem>> lastProductionDayTemp = new Dictionary<Tuple<DateTime, DateTime>, List<IRSProxyItem>>(); //the key is the LP-day for all producingUnits in the value

                foreach (IRSProxyItem pu in producingUnits) //find all the last production days for all the producing units
                {
                    Tuple<DateTime, DateTime> lastProductionDay = FindLastProductionDay(pu);
                    if (!lastProductionDayTemp.ContainsKey(lastProductionDay))
                        lastProductionDayTemp.Add(lastProductionDay, new List<IRSProxyItem>());

                    lastProductionDayTemp[lastProductionDay].Add(pu);

                }
                foreach (KeyValuePair<Tuple<DateTime, DateTime>, List<IRSProxyItem>> li in lastProductionDayTemp) //fins dimInterval for all LP-days
                {
                    Tuple<DateTime, DateTime> currentLP = li.Key;
                    List<IRSProxyItem> currentPuList = li.Value;
                    GetDimensionIntervals(currentLP, currentPuList, dimIntervals);             
                }
            }
            else
            {
                foreach (DimensionInterval o in reportModel.CreateDimensions(model, timeFilter.SelectionStartDate, constraintEndDate, true, UseDayOffset, (dynamic)SelectedModel, IncludeActAndEnergyProducingUnits))
                {
                    // Only forward intervals are kept, as clones. A reversed interval is logged
                    // only if it is at least 30 minutes long. For example, 10:00 to 09:00 (60
                    // minutes) is logged, while 10:00 to 09:45 (15 minutes) and zero-length
                    // intervals are dropped without a log entry.
                    if (o.StartTime < o.EndTime)
                    {
                        DimensionInterval clonedDimInterval = o.Clone(false);
                        dimIntervals.Add(clonedDimInterval);
                    }
                    else if ((o.StartTime - o.EndTime).TotalMinutes >= 30)
                    {
                        // Only report time differences larger than 30 minutes.
                        env.Log.Error(FormatDimensionError(o), "ApplyFilter");
                    }
                    // Ignore all others...
                }
            }

            if (dimIntervals.Count > 0)
            {
                // All intervals go into one ReportDataItem with no payload.
                var items = (FilteredSource as List<ReportDataItem>);
                items.Add(new ReportDataItem()
                {
                    Payload = null,
                    DimensionIntervals = dimIntervals
                });
            }
        }

        private void GetDimensionIntervals(Tuple<DateTime, DateTime> lastProductionDay, List<IRSProxyItem> producingUnits, List<DimensionInterval> dimIntervals) //Helper method for ApplyFilter
        {          
            // Builds the intervals for one production day, then keeps, for each unit in the group,
            // the forward intervals whose ConnectedDimensions list that unit's ID under its entity
            // type. Reversed intervals are logged with the same 30-minute threshold that
            // ApplyFilter uses.
            dynamic dimIntervalsTemp = reportModel.CreateDimensions(model, lastProductionDay.Item1, lastProductionDay.Item2, true, UseDayOffset, (dynamic)SelectedModel);

            foreach (dynamic pu in producingUnits)
            {
                foreach (dynamic eie in dimIntervalsTemp)
                {
                    if (eie.StartTime >= eie.EndTime)
                    {
                        // Only report time differences larger than 30 minutes.
                        if ((eie.StartTime - eie.EndTime).TotalMinutes >= 30)
                        {
                            env.Log.Error(FormatDimensionError(eie));
                        }
                    }
                    else if (eie.ConnectedDimensions.ContainsKey(pu.EntityTypeID) && eie.ConnectedDimensions[pu.EntityTypeID].Contains(pu.ID))
                    {
                        //keep only intervals connected to this producing unit
                        dimIntervals.Add(eie.Clone(false));
                    }
                }
            }
        }

        /// <summary>
        /// Formats a log message in case of bad intervals.
        /// </summary>
        private string FormatDimensionError(DimensionInterval dim)
        {
            string template = "Bad interval detected! [{0}]: Start {1} | End {2}";
            // The interval's entity type caption is looked up through the model, so the log
            // message names the kind of interval and not its ID.
            return string.Format(template, (object)env.Model.GetItem(dim.IntervalEntity.EntityTypeID).Caption, dim.StartTime, dim.EndTime);
        }

        /// <summary>
        /// Walks back one day at a time, starting yesterday, for at most 90 days. Only shifts that
        /// started within the last 90 days and have both interval ends are considered. A day is a
        /// candidate if a shift starts or ends on it and its weekday is unset or has a DayIndex
        /// other than today's. The day is chosen when its OEE data has production time above zero.
        /// The result is that day and the following midnight; if no day qualifies, it is yesterday
        /// and today.
        /// </summary>
        private Tuple<DateTime, DateTime> FindLastProductionDay(dynamic pu) //Helper method for ApplyFilter
        {
            int n = 0;
            int maxLookbackDays = 90;
            bool hasShiftsWithinInterval = false;
            DateTime enddate = RSDateTime.Now.Date;
            DateTime startdate = JumpDay(enddate, -1);

            DateTime currentDate = startdate;

            List<dynamic> shifts = new List<dynamic>((pu.Shifts as IEnumerable<dynamic>).Where(x => x.IntervalStart != null && x.IntervalEnd != null && x.IntervalStart >= JumpDay(enddate, -maxLookbackDays)));

            for (; n < maxLookbackDays; n++)
            {
                // OEE data is only fetched for days with a matching shift, so days without shifts
                // cost no data query.
                if (new List<dynamic>(shifts.Where(x => (x.IntervalStart.Date == currentDate || x.IntervalEnd.Date == currentDate) && (x.Weekday == null || (x.Weekday != null && x.Weekday.DayIndex != (int)enddate.DayOfWeek)))).Count() > 0)
                {
                    dynamic oeeData = RSOEEDataItem.GetRSOEEDataItem(pu, currentDate, JumpDay(currentDate, 1));
                    hasShiftsWithinInterval = oeeData.ProductionTimeDuration_data > 0;
                }

                if (hasShiftsWithinInterval)
                {
                    break;
                }

                currentDate = JumpDay(currentDate, -1);
            }

            if (hasShiftsWithinInterval)
            {
                startdate = currentDate;
                enddate = JumpDay(currentDate, 1);
            }
            return new Tuple<DateTime, DateTime>(startdate, enddate);
        }

        private DateTime JumpDay( DateTime start, int n = -1)
        {
            return start.AddDays(n);
        }

        [FilterSetting()]
        public string SelectedModelGuid { get; set; }

        [FilterSetting()]
        [System.ComponentModel.Category("Data")]
        public bool IncludeActAndEnergyProducingUnits { get; set; }

        [System.ComponentModel.Browsable(false)]
        public object SelectedModel
        {
            get
            {
                // The model is resolved from the saved GUID on each read. An empty setting means
                // no model, and a string that is not a GUID makes the Guid constructor throw.
                if (!string.IsNullOrEmpty(SelectedModelGuid))
                    return env.Model.GetItem(new Guid(SelectedModelGuid));
                else
                    return null;
            }
        }
    }
}
