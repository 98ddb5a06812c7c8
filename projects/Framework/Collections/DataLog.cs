/*
 * Keeps a time series of timestamped doubles under one lock. New values go into a fixed-size
 * current array kept in time order; each time the array fills, it is packed into a DataLogSegment
 * and the array starts over under a fresh ID. A value older than the current array is inserted
 * into a stored segment by unpacking its bytes, inserting the value in order and repacking. Reads
 * merge the current array with the overlapping segments, sort by time and cut the range out with
 * the FindIndex binary search. Segments can also be added, replaced or removed from JSON text, and
 * GetSegments hands out the stored ones plus a snapshot of the current array.
 */
using ALNEVIO.RSProduction.Framework.Infrastructure;
using Library.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ALNEVIO.RSProduction.Framework.Collections
{
	using SerializeHelper = Library.Utils.SerializeHelper;
	public class DataLog
    {
        private const int _timeStampByteSize = sizeof(Int64);
        private const int _valueByteSize = sizeof(double);
        /// <summary>
        /// One packed record is 8 + 8 = 16 bytes, so value i starts at byte i * 16 and its double
        /// at byte i * 16 + 8.
        /// </summary>
        private const int _dataValueByteSize = _timeStampByteSize + _valueByteSize;
		/// <summary>
		/// Number of values that fills the current array and starts a new segment; it is also the
		/// length of _values, so the array never has to grow.
		/// </summary>
		private int _defaultSegmentSize = 10000;
		private string[] _dimensions;
        /// <summary>
        /// Values not yet packed into a segment; only the first _count slots are live, and slots
        /// past that keep whatever an earlier batch or UpdateLatest left there.
        /// </summary>
        private DataLogValue[] _values;
        /// <summary>
        /// ID of the current batch; CreateSegment gives it to the segment made from the array, and
        /// InitCurrentLog replaces it.
        /// </summary>
        private Guid _id;
        private int _count;
        private List<DataLogSegment> _segments = new List<DataLogSegment>();
        /// <summary>
        /// Monitor locks are re-entrant, so UpdateSegment can call RemoveSegment and AddSegment
        /// while already holding this lock.
        /// </summary>
        private readonly object _lock = new object();

		public string[] Dimensions
		{
			get
			{
				lock (_lock)
				{
					return _dimensions;
				}
			}
		}

		/// <summary>
		/// numberOfSamplesPerSegment sets both the array length and the rollover count;
		/// InitCurrentLog gives the first batch its ID and a count of zero.
		/// </summary>
		public DataLog(string[] dimensions, int numberOfSamplesPerSegment)
        {
			_dimensions = dimensions;
            _defaultSegmentSize = numberOfSamplesPerSegment;
            _values = new DataLogValue[numberOfSamplesPerSegment];
            InitCurrentLog();
        }


        public void AddValue(DateTime time, double value)
        {
            AddValue(new DataLogValue(time, value));
        }

        public void AddValue(DataLogValue value)
        {
			lock (_lock)
			{
				// Values no older than the first current value go into the current array in time
				// order; older values go into the stored segment whose range holds their time, or
				// the nearest one.
				if (_count == 0 || _segments.Count == 0 || _values[0].Time <= value.Time)
				{
					// Insertion step that shifts later values one slot right until the new time
					// fits. Example with 10, 20, 30 and a new 25: 30 moves to slot 3, 20 stays,
					// and 25 lands in slot 2. A value with an equal time goes after the existing
					// ones.
					int n = _count;
					for (; n > 0 && _values[n - 1].Time > value.Time; n--)
					{
						_values[n] = _values[n - 1];
					}
					_values[n] = value;
					_count++;
					// The count can reach at most _defaultSegmentSize here. When it does (with a
					// size of 3, after the third value), the batch is packed under the current ID
					// and the array restarts with a new ID and a count of zero.
					if (_count % _defaultSegmentSize == 0)
					{
						_segments.Add(CreateSegment());
						InitCurrentLog();
					}
				}
				else
				{
					// Choice order: the segment whose range holds the time, else the one ending
					// latest before it, else the one starting earliest.
					DataLogSegment segment = _segments.FirstOrDefault(x => x.Start <= value.Time && value.Time <= x.End) //skulle ikke returnere null siden vi allerede er før current
						?? _segments.Where(x => x.End < value.Time).OrderBy(x => x.End).LastOrDefault()
						?? _segments.OrderBy(x => x.Start).First();
					// The segment's bytes are unpacked into a list and the value is inserted at
					// the position FindIndex gives. The segment's bounds and bytes are then
					// rebuilt from that list, and its ID stays the same.
					List<DataLogValue> l = new List<DataLogValue>();
					byte[] d = Decompress(segment.Blob);
					l.AddRange(FromByteArray(d));
					int i = FindIndex(l, value.Time);
					if (i <0)
					{
						l.Insert(0, value);
					}
					l.Insert(i, value);
					segment.Start = l.First().Time;
					segment.End = l.Last().Time;
					segment.Blob = Compress(ToByteArray(l.ToArray(), l.Count));
				}
			}
		}

		/// <summary>
		/// Gathers every current value plus all values of segments whose range overlaps (start,
		/// end) with strict bounds, so a segment that only touches one end is not read. The result
		/// is sorted by time and one run is copied out of it.
		/// </summary>
		public IEnumerable<DataLogValue> GetValues(DateTime start, DateTime end)
        {
			lock (_lock)
			{
                List<DataLogValue> values = new List<DataLogValue>();
                for (int i = 0; i < _count; i++)
                {
                    values.Add(_values[i]);
                }

				foreach (var seg in _segments.Where(x => x.Start < end && x.End > start).OrderBy(x => x.Start))
				{
					byte[] d = Decompress(seg.Blob);
					values.AddRange(FromByteArray(d));
				}

				values = values.OrderBy(x => x.Time).ToList();

				// The run starts at FindIndex(start) and is widened backwards over values that
				// share that timestamp. A start past all values gives Count and an empty list
				// gives -1; both end in an empty array.
				int startIndex = FindIndex(values, start);
                if (startIndex >= 0 && startIndex < values.Count)
                {
                    for (; startIndex > 0 && values[startIndex].Time == values[startIndex - 1].Time; startIndex--)
                    {
                        //Henter ut underliggende verdi som skal være med på refreshen
                    }
					// The end index is widened forward over equal timestamps and then moved one
					// past, so the value at FindIndex(end) is included. Example: with 10, 20, 30,
					// 40, a start of 15 and an end of 35, the start index is 1 and the end index
					// goes from 2 to 3, so 20 and 30 are returned.
					int endIndex = FindIndex(values, end);
                    for (; endIndex < values.Count - 1 && values[endIndex].Time == values[endIndex + 1].Time; endIndex++)
                    {
                        //Henter ut underliggende verdi som skal være med på refreshen
                    }
                    if (endIndex < values.Count) endIndex++;
                    int length = endIndex - startIndex;
                    if (length > 0)
                    {
                        DataLogValue[] returnvalues = new DataLogValue[length];
                        values.CopyTo(startIndex, returnvalues, 0, length);
                        return returnvalues;
                    }
                }
                return new DataLogValue[] { };
            }
		}

		public void UpdateLatest(DataLogValue value)
		{
			// Replaces the slot after the last counted value under the lock and without
			// raising the count.
			lock (_lock)
			{
				_values[_count] = value;
			}
		}

		public byte[] Compress(byte[] bytes)
		{
			return bytes;
		}

		public byte[] Decompress(byte[] source)
		{
			return source;
		}

		/// <summary>
		/// Packs only the live values of the current array, passed through Compress; stored
		/// segments are not included.
		/// </summary>
		public byte[] Serialize()
		{
			return Compress(ToByteArray());
		}

		/// <summary>
		/// Time of the first current value, or default(DateTime) when the array is empty; stored
		/// segments don't count.
		/// </summary>
		public DateTime IntervalStart 
		{
			get
			{
				lock(_lock)
				{
					if (_count == 0) return default(DateTime);
					return _values[0].Time;
				}
			}
		}

		/// <summary>
		/// The current array is kept in time order, so this is the latest time among the current
		/// values.
		/// </summary>
		public DateTime IntervalEnd 
		{
            get
            {
				lock(_lock)
				{
					if (_count == 0) return default(DateTime);
					return _values[_count - 1].Time;
				}
            }
        }

		/// <summary>
		/// This ID becomes the ID of the segment the batch is packed into, or of the snapshot
		/// GetSegments makes of it.
		/// </summary>
		public Guid CurrentID
		{
			get
			{
				lock(_lock)
				{
					return _id;
				}
			}
		}

        /// <summary>
        /// Lists the ID, the bounds and count of the current array, and the number of stored
        /// segments as FormatJSONValue pairs.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Library.Utils.SerializeHelper.FormatJSONValue("Id", _id));
            sb.Append(Library.Utils.SerializeHelper.FormatJSONValue("IntervalStart", IntervalStart));
            sb.Append(Library.Utils.SerializeHelper.FormatJSONValue("IntervalEnd", IntervalEnd));
            sb.Append(Library.Utils.SerializeHelper.FormatJSONValue("Dimensions", string.Join(",", _dimensions)));
            sb.Append(Library.Utils.SerializeHelper.FormatJSONValue("Current number of values", _count));
            sb.Append(Library.Utils.SerializeHelper.FormatJSONValue("Current number of segments", _segments.Count));
            return sb.ToString();
        }

        /// <summary>
        /// Hands the callback the slot after the last counted value (see GetLatest), and the
        /// callback runs while the lock is held.
        /// </summary>
        public void UpdateLatest(Action<DataLogValue> update)
        {
            lock (_lock)
            {
                var latest = GetLatest();
                update(latest);
            }
        }

        /// <summary>
        /// Parses the text with DataLogSegment.FromJson and appends the result without checking for
        /// an existing ID or sorting; readers filter and sort by range themselves.
        /// </summary>
        public void AddSegment(string value)
        {
            lock (_lock)
            {
                var segment = DataLogSegment.FromJson(value);
                _segments.Add(segment);
            }
        }

        /// <summary>
        /// Remove-then-add under one lock, so the new segment goes to the end of the list; an
        /// unknown ID just adds it.
        /// </summary>
        public void UpdateSegment(Guid id, string value)
        {
            lock(_lock)
            {
				RemoveSegment(id);
				AddSegment(value);
			}
        }

        /// <summary>
        /// Removes only the first segment with the ID; a missing ID does nothing.
        /// </summary>
        public void RemoveSegment(Guid id)
        {
            lock(_lock)
            {
				var segmentToDelete = _segments.FirstOrDefault(x => x.ID == id);
				if (segmentToDelete != null)
				{
					_segments.Remove(segmentToDelete);
				}
			}
        }

        /// <summary>
        /// Returns a new list, so callers can change it without touching _segments, though the
        /// segment objects themselves are shared. When current values exist, a snapshot of them
        /// under the current ID replaces any stored segment with that ID and goes last.
        /// </summary>
        public IEnumerable<DataLogSegment> GetSegments()
        {
            lock(_lock)
            {
				List<DataLogSegment> segments = new List<DataLogSegment>(_segments);
				if (_count > 0)
				{
					DataLogSegment currentSegment = CreateSegment();
					DataLogSegment test = segments.FirstOrDefault(x => x.ID == currentSegment.ID);
					if (test != null)
					{
						segments.Remove(test);
					}
					segments.Add(currentSegment);
				}
				return segments;
			}
		}


		/// <summary>
		/// True when a stored segment's range, or the span of the current array, overlaps (start,
		/// end) with strict bounds.
		/// </summary>
		internal bool HasValues(DateTime start, DateTime end)
        {
			return _segments.Any(x => x.Start < end && x.End > start) || (_count > 0 && _values[0].Time < end && _values[_count-1].Time > start);
		}

		private int FindIndex(IList<DataLogValue> list, DateTime date)
		{
			return FindIndex(list, 0, list.Count, date);
		}

		/// <summary>
		/// Binary search over a time-sorted list within [start, end). It returns -1 for an empty
		/// list and 0 for a one-item list whatever the date. Otherwise it returns the index of an
		/// equal time, or mid when the date lies strictly between mid and a neighbour. It gives 0
		/// once the search reaches the first item and end once it runs past the last. Example with
		/// 10, 20, 30, 40: 25 gives 2, 15 gives 1, 5 gives 0 and 45 gives 4.
		/// </summary>
		private int FindIndex(IList<DataLogValue> list, int start, int end, DateTime date)
        {
            if(end == 0)
            {
                return -1;
            }
            if (end == 1)
            {
                return 0;
            }
            if (start == end)
            {
                return end;
            }
            var mid = start + (end - start) / 2;
            if (list[mid].Time == date)
                return mid;
            if (mid < end - 1 && list[mid].Time < date && date < list[mid + 1].Time)
                return mid;
            if (mid > 0 && list[mid - 1].Time < date && date < list[mid].Time)
                return mid;
            if (mid == 0)
                return 0;
            if (list[mid].Time > date)
                return FindIndex(list, start, mid, date);
            if (mid == end -1)
                return end;
            return FindIndex(list, mid, end, date);
        }

		/// <summary>
		/// True when the value at FindIndex(start) lies within [start, end], or when FindIndex(end)
		/// lands past FindIndex(start).
		/// </summary>
		internal bool IntersectsList(IList<DataLogValue> lst, DateTime start, DateTime end)
        {
			int startIndex = FindIndex(lst, start);
			if (startIndex >= 0 && startIndex < lst.Count && lst[startIndex].Time >= start && lst[startIndex].Time <= end)
			{
                return true;
			}
            int endIndex = FindIndex(lst, end);
			int length = endIndex - startIndex;
			if (length > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Reads the slot after the last counted value, the slot that UpdateLatest(DataLogValue)
		/// writes.
		/// </summary>
		private DataLogValue GetLatest()
        {
            return _values[_count];
        }

		/// <summary>
		/// Starts a new batch with a fresh ID; only the count is reset, and the array contents stay
		/// in place.
		/// </summary>
		private void InitCurrentLog()
        {
            _id = Guid.NewGuid();
            _count = 0;
        }

        /// <summary>
        /// Snapshot of the current array as a segment: the current ID, the first and last current
        /// times, the shared dimensions array and the packed bytes.
        /// </summary>
        private DataLogSegment CreateSegment()
        {
            return new DataLogSegment(_id, IntervalStart, IntervalEnd, _dimensions, Serialize());
        }

        private byte[] ToByteArray()
        {
            return ToByteArray(_values, _count);
        }

        /// <summary>
        /// Writes count records of 16 bytes each: the time, turned into UTC and stored with
        /// ToBinary, followed by the double. Three values give a 48-byte array.
        /// </summary>
        private byte[] ToByteArray(DataLogValue[] values, int count)
        {
            byte[] bytes = new byte[count * _dataValueByteSize];
            for (int i = 0; i < count; i++)
            {
                var v = values[i];
                var time = v.Time;
                time = time.ToUniversalTime();
                var timeBytes = SerializeHelper.GetBytes(time.ToBinary());
                timeBytes.CopyTo(bytes, i * _dataValueByteSize);
                var valueBytes = SerializeHelper.GetBytes(v.Value);
                valueBytes.CopyTo(bytes, (i * _dataValueByteSize) + _timeStampByteSize);
            }
            return bytes;
        }

        /// <summary>
        /// Reads one value per 16 bytes, treats the stored time as UTC and turns it into local
        /// time, reversing ToByteArray's conversion.
        /// </summary>
        private DataLogValue[] FromByteArray(byte[] bytes)
        {
            DataLogValue[] values = new DataLogValue[bytes.Length / _dataValueByteSize];
            int index = 0;
            for (int i = 0; i < bytes.Length; i += _dataValueByteSize)
            {
                var time = BitConverter.ToInt64(bytes, i);
                double value = BitConverter.ToDouble(bytes, i + _timeStampByteSize);
                var timev = DateTime.FromBinary(time);
                timev = DateTime.SpecifyKind(timev, DateTimeKind.Utc);
                timev = timev.ToLocalTime();
                values[index] = new DataLogValue(timev, value);
                index++;
            }
            return values;
        }
    }
}
