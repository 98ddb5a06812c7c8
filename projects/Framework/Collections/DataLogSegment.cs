/*
 * Stores one packed block of a DataLog's values together with its ID, time bounds and dimensions,
 * and turns it to and from a text form. ToJson writes labelled fields followed by the blob in
 * base64. FromJson cuts the same fields back out by finding each label and reading up to the next
 * one. Start and End can be set within the assembly, so DataLog can widen them after inserting a
 * value.
 */
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.Utils;
using System;
using System.Text;

namespace ALNEVIO.RSProduction.Framework.Collections
{
	using SerializeHelper = Library.Utils.SerializeHelper;
	public class DataLogSegment
    {
        public Guid ID { get; private set; }

        public DateTime Start { get; internal set; }

        public DateTime End { get; internal set; }

        public string[] Dimensions { get; private set; }
        /// <summary>
        /// Packed values, 16 bytes each, in the layout DataLog writes; ToString reads its length
        /// and ToJson its content.
        /// </summary>
        internal byte[] Blob { get; set; }

        private DataLogSegment(Guid id, DateTime start, DateTime end, string[] dimensions)
        {
            ID = id;
            Start = start;
            End = end;
            Dimensions = dimensions;
        }

        public DataLogSegment(Guid id, DateTime start, DateTime end, string[] dimensions, byte[] blob): this(id, start, end, dimensions)
        {
            Blob = blob;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Library.Utils.SerializeHelper.FormatJSONValue("Id", ID));
            sb.Append(Library.Utils.SerializeHelper.FormatJSONValue("Start", Start));
            sb.Append(Library.Utils.SerializeHelper.FormatJSONValue("End", End));
            sb.Append(Library.Utils.SerializeHelper.FormatJSONValue("Dimensions", string.Join(",", Dimensions)));
            sb.Append(Library.Utils.SerializeHelper.FormatJSONValue("Byte size", Blob.Length));
            return sb.ToString();
        }

        public string ToJson()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            sb.Append(Library.Utils.SerializeHelper.FormatJSONValue("Id", ID));
            sb.Append(Library.Utils.SerializeHelper.FormatJSONValue("IntervalStart", Start));
            sb.Append(Library.Utils.SerializeHelper.FormatJSONValue("IntervalEnd", End));
            sb.Append(Library.Utils.SerializeHelper.FormatJSONValue("Dimensions", string.Join(",", Dimensions)));
            // The blob comes last and the closing brace is the final character, which FromJson
            // relies on to find where the base64 text ends.
            sb.Append("Values:");
            sb.Append(Convert.ToBase64String(Blob));
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// Each field runs from the end of its label to the start of the next label, so the labels
        /// must appear in ToJson's order: Id, IntervalStart, IntervalEnd, Dimensions, Values.
        /// Dimensions are split on commas to match the join in ToJson, so dimension names must not
        /// contain commas.
        /// </summary>
        public static DataLogSegment FromJson(string json)
        {
            int idStartIndex = json.IndexOf("Id:") + "Id:".Length;
            int startStartindex = json.IndexOf("IntervalStart:");
            int endStartindex = json.IndexOf("IntervalStart:") + "IntervalStart:".Length;
            int valuesStartIndex = json.IndexOf("IntervalEnd:");
            int dimStartIndex = json.IndexOf("IntervalEnd:") + "IntervalEnd:".Length;
            int blobStartindex = json.IndexOf("Dimensions:");
            int dimEndIndex = json.IndexOf("Dimensions:") + "Dimensions:".Length;
            int temp = json.IndexOf("Values:");
            int blobEndindex = json.IndexOf("Values:") + "Values:".Length;
            // Length of the base64 text: everything after "Values:" except the last character, the
            // closing brace.
            int end = json.Length - blobEndindex - 1;
            Guid id = Guid.Parse(json.Substring(idStartIndex, startStartindex - idStartIndex));
            DateTime start = DateTime.Parse(json.Substring(endStartindex, valuesStartIndex - endStartindex));
            DateTime stop = DateTime.Parse(json.Substring(dimStartIndex, blobStartindex - dimStartIndex));
            var dims = json.Substring(dimEndIndex, temp - dimEndIndex).Split(new char[] { ',' });
            byte[] arr = Convert.FromBase64String(json.Substring(blobEndindex, end));

            return new DataLogSegment(id, start, stop, dims, arr);
        }

        public string Data
        {
            get
            {
                return "";
            }
        }
    }
}
