/*
 * Edits a schedule template, which is a Schedule holding shift instances, and saves it through the
 * data model. The constructor loads every shift type, then Initialize wraps the given item or a
 * fresh Schedule, tags each loaded shift with one resource and moves its times 1001 years forward,
 * and wires the three commands. Saving creates the template item on first use and copies the
 * schedule's properties onto it. It then moves the tagged shifts back by the same offset to write
 * their intervals, moves them forward again, and saves new and deleted shift items in one batch
 * with the template.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls.ScheduleView;
using Telerik.Windows.Controls.GridView;
using System.Windows;
using Microsoft.Practices.Unity;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Utils;
using GalaSoft.MvvmLight.Command;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    /// <summary>
    /// View model for creating and editing schedule templates and their shifts.
    /// </summary>
    public class CreateScheduleTemplateViewModel : ALNEVIO.RSProduction.Framework.UI.ViewModel.ViewModelBase, IDetailsViewModel
    {
        #region Private members
        private ObservableCollection<Shift> shifts;
        private IUnityContainer _container;
        private IEnvironment _environment;
        private IDataModel _model;
        /// <summary>
        /// Shift items marked disabled by Delete wait here until the next save adds them to its
        /// batch and clears the list.
        /// </summary>
        private List<IRSProxyItem> _deletedShifts = new List<IRSProxyItem>();
        /// <summary>
        /// True until the first save creates the template item, so later saves update that same
        /// item instead of creating another.
        /// </summary>
        private bool isNew;
        #endregion
        /// <summary>
        /// Initializes a new instance of the CreateScheduleTemplateViewModel class.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="environment"></param>
        /// <param name="model"></param>
        public CreateScheduleTemplateViewModel(IUnityContainer container,IRSProxyItem item,bool newItem,IRSProxyItem parentItem,RSReferenceInfo parentReference, IEnvironment environment, IDataModel model) : base(container)

        {
            // The cast throws InvalidCastException if the container is any IUnityContainer other
            // than UnityContainer.
            _container = (UnityContainer)container;
            _environment = environment;
            _model = model;
            isNew = newItem;

            // Shift types must be loaded before Initialize, because HookupShiftTypes matches the
            // existing shifts against this list.
            shifts = new ObservableCollection<Shift>();
            //Query for all the data
            _environment.Model.GetItems(RSEntityTypes.RSShift, true).ToList().ForEach(i => shifts.Add(new Shift(i)));
            // When newItem is true the item argument is ignored and an empty Schedule is built.
            if (!newItem)
            {
                Initialize(item);
            }
            else
            {
                Initialize(null);
            }
        }
        private void Initialize(dynamic schedule)
        {
            // One resource type with one resource is built. Shifts carrying that resource are the
            // only ones the save loop writes back.
            EditScheduleTemplateTypes = new ObservableCollection<ResourceType>();
            EditScheduleTemplateTypes.Add(new ResourceType{DisplayName = "ScheduleTemplate",Name = "ScheduleTemplate"});
            EditScheduleTemplateTypes[0].Resources.Add(new Resource(){DisplayName = "Schemamall", ResourceName = "Schemamall", ResourceType = "Schemamall"});

            if (schedule != null)
            {
                CurrentScheduleTemplateCreation = new Schedule(schedule as IRSProxyItem);
                CurrentScheduleTemplateCreation.AddShiftsFromBaseItem();
                CurrentScheduleTemplateCreation.HookupShiftTypes(shifts);
                // Each shift is moved forward 1001 years, so a start of 2020-01-06 08:00 shows as
                // 3021-01-06 08:00. SaveCurrentScheduleTemplateCreation subtracts the same amount
                // before storing the interval and adds it back afterwards.
                foreach (var shift in CurrentScheduleTemplateCreation.Shifts)
                {
                    (shift as AppointmentBase).Start = (shift as AppointmentBase).Start.AddYears(1001);
                    (shift as AppointmentBase).End = (shift as AppointmentBase).End.AddYears(1001);
                    (shift as AppointmentBase).Resources.Add(EditScheduleTemplateTypes[0].Resources[0]);
                }
            }
            else
            {
                CurrentScheduleTemplateCreation = new Schedule();
            }
            // Deletions queued against an earlier template are dropped when the view model
            // initializes.
            _deletedShifts = new List<IRSProxyItem>();
            Save = new RelayCommand(SaveCurrentScheduleTemplateCreation);
            SaveAndClose = new RelayCommand(SaveAndCloseAction);
            Close = new RelayCommand(CloseAction);
        }

        /// <summary>
        /// Save runs to completion before Close. If saving throws, Close is never reached and the
        /// window stays open.
        /// </summary>
        private void SaveAndCloseAction()
        {
            Save.Execute(null);
            Close.Execute(null);
        }

        private void CloseAction()
        {
            // With no popup service set, closing does nothing.
            if (PopupService != null)
            {
                PopupService.CloseWindow();
            }
        }
        #region Properties


        public ObservableCollection<ResourceType> EditScheduleTemplateTypes { get; set; }
 
        #region Public Properties
        /// <summary>
        /// Reads and writes go straight to the current schedule's Shifts collection, so replacing
        /// it here replaces it on the schedule.
        /// </summary>
        public ObservableCollection<ShiftInstance> ShiftInstances
        {
            get
            {
                return CurrentScheduleTemplateCreation.Shifts;
            }
            set
            {
                CurrentScheduleTemplateCreation.Shifts = value;
            }
        }
        public Schedule CurrentScheduleTemplateCreation { get; set; }
        /// <summary>
        /// The setter discards its value, so a binding cannot replace the list of shift types.
        /// </summary>
        public ObservableCollection<Shift> Shifts
        {
            get
            {
                return shifts;
            }
            set
            {
            }
        }
        #endregion Public Properties
        #endregion Properties

        #region Public Methods

        public void SaveCurrentScheduleTemplateCreation()
        {
            List<IRSProxyItem> items = new List<IRSProxyItem>();
            dynamic scheduleTemplate = null;
            if (isNew)
            {
                // Only the first save creates the template item. It is added to the batch so that
                // it is saved together with its new shifts.
                scheduleTemplate = _model.CreateNew(RSEntityTypes.RSScheduleTemplate);
                items.Add(scheduleTemplate);
                CurrentScheduleTemplateCreation.RSBaseItem = scheduleTemplate;
                isNew = false;
            }
            else
            {
                scheduleTemplate = CurrentScheduleTemplateCreation.RSBaseItem;
            }
            // Schedule properties are copied onto the template item on every save, whether it is
            // new or existing.
            TypeHelper.CopyProperties(typeof(Schedule),CurrentScheduleTemplateCreation, scheduleTemplate);
            var resource = EditScheduleTemplateTypes[0].Resources[0];
            foreach (ShiftInstance shift in ShiftInstances)
            {
                // Shifts without the template resource are skipped entirely: they are neither
                // saved nor have their times shifted.
                if ((shift as AppointmentBase).Resources.Contains(resource))
                {
                    (shift as AppointmentBase).Start = (shift as AppointmentBase).Start.AddYears(-1001);
                    (shift as AppointmentBase).End = (shift as AppointmentBase).End.AddYears(-1001);
                    var shiftItem = shift.RSBaseItem;
                    bool changed = false;
                    // A shift with no stored item gets a new one, linked to the template and its
                    // shift type and added to the batch. Setting changed keeps it from also being
                    // saved on its own below.
                    if (shiftItem == null)
                    {
                        shiftItem = _model.CreateNew(RSEntityTypes.RSShiftInstance);
                        shiftItem.Schedule = scheduleTemplate;
                        shiftItem.ShiftType = shift.ShiftBase.RSBaseItem;
                        items.Add(shiftItem);
                        shift.RSBaseItem = shiftItem;
                        changed = true;
                    }
                    
                    // The interval is set after the property copy, so it always holds the
                    // de-offset times, e.g. 3021 back to 2020.
                    TypeHelper.CopyProperties(typeof(ShiftInstance), shift,shiftItem);
                    shiftItem.IntervalStart = ((AppointmentBase)shift).Start;
                    shiftItem.IntervalEnd = ((AppointmentBase)shift).End;
                    (shift as AppointmentBase).Start = (shift as AppointmentBase).Start.AddYears(1001);
                    (shift as AppointmentBase).End = (shift as AppointmentBase).End.AddYears(1001);
                    // Existing shift items are saved one by one right away, before the batch that
                    // holds the template, new shifts and deletions.
                    if (!changed)
                    {
                        _environment.Model.Save(shiftItem);
                    }
                }
            }
            // Deleted shifts are only flagged Disabled, so saving them stores that flag rather
            // than removing them.
            items.AddRange(_deletedShifts);
            _environment.Model.Save(items);
            _deletedShifts.Clear();
            items.Clear();
        }

        /// <summary>
        /// A shift that was never saved has no item and needs no change. A shift deleted twice is
        /// queued only once.
        /// </summary>
        public void Delete(ShiftInstance shift)
        {
            if (shift.RSBaseItem != null)
            {
                shift.RSBaseItem.Disabled = true;
                if (!_deletedShifts.Contains(shift.RSBaseItem))
                {
                    _deletedShifts.Add(shift.RSBaseItem);
                }
            }

        }
        #endregion

        #region IDetailsViewModel
        /// <summary>
        /// Caption, Items and References always return null here.
        /// </summary>
        public string Caption
        {
            get { return null; }
        }

        public RelayCommand Close
        {
            get;
            set;
        }

        public RelayCommand Save
        {
            get;
            set;
        }

        public RelayCommand SaveAndClose
        {
            get;
            set;
        }

        /// <summary>
        /// CurrentItem, NewItem and CurrentPart are plain stored values that this class never reads
        /// or sets.
        /// </summary>
        public IRSProxyItem CurrentItem
        {
            get;
            set;
        }

        public ObservableCollection<IRSProxyItem> Items
        {
            get { return null; }
        }

        public bool NewItem
        {
            get;
            set;
        }

        public ObservableCollection<IViewModelBase> References
        {
            get { return null; }
        }

        public IRSProxyItem CurrentPart
        {
            get;
            set;
        }

        #endregion


    }
}
