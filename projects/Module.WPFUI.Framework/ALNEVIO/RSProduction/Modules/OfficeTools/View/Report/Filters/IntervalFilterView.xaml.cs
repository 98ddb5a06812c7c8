/*
 * Code-behind and helpers for a Telerik schedule view that shows interval appointments as a
 * timeline filter. Each time the control loads it hooks the Schedule's visible-range, delete and
 * dialog events, and it unhooks them on unload. Tick spacing is set from the width of the visible
 * range, or from the view model's own spans when ScaleTimeline is off. Opening an interval
 * appointment shows the view model's details instead of Telerik's dialog, and deleting one marks
 * its item disabled and saves it. The remaining classes are a drag-drop behaviour, a converter and
 * template and style selectors, which are presumably referenced from the XAML.
 */
using ALNEVIO.RSProduction.Framework.UI.View;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters;
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Data;
using Library.GUIControls.Model;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.View.Report.Filters
{
    /// <summary>
    /// Interaction logic for IntervalFilterView.xaml
    /// </summary>
    public partial class IntervalFilterView : UserControl, IIntervalFilterView
    {
        public IntervalFilterView()
        {
            InitializeComponent();
            // Handlers go on in Loaded and come off in Unloaded, so a control that is loaded,
            // unloaded and loaded again has each Schedule handler attached once.
            Unloaded += IntervalFilterView_Unloaded;
            Loaded += IntervalFilterView_Loaded;
        }

        void IntervalFilterView_Loaded(object sender, RoutedEventArgs e)
        {
            Schedule.VisibleRangeChanged += Schedule_VisibleRangeChanged_1;
            Schedule.AppointmentDeleted += Schedule_AppointmentDeleted;
            Schedule.ShowDialog += RadScheduleView_ShowDialog;
        }

        void IntervalFilterView_Unloaded(object sender, RoutedEventArgs e)
        {
            Schedule.VisibleRangeChanged -= Schedule_VisibleRangeChanged_1;
            Schedule.AppointmentDeleted -= Schedule_AppointmentDeleted;
            Schedule.ShowDialog -= RadScheduleView_ShowDialog;
        }

        private void RadScheduleView_ShowDialog(object sender, ShowDialogEventArgs e)
        {
            // Every appointment edit dialog is cancelled, not only those for interval
            // appointments; other dialog types pass through unchanged.
            if(e.DialogViewModel is AppointmentDialogViewModel)
            {
                e.Cancel = true;

                if ((e.DialogViewModel as AppointmentDialogViewModel).Occurrence.Appointment is IntervalFilterViewModel.RSIntervalAppointment) 
                {
                    // For an interval appointment, the wrapped Item is handed to the view model's
                    // ShowDetails, but only when the DataContext is an IntervalFilterViewModel.
                    IntervalFilterViewModel.RSIntervalAppointment current = (e.DialogViewModel as AppointmentDialogViewModel).Occurrence.Appointment as IntervalFilterViewModel.RSIntervalAppointment;
                    if (DataContext is IntervalFilterViewModel)
                    {
                        (DataContext as IntervalFilterViewModel).ShowDetails(current.Item);
                    }
                }
            }
        }

        public void Schedule_VisibleRangeChanged_1(object sender, EventArgs e)
        {
            if (Schedule != null)
            {
                // A range whose end is not after its start is treated as one day, so the
                // Days-based choices below still get a positive span.
                TimeSpan visibleSpan = Schedule.VisibleRange.End.Subtract(Schedule.VisibleRange.Start);

                if (Schedule.VisibleRange.End <= Schedule.VisibleRange.Start)
                    visibleSpan = new TimeSpan(1, 0, 0, 0);

                TimelineViewDefinition currentView = (TimelineViewDefinition)Schedule.ActiveViewDefinition;
                if (currentView == null)
                    return;

                if (DataContext is IntervalFilterViewModel)
                {
                    IntervalFilterViewModel vm = DataContext as IntervalFilterViewModel;
                    // With Zoom on, the ruler's minimum extent grows with the whole days shown: 5
                    // days and a TickWidth of 40 give 200. A span under one day has Days = 0,
                    // which gives an extent of 0.
                    if (vm.Zoom)
                        currentView.MinTimeRulerExtent = visibleSpan.Days * vm.TickWidth;
                    else
                        currentView.MinTimeRulerExtent = 1;

                    // When ScaleTimeline is off, the view model's fixed group, major and minor
                    // spans are used and the span-based choice below is skipped.
                    if (!vm.ScaleTimeline) {
                        currentView.GroupTickLength = new FixedTickProvider(vm.DTGroupSpan);
                        currentView.MajorTickLength = new FixedTickProvider(vm.DTMajorSpan);
                        currentView.MinorTickLength = new FixedTickProvider(vm.DTMinorSpan);
                        return;
                    }
                }

                // Without a suitable view model, or with ScaleTimeline on, the tick lengths follow
                // the visible span. Days is truncated, so 2 days 23 hours counts as 2 and takes
                // the first branch, and a 10-day range takes the third.
                currentView.GroupTickLength = new FixedTickProvider(new DateTimeInterval(1, 0, 0));

                if (visibleSpan.Days <= 2)
                {
                    currentView.MajorTickLength = new FixedTickProvider(new DateTimeInterval(1, 0, 0, 0));
                    currentView.MinorTickLength = new FixedTickProvider(new DateTimeInterval(15, 0, 0, 0, 0));
                }
                else if (visibleSpan.Days <= 6)
                {
                    currentView.MajorTickLength = new FixedTickProvider(new DateTimeInterval(3, 0, 0, 0));
                    currentView.MinorTickLength = new FixedTickProvider(new DateTimeInterval(30, 0, 0, 0, 0));
                }

                else if (visibleSpan.Days <= 14)
                {
                    currentView.MajorTickLength = new FixedTickProvider(new DateTimeInterval(12, 0, 0, 0));
                    currentView.MinorTickLength = new FixedTickProvider(new DateTimeInterval(1, 0, 0, 0));
                }
                else if (visibleSpan.Days <= 30)
                {
                    currentView.MajorTickLength = new FixedTickProvider(new DateTimeInterval(1, 0, 0));
                    currentView.MinorTickLength = new FixedTickProvider(new DateTimeInterval(6, 1, 0, 0));
                }
                else
                {
                    currentView.MajorTickLength = new FixedTickProvider(new DateTimeInterval(1, 0, 0));
                    currentView.MinorTickLength = new FixedTickProvider(new DateTimeInterval(1, 0, 0));
                    // Only ranges of more than 30 days replace the group tick length set above.
                    currentView.GroupTickLength = new FixedTickProvider(new DateTimeInterval(0, 0, 1));
                }
            }
        }

        private void Schedule_AppointmentDeleted(object sender, AppointmentDeletedEventArgs e)
        {
            if(e.Appointment is IntervalFilterViewModel.RSIntervalAppointment)
            {
                // Item is dynamic, so Disabled, Model and Save are resolved at run time from the
                // item's real type.
                dynamic item = (e.Appointment as IntervalFilterViewModel.RSIntervalAppointment).Item;
                // Deletion is recorded by setting Disabled and saving the item. An item that is
                // already disabled is not saved again.
                if(item != null && !item.Disabled)
                {
                    item.Disabled = true;
                    item.Model.Save(item);
                }
            }
        }

        public bool ShowDebug
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Drag-drop behaviour that adds a resource check before Telerik's own drop rules.
    /// </summary>
    public class CustomDragDropBehaviour : ScheduleViewDragDropBehavior
    {
        public override bool CanDrop(DragDropState state)
        {
            bool ret = true;

            // Only the first destination slot and the first dragged appointment are examined.
            Slot destination = state.DestinationSlots.FirstOrDefault();
            IOccurrence source = state.DraggedAppointments.FirstOrDefault();

            if (source != null && source is AppointmentBase)
            {
                // The drop is refused if the dragged appointment has any resource missing from the
                // destination slot's resources. For example, resources {A, B} dropped on a slot
                // with {A} leave B, so CanDrop returns false.
                if ((source as AppointmentBase).Resources.Except((ObservableCollection<object>)destination.Resources).Count() > 0)
                {
                    ret = false;
                }
            }

            if (!ret)
                return false;

            // Once the resource check passes, the base behaviour's result decides.
            return base.CanDrop(state);
        }
    }

    /// <summary>
    /// One-way converter for a ruler extent: a boxed true gives 100, and false, null or any
    /// non-bool gives 1.
    /// </summary>
    public class BoolTominTimeRulerExtent : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool && (bool)value)
            {
                return 100;
            }
            else
            {
                return 1;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public class RSIntervalAppointmentTemplateSelector : ScheduleViewDataTemplateSelector
    {
        public DataTemplate RSIntervalAppointmentTemplate { get; set; }

        public DataTemplate PlanningOperationAppointmentTemplate { get; set; }

        /// <summary>
        /// Planning-operation appointments are tested before interval appointments. Anything that
        /// is not an Occurrence of either type gets the base selector's template.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container, ViewDefinitionBase activeViewDefinition)
        {
            if (item is Occurrence)
            {
                Occurrence occ = (Occurrence)item;
                if (occ.Appointment is RSPlanningOperationAppointment)
                {
                    return PlanningOperationAppointmentTemplate;
                }
                else if (occ.Appointment is RSIntervalAppointment)
                {
                    return RSIntervalAppointmentTemplate;
                }
            }

            return base.SelectTemplate(item, container, activeViewDefinition);
        }
    }

    public class CustomGroupHeaderContentTemplateSelector : ScheduleViewDataTemplateSelector
    {
        public DataTemplate HorizontalTemplate { get; set; }

        public DataTemplate VerticalTemplate { get; set; }

        public DataTemplate HorizontalResourceTemplate { get; set; }

        public DataTemplate VerticalResourceTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container, ViewDefinitionBase activeViewDeifinition)
        {
            CollectionViewGroup itemAsGroup = item as CollectionViewGroup;
            // Resource groups get the horizontal resource template at the bottom level and the
            // vertical one above it. If the matching property is null, the later date check does
            // not apply, so the base template is used.
            if (itemAsGroup != null && itemAsGroup.Name is IResource)
            {
                if (itemAsGroup.IsBottomLevel)
                {
                    if (HorizontalResourceTemplate != null)
                        return HorizontalResourceTemplate;
                }
                else
                {
                    if (VerticalResourceTemplate != null)
                        return VerticalResourceTemplate;
                }
            }

            // Date groups get the template named for the opposite orientation: a vertical view
            // gets HorizontalTemplate and other orientations get VerticalTemplate.
            if (itemAsGroup != null && itemAsGroup.Name is DateTime)
            {
                if (activeViewDeifinition.GetOrientation() == Orientation.Vertical)
                {
                    return HorizontalTemplate;
                }
                else
                {
                    return VerticalTemplate;
                }
            }
            return base.SelectTemplate(item, container, activeViewDeifinition);
        }
    }

    public class CustomTimeRulerItemStyleSelector : OrientedTimeRulerItemStyleSelector
    {
        public Style MinorTickLineStyle { get; set; }

        public Style MajorTickLineStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container, ViewDefinitionBase activeViewDeifinition)
        {
            // Only time-ruler lines get the custom styles. Major ticks get MajorTickLineStyle and
            // every other tick type gets MinorTickLineStyle.
            if (container is TimeRulerLine)
            {
                if ((item as TickData).Type == TickType.Major)
                {
                    return MajorTickLineStyle;
                }
                else
                {
                    return MinorTickLineStyle;
                }
            }

            return base.SelectStyle(item, container, activeViewDeifinition);
        }
    }

    /// <summary>
    /// Slot style selector whose SelectStyle returns the base selector's choice and exposes a
    /// settable SlotStyle.
    /// </summary>
    public class SpecialSlotStyleSelector : ScheduleViewStyleSelector
    {
        private Style breakSlotStyle;

        public Style SlotStyle
        {
            get
            {
                return this.breakSlotStyle;
            }
            set
            {
                this.breakSlotStyle = value;
            }
        }

        public override Style SelectStyle(object item, DependencyObject container, ViewDefinitionBase activeViewDefinition)
        {
            return base.SelectStyle(item, container, activeViewDefinition);
        }
    }
}
