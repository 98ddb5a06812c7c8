/*
 * Counts producing-unit cycles that start within the item's interval and multiplies that count by
 * units per cycle, reading the item's members through dynamic binding.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework.Data.Actions
{
    public class ProducedUnitsPropertyAction : IPropertyAction
    {
        public object Invoke(IRSProxyItem item)
        {
            DateTime intervalStart = ((dynamic)item).IntervalStart;
            DateTime intervalEnd = ((dynamic)item).IntervalEnd;
            var pp = ((dynamic)item).PulseProductionData;
            if (pp != null)
            {
                var packUnit = pp.ProducingUnit;
                if (packUnit != null)
                {
                    // The range is half-open, so a cycle starting exactly at IntervalEnd is not
                    // counted. For example, 3 counted cycles at 4 units each give 12.
                    int cycles = ((IEnumerable<dynamic>)packUnit.ProducingUnitCycle).Count(x => x.IntervalStart >= intervalStart && x.IntervalStart < intervalEnd);

                    return pp.UnitsPerCycle * cycles;
                }
            }
            // Returns zero if the pulse data or its producing unit is null.
            return 0;
        }
    }
}
