// Stand-in for Telerik UI for WPF's RadScheduleView (Telerik.Windows.Controls, .ScheduleView):
// appointments, resources, slots, view definitions and the overridable selection and drag-drop
// behaviours that the client's schedules derive from. The view itself is a plain control.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.ScheduleView;

namespace Telerik.Windows.Controls
{
    public interface ICategory
    {
        string CategoryName { get; }
        string DisplayName { get; }
        Brush CategoryBrush { get; }
    }

    public class Category : ICategory
    {
        public Category() { }
        public Category(string categoryName, Brush categoryBrush) { CategoryName = categoryName; DisplayName = categoryName; CategoryBrush = categoryBrush; }
        public string CategoryName { get; set; }
        public string DisplayName { get; set; }
        public Brush CategoryBrush { get; set; }
    }

    public class Resource : IResource
    {
        public Resource() { }
        public Resource(string resourceName) { ResourceName = resourceName; DisplayName = resourceName; }
        public Resource(string resourceName, string resourceType) : this(resourceName) { ResourceType = resourceType; }
        public string ResourceName { get; set; }
        public string DisplayName { get; set; }
        public string ResourceType { get; set; }
    }

    public class ResourceType
    {
        private readonly ResourceCollection resources = new ResourceCollection();
        public ResourceType() { }
        public ResourceType(string name) { Name = name; DisplayName = name; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public bool AllowMultipleSelection { get; set; }
        public ResourceCollection Resources { get { return resources; } }
    }

    public class ResourceCollection : ObservableCollection<Resource>
    {
        public void AddRange(IEnumerable<Resource> items)
        {
            foreach (var item in items) Add(item);
        }
    }

    public class ResourceGroupDescription : GroupDescription
    {
        public string ResourceType { get; set; }
        public override object GroupNameFromItem(object item, int level, System.Globalization.CultureInfo culture)
        {
            var appointment = item as IAppointment;
            return appointment == null ? null : appointment.Resources.OfType<Resource>().FirstOrDefault(r => r.ResourceType == ResourceType);
        }
    }

    public class DateSpan
    {
        public DateSpan() { }
        public DateSpan(DateTime start, DateTime end) { Start = start; End = end; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }

    public abstract class ViewDefinitionBase : DependencyObject
    {
        /// <summary>
        /// Every view definition here starts at one visible day. Telerik's week definition defaults
        /// to seven.
        /// </summary>
        public int VisibleDays { get; set; } = 1;
        public string Title { get; set; }
        public Orientation GetOrientation() { return (this as TimelineViewDefinition)?.Orientation ?? Orientation.Vertical; }
    }

    public class DayViewDefinition : ViewDefinitionBase { }
    public class WeekViewDefinition : ViewDefinitionBase { }
    public class MonthViewDefinition : ViewDefinitionBase { }

    public class TimelineViewDefinition : ViewDefinitionBase
    {
        public ITickProvider MinorTickLength { get; set; }
        public ITickProvider MajorTickLength { get; set; }
        public ITickProvider GroupTickLength { get; set; }
        public Orientation Orientation { get; set; }
        public DateTime? StretchGroupHeaders { get; set; }
        public double MinTimeRulerExtent { get; set; }
    }

    public enum TickType { Major, Minor }

    public class TickData
    {
        public TickType Type { get; set; }
        public DateTime DateTime { get; set; }
    }

    public class TimeRulerLine : Control { }

    public class Slot : DateSpan
    {
        private readonly List<object> resources = new List<object>();
        public Slot() { }
        public Slot(DateTime start, DateTime end) : base(start, end) { }
        public bool IsReadOnly { get; set; }
        public IList<object> Resources { get { return resources; } }
    }

    public class DragDropSlot : Slot
    {
        public IAppointment Appointment { get; set; }
    }

