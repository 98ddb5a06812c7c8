/*
 * Turns dynamic break records into CompressedShiftBreak entries and appends them to Breaks,
 * creating the list on first use.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using System.Reflection;

namespace Library.DataProxy.Model
{
    public partial class DataPackage
    {
        public void AddBreaks(List<dynamic> data)
        {
            // Existing entries are kept, and duplicate records from repeated calls are appended
            // again.
            if (this.Breaks == null)
            {
                this.Breaks = new List<CompressedShiftBreak>();
            }

            foreach (dynamic b in data)
            {
                // Skips items that are already CompressedBase types, and items missing a producing
                // unit, start or end.
                if (!typeof(CompressedBase).IsAssignableFrom(b.GetType()) && b.ProducingUnit != null && b.IntervalStart != null && b.IntervalEnd != null)
                {
                    this.Breaks.Add(new CompressedShiftBreak() { ID = (Guid)b.ID, ProducingUnitID = (Guid)b.ProducingUnit.ID, IntervalStart = (DateTime)b.IntervalStart, IntervalEnd = (DateTime?)b.IntervalEnd });
                }
            }

        }

    }
}
