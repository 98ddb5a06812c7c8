/*
 * Edits a duration either as typed text, such as 1h 30m with the default units, or, when
 * AvailableValues holds presets, as a choice of one preset number in SelectedTimeFormat units.
 * Typed text flows from InputString through UpdateValues into ValueInSeconds or ValueInMinutes.
 * Changes to those values flow back through UpdateUIProperties, which rebuilds the text with
 * UpdateInputString and re-picks the preset with UpdateSelectedValue. These callbacks call one
 * another, and the cycle settles because WPF runs a property callback only when the value really
 * changes. Unit suffixes come from the environment's language strings, with h, m, s and ms as
 * fallbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.ComponentModel;
using ALNEVIO.RSProduction.Framework.UI.Model;


namespace ALNEVIO.RSProduction.Framework.UI.Controls
{
    public partial class RSTimeAmountControl : UserControl, INotifyDataErrorInfo
    {
        public RSTimeAmountControl()
        {
            this.InitializeComponent();
            // Gives each instance its own empty preset list, so the Count checks in the update
            // methods start in text mode instead of meeting the null default of AvailableValues.
            this.AvailableValues = new System.Collections.ObjectModel.ObservableCollection<int>();
        }

        /// <summary>
        /// Read on every use, so unit labels follow whatever Environment.Current is at call time.
        /// </summary>
        private IEnvironment Environment
        {
            get { return ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current; }
        }

        /// <summary>
        /// Backing field for SelectedValue, which is a plain CLR property rather than a dependency
        /// property, so it cannot be a binding target.
        /// </summary>
        private int selectedValue;

        /// <summary>
        /// Rebuilds the display text from the stored value in text mode only; with any presets it
        /// does nothing, and the selection box shows the value instead.
        /// </summary>
        private void UpdateInputString()
        {
            if (AvailableValues.Count == 0)
            {
                // A lookup that returns its own key (compared lower-cased) or nothing counts as
                // missing, and the short default unit is used instead.
                string hours = Environment.GetLanguageString("GEN_HOURS_SHORT", true).ToLower();
                if (hours == "GEN_HOURS_SHORT".ToLower() || string.IsNullOrEmpty(hours)) hours = "h";
                
                string minutes = Environment.GetLanguageString("GEN_MINUTES_SHORT", true).ToLower();
                if (minutes == "GEN_MINUTES_SHORT".ToLower() || string.IsNullOrEmpty(minutes)) minutes = "m";
                
                string seconds = Environment.GetLanguageString("GEN_SECONDS_SHORT", true).ToLower();
                if (seconds == "GEN_SECONDS_SHORT".ToLower() || string.IsNullOrEmpty(seconds)) seconds = "s";
                
                string milliseconds = Environment.GetLanguageString("GEN_MILLISECONDS_SHORT", true).ToLower();
                if (milliseconds == "GEN_MILLISECONDS_SHORT".ToLower() || string.IsNullOrEmpty(milliseconds)) milliseconds = "ms";
                
                string result = "";
                double secondsLeft = 0;
                // A Millisecond or null SelectedTimeFormat leaves secondsLeft at 0, so the text
                // falls back to the zero string below.
                if (SelectedTimeFormat == TimeFormat.Second || SelectedTimeFormat == TimeFormat.Hour)
                    secondsLeft = this.ValueInSeconds;
                else if (SelectedTimeFormat == TimeFormat.Minute)
                    secondsLeft = this.ValueInMinutes * 60;

                // Splits the total into parts, e.g. 3725.5 s: milliseconds 500, then 3725 left
                // gives a seconds part of 5, then 3720 gives minutes (3720 % 3600) / 60 = 2,
                // leaving 3600 for 1 hour, so the text is "1h 2m 5s 500ms " with the default units
                // and a trailing space.
                var millisecondsResult = Math.Round((secondsLeft % 1) * 1000);
                secondsLeft -= millisecondsResult / 1000;
                secondsLeft = Math.Round(secondsLeft);
                var secondsResult = secondsLeft % 60;
                secondsLeft -= secondsResult;

                var minutesResult = (secondsLeft % 3600) / 60;
                secondsLeft -= minutesResult * 60;

                var hoursResult = secondsLeft / 3600;
                secondsLeft -= hoursResult * 3600;

                // Hours appear whenever at least one whole hour exists, whatever LowestTimeFormat
                // is; smaller parts appear only when nonzero and allowed by LowestTimeFormat in
                // the enum's order, so a null LowestTimeFormat suppresses them all.
                if (hoursResult >= 1)
                    result += hoursResult + hours + " ";
                if (minutesResult >= 1 && this.LowestTimeFormat <= TimeFormat.Minute)
                    result += minutesResult + minutes + " ";

                if (secondsResult >= 1 && this.LowestTimeFormat <= TimeFormat.Second)
                    result += secondsResult + seconds + " ";

                if (millisecondsResult >= 1 && this.LowestTimeFormat == TimeFormat.Millisecond)
                    result += millisecondsResult + milliseconds + " ";

                // With nothing to show, the zero text takes the unit of LowestTimeFormat, and
                // Millisecond still uses the seconds unit, giving "0s"; a null LowestTimeFormat
                // leaves the text empty.
                if (string.IsNullOrEmpty(result))
                {
                    if (LowestTimeFormat == TimeFormat.Second || LowestTimeFormat == TimeFormat.Millisecond)
                        result = "0" + seconds;
                    else if (LowestTimeFormat == TimeFormat.Minute)
                        result = "0" + minutes;
                    else if (LowestTimeFormat == TimeFormat.Hour)
                        result = "0" + hours;
                }

                // Setting InputString re-enters UpdateValues through InputStringChanged, unless
                // the text is empty or unchanged.
                this.InputString = result;
            }
        }

        /// <summary>
        /// With presets and a format set, SelectedValue is scaled to seconds. Otherwise InputString
        /// is parsed. A SelectedValue that is no preset is not written.
        /// </summary>
        private void UpdateValues()
        {
            if (this.SelectedTimeFormat != null && AvailableValues.Count > 0)
            {
                if (!AvailableValues.Contains(SelectedValue))
                    return;
                // Every preset format writes ValueInSeconds, Minute included, while text mode in
                // Minute format writes ValueInMinutes; a Millisecond format matches no case and
                // writes nothing.
                switch (SelectedTimeFormat)
                {
                    case TimeFormat.Hour:
                        ValueInSeconds = SelectedValue * 3600;
                        break;
                    case TimeFormat.Minute:
                        ValueInSeconds = SelectedValue * 60;
                        break;
                    case TimeFormat.Second:
                        ValueInSeconds = SelectedValue;
                        break;
                }
            } else
            {
                string hours = Environment.GetLanguageString("GEN_HOURS_SHORT", true).ToLower();
                if (hours == "GEN_HOURS_SHORT".ToLower() || string.IsNullOrEmpty(hours)) hours = "h";

                string minutes = Environment.GetLanguageString("GEN_MINUTES_SHORT", true).ToLower();
                if (minutes == "GEN_MINUTES_SHORT".ToLower() || string.IsNullOrEmpty(minutes)) minutes = "m";

                string seconds = Environment.GetLanguageString("GEN_SECONDS_SHORT", true).ToLower();
                if (seconds == "GEN_SECONDS_SHORT".ToLower() || string.IsNullOrEmpty(seconds)) seconds = "s";

                string milliseconds = Environment.GetLanguageString("GEN_MILLISECONDS_SHORT", true).ToLower();
                if (milliseconds == "GEN_MILLISECONDS_SHORT".ToLower() || string.IsNullOrEmpty(milliseconds)) milliseconds = "ms";
                // Each pattern takes the digits right before its unit; the minute and second
                // patterns also refuse a position where the milliseconds unit follows, so with the
                // default units "500ms" feeds neither minutes nor seconds.
                Regex regHour = new Regex("([0-9]+)(?=" + hours + ")");
                Regex regMinutes = new Regex("([0-9]+)(?=" + minutes + ")(?!" + milliseconds + ")");
                Regex regSeconds = new Regex("([0-9.,]+)(?=" + seconds + ")(?!" + milliseconds + ")");
                Regex regMilliseconds = new Regex("([0-9]+)(?=" + milliseconds + ")");
                int hour = 0;
                int minute = 0;
                double second = 0;
                int millisecond = 0;

                // Lower-casing the input lets it match the lower-cased unit strings.
                var lowerString = this.InputString.ToLower();
                // Only the first match of each pattern counts, and a failed parse leaves that part
                // at 0.
                int.TryParse(regHour.Match(lowerString).Value, out hour);
                int.TryParse(regMinutes.Match(lowerString).Value, out minute);
                // A comma or a point both act as the decimal separator for seconds, parsed
                // invariantly, so "2,5s" gives 2.5.
                double.TryParse(regSeconds.Match(lowerString).Value.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out second);
                int.TryParse(regMilliseconds.Match(lowerString).Value, out millisecond);

                // When no unit part is found, the text is read as a bare number in
                // SelectedTimeFormat units using the current culture; it is floored when
                // LowestTimeFormat equals SelectedTimeFormat, Hour is converted to seconds, and
                // unparseable text yields 0.
                if (hour == 0 && minute == 0 && second == 0 && millisecond == 0)
                {
                    double tmp;
                    double.TryParse(lowerString, out tmp);
                    if (SelectedTimeFormat == TimeFormat.Second)
                    {
                        if (LowestTimeFormat == TimeFormat.Second)
                            ValueInSeconds = Convert.ToInt32(Math.Floor(tmp));
                        else
                            ValueInSeconds = tmp;
                    }
                    else if (SelectedTimeFormat == TimeFormat.Minute)
                    {
                        if (LowestTimeFormat == TimeFormat.Minute)
                            ValueInMinutes = Convert.ToInt32(Math.Floor(tmp));
                        else
                            ValueInMinutes = tmp;
                    }
                    else if (SelectedTimeFormat == TimeFormat.Hour)
                        ValueInSeconds = tmp * 3600;
                } else
                {
                    // E.g. "1h 30m 2,5s" gives 3600 + 1800 + 2.5 = 5402.5 seconds, or about 90.04
                    // minutes in Minute format.
                    double resultSeconds = (hour * 3600) + (minute * 60) + second + (millisecond / 1000.0);

                    // A Millisecond or null SelectedTimeFormat stores nothing here.
                    if (SelectedTimeFormat == TimeFormat.Second || SelectedTimeFormat == TimeFormat.Hour)
                        ValueInSeconds = resultSeconds;
                    else if (SelectedTimeFormat == TimeFormat.Minute)
                    {
                        double resultMinutes = resultSeconds / 60.0;
                        this.ValueInMinutes = resultMinutes;
                    }
                }

                // Normalizes the typed text, e.g. "90m" in Second format becomes "1h 30m " when
                // LowestTimeFormat allows minutes; the rewrite fires InputStringChanged once more,
                // which parses back to the same value and stops.
                UpdateInputString();
            }
        }

        /// <summary>
        /// Selects the preset that equals the stored value exactly. If none matches, FirstOrDefault
        /// yields 0, which UpdateValues does not write back unless 0 is a preset.
        /// </summary>
        private void UpdateSelectedValue()
        {
            if (AvailableValues.Count > 0 && SelectedTimeFormat != null)
            {
                if (SelectedTimeFormat == TimeFormat.Hour)
                {
                    // Compares int with double, so only exact multiples match: 5400 s is preset 90
                    // in Minute format, while 5410 s matches nothing.
                    SelectedValue = AvailableValues.FirstOrDefault(x => x == (ValueInSeconds / 3600.0));
                }
                if (SelectedTimeFormat == TimeFormat.Minute)
                {
                    SelectedValue = AvailableValues.FirstOrDefault(x => x == (ValueInSeconds / 60.0));
                }
                if (SelectedTimeFormat == TimeFormat.Second)
                {
                    SelectedValue = AvailableValues.FirstOrDefault(x => x == (ValueInSeconds));
                }
            }
        }

        #region Dependency Properties

        /// <summary>
        /// The default text is computed once, when the property is registered, so it uses the
        /// language active at that moment.
        /// </summary>
        public static readonly DependencyProperty InputStringProperty = DependencyProperty.Register("InputString", typeof(string), typeof(ALNEVIO.RSProduction.Framework.UI.Controls.RSTimeAmountControl), new PropertyMetadata(GetDefaultValueForInputString(), InputStringChanged));

        /// <summary>
        /// Empty text is ignored, so clearing the box keeps the last value.
        /// </summary>
        private static void InputStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RSTimeAmountControl timeControl = d as RSTimeAmountControl;
            if (!string.IsNullOrEmpty(timeControl.InputString))
            {
                timeControl.UpdateValues();
            }
        }

        public string InputString
        {
            get { return (string)GetValue(InputStringProperty); }
            set { SetValue(InputStringProperty, value); }
        }

        /// <summary>
        /// Any exception from the language lookup yields an empty default instead of failing the
        /// property registration.
        /// </summary>
        public static string GetDefaultValueForInputString()
        {
            try
            {
                string seconds = ALNEVIO.RSProduction.Framework.UI.Model.Environment.Current.GetLanguageString("GEN_SECONDS_SHORT", true).ToLower();
                if (seconds == "GEN_SECONDS_SHORT".ToLower()) seconds = "s";

                return "0" + seconds;
            }
            catch
            {
                return "";
            }
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// No change callback: replacing the collection does not by itself refresh the text or the
        /// selection.
        /// </summary>
        public static readonly DependencyProperty AvailableValuesProperty = DependencyProperty.Register("AvailableValues", typeof(ObservableCollection<int>), typeof(ALNEVIO.RSProduction.Framework.UI.Controls.RSTimeAmountControl), new PropertyMetadata(null));

        public ObservableCollection<int> AvailableValues
        {
            get { return (ObservableCollection<int>)GetValue(AvailableValuesProperty); }
            set { SetValue(AvailableValuesProperty, value); }
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// In Minute format the text path reads and writes this property, while presets and
        /// UpdateSelectedValue use ValueInSeconds.
        /// </summary>
        public static readonly DependencyProperty ValueInMinutesProperty = DependencyProperty.Register("ValueInMinutes", typeof(double), typeof(ALNEVIO.RSProduction.Framework.UI.Controls.RSTimeAmountControl), new PropertyMetadata(0.0, ValueInMinutesChanged));

        private static void ValueInMinutesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RSTimeAmountControl timeControl = d as RSTimeAmountControl;

            timeControl.UpdateUIProperties();
        }

        public double ValueInMinutes
        {
            get { return (double)GetValue(ValueInMinutesProperty); }
            set { SetValue(ValueInMinutesProperty, value); }
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Holds the value for the Second and Hour formats, and for every format when presets are
        /// used; Hour still stores seconds, not hours.
        /// </summary>
        public static readonly DependencyProperty ValueInSecondsProperty = DependencyProperty.Register("ValueInSeconds", typeof(double), typeof(ALNEVIO.RSProduction.Framework.UI.Controls.RSTimeAmountControl), new PropertyMetadata(0.0, ValueInSecondsChanged));

        private static void ValueInSecondsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RSTimeAmountControl timeControl = d as RSTimeAmountControl;

            timeControl.UpdateUIProperties();
        }

        public double ValueInSeconds
        {
            get { return (double)GetValue(ValueInSecondsProperty); }
            set { SetValue(ValueInSecondsProperty, value); }
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Defaults to Second; the callback only relabels TimeFormatBlock, is not run for the
        /// default itself, and neither converts nor reformats the stored value.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeFormatProperty = DependencyProperty.Register("SelectedTimeFormat", typeof(TimeFormat?), typeof(ALNEVIO.RSProduction.Framework.UI.Controls.RSTimeAmountControl), new PropertyMetadata(TimeFormat.Second, TimeFormatChanged));

        private static void TimeFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RSTimeAmountControl control = d as RSTimeAmountControl;
            if (control != null)
            {
                control.ChangeTimeFormatString();
            }
        }

        /// <summary>
        /// Refreshes both views of the value; in practice only one acts, since the text is rebuilt
        /// only without presets and the selection only with presets and a format.
        /// </summary>
        private void UpdateUIProperties()
        {
            this.UpdateInputString();
            this.UpdateSelectedValue();
        }

        public TimeFormat? SelectedTimeFormat
        {
            get { return (TimeFormat?)GetValue(SelectedTimeFormatProperty); }
            set { SetValue(SelectedTimeFormatProperty, value); }
        }

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Defaults to Millisecond, so the text shows every part; it also picks the zero text's
        /// unit and whether a bare number is floored.
        /// </summary>
        public static readonly DependencyProperty LowestTimeFormatProperty = DependencyProperty.Register("LowestTimeFormat", typeof(TimeFormat?), typeof(ALNEVIO.RSProduction.Framework.UI.Controls.RSTimeAmountControl), new PropertyMetadata(TimeFormat.Millisecond, LowestTimeFormatChanged));

        private static void LowestTimeFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RSTimeAmountControl timeControl = d as RSTimeAmountControl;

            timeControl.UpdateUIProperties();
        }

        public TimeFormat? LowestTimeFormat
        {
            get { return (TimeFormat?)GetValue(LowestTimeFormatProperty); }
            set { SetValue(LowestTimeFormatProperty, value); }
        }

        #endregion

        /// <summary>
        /// Setting an unchanged value does nothing; a change moves the selection box and, when the
        /// number is a preset, stores its scaled value.
        /// </summary>
        public int SelectedValue
        {
            get { return this.selectedValue; }
            set
            {
                if (this.selectedValue != value)
                {
                    this.selectedValue = value;
                    this.timeSelectionBox.SelectedItem = value;

                    this.UpdateValues();
                }
            }
        }

        /// <summary>
        /// Sets the full unit name on the label beside the input; a null format clears it.
        /// </summary>
        public void ChangeTimeFormatString()
        {
            if (this.SelectedTimeFormat != null)
            {
                if (this.SelectedTimeFormat == TimeFormat.Hour)
                    this.TimeFormatBlock.Text = Environment.GetLanguageString("GEN_HOURS", true);
                if (this.SelectedTimeFormat == TimeFormat.Minute)
                    this.TimeFormatBlock.Text = Environment.GetLanguageString("GEN_MINUTES", true);
                if (this.SelectedTimeFormat == TimeFormat.Second)
                    this.TimeFormatBlock.Text = Environment.GetLanguageString("GEN_SECONDS", true);
                if (this.SelectedTimeFormat == TimeFormat.Millisecond)
                    this.TimeFormatBlock.Text = Environment.GetLanguageString("GEN_MILLISECONDS", true);
            } else
            {
                this.TimeFormatBlock.Text = "";
            }
        }

        #region INotifyDataErrorInfo

        public delegate void ErrorsChangedEventHandler(object sender, DataErrorsChangedEventArgs e);
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Reads WPF's attached validation errors on this control rather than keeping a list of its
        /// own.
        /// </summary>
        public bool HasErrors
        {
            get { return System.Windows.Controls.Validation.GetErrors(this).Any(); }
        }

        /// <summary>
        /// Ignores propertyName and returns only the first error's content, or null when there are
        /// none.
        /// </summary>
        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            var errors = System.Windows.Controls.Validation.GetErrors(this);
            if (errors.Any())
            {
                return new string[] { errors.First().ErrorContent.ToString() };
            }
            return null;
        }

        public void NotifyErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
            {
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Matches the PropertyChangedCallback signature, so it can be given to a property's
        /// metadata to raise ErrorsChanged with that property's name.
        /// </summary>
        protected static void ValidatePropertyWhenChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            ((RSTimeAmountControl)dependencyObject).NotifyErrorsChanged(dependencyPropertyChangedEventArgs.Property.Name);
        }

        #endregion

    }

}
