/*
 * Contract for scheduling data: observable collections of measurements, shifts, shift instances
 * and schedules, plus a root section, with SaveAll reporting its outcome as a bool.
 */
using System.Collections.ObjectModel;

namespace ALNEVIO.RSProduction.Modules.OfficeTools.UI.ViewModel
{
    public interface ISchedulingViewModelData
    {
        ObservableCollection<Measurement> Measurements { get; set; }
        ObservableCollection<Shift> Shifts { get; set; }
        ObservableCollection<ShiftInstance> ShiftInstances { get; set; }
        ObservableCollection<Schedule> Schedules { get; set; }
        /// <summary>
        /// Uses the same Schedule type as Schedules.
        /// </summary>
        ObservableCollection<Schedule> ScheduleInstances { get; set; }
        Section RootSection { get; set; }
        bool SaveAll();
        void Delete(ShiftInstance shift);
    }
}
