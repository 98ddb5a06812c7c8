// The interval filter's constructor with the menu commands, the schedule's appointments, resources,
// selection and timeline settings, and ApplyFilter, which lays the report items' intervals out as
// appointments.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Infrastructure.Event;
using ALNEVIO.RSProduction.Framework.Infrastructure.Threading;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using Microsoft.Practices.Unity;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.Filters
{
    public partial class IntervalFilterViewModel : FilterViewModelBase
    {
        /// <summary>
        /// Opens the edit popup for intervals created from the context menu and for items passed to
        /// ShowDetails.
        /// </summary>
        private readonly IWindowController windowController;
        /// <summary>
        /// Backing field of IntervalsInPayload; assigning it neither notifies bindings nor reruns
        /// ApplyFilter.
        /// </summary>
        private bool intervalsInPayload;

        public IntervalFilterViewModel(IUnityContainer container, IDispatcherHelper dispatcherHelper, IRSProxyItem item, RenderContext context)
            : base(container, dispatcherHelper, item, context, true)
        {
            windowController = container.Resolve<IWindowController>();
            Create = new RelayCommand<object>(CreateAction);
            Paste = new RelayCommand<object>(PasteAction);
            Copy = new RelayCommand<object>(CopyAction);
            Edit = new RelayCommand<object>(EditAction);
            Delete = new RelayCommand<object>(DeleteAction);
            DeleteAllSelected = new RelayCommand(DeleteAllAction);
            Save = new RelayCommand(SaveAction);
            // Starts with every type GetAllIntervalTypes returns, so RepaintTimeline gives each of
            // them a resource under the Type resource type until the list is replaced.
            SelectedTypes = GetAllIntervalTypes();
            var eventDispatcher = container.Resolve<IEventDispatcher>();
            // One handler, HandleEvent, serves both saved and removed items.
            eventDispatcher.RegisterBinding(typeof(ItemSavedEvent), HandleEvent);
            eventDispatcher.RegisterBinding(typeof(ItemRemovedEvent), HandleEvent);
        }

        public override string Name
        {
            get { return "Interval filter"; }
        }

        public RelayCommand<object> Create { get; private set; }
        public RelayCommand<object> Paste { get; private set; }
        public RelayCommand<object> Copy { get; private set; }
        public RelayCommand<object> Edit { get; private set; }
        public RelayCommand<object> Delete { get; private set; }
        public RelayCommand DeleteAllSelected { get; private set; }
        public RelayCommand Save { get; private set; }

        public ObservableCollection<RSIntervalAppointment> Appointments { get; } = new ObservableCollection<RSIntervalAppointment>();
        public ObservableCollection<ResourceType> ResourceTypes { get; } = new ObservableCollection<ResourceType>();
        public List<IRSProxyItem> SelectedTypes { get; set; }
        public Slot SelectedSlot { get; set; }
        public RSIntervalAppointment SelectedAppointment { get; set; }
        public ObservableCollection<RSIntervalAppointment> SelectedAppointments { get; } = new ObservableCollection<RSIntervalAppointment>();
        public RadScheduleView ScheduleView { get; set; }

        /// <summary>
        /// The schedule's context menu: create entries, then edit, copy, paste and delete for the
        /// selection.
        /// </summary>
        public List<RadMenuItem> ContextMenu
        {
            get
            {
                // Built anew on each read, so the edit and delete part reflects what
                // GetSelectedItems returns at that moment; the create part is added first.
                var menu = new List<RadMenuItem>();
                CreateMenu(menu);
                EditAndDeleteMenu(menu, GetSelectedItems().Cast<dynamic>().ToList());
                return menu;
            }
        }

        /// <summary>
        /// The report items' payload holds the intervals to show instead of their own intervals.
        /// </summary>
        [FilterSetting]
        public bool IntervalsInPayload
        {
            get { return intervalsInPayload; }
            set { intervalsInPayload = value; }
        }

        /// <summary>
        /// Intervals without a start of their own are shown per dimension item they belong to.
        /// </summary>
        [FilterSetting]
        public bool GroupByDimensionIntervalType { get; set; }

        [FilterSetting]
        public bool Zoom { get; set; }

        /// <summary>
        /// The defaults of 100 here and true for ScaleTimeline hold until something assigns these
        /// properties.
        /// </summary>
        [FilterSetting]
        public int TickWidth { get; set; } = 100;

        [FilterSetting]
        public bool ScaleTimeline { get; set; } = true;

        public DateTimeInterval DTGroupSpan { get; set; } = new DateTimeInterval(1, 0, 0);
        public DateTimeInterval DTMajorSpan { get; set; } = new DateTimeInterval(1, 0, 0, 0);
        public DateTimeInterval DTMinorSpan { get; set; } = new DateTimeInterval(15, 0, 0, 0, 0);

        public void ShowDetails(object item)
        {
            // Anything that isn't an IRSProxyItem, null included, is ignored.
            if (item is IRSProxyItem)
                windowController.ShowEditViewPopup(item as IRSProxyItem, null);
        }

        /// <summary>
        /// Creates an interval of the menu item's entity type on its slot (or report item) and
        /// opens it for editing.
        /// </summary>
        private void CreateAction(object sender)
        {
            var menuItem = sender as RadMenuItem;
            // The menu item's DataContext is the entity type to create; a sender that isn't a
            // RadMenuItem, or one without a type, ends the action with nothing created.
            var type = menuItem?.DataContext as IRSProxyItem;
            if (type == null)
                return;
            // CreateNew returns a dynamic object, so IntervalStart and IntervalEnd below are bound
            // at run time and the created type must have them.
            dynamic newItem = env.Model.CreateNew(type.ID);
            var slot = menuItem.Tag as Slot;
            // The Tag is either a Slot or a ReportDataItem; whichever cast doesn't match yields
            // null.
            ReportDataItem reportItem = menuItem.Tag as ReportDataItem;
            if (slot != null)
            {
                // A slot from 08:00 to 09:00 gives an interval from 08:00 to 09:00.
                newItem.IntervalStart = slot.Start;
                newItem.IntervalEnd = slot.End;
                // For a slot, the report item comes from its first RSReportItemResource, replacing
                // the Tag's null one; a slot without such a resource leaves it null and skips the
                // copy below.
                reportItem = (slot.Resources.FirstOrDefault(x => x is RSReportItemResource) as RSReportItemResource)?.Item;
            }
            if (reportItem != null && reportItem.GroupEntity != null)
            {
                // Casting to object makes GetType a plain call on the runtime object, so
                // reflection sees the concrete type's properties.
                foreach (System.Reflection.PropertyInfo itemProperty in ((object)newItem).GetType().GetProperties())
                {
                    // Every writable property whose type accepts the group entity receives it, so
                    // two such properties would both be set.
                    if (itemProperty.CanWrite && itemProperty.PropertyType.IsInstanceOfType(reportItem.GroupEntity))
                        itemProperty.SetValue(newItem, reportItem.GroupEntity, null);
                }
            }
            // The new item is only shown for editing here; nothing in this method saves it.
            windowController.ShowEditViewPopup((IRSProxyItem)newItem, null);
        }

        protected override void ApplyFilter()
        {
            // The interval filter passes every source item through unchanged; applying it only
            // redraws the timeline.
            FilteredSource = Source;
            RepaintTimeline();
        }

        /// <summary>
        /// One resource per report item (named by its group path) and one per selected interval
        /// type, with an appointment for every interval of those types.
        /// </summary>
        private void RepaintTimeline()
        {
            // Taken as a list before the dispatcher call; a null FilteredSource becomes an empty
            // list, so the timeline is cleared rather than failing.
            var source = FilteredSource == null ? new List<ReportDataItem>() : FilteredSource.ToList();
            // The bound collections are changed only inside dispatcherHelper.Invoke.
            dispatcherHelper.Invoke(() =>
            {
                // Cleared first, so a repaint replaces the previous appointments and resources
                // instead of adding to them.
                Appointments.Clear();
                ResourceTypes.Clear();
                var root = new ResourceType("Report");
                var child = new ResourceType("Type");
                // A null SelectedTypes gives no type resources.
                foreach (var type in SelectedTypes ?? new List<IRSProxyItem>())
                    child.Resources.Add(new RSEntityTypeResource(type, type.Caption));
                foreach (var item in source)
                    IterateReportItemAddAppointments(root, child, item, "");
                if (GroupByDimensionIntervalType)
                    GroupByDimensionIntervalTypeAddAppointments(root, source.SelectMany(x => x.DimensionIntervals));
                // Added only once filled; adding root before child sets their order in
                // ResourceTypes.
                ResourceTypes.Add(root);
                ResourceTypes.Add(child);
            });
        }
    }
}
