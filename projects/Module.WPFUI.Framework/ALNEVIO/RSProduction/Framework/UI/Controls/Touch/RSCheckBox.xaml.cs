/*
 * A three-state touch selector for a nullable bool. The bindable Value, which is two-way by
 * default, drives three mutually exclusive flags: TrueChecked, FalseChecked and UnsetChecked. The
 * view reads these flags through INotifyPropertyChanged. ValueChanged maps a new Value onto the
 * flags, and the three click handlers write Value and then set the matching flag directly.
 * AllowUnset decides whether a null Value is kept or turned into false, and it also switches the
 * widths reported by UnsetColumnWidth and UnsetColumnPaddingWidth.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace ALNEVIO.RSProduction.Framework.UI.Controls.Touch
{
    public partial class RSCheckBox : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Changing AllowUnset does not touch Value; it only refreshes the column widths. Turning
        /// it off while Value is null leaves Value null until Value next changes.
        /// </summary>
        public static readonly DependencyProperty AllowUnsetProperty = DependencyProperty.Register("AllowUnset", typeof(bool), typeof(RSCheckBox), new PropertyMetadata(new PropertyChangedCallback(AllowUnsetChanged)));
        public bool AllowUnset
        {
            get { return (bool)GetValue(AllowUnsetProperty); }
            set { SetValue(AllowUnsetProperty, value); }
        }
        private static void AllowUnsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var checkBox = d as RSCheckBox;

            //Notify the columns so they can change their widths
            checkBox.NotifyPropertyChanged("UnsetColumnWidth");
            checkBox.NotifyPropertyChanged("UnsetColumnPaddingWidth");
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(bool?), typeof(RSCheckBox),
            new FrameworkPropertyMetadata { PropertyChangedCallback = new PropertyChangedCallback(ValueChanged), BindsTwoWayByDefault = true });
        public bool? Value
        {
            get { return (bool?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }

        }

        public RSCheckBox()
        {
            InitializeComponent();
            // Starts with the unset flag selected. Because the backing fields start false, this
            // setter runs and raises all three notifications.
            UnsetChecked = true;
        }

        /// <summary>
        /// Backing fields for the three selection flags. After any of the setters below is set to
        /// true, only that flag is true.
        /// </summary>
        private bool _falseChecked = false;
        private bool _trueChecked = false;
        private bool _unsetChecked = false;

        /// <summary>
        /// Event handler required when implementing the dependency property change property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When invoked will attempt to notify the interface of a change to the value identified in the PropertyName.
        /// </summary>
        /// <param name="propertyName">
        /// The string identifying the root property that is to be refreshed, if not identify the interface will
        /// refer to this as a mark of all of the properties in the class have changed thus refresh them
        /// </param>
        public void NotifyPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Maps a new Value onto the flags. Example: if Value is set to null while AllowUnset is
        /// false, the callback assigns Value = false. That re-enters this callback with false and
        /// selects FalseChecked. With AllowUnset true, UnsetChecked is selected instead.
        /// </summary>
        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var checkBox = d as RSCheckBox;

            if (e.NewValue != null)
            {
                bool value = (bool)e.NewValue;

                if (value)
                    checkBox.TrueChecked = true;
                else
                    checkBox.FalseChecked = true;
            }
            else
            {
                if (!checkBox.AllowUnset)
                    checkBox.Value = false;
                else
                    checkBox.UnsetChecked = true;
            }
        }

        /// <summary>
        /// Width for the grid column holding the unset option: a 30-star share when unset is
        /// allowed, and Auto otherwise. The padding column below uses a 5-star share in the same
        /// way, so with AllowUnset false both columns shrink to their content.
        /// </summary>
        public GridLength UnsetColumnWidth
        {
            get 
            {
                if (AllowUnset)
                    return new GridLength(30, GridUnitType.Star);
                else
                    return new GridLength(1, GridUnitType.Auto);
            }
        }
        public GridLength UnsetColumnPaddingWidth
        {
            get
            {
                if (AllowUnset)
                    return new GridLength(5, GridUnitType.Star);
                else
                    return new GridLength(1, GridUnitType.Auto);
            }
        }

        /// <summary>
        /// Each click handler sets the flag explicitly after setting Value. A dependency property
        /// raises no change callback when the new value equals the old one, so tapping the option
        /// that is already selected would otherwise leave the flags untouched.
        /// </summary>
        private void False_Click(object sender, RoutedEventArgs e)
        {
            this.Value = false;
            this.FalseChecked = true;
        }
        private void True_Click(object sender, RoutedEventArgs e)
        {
            this.Value = true;
            this.TrueChecked = true;
        }
        private void Unset_Click(object sender, RoutedEventArgs e)
        {
            this.Value = null;
            this.UnsetChecked = true;
        }

        /// <summary>
        /// Setting a flag to a new value writes its opposite into the other two fields directly,
        /// not through their setters. It then raises notifications for all three so the view sees a
        /// consistent set. An unchanged value raises nothing.
        /// </summary>
        public bool FalseChecked 
        {
            get { return _falseChecked; }
            set
            {
                if (_falseChecked != value)
                {
                    _falseChecked = value;
                    _unsetChecked = !value;
                    _trueChecked = !value;

                    NotifyPropertyChanged("FalseChecked");
                    NotifyPropertyChanged("TrueChecked");
                    NotifyPropertyChanged("UnsetChecked");
                }
            }
        }
        public bool TrueChecked 
        {
            get { return _trueChecked; }
            set
            {
                if (_trueChecked != value)
                {
                    _trueChecked = value;
                    _unsetChecked = !value;
                    _falseChecked = !value;

                    NotifyPropertyChanged("FalseChecked");
                    NotifyPropertyChanged("TrueChecked");
                    NotifyPropertyChanged("UnsetChecked");
                }
            }
        }
        public bool UnsetChecked
        {
            get { return _unsetChecked; }
            set
            {
                if (_unsetChecked != value)
                {
                    _unsetChecked = value;
                    _falseChecked = !value;
                    _trueChecked = !value;

                    NotifyPropertyChanged("FalseChecked");
                    NotifyPropertyChanged("TrueChecked");
                    NotifyPropertyChanged("UnsetChecked");
                }
            }
        }
    }
}
