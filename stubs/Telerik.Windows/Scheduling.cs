// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): the schedule view's tick lengths and
// selected appointment, the time bar's visible period, the date/time picker's selection event, the
// fluid content control's states and the data form (with its field generation arguments), as the client's
// scheduling and article details views use them.
using System;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public interface ITickProvider
    {
        DateTimeInterval Interval { get; }
    }

    /// <summary>Ticks at one fixed interval.</summary>
    public class FixedTickProvider : ITickProvider
    {
        public FixedTickProvider(DateTimeInterval interval) { Interval = interval; }
        public DateTimeInterval Interval { get; private set; }
    }

    /// <summary>
    /// A calendar interval; the shorter forms leave out the smallest units: (days, months, years),
    /// (hours, days, months, years) and (minutes, hours, days, months, years).
    /// </summary>
    public class DateTimeInterval
    {
        public DateTimeInterval(int days, int months, int years) : this(0, 0, days, months, years) { }
        public DateTimeInterval(int hours, int days, int months, int years) : this(0, hours, days, months, years) { }
        public DateTimeInterval(int minutes, int hours, int days, int months, int years)
        {
            Minutes = minutes;
            Hours = hours;
            Days = days;
            Months = months;
            Years = years;
        }

        public int Minutes { get; private set; }
        public int Hours { get; private set; }
        public int Days { get; private set; }
        public int Months { get; private set; }
        public int Years { get; private set; }
    }

    public partial class RadScheduleView
    {
        private object selectedAppointment;

        public event EventHandler<SelectionChangedEventArgs> AppointmentSelectionChanged;

        public object SelectedAppointment
        {
            get { return selectedAppointment; }
            set
            {
                var removed = selectedAppointment == null ? new object[0] : new[] { selectedAppointment };
                selectedAppointment = value;
                AppointmentSelectionChanged?.Invoke(this, new SelectionChangedEventArgs(System.Windows.Controls.Primitives.Selector.SelectionChangedEvent, removed, value == null ? new object[0] : new[] { value }));
            }
        }
    }

    public partial class RadTimeBar
    {
        private DateTime visiblePeriodStart, visiblePeriodEnd;

        public event EventHandler<RadRoutedEventArgs> VisiblePeriodChanged;

        public DateTime VisiblePeriodStart
        {
            get { return visiblePeriodStart; }
            set { visiblePeriodStart = value; VisiblePeriodChanged?.Invoke(this, new RadRoutedEventArgs()); }
        }

        public DateTime VisiblePeriodEnd
        {
            get { return visiblePeriodEnd; }
            set { visiblePeriodEnd = value; VisiblePeriodChanged?.Invoke(this, new RadRoutedEventArgs()); }
        }
    }

    public partial class RadDateTimePicker
    {
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>A new selected value is a selection change.</summary>
        protected override void OnPropertyChanged(System.Windows.DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == SelectedValueProperty)
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(System.Windows.Controls.Primitives.Selector.SelectionChangedEvent,
                    e.OldValue == null ? new object[0] : new[] { e.OldValue }, e.NewValue == null ? new object[0] : new[] { e.NewValue }));
        }
    }

    public enum FluidContentControlState { Small, Normal, Large }

    public enum ContentChangeMode { Automatic, Manual }

    /// <summary>Shows the small, normal or large content as its state says.</summary>
    public partial class RadFluidContentControl
    {
        private FluidContentControlState state = FluidContentControlState.Normal;

        public object SmallContent { get; set; }
        public object LargeContent { get; set; }
        public ContentChangeMode ContentChangeMode { get; set; }

        public FluidContentControlState State
        {
            get { return state; }
            set
            {
                state = value;
                Content = state == FluidContentControlState.Small ? SmallContent : state == FluidContentControlState.Large ? LargeContent : Content;
            }
        }
    }
}

namespace Telerik.Windows.Controls.Data.DataForm
{
    public class AutoGeneratingFieldEventArgs : EventArgs
    {
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>A form over its current item; editing is begun on request.</summary>
    public class RadDataForm : Control
    {
        private object currentItem;

        public event EventHandler<EventArgs> CurrentItemChanged;
        public event EventHandler<Telerik.Windows.Controls.Data.DataForm.AutoGeneratingFieldEventArgs> AutoGeneratingField;

        public object CurrentItem
        {
            get { return currentItem; }
            set { currentItem = value; CurrentItemChanged?.Invoke(this, EventArgs.Empty); }
        }

        public bool IsEditing { get; private set; }

        public void BeginEdit() { IsEditing = currentItem != null; }
    }
}
