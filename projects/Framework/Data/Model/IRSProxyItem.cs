/*
 * Declares the contract for a data item that raises property-change notifications and carries its
 * data model, scripting host, metadata entity, identity and type GUIDs, and state flags. Its
 * methods cover setting and updating single and many references, listing reference info, computing
 * and invalidating calculated values, and applying change records. The Display(AutoGenerateField =
 * false) attribute on each property tells UI generators that honour DataAnnotations not to build
 * an editor field for it, so these framework-level members stay out of generated forms.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Scripting;
using Library.DataProxy;
using ALNEVIO.RSProduction.Framework.Collections;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public interface IRSProxyItem : INotifyPropertyChanged
    {
        [Display(AutoGenerateField = false)]
        IDataModel Model { get; set; }

        [Display(AutoGenerateField = false)]
        IPythonHost Python { get; set; }

        [Display(AutoGenerateField = false)]
        string Caption { get; }

        [Display(AutoGenerateField = false)]
        RSMetaEntity MetaEntity { get; set; }

        [Display(AutoGenerateField = false)]
        Dictionary<Guid, RSMetaEntity> MetaEntities { get; set; }

        [Display(AutoGenerateField = false)]
        string Icon { get; }

        [Display(AutoGenerateField = false)]
        Guid ID{ get; set; }

        [Display(AutoGenerateField = false)]
        Guid EntityTypeID { get; set; }

        [Display(AutoGenerateField = false)]
        Guid BaseTypeID { get; set; }

        [Display(AutoGenerateField = false)]
        bool IsNew { get; set; }

        [Display(AutoGenerateField = false)]
        bool Disabled { get; set; }

        [Display(AutoGenerateField = false)]
        Guid DataSource { get; set; }

        [Display(AutoGenerateField = false)]
        bool Initialized { get; set; }

        [Display(AutoGenerateField = false)]
        DateTime LastModifiedDate { get; }




        /// <summary>
        /// Only the single-item form is declared here; reference collections are wired up
        /// separately through RegisterChangeHandler and RSManyReferenceCollection_Changed.
        /// </summary>
        void SetSingleReference(IRSProxyItem newItem, string propertyName);
        object CalculateValue(string id, Type type);
        IEnumerable<RSReferenceInfo> GetReferenceCollections();
        IEnumerable<RSReferenceInfo> GetSingleReferences();
        IEnumerable<RSReferenceInfo> GetUncalculatedSingleReferences();
        IEnumerable<RSReferenceInfo> GetReferences();
        IEnumerable<RSReferenceInfo> GetReferences(List<Guid> fieldDefinitionIds);
        IEnumerable<RSReferenceInfo> GetUncalculatedReferences();
        void RegisterChangeHandler(RSReferenceCollectionBase refCollection);
        string GetExpressionQuery(string exprPropertyName);
        RSReferenceInfo GetReferenceInfo(string propertyName);
        /// <summary>
        /// There are two overloads, one for a single changed item and one for a list of them, with
        /// the same flags; endPointChange defaults to false in both.
        /// </summary>
        void UpdateReference(RSMetaField reference, IRSProxyItem valueChanged, ReferenceChangeMode changeType,
            bool updateValueChangedReferences,
            bool addChangeItem, bool raisePropertyChanged, bool endPointChange = false);
        void UpdateReference(RSMetaField reference, List<IRSProxyItem> valueChangedList, ReferenceChangeMode changeType,
            bool updateValueChangedReferences, bool addChangeItem, bool raisePropertyChanged,
            bool endPointChange = false);

        
        void RaisePropertyChanged(string propertyName);
        void RaisePropertyChangedNoUpdate(string propertyName);
        void InvalidateCalculatedValueFromCache(Guid fieldID);
        
        void UpdateWithChanges(ChangeBase change);
        object Clone();
        bool IsSubclassOf(Guid rsType);

        /// <summary>
        /// The new modifier hides the event inherited from INotifyPropertyChanged, so both
        /// declarations exist. An implementing class can satisfy both with one public
        /// PropertyChanged event.
        /// </summary>
        new event PropertyChangedEventHandler PropertyChanged;

        Guid CreateScript { get; set; }

        /// <summary>
        /// Its signature matches NotifyCollectionChangedEventHandler, so it can be subscribed
        /// directly to a collection's CollectionChanged event.
        /// </summary>
        void RSManyReferenceCollection_Changed(object sender, NotifyCollectionChangedEventArgs eventArgs);
    }
}
