/*
 * Edits a weekly schedule of day-and-time entries. RecurringTime holds one entry and parses typed
 * "HH:mm" text into Hour and Minute. RSScheduledTimeSelector keeps the pending entry in NewTime
 * and the accepted entries in Times. Picking a day sets NewTime.Day, Add or Enter appends NewTime
 * unless an equal entry exists, and Remove deletes an entry after a confirmation dialog. After
 * each change Times is reassigned, which re-sorts it into week order and regroups it by localized
 * day name in UIData; TimesChanged then bubbles with the list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    #region RecurringTime

    /// <summary>
    /// One schedule entry: an optional weekday plus an hour and a minute. A null Day means no day
    /// has been chosen yet.
    /// </summary>
    public class RecurringTime : System.ComponentModel.INotifyPropertyChanged
    {
        private int _minute;
        private int _hour;

        /// <summary>
        /// Set by RSScheduledTimeSelector.NewTime; the Input setter uses it to rewrite the text box
        /// when it inserts the colon.
        /// </summary>
        public RSScheduledTimeSelector Selector
        {
            get; set;
        }

        private string _input = "";
        public RecurringTime()
        {
        }

        public RecurringTime(DayOfWeek? day, int hour, int minute)
        {
            Day = day;
            Hour = hour;
            Minute = minute;
        }

        public DayOfWeek? Day { get; set; }

        /// <summary>
        /// Only 0–59 is stored and anything else throws ArgumentException; Hour below allows 0–23.
        /// Because of this, the three-argument constructor also throws on out-of-range values.
        /// </summary>
        public int Minute
        {
            get
            {
                return _minute;
            }

            set
            {
                if (value < 60 && value >= 0)
                    _minute = value;
                else
                    throw new ArgumentException();
            }
        }

        public int Hour
        {
            get
            {
                return _hour;
            }

            set
            {
                if (value < 24 && value >= 0)
                    _hour = value;
                else
                    throw new ArgumentException();
            }
        }

        public override string ToString()
        {
            // Returns empty when no day is set, because DayName would fail on a null Day.
            if (this.Day != null)
            {
                return this.DayName + " " + this.Time;
            }

            return "";
        }

        /// <summary>
        /// Zero-padded 24-hour text, e.g. Hour 9 and Minute 5 give "09:05".
        /// </summary>
        public string Time
        {
            get
            {
                return this.Hour.ToString("00") + ":" + this.Minute.ToString("00");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Input
        {
            get
            {
                return this._input;
            }

            set
            {
                if (this._input != value)
                {
                    // Each pattern accepts a longer prefix of a time. r takes a first digit 0–2,
                    // rhours an hour 00–23, rmediate the hour plus an optional colon and a first
                    // minute digit 0–5, and r2 a full hour and minute.
                    Regex r = new Regex(@"^(([0-2]))");
                    Regex rhours = new Regex(@"^(([0-1][0-9])|(2[0-3]))");
                    Regex rmediate = new Regex(@"^((([0-1][0-9])|(2[0-3])):?[0-5])");
                    Regex r2 = new Regex(@"^(((([0-1][0-9])|(2[0-3])):?[0-5][0-9]))");
                    Regex r3 = new Regex(@"^(((([0-1][0-9])|(2[0-3])):?[0-5][0-9]))");

                    // A value whose first character is not 0–2 is not stored. The notification
                    // below still fires, so a bound box reads back the previous text and the
                    // keystroke is discarded.
                    if (value.Length > 0 && !string.IsNullOrEmpty(r.Match(value).Value))
                    {

                        if (value.Length == 1)
                        {
                            this._input = value;
                            this.Hour = 0;
                        }
                        else if (value.Length > 1 && (!string.IsNullOrEmpty(rhours.Match(value).Value)))
                        {
                            // Typing the second hour digit, e.g. "1" then "14", sets Hour to 14
                            // and stores "14:". It also writes that text into inputBox with the
                            // caret at the end, so the next digit follows the colon. If the
                            // previous text had three characters, the user is deleting back over
                            // the colon, so a later branch stores "14" without adding the colon
                            // again. A three-character value is stored only when shortening from
                            // four.
                            if (value.Length == 2 && this._input.Length != 3)
                            {
                                this.Hour = int.Parse(value);
                                this._input = value + ":";
                                if (Selector != null && Selector.inputBox != null)
                                {
                                    Selector.inputBox.Text = this._input;
                                    Selector.inputBox.CaretIndex = this._input.Length;
                                }
                            }
                            else if (value.Length > 3 && !string.IsNullOrEmpty(rmediate.Match(value).Value))
                            {
                                // Four characters such as "14:3" are stored as typed. Minute keeps
                                // its earlier value until a full time is accepted.
                                if (value.Length == 4)
                                    this._input = value;
                                else if (value.Length > 4 && !string.IsNullOrEmpty(r2.Match(value).Value))
                                {
                                    // At five characters, e.g. "14:35", the colon is stripped to
                                    // "1435", giving Hour 14 and Minute 35. Longer input is not
                                    // stored.
                                    if (value.Length == 5)
                                    {
                                        string hh = r2.Match(value).Value.Replace(":", "");
                                        this.Hour = int.Parse(hh.Substring(0, 2));
                                        this.Minute = int.Parse(hh.Substring(2, 2));
                                        this._input = value;
                                    }
                                }
                            }
                            else if (value.Length == 3 && this._input.Length == 4 || (value.Length == 2 && this._input.Length == 3))
                                this._input = value;
                        }
                    }
                    else if (value.Length == 0)
                    {
                        // Clearing the text resets both Hour and Minute to zero.
                        this._input = value;
                        this.Hour = 0;
                        this.Minute = 0;
                    }

                    NotifyPropertyChanged("Input");
                }
            }
        }

        public string DayName
        {
            get
            {
                // Reads Day.Value, so this throws for an entry with no day.
                var dayname = DateTimeFormatInfo.CurrentInfo.GetDayName(this.Day.Value);
                return Framework.UI.Model.Environment.Current.GetLocalPrefixStringAutoUpperCaseDontAddMissing("GROUPBY", dayname);
            }
        }

        /// <summary>
        /// Two entries are equal when Day, Hour and Minute match; Selector and the typed text are
        /// ignored. This drives the duplicate check in Add_Click and the match made by List.Remove
        /// in Remove_Click.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }
            else
            {
                RecurringTime cq = obj as RecurringTime;
                return this.Day == cq.Day && this.Hour == cq.Hour && this.Minute == cq.Minute;
            }
        }

        private void NotifyPropertyChanged(string info)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(info));
            }
        }
    }

    #endregion

    #region RSScheduledTimeSelectorEventArgs

    public class RSScheduledTimeSelectorEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Holds the control's own Times list, not a copy.
        /// </summary>
        public RSScheduledTimeSelectorEventArgs(RoutedEvent routedEvent, object source, List<RecurringTime> times) : base(routedEvent, source)
        {
            this.Times = times;
        }

        public List<RecurringTime> Times { get; set; }
    }

    #endregion

    /// <summary>
    /// Interaction logic for RSScheduledTimeSelector.xaml
    /// </summary>
    public partial class RSScheduledTimeSelector : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region events

        public static readonly RoutedEvent TimesChangedEvent = EventManager.RegisterRoutedEvent("TimesChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RSScheduledTimeSelector));

        // Provide CLR accessors for the event
        public event RoutedEventHandler TimesChanged
        {
            add
            {
                this.AddHandler(TimesChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(TimesChangedEvent, value);
            }
        }

        private void RaiseTimesChangedEvent(List<RecurringTime> times)
        {
            RSScheduledTimeSelectorEventArgs newEventArgs = new RSScheduledTimeSelectorEventArgs(
                RSScheduledTimeSelector.TimesChangedEvent, this, times);

            RaiseEvent(newEventArgs);
        }
        #endregion

        #region properties  

        public Visibility NewTimeVisible { get; set; }

        private RecurringTime _newTime;
        public RecurringTime NewTime
        {
            get
            {
                return _newTime;
            }
            set
            {
                _newTime = value;

                if (_newTime != null)
                {
                    // Gives the new entry's Input setter access to this control's inputBox.
                    _newTime.Selector = this;
                }

                NotifyPropertyChanged("NewTime");
            }
        }

        private List<RecurringTime> _times;
        public List<RecurringTime> Times
        {
            get
            {
                return _times;
            }
            set
            {
                // Sorts by how many days each entry falls after the culture's first day of the
                // week, then by hour and minute. With Monday first, Monday gives (1-1+7)%7 = 0 and
                // Sunday gives (0-1+7)%7 = 6. A new list is stored, so the caller's list is not
                // kept, and a null value throws.
                DayOfWeek firstDayOfWeek = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;

                _times = value.
                OrderBy(x => ((x.Day - firstDayOfWeek + 7) % 7)).
                ThenBy(x => x.Hour).ThenBy(x => x.Minute).ToList();

                // Groups entries by localized day name, and UIData is what the UI shows.
                this.UIData = _times.ToLookup(x => x.DayName);

                NotifyPropertyChanged("UIData");
                NotifyPropertyChanged("Times");

            }
        }

        public ILookup<string, RecurringTime> UIData { get; set; }
        public class UIDay
        {
            public DayOfWeek Day { get; set; }

            public override string ToString()
            {
                var dayname = System.Globalization.DateTimeFormatInfo.CurrentInfo.GetDayName(this.Day);
                return Framework.UI.Model.Environment.Current.GetLocalPrefixStringAutoUpperCaseDontAddMissing("GROUPBY", dayname);
            }
        }

        public List<UIDay> Days { get; set; }
        #endregion

        #region public method
        public RSScheduledTimeSelector()
        {
            this.Days = new List<UIDay>();
            this.NewTime = new RecurringTime();
            Times = new List<RecurringTime>();

            // Lists all seven weekdays starting at the culture's first day, using the same offset
            // as the Times sort.
            var wd = Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>();
            DayOfWeek firstDayOfWeek = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;

            var wWeekDaysh = wd.OrderBy(x => ((x - firstDayOfWeek + 7) % 7));
            foreach (var w in wWeekDaysh)
            {
                this.Days.Add(new UIDay() { Day = w });
            }

            InitializeComponent();
        }

        #endregion

        #region property changed
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region EventHandler
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            if (this.NewTime.Day != null)
            {
                // If this raises Day_SelectionChanged, it has no added items, so NewTime.Day is
                // kept for the add below.
                daySelector.SelectedItem = null;
                // An entry with the same day and time is skipped silently, and NewTime stays as
                // typed.
                if (!this.Times.Any(x => x.Equals(this.NewTime)))
                {
                    this.Times.Add(this.NewTime);
                    // Reassigning a copy runs the Times setter, which re-sorts the list, rebuilds
                    // UIData and notifies. Adding to the list alone raises no notification.
                    this.Times = this.Times.ToList();
                    // The added object now lives in Times, so later typing needs a fresh entry.
                    this.NewTime = new RecurringTime();
                    RaiseTimesChangedEvent(this.Times);
                }
            }
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            RadWindow.Confirm(new DialogParameters
            {
                Closed = (se, ev) =>
                {
                    // The removal runs only in the dialog's Closed callback and only on a true
                    // DialogResult; cancelling leaves Times unchanged.
                    if (ev.DialogResult.HasValue && ev.DialogResult.Value)
                    {
                        Button b = sender as Button;
                        RecurringTime d = b.DataContext as RecurringTime;
                        if (d != null)
                        {
                            // List.Remove matches by Equals, so the first entry with the same day
                            // and time is removed.
                            var result = this.Times.Remove(d);
                            if (result)
                            {
                                this.Times = this.Times.ToList();
                                RaiseTimesChangedEvent(this.Times);
                            }
                        }
                    }
                },
                Content = Framework.UI.Model.Environment.Current.GetLanguageString("REMOVE_SCHEDULED_TIME", true)
            });

        }

        private void Day_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only added items are read, so a deselection keeps the current day. An item that is
            // not a UIDay gives a null Day.
            if (e.AddedItems.Count > 0)
                this.NewTime.Day = (e.AddedItems[0] as UIDay)?.Day;
        }

        #endregion

        private void NotifyPropertyChanged(string info)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(info));
            }
        }

        private void inputBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter takes the same path as the Add button. Add_Click ignores its event args, so
            // null is passed.
            if (e.Key == System.Windows.Input.Key.Return || e.Key == Key.Return)
                this.Add_Click(sender, null);
        }
    }
}
