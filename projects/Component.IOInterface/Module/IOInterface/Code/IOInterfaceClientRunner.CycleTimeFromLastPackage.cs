/*
 * Works out how many seconds have passed since a producing unit's cached last cycle, and compares
 * two object lists by their distinct elements.
 */
using System;
using System.Collections.Generic;

namespace Module.IOInterface.Code
{
    public partial class IOInterfaceClientRunner
    {
        /// <summary>
        /// Calculates the cycle time from the last package that was sent to the server.
        /// </summary>
        private double CalculateCycleTimeFromLastPackage(dynamic producingUnit, IOInterfaceInputTriggerEventArgs eventArgs)
        {
            // If the cache holds nothing for this unit, the minimum date stays and the result is a
            // very large number of seconds.
            var lastTimestamp = DateTime.MinValue;

            var lastObject = lastCycleObjectCache.GetItem(producingUnit.ID);
            if (lastObject != null)
            {
                lastTimestamp = lastObject.LastTimeStamp;
            }

            return (eventArgs.timeStamp - lastTimestamp).TotalSeconds;
        }

        private static bool AreListsEqual(List<object> list1, List<object> list2)
        {
            if (list1 == null || list2 == null)
            {
                return false;
            }

            if (list1.Count != list2.Count)
            {
                return false;
            }

            if (list1.Count == 0 && list2.Count == 0)
            {
                return true;
            }

            // Equal counts were checked above, but the set comparison ignores order and repeats,
            // so [a, a, b] and [a, b, b] count as equal.
            var set1 = new HashSet<object>(list1);
            var set2 = new HashSet<object>(list2);

            return set1.SetEquals(set2);
        }
    }
}
