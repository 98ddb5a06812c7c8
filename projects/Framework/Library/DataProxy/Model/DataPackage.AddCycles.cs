/*
 * Converts a list of loosely typed cycle records into CompressedCycle entries appended to this
 * package's Cycles list, reading their members dynamically at runtime.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Library.DataProxy.Model
{
    public partial class DataPackage
    {
        #region methods

        public void AddCycles(List<object> data)
        {
            // Cycles is created only when absent, so repeated calls append to the same list
            // instead of replacing it.
            if (Cycles == null)
            {
                Cycles = new List<CompressedCycle>();
            }
            foreach (dynamic b in data)
            {
                // Items already of a CompressedBase type, or lacking a producing unit or either
                // timestamp, are skipped silently; an item without one of these members throws at
                // runtime.
                if (!typeof(CompressedBase).IsAssignableFrom(b.GetType()) && b.ProducingUnit != null && b.TimeStamp != null && b.LastTimeStamp != null)
                {
                    var result = new CompressedCycle
                    {
                        ID = b.ID,
                        ProducingUnitID = b.ProducingUnit.ID,
                        TimeStamp = b.TimeStamp,
                        LastTimeStamp = b.LastTimeStamp,
                        Quantity = b.Quantity,
                        MaxCycleTime = b.MaxCycleTime,
                        MinCycleTime = b.MinCycleTime

                    };
                    Cycles.Add(result);
                }
            }
        }

        #endregion
    }
}
