/*
 * Wraps the stop items of one producing unit and time window in the proxy-item shape, so they can
 * be shown and navigated like other entities. The static factory creates a new instance and stores
 * the interval. It fetches the stops through RSStopItem.GetRSStopItemsInInterval and attaches the
 * caller's data model to each stop. Most interface members return fixed or newly created values,
 * and their setters discard input, so the object keeps no identity, metadata or change tracking of
 * its own. Members in the Not Used region throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

using DataRepositoryShared;
using DataRepositoryShared.Data;
using DataRepositoryShared.Syncronization;
using Library.DataRepositoryShared.Syncronization;

using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Data.Model;
using ALNEVIO.RSProduction.Framework.Scripting;
using ALNEVIO.RSProduction.Framework.Data;
using ALNEVIO.RSProduction.Data.Client.Model;
using System.Xml.Serialization;

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    public class RSStopItemCollection : IRSProxyItem, INotifyPropertyChanged
    {

        public DateTime IntervalStart { get; set; }
        public DateTime IntervalEnd { get; set; }

        public IPythonHost Python { get; set; }

        [Display(AutoGenerateField = false)]
        public Guid CreateScript
        {
            get { return Guid.Empty; }
            set { }
        }

        [Display(AutoGenerateField = false)]
        public IDataModel Model { get; set; }

        [Display(AutoGenerateField = false)]
        public RSReferenceCollectionBase StopItems { get; set; }

        private static Dictionary<Guid, RSStopItemCollection> items = new Dictionary<Guid, RSStopItemCollection>();

        /// <summary>
        /// Each call builds a new collection. The amount and filter flags go unchanged to
        /// RSStopItem.GetRSStopItemsInInterval.
        /// </summary>
        public static RSStopItemCollection GetRSStopItemCollectionInInterval(
            dynamic producingUnit,
            DateTime intervalStart,
            DateTime? intervalEnd,
            int amount,
            bool onlyNoCategory,
            bool onlyProductionStop,
            bool onlyScheduled,
            bool onlyVisibleStops,
            IDataModel dataModel)
        {
            RSStopItemCollection stopItemCollection = new RSStopItemCollection();

            stopItemCollection.IntervalStart = intervalStart;
            // A null end becomes RSDateTime.Now only for the stored IntervalEnd, which is
            // non-nullable. The stop query below still receives the original null.
            stopItemCollection.IntervalEnd = intervalEnd ?? RSDateTime.Now;
            stopItemCollection.StopItems =
                RSStopItem.GetRSStopItemsInInterval(
                    producingUnit, intervalStart, intervalEnd, amount,
                    onlyNoCategory, onlyProductionStop, onlyScheduled, onlyVisibleStops);

            // Each stop item gets the caller's data model so later lookups on it resolve against
            // that model. A null StopItems would throw on enumeration here.
            foreach (IRSProxyItem stopItem in stopItemCollection.StopItems)
            {
                stopItem.Model = dataModel;
            }

            return stopItemCollection;
        }

        #region Display for UI

        /// <summary>
        /// The caption is the same for every instance, and it is the only member marked for filter
        /// generation.
        /// </summary>
        [Display(AutoGenerateFilter = true)]
        public string Caption { get { return "Stopp"; } }

        /// <summary>
        /// Each get returns a new meta entity with an empty column map, and the setter ignores
        /// input. Edits to the returned object are therefore not kept.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public RSMetaEntity MetaEntity
        {
            get
            {
                return new RSMetaEntity
                {
                    Caption = "RSStopItemCollection",
                    Columns = new Dictionary<Guid, RSMetaField>(),

                };
            }
            set { }
        }
  

        [Display(AutoGenerateField = false)]
        public Dictionary<Guid, RSMetaEntity> MetaEntities
        {
            get
            {
                return new Dictionary<Guid, RSMetaEntity>();
            }

            set { }
        }

        [Display(AutoGenerateField = false)]
        public string Icon
        {
            get
            {
                return "";
            }
        }
        [Display(AutoGenerateField = false)]
        public string SearchString
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// The value is set once at construction from local DateTime.Now and never changes
        /// afterwards.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public DateTime LastModifiedDate { get; } = DateTime.Now;

        /// <summary>
        /// Each read returns a fresh Guid and the setter discards input. ID therefore differs on
        /// every access and cannot be used to find the same instance again.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public Guid ID
        {
            get { return Guid.NewGuid(); }
            set { }
        }
        /// <summary>
        /// The entity type and the base type both report RSEntityTypes.RSStopItemCollection, and
        /// both setters ignore input.
        /// </summary>
        [Display(AutoGenerateField = false)]

        public Guid EntityTypeID { get { return RSEntityTypes.RSStopItemCollection; } set { } }

        [Display(AutoGenerateField = false)]

        public Guid BaseTypeID { get { return RSEntityTypes.RSStopItemCollection; } set { } }

        /// <summary>
        /// Each get returns a new empty change list, so changes added to it are lost.
        /// UpdateWithChanges below also does nothing.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public ThreadsafeChangeBaseList Changes
        {
            get { return new ThreadsafeChangeBaseList(); }
            set { }
        }

        [Display(AutoGenerateField = false)]
        public bool IsNew { get { return false; } set { } }

        [Display(AutoGenerateField = false)]
        public bool Disabled { get { return false; } set { } }

        [Display(AutoGenerateField = false)]

        public Guid DataSource { get { return System.Guid.Empty; } set { } }

        /// <summary>
        /// The object always reports itself initialized, because the factory fills all of its data
        /// in one step.
        /// </summary>
        [Display(AutoGenerateField = false)]
        public bool Initialized { get { return true; } set { } }

        public void SetSingleReference(IRSProxyItem newItem, string propertyName)
        {

        }

        /// <summary>
        /// Returns a new plain object for any id and type; no value is computed.
        /// </summary>
        public dynamic CalculateValue(string id, Type type)
        {
            return new object();
        }

        /// <summary>
        /// Exposes StopItems as the only reference collection: a many-reference, non-dimension list
        /// of RSStopItem entities under the property name StopItems.
        /// </summary>
        public IEnumerable<RSReferenceInfo> GetReferenceCollections()
        {
            RSReferenceInfo stopItems = new RSReferenceInfo();

            stopItems.Caption = "StopItems";
            stopItems.IsDimension = false;
            stopItems.IsManyReference = true;
            // The current StopItems reference is handed out. Replacing StopItems later does not
            // update an RSReferenceInfo that was already returned.
            stopItems.Items = StopItems;
            stopItems.PropertyName = "StopItems";
            stopItems.ReferenceDataType = RSEntityTypes.RSStopItem;

            return new List<RSReferenceInfo> { stopItems };
        }

        public IEnumerable<RSReferenceInfo> GetSingleReferences()
        {
            return new List<RSReferenceInfo>();
        }

        public IEnumerable<RSReferenceInfo> GetReferences()
        {
            return new List<RSReferenceInfo>();
        }

        /// <summary>
        /// Unlike the parameterless overload, which returns an empty list, this overload throws
        /// NotImplementedException.
        /// </summary>
        public IEnumerable<RSReferenceInfo> GetReferences(List<Guid> fieldDefinitionIds)
        {
            throw new NotImplementedException();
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

        /// <summary>
        /// Returns an empty info for any property name, StopItems included, so it does not match
        /// what GetReferenceCollections reports.
        /// </summary>
        public RSReferenceInfo GetReferenceInfo(string propertyName)
        {
            return new RSReferenceInfo();
        }

        /// <summary>
        /// Raises PropertyChanged only when a handler is subscribed. No other member of this class
        /// calls it.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public void UpdateWithChanges(ChangeBase change)
        {
            
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Both UpdateReference overloads ignore their input, so reference updates never change
        /// StopItems.
        /// </summary>
        public void UpdateReference(RSMetaField reference, IRSProxyItem valueChanged, ReferenceChangeMode changeType, bool updateValueChangedReferences, bool addChangeItem, bool raisePropertyChanged,bool endPointChange=false)
        {
            
        }

        public void UpdateReference(RSMetaField reference, List<IRSProxyItem> valueChangedList, ReferenceChangeMode changeType, bool updateValueChangedReferences, bool addChangeItem, bool raisePropertyChanged, bool endPointChange = false)
        {
            
        }

        #endregion

        #region Not Used

        /// <summary>
        /// Every member from here on throws NotImplementedException on any access. Generic code
        /// that reads them fails for this type.
        /// </summary>
        public List<string> PluginDefinedList
        {
            get
            {
                throw new NotImplementedException();
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        [Display(AutoGenerateField = false)]
        public DateTime EntityCreateDate
        {
            get
            {
                throw new NotImplementedException();
            }

            set
            {
                throw new NotImplementedException();
            }
        }

        public IEnumerable<RSReferenceInfo> GetUncalculatedSingleReferences()
        {
            throw new NotImplementedException();
        }

        public IEnumerable<RSReferenceInfo> GetUncalculatedReferences()
        {
            throw new NotImplementedException();
        }

        public void InvalidateCalculatedValueFromCache(Guid fieldID)
        {
            throw new NotImplementedException();
        }

        public void RaisePropertyChangedNoUpdate(string propertyName)
        {
            throw new NotImplementedException();
        }

        public object Clone()
        {
            throw new NotImplementedException();
        }

        public bool IsSubclassOf(Guid rsType)
        {
            throw new NotImplementedException();
        }

        public void RSManyReferenceCollection_Changed(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
