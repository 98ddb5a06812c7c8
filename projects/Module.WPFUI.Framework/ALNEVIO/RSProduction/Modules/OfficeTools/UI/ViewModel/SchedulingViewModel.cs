/*
 * View model for a Telerik schedule view that shows shift instances against the measurements of a
 * chosen section. It wraps an ISchedulingViewModelData that owns the schedules, shifts, shift
 * instances and the section tree, and passes them through as properties whose setters are empty,
 * so writes from bindings are ignored. A section choice flows from the SectionSelectionViewModel's
 * SectionChanged event through SetSection into CurrentSection, which rebuilds the resource types
 * from that section's measurements. Commands save through the data object, open grid editors in
 * popups through the window controller, and delete selected appointments one at a time, while
 * IsDirty tracks unsaved changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ALNEVIO.RSProduction.Framework.Data.Model;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using System.Linq.Expressions;
using ALNEVIO.RSProduction.Framework.Services;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Microsoft.Practices.Unity;
using Telerik.Windows.Controls.ScheduleView;
using System.Collections.Specialized;
using ALNEVIO.RSProduction.Modules.OfficeTools.Controllers;
using System.Windows;
using Telerik.Windows.Controls.GridView;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using GalaSoft.MvvmLight.Command;
using ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class SchedulingViewModel : ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelBase
    {
        /// <summary>
        /// Every pass-through getter reads this without a null check, and so does Initialize; only
        /// SaveAll and Delete guard against null.
        /// </summary>
        private ISchedulingViewModelData data;

        /// <summary>
        /// The CurrentSection setter replaces this collection rather than editing it, so it raises
        /// ResourceTypes to make bindings pick up the new instance.
        /// </summary>
        private ObservableCollection<Telerik.Windows.Controls.ResourceType> resourceTypes;

        private ObservableCollection<ShiftInstance> selectedItems = new ObservableCollection<ShiftInstance>();
        public ObservableCollection<ShiftInstance> SelectedItems { get { return selectedItems; } set { selectedItems = value; } }

        private ReadOnlyObservableCollection<Appointment> minimap;
        /// <summary>
        /// Built on first read as a copy of ShiftInstances, so later additions or removals do not
        /// appear until SaveAll clears the cached field and raises this property again.
        /// </summary>
        public ReadOnlyObservableCollection<Appointment> MinimapSchedule 
        {
            get {
                if (minimap == null)
                    minimap = new ReadOnlyObservableCollection<Appointment>(new ObservableCollection<Appointment>(ShiftInstances));
                return minimap;
            }
        }

        public ObservableCollection<ResourceType> EditScheduleTemplateTypes { get; set; }

        /// <summary>
        /// These empty setters exist only so two-way bindings compile; the collections always come
        /// from the data object.
        /// </summary>
        public ObservableCollection<Schedule> Schedules { get { return data.Schedules; } set {  } }
        public ObservableCollection<ShiftInstance> ShiftInstances { get { return data.ShiftInstances; } set {  } }
        public ObservableCollection<ResourceType> ResourceTypes { get { return resourceTypes; } set {  } }
        public Section RootSection { get { return data.RootSection; } set {  } }

        public ObservableCollection<Shift> Shifts { get { return data.Shifts; } set { } }

        DateTime _visibleStartDate;
        public DateTime VisibleStartDate
        {
            get
            {
                return _visibleStartDate;
            }
            set
            {
                _visibleStartDate = value;
                NotifyPropertyChanged(() => VisibleStartDate);
            }
        }
        
        DateTime _visibleEndDate;
        public DateTime VisibleEndDate
        {
            get
            {
                return _visibleEndDate;
            }
            set
            {
                _visibleEndDate = value;
                NotifyPropertyChanged(() => VisibleEndDate);
            }
        }

        DateTime _periodStartDate;
        public DateTime PeriodStartDate
        {
            get
            {
                return _periodStartDate;
            }
            set
            {
                _periodStartDate = value;
                NotifyPropertyChanged(() => PeriodStartDate);
            }
        }

        DateTime _periodEndDate;
        public DateTime PeriodEndDate
        {
            get
            {
                return _periodEndDate;
            }
            set
            {
                _periodEndDate = value;
                NotifyPropertyChanged(() => PeriodEndDate);
            }
        }

        DateTime _selectionStartDate;
        public DateTime SelectionStartDate
        {
            get
            {
                return _selectionStartDate;
            }
            set
            {
                // Equality check skips redundant notifications; the visible and period date
                // setters notify on every assignment.
                if (_selectionStartDate != value)
                {
                    _selectionStartDate = value;
                    NotifyPropertyChanged(() => SelectionStartDate);
                }
            }
        }

        DateTime _selectionEndDate;
        public DateTime SelectionEndDate
        {
            get
            {
                return _selectionEndDate;
            }
            set
            {
                if (_selectionEndDate != value)
                {
                    _selectionEndDate = value;
                    NotifyPropertyChanged(() => SelectionEndDate);
                }
            }
        }

        /// <summary>
        /// Auto-property with no notification of its own; the CurrentSection setter raises it
        /// explicitly after recomputing it.
        /// </summary>
        public bool HasResourcesInSection { get; set; }

        public Schedule CurrentScheduleTemplateCreation { get; set; }

        private Section currentSection;
        public Section CurrentSection
        {
            get { return currentSection; }
            set
            {
                // The value must be non-null, because its Measurements are read immediately.
                currentSection = value;

                // Builds a single "Measurement" resource type holding only this section's own
                // measurements, not those of its subsections.
                ResourceType type = new ResourceType { DisplayName = "Measurement", Name = "Measurement" };
                resourceTypes = new ObservableCollection<ResourceType>();
                resourceTypes.Add(type);
                resourceTypes[0].Resources.AddRange(currentSection.Measurements);
                HasResourcesInSection = false;
                if (currentSection.Measurements.Count > 0)
                    HasResourcesInSection = true;

                NotifyPropertyChanged(() => HasResourcesInSection);
                NotifyPropertyChanged(() => CurrentSection);
                NotifyPropertyChanged(() => ResourceTypes);
            }
        }

        /// <summary>
        /// Takes a Section directly, or any object with an ID that is matched against the section
        /// tree; when no match is found, CurrentSection stays unchanged.
        /// </summary>
        public void SetSection(object section)
        {
            var sec = section as Section;
            if (sec != null)
                CurrentSection = sec;
            else
            {
                var secFound = GetSection(RootSection, section);
                if (secFound != null)
                    CurrentSection = secFound;
            }
        }

        /// <summary>
        /// Depth-first search in preorder, with ID compared late-bound through dynamic. A section
        /// without an RSBaseItem is not matched, but its children are still searched. Example: root
        /// (no item) with child A (ID 5), which has child B (ID 7); searching for 7 checks root,
        /// then A, then B, and returns B.
        /// </summary>
        private Section GetSection(Section sectionToCheck, dynamic section)
        {
            if (sectionToCheck != null && sectionToCheck.RSBaseItem != null)
                if (sectionToCheck.RSBaseItem.ID == section.ID)
                    return sectionToCheck;

            foreach (var sect in sectionToCheck.SubSections)
            {
                var sec = GetSection(sect, section);
                if (sec != null)
                    return sec;
            }
            return null;
        }

        /// <summary>
        /// Collects the measurements of all descendants in preorder, excluding the section's own.
        /// Example: children X (m1, with child Y holding m2) and Z (m3) yield m1, m2, m3.
        /// </summary>
        private ObservableCollection<Measurement> fetchSubSectionMeasurements(Section sec)
        {
            var collectionToReturn = new ObservableCollection<Measurement>();
            foreach (var sect in sec.SubSections)
            {
                collectionToReturn.AddRange(sect.Measurements);
                collectionToReturn.AddRange(fetchSubSectionMeasurements(sect));
            }
            return collectionToReturn;
        }

        private IUnityContainer container;

        private SectionSelectionViewModel sectionSelection;
        public SectionSelectionViewModel SectionSelector { get { return sectionSelection; } }

        private IWindowController windowController;

        #region Constructor
        /// <summary>
        /// Fields are assigned before Initialize runs, because Initialize and the command lambdas
        /// use data, container and windowController.
        /// </summary>
        public SchedulingViewModel(ISchedulingViewModelData Data, IUnityContainer container, IWindowController windowController) : base(container)
        {
            data = Data;
            this.windowController = windowController;
            this.container = container;
            Initialize();
        }
        #endregion Constructor

        #region DataLoad
        private void Initialize()
        {
            //Initialize resourceTypes
            ResourceType type = new ResourceType { DisplayName = "Measurement", Name = "Measurement" };
            resourceTypes = new ObservableCollection<ResourceType>();
            resourceTypes.Add(type);
            resourceTypes.Add(new ResourceType { DisplayName = "SubMeasurement", Name = "SubMeasurement" });

            EditScheduleTemplateTypes = new ObservableCollection<ResourceType>();
            EditScheduleTemplateTypes.Add(
                new ResourceType
                {
                    DisplayName = "ScheduleTemplate",
                    Name = "ScheduleTemplate"
                });
            // The template-editing view gets a single fixed resource so its schedule has one row
            // to place templates in.
            EditScheduleTemplateTypes[0].Resources.Add(
                new Telerik.Windows.Controls.Resource { DisplayName = "Schemamall", ResourceName = "Schemamall", ResourceType = "Schemamall" });


            // Subscribed before any other setup, so every later change to the shared collection
            // updates the dirty state.
            data.ShiftInstances.CollectionChanged += new NotifyCollectionChangedEventHandler(ShiftInstances_CollectionChanged);

            CurrentSection = data.RootSection; // Set to rootsection as default

            CurrentScheduleTemplateCreation = new Schedule();

            Save = new RelayCommand(SaveAll);

            // The editor is resolved with a "dataType" override selecting schedule templates; the
            // popup's close callback raises Schedules so bound lists re-read the collection.
            EditScheduleTemplates = new RelayCommand(() =>
            {
                var scheduleMallEditor = container.Resolve<GridViewModel>(new ParameterOverride("dataType", RSEntityTypes.RSScheduleTemplate));
                windowController.ShowViewPopup(scheduleMallEditor, false, "Schemamallar", () => { NotifyPropertyChanged(() => Schedules); });
            });

            // Same pattern as the template editor, but for shifts, and it re-raises Shifts on
            // close.
            EditShifts = new RelayCommand(() =>
            {
                var shiftEditor = container.Resolve<GridViewModel>(new ParameterOverride("dataType", RSEntityTypes.RSShift));
                windowController.ShowViewPopup(shiftEditor, false, "Shifts", () => { NotifyPropertyChanged(() => Shifts); });
            });

            // Accepts either a RadScheduleView, whose SelectedAppointments are used, or any
            // indexable collection. It walks backwards so deletions that shrink the list do not
            // shift the indices still to be visited; with 3 items it visits 2, 1, 0. The list is
            // cleared afterwards, and any failure is logged under the label "Initialize".
            DeleteRange = new RelayCommand<object>((i) =>
            {
                try
                {
                    
                    if (i is RadScheduleView)
                    {
                        i = ((dynamic)i).SelectedAppointments;
                    }

                    for (int ii = ((dynamic)i).Count - 1; ii >= 0; ii--)
                    {
                        Delete(((dynamic)i)[ii]);
                        IsDirty = true;
                    }
                    ((dynamic)i).Clear();
                }
                catch (Exception ex)
                {
                    container.Resolve<ILog>().UnhandledException(ex, "Initialize");
                }
            });

            // The period runs from 60 days before today to 365 days after, the visible range from
            // 7 days back to one month ahead, and the selection from today to two days ahead.
            var today = DateTime.Now.Date;
            PeriodStartDate = today.AddDays(-60);
            PeriodEndDate = today.AddDays(365);

            SelectionStartDate = today;
            SelectionEndDate = today.AddDays(2);

            VisibleStartDate = today.AddDays(-7);
            VisibleEndDate = today.AddMonths(1);
            // Cleared after setup so the view model starts clean whatever the earlier steps set.
            IsDirty = false;

            // Resolved last and subscribed, so a section change can only arrive once everything
            // above is in place.
            sectionSelection = container.Resolve<SectionSelectionViewModel>();
            sectionSelection.SectionChanged += new EventHandler(sectionSelection_SectionChanged);
        }
        #endregion DataLoad

        #region EventHandler
        void sectionSelection_SectionChanged(object sender, EventArgs e)
        {
            SetSection(SectionSelector.SelectedSection);
        }
        #endregion EventHandler

        #region Events FM, FE, FA, FS
        /// <summary>
        /// Raises ShiftInstances and marks the view model dirty at the first dirty item. It never
        /// clears the flag; only SaveAll does.
        /// </summary>
        public void ShiftInstances_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(() => ShiftInstances);

            foreach (var item in ShiftInstances)
            {
                if (item.IsDirty)
                {
                    IsDirty = true;
                    break;
                }
            }
        }
        #endregion Events

        #region Commands

        public RelayCommand Save { get; set; }
        public RelayCommand EditScheduleTemplates { get; set; }
        public RelayCommand EditShifts { get; set; }
        public RelayCommand<object> DeleteRange { get; set; }
       
        #endregion Commands

        #region SaveDelete
        /// <summary>
        /// Persists through the data object, then drops the cached minimap so its next read copies
        /// the current shift instances, and notifies both collections before clearing IsDirty.
        /// </summary>
        public void SaveAll()
        {
            if (data != null)
                data.SaveAll();
            minimap = null;
            NotifyPropertyChanged(() => ShiftInstances);
            NotifyPropertyChanged(() => MinimapSchedule);
            IsDirty = false;
        }

        /// <summary>
        /// Tells the data object first, then removes the item from ShiftInstances when present;
        /// that removal fires the CollectionChanged handler.
        /// </summary>
        public void Delete(ShiftInstance shiftInstance)
        {
            if (data != null)
                data.Delete(shiftInstance);
            if (ShiftInstances.Contains(shiftInstance))
                ShiftInstances.Remove(shiftInstance);
        }
        #endregion SaveDelete

        #region Properties

        bool _isDirty;
        /// <summary>
        /// Raises a change notification only when the value actually flips, so repeated assignments
        /// such as in DeleteRange's loop notify once.
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (_isDirty != value)
                {
                    _isDirty = value;
                    NotifyPropertyChanged(() => IsDirty);
                }
            }
        }
        #endregion Properties
    }
}
