/*
 * Groups a producing unit's past shift instances into runs of the same shift type, in ascending
 * start order. Shifts are queried newest first and then reversed. Each run gets the next integer
 * key, starting from zero, and runs longer than MaxConsecutive are split across further keys.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;

using System;
using System.Collections.Generic;
using System.Linq;

namespace ALNEVIO.RSProduction.Framework.Model
{
    public partial class DataExtractor:IDataExtractor
    {
        /// <summary>
        /// Method to extract consecutive shifts in reverse
        /// </summary>
        public Dictionary<int, List<dynamic>> GetConsecutiveShiftsReverse(dynamic ProducingUnit, IDataModel Model, int MaxConsecutive = 5)
        {

            // Only shifts that start before now and belong to the unit are kept; if none match,
            // the result is an empty dictionary.
            var shiftinst = (from a in Model.GetItems(DataRepositoryShared.RSEntityTypes.RSShiftInstance, true).ToList().Cast<dynamic>()
                             where a.IntervalStart != null && a.IntervalStart < DateTime.Now && a.ProducingUnit == ProducingUnit
                             orderby a.IntervalStart descending
                             select a).ToList();

            Dictionary<int, List<dynamic>> consdict = new Dictionary<int, List<dynamic>>();

            dynamic currtype = null;
            Int32 count = 0;

            // Reversing the descending query walks the shifts oldest first.
            foreach (var a in shiftinst.ToList<dynamic>().Reverse<dynamic>())
            {
                if (currtype == null)
                    currtype = a.ShiftType;
                else if (currtype != a.ShiftType)
                {
                    // A change of type starts a new run key, so the types A, A, B give {0:[A,A],
                    // 1:[B]}.
                    count++;
                    currtype = a.ShiftType;
                }
                if (consdict.ContainsKey(count) && consdict[count].Count < MaxConsecutive)
                {
                    consdict[count].Add(a);
                }
                else if (consdict.ContainsKey(count))
                {
                    // A full run spills over to the next key, so with MaxConsecutive 2 the types
                    // A, A, A give {0:[A,A], 1:[A]}.
                    count++;
                    consdict.Add(count, new List<dynamic>());
                    consdict[count].Add(a);

                }
                else
                {
                    consdict.Add(count, new List<dynamic>());
                    consdict[count].Add(a);
                }
            }

            return consdict;
        }
    }
}
