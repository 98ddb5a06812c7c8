/*
 * A report item that also records how it differs between two report states. It holds child diff
 * items and removed dimension intervals, and every constructor starts both lists empty.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    [DataContract(IsReference = true)]
    public class DiffReportDataItem : ReportDataItem
    {
        /// <summary>
        /// The lowercase and alternative names are aliases that share the main members' values:
        /// changed equals Updated (2) and Remove equals Deleted (3). Only DifferentAttribute has a
        /// value of its own, 4.
        /// </summary>
        public enum DiffTypes { NoChange = 0, Added = 1, Updated = 2, Deleted = 3, notchanged = NoChange, added = Added, changed = Updated, deleted = Deleted, DifferentAttribute = 4, New = Added, Remove = Deleted, None = NoChange }

        public DiffReportDataItem()
        {
            DiffReportItems = new List<DiffReportDataItem>();
            RemovedDimensionIntervals = new List<DimensionInterval>();
        }

        /// <summary>
        /// Passes the source item and the DeepClone flag to the base constructor, then records the
        /// diff type.
        /// </summary>
        public DiffReportDataItem(ReportDataItem clonedItem, DiffTypes type, bool DeepClone)
            : base(clonedItem, DeepClone)
        {
            DiffType = type;
            DiffReportItems = new List<DiffReportDataItem>();
            RemovedDimensionIntervals = new List<DimensionInterval>();
        }

        /// <summary>
        /// Shorthand for the constructor above with DeepClone set to false.
        /// </summary>
        public DiffReportDataItem(ReportDataItem clonedItem, DiffTypes type): this(clonedItem, type, false)
        {
            
        }

        //Diffproperties
        public DiffTypes DiffType { get; set; }

        public List<DiffReportDataItem> DiffReportItems { get; set; }


        public List<DimensionInterval> RemovedDimensionIntervals
        { get; set; }

    }
}
