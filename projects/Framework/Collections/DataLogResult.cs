/*
 * Holds the result of one query: the values of a series together with either its dimensions and a
 * hash, or its tags. Each constructor sets one of these groups and leaves the other at its
 * default.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ALNEVIO.RSProduction.Framework.Collections
{
	public class DataLogResult
    {
		/// <summary>
		/// Values is left null.
		/// </summary>
		public DataLogResult(string[] dimensions, long hash) : this(dimensions, hash, null)
        {

        }

        public DataLogResult(string[] dimensions, long hash, IEnumerable<DataLogValue> values)
        {
            Dimensions = dimensions;
            Values = values;
            Hash = hash;
        }

        /// <summary>
        /// Tag-based result: Dimensions stays null and Hash stays zero.
        /// </summary>
        public DataLogResult(IReadOnlyDictionary<string, string> tags, IEnumerable<DataLogValue> values)
        {
            Tags = tags;
            Values = values;
        }

        [DataMember]
        public long Hash { get; }

        [DataMember]
        public IEnumerable<DataLogValue> Values { get; }

        [DataMember]
        public string[] Dimensions { get; }

        [DataMember]
        public IReadOnlyDictionary<string, string> Tags { get; private set; }

        /// <summary>
        /// The series' name, compared with a power source's watt series by the power calculator;
        /// none of the constructors sets it.
        /// </summary>
        [DataMember]
        public string Name { get; private set; }
    }

}
