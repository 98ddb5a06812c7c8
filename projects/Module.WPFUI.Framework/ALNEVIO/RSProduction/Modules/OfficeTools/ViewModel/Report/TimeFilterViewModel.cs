/*
 * Holds the state of a report time filter. That state is a selected date range inside a wider
 * period and a visible window, plus an optional relative rule, CurrentType, that recomputes the
 * range from the current time. Setting CurrentType runs RefreshTimeFilter, which picks a Refresh
 * method by type; that method computes a start and end and hands them to SetNewRange. SetNewRange
 * and the SelectionStartDate and SelectionEndDate setters store the range, raise property
 * notifications and call SendSelectionChangedEvent. That call merges bursts of changes into one
 * delayed TimeFilterChanged event. One checkbox per time filter item from the model decides which
 * relative types RelativeTypes offers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ALNEVIO.RSProduction.Framework.Infrastructure.Messages;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Framework.UI.Model;
using Microsoft.Practices.Unity;
using SLPropertyGrid;
using System.Windows.Controls;
using DataRepositoryShared;
using Telerik.Windows.Controls.ScheduleView;
using System.Windows;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report {
    /// <summary>
    /// Bound view model for the time filter; most setters notify through NotifyPropertyChangedGUI
    /// so the view refreshes.
    /// </summary>
    public class TimeFilterViewModel : ViewModelBase {
        /// <summary>
        /// Holds the time filter items currently offered, as IRSProxyItem objects sorted by
        /// SortOrder descending. It is replaced with a new list, not changed in place, whenever the
        /// checkbox selection changes.
        /// </summary>
        public List<object> RelativeTypes { get; set; }
        private TimeSpan minSelectionRange;
        public TimeSpan MinSelectionRange {
            get {
                return minSelectionRange;
            }
            set {
                minSelectionRange = value;
                NotifyPropertyChangedGUI(() => MinSelectionRange);
            }
        }

        /// <summary>
        /// Kept as a plain list with no change notification, so a bound view does not learn when it
        /// is replaced.
        /// </summary>
        private List<Appointment> _content = new List<Appointment>();
        public List<Appointment> Content {
            get {
                return _content;
            }
            set {
                _content = value;
            }
        }

        private TimeSpan minZoomRange;
        public TimeSpan MinZoomRange {
            get {
                return minZoomRange;
            }
            set {
                minZoomRange = value;
                NotifyPropertyChangedGUI(() => MinZoomRange);
            }
        }
        private IEnvironment _environment;
        /// <summary>
        /// Full set of time filter items loaded once in the constructor. SelectedTypes compares
        /// RelativeTypes against it to tell whether the offered list was narrowed.
        /// </summary>
        private List<IRSProxyItem> _allTypes;
        private IPythonHost _python;
        /// <summary>
        /// The initial selection covers the last seven days up to today's midnight. The visible
        /// window covers the last thirty days up to one hour past today's midnight. The period runs
        /// from a fixed start to a year ahead.
        /// </summary>
        public TimeFilterViewModel(IUnityContainer container, IEnvironment environment, IDispatcherHelper dispatcherHelper, IPythonHost python) : base (container) {
            DateTime today = RSDateTime.Now.Date;
            _python = python;
            _environment = environment;
            _dispatcherHelper = dispatcherHelper;
            // SortOrder is read through dynamic, so an item without that member fails only at run
            // time. The descending order is reused everywhere RelativeTypes is rebuilt.
            _allTypes = environment.Model.GetItems(RSEntityTypes.RSTimeFilters, true).OrderByDescending(x => ((dynamic)x).SortOrder).ToList();

            RelativeTypes = new List<object>(_allTypes);

            _periodStartDate = new DateTime(2012, 1, 1);
            _periodEndDate = today.AddYears(1);
            _selectionStartDate = today.AddDays(-7);
            _selectionEndDate = today.AddDays(0);
            _visibleStartDate = today.AddDays(-30);
            _visibleEndDate = today.AddHours(1);


            MinSelectionRange = new TimeSpan(1, 0, 0);
            // This constructor reads days then hours, so this is one hour, the same as
            // MinSelectionRange.
            MinZoomRange = new TimeSpan(0, 1, 0, 0);

            // With null, RefreshTimeFilter does nothing, and the setter puts the filter into
            // absolute mode with its status text.
            CurrentType = null;
            if (TimeFilterChanged != null)
                TimeFilterChanged(this, new System.EventArgs());

            // Every box starts checked, and the handlers are attached only afterwards, so building
            // the list does not trigger a rebuild of RelativeTypes.
            CheckBoxList = _allTypes.Select(x => new CheckBox() { Content = x, IsChecked = true }).ToList();
            foreach(var n in CheckBoxList) {
                n.Checked += box_Checked;
                n.Unchecked += box_Unchecked;
            }
        }

        /// <summary>
        /// With the checkbox selection shown, the getter returns the items whose boxes are checked;
        /// otherwise it returns whatever RelativeTypes holds. In the setter, null restores the full
        /// list, and a list checks exactly the boxes whose content it contains.
        /// </summary>
        [Browsable(false)]
        public List<IRSProxyItem> SelectedTypes {
            get {
                if (ShowRelativeTypeSelection) {
                    return CheckBoxList.Where(x => x.IsChecked.GetValueOrDefault()).Select(x => (IRSProxyItem)x.Content).ToList();
                } else {
                    return RelativeTypes.Cast<IRSProxyItem>().ToList();
                }
            }
            set {
                if (value == null) {
                    // When RelativeTypes was narrowed, the list is reloaded from the model.
                    // Re-checking each box also fires box_Checked, which rebuilds RelativeTypes
                    // again from all checked boxes.
                    if (RelativeTypes.Count != _allTypes.Count) {
                        RelativeTypes = new List<object>(_environment.Model.GetItems(RSEntityTypes.RSTimeFilters, true).OrderByDescending(x => ((dynamic)x).SortOrder));
                        CheckBoxList.ForEach(x => { x.IsChecked = true; });
                        NotifyPropertyChangedGUI(() => RelativeTypes);
                    }
                    return;
                }
                List<object> selTypes = new List<object>(value);
                // Changing IsChecked raises Checked or Unchecked, so the handlers rebuild
                // RelativeTypes once for each box that actually flips. Boxes already in the
                // requested state cause no rebuild.
                CheckBoxList.ForEach(x => { x.IsChecked = selTypes.Contains(x.Content); });

                _dispatcherHelper.Invoke(() => {
                    NotifyPropertyChanged(() => RelativeTypes);
                    NotifyPropertyChanged(() => CheckBoxList);
                });
            }
        }

        /// <summary>
        /// Detaches the handlers added in the constructor, so the checkboxes no longer hold
        /// references to this view model.
        /// </summary>
        protected override void Dispose(bool disposing) {
            foreach (var n in CheckBoxList) {
                n.Checked -= box_Checked;
                n.Unchecked -= box_Unchecked;
            }
            base.Dispose(disposing);
        }

        [Browsable(false)]
        public List<CheckBox> CheckBoxList { get; set; }

        /// <summary>
        /// Rebuilds RelativeTypes from the checked boxes in SortOrder descending. A new list
        /// instance is assigned so bindings see a changed reference; box_Unchecked does the same
        /// work.
        /// </summary>
        private void box_Checked(object sender, System.Windows.RoutedEventArgs e) {
            this.RelativeTypes = new List<object>();
            this.RelativeTypes.AddRange(CheckBoxList.Where(x => x.IsChecked.GetValueOrDefault()).Select(x => (IRSProxyItem)x.Content).OrderByDescending(x => ((dynamic)x).SortOrder));
            NotifyPropertyChangedGUI(() => RelativeTypes);
        }

        private void box_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
            this.RelativeTypes = new List<object>();
            this.RelativeTypes.AddRange(CheckBoxList.Where(x => x.IsChecked.GetValueOrDefault()).Select(x => (IRSProxyItem)x.Content).OrderByDescending(x => ((dynamic)x).SortOrder));
            NotifyPropertyChangedGUI(() => RelativeTypes);
        }


        private bool _showRelativeTypeSelection;
        public bool ShowRelativeTypeSelection {
            get {
                return _showRelativeTypeSelection;
            }
            set {
                if (_showRelativeTypeSelection != value) {
                    _showRelativeTypeSelection = value;
                    NotifyPropertyChangedGUI(() => ShowRelativeTypeSelection);
                }
            }
        }

        private bool _showRelativeTypes = true;
        public bool ShowRelativeTypes {
            get {
                return _showRelativeTypes;
            }
            set {
                if (_showRelativeTypes != value) {
                    _showRelativeTypes = value;
                    NotifyPropertyChangedGUI(() => ShowRelativeTypes);
                }
            }
        }

        /// <summary>
        /// Turns the relative rule in CurrentType into a concrete selection. Type and Tick hold
        /// integers cast to the nested enums, so they depend on the enums' declaration order.
        /// Absolute has no case here, so the current selection stays as it is.
        /// </summary>
        public void RefreshTimeFilter() {
            if(CurrentType != null) {
                switch((TimeFilterTypes)CurrentType.Type.Value) {
                    case TimeFilterTypes.Current:
                        RefreshCurrent(CurrentType.Amount, (TimeFilterTicks)CurrentType.Tick.Value);
                        break;
                    case TimeFilterTypes.Last:
                        RefreshLast(CurrentType.Amount, (TimeFilterTicks)CurrentType.Tick.Value);
                        break;
                    case TimeFilterTypes.Past:
                        RefreshPastTillNow(CurrentType.Amount, (TimeFilterTicks)CurrentType.Tick.Value);
                        break;
                    case TimeFilterTypes.PastFromDaybreak:
                        RefreshPastTillDayBreak(CurrentType.Amount, (TimeFilterTicks)CurrentType.Tick.Value);
                        break;
                    case TimeFilterTypes.PythonScript:
                        if(!string.IsNullOrEmpty(CurrentType.Script.Value)) {
                            RefreshPythonScript(CurrentType.Script.Value);
                        } else {
                            // An empty script gives no range to compute, so the date display is
                            // hidden instead.
                            ShowDate = false;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The script runs in a fresh scope with a PassablePythonDateTimes object bound to the name
        /// _range and is expected to set its Start and End. Any exception, from the script or from
        /// SetNewRange, is logged, and the selection is left unchanged.
        /// </summary>
        private void RefreshPythonScript(string script) {
            try {
                if(string.IsNullOrWhiteSpace(script))
                    return;
                var scope = _python.CreateEmptyScopeWithEnvironment();
                var newRange = new PassablePythonDateTimes();
                scope.SetVariable("_range", newRange);
                _python.ExecuteExpression(script, scope);
                SetNewRange(newRange.Start, newRange.End);
            } catch(Exception x) {
                _environment?.Log?.Error("Failed setting new range with PythonScript", x, "TimeFilterViewModel::RefreshPythonScript");
            }
        }

        /// <summary>
        /// Runs from the start of the current hour, day, week, month or year up to now; amount
        /// matters only for weeks that start on a Sunday.
        /// </summary>
        private void RefreshCurrent(int amount, TimeFilterTicks tick) {
            var newEndTime = RSDateTime.Now;
            var newStartTime = RSDateTime.Now;

            switch(tick) {
                case TimeFilterTicks.Hour:
                    newStartTime = new DateTime(RSDateTime.Now.Year, RSDateTime.Now.Month, RSDateTime.Now.Day, RSDateTime.Now.Hour, 0, 0);
                    break;
                case TimeFilterTicks.Day:
                    newStartTime = new DateTime(RSDateTime.Now.Year, RSDateTime.Now.Month, RSDateTime.Now.Day, 0, 0, 0);
                    break;
                case TimeFilterTicks.Week:
                    // Counts Monday as the first day of the week. On a Wednesday, DayOfWeek is 3,
                    // so today minus 3 plus 1 is this Monday.
                    if(RSDateTime.Now.DayOfWeek != DayOfWeek.Sunday) {
                        newStartTime = new DateTime(RSDateTime.Now.Year, RSDateTime.Now.Month, RSDateTime.Now.Day, 0, 0, 0).AddDays(-(int)RSDateTime.Now.DayOfWeek + 1);
                    } else {
                        // On a Sunday, DayOfWeek is 0, so with amount 1 the start is today plus 1
                        // minus 7, the Monday six days earlier.
                        newStartTime = new DateTime(RSDateTime.Now.Year, RSDateTime.Now.Month, RSDateTime.Now.Day, 0, 0, 0).AddDays(-(int)RSDateTime.Now.DayOfWeek + 1 - (amount) * 7);
                    }
                    break;
                case TimeFilterTicks.Month:
                    newStartTime = new DateTime(RSDateTime.Now.Year, RSDateTime.Now.Month, 1, 0, 0, 0);
                    break;
                case TimeFilterTicks.Year:
                    newStartTime = new DateTime(RSDateTime.Now.Year, 1, 1, 0, 0, 0);
                    break;
                // Shift changes nothing, so the range passed on is a single instant, now.
                case TimeFilterTicks.Shift:

                    break;
                default:
                    break;
            }
            SetNewRange(newStartTime, newEndTime);
        }

        /// <summary>
        /// Covers the amount whole units just before the current one, ending at the start of the
        /// current unit. At 14:35 with three hours, the range is 11:00 to 14:00.
        /// </summary>
        private void RefreshLast(int amount, TimeFilterTicks tick) {
            var newEndTime = RSDateTime.Now;
            var newStartTime = RSDateTime.Now;

            switch(tick) {
                case TimeFilterTicks.Hour:
                    newEndTime = new DateTime(RSDateTime.Now.Year, RSDateTime.Now.Month, RSDateTime.Now.Day, RSDateTime.Now.Hour, 0, 0);
                    newStartTime = newEndTime.AddHours(-amount);
                    newEndTime = new DateTime(RSDateTime.Now.Year, RSDateTime.Now.Month, RSDateTime.Now.Day, RSDateTime.Now.Hour, 0, 0);
                    break;
                case TimeFilterTicks.Day:
                    newEndTime = new DateTime(RSDateTime.Now.Year, RSDateTime.Now.Month, RSDateTime.Now.Day, 0, 0, 0);
                    newStartTime = newEndTime.AddDays(-amount);
                    newEndTime = new DateTime(RSDateTime.Now.Year, RSDateTime.Now.Month, RSDateTime.Now.Day, 0, 0, 0);
                    break;
                case TimeFilterTicks.Week:
                    newEndTime = new DateTime(RSDateTime.Now.Year, RSDateTime.Now.Month, RSDateTime.Now.Day, 0, 0, 0);
                    // Adding 6 modulo 7 gives the days since Monday, with Sunday counting as 6. On
                    // a Wednesday with amount 1, the start is today minus 2 minus 7, the Monday of
                    // last week. The end is then set to seven days later, so only one week is
                    // covered whatever the amount.
                    newStartTime = newEndTime.AddDays(-(((int)RSDateTime.Now.DayOfWeek + 6) % 7) - (amount) * 7);
                    newEndTime = newStartTime.AddDays(7);
                    break;
                case TimeFilterTicks.Month:
                    newEndTime = new DateTime(RSDateTime.Now.Year, RSDateTime.Now.Month, 1, 0, 0, 0);
                    newStartTime = newEndTime.AddMonths(-amount);
                    newEndTime = new DateTime(RSDateTime.Now.Year, RSDateTime.Now.Month, 1, 0, 0, 0);
                    break;
                case TimeFilterTicks.Year:
                    newEndTime = new DateTime(RSDateTime.Now.Year, 1, 1, 0, 0, 0);
                    newStartTime = newEndTime.AddYears(-amount);
                    newEndTime = new DateTime(RSDateTime.Now.Year, 1, 1, 0, 0, 0);
                    break;
                case TimeFilterTicks.Shift:

                    break;
                default:
                    break;
            }
            SetNewRange(newStartTime, newEndTime);
        }

        /// <summary>
        /// Slides back amount units from this moment. Two days at 14:35 starts at 14:35 two days
        /// ago and ends now.
        /// </summary>
        private void RefreshPastTillNow(int amount, TimeFilterTicks tick) {
            var newEndTime = RSDateTime.Now;
            var newStartTime = RSDateTime.Now;

            switch(tick) {
                case TimeFilterTicks.Hour:
                    newStartTime = newStartTime.AddHours(-amount);
                    break;
                case TimeFilterTicks.Day:
                    newStartTime = newStartTime.AddDays(-amount);
                    break;
                case TimeFilterTicks.Week:
                    newStartTime = newStartTime.AddDays(-amount * 7);
                    break;
                case TimeFilterTicks.Month:
                    newStartTime = newStartTime.AddMonths(-amount);
                    break;
                case TimeFilterTicks.Year:
                    newStartTime = newStartTime.AddYears(-amount);
                    break;
                case TimeFilterTicks.Shift:

                    break;
                default:
                    break;
            }
            SetNewRange(newStartTime, newEndTime);
        }

        /// <summary>
        /// Like RefreshPastTillNow, but anchored at today's midnight, so the partial current day is
        /// left out. One day gives all of yesterday.
        /// </summary>
        private void RefreshPastTillDayBreak(int amount, TimeFilterTicks tick) {
            var newEndTime = RSDateTime.Now.Date;
            var newStartTime = RSDateTime.Now.Date;

            switch(tick) {
                case TimeFilterTicks.Hour:
                    newStartTime = newStartTime.AddHours(-amount);
                    break;
                case TimeFilterTicks.Day:
                    newStartTime = newStartTime.AddDays(-amount);
                    break;
                case TimeFilterTicks.Week:
                    newStartTime = newStartTime.AddDays(-amount * 7);
                    break;
                case TimeFilterTicks.Month:
                    newStartTime = newStartTime.AddMonths(-amount);
                    break;
                case TimeFilterTicks.Year:
                    newStartTime = newStartTime.AddYears(-amount);
                    break;
                case TimeFilterTicks.Shift:                    
                    break;
                default:
                    break;
            }

            SetNewRange(newStartTime, newEndTime);
        }

        /// <summary>
        /// Start and end are swapped when reversed, so the stored selection never ends before it
        /// starts. sendChanged is computed before the fields are overwritten, so TimeFilterChanged
        /// is raised only when the range really moved.
        /// </summary>
        public void SetNewRange(DateTime start, DateTime end) {
            var realStart = start;
            var realEnd = end;

            if(start > end) {
                realEnd = start;
                realStart = end;
            }

            bool sendChanged = realStart != _selectionStartDate || realEnd != _selectionEndDate;
            _selectionStartDate = realStart;
            _selectionEndDate = realEnd;

            // Notifications are raised on the dispatcher because the Python path and timer
            // callbacks may run off the UI thread.
            _dispatcherHelper.Invoke(() => {
                NotifyPropertyChanged(() => SelectionStartDate);
                _selectionEndDate = realEnd;
                NotifyPropertyChanged(() => SelectionEndDate);
                _selectionStartDate = realStart;
            });

            if(sendChanged) {
                SendSelectionChangedEvent();
            }
            // Set even when the range did not change, so a valid range always makes the date
            // visible again.
            ShowDate = true;
        }

        /// <summary>
        /// The object handed to Python scripts as _range. Both fields default to the local time at
        /// creation, so a script that sets nothing selects an empty range at that instant.
        /// </summary>
        public class PassablePythonDateTimes {
            public DateTime Start = DateTime.Now;
            public DateTime End = DateTime.Now;
        }

        /// <summary>
        /// Bundles a filter type, a tick unit, an amount and a display name into one relative rule.
        /// </summary>
        public class RelativeTimeType {
            public TimeFilterTypes TimeFilterType { get; set; }
            public TimeFilterTicks TimeFilterTick { get; set; }

            public int Amount;
            public string DisplayName { get; set; }
        }

        private DateTime _visibleStartDate;
        public DateTime VisibleStartDate {
            get {
                return _visibleStartDate;
            }
            set {
                _visibleStartDate = value;
                NotifyPropertyChangedGUI(() => VisibleStartDate);
            }
        }

        private DateTime _visibleEndDate;
        public DateTime VisibleEndDate {
            get {
                return _visibleEndDate;
            }
            set {
                _visibleEndDate = value;
                NotifyPropertyChangedGUI(() => VisibleEndDate);
            }
        }

        private DateTime _periodStartDate;
        public DateTime PeriodStartDate {
            get {
                return _periodStartDate;
            }
            set {
                _periodStartDate = value;
                NotifyPropertyChangedGUI(() => PeriodStartDate);
            }
        }

        private DateTime _periodEndDate;
        public DateTime PeriodEndDate {
            get {
                return _periodEndDate;
            }
            set {
                _periodEndDate = value;
                NotifyPropertyChangedGUI(() => PeriodEndDate);
            }
        }

        private DateTime _selectionStartDate;
        /// <summary>
        /// Debounce flag: it is set while a delayed TimeFilterChanged is pending and cleared on the
        /// dispatcher once that event is raised.
        /// </summary>
        private bool AboutToSendEvent;

        /// <summary>
        /// The setter keeps the old width. Moving the start past the end drags the end along: with
        /// a seven-day selection, moving the start three days past the old end puts the end seven
        /// days after the new start. A start before PeriodStartDate widens the period.
        /// </summary>
        public DateTime SelectionStartDate {
            get {
                return _selectionStartDate;
            }
            set {
                if (_selectionStartDate != value) {
                    var diff = _selectionEndDate - _selectionStartDate;
                    _selectionStartDate = value;
                    if (_selectionStartDate < PeriodStartDate) {
                        PeriodStartDate = _selectionStartDate;
                    }

                    if (_selectionEndDate < SelectionStartDate) {
                        // In this branch the notification and event come from the SelectionEndDate
                        // setter instead.
                        SelectionEndDate = SelectionStartDate + diff;
                    } else {
                        NotifyPropertyChangedGUI(() => SelectionStartDate);
                        SendSelectionChangedEvent();
                    }
                }
            }
        }

        /// <summary>
        /// The first call starts a 500 ms delay and then raises TimeFilterChanged on the
        /// dispatcher. Calls during that delay are ignored, so dragging both ends fires one event.
        /// </summary>
        private void SendSelectionChangedEvent() {
            if(!AboutToSendEvent){
                AboutToSendEvent = true;
                System.Threading.Tasks.Task.Factory.StartNew(() => {
                    System.Threading.Thread.Sleep(500);
                }).ContinueWith(x => {
                    _dispatcherHelper.Invoke(() => {
                        if(TimeFilterChanged != null)
                            TimeFilterChanged(this, new System.EventArgs());
                        AboutToSendEvent = false;
                    });
                });
            }
        }

        private DateTime _selectionEndDate;
        /// <summary>
        /// This mirrors the start setter: if the end moves before the start, the start moves to the
        /// end minus the old width. A seven-day selection whose end is set one day before its start
        /// gets a start seven days before that new end.
        /// </summary>
        public DateTime SelectionEndDate {
            get {
                return _selectionEndDate;
            }
            set {
                if (_selectionEndDate != value) {
                    var diff = _selectionEndDate - _selectionStartDate;
                    _selectionEndDate = value;
                    if (_selectionEndDate < PeriodStartDate) {
                        PeriodStartDate = _selectionEndDate;
                    }
                    if (_selectionEndDate < SelectionStartDate) {
                        SelectionStartDate = _selectionEndDate - diff;
                    } else {
                        NotifyPropertyChangedGUI(() => SelectionEndDate);
                        SendSelectionChangedEvent();
                    }

                }
            }
        }

        /// <summary>
        /// Raised only after the 500 ms delay in SendSelectionChangedEvent, never directly by the
        /// property setters.
        /// </summary>
        public event EventHandler TimeFilterChanged;

        /// <summary>
        /// True when no relative rule is active; the CurrentType setter keeps it in step with that
        /// state.
        /// </summary>
        private bool _isAbsoluteTime;
        public bool IsAbsoluteTime {
            get {
                return _isAbsoluteTime;
            }
            set {
                _isAbsoluteTime = value;
                NotifyPropertyChangedGUI(() => IsAbsoluteTime);
            }
        }

        private IDispatcherHelper _dispatcherHelper;

        private bool _showDate;
        public bool ShowDate {
            get {
                return _showDate;
            }
            set {
                _showDate = value;
                NotifyPropertyChangedGUI(() => ShowDate);
            }
        }

        private string _currentModeString;
        public string CurrentModeString {
            get {
                return _currentModeString;
            }
            set {
                _currentModeString = value;
                NotifyPropertyChangedGUI(() => CurrentModeString);
            }
        }

        /// <summary>
        /// Shows "-" when no relative rule is selected, otherwise the localized display name of
        /// CurrentType.
        /// </summary>
        public string CurrentTypeLocalized {
            get {
                return CurrentType != null ? _environment.GetLocalString(CurrentType.DisplayName) : "-";
            }
            
        }

        /// <summary>
        /// Dynamic, so the members Type, Tick, Amount, Script and DisplayName are resolved at run
        /// time. A model item lacking one of them throws only when RefreshTimeFilter reaches it.
        /// </summary>
        private dynamic _currentType;
        public dynamic CurrentType {
            get {
                return _currentType;
            }
            set {
                _currentType = value;
                
                // Refresh runs before the mode flags and text are updated, so a relative rule
                // moves the selection as soon as it is chosen.
                RefreshTimeFilter();
                if(value != null) {
                    IsAbsoluteTime = false;
                    CurrentModeString = _environment.GetLocalString("OT_TIMEFILTERVIEW_RELATIVE_STATUS_HEADER", "Variable timespan: ") + _environment.GetLocalString(CurrentType.DisplayName);
                } else {
                    IsAbsoluteTime = true;
                    CurrentModeString = _environment.GetLocalString("OT_TIMEFILTERVIEW_ABSOLUTE_STATUS_HEADER", "Static timespan: ");
                }

                NotifyPropertyChangedGUI(() => CurrentType);
                NotifyPropertyChangedGUI(() => CurrentTypeLocalized);
            }
        }

        /// <summary>
        /// Tick units for the relative rules. Shift has no calculation in any Refresh method, so it
        /// leaves start and end at the method's base time.
        /// </summary>
        public enum TimeFilterTicks {
            Hour, Day, Week, Month, Year, Shift
        }

        /// <summary>
        /// Filter kinds cast from stored integers, so the position of each member must stay fixed.
        /// Absolute is the fallback with no calculation.
        /// </summary>
        public enum TimeFilterTypes {
            Absolute, Current, Last, Past, PastFromDaybreak, PythonScript
        }
    }
}