    public class ScheduleViewStyleSelector : StyleSelector
    {
        public virtual Style SelectStyle(object item, DependencyObject container, ViewDefinitionBase activeViewDefinition) { return null; }
        public override Style SelectStyle(object item, DependencyObject container) { return SelectStyle(item, container, null); }
    }

    public class OrientedGroupHeaderStyleSelector : ScheduleViewStyleSelector { }
    public class OrientedTimeRulerItemStyleSelector : ScheduleViewStyleSelector { }
    public class OrientedAppointmentItemStyleSelector : ScheduleViewStyleSelector { }

    public class ScheduleViewDataTemplateSelector : DataTemplateSelector
    {
        public virtual DataTemplate SelectTemplate(object item, DependencyObject container, ViewDefinitionBase activeViewDefinition) { return null; }
        public override DataTemplate SelectTemplate(object item, DependencyObject container) { return SelectTemplate(item, container, null); }
    }

    public class ScheduleViewBase : Control
    {
        public static readonly DependencyProperty AppointmentsSourceProperty =
            DependencyProperty.Register("AppointmentsSource", typeof(IEnumerable), typeof(ScheduleViewBase), new PropertyMetadata(null));
        public static readonly DependencyProperty ResourceTypesSourceProperty =
            DependencyProperty.Register("ResourceTypesSource", typeof(IEnumerable), typeof(ScheduleViewBase), new PropertyMetadata(null));
        public static readonly DependencyProperty GroupDescriptionsSourceProperty =
            DependencyProperty.Register("GroupDescriptionsSource", typeof(IEnumerable<GroupDescription>), typeof(ScheduleViewBase), new PropertyMetadata(null));
        public static readonly DependencyProperty CurrentDateProperty =
            DependencyProperty.Register("CurrentDate", typeof(DateTime), typeof(ScheduleViewBase), new PropertyMetadata(DateTime.Today));
        public static readonly DependencyProperty DragDropBehaviorProperty =
            DependencyProperty.Register("DragDropBehavior", typeof(ScheduleViewDragDropBehavior), typeof(ScheduleViewBase), new PropertyMetadata(null));

        private readonly ObservableCollection<ViewDefinitionBase> viewDefinitions = new ObservableCollection<ViewDefinitionBase>();

        public IEnumerable AppointmentsSource { get { return (IEnumerable)GetValue(AppointmentsSourceProperty); } set { SetValue(AppointmentsSourceProperty, value); } }
        public IEnumerable ResourceTypesSource { get { return (IEnumerable)GetValue(ResourceTypesSourceProperty); } set { SetValue(ResourceTypesSourceProperty, value); } }
        public IEnumerable<GroupDescription> GroupDescriptionsSource { get { return (IEnumerable<GroupDescription>)GetValue(GroupDescriptionsSourceProperty); } set { SetValue(GroupDescriptionsSourceProperty, value); } }
        public DateTime CurrentDate { get { return (DateTime)GetValue(CurrentDateProperty); } set { SetValue(CurrentDateProperty, value); } }
        public ScheduleViewDragDropBehavior DragDropBehavior { get { return (ScheduleViewDragDropBehavior)GetValue(DragDropBehaviorProperty); } set { SetValue(DragDropBehaviorProperty, value); } }
        public ObservableCollection<ViewDefinitionBase> ViewDefinitions { get { return viewDefinitions; } }
        public int ActiveViewDefinitionIndex { get; set; }

        public ViewDefinitionBase ActiveViewDefinition
        {
            get { return ActiveViewDefinitionIndex >= 0 && ActiveViewDefinitionIndex < viewDefinitions.Count ? viewDefinitions[ActiveViewDefinitionIndex] : null; }
        }

        /// <summary>From CurrentDate over the active view's visible days.</summary>
        public DateSpan VisibleRange
        {
            get
            {
                // The range always starts at CurrentDate. A week view whose CurrentDate is a
                // Wednesday therefore runs from that Wednesday to the next. Telerik's week view
                // starts at the first day of the week.
                var days = ActiveViewDefinition == null ? 1 : ActiveViewDefinition.VisibleDays;
                return new DateSpan(CurrentDate, CurrentDate.AddDays(days));
            }
        }

