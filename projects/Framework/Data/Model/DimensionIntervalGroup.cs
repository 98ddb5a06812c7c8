/*
 * Groups a list of dimension intervals so they can be handled as one proxy item and calculated
 * together. StartTime and EndTime are computed on each read from the current Intervals list, as
 * the earliest start and the latest end. The IRSProxyItem members return fixed values, and their
 * setters throw away what they are given. Calculate walks every interval, pairs each interval's
 * time span with each producing unit linked to it, and stores the OEE result built from all those
 * pairs in OEEData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using DataRepositoryShared;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Utils.Time;
using System.ComponentModel.DataAnnotations;


namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public class DimensionIntervalGroup : RSProxyItem, IRSProxyItem, INotifyPropertyChanged
    {


        /// <summary>
        /// StartTime, EndTime and Calculate read this list fresh on every call, so adding or
        /// removing intervals takes effect at once.
        /// </summary>
        public List<DimensionInterval> Intervals = new List<DimensionInterval>();

        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public DateTime LastModifiedDate { get; } = DateTime.Now;

        public DimensionIntervalGroup()
        {
            this.ID = Guid.NewGuid();
        }

        /// <summary>
        /// Always reads Guid.Empty, and the setter discards whatever it is given.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(AutoGenerateField = false)]
        public Guid CreateScript
        {
            get
            {
                return Guid.Empty;
            }
            set
            {

            }
        }
       
        public IPythonHost Python { get; set; }
        public RSOEEDataItem OEEData { get; set; }
        /// <summary>
        /// Sorts on every read to find the earliest StartTime; with no intervals it yields
        /// default(DateTime), which is DateTime.MinValue.
        /// </summary>
        public DateTime StartTime {
            get
            {
                return Intervals.OrderBy(x => x.StartTime).Select(x => x.StartTime).FirstOrDefault();
            }

        }
        /// <summary>
        /// Latest EndTime across all intervals, so intervals 08:00–10:00 and 09:00–12:00 give
        /// 12:00; an empty list gives DateTime.MinValue.
        /// </summary>
        public DateTime EndTime
        {
            get
            {
                return Intervals.OrderByDescending(x => x.EndTime).Select(x => x.EndTime).FirstOrDefault();
            }
        }
        public IDataModel Model { get; set; }

        #region IRSProxyItem
        /// <summary>
        /// Members in this region meet IRSProxyItem with fixed values: getters return constants or
        /// empty collections, and setters and methods do nothing with their input.
        /// </summary>
        public string Caption => "DimensionIntervalGroup";

        public RSMetaEntity MetaEntity { get { return null; } set { } }
        public System.Collections.Generic.Dictionary<System.Guid, RSMetaEntity> MetaEntities { get { return null; } set { } }

        public string Icon => "";

        public string SearchString => "";

        public Guid ID { get { return Guid.Empty; } set { } }

        public Guid EntityTypeID { get { return RSEntityTypes.RSDimensionInterval; } set { } }

        public Guid BaseTypeID { get { return Guid.Empty; } set { } }

        /// <summary>
        /// Each read builds a new empty list, so anything added to the returned list is not kept.
        /// </summary>
        public Library.DataRepositoryShared.Syncronization.ThreadsafeChangeBaseList Changes { get { return new Library.DataRepositoryShared.Syncronization.ThreadsafeChangeBaseList(); } set { } }

        public bool IsNew { get { return false; } set { } }

        public bool Disabled { get { return false; } set { } }

        public Guid DataSource { get { return Guid.Empty; } set { } }

        public bool Initialized { get { return true; } set { } }

        public void SetSingleReference(IRSProxyItem newItem, string propertyName)
        {
           
        }

        public object CalculateValue(string id, System.Type type)
        {
            return null;
        }

        public IEnumerable<RSReferenceInfo> GetSingleReferences()
        {
            return new List<RSReferenceInfo>();
        }

        public IEnumerable<RSReferenceInfo> GetReferences()
        {
            return new List<RSReferenceInfo>();
        }

        public void RegisterChangeHandler(RSReferenceCollectionBase refCollection)
        {
            
        }

        public string GetExpressionQuery(string exprPropertyName)
        {
            return "";
        }

        public void SetExpressionQuery(string exprPropertyName, string exprString)
        {

        }

        public void RaisePropertyChanged(string propertyName)
        {
            
        }

        public void UpdateWithChanges(DataRepositoryShared.Syncronization.ChangeBase change)
        {
           
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void UpdateReference(RSMetaField reference, IRSProxyItem valueChanged, ReferenceChangeMode changeType, bool UpdateValueChangedReferences, bool AddChangeItem, bool RaisePropertyChanged, bool EndPointChange = false)
        {
            
        }

        public void UpdateReference(RSMetaField reference, List<IRSProxyItem> valueChangedList, ReferenceChangeMode changeType, bool UpdateValueChangedReferences, bool AddChangeItem, bool RaisePropertyChanged, bool EndPointChange = false)
        {
            
        }


        #endregion

        /// <summary>
        /// Calculate all dimensions in the intervals
        /// </summary>
        public void Calculate()
        {
            // Flattens the group into one ProductionDataInterval per producing unit per interval;
            // intervals linked to 3 and 1 units give 4 entries, and an interval with no units adds
            // none.
            List<ProductionDataInterval> dataIntervals = new List<ProductionDataInterval>();


            foreach (var interval in Intervals)
            {
                // GetEntities resolves the stored IDs through the interval's own Model, so every
                // interval must have Model set before Calculate runs.
                dataIntervals.AddRange(interval.GetEntities(DataRepositoryShared.RSEntityTypes.RSProducingUnit).Select(producingUnit => new ProductionDataInterval()
                {
                    IntervalStart = interval.StartTime,
                    IntervalEnd = interval.EndTime,
                    ProducingUnit = producingUnit
                }).ToList());
            }

            // Replaces any earlier OEEData with a result computed over all entries together; an
            // empty group passes an empty list.
            OEEData = RSOEEDataItem.GetRSOEEDataItem(dataIntervals, false);
        }




        public IEnumerable<RSReferenceInfo> GetReferenceCollections()
        {
            return new List<RSReferenceInfo>();
        }
    }
}
