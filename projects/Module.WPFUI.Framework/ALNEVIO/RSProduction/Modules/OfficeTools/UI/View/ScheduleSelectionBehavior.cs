/*
 * Changes how clicks select shift appointments in a ScheduleView. A plain click on a shift that
 * belongs to a schedule selects every shift of that schedule and flags the schedule with
 * IsSelected. Ctrl-click toggles single shifts and clears those flags. Anything the override does
 * not handle falls through to the base selection.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel;
using Telerik.Windows.Controls.ScheduleView;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.View
{
    public class ScheduleSelectionBehavior : AppointmentSelectionBehavior
    {
        protected override IEnumerable<IOccurrence> GetSelectedAppointments(AppointmentSelectionState state, IOccurrence target)
        {
            if (target != null && target as ShiftInstance != null)
            {
                // Ctrl-click toggles the target alone and clears the schedule flags of what was
                // selected; the Cast requires every selected appointment to be a ShiftInstance.
                if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                {
                    if (state.CurrentSelectedAppointments.Count() >= 1)
                    {
                        foreach (var item in state.CurrentSelectedAppointments.Cast<ShiftInstance>())
                        {
                            if (item.Schedule != null && item.Schedule.IsSelected)
                            {
                                item.Schedule.IsSelected = false;
                            }
                        }
                    }
                    if (state.CurrentSelectedAppointments.Contains(target))
                    {
                        // The result is sorted by Start; for example, selected shifts at 8:00 and
                        // 14:00 plus a new target at 10:00 give 8:00, 10:00, 14:00.
                        return state.CurrentSelectedAppointments
                            .Where(x => x != target)
                            .OrderBy(x => x.Start);
                    }
                    else
                    {
                        var selected = state.CurrentSelectedAppointments
                            .Where(x => x != target)
                            .ToList();
                        selected.Add(target);
                        return selected.OrderBy(x => x.Start);
                    }
                }
                else if (((ShiftInstance)target).Schedule != null)
                {
                    // With nothing selected yet, the whole schedule of the clicked shift becomes
                    // the selection.
                    if (state.CurrentSelected == null && state.CurrentSelectedAppointments.Count() < 1)
                    {
                        ((ShiftInstance)target).Schedule.IsSelected = true;
                        return ((ShiftInstance)target).Schedule.Shifts;
                    }
                    else if ((state.CurrentSelected as ShiftInstance) != null || state.CurrentSelectedAppointments.Count() > 0)
                    {
                        // Compares against the current item, or failing that the first selected
                        // appointment.
                        ShiftInstance target_itemInstance = (state.CurrentSelected as ShiftInstance) ??
                            state.CurrentSelectedAppointments.FirstOrDefault() as ShiftInstance;

                        // If the reference has no schedule, or shares the target's already flagged
                        // schedule, no branch returns: the flag is cleared and the base selection
                        // applies to the second click.
                        if (target_itemInstance != null && target_itemInstance.Schedule != null)
                        {
                            // A different schedule, or the same one not yet flagged, switches the
                            // selection to all of the target's schedule.
                            if (((ShiftInstance)target).Schedule != target_itemInstance.Schedule)
                            {
                                ((ShiftInstance)target).Schedule.IsSelected = true;
                                return ((ShiftInstance)target).Schedule.Shifts;
                            }
                            else if (((ShiftInstance)target).Schedule.IsSelected == false)
                            {
                                ((ShiftInstance)target).Schedule.IsSelected = true;
                                return ((ShiftInstance)target).Schedule.Shifts;
                            }
                        }
                    }
                    else
                    {
                        ((ShiftInstance)target).Schedule.IsSelected = true;
                        return ((ShiftInstance)target).Schedule.Shifts;
                    }
                    ((ShiftInstance)target).Schedule.IsSelected = false;
                }

            }

            return base.GetSelectedAppointments(state, target);
        }

        /// <summary>
        /// Delegates unchanged to the base behavior.
        /// </summary>
        protected override IOccurrence GetItemToSelect(AppointmentSelectionState state, IOccurrence occurrence)
        {
            return base.GetItemToSelect(state, occurrence);
        }
    }
}
