/*
 * Groups a producing unit's past shift instances into runs of consecutive shifts of the same type,
 * newest first. Shifts from the model are kept only if they started before now and belong to the
 * given unit, then sorted by start descending and bucketed under a run index.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.Collections.Generic;
using System.Linq;
using System;
using DataRepositoryShared;
using System.Dynamic;
using System.Linq.Expressions;

namespace ALNEVIO.RSProduction.Framework.Model
{
    public partial class DataExtractor : IDataExtractor
    {
        public Dictionary<int, List<object>> GetConsecutiveShifts(dynamic ProducingUnit, IDataModel Model)
        {
            var model = Model;
            var shifts = model.GetItems(RSEntityTypes.RSShiftInstance, true).ToList();
            var orderedList = shifts.Cast<dynamic>().Where(a => a.IntervalStart != null && a.IntervalStart < DateTime.Now && a.ProducingUnit == ProducingUnit)
                .OrderByDescending(a => a.IntervalStart);

            dynamic type = null;
            int consecCount = 0;

            var result = new Dictionary<int, List<dynamic>>();
            foreach (var e in orderedList)
            {
                if (type == null)
                {
                    type = e.ShiftType;
                }
                else
                {
                    if (type != e.ShiftType)
                    {
                        // The run index grows whenever the type changes, so key 0 is the latest
                        // run; types A,A,B,A newest-first give keys 0,0,1,2.
                        consecCount++;
                        type = e.ShiftType;
                    }
                }

                if (result.ContainsKey(consecCount))
                    result[consecCount].Add(e);
                else
                {
                    result.Add(consecCount, new List<dynamic>());
                    result[consecCount].Add(e);
                }

            }
            // Empty when no shift qualifies.
            return result;
        }
    }
}
