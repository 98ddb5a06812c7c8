/*
 * Holds a non-empty range of comparable values, rejecting any start that is not below its end, and
 * tests two ranges for overlap.
 */
using System;

namespace ALNEVIO.RSProduction.Framework.Collections
{
	public struct Interval<T> where T : IComparable<T>
    {
        public T Start;
        public T End;

        public Interval(T start, T end) : this()
        {
            if (start.CompareTo(end) >= 0)
                throw new ArgumentException("the start value of the interval must be smaller than the end value. null interval are not allowed");
            Start = start;
            End = end;
        }

        public bool OverlapsWith(Interval<T> other)
        {
            // Bounds are exclusive: [1, 3] and [3, 5] share only 3, so 3 > 3 fails and they don't
            // overlap.
            return Start.CompareTo(other.End) < 0 && End.CompareTo(other.Start) > 0;
        }

        public override string ToString()
        {
            return String.Format("[{0}, {1}]", Start.ToString(), End.ToString());
        }
    }
}
