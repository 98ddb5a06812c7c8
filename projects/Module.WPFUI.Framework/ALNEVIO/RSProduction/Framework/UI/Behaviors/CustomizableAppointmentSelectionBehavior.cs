/*
 * Extends ScheduleView appointment selection so a caller can watch each computed selection: the
 * base class picks the occurrences, and the optional AppointmentsSelectedAction receives that same
 * sequence before it is returned unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;
namespace ALNEVIO.RSProduction.Framework.UI.Behaviors
{
    public class CustomizableAppointmentSelectionBehavior : AppointmentSelectionBehavior
    {
        public Action<object> AppointmentsSelectedAction { get; set; }

        protected override IEnumerable<IOccurrence> GetSelectedAppointments(AppointmentSelectionState state, IOccurrence target)
        {
            IEnumerable<IOccurrence> selectedOccurrences = base.GetSelectedAppointments(state, target);

            if (this.AppointmentsSelectedAction != null)
            {
                // The action receives the enumerable itself, typed as object, so the receiver must
                // cast it back.
                this.AppointmentsSelectedAction(selectedOccurrences);
            }
            return selectedOccurrences;
        }
    }
}
