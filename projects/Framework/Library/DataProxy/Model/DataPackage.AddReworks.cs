/*
 * Flattens dynamically typed rework records into CompressedRework entries appended to the
 * package's Reworks list, keeping only the producing unit and reason IDs instead of the objects
 * themselves.
 */
using System.Collections.Generic;

namespace Library.DataProxy.Model
{
    public partial class DataPackage
    {
        public void AddReworks(List<object> data)
        {
            // Repeated calls append to the existing list instead of replacing it.
            if (Reworks == null)
            {
                Reworks = new List<CompressedRework>();
            }

            foreach (dynamic d in data)
            {
                // Already-compressed items, and records without a producing unit or either
                // timestamp, are skipped; other items missing one of these members throw during
                // runtime binding.
                if (!typeof(CompressedBase).IsAssignableFrom(d.GetType()) && d.ProducingUnit != null && d.TimeStamp != null && d.LastTimeStamp != null)
                {
                    Reworks.Add(new CompressedRework()
                    {
                        ID = d.ID,
                        ProducingUnitID = d.ProducingUnit.ID,
                        TimeStamp = d.TimeStamp,
                        LastTimeStamp = d.LastTimeStamp,
                        Quantity = d.Quantity,
                        ReworkReasonID = d.ReworkReason != null ? d.ReworkReason.ID : null,
                        Comment = d.Comment,
                        AddedBySignal = d.AddedBySignal,
                    });
                }
            }
        }
    }
}
