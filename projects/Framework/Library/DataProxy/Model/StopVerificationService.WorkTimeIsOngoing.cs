/*
 * Reports whether a production event starts inside any work-time interval of the unit, where an
 * interval with no end counts as still running.
 */
using Library.Utils;
using Library.Logic;
using System.Collections.Generic;
using System.Linq;
using Utils = Library.Utils;

using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Framework.Data.Model;


namespace Library.DataProxy.Model
{
	public partial class StopVerificationService
	{
		private static bool WorkTimeIsOngoing(ProductionEvent ev, dynamic unit)
		{
			// Start is inclusive and end exclusive, so an interval from 8:00 to 10:00 covers an
			// event starting at 9:00 but not one starting at 10:00.
			return ((IEnumerable<dynamic>)(RSReferenceCollectionBase)unit.ProducingUnitWorkTime).Any(x => 
				(x.IntervalStart <= ev.StartTime) 
				&& ((x.IntervalEnd == null) 
				|| x.IntervalEnd > ev.StartTime));
		}
	}
}
