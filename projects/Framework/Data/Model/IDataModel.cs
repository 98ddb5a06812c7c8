using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Framework.Collections;
using Library.DataProxy.Model;

namespace ALNEVIO.RSProduction.Framework.Data.Model
{
    public interface IDataModel
    {
        /// <summary>
        /// Hämta en instans av en typ med angiven id.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id"></param>
        /// <param name="inherit"></param>
        /// <returns></returns>
        IRSProxyItem GetItem(Guid type, Guid id, bool inherit = false);

        /// <summary>
        /// Looks up by ID alone, without a type.
        /// </summary>
        IRSProxyItem GetItem(Guid id);

        IRSProxyItem GetItem(string id);

        /// <summary>
        /// Here inherit defaults to true, but in GetItem with a type it defaults to false.
        /// </summary>
        IList<IRSProxyItem> GetItems(Guid type, bool inherit = true);

        IList<IRSProxyItem> GetAllItems();

        IList<ChangeBase> GetAllChanges();

        void AddNewChange(ChangeBase change);

        bool ContainsDefinition(Guid id);
        /// <summary>
        /// Returns whether the change was merged.
        /// </summary>
        bool MergeChange(ChangeBase item);

        void MergeChanges(IEnumerable<ChangeBase> items);
        void MergeNewItem(IRSProxyItem item);

        Tree<string> TypeHierarchy { get; }

        IRSProxyItem CreateNew(string type);

        IRSProxyItem CreateNew(Guid type);

        /// <summary>
        /// The script Guid is passed to the new item; an empty Guid, as in RSStopItemCollection,
        /// means no script.
        /// </summary>
        IRSProxyItem CreateNew(Guid type, Guid script);

        void RemoveItemFromModel(IRSProxyItem item);

        void AddItem(IRSProxyItem item);

        /// <summary>
        /// make sure that changes is added to change list...
        /// </summary>
        /// <param name="item"></param>
        [Obsolete]
        void SaveNewItem(IRSProxyItem item);

        /// <summary>
        /// Obsolete like the other SaveNewItem overload; use Save.
        /// </summary>
        [Obsolete]
        void SaveNewItem(List<IRSProxyItem> items);

        [Obsolete]
        void SaveChangesOnItem(IRSProxyItem item);

        /// <summary>
        /// Replaces the obsolete save methods.
        /// </summary>
        void Save(IRSProxyItem item);
        void Save(IEnumerable<IRSProxyItem> items);

        /// <summary>
        /// Referens till rapportmodellens cachelager.
        /// </summary>
        IReportModelCache ReportModel { get; }

        /// <summary>
        /// The package service for this data model.
        /// </summary>
        DataPackagingService DataPackagingService { get; }

        /// <summary>
        /// The datarepository lookup method to get data straight (quicker) from the repository,. for report / inquiries
        /// </summary>
        IDataExtractor DataExtractor { get; }

        /// <summary>
        /// Create a RSReferenceCollectionBase from a RSMetaField. This will register the change handler
        /// also.
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        RSReferenceCollectionBase CreateManyCollection(RSMetaField field);

        Dictionary<Guid, RSMetaEntity> EmptyTypes { get; }

        /// <summary>
        /// Get all types of dimensions in the repository.
        /// </summary>
        ObservableCollection<Dimension> AllDimensionTypes { get; }

        /// <summary>
        /// Returns whether the import succeeded; parts is optional and may be null.
        /// </summary>
        bool ImportEntitiesFromXML(string xmlData, IEnumerable<IRSProxyItem> parts = null);

        bool InsertEntitiesFromXML(string xmlData, Guid entityType);

        bool ContainsItem(IRSProxyItem item);

        bool ContainsItem(Guid id);

        bool ContainsItem(string id);
    }
}
