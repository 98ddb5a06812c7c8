using ALNEVIO.Academics.DataRepository.RSR.Model;
using ALNEVIO.Common.Utils;
using ALNEVIO.RSProduction.DataAccessLayer.Services;
using ALNEVIO.RSProduction.Framework.Data.DataAccessLayer;
using ALNEVIO.RSProduction.Framework.Data.Exceptions;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Data.Model.Annotations;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Net.Http;
using System.Collections;
using Common.Interfaces;
using Newtonsoft.Json;
using ALNEVIO.Academics.DataRepository.RSR.Model.Custom;
using ALNEVIO.RSProduction.DataAccessLayer.Model;
using ALNEVIO.RSProduction.DataAccessLayer.Constants;

namespace Library.DataProxy.Model
{
    public class StopVerificationService
    {

     /// <summary>
     /// Returns the earliest enabled stop starting after the event, excluding the event's own item,
     /// or null when none qualifies.
     /// </summary>
     private static object GetNextStop(ProductionEvent ev, dynamic unit)
        {
            // Members bind at run time, so a unit lacking CategorizedStops throws. Sorting before
            // FirstOrDefault makes the match the earliest one.
            return ((IEnumerable<dynamic>)(RSReferenceCollectionBase)unit.CategorizedStops)
                .Where(x => x.IntervalStart != null && !x.Disabled)
                .OrderBy(x => x.IntervalStart)
                .FirstOrDefault(x => x != ev.Item && x.IntervalStart != null && x.IntervalStart > ev.StartTime);
        }

    }
}
