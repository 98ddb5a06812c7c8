using Telerik.Windows.Controls.ScheduleView;

namespace Library.GUIControls.Model
{
    /// <summary>
    /// An item dragged onto a schedule, to be planned there: it shows the item's caption, keeps
    /// the dragged row in ConvertItem for the drop handler, and the schedule gives it its own
    /// template.
    /// </summary>
    public class RSPlanningOperationAppointment : RSIntervalAppointment
    {
        public override IAppointment Copy()
        {
            var appointment = new RSPlanningOperationAppointment();
            appointment.CopyFrom(this);
            return appointment;
        }
    }
}
