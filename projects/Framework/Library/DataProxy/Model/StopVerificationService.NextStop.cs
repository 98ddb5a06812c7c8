/*
 * Picks, for a production event, the earliest enabled categorized stop of a unit that begins
 * strictly after the event's start time.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Net.Http;
using System.Collections;
using Common.Interfaces;
using Newtonsoft.Json;

namespace Library.DataProxy.Model
{
    public partial class StopVerificationService
    {

     private static object GetNextStop(ProductionEvent ev, dynamic unit)
        {
            // The cast lets LINQ run over dynamic stops. Stops with no IntervalStart or marked
            // Disabled are dropped and the rest sorted ascending. The event's own item is skipped,
            // and null is returned when nothing later remains.
            return ((IEnumerable<dynamic>)(RSReferenceCollectionBase)unit.CategorizedStops)
                .Where(x => x.IntervalStart != null && !x.Disabled)
                .OrderBy(x => x.IntervalStart)
                .FirstOrDefault(x => x != ev.Item && x.IntervalStart != null && x.IntervalStart > ev.StartTime);
        }

    }
}
