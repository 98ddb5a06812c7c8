/*
 * Converts loosely typed records into CompressedScrap entries appended to Scraps, skipping items
 * that already derive from CompressedBase or lack a producing unit or either timestamp.
 */
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Library.DataProxy.Model
{
  public partial class DataPackage
  {
    public void AddScraps(List<object> data)
    {
      // Created only when absent, so repeated calls append to existing entries.
      if (Scraps == null) Scraps = new List<CompressedScrap>();
      foreach (dynamic d in data)
      {
        // Members are bound at runtime, so an item lacking any accessed member throws rather than
        // being skipped.
        if (!typeof(CompressedBase).IsAssignableFrom(d.GetType()) &&
          d.ProducingUnit != null &&
          d.TimeStamp != null &&
          d.LastTimeStamp != null)
        {
          Scraps.Add(new CompressedScrap()
          {
            ID = d.ID,
            ProducingUnitID = d.ProducingUnit.ID,
            TimeStamp = d.TimeStamp,
            LastTimeStamp = d.LastTimeStamp,
            Quantity = d.Quantity,
            ScrapReasonID = d.ScrapReason == null ? null : (Guid?)d.ScrapReason.ID,
            Comment = d.Comment,
            AddedBySignal = d.AddedBySignal
          });
        }
      }
    }
  }
}
