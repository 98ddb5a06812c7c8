/*
 * Turns a list of dynamic shift records into CompressedShiftInstance entries appended to this
 * package's Shifts list, skipping records that are already CompressedBase objects or that lack a
 * producing unit or interval bounds.
 */
using System.Collections.Generic;
using ProtoBuf;
using System.ComponentModel.DataAnnotations;
using ALNEVIO.RSProduction.Utils;
using System.ServiceModel;
using Library.DataProxy;

#pragma warning disable 1591 // Disable missing XML comment warnings

namespace Library.DataProxy.Model
{
    public partial class DataPackage
    {
        public void AddShifts(List<dynamic> data)
        {
            // Creating the list only when it is missing means repeated calls add to the existing
            // entries instead of replacing them.
            if (this.Shifts == null)
            {
                this.Shifts = new List<CompressedShiftInstance>();
            }
            foreach (var dyn in data)
            {
                var basedyntype = typeof(CompressedBase).IsAssignableFrom(dyn.GetType());
                // The && short-circuits, so ProducingUnit and the interval bounds are never read
                // from CompressedBase items.
                var filter = !basedyntype && dyn.ProducingUnit != null && dyn.IntervalStart != null && dyn.IntervalEnd != null;
                if (filter)
                {
                    // Missing shift type, team or weekday become null IDs, while CycleData and
                    // ProductionStopData become "" when the property is absent or null.
                    this.Shifts.Add(new CompressedShiftInstance()
                    {
                        ID = dyn.ID,
                        ProducingUnitID = dyn.ProducingUnit.ID,
                        IntervalStart = dyn.IntervalStart,
                        IntervalEnd = dyn.IntervalEnd,
                        ShiftID = dyn.ShiftType == null ? null : dyn.ShiftType.ID,
                        ShiftTeamID = dyn.ShiftTeam == null ? null : dyn.ShiftTeam.ID,
                        WeekdayID = dyn.Weekday == null ? null : dyn.Weekday.ID,
                        CycleData = TypeHelper.PropertyExists(dyn, "CycleData") ? dyn.CycleData ?? "" : "",
                        ProductionStopData= TypeHelper.PropertyExists(dyn, "ProductionStopData") ? dyn.ProductionStopData ?? "" : ""
                });
                }
            }
        }
    }
}
