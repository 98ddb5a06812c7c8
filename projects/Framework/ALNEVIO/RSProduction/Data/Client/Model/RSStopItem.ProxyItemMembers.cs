/*
 * RSStopItem satisfies the IRSProxyItem contract so that a computed stop can stand where
 * repository proxy items are expected. Most interface members return fixed values, fresh empty
 * objects or nothing, and setters drop what they receive. CreateStop builds a stop by copying
 * interval data and settings onto a new instance. CompareTo orders stops by start time. The static
 * caches and flags declared here belong to the type, so every RSStopItem in the process shares
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq.Expressions;
using DataRepositoryShared.Syncronization;
using Library.DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Data.Model;
using System.ComponentModel.DataAnnotations;
using DataRepositoryShared;
using ALNEVIO.RSProduction.Utils;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public partial class RSStopItem : IRSProxyItem, INotifyPropertyChanged, IComparable<RSStopItem>
    {
        /// <summary>
        /// Being static, these int-keyed dictionaries hold one set of entries for the whole process
        /// rather than one per stop.
        /// </summary>
        private static Dictionary<int, object> stopReasonCache = new Dictionary<int, object>();
        private static Dictionary<int, object> stationCache = new Dictionary<int, object>();

        /// <summary>
        /// Copies the interval bounds, thresholds, categories and shifts onto a new stop; only
        /// HasBreak and HasScheduleRaw are read from the interval itself, while the span comes from
        /// intervalStart and intervalEnd.
        /// </summary>
        private static RSStopItem CreateStop(
            dynamic producingUnit,
            PreparedIntervalDataItem interval,
            DateTime intervalStart,
            DateTime intervalEnd,
            bool hasSchedule,
            bool isOngoing,
            double longestCycleTime,
            double shortestStopToDisplay,
            double productionStopThreshold,
            object category,
            object miscCategory,
            List<object> currentShifts)
        {
            var stop = new RSStopItem();

            // producingUnit is dynamic, so Model is looked up at run time, and a unit without that
            // member throws a RuntimeBinderException here.
            stop.Model = producingUnit.Model;
            stop.IntervalStart = intervalStart;
            stop.IntervalEnd = intervalEnd;
            stop.HasSchedule = hasSchedule;
            stop.LongestCycleTime = longestCycleTime;
            stop.ProductionStopThreshold = productionStopThreshold;
            stop.ShortestStopToDisplay = shortestStopToDisplay;
            stop._CategorizedStop = category;
            stop.IsOngoing = isOngoing;
            stop.ProducingUnit = producingUnit;
            // The list reference is stored as is, so the stop shares the caller's list and later
            // additions or removals show through it.
            stop.shiftInstances = currentShifts;
            stop.HasBreak = interval.HasBreak;
            stop.HasScheduleRaw = interval.HasScheduleRaw;
            stop._MiscCategory = miscCategory;

            return stop;
        }

        /// <summary>
        /// The initializer runs once when the object is built, so this records the creation time in
        /// local time and never moves afterwards.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public DateTime LastModifiedDate { get; } = DateTime.Now;
        [Display(AutoGenerateFilter = true)]
        public string Caption { get { return ""; } }
        [Display(AutoGenerateField = false)]
        public RSMetaEntity MetaEntity { get { return Model.EmptyTypes[RSEntityTypes.RSStopItem]; } set { } }
        [Display(AutoGenerateField = false)]
        public Dictionary<Guid, RSMetaEntity> MetaEntities { get { return Model.EmptyTypes; } set { } }
        [Display(AutoGenerateField = false)]
        public string Icon { get { return ""; } }
        [Display(AutoGenerateField = false)]
        public string SearchString { get { return ""; } }
        /// <summary>
        /// A new Guid is made on every read, so two reads of the same stop differ, and ID cannot
        /// serve as a dictionary key or identity check.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public Guid ID { get { return Guid.NewGuid(); } set { } }
        [Display(AutoGenerateField = false)]
        public Guid EntityTypeID { get { return RSEntityTypes.RSStopItem; } set { } }
        [Display(AutoGenerateField = false)]
        public Guid BaseTypeID { get { return RSEntityTypes.RSStopItem; } set { } }
        /// <summary>
        /// Each read returns a new empty list, so anything added to Changes is lost on the next
        /// access.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public ThreadsafeChangeBaseList Changes { get { return new ThreadsafeChangeBaseList(); } set { } }
        [Display(AutoGenerateField = false)]
        public bool IsNew { get { return false; } set { } }
        [Display(AutoGenerateField = false)]
        public bool Disabled { get { return false; } set { } }
        [Display(AutoGenerateField = false)]
        public Guid DataSource { get { return Guid.Empty; } set { } }
        [Display(AutoGenerateField = false)]
        public bool Initialized { get { return true; } set { } }

        public void SetSingleReference(IRSProxyItem newItem, string propertyName)
        {
            // The reference is written by property name through TypeHelper, so propertyName must
            // match a settable member of RSStopItem.
            TypeHelper.SetProperty(this, propertyName, newItem);
        }

        public object CalculateValue(string id, Type type)
        {
            // Both arguments are ignored, and every call yields a new plain object with no value
            // in it.
            return new object();
        }

        public IEnumerable<RSReferenceInfo> GetReferenceCollections()
        {
            return new List<RSReferenceInfo>();
        }
        public IEnumerable<RSReferenceInfo> GetSingleReferences()
        {
            return new List<RSReferenceInfo>();
        }
        public void RegisterChangeHandler(RSReferenceCollectionBase refCollection) { }
        public string GetExpressionQuery(string exprPropertyName) { return ""; }
        public void SetExpressionQuery(string exprPropertyName, string exprString) { }
        /// <summary>
        /// Only "StopCategory" gets a filled-in description, pointing at the RSStopReason type with
        /// "Category" as parent property; any other name gets a default RSReferenceInfo.
        /// </summary>
        public RSReferenceInfo GetReferenceInfo(string propertyName)
        {
            if (propertyName == "StopCategory")
                return new RSReferenceInfo { ReferenceDataType = RSEntityTypes.RSStopReason, ParentPropertyName = "Category" };
            return new RSReferenceInfo();
        }

        public void RaisePropertyChanged(string propertyName)
        {
            // The null-conditional call makes raising the event with no subscribers a no-op
            // instead of a NullReferenceException.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Default DateTime is DateTime.MinValue, and both flags start false; like the caches, they
        /// are shared across all stops.
        /// </summary>
        private static DateTime cacheDate = new DateTime();
        private static bool hasCompressed = false;
        private static bool hasCompressedCalculated = false;

        /// <summary>
        /// Arrays of compressed stops are keyed by Guid, one array per key.
        /// </summary>
        private static ThreadsafeGenericDictionary<Guid, CompressedStop[]> compressedStopCache = new ThreadsafeGenericDictionary<Guid, CompressedStop[]>();
        public partial class CompressedStop
        {
            /// <summary>
            /// A compressed stop keeps just the span, reason, station, comment and manual-split
            /// flag of a stop.
            /// </summary>
            public DateTime IntervalStart { get; set; }
            public DateTime IntervalEnd { get; set; }
            /// <summary>
            /// StopReason and Station are dynamic, so their members are bound at run time and
            /// unknown members fail only when used.
            /// </summary>
            public dynamic StopReason { get; set; }
            public dynamic Station { get; set; }
            public string Comment { get; set; }
            public bool IsManuallySplit { get; set; }
        }

        public void UpdateWithChanges(ChangeBase change) { }
        public void UpdateReference(RSMetaField reference, IRSProxyItem valueChanged, ReferenceChangeMode changeType, bool updateValueChangedReferences, bool addChangeItem, bool raisePropertyChanged, bool endPointChange = false) { }
        public void UpdateReference(RSMetaField reference, List<IRSProxyItem> valueChangedList, ReferenceChangeMode changeType, bool updateValueChangedReferences, bool addChangeItem, bool raisePropertyChanged, bool endPointChange = false) { }
        public IEnumerable<RSReferenceInfo> GetReferences(List<Guid> fieldDefinitionIds) { throw new NotImplementedException(); }
        public IEnumerable<RSReferenceInfo> GetReferences()
        {
            return new List<RSReferenceInfo>();
        }
        public List<string> PluginDefinedList { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public IEnumerable<RSReferenceInfo> GetUncalculatedSingleReferences() { throw new NotImplementedException(); }
        public IEnumerable<RSReferenceInfo> GetUncalculatedReferences() { throw new NotImplementedException(); }
        public void InvalidateCalculatedValueFromCache(Guid fieldID) { throw new NotImplementedException(); }
        public void RaisePropertyChangedNoUpdate(string propertyName) { throw new NotImplementedException(); }
        public object Clone() { throw new NotImplementedException(); }
        public bool IsSubclassOf(Guid rsType) { throw new NotImplementedException(); }
        public void RSManyReferenceCollection_Changed(object sender, NotifyCollectionChangedEventArgs eventArgs) { throw new NotImplementedException(); }

        /// <summary>
        /// Two stops compare equal only when their ProducingUnit values are equal under == and
        /// their starts match; otherwise the later start gives 1 and anything else -1. For example,
        /// stops at 08:00 on different units give -1 from a.CompareTo(b) and -1 from
        /// b.CompareTo(a). A null other throws NullReferenceException.
        /// </summary>
        public int CompareTo(RSStopItem other)
        {
            if (other.ProducingUnit == ProducingUnit && other.IntervalStart == IntervalStart)
                return 0;
            if ((IntervalStart > other.IntervalStart))
                return 1;
            return -1;
        }
    }
}
