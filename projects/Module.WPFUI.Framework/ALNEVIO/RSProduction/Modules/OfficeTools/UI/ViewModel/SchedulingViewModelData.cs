/*
 * Loads the scheduling data from the environment's data model into observable wrapper collections
 * and links them into a resource tree under one root section. The wrapped data covers shift types,
 * shift instances, schedule templates and instances, producing units (wrapped as Measurement) and
 * sections. The constructor runs Initialize, which fills every collection before cross-linking
 * shift instances to their shift type, resource and schedule. Delete only queues removals. SaveAll
 * writes the queued removals and new shift instances in one save call, and changed existing ones
 * in a second call, through the injected model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;

using ALNEVIO.RSProduction.Data.Client.Model;

using ALNEVIO.RSProduction.Framework.Data.Model;

using ALNEVIO.RSProduction.Framework.Infrastructure;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Framework.UI.Model;
using ALNEVIO.RSProduction.Framework.UI.ViewModel;

using Microsoft.Practices.Unity;

using Telerik.Windows.Controls;

using ALNEVIO.RSProduction.Utils;
using Telerik.Windows.Controls.ScheduleView;
using Telerik.Windows.Data;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public class SchedulingViewModelData : ISchedulingViewModelData
    {
        private IUnityContainer container;
        private IEnvironment environment;
        private IDataModel _model;
        private IMessenger _messenger;


        /// <summary>
        /// Backing proxies of shift instances passed to Delete; SaveAll appends them to its first
        /// save batch.
        /// </summary>
        private IList<IRSProxyItem> _deletedShifts = new List<IRSProxyItem>();

        private ObservableCollection<Measurement> _measurements = new ObservableCollection<Measurement>();
        private ObservableCollection<Schedule> _scheduleInstances = new ObservableCollection<Schedule>();
        private ObservableCollection<Schedule> _scheduleTemplates = new ObservableCollection<Schedule>();
        /// <summary>
        /// Synthetic root built by Initialize with no RSBaseItem. It holds top-level sections,
        /// measurements without a section, and shift instances that have neither a producing unit
        /// nor a section.
        /// </summary>
        private Section _sections = new Section();
        private ObservableCollection<ShiftInstance> _shiftInstances = new ObservableCollection<ShiftInstance>();
        private ObservableCollection<Shift> _shifts = new ObservableCollection<Shift>();

        /// <summary>
        /// Initialize runs last because it reads through environment.Model, so the environment must
        /// already be assigned; SaveAll writes through the model passed here instead.
        /// </summary>
        public SchedulingViewModelData(IUnityContainer container, IEnvironment environment, IDataModel model, IMessenger messenger)
        {
            this.container = (UnityContainer)container;
            this.environment = environment;
            this._model = model;
            this._messenger = messenger;
            Initialize();
        }

        public ObservableCollection<Measurement> Measurements
        {
            get
            {
                return _measurements;
            }
            set
            { }
        }

        public Section RootSection
        {
            get { return _sections; }
            set { }
        }

        /// <summary>
        /// Holds wrappers of RSScheduleInstance items; Initialize also searches it when linking
        /// loaded shift instances to their schedule.
        /// </summary>
        public ObservableCollection<Schedule> ScheduleInstances
        {
            get
            {
                return _scheduleInstances;
            }
            set
            {
                _scheduleInstances = value;
            }
        }

        /// <summary>
        /// Despite the name, this exposes the RSScheduleTemplate wrappers.
        /// </summary>
        public ObservableCollection<Schedule> Schedules
        {
            get
            {
                return _scheduleTemplates;
            }
            set
            {
                _scheduleTemplates = value;
            }
        }

        /// <summary>
        /// SaveAll iterates this property, so a collection assigned here is the one that gets
        /// persisted.
        /// </summary>
        public ObservableCollection<ShiftInstance> ShiftInstances
        {
            get
            {
                return _shiftInstances;
            }
            set
            {
                _shiftInstances = value;
            }
        }

        public ObservableCollection<Shift> Shifts
        {
            get
            {
                return _shifts;
            }
            set
            {
                _shifts = value;
            }
        }

        /// <summary>
        /// A shift whose RSBaseItem is null is ignored entirely. Otherwise the backing item is
        /// disabled rather than removed, queued for SaveAll, and detached from its schedule; the
        /// wrapper stays in ShiftInstances.
        /// </summary>
        public void Delete(ShiftInstance shift)
        {
            if (shift.RSBaseItem != null)
            {
                shift.RSBaseItem.Disabled = true;
                _deletedShifts.Add(shift.RSBaseItem);
                if (shift.Schedule != null && shift.Schedule.Shifts.Contains(shift))
                {
                    shift.Schedule.Shifts.Remove(shift);
                }
            }
        }

        /// <summary>
        /// Splits work into two batches: newly created proxies plus deleted ones, and existing
        /// proxies that changed. Shifts without resources or a ShiftBase are skipped and keep their
        /// IsDirty flag. Any run that does not throw returns true.
        /// </summary>
        public bool SaveAll()
        {
            List<IRSProxyItem> items = new List<IRSProxyItem>();
            List<IRSProxyItem> saveItems = new List<IRSProxyItem>();

            foreach (ShiftInstance shift in ShiftInstances)
            {
                if ((shift.Resources.Count > 0) && (shift.ShiftBase != null))
                {
                    // Dynamic, so Section, ProducingUnit and SetSingleReference on the proxy
                    // resolve at run time.
                    dynamic obj2 = shift.RSBaseItem;

                    // A shift never saved gets a new RSShiftInstance proxy; storing it back in
                    // RSBaseItem later makes the next SaveAll take the update branch instead.
                    if (obj2 == null)
                    {
                        obj2 = _model.CreateNew(RSEntityTypes.RSShiftInstance);
                        items.Add(obj2);

                        if (shift.Schedule != null)
                        {
                            // The schedule proxy is created only once, so later new shifts of the
                            // same schedule in this loop reuse it and reference the same schedule
                            // instance.
                            if (shift.Schedule.RSBaseItem == null)
                            {
                                shift.Schedule.RSBaseItem = _model.CreateNew(RSEntityTypes.RSScheduleInstance);
                                items.Add(shift.Schedule.RSBaseItem);
                                shift.Schedule.RSBaseItem.Color = shift.Schedule.Color;
                                shift.Schedule.RSBaseItem.Name = shift.Schedule.Name;
                            }
                            obj2.SetSingleReference(shift.Schedule.RSBaseItem, "Schedule");
                        }

                        // After the general copy, Start and End are written to IntervalStart and
                        // IntervalEnd and the shift type reference is set explicitly.
                        TypeHelper.CopyProperties(shift, obj2);

                        TypeHelper.SetProperty(obj2, "IntervalStart", shift.Start);
                        TypeHelper.SetProperty(obj2, "IntervalEnd", shift.End);
                        obj2.SetSingleReference(shift.ShiftBase.RSBaseItem, "ShiftType");

                        shift.RSBaseItem = obj2;
                    }
                    else if (shift.IsDirty)
                    {
                        // Same mapping as for new shifts, but the existing proxy goes to the
                        // second batch.
                        TypeHelper.CopyProperties(shift, obj2);

                        TypeHelper.SetProperty(obj2, "IntervalStart", shift.Start);
                        TypeHelper.SetProperty(obj2, "IntervalEnd", shift.End);
                        obj2.SetSingleReference(shift.ShiftBase.RSBaseItem, "ShiftType");

                        saveItems.Add(obj2);
                    }

                    // Only the first resource counts. A new shift that is not dirty keeps whatever
                    // the copy set and skips this reassignment. Edits made here to a proxy already
                    // in a batch are still saved, because Save runs after the loop.
                    if (shift.IsDirty)
                    {
                        IResource resource = shift.Resources.FirstOrDefault();
                        if (resource is Section)
                        {
                            Section section = resource as Section;
                            if (section.RSBaseItem != null)
                            {
                                // Membership in the section's ShiftInstances reflects the
                                // placement found at load. A shift missing from it was moved, so
                                // the proxy is pointed at the new section and its producing unit
                                // is cleared.
                                if (!section.ShiftInstances.Contains(shift))
                                {
                                    obj2.Section = section.RSBaseItem;
                                    obj2.ProducingUnit = null;
                                }
                            }
                            else if (!section.ShiftInstances.Contains(shift))
                            {
                                obj2.Section = null;
                                obj2.ProducingUnit = null;
                            }
                        }
                        else if (resource is Measurement)
                        {
                            Measurement measurement = resource as Measurement;
                            if (measurement.RSBaseItem != null)
                            {
                                // Moving to a producing unit sets only ProducingUnit and leaves
                                // the proxy's Section untouched.
                                if (!measurement.SingleShifts.Contains(shift))
                                {
                                    obj2.ProducingUnit = measurement.RSBaseItem;
                                }
                            }
                        }
                    }
                    // Cleared for every processed shift, including ones saved only as new.
                    shift.IsDirty = false;
                }
            }

            items.AddRange(_deletedShifts);

            // Each batch is saved only if non-empty, so a run with no changes makes no Save call.
            if (items.Count > 0)
            {
                _model.Save(items);
            }
            if (saveItems.Count > 0)
            {
                _model.Save(saveItems);
            }

            return true;
        }

        /// <summary>
        /// Scans the whole list for sections whose ParentSection ID equals Parent's. Called once
        /// per section, it builds the full tree. For example, with A (no parent), B (parent A) and
        /// C (parent B), A is attached to the root, AddChildren(A) attaches B and AddChildren(B)
        /// attaches C.
        /// </summary>
        private void AddChildren(Section Parent, List<Section> list)
        {
            foreach (Section child in list)
            {
                if (child.RSBaseItem.ParentSection != null)
                {
                    if (child.RSBaseItem.ParentSection.ID == Parent.RSBaseItem.ID)
                    {
                        Parent.SubSections.Add(child);
                        child.Parent = Parent;
                    }
                }
            }
        }

        /// <summary>
        /// Loads every collection first, because the linking loops below look items up by ID in
        /// them.
        /// </summary>
        private void Initialize()
        {
            _deletedShifts = new List<IRSProxyItem>();

            _shifts = new ObservableCollection<Shift>();

            environment.Model.GetItems(RSEntityTypes.RSShift, true).ToList().ForEach(i => _shifts.Add(new Shift(i)));

            _shiftInstances = new ObservableCollection<ShiftInstance>();
            // Keeps instances ending after the point two months before RSDateTime.Now, plus any
            // lacking a producing unit or a section regardless of age. One that ended three months
            // ago with both set is dropped.
            var lstShftInstances = environment.Model.GetItems(RSEntityTypes.RSShiftInstance, true).Where((dynamic x) => x.IntervalEnd > RSDateTime.Now.AddMonths(-2) || x.ProducingUnit == null || x.Section == null).ToList();

            foreach (var i in lstShftInstances)
            {
                _shiftInstances.Add(new ShiftInstance(i));
            }

            _scheduleTemplates = new ObservableCollection<Schedule>();
            environment.Model.GetItems(RSEntityTypes.RSScheduleTemplate, true).ToList().ForEach(i => _scheduleTemplates.Add(new Schedule(i)));
            _scheduleInstances = new ObservableCollection<Schedule>();
            environment.Model.GetItems(RSEntityTypes.RSScheduleInstance, true).ToList().ForEach(i => _scheduleInstances.Add(new Schedule(i)));

            _measurements = new ObservableCollection<Measurement>();
            environment.Model.GetItems(RSEntityTypes.RSProducingUnit, true).ToList().ForEach(i => _measurements.Add(new Measurement(i)));

            List<Section> sectionList = new List<Section>();
            environment.Model.GetItems(RSEntityTypes.RSSection, true).ToList().ForEach(i => sectionList.Add(new Section(i)));

            // Localized display name for the root, with the given text as fallback.
            string section = environment.GetLocalString("OT_SCHEDULE_MAIN_SECTION_TEXT", "Datumurval");

            // A fresh GUID is generated on each load, and RSBaseItem stays null, which SaveAll
            // reads as the root.
            _sections = new Section() { Name = section, DisplayName = section, GUID = Guid.NewGuid() };


            // Only instances with a shift type are linked; ShiftBase becomes the Shift with the
            // matching ID, or null when none matches.
            foreach (ShiftInstance shiftIns in _shiftInstances)
            {
                if (shiftIns.RSBaseItem != null && shiftIns.RSBaseItem.ShiftType != null)
                {
                    var items = _shifts.Where(shift => shift.RSBaseItem.ID == shiftIns.RSBaseItem.ShiftType.ID);
                    if (items != null)
                    {
                        shiftIns.ShiftBase = items.FirstOrDefault();

                        var prodUnit = shiftIns.RSBaseItem.ProducingUnit;
                        if (prodUnit != null || shiftIns.RSBaseItem.Section != null)
                        {
                            // A producing unit takes precedence over a section. If no loaded
                            // wrapper matches the ID, the shift gets no resource.
                            if (prodUnit != null)
                            {
                                Measurement measPoint = _measurements.Where(mp => mp.RSBaseItem.ID == shiftIns.RSBaseItem.ProducingUnit.ID).FirstOrDefault();
                                if (measPoint != null)
                                {
                                    shiftIns.Resources.Add(measPoint);
                                    measPoint.SingleShifts.Add(shiftIns);
                                }
                            }
                            else
                            {
                                if (shiftIns.RSBaseItem.Section != null)
                                {
                                    var secList = sectionList.Where(sec => sec.RSBaseItem.ID == shiftIns.RSBaseItem.Section.ID);
                                    Section sec = secList.FirstOrDefault();

                                    if (sec != null)
                                    {
                                        sec.ShiftInstances.Add(shiftIns);
                                        shiftIns.Resources.Add(sec);
                                    }
                                }
                            }

                            // Shifts placed on a unit or section look for their schedule only
                            // among schedule instances.
                            if (shiftIns.RSBaseItem.Schedule != null)
                            {
                                Schedule sl = _scheduleInstances.Where(schedule => schedule.RSBaseItem.ID == shiftIns.RSBaseItem.Schedule.ID).FirstOrDefault();
                                if (sl != null)
                                {
                                    sl.Shifts.Add(shiftIns);
                                    shiftIns.Schedule = sl;
                                }
                            }
                        }
                        else
                        {
                            // Unplaced shifts look in the templates first. Only when the schedule
                            // is not a template is the shift put on the root section and searched
                            // for among schedule instances.
                            if (shiftIns.RSBaseItem.Schedule != null)
                            {
                                var scheduleId = shiftIns.RSBaseItem.Schedule.ID;
                                Schedule scheduleInsta = _scheduleTemplates.Where(schedule => schedule.RSBaseItem.ID == scheduleId).FirstOrDefault();

                                if (scheduleInsta == null)
                                {
                                    scheduleInsta = _scheduleInstances.Where(schedule => schedule.RSBaseItem.ID == scheduleId).FirstOrDefault();
                                    _sections.ShiftInstances.Add(shiftIns);
                                    shiftIns.Resources.Add(_sections);
                                }

                                if (scheduleInsta != null)
                                {
                                    scheduleInsta.Shifts.Add(shiftIns);
                                    shiftIns.Schedule = scheduleInsta;
                                }
                            }
                            else
                            {
                                _sections.ShiftInstances.Add(shiftIns);
                                shiftIns.Resources.Add(_sections);
                            }
                        }
                        // Marks freshly linked shifts as unchanged so SaveAll does not rewrite
                        // them.
                        shiftIns.IsDirty = false;
                    }
                }
            }

            // Each measurement goes under its own section if that section was loaded, under the
            // root if it has none, and nowhere if its section is missing.
            foreach (Measurement mp in _measurements)
            {
                if (mp.RSBaseItem != null)
                {
                    if (mp.RSBaseItem.Section != null)
                    {
                        var secList = sectionList.Where(sec => sec.RSBaseItem.ID == mp.RSBaseItem.Section.ID);
                        Section sec = secList.FirstOrDefault();

                        if (sec != null)
                        {
                            sec.Measurements.Add(mp);
                        }
                    }
                    else
                    {
                        _sections.Measurements.Add(mp);
                    }
                }
            }

            // Sections without a parent hang from the root; AddChildren then runs for every
            // section so deeper levels get attached too.
            foreach (Section sec in sectionList)
            {
                if (sec.RSBaseItem.ParentSection == null)
                {
                    _sections.SubSections.Add(sec);
                    sec.Parent = _sections;
                }
                AddChildren(sec, sectionList);
            }
        }
    }
}