        /// <summary>
        /// None of these four events is raised by this stub. Telerik's view raises
        /// VisibleRangeChanged when the shown dates change, and raises the others as appointments
        /// are edited or deleted or a dialog is about to open.
        /// </summary>
        public event EventHandler<EventArgs> VisibleRangeChanged;
        public event EventHandler<AppointmentDeletedEventArgs> AppointmentDeleted;
        public event EventHandler<AppointmentEditedEventArgs> AppointmentEdited;
        public event EventHandler<ShowDialogEventArgs> ShowDialog;
    }

    public partial class RadScheduleView : ScheduleViewBase
    {
        /// <summary>Takes the appointment out of the bound appointments.</summary>
        public void Remove(IAppointment appointment) { (AppointmentsSource as IList)?.Remove(appointment); }
        /// <summary>An edit can begin on an appointment the view shows.</summary>
        public bool BeginEdit(IAppointment appointment) { return AppointmentsSource != null && AppointmentsSource.Cast<object>().Contains(appointment); }
        /// <summary>
        /// Always returns true and changes nothing here. Telerik's Commit ends the edit begun with
        /// BeginEdit and reports whether it was committed.
        /// </summary>
        public bool Commit() { return true; }
    }

    public class ScheduleViewDragDropBehavior
    {
        public virtual bool CanStartDrag(DragDropState state) { return !state.IsReadOnly; }
        public virtual bool CanDrop(DragDropState state) { return !state.IsReadOnly; }
        public virtual bool CanStartResize(DragDropState state) { return !state.IsReadOnly; }
        public virtual bool CanResize(DragDropState state) { return !state.IsReadOnly; }
        public virtual IEnumerable<IOccurrence> CoerceDraggedItems(DragDropState state) { return state.DraggedAppointments; }
        public virtual IEnumerable<IOccurrence> ConvertDraggedData(object data) { return (data as IEnumerable)?.OfType<IOccurrence>() ?? Enumerable.Empty<IOccurrence>(); }
        /// <summary>
        /// Drop, Resize and the three callbacks after them do nothing here. Telerik's Drop moves
        /// the dragged appointments to the destination slots, and its Resize changes their start
        /// and end.
        /// </summary>
        public virtual void Drop(DragDropState state) { }
        public virtual void Resize(DragDropState state) { }
        public virtual void ResizeCanceled(DragDropState state) { }
        public virtual void DragDropCanceled(DragDropState state) { }
        public virtual void DragDropCompleted(DragDropState state) { }
    }

    public class DragDropState
    {
        public IEnumerable<IOccurrence> DraggedAppointments { get; set; } = Enumerable.Empty<IOccurrence>();
        public IEnumerable<Slot> DestinationSlots { get; set; } = Enumerable.Empty<Slot>();
        public IEnumerable SourceAppointmentsSource { get; set; }
        public IEnumerable DestinationAppointmentsSource { get; set; }
        public IOccurrence Appointment { get; set; }
        public bool IsReadOnly { get; set; }
    }

    public class AppointmentDeletedEventArgs : EventArgs
    {
        public AppointmentDeletedEventArgs(IAppointment appointment) { Appointment = appointment; }
        public IAppointment Appointment { get; private set; }
    }

    public class AppointmentEditedEventArgs : EventArgs
    {
        public AppointmentEditedEventArgs(IAppointment appointment) { Appointment = appointment; }
        public IAppointment Appointment { get; private set; }
    }

    public class ShowDialogEventArgs : EventArgs
    {
        public object DialogViewModel { get; set; }
        public bool Cancel { get; set; }
    }
}

namespace Telerik.Windows.Controls.ScheduleView
{
    public interface IResource
    {
        string ResourceName { get; }
        string DisplayName { get; }
        string ResourceType { get; }
    }

