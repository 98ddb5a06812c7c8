/*
 * Customizes drag and drop on a ScheduleView for shift planning. ConvertDraggedData turns dragged
 * schedules or shifts into occurrences for the view. Drop hands drags that started inside a
 * schedule view to the base behavior. For drags from outside, it builds one new ShiftInstance per
 * destination slot and adds it to the destination collection. Instances made from scheduled shifts
 * in one drop share one new copy of their schedule.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;
using DragDropState = Telerik.Windows.Controls.DragDropState;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    public class DragAndDropScheduleBehavior : ScheduleViewDragDropBehavior
    {
        /// <summary>
        /// Converter for internal Drag and Drop operations
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override IEnumerable<IOccurrence> ConvertDraggedData(object data)
        {
            if (DataObjectHelper.GetDataPresent(data, typeof(Schedule)))
            {
                // Takes the shifts of the first schedule that has any: with Shifts counts of 0 and
                // 3, the second schedule's three are returned, minus any that are not Appointment.
                var schedules = DataObjectHelper.GetData(data, typeof(Schedule)).OfType<Schedule>();
                if (schedules.Count() > 0)
                    foreach (Schedule schedule in schedules)
                    {
                        if (schedule.Shifts != null && schedule.Shifts.Count > 0)
                            return schedule.Shifts.OfType<Appointment>();
                    }
            }
            else if (DataObjectHelper.GetDataPresent(data, typeof(ViewModel.Shift)))
            {
                return DataObjectHelper.GetData(data, typeof(ViewModel.Shift)).OfType<ViewModel.Shift>();                
            }
            // Reached for unrecognised data and when every dragged schedule has null or empty
            // Shifts.
            return base.ConvertDraggedData(data);
        }
        
        /// <summary>
        /// Handles drop events
        /// </summary>
        /// <param name="state">Information about the drag and drop state</param>
        public override void Drop(DragDropState state)
        { 

            // A non-null source collection means the drag started inside a schedule view, so the
            // base behavior handles it.
            if (state.SourceAppointmentsSource != null)
            {
                // RaD events from Shift list
                base.Drop(state);
            }
            else
            {
                // Created by the first slot whose instance has a schedule; later slots join that
                // same copy even when their own schedule differs.
                Schedule newRice = null;

                // New item from scheduling into calendar
                foreach (DragDropSlot slot in state.DestinationSlots)
                {
                    ShiftInstance shiftInstance;

                    // Coming from an existing appt
                    if (slot.Appointment is ShiftInstance) 
                    {
                        shiftInstance = slot.Appointment as ShiftInstance;
                    }
                    // Coming from a new shift ref
                    else if (slot.Appointment is Shift)
                    {
                        // Temporary wrapper so that ShiftBase is read the same way in both cases
                        // below.
                        shiftInstance = new ShiftInstance();
                        shiftInstance.ShiftBase = slot.Appointment as Shift;
                    }
                    else
                    {
                        continue;
                    }

                    var newAppt = new ShiftInstance()
                    {
                        Start = slot.Start,
                        End = slot.End,
                        Subject = shiftInstance.ShiftBase.Name,
                        ShiftBase = shiftInstance.ShiftBase
                    };

                    if (shiftInstance.Schedule != null)
                    {
                        newAppt.Body = shiftInstance.Schedule.Name;

                        if (newRice == null)
                        {
                            newRice = new Schedule(shiftInstance.Schedule);
                            if (shiftInstance.Schedule.RSBaseItem != null)
                            {
                                newRice.Color = shiftInstance.Schedule.RSBaseItem.Color;
                                newRice.Name = shiftInstance.Schedule.RSBaseItem.Name;
                            }
                            // Empties the copy's shift list so it ends up holding only the
                            // instances created by this drop.
                            newRice.Shifts.Clear();
                        }
                        newAppt.Schedule = newRice;
                        newAppt.Schedule.Shifts.Add(newAppt);
                    }

                    
                    // Requires the slot's first resource to be a Resource; the new instance then
                    // goes into the destination collection, which must be an ObservableCollection
                    // of ShiftInstance.
                    newAppt.Resources.Add((Resource)slot.Resources[0]);
                    newAppt.Category = shiftInstance.ShiftBase.BaseCategory;
                    (state.DestinationAppointmentsSource as ObservableCollection<ShiftInstance>).Add(newAppt);

                }
            }
        }

        /// <summary>
        /// The resize overrides only delegate to the base behavior.
        /// </summary>
        public override bool CanStartResize(DragDropState state)
        {
            return base.CanStartResize(state);
        }

        public override bool CanResize(DragDropState state)
        {
            return base.CanResize(state);
        }

        public override void Resize(DragDropState state)
        {
            base.Resize(state);
        }
    }
}