    public interface IOccurrence
    {
        DateTime Start { get; set; }
        DateTime End { get; set; }
    }

    public interface IAppointment : IOccurrence
    {
        string Subject { get; set; }
        string Body { get; set; }
        ICategory Category { get; set; }
        IList Resources { get; }
        IAppointment Copy();
        void CopyFrom(IAppointment other);
    }

    public abstract class AppointmentBase : IAppointment, INotifyPropertyChanged
    {
        private readonly ObservableCollection<IResource> resources = new ObservableCollection<IResource>();
        private DateTime start, end;
        private string subject, body;
        private ICategory category;

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual DateTime Start { get { return start; } set { start = value; OnPropertyChanged("Start"); } }
        public virtual DateTime End { get { return end; } set { end = value; OnPropertyChanged("End"); } }
        public virtual string Subject { get { return subject; } set { subject = value; OnPropertyChanged("Subject"); } }
        public virtual string Body { get { return body; } set { body = value; OnPropertyChanged("Body"); } }
        public virtual ICategory Category { get { return category; } set { category = value; OnPropertyChanged("Category"); } }
        public virtual bool IsAllDayEvent { get; set; }
        public ObservableCollection<IResource> Resources { get { return resources; } }
        IList IAppointment.Resources { get { return resources; } }

        public abstract IAppointment Copy();

        /// <summary>
        /// Only Start, End, Subject, Body, Category and the resources are copied, so IsAllDayEvent
        /// keeps its old value. Telerik's CopyFrom also copies IsAllDayEvent.
        /// </summary>
        public virtual void CopyFrom(IAppointment other)
        {
            Start = other.Start;
            End = other.End;
            Subject = other.Subject;
            Body = other.Body;
            Category = other.Category;
            resources.Clear();
            foreach (IResource r in other.Resources) resources.Add(r);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class Appointment : AppointmentBase
    {
        public override IAppointment Copy()
        {
            var copy = (Appointment)Activator.CreateInstance(GetType());
            copy.CopyFrom(this);
            return copy;
        }
    }

    public class Occurrence : IOccurrence
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public IAppointment Appointment { get; set; }
    }

    public class AppointmentDialogViewModel
    {
        public Occurrence Occurrence { get; set; }
    }

    public class AppointmentSelectionState
    {
        public IEnumerable<IOccurrence> CurrentSelectedAppointments { get; set; } = Enumerable.Empty<IOccurrence>();
        public IOccurrence CurrentSelected { get; set; }
    }

    public class SlotSelectionState
    {
        public Slot CurrentSlot { get; set; }
        public Slot AnchorSlot { get; set; }
    }

    public class AppointmentSelectionBehavior
    {
        /// <summary>The target alone, or nothing when there is no target.</summary>
        protected virtual IEnumerable<IOccurrence> GetSelectedAppointments(AppointmentSelectionState state, IOccurrence target)
        {
            // The state's current selection is ignored, so a selection of several appointments
            // never builds up here. Telerik's behaviour adds to it when Ctrl or Shift is held.
            return target == null ? Enumerable.Empty<IOccurrence>() : new[] { target };
        }

        /// <summary>The occurrence that was clicked is the one selected.</summary>
        protected virtual IOccurrence GetItemToSelect(AppointmentSelectionState state, IOccurrence occurrence)
        {
            return occurrence;
        }
    }

    public class SlotSelectionBehavior
    {
        /// <summary>The span from the anchor slot to the current one, or the current one alone.</summary>
        protected virtual Slot GetSelectionOverride(SlotSelectionState state, Slot currentSlot)
        {
            if (state == null || state.AnchorSlot == null || currentSlot == null) return currentSlot;
            var start = state.AnchorSlot.Start < currentSlot.Start ? state.AnchorSlot.Start : currentSlot.Start;
            var end = state.AnchorSlot.End > currentSlot.End ? state.AnchorSlot.End : currentSlot.End;
            return new Slot(start, end);
        }
    }
}
